/*
 * Builds, in one constructor, the whole host environment the pane runs against: module
 * directories, registered modules and container services, permissions, the CRM table definitions,
 * a freshly built SQLite ERP database and a folder DMS with dated documents. The constructor's
 * order matters in places. The users directory is created before settings and the database file
 * are written there. The module properties already exist, through their initializers, when they
 * are registered. While the window runs, MoveToAddress feeds the current address to the database
 * manager and data sources, RunReportWizard answers the wizard service registered here, and
 * TakeNews polls the host objects' growing lists for entries not yet reported; SaveUserSettings
 * writes the key=value lines the constructor reads back on the next start.
 */
namespace Gardatra.DataView.Example
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using APDatabaseLib;
    using APDatabaseManagerModuleLib;
    using APSettingsManagerModuleLib;
    using APViewManagerModuleLib;
    using Gardatra.APServiceManager12;
    using Gardatra.APUtil;
    using Gardatra.Common;
    using Gardatra.Common.Database.Data;
    using Gardatra.Common.Database.Interfaces;
    using Gardatra.Common.DocumentManagement;
    using Gardatra.Common.DocumentManagement.Interfaces;
    using Gardatra.Common.GridControls.Interfaces;
    using Gardatra.Common.Permissions;
    using Gardatra.Common.Permissions.Interfaces;
    using Gardatra.Common.TableTemplates;
    using Gardatra.Common.UnitOfWorkManagement;
    using Gardatra.Common.UserManagement;
    using Gardatra.DataView.GroupsAndItems;
    using Gardatra.ErpConnectBL.Configuration;
    using Gardatra.ErpConnectBL.Interfaces;
    using Gardatra.Security;
    using Mono.Data.Sqlite;

    /// <summary>
    /// The host's part: its directories, the logged-in user, the rights, the CRM database's
    /// addresses, the ERP session over the demo's SQLite database, and the DMS over the Documents folder.
    /// </summary>
    internal class DemoHost
    {
        /// <summary>
        /// Keyed by address id; each array holds customer number, name, street and city in that
        /// order, which MoveToAddress and the host window's chooser (showing index 1, the name)
        /// rely on.
        /// </summary>
        public static readonly Dictionary<int, string[]> Addresses = new Dictionary<int, string[]>
        {
            { 1, new[] { "10001", "Müller Büromöbel GmbH", "Hauptstraße 1", "10115 Berlin" } },
            { 2, new[] { "10002", "Schmidt & Partner KG", "Ringstraße 12", "80331 München" } },
            { 3, new[] { "10003", "Weber Objekteinrichtung", "Am Markt 5", "50667 Köln" } }
        };

        public DemoHost(string baseDirectory)
        {
            // The trailing slash is part of the value: the settings, user settings and database
            // paths are built by plain concatenation (users + "erp.db"), and RunReportWizard
            // appends "NavPane/" to SystemDirectory the same way, giving e.g.
            // <base>/System/NavPane/Demo.
            string users = Path.Combine(baseDirectory, "Users") + "/";
            // Creates Users before anything is written into it; the call does nothing when the
            // folder already exists.
            Directory.CreateDirectory(users);
            APModules.ModuleManager.SystemDirectory = Path.Combine(baseDirectory, "System") + "/";
            APModules.ModuleManager.UserDirectory = users;
            APModules.ModuleManager.ProgramDirectory = baseDirectory;
            SettingsFile = users + "DataPane.xml";
            UserSettingsFile = users + "UserSettings.txt";
            foreach (string line in File.Exists(UserSettingsFile) ? File.ReadAllLines(UserSettingsFile) : new string[0])
            {
                // Each line is a key=value pair as SaveUserSettings writes it; splitting at the
                // first '=' lets a value hold further '=' signs.
                UserSettings.SetString(line.Substring(0, line.IndexOf('=')), line.Substring(line.IndexOf('=') + 1));
            }

            SecurityManager security = new SecurityManager();
            security.User.ShortName = "DEMO";
            security.User.LongName = "Demo Benutzer";
            // Not the CRM edition: the pane shows only statistics on the CRM database whose SQL is signed.
            security.ApplicationType = APSecurityManagerModuleLib.APSystemType.Standard;
            // Settings, Database, ViewManager and Services are created by their property
            // initializers, which C# runs before this constructor body, so they exist when
            // registered here.
            APModules.ModuleManager.RegisterModule(APModules.ModTYPE.ModSEC, security);
            APModules.ModuleManager.RegisterModule(APModules.ModTYPE.ModSETTINGS, Settings);
            APModules.ModuleManager.RegisterModule(APModules.ModTYPE.MOD_DBAUTIL, Database);
            APModules.ModuleManager.RegisterModule(APModules.ModTYPE.APViewManager, ViewManager);
            APModules.ModuleManager.RegisterModule(APModules.ModTYPE.APServiceManager, Services);
            // A service REPORTWIZARD whose function STARTREPORTWIZARD is the ReportWizard
            // APFunction; setting Executing routes its runs to RunReportWizard, and TakeNews reads
            // those runs back from ReportWizard.Runs.
            APService reportWizard = new APService();
            reportWizard.Functions["STARTREPORTWIZARD"] = ReportWizard;
            Services.Modules.Services["REPORTWIZARD"] = reportWizard;
            APModules.ModuleManager.RegisterModule("Gardatra.ReportWizard12.CommandHandler", reportWizard);
            ReportWizard.Executing = RunReportWizard;

            PermissionController permissions = new PermissionController();
            // All four qualifier bits, which Permission names Visible, Create, Change and Delete,
            // so the demo user holds every Dataview right; new print layouts get only the Create
            // bit.
            permissions.Grant(SysPermission.Dataview, (int)(QualifierBits.BitOne | QualifierBits.BitTwo | QualifierBits.BitThree | QualifierBits.BitFour));
            permissions.Grant(SysPermission.NewPrintLayout, (int)QualifierBits.BitTwo);
            GardatraMain.ApplicationType = APApplicationType.Crm;
            GardatraMain.Container.Register<IPermissionController>(permissions);
            // DEMO in group VERTRIEB, the same names the default unit of work below carries.
            GardatraMain.Container.Register<IUserManagement>(new UserManagement { CurrentUser = new Principal("DEMO", "VERTRIEB") });
            GardatraMain.Container.Register<IGridController>(new GridController());
            GardatraMain.Container.Register<IDatabaseSchema>(new DatabaseSchema());
            GardatraMain.Container.Register<IDataSourceProvider>(DataSources);
            GardatraMain.Container.Register<ITableTemplateControllerUI>(new TableTemplateControllerUI());
            GardatraMain.Container.Register<IDmsProviderController>(Dms);
            GardatraMain.Container.Register<IDmsController>(Dms);
            GardatraMain.UnitOfWorkProvider.DefaultUnitOfWork = new GardatraUnitOfWork { UserShortName = "DEMO", DatabaseName = "CRM" };
            GardatraMain.UnitOfWorkProvider.DefaultUnitOfWork.UserGroupShortNames.Add("VERTRIEB");

            // Field numbers are the ids SetColumnRight uses: 12 below is the BELEG field Art,
            // captioned Belegart.
            TableDef addresses = Database.Engine.AddTable("ADDRESSES", "Adressen");
            addresses.AddField(1, "ID", "ID");
            addresses.AddField(2, "KUNDENNR", "Kundennummer");
            addresses.AddField(3, "NAME", "Name");
            addresses.AddField(4, "ORT", "Ort");
            // The names in braces are the captions given to AddField, as {Kundennummer} for the
            // column KUNDENNR.
            addresses.AddFilter("in Berlin", "{Ort} = 'Berlin'");
            addresses.AddFilter("ab Kundennr. 10002", "{Kundennummer} >= '10002'");
            TableDef documentTable = Database.Engine.AddTable("BELEG", "Belege");
            documentTable.AddField(11, "Belegnr", "Belegnummer");
            documentTable.AddField(12, "Art", "Belegart");
            documentTable.AddField(13, "Umsatz", "Umsatz");
            documentTable.AddFilter("ab 1.000 EUR", "{Umsatz} >= 1000");
            documentTable.AddFilter("unter 1.000 EUR", "{Umsatz} < 1000");
            // The demo user may not read the document type; exporting CRM records is not granted either.
            permissions.SetColumnRight(12, ColumnRight.None);

            string databaseFile = users + "erp.db";
            // Deleting a file that is not there does not throw, so every start rebuilds erp.db
            // from demo.sql and earlier changes to the ERP data are gone.
            File.Delete(databaseFile);
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + databaseFile))
            {
                connection.Open();
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = File.ReadAllText(Path.Combine(baseDirectory, "demo.sql"));
                    command.ExecuteNonQuery();
                }
            }
            // ID is the ADDRESSES field defined above and set by MoveToAddress.
            Gardatra.ErpConnectBL.Configuration.Settings.GardatraField = "ID";
            Gardatra.ErpConnectBL.Configuration.Settings.ProviderName = "Demo";
            Gardatra.ErpConnectBL.Configuration.Settings.UsePermissions = true;
            // With UsePermissions on, this statistic lists only CHEF, which is neither the user
            // DEMO nor the group VERTRIEB.
            Gardatra.ErpConnectBL.Configuration.Settings.Permission.AllowedPrincipals["Belege\\Deckungsbeitrag.xml"] = new List<string> { "CHEF" };
            Main.CurrentSession = new ErpSession { DatabaseFile = databaseFile, NavPaneDirectoryName = "DemoErp" };
            Main.CurrentSession.RowCommands.Add(new CommandItem { Name = "SHOW", Caption = "Beleg anzeigen" });
            Main.CurrentSession.RowCommands.Add(new CommandItem());
            Main.CurrentSession.RowCommands.Add(new CommandItem { Name = "PRINT", Caption = "Beleg drucken" });
            // Binding and session are one object, so the rows and commands TakeNews reads from
            // CurrentSession are those of the current binding.
            Main.CurrentBinding = Main.CurrentSession;
            ErpConfiguration.Companies.Add(new Company { Caption = "Demo GmbH" });
            ErpConfiguration.Companies.Add(new Company { Caption = "Demo Handel AG" });
            // The first of the two companies is current at start.
            Main.CurrentCompany = ErpConfiguration.Companies[0];
            APModules.ModuleManager.RegisterModule("Gardatra.ErpConnectUI", ErpConfiguration);

            // The DMS: the shipped documents, one changed every three weeks back from today.
            Dms.DocumentFolder = Path.Combine(baseDirectory, "Documents");
            // Sorted by path so the dates below are the same on every start; with three files, the
            // first is dated today 10:00, the second 21 days back and the third 42 days back.
            string[] documents = Directory.GetFiles(Dms.DocumentFolder, "*", SearchOption.AllDirectories).OrderBy(f => f).ToArray();
            for (int i = 0; i < documents.Length; i++)
            {
                File.SetLastWriteTime(documents[i], DateTime.Today.AddDays(-21 * i).AddHours(10));
            }
            Dms.SearchItemCollection.SearchItems.Add(new SearchItem { Caption = "Alle Dokumente", Options = SearchOptions.UseDates | SearchOptions.CommandByDate });
            Dms.SearchItemCollection.SearchItems.Add(new SearchItem { Caption = "Archiv", Enabled = false });
            Dms.SearchItemCollection.SearchItems.Add(new SearchItem { Caption = "Dokumente der Adresse", Options = SearchOptions.WithAddress | SearchOptions.UseSearchScope });
            Dms.Toolbar.Add(new MenuItem { Name = "Mail", Caption = "Als E-Mail senden", Tooltip = "Als E-Mail senden" });
            Dms.ContextMenu.Add(new MenuItem { Name = "Mail", Caption = "Als E-Mail senden" });
            Dms.ContextMenu.Add(new MenuItem { Name = "Archive", Caption = "Archivieren", BeginSeperator = true });
            // Addresses 2 and 3, both keys of Addresses, are what the QueryAddresses scope yields.
            DataSources.Scopes[AddressScope.QueryAddresses] = new List<Address> { new Address { ID = 2 }, new Address { ID = 3 } };
        }

        public SettingsManager Settings { get; } = new SettingsManager();
        public DatabaseManager Database { get; } = new DatabaseManager();
        public DataSourceProvider DataSources { get; } = new DataSourceProvider();
        public ViewManager ViewManager { get; } = new ViewManager();
        public ErpConfigurationUI ErpConfiguration { get; } = new ErpConfigurationUI();
        public FolderDms Dms { get; } = new FolderDms();
        public APServiceManager Services { get; } = new APServiceManager();
        public APFunction ReportWizard { get; } = new APFunction();
        public string SettingsFile { get; }

        /// <summary>
        /// The pane's user settings node (Load/SaveUserSettings), kept in UserSettings.txt.
        /// </summary>
        public SettingsNode UserSettings { get; } = new SettingsNode();
        public string UserSettingsFile { get; }

        public void SaveUserSettings()
        {
            // One key=value line per value, the format the constructor reads back on the next
            // start.
            File.WriteAllLines(UserSettingsFile, UserSettings.Values.Select(v => v.Key + "=" + v.Value));
        }

        /// <summary>
        /// What the pane handed to the host since the last call, as a line for the status bar.
        /// </summary>
        public string TakeNews()
        {
            // Each _Seen counter holds how many entries of a list were already reported; Skip
            // takes only the newer ones and the counter then moves to the list's length, so each
            // entry is reported once. Only the last line is returned: if ViewManager.Calls grew
            // from 2 to 3 and the address query changed, both lines are collected but the query
            // line wins.
            List<string> news = new List<string>();
            news.AddRange(ViewManager.Calls.Skip(_SeenCalls).Select(c => "Datensatz öffnen " + c));
            _SeenCalls = ViewManager.Calls.Count;
            news.AddRange(Dms.ExecutedCommands.Skip(_SeenCommands).Select(c => "DMS-Befehl " + c));
            _SeenCommands = Dms.ExecutedCommands.Count;
            news.AddRange(Dms.OpenedDocuments.Skip(_SeenDocuments).Select(d => "Dokument öffnen " + d));
            _SeenDocuments = Dms.OpenedDocuments.Count;
            // Column 0 of the double-clicked or commanded row names it in the line.
            news.AddRange(Main.CurrentSession.DoubleClickedRows.Skip(_SeenRows).Select(r => "ERP: Doppelklick auf " + ((System.Data.DataRowView)r)[0]));
            _SeenRows = Main.CurrentSession.DoubleClickedRows.Count;
            news.AddRange(Main.CurrentSession.ClickedCommands.Skip(_SeenErpCommands).Select(c => "ERP: " + c.Key.Caption + " für " + ((System.Data.DataRowView)c.Value)[0]));
            _SeenErpCommands = Main.CurrentSession.ClickedCommands.Count;
            news.AddRange(ReportWizard.Runs.Skip(_SeenRuns).Select(r => string.Format("Berichtsassistent: Kategorie {0}, Statistik '{1}', Spalten '{2}'", r.GetValue("NAVPANESOURCEDIRECTORY"), Path.GetFileName((string)r.GetValue("STATISTICFILENAME")), r.GetValue("COLUMNSORTORDER"))));
            _SeenRuns = ReportWizard.Runs.Count;
            // The query text is compared with the last one reported; _SeenQuery starts null, so
            // the first call that finds a query reports it.
            string query = Database.Engine.GetQuery(APTable.ADDRESSES).Sql;
            if (query != _SeenQuery)
            {
                news.Add("Adressabfrage: " + query);
                _SeenQuery = query;
            }
            // Null when nothing new came; the host window then keeps its old text.
            return news.LastOrDefault();
        }

        private int _SeenCalls;
        private int _SeenCommands;
        private int _SeenDocuments;
        private int _SeenRows;
        private int _SeenErpCommands;
        private int _SeenRuns;
        private string _SeenQuery;

        /// <summary>
        /// The report wizard's part, done simply: it signs and saves the statistic it was handed (a
        /// new one goes into the category's first group), keeps the column order in the wizard's
        /// design file beside it and reports the statistic as created.
        /// </summary>
        private void RunReportWizard(APParameters input, APParameters output)
        {
            string fileName = (string)input.GetValue("STATISTICFILENAME");
            // A missing or empty file name, or a file Item.Load gives no statistic for, starts a
            // new statistic.
            Item statistic = string.IsNullOrEmpty(fileName) ? null : Item.Load(fileName);
            if (statistic == null)
            {
                string category = APModules.ModuleManager.SystemDirectory + "NavPane/" + input.GetValue("NAVPANESOURCEDIRECTORY");
                // The new statistic goes into the category's group directory that sorts first by
                // name; First throws when the category has no group.
                string group = Directory.GetDirectories(category).OrderBy(d => d).First();
                int number = 1;
                // Finds the lowest free number: with Neu1.xml and Neu2.xml present the new file is
                // Neu3.xml.
                while (File.Exists(Path.Combine(group, "Neu" + number + ".xml")))
                {
                    number++;
                }
                fileName = Path.Combine(group, "Neu" + number + ".xml");
                statistic = new Item
                {
                    Name = "Neu" + number,
                    Caption = "Neue Statistik " + number,
                    HeadLine = "Neue Statistik " + number,
                    SqlSelect = "SELECT [ADDRESSES].[KUNDENNR] AS Kundennummer, [ADDRESSES].[NAME] AS Name FROM ADDRESSES WHERE [ADDRESSES].[ID] = <KDNR>"
                };
            }
            // Signing precedes Save so the saved file carries the signature over the SQL as it
            // stands.
            statistic.Sign();
            statistic.Save(fileName);
            // Path.ChangeExtension replaces .xml, so Neu3.xml gets the design file
            // Neu3.xml.Designer beside it.
            File.WriteAllText(Path.ChangeExtension(fileName, "xml.Designer"), (string)input.GetValue("COLUMNSORTORDER"));
            output.SetValue("NEWOACREATED", true);
            // The category name is the caption of Group.xml in the statistic's own directory, for
            // a new statistic the group chosen above.
            output.SetValue("NEWOACATEGORYNAME", Group.Load(Path.Combine(Path.GetDirectoryName(fileName), "Group.xml")).Caption);
            output.SetValue("NEWOANAME", statistic.Caption);
        }

        /// <summary>
        /// The user moves to another address: the host's current record changes.
        /// </summary>
        public void MoveToAddress(int id)
        {
            // An id that is no key of Addresses throws KeyNotFoundException.
            string[] address = Addresses[id];
            Database.CurrentAddress.Fields["ID"] = id;
            Database.CurrentAddress.Fields["KUNDENNR"] = address[0];
            Database.CurrentAddress.Fields["NAME"] = address[1];
            // Joins entries 1 to 3, so for id 1 the text is name, street and city on three lines
            // and the customer number 10001 is left out.
            Database.CurrentAddress.AddressText = string.Join(Environment.NewLine, address, 1, 3);
            // The data sources get the id and name as a new Address on each move.
            DataSources.CurrentAddress = new Address { ID = id, Name = address[1] };
        }
    }
}
