/*
 * Holds one total-by-concept record: account, service sequence, concept code and description,
 * credit account, amount, and trailing text fields. It is a plain data holder with no checks, so
 * strings start as null and numbers as 0.
 */
namespace GenerarFacturas.GenerarFactura.Model
{
    public class TotalxConcepto
    {
        #region PROPIEDADES TotalxConcepto
        private string _tipoRegTotal;

        public string TipoRegistro
        {
            get { return _tipoRegTotal; }
            set { _tipoRegTotal = value; }
        }
        private string _cuentaEmpresaCXC;

        public string CuentaEmpresa
        {
            get { return _cuentaEmpresaCXC; }
            set { _cuentaEmpresaCXC = value; }
        }
        /// <summary>
        /// The sequence is an int, so leading zeros in a source value such as "01" are lost and it
        /// reads back as 1.
        /// </summary>
        private int _codSerEmpCXC;

        public int SecuenciaServicio
        {
            get { return _codSerEmpCXC; }
            set { _codSerEmpCXC = value; }
        }
        /// <summary>
        /// The concept code is also an int, so the same loss of leading zeros applies.
        /// </summary>
        private int _codConceptoCXC;

        public int CodigoConcepto
        {
            get { return _codConceptoCXC; }
            set { _codConceptoCXC = value; }
        }
        private string _descripcionConcepto;

        public string DescripcionConcepto
        {
            get { return _descripcionConcepto; }
            set { _descripcionConcepto = value; }
        }
        private string _cuentaAbonoCXC;

        public string CuentaAbono
        {
            get { return _cuentaAbonoCXC; }
            set { _cuentaAbonoCXC = value; }
        }
        /// <summary>
        /// The amount is a double, so a value such as 0.10 is held only approximately.
        /// </summary>
        private double _importCXC;

        public double Importe
        {
            get { return _importCXC; }
            set { _importCXC = value; }
        }
        /// <summary>
        /// Filler and FinRegistro are free text with no length enforced.
        /// </summary>
        private string _fillerCXC;

        public string Filler
        {
            get { return _fillerCXC; }
            set { _fillerCXC = value; }
        }
        private string _finCXC;

        public string FinRegistro
        {
            get { return _finCXC; }
            set { _finCXC = value; }
        }
        #endregion

       
    }
}
