// Stand-in for the host's report designer Gardatra.LayoutPrint: a print layout is a plain text file
// (.repx) listing the page settings, header and footer texts and the grid's columns; the preview fills
// it with the rows it is handed. The dialogs ask for a new layout's name and which layouts to delete.
namespace Gardatra.LayoutPrint
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using DevExpress.XtraGrid;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Grid;

    public class LayoutPrintParams
    {
        public string DocTitle { get; set; }
        public string Address { get; set; }
        public DateTime TimeStart { get; set; }
        public DateTime TimeEnd { get; set; }
        public DateTime TimeVglStart { get; set; }
        public DateTime TimeVglEnd { get; set; }
        public string TimeSpan1 { get; set; }
        public string TimeSpan2 { get; set; }

        internal string Fill(string template)
        {
            return (template ?? string.Empty)
                .Replace("[Title]", DocTitle).Replace("[Kunde]", Address)
                .Replace("[ZeitStart]", TimeStart.ToShortDateString()).Replace("[ZeitEnd]", TimeEnd.ToShortDateString())
                .Replace("[ZeitVglStart]", TimeVglStart.ToShortDateString()).Replace("[ZeitVglEnd]", TimeVglEnd.ToShortDateString())
                .Replace("[Zeitraum]", TimeSpan1).Replace("[ZeitraumVgl]", TimeSpan2).Replace("{LF}", Environment.NewLine);
        }
    }

    public class HeaderFooterParameters
    {
        public Font Font { get; set; }
        public string LeftText { get; set; }
        public string MiddleText { get; set; }
        public string RightText { get; set; }
    }

    public class ParametersCreate
    {
        public bool Landscape { get; set; }
        public Margins Margins { get; set; } = new Margins();
        public HeaderFooterParameters Header { get; } = new HeaderFooterParameters();
        public HeaderFooterParameters Footer { get; } = new HeaderFooterParameters();
    }

    public static class Helper
    {
        public static string GetLayoutName(string fileName)
        {
            return Path.GetFileNameWithoutExtension(fileName);
        }

        internal static Dictionary<string, List<string>> ReadLayout(string fileName)
        {
            return File.ReadAllLines(fileName).Where(l => l.Contains("=")).GroupBy(l => l.Substring(0, l.IndexOf('=')))
                .ToDictionary(g => g.Key, g => g.Select(l => l.Substring(l.IndexOf('=') + 1)).ToList());
        }
    }

    public class BuildNewReport
    {
        /// <summary>
        /// Writes a layout with the page settings and the grid's visible columns.
        /// </summary>
        public bool Run(string fileName, GridControl grid, LayoutPrintParams layoutParams, ParametersCreate parameters)
        {
            GridView view = grid.MainView as GridView;
            if (view == null)
            {
                return false;
            }
            List<string> lines = new List<string>
            {
                "Title=[Title]",
                "Landscape=" + parameters.Landscape,
                string.Format("Margins={0},{1},{2},{3}", parameters.Margins.Left, parameters.Margins.Right, parameters.Margins.Top, parameters.Margins.Bottom),
                "Header=" + OneLine(parameters.Header),
                "Footer=" + OneLine(parameters.Footer)
            };
            lines.AddRange(view.VisibleColumns.Select(c => "Column=" + c.FieldName + "|" + c.Caption));
            File.WriteAllLines(fileName, lines);
            return true;
        }

        /// <summary>
        /// The three texts on one line of the file; a line break is kept as {LF}, which the preview fills.
        /// </summary>
        private static string OneLine(HeaderFooterParameters texts)
        {
            return string.Join("|", texts.LeftText, texts.MiddleText, texts.RightText).Replace("\r\n", "{LF}").Replace("\n", "{LF}");
        }
    }

    public class DlgAskNewName : Form
    {
        private readonly string _UserDirectory;

        public DlgAskNewName(string userDirectory, string systemDirectory, bool systemLayout)
        {
            _UserDirectory = userDirectory;
            Text = "Neues Layout";
            Width = 320;
            Height = 120;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Button ok = new Button { Text = "OK", Dock = DockStyle.Bottom };
            ok.Click += (s, e) =>
            {
                string name = NameBox.Text.Trim();
                if (name.Length > 0 && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && !File.Exists(Path.Combine(_UserDirectory, name + ".repx")))
                {
                    NewFileName = Path.Combine(_UserDirectory, name + ".repx");
                    DialogResult = DialogResult.OK;
                }
            };
            Controls.Add(NameBox);
            Controls.Add(ok);
            AcceptButton = ok;
        }

        public TextBox NameBox { get; } = new TextBox { Dock = DockStyle.Top };

        public string NewFileName { get; private set; }
    }

    public class DlgDelete : Form
    {
        public DlgDelete(string userDirectory, string systemDirectory)
        {
            Text = "Layouts löschen";
            Width = 320;
            Height = 260;
            StartPosition = FormStartPosition.CenterParent;
            Layouts.Format += (s, e) => e.Value = Helper.GetLayoutName((string)e.ListItem);
            foreach (string directory in new[] { userDirectory, systemDirectory }.Where(Directory.Exists))
            {
                Layouts.Items.AddRange(Directory.GetFiles(directory, "*.repx"));
            }
            Button ok = new Button { Text = "Löschen", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            ok.Click += (s, e) =>
            {
                foreach (string file in Layouts.CheckedItems.Cast<string>())
                {
                    File.Delete(file);
                }
            };
            Controls.Add(Layouts);
            Controls.Add(ok);
        }

        public CheckedListBox Layouts { get; } = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, FormattingEnabled = true };
    }

    /// <summary>
    /// Shows a layout filled with the rows of the data source: header, the layout's columns, footer.
    /// </summary>
    public class DlgDesignPreview : Form
    {
        private readonly Label _Header = new Label { Dock = DockStyle.Top, AutoSize = true, UseMnemonic = false };
        private readonly Label _Footer = new Label { Dock = DockStyle.Bottom, AutoSize = true, UseMnemonic = false };

        public DlgDesignPreview()
        {
            Width = 700;
            Height = 500;
            StartPosition = FormStartPosition.CenterParent;
            Rows.CellPainting += DevExpress.XtraGrid.Views.Grid.GridView.PaintTextCell;
            Controls.Add(Rows);
            Controls.Add(_Header);
            Controls.Add(_Footer);
        }

        public string Filename { get; private set; }

        public DataGridView Rows { get; } = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AutoGenerateColumns = false };

        public void Init(string fileName, string userDirectory, string systemDirectory, object dataSource, LayoutPrintParams layoutParams, bool allowExport)
        {
            Filename = fileName;
            Dictionary<string, List<string>> layout = Helper.ReadLayout(fileName);
            Text = layoutParams.Fill(layout["Title"].First());
            _Header.Text = layoutParams.Fill(layout["Header"].First()).Replace("|", "    ");
            _Footer.Text = layoutParams.Fill(layout["Footer"].First()).Replace("|", "    ");
            List<string> columns = layout.ContainsKey("Column") ? layout["Column"] : new List<string>();
            foreach (string[] column in columns.Select(c => c.Split('|')))
            {
                Rows.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = column[0], HeaderText = column[1], Name = column[0] });
            }
            Rows.DataSource = dataSource;
        }
    }
}
