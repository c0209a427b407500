/*
 * Carries one record of seven values: integers DocEntry, ObjType and LineNum, a double LineTotal,
 * and strings Dscription, AcctCode and TaxCode. Each value is a plain get/set property over a
 * private field, with no validation.
 */
namespace GenerarFacturas.GenerarFactura.Model
{
    public class POR1
    {
        /// <summary>
        /// Until set, the integer fields read as 0 and the string fields as null.
        /// </summary>
        private int _DocEntry;
        private int _ObjType;
        private int _LineNum;
        /// <summary>
        /// Because this is a binary double, decimal amounts such as 0.1 are stored only
        /// approximately.
        /// </summary>
        private double _LineTotal;
        private string _Dscription;
        private string _AcctCode;
        private string _TaxCode;

        public int DocEntry { get { return _DocEntry; } set { _DocEntry = value; } }
        public int ObjType { get { return _ObjType; } set { _ObjType = value; } }
        public int LineNum { get { return _LineNum; } set { _LineNum = value; } }
        public double LineTotal { get { return _LineTotal; } set { _LineTotal = value; } }
        public string Dscription { get { return _Dscription; } set { _Dscription = value; } }
        public string AcctCode { get { return _AcctCode; } set { _AcctCode = value; } }
        public string TaxCode { get { return _TaxCode; } set { _TaxCode = value; } }


    }
}
