/*
 * These tests start the add-in with no commands. They check that it adds its menu and exits with
 * code 0, and that on a bare schema it adds its user fields and user table.
 */
using Xunit;

namespace GenerarFacturas.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartAddsTheMenuAndEndsWithTheClient()
        {
            var addIn = new AddIn();
            string output = addIn.Run();
            Assert.Contains("[Menu] Acond_1 Gestionar Acondicionamiento", output);
            Assert.Equal(0, addIn.ExitCode);
        }

        [Fact]
        public void StartCreatesTheMissingUserFieldsAndTable()
        {
            // Each table starts with only a key column. OSCL already has U_SELVOLIN_TIPOOTP.
            var addIn = new AddIn("CREATE TABLE OINV (DocEntry INTEGER); CREATE TABLE OSRN (ItemCode TEXT); CREATE TABLE OINS (insID INTEGER);"
                + " CREATE TABLE OSCL (callID INTEGER, U_SELVOLIN_TIPOOTP TEXT);");
            addIn.Run();
            Assert.Equal("U_SELVOLIN_NROFILE,U_SELVOLIN_LLAMADASER,U_SELVOLIN_CCTIENDA,U_SELVOLIN_COLOR,U_SELVOLIN_CAMPANA",
                addIn.Sql("SELECT group_concat(name) FROM pragma_table_info('OINV') WHERE name LIKE 'U_%';"));
            Assert.Equal("U_SELVOLIN_UBICACION", addIn.Sql("SELECT group_concat(name) FROM pragma_table_info('OSRN') WHERE name LIKE 'U_%';"));
            Assert.Equal("U_SELVOLIN_NROFILE", addIn.Sql("SELECT group_concat(name) FROM pragma_table_info('OINS') WHERE name LIKE 'U_%';"));
            // The existing field stays first, and the created ones follow it in order.
            Assert.Equal("U_SELVOLIN_TIPOOTP,U_SELVOLIN_KIMING,U_SELVOLIN_NROFILE,U_SELVOLIN_NROSINIESTRO,U_SELVOLIN_NROPOLIZA",
                addIn.Sql("SELECT group_concat(name) FROM pragma_table_info('OSCL') WHERE name LIKE 'U_%';"));
            // The user table is created with just Code and Name columns.
            Assert.Equal("Code,Name", addIn.Sql("SELECT group_concat(name) FROM pragma_table_info('@SELVOLIN_MCOLOR');"));
        }
    }
}
