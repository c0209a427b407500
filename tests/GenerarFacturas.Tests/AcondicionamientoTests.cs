/*
 * Drives the Acondicionamiento form and the payment and reserve-invoice handlers end to end: each
 * test builds a fresh company file through AddIn, feeds client commands to the built add-on, then
 * checks the printed output or queries the file with SQL. Because every test creates its own
 * AddIn, no test sees another's writes. Serials turns each `show` of the Item_2 matrix into one
 * comma-joined string, so the resulting array holds one entry per matrix printed.
 */
using System.Linq;
using Xunit;

namespace GenerarFacturas.Tests
{
    public class AcondicionamientoTests
    {
        // The serial numbers (Col_11) of each matrix that `show` printed, in order.
        static string[] Serials(string output) => AddIn.Column(output, "Col_11");

        [Fact]
        public void OpenListsOneRowPerSerialOfThePendingInvoices()
        {
            // The second "menu Acond_1" comes after the show, so exactly one matrix is printed and
            // the repeat open produces the already-open message.
            string output = new AddIn().Run("menu Acond_1", "show Acond_1 Item_2", "menu Acond_1");
            // Not the cancelled invoice (SER002), the processed one (SER006) or the one without a file number (SER007).
            Assert.Equal(new[] { "SER001,SER003,SER004,SER005" }, Serials(output));
            Assert.Contains("[row 1] Col_0=1 | Col_1=C20100001 | Col_2=Transportes Andinos SAC | Col_3=F001-101 | Col_4=PEN | Col_5=5000 | Col_6=0 | Col_7=N"
                + " | Col_8=FL-1001 | Col_9=Almacen central | Col_10=PLK-101 | Col_11=SER001 | Col_12=Rojo | Col_13=2026-11-02 | Col_14=Carlos Vega"
                + " | Col_15=Verano | Col_16=MOTO110 | Col_17=2", output);
            Assert.Contains("[MessageBox] El formulario ya se encuentra abierto.", output);
        }

        [Fact]
        public void FilterMatchesEachColumnWithTheWildcardForms()
        {
            // Matching can be traced on row 1's client, "Transportes Andinos SAC": "Transportes*"
            // hits it from the start, while "Andinos*" does not because the name doesn't begin
            // with it. "*SAC" matches the end, "*Andinos" does not, and "*Andinos*" matches
            // anywhere.
            string[] filters = { "cliFil quispe", "cliFil Transportes*", "cliFil Andinos*", "cliFil *SAC", "cliFil *Andinos", "cliFil *Andinos*",
                "fileFil FL-1003", "docFil F001-102", "serFil *003", "serFil nada" };
            // expected[i] belongs to filters[i]. An empty string is a printed matrix with no rows,
            // because Column joins zero matches to "".
            string[] expected = { "SER004,SER005", "SER001,SER003", "", "SER001,SER003", "", "SER001,SER003",
                "SER004,SER005", "SER003", "SER003", "" };
            // Before each filter, all four filter fields are set to nothing so earlier filters
            // don't carry over. Then Item_1 applies the filter and the matrix is shown.
            var commands = new[] { "menu Acond_1" }.Concat(filters.SelectMany(f => new[] {
                "set Acond_1 cliFil", "set Acond_1 fileFil", "set Acond_1 docFil", "set Acond_1 serFil",
                "set Acond_1 " + f, "press Acond_1 Item_1", "show Acond_1 Item_2" }));
            Assert.Equal(expected, Serials(new AddIn().Run(commands.ToArray())));
        }

        [Fact]
        public void ProcessMovesTheCardsAndLinksANewServiceCall()
        {
            var addIn = new AddIn();
            // Ticking rows 1 and 3 selects SER001 and SER004 in the listed order SER001, SER003,
            // SER004, SER005.
            string output = addIn.Run("menu Acond_1", "check Acond_1 Item_2 Col_7 1", "check Acond_1 Item_2 Col_7 3", "press Acond_1 Item_0", "show Acond_1 Item_2");
            Assert.Contains("[MessageBox] Operación de Acondicionamiento realizada con éxito.", output);
            // Only the final show prints a matrix, and it holds just SER003, so SER005 leaves the
            // list along with SER004.
            Assert.Equal("SER003", Serials(output).Last());
            // Cards 4 and 5 both receive FL-1003, yet only one call is created for them.
            Assert.Equal("1|C20100001|FL-1001\n4|C10777777|FL-1003\n5|C10777777|FL-1003",
                addIn.Sql("SELECT insID, CustomerCode, U_SELVOLIN_NROFILE FROM OINS WHERE insID <> 6 AND CustomerCode IS NOT NULL;"));
            // Call 1 already exists, so the calls created here start at 2. Each call is tied
            // through SCL_EXPENSES to its invoice as document type 13.
            Assert.Equal("2|Acondicionamiento Nro. Serie: SER001|C20100001|MOTO110|PLK-101|SER001|2|FL-1001|PDS|1|13|1\n"
                + "3|Acondicionamiento Nro. Serie: SER004|C10777777|MOTO150|PLK-104|SER004|1|FL-1003|PDS|3|13|3",
                addIn.Sql("SELECT c.callID, Subject, CustomerCode, ItemCode, ManufacturerSerialNum, InternalSerialNum, Origin, U_SELVOLIN_NROFILE,"
                    + " U_SELVOLIN_TIPOOTP, e.DocEntry, e.DocumentType, e.DocumentNumber FROM OSCL c JOIN SCL_EXPENSES e ON e.callID = c.callID WHERE c.callID > 1;"));
            Assert.Equal("1|2\n3|3", addIn.Sql("SELECT DocEntry, U_SELVOLIN_LLAMADASER FROM OINV WHERE DocEntry IN (1, 3);"));
        }

        [Fact]
        public void ProcessWritesNothingWhenOneTickedRowFails()
        {
            var addIn = new AddIn();
            // A BP code that doesn't exist makes the second ticked row (invoice 3) fail after the
            // first row has been handled.
            addIn.Sql("UPDATE OINV SET CardCode = 'C99999999' WHERE DocEntry = 3;");
            string output = addIn.Run("menu Acond_1", "check Acond_1 Item_2 Col_7 1", "check Acond_1 Item_2 Col_7 3", "press Acond_1 Item_0");
            Assert.Contains("[StatusBar] Error: -1 Invalid BP code 'C99999999'", output);
            Assert.DoesNotContain("realizada con éxito", output);
            // Only the call already present is left, so the first row's call was not kept either.
            Assert.Equal("1", addIn.Sql("SELECT COUNT(*) FROM OSCL;"));
            Assert.Equal("", addIn.Sql("SELECT insID FROM OINS WHERE insID <> 6 AND CustomerCode IS NOT NULL;"));
            // Invoice 5 is the only linked one, so neither invoice 1 nor invoice 3 got a call.
            Assert.Equal("5", addIn.Sql("SELECT group_concat(DocEntry) FROM OINV WHERE IFNULL(U_SELVOLIN_LLAMADASER, '') <> '';"));
        }

        [Fact]
        public void CloseClosesTheFormAndItOpensAgain()
        {
            // Item_5 closes the form, so the show right after it errors and only the last show
            // prints a matrix.
            string output = new AddIn().Run("menu Acond_1", "press Acond_1 Item_5", "show Acond_1 Item_2", "menu Acond_1", "show Acond_1 Item_2");
            Assert.Contains("[Error] Form - Not found  [66000-9]", output);
            Assert.DoesNotContain("ya se encuentra abierto", output);
            Assert.Equal(new[] { "SER001,SER003,SER004,SER005" }, Serials(output));
        }

        [Fact]
        public void AddingAPaymentProcessesTheFullyPaidInvoicesItPays()
        {
            var addIn = new AddIn();
            addIn.Run("open 170 Pagos recibidos", "data F_1 add 1");
            // Payment 1 pays invoice 1 in full and invoice 2 in part.
            Assert.Equal("1|2\n2|", addIn.Sql("SELECT DocEntry, U_SELVOLIN_LLAMADASER FROM OINV WHERE DocEntry IN (1, 2);"));
            Assert.Equal("2|SER001", addIn.Sql("SELECT callID, InternalSerialNum FROM OSCL WHERE callID > 1;"));
            Assert.Equal("C20100001|FL-1001", addIn.Sql("SELECT CustomerCode, U_SELVOLIN_NROFILE FROM OINS WHERE insID = 1;"));
            // "|" means both columns came back empty, so card 3 was left untouched.
            Assert.Equal("|", addIn.Sql("SELECT CustomerCode, U_SELVOLIN_NROFILE FROM OINS WHERE insID = 3;"));
        }

        [Fact]
        public void AddingAReserveInvoiceProcessesItOnlyWhenFullyPaid()
        {
            var addIn = new AddIn();
            // Adding reserve invoice 2 leaves it unprocessed, while adding invoice 3 links it to
            // call 3.
            addIn.Run("open 60091 Factura de reserva de clientes", "data F_1 add 2", "data F_1 add 3");
            Assert.Equal("2|\n3|3", addIn.Sql("SELECT DocEntry, U_SELVOLIN_LLAMADASER FROM OINV WHERE DocEntry IN (2, 3);"));
            // Calls are created here for both SER004 and SER005.
            Assert.Equal("SER004,SER005", addIn.Sql("SELECT group_concat(InternalSerialNum) FROM OSCL WHERE callID > 1;"));
        }
    }
}
