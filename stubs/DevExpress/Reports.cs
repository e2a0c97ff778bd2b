// Stand-in for DevExpress XtraReports: a report that lists its data source's simple properties, previewed, and exported to HTML or a one-font PDF.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.XtraReports.UI
{
    public class XtraReport
    {
        List<string> _lines = new List<string>();
        public string Name { get; set; }
        public object DataSource { get; set; }
        public bool RequestParameters { get; set; } = true;

        /// <summary>
        /// CreateDocument only lists Name and each record's public non-indexed value-type and
        /// string properties, unlike XtraReports, which lays out report bands and controls.
        /// </summary>
        public void CreateDocument()
        {
            _lines = new List<string>();
            if (!string.IsNullOrEmpty(Name)) _lines.Add(Name);
            foreach (var row in DataSource as IEnumerable ?? new[] { DataSource })
            {
                if (row == null) continue;
                foreach (var p in row.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0 && (p.PropertyType.IsPrimitive || p.PropertyType.IsValueType || p.PropertyType == typeof(string))))
                    _lines.Add(p.Name + ": " + p.GetValue(row));
                _lines.Add("");
            }
        }

        public void ShowPreviewDialog() =>
            new Window { Title = Name, Width = 600, Height = 700, Content = new ScrollViewer { Content = new TextBlock { Text = string.Join("\n", _lines), Margin = new Thickness(10) } } }.ShowDialog();

        public void ExportToHtml(string path) =>
            File.WriteAllText(path, "<html><body><pre>" + WebUtility.HtmlEncode(string.Join("\n", _lines)) + "</pre></body></html>", Encoding.UTF8);

        /// <summary>
        /// PDF export writes a single Helvetica page of at most the first 60 lines.
        /// </summary>
        public void ExportToPdf(string path)
        {
            string Esc(string s) => s.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
            var text = new StringBuilder("BT /F1 10 Tf 40 800 Td 12 TL\n");
            foreach (var l in _lines.Take(60)) text.Append("(" + Esc(l) + ") '\n");
            text.Append("ET");
            var objs = new[] { "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                "<< /Length " + Encoding.GetEncoding(1252).GetByteCount(text.ToString()) + " >>\nstream\n" + text + "\nendstream" };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            var enc = Encoding.GetEncoding(1252);
            for (int i = 0; i < objs.Length; i++) { offsets.Add(enc.GetByteCount(pdf.ToString())); pdf.Append((i + 1) + " 0 obj\n" + objs[i] + "\nendobj\n"); }
            int xref = enc.GetByteCount(pdf.ToString());
            pdf.Append("xref\n0 " + (objs.Length + 1) + "\n0000000000 65535 f \n");
            foreach (var o in offsets) pdf.Append(o.ToString("D10") + " 00000 n \n");
            pdf.Append("trailer\n<< /Size " + (objs.Length + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            File.WriteAllBytes(path, enc.GetBytes(pdf.ToString()));
        }
    }
}
