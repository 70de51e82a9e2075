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
        private const string Demo = "<DataPane CategoryDirName=\"Demo\"/>";

        [Fact]
        public void PaneShowsTheCategoryAndKeepsTheSelectedStatistic()
        {
            using (TestHost host = new TestHost())
            {
                host.AddDemoCategory();
                Directory.CreateDirectory(host.UserDirectory + "DEMO/Navpane/Demo");
                new Item { Name = "Monat" }.Save(host.UserDirectory + "DEMO/Navpane/Demo/SelectedItem.xml");

                DataPane pane = host.ShowPane(Demo, 1);
                NavBarControl navBar = Ui.Field<NavBarControl>(pane, "navBarControl1");

                Assert.Equal(new[] { "Service", "Verkauf" }, navBar.Groups.Select(g => g.Caption).OrderBy(c => c));
                Assert.Equal(4, navBar.Items.Count);
                Assert.Equal("Monat", pane.CurrentItem.Name);
                Assert.IsType<ChartViewer>(pane.CurrentController);

                navBar.Groups.First(g => g.Caption == "Service").Expanded = false;
                navBar.SelectedLink = navBar.Groups.First(g => g.Caption == "Verkauf").ItemLinks.First(l => l.Caption == "Umsätze");
                pane.ParentForm.Close();

                Assert.Equal("Umsatz", Item.Load(host.UserDirectory + "DEMO/Navpane/Demo/SelectedItem.xml").Name);
                Assert.True(File.Exists(host.UserDirectory + "DEMO/Navpane/Demo/Service/Collapsed.txt"));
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
                host.AddCategory("Leer", new GroupsAndItems.Category { Caption = "Leere Kategorie", DatabaseType = Category.ExternalDatabaseType.Erp });
                DataPane pane = host.ShowPane("<DataPane/>", 1);
                ImageComboBoxEdit categories = Ui.Field<ImageComboBoxEdit>(pane, "cbCategories");

                pane.EditMode = true;

                Assert.True(Ui.Field<PanelControl>(pane, "panelConfig").Visible);
                Assert.Equal(new[] { "Demo", "Leere Kategorie", "Neues Format", "Statistik" }, categories.Properties.Items.Cast<ImageComboBoxItem>().Select(i => i.Description).OrderBy(d => d));
                categories.SelectedItem = categories.Properties.Items.Cast<ImageComboBoxItem>().First(i => (string)i.Value == "Demo");
                Assert.True(pane.ConfigModified);
                pane.EditMode = false;
                Ui.Field<SimpleButton>(pane, "btnCreateView").PerformClick();

                Assert.Equal("Demo", pane.CategoryDirName);
                Assert.Equal(4, Ui.Field<NavBarControl>(pane, "navBarControl1").Items.Count);
            }
        }

        [Fact]
        public void AnotherPeriodOrAddressBringsOtherRows()
        {
            using (TestHost host = new TestHost())
            {
                host.AddDemoCategory();
                new Item { Name = "Umsatz" }.Save(Directory.CreateDirectory(host.UserDirectory + "DEMO/Navpane/Demo").FullName + "/SelectedItem.xml");
                DataPane pane = host.ShowPane(Demo, 1);
                GridView grid = Ui.Field<GridView>(pane.CurrentController, "gridView1");
                Header.ucHeader header = Ui.Field<Header.ucHeader>(pane, "ucHeader1");
                UcTimeSpan period = Ui.Field<UcTimeSpan>(header, "ucTimeSpanSelect");
                System.Func<string[]> documents = () => Enumerable.Range(0, grid.DataRowCount).Select(i => (string)grid.GetRowCellValue(i, "Belegnr")).ToArray();

                period.DateSpanSettings.SelectedType = SelectedType.Year;
                period.DateSpanSettings.Year = 2026;
                Assert.Equal(new[] { "B2", "B3" }, documents());
                period.DateSpanSettings.Year = 2025;
                Assert.Equal(new[] { "B1" }, documents());

                period.DateSpanSettings.Year = 2026;
                host.Database.CurrentAddress.Fields["ID"] = 2;
                host.Database.CurrentAddress.Fields["KUNDENNR"] = "10002";
                pane.AdressID = 2;
                Assert.Equal(new[] { "B4" }, documents());
            }
        }
    }
}
