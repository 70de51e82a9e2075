/*
 * Tests how DataReceiver fills placeholders in a statistic's SQL and, for the ERP session, how it
 * queries. Most tests call the private RecomposeCommand through reflection to read the command
 * without running it; only the first test fills a table from a session that TestHost starts over
 * in-memory data. Receiver gives every receiver the same key, a first-quarter period and a
 * comparison period one year earlier, and the expected strings follow from these fixed dates.
 * RecordingParser is loaded as an external parse provider by assembly path and class name, and it
 * records its calls in a static list.
 */
namespace Gardatra.DataView.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Reflection;
    using Gardatra.DataView.External;
    using Gardatra.DataView.GroupsAndItems;
    using Xunit;

    public class DataReceiverTests
    {
        /// <summary>
        /// Receiver shifts both bounds back one year to form the comparison period.
        /// </summary>
        private static readonly DateTime From = new DateTime(2026, 1, 1);
        private static readonly DateTime To = new DateTime(2026, 3, 31);

        /// <summary>
        /// The SQL the receiver composes for its connection before it runs it.
        /// </summary>
        private static string Compose(DataReceiver receiver)
        {
            // The result is null when the receiver decides nothing is to be queried, as with an
            // empty key.
            return (string)typeof(DataReceiver).GetMethod("RecomposeCommand", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(receiver, null);
        }

        private static DataReceiver Receiver(ConnectionManager connection, string sql, string key = "10001")
        {
            DataReceiver receiver = new DataReceiver { Key = key, FromDate = From, ToDate = To, FromVglDate = From.AddYears(-1), ToVglDate = To.AddYears(-1) };
            receiver.Init(connection, sql, true);
            return receiver;
        }

        private static ConnectionManager SqlServer()
        {
            ConnectionManager connection = new ConnectionManager();
            // The SQL Server connection names KUNDENNR as its key column; the tests below rely on
            // its creation succeeding.
            Assert.True(connection.CreateSqlServerConnection("Server=crm;Database=crm", "KUNDENNR", 0));
            return connection;
        }

        [Fact]
        public void ErpStatisticReadsTheAddressRowsOfThePeriod()
        {
            using (TestHost host = new TestHost())
            {
                host.StartErpSession(@"CREATE TABLE BELEG (Belegnr TEXT, Kundennr TEXT, Datum TEXT, Umsatz NUMERIC);
                    INSERT INTO BELEG VALUES ('B1', '10001', '2026-01-15', 100), ('B2', '10001', '2026-05-02', 200), ('B3', '10002', '2026-02-01', 300.5);");
                // The format given here is the one the period placeholders are written in,
                // matching the text dates stored in BELEG.
                ConnectionManager connection = new ConnectionManager("yyyy-MM-dd");
                connection.CreateErpSession();
                DataReceiver receiver = Receiver(connection, "SELECT Belegnr FROM BELEG WHERE Kundennr = '<KDNR>' AND Datum BETWEEN '<VON>' AND '<BIS>'");

                DataTable rows = (DataTable)receiver.FillTable();

                // Only B1 belongs to 10001 and lies in the first quarter: B2 is dated May and B3
                // belongs to 10002.
                Assert.Equal("B1", Assert.Single(rows.Rows.Cast())["Belegnr"]);
                // Grouped by customer, the second row is 10002 with 300.5, read back as a decimal.
                Assert.Equal(300.5m, ((DataTable)Receiver(connection, "SELECT Kundennr, SUM(Umsatz) AS Umsatz FROM BELEG GROUP BY Kundennr").FillTable()).Rows[1]["Umsatz"]);
                Assert.True(receiver.PeriodSupported);
                Assert.True(receiver.KeyChangeEventNeeded);
            }
        }

        [Fact]
        public void PeriodAndComparisonPeriodOnSqlServerAreConvertedDates()
        {
            using (new TestHost())
            {
                // Each placeholder form, quoted or bare, with or without a time after it, becomes
                // one convert(datetime, ..., 120). In every case shown a start keeps midnight and
                // drops the written time, as C and D do. An end becomes 23:59:59, as B gains and E
                // keeps.
                DataReceiver receiver = Receiver(SqlServer(), "A='<VON>' B=<BIS> C='<VON> 23:59:59' D=<VON>23:59:59 E='<BIS>23:59:59' F=<VONVERGL> G='<BISVERGL> 23:59:59'");

                Assert.Equal(
                    "A=convert(datetime,'2026-01-01',120) B=convert(datetime,'2026-03-31 23:59:59',120) " +
                    "C=convert(datetime,'2026-01-01',120) D=convert(datetime,'2026-01-01',120) E=convert(datetime,'2026-03-31 23:59:59',120) " +
                    "F=convert(datetime,'2025-01-01',120) G=convert(datetime,'2025-03-31 23:59:59',120)",
                    Compose(receiver));
                Assert.True(receiver.RelationPeriodSupported);
            }
        }

        [Fact]
        public void PeriodOnOtherConnectionsUsesTheCategoryDateFormat()
        {
            using (new TestHost())
            {
                ConnectionManager connection = new ConnectionManager("dd.MM.yyyy");
                connection.CreateExternalDataSource();

                // Placeholder names match regardless of case (<Von>, <VonVergl>); on this
                // connection the dates are plain quoted text in dd.MM.yyyy.
                Assert.Equal("x BETWEEN '01.01.2026' AND '31.03.2026' OR y = '01.01.2025'", Compose(Receiver(connection, "x BETWEEN '<Von>' AND '<BIS>' OR y = '<VonVergl>'")));
            }
        }

        [Fact]
        public void AddressKeyIsQuotedAndWithoutKeyNothingIsQueried()
        {
            using (new TestHost())
            {
                // The lowercase <knr> is also replaced by the key, and the key's single quote is
                // doubled, so O'Neil becomes O''Neil inside the literal.
                Assert.Equal("k = 'O''Neil'", Compose(Receiver(SqlServer(), "k = '<knr>'", "O'Neil")));
                // With an empty key the composed command is null, so nothing is queried.
                Assert.Null(Compose(Receiver(SqlServer(), "k = '<KDNR>'", string.Empty)));
            }
        }

        [Fact]
        public void SubKeysTakeTheRowValuesOrAnEmptyString()
        {
            using (new TestHost())
            {
                // <SUBKEY> takes the key itself. The numbered sub keys take SubKey1 and SubKey2
                // with quotes doubled, and unset ones (3 and the lowercase 4) become empty,
                // whether they are quoted or bare.
                DataReceiver receiver = Receiver(SqlServer(), "<SUBKEY>|'<SUBKEY1>'|'<SUBKEY2>'|<SUBKEY3>|<subkey4>", "B1");
                receiver.SubKey1 = "P'1";
                receiver.SubKey2 = "2";

                Assert.Equal("B1|'P''1'|'2'|''|''", Compose(receiver));
            }
        }

        [Fact]
        public void FilterPlaceholderTakesTheChosenFilterOrAllRows()
        {
            using (new TestHost())
            {
                DataReceiver receiver = Receiver(SqlServer(), "SELECT * FROM ADDRESSES WHERE <FILTER:ADDRESSES>");

                // The table named inside <FILTER:...> is exposed as FilterTableName. Without a
                // filter expression the placeholder becomes 1=1, which keeps all rows; with one,
                // it is inserted as given.
                Assert.Equal("ADDRESSES", receiver.FilterTableName);
                Assert.Equal("SELECT * FROM ADDRESSES WHERE 1=1", Compose(receiver));
                receiver.FilterExpresseion = "[ADDRESSES].[ORT] = 'Berlin'";
                Assert.Equal("SELECT * FROM ADDRESSES WHERE [ADDRESSES].[ORT] = 'Berlin'", Compose(receiver));
                Gardatra.APUtil.APModules.ModuleManager.RegisterModule(Gardatra.APUtil.APModules.ModTYPE.MOD_DBAUTIL, null);
                // With the module registered as null, <GROUPADR> becomes 1=0, so such a query
                // returns no rows.
                Assert.Equal("SELECT * FROM ADDRESSES WHERE 1=0", Compose(Receiver(SqlServer(), "SELECT * FROM ADDRESSES WHERE <GROUPADR>")));
            }
        }

        [Fact]
        public void ScopeOfTheCurrentAddressIsItsKey()
        {
            using (new TestHost())
            {
                // On the text-keyed connection <SCOPE> is the quoted key and <ADRSCOPEFILTER>
                // compares ADDRESSES.ID with it. On the numeric connection the key is bare, and a
                // non-numeric key such as x yields a null command.
                DataReceiver text = Receiver(SqlServer(), "Kundennr IN (<SCOPE>) AND <ADRSCOPEFILTER>", "10001");
                ConnectionManager numeric = new ConnectionManager();
                numeric.CreateGardatraConnection(null, 0);
                DataReceiver number = Receiver(numeric, "ID IN (<SCOPE>)", "7");

                Assert.True(text.SupportScope);
                Assert.Equal("Kundennr IN ('10001') AND ADDRESSES.ID = 10001", Compose(text));
                Assert.Equal("ID IN (7)", Compose(number));
                Assert.Null(Compose(Receiver(numeric, "ID IN (<SCOPE>)", "x")));
            }
        }

        [Fact]
        public void ExternalParseProviderOfEachStatisticRunsBeforeAndAfterTheOwnParsingOnEachRefresh()
        {
            using (TestHost host = new TestHost())
            {
                host.AddDemoCategory();
                // <MY_KEY> is known only to the provider, which rewrites it to '<SUBKEY>' before
                // the internal parse; the after call therefore sees the quoted key 10001.
                Item item = new Item { Name = "Eigen", Caption = "Eigen", SqlSelect = "SELECT <MY_KEY> AS Nr" };
                item.Format.SQLParseEventsProviderAssembly = typeof(RecordingParser).Assembly.Location;
                item.Format.SQLParseEventsProviderClass = typeof(RecordingParser).FullName;
                item.Format.SQLParseEventsProviderLocation = AssemblyLocation.AbsolutePath;
                host.AddItem("Demo", "Service", "Eigen.xml", item);
                // The same Item object is saved again as Falsch with a different provider class
                // name. Opening it must show a message, which AnswerMessage answers with OK.
                item.Name = item.Caption = "Falsch";
                item.Format.SQLParseEventsProviderClass = "Gardatra.DataView.Tests.NoSuchParser";
                host.AddItem("Demo", "Service", "Falsch.xml", item);
                RecordingParser.Calls.Clear();
                DataPane pane = host.ShowStatistic("Eigen");
                pane.CurrentController.ReloadData();

                Assert.Equal("10001", Ui.Field<DevExpress.XtraGrid.Views.Grid.GridView>(pane.CurrentController, "gridView1").GetRowCellValue(0, "Nr"));
                Func<bool> message = Ui.AnswerMessage(System.Windows.Forms.DialogResult.OK);
                Ui.OpenStatistic(pane, "Falsch");
                Assert.True(message());
                // Two before/after pairs: one for showing Eigen and one for ReloadData. Opening
                // Falsch adds none.
                Assert.Equal(new[] { "before SELECT <MY_KEY> AS Nr", "after SELECT '10001' AS Nr", "before SELECT <MY_KEY> AS Nr", "after SELECT '10001' AS Nr" }, RecordingParser.Calls);
            }
        }
    }

    /// <summary>
    /// An external provider as an installation would ship one: it brings its own placeholder.
    /// </summary>
    public class RecordingParser : IParseSQLEvents
    {
        /// <summary>
        /// Static, because the pane creates the provider by reflection and the test can reach its
        /// calls only this way; the test clears the list before showing the pane.
        /// </summary>
        public static readonly List<string> Calls = new List<string>();

        public string BeforeInternalParse(string sql, string itemName)
        {
            Calls.Add("before " + sql);
            // Turns the provider's own placeholder into one the receiver resolves to the quoted
            // key.
            return sql.Replace("<MY_KEY>", "'<SUBKEY>'");
        }

        public string AfterInternalParse(string sql, string itemName)
        {
            Calls.Add("after " + sql);
            // Appending the item name as a SQL comment leaves what the query returns unchanged.
            return sql + " /* " + itemName + " */";
        }
    }

    internal static class DataRowExtensions
    {
        /// <summary>
        /// Yields the rows of a DataRowCollection as IEnumerable&lt;DataRow&gt;, so LINQ and
        /// Assert.Single can be used on them.
        /// </summary>
        internal static IEnumerable<DataRow> Cast(this DataRowCollection rows)
        {
            foreach (DataRow row in rows)
            {
                yield return row;
            }
        }
    }
}
