/*
 * Writes parsed records into the CABECERA, DETALLE, TOTALES_POR_CONCEPTO and RECAUDACIONSCT
 * tables, fills an SAP UI combo box from a query, and loads the RECAUDACIONSCT rows into a form
 * matrix. Each method builds SQL by string concatenation into the shared Globals.Query, runs it
 * with Globals.RunQuery and releases Globals.oRec after every statement, so calls must not
 * overlap. New row IDs come from inside each INSERT as the table's current maximum ID plus one.
 * Insertar covers the three table writes done separately by InsertarCabecera, InsertarDetalle and
 * InsertarTotalxConcepto, with the same SQL repeated, so a column change must be made in both
 * places.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GenerarFacturas.App;
using GenerarFacturas.GenerarFactura.Model;
using System.Windows.Forms;
using SAPbobsCOM;
using System.Data;

namespace GenerarFacturas.GenerarFactura.DataAccess
{
    public class OrdenVentaDA
    {
        /// <summary>
        /// The query must return columns named Code and Name; each row becomes one valid value,
        /// with Code as the value and Name as the description, in the order the rows come back.
        /// </summary>
        internal static void CargarCombo(string Query, SAPbouiCOM.ComboBox oGroup) {
            Globals.RunQuery(Query);                                                                                                                   //correr query
            // The combo holds only this query's values, the first of them selected.
            while (oGroup.ValidValues.Count > 0) oGroup.ValidValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
            // The recordset is read from its first row, whatever state the previous use of
            // Globals.oRec left it in.
            Globals.oRec.MoveFirst();
            while (!Globals.oRec.EoF) {
                oGroup.ValidValues.Add(Globals.oRec.Fields.Item("Code").Value, Globals.oRec.Fields.Item("Name").Value);
                Globals.oRec.MoveNext();
            }
            // Only selects when the query returned rows, so an empty result leaves the combo with
            // no values and no selection.
            if (Globals.oRec.RecordCount > 0) {
                oGroup.Select(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }
            // The recordset is released only after every row has been copied into the combo.
            Globals.Release(Globals.oRec);
        }

        /// <summary>
        /// Turns null into an empty string and doubles each single quote, so a value stays inside
        /// its quoted SQL literal; for example a'b becomes a''b. Only text columns go through it;
        /// numeric fields are concatenated as their plain ToString text.
        /// </summary>
        private static string Escapar(object valor) {
            return valor == null ? string.Empty : valor.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Inserts one CABECERA row. IFNULL makes the first ID 1 on an empty table, and MIGRADO
        /// always starts as 'N'. SecuenciaServicio, Documentos and both totals are written
        /// unquoted, so their string form must read as a number to the database; TotalSoles is
        /// converted with TO_DECIMAL(…,13,2) and TotalDolares with TO_DECIMAL(…,10,2).
        /// </summary>
        public static void InsertarCabecera(Estructura objEstructura) {
            try {
                Globals.Query =
                    " INSERT INTO \"CABECERA\" (\"ID_CABECERA\",\"TIPO_REGISTRO\",\"CUENTA_EMPRESA\",\"SECUENCIA_SERVICIO\"," +
                    "\"DOCUMENTOS\",\"TOTAL_SOLES\",\"TOTAL_DOLARES\",\"FECHA_MOVIMIENTO\",\"FILLER\",\"FIN_DE_REGISTRO\",\"MIGRADO\") " +
                    " VALUES ((SELECT IFNULL(MAX(\"ID_CABECERA\"),0) +1 FROM \"CABECERA\"),'" + Escapar(objEstructura.TipoRegistro) + "','" + Escapar(objEstructura.CuentaEmpresa) +
                    "'," + objEstructura.SecuenciaServicio + "," + objEstructura.Documentos + ",TO_DECIMAL(" + objEstructura.TotalSoles +
                    ",13,2),TO_DECIMAL(" + objEstructura.TotalDolares + ",10,2),'" + Escapar(objEstructura.FechaMovimiento) + "','" + Escapar(objEstructura.Filler) + "','" + Escapar(objEstructura.FinRegistro) + "','N')  ";
                // The full statement is echoed to the console before it runs.
                Console.WriteLine("{0}", Globals.Query);
                Globals.RunQuery(Globals.Query);
                // Releases the recordset that RunQuery left in Globals.oRec before the next
                // statement reuses it.
                Globals.Release(Globals.oRec);
            } catch (Exception ex) {
                throw ex;
            }
        }


        /// <summary>
        /// Inserts one DETALLE row per element of estructura.Detalle, in list order; an empty list
        /// inserts nothing. Because each ID is computed as MAX+1 when its statement runs, IDs rise
        /// in the same order as the list.
        /// </summary>
        internal static void InsertarDetalle(Estructura estructura) {
            try {
                // Each of the six amounts is converted with TO_DECIMAL(…,7,2), and
                // SecuenciaServicio goes in unquoted. Nothing here removes rows already inserted
                // if a later statement in the loop throws.
                for (int i = 0; i < estructura.Detalle.Count; i++) {
                    Globals.Query =
                        " INSERT INTO \"DETALLE\" (\"ID_DETALLE\",\"TIPO_REGISTRO\",\"CUENTA_EMPRESA\",\"SECUENCIA_SERVICIO\",\"CODIGO_USUARIO\"," +
                        "\"NUMERO_RECIBO\",\"NOMBRE_USUARIO\",\"MONEDA_COBRO\",\"IMPORTE_1\",\"IMPORTE_2\",\"IMPORTE_3\",\"IMPORTE_4\",\"IMPORTE_5\",\"IMPORTE_6_MORA\"," +
                        "\"FECHA_VENCIMIENTO\",\"FECHA_PAGO\",\"TIPO_PAGO\",\"MEDIO_PAGO\",\"NUMERO_OPERACION\",\"REFERENCIA_COBRO\",\"FILLER\",\"FIN_DE_REGISTRO\",\"MIGRADO\") " +
                        " VALUES ((SELECT IFNULL(MAX(\"ID_DETALLE\"),0) +1 FROM \"DETALLE\"),'" + Escapar(estructura.Detalle[i].TipoRegistro) + "','" + Escapar(estructura.Detalle[i].CuentaEmpresa) + "'," + estructura.Detalle[i].SecuenciaServicio +
                        ",'" + Escapar(estructura.Detalle[i].CodigoUsuario) + "','" + Escapar(estructura.Detalle[i].NumeroRecibo) + "','" + Escapar(estructura.Detalle[i].NombreUsuario) + "','" + Escapar(estructura.Detalle[i].MonedaCobro) + "'," +
                        "TO_DECIMAL(" + estructura.Detalle[i].Importe1 + ",7,2),TO_DECIMAL(" + estructura.Detalle[i].Importe2 + ",7,2),TO_DECIMAL(" + estructura.Detalle[i].Importe3 + ",7,2),TO_DECIMAL(" + estructura.Detalle[i].Importe4 + ",7,2)," +
                        "TO_DECIMAL(" + estructura.Detalle[i].Importe5 + ",7,2),TO_DECIMAL(" + estructura.Detalle[i].Importe6oMora + ",7,2),'" + Escapar(estructura.Detalle[i].FechaVencimiento) + "','" + Escapar(estructura.Detalle[i].FechaPago) + "',"+
                        "'" + Escapar(estructura.Detalle[i].TipoPago) + "','" + Escapar(estructura.Detalle[i].MedioPago) + "','" + Escapar(estructura.Detalle[i].NumeroOperacion) + "','" + Escapar(estructura.Detalle[i].ReferenciaCobro) + "','" + Escapar(estructura.Detalle[i].Filler) + "',"+
                         "'" + Escapar(estructura.Detalle[i].FinRegistro) + "','N')  ";
                    Console.WriteLine("{0}", Globals.Query);
                    Globals.RunQuery(Globals.Query);
                    Globals.Release(Globals.oRec);
                }
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Inserts a single TOTALES_POR_CONCEPTO row from estructura.TotalxConc. CodigoConcepto and
        /// SecuenciaServicio are unquoted numbers, and Importe uses TO_DECIMAL(…,13,2).
        /// </summary>
        internal static void InsertarTotalxConcepto(Estructura estructura) {
            try {
                Globals.Query =
                   " INSERT INTO \"TOTALES_POR_CONCEPTO\" (\"ID_TOTALES_POR_CONCEPTO\",\"TIPO_REGISTRO\",\"CUENTA_EMPRESA\",\"SECUENCIA_SERVICIO\",\"CODIGO_CONCEPTO\"," +
                   "\"DESCRIPCION_CONCEPTO\",\"CUENTA_ABONO\",\"IMPORTE\",\"FILLER\",\"FIN_DE_REGISTRO\",\"MIGRADO\") " +
                   " VALUES ((SELECT IFNULL(MAX(\"ID_TOTALES_POR_CONCEPTO\"),0) +1 FROM \"TOTALES_POR_CONCEPTO\"),'" + Escapar(estructura.TotalxConc.TipoRegistro) + "','" + Escapar(estructura.TotalxConc.CuentaEmpresa) + "'," + estructura.TotalxConc.SecuenciaServicio + "," +
                   "" + estructura.TotalxConc.CodigoConcepto + ",'" + Escapar(estructura.TotalxConc.DescripcionConcepto) + "','" + Escapar(estructura.TotalxConc.CuentaAbono) + "',TO_DECIMAL(" + estructura.TotalxConc.Importe + ",13,2),'" + Escapar(estructura.TotalxConc.Filler) + "',"+
                    "'" + Escapar(estructura.TotalxConc.FinRegistro) + "','N')  ";
                Console.WriteLine("{0}", Globals.Query);
                Globals.RunQuery(Globals.Query);
                Globals.Release(Globals.oRec);
            } catch (Exception ex) {
                throw ex;
            }
        }



        /// <summary>
        /// For each Estructura in list order, writes its header, then all of its detail rows, then
        /// its totals row, so each header's rows are written before the next header. An exception
        /// stops the loop and reaches the caller, and rows already written are not removed here.
        /// </summary>
        internal static void Insertar(List<Estructura> objLstEstructura) {
            try {
                for (int i = 0; i < objLstEstructura.Count; i++) {
                    Globals.Query =
                        " INSERT INTO \"CABECERA\" (\"ID_CABECERA\",\"TIPO_REGISTRO\",\"CUENTA_EMPRESA\",\"SECUENCIA_SERVICIO\"," +
                        "\"DOCUMENTOS\",\"TOTAL_SOLES\",\"TOTAL_DOLARES\",\"FECHA_MOVIMIENTO\",\"FILLER\",\"FIN_DE_REGISTRO\",\"MIGRADO\") "+
                        " VALUES ((SELECT IFNULL(MAX(\"ID_CABECERA\"),0) +1 FROM \"CABECERA\"),'" + Escapar(objLstEstructura[i].TipoRegistro) + "','" + Escapar(objLstEstructura[i].CuentaEmpresa) + 
                        "'," + objLstEstructura[i].SecuenciaServicio + "," + objLstEstructura[i].Documentos + ",TO_DECIMAL(" + objLstEstructura[i].TotalSoles +
                        ",13,2),TO_DECIMAL(" + objLstEstructura[i].TotalDolares + ",10,2),'" + Escapar(objLstEstructura[i].FechaMovimiento) + "','" + Escapar(objLstEstructura[i].Filler) + "','" + Escapar(objLstEstructura[i].FinRegistro) + "','N')  ";
                    // Unlike the detail statements below, the header and totals statements are not
                    // echoed to the console.
                    Globals.RunQuery(Globals.Query);
                    Globals.Release(Globals.oRec);

                    // The detail rows use the same column list and TO_DECIMAL(…,7,2) precision as
                    // InsertarDetalle.
                    for (int j = 0; j < objLstEstructura[i].Detalle.Count; j++) {
                        Globals.Query =
                            " INSERT INTO \"DETALLE\" (\"ID_DETALLE\",\"TIPO_REGISTRO\",\"CUENTA_EMPRESA\",\"SECUENCIA_SERVICIO\",\"CODIGO_USUARIO\"," +
                            "\"NUMERO_RECIBO\",\"NOMBRE_USUARIO\",\"MONEDA_COBRO\",\"IMPORTE_1\",\"IMPORTE_2\",\"IMPORTE_3\",\"IMPORTE_4\",\"IMPORTE_5\",\"IMPORTE_6_MORA\"," +
                            "\"FECHA_VENCIMIENTO\",\"FECHA_PAGO\",\"TIPO_PAGO\",\"MEDIO_PAGO\",\"NUMERO_OPERACION\",\"REFERENCIA_COBRO\",\"FILLER\",\"FIN_DE_REGISTRO\",\"MIGRADO\") " +
                            " VALUES ((SELECT IFNULL(MAX(\"ID_DETALLE\"),0) +1 FROM \"DETALLE\"),'" + Escapar(objLstEstructura[i].Detalle[j].TipoRegistro) + "','" + Escapar(objLstEstructura[i].Detalle[j].CuentaEmpresa) + "'," + objLstEstructura[i].Detalle[j].SecuenciaServicio +
                            ",'" + Escapar(objLstEstructura[i].Detalle[j].CodigoUsuario) + "','" + Escapar(objLstEstructura[i].Detalle[j].NumeroRecibo) + "','" + Escapar(objLstEstructura[i].Detalle[j].NombreUsuario) + "','" + Escapar(objLstEstructura[i].Detalle[j].MonedaCobro) + "'," +
                            "TO_DECIMAL(" + objLstEstructura[i].Detalle[j].Importe1 + ",7,2),TO_DECIMAL(" + objLstEstructura[i].Detalle[j].Importe2 + ",7,2),TO_DECIMAL(" + objLstEstructura[i].Detalle[j].Importe3 + ",7,2),TO_DECIMAL(" + objLstEstructura[i].Detalle[j].Importe4 + ",7,2)," +
                            "TO_DECIMAL(" + objLstEstructura[i].Detalle[j].Importe5 + ",7,2),TO_DECIMAL(" + objLstEstructura[i].Detalle[j].Importe6oMora + ",7,2),'" + Escapar(objLstEstructura[i].Detalle[j].FechaVencimiento) + "','" + Escapar(objLstEstructura[i].Detalle[j].FechaPago) + "'," +
                            "'" + Escapar(objLstEstructura[i].Detalle[j].TipoPago) + "','" + Escapar(objLstEstructura[i].Detalle[j].MedioPago) + "','" + Escapar(objLstEstructura[i].Detalle[j].NumeroOperacion) + "','" + Escapar(objLstEstructura[i].Detalle[j].ReferenciaCobro) + "','" + Escapar(objLstEstructura[i].Detalle[j].Filler) + "'," +
                             "'" + Escapar(objLstEstructura[i].Detalle[j].FinRegistro) + "','N')  " ;
                        Console.WriteLine("{0}",Globals.Query);
                        Globals.RunQuery(Globals.Query);
                        Globals.Release(Globals.oRec);
                    }

                    // The totals row comes after all the details of the same Estructura, with the
                    // SQL of InsertarTotalxConcepto.
                    Globals.Query =
                       " INSERT INTO \"TOTALES_POR_CONCEPTO\" (\"ID_TOTALES_POR_CONCEPTO\",\"TIPO_REGISTRO\",\"CUENTA_EMPRESA\",\"SECUENCIA_SERVICIO\",\"CODIGO_CONCEPTO\"," +
                       "\"DESCRIPCION_CONCEPTO\",\"CUENTA_ABONO\",\"IMPORTE\",\"FILLER\",\"FIN_DE_REGISTRO\",\"MIGRADO\") " +
                       " VALUES ((SELECT IFNULL(MAX(\"ID_TOTALES_POR_CONCEPTO\"),0) +1 FROM \"TOTALES_POR_CONCEPTO\"),'" + Escapar(objLstEstructura[i].TotalxConc.TipoRegistro) + "','" + Escapar(objLstEstructura[i].TotalxConc.CuentaEmpresa) + "'," + objLstEstructura[i].TotalxConc.SecuenciaServicio + "," +
                       "" + objLstEstructura[i].TotalxConc.CodigoConcepto + ",'" + Escapar(objLstEstructura[i].TotalxConc.DescripcionConcepto) + "','" + Escapar(objLstEstructura[i].TotalxConc.CuentaAbono) + "',TO_DECIMAL(" + objLstEstructura[i].TotalxConc.Importe + ",13,2),'" + Escapar(objLstEstructura[i].TotalxConc.Filler) + "'," +
                        "'" + Escapar(objLstEstructura[i].TotalxConc.FinRegistro) + "','N')  " ;
                    Globals.RunQuery(Globals.Query);
                    Globals.Release(Globals.oRec);
                }
            } catch (Exception ex) {
                throw ex;
            }
        }


        /// <summary>
        /// Reads RECAUDACIONSCT, the table Insertar2 fills, and shows it in the form's matrix. The
        /// tabs, padding and newlines only lay out the text of the SQL.
        /// </summary>
        internal static void ActualizarMatrix(SAPbouiCOM.Form oForm, string Filtro) {
            Globals.Query = "\t   SELECT                                                          \n";
            // A constant 'Y' is bound to Col_17, so every loaded row starts marked as selected.
            Globals.Query += "\t   'Y' as \"SELECTED\",                                                          \n";
            Globals.Query += "\t   \"CUENTA_EMPRESA\",                                                          \n";
            Globals.Query += "\t   \"FECHA_MOVIMIENTO\",                                                          \n";
            Globals.Query += "\t   \"TIPO_REGISTRO\",                                                          \n";
            Globals.Query += "\t   \"SECUENCIA_SERVICIO\",                                                          \n";
            Globals.Query += "\t   \"CODIGO_USUARIO\",                                                          \n";
            Globals.Query += "\t   \"NUMERO_RECIBO\",                                                          \n";
            Globals.Query += "\t   \"NOMBRE_USUARIO\",                                                          \n";
            Globals.Query += "\t   \"MONEDA_COBRO\",                                                          \n";
            Globals.Query += "\t   \"IMPORTE_1\",                                                          \n";
            Globals.Query += "\t   \"FECHA_VENCIMIENTO\",                                                          \n";
            Globals.Query += "\t   \"FECHA_PAGO\",                                                          \n";
            Globals.Query += "\t   \"TIPO_PAGO\",                                                          \n";
            Globals.Query += "\t   \"MEDIO_PAGO\",                                                          \n";
            Globals.Query += "\t   \"NUMERO_OPERACION\",                                                          \n";
            Globals.Query += "\t   \"REFERENCIA_COBRO\",                                                          \n";
            Globals.Query += "\t   \"FLAG_MIGRADO_SAP\",                                                          \n";
            Globals.Query += "\t   \"MSJ_MIGRADO_SAP\"                                                          \n";
            Globals.Query += "\t   FROM \"RECAUDACIONSCT\"                                                          \n";
            // Filtro is appended as-is right after the FROM line, so it must be empty or begin
            // with a clause such as WHERE or ORDER BY. An empty string loads every row.
            Globals.Query += Filtro;
            LoadMatrix(oForm, Globals.Query);
        }

        /// <summary>
        /// Requires the form to contain a matrix item Item_12 and a data table DT_0. ExecuteQuery
        /// replaces the contents of DT_0, so the query must return every column name bound below.
        /// </summary>
        private static void LoadMatrix(SAPbouiCOM.Form oForm, string Query) {
            SAPbouiCOM.Matrix oMatrix;
            oMatrix =(SAPbouiCOM.Matrix) oForm.Items.Item("Item_12").Specific;

            SAPbouiCOM.DataTable dt1 = oForm.DataSources.DataTables.Item("DT_0");
            dt1.ExecuteQuery(Query);

            // The matrix shows columns in a different order from the SELECT: Col_0 through Col_16
            // follow the table fields, and the SELECTED flag is bound last, to Col_17.
            oMatrix.Columns.Item("Col_0").DataBind.Bind("DT_0", "CUENTA_EMPRESA");
            oMatrix.Columns.Item("Col_1").DataBind.Bind("DT_0", "FECHA_MOVIMIENTO");
            oMatrix.Columns.Item("Col_2").DataBind.Bind("DT_0", "TIPO_REGISTRO");
            oMatrix.Columns.Item("Col_3").DataBind.Bind("DT_0", "SECUENCIA_SERVICIO");
            oMatrix.Columns.Item("Col_4").DataBind.Bind("DT_0", "CODIGO_USUARIO");
            oMatrix.Columns.Item("Col_5").DataBind.Bind("DT_0", "NUMERO_RECIBO");
            oMatrix.Columns.Item("Col_6").DataBind.Bind("DT_0", "NOMBRE_USUARIO");
            oMatrix.Columns.Item("Col_7").DataBind.Bind("DT_0", "MONEDA_COBRO");
            oMatrix.Columns.Item("Col_8").DataBind.Bind("DT_0", "IMPORTE_1");
            oMatrix.Columns.Item("Col_9").DataBind.Bind("DT_0", "FECHA_VENCIMIENTO");
            oMatrix.Columns.Item("Col_10").DataBind.Bind("DT_0", "FECHA_PAGO");
            oMatrix.Columns.Item("Col_11").DataBind.Bind("DT_0", "TIPO_PAGO");
            oMatrix.Columns.Item("Col_12").DataBind.Bind("DT_0", "MEDIO_PAGO");
            oMatrix.Columns.Item("Col_13").DataBind.Bind("DT_0", "NUMERO_OPERACION");
            oMatrix.Columns.Item("Col_14").DataBind.Bind("DT_0", "REFERENCIA_COBRO");
            oMatrix.Columns.Item("Col_15").DataBind.Bind("DT_0", "FLAG_MIGRADO_SAP");
            oMatrix.Columns.Item("Col_16").DataBind.Bind("DT_0", "MSJ_MIGRADO_SAP");
            oMatrix.Columns.Item("Col_17").DataBind.Bind("DT_0", "SELECTED");
            // Clearing before LoadFromDataSource keeps rows from an earlier load out of the new
            // result.
            oMatrix.Clear();
            oMatrix.LoadFromDataSource();
            oMatrix.AutoResizeColumns();
        }

        /// <summary>
        /// Writes one flat RECAUDACIONSCT row per detail line, taking CuentaEmpresa and
        /// FechaMovimiento from the parent Estructura and the file name from NombreArchivo. Header
        /// and totals rows are not written here, and an Estructura with no detail lines adds
        /// nothing. For example, two records with 3 and 0 detail lines produce 3 rows. There is no
        /// try/catch, so any failure goes straight to the caller.
        /// </summary>
        internal static void Insertar2(List<Estructura> objLstEstructura, string NombreArchivo) {
            for (int i = 0; i < objLstEstructura.Count; i++) {
                for (int j = 0; j < objLstEstructura[i].Detalle.Count; j++) {
                    // Only Importe1 of the six amounts is stored. FLAG_MIGRADO_SAP starts as 'N'
                    // and MSJ_MIGRADO_SAP as NULL; these are the two status columns that
                    // ActualizarMatrix displays.
                    Globals.Query =
                        " INSERT INTO \"RECAUDACIONSCT\" (\"ID_RECAUDACIONSCT\",\"NOMBRE_ARCHIVO\",\"CUENTA_EMPRESA\",\"FECHA_MOVIMIENTO\",\"TIPO_REGISTRO\"," +
                        "\"SECUENCIA_SERVICIO\",\"CODIGO_USUARIO\",\"NUMERO_RECIBO\",\"NOMBRE_USUARIO\",\"MONEDA_COBRO\",\"IMPORTE_1\",\"FECHA_VENCIMIENTO\"," +
                        "\"FECHA_PAGO\",\"TIPO_PAGO\",\"MEDIO_PAGO\",\"NUMERO_OPERACION\",\"REFERENCIA_COBRO\",\"FLAG_MIGRADO_SAP\",\"MSJ_MIGRADO_SAP\") " +
                        " VALUES ((SELECT IFNULL(MAX(\"ID_RECAUDACIONSCT\"),0) +1 FROM \"RECAUDACIONSCT\"),'" + Escapar(NombreArchivo) + "','" + Escapar(objLstEstructura[i].CuentaEmpresa) + "','" + Escapar(objLstEstructura[i].FechaMovimiento) + "'," +
                   "'" + Escapar(objLstEstructura[i].Detalle[j].TipoRegistro) + "'," +
                   "" + objLstEstructura[i].Detalle[j].SecuenciaServicio + ",'" + Escapar(objLstEstructura[i].Detalle[j].CodigoUsuario) + "'," +
                   "'" + Escapar(objLstEstructura[i].Detalle[j].NumeroRecibo) + "','" + Escapar(objLstEstructura[i].Detalle[j].NombreUsuario) + "','" + Escapar(objLstEstructura[i].Detalle[j].MonedaCobro) + "'," +
                   "TO_DECIMAL(" + objLstEstructura[i].Detalle[j].Importe1 + ",7,2),'" + Escapar(objLstEstructura[i].Detalle[j].FechaVencimiento) + "'," +
                   "'" + Escapar(objLstEstructura[i].Detalle[j].FechaPago) + "','" + Escapar(objLstEstructura[i].Detalle[j].TipoPago) + "','" + Escapar(objLstEstructura[i].Detalle[j].MedioPago) + "','" + Escapar(objLstEstructura[i].Detalle[j].NumeroOperacion) + "'," +
                   "'" + Escapar(objLstEstructura[i].Detalle[j].ReferenciaCobro) + "','N',NULL)  ";
                    Console.WriteLine("{0}", Globals.Query);
                    Globals.RunQuery(Globals.Query);
                    Globals.Release(Globals.oRec);
                }
            }
        }
    }
}
