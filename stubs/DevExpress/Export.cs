// Stand-in for DevExpress's export engine: writes a table of texts (the grid's visible rows, a chart's
// points) or a picture (a chart) to the file types the pane offers: Excel XML spreadsheet, PDF, RTF,
// HTML, MHT and plain text.
namespace DevExpress.Export
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;

    internal static class TableExport
    {
        private static string Xml(string text)
        {
            return WebUtility.HtmlEncode(text ?? string.Empty);
        }

        /// <summary>
        /// An Excel XML spreadsheet, one worksheet; the first row is the caption row.
        /// </summary>
        internal static void WriteXls(string fileName, List<string[]> rows)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<?xml version=\"1.0\"?>");
            sb.AppendLine("<?mso-application progid=\"Excel.Sheet\"?>");
            sb.AppendLine("<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">");
            sb.AppendLine("<Worksheet ss:Name=\"Export\"><Table>");
            foreach (string[] row in rows)
            {
                sb.Append("<Row>");
                foreach (string cell in row)
                {
                    // Every cell is typed String in this stub, so numbers and dates reach the
                    // sheet as text, in an XML spreadsheet; DevExpress's XLS export writes a
                    // binary Excel file and keeps numeric cell values.
                    sb.AppendFormat("<Cell><Data ss:Type=\"String\">{0}</Data></Cell>", Xml(cell));
                }
                sb.AppendLine("</Row>");
            }
            sb.AppendLine("</Table></Worksheet></Workbook>");
            File.WriteAllText(fileName, sb.ToString(), Encoding.UTF8);
        }

        internal static void WriteText(string fileName, List<string[]> rows)
        {
            File.WriteAllLines(fileName, rows.Select(r => string.Join("\t", r)), Encoding.UTF8);
        }

        internal static string ToHtmlTable(List<string[]> rows)
        {
            StringBuilder sb = new StringBuilder("<table border=\"1\" cellspacing=\"0\" cellpadding=\"2\">");
            for (int i = 0; i < rows.Count; i++)
            {
                string tag = i == 0 ? "th" : "td";
                sb.Append("<tr>" + string.Concat(rows[i].Select(c => "<" + tag + ">" + Xml(c) + "</" + tag + ">")) + "</tr>");
            }
            return sb.Append("</table>").ToString();
        }

        /// <summary>
        /// An HTML page with the table; a picture, if given, is embedded above it.
        /// </summary>
        internal static void WriteHtml(string fileName, List<string[]> rows, Image picture)
        {
            string image = picture == null ? string.Empty : "<img src=\"data:image/png;base64," + Convert.ToBase64String(ToBytes(picture, ImageFormat.Png)) + "\"/><br/>";
            File.WriteAllText(fileName, "<html><head><meta charset=\"utf-8\"/></head><body>" + image + ToHtmlTable(rows) + "</body></html>", Encoding.UTF8);
        }

        /// <summary>
        /// A web archive: the HTML page and the picture it shows as two parts of one file.
        /// </summary>
        internal static void WriteMht(string fileName, List<string[]> rows, Image picture)
        {
            const string boundary = "----=_NextPart_Export";
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("MIME-Version: 1.0");
            sb.AppendLine("Content-Type: multipart/related; boundary=\"" + boundary + "\"; type=\"text/html\"");
            sb.AppendLine();
            sb.AppendLine("--" + boundary);
            sb.AppendLine("Content-Type: text/html; charset=\"utf-8\"");
            sb.AppendLine("Content-Location: file:///export.htm");
            sb.AppendLine();
            sb.AppendLine("<html><body><img src=\"chart.png\"/><br/>" + ToHtmlTable(rows) + "</body></html>");
            sb.AppendLine("--" + boundary);
            sb.AppendLine("Content-Type: image/png");
            sb.AppendLine("Content-Transfer-Encoding: base64");
            sb.AppendLine("Content-Location: file:///chart.png");
            sb.AppendLine();
            sb.AppendLine(Convert.ToBase64String(ToBytes(picture, ImageFormat.Png), Base64FormattingOptions.InsertLineBreaks));
            sb.AppendLine("--" + boundary + "--");
            File.WriteAllText(fileName, sb.ToString(), Encoding.UTF8);
        }

        internal static void WriteRtf(string fileName, List<string[]> rows)
        {
            StringBuilder sb = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\fs18 ");
            foreach (string[] row in rows)
            {
                sb.Append(@"\trowd");
                for (int i = 1; i <= row.Length; i++)
                {
                    sb.Append(@"\cellx" + (i * 1800));
                }
                foreach (string cell in row)
                {
                    sb.Append(@"\intbl " + Rtf(cell) + @"\cell ");
                }
                sb.AppendLine(@"\row");
            }
            File.WriteAllText(fileName, sb.Append("}").ToString(), Encoding.ASCII);
        }

        private static string Rtf(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text ?? string.Empty)
            {
                if (c == '\\' || c == '{' || c == '}')
                {
                    sb.Append('\\').Append(c);
                }
                else if (c > 127)
                {
                    sb.Append(@"\u" + (int)c + "?");
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// A PDF of A4 pages listing the table's rows in columns of equal width.
        /// </summary>
        internal static void WritePdf(string fileName, List<string[]> rows)
        {
            int columns = Math.Max(rows.Count == 0 ? 1 : rows.Max(r => r.Length), 1);
            int charsPerColumn = Math.Max(100 / columns, 4);
            // In this stub each row becomes one line of Courier text with all cells cut to one
            // width, whereas DevExpress's PDF export draws the grid with its own column widths and
            // styles.
            List<string> lines = rows.Select(r => string.Concat(r.Select(c => Fit(c, charsPerColumn)))).ToList();
            PdfWriter pdf = new PdfWriter();
            for (int start = 0; start < Math.Max(lines.Count, 1); start += 70)
            {
                pdf.AddTextPage(lines.Skip(start).Take(70).ToList());
            }
            pdf.Save(fileName);
        }

        internal static void WritePdf(string fileName, Image picture)
        {
            PdfWriter pdf = new PdfWriter();
            pdf.AddImagePage(picture);
            pdf.Save(fileName);
        }

        private static string Fit(string text, int width)
        {
            text = (text ?? string.Empty).Replace('\r', ' ').Replace('\n', ' ');
            return text.Length >= width ? text.Substring(0, width - 1) + " " : text.PadRight(width);
        }

        internal static byte[] ToBytes(Image picture, ImageFormat format)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                picture.Save(stream, format);
                return stream.ToArray();
            }
        }
    }

    /// <summary>
    /// Writes the objects of a minimal PDF: a page tree of A4 pages with Courier text or one JPEG
    /// picture each.
    /// </summary>
    internal class PdfWriter
    {
        private const int PageWidth = 595;
        private const int PageHeight = 842;
        private readonly List<byte[]> _Objects = new List<byte[]>();
        private readonly List<int> _Pages = new List<int>();
        private static readonly Encoding Latin = Encoding.GetEncoding(1252);

        private int AddObject(string text)
        {
            return AddObject(Latin.GetBytes(text));
        }

        private int AddObject(byte[] content)
        {
            _Objects.Add(content);
            return _Objects.Count + 2;
        }

        private int AddStream(string dictionary, byte[] data)
        {
            byte[] head = Latin.GetBytes("<< " + dictionary + " /Length " + data.Length + " >>\nstream\n");
            byte[] tail = Latin.GetBytes("\nendstream");
            return AddObject(head.Concat(data).Concat(tail).ToArray());
        }

        internal void AddTextPage(List<string> lines)
        {
            StringBuilder content = new StringBuilder("BT /F1 7 Tf 9 TL 30 810 Td\n");
            foreach (string line in lines)
            {
                content.Append("(" + line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj T*\n");
            }
            content.Append("ET");
            int stream = AddStream(string.Empty, Latin.GetBytes(content.ToString()));
            _Pages.Add(AddObject("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + PageWidth + " " + PageHeight + "] /Resources << /Font << /F1 1 0 R >> >> /Contents " + stream + " 0 R >>"));
        }

        internal void AddImagePage(Image picture)
        {
            byte[] jpeg = TableExport.ToBytes(picture, ImageFormat.Jpeg);
            int image = AddStream("/Type /XObject /Subtype /Image /Width " + picture.Width + " /Height " + picture.Height + " /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode", jpeg);
            double scale = Math.Min((PageWidth - 60.0) / picture.Width, (PageHeight - 60.0) / picture.Height);
            int width = (int)(picture.Width * scale);
            int height = (int)(picture.Height * scale);
            string draw = string.Format("q {0} 0 0 {1} 30 {2} cm /Im1 Do Q", width, height, PageHeight - 30 - height);
            int stream = AddStream(string.Empty, Latin.GetBytes(draw));
            _Pages.Add(AddObject("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + PageWidth + " " + PageHeight + "] /Resources << /XObject << /Im1 " + image + " 0 R >> >> /Contents " + stream + " 0 R >>"));
        }

        /// <summary>
        /// Object 1 is the font, 2 the page tree, then the pages' objects, then the catalog.
        /// </summary>
        internal void Save(string fileName)
        {
            List<byte[]> objects = new List<byte[]>
            {
                Latin.GetBytes("<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>"),
                Latin.GetBytes("<< /Type /Pages /Kids [" + string.Join(" ", _Pages.Select(p => p + " 0 R")) + "] /Count " + _Pages.Count + " >>")
            };
            objects.AddRange(_Objects);
            objects.Add(Latin.GetBytes("<< /Type /Catalog /Pages 2 0 R >>"));
            using (MemoryStream output = new MemoryStream())
            {
                Action<string> write = s => { byte[] b = Latin.GetBytes(s); output.Write(b, 0, b.Length); };
                write("%PDF-1.4\n");
                List<long> offsets = new List<long>();
                for (int i = 0; i < objects.Count; i++)
                {
                    offsets.Add(output.Position);
                    write((i + 1) + " 0 obj\n");
                    output.Write(objects[i], 0, objects[i].Length);
                    write("\nendobj\n");
                }
                long xref = output.Position;
                write("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
                foreach (long offset in offsets)
                {
                    write(offset.ToString("D10") + " 00000 n \n");
                }
                write("trailer\n<< /Size " + (objects.Count + 1) + " /Root " + objects.Count + " 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
                File.WriteAllBytes(fileName, output.ToArray());
            }
        }
    }
}
