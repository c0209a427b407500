/*
 * Connects the add-in to the running SAP Business One client and routes its UI events to the
 * business-logic classes. The constructor attaches through Connect, and only if that succeeds does
 * it set up structure, filters and menus and subscribe four handlers; on failure it flags
 * Globals.continuar so Program skips the message loop. Item events call CrearBoton on order forms
 * 139 and 142 when they load and pass presses and combo selections to the business-logic classes.
 * Form data events record the DocEntry of loaded orders in Globals and, after a document is added
 * on form 170 or 60091, query paid serial-managed invoices and pass any rows to
 * ClassAcondic.ItemPressed2. Menu clicks open three custom forms, and five application events end
 * the message loop, with all shared state kept in Globals.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

using System.Data.SqlClient;
using System.Data;
using System.Security.Cryptography;
using SAPbobsCOM;
using SAPbouiCOM;
using Microsoft.VisualBasic;
using DataTable = System.Data.DataTable;


namespace GenerarFacturas.App
{
    /// <summary>
    /// Holds no fields; every handler reads and writes its state through the static Globals class:
    /// client object, query text, recordset and DocEntry strings.
    /// </summary>
    public class Main
    {
        /// <summary>
        /// Attaches to the client and its company; on failure sets Globals.continuar and returns.
        /// Then creates the user fields, sets the event filters, adds the menus and registers the
        /// handlers.
        /// </summary>
        public Main()
        {
            Connect.SetApplication();
            if (Globals.SBO_Application == null || !Connect.ConnectToCompany())
            {
                // Program runs the message loop only while continuar is 0, so setting 1 here ends
                // the process right after construction, with no handlers subscribed.
                Globals.continuar = 1;
                return;
            }
            // These setup calls run only after a successful company connection, and in this order;
            // the handlers are subscribed last, after filters and menus are in place.
            Structure.CreateStruct();
            Connect.SetFilters();
            Menu.AddMenuItems();
            Globals.SBO_Application.AppEvent += SBO_Application_AppEvent;
            Globals.SBO_Application.MenuEvent += SBO_Application_MenuEvent;
            Globals.SBO_Application.ItemEvent += SBO_Application_ItemEvent;
            Globals.SBO_Application.FormDataEvent += SBO_Application_FormDataEvent;
        }

        //Eventos de la Interfaz de SAP COM.
        private void SBO_Application_ItemEvent(string FormUID, ref ItemEvent pVal, out bool BubbleEvent)
        {
            // BubbleEvent stays true unless an exception occurs. Only after-events reach the
            // handlers, so the client's own processing is never cancelled, and a form that is
            // still loading (not yet in Forms during its before-event) is never looked up.
            BubbleEvent = true;

            // Form type "0" is skipped entirely. The single & evaluates both operands, which for
            // these bools gives the same result as &&.
            if (pVal.FormTypeEx != "0" & pVal.BeforeAction == false)
            {
                try
                {

                    // The form lookup runs for every after-event outside form type "0", so a form
                    // that cannot be found lands in the catch below.
                    SAPbouiCOM.Form DocForm = Globals.SBO_Application.Forms.Item(pVal.FormUID);

                    // The conditions below are independent ifs, not else-ifs, so every branch
                    // whose test matches runs for the same event.
                    if (pVal.EventType == BoEventTypes.et_ITEM_PRESSED & pVal.FormTypeEx=="Acond" & pVal.Action_Success == true)
                    {
                        Acondicionamiento.ClassAcondic.ItemPressed(DocForm, pVal.FormType, pVal.FormTypeEx, pVal.ItemUID);
                    }
                    if (pVal.EventType == BoEventTypes.et_ITEM_PRESSED & pVal.FormTypeEx == "FrmImpRec" & pVal.Action_Success == true)
                    {
                        GenerarFactura.BusinessLogic.OrdenVentaBL.ItemPressed(DocForm, pVal.FormType, pVal.FormTypeEx, pVal.ItemUID);
                    }
                    // This branch has no form-type check: a successful combo selection on any
                    // form, system forms included, reaches ComboSelect together with that form's
                    // type values.
                    if (pVal.EventType == BoEventTypes.et_COMBO_SELECT & pVal.Action_Success == true)
                    {
                        GenerarFactura.BusinessLogic.OrdenVentaBL.ComboSelect(DocForm, pVal.FormType, pVal.FormTypeEx, pVal.ItemUID);
                    }
                    // The sales and purchase order forms get their "Generar Boleta" button when they
                    // load; its press, and the press on the purchase-request draft, run the process.
                    if (pVal.EventType == BoEventTypes.et_FORM_LOAD & pVal.FormTypeEx == "139" & pVal.Action_Success == true)
                    {
                        GenerarFactura.BusinessLogic.OrdenVentaBL.CrearBoton(DocForm);
                    }
                    if (pVal.EventType == BoEventTypes.et_FORM_LOAD & pVal.FormTypeEx == "142" & pVal.Action_Success == true)
                    {
                        GenerarFactura.BusinessLogic.PedidoBL.CrearBoton(DocForm);
                    }
                    // Every successful press of any item on form 139 calls Ejecutar, whatever the
                    // item; the item UID and FormTypeCount are passed through unchanged.
                    if (pVal.EventType == BoEventTypes.et_ITEM_PRESSED & pVal.FormTypeEx == "139" & pVal.Action_Success == true)
                    {
                        GenerarFactura.BusinessLogic.OrdenVentaBL.Ejecutar(DocForm, pVal.FormType, pVal.FormTypeEx, pVal.ItemUID, pVal.FormTypeCount);
                    }
                    if (pVal.EventType == BoEventTypes.et_ITEM_PRESSED & pVal.FormTypeEx == "142" & pVal.Action_Success == true)
                    {
                        GenerarFactura.BusinessLogic.PedidoBL.Ejecutar(DocForm, pVal.FormType, pVal.FormTypeEx, pVal.ItemUID, pVal.FormTypeCount);
                    }
                    // Form type 1470000200 gets no button from this class; only its item presses
                    // are forwarded.
                    if (pVal.EventType == BoEventTypes.et_ITEM_PRESSED & pVal.FormTypeEx == "1470000200" & pVal.Action_Success == true)
                    {
                        GenerarFactura.BusinessLogic.SalidaAutomaticaBL.Ejecutar(DocForm, pVal.FormType, pVal.FormTypeEx, pVal.ItemUID, pVal.FormTypeCount);
                    }

                }
                catch (Exception ex)
                {
                    // Any exception from the form lookup or from a handler above ends here. It
                    // sets BubbleEvent false, skips the remaining ifs for that event and is shown
                    // on the status bar as an error.
                    BubbleEvent = false;
                    // The match needs this exact substring, double space included; any other
                    // wording falls to the else branch and shows the raw exception message.
                    if ((ex.Message.IndexOf("Form - Not found  [66000-9]") != -1))
                    {
                        // The text is also stored in Globals.Error, replacing any earlier value
                        // there.
                        Globals.Error = "SELVOLIN: Activar campos de usuario al crear un documento";
                        Globals.SBO_Application.SetStatusBarMessage(Globals.Error, SAPbouiCOM.BoMessageTime.bmt_Short, true);
                    }
                    else
                    {
                        Globals.SBO_Application.SetStatusBarMessage(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, true);
                    }
                }
            }
        }


        //Evento Post - Grabacion de Datos.
        private void SBO_Application_FormDataEvent(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent)
        {
            
            BubbleEvent = true;
            try
            {
                // The lookup runs for every form data event of every form type, before or after
                // the action and ahead of the type checks, so a failed lookup lands in the catch
                // even for events no branch handles.
                SAPbouiCOM.Form DocForm = Globals.SBO_Application.Forms.Item(BusinessObjectInfo.FormUID);

                // A sales (139) or purchase (142) order loaded on screen: its DocEntry is the one that
                // the "Generar Boleta" buttons process.
                if ((BusinessObjectInfo.FormTypeEx == "139" | BusinessObjectInfo.FormTypeEx == "142") & BusinessObjectInfo.EventType == BoEventTypes.et_FORM_DATA_LOAD & BusinessObjectInfo.ActionSuccess == true)
                {
                    string object_key = BusinessObjectInfo.ObjectKey;
                    // ObjectKey is XML, and 10 is the length of "<DocEntry>". In
                    // "<DocumentParams><DocEntry>57</DocEntry></DocumentParams>" the open tag is
                    // at 16, so the value starts at 26; the close tag is at 28, so the length is
                    // 28 − 26 = 2, giving "57". Without the tag the length is negative and
                    // Substring throws into the catch.
                    string sDocEntry = object_key.Substring(object_key.IndexOf("<DocEntry>") + 10, object_key.IndexOf("</DocEntry>") - (object_key.IndexOf("<DocEntry>") + 10));
                    // Each load here overwrites the stored string, whichever open form of that
                    // type triggered it.
                    if (BusinessObjectInfo.FormTypeEx == "139") Globals.DocEntryOV = sDocEntry;
                    else Globals.DocEntryPedido = sDocEntry;
                }
                   
                // Runs after a document is successfully added on form 170. The key parsed below is
                // matched against RCT2.DocNum, not against the invoice's own DocEntry.
                if (BusinessObjectInfo.FormTypeEx == "170" & BusinessObjectInfo.EventType == BoEventTypes.et_FORM_DATA_ADD & BusinessObjectInfo.ActionSuccess==true)
                {
                    string object_key = BusinessObjectInfo.ObjectKey;
                    Globals.DocEntry = object_key.Substring(object_key.IndexOf("<DocEntry>") + 10, object_key.IndexOf("</DocEntry>") - (object_key.IndexOf("<DocEntry>") + 10));
                    int docEntryId;
                    // The bool that TryParse returns is ignored: a failed parse leaves docEntryId
                    // at 0, so the query then looks for RCT2 rows with DocNum 0, while
                    // Globals.DocEntry still keeps the raw key string.
                    int.TryParse(Globals.DocEntry, out docEntryId);

                    DataTable oTable = new DataTable();
                    // IFNULL ties this query to the HANA dialect. DISTINCT collapses repeats from
                    // several log lines per serial and from the LEFT JOINs to OSLP,
                    // @SELVOLIN_MCOLOR and UFD1, which add no selected columns.
                    Globals.Query = @"SELECT DISTINCT OI.""CardCode"", OI.""CardName"", ""U_SELVOLIN_NROFILE"", OI.""DocEntry"", OS.""ItemCode"", ";
                    // Invoices whose U_SELVOLIN_CCTIENDA matches no OSCO name get originID 1.
                    Globals.Query += @"
 OS.""MnfSerial"" AS ""Placa"", OS.""DistNumber"" AS ""Serie"", IFNULL(WW.""originID"",1) AS ""originID"" ";
                    Globals.Query += @"
 FROM ""OINV"" OI ";
                    // The chain OITL → ITL1 → OSRN yields one row per serial number logged against
                    // the invoice, and the constants in these joins decide which log lines count.
                    Globals.Query += @"
 INNER JOIN OITL OT ON OT.""ApplyEntry"" = OI.""DocEntry"" AND OT.""ApplyType"" = 13 AND OT.""ManagedBy"" = 10000045 ";
                    Globals.Query += @"
 INNER JOIN ""ITL1"" IT ON IT.""LogEntry"" = OT.""LogEntry"" ";
                    Globals.Query += @"
 INNER JOIN ""OSRN"" OS ON OS.""SysNumber"" = IT.""SysNumber"" AND OS.""ItemCode"" = IT.""ItemCode"" ";
                    // This inner join keeps only invoices listed in RCT2 with InvType 13 and
                    // DocNum equal to the parsed key. The key is concatenated as an int, so only
                    // digits reach the SQL text.
                    Globals.Query += @"
 INNER JOIN ""RCT2"" RC ON RC.""DocEntry"" = OI.""DocEntry"" AND RC.""InvType"" = 13 AND RC.""DocNum"" = " + docEntryId + @" ";
                    Globals.Query += @"
 LEFT JOIN OSLP OL ON OL.""SlpCode"" = OI.""SlpCode"" ";
                    Globals.Query += @"
 LEFT JOIN OSCO WW ON WW.""Name"" = OI.""U_SELVOLIN_CCTIENDA"" ";
                    Globals.Query += @"
 LEFT JOIN ""@SELVOLIN_MCOLOR"" MC ON MC.""Code"" = OI.""U_SELVOLIN_COLOR"" ";
                    Globals.Query += @"
 LEFT JOIN ""UFD1"" UF ON UF.""TableID"" = 'OSRN' AND UF.""FieldID"" = 4 AND UF.""FldValue"" = OS.""U_SELVOLIN_UBICACION"" ";
                    // Keeps only fully paid invoices (DocTotal = PaidToDate) with a file number,
                    // isIns 'Y' and an empty U_SELVOLIN_LLAMADASER. IFNULL treats NULL as empty.
                    Globals.Query += @"
 WHERE IFNULL(""U_SELVOLIN_LLAMADASER"",'') = '' AND  ""DocTotal""=""PaidToDate"" AND IFNULL(""U_SELVOLIN_NROFILE"",'') <> '' AND IFNULL(OI.""isIns"",'N') = 'Y' ";
                    // Columns added by name alone are string columns. Their order must match the
                    // eight SELECT columns, because rows are filled by position.
                    oTable.Columns.Add("CardCode");
                    oTable.Columns.Add("CardName");
                    oTable.Columns.Add("U_SELVOLIN_NROFILE");
                    oTable.Columns.Add("DocEntry");
                    oTable.Columns.Add("ItemCode");
                    oTable.Columns.Add("Placa");
                    oTable.Columns.Add("Serie");
                    oTable.Columns.Add("originID");
                    // The loop below reads the result from the shared Globals.oRec by field index
                    // 0 to 7, one DataTable row per record.
                    Globals.RunQuery(Globals.Query);
                    Globals.oRec.MoveFirst();
                    while (!Globals.oRec.EoF)
                    {
                        oTable.Rows.Add(Globals.oRec.Fields.Item(0).Value, Globals.oRec.Fields.Item(1).Value, Globals.oRec.Fields.Item(2).Value, Globals.oRec.Fields.Item(3).Value, Globals.oRec.Fields.Item(4).Value, Globals.oRec.Fields.Item(5).Value, Globals.oRec.Fields.Item(6).Value, Globals.oRec.Fields.Item(7).Value);
                        Globals.oRec.MoveNext();
                    }
                    // The recordset is released before ItemPressed2 runs. With no rows the branch
                    // ends here without calling it.
                    Globals.Release(Globals.oRec);
                    if (oTable.Rows.Count > 0) Acondicionamiento.ClassAcondic.ItemPressed2(oTable);
                }

                // Same query as the form 170 branch, but without the RCT2 join: the parsed key
                // filters the invoice itself through OI.DocEntry, so an unparsable key becomes
                // DocEntry = 0.
                if (BusinessObjectInfo.FormTypeEx == "60091" & BusinessObjectInfo.EventType == BoEventTypes.et_FORM_DATA_ADD & BusinessObjectInfo.ActionSuccess == true)
                {
                    string object_key = BusinessObjectInfo.ObjectKey;
                    Globals.DocEntry = object_key.Substring(object_key.IndexOf("<DocEntry>") + 10, object_key.IndexOf("</DocEntry>") - (object_key.IndexOf("<DocEntry>") + 10));
                    int docEntryId;
                    int.TryParse(Globals.DocEntry, out docEntryId);

                    DataTable oTable = new DataTable();
                    Globals.Query = @"SELECT DISTINCT OI.""CardCode"", OI.""CardName"", ""U_SELVOLIN_NROFILE"", OI.""DocEntry"", OS.""ItemCode"", ";
                    Globals.Query += @"
 OS.""MnfSerial"" AS ""Placa"", OS.""DistNumber"" AS ""Serie"", IFNULL(WW.""originID"",1) AS ""originID"" ";
                    Globals.Query += @"
 FROM ""OINV"" OI ";
                    Globals.Query += @"
 INNER JOIN OITL OT ON OT.""ApplyEntry"" = OI.""DocEntry"" AND OT.""ApplyType"" = 13 AND OT.""ManagedBy"" = 10000045 ";
                    Globals.Query += @"
 INNER JOIN ""ITL1"" IT ON IT.""LogEntry"" = OT.""LogEntry"" ";
                    Globals.Query += @"
 INNER JOIN ""OSRN"" OS ON OS.""SysNumber"" = IT.""SysNumber"" AND OS.""ItemCode"" = IT.""ItemCode"" ";
                    Globals.Query += @"
 LEFT JOIN OSLP OL ON OL.""SlpCode"" = OI.""SlpCode"" ";
                    Globals.Query += @"
 LEFT JOIN OSCO WW ON WW.""Name"" = OI.""U_SELVOLIN_CCTIENDA"" ";
                    Globals.Query += @"
 LEFT JOIN ""@SELVOLIN_MCOLOR"" MC ON MC.""Code"" = OI.""U_SELVOLIN_COLOR"" ";
                    Globals.Query += @"
 LEFT JOIN ""UFD1"" UF ON UF.""TableID"" = 'OSRN' AND UF.""FieldID"" = 4 AND UF.""FldValue"" = OS.""U_SELVOLIN_UBICACION"" ";
                    Globals.Query += @"
 WHERE IFNULL(""U_SELVOLIN_LLAMADASER"",'') = '' AND  ""DocTotal""=""PaidToDate"" AND IFNULL(""U_SELVOLIN_NROFILE"",'') <> '' AND IFNULL(OI.""isIns"",'N') = 'Y'" + "AND OI.\"DocEntry\" = " + docEntryId + @" ";
                    oTable.Columns.Add("CardCode");
                    oTable.Columns.Add("CardName");
                    oTable.Columns.Add("U_SELVOLIN_NROFILE");
                    oTable.Columns.Add("DocEntry");
                    oTable.Columns.Add("ItemCode");
                    oTable.Columns.Add("Placa");
                    oTable.Columns.Add("Serie");
                    oTable.Columns.Add("originID");
                    Globals.RunQuery(Globals.Query);
                    Globals.oRec.MoveFirst();
                    while (!Globals.oRec.EoF)
                    {
                        oTable.Rows.Add(Globals.oRec.Fields.Item(0).Value, Globals.oRec.Fields.Item(1).Value, Globals.oRec.Fields.Item(2).Value, Globals.oRec.Fields.Item(3).Value, Globals.oRec.Fields.Item(4).Value, Globals.oRec.Fields.Item(5).Value, Globals.oRec.Fields.Item(6).Value, Globals.oRec.Fields.Item(7).Value);
                        Globals.oRec.MoveNext();
                    }
                    Globals.Release(Globals.oRec);
                    if (oTable.Rows.Count > 0) Acondicionamiento.ClassAcondic.ItemPressed2(oTable);
                }
            }
            catch (Exception ex)
            {
                // Any failure in this handler, such as an ObjectKey without DocEntry tags, is
                // shown for a medium time, and BubbleEvent is set false.
                Globals.SBO_Application.SetStatusBarMessage(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Medium, true);
                BubbleEvent = false;
            }
        }


        //Eventos de la aplicación
        private void SBO_Application_AppEvent(SAPbouiCOM.BoAppEventTypes EventType)
        {
            // Each of these five application events calls Application.Exit, which ends the
            // Application.Run loop started in Program so the process can finish; other event types
            // are ignored.
            if (EventType == SAPbouiCOM.BoAppEventTypes.aet_ShutDown)
            {
                System.Windows.Forms.Application.Exit();
            }
            if (EventType == SAPbouiCOM.BoAppEventTypes.aet_CompanyChanged)
            {
                System.Windows.Forms.Application.Exit();
            }
            if (EventType == SAPbouiCOM.BoAppEventTypes.aet_LanguageChanged)
            {
                System.Windows.Forms.Application.Exit();
            }
            if (EventType == SAPbouiCOM.BoAppEventTypes.aet_FontChanged)
            {
                System.Windows.Forms.Application.Exit();
            }
            if (EventType == SAPbouiCOM.BoAppEventTypes.aet_ServerTerminition)
            {
                System.Windows.Forms.Application.Exit();
            }
           
        }


        //Eventos del menú
        private void SBO_Application_MenuEvent(ref SAPbouiCOM.MenuEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            SAPbouiCOM.MenuItem oMenuItem = Globals.SBO_Application.Menus.Item("47616");
            // Only after-events act, so the client has already handled the click; menu IDs other
            // than these three do nothing.
            if (pVal.BeforeAction == false)
            {
                switch (pVal.MenuUID)
                {
                    case "Acond_1":
                        Acondicionamiento.ClassAcondic.LoadFormGenDet();
                        break;
                    case "ImpRec_1":
                        GenerarFactura.BusinessLogic.OrdenVentaBL.CargarFormulario();
                        break;
                    case "Migrar_1":
                        GenerarFactura.BusinessLogic.PedidoBL.LoadFormMigrar();
                        break;
     
                }
            }
        }
    
    }
}
