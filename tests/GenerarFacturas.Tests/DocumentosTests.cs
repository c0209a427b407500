/*
 * Tests the document buttons and the purchase-request draft issue by running command scripts
 * against a fresh company file and reading the written tables back with SQL. SalesOrder, Draft and
 * FlaggedLine are shared command prefixes that tests extend with the final presses. Invoices above
 * DocEntry 6 are the ones the add-on created, because the seeded file tops out at 6.
 */
using System.Linq;
using Xunit;

namespace GenerarFacturas.Tests
{
    public class DocumentosTests
    {
        /// <summary>
        /// Loads order 1 on form 139 and fills its header: dates as yyyyMMdd, Boleta type 03, PEN
        /// and tax code EXO. It then puts SRV-MANT in cell 39, column 1, row 1.
        /// </summary>
        static readonly string[] SalesOrder = { "open 139 Orden de venta", "data F_1 load 1", "set F_1 4 C10456789", "set F_1 10 20261218",
            "set F_1 12 20261231", "set F_1 46 20261217", "set F_1 64 1", "combo F_1 3 03", "combo F_1 63 PEN", "combo F_1 10000329 EXO",
            "cell F_1 39 1 1 SRV-MANT" };

        /// <summary>
        /// Form types with a leading minus open the user-fields form, which becomes F_2. Field 8
        /// supplies the value stored as U_SYP_REQBASE.
        /// </summary>
        static readonly string[] Draft = { "open 1470000200 Solicitud de compra - Borrador [Autorizado]", "open -1470000200 Campos de usuario",
            "combo F_2 U_SYP_TREQUE Interno", "set F_1 8 45", "set F_1 10 20261218", "cell F_1 38 1 1 MOTO110", "cell F_1 38 11 1 1" };

        /// <summary>
        /// Row 2 holds REP001 with quantity 3, a warehouse, a cost centre and a project. Row 3
        /// holds REP002 with quantity 2. Only row 2 is issued in the tests below.
        /// </summary>
        static readonly string[] FlaggedLine = { "cell F_1 38 1 2 REP001", "cell F_1 38 3 2 Casco integral", "cell F_1 38 11 2 3",
            "cell F_1 38 24 2 ALM01", "cell F_1 38 2004 2 ADM", "cell F_1 38 31 2 PRY01", "cell F_1 38 1 3 REP002", "cell F_1 38 11 3 2" };

        [Fact]
        public void SalesOrderButtonSplitsEachOpenLineIntoPaidReceipts()
        {
            var addIn = new AddIn();
            // "show F_1 BTN1" prints the button caption checked below. The user-fields type is set
            // to 03 before the press.
            string output = addIn.Run(SalesOrder.Concat(new[] { "show F_1 BTN1", "open -139 Campos de usuario", "set F_2 U_SYP_MDTD 03", "press F_1 BTN1" }).ToArray());
            Assert.Contains("[value] Generar Boleta", output);
            Assert.Contains("[MessageBox] El indicar de impuestos es diferentes a EXE_IGV.", output);
            Assert.Contains("[MessageBox] Proceso Concluido", output);
            Assert.Equal("C10456789|PEN|500.0|500.0|1|0\nC10456789|PEN|500.0|500.0|1|0\nC10456789|PEN|666.67|666.67|1|1\n"
                + "C10456789|PEN|666.67|666.67|1|1\nC10456789|PEN|666.68|666.68|1|1",
                addIn.Sql("SELECT CardCode, DocCur, DocTotal, PaidToDate, BaseEntry, BaseLine FROM OINV JOIN INV1 USING (DocEntry) WHERE DocEntry > 6 ORDER BY DocEntry;"));
            // Every new receipt has a payment line applying exactly its total.
            Assert.Equal("5", addIn.Sql("SELECT COUNT(*) FROM RCT2 JOIN OINV USING (DocEntry) WHERE DocEntry > 6 AND SumApplied = DocTotal;"));
        }

        [Fact]
        public void SalesOrderButtonStopsAtARefusedPaymentWithoutItsReceipt()
        {
            var addIn = new AddIn();
            // The trigger aborts any payment insert once ORCT already holds three rows, so a later
            // receipt's payment is refused.
            addIn.Sql("CREATE TRIGGER cierre BEFORE INSERT ON ORCT WHEN (SELECT COUNT(*) FROM ORCT) >= 3 BEGIN SELECT RAISE(ABORT, 'Periodo cerrado'); END;");
            string output = addIn.Run(SalesOrder.Concat(new[] { "open -139 Campos de usuario", "set F_2 U_SYP_MDTD 03", "press F_1 BTN1" }).ToArray());
            Assert.Contains("[StatusBar] SQLite Error 19: 'Periodo cerrado'.", output);
            Assert.DoesNotContain("Proceso Concluido", output);
            // Only invoice 7, with its payment, remains. The receipt whose payment failed is not
            // kept.
            Assert.Equal("7|500.0|500.0", addIn.Sql("SELECT DocEntry, DocTotal, PaidToDate FROM OINV WHERE DocEntry > 6;"));
        }

        [Fact]
        public void SalesOrderButtonNeedsTheBoletaTypeOnTheUserFields()
        {
            var addIn = new AddIn();
            // The first press comes before the user-fields form is open and is refused. The second
            // press is refused because the type is 01, not 03.
            string output = addIn.Run(SalesOrder.Concat(new[] { "press F_1 BTN1", "open -139 Campos de usuario", "set F_2 U_SYP_MDTD 01", "press F_1 BTN1" }).ToArray());
            Assert.Contains("[StatusBar] SELVOLIN: Activar campos de usuario al crear un documento", output);
            Assert.Contains("[StatusBar] El documento debe ser tipo Boleta (03), debe cambiar de tipo para continuar.", output);
            // No invoice beyond the seeded six was written.
            Assert.Equal("6", addIn.Sql("SELECT MAX(DocEntry) FROM OINV;"));
        }

        [Fact]
        public void PurchaseOrderButtonReceivesTheOpenLinesToMigrate()
        {
            var addIn = new AddIn();
            // With the title "Pedido de compra", BTN2 is not found. Under "Pedido", the press
            // before "data F_2 load 1" concludes nothing, which is why the message appears once.
            string output = addIn.Run("open 142 Pedido de compra", "show F_1 BTN2", "open 142 Pedido", "set F_2 4 P20500001", "set F_2 10 20261218",
                "set F_2 12 20261231", "set F_2 46 20261217", "set F_2 64 1", "combo F_2 63 PEN", "press F_2 BTN2", "data F_2 load 1", "press F_2 BTN2");
            Assert.Contains("[Error] Item - BTN2 not found", output);
            Assert.Single(output.Split('\n'), line => line == "[MessageBox] Proceso Concluido");
            Assert.Equal("1|P20500001|2026-12-18|2026-12-31|2026-12-17|PEN|430.0", addIn.Sql("SELECT DocEntry, CardCode, DocDate, DocDueDate, TaxDate, DocCur, DocTotal FROM OPDN;"));
            Assert.Equal("Flete|350.0|6311010001|1|22|0\nEstiba|80.0|6311010004|1|22|3",
                addIn.Sql("SELECT Dscription, LineTotal, AcctCode, BaseEntry, BaseType, BaseLine FROM PDN1 ORDER BY LineNum;"));
        }

        [Fact]
        public void PurchaseOrderButtonReportsAFailureInsteadOfConcluding()
        {
            var addIn = new AddIn();
            // The first press fails on the unknown BP. The second fails because the date is given
            // as dd/MM/yyyy instead of yyyyMMdd.
            string output = addIn.Run("open 142 Pedido", "set F_1 4 P99999999", "set F_1 10 20261218", "set F_1 12 20261231", "set F_1 46 20261217",
                "set F_1 64 1", "combo F_1 63 PEN", "data F_1 load 1", "press F_1 BTN2", "set F_1 4 P20500001", "set F_1 10 18/12/2026", "press F_1 BTN2");
            Assert.Contains("[StatusBar] Invalid BP code 'P99999999'", output);
            Assert.Contains("[StatusBar] String was not recognized as a valid DateTime.", output);
            Assert.DoesNotContain("Proceso Concluido", output);
            Assert.Equal("0", addIn.Sql("SELECT COUNT(*) FROM OPDN;"));
        }

        [Fact]
        public void DraftIssuesTheLinesOfFlaggedItemGroups()
        {
            var addIn = new AddIn();
            string output = addIn.Run(Draft.Concat(FlaggedLine).Concat(new[] { "press F_1 1" }).ToArray());
            Assert.Contains("[MessageBox] Salida Automática Creada Correctamente", output);
            // DocDate 20261218 is stored as 2026-12-18, and 45 from field 8 lands in
            // U_SYP_REQBASE.
            Assert.Equal("2026-12-18|99|00|99|45", addIn.Sql("SELECT DocDate, U_SYP_MDMT, U_SYP_TPOSALME, U_SYP_SOLICITANTE, U_SYP_REQBASE FROM OIGE;"));
            Assert.Equal("REP001|Casco integral|3.0|ALM01|ADM|PRY01", addIn.Sql("SELECT ItemCode, Dscription, Quantity, WhsCode, OcrCode, Project FROM IGE1;"));
        }

        [Fact]
        public void DraftIssueReadsItsDateAsDayMonthYearInAMonthFirstCulture()
        {
            // Under en_US the date must still be read as year, month, day: 20261205 must become 5
            // December, not 12 May.
            var addIn = new AddIn { Lang = "en_US.UTF-8" };
            addIn.Run(Draft.Concat(FlaggedLine).Concat(new[] { "press F_1 1", "set F_1 10 20261205", "press F_1 1" }).ToArray());
            Assert.Equal("2026-12-18\n2026-12-05", addIn.Sql("SELECT DocDate FROM OIGE ORDER BY DocEntry;"));
        }

        [Fact]
        public void DraftIssuesNothingWithoutAFlaggedLineOrAnAccount()
        {
            var addIn = new AddIn();
            // The first run has only REP002, which issues nothing. Emptying @SYP_OTSM afterwards
            // removes the account for issue type 00.
            addIn.Run(Draft.Concat(new[] { "cell F_1 38 1 2 REP002", "cell F_1 38 11 2 2", "press F_1 1" }).ToArray());
            addIn.Sql("DELETE FROM \"@SYP_OTSM\";");
            string output = addIn.Run(Draft.Concat(FlaggedLine).Concat(new[] { "press F_1 1" }).ToArray());
            Assert.Contains("[MessageBox] Se debe definir una cuenta contable para el tipo de salida '00'.", output);
            // Neither run wrote an issue.
            Assert.Equal("0", addIn.Sql("SELECT COUNT(*) FROM OIGE;"));
        }

        [Fact]
        public void MigrarOpensItsFormOnce()
        {
            // Opening Migrar_1 a second time only shows the already-open message.
            string output = new AddIn().Run("menu Migrar_1", "menu Migrar_1");
            Assert.Contains("[Menu] Migrar_1 Migrar", output);
            Assert.Contains("[MessageBox] El formulario ya se encuentra abierto.", output);
        }
    }
}
