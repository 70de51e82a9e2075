// Stand-in for DevExpress.XtraPrinting and DevExpress.XtraPrintingLinks: a composite link builds the
// pages of a grid (its shown rows) or a chart (its picture) with the page header and footer texts and
// margins, and shows them in a preview form where the user can change margins, orientation, paper and
// the header and footer texts, and print.
namespace DevExpress.XtraPrinting
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Linq;
    using System.Windows.Forms;
    using DevExpress.XtraBars.Ribbon;

    /// <summary>
    /// A component a link can print.
    /// </summary>
    public interface IPrintable
    {
    }

    public enum BrickAlignment
    {
        None,
        Near,
        Center,
        Far
    }

    public class PageHeaderArea
    {
        public List<string> Content { get; } = new List<string>();
        public BrickAlignment LineAlignment { get; set; }
        public Font Font { get; set; } = new Font("Microsoft Sans Serif", 8.25f);
    }

    public class PageHeaderFooter
    {
        public PageHeaderArea Header { get; } = new PageHeaderArea();
        public PageHeaderArea Footer { get; } = new PageHeaderArea();
    }

    public class PrintingDocument
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// Margins in hundredths of an inch.
    /// </summary>
    public class XtraPageSettings
    {
        public int TopMargin { get; set; } = 100;
        public int BottomMargin { get; set; } = 100;
        public int LeftMargin { get; set; } = 100;
        public int RightMargin { get; set; } = 100;
        public bool Landscape { get; set; }
        public PaperKind PaperKind { get; set; } = PaperKind.Letter;
    }

    public class PrintableComponentLink
    {
        public IPrintable Component { get; set; }
    }

    public class PrintingSystem : Component
    {
        private PrintPreviewRibbonFormEx _PreviewForm;

        public PrintingDocument Document { get; } = new PrintingDocument();
        public XtraPageSettings PageSettings { get; } = new XtraPageSettings();
        /// <summary>
        /// Pages are kept as finished bitmaps, one per page. The DevExpress PrintingSystem.Pages
        /// holds Page objects built from bricks, not images.
        /// </summary>
        public List<Bitmap> Pages { get; } = new List<Bitmap>();

        public PrintPreviewRibbonFormEx PreviewRibbonFormEx
        {
            get
            {
                if (_PreviewForm == null || _PreviewForm.IsDisposed)
                {
                    _PreviewForm = new PrintPreviewRibbonFormEx(this);
                }
                return _PreviewForm;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _PreviewForm != null)
            {
                _PreviewForm.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// The preview: the pages one below the other, with buttons for the page setup, the header and
    /// footer texts and printing.
    /// </summary>
    public class PrintPreviewRibbonFormEx : RibbonForm
    {
        private readonly FlowLayoutPanel _PagesPanel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, FlowDirection = FlowDirection.TopDown, WrapContents = false, BackColor = SystemColors.AppWorkspace };

        public PrintPreviewRibbonFormEx(PrintingSystem printingSystem)
        {
            PrintingSystem = printingSystem;
            Width = 700;
            Height = 800;
            StartPosition = FormStartPosition.CenterScreen;
            ToolStrip tools = new ToolStrip();
            tools.Items.Add("Seite einrichten", null, (s, e) => EditPageSetup());
            tools.Items.Add("Kopf- und Fußzeile", null, (s, e) => EditHeaderFooter());
            tools.Items.Add("Drucken", null, (s, e) => Print());
            tools.Items.Add("Schließen", null, (s, e) => Close());
            Controls.Add(_PagesPanel);
            Controls.Add(tools);
        }

        public PrintingSystem PrintingSystem { get; }

        public XtraPrintingLinks.CompositeLink Link { get; internal set; }

        internal void ShowPages()
        {
            Text = PrintingSystem.Document.Name;
            _PagesPanel.Controls.Clear();
            foreach (Bitmap page in PrintingSystem.Pages)
            {
                _PagesPanel.Controls.Add(new PictureBox { Image = page, Size = new Size(page.Width * 3 / 4, page.Height * 3 / 4), SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.White, Margin = new Padding(10) });
            }
        }

        /// <summary>
        /// The user's changes go to the printing system's page settings, and the pages are built again.
        /// </summary>
        public void EditPageSetup()
        {
            XtraPageSettings settings = PrintingSystem.PageSettings;
            string[] names = { "Oben", "Unten", "Links", "Rechts" };
            NumericUpDown[] boxes = names.Select(n => new NumericUpDown { Maximum = 1000, Width = 80 }).ToArray();
            boxes[0].Value = settings.TopMargin;
            boxes[1].Value = settings.BottomMargin;
            boxes[2].Value = settings.LeftMargin;
            boxes[3].Value = settings.RightMargin;
            CheckBox landscape = new CheckBox { Text = "Querformat", Checked = settings.Landscape };
            ComboBox paper = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            paper.Items.AddRange(new[] { PaperKind.Letter, PaperKind.A4, settings.PaperKind }.Distinct().Cast<object>().ToArray());
            paper.SelectedItem = settings.PaperKind;
            if (Ask("Seite einrichten", names.Select((n, i) => new KeyValuePair<string, Control>(n, boxes[i])).Concat(new[] { new KeyValuePair<string, Control>(string.Empty, landscape), new KeyValuePair<string, Control>("Papier", paper) })))
            {
                settings.TopMargin = (int)boxes[0].Value;
                settings.BottomMargin = (int)boxes[1].Value;
                settings.LeftMargin = (int)boxes[2].Value;
                settings.RightMargin = (int)boxes[3].Value;
                settings.Landscape = landscape.Checked;
                settings.PaperKind = (PaperKind)paper.SelectedItem;
                Link.CreateDocument();
                ShowPages();
            }
        }

        public void EditHeaderFooter()
        {
            PageHeaderFooter headerFooter = (PageHeaderFooter)Link.PageHeaderFooter;
            List<KeyValuePair<string, Control>> fields = new List<KeyValuePair<string, Control>>();
            foreach (KeyValuePair<string, PageHeaderArea> area in new Dictionary<string, PageHeaderArea> { { "Kopfzeile", headerFooter.Header }, { "Fußzeile", headerFooter.Footer } })
            {
                while (area.Value.Content.Count < 3)
                {
                    area.Value.Content.Add(null);
                }
                for (int i = 0; i < 3; i++)
                {
                    fields.Add(new KeyValuePair<string, Control>(area.Key + " " + (i + 1), new TextBox { Text = area.Value.Content[i], Width = 300, Tag = area.Value }));
                }
            }
            if (Ask("Kopf- und Fußzeile", fields))
            {
                for (int i = 0; i < fields.Count; i++)
                {
                    PageHeaderArea area = (PageHeaderArea)fields[i].Value.Tag;
                    if ((area.Content[i % 3] ?? string.Empty) != fields[i].Value.Text)
                    {
                        area.Content[i % 3] = fields[i].Value.Text;
                    }
                }
                Link.CreateDocument();
                ShowPages();
            }
        }

        private bool Ask(string title, IEnumerable<KeyValuePair<string, Control>> fields)
        {
            using (Form form = new Form { Text = title, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent })
            {
                TableLayoutPanel layout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(8) };
                foreach (KeyValuePair<string, Control> field in fields)
                {
                    layout.Controls.Add(new Label { Text = field.Key, AutoSize = true });
                    layout.Controls.Add(field.Value);
                }
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                layout.Controls.Add(ok);
                form.Controls.Add(layout);
                form.AcceptButton = ok;
                return form.ShowDialog(this) == DialogResult.OK;
            }
        }

        private void Print()
        {
            int index = 0;
            using (PrintDocument document = new PrintDocument { DocumentName = PrintingSystem.Document.Name })
            {
                document.DefaultPageSettings.Landscape = PrintingSystem.PageSettings.Landscape;
                document.PrintPage += (s, e) =>
                {
                    e.Graphics.DrawImage(PrintingSystem.Pages[index], e.PageBounds);
                    e.HasMorePages = ++index < PrintingSystem.Pages.Count;
                };
                try
                {
                    document.Print();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, Text);
                }
            }
        }
    }
}

namespace DevExpress.XtraPrintingLinks
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Linq;
    using DevExpress.LookAndFeel;
    using DevExpress.XtraCharts;
    using DevExpress.XtraGrid;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraPrinting;

    public class CompositeLink : Component
    {
        public PrintingSystem PrintingSystem { get; set; }
        public List<PrintableComponentLink> Links { get; } = new List<PrintableComponentLink>();
        /// <summary>
        /// CreateDocument reads only PrintingSystem.PageSettings, so Margins, Landscape and
        /// PaperKind set on the link have no effect in this stub. DevExpress applies a link's own
        /// margins, orientation and paper kind to the document it creates.
        /// </summary>
        public Margins Margins { get; set; } = new Margins(100, 100, 100, 100);
        public bool Landscape { get; set; }
        public PaperKind PaperKind { get; set; } = PaperKind.Letter;
        public object PageHeaderFooter { get; set; } = new PageHeaderFooter();

        /// <summary>
        /// Builds the pages at 100 dots per inch from the printing system's page settings.
        /// </summary>
        public void CreateDocument()
        {
            XtraPageSettings settings = PrintingSystem.PageSettings;
            // Every paper kind other than A4 is laid out as Letter (850 by 1100 dots, that is 8.5
            // by 11 inches at 100 dots per inch). DevExpress uses the real size of whichever paper
            // kind is chosen.
            Size paper = settings.PaperKind == PaperKind.A4 ? new Size(827, 1169) : new Size(850, 1100);
            Size page = settings.Landscape ? new Size(paper.Height, paper.Width) : paper;
            Rectangle content = Rectangle.FromLTRB(settings.LeftMargin, settings.TopMargin, page.Width - settings.RightMargin, page.Height - settings.BottomMargin);
            List<Action<Graphics>> pages = new List<Action<Graphics>>();
            // Only a grid whose main view is a GridView, or a chart, produces pages here; any
            // other component in Links is skipped and adds nothing. DevExpress prints any
            // IPrintable component a link holds.
            foreach (PrintableComponentLink link in Links)
            {
                GridControl grid = link.Component as GridControl;
                ChartControl chart = link.Component as ChartControl;
                if (grid != null && grid.MainView is GridView)
                {
                    pages.AddRange(TablePages(((GridView)grid.MainView).GetExportRows(), content, grid.Font));
                }
                else if (chart != null)
                {
                    pages.Add(g => chart.Draw(g, content));
                }
            }
            PrintingSystem.Pages.Clear();
            PageHeaderFooter headerFooter = (PageHeaderFooter)PageHeaderFooter;
            for (int i = 0; i < pages.Count; i++)
            {
                Bitmap bitmap = new Bitmap(page.Width, page.Height);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    pages[i](g);
                    DrawArea(g, headerFooter.Header, new Rectangle(content.Left, 0, content.Width, content.Top), i + 1, pages.Count);
                    DrawArea(g, headerFooter.Footer, new Rectangle(content.Left, content.Bottom, content.Width, page.Height - content.Bottom), i + 1, pages.Count);
                }
                PrintingSystem.Pages.Add(bitmap);
            }
        }

        private static IEnumerable<Action<Graphics>> TablePages(List<string[]> rows, Rectangle content, Font font)
        {
            int rowHeight = font.Height + 6;
            int perPage = Math.Max(content.Height / rowHeight - 1, 1);
            List<string[]> body = rows.Skip(1).ToList();
            for (int start = 0; start == 0 || start < body.Count; start += perPage)
            {
                List<string[]> pageRows = new[] { rows[0] }.Concat(body.Skip(start).Take(perPage)).ToList();
                yield return g =>
                {
                    int columns = Math.Max(rows[0].Length, 1);
                    float width = (float)content.Width / columns;
                    for (int r = 0; r < pageRows.Count; r++)
                    {
                        using (Font rowFont = new Font(font, r == 0 ? FontStyle.Bold : FontStyle.Regular))
                        {
                            for (int c = 0; c < pageRows[r].Length; c++)
                            {
                                RectangleF cell = new RectangleF(content.Left + c * width, content.Top + r * rowHeight, width, rowHeight);
                                g.DrawRectangle(Pens.Gray, cell.X, cell.Y, cell.Width, cell.Height);
                                g.DrawString(pageRows[r][c], rowFont, Brushes.Black, RectangleF.Inflate(cell, -2, -2));
                            }
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Draws the three texts of a header or footer left, centered and right.
        /// </summary>
        private static void DrawArea(Graphics g, PageHeaderArea area, Rectangle bounds, int page, int pages)
        {
            StringAlignment line = area.LineAlignment == BrickAlignment.Near ? StringAlignment.Near : area.LineAlignment == BrickAlignment.Center ? StringAlignment.Center : StringAlignment.Far;
            StringAlignment[] columns = { StringAlignment.Near, StringAlignment.Center, StringAlignment.Far };
            for (int i = 0; i < Math.Min(area.Content.Count, 3); i++)
            {
                // Only the page-number placeholder is replaced, in its English and a German form.
                // Other DevExpress placeholders such as [Date Printed] or [User Name] stay as
                // literal text in this stub, whereas DevExpress fills them in.
                string text = (area.Content[i] ?? string.Empty).Replace("[Seite # von #]", string.Format("Seite {0} von {1}", page, pages)).Replace("[Page # of Pages #]", string.Format("Page {0} of {1}", page, pages));
                using (StringFormat format = new StringFormat { Alignment = columns[i], LineAlignment = line })
                {
                    g.DrawString(text, area.Font, Brushes.Black, Rectangle.Inflate(bounds, 0, -10), format);
                }
            }
        }

        /// <summary>
        /// The lookAndFeel argument is ignored in this stub, so the preview form keeps its default
        /// look. DevExpress uses it to style the preview form.
        /// </summary>
        public void ShowRibbonPreviewDialog(UserLookAndFeel lookAndFeel)
        {
            PrintPreviewRibbonFormEx form = PrintingSystem.PreviewRibbonFormEx;
            form.Link = this;
            form.ShowPages();
            form.ShowDialog();
        }
    }
}
