/*
 * Groups a header's values with its detail lines and a single total-by-concept record. Documentos,
 * TotalSoles and TotalDolares are plain settable values that nothing here computes from the
 * Detalle list, so they agree with it only if the caller keeps them in step.
 */
using System.Collections.Generic;

namespace GenerarFacturas.GenerarFactura.Model
{
    public class Estructura
    {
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
        private int _codSerEmp;

        public int SecuenciaServicio
        {
            get { return _codSerEmp; }
            set { _codSerEmp = value; }
        }
        /// <summary>
        /// This is an int count with no link to Detalle.Count.
        /// </summary>
        private int _cantDoc;

        public int Documentos
        {
            get { return _cantDoc; }
            set { _cantDoc = value; }
        }
        /// <summary>
        /// The totals are doubles, so adding many amounts can leave small rounding differences.
        /// </summary>
        private double _totalSoles;

        public double TotalSoles
        {
            get { return _totalSoles; }
            set { _totalSoles = value; }
        }
        private double _totalDol;

        public double TotalDolares
        {
            get { return _totalDol; }
            set { _totalDol = value; }
        }
        private string _fecMovimiento;

        public string FechaMovimiento
        {
            get { return _fecMovimiento; }
            set { _fecMovimiento = value; }
        }
        private string _filler;

        public string Filler
        {
            get { return _filler; }
            set { _filler = value; }
        }
        private string _fin;

        public string FinRegistro
        {
            get { return _fin; }
            set { _fin = value; }
        }
        /// <summary>
        /// This auto-property starts as null, because no list is created here.
        /// </summary>
        public List<Detalle> Detalle {get; set; }
        /// <summary>
        /// This holds one record and not a list, and it stays null until it is assigned.
        /// </summary>
        private TotalxConcepto _totalxconc;

        public TotalxConcepto TotalxConc
        {
            get { return _totalxconc; }
            set { _totalxconc = value; }
        }

    }

}
