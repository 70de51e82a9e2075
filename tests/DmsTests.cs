/*
 * Tests DataPane over the host's document management instead of a SQL category. AddDocuments
 * writes three text files with fixed modification times into a folder, registers search items and
 * commands on the host's DMS, and sets the current address. Show then applies settings, user
 * settings, address and a year period in that order. The helpers Header, Period, View and Names
 * look the controls up again on each call, because a test may replace the pane or the statistic.
 * Together the tests check the listing by search item, period and address scope, the preview and
 * its user settings, and how the DMS commands run on the focused row.
 */
namespace Gardatra.DataView.Tests
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using APSettingsManagerModuleLib;
    using DevExpress.XtraBars;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraGrid;
    using DevExpress.XtraGrid.Menu;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraGrid.Views.Grid.ViewInfo;
    using DevExpress.XtraNavBar;
    using Gardatra.Common.Database.Data;
    using Gardatra.Common.Database.Interfaces;
    using Gardatra.Common.DocumentManagement;
    using Gardatra.DmsUI.DocPreviewControl;
    using Xunit;
    using MenuItem = Gardatra.Common.DocumentManagement.MenuItem;

    public class DmsTests
    {
        /// <summary>
        /// The folder name $DMS$ binds the pane to the host's DMS. When the DMS cannot serve the
        /// pane, it ends up with no category, as
        /// PaneShowsNoDocumentsWithoutAnActiveProviderForPreviewStatistics checks.
        /// </summary>
        private const string Dms = "<DataPane CategoryDirName=\"$DMS$\"/>";

        /// <summary>
        /// The host's DMS over a folder: a letter of 2025, an offer to address 1 and an invoice to
        /// address 2 of 2026; search items by period, disabled, by address scope; the search's
        /// commands. Returns the documents' identifiers.
        /// </summary>
        private static string[] AddDocuments(TestHost host)
        {
            string folder = host.UserDirectory + "Dms/";
            string[] documents = { "Brief.txt", "1/Angebot.txt", "2/Rechnung.txt" };
            // A file's last write time is the date the period filter sees: 2025 for the letter and
            // 2026 for the other two.
            string[] dates = { "2025-05-10", "2026-03-01", "2026-04-01" };
            for (int i = 0; i < documents.Length; i++)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(folder + documents[i]));
                File.WriteAllText(folder + documents[i], "Text " + documents[i]);
                File.SetLastWriteTime(folder + documents[i], DateTime.Parse(dates[i], CultureInfo.InvariantCulture));
            }
            host.Dms.DocumentFolder = folder;
            // Alle filters by date and takes its commands by date. Aus is disabled and is not
            // listed. Adresse filters by the address scope.
            host.Dms.SearchItemCollection.SearchItems.Add(new SearchItem { Caption = "Alle", Options = SearchOptions.UseDates | SearchOptions.CommandByDate });
            host.Dms.SearchItemCollection.SearchItems.Add(new SearchItem { Caption = "Aus", Enabled = false });
            host.Dms.SearchItemCollection.SearchItems.Add(new SearchItem { Caption = "Adresse", Options = SearchOptions.WithAddress | SearchOptions.UseSearchScope });
            host.Dms.Toolbar.Add(new MenuItem { Name = "Mail", Caption = "Senden" });
            host.Dms.ContextMenu.Add(new MenuItem { Name = "Mail", Caption = "Senden" });
            // BeginSeperator makes Archivieren start a group in the row menu.
            host.Dms.ContextMenu.Add(new MenuItem { Name = "Archive", Caption = "Archivieren", BeginSeperator = true });
            host.DataSources.CurrentAddress = new Address { ID = 1 };
            // Full paths are what the DMS receives for executed commands and opened documents.
            return documents.Select(d => Path.GetFullPath(folder + d)).ToArray();
        }

        /// <summary>
        /// The pane as the example's shell starts it: shown, its settings, its user settings, the
        /// address; the period is the year 2026.
        /// </summary>
        private static DataPane Show(DataPane pane, string settingsXml = Dms, IAPSettingsNode userSettings = null)
        {
            Ui.Show(pane);
            MSXML2.DOMDocument settings = new MSXML2.DOMDocument();
            settings.loadXML(settingsXml);
            pane.CreateComponent(settings.documentElement);
            pane.LoadUserSettings(userSettings);
            pane.AdressID = 1;
            Period(pane).SelectedType = SelectedType.Year;
            Period(pane).Year = 2026;
            // Runs the UI messages queued by the steps above, so the grid is filled before the
            // test reads it.
            Application.DoEvents();
            return pane;
        }

        private static Header.ucHeader Header(DataPane pane)
        {
            return Ui.Field<Header.ucHeader>(pane, "ucHeader1");
        }

        private static TimeSpanSettings Period(DataPane pane)
        {
            return Ui.Field<UcTimeSpan>(Header(pane), "ucTimeSpanSelect").DateSpanSettings;
        }

        private static GridView View(DataPane pane)
        {
            // Read on each call instead of kept, because the tests replace the pane and its
            // controller.
            return Ui.Field<GridView>(pane.CurrentController, "gridView1");
        }

        private static string[] Names(DataPane pane)
        {
            return Enumerable.Range(0, View(pane).DataRowCount).Select(i => (string)View(pane).GetRowCellValue(i, "Name")).ToArray();
        }

        [Fact]
        public void PaneListsTheFolderDocumentsOfTheSearchItemsScopeAndPeriod()
        {
            using (TestHost host = new TestHost())
            {
                AddDocuments(host);
                // A DmsDataView lists the DMS search items even though its settings name the Demo
                // category.
                DataPane pane = Show(new Helper.Dms.DmsDataView(), "<DataPane CategoryDirName=\"Demo\"/>");
                Assert.Equal(new[] { "Alle", "Adresse" }, Ui.Field<NavBarControl>(pane, "navBarControl1").Items.Select(i => i.Caption));
                pane = Show(new DataPane());

                Assert.Equal(new[] { "Alle", "Adresse" }, Ui.Field<NavBarControl>(pane, "navBarControl1").Items.Select(i => i.Caption));
                // The visible columns are the suffix, the file name and the modification date.
                Assert.Equal(new[] { "$suffix$", "Name", "Geändert" }, View(pane).VisibleColumns.Select(c => c.FieldName));
                // Alle with the year 2026 shows the offer and the invoice; switching to 2025
                // leaves only the letter.
                Assert.Equal(new[] { "Angebot.txt", "Rechnung.txt" }, Names(pane));
                Period(pane).Year = 2025;
                Assert.Equal(new[] { "Brief.txt" }, Names(pane));

                // Adresse limits the list to address 1, so only the offer remains. The scope
                // combo's items are indexed by DataReceiver.ScopeMode; choosing QueryAddresses,
                // which the host gives as address 2, leaves only the invoice.
                Ui.OpenStatistic(pane, "Adresse");
                Assert.Equal(new[] { "Angebot.txt" }, Names(pane));
                host.DataSources.Scopes[AddressScope.QueryAddresses] = new[] { new Address { ID = 2 } }.ToList();
                BarEditItem scope = Ui.Field<BarEditItem>(Header(pane), "btnScope");
                scope.EditValue = Ui.Field<DevExpress.XtraEditors.Repository.RepositoryItemComboBox>(Header(pane), "repositoryItemComboBox1").Items[(int)DataReceiver.ScopeMode.QueryAddresses];
                Assert.Equal(new[] { "Rechnung.txt" }, Names(pane));
            }
        }

        [Fact]
        public void PaneShowsNoDocumentsWithoutAnActiveProviderForPreviewStatistics()
        {
            using (TestHost host = new TestHost())
            {
                AddDocuments(host);
                // The pane ends up with neither a category nor a statistic in both cases: first
                // when the DMS supports nothing, then when it supports preview statistics but has
                // no document folder.
                host.Dms.Supports = Supports.None;
                DataPane pane = Show(new DataPane());
                Assert.Equal(string.Empty, pane.CategoryDirName);
                Assert.Null(pane.CurrentItem);
                host.Dms.Supports = Supports.PreviewStatistics;
                host.Dms.DocumentFolder = null;
                pane = Show(new DataPane());
                Assert.Equal(string.Empty, pane.CategoryDirName);
                Assert.Null(pane.CurrentItem);
            }
        }

        [Fact]
        public void PreviewButtonShowsTheFocusedDocumentAndUserSettingsKeepThePreview()
        {
            using (TestHost host = new TestHost())
            {
                string[] documents = AddDocuments(host);
                DataPane pane = Show(new DataPane());
                BarCheckItem button = Ui.Field<BarCheckItem>(Header(pane), "btnPreview");
                SplitContainerControl split = Ui.Field<SplitContainerControl>(pane.CurrentController, "splitContainerGridsPreview");
                PreviewHandlerHost preview = Ui.Field<PreviewHandlerHost>(pane.CurrentController, "previewHandlerHost1");

                // The preview panel starts hidden. The button shows it on the first row, the
                // offer, and the preview then follows the focused row.
                Assert.Equal(SplitPanelVisibility.Panel1, split.PanelVisibility);
                button.PerformClick();
                Assert.Equal(SplitPanelVisibility.Both, split.PanelVisibility);
                Assert.Equal(documents[1], preview.DocumentFile);
                View(pane).FocusedRowHandle = 1;
                Assert.Equal("Rechnung.txt", Ui.Field<Label>(preview, "_Title").Text);
                Assert.Equal("Text 2/Rechnung.txt", Ui.Field<TextBox>(preview, "_Text").Text);

                // User settings are saved once while the preview is open with the splitter at 400
                // and once after it is closed. Each node restores its own state on a new pane, and
                // the closed one still brings back the 400 width when the preview is reopened.
                split.SplitterPosition = 400;
                SettingsNode settings = new SettingsNode();
                pane.SaveUserSettings(settings);
                button.PerformClick();
                Assert.Equal(SplitPanelVisibility.Panel1, split.PanelVisibility);
                SettingsNode closed = new SettingsNode();
                pane.SaveUserSettings(closed);

                pane = Show(new DataPane(), Dms, settings);
                split = Ui.Field<SplitContainerControl>(pane.CurrentController, "splitContainerGridsPreview");
                Assert.Equal(SplitPanelVisibility.Both, split.PanelVisibility);
                Assert.Equal(400, split.Panel1.Width);
                Assert.True(Ui.Field<BarCheckItem>(Header(pane), "btnPreview").Checked);

                pane = Show(new DataPane(), Dms, closed);
                split = Ui.Field<SplitContainerControl>(pane.CurrentController, "splitContainerGridsPreview");
                Assert.Equal(SplitPanelVisibility.Panel1, split.PanelVisibility);
                Ui.Field<BarCheckItem>(Header(pane), "btnPreview").PerformClick();
                Assert.Equal(400, split.Panel1.Width);

                // Switching to a SQL category through edit mode hides the preview and unchecks its
                // button. The bar keeps only the header's own _ButtonCount items, so the DMS
                // buttons are removed.
                host.AddDemoCategory();
                pane.EditMode = true;
                ImageComboBoxEdit categories = Ui.Field<ImageComboBoxEdit>(pane, "cbCategories");
                categories.SelectedItem = categories.Properties.Items.Cast<ImageComboBoxItem>().First(i => (string)i.Value == "Demo");
                pane.EditMode = false;
                Ui.Field<SimpleButton>(pane, "btnCreateView").PerformClick();
                Assert.Equal(SplitPanelVisibility.Panel1, split.PanelVisibility);
                Assert.False(Ui.Field<BarCheckItem>(Header(pane), "btnPreview").Checked);
                Assert.Equal(Ui.Field<int>(Header(pane), "_ButtonCount"), Ui.Field<BarManager>(Header(pane), "barManager1").Items.Count);
            }
        }

        [Fact]
        public void ContextMenuToolbarAndDoubleClickRunTheSearchsCommandsOnTheRow()
        {
            using (TestHost host = new TestHost())
            {
                string[] documents = AddDocuments(host);
                DataPane pane = Show(new DataPane());
                GridView view = View(pane);
                view.FocusedRowHandle = 1;
                // OnShowGridMenu is protected. Invoking it with a row menu fills the menu from the
                // DMS context menu, with a group start before Archivieren.
                GridViewMenu menu = new GridViewMenu(view);
                typeof(GridViewer).GetMethod("OnShowGridMenu", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(pane.CurrentController, new object[] { view, new PopupMenuShowingEventArgs(GridMenuType.Row, menu, new GridHitInfo()) });

                Assert.Equal(new[] { "Senden", "Archivieren" }, menu.Items.Select(i => i.Caption));
                Assert.Equal(new[] { false, true }, menu.Items.Select(i => i.BeginGroup));
                // Focused row 1 is the invoice, so the command receives its full path after the
                // command name and a colon.
                menu.Items[1].PerformClick();
                Assert.Equal(new[] { "Archive:" + documents[2] }, host.Dms.ExecutedCommands);

                // Leaving Alle and opening it again adds buttons after the header's _ButtonCount
                // items: OpenDoc first, then the toolbar's Mail.
                Ui.OpenStatistic(pane, "Adresse");
                Ui.OpenStatistic(pane, "Alle");
                View(pane).FocusedRowHandle = 1;
                BarManager bar = Ui.Field<BarManager>(Header(pane), "barManager1");
                Assert.Equal(new[] { "OpenDoc", "Mail" }, bar.Items.Skip(Ui.Field<int>(Header(pane), "_ButtonCount")).Select(i => i.Name));
                bar.Items.First(i => i.Name == "Mail").PerformClick();
                // Mail runs as a DMS command, while OpenDoc opens the focused document.
                bar.Items.First(i => i.Name == "OpenDoc").PerformClick();
                Assert.Equal(new[] { "Archive:" + documents[2], "Mail:" + documents[2] }, host.Dms.ExecutedCommands);
                Assert.Equal(new[] { documents[2] }, host.Dms.OpenedDocuments);

                GridControl grid = Ui.Field<GridControl>(pane.CurrentController, "gridControl1");
                // The double click goes to column 1 of the first row, the offer. The cell
                // rectangle is relative to the inner grid, so its position is added to reach the
                // control's coordinates.
                System.Drawing.Rectangle cell = grid.Grid.GetCellDisplayRectangle(1, 0, false);
                typeof(Control).GetMethod("OnMouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 2, grid.Grid.Left + cell.X + 5, grid.Grid.Top + cell.Y + 5, 0) });
                Assert.Equal(new[] { documents[2], documents[1] }, host.Dms.OpenedDocuments);
            }
        }
    }
}
