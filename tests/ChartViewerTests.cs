/*
 * Drives the chart view of a statistic through a TestHost: each test shows the demo category's
 * "Monat" statistic, reaches the chart control through the pane's ChartViewer, and checks the
 * series plotted for the chosen period, the format dialog that creates, copies, renames and
 * deletes chart formats, printing and export. Answers to dialogs and message boxes are queued with
 * Ui before the call that opens them, since those windows are modal and their handlers must
 * already be in place when they show.
 */
namespace Gardatra.DataView.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using DevExpress.XtraBars;
    using DevExpress.XtraCharts;
    using DevExpress.XtraCharts.Wizard;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Repository;
    using Gardatra.DataView.ChartView;
    using Gardatra.DataView.GroupsAndItems;
    using Xunit;

    public class ChartViewerTests
    {
        /// <summary>
        /// Every test starts from this pane; Chart below assumes its controller is a ChartViewer,
        /// so the cast there fails for any other statistic.
        /// </summary>
        private static DataPane ShowChart(TestHost host)
        {
            host.AddDemoCategory();
            return host.ShowStatistic("Monat");
        }

        private static ChartControl Chart(DataPane pane)
        {
            return ((ChartViewer)pane.CurrentController).chartControl1;
        }

        [Fact]
        public void ChartShowsTheSeriesOfTheItemOverThePeriodsRows()
        {
            using (TestHost host = new TestHost())
            {
                DataPane pane = ShowChart(host);
                UcTimeSpan period = Ui.Field<UcTimeSpan>(Ui.Field<Header.ucHeader>(pane, "ucHeader1"), "ucTimeSpanSelect");

                // Setting only the year reloads the chart: for 2026 the item Umsatz has two
                // points, month 01 at 200 and 02 at 300, and for 2025 one point, 03 at 100, so the
                // series follows the chosen period.
                period.DateSpanSettings.Year = 2026;
                Series series = Assert.Single(Chart(pane).Series);
                Assert.Equal("Umsatz", series.Name);
                Assert.Equal(new[] { "01:200", "02:300" }, series.Points.Select(p => p.Argument + ":" + p.Value));

                period.DateSpanSettings.Year = 2025;
                Assert.Equal(new[] { "03:100" }, Chart(pane).Series[0].Points.Select(p => p.Argument + ":" + p.Value));
            }
        }

        [Fact]
        public void FormatDialogMakesCopiesRenamesAndDeletesFormatsAndTheHeaderAppliesThem()
        {
            using (TestHost host = new TestHost())
            {
                DataPane pane = ShowChart(host);
                Header.ucHeader header = Ui.Field<Header.ucHeader>(pane, "ucHeader1");
                string user = host.UserDirectory + "DEMO/Navpane/Demo/Verkauf/Monat/";
                string system = host.NavPane + "Demo/Verkauf/Monat/";
                List<string> listed = new List<string>();
                // Queues an answer for the next DlgFormatName: types the name, picks the kind only
                // when kind is zero or more, and confirms. A negative kind keeps the dialog's
                // default, which the results show as the user kind ("Demo Benutzer"), while 1
                // gives "System".
                Action<Form, string, int> name = (dialog, text, kind) => Ui.OnDialog("DlgFormatName", f =>
                {
                    Ui.Field<TextEdit>(f, "textEdit1").Text = text;
                    if (kind >= 0)
                    {
                        Ui.Field<ComboBoxEdit>(f, "comboBoxEdit1").SelectedIndex = kind;
                    }
                    Ui.Field<SimpleButton>(f, "btnOK").PerformClick();
                });
                Ui.OnDialog("DlgChartWizard", dialog =>
                {
                    ListBoxControl list = Ui.Field<ListBoxControl>(dialog, "listBoxControl1");
                    Func<string, object> entry = caption => list.Items.Cast<ChartFileDescriptor>().First(d => d.Caption == caption);
                    // New asks for the name first and then shows the chart wizard, so both answers
                    // are queued before the click; the wizard's 3D pie is the view the chart shows
                    // at the end.
                    name(dialog, "Torte", -1);
                    Ui.OnDialog("ChartWizardForm", f =>
                    {
                        ((ChartWizardForm)f).ViewBox.SelectedItem = "Pie3DSeriesView";
                        f.DialogResult = DialogResult.OK;
                    });
                    Ui.Field<SimpleButton>(dialog, "btnNew").PerformClick();
                    listed.Add("+" + list.SelectedItem);
                    // Copying Torte as Torte2 with kind 1 adds a system format; renaming it to
                    // Kuchen keeps it under System, next to Untitled and the user's Torte.
                    list.SelectedItem = entry("Torte");
                    name(dialog, "Torte2", 1);
                    Ui.Field<SimpleButton>(dialog, "btnCopy").PerformClick();
                    listed.Add("+" + list.SelectedItem);
                    list.SelectedItem = entry("Torte2");
                    name(dialog, "Kuchen", -1);
                    Ui.Field<SimpleButton>(dialog, "btnRename").PerformClick();
                    listed.AddRange(list.Items.Cast<object>().Select(i => i.ToString()));
                    list.SelectedItem = entry("Kuchen");
                    // Delete asks for confirmation, answered with OK; afterwards only Untitled and
                    // the user's Torte remain, and selecting Torte before closing with OK makes it
                    // the default.
                    Ui.AnswerMessage(DialogResult.OK);
                    Ui.Field<SimpleButton>(dialog, "btnDelete").PerformClick();
                    listed.Add("-");
                    listed.AddRange(list.Items.Cast<object>().Select(i => i.ToString()));
                    list.SelectedItem = entry("Torte");
                    dialog.DialogResult = DialogResult.OK;
                });

                // Clicking the ellipsis of the header's chart combo opens DlgChartWizard, and
                // every handler queued above runs inside this one call.
                Ui.Field<RepositoryItemComboBox>(header, "repositoryCBChart").RaiseButtonClick(header, new EditorButton(ButtonPredefines.Ellipsis));

                Assert.Equal(new[] { "+Demo Benutzer: Torte", "+System: Torte2", "Untitled", "Demo Benutzer: Torte", "System: Kuchen", "-", "Untitled", "Demo Benutzer: Torte" }, listed);
                Assert.True(File.Exists(user + "Torte.chart"));
                // Torte2 was renamed to Kuchen and then deleted, so the system folder ends up
                // empty, while the user's Torte and a Default.txt naming it stay.
                Assert.Empty(Directory.GetFiles(system));
                Assert.Equal("Torte", File.ReadAllText(user + "Default.txt").Trim());
                Assert.IsType<Pie3DSeriesView>(Chart(pane).Series[0].View);
                // Reopening the statistic reads the default back, so the header's combo shows the
                // user's Torte again.
                Ui.OpenStatistic(pane, "Umsatz je Monat");
                BarEditItem formats = Ui.Field<BarEditItem>(header, "cbChartItems");
                Assert.Equal("Demo Benutzer: Torte", formats._Shown.OfType<ToolStripComboBox>().Single().Text);

                // Choosing Untitled brings back the side-by-side bar view and removes Default.txt
                // instead of writing it.
                formats.EditValue = Ui.Field<RepositoryItemComboBox>(header, "repositoryCBChart").Items.Cast<ChartFileDescriptor>().First(d => d.Caption == "Untitled");
                Assert.IsType<SideBySideBarSeriesView>(Chart(pane).Series[0].View);
                Assert.False(File.Exists(user + "Default.txt"));

                // A file copied straight into the system folder appears as the format Kreis after
                // the pane switches to another statistic and back. Once it is picked, a newly
                // built pane still has it chosen, with its pie view.
                File.Copy(user + "Torte.chart", system + "Kreis.chart");
                Ui.OpenStatistic(pane, "Offene Belege");
                Ui.OpenStatistic(pane, "Umsatz je Monat");
                formats.EditValue = Ui.Field<RepositoryItemComboBox>(header, "repositoryCBChart").Items.Cast<ChartFileDescriptor>().First(d => d.Caption == "Kreis");
                pane = host.ShowStatistic("Monat");
                Assert.Equal("System: Kreis", Ui.Field<BarEditItem>(Ui.Field<Header.ucHeader>(pane, "ucHeader1"), "cbChartItems").EditValue.ToString());
                Assert.IsType<Pie3DSeriesView>(Chart(pane).Series[0].View);
            }
        }

        [Fact]
        public void ChartPrintShowsTheStretchedChartOnOnePage()
        {
            using (TestHost host = new TestHost())
            {
                DataPane pane = ShowChart(host);
                int pages = 0;
                Ui.OnDialog("PrintPreviewRibbonFormEx", f =>
                {
                    pages = ((DevExpress.XtraPrinting.PrintPreviewRibbonFormEx)f).PrintingSystem.Pages.Count;
                    f.Close();
                });

                // SimplePrint opens the print preview modally; the queued handler counts its pages
                // and closes it so that the call returns.
                pane.CurrentController.SimplePrint();

                Assert.Equal(1, pages);
                Assert.Equal(DevExpress.XtraCharts.Printing.PrintSizeMode.Stretch, Chart(pane).OptionsPrint.SizeMode);
            }
        }

        [Fact]
        public void ChartExportWritesTheChosenFileType()
        {
            using (TestHost host = new TestHost())
            {
                DataPane pane = ShowChart(host);
                string bitmap = host.UserDirectory + "chart.bmp";
                string table = host.UserDirectory + "chart.xls";

                // Each export asks for a file through the save dialog, answered with the path and
                // a filter index (3 gives the bitmap here, 1 the table), and then shows a message
                // that is answered with No.
                Ui.SaveAs(bitmap, 3);
                Ui.AnswerMessage(DialogResult.No);
                pane.CurrentController.Export();
                Ui.SaveAs(table, 1);
                Ui.AnswerMessage(DialogResult.No);
                pane.CurrentController.Export();

                using (Image image = Image.FromFile(bitmap))
                {
                    Assert.True(image.Width > 50);
                }
                // The table is checked for a string cell that holds the series name Umsatz.
                Assert.Contains("<Data ss:Type=\"String\">Umsatz</Data>", File.ReadAllText(table));
            }
        }
    }
}
