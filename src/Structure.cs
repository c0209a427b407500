/*
 * CreateStruct constructs an MDFields object and keeps no reference; Main calls it after
 * connecting.
 */
using System.Data.SqlClient;
using Res = GenerarFacturas.Properties.Resources;

namespace GenerarFacturas
{
    public class Structure
    {
        public static void CreateStruct() {
            MDFields oMD = new MDFields();
        }
    }
}
