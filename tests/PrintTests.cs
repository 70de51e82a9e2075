/*
 * Checks printing from the Umsatz statistic in two ways. The simple print preview fills header and
 * footer from the category's printer settings, and the user's edits in the preview are saved per
 * statistic in the user directory. Print layouts are created, offered in the print button's
 * drop-down, filled with the grid's filtered rows and deleted. Each print click is preceded by a
 * handler for the dialog it opens; the handler reads or changes that dialog and closes it.
 */
namespace Gardatra.DataView.Tests
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml.Serialization;
    using DevExpress.XtraBars;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraPrinting;
    using Gardatra.Common.Permissions.Interfaces;
    using Gardatra.DataView.GroupsAndItems;
    using Gardatra.LayoutPrint;
    using Xunit;

    public class PrintTests
    {
        public PrintTests()
        {
            // Invariant culture fixes the date format of the period header, for example
            // 01/01/2026-12/31/2026.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        private static DataPane ShowDocuments(TestHost host)
        {
            host.AddDemoCategory();
            DataPane pane = host.ShowStatistic("Umsatz");
            // Setting year 2026 makes the year period resolve to the whole of 2026 for the header.
            Ui.Field<UcTimeSpan>(Ui.Field<Header.ucHeader>(pane, "ucHeader1"), "ucTimeSpanSelect").DateSpanSettings.Year = 2026;
            return pane;
        }

        [Fact]
        public void SimplePrintFillsHeaderAndFooterAndKeepsTheUsersChanges()
        {
            using (TestHost host = new TestHost())
            {
                // Category-wide printer settings with placeholders, serialized into the Demo
                // category's directory before the pane is shown.
                PrinterSettings category = new PrinterSettings();
                category.Header.LeftText = "[Title]";
                category.Header.MiddleText = "[Kunde]";
                category.Header.RightText = "[Zeitraum] [ZeitStart]-[ZeitEnd]";
                category.Footer.RightText = "[Druckdatum] [Druckzeitpunkt]";
                Directory.CreateDirectory(host.NavPane + "Demo");
                using (StreamWriter writer = new StreamWriter(host.NavPane + "Demo/PrinterSettings.xml"))
                {
                    new XmlSerializer(typeof(PrinterSettings)).Serialize(writer, category);
                }
                DataPane pane = ShowDocuments(host);
                string[] header = null;
                int pages = 0;
                // The first print captures the header as shown and the page count, then prefixes
                // the left footer and extends the right one. The saved file shows the footer texts
                // kept in placeholder form.
                Ui.OnDialog("PrintPreviewRibbonFormEx", f =>
                {
                    PrintPreviewRibbonFormEx preview = (PrintPreviewRibbonFormEx)f;
                    PageHeaderFooter headerFooter = (PageHeaderFooter)preview.Link.PageHeaderFooter;
                    header = headerFooter.Header.Content.ToArray();
                    pages = preview.PrintingSystem.Pages.Count;
                    headerFooter.Footer.Content[0] = "Kunde: " + headerFooter.Footer.Content[0];
                    headerFooter.Footer.Content[2] += " Uhr";
                    f.Close();
                });

                Ui.Field<BarButtonItem>(Ui.Field<Header.ucHeader>(pane, "ucHeader1"), "btnPrint").PerformClick();
                // The second and third prints change orientation and paper size; these edits add
                // up in the same user file with the earlier footer changes.
                Ui.OnDialog("PrintPreviewRibbonFormEx", f =>
                {
                    ((PrintPreviewRibbonFormEx)f).PrintingSystem.PageSettings.Landscape = true;
                    f.Close();
                });
                Ui.Field<BarButtonItem>(Ui.Field<Header.ucHeader>(pane, "ucHeader1"), "btnPrint").PerformClick();
                Ui.OnDialog("PrintPreviewRibbonFormEx", f =>
                {
                    ((PrintPreviewRibbonFormEx)f).PrintingSystem.PageSettings.PaperKind = System.Drawing.Printing.PaperKind.A4;
                    f.Close();
                });
                Ui.Field<BarButtonItem>(Ui.Field<Header.ucHeader>(pane, "ucHeader1"), "btnPrint").PerformClick();
                // With the address text cleared, the middle header is overwritten by hand, and the
                // saved settings hold "Ohne Adresse" in place of the [Kunde] placeholder.
                host.Database.CurrentAddress.AddressText = string.Empty;
                Ui.OnDialog("PrintPreviewRibbonFormEx", f =>
                {
                    ((PageHeaderFooter)((PrintPreviewRibbonFormEx)f).Link.PageHeaderFooter).Header.Content[1] = "Ohne Adresse";
                    f.Close();
                });
                Ui.Field<BarButtonItem>(Ui.Field<Header.ucHeader>(pane, "ucHeader1"), "btnPrint").PerformClick();

                // Title, address with its line break, and period name with start and end dates,
                // each resolved from the category's placeholders.
                Assert.Equal(new[] { "Umsätze", "Müller GmbH" + Environment.NewLine + "Berlin", "Jahr 2026 01/01/2026-12/31/2026" }, header);
                Assert.Equal(1, pages);
                // The user's settings are stored next to the statistic's path in the user
                // directory, with the suffix .printer.
                PrinterSettings user = (PrinterSettings)new XmlSerializer(typeof(PrinterSettings)).Deserialize(new StringReader(File.ReadAllText(host.UserDirectory + "DEMO/Navpane/Demo/Verkauf/Umsatz.xml.printer")));
                Assert.Equal("Kunde: [User Name]", user.Footer.LeftText);
                Assert.Equal("[Druckdatum] [Druckzeitpunkt] Uhr", user.Footer.RightText);
                Assert.Equal("[Zeitraum] [ZeitStart]-[ZeitEnd]", user.Header.RightText);
                Assert.Equal("Ohne Adresse", user.Header.MiddleText);
                Assert.True(user.Landscape);
                Assert.Equal(System.Drawing.Printing.PaperKind.A4, user.PaperKind);
            }
        }

        [Fact]
        public void PrintLayoutsAreMadeUsedAndDeleted()
        {
            using (TestHost host = new TestHost())
            {
                // Without this right the layout entries are not offered.
                host.Permissions.Grant(SysPermission.NewPrintLayout, (int)QualifierBits.BitTwo);
                DataPane pane = ShowDocuments(host);
                Header.ucHeader header = Ui.Field<Header.ucHeader>(pane, "ucHeader1");
                ToolStripSplitButton arrow = Ui.Field<BarButtonItem>(header, "btnPrint")._Shown.OfType<ToolStripSplitButton>().Single();
                // Closes and reopens the drop-down on every call, so its entries reflect the
                // current layouts.
                Func<ToolStripMenuItem[]> open = () =>
                {
                    arrow.HideDropDown();
                    arrow.ShowDropDown();
                    return arrow.DropDownItems.OfType<ToolStripMenuItem>().ToArray();
                };
                // The expected path mixes separators as written; it is compared as text with the
                // first line of DefaultLayout.txt.
                string layout = host.UserDirectory + "DEMO\\Navpane\\Demo\\Verkauf\\Umsatz/Liste.repx";
                int[] rows = new int[2];
                // The name dialog's handler registers the preview handler before it accepts,
                // because accepting opens the design preview, which records its row count.
                Ui.OnDialog("DlgAskNewName", f =>
                {
                    
                    ((DlgAskNewName)f).NameBox.Text = "Liste";
                    Ui.OnDialog("DlgDesignPreview", p =>
                    {
                        
                        rows[0] = ((DlgDesignPreview)p).Rows.RowCount;
                        p.Close();
                    });
                    ((Button)f.AcceptButton).PerformClick();
                });

                // Before any layout exists, the second entry starts a new layout; after that it is
                // the layout "Liste" itself.
                open()[1].PerformClick();
                // The new layout lists each grid column as a Column line.
                Assert.Equal(new[] { "Column=Belegnr|Belegnr", "Column=Datum|Datum", "Column=Umsatz|Umsatz" }, File.ReadAllLines(layout).Where(l => l.StartsWith("Column")));
                Assert.Equal(layout, File.ReadAllLines(host.UserDirectory + "DEMO/Navpane/Demo/Verkauf/Umsatz/DefaultLayout.txt")[0]);
                // Shown again, the statistic offers its layouts.
                Ui.OpenStatistic(pane, "Offene Belege");
                Ui.OpenStatistic(pane, "Umsätze");
                Assert.Equal(new[] { "Liste drucken", "Liste", "Neues Drucklayout...", "Drucklayout löschen" }, open().Select(i => i.Text));
                Assert.True(open()[1].Checked);
                Assert.True(open()[3].Enabled);

                // The grid filter leaves only B3, so printing the layout shows one row where
                // creating it showed two.
                Ui.Field<GridView>(pane.CurrentController, "gridView1").ActiveFilterString = "[Belegnr] = 'B3'";
                Ui.OnDialog("DlgDesignPreview", p =>
                {
                    rows[1] = ((DlgDesignPreview)p).Rows.RowCount;
                    p.Close();
                });
                open()[1].PerformClick();
                Assert.Equal(new[] { 2, 1 }, rows);

                // The delete dialog checks the first layout and presses its first button; the
                // layout file is then gone.
                Ui.OnDialog("DlgDelete", f =>
                {
                    ((DlgDelete)f).Layouts.SetItemChecked(0, true);
                    ((Button)f.Controls.OfType<Button>().First()).PerformClick();
                    f.DialogResult = DialogResult.OK;
                });
                open()[3].PerformClick();
                Assert.False(File.Exists(layout));
            }
        }
    }
}
