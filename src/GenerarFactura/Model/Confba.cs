/*
 * Holds three string values, CardCode, CodigoServicio and CuentaContable, each exposed as a
 * get/set property over a private field.
 */
namespace GenerarFacturas.GenerarFactura.Model
{
    public class Confba
    {
        private string _CardCode;
        private string _CodigoServicio;
        private string _CuentaContable;

        /// <summary>
        /// Properties read and write their fields directly, so null or empty strings pass through
        /// unchanged.
        /// </summary>
        public string CardCode { get { return _CardCode; } set { _CardCode = value; } }
        public string CodigoServicio {get {return _CodigoServicio;} set{_CodigoServicio = value;}}
        public string CuentaContable {get {return _CuentaContable;} set{_CuentaContable = value;}}

    }
}
