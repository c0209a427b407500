/*
 * Holds one detail line of the structure as plain get/set properties over private fields, with no
 * validation, formatting or defaults. Strings start as null and numbers as 0 until a caller sets
 * them. Estructura keeps a list of these objects in its Detalle property.
 */
namespace GenerarFacturas.GenerarFactura.Model
{
    public class Detalle
    {
        #region PROPIEDADES DETALLE
        /// <summary>
        /// Any text is accepted and no length is enforced, so a fixed-width layout depends on
        /// whoever fills the value.
        /// </summary>
        private string _tipoReg;
        public string TipoRegistro
        {
            get { return _tipoReg; }
            set { _tipoReg = value; }
        }
        private string _cuentaEmp;
        public string CuentaEmpresa
        {
            get { return _cuentaEmp; }
            set { _cuentaEmp = value; }
        }
        /// <summary>
        /// This is an int, so a value such as "007" is held as 7 and its leading zeros are gone
        /// when it is turned back into text.
        /// </summary>
        private int _codSerEmp;
        public int SecuenciaServicio
        {
            get { return _codSerEmp; }
            set { _codSerEmp = value; }
        }
        /// <summary>
        /// Like the other text fields, this may be null when it is read back.
        /// </summary>
        private string _cod_usuario;
        public string CodigoUsuario
        {
            get { return _cod_usuario; }
            set { _cod_usuario = value; }
        }
        private string _numRecibo;
        public string NumeroRecibo
        {
            get { return _numRecibo; }
            set { _numRecibo = value; }
        }
        private string _nomUsuario;
        public string NombreUsuario
        {
            get { return _nomUsuario; }
            set { _nomUsuario = value; }
        }
        private string _monedaCobro;
        public string MonedaCobro
        {
            get { return _monedaCobro; }
            set { _monedaCobro = value; }
        }
        /// <summary>
        /// The amounts are doubles, so decimal fractions such as 0.10 are not stored exactly, and
        /// sums of several amounts can differ slightly from the decimal total.
        /// </summary>
        private double _imp1;
        public double Importe1
        {
            get { return _imp1; }
            set { _imp1 = value; }
        }
        private double _imp2;
        public double Importe2
        {
            get { return _imp2; }
            set { _imp2 = value; }
        }
        private double _imp3;
        public double Importe3
        {
            get { return _imp3; }
            set { _imp3 = value; }
        }
        private double _imp4;
        public double Importe4
        {
            get { return _imp4; }
            set { _imp4 = value; }
        }
        private double _imp5;
        public double Importe5
        {
            get { return _imp5; }
            set { _imp5 = value; }
        }
        /// <summary>
        /// This is a sixth double amount, with the same precision limits as Importe1 to Importe5.
        /// </summary>
        private double _imp6mora;
        public double Importe6oMora
        {
            get { return _imp6mora; }
            set { _imp6mora = value; }
        }
        /// <summary>
        /// Dates are kept as strings and never parsed, so any format, or invalid text, passes
        /// through unchanged.
        /// </summary>
        private string _fvenci;
        public string FechaVencimiento
        {
            get { return _fvenci; }
            set { _fvenci = value; }
        }
        private string _fpago;
        public string FechaPago
        {
            get { return _fpago; }
            set { _fpago = value; }
        }
        private string _tpago;
        public string TipoPago
        {
            get { return _tpago; }
            set { _tpago = value; }
        }
        private string _mpago;
        public string MedioPago
        {
            get { return _mpago; }
            set { _mpago = value; }
        }
        private string _numoperacion;
        public string NumeroOperacion
        {
            get { return _numoperacion; }
            set { _numoperacion = value; }
        }
        private string _referenPago;
        public string ReferenciaCobro
        {
            get { return _referenPago; }
            set { _referenPago = value; }
        }
        /// <summary>
        /// Filler and FinRegistro are free text with no padding or length check.
        /// </summary>
        private string _fill;
        public string Filler
        {
            get { return _fill; }
            set { _fill = value; }
        }
        private string _fin;
        public string FinRegistro
        {
            get { return _fin; }
            set { _fin = value; }
        }
        #endregion
     
    }
}
