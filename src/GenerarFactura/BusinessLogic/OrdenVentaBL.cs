/*
 * Drives two SAP Business One screens through the UI API and writes documents through the DI API.
 * On the import form, CargarFormulario opens the form once and ComboSelect fills the series combo
 * from the chosen document type. ItemPressed then searches rows, picks a file, reads a fixed-width
 * text file into Globals.objListEstructura and hands it to OrdenVentaDA.Insertar2, or creates one
 * invoice per matrix row. On the sales order form, CrearBoton adds a button and Ejecutar validates
 * the document, then GenerarDocumentos splits each open order line into several invoices, each
 * paid by an incoming payment. State is shared through Globals: the query text, the record sets
 * oRec and oRec2, the parsed lists, and flags such as TSC that an earlier step sets for a later
 * one.
 */
using GenerarFacturas.App;
using GenerarFacturas.GenerarFactura.DataAccess;
using GenerarFacturas.GenerarFactura.Model;
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace GenerarFacturas.GenerarFactura.BusinessLogic
{
    partial class OrdenVentaBL
    {
        /// <summary>
        /// Opens the import form only once, keyed by the unique ID FrmImpRec_2. Whether the form
        /// was found or just built, it is then placed at top 50, left 200 and shown.
        /// </summary>
        public static void CargarFormulario()
        {
            SAPbouiCOM.Form oFormImpRec = null;
            try
            {
                // Succeeds only when a form with this UID is already open, in which case the user
                // is only told so.
                oFormImpRec = Globals.SBO_Application.Forms.Item("FrmImpRec_2");
                Globals.SBO_Application.MessageBox("El formulario ya se encuentra abierto.", 1, "Ok", "", "");
            }
            catch
            {
                // Forms.Item throws when no form has that UID, and that failure is what leads to
                // building the form here.
                SAPbouiCOM.FormCreationParams objFormCreationParams = null;
                objFormCreationParams = Globals.SBO_Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_FormCreationParams);
                objFormCreationParams.BorderStyle = SAPbouiCOM.BoFormBorderStyle.fbs_Sizable;
                objFormCreationParams.FormType = "FrmImpRec";
                // Must equal the UID looked up above, or a second call would build another copy
                // instead of reporting the open one.
                objFormCreationParams.UniqueID = "FrmImpRec_2";
                string FormName = @"\ImpRecaudacion.srf";
                // The layout comes from the .srf XML text returned by Globals.LoadFromXML, which
                // takes the file name by ref.
                objFormCreationParams.XmlData = Globals.LoadFromXML(ref FormName);
                oFormImpRec = Globals.SBO_Application.Forms.AddEx(objFormCreationParams);

                SAPbouiCOM.Matrix oMatrix = (SAPbouiCOM.Matrix)oFormImpRec.Items.Item("Item_12").Specific;
                SAPbouiCOM.ComboBox objCbx = (SAPbouiCOM.ComboBox)oFormImpRec.Items.Item("Item_16").Specific;
                // Fills the document-type combo Item_16 from @SYP_TPODOC, with Name shortened by
                // SUBSTRING. The query text is kept in Globals.Query, which later queries
                // overwrite.
                Globals.Query = "SELECT \"Code\" as \"Code\", SUBSTRING(\"U_SYP_TDDD\",0,50) as \"Name\" FROM \"@SYP_TPODOC\"";
                OrdenVentaDA.CargarCombo(Globals.Query, objCbx);
                oMatrix.AutoResizeColumns();
            }
            // Runs for both the new and the already open form, so an open form is moved back to
            // this position and made visible again.
            oFormImpRec.Top = 50;
            oFormImpRec.Left = 200;
            oFormImpRec.Visible = true;
        }

        internal static void ComboSelect(SAPbouiCOM.Form oForm, int FormType, string FormTypeEx, string ItemUID)
        {
            if (FormTypeEx == "FrmImpRec")
                if (ItemUID == "Item_16")
                {
                    SAPbouiCOM.ComboBox objCbx1 = (SAPbouiCOM.ComboBox)oForm.Items.Item("Item_16").Specific;
                    SAPbouiCOM.ComboBox objCbx2 = (SAPbouiCOM.ComboBox)oForm.Items.Item("Item_19").Specific;
                    // Single quotes in the chosen value are doubled so it stays one SQL string
                    // literal, e.g. O'B becomes 'O''B'.
                    Globals.Query = "SELECT \"U_SYP_NDSD\" as \"Code\", \"U_SYP_NDSD\" as \"Name\" FROM \"@SYP_NUMDOC\" WHERE \"U_SYP_NDTD\" = '" + objCbx1.Value.Replace("'", "''") + "' ";
                    OrdenVentaDA.CargarCombo(Globals.Query, objCbx2);
                }
        }

        /// <summary>
        /// Dispatches button presses on the import form by item UID: Item_13 creates invoices from
        /// the matrix, Item_4 reloads the matrix, Item_6 fills the file path into Item_3, and
        /// Item_7 imports that file. Item_7 is tested in its own if after the else-if chain.
        /// </summary>
        internal static void ItemPressed(SAPbouiCOM.Form oForm, int FormType, string FormTypeEx, string ItemUID)
        {
            if (ItemUID == "Item_13")
            {
                SAPbouiCOM.Matrix oMatrix = (SAPbouiCOM.Matrix)oForm.Items.Item("Item_12").Specific;
                SAPbobsCOM.Documents oInv = null;
                int lRetCode = 0;
                int lErrCode = 0;
                string sErrMsg = "";
                // Matrix rows are 1-based, so the loop runs from 1 to VisualRowCount inclusive.
                // Each row has its own transaction: a failing row is rolled back and rethrown,
                // which ends the loop, while rows committed before it stay.
                for (int i = 1; i <= oMatrix.VisualRowCount; i++)
                {
                    try
                    {
                        // Row values are read as cell text: Col_1 and Col_9 hold the dates, Col_4
                        // the user code and Col_7 the collection currency.
                        string fechaMovimiento = (((SAPbouiCOM.EditText)oMatrix.Columns.Item("Col_1").Cells.Item(i).Specific).Value);
                        string fechaVencimiento = (((SAPbouiCOM.EditText)oMatrix.Columns.Item("Col_9").Cells.Item(i).Specific).Value);
                        string codigoUsuario = (((SAPbouiCOM.EditText)oMatrix.Columns.Item("Col_4").Cells.Item(i).Specific).Value);
                        string monedaCobro = (((SAPbouiCOM.EditText)oMatrix.Columns.Item("Col_7").Cells.Item(i).Specific).Value);
                        string cardCode = null;
                        string codMoneda = null;

                        // The transaction starts before anything else is built, so every exception
                        // below, date parsing included, reaches the rollback in the catch.
                        Globals.StartTransaction();

                        oInv = (SAPbobsCOM.Documents)Globals.oCompany.GetBusinessObject(BoObjectTypes.oInvoices);
                        GC.Collect();
                        oInv.DocumentSubType = SAPbobsCOM.BoDocumentSubType.bod_None;
                        // ParseExact with the invariant culture needs exactly eight digits, year
                        // then month then day. An empty or differently formatted cell throws and
                        // rolls back this row.
                        oInv.DocDate = DateTime.ParseExact(fechaMovimiento, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                        // The Col_9 date feeds both TaxDate and DocDueDate.
                        oInv.TaxDate = DateTime.ParseExact(fechaVencimiento, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                        oInv.DocDueDate = DateTime.ParseExact(fechaVencimiento, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                        // cardCode stays null when no business partner is found for the user code.
                        ObtenerCardCode(codigoUsuario, ref cardCode);
                        oInv.CardCode = cardCode;
                        ObtenerMoneda(monedaCobro, ref codMoneda);
                        oInv.DocCurrency = codMoneda;
                        // A service-type invoice, so its lines are by account rather than by item.
                        oInv.DocType = SAPbobsCOM.BoDocumentTypes.dDocument_Service;
                        oInv.Lines.Add();
                        GC.Collect();

                        // Add returns 0 on success. Otherwise the DI API's last error text becomes
                        // the exception message, and the catch turns that into a rollback.
                        lRetCode = oInv.Add();
                        if (lRetCode != 0)
                        {
                            Globals.oCompany.GetLastError(out lErrCode, out sErrMsg);
                            throw new Exception(sErrMsg);
                        }
                        else
                        {
                        }

                        Globals.CommitTransaction();
                    }
                    catch (Exception ex)
                    {
                        // The rollback runs before the exception leaves the method, so the
                        // transaction opened for this row does not stay open.
                        Globals.RollBackTransaction();
                        throw ex;
                    }
                }
            }
            else if (ItemUID == "Item_4")//SEARCH
            {
                // With an empty date box no filter is built and ActualizarMatrix gets an empty
                // string. Otherwise it gets a WHERE on FECHA_VENCIMIENTO with the typed value,
                // quotes doubled and padded with a tab and newline.
                SAPbouiCOM.EditText txtFechaVencimiento = (SAPbouiCOM.EditText)oForm.Items.Item("Item_1").Specific;
                SAPbouiCOM.Matrix oMatrix = (SAPbouiCOM.Matrix)oForm.Items.Item("Item_12").Specific;
                string whereConcat = "";
                if (txtFechaVencimiento.Value != "")
                {
                    whereConcat = "\t\t WHERE \"FECHA_VENCIMIENTO\" = '" + txtFechaVencimiento.Value.Replace("'", "''") + "' \n";
                }
                OrdenVentaDA.ActualizarMatrix(oForm, whereConcat);
            }
            else if (ItemUID == "Item_6")
            {
                // Item_3 is the same text box that Item_7 later reads the file path from.
                Globals.OpenFile(oForm, "Item_3");
            }

            if (ItemUID == "Item_7")
            {
                SAPbouiCOM.EditText txtDireccionArchivo = (SAPbouiCOM.EditText)oForm.Items.Item("Item_3").Specific;
                // Only the file name, without its folder, goes to Insertar2; a path ending in
                // rec.txt gives rec.txt.
                string sNombreArchivo = Path.GetFileName(txtDireccionArchivo.Value);
                // The file is parsed before the transaction starts, so a malformed file throws
                // here with nothing to roll back.
                LeerTXT(oForm);
                CargarClase();
                try
                {
                    // The whole file's groups are inserted in one transaction, so a failure leaves
                    // none of them written.
                    Globals.StartTransaction();
                    OrdenVentaDA.Insertar2(Globals.objListEstructura, sNombreArchivo);
                    Globals.CommitTransaction();
                }
                catch (Exception ex)
                {
                    // Any failure in Insertar2 rolls back the insert and is rethrown with a prefix
                    // added to the message, which is also kept in Globals.Error.
                    Globals.RollBackTransaction();
                    Globals.Error = "Ha ocurrido un problema ." + ex.Message;
                    throw new Exception(Globals.Error);
                }
            }
        }

        /// <summary>
        /// Looks up a business partner from a user code: a trimmed length of 9 or 10 is matched
        /// against CardCode itself, and a length of 8 against the tax number LicTradNum. The first
        /// matching row sets CardCode through the ref parameter, and with no row it keeps its
        /// incoming value.
        /// </summary>
        private static void ObtenerCardCode(string CodUsuario, ref string CardCode)
        {
            if (CodUsuario.Trim().Length == 9 || CodUsuario.Trim().Length == 10)//Validamos codigo de usuario
            {
                Globals.Query = "SELECT \"CardCode\" FROM \"OCRD\" WHERE \"CardCode\" = '" + CodUsuario.Trim().Replace("'", "''") + "' ";
            }
            else if (CodUsuario.Trim().Length == 8)//Validamos DNI
            {
                Globals.Query = "SELECT \"CardCode\" FROM \"OCRD\" WHERE \"LicTradNum\" = '" + CodUsuario.Trim().Replace("'", "''") + "' ";
            }
            // RunQuery fills Globals.oRec, which is read and released here before any other query
            // reuses it.
            Globals.RunQuery(Globals.Query);
            if (!Globals.oRec.EoF) CardCode = Globals.oRec.Fields.Item("CardCode").Value;
            Globals.Release(Globals.oRec);
        }

        /// <summary>
        /// The invoice currency is the row's currency text without its padding.
        /// </summary>
        private static void ObtenerMoneda(string MonedaCobro, ref string CodMoneda)
        {
            CodMoneda = MonedaCobro.Trim();
        }

        /// <summary>
        /// Shows the parsed groups in matrix Item_12. Rows are written into the form's data table
        /// DT_0, its columns are bound to the matrix columns with the same IDs, and then the matrix
        /// is loaded. The order matters, because LoadFromDataSource shows only what is already
        /// bound and filled.
        /// </summary>
        private static void EscribirGrilla(SAPbouiCOM.Form oForm)
        {
            SAPbouiCOM.Matrix MatrizEstructuras = (SAPbouiCOM.Matrix)oForm.Items.Item("Item_12").Specific;
            SAPbouiCOM.DataTable dtEstructura = oForm.DataSources.DataTables.Item("DT_0");
            SetDataTableToForm(ref dtEstructura, Globals.objListEstructura);
            BindDataTableToForm(ref dtEstructura, ref MatrizEstructuras);
            GetDataFromDataSource(ref MatrizEstructuras);
        }

        private static void GetDataFromDataSource(ref SAPbouiCOM.Matrix oMatrix)
        {
            // The exception is rethrown to the caller, and GC.Collect in finally runs whether the
            // load fails or not.
            try { oMatrix.LoadFromDataSource(); oMatrix.AutoResizeColumns(); }
            catch (Exception ex) { throw ex; }
            finally { GC.Collect(); }
        }

        /// <summary>
        /// Binds the seven columns Col_0 to Col_4, Col_11 and Col_12, the same ones
        /// SetDataTableToForm writes, to data table columns of the same names.
        /// </summary>
        private static void BindDataTableToForm(ref SAPbouiCOM.DataTable oDataTable, ref SAPbouiCOM.Matrix oMatrix)
        {
            try
            {
                oMatrix.Columns.Item("Col_0").DataBind.Bind(oDataTable.UniqueID, "Col_0");
                oMatrix.Columns.Item("Col_1").DataBind.Bind(oDataTable.UniqueID, "Col_1");
                oMatrix.Columns.Item("Col_2").DataBind.Bind(oDataTable.UniqueID, "Col_2");
                oMatrix.Columns.Item("Col_3").DataBind.Bind(oDataTable.UniqueID, "Col_3");
                oMatrix.Columns.Item("Col_4").DataBind.Bind(oDataTable.UniqueID, "Col_4");
                oMatrix.Columns.Item("Col_11").DataBind.Bind(oDataTable.UniqueID, "Col_11");
                oMatrix.Columns.Item("Col_12").DataBind.Bind(oDataTable.UniqueID, "Col_12");
            }
            catch (Exception ex) { throw ex; }
            finally { GC.Collect(); }
        }

        /// <summary>
        /// Flattens groups into grid rows: one data-table row per detail record, repeating the
        /// group's total amount, company account and service sequence on each. For example, two
        /// groups with 3 and 2 details give 5 rows, read from Globals.objListEstructura.
        /// </summary>
        private static void SetDataTableToForm(ref SAPbouiCOM.DataTable oDataTable, System.Collections.Generic.List<Estructura> LstEstructura)
        {
            try
            {
                int iEstructura = 0;
                int iDetalle = 0;
                int oRows = 0;
                // Old rows are cleared first, so a repeated call replaces the grid contents
                // instead of adding to them.
                if (oDataTable.Rows.Count > 0)
                {
                    oDataTable.Rows.Clear();
                }
                foreach (var item in Globals.objListEstructura)
                {
                    iDetalle = 0;
                    foreach (var item2 in Globals.objListEstructura[iEstructura].Detalle)
                    {
                        // Rows.Add(1) appends one row, and its index, Count - 1, is the row every
                        // SetValue below writes to.
                        oDataTable.Rows.Add(1);
                        oRows = oDataTable.Rows.Count;
                        // iEstructura and iDetalle count along with the two foreach loops, so
                        // these indexed reads fetch the same objects as item and item2.
                        oDataTable.SetValue("Col_0", oRows - 1, Globals.objListEstructura[iEstructura].Detalle[iDetalle].CodigoUsuario.ToString());
                        oDataTable.SetValue("Col_1", oRows - 1, Globals.objListEstructura[iEstructura].Detalle[iDetalle].NombreUsuario.ToString());
                        oDataTable.SetValue("Col_2", oRows - 1, Globals.objListEstructura[iEstructura].Detalle[iDetalle].FechaPago.ToString());
                        oDataTable.SetValue("Col_3", oRows - 1, Globals.objListEstructura[iEstructura].Detalle[iDetalle].MonedaCobro.ToString());
                        // A group enters the list only at its T record, right after TotalxConc is
                        // set, so groups built by LeerTXT always have it.
                        oDataTable.SetValue("Col_4", oRows - 1, Globals.objListEstructura[iEstructura].TotalxConc.Importe.ToString());
                        oDataTable.SetValue("Col_11", oRows - 1, Globals.objListEstructura[iEstructura].CuentaEmpresa.ToString());
                        oDataTable.SetValue("Col_12", oRows - 1, Globals.objListEstructura[iEstructura].SecuenciaServicio.ToString());
                        iDetalle++;
                    }
                    iEstructura++;
                }
            }
            catch (Exception ex) { throw ex; }
            finally { GC.Collect(); }
        }

        /// <summary>
        /// Cuts a fixed-width field of iLongitud characters starting at zero-based iInicial; offset
        /// 15, length 3 gives the 16th to 18th characters. A line too short for the field makes
        /// Substring throw ArgumentOutOfRangeException, which aborts the read.
        /// </summary>
        private static string ObtenerCadena(string sLinea, int iInicial, int iLongitud)
        {
            return sLinea.Substring(iInicial, iLongitud);
        }

        private static void CargarClase()
        {
        }

        /// <summary>
        /// Parses the fixed-width file named in Item_3 into Globals.objListEstructura, choosing the
        /// record type by the first character. An H record opens a group with a fresh detail list,
        /// each D record is appended to that list, and a T record copies the list into the group,
        /// attaches the concept totals and stores the group.
        /// </summary>
        private static void LeerTXT(SAPbouiCOM.Form oForm)
        {
            string sLinea;
            SAPbouiCOM.EditText txtDireccionArchivo = (SAPbouiCOM.EditText)oForm.Items.Item("Item_3").Specific;

            // A StreamReader given only a path reads UTF-8 unless a byte order mark says
            // otherwise.
            System.IO.StreamReader archivo = new System.IO.StreamReader(txtDireccionArchivo.String);
            // Only this file's groups are imported.
            Globals.objListEstructura.Clear();
            // An empty line makes Substring(0, 1) throw. Lines starting with any other letter are
            // ignored. The file is closed however the loop ends.
            using (archivo)
            while ((sLinea = archivo.ReadLine()) != null)
            {
                // Every record type reads its FinRegistro field at offset 179, so each H, D or T
                // line must be at least 180 characters long or Substring throws.
                if (sLinea.Substring(0, 1) == "H")
                {
                    Globals.objEstructura2 = new Estructura();
                    Globals.objEstructura2.TipoRegistro = ObtenerCadena(sLinea, 0, 1);
                    Globals.objEstructura2.CuentaEmpresa = ObtenerCadena(sLinea, 1, 14);
                    // int.Parse accepts leading and trailing spaces but throws on any other
                    // non-digit in the field.
                    Globals.objEstructura2.SecuenciaServicio = int.Parse(ObtenerCadena(sLinea, 15, 3));
                    Globals.objEstructura2.Documentos = int.Parse(ObtenerCadena(sLinea, 18, 7));
                    // double.Parse follows the current culture, so whether a '.' or ',' in an
                    // amount is read as the decimal separator depends on the machine's settings.
                    Globals.objEstructura2.TotalSoles = double.Parse(ObtenerCadena(sLinea, 25, 15));
                    Globals.objEstructura2.TotalDolares = double.Parse(ObtenerCadena(sLinea, 40, 12));
                    Globals.objEstructura2.FechaMovimiento = ObtenerCadena(sLinea, 52, 8);
                    Globals.objEstructura2.Filler = ObtenerCadena(sLinea, 60, 119);
                    Globals.objEstructura2.FinRegistro = ObtenerCadena(sLinea, 179, 1);
                    // A new list for each H record keeps each group's details apart.
                    Globals.objLstDetalle = new List<Detalle>();
                }
                else if (sLinea.Substring(0, 1) == "D")
                {
                    Globals.objDetalle = new Detalle();
                    Globals.objDetalle.TipoRegistro = ObtenerCadena(sLinea, 0, 1);
                    Globals.objDetalle.CuentaEmpresa = ObtenerCadena(sLinea, 1, 14);
                    Globals.objDetalle.SecuenciaServicio = int.Parse(ObtenerCadena(sLinea, 15, 3));
                    Globals.objDetalle.CodigoUsuario = ObtenerCadena(sLinea, 18, 15);
                    Globals.objDetalle.NumeroRecibo = ObtenerCadena(sLinea, 33, 15);
                    Globals.objDetalle.NombreUsuario = ObtenerCadena(sLinea, 48, 20);
                    Globals.objDetalle.MonedaCobro = ObtenerCadena(sLinea, 68, 4);
                    Globals.objDetalle.Importe1 = double.Parse(ObtenerCadena(sLinea, 72, 9));
                    Globals.objDetalle.Importe2 = double.Parse(ObtenerCadena(sLinea, 81, 9));
                    Globals.objDetalle.Importe3 = double.Parse(ObtenerCadena(sLinea, 90, 9));
                    Globals.objDetalle.Importe4 = double.Parse(ObtenerCadena(sLinea, 99, 9));
                    Globals.objDetalle.Importe5 = double.Parse(ObtenerCadena(sLinea, 108, 9));
                    Globals.objDetalle.Importe6oMora = double.Parse(ObtenerCadena(sLinea, 117, 9));
                    Globals.objDetalle.FechaVencimiento = ObtenerCadena(sLinea, 126, 8);
                    Globals.objDetalle.FechaPago = ObtenerCadena(sLinea, 134, 8);
                    Globals.objDetalle.TipoPago = ObtenerCadena(sLinea, 142, 1);
                    Globals.objDetalle.MedioPago = ObtenerCadena(sLinea, 143, 1);
                    Globals.objDetalle.NumeroOperacion = ObtenerCadena(sLinea, 144, 13);
                    Globals.objDetalle.ReferenciaCobro = ObtenerCadena(sLinea, 157, 20);
                    Globals.objDetalle.Filler = ObtenerCadena(sLinea, 177, 2);
                    Globals.objDetalle.FinRegistro = ObtenerCadena(sLinea, 179, 1);
                    // Details collect in the list opened by the most recent H record.
                    Globals.objLstDetalle.Add(Globals.objDetalle);
                }
                else if (sLinea.Substring(0, 1) == "T")
                {
                    // The group gets a copy of the detail list, so the working list object itself
                    // is not shared with the group.
                    Globals.objEstructura2.Detalle = new List<Detalle>(Globals.objLstDetalle);
                    Globals.objTotalxConcepto = new TotalxConcepto();
                    Globals.objTotalxConcepto.TipoRegistro = ObtenerCadena(sLinea, 0, 1);
                    Globals.objTotalxConcepto.CuentaEmpresa = ObtenerCadena(sLinea, 1, 14);
                    Globals.objTotalxConcepto.SecuenciaServicio = int.Parse(ObtenerCadena(sLinea, 15, 3));
                    Globals.objTotalxConcepto.CodigoConcepto = int.Parse(ObtenerCadena(sLinea, 18, 2));
                    Globals.objTotalxConcepto.DescripcionConcepto = ObtenerCadena(sLinea, 20, 30);
                    Globals.objTotalxConcepto.CuentaAbono = ObtenerCadena(sLinea, 50, 14);
                    Globals.objTotalxConcepto.Importe = double.Parse(ObtenerCadena(sLinea, 64, 15));
                    Globals.objTotalxConcepto.Filler = ObtenerCadena(sLinea, 79, 100);
                    Globals.objTotalxConcepto.FinRegistro = ObtenerCadena(sLinea, 179, 1);
                    Globals.objEstructura2.TotalxConc = Globals.objTotalxConcepto;
                    // Groups are appended here, to the list cleared when the file was
                    // opened.
                    Globals.objListEstructura.Add(Globals.objEstructura2);
                }
            }
            archivo.Close();
        }

        /// <summary>
        /// Adds the Generar Boleta button BTN1 at a fixed position, but only to forms whose title
        /// is exactly Orden de venta. Any error from adding it is rethrown.
        /// </summary>
        internal static void CrearBoton(SAPbouiCOM.Form oForm)
        {
            if (oForm.Title == "Orden de venta")
            {
                try
                {
                    SAPbouiCOM.Item oButton = oForm.Items.Add("BTN1", SAPbouiCOM.BoFormItemTypes.it_BUTTON);
                    oButton.Left = 150;
                    oButton.Top = 540;
                    oButton.Width = 100;
                    oButton.Height = 20;
                    SAPbouiCOM.Button oBtn = (SAPbouiCOM.Button)oButton.Specific;
                    oBtn.Caption = "Generar Boleta";
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Handles BTN1 only while the sales order form is in OK mode. Document-level checks come
        /// first (they throw unless the type is 03, and they set Globals.TSC), then per-row checks
        /// that fill a fresh Globals.objLstConfba, then the tax combo state, then
        /// GenerarDocumentos. Any exception ends the sequence before the success message.
        /// </summary>
        internal static void Ejecutar(SAPbouiCOM.Form oForm, int FormType, string FormTypeEx, string ItemUID, int FormTypeCount)
        {
            if (ItemUID == "BTN1")
            {
                if (oForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                {
                    SAPbouiCOM.Matrix oMatrix = (SAPbouiCOM.Matrix)oForm.Items.Item("39").Specific;
                    SAPbouiCOM.EditText oCodeFactura = (SAPbouiCOM.EditText)oForm.Items.Item("4").Specific;
                    Globals.objLstConfba = new List<Confba>();
                    SAPbouiCOM.ComboBox CmbIndImp = (SAPbouiCOM.ComboBox)oForm.Items.Item("10000329").Specific;
                    ValidacionesNivelDocumento(oForm, FormType, FormTypeEx, FormTypeCount);


                    // The loop stops before VisualRowCount, so with 4 visible rows it checks rows
                    // 1 to 3.
                    for (int i = 1; i < oMatrix.VisualRowCount; i++)
                    {
                        string codigoServicio = ((SAPbouiCOM.EditText)oMatrix.Columns.Item("1").Cells.Item(i).Specific).Value;
                        // Each call also shows the tax-indicator prompt, so the user is asked once
                        // per checked row.
                        ValidacionesNivelDetalle(oForm, oCodeFactura.Value, codigoServicio);

                    }

                    // The combo is disabled only when both flags are true; any other combination
                    // enables it.
                    if (Globals.DocTypeServicio == true && Globals.TSC == true)
                    {
                        CmbIndImp.Item.Enabled = false;
                    }
                    else if (Globals.DocTypeServicio == false || Globals.TSC == false)
                    {
                        CmbIndImp.Item.Enabled = true;
                    }
                    // Runs after the combo state is set, and an exception from it skips the
                    // Proceso Concluido message.
                    GenerarDocumentos(oForm, oMatrix);
                    Globals.SBO_Application.MessageBox("Proceso Concluido", 1, "Ok", "", "");
                }
            }
        }

        /// <summary>
        /// Reads the open lines (LineStatus 'O') of the sales order whose DocEntry is
        /// Globals.DocEntryOV, and for each line creates invoices based on it, each followed by an
        /// incoming payment applying the same amount. Dates, customer, currency and rate come from
        /// the order form's items. Globals.oRec holds the order lines for the whole outer loop, so
        /// the invoice lookup uses the second record set oRec2.
        /// </summary>
        private static void GenerarDocumentos(SAPbouiCOM.Form oForm, SAPbouiCOM.Matrix oMatrix)
        {
            SAPbobsCOM.Documents oInv = null;
            SAPbobsCOM.Payments oPmn = null;
            int lRetCode = 0;
            int lErrCode = 0;
            string sErrMsg = "";
            SAPbouiCOM.EditText EditDocDate = (SAPbouiCOM.EditText)oForm.Items.Item("10").Specific;
            SAPbouiCOM.EditText EditShippingDate = (SAPbouiCOM.EditText)oForm.Items.Item("12").Specific;
            SAPbouiCOM.EditText EditLastDate = (SAPbouiCOM.EditText)oForm.Items.Item("46").Specific;
            SAPbouiCOM.EditText EditCliente = (SAPbouiCOM.EditText)oForm.Items.Item("4").Specific;
            SAPbouiCOM.ComboBox CboxMoneda = (SAPbouiCOM.ComboBox)oForm.Items.Item("63").Specific;
            SAPbouiCOM.EditText EditCurrency = (SAPbouiCOM.EditText)oForm.Items.Item("64").Specific;

            Globals.Query = "SELECT \"DocEntry\",\"ObjType\",\"LineNum\",\"LineTotal\",\"Dscription\",\"AcctCode\",\"TaxCode\" FROM RDR1 WHERE \"DocEntry\" = '" + Globals.DocEntryOV + "' AND \"LineStatus\" = 'O'";
            Globals.RunQuery(Globals.Query);
            int DocEntryOV;
            int ObjType;
            int LineNum;
            double LineTotal;
            string Dscription;
            string AcctCode;
            string TaxCode;
            int DocEntryFac;
            int LineNumFac;
            double CantidadBoletas;
            double ImporteBoleta;
            // The record set is rewound before the loop, and its record count is written only to
            // the console.
            Globals.oRec.MoveFirst();
            Console.WriteLine("{0}", Globals.oRec.RecordCount);
            while (!Globals.oRec.EoF)
            {
                DocEntryOV = int.Parse(Globals.oRec.Fields.Item("DocEntry").Value.ToString());
                ObjType = int.Parse(Globals.oRec.Fields.Item("ObjType").Value.ToString());
                LineNum = int.Parse(Globals.oRec.Fields.Item("LineNum").Value.ToString());
                LineTotal = double.Parse(Globals.oRec.Fields.Item("LineTotal").Value.ToString());
                Dscription = Globals.oRec.Fields.Item("Dscription").Value.ToString();
                AcctCode = Globals.oRec.Fields.Item("AcctCode").Value.ToString();
                TaxCode = Globals.oRec.Fields.Item("TaxCode").Value.ToString();
                // The order line is split into CantidadBoletas invoices, each at most
                // Globals.Retencion. For example, a LineTotal of 1000 with Retencion 350 gives
                // ceiling(2.857) = 3 invoices.
                CantidadBoletas = Math.Ceiling(LineTotal / Globals.Retencion);
                // Rounded to 2 decimals: 1000 over 3 invoices gives 333.33.
                ImporteBoleta = Math.Round(LineTotal / CantidadBoletas, 2);
                double TotalBoletas = 0;
                // When LineTotal is 0, CantidadBoletas is 0 and the loop does not run, so no
                // invoice is created for that line.
                for (int i = 0; i < CantidadBoletas; i++)
                {
                    Console.WriteLine("Cantidad N° {0}", i);
                    // The last invoice takes the remainder so the amounts add up to LineTotal
                    // exactly: 333.33 + 333.33 + 333.34 = 1000.
                    if (i == CantidadBoletas - 1)
                    {
                        ImporteBoleta = LineTotal - TotalBoletas;
                    }
                    TotalBoletas += ImporteBoleta;
                    // Each invoice and its payment share one transaction. A failure rolls back
                    // only that pair and stops the process with its message; the pairs made
                    // before it stay.
                    try
                    {
                        //Factura
                        Globals.StartTransaction();
                        oInv = (SAPbobsCOM.Documents)Globals.oCompany.GetBusinessObject(BoObjectTypes.oInvoices);
                        GC.Collect();
                        oInv.DocumentSubType = SAPbobsCOM.BoDocumentSubType.bod_None;
                        // Form dates are read as yyyyMMdd text: item 10 gives DocDate, 46 TaxDate
                        // and 12 DocDueDate.
                        oInv.DocDate = DateTime.ParseExact(EditDocDate.Value, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                        oInv.TaxDate = DateTime.ParseExact(EditLastDate.Value, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                        oInv.DocDueDate = DateTime.ParseExact(EditShippingDate.Value, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                        oInv.CardCode = EditCliente.Value;
                        oInv.DocCurrency = CboxMoneda.Value;
                        oInv.DocRate = Convert.ToDouble(EditCurrency.Value);
                        oInv.DocType = SAPbobsCOM.BoDocumentTypes.dDocument_Service;
                        // The single service line copies the account, description and tax code
                        // from the order line and takes this invoice's share as LineTotal.
                        // BaseEntry, BaseType and BaseLine point back to the order line.
                        oInv.Lines.AccountCode = AcctCode;
                        oInv.Lines.ItemDescription = Dscription;
                        oInv.Lines.TaxCode = TaxCode;
                        oInv.Lines.LineTotal = ImporteBoleta;
                        oInv.Lines.BaseEntry = DocEntryOV;
                        oInv.Lines.BaseType = ObjType;
                        oInv.Lines.BaseLine = LineNum;
                        oInv.Lines.Add();
                        GC.Collect();

                        lRetCode = oInv.Add();
                        if (lRetCode != 0)
                        {
                            Globals.oCompany.GetLastError(out lErrCode, out sErrMsg);
                            throw new Exception(sErrMsg);
                        }
                        else
                        {
                            // GetNewObjectKey returns the new invoice's key as text. It is stored
                            // in Globals.DocEntryFAC and used to find the invoice line the payment
                            // will be applied to.
                            Globals.DocEntryFAC = Globals.oCompany.GetNewObjectKey();
                            Console.WriteLine("Factura N° {0} creada TransId {1}", i, Globals.DocEntryFAC);
                            //Pago
                            Globals.Query2 = "SELECT \"DocEntry\",\"ObjType\",\"LineNum\",\"LineTotal\",\"Dscription\",\"AcctCode\",\"TaxCode\" FROM INV1 WHERE \"DocEntry\" = '" + Globals.DocEntryFAC + "' AND \"LineStatus\" = 'O'";
                            // RunQuery2 fills oRec2 and leaves oRec on the current order line; the
                            // first returned row gives the invoice DocEntry and line number.
                            Globals.RunQuery2(Globals.Query2);
                            DocEntryFac = int.Parse(Globals.oRec2.Fields.Item("DocEntry").Value.ToString());
                            LineNumFac = int.Parse(Globals.oRec2.Fields.Item("LineNum").Value.ToString());
                            Globals.Release2(Globals.oRec2);
                            oPmn = (SAPbobsCOM.Payments)Globals.oCompany.GetBusinessObject(BoObjectTypes.oIncomingPayments);
                            // A customer payment by bank transfer of ImporteBoleta into a fixed
                            // transfer account, dated now, with fixed reference and remark texts.
                            oPmn.DocTypte = SAPbobsCOM.BoRcptTypes.rCustomer;
                            oPmn.CardCode = EditCliente.Value;
                            oPmn.DocCurrency = CboxMoneda.Value;
                            oPmn.DocRate = Convert.ToDouble(EditCurrency.Value);
                            oPmn.TransferAccount = "1041010001";
                            oPmn.TransferSum = ImporteBoleta;
                            oPmn.DocDate = DateTime.Now;
                            oPmn.TaxDate = DateTime.Now;
                            oPmn.TransferDate = DateTime.Now;
                            oPmn.Reference1 = "Ref1";
                            oPmn.Reference2 = "Ref2";
                            oPmn.JournalRemarks = "JR";
                            oPmn.Remarks = "Comments";
                            oPmn.CounterReference = "CR";
                            // Applied to the invoice line just found, with SumApplied and
                            // AppliedFC both set to ImporteBoleta, the same amount as TransferSum,
                            // so the whole transfer goes to this invoice.
                            oPmn.Invoices.DocEntry = DocEntryFac;
                            oPmn.Invoices.InvoiceType = SAPbobsCOM.BoRcptInvTypes.it_Invoice;
                            oPmn.Invoices.DocLine = LineNumFac;
                            oPmn.Invoices.SumApplied = ImporteBoleta;
                            oPmn.Invoices.AppliedFC = ImporteBoleta;
                            oPmn.Invoices.Add();
                            GC.Collect();

                            lRetCode = oPmn.Add();
                            if (lRetCode != 0)
                            {
                                Globals.oCompany.GetLastError(out lErrCode, out sErrMsg);
                                Console.WriteLine("ErrCode {0}  ErrMsg {1}", lErrCode, sErrMsg);
                                throw new Exception(sErrMsg);
                            }
                            else
                            {
                                Console.WriteLine("Pago N° {0}", i);
                            }
                        }
                        // Commits only after both the invoice and its payment were added.
                        Globals.CommitTransaction();
                    }
                    catch (Exception)
                    {
                        // Rolls back only this invoice and payment pair; the bare throw keeps the
                        // original exception for the caller.
                        Globals.RollBackTransaction();
                        throw;
                    }
                }
                // Moves to the next order line after all of this line's invoices are done.
                Globals.oRec.MoveNext();
            }

            Globals.Release(Globals.oRec);
        }

        private static void ValidacionesNivelDetalle(SAPbouiCOM.Form oForm, string oCardCode, string oCodigoServicio)
        {
            Globals.Query = "SELECT \"Name\" as \"Code\",\"U_SYP_DESC\" as \"Name\",\"U_SYP_ACCTCODE\" as \"AcctCode\" FROM \"@SYP_CONFBA\" WHERE \"Name\" = '" + oCardCode.Replace("'", "''") + "'";
            Globals.RunQuery(Globals.Query);
            Globals.oRec.MoveFirst();
            while (!Globals.oRec.EoF)
            {
                Confba objconfba = new Confba()
                {
                    CardCode = Globals.oRec.Fields.Item("Code").Value,
                    CodigoServicio = Globals.oRec.Fields.Item("Name").Value,
                    CuentaContable = Globals.oRec.Fields.Item("AcctCode").Value
                };
                Globals.objLstConfba.Add(objconfba);
                Globals.oRec.MoveNext();
            }
            Globals.Release(Globals.oRec);
            ValidarIndicadorImpuesto(oForm);
        }

        /// <summary>
        /// Asks the user to confirm. Any answer other than the first button, Si, throws, which
        /// stops Ejecutar before any documents are generated.
        /// </summary>
        private static void ValidarIndicadorImpuesto(SAPbouiCOM.Form oForm)
        {
            if (Globals.SBO_Application.MessageBox("El indicar de impuestos es diferentes a EXE_IGV. \n¿Desea Continuar bajo su responsabilidad?", 1, "Si", "No", "") != 1)
            {
                Globals.Error = "El documento debe ser tipo Boleta (03), debe cambiar de tipo para continuar.";
                throw new Exception(Globals.Error);
            }
        }

        /// <summary>
        /// The document-level check is ValidarTSC, which gets the form type and count it needs to
        /// read the form's user fields.
        /// </summary>
        private static void ValidacionesNivelDocumento(SAPbouiCOM.Form oForm, int FormType, string FormTypeEx, int FormTypeCount)
        {
            SAPbouiCOM.ComboBox CmbTipoDocCliente = (SAPbouiCOM.ComboBox)oForm.Items.Item("3").Specific;
            ValidarTSC(FormType, FormTypeCount);
        }

        /// <summary>
        /// Reads the user fields U_SYP_MDTD, U_SYP_MDSD and U_SYP_MDCD of the form given by
        /// FormType and FormTypeCount into Globals.Tipo, Serie and Correlativo. Any type other than
        /// 03 throws; for type 03 the series and number decide Globals.TSC.
        /// </summary>
        private static void ValidarTSC(int FormType, int FormTypeCount)
        {
            Globals.Tipo = Globals.GetUDFValue("U_SYP_MDTD", "EditText", FormType, FormTypeCount);
            Globals.Serie = Globals.GetUDFValue("U_SYP_MDSD", "EditText", FormType, FormTypeCount);
            Globals.Correlativo = Globals.GetUDFValue("U_SYP_MDCD", "EditText", FormType, FormTypeCount);
            // Nulls become empty strings so the comparisons below never see null, and a missing
            // type then fails the 03 check.
            if (Globals.Tipo == null)
            {
                Globals.Tipo = "";
            }
            if (Globals.Serie == null)
            {
                Globals.Serie = "";
            }
            if (Globals.Correlativo == null)
            {
                Globals.Correlativo = "";
            }
            if (Globals.Tipo != "03")
            {
                Globals.Error = "El documento debe ser tipo Boleta (03), debe cambiar de tipo para continuar.";
                throw new Exception(Globals.Error);
            }
            else
            {
                // TSC is true only when both the series and the correlative number are empty.
                if (Globals.Serie == "" && Globals.Correlativo == "")
                {
                    Globals.TSC = true;
                }
                else if (Globals.Serie != "" || Globals.Correlativo != "")
                {
                    Globals.TSC = false;
                }
            }
        }
    }
}
