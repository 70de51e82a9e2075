/*
 * Sets up, for one DataPane test, the process-wide state the pane reads and tears it down again.
 * The constructor empties a per-process temp root and recreates the system, user and program
 * directories. It points the module manager at them, registers the modules and container services,
 * clears any ERP session and seeds an ADDRESSES definition with a current address. The helpers
 * then write navigation categories, groups and items as XML under NavPane, build the ERP data as
 * an SQLite file, and open panes in windows. Dispose closes every open form and clears the
 * session. All of this lives in static registries, which is why the assembly attribute runs tests
 * one at a time.
 */
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Gardatra.DataView.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using APDatabaseLib;
    using APDatabaseManagerModuleLib;
    using APSettingsManagerModuleLib;
    using APViewManagerModuleLib;
    using Gardatra.APServiceManager12;
    using Gardatra.APUtil;
    using Gardatra.Common;
    using Gardatra.Common.Database.Interfaces;
    using Gardatra.Common.DocumentManagement.Interfaces;
    using Gardatra.Common.GridControls.Interfaces;
    using Gardatra.Common.Permissions;
    using Gardatra.Common.Permissions.Interfaces;
    using Gardatra.Common.TableTemplates;
    using Gardatra.Common.UnitOfWorkManagement;
    using Gardatra.Common.UserManagement;
    using Gardatra.DataView.GroupsAndItems;
    using Gardatra.ErpConnectBL.Configuration;
    using Gardatra.Security;
    using Mono.Data.Sqlite;

    /// <summary>
    /// Does the host's part for a test: fresh system and user directories, the current user DEMO in
    /// group VERTRIEB, and new host stand-ins registered where the pane looks for them.
    /// </summary>
    internal sealed class TestHost : IDisposable
    {
        /// <summary>
        /// The process id keeps separate test processes apart, but every TestHost in one process
        /// shares this root, so each new host wipes the previous test's files.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "Gardatra.DataView.Tests." + Process.GetCurrentProcess().Id);

        public TestHost()
        {
            // Without this, files from an earlier test, such as SelectedItem.xml or erp.db, would
            // still be read by the next pane, and erp.db's CREATE TABLE statements would fail.
            if (Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
            // CreateDirectory also creates missing parents, so this line creates System/ as well
            // as its NavPane folder.
            Directory.CreateDirectory(SystemDirectory + "NavPane");
            Directory.CreateDirectory(UserDirectory);
            Directory.CreateDirectory(ProgramDirectory);
            APModules.ModuleManager.SystemDirectory = SystemDirectory;
            APModules.ModuleManager.UserDirectory = UserDirectory;
            APModules.ModuleManager.ProgramDirectory = ProgramDirectory;
            // Messages left by an earlier test would otherwise still be there when this test
            // checks them.
            APModules.ModuleManager.Messages.Clear();

            // The properties below are initialized before this constructor body runs, so Security
            // and the other modules already exist when they are configured and registered here.
            Security.User.ShortName = "DEMO";
            Security.User.LongName = "Demo Benutzer";
            APModules.ModuleManager.RegisterModule(APModules.ModTYPE.ModSEC, Security);
            APModules.ModuleManager.RegisterModule(APModules.ModTYPE.ModSETTINGS, Settings);
            APModules.ModuleManager.RegisterModule(APModules.ModTYPE.MOD_DBAUTIL, Database);
            APModules.ModuleManager.RegisterModule(APModules.ModTYPE.APViewManager, ViewManager);
            APModules.ModuleManager.RegisterModule(APModules.ModTYPE.APServiceManager, ServiceManager);

            GardatraMain.ApplicationType = APApplicationType.Crm;
            GardatraMain.Container.Register<IPermissionController>(Permissions);
            // This user and group match the unit of work set up on the next lines, so both places
            // report DEMO in VERTRIEB.
            GardatraMain.Container.Register<IUserManagement>(new UserManagement { CurrentUser = new Principal("DEMO", "VERTRIEB") });
            GardatraMain.Container.Register<IGridController>(GridController);
            GardatraMain.Container.Register<IDatabaseSchema>(Schema);
            GardatraMain.Container.Register<IDataSourceProvider>(DataSources);
            GardatraMain.Container.Register<ITableTemplateControllerUI>(RecordDialog);
            GardatraMain.Container.Register<IDmsProviderController>(Dms);
            GardatraMain.Container.Register<IDmsController>(Dms);
            GardatraMain.UnitOfWorkProvider.DefaultUnitOfWork = new GardatraUnitOfWork { UserShortName = "DEMO" };
            GardatraMain.UnitOfWorkProvider.DefaultUnitOfWork.UserGroupShortNames.Add("VERTRIEB");
            GardatraMain.UnitOfWorkProvider.CloseUnitOfWork();

            // A test that never calls StartErpSession therefore sees no ERP session, even if an
            // earlier test left one.
            Main.CurrentSession = null;
            Main.CurrentBinding = null;
            Main.CurrentCompany = null;

            TableDef addresses = Database.Engine.AddTable("ADDRESSES", "Adressen");
            addresses.AddField(1, "ID", "ID");
            addresses.AddField(2, "KUNDENNR", "Kundennummer");
            addresses.AddField(3, "NAME", "Name");
            // ID 1 is the address that ShowStatistic passes to the pane, and KUNDENNR '10001' is
            // the customer that owns the demo rows B1 to B3.
            Database.CurrentAddress.Fields["ID"] = 1;
            Database.CurrentAddress.Fields["KUNDENNR"] = "10001";
            Database.CurrentAddress.AddressText = "Müller GmbH" + Environment.NewLine + "Berlin";
        }

        /// <summary>
        /// Each path ends in a slash so that callers can append a name directly, for example
        /// NavPane + "Demo".
        /// </summary>
        public string SystemDirectory => Root + "/System/";
        public string UserDirectory => Root + "/Users/";
        public string ProgramDirectory => Root + "/Program/";
        public string NavPane => SystemDirectory + "NavPane/";

        public SecurityManager Security { get; } = new SecurityManager();
        public SettingsManager Settings { get; } = new SettingsManager();
        public DatabaseManager Database { get; } = new DatabaseManager();
        public ViewManager ViewManager { get; } = new ViewManager();
        public APServiceManager ServiceManager { get; } = new APServiceManager();
        public PermissionController Permissions { get; } = new PermissionController();
        public GridController GridController { get; } = new GridController();
        public DatabaseSchema Schema { get; } = new DatabaseSchema();
        public DataSourceProvider DataSources { get; } = new DataSourceProvider();
        public TableTemplateControllerUI RecordDialog { get; } = new TableTemplateControllerUI();
        public FolderDms Dms { get; } = new FolderDms();

        /// <summary>
        /// Writes a category folder with its Description.xml.
        /// </summary>
        public string AddCategory(string name, Category category)
        {
            string directory = NavPane + name;
            Directory.CreateDirectory(directory);
            // If no caption was given, the folder name is used. This changes the caller's Category
            // object.
            category.Caption = category.Caption ?? name;
            category.Save(directory + "/Description.xml");
            return directory;
        }

        public string AddGroup(string category, string name, string caption)
        {
            string directory = NavPane + category + "/" + name;
            Directory.CreateDirectory(directory);
            new Group { Name = name, Caption = caption }.Save(directory + "/Group.xml");
            return directory;
        }

        public Item AddItem(string category, string group, string fileName, Item item)
        {
            item.Save(NavPane + category + "/" + group + "/" + fileName);
            // The item is read back from disk, so the caller gets what the pane will load rather
            // than its own instance.
            return Item.Load(NavPane + category + "/" + group + "/" + fileName);
        }

        /// <summary>
        /// A SQLite database built from the script, used as the ERP session's data.
        /// </summary>
        public ErpSession StartErpSession(string script)
        {
            // The file name is fixed and only the constructor deletes it, so call this at most
            // once per host. A second script would hit tables that already exist.
            string file = Root + "/erp.db";
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = script;
                    // One ExecuteNonQuery runs the whole multi-statement script. The connection is
                    // disposed before any pane opens the file.
                    command.ExecuteNonQuery();
                }
            }
            Main.CurrentSession = new ErpSession { DatabaseFile = file, NavPaneDirectoryName = "Demo" };
            // The binding is the same object as the session.
            Main.CurrentBinding = Main.CurrentSession;
            return Main.CurrentSession;
        }

        /// <summary>
        /// Category Demo on the ERP data: group Verkauf with a grid (documents of the address in the
        /// period, positions of the focused document below), a chart and a query statistic; group
        /// Service with a second grid.
        /// </summary>
        public void AddDemoCategory()
        {
            // Customer '10001' owns B1, B2 and B3, and B4 belongs to '10002', so only the
            // address's rows are shown. B2's positions add up to its Umsatz (2 × 50 + 4 × 25 =
            // 200), and B3's do too (3 × 100 = 300). B1 has no positions, so focusing it leaves
            // the lower grid empty.
            StartErpSession(@"CREATE TABLE BELEG (Belegnr TEXT, Kundennr TEXT, Datum DATETIME, Umsatz NUMERIC);
                CREATE TABLE BELEGPOS (Belegnr TEXT, Pos INTEGER, Artikel TEXT, Menge NUMERIC, Preis NUMERIC);
                INSERT INTO BELEG VALUES ('B1', '10001', '2025-03-01', 100), ('B2', '10001', '2026-01-15', 200), ('B3', '10001', '2026-02-20', 300), ('B4', '10002', '2026-04-01', 400);
                INSERT INTO BELEGPOS VALUES ('B2', 1, 'Tisch', 2, 50), ('B2', 2, 'Stuhl', 4, 25), ('B3', 1, 'Lampe', 3, 100);
                CREATE TABLE ADDRESSES (ID INTEGER, KUNDENNR TEXT, MAINID INTEGER);
                INSERT INTO ADDRESSES VALUES (1, '10001', 1), (2, '10002', 1), (3, '10003', 0);
                CREATE TABLE QUERY_ADDRESSES (QUERIED_ID INTEGER);
                INSERT INTO QUERY_ADDRESSES VALUES (2);");
            // This is a static setting and stays in place for later tests. It names the ADDRESSES
            // column that holds the customer number.
            Gardatra.ErpConnectBL.Configuration.Settings.GardatraField = "KUNDENNR";
            // The BELEG dates are stored as text in the same yyyy-MM-dd form. BETWEEN on SQLite
            // text compares the strings character by character, so only bounds written in that
            // form select the right rows.
            AddCategory("Demo", new Category { DatabaseType = Category.ExternalDatabaseType.Erp, DateFormat = "yyyy-MM-dd" });
            AddGroup("Demo", "Verkauf", "Verkauf");
            AddGroup("Demo", "Service", "Service");
            Item grid = new Item
            {
                Name = "Umsatz",
                Caption = "Umsätze",
                SqlSelect = "SELECT Belegnr, Datum, Umsatz FROM BELEG WHERE Kundennr = '<KDNR>' AND Datum BETWEEN '<VON>' AND '<BIS>' ORDER BY Datum",
                SubSqlSelect = "SELECT Pos, Artikel, Menge, Preis FROM BELEGPOS WHERE Belegnr = '<SUBKEY1>' ORDER BY Pos",
                SubKey = "Belegnr",
                SubKey1 = "Belegnr"
            };
            AddItem("Demo", "Verkauf", "Umsatz.xml", grid);
            Item chart = new Item
            {
                Name = "Monat",
                Caption = "Umsatz je Monat",
                Type = Item.ItemTypes.Chart,
                SqlSelect = "SELECT strftime('%m', Datum) AS Monat, SUM(Umsatz) AS Umsatz FROM BELEG WHERE Kundennr = '<KDNR>' AND Datum BETWEEN '<VON>' AND '<BIS>' GROUP BY strftime('%m', Datum) ORDER BY Monat",
                ChartInfo = new ChartInfo { ArgumentField = "Monat" }
            };
            // ArgumentField and ValueField must match the column aliases Monat and Umsatz in the
            // chart's SELECT. strftime('%m') yields the month as two-digit text, so ORDER BY Monat
            // sorts the months correctly.
            chart.ChartInfo.SerieInfos.Add(new ChartInfo.SerieInfo { Caption = "Umsatz", ValueField = "Umsatz" });
            AddItem("Demo", "Verkauf", "Monat.xml", chart);
            // This statistic has no SqlSelect of its own. The QUERY_ADDRESSES table holds the
            // single queried ID 2.
            AddItem("Demo", "Verkauf", "Abfrage.xml", new Item { Name = "Abfrage", Caption = "Abgefragte Adressen", Type = Item.ItemTypes.SimpleQuery });
            AddItem("Demo", "Service", "Offen.xml", new Item { Name = "Offen", Caption = "Offene Belege", SqlSelect = "SELECT Belegnr FROM BELEG WHERE Kundennr = '<KDNR>'" });
        }

        /// <summary>
        /// The pane as the shell creates it: shown, then handed its settings and the address.
        /// </summary>
        public DataPane ShowPane(string settingsXml, int address)
        {
            DataPane pane = new DataPane();
            // The pane is recorded before anything else can fail, so Dispose still resets it and
            // closes its window.
            _Panes.Add(pane);
            // Showing the pane comes before CreateComponent and the address, the order in which
            // the shell does it. DoEvents at the end lets the queued window messages run before
            // the test inspects the pane.
            Ui.Show(pane);
            MSXML2.DOMDocument settings = new MSXML2.DOMDocument();
            settings.loadXML(settingsXml);
            pane.CreateComponent(settings.documentElement);
            pane.AdressID = address;
            System.Windows.Forms.Application.DoEvents();
            return pane;
        }

        /// <summary>
        /// The Demo pane on the statistic the user chose last time.
        /// </summary>
        public DataPane ShowStatistic(string name)
        {
            // The remembered choice is stored under the user directory at DEMO/Navpane/Demo. The
            // pane is then opened on the Demo category for address 1.
            new Item { Name = name }.Save(Directory.CreateDirectory(UserDirectory + "DEMO/Navpane/Demo").FullName + "/SelectedItem.xml");
            return ShowPane("<DataPane CategoryDirName=\"Demo\"/>", 1);
        }

        private readonly System.Collections.Generic.List<DataPane> _Panes = new System.Collections.Generic.List<DataPane>();

        public void Dispose()
        {
            // Pending dialog timers are dropped first, so none of them fires on a form that is
            // being closed or on the next test's dialogs.
            Ui.StopAnswering();
            foreach (DataPane pane in _Panes)
            {
                pane.IsBindingToErp = false;
            }
            // The list is copied because closing forms changes Application.OpenForms while it is
            // being enumerated.
            foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList())
            {
                form.Close();
                form.Dispose();
            }
            // The session is cleared here as well as in the constructor, so nothing after this
            // host sees the ERP data.
            Main.CurrentSession = null;
            Main.CurrentBinding = null;
            // The closed windows' fonts are finalized now: left for the end of the test run, Mono
            // finalizes them after System.Drawing has shut libgdiplus down, which may crash the run.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
