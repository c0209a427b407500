/*
 * Creates an inventory goods issue through the DI API when an authorized purchase-request draft is
 * confirmed and its request type is "Interno". The form handler reads the draft's date, base
 * requisition and matrix rows from the UI form, and the request type from its user-defined-fields
 * form. It queries each row's item group to keep only items flagged for automatic exit. It then
 * looks up the accounting account for Globals.TipoSalida and adds one document holding all kept
 * rows. Queries go through Globals.RunQuery, and results are read from the shared Globals.oRec,
 * which is released before the next query reuses it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using SAPbobsCOM;
using SAPbouiCOM;

using GenerarFacturas.App;

using System.Data.Odbc;
using GenerarFacturas.GenerarFactura.Model;


namespace GenerarFacturas.GenerarFactura.BusinessLogic
{
    public class SalidaAutomaticaBL
    {
        #region "Métodos privados"
        /// <summary>
        /// Any exception in here, including the ones thrown after showing a message, ends in the
        /// catch, which shows its message in the status bar.
        /// </summary>
        internal static void Ejecutar(SAPbouiCOM.Form oForm, int FormType, String FormTypeEx, String ItemUID, int FormTypeCount)
        {
            try
            {
                // Item "1" is the standard SAP Business One OK/Add button, so the rest runs only
                // when that button fires the event.
                if (ItemUID == "1")
                {
                    // The exact title text is the gate: any other draft state or document leaves
                    // the method without doing anything.
                    if (oForm.Title == "Solicitud de compra - Borrador [Autorizado]")
                    {
                        // The user-defined-fields side form shares the count and has the negated
                        // type, so a form of type 100 is paired with type -100.
                        int TypeForm = FormType * -1;
                        SAPbouiCOM.Form oFormaux = Globals.SBO_Application.Forms.GetFormByTypeAndCount(TypeForm, FormTypeCount);
                        SAPbouiCOM.ComboBox oComboBoxTreq = oFormaux.Items.Item("U_SYP_TREQUE").Specific;
                        SAPbouiCOM.EditText oEditTextFecha = oForm.Items.Item("10").Specific;
                        SAPbouiCOM.EditText oEditTextReqB = oForm.Items.Item("8").Specific;
                        // Only the "Interno" request type continues, and any other choice ends the
                        // method silently.
                        if (oComboBoxTreq.Selected.Value == "Interno") //Compra Interna (Salida Automática)
                        {
                            List<IGE1> oIGE1 = new List<IGE1>();
                            String CuentaContable = "";
                            String mensaje = "";
                            String DI_API_mssg = "";
                            int DI_API_code = 0;

                            SAPbouiCOM.Matrix oMatrix = (SAPbouiCOM.Matrix)oForm.Items.Item("38").Specific;
                            // The loop stops one short of VisualRowCount, so the last visible row
                            // is never read.
                            for (int i = 1; i <= oMatrix.VisualRowCount - 1; i++)
                            {
                                String ItemCode = ((SAPbouiCOM.EditText)oMatrix.Columns.Item("1").Cells.Item(i).Specific).Value;
                                Globals.Query = " SELECT  ";
                                // IFNULL turns a missing group flag into 'N', so items whose group
                                // never set the flag are treated as not automatic.
                                Globals.Query += " IFNULL(T2.U_SYP_SALAUTO,'N') \"U_SYP_SALAUTO\"  ";
                                Globals.Query += " FROM OITM T1 ";
                                Globals.Query += " INNER JOIN OITB T2 ON T2.\"ItmsGrpCod\" =T1.\"ItmsGrpCod\" ";
                                // Doubling single quotes keeps the code inside the SQL literal, so
                                // AB'1 is sent as 'AB''1'.
                                Globals.Query += " WHERE T1.\"ItemCode\" = '" + (ItemCode ?? "").Replace("'", "''") + "'";
                                Globals.RunQuery(Globals.Query);
                                if (Globals.oRec.RecordCount > 0)
                                {
                                    // Only items whose group flag is exactly "Y" become lines, and
                                    // any other value or a missing item row skips the row.
                                    if (Globals.oRec.Fields.Item(0).Value.ToString() == "Y")
                                    {
                                        IGE1 oreg = new IGE1();
                                        decimal cantidad = decimal.Parse(((SAPbouiCOM.EditText)oMatrix.Columns.Item("11").Cells.Item(i).Specific).Value);
                                        // double.Parse uses the current culture, and a quantity it
                                        // cannot read throws, which abandons the whole document.
                                        oreg.Quantity = double.Parse(((SAPbouiCOM.EditText)oMatrix.Columns.Item("11").Cells.Item(i).Specific).Value);
                                        oreg.ItemCode = ItemCode;
                                        oreg.Dscription = ((SAPbouiCOM.EditText)oMatrix.Columns.Item("3").Cells.Item(i).Specific).Value;
                                        oreg.WhsCode = ((SAPbouiCOM.EditText)oMatrix.Columns.Item("24").Cells.Item(i).Specific).Value;
                                        oreg.OcrCode = ((SAPbouiCOM.EditText)oMatrix.Columns.Item("2004").Cells.Item(i).Specific).Value;
                                        oreg.OcrCode2 = ((SAPbouiCOM.EditText)oMatrix.Columns.Item("2003").Cells.Item(i).Specific).Value;
                                        oreg.OcrCode3 = ((SAPbouiCOM.EditText)oMatrix.Columns.Item("2002").Cells.Item(i).Specific).Value;
                                        oreg.OcrCode4 = ((SAPbouiCOM.EditText)oMatrix.Columns.Item("2001").Cells.Item(i).Specific).Value;
                                        oreg.OcrCode5 = ((SAPbouiCOM.EditText)oMatrix.Columns.Item("2000").Cells.Item(i).Specific).Value;
                                        oreg.Project = ((SAPbouiCOM.EditText)oMatrix.Columns.Item("31").Cells.Item(i).Specific).Value;
                                        oIGE1.Add(oreg);

                                    }
                                }
                                // The record set is released after every row so that the next
                                // row's query starts from a fresh Globals.oRec.
                                Globals.Release(Globals.oRec);
                            }
                            // If no row qualified, no document is created and no message is shown.
                            if (oIGE1.Count > 0)
                            {
                                // The account is looked up by Globals.TipoSalida, the same value
                                // later written to U_SYP_TPOSALME.
                                Globals.Query = " SELECT \"U_Cuenta\" FROM \"@SYP_OTSM\" WHERE \"Code\" ='" + (Globals.TipoSalida ?? "").Replace("'", "''") + "'";
                                Globals.RunQuery(Globals.Query);
                                if (Globals.oRec.RecordCount > 0)
                                {
                                    CuentaContable = Globals.oRec.Fields.Item(0).Value.ToString();
                                    // An empty account is handled like a missing row: message box,
                                    // release, then throw to the catch.
                                    if (CuentaContable == "")
                                    {
                                        mensaje = "Se debe definir una cuenta contable para el tipo de salida '00'. Ir a la ruta\n";
                                        mensaje += "Gestión/Definiciones/Invetario/Tipo Salida Mercadería.";
                                        Globals.SBO_Application.MessageBox(mensaje);
                                        // The release happens before the throw because the throw
                                        // skips the release further down.
                                        Globals.Release(Globals.oRec);
                                        throw new Exception(mensaje);
                                    }
                                }
                                else
                                {
                                    mensaje = "Se debe definir una cuenta contable para el tipo de salida '00'. Ir a la ruta\n";
                                    mensaje += "Gestión/Definiciones/Invetario/Tipo Salida Mercadería.";
                                    Globals.SBO_Application.MessageBox(mensaje);
                                    Globals.Release(Globals.oRec);
                                    throw new Exception(mensaje);
                                }
                                Globals.Release(Globals.oRec);

                                // The document is built only after the account check passes, so a
                                // missing account never reaches the DI API.
                                SAPbobsCOM.Documents oOIGE = (SAPbobsCOM.Documents)Globals.oCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oInventoryGenExit); // DI - API
                                String fechalocal = oEditTextFecha.Value;
                                // The date field holds yyyyMMdd. For example, "20240315" becomes
                                // "15/03/2024", which is read as day/month/year in any culture.
                                fechalocal = fechalocal.Substring(6, 2) + "/" + fechalocal.Substring(4, 2) + "/" + fechalocal.Substring(0, 4);
                                oOIGE.DocDate = DateTime.ParseExact(fechalocal, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                                oOIGE.TaxDate = DateTime.ParseExact(fechalocal, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                                oOIGE.UserFields.Fields.Item("U_SYP_MDMT").Value = "99";
                                oOIGE.UserFields.Fields.Item("U_SYP_TPOSALME").Value = Globals.TipoSalida;
                                // The DI API company user name is recorded as the warehouse
                                // keeper.
                                oOIGE.UserFields.Fields.Item("U_SYP_ALMACENERO").Value = Globals.oCompany.UserName;
                                oOIGE.UserFields.Fields.Item("U_SYP_SOLICITANTE").Value = "99";
                                // Field "8" of the draft is stored as the base requisition, which
                                // links the exit to its request.
                                oOIGE.UserFields.Fields.Item("U_SYP_REQBASE").Value = oEditTextReqB.Value;
                                foreach (IGE1 oIGEk in oIGE1)
                                {
                                    // Each item's values are written to the current DI API line,
                                    // and Lines.Add then moves to a new line for the next item.
                                    oOIGE.Lines.ItemCode = oIGEk.ItemCode;
                                    oOIGE.Lines.ItemDescription = oIGEk.Dscription;
                                    oOIGE.Lines.Quantity = oIGEk.Quantity;
                                    oOIGE.Lines.WarehouseCode = oIGEk.WhsCode;
                                    oOIGE.Lines.CostingCode = oIGEk.OcrCode;
                                    oOIGE.Lines.CostingCode2 = oIGEk.OcrCode2;
                                    oOIGE.Lines.CostingCode3 = oIGEk.OcrCode3;
                                    oOIGE.Lines.CostingCode4 = oIGEk.OcrCode4;
                                    oOIGE.Lines.CostingCode5 = oIGEk.OcrCode5;
                                    oOIGE.Lines.ProjectCode = oIGEk.Project;
                                    oOIGE.Lines.Add();
                                }
                                // Add returns 0 on success; any other value makes GetLastError
                                // supply the code and text of the failure.
                                if (!oOIGE.Add().Equals(0))
                                {
                                    Globals.oCompany.GetLastError(out DI_API_code, out DI_API_mssg);
                                    Globals.SBO_Application.MessageBox(DI_API_mssg);
                                    // The throw sends the same DI API text to the catch, so it
                                    // shows in a message box and again in the status bar.
                                    throw new Exception(DI_API_mssg);
                                }
                                else
                                {
                                    // The success message is shown only after the DI API accepted
                                    // the document.
                                    Globals.SBO_Application.MessageBox("Salida Automática Creada Correctamente");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { Globals.SBO_Application.SetStatusBarMessage(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, true); }
        }
        internal static void Ejecutar(String DocEntryRequerimiento)
        {
            if (DocEntryRequerimiento != "")
            {
            }
        }
        #endregion
    }
}
