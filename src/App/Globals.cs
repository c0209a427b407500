using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GenerarFacturas.GenerarFactura.Model;

namespace GenerarFacturas.App
{
    /// <summary>
    /// State shared by the whole add-on: the client and company connections, the last query and its
    /// recordsets, the collection file being imported and the document on screen.
    /// </summary>
    public class Globals
    {
        public static SAPbouiCOM.Application SBO_Application;
        public static SAPbobsCOM.Company oCompany;
        public static SAPbouiCOM.EventFilters oFilters;
        public static SAPbouiCOM.EventFilter oFilter;
        // Nonzero when the client or company connection failed at start.
        public static int continuar = 0;
        public static string Error;
        public static string DocEntry;
        public static string Query;
        public static string Query2;
        public static SAPbobsCOM.Recordset oRec;
        public static SAPbobsCOM.Recordset oRec2;

        public static List<Estructura> objListEstructura = new List<Estructura>();
        public static Estructura objEstructura2;
        public static List<Detalle> objLstDetalle;
        public static Detalle objDetalle;
        public static TotalxConcepto objTotalxConcepto;
        public static List<Confba> objLstConfba;

        public static string DocEntryOV;
        public static string DocEntryPedido;
        public static string DocEntryFAC;
        // Sales receipt amount above which the buyer must be identified.
        public static double Retencion = 700;
        public static bool DocTypeServicio;
        public static bool TSC;
        public static string Tipo;
        public static string Serie;
        public static string Correlativo;
        public static string TipoSalida = "00";

        public static void RunQuery(string query)
        {
            oRec = oCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            oRec.DoQuery(query);
        }

        public static void RunQuery2(string query)
        {
            oRec2 = oCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            oRec2.DoQuery(query);
        }

        public static void Release(object o)
        {
            if (o != null && Marshal.IsComObject(o)) Marshal.ReleaseComObject(o);
            GC.Collect();
        }

        public static void Release2(object o)
        {
            Release(o);
        }

        public static void StartTransaction()
        {
            oCompany.StartTransaction();
        }

        public static void CommitTransaction()
        {
            if (oCompany.InTransaction) oCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
        }

        public static void RollBackTransaction()
        {
            if (oCompany.InTransaction) oCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
        }

        /// <summary>
        /// The XML of a form layout (.srf) that lies beside the executable; file starts with "\".
        /// </summary>
        public static string LoadFromXML(ref string file)
        {
            return File.ReadAllText(Application.StartupPath + file.Replace('\\', Path.DirectorySeparatorChar));
        }

        public static void OpenFile(SAPbouiCOM.Form oForm, string itemUID)
        {
            using (OpenFileDialog oDialog = new OpenFileDialog())
            {
                if (oDialog.ShowDialog() == DialogResult.OK)
                    ((SAPbouiCOM.EditText)oForm.Items.Item(itemUID).Specific).Value = oDialog.FileName;
            }
        }

        /// <summary>
        /// Value of a user field on the user-fields side form of the document form (its type negated,
        /// same count), or null when that form has no such item. When the side form is not open, the
        /// client's "Form - Not found" error goes up to the caller.
        /// </summary>
        public static string GetUDFValue(string udf, string tipo, int formType, int formTypeCount)
        {
            SAPbouiCOM.Form oFormUDF = SBO_Application.Forms.GetFormByTypeAndCount(-formType, formTypeCount);
            try
            {
                if (tipo == "ComboBox") return ((SAPbouiCOM.ComboBox)oFormUDF.Items.Item(udf).Specific).Value;
                return ((SAPbouiCOM.EditText)oFormUDF.Items.Item(udf).Specific).Value;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
