// Stand-in for the sharpPDF library: a small working replacement that writes real PDF files
// (pages, embedded JPEG images, table text in the standard PDF fonts). Only the members the project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using sharpPDF.Enumerators;
using static System.FormattableString;

namespace sharpPDF.Enumerators
{
    public enum predefinedColor { White, LightGray }
    public enum predefinedFont { Times, TimesRomanBold }
    public enum predefinedAlignment { Center }
}

namespace sharpPDF
{
    public class pdfColor
    {
        private readonly double r, g, b;

        public pdfColor(predefinedColor color)
        {
            r = g = b = color == predefinedColor.White ? 1.0 : 211 / 255.0;
        }

        /// <summary>Colour from a "rrggbb" hex string.</summary>
        public pdfColor(string hex)
        {
            r = Convert.ToInt32(hex.Substring(0, 2), 16) / 255.0;
            g = Convert.ToInt32(hex.Substring(2, 2), 16) / 255.0;
            b = Convert.ToInt32(hex.Substring(4, 2), 16) / 255.0;
        }

        /// <summary>The colour as a content-stream operator, e.g. "1 0.5 0 rg".</summary>
        internal string Op(string op) => Invariant($"{r:0.###} {g:0.###} {b:0.###} {op}\n");
    }

    public class pdfTableColumn
    {
        internal readonly string text;
        internal readonly int width;

        // Center is the only alignment the project uses, so every column is centred.
        public pdfTableColumn(string text, predefinedAlignment alignment, int width)
        {
            this.text = text;
            this.width = width;
        }
    }

    public class pdfTableHeader
    {
        internal readonly List<pdfTableColumn> columns = new List<pdfTableColumn>();

        public void addColumn(pdfTableColumn column) => columns.Add(column);
    }

    public class pdfTableRowStyle
    {
        internal readonly predefinedFont font;
        internal readonly int fontSize;
        internal readonly pdfColor fontColor, bgColor;

        public pdfTableRowStyle(predefinedFont font, int fontSize, pdfColor fontColor, pdfColor bgColor)
        {
            this.font = font;
            this.fontSize = fontSize;
            this.fontColor = fontColor;
            this.bgColor = bgColor;
        }
    }

    /// <summary>A table; only its header row is drawn (the project adds no body rows).</summary>
    public class pdfTable
    {
        public pdfTableHeader tableHeader = new pdfTableHeader();
        public pdfTableRowStyle tableHeaderStyle, rowStyle, alternateRowStyle;
        public int borderSize;
        public pdfColor borderColor;
        public int cellpadding;
    }

    public class pdfPage
    {
        public readonly int width, height;
        internal readonly StringBuilder content = new StringBuilder();
        internal readonly List<(string dict, byte[] data)> images = new List<(string, byte[])>();

        internal pdfPage(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Loads a JPEG from a FILE:// URL and draws it at its pixel size with its
        /// bottom-left corner at (x, y). All work happens on the first MoveNext.</summary>
        public IEnumerator newAddImage(string url, int x, int y)
        {
            const string scheme = "file://";
            string path = url.StartsWith(scheme, StringComparison.OrdinalIgnoreCase) ? url.Substring(scheme.Length) : url;
            byte[] jpeg = File.ReadAllBytes(path);
            ReadJpegSize(jpeg, out int w, out int h, out int components);
            string colorSpace = components == 1 ? "/DeviceGray" : components == 4 ? "/DeviceCMYK" : "/DeviceRGB";
            images.Add((Invariant($"/Type /XObject /Subtype /Image /Width {w} /Height {h} /ColorSpace {colorSpace} /BitsPerComponent 8 /Filter /DCTDecode"), jpeg));
            content.Append(Invariant($"q {w} 0 0 {h} {x} {y} cm /Im{images.Count} Do Q\n"));
            yield break;
        }

        /// <summary>Draws the table's header row with its top-left corner at (x, y).</summary>
        public void addTable(pdfTable table, int x, int y)
        {
            pdfTableRowStyle style = table.tableHeaderStyle;
            int rowHeight = style.fontSize + 2 * table.cellpadding;
            int bottom = y - rowHeight;
            int totalWidth = table.tableHeader.columns.Sum(c => c.width);
            content.Append(style.bgColor.Op("rg")).Append(Invariant($"{x} {bottom} {totalWidth} {rowHeight} re f\n"));
            if (table.borderSize > 0)
                content.Append(table.borderColor.Op("RG")).Append(Invariant($"{table.borderSize} w\n"));

            int left = x;
            foreach (pdfTableColumn column in table.tableHeader.columns)
            {
                if (table.borderSize > 0)
                    content.Append(Invariant($"{left} {bottom} {column.width} {rowHeight} re S\n"));
                double textX = left + (column.width - 0.5 * style.fontSize * column.text.Length) / 2;
                double textY = y - table.cellpadding - 0.8 * style.fontSize;
                content.Append(Invariant($"BT /F{(int)style.font + 1} {style.fontSize} Tf ")).Append(style.fontColor.Op("rg"))
                       .Append(Invariant($"{textX:0.##} {textY:0.##} Td ({pdfDocument.Escape(column.text)}) Tj ET\n"));
                left += column.width;
            }
        }

        /// <summary>Reads width, height and component count from the JPEG's SOF marker.</summary>
        private static void ReadJpegSize(byte[] d, out int width, out int height, out int components)
        {
            int i = 2; // skip SOI
            while (i + 9 < d.Length)
            {
                if (d[i] != 0xFF) { i++; continue; }
                byte marker = d[i + 1];
                if (marker == 0xFF) { i++; continue; }                       // fill byte
                if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD8)) { i += 2; continue; } // no length
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = (d[i + 5] << 8) | d[i + 6];
                    width = (d[i + 7] << 8) | d[i + 8];
                    components = d[i + 9];
                    return;
                }
                i += 2 + ((d[i + 2] << 8) | d[i + 3]);
            }
            throw new InvalidDataException("No SOF marker found in JPEG data");
        }
    }

    public class pdfDocument
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");
        private static readonly string[] FontNames = { "Times-Roman", "Times-Bold" }; // by predefinedFont
        private readonly string title, author;
        private readonly List<pdfPage> pages = new List<pdfPage>();

        public pdfDocument(string title, string author, bool flag) // flag: unused
        {
            this.title = title;
            this.author = author;
        }

        public pdfPage addPage(int width, int height)
        {
            var page = new pdfPage(width, height);
            pages.Add(page);
            return page;
        }

        internal static string Escape(string s) => s.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");

        /// <summary>Writes the document as a PDF 1.4 file.</summary>
        public void createPDF(string fileName)
        {
            var pdf = new MemoryStream();
            var offsets = new List<long>(); // offsets[n - 1] is the byte offset of object n

            void Write(string s) { byte[] b = Latin1.GetBytes(s); pdf.Write(b, 0, b.Length); }
            void Obj(string dict, byte[] stream = null)
            {
                offsets.Add(pdf.Position);
                Write(Invariant($"{offsets.Count} 0 obj\n<< {dict}"));
                if (stream == null) { Write(" >>\nendobj\n"); return; }
                Write(Invariant($" /Length {stream.Length} >>\nstream\n"));
                pdf.Write(stream, 0, stream.Length);
                Write("\nendstream\nendobj\n");
            }

            // Objects 1-5 are fixed; each page then takes a page object, a content stream and its images.
            const int firstPage = 6;
            var pageNumbers = new List<int>();
            int next = firstPage;
            foreach (pdfPage page in pages) { pageNumbers.Add(next); next += 2 + page.images.Count; }

            Write("%PDF-1.4\n%\u00E2\u00E3\u00CF\u00D3\n");
            Obj("/Type /Catalog /Pages 2 0 R");
            Obj(Invariant($"/Type /Pages /Kids [{string.Join(" ", pageNumbers.Select(n => n + " 0 R"))}] /Count {pages.Count}"));
            Obj($"/Title ({Escape(title)}) /Author ({Escape(author)}) /Producer (sharpPDF stand-in)");
            foreach (string font in FontNames)
                Obj($"/Type /Font /Subtype /Type1 /BaseFont /{font} /Encoding /WinAnsiEncoding");
            for (int p = 0; p < pages.Count; p++)
            {
                pdfPage page = pages[p];
                int n = pageNumbers[p];
                string xobjects = string.Concat(page.images.Select((img, k) => Invariant($"/Im{k + 1} {n + 2 + k} 0 R ")));
                Obj(Invariant($"/Type /Page /Parent 2 0 R /MediaBox [0 0 {page.width} {page.height}] /Contents {n + 1} 0 R ") +
                    $"/Resources << /Font << /F1 4 0 R /F2 5 0 R >> /XObject << {xobjects}>> >>");
                Obj("", Latin1.GetBytes(page.content.ToString()));
                foreach (var image in page.images)
                    Obj(image.dict, image.data);
            }

            long xref = pdf.Position;
            Write(Invariant($"xref\n0 {offsets.Count + 1}\n0000000000 65535 f \n"));
            foreach (long offset in offsets)
                Write(Invariant($"{offset:D10} 00000 n \n"));
            Write(Invariant($"trailer\n<< /Size {offsets.Count + 1} /Root 1 0 R /Info 3 0 R >>\nstartxref\n{xref}\n%%EOF\n"));

            using (var file = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                pdf.WriteTo(file);
        }
    }
}
