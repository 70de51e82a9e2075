/*
 * Tests for the statistic grid viewer. Each test builds a TestHost, adds the demo category, shows
 * an item and then acts on its grid views through the pane's controller. The behaviours covered
 * are column formats and summaries, saved layouts, filters, the master/detail link between
 * gridView1 and gridView2, export, handing rows to the host and grid event providers. Most tests
 * look up private views and controls by name with Ui.Field and raise input by calling protected
 * On* methods through reflection. Dialogs and message boxes are answered by calls made before the
 * action that opens them.
 */
namespace Gardatra.DataView.Tests
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using APDatabaseLib;
    using DevExpress.XtraGrid;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Grid;
    using Gardatra.Common;
    using Gardatra.Common.Database.BusinessObjects.Schema;
    using Gardatra.Common.Database.Schema;
    using Gardatra.DataView.External;
    using Gardatra.DataView.GroupsAndItems;
    using Xunit;
    using ColumnFormat = Gardatra.DataView.GroupsAndItems.FormatInfo.ColumnFormat;

    public class GridViewerTests
    {
        public GridViewerTests()
        {
            // The invariant culture makes formats such as n2 and n1 print a dot, so asserted texts
            // like "600.00" and "B1\t100.0" do not depend on the machine's culture.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Registers the item in the Demo category under its own name plus ".xml", then shows it.
        /// The file name matters because layout files are looked up as that name plus ".Layout".
        /// </summary>
        private static DataPane Show(TestHost host, Item item)
        {
            host.AddItem("Demo", "Service", item.Name + ".xml", item);
            return host.ShowStatistic(item.Name);
        }

        /// <summary>
        /// gridView1 is the main grid and gridView2 is the detail grid that follows the focused
        /// main row.
        /// </summary>
        private static GridView View(DataPane pane, string name = "gridView1")
        {
            return Ui.Field<GridView>(pane.CurrentController, name);
        }

        private static string[] Column(GridView view, string field)
        {
            // Reads one field from every data row in view order, so filtering, sorting and
            // grouping are reflected. Null cells become empty strings through Convert.ToString.
            return Enumerable.Range(0, view.DataRowCount).Select(i => Convert.ToString(view.GetRowCellValue(i, field))).ToArray();
        }

        [Fact]
        public void GridAppliesTheItemsFormatsAndKeepsTheUsersLayout()
        {
            using (TestHost host = new TestHost())
            {
                host.AddDemoCategory();
                // XXXNr is a second alias of Belegnr, used below to check that this column is kept
                // out of the customization form.
                Item item = new Item { Name = "Formatiert", Caption = "Formatiert", SqlSelect = "SELECT Belegnr, Datum, Umsatz, Belegnr AS XXXNr FROM BELEG WHERE Kundennr = '<KDNR>'" };
                // The caption "Betrag" from the format is expected to win over the caption
                // "Umsatz" in the layout file written below.
                item.Format.ColumnFormats.Add(new ColumnFormat("Umsatz", ColumnFormat.FormatType.Numeric, "n2") { Caption = "Betrag", SummaryType = ColumnFormat.SumType.Sum, SummaryFormat = "Summe {0:n2}" });
                item.Format.ColumnFormats.Add(new ColumnFormat("Datum", ColumnFormat.FormatType.DateTime, "dd.MM.yy"));
                // Writes a layout file next to the item. The string[] from Split is passed as
                // string.Format's params object[] through array covariance, so {0} is the field
                // name and {1} the visible index. With Belegnr:-1, Datum:0, Umsatz:1 and XXXNr:-1,
                // only Datum and Umsatz are visible, in that order.
                File.WriteAllText(host.NavPane + "Demo/Formatiert.xml.Layout", "<GridLayout Filter=\"\">" + string.Concat(new[] { "Belegnr:-1", "Datum:0", "Umsatz:1", "XXXNr:-1" }.Select(c => string.Format("<Column FieldName=\"{0}\" Caption=\"{0}\" VisibleIndex=\"{1}\" Width=\"100\" SortOrder=\"None\" SortIndex=\"-1\" GroupIndex=\"-1\" />", c.Split(':')))) + "</GridLayout>");
                DataPane pane = Show(host, item);
                GridView view = View(pane);
                GridColumn amount = view.Columns["Umsatz"];

                Assert.Equal(new[] { "Datum", "Betrag" }, view.VisibleColumns.Select(c => c.Caption));
                Assert.False(view.Columns["XXXNr"].OptionsColumn.ShowInCustomizationForm);
                // The second data row's date is rendered with the item's dd.MM.yy pattern.
                Assert.Equal("15.01.26", view.Columns["Datum"].GetDisplayText(view.GetRowCellValue(1, "Datum")));
                // The Sum summary goes through "Summe {0:n2}", so a total of 600 prints as "Summe
                // 600.00" under the invariant culture.
                Assert.Equal("Summe 600.00", view.GetTotalSummaryText(amount));
                int groupSummaries = view.GroupSummary.Count;
                // Reloading must not add the item's group summaries a second time, so the count is
                // compared before and after.
                pane.CurrentController.ReloadData();
                Assert.Equal(groupSummaries, view.GroupSummary.Count);

                DataGridViewColumnCollection columns = view.GridControl.Grid.Columns;
                // Makes column 0 half as wide as column 1. After switching to another statistic
                // and back, that ratio must be restored within 3 pixels of rounding.
                columns[0].Width = columns[1].Width / 2;
                Ui.OpenStatistic(pane, "Offene Belege");
                Ui.OpenStatistic(pane, "Formatiert");
                Assert.InRange(columns[1].Width - 2 * columns[0].Width, -3, 3);

                view.Columns["Datum"].Visible = false;
                Ui.OpenStatistic(pane, "Offene Belege");
                Ui.OpenStatistic(pane, "Formatiert");
                // The view is looked up again after reopening, and the hidden Datum column is
                // expected to stay hidden.
                Assert.Equal(new[] { "Betrag" }, View(pane).VisibleColumns.Select(c => c.Caption));

                view.Columns["Belegnr"].Visible = true;
                // Reset discards the user's change that showed Belegnr and returns to the layout
                // file written above: Datum then Betrag.
                pane.CurrentController.ResetSettings();
                Assert.Equal(new[] { "Datum", "Betrag" }, view.VisibleColumns.Select(c => c.Caption));
            }
        }

        [Fact]
        public void FocusedDocumentFillsTheDetailGridWhichKeepsItsLayout()
        {
            using (TestHost host = new TestHost())
            {
                host.AddDemoCategory();
                DataPane pane = host.ShowPane("<DataPane CategoryDirName=\"Demo\"/>", 1);
                Ui.OpenStatistic(pane, "Umsätze");
                // Setting the time span's year to 2026 selects the documents B2 and B3. The
                // header's nested private fields are reached through Ui.Field.
                Ui.Field<TimeSpanSettings>(Ui.Field<UcTimeSpan>(Ui.Field<Header.ucHeader>(pane, "ucHeader1"), "ucTimeSpanSelect"), "_DateSpanSettings").Year = 2026;
                GridView documents = View(pane);
                GridView positions = View(pane, "gridView2");

                Assert.Equal(new[] { "B2", "B3" }, Column(documents, "Belegnr"));
                // With B2 focused first, the detail grid lists B2's positions.
                Assert.Equal(new[] { "Tisch", "Stuhl" }, Column(positions, "Artikel"));
                positions.Columns["Preis"].Visible = false;
                // Focusing row 1 (B3) reloads the detail grid with B3's positions. The Preis
                // column hidden before must stay hidden, so the detail layout survives the reload.
                documents.FocusedRowHandle = 1;

                Assert.Equal(new[] { "Lampe" }, Column(positions, "Artikel"));
                Assert.False(positions.Columns["Preis"].Visible);
            }
        }

        [Fact]
        public void FilterGoesWithTheColumnsAndAConditionOnAMissingColumnIsDropped()
        {
            using (TestHost host = new TestHost())
            {
                host.AddDemoCategory();
                DataPane pane = host.ShowStatistic("Umsatz");
                // This filter is set on the Umsatz statistic. The assert after switching shows
                // that it does not carry over to "Offene Belege", which lists all three documents.
                View(pane).ActiveFilterString = "[Belegnr] = 'B2'";
                Ui.OpenStatistic(pane, "Offene Belege");

                Assert.Equal(new[] { "B1", "B2", "B3" }, Column(View(pane), "Belegnr"));
                // The Umsatz column is not among this view's columns, so the condition is dropped:
                // no rows are hidden and ActiveFilterString ends up empty.
                View(pane).ActiveFilterString = "[Umsatz] < 250";
                Assert.Equal(new[] { "B1", "B2", "B3" }, Column(View(pane), "Belegnr"));
                Assert.Equal(string.Empty, View(pane).ActiveFilterString);
            }
        }

        [Fact]
        public void FilterThatHidesTheFocusedDocumentFocusesAShownOneAndItsPositions()
        {
            using (TestHost host = new TestHost())
            {
                host.AddDemoCategory();
                DataPane pane = host.ShowStatistic("Umsatz");
                // The year 2026 gives the two documents B2 (row 0) and B3 (row 1).
                Ui.Field<TimeSpanSettings>(Ui.Field<UcTimeSpan>(Ui.Field<Header.ucHeader>(pane, "ucHeader1"), "ucTimeSpanSelect"), "_DateSpanSettings").Year = 2026;
                GridView documents = View(pane);
                documents.FocusedRowHandle = 1;

                // The filter leaves only B2, so the focus moves from row 1 to row 0 and the detail
                // grid loads B2's positions.
                documents.ActiveFilterString = "[Belegnr] = 'B2'";
                Assert.Equal(0, documents.FocusedRowHandle);
                Assert.Equal(new[] { "Tisch", "Stuhl" }, Column(View(pane, "gridView2"), "Artikel"));

                // "Zurücksetzen" to the system layout keeps the focused document where it is still
                // shown; a filter that hides it then moves the focus and the positions.
                documents.Columns["Umsatz"].SortOrder = ColumnSortOrder.Descending;
                // Saved into the NavPane folder as Umsatz.xml.Layout, this sort and filter become
                // the system layout that the reset button applies later.
                documents.ActiveFilterString = "[Umsatz] > 100";
                documents.SaveLayoutToXml(host.NavPane + "Demo/Umsatz.xml.Layout");
                Ui.OpenStatistic(pane, "Offene Belege");
                Ui.OpenStatistic(pane, "Umsätze");
                // B2 is focused when Reset runs. The saved layout keeps B2 visible, so the focus
                // stays on B2 while the order becomes descending by Umsatz: B3, B2.
                documents.ActiveFilterString = "[Belegnr] = 'B2'";
                Ui.Field<DevExpress.XtraBars.BarButtonItem>(Ui.Field<Header.ucHeader>(pane, "ucHeader1"), "btnReset").PerformClick();
                Assert.Equal(new[] { "B3", "B2" }, Column(documents, "Belegnr"));
                Assert.Equal("B2", documents.GetRowCellValue(documents.FocusedRowHandle, "Belegnr"));
                // Hiding the focused B2 moves the focus to B3, and the detail grid follows with
                // B3's single position.
                documents.ActiveFilterString = "[Belegnr] = 'B3'";
                Assert.Equal(new[] { "Lampe" }, Column(View(pane, "gridView2"), "Artikel"));

                // Rows shown again after an empty view: the first shown row takes the focus and its positions.
                documents.ActiveFilterString = "[Umsatz] > 100000";
                documents.ActiveFilterString = string.Empty;
                Assert.Equal("B3", documents.GetRowCellValue(documents.FocusedRowHandle, "Belegnr"));
                Assert.Equal(new[] { "Lampe" }, Column(View(pane, "gridView2"), "Artikel"));
            }
        }

        [Fact]
        public void ExportWritesTheShownRowsToTheChosenFileType()
        {
            using (TestHost host = new TestHost())
            {
                host.AddDemoCategory();
                Item item = new Item { Name = "Export", Caption = "Export", SqlSelect = "SELECT Belegnr, Umsatz FROM BELEG WHERE Kundennr = '<KDNR>'" };
                // The Max summary is formatted as "Max=300" in the text export, while the cells
                // use the item's n1 format.
                item.Format.ColumnFormats.Add(new ColumnFormat("Umsatz", ColumnFormat.FormatType.Numeric, "n1") { SummaryType = ColumnFormat.SumType.Max });
                DataPane pane = Show(host, item);
                // Export writes only the rows the filter shows, so B2 is missing from the expected
                // file.
                View(pane).ActiveFilterString = "[Belegnr] <> 'B2'";
                string text = host.UserDirectory + "export.txt";
                string pdf = host.UserDirectory + "export.pdf";

                // The save dialog's answers are set up before Export opens the dialog. The
                // returned Func from AnswerMessage later reports whether the message box answered
                // with No was shown.
                Ui.SaveAs(text, 5);
                Func<bool> offered = Ui.AnswerMessage(DialogResult.No);
                pane.CurrentController.Export();
                Ui.SaveAs(pdf, 2);
                Ui.AnswerMessage(DialogResult.No);
                pane.CurrentController.Export();

                // The expected file has a tab-separated header, the two shown rows in n1 format
                // and a summary line whose first cell is empty.
                Assert.Equal(new[] { "Belegnr\tUmsatz", "B1\t100.0", "B3\t300.0", "\tMax=300" }, File.ReadAllLines(text));
                Assert.True(offered());
                // "%PDF" is the header every PDF file starts with.
                Assert.StartsWith("%PDF", File.ReadAllText(pdf));
            }
        }

        [Fact]
        public void AddToQueryHandsTheShownAddressesOrTheFilteredSqlToTheHost()
        {
            using (TestHost host = new TestHost())
            {
                host.AddDemoCategory();
                Item item = new Item { Name = "Kunden", Caption = "Kunden", SqlSelect = "SELECT Belegnr, Kundennr FROM BELEG ORDER BY Belegnr" };
                // The table name is used exactly as given, leading comma included. The matching
                // value in the expected calls below shows it passed through unchanged.
                item.Format.DoubleClickTableName = ",ADDRESSES";
                item.Format.DoubleClickIdColumnName = "Kundennr";
                DataPane pane = Show(host, item);
                GridView view = View(pane);
                view.ActiveFilterString = "[Belegnr] <> 'B1'";
                view.Columns["Kundennr"].GroupIndex = 0;
                // Grouping by Kundennr and collapsing every group does not reduce the rows handed
                // over: all three rows the filter shows still count.
                view.CollapseAllGroups();

                pane.CurrentController.AddToQuery();
                // Rows B2, B3 and B4 give the list '10001','10001','10002'. Duplicate numbers are
                // kept, and the result is written as the host's ADDRESSES query and that table is
                // reloaded.
                Assert.Equal("ID IN (SELECT DISTINCT ID FROM ADDRESSES WHERE KUNDENNR IN ('10001','10001','10002'))", host.Database.Engine.GetQuery(APTable.ADDRESSES).Sql);
                Assert.Contains("ADDRESSES", host.GridController.ReloadedTables);

                // Once the connection key is set, AddToQuery hands over SQL instead of values. The
                // item's SELECT, with its ORDER BY stripped, becomes subquery A, and the grid
                // filter becomes its WHERE clause.
                pane.CurrentConnectionManager.Key = "ID";
                pane.CurrentController.AddToQuery();
                Assert.Equal("ID IN (SELECT Kundennr FROM (SELECT Belegnr, Kundennr FROM BELEG ) A WHERE [Belegnr] <> 'B1')", host.Database.Engine.GetQuery(APTable.ADDRESSES).Sql);
            }
        }

        [Fact]
        public void DoubleClickEnterAndLinkOpenTheRecordInTheHost()
        {
            using (TestHost host = new TestHost())
            {
                host.AddDemoCategory();
                Item item = new Item { Name = "Adressen", Caption = "Adressen", SqlSelect = "SELECT 7 AS AdrId, 'Müller' AS Name" };
                item.Format.DoubleClickTableName = ",ADDRESSES";
                item.Format.DoubleClickIdColumnName = "AdrId";
                item.Format.DoubleClickLinkColumnName = "Name";
                DataPane pane = Show(host, item);
                pane.CurrentConnectionManager.Key = "ID";
                GridControl grid = Ui.Field<GridControl>(pane.CurrentController, "gridControl1");
                // Column 1 is the Name column, which is also the link column. The +5 offsets below
                // place the point inside that cell, shifted by the inner grid's position in the
                // GridControl.
                System.Drawing.Rectangle cell = grid.Grid.GetCellDisplayRectangle(1, 0, false);

                // Calling the protected input handlers through reflection raises the same handling
                // as a real double click, Enter key and cell click, without a visible window.
                typeof(Control).GetMethod("OnMouseDoubleClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 2, grid.Grid.Left + cell.X + 5, grid.Grid.Top + cell.Y + 5, 0) });
                typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(grid.Grid, new object[] { new KeyEventArgs(Keys.Return) });
                // Switching the target to Edit makes the following link click call the host with
                // the added ",EDITADDRESSES" part, as the third expected call shows.
                pane.CurrentItem.Format.DoubleClickTarget = FormatInfo.FocusTarget.Edit;
                typeof(DataGridView).GetMethod("OnCellClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(grid.Grid, new object[] { new DataGridViewCellEventArgs(1, 0) });

                // The double click, the Enter key and the link click each open record 7 in the
                // host. Only the third carries the edit target.
                Assert.Equal(new[] { ",ADDRESSES:7", ",ADDRESSES:7", ",ADDRESSES:7,EDITADDRESSES" }, host.ViewManager.Calls);
            }
        }

        [Fact]
        public void ExtensionTablesOpenTheRecordDialogAndGridEventProvidersGetTheRow()
        {
            using (TestHost host = new TestHost())
            {
                host.AddDemoCategory();
                TableInfo extension = new TableInfo("PROJEKTE", TableType.DynamicExtension);
                host.Schema.Tables.Add(extension);
                DynamicClass project = new DynamicClass { ID = 5 };
                // Registers the project object under id 5 in the default unit of work, so a double
                // click on ProjektId 5 resolves to this very instance.
                GardatraMain.UnitOfWorkProvider.DefaultUnitOfWork.AddObject(extension.GetXPClassInfo(), 5, project);
                // With the record dialog answering OK, one commit and a reload of PROJEKTE are
                // expected after the double click.
                host.RecordDialog.Result = DialogResult.OK;
                Item item = new Item { Name = "Projekte", Caption = "Projekte", SqlSelect = "SELECT 5 AS ProjektId" };
                item.Format.DoubleClickTableName = ",PROJEKTE";
                item.Format.DoubleClickIdColumnName = "ProjektId";
                item.Format.DoubleClickTarget = FormatInfo.FocusTarget.Edit;
                DataPane pane = Show(host, item);
                GridControl grid = Ui.Field<GridControl>(pane.CurrentController, "gridControl1");
                Action doubleClick = () =>
                {
                    System.Drawing.Rectangle cell = grid.Grid.GetCellDisplayRectangle(0, 0, false);
                    typeof(Control).GetMethod("OnMouseDoubleClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                        .Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 2, grid.Grid.Left + cell.X + 5, grid.Grid.Top + cell.Y + 5, 0) });
                };

                doubleClick();
                Assert.Same(project, Assert.Single(host.RecordDialog.ShownRecords));
                Assert.Equal(1, GardatraMain.UnitOfWorkProvider.DefaultUnitOfWork.CommitCount);
                Assert.Contains("PROJEKTE", host.GridController.ReloadedTables);

                pane.CurrentItem.Format.DoubleClickTableName = null;
                pane.CurrentItem.Format.GridEventsProviderAssembly = typeof(RecordingGridEvents).Assembly.Location;
                pane.CurrentItem.Format.GridEventsProviderClass = "Gardatra.DataView.Tests.NoSuchGridEvents";
                pane.CurrentItem.Format.GridEventsProviderLocation = AssemblyLocation.AbsolutePath;
                // Once the double-click table is cleared, the provider is looked up by class name
                // in the test assembly. A class name that does not exist must lead to a message
                // box, answered OK here.
                Func<bool> message = Ui.AnswerMessage(DialogResult.OK);
                doubleClick();
                Assert.True(message());

                pane.CurrentItem.Format.GridEventsProviderClass = typeof(RecordingGridEvents).FullName;
                // Rows is static and shared by every test, so it is cleared before the double
                // click that is counted.
                RecordingGridEvents.Rows.Clear();
                doubleClick();
                // The provider receives a DataRowView for the clicked row. The literal 5 in the
                // SQL comes back as a long, hence 5L.
                Assert.Equal(5L, ((System.Data.DataRowView)Assert.Single(RecordingGridEvents.Rows))["ProjektId"]);
            }
        }

        [Fact]
        public void WeightedAveragesOfBothGridsComeFromTheirWeightColumns()
        {
            using (TestHost host = new TestHost())
            {
                host.AddDemoCategory();
                Item item = new Item
                {
                    Name = "Positionen",
                    Caption = "Positionen",
                    SqlSelect = "SELECT Belegnr, Menge, Preis FROM BELEGPOS ORDER BY Belegnr, Pos",
                    SubSqlSelect = "SELECT Artikel, Menge, Menge * Preis AS Betrag FROM BELEGPOS WHERE Belegnr = '<SUBKEY1>'",
                    SubKey = "Belegnr",
                    SubKey1 = "Belegnr"
                };
                // Preis is averaged with Menge as the weight, in the total and, because of
                // ShowInGroupAlso, in each group row. Betrag in the detail grid is weighted by
                // Menge the same way.
                item.Format.ColumnFormats.Add(new ColumnFormat("Preis", ColumnFormat.FormatType.Numeric, "n2") { SummaryType = ColumnFormat.SumType.WeightedAverage, WeightFieldName = "Menge", SummaryFormat = "{0:n2}", ShowInGroupAlso = true });
                item.Format.ColumnFormats.Add(new ColumnFormat("Betrag", ColumnFormat.FormatType.Numeric, "n2") { SummaryType = ColumnFormat.SumType.WeightedAverage, WeightFieldName = "Menge", SummaryFormat = "{0:n2}" });
                // The Func is registered before the pane is shown. The final assert that it
                // returns false proves that no message box came up while the weighted summaries
                // were set up.
                Func<bool> error = Ui.AnswerMessage(DialogResult.OK);
                DataPane pane = Show(host, item);

                Assert.Equal("55.56", View(pane).GetTotalSummaryText(View(pane).Columns["Preis"]));
                Assert.Equal("100.00", View(pane, "gridView2").GetTotalSummaryText(View(pane, "gridView2").Columns["Betrag"]));
                View(pane).Columns["Belegnr"].GroupIndex = 0;
                DataGridView rows = Ui.Field<GridControl>(pane.CurrentController, "gridControl1").Grid;
                // Grouping by Belegnr puts B2's group row at row 0 and B3's at row 3, with B2's
                // two positions in between. Each group text ends with that group's weighted
                // average of Preis.
                Assert.Equal(new[] { "Belegnr: B2 (33.33)", "Belegnr: B3 (100.00)" }, new[] { rows[0, 0].Value, rows[0, 3].Value });
                Assert.False(error());
            }
        }

        [Fact]
        public void ResetWithoutASystemLayoutShowsTheGridAsTheItemDefinesIt()
        {
            using (TestHost host = new TestHost())
            {
                host.AddDemoCategory();
                DataPane pane = Show(host, new Item { Name = "Belege", Caption = "Belege", SqlSelect = "SELECT Belegnr, Umsatz FROM BELEG ORDER BY Belegnr" });
                GridView view = View(pane);
                view.Columns["Umsatz"].Visible = false;
                view.Columns["Belegnr"].SortOrder = ColumnSortOrder.Descending;
                view.ActiveFilterString = "[Belegnr] <> 'B1'";
                Ui.OpenStatistic(pane, "Offene Belege");
                Ui.OpenStatistic(pane, "Belege");
                // The hidden column, the descending sort and the filter are kept as the user's
                // layout when the statistic is opened again, so B1 is missing and the order is
                // reversed.
                Assert.Equal(new[] { "B4", "B3", "B2" }, Column(view, "Belegnr"));

                // No layout file exists in the NavPane folder for this item, so Reset falls back
                // to the item itself: both columns, the SQL's ORDER BY and no filter.
                Ui.Field<DevExpress.XtraBars.BarButtonItem>(Ui.Field<Header.ucHeader>(pane, "ucHeader1"), "btnReset").PerformClick();
                Assert.Equal(new[] { "Belegnr", "Umsatz" }, view.VisibleColumns.Select(c => c.Caption));
                Assert.Equal(new[] { "B1", "B2", "B3", "B4" }, Column(view, "Belegnr"));
            }
        }
    }

    /// <summary>
    /// A grid events provider as an installation would ship one.
    /// </summary>
    public class RecordingGridEvents : IGridEvents
    {
        /// <summary>
        /// Static because the viewer creates the provider from an assembly path and class name, so
        /// the test never holds the instance. Every double-clicked row is collected here.
        /// </summary>
        public static readonly System.Collections.Generic.List<object> Rows = new System.Collections.Generic.List<object>();

        /// <summary>
        /// Returns no context menu entries.
        /// </summary>
        public System.Collections.Generic.List<ContextMenuItem> ContextMenu => null;

        public void RowDoubleClicked(object row)
        {
            Rows.Add(row);
        }

        public void RowClicked(object row)
        {
        }

        public void RowSelected(object row)
        {
        }

        public void ContextMenuItemClicked(ContextMenuItem item, object row)
        {
        }
    }
}
