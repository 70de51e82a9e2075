/*
 * Tests DataPane bound to the ERP and panes built directly from Category objects. AddErpStatistics
 * writes category folders under the program's ERP folder, and the ERP's current session names the
 * folder the pane uses. Company changes raised through Main make an open pane reload from that
 * folder. Permissions, the session's row commands and the ERP configuration module live in static
 * state and are set before the pane is shown. The last two tests call CreateByCategory and check
 * the connection kind, key, date format and timeout it derives.
 */
namespace Gardatra.DataView.Tests
{
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using APSettingsManagerModuleLib;
    using DevExpress.XtraGrid.Menu;
    using DevExpress.Utils.Menu;
    using DevExpress.XtraEditors;
    using DevExpress.XtraGrid;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraNavBar;
    using Gardatra.APUtil;
    using Gardatra.DataView.GroupsAndItems;
    using Gardatra.ErpConnectBL.Configuration;
    using Gardatra.ErpConnectBL.Interfaces;
    using Settings = Gardatra.ErpConnectBL.Configuration.Settings;
    using Xunit;

    public class ErpTests
    {
        /// <summary>
        /// IsBindingToErp with $ERP$ makes the pane take its statistics from the folder named by
        /// the ERP session.
        /// </summary>
        private const string Erp = "<DataPane CategoryDirName=\"$ERP$\" IsBindingToErp=\"True\"/>";

        /// <summary>
        /// The ERP's statistics: NavPane folders named by the session below the program's ERP folder.
        /// </summary>
        private static void AddErpStatistics(TestHost host, string folder, params string[] items)
        {
            // Each category gets a Description.xml and one Belege group, with one item per name;
            // all items run the same query by address key.
            string directory = host.ProgramDirectory + "Module/Extension/Erp/" + folder;
            Directory.CreateDirectory(directory + "/Belege");
            new Category { Caption = folder, DatabaseType = Category.ExternalDatabaseType.Erp }.Save(directory + "/Description.xml");
            new Group { Name = "Belege", Caption = "Belege" }.Save(directory + "/Belege/Group.xml");
            foreach (string item in items)
            {
                new Item { Name = item, Caption = item, SqlSelect = "SELECT Belegnr, Umsatz FROM BELEG WHERE Kundennr = '<KDNR>' ORDER BY Belegnr" }.Save(directory + "/Belege/" + item + ".xml");
            }
        }

        private static string[] Statistics(DataPane pane)
        {
            return Ui.Field<NavBarControl>(pane, "navBarControl1").Items.Select(i => i.Caption).OrderBy(c => c).ToArray();
        }

        [Fact]
        public void ErpPaneShowsTheErpsStatisticsTheUserMaySeeAndFollowsCompanyChanges()
        {
            using (TestHost host = new TestHost())
            {
                host.AddDemoCategory();
                AddErpStatistics(host, "Demo", "Rechnungen", "Marge");
                AddErpStatistics(host, "Handel", "Lieferungen");
                Settings.UsePermissions = true;
                // Marge is allowed only for CHEF, so while permissions are on only Rechnungen is
                // listed.
                Settings.Permission.AllowedPrincipals["Belege\\Marge.xml"] = new List<string> { "CHEF" };
                ErpConfigurationUI configuration = new ErpConfigurationUI();
                configuration.Companies.Add(new Company { Caption = "Demo GmbH" });
                configuration.Companies.Add(new Company { Caption = "Handel AG" });
                Main.CurrentCompany = configuration.Companies[0];
                // btnConfigErp talks to the configuration module registered under this name, and
                // the commands the module receives are recorded in Commands.
                APModules.ModuleManager.RegisterModule("Gardatra.ErpConnectUI", configuration);

                DataPane pane = host.ShowPane(Erp, 1);
                Assert.Equal(new[] { "Rechnungen" }, Statistics(pane));
                Settings.UsePermissions = false;

                Main.CurrentSession.NavPaneDirectoryName = "Handel";
                // The company change makes the pane reload from the Handel folder and open its
                // only statistic, Lieferungen.
                Main.RaiseChanged(ChangeType.ChangedCompany);
                Assert.Equal("Lieferungen", pane.CurrentItem.Name);

                pane.EditMode = true;
                Main.CurrentSession.NavPaneDirectoryName = "Demo";
                // The dialog shown for the configuration command lists the companies; index 1
                // makes Handel AG current. The Demo folder takes effect through btnCreateView, and
                // with permissions now off Marge is listed as well.
                Ui.OnDialog(f => f.Controls.OfType<ListBox>().Any(), f =>
                {
                    f.Controls.OfType<ListBox>().First().SelectedIndex = 1;
                    f.DialogResult = DialogResult.OK;
                });
                Ui.Field<SimpleButton>(pane, "btnConfigErp").PerformClick();
                Assert.Equal(new[] { "SHOWCONFIGDLG" }, configuration.Commands);
                Assert.Equal("Handel AG", Main.CurrentCompany.Caption);
                pane.EditMode = false;
                Ui.Field<SimpleButton>(pane, "btnCreateView").PerformClick();
                Assert.Equal(new[] { "Marge", "Rechnungen" }, Statistics(pane));

                // A closed pane no longer follows the ERP's changes.
                pane.FindForm().Dispose();
                Main.CurrentSession.NavPaneDirectoryName = "Handel";
                Main.RaiseChanged(ChangeType.ChangedCompany);
                Assert.Equal(new[] { "Marge", "Rechnungen" }, Statistics(pane));
            }
        }

        [Fact]
        public void ErpRowsGoToTheSessionOnDoubleClickAndThroughTheContextMenu()
        {
            using (TestHost host = new TestHost())
            {
                host.AddDemoCategory();
                AddErpStatistics(host, "Demo", "Rechnungen");
                // The empty command between the two appears as a separator: Drucken starts a group
                // instead of a blank item following Anzeigen.
                Main.CurrentSession.RowCommands.Add(new CommandItem { Name = "SHOW", Caption = "Anzeigen" });
                Main.CurrentSession.RowCommands.Add(new CommandItem());
                Main.CurrentSession.RowCommands.Add(new CommandItem { Name = "PRINT", Caption = "Drucken" });
                DataPane pane = host.ShowPane(Erp, 1);
                GridControl grid = Ui.Field<GridControl>(pane.CurrentController, "gridControl1");
                GridViewMenu menu = null;
                Ui.Field<GridView>(pane.CurrentController, "gridView1").PopupMenuShowing += (s, e) => menu = e.Menu;

                // A right click on column 0 of row 1 (B2) opens the grid menu, which is captured
                // through PopupMenuShowing.
                typeof(DataGridView).GetMethod("OnCellMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(grid.Grid, new object[] { new DataGridViewCellMouseEventArgs(0, 1, 5, 5, new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0)) });
                Assert.Equal(new[] { "Anzeigen:False", "Drucken:True" }, menu.Items.Select(i => i.Caption + ":" + i.BeginGroup));
                // Clicking Drucken hands the command and B2's DataRowView to the session. The
                // following double click on row 0 hands B1 to the session as a double-clicked row.
                menu.Items[1].PerformClick();
                System.Drawing.Rectangle cell = grid.Grid.GetCellDisplayRectangle(0, 0, false);
                typeof(Control).GetMethod("OnMouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 2, grid.Grid.Left + cell.X + 5, grid.Grid.Top + cell.Y + 5, 0) });

                KeyValuePair<CommandItem, object> clicked = Assert.Single(Main.CurrentSession.ClickedCommands);
                Assert.Equal("PRINT", clicked.Key.Name);
                Assert.Equal("B2", ((DataRowView)clicked.Value)["Belegnr"]);
                Assert.Equal("B1", ((DataRowView)Assert.Single(Main.CurrentSession.DoubleClickedRows))["Belegnr"]);
            }
        }

        [Fact]
        public void CallerBuildsAPaneOverAnExternalTable()
        {
            using (TestHost host = new TestHost())
            {
                DataPane pane = new DataPane();
                Ui.Show(pane);
                DataTable table = new DataTable();
                table.Columns.Add("Artikel");
                table.Rows.Add("Tisch");
                table.Rows.Add("Stuhl");

                // The DataTable is given to the connection after CreateByCategory has created it;
                // adding the groups then runs the first query over it.
                Assert.True(pane.CreateByCategory(new Category { Caption = "Excel", DatabaseType = Category.ExternalDatabaseType.ExternalDataSource }));
                pane.CurrentConnectionManager.ExternalDataSource = table;
                Group group = new Group { Name = "Import", Caption = "Import", _FileName = host.NavPane + "Excel/Import/Group.xml" };
                Item item = new Item { Name = "Tabelle", Caption = "Tabelle", SqlSelect = "SELECT * FROM Tabelle", _FileName = host.NavPane + "Excel/Import/Tabelle.xml" };
                Item other = new Item { Name = "Artikel", Caption = "Artikel", SqlSelect = "SELECT Artikel FROM Tabelle", _FileName = host.NavPane + "Excel/Import/Artikel.xml" };
                // The selected item saved in the user's Excel folder is Tabelle, so adding the
                // first range opens it.
                new Item { Name = "Tabelle" }.Save(Directory.CreateDirectory(host.UserDirectory + "DEMO/Navpane/Excel").FullName + "/SelectedItem.xml");
                pane.AddGroupRange(new Dictionary<Group, List<Item>> { { group, new List<Item> { item } } });

                GridView view = Ui.Field<GridView>(pane.CurrentController, "gridView1");
                Assert.Equal(new[] { "Tisch", "Stuhl" }, Enumerable.Range(0, view.DataRowCount).Select(i => view.GetRowCellValue(i, "Artikel")));

                // The saved statistic is not among the new ones: the first is shown; with none the pane shows none.
                pane.AddGroupRange(new Dictionary<Group, List<Item>> { { group, new List<Item> { other } } });
                Assert.Equal("Artikel", pane.CurrentItem.Name);
                pane.AddGroupRange(new Dictionary<Group, List<Item>>());
                Assert.Null(pane.CurrentItem);
            }
        }

        [Fact]
        public void ConnectionKindsTakeKeyDateFormatAndTimeoutFromTheirSettings()
        {
            using (TestHost host = new TestHost())
            {
                // Reads the private connection to compare its full connection string.
                System.Func<ConnectionManager, string> connectionString = c => ((IDbConnection)typeof(ConnectionManager).GetField("_Connection", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c)).ConnectionString;
                DataPane pane = new DataPane();
                // The user's Warenwirtschaft node names the program, a company number and the key
                // field LEXNR, which a category created from a program name picks up.
                host.Settings.GetSettings(APSettingsScope.APS_USER, string.Empty).GetNode("Warenwirtschaft").SetString("Config", "PROGRAMM=Lexware Professional\r\nFIRMENNR=7\r\nFIELDNAME=LEXNR\r\nKOMMENTAR=a=b");

                // The category's timeout of 15 is appended to the connection string as Connection
                // Timeout=15.
                Assert.True(pane.CreateByCategory(new Category(true, "Server=erp;Database=erp", "KUNDENNR") { TimeOut = 15 }));
                Assert.Equal(ConnectionManager.ConnectionType.SqlServer, pane.CurrentConnectionManager.ConectionType);
                Assert.Equal("KUNDENNR", pane.CurrentConnectionManager.Key);
                Assert.Equal("Server=erp;Database=erp;Connection Timeout=15", connectionString(pane.CurrentConnectionManager));

                // A gardatraDb category takes ID as its key and yyyyMMdd as its date format
                // instead of its own dd.MM.yyyy, and the hyperlink panel becomes visible.
                Assert.True(pane.CreateByCategory(new Category { DatabaseType = Category.ExternalDatabaseType.gardatraDb, DateFormat = "dd.MM.yyyy" }));
                Assert.Equal("ID", pane.CurrentConnectionManager.Key);
                Assert.Equal("yyyyMMdd", pane.CurrentConnectionManager.DateFormat);
                Assert.True(Ui.Field<PanelControl>(pane, "panelHyperlink").Visible);

                // The program name matches the configured one regardless of case, and the key
                // comes from FIELDNAME. A category with another program name is refused.
                Assert.True(pane.CreateByCategory(new Category("lexware professional")));
                Assert.Equal("LEXNR", pane.CurrentConnectionManager.Key);
                Assert.Equal(ConnectionManager.ConnectionType.None, pane.CurrentConnectionManager.ConectionType);
                Assert.False(pane.CreateByCategory(new Category("Lexware faktura plus")));
            }
        }
    }
}
