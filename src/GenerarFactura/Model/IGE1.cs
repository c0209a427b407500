/*
 * Holds the fields of one line as get/set properties over private backing fields, with no logic,
 * validation or defaults beyond the language's own.
 */
using GenerarFacturas.App;

namespace GenerarFacturas.GenerarFactura.Model
{
    /// <summary>
    /// A new instance has 0 in its int and double properties and null in its string properties
    /// until they are set.
    /// </summary>
    public class IGE1
    {
        private int _DocEntry;
        private int _ObjType;
        private int _LineNum;
        /// <summary>
        /// Quantity is a double, so it can hold fractional amounts.
        /// </summary>
        private double _Quantity;
        private string _ItemCode;
        private string _Dscription;
        private string _WhsCode;
        private string _OcrCode;
        private string _OcrCode2;
        private string _OcrCode3;
        private string _OcrCode4;
        private string _OcrCode5;
        private string _Project;
        private string _AcctCode;


        /// <summary>
        /// Each accessor only reads or writes its matching field, so a value set here is returned
        /// unchanged.
        /// </summary>
        public int DocEntry { get => _DocEntry; set => _DocEntry = value; }
        public int ObjType { get => _ObjType; set => _ObjType = value; }
        public int LineNum { get => _LineNum; set => _LineNum = value; }
        public double Quantity { get => _Quantity; set => _Quantity = value; }
        public string ItemCode { get => _ItemCode; set => _ItemCode = value; }
        public string Dscription { get => _Dscription; set => _Dscription = value; }
        public string WhsCode { get => _WhsCode; set => _WhsCode = value; }
        public string OcrCode { get => _OcrCode; set => _OcrCode = value; }
        public string OcrCode2 { get => _OcrCode2; set => _OcrCode2 = value; }
        public string OcrCode3 { get => _OcrCode3; set => _OcrCode3 = value; }
        public string OcrCode4 { get => _OcrCode4; set => _OcrCode4 = value; }
        public string OcrCode5 { get => _OcrCode5; set => _OcrCode5 = value; }
        public string Project { get => _Project; set => _Project = value; }
        public string AcctCode { get => _AcctCode; set => _AcctCode = value; }
    }
}
