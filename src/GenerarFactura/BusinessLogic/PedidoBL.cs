/*
 * Adds a "Generar Boleta" button to order forms and, when it is pressed, turns the open purchase
 * order lines flagged for migration into one service-type purchase delivery note. CrearBoton
 * places the button with the item ID "BTN2", which Ejecutar matches before doing anything.
 * Ejecutar takes its header values from the form's fields and its lines from a POR1 query keyed by
 * Globals.DocEntryPedido, which must already be set. It then adds the document inside a Globals
 * transaction. LoadFormMigrar either reports that the migration form is already open or builds it
 * from Migrar.srf.
 */
using GenerarFacturas.App;
using GenerarFacturas.GenerarFactura.Model;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GenerarFacturas.GenerarFactura.BusinessLogic
{
    class PedidoBL
    {
        internal static void CrearBoton(Form oForm)
        {
            // Only forms whose title is exactly one of these two strings get the button; any other
            // title leaves the form unchanged.
            if (oForm.Title == "Pedido" || oForm.Title == "Pedido [Autorizado]")
            {
                try
                {
                    // The ID "BTN2" is the value Ejecutar tests, so both places must change
                    // together.
                    Item ItemBoton = oForm.Items.Add("BTN2", BoFormItemTypes.it_BUTTON);
                    ItemBoton.Left = 150;
                    ItemBoton.Top = 540;
                    ItemBoton.Width = 100;
                    ItemBoton.Height = 20;
                    Button Boton = ItemBoton.Specific;
                    Boton.Caption = "Generar Boleta";
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        internal static void Ejecutar(Form oForm, int FormType, string FormTypeEx, string ItemUID, int FormTypeCount)
        {
            if (ItemUID == "BTN2")
            {
                // Runs only in OK mode; on a form in any other mode the click does nothing.
                if (oForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    Documents documento = null;
                    int respuesta = 0;
                    int codigoError;
                    string msjError = "";
                    EditText FechaContabilizacion = oForm.Items.Item("10").Specific;
                    EditText FechaVencimiento = oForm.Items.Item("12").Specific;
                    EditText FechaDocumento = oForm.Items.Item("46").Specific;
                    EditText CodigoCliente = oForm.Items.Item("4").Specific;
                    ComboBox Moneda = oForm.Items.Item("63").Specific;
                    EditText Tasa = oForm.Items.Item("64").Specific;

                    // Doubling single quotes keeps the key inside its literal, so a DocEntryPedido
                    // of 57 yields '57'. Only open lines with U_SYP_MIGRAR = 'Y' are read, so
                    // lines that are closed or not flagged are left out of the new document.
                    Globals.Query = "SELECT \"DocEntry\",\"ObjType\",\"LineNum\",\"LineTotal\",\"Dscription\",\"AcctCode\",\"TaxCode\" " +
                        "FROM POR1 WHERE \"DocEntry\" = '" + ("" + Globals.DocEntryPedido).Replace("'", "''") + "' AND \"LineStatus\" = 'O' AND \"U_SYP_MIGRAR\" = 'Y' ";
                    Globals.RunQuery(Globals.Query);
                    Globals.oRec.MoveFirst();
                    List<POR1> listadoPOR1 = new List<POR1>();
                    // Copies every row into POR1 objects so that the shared recordset can be
                    // released before the transaction starts. If no row matches, the list is empty
                    // and the loop below adds no lines.
                    while (!Globals.oRec.EoF)
                    {
                        POR1 por1 = new POR1
                        {
                            DocEntry = int.Parse(Globals.oRec.Fields.Item("DocEntry").Value.ToString()),
                            ObjType = int.Parse(Globals.oRec.Fields.Item("ObjType").Value.ToString()),
                            LineNum = int.Parse(Globals.oRec.Fields.Item("LineNum").Value.ToString()),
                            LineTotal = double.Parse(Globals.oRec.Fields.Item("LineTotal").Value.ToString()),
                            Dscription = Globals.oRec.Fields.Item("Dscription").Value.ToString(),
                            AcctCode = Globals.oRec.Fields.Item("AcctCode").Value.ToString(),
                            TaxCode = Globals.oRec.Fields.Item("TaxCode").Value.ToString()
                        };
                        listadoPOR1.Add(por1);
                        Globals.oRec.MoveNext();
                    }
                    Globals.Release(Globals.oRec);
                    try
                    {
                        Globals.StartTransaction();
                        documento = Globals.oCompany.GetBusinessObject(BoObjectTypes.oPurchaseDeliveryNotes);
                        documento.CardCode = CodigoCliente.Value;
                        // The date fields are parsed with the exact pattern yyyyMMdd, so any other
                        // text throws before Add runs, and the catch rolls back.
                        documento.DocDate = DateTime.ParseExact(FechaContabilizacion.Value, "yyyyMMdd", CultureInfo.InvariantCulture);
                        documento.TaxDate = DateTime.ParseExact(FechaDocumento.Value, "yyyyMMdd", CultureInfo.InvariantCulture);
                        documento.DocDueDate = DateTime.ParseExact(FechaVencimiento.Value, "yyyyMMdd", CultureInfo.InvariantCulture);
                        documento.DocType = BoDocumentTypes.dDocument_Service;
                        documento.DocCurrency = Moneda.Value;
                        documento.DocRate = Convert.ToDouble(Tasa.Value);
                        foreach (POR1 p in listadoPOR1)
                        {
                            // Each pass fills the current line and then calls Lines.Add to start a
                            // new one. BaseEntry, BaseType and BaseLine tie each line to the order
                            // line it came from.
                            documento.Lines.ItemDescription = p.Dscription;
                            documento.Lines.LineTotal = p.LineTotal;
                            documento.Lines.BaseEntry = p.DocEntry;
                            documento.Lines.BaseType = p.ObjType;
                            documento.Lines.BaseLine = p.LineNum;
                            documento.Lines.AccountCode = p.AcctCode;
                            documento.Lines.Add();
                        }
                        GC.Collect();
                        // A nonzero result fails with its error text, like any exception below.
                        respuesta = documento.Add();
                        if (respuesta != 0)
                        {
                            Globals.oCompany.GetLastError(out codigoError, out msjError);
                            Console.WriteLine("{0}", msjError);
                            throw new Exception(msjError);
                        }
                        Globals.CommitTransaction();
                    }
                    catch (Exception)
                    {
                        // Any exception ends in a rollback and goes up to the caller, which shows
                        // its message; "Proceso Concluido" appears only after a commit.
                        Globals.RollBackTransaction();
                        throw;
                    }
                    finally
                    {
                        // Runs on success and on failure alike, so the document object is released
                        // whichever path is taken.
                        Globals.Release(documento);
                    }
                    Globals.SBO_Application.MessageBox("Proceso Concluido", 1, "Ok", "", "");
                }
            }
        }
        public static void LoadFormMigrar()
        {
            Form oForm = null;
            try
            {
                // Looking up the unique ID "FrmMigrar_2" throws when no such form is open, so the
                // catch branch is where the form gets created.
                oForm = Globals.SBO_Application.Forms.Item("FrmMigrar_2");
                Globals.SBO_Application.MessageBox("El formulario ya se encuentra abierto.", 1, "Ok", "", "");
            }
            catch
            {
                FormCreationParams creationPackage;
                creationPackage = Globals.SBO_Application.CreateObject(BoCreatableObjectType.cot_FormCreationParams);
                creationPackage.BorderStyle = BoFormBorderStyle.fbs_Sizable;
                creationPackage.FormType = "FrmMigrar";
                creationPackage.UniqueID = "FrmMigrar_2";
                string ruta = @"\Migrar.srf";
                // The path starts with a backslash and is handed to Globals.LoadFromXML, which
                // builds the form's XML from it.
                creationPackage.XmlData = Globals.LoadFromXML(ref ruta);
                oForm = Globals.SBO_Application.Forms.AddEx(creationPackage);
            }
            // The position and visibility are set in both branches, so an already open form is
            // also moved and shown.
            oForm.Top = 50;
            oForm.Left = 75;
            oForm.Visible = true;
        }
    }
}
