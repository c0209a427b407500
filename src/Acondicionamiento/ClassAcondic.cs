/*
 * Lists posted invoices that still need conditioning in an SAP Business One matrix form, then
 * turns the chosen rows into equipment-card updates, an invoice marker and, when the invoice has
 * item lines, a new service call linked to the invoice. LoadFormGenDet opens the form once and
 * fills it, and RefreshMatrix rebuilds the same list query with the user's filters, shaped by
 * regexFunc. Both load the rows through LoadMatrix. ItemPressed (from checked matrix rows) and
 * ItemPressed2 (from a DataTable) run the processing inside one transaction for the whole batch.
 * Every step shares Globals.Query and reads results from Globals.oRec, so each query must be run
 * and its recordset released before the next is built.
 */
using System;
using SAPbouiCOM;
using SAPbobsCOM;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Data;
using GenerarFacturas.App;

namespace GenerarFacturas.Acondicionamiento {
    class ClassAcondic {
        /// <summary>
        /// Filled by GetLastError just before an exception is thrown, so it holds the message of
        /// the last failed DI API update or add.
        /// </summary>
        static string ErrMsg;
        /// <summary>
        /// Opens the conditioning form, or only shows a message if it is already open. An open form
        /// is detected by the lookup below succeeding, and any exception from that lookup sends
        /// control into the creation branch.
        /// </summary>
        public static void LoadFormGenDet() {
            SAPbouiCOM.Form oForm = null;

            try {
                // The UID looked up here must equal the UniqueID given at creation below;
                // otherwise every call would build a new form.
                oForm = Globals.SBO_Application.Forms.Item("Acond_1");
                Globals.SBO_Application.MessageBox("El formulario ya se encuentra abierto.", 1, "Ok", "", "");
            } catch {
                SAPbouiCOM.FormCreationParams oCreationParams = null;
                oCreationParams = Globals.SBO_Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_FormCreationParams);
                oCreationParams.BorderStyle = SAPbouiCOM.BoFormBorderStyle.fbs_Sizable;
                oCreationParams.FormType = "Acond";
                // This UID is what later calls find in the lookup at the top of the method, which
                // stops a second copy of the form from opening.
                oCreationParams.UniqueID = "Acond_1";
                string formPath = @"\Acondicion.srf";
                oCreationParams.XmlData = Globals.LoadFromXML(ref formPath);
                oForm = Globals.SBO_Application.Forms.AddEx(oCreationParams);
                oForm.Visible = true;
                // This list query matches the one in RefreshMatrix, the location shown as its
                // description from UFD1. The first load applies no filters.
                Globals.Query = "SELECT DISTINCT 'N' AS \"Check\", OI.\"CardCode\", OI.\"CardName\", \"U_SELVOLIN_NROFILE\", OI.\"DocEntry\", \"NumAtCard\", OS.\"ItemCode\", ";
                Globals.Query += "\n UF.\"Descr\" AS \"Ubicación\", OS.\"MnfSerial\" AS \"Placa\", OS.\"DistNumber\" AS \"Serie\", MC.\"Name\" AS \"Color\", \"TaxDate\", OL.\"SlpName\" AS \"Vendedor\", ";
                Globals.Query += "\n \"DocCur\", CASE WHEN \"DocTotalFC\" = 0 THEN \"DocTotal\" ELSE \"DocTotalFC\" END AS \"Total\", ";
                // Total uses the foreign-currency total when it is non-zero and the local one
                // otherwise. Example: DocTotalFC 0, DocTotal 500, PaidToDate 200 gives Total 500
                // and Pendiente 300. originID falls back to 1 when no OSCO row matches, so the
                // later int.Parse always gets a number.
                Globals.Query += "\n CASE WHEN \"DocTotalFC\" = 0 THEN \"DocTotal\"-\"PaidToDate\" ELSE \"DocTotalFC\"-\"PaidFC\" END AS \"Pendiente\",  \"U_SELVOLIN_CAMPANA\" AS \"Campaña\",  IFNULL(WW.\"originID\",1) AS \"originID\" ";
                Globals.Query += "\n FROM \"OINV\" OI ";
                // The OITL, ITL1 and OSRN joins give one row per serial number on the invoice, so
                // an invoice with two serials shows as two rows. DISTINCT only removes rows that
                // are identical in every column.
                Globals.Query += "\n INNER JOIN OITL OT ON OT.\"ApplyEntry\" = OI.\"DocEntry\" AND OT.\"ApplyType\" = 13 AND OT.\"ManagedBy\" = 10000045 ";
                Globals.Query += "\n INNER JOIN \"ITL1\" IT ON IT.\"LogEntry\" = OT.\"LogEntry\" ";
                Globals.Query += "\n INNER JOIN \"OSRN\" OS ON OS.\"SysNumber\" = IT.\"SysNumber\" AND OS.\"ItemCode\" = IT.\"ItemCode\" ";
                Globals.Query += "\n LEFT JOIN OSLP OL ON OL.\"SlpCode\" = OI.\"SlpCode\" ";
                Globals.Query += "\n LEFT JOIN OSCO WW ON WW.\"Name\" = OI.\"U_SELVOLIN_CCTIENDA\" ";
                Globals.Query += "\n LEFT JOIN \"@SELVOLIN_MCOLOR\" MC ON MC.\"Code\" = OI.\"U_SELVOLIN_COLOR\" ";
                Globals.Query += "\n LEFT JOIN \"UFD1\" UF ON UF.\"TableID\" = 'OSRN' AND UF.\"FieldID\" = 4 AND UF.\"FldValue\" = OS.\"U_SELVOLIN_UBICACION\" ";
                // Only invoices with an empty LLAMADASER marker, a non-empty file number, isIns
                // 'Y' and not cancelled are listed. Processing fills LLAMADASER, so a handled
                // invoice drops out of the list on the next load.
                Globals.Query += "\n WHERE IFNULL(\"U_SELVOLIN_LLAMADASER\",'') = '' AND IFNULL(\"U_SELVOLIN_NROFILE\",'') <> '' AND IFNULL(OI.\"isIns\",'N') = 'Y' AND OI.CANCELED NOT IN ('Y','C')  ";
                LoadMatrix(oForm, Globals.Query);
            }
        }
        
        /// <summary>
        /// Handles the form's three buttons: Item_0 processes the checked rows, Item_1 reloads the
        /// list with the current filters, and Item_5 closes the form.
        /// </summary>
        internal static void ItemPressed(SAPbouiCOM.Form oForm, Int32 FormType, string FormTypeEx, string ItemUID) {
            if (ItemUID == "Item_0") {
                Matrix oMatrix = oForm.Items.Item("Item_2").Specific;
                ServiceCalls oServiceCall = null;
                // One transaction covers every checked row. It is committed only after the loop,
                // so a failure on any row also undoes the rows done before it.
                Globals.StartTransaction();
                int lRetCode = 0;

                // Matrix rows are 1-based, so the loop runs from 1 to VisualRowCount inclusive.
                for (int i = 1; i <= oMatrix.VisualRowCount; i++) {
                    if (Convert.ToBoolean(oMatrix.Columns.Item("Col_7").Cells.Item(i).Specific.Checked)) {
                        try {
                            // Col_0 is bound to DocEntry in LoadMatrix. A non-numeric value throws
                            // inside the try, which rolls back the whole batch.
                            int docEntry = int.Parse(oMatrix.Columns.Item("Col_0").Cells.Item(i).Specific.value.ToString());
                            // Pairs each serial number on the invoice with the equipment card
                            // whose internal serial equals that number. A serial with no card
                            // gives no row and is left alone.
                            Globals.Query = "SELECT DISTINCT T4.\"DistNumber\",T5.\"insID\" ";
                            Globals.Query += "\n FROM \"OINV\" T1 ";
                            Globals.Query += "\n INNER JOIN \"OITL\" T2 ON T2.\"ApplyEntry\" = T1.\"DocEntry\" AND T2.\"ApplyType\" = 13 AND T2.\"ManagedBy\" = 10000045 ";
                            Globals.Query += "\n INNER JOIN \"ITL1\" T3 ON T3.\"LogEntry\" = T2.\"LogEntry\" ";
                            Globals.Query += "\n INNER JOIN \"OSRN\" T4 ON T4.\"SysNumber\" = T3.\"SysNumber\" AND T4.\"ItemCode\" = T3.\"ItemCode\" ";
                            Globals.Query += "\n INNER JOIN \"OINS\" T5 ON T5.\"internalSN\" = T4.\"DistNumber\" ";
                            Globals.Query += "\n WHERE T1.\"DocEntry\" = " + docEntry;
                            Globals.RunQuery(Globals.Query);
                            Globals.oRec.MoveFirst();
                            while (!Globals.oRec.EoF) {
                                CustomerEquipmentCards oCustomerEquipmentCards = null;
                                oCustomerEquipmentCards = Globals.oCompany.GetBusinessObject(BoObjectTypes.oCustomerEquipmentCards);
                                // When GetByKey finds no card the row is skipped without error.
                                // Otherwise the card gets the invoice's customer (hidden column
                                // Col_1) and its file number (Col_8).
                                if (oCustomerEquipmentCards.GetByKey(int.Parse(Globals.oRec.Fields.Item("insID").Value.ToString()))) {
                                    oCustomerEquipmentCards.CustomerCode = oMatrix.Columns.Item("Col_1").Cells.Item(i).Specific.value;
                                    oCustomerEquipmentCards.UserFields.Fields.Item("U_SELVOLIN_NROFILE").Value = oMatrix.Columns.Item("Col_8").Cells.Item(i).Specific.value;
                                    // A non-zero return code is turned into an exception carrying
                                    // GetLastError's code and text. The catch below then rolls
                                    // back and rethrows.
                                    lRetCode = oCustomerEquipmentCards.Update();
                                    if (lRetCode != 0) {
                                        Globals.oCompany.GetLastError(out lRetCode, out ErrMsg);
                                        throw new Exception("Error: " + System.Convert.ToString(lRetCode) + " " + ErrMsg);
                                    }
                                }
                                Globals.oRec.MoveNext();
                            }
                            // The recordset is released before Globals.Query and Globals.oRec are
                            // reused for the next statement.
                            Globals.Release(Globals.oRec);
                            //Marca con Inventario
                            Globals.Query = " UPDATE \"OINV\" SET \"U_SELVOLIN_LLAMADASER\" = -1 WHERE \"DocEntry\" = " + docEntry;
                            // Marks the invoice with -1 before deciding whether a call is needed.
                            // If a call is created, the marker is overwritten with the call's key
                            // further down; either way the invoice no longer matches the list
                            // query.
                            Globals.RunQuery(Globals.Query);
                            Globals.Release(Globals.oRec);
                            //Acondicionamiento
                            Globals.Query = "SELECT COUNT(T2.\"ItemCode\") ";
                            Globals.Query += "\n FROM \"OINV\" T1 ";
                            Globals.Query += "\n INNER JOIN \"INV1\" T2 ON T2.\"DocEntry\" = T1.\"DocEntry\" ";
                            Globals.Query += "\n INNER JOIN \"OITM\" T3 ON T3.\"ItemCode\" = T2.\"ItemCode\" ";
                            Globals.Query += "\n WHERE T1.\"DocEntry\" = " + docEntry;
                            // COUNT yields a single row, and the loop keeps the value of the last
                            // row read. Example: an invoice with three lines whose items exist in
                            // OITM gives 3 and a service call is created; a result of 0 leaves
                            // only the -1 marker.
                            Globals.RunQuery(Globals.Query);
                            Globals.oRec.MoveFirst();
                            int iRegAcond = 0;
                            while (!Globals.oRec.EoF) {
                                iRegAcond = int.Parse(Globals.oRec.Fields.Item(0).Value.ToString());
                                Globals.oRec.MoveNext();
                            }
                            Globals.Release(Globals.oRec);
                            if (iRegAcond > 0) {
                                string skeyCall = string.Empty;
                                
                                oServiceCall = Globals.oCompany.GetBusinessObject(BoObjectTypes.oServiceCalls);
                                // The subject and the internal serial both come from Col_11
                                // (Serie), the manufacturer serial from Col_10 (Placa) and the
                                // item from Col_16, all bound in LoadMatrix.
                                oServiceCall.Subject = "Acondicionamiento Nro. Serie: " + oMatrix.Columns.Item("Col_11").Cells.Item(i).Specific.value;
                                oServiceCall.CustomerCode = oMatrix.Columns.Item("Col_1").Cells.Item(i).Specific.value;
                                oServiceCall.ManufacturerSerialNum = oMatrix.Columns.Item("Col_10").Cells.Item(i).Specific.value;
                                oServiceCall.InternalSerialNum = oMatrix.Columns.Item("Col_11").Cells.Item(i).Specific.value;
                                oServiceCall.ItemCode = oMatrix.Columns.Item("Col_16").Cells.Item(i).Specific.value;
                                oServiceCall.Status = -3;
                                oServiceCall.AssigneeCode = 336;
                                // Col_17 carries originID, which the list query defaults to 1, so
                                // this parse gets a number even when no OSCO row matched.
                                oServiceCall.Origin = int.Parse(oMatrix.Columns.Item("Col_17").Cells.Item(i).Specific.value.ToString());
                                oServiceCall.ProblemType = 13;
                                oServiceCall.ProblemSubType = 37;
                                oServiceCall.CallType = 1;   //Se asume como Regular el tipo de llamada
                                oServiceCall.UserFields.Fields.Item("U_SELVOLIN_TIPOOTP").Value = "PDS";                                    
                                // These user fields are set to empty strings so that the call is
                                // added with them blank.
                                oServiceCall.UserFields.Fields.Item("U_SELVOLIN_KIMING").Value = "";
                                oServiceCall.UserFields.Fields.Item("U_SELVOLIN_NROFILE").Value = oMatrix.Columns.Item("Col_8").Cells.Item(i).Specific.value;
                                oServiceCall.UserFields.Fields.Item("U_SELVOLIN_NROSINIESTRO").Value = "";
                                oServiceCall.UserFields.Fields.Item("U_SELVOLIN_NROPOLIZA").Value = "";
                                //Documentos Relacionadosas
                                Globals.Query = "SELECT T1.\"DocEntry\", T1.\"ObjType\", T1.\"DocNum\"  ";
                                Globals.Query += "\n FROM \"OINV\" T1 ";
                                Globals.Query += "\n WHERE T1.\"DocEntry\" = " + docEntry;
                                // Selects the invoice itself by DocEntry, so the loop adds one
                                // expense line of invoice type that carries its DocEntry and
                                // DocNum. This links the call back to the invoice.
                                Globals.RunQuery(Globals.Query);
                                Globals.oRec.MoveFirst();
                                while (!Globals.oRec.EoF) {
                                    oServiceCall.Expenses.DocEntry = int.Parse(Globals.oRec.Fields.Item("DocEntry").Value.ToString()); ;
                                    oServiceCall.Expenses.DocumentType = BoSvcEpxDocTypes.edt_Invoice;
                                    oServiceCall.Expenses.DocumentNumber = int.Parse(Globals.oRec.Fields.Item("DocNum").Value.ToString());
                                    oServiceCall.Expenses.Add();
                                    Globals.oRec.MoveNext();
                                }
                                Globals.Release(Globals.oRec);
                                //Se adicina el Acondicionamiento
                                lRetCode = oServiceCall.Add();
                                if (lRetCode != 0) {
                                    Globals.oCompany.GetLastError(out lRetCode, out ErrMsg);
                                    throw new Exception("Error: " + System.Convert.ToString(lRetCode) + " " + ErrMsg);
                                }
                                // Read right after a successful Add, so skeyCall holds the key of
                                // the call just created. That key replaces the -1 marker on the
                                // invoice.
                                Globals.oCompany.GetNewObjectCode(out skeyCall);
                                Globals.Query = " UPDATE \"OINV\" SET \"U_SELVOLIN_LLAMADASER\" = " + skeyCall + " WHERE \"DocEntry\" = " + docEntry;
                                Globals.RunQuery(Globals.Query);
                                Globals.Release(Globals.oRec);
                            }
                        } catch (Exception ex) {
                            // Rolls back the whole batch and rethrows, so the commit, the success
                            // message and the refresh below are skipped.
                            Globals.RollBackTransaction();
                            throw ex;
                        }
                    }
                }
                Globals.CommitTransaction();
                Globals.SBO_Application.MessageBox("Operación de Acondicionamiento realizada con éxito.", 1, "Ok", "", "");
                // Reloads with the current filter values, so the invoices just handled disappear
                // from the matrix.
                RefreshMatrix(oForm);
            }
            if (ItemUID == "Item_1") {
                RefreshMatrix(oForm);
            }
            if (ItemUID == "Item_5") {
                oForm.Close();
            }
        }

        /// <summary>
        /// This is the same processing as the Item_0 branch, but it is driven by a DataTable
        /// instead of checked matrix rows. Every row in the table is processed, and the table's
        /// column names must match the aliases in the list query, such as DocEntry, CardCode,
        /// U_SELVOLIN_NROFILE, Serie, Placa, ItemCode and originID. It does not refresh any form.
        /// </summary>
        internal static void ItemPressed2(System.Data.DataTable dt) {
            ServiceCalls oServiceCall = null;
            Globals.StartTransaction();
            int lRetCode = 0;

            // DataTable rows are 0-based, unlike the matrix loop. Each row is processed without
            // any checked-column test.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                try
                {
                    // Unlike the matrix branch, values are read with ToString, so a DBNull cell
                    // yields an empty string instead of throwing. DocEntry and originID still have
                    // to parse as integers.
                    int docEntry = int.Parse(dt.Rows[i]["DocEntry"].ToString());
                    Globals.Query = "SELECT DISTINCT T4.\"DistNumber\",T5.\"insID\" ";
                    Globals.Query += "\n FROM \"OINV\" T1 ";
                    Globals.Query += "\n INNER JOIN \"OITL\" T2 ON T2.\"ApplyEntry\" = T1.\"DocEntry\" AND T2.\"ApplyType\" = 13 AND T2.\"ManagedBy\" = 10000045 ";
                    Globals.Query += "\n INNER JOIN \"ITL1\" T3 ON T3.\"LogEntry\" = T2.\"LogEntry\" ";
                    Globals.Query += "\n INNER JOIN \"OSRN\" T4 ON T4.\"SysNumber\" = T3.\"SysNumber\" AND T4.\"ItemCode\" = T3.\"ItemCode\" ";
                    Globals.Query += "\n INNER JOIN \"OINS\" T5 ON T5.\"internalSN\" = T4.\"DistNumber\" ";
                    Globals.Query += "\n WHERE T1.\"DocEntry\" = " + docEntry;
                    Globals.RunQuery(Globals.Query);
                    Globals.oRec.MoveFirst();
                    while (!Globals.oRec.EoF)
                    {
                        CustomerEquipmentCards oCustomerEquipmentCards = null;
                        oCustomerEquipmentCards = Globals.oCompany.GetBusinessObject(BoObjectTypes.oCustomerEquipmentCards);
                        if (oCustomerEquipmentCards.GetByKey(int.Parse(Globals.oRec.Fields.Item("insID").Value.ToString())))
                        {
                            oCustomerEquipmentCards.CustomerCode = dt.Rows[i]["CardCode"].ToString();
                            oCustomerEquipmentCards.UserFields.Fields.Item("U_SELVOLIN_NROFILE").Value = dt.Rows[i]["U_SELVOLIN_NROFILE"].ToString();
                            lRetCode = oCustomerEquipmentCards.Update();
                            if (lRetCode != 0)
                            {
                                Globals.oCompany.GetLastError(out lRetCode, out ErrMsg);
                                throw new Exception("Error: " + System.Convert.ToString(lRetCode) + " " + ErrMsg);
                            }
                        }
                        Globals.oRec.MoveNext();
                    }
                    Globals.Release(Globals.oRec);
                    //Marca con Inventario
                    Globals.Query = " UPDATE \"OINV\" SET \"U_SELVOLIN_LLAMADASER\" = -1 WHERE \"DocEntry\" = " + docEntry;
                    Globals.RunQuery(Globals.Query);
                    Globals.Release(Globals.oRec);
                    //Acondicionamiento
                    Globals.Query = "SELECT COUNT(T2.\"ItemCode\") ";
                    Globals.Query += "\n FROM \"OINV\" T1 ";
                    Globals.Query += "\n INNER JOIN \"INV1\" T2 ON T2.\"DocEntry\" = T1.\"DocEntry\" ";
                    Globals.Query += "\n INNER JOIN \"OITM\" T3 ON T3.\"ItemCode\" = T2.\"ItemCode\" ";
                    Globals.Query += "\n WHERE T1.\"DocEntry\" = " + docEntry;
                    Globals.RunQuery(Globals.Query);
                    Globals.oRec.MoveFirst();
                    int iRegAcond = 0;
                    while (!Globals.oRec.EoF)
                    {
                        iRegAcond = int.Parse(Globals.oRec.Fields.Item(0).Value.ToString());
                        Globals.oRec.MoveNext();
                    }
                    Globals.Release(Globals.oRec);
                    if (iRegAcond > 0)
                    {
                        string skeyCall = string.Empty;

                        oServiceCall = Globals.oCompany.GetBusinessObject(BoObjectTypes.oServiceCalls);
                        oServiceCall.Subject = "Acondicionamiento Nro. Serie: " + dt.Rows[i]["Serie"].ToString();
                        oServiceCall.CustomerCode = dt.Rows[i]["CardCode"].ToString();
                        oServiceCall.ManufacturerSerialNum = dt.Rows[i]["Placa"].ToString();
                        oServiceCall.InternalSerialNum = dt.Rows[i]["Serie"].ToString();
                        oServiceCall.ItemCode = dt.Rows[i]["ItemCode"].ToString();
                        oServiceCall.Status = -3;
                        oServiceCall.AssigneeCode = 336;
                        oServiceCall.Origin = int.Parse(dt.Rows[i]["originID"].ToString());
                        oServiceCall.ProblemType = 13;
                        oServiceCall.ProblemSubType = 37;
                        oServiceCall.CallType = 1;   //Se asume como Regular el tipo de llamada
                        oServiceCall.UserFields.Fields.Item("U_SELVOLIN_TIPOOTP").Value = "PDS";
                        oServiceCall.UserFields.Fields.Item("U_SELVOLIN_KIMING").Value = "";
                        oServiceCall.UserFields.Fields.Item("U_SELVOLIN_NROFILE").Value = dt.Rows[i]["U_SELVOLIN_NROFILE"].ToString();
                        oServiceCall.UserFields.Fields.Item("U_SELVOLIN_NROSINIESTRO").Value = "";
                        oServiceCall.UserFields.Fields.Item("U_SELVOLIN_NROPOLIZA").Value = "";
                        //Documentos Relacionadosas
                        Globals.Query = "SELECT T1.\"DocEntry\", T1.\"ObjType\", T1.\"DocNum\"  ";
                        Globals.Query += "\n FROM \"OINV\" T1 ";
                        Globals.Query += "\n WHERE T1.\"DocEntry\" = " + docEntry;
                        Globals.RunQuery(Globals.Query);
                        Globals.oRec.MoveFirst();
                        while (!Globals.oRec.EoF)
                        {
                            oServiceCall.Expenses.DocEntry = int.Parse(Globals.oRec.Fields.Item("DocEntry").Value.ToString()); ;
                            oServiceCall.Expenses.DocumentType = BoSvcEpxDocTypes.edt_Invoice;
                            oServiceCall.Expenses.DocumentNumber = int.Parse(Globals.oRec.Fields.Item("DocNum").Value.ToString());
                            oServiceCall.Expenses.Add();
                            Globals.oRec.MoveNext();
                        }
                        Globals.Release(Globals.oRec);
                        //Se adicina el Acondicionamiento
                        lRetCode = oServiceCall.Add();
                        if (lRetCode != 0)
                        {
                            Globals.oCompany.GetLastError(out lRetCode, out ErrMsg);
                            throw new Exception("Error: " + System.Convert.ToString(lRetCode) + " " + ErrMsg);
                        }
                        Globals.oCompany.GetNewObjectCode(out skeyCall);
                        Globals.Query = " UPDATE \"OINV\" SET \"U_SELVOLIN_LLAMADASER\" = " + skeyCall + " WHERE \"DocEntry\" = " + docEntry;
                        Globals.RunQuery(Globals.Query);
                        Globals.Release(Globals.oRec);
                    }
                }
                catch (Exception ex)
                {
                    Globals.RollBackTransaction();
                    throw ex;
                }
            }
            // The transaction is committed and a message box is shown even when the table has no
            // rows.
            Globals.CommitTransaction();
            Globals.SBO_Application.MessageBox("Operación de Acondicionamiento realizada con éxito.", 1, "Ok", "", "");
        }

        /// <summary>
        /// Rebuilds the list query from the four filter fields on the form. Each non-empty filter
        /// adds one AND contains clause, and the filters combine.
        /// </summary>
        static void RefreshMatrix(SAPbouiCOM.Form oForm) {
            string cardN = oForm.Items.Item("cliFil").Specific.value;
            string fileN = oForm.Items.Item("fileFil").Specific.value;
            string docN = oForm.Items.Item("docFil").Specific.value;
            string serN = oForm.Items.Item("serFil").Specific.value;
            Globals.Query = "SELECT DISTINCT 'N' AS \"Check\", OI.\"CardCode\", OI.\"CardName\", \"U_SELVOLIN_NROFILE\", OI.\"DocEntry\", \"NumAtCard\", OS.\"ItemCode\", ";
            Globals.Query += "\n UF.\"Descr\" AS \"Ubicación\", OS.\"MnfSerial\" AS \"Placa\", OS.\"DistNumber\" AS \"Serie\", MC.\"Name\" AS \"Color\", \"TaxDate\", OL.\"SlpName\" AS \"Vendedor\", ";
            Globals.Query += "\n \"DocCur\", CASE WHEN \"DocTotalFC\" = 0 THEN \"DocTotal\" ELSE \"DocTotalFC\" END AS \"Total\", ";
            Globals.Query += "\n CASE WHEN \"DocTotalFC\" = 0 THEN \"DocTotal\"-\"PaidToDate\" ELSE \"DocTotalFC\"-\"PaidFC\" END AS \"Pendiente\",  \"U_SELVOLIN_CAMPANA\" AS \"Campaña\", IFNULL(WW.\"originID\",1) AS \"originID\" ";
            Globals.Query += "\n FROM \"OINV\" OI ";
            Globals.Query += "\n INNER JOIN OITL OT ON OT.\"ApplyEntry\" = OI.\"DocEntry\" AND OT.\"ApplyType\" = 13 AND OT.\"ManagedBy\" = 10000045 ";
            Globals.Query += "\n INNER JOIN \"ITL1\" IT ON IT.\"LogEntry\" = OT.\"LogEntry\" ";
            Globals.Query += "\n INNER JOIN \"OSRN\" OS ON OS.\"SysNumber\" = IT.\"SysNumber\" AND OS.\"ItemCode\" = IT.\"ItemCode\" ";
            Globals.Query += "\n LEFT JOIN OSLP OL ON OL.\"SlpCode\" = OI.\"SlpCode\" ";
            Globals.Query += "\n LEFT JOIN OSCO WW ON WW.\"Name\" = OI.\"U_SELVOLIN_CCTIENDA\" ";
            Globals.Query += "\n LEFT JOIN \"@SELVOLIN_MCOLOR\" MC ON MC.\"Code\" = OI.\"U_SELVOLIN_COLOR\" ";
            Globals.Query += "\n LEFT JOIN \"UFD1\" UF ON UF.\"TableID\" = 'OSRN' AND UF.\"FieldID\" = 4 AND UF.\"FldValue\" = OS.\"U_SELVOLIN_UBICACION\" ";
            Globals.Query += "\n WHERE IFNULL(\"U_SELVOLIN_LLAMADASER\",'') = '' AND IFNULL(\"U_SELVOLIN_NROFILE\",'') <> '' AND IFNULL(OI.\"isIns\",'N') = 'Y' AND OI.CANCELED NOT IN ('Y','C')  ";
            if (cardN != "" && cardN != null) {
                // regexFunc turns the user text into a %-pattern, and single quotes are doubled so
                // the text stays inside the SQL literal. Example: "O'Ne" becomes %O''Ne%.
                cardN = regexFunc(cardN).Replace("'", "''");
                Globals.Query = Globals.Query + "\n AND contains(OI.\"CardName\", '" + cardN + "')";
            }
            if (fileN != "" && fileN != null) {
                fileN = regexFunc(fileN).Replace("'", "''");
                Globals.Query = Globals.Query + "\n AND contains(\"U_SELVOLIN_NROFILE\", '" + fileN + "')";
            }
            if (docN != "" && docN != null) {
                docN = regexFunc(docN).Replace("'", "''");
                Globals.Query = Globals.Query + "\n AND contains(OI.\"NumAtCard\", '" + docN + "')";
            }
            if (serN != "" && serN != null) {
                serN = regexFunc(serN).Replace("'", "''");
                Globals.Query = Globals.Query + "\n AND contains(OS.\"DistNumber\", '" + serN + "')";
            }
            LoadMatrix(oForm, Globals.Query);
        }

        /// <summary>
        /// Turns user input with optional leading or trailing '*' into a %-pattern. The three
        /// patterns are tried in order, and a later match overwrites an earlier one.
        /// </summary>
        static string regexFunc(string input)
        {
            string pattern = @"^\*[^*]*\*$";
            string patternFront = @"^\*[^*]*$";
            string patternLR = @"[^*]*\*$";
            string psc = "";
            // patternFront matches text that starts with '*' and has no other '*'. Example: "*ana"
            // gives psc "*ana", which ends as "%ana".
            MatchCollection matches = Regex.Matches(input, patternFront, RegexOptions.Multiline);

            foreach (Match m in matches)
            {
                psc = m.Value;
            }
            // patternLR matches a run of non-star characters ending in a star at the end. Example:
            // "ana*" gives "ana*", which ends as "ana%". For "*ana*" it gives only "ana*", and the
            // next pattern then replaces it.
            matches = Regex.Matches(input, patternLR, RegexOptions.Multiline);
            foreach (Match m in matches)
            {
                psc = m.Value;
            }
            // pattern matches a whole value wrapped in stars. Example: "*ana*" sets psc to
            // "*ana*", which ends as "%ana%".
            matches = Regex.Matches(input, pattern, RegexOptions.Multiline);
            foreach (Match m in matches)
            {
                psc = m.Value;
            }
            // When none of the patterns matched, the input is wrapped in % on both sides. Example:
            // "ana" gives "%ana%"; "a*b" gives "%a*b%", with the inner star kept.
            if (psc != "")
                psc = psc.Replace('*', '%');
            else
                psc = "%" + input + "%";
            return psc;
        }

        /// <summary>
        /// Runs the query into the form's DT_0 data table and binds each matrix column to a query
        /// column by alias. Both list queries must therefore keep these exact aliases, including
        /// "Ubicación" and "Campaña".
        /// </summary>
        static void LoadMatrix(SAPbouiCOM.Form oForm, string Query) {
            Matrix oMatrix = oForm.Items.Item("Item_2").Specific;
            
            // Makes the DocEntry column a link to the invoice.
            var col = oMatrix.Columns.Item("Col_0");
            var linkedButton = (SAPbouiCOM.LinkedButton)col.ExtendedObject;
            linkedButton.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_Invoice;

            Column oColumn = oMatrix.Columns.Item("Col_1");
            // CardCode is hidden but still bound, because ItemPressed reads it from Col_1 as the
            // customer code for cards and calls.
            oColumn.Visible = false;

            SAPbouiCOM.DataTable oDataTable = oForm.DataSources.DataTables.Item("DT_0");
            oDataTable.ExecuteQuery(Query);

            // The checkbox is bound to the constant 'N' column, so every row starts unchecked
            // after each load.
            oMatrix.Columns.Item("Col_7").DataBind.Bind("DT_0", "Check");
            oMatrix.Columns.Item("Col_1").DataBind.Bind("DT_0", "CardCode");
            oMatrix.Columns.Item("Col_2").DataBind.Bind("DT_0", "CardName");
            oMatrix.Columns.Item("Col_8").DataBind.Bind("DT_0", "U_SELVOLIN_NROFILE");
            oMatrix.Columns.Item("Col_0").DataBind.Bind("DT_0", "DocEntry");
            oMatrix.Columns.Item("Col_3").DataBind.Bind("DT_0", "NumAtCard");
            oMatrix.Columns.Item("Col_16").DataBind.Bind("DT_0", "ItemCode");
            oMatrix.Columns.Item("Col_9").DataBind.Bind("DT_0", "Ubicación");
            oMatrix.Columns.Item("Col_10").DataBind.Bind("DT_0", "Placa");
            oMatrix.Columns.Item("Col_11").DataBind.Bind("DT_0", "Serie");
            oMatrix.Columns.Item("Col_12").DataBind.Bind("DT_0", "Color");
            oMatrix.Columns.Item("Col_13").DataBind.Bind("DT_0", "TaxDate");
            oMatrix.Columns.Item("Col_14").DataBind.Bind("DT_0", "Vendedor");
            oMatrix.Columns.Item("Col_4").DataBind.Bind("DT_0", "DocCur");
            oMatrix.Columns.Item("Col_5").DataBind.Bind("DT_0", "Total");
            oMatrix.Columns.Item("Col_6").DataBind.Bind("DT_0", "Pendiente");
            oMatrix.Columns.Item("Col_15").DataBind.Bind("DT_0", "Campaña");
            oMatrix.Columns.Item("Col_17").DataBind.Bind("DT_0", "originID");
            // Clears the old rows before reloading from DT_0, so a refresh replaces the list
            // instead of adding to it.
            oMatrix.Clear();
            oMatrix.LoadFromDataSource();
            oMatrix.AutoResizeColumns();
        }
    }
}
