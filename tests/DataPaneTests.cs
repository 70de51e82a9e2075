/*
 * Exercises DataPane end to end through a TestHost, which prepares the user directory, the host
 * settings and a demo category, then shows the pane and reads its private controls through
 * Ui.Field. Each test builds its own host inside a using block, so files and settings written by
 * one test do not reach another. Several tests close or unload a pane and then show a second pane
 * from the same host. This proves that the selected statistic, collapsed groups, periods and the
 * address scope are read back from what the first pane stored.
 */
namespace Gardatra.DataView.Tests
{
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraNavBar;
    using Gardatra.DataView.GroupsAndItems;
    using Xunit;

    public class DataPaneTests
    {
        /// <summary>
        /// Minimal component settings naming only the category folder; the other attributes keep
        /// their defaults, which SerializeComponentWritesTheSettingsBack sees written out.
        /// </summary>
        private const string Demo = "<DataPane CategoryDirName=\"Demo\"/>";

        [Fact]
        public void PaneShowsTheCategoryAndKeepsTheSelectedStatistic()
        {
            using (TestHost host = new TestHost())
            {
                host.AddDemoCategory();
                Directory.CreateDirectory(host.UserDirectory + "DEMO/Navpane/Demo");
                // SelectedItem.xml in the category's Navpane folder under the user directory is
                // written before the pane is shown, so the pane starts on Monat and not on
                // whatever it would pick by itself.
                new Item { Name = "Monat" }.Save(host.UserDirectory + "DEMO/Navpane/Demo/SelectedItem.xml");

                DataPane pane = host.ShowPane(Demo, 1);
                NavBarControl navBar = Ui.Field<NavBarControl>(pane, "navBarControl1");

                // The demo category has the groups Service and Verkauf with four statistics
                // between them; sorting the captions keeps the check independent of group order.
                Assert.Equal(new[] { "Service", "Verkauf" }, navBar.Groups.Select(g => g.Caption).OrderBy(c => c));
                Assert.Equal(4, navBar.Items.Count);
                Assert.Equal("Monat", pane.CurrentItem.Name);
                Assert.IsType<ChartViewer>(pane.CurrentController);

                // Opening this statistic gives a QueryStartView controller, and the header with
                // its period controls is hidden for it.
                Ui.OpenStatistic(pane, "Abgefragte Adressen");
                Assert.IsType<QueryStartView>(pane.CurrentController);
                Assert.False(Ui.Field<Header.ucHeader>(pane, "ucHeader1").Visible);

                // Collapsing a group, choosing a statistic and choosing a year are the three
                // pieces of user state that the second pane must restore.
                navBar.Groups.First(g => g.Caption == "Service").Expanded = false;
                Ui.OpenStatistic(pane, "Umsätze");
                Ui.Field<UcTimeSpan>(Ui.Field<Header.ucHeader>(pane, "ucHeader1"), "ucTimeSpanSelect").DateSpanSettings.Year = 2025;
                // As the shell closes: the window's Closing, then WillUnload.
                pane.ParentForm.FormClosing += (s, e) => pane.WillUnload();
                // Closing the form runs WillUnload through the handler above; the collapsed group
                // leaves a Collapsed.txt in its group folder.
                pane.ParentForm.Close();

                Assert.True(File.Exists(host.UserDirectory + "DEMO/Navpane/Demo/Service/Collapsed.txt"));
                // A fresh pane on the same host reads the state back: the statistic captioned
                // Umsätze, whose item name is Umsatz, and the year 2025.
                DataPane again = host.ShowPane(Demo, 1);
                Assert.Equal("Umsatz", again.CurrentItem.Name);
                Assert.Equal(2025, Ui.Field<UcTimeSpan>(Ui.Field<Header.ucHeader>(again, "ucHeader1"), "ucTimeSpanSelect").DateSpanSettings.Year);
            }
        }

        [Fact]
        public void SplitterPositionIsKeptInTheHostSettings()
        {
            using (TestHost host = new TestHost())
            {
                host.AddDemoCategory();
                // The splitter position is kept in the system-scope host settings under
                // DataPane:SplitterPosition, not in the user's files.
                APSettingsManagerModuleLib.Settings settings = host.Settings.GetSettings(APSettingsManagerModuleLib.APSettingsScope.apsSettingssystem, string.Empty);
                settings.SetInt32("DataPane:SplitterPosition", 210);
                DataPane pane = host.ShowPane(Demo, 1);
                SplitContainerControl splitter = Ui.Field<SplitContainerControl>(pane, "splitContainerControl1");

                Assert.Equal(210, splitter.SplitterPosition);
                // OnMouseDown and OnMouseUp are protected, so reflection simulates the drag.
                // Moving from x=212 to x=262 shifts the splitter by 50 pixels, so 210 becomes 260,
                // and the pane writes that value back when the mouse is released.
                typeof(Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(splitter, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 212, 50, 0) });
                typeof(Control).GetMethod("OnMouseUp", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(splitter, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 262, 50, 0) });
                Assert.Equal(260, settings.GetInt32("DataPane:SplitterPosition"));
            }
        }

        [Fact]
        public void SerializeComponentWritesTheSettingsBack()
        {
            using (TestHost host = new TestHost())
            {
                host.AddDemoCategory();
                DataPane pane = host.ShowPane(Demo, 1);
                MSXML2.DOMDocument settings = new MSXML2.DOMDocument();
                settings.loadXML("<DataPane/>");

                // Starting from an empty DataPane element shows what the pane adds by itself: the
                // category folder, both flags as False and an empty SelectedStatisticItems
                // element.
                pane.SerializeComponent(settings.documentElement);

                Assert.Equal("<DataPane CategoryDirName=\"Demo\" IsBindingToErp=\"False\" ShowOnlySelectedStatistics=\"False\"><SelectedStatisticItems /></DataPane>", settings.Document.OuterXml);
            }
        }

        [Fact]
        public void DesignModeListsTheCategoriesAndCreatesTheChosenView()
        {
            using (TestHost host = new TestHost())
            {
                host.AddDemoCategory();
                // A second category marked as ERP, stored in the folder Kurz but captioned
                // Kurzübersicht.
                host.AddCategory("Kurz", new GroupsAndItems.Category { Caption = "Kurzübersicht", DatabaseType = Category.ExternalDatabaseType.Erp });
                // Two group folders, one of them empty: the bar shows the one group.
                host.AddGroup("Kurz", "Leer", "Leer");
                // Belege holds the one statistic Alle, which selects document numbers by the
                // address key placeholder.
                host.AddGroup("Kurz", "Belege", "Belege");
                host.AddItem("Kurz", "Belege", "Alle.xml", new Item { Name = "Alle", Caption = "Alle Belege", SqlSelect = "SELECT Belegnr FROM BELEG WHERE Kundennr = '<KDNR>'" });
                DataPane pane = host.ShowStatistic("Monat");
                ImageComboBoxEdit categories = Ui.Field<ImageComboBoxEdit>(pane, "cbCategories");

                // Edit mode shows the configuration panel. Its combo lists every category the host
                // finds, so two host-provided categories appear besides the two added here.
                pane.EditMode = true;

                Assert.True(Ui.Field<PanelControl>(pane, "panelConfig").Visible);
                Assert.Equal(new[] { "Demo", "Kurzübersicht", "Neues Format", "Statistik" }, categories.Properties.Items.Cast<ImageComboBoxItem>().Select(i => i.Description).OrderBy(d => d));
                // Choosing a category marks the configuration modified. The choice takes effect
                // through btnCreateView after edit mode is left: the pane switches to Kurz, opens
                // its only statistic Alle, and the grid shows three rows.
                categories.SelectedItem = categories.Properties.Items.Cast<ImageComboBoxItem>().First(i => (string)i.Value == "Kurz");
                Assert.True(pane.ConfigModified);
                pane.EditMode = false;
                Ui.Field<SimpleButton>(pane, "btnCreateView").PerformClick();

                Assert.Equal("Kurz", pane.CategoryDirName);
                Assert.Equal("Alle", pane.CurrentItem.Name);
                Assert.True(((Control)pane.CurrentController).Visible);
                Assert.Equal(3, Ui.Field<GridView>(pane.CurrentController, "gridView1").DataRowCount);
            }
        }

        [Fact]
        public void AddressScopeAndPeriodsFilterTheRowsAndAreKeptForTheUser()
        {
            using (TestHost host = new TestHost())
            {
                host.AddDemoCategory();
                Gardatra.ErpConnectBL.Configuration.Settings.GardatraField = "ID";
                // The query combines the address scope filter, the selected period's bounds and
                // the comparison start; the last condition holds whenever <VONVERGL> is replaced
                // by a non-empty value.
                host.AddItem("Demo", "Service", "Bereich.xml", new Item
                {
                    Name = "Bereich",
                    Caption = "Bereich",
                    HeadLineCurrentAddress = "Belege von %CURRENT_ADDRESS%",
                    HeadLineQueryAddresses = "Belege der abgefragten Adressen",
                    SqlSelect = "SELECT B.Belegnr FROM BELEG B JOIN ADDRESSES ON ADDRESSES.KUNDENNR = B.Kundennr WHERE <ADRSCOPEFILTER> AND B.Datum BETWEEN '<VON>' AND '<BIS>' AND '<VONVERGL>' <> '' ORDER BY B.Belegnr"
                });
                DataPane pane = host.ShowStatistic("Bereich");
                Header.ucHeader header = Ui.Field<Header.ucHeader>(pane, "ucHeader1");
                DevExpress.XtraBars.BarEditItem scope = Ui.Field<DevExpress.XtraBars.BarEditItem>(header, "btnScope");
                System.Collections.ObjectModel.Collection<object> scopes = Ui.Field<DevExpress.XtraEditors.Repository.RepositoryItemComboBox>(header, "repositoryItemComboBox1").Items;
                GridView grid = Ui.Field<GridView>(pane.CurrentController, "gridView1");
                System.Func<string> documents = () => string.Join(",", Enumerable.Range(0, grid.DataRowCount).Select(i => (string)grid.GetRowCellValue(i, "Belegnr")));

                // With scope index 0 the heading takes the current address's name in place of
                // %CURRENT_ADDRESS% and the rows are B2 and B3. Index 1 gives the queried
                // addresses' heading and B4. With index 2 all three rows appear.
                Assert.Equal("B2,B3", documents());
                Assert.Equal("Belege von Müller GmbH, Berlin", Ui.Field<Label>(header, "label1").Text);
                scope.EditValue = scopes[1];
                Assert.Equal("B4", documents());
                Assert.Equal("Belege der abgefragten Adressen", Ui.Field<Label>(header, "label1").Text);
                scope.EditValue = scopes[2];
                Assert.Equal("B2,B3,B4", documents());
                // Narrowing the selection to 2025 and comparing with 2024 leaves only B1.
                Ui.Field<UcTimeSpan>(header, "ucTimeSpanSelect").DateSpanSettings.Year = 2025;
                Ui.Field<UcTimeSpan>(header, "ucTimeSpanCompare").DateSpanSettings.Year = 2024;
                Assert.Equal("B1", documents());
                // WillUnload stores the scope and both periods for the user, so the second pane
                // restores scope index 2 and the two years.
                pane.WillUnload();

                DataPane again = host.ShowPane(Demo, 1);
                Header.ucHeader header2 = Ui.Field<Header.ucHeader>(again, "ucHeader1");
                Assert.Equal(2, scopes.IndexOf(Ui.Field<DevExpress.XtraBars.BarEditItem>(header2, "btnScope").EditValue));
                Assert.Equal(2025, Ui.Field<UcTimeSpan>(header2, "ucTimeSpanSelect").DateSpanSettings.Year);
                Assert.Equal(2024, Ui.Field<UcTimeSpan>(header2, "ucTimeSpanCompare").DateSpanSettings.Year);
            }
        }

        [Fact]
        public void AnotherPeriodOrAddressBringsOtherRows()
        {
            using (TestHost host = new TestHost())
            {
                host.AddDemoCategory();
                DataPane pane = host.ShowStatistic("Umsatz");
                GridView grid = Ui.Field<GridView>(pane.CurrentController, "gridView1");
                Header.ucHeader header = Ui.Field<Header.ucHeader>(pane, "ucHeader1");
                UcTimeSpan period = Ui.Field<UcTimeSpan>(header, "ucTimeSpanSelect");
                System.Func<string[]> documents = () => Enumerable.Range(0, grid.DataRowCount).Select(i => (string)grid.GetRowCellValue(i, "Belegnr")).ToArray();

                // With SelectedType Year the period is the whole calendar year: 2026 holds B2 and
                // B3, and 2025 holds only B1.
                period.DateSpanSettings.SelectedType = SelectedType.Year;
                period.DateSpanSettings.Year = 2026;
                Assert.Equal(new[] { "B2", "B3" }, documents());
                period.DateSpanSettings.Year = 2025;
                Assert.Equal(new[] { "B1" }, documents());

                // A column hidden since the layout was last saved stays hidden after a period change.
                Ui.OpenStatistic(pane, "Offene Belege");
                Ui.OpenStatistic(pane, "Umsätze");
                // The column is hidden after switching away and back; the period change reloads
                // the rows but does not bring the column back.
                grid.Columns["Datum"].Visible = false;
                period.DateSpanSettings.Year = 2026;
                Assert.False(grid.Columns["Datum"].Visible);
                // The host's current address record is changed first, then AdressID. The grid
                // reloads for customer 10002, whose only document in 2026 is B4.
                host.Database.CurrentAddress.Fields["ID"] = 2;
                host.Database.CurrentAddress.Fields["KUNDENNR"] = "10002";
                pane.AdressID = 2;
                Assert.Equal(new[] { "B4" }, documents());
            }
        }
    }
}
