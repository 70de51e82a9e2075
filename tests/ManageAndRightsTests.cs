/*
 * Drives a DataPane through a TestHost to check several behaviours: saved table filters, the
 * statistic-options dialog and its stored settings, changing, creating and deleting CRM statistics
 * through a report wizard the test registers, signature and user filtering in CRM categories, and
 * the rights that gate the header, export, column values and print layouts. Helpers build a CRM
 * category of signed items and right-click the navigation bar through reflection to get its
 * context menu. Another helper registers a wizard function whose handler writes and signs the
 * statistic it is asked for. Each test creates its own host in a using block and sets categories
 * and rights before showing a pane. After each change of rights it shows a new pane and asserts on
 * that one.
 */
namespace Gardatra.DataView.Tests
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using APDatabaseLib;
    using APSecurityManagerModuleLib;
    using DevExpress.XtraBars;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraNavBar;
    using Gardatra.APServiceManager12;
    using Gardatra.APUtil;
    using Gardatra.Common.Permissions;
    using Gardatra.Common.Permissions.Interfaces;
    using Gardatra.DataView.GroupsAndItems;
    using Xunit;

    /// <summary>
    /// Saved filters (J7), statistic options (J15), managing statistics of a CRM category (J16) and
    /// the rights that stay in force (J22).
    /// </summary>
    public class ManageAndRightsTests
    {
        /// <summary>
        /// Pane settings that select a category by its directory name; Demo is also reused as the
        /// root element when the pane's settings are serialized.
        /// </summary>
        private const string Demo = "<DataPane CategoryDirName=\"Demo\"/>";
        private const string Crm = "<DataPane CategoryDirName=\"CRM\"/>";

        /// <summary>
        /// Category CRM on the CRM database (gardatraDb) of an installation that is not the CRM edition,
        /// so signatures are checked: group Kontakte with "Kontakte" (the report wizard's, it has its
        /// design file), group Adressen with "Adressen je Ort".
        /// </summary>
        private static void AddCrmCategory(TestHost host)
        {
            // With the Standard application type the CRM category checks signatures; the
            // visibility test later switches to APSystemType.Crm and then also sees unsigned and
            // changed items.
            host.Security.ApplicationType = APSystemType.Standard;
            host.AddCategory("CRM", new Category { DatabaseType = Category.ExternalDatabaseType.gardatraDb, AddressForeignKeyFieldName = "ID", DateFormat = "yyyyMMdd" });
            host.AddGroup("CRM", "Kontakte", "Kontakte");
            host.AddGroup("CRM", "Adressen", "Adressen");
            // The item is signed before it is saved, so its stored signature covers exactly this
            // SQL, which restricts contacts to the current address through the <KDNR> placeholder.
            AddSigned(host, "Kontakte", new Item { Name = "Kontakte", Caption = "Kontakte", SqlSelect = "SELECT [CONTACTS].[BETREFF] FROM CONTACTS WHERE [CONTACTS].[ADDRESSID] = <KDNR>" });
            // Only Kontakte gets a design file; the rights test expects "Statistik ändern" enabled
            // for Kontakte but disabled for "Adressen je Ort", even with the Change right.
            File.WriteAllText(host.NavPane + "CRM/Kontakte/Kontakte.xml.Designer", "Betreff");
            AddSigned(host, "Adressen", new Item { Name = "Orte", Caption = "Adressen je Ort", SqlSelect = "SELECT [ADDRESSES].[ORT] FROM ADDRESSES WHERE <FILTER:ADDRESSES>" });
        }

        /// <summary>
        /// Signs first and then saves the item as its name plus .xml into the given CRM group. The
        /// item is returned so a caller can alter its SQL and save it again, which leaves the
        /// signature out of date.
        /// </summary>
        private static Item AddSigned(TestHost host, string group, Item item)
        {
            item.Sign();
            return host.AddItem("CRM", group, item.Name + ".xml", item);
        }

        private static string[] Links(DataPane pane)
        {
            // Gathers the captions of every link in every group and sorts them, so assertions do
            // not depend on group order or link order.
            return Ui.Field<NavBarControl>(pane, "navBarControl1").Groups.SelectMany(g => g.ItemLinks).Select(l => l.Caption).OrderBy(c => c).ToArray();
        }

        /// <summary>
        /// The user right-clicks a statistic in the navigation bar; returns the context menu.
        /// </summary>
        private static ContextMenuStrip RightClick(DataPane pane, string caption)
        {
            NavBarControl navBar = Ui.Field<NavBarControl>(pane, "navBarControl1");
            // Walks down the bar at x = 20, one pixel at a time, and takes the first point whose
            // hit test lands on a link with this caption; Link?.Caption skips points between
            // links, and First throws if the caption is not shown.
            Point point = Enumerable.Range(0, navBar.Height).Select(y => new Point(20, y)).First(p => navBar.CalcHitInfo(p).Link?.Caption == caption);
            // Calls the protected OnMouseClick with a right-button click at that point, so the
            // control runs the same click handling as for a real click.
            typeof(NavBarControl).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(navBar, new object[] { new MouseEventArgs(MouseButtons.Right, 1, point.X, point.Y, 0) });
            // Processes pending window messages before the menu is read, so its state reflects the
            // click.
            Application.DoEvents();
            return Ui.Field<PopupMenu>(pane, "popupMenu1").Menu;
        }

        private static ToolStripItem MenuItem(ContextMenuStrip menu, string text)
        {
            // First throws when no entry has this text, which fails the test.
            return menu.Items.Cast<ToolStripItem>().First(i => i.Text == text);
        }

        /// <summary>
        /// The host's report wizard: writes the statistic it is asked for under the caption given and
        /// signs it, as the product's wizard does, then reports it to the pane.
        /// </summary>
        private static APFunction AddReportWizard(TestHost host, string caption)
        {
            // The returned function keeps the inputs of each run in Runs; the tests read
            // STATISTICFILENAME and other values from there.
            APFunction wizard = new APFunction();
            wizard.Executing = (input, output) =>
            {
                string fileName = (string)input.GetValue("STATISTICFILENAME");
                // An empty file name asks for a new statistic, built here as "Neu" with a fixed
                // query; any other name loads that file so it can be changed. Either way the
                // caption is replaced and the item is saved, signed, into group Kontakte.
                Item statistic = fileName == string.Empty ? new Item { Name = "Neu", SqlSelect = "SELECT [ADDRESSES].[NAME] FROM ADDRESSES" } : Item.Load(fileName);
                statistic.Caption = caption;
                AddSigned(host, "Kontakte", statistic);
                // These outputs report the new or changed statistic's category and name back to
                // the pane; the change test then expects the link with the wizard's caption to be
                // selected.
                output.SetValue("NEWOACREATED", true);
                output.SetValue("NEWOACATEGORYNAME", "Kontakte");
                output.SetValue("NEWOANAME", caption);
            };
            APService service = new APService();
            // The same service is stored in the host's service table under REPORTWIZARD and
            // registered with the module manager under the command-handler name. Calling this
            // helper again replaces both entries, so a later wizard starts with no runs.
            service.Functions["STARTREPORTWIZARD"] = wizard;
            host.ServiceManager.Modules.Services["REPORTWIZARD"] = service;
            APModules.ModuleManager.RegisterModule("Gardatra.ReportWizard12.CommandHandler", service);
            return wizard;
        }

        /// <summary>
        /// A &lt;FILTER:table&gt; placeholder offers the saved filters of that table in the header
        /// combo. Choosing one narrows the rows, and choosing the empty entry removes it again.
        /// Opening a statistic on another table resets the choice, and a statistic without the
        /// placeholder hides the combo.
        /// </summary>
        [Fact]
        public void SavedFilterOfTheHostsTableTakesThePlaceOfTheFilterPlaceholder()
        {
            using (TestHost host = new TestHost())
            {
                host.AddDemoCategory();
                TableDef documents = host.Database.Engine.AddTable("BELEG", "Belege");
                documents.AddField(21, "Umsatz", "Umsatz");
                // The filter keeps documents with Umsatz of at least 300; with the demo data that
                // leaves B3 and B4 of B1 to B4.
                documents.AddFilter("Große Belege", "{Umsatz} >= 300");
                host.AddItem("Demo", "Service", "Gefiltert.xml", new Item { Name = "Gefiltert", Caption = "Gefiltert", SqlSelect = "SELECT Belegnr FROM BELEG WHERE <FILTER:BELEG> ORDER BY Belegnr" });
                host.AddItem("Demo", "Service", "Adressen.xml", new Item { Name = "Adressen", Caption = "Adressen", SqlSelect = "SELECT ID FROM ADDRESSES WHERE <FILTER:ADDRESSES>" });
                DataPane pane = host.ShowPane(Demo, 1);
                Header.ucHeader header = Ui.Field<Header.ucHeader>(pane, "ucHeader1");
                BarEditItem filter = Ui.Field<BarEditItem>(header, "barItemFilter");
                RepositoryItemComboBox filters = Ui.Field<RepositoryItemComboBox>(header, "reposComboFilter");

                Ui.OpenStatistic(pane, "Gefiltert");
                GridView grid = Ui.Field<GridView>(pane.CurrentController, "gridView1");
                // Reads the grid again on each call, so it reflects the current filter.
                System.Func<string[]> documentsShown = () => Enumerable.Range(0, grid.DataRowCount).Select(i => (string)grid.GetRowCellValue(i, "Belegnr")).ToArray();

                Assert.Equal(BarItemVisibility.Always, filter.Visibility);
                // The caption uses the table's caption "Belege", not its name BELEG.
                Assert.Equal("Filter: Belege", filter.Caption);
                // The first, empty entry stands for "no filter".
                Assert.Equal(new[] { "", "Große Belege" }, filters.Items.Select(i => i.ToString()));
                Assert.Equal(new[] { "B1", "B2", "B3", "B4" }, documentsShown());
                filter.EditValue = filters.Items[1];
                Assert.Equal(new[] { "B3", "B4" }, documentsShown());
                filter.EditValue = filters.Items[0];
                Assert.Equal(new[] { "B1", "B2", "B3", "B4" }, documentsShown());
                // A filter is left chosen before switching, to show that the Adressen statistic
                // (ADDRESSES table) resets it to empty and shows all three addresses.
                filter.EditValue = filters.Items[1];
                Ui.OpenStatistic(pane, "Adressen");
                Assert.Equal(3, grid.DataRowCount);
                Assert.Equal(string.Empty, filter.EditValue);

                Ui.OpenStatistic(pane, "Offene Belege");
                Assert.Equal(BarItemVisibility.Never, filter.Visibility);
            }
        }

        /// <summary>
        /// In edit mode the options dialog picks which statistics of the chosen category are shown.
        /// The choice marks the configuration as modified, survives serialization, is read back
        /// from settings with a duplicated category node, keeps another category's entry and
        /// preselects the dialog again.
        /// </summary>
        [Fact]
        public void StatisticOptionsChooseTheStatisticsShownAndAreKeptInTheSettings()
        {
            using (TestHost host = new TestHost())
            {
                host.AddDemoCategory();
                AddCrmCategory(host);
                DataPane pane = host.ShowPane(Crm, 1);
                // Edit mode is needed for the category combo and the options button; leaving it
                // and pressing "create view" rebuilds the navigation bar from the new choice.
                pane.EditMode = true;
                ImageComboBoxEdit categories = Ui.Field<ImageComboBoxEdit>(pane, "cbCategories");
                categories.SelectedItem = categories.Properties.Items.Cast<ImageComboBoxItem>().First(i => (string)i.Value == "Demo");
                // The handler is registered before the click that opens the dialog. It checks only
                // "Umsätze" and "Offene Belege" and turns on show-only-selected.
                Ui.OnDialog("DlgStatisticOptions", dialog =>
                {
                    foreach (CheckedListBoxItem statistic in Ui.Field<CheckedListBoxControl>(dialog, "checkStatistics").Items)
                    {
                        statistic.CheckState = statistic.ToString() == "Umsätze" || statistic.ToString() == "Offene Belege" ? CheckState.Checked : CheckState.Unchecked;
                    }
                    Ui.Field<CheckEdit>(dialog, "checkShowOnlySelectedStatistics").Checked = true;
                    dialog.DialogResult = DialogResult.OK;
                });
                Ui.Field<SimpleButton>(pane, "btnStatisticOptions").PerformClick();
                Assert.True(pane.ConfigModified);
                pane.EditMode = false;
                Ui.Field<SimpleButton>(pane, "btnCreateView").PerformClick();

                Assert.Equal(new[] { "Offene Belege", "Umsätze" }, Links(pane));

                MSXML2.DOMDocument settings = new MSXML2.DOMDocument();
                settings.loadXML(Demo);
                // Serializing twice into the same element must not duplicate entries: the
                // assertion below still expects exactly two statistic paths.
                pane.SerializeComponent(settings.documentElement);
                pane.SerializeComponent(settings.documentElement);
                Assert.Equal("True", settings.documentElement.getAttribute("ShowOnlySelectedStatistics"));
                // Paths are stored relative to the navigation directory; backslashes are
                // normalized so the check holds on either separator.
                Assert.Equal(new[] { "Demo/Service/Offen.xml", "Demo/Verkauf/Umsatz.xml" }, settings.Document.SelectNodes("/DataPane/SelectedStatisticItems/Demo/StatisticItem/@StatisticItem").Cast<System.Xml.XmlNode>().Select(n => n.Value.Replace('\\', '/')).OrderBy(n => n));

                // Settings as an earlier pane left them: the category twice, and another category's choice.
                string demoNode = settings.Document.SelectSingleNode("//SelectedStatisticItems/Demo").OuterXml;
                // The Demo node is added a second time, and an "Andere" node is added for a
                // category the host does not have, to imitate settings left by an earlier pane.
                DataPane again = host.ShowPane(settings.Document.OuterXml.Replace("</SelectedStatisticItems>", demoNode + "<Andere><StatisticItem StatisticItem=\"Andere/Gruppe/A.xml\" /></Andere></SelectedStatisticItems>"), 1);
                Assert.Equal(new[] { "Offene Belege", "Umsätze" }, Links(again));
                settings.loadXML(Demo);
                again.SerializeComponent(settings.documentElement);
                // Written back, the duplicate collapses to one Demo node, and the unknown
                // category's node is kept after it unchanged.
                Assert.Equal(new[] { "Demo", "Andere" }, settings.Document.SelectNodes("/DataPane/SelectedStatisticItems/*").Cast<System.Xml.XmlNode>().Select(n => n.Name));
                Assert.Equal("Andere/Gruppe/A.xml", settings.Document.SelectSingleNode("//Andere/StatisticItem/@StatisticItem").Value);
                again.EditMode = true;
                string[] checkedShown = null;
                // Reopening the dialog shows the stored choice as checked; Cancel leaves it as it
                // is.
                Ui.OnDialog("DlgStatisticOptions", dialog =>
                {
                    checkedShown = Ui.Field<CheckedListBoxControl>(dialog, "checkStatistics").Items.Where(i => i.CheckState == CheckState.Checked).Select(i => i.ToString()).OrderBy(c => c).ToArray();
                    dialog.DialogResult = DialogResult.Cancel;
                });
                Ui.Field<SimpleButton>(again, "btnStatisticOptions").PerformClick();
                Assert.Equal(new[] { "Offene Belege", "Umsätze" }, checkedShown);
            }
        }

        /// <summary>
        /// With all four rights, "Statistik ändern" hands the item's full path, source directory
        /// CRM and report type to the wizard, and the changed link is selected. The hyperlink
        /// starts the wizard with an empty file name to create a statistic. Deleting asks first,
        /// and answering No keeps the file.
        /// </summary>
        [Fact]
        public void CrmStatisticIsChangedOrCreatedThroughTheReportWizardAndDeleted()
        {
            using (TestHost host = new TestHost())
            {
                AddCrmCategory(host);
                host.Permissions.Grant(SysPermission.Dataview, Permission.Visible | Permission.Create | Permission.Change | Permission.Delete);
                APFunction wizard = AddReportWizard(host, "Kontakte (geändert)");
                DataPane pane = host.ShowPane(Crm, 1);

                ContextMenuStrip menu = RightClick(pane, "Kontakte");
                Assert.True(menu.Visible);
                Assert.True(MenuItem(menu, "Statistik ändern").Enabled);
                MenuItem(menu, "Statistik ändern").PerformClick();

                // The path is compared with forward slashes; the pane passes the item's full file
                // path under the navigation directory.
                Assert.Equal(host.NavPane + "CRM/Kontakte/Kontakte.xml", ((string)wizard.Runs[0].GetValue("STATISTICFILENAME")).Replace('\\', '/'));
                Assert.Equal("CRM", wizard.Runs[0].GetValue("NAVPANESOURCEDIRECTORY"));
                Assert.Equal("COBRAOA", wizard.Runs[0].GetValue("REPORTTYPE"));
                Assert.Equal("Kontakte (geändert)", Ui.Field<NavBarControl>(pane, "navBarControl1").SelectedLink.Caption);

                // A second wizard with a new caption replaces the first, so Runs[0] below is the
                // creation run.
                wizard = AddReportWizard(host, "Neue Statistik");
                Assert.True(Ui.Field<PanelControl>(pane, "panelHyperlink").Visible);
                HyperLinkEdit newStatistic = Ui.Field<HyperLinkEdit>(pane, "hyperLinkEdit1");
                LinkLabel link = Ui.Field<LinkLabel>(newStatistic, "_Link");
                // The hyperlink editor's inner LinkLabel gets its protected OnLinkClicked invoked
                // directly, which starts creation as a user click would.
                typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });

                Assert.Equal("", wizard.Runs[0].GetValue("STATISTICFILENAME"));
                Assert.Equal(new[] { "Adressen je Ort", "Kontakte (geändert)", "Neue Statistik" }, Links(pane));
                // After creation the new item "Neu" becomes the current statistic.
                Assert.Equal("Neu", pane.CurrentItem.Name);

                menu = RightClick(pane, "Neue Statistik");
                // Answering No to the confirmation leaves Neu.xml on disk.
                Ui.AnswerMessage(DialogResult.No);
                MenuItem(menu, "Statistik löschen").PerformClick();
                Assert.True(File.Exists(host.NavPane + "CRM/Kontakte/Neu.xml"));
                menu = RightClick(pane, "Neue Statistik");
                // Answering Yes deletes the file and removes its link; the result confirms a
                // question was actually asked.
                System.Func<bool> asked = Ui.AnswerMessage(DialogResult.Yes);
                MenuItem(menu, "Statistik löschen").PerformClick();
                Assert.True(asked());
                Assert.False(File.Exists(host.NavPane + "CRM/Kontakte/Neu.xml"));
                Assert.Equal(new[] { "Adressen je Ort", "Kontakte (geändert)" }, Links(pane));
                // After deletion the selected link and the item shown by the controller must
                // agree, so the pane moved to a remaining statistic.
                Assert.Equal(Ui.Field<NavBarControl>(pane, "navBarControl1").SelectedLink.Caption, Ui.Field<Item>(pane.CurrentController, "_Item").Caption);
                menu.Dispose();
            }
        }

        /// <summary>
        /// A CRM category in a Standard installation hides items whose signature no longer matches
        /// their SQL, unsigned items and items restricted to other users. In the CRM edition
        /// signatures are not checked, but the user restriction still applies.
        /// </summary>
        [Fact]
        public void CrmCategoryLeavesOutUnsignedStatisticsAndThoseOfOtherUsers()
        {
            using (TestHost host = new TestHost())
            {
                AddCrmCategory(host);
                host.Permissions.Grant(SysPermission.Dataview, Permission.Visible);
                // Signed, then its SQL is changed and saved without signing again, so the stored
                // signature no longer fits.
                Item changed = AddSigned(host, "Adressen", new Item { Name = "Alle", Caption = "Alle Adressen", SqlSelect = "SELECT [ADDRESSES].[NAME] FROM ADDRESSES WHERE [ADDRESSES].[ID] = <KDNR>" });
                changed.SqlSelect = "SELECT [ADDRESSES].[NAME] FROM ADDRESSES";
                changed.Save(changed.GetFullFileName());
                host.AddItem("CRM", "Adressen", "Ohne.xml", new Item { Name = "Ohne", Caption = "Ohne Signatur", SqlSelect = "SELECT 1" });
                // Restricted to user CHEF only, so the host's user does not see it in either
                // edition.
                AddSigned(host, "Kontakte", new Item { Name = "Chef", Caption = "Nur für CHEF", SqlSelect = "SELECT 1", Users = new List<string> { "CHEF" } });
                // Also lists group VERTRIEB, which the host's user belongs to, so it is shown
                // although the user is not CHEF.
                AddSigned(host, "Kontakte", new Item { Name = "Vertrieb", Caption = "Für den Vertrieb", SqlSelect = "SELECT 2", Users = new List<string> { "CHEF" }, Groups = new List<string> { "VERTRIEB" } });

                Assert.Equal(new[] { "Adressen je Ort", "Für den Vertrieb", "Kontakte" }, Links(host.ShowPane(Crm, 1)));

                host.Security.ApplicationType = APSystemType.Crm;
                Assert.Equal(new[] { "Adressen je Ort", "Alle Adressen", "Für den Vertrieb", "Kontakte", "Ohne Signatur" }, Links(host.ShowPane(Crm, 1)));
            }
        }

        /// <summary>
        /// With no Dataview right the header, the controller and the new-statistic link are hidden
        /// or disabled and no context menu appears. Delete alone enables only deletion. Create and
        /// Change enable the link and "Statistik ändern", but only for statistics that have a
        /// design file.
        /// </summary>
        [Fact]
        public void DataviewRightsGateShowingCreatingChangingAndDeletingCrmStatistics()
        {
            using (TestHost host = new TestHost())
            {
                AddCrmCategory(host);

                DataPane pane = host.ShowPane(Crm, 1);
                Assert.False(Ui.Field<Header.ucHeader>(pane, "ucHeader1").Visible);
                Assert.False(((Control)pane.CurrentController).Visible);
                Assert.False(Ui.Field<HyperLinkEdit>(pane, "hyperLinkEdit1").Enabled);
                Assert.False(RightClick(pane, "Kontakte").Visible);

                // Visible together with Delete: the header shows and deletion is offered, but
                // changing and creating stay disabled.
                host.Permissions.Grant(SysPermission.Dataview, Permission.Visible | Permission.Delete);
                pane = host.ShowPane(Crm, 1);
                Assert.True(Ui.Field<Header.ucHeader>(pane, "ucHeader1").Visible);
                Assert.False(Ui.Field<HyperLinkEdit>(pane, "hyperLinkEdit1").Enabled);
                ContextMenuStrip menu = RightClick(pane, "Kontakte");
                Assert.True(menu.Visible);
                Assert.False(MenuItem(menu, "Statistik ändern").Enabled);
                Assert.True(MenuItem(menu, "Statistik löschen").Enabled);
                menu.Dispose();

                host.Permissions.Revoke(SysPermission.Dataview, Permission.Delete);
                host.Permissions.Grant(SysPermission.Dataview, Permission.Create | Permission.Change);
                pane = host.ShowPane(Crm, 1);
                Assert.True(Ui.Field<HyperLinkEdit>(pane, "hyperLinkEdit1").Enabled);
                menu = RightClick(pane, "Kontakte");
                Assert.True(MenuItem(menu, "Statistik ändern").Enabled);
                Assert.False(MenuItem(menu, "Statistik löschen").Enabled);
                // The open menu is closed before the next right-click.
                menu.Close();
                menu = RightClick(pane, "Adressen je Ort");
                // "Adressen je Ort" has no design file, so it cannot be changed even with the
                // Change right.
                Assert.False(MenuItem(menu, "Statistik ändern").Enabled);
                menu.Dispose();
            }
        }

        /// <summary>
        /// In a CRM category the export button needs the host's record-export permission; the Demo
        /// category shows it without that permission.
        /// </summary>
        [Fact]
        public void ExportRightHidesExportInCrmCategoriesOnly()
        {
            using (TestHost host = new TestHost())
            {
                AddCrmCategory(host);
                host.AddDemoCategory();
                host.Permissions.Grant(SysPermission.Dataview, Permission.Visible);
                System.Func<DataPane, BarItemVisibility> export = p => Ui.Field<BarButtonItem>(Ui.Field<Header.ucHeader>(p, "ucHeader1"), "btnExport").Visibility;

                Assert.Equal(BarItemVisibility.Never, export(host.ShowPane(Crm, 1)));
                Assert.Equal(BarItemVisibility.Always, export(host.ShowPane(Demo, 1)));
                host.Database.Engine.Security.Granted.Add(APPermissionTypes.adpExportRecords);
                Assert.Equal(BarItemVisibility.Always, export(host.ShowPane(Crm, 1)));
            }
        }

        /// <summary>
        /// Column right None on field 22 (Umsatz) blanks that column only in the statistic marked
        /// SupportsPermission. The same SQL without the mark still shows 100, 200 and 300.
        /// </summary>
        [Fact]
        public void ColumnsTheUserMayNotReadAreBlankInStatisticsThatSupportPermissions()
        {
            using (TestHost host = new TestHost())
            {
                host.AddDemoCategory();
                TableDef documents = host.Database.Engine.AddTable("BELEG", "Belege");
                documents.AddField(21, "Belegnr", "Belegnummer");
                documents.AddField(22, "Umsatz", "Umsatz");
                host.Permissions.SetColumnRight(22, ColumnRight.None);
                const string sql = "SELECT [BELEG].[Belegnr] AS Belegnr, [BELEG].[Umsatz] AS Umsatz FROM BELEG WHERE [BELEG].[Kundennr] = '<KDNR>' ORDER BY Belegnr";
                host.AddItem("Demo", "Service", "Geschuetzt.xml", new Item { Name = "Geschuetzt", Caption = "Geschützt", SqlSelect = sql, SupportsPermission = true });
                host.AddItem("Demo", "Service", "Offen2.xml", new Item { Name = "Offen2", Caption = "Ohne Rechteprüfung", SqlSelect = sql });
                DataPane pane = host.ShowPane(Demo, 1);
                System.Func<object[]> sales = () =>
                {
                    GridView grid = Ui.Field<GridView>(pane.CurrentController, "gridView1");
                    return Enumerable.Range(0, grid.DataRowCount).Select(i => grid.GetRowCellValue(i, "Umsatz")).ToArray();
                };

                Ui.OpenStatistic(pane, "Geschützt");
                Assert.Equal(3, sales().Length);
                // Each value in the Umsatz column, for all three rows, must be null or DBNull.
                Assert.All(sales(), value => Assert.True(value == null || value is System.DBNull));
                Ui.OpenStatistic(pane, "Ohne Rechteprüfung");
                Assert.Equal(new[] { 100m, 200m, 300m }, sales().Select(System.Convert.ToDecimal));
            }
        }

        /// <summary>
        /// The new-layout entry appears in the header's print menu only once the NewPrintLayout
        /// right is granted with qualifier BitTwo.
        /// </summary>
        [Fact]
        public void NewPrintLayoutRightGatesTheLayoutEntries()
        {
            using (TestHost host = new TestHost())
            {
                host.AddDemoCategory();
                System.Func<DataPane, bool> offered = p =>
                {
                    Ui.OpenStatistic(p, "Umsätze");
                    Header.ucHeader header = Ui.Field<Header.ucHeader>(p, "ucHeader1");
                    return Ui.Field<PopupMenu>(header, "popupPrint").ItemLinks.Any(l => l.Item == Ui.Field<BarButtonItem>(header, "btnNewLayout"));
                };

                Assert.False(offered(host.ShowPane(Demo, 1)));
                host.Permissions.Grant(SysPermission.NewPrintLayout, (int)QualifierBits.BitTwo);
                Assert.True(offered(host.ShowPane(Demo, 1)));
            }
        }
    }
}
