/*
 * These tests drive the add-in with scripted form commands through AddIn.Run, then check the text
 * it prints or query its database through AddIn.Sql. Import is the shared script: it opens the
 * collection-import form, puts the bank file's path into Item_3 and presses Item_7. Later tests
 * append search (Item_4) and invoice (Item_13) presses to it. Each test builds its own AddIn.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace GenerarFacturas.Tests
{
    public class RecaudacionTests
    {
        static readonly string BankFile = Path.Combine(AddIn.Root, "tests", "GenerarFacturas.Tests", "recaudacion.txt");
        /// <summary>
        /// Other tests concatenate further commands after this array, so the import always runs
        /// first.
        /// </summary>
        static readonly string[] Import = { "menu ImpRec_1", "set FrmImpRec_2 Item_3 " + BankFile, "press FrmImpRec_2 Item_7" };

        [Fact]
        public void OpenFillsTheDocumentTypesAndATypeFillsItsSeries()
        {
            // Opening the menu twice yields the already-open message. The series combo is tried
            // before any type, after type 01 and after type 03.
            string output = new AddIn().Run("menu ImpRec_1", "menu ImpRec_1", "combo FrmImpRec_2 Item_19 F001", "combo FrmImpRec_2 Item_16 01",
                "combo FrmImpRec_2 Item_19 B001", "combo FrmImpRec_2 Item_19 F002", "show FrmImpRec_2 Item_19", "combo FrmImpRec_2 Item_16 03",
                "combo FrmImpRec_2 Item_19 F001");
            Assert.Contains("[Menu] ImpRec_1 Importar Recaudación", output);
            Assert.Contains("[MessageBox] El formulario ya se encuentra abierto.", output);
            // Series can be chosen only once a type is chosen, and only the last chosen type's series.
            Assert.Equal(new[] { "F001", "B001", "F001" }, Regex.Matches(output, @"\[Error\] Combo box - (\S+)").Cast<Match>().Select(m => m.Groups[1].Value));
            // F002 is the one series accepted, under type 01, and stays the combo's value after
            // type 03 is chosen.
            Assert.Contains("[value] F002", output);
        }

        [Fact]
        public void ImportWritesEachDetailLineFieldsInTheirColumns()
        {
            var addIn = new AddIn();
            addIn.Run(Import);
            // Fixed-width fields keep their trailing spaces, while the amounts appear as 150.5 and
            // 200.
            Assert.Equal("1|recaudacion.txt|19412345678901|20261215|D|1|45678912       |REC000000000001|JUAN PEREZ ROJAS    |PEN |150.5|20261231|20261214|1|E|0000000012345|CUOTA 01 MOTO150    |N|\n"
                + "2|recaudacion.txt|19412345678901|20261215|D|1|C10777777      |REC000000000002|MARIA QUISPE HUAMAN |PEN |200|20270115|20261214|1|E|0000000012346|CUOTA 02 MOTO150    |N|",
                addIn.Sql("SELECT * FROM RECAUDACIONSCT ORDER BY 1;"));
        }

        [Fact]
        public void ImportWritesOnlyTheChosenFileWithEachGroupsAccountAndDateAfterTheLastId()
        {
            // The file twice over, its second group with another account and movement date.
            string[] group = File.ReadAllLines(BankFile);
            string twoGroups = Path.Combine(Path.GetTempPath(), "gf-" + Path.GetRandomFileName());
            // Each copied line keeps its first character, replaces characters 1 to 14 with another
            // account and keeps the rest from index 15, with 20261215 changed to 20261216.
            File.WriteAllLines(twoGroups, group.Concat(group.Select(line => line[0] + "19455555555501" + line.Substring(15).Replace("20261215", "20261216"))));
            var addIn = new AddIn();
            // A prior row with id 3 makes new ids start at 4. Its empty account and date give
            // "3||".
            addIn.Sql("INSERT INTO RECAUDACIONSCT (ID_RECAUDACIONSCT, NOMBRE_ARCHIVO) VALUES (3, 'anterior');");
            // The first import adds rows 4 and 5. The second file adds 6 and 7 with the first
            // account and 8 and 9 with the second.
            addIn.Run(Import.Concat(new[] { "set FrmImpRec_2 Item_3 " + twoGroups, "press FrmImpRec_2 Item_7" }).ToArray());
            Assert.Equal("3||\n4|19412345678901|20261215\n5|19412345678901|20261215\n6|19412345678901|20261215\n7|19412345678901|20261215\n"
                + "8|19455555555501|20261216\n9|19455555555501|20261216",
                addIn.Sql("SELECT ID_RECAUDACIONSCT, CUENTA_EMPRESA, FECHA_MOVIMIENTO FROM RECAUDACIONSCT ORDER BY 1;"));
        }

        [Fact]
        public void SearchListsTheImportedRowsOptionallyByDueDate()
        {
            // The first search has no filter. The second sets the due date 20270115 in Item_1.
            string output = new AddIn().Run(Import.Concat(new[] { "press FrmImpRec_2 Item_4", "show FrmImpRec_2 Item_12",
                "set FrmImpRec_2 Item_1 20270115", "press FrmImpRec_2 Item_4", "show FrmImpRec_2 Item_12" }).ToArray());
            // Each entry holds one show's Col_4 values joined by commas: both rows, then only the
            // row due 20270115.
            Assert.Equal(new[] { "45678912,C10777777", "C10777777" }, AddIn.Column(output, "Col_4"));
        }

        [Fact]
        public void CreateInvoicesMakesOneInvoicePerRowForTheCustomerByDniOrCode()
        {
            var addIn = new AddIn();
            addIn.Run(Import.Concat(new[] { "press FrmImpRec_2 Item_4", "press FrmImpRec_2 Item_13" }).ToArray());
            // DocEntry above 6 skips the invoices already present. The first row's code 45678912
            // resolves to customer C10456789, and the second uses C10777777 as given. DocDate is
            // the movement date and DocDueDate the row's due date.
            Assert.Equal("C10456789|2026-12-15|2026-12-31|PEN\nC10777777|2026-12-15|2027-01-15|PEN",
                addIn.Sql("SELECT CardCode, DocDate, DocDueDate, DocCur FROM OINV WHERE DocEntry > 6 ORDER BY DocEntry;"));
        }

        [Fact]
        public void CreateInvoicesStopsWithTheErrorAtARowWhoseCustomerIsUnknown()
        {
            var addIn = new AddIn();
            addIn.Run(Import);
            // Gives the first row a user code that matches no customer.
            addIn.Sql("UPDATE RECAUDACIONSCT SET CODIGO_USUARIO = '99999999' WHERE ID_RECAUDACIONSCT = 1;");
            string output = addIn.Run("menu ImpRec_1", "press FrmImpRec_2 Item_4", "press FrmImpRec_2 Item_13");
            Assert.Contains("[StatusBar] Invalid BP code ''", output);
            // The maximum stays 6, so not even the second, valid row was invoiced.
            Assert.Equal("6", addIn.Sql("SELECT MAX(DocEntry) FROM OINV;"));
        }
    }
}
