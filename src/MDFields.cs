/*
 * Creates, when an instance is constructed, one user table and a series of 50-character user
 * fields on several business tables. Each one goes through its own metadata object taken from
 * Globals.oCompany, so that company connection must be open before the constructor runs.
 */
using GenerarFacturas.App;
using SAPbobsCOM;

namespace GenerarFacturas
{
    /// <summary>
    /// Adds the SELVOLIN user fields and table that the add-on's queries and documents use. The DI
    /// API refuses to add one that exists already, and that one is left as it is.
    /// </summary>
    public class MDFields
    {
        public MDFields()
        {
            // Add's result is never read, so one table or field that fails does not stop the calls
            // after it.
            AddTable("SELVOLIN_MCOLOR", "Colores");
            AddField("OINV", "SELVOLIN_NROFILE", "Nro. File");
            AddField("OINV", "SELVOLIN_LLAMADASER", "Llamada de servicio");
            AddField("OINV", "SELVOLIN_CCTIENDA", "Tienda");
            AddField("OINV", "SELVOLIN_COLOR", "Color");
            AddField("OINV", "SELVOLIN_CAMPANA", "Campaña");
            AddField("OSRN", "SELVOLIN_UBICACION", "Ubicación");
            AddField("OINS", "SELVOLIN_NROFILE", "Nro. File");
            AddField("OSCL", "SELVOLIN_TIPOOTP", "Tipo OTP");
            AddField("OSCL", "SELVOLIN_KIMING", "Km. ingreso");
            AddField("OSCL", "SELVOLIN_NROFILE", "Nro. File");
            AddField("OSCL", "SELVOLIN_NROSINIESTRO", "Nro. siniestro");
            AddField("OSCL", "SELVOLIN_NROPOLIZA", "Nro. póliza");
        }

        private static void AddTable(string tableName, string description)
        {
            UserTablesMD oUserTable = Globals.oCompany.GetBusinessObject(BoObjectTypes.oUserTables);
            oUserTable.TableName = tableName;
            oUserTable.TableDescription = description;
            oUserTable.Add();
            // Release frees the COM object and forces a garbage collection, which happens once for
            // every table and every field.
            Globals.Release(oUserTable);
        }

        private static void AddField(string tableName, string name, string description)
        {
            UserFieldsMD oUserField = Globals.oCompany.GetBusinessObject(BoObjectTypes.oUserFields);
            oUserField.TableName = tableName;
            oUserField.Name = name;
            oUserField.Description = description;
            oUserField.EditSize = 50;
            oUserField.Add();
            Globals.Release(oUserField);
        }
    }
}
