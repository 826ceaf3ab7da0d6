using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using App.Rendering;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf.Security;
using PdfSharp.UniversalAccessibility;

namespace TorreZo
{
    /// <summary>
    /// One PDF file being written: TorreZoImaging's SaveAsPDF/SaveAsPDFOCR and its Pdf* members go
    /// through it. PDFsharp writes the PDF syntax, fonts, images and encryption. Coordinates and
    /// sizes are points from the page's top-left corner, y downwards; angles are degrees,
    /// counterclockwise.
    /// </summary>
    public class PdfDocument
    {
        public enum pdfPathOptions
        {
            Stroked,
            Filled,
            FilledAndStroked
        }

        private PdfSharp.Pdf.PdfDocument writer;
        private string filePath;
        private FileStream output;
        private PdfSharp.Pdf.PdfDictionary metadata;
        private PdfSharp.Pdf.PdfPage page;
        private XGraphics graphics;
        private readonly List<XImage> images = new List<XImage>();
        private readonly List<float> imageResolutions = new List<float>();
        private readonly List<KeyValuePair<string, XFontStyleEx>> fonts = new List<KeyValuePair<string, XFontStyleEx>>();
        private Color strokeColor = Color.Black;
        private Color fillColor = Color.Black;
        private float lineWidth = 1f;
        private double[] dash;
        private int lineCap;
        private int lineJoin;
        private int textMode;
        private XPoint current;
        private float pageWidth = 595f;
        private float pageHeight = 842f;

        /// <summary>Orientation of the pages that BeginPage starts.</summary>
        public PdfPageOrientation PageOrientation;

        /// <summary>JPEG quality (0-100) of the colour images that AddImage adds.</summary>
        public int JpegQuality = 75;

        /// <summary>Space in points added after each character of the text drawn from now on (Tc).</summary>
        public float CharSpacing;

        /// <summary>Space in points added to each space of the text drawn from now on (Tw).</summary>
        public float WordSpacing;

        /// <summary>Width of the text drawn from now on, in percent of its normal width (Tz).</summary>
        public float HorizontalScaling = 100f;

        /// <summary>Margin in points: the drawing origin of the pages started from now on.</summary>
        public float PageMargin;

        static PdfDocument()
        {
            if (GlobalFontSettings.FontResolver == null && GlobalFontSettings.FallbackFontResolver == null)
            {
                GlobalFontSettings.UseWindowsFontsUnderWindows = true;
                GlobalFontSettings.FallbackFontResolver = new SystemFonts();
            }
        }

        /// <summary>Number of the current page, 0 before BeginPage.</summary>
        public int CurrentPage
        {
            get { return this.writer == null ? 0 : this.writer.PageCount; }
        }

        /// <summary>Height of the current page, and of the pages started after it.</summary>
        public float PageHeight
        {
            get { return this.pageHeight; }
            set
            {
                this.pageHeight = value;
                if (this.page != null)
                    this.page.Height = XUnit.FromPoint(value);
            }
        }

        /// <summary>Width of the current page, and of the pages started after it.</summary>
        public float PageWidth
        {
            get { return this.pageWidth; }
            set
            {
                this.pageWidth = value;
                if (this.page != null)
                    this.page.Width = XUnit.FromPoint(value);
            }
        }

        /// <summary>
        /// Opens a new document over filePath with its information entries, PDF/A, encryption,
        /// rights and passwords. The file is created here and written by EndDocument.
        /// </summary>
        public TorreZoStatus BeginDocument(string filePath, string title, string author, string subject, string keywords, string creator, bool pdfA, PdfEncryption encryption, PdfRight rights, string ownerPassword, string userPassword)
        {
            try
            {
                this.output = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite);
            }
            catch (Exception)
            {
                return TorreZoStatus.CanNotCreateFile;
            }
            this.filePath = filePath;
            this.writer = new PdfSharp.Pdf.PdfDocument();
            this.writer.Info.Title = title;
            this.writer.Info.Author = author;
            this.writer.Info.Subject = subject;
            this.writer.Info.Keywords = keywords;
            this.writer.Info.Creator = creator;
            if (pdfA)
                this.writer.SetPdfA();
            if (encryption != PdfEncryption.PdfEncryptionNone)
            {
                PdfSecuritySettings security = this.writer.SecuritySettings;
                security.OwnerPassword = ownerPassword;
                security.UserPassword = userPassword;
                // Undefined leaves every right granted; otherwise each right is its flag. PDFsharp
                // has no setting for extraction for accessibility (CanCopyAccess).
                if (rights != PdfRight.PdfRightUndefined)
                {
                    security.PermitPrint = (rights & PdfRight.PdfRightCanPrint) != 0;
                    security.PermitExtractContent = (rights & PdfRight.PdfRightCanCopy) != 0;
                    security.PermitAnnotations = (rights & PdfRight.PdfRightCanAddNotes) != 0;
                    security.PermitFormsFill = (rights & PdfRight.PdfRightCanFillFields) != 0;
                    security.PermitAssembleDocument = (rights & PdfRight.PdfRightCanAssemble) != 0;
                    security.PermitFullQualityPrint = (rights & PdfRight.PdfRightCanPrintFull) != 0;
                    security.PermitModifyDocument = (rights & PdfRight.PdfRightCanModify) != 0;
                }
                switch (encryption)
                {
                    case PdfEncryption.PdfEncryption40BitsRC4:
                        this.writer.SecurityHandler.SetEncryptionToV1();
                        break;
                    case PdfEncryption.PdfEncryption128BitsRC4:
                        this.writer.SecurityHandler.SetEncryptionToV2With128Bits();
                        break;
                    case PdfEncryption.PdfEncryption256BitsAES:
                        this.writer.SecurityHandler.SetEncryptionToV5();
                        break;
                    default:
                        this.writer.SecurityHandler.SetEncryptionToV4UsingAES();
                        break;
                }
            }
            return TorreZoStatus.OK;
        }

        /// <summary>Adds a TrueType font; returns its number (from 1), or 0 when none is found.</summary>
        public int AddFont(string fontName, bool bold, bool italic)
        {
            XFontStyleEx style = (bold ? XFontStyleEx.Bold : XFontStyleEx.Regular) | (italic ? XFontStyleEx.Italic : XFontStyleEx.Regular);
            try
            {
                new XFont(fontName, 10, style);
            }
            catch (InvalidOperationException)
            {
                return 0;
            }
            this.fonts.Add(new KeyValuePair<string, XFontStyleEx>(fontName, style));
            return this.fonts.Count;
        }

        private XFont Font(int fontNo, float size)
        {
            if (fontNo < 1 || fontNo > this.fonts.Count)
                return null;
            return new XFont(this.fonts[fontNo - 1].Key, size, this.fonts[fontNo - 1].Value);
        }

        /// <summary>Width in points of text in font fontNo at fontSize.</summary>
        public float GetTextWidth(string text, int fontNo, float fontSize)
        {
            XFont font = this.Font(fontNo, fontSize);
            if (font == null)
                return 0f;
            XGraphics measure = XGraphics.CreateMeasureContext(new XSize(1, 1), XGraphicsUnit.Point, XPageDirection.Downwards, null);
            return (float)measure.MeasureString(text, font).Width;
        }

        /// <summary>Starts a new page, of the size PageWidth x PageHeight turned to PageOrientation.</summary>
        public void BeginPage()
        {
            this.EndPage();
            this.page = this.writer.AddPage();
            float width = this.pageWidth;
            float height = this.pageHeight;
            if ((this.PageOrientation == PdfPageOrientation.PdfPageOrientationLandscape) != (width > height))
            {
                width = this.pageHeight;
                height = this.pageWidth;
            }
            this.page.Width = XUnit.FromPoint(width);
            this.page.Height = XUnit.FromPoint(height);
        }

        private void EndPage()
        {
            if (this.graphics != null)
                this.graphics.Dispose();
            this.graphics = null;
        }

        // The page's drawing surface, made at the first drawing so that it has the page's final size.
        private XGraphics Surface()
        {
            if (this.graphics == null && this.page != null)
            {
                this.graphics = XGraphics.FromPdfPage(this.page);
                if (this.PageMargin != 0f)
                    this.graphics.TranslateTransform(this.PageMargin, this.PageMargin);
            }
            return this.graphics;
        }

        /// <summary>Ends the document and writes its file. A document without pages leaves no file.</summary>
        public void EndDocument()
        {
            if (this.writer == null)
                return;
            this.EndPage();
            if (this.writer.PageCount > 0)
            {
                this.writer.Save(this.output, this.metadata == null);
                if (this.metadata != null)
                    this.AppendMetadata();
            }
            else
            {
                this.output.Close();
                File.Delete(this.filePath);
            }
            this.writer = null;
            this.page = null;
            this.metadata = null;
        }

        /// <summary>Sets the document's XMP metadata stream; false without an open document.</summary>
        public bool SetMetadata(string xmp)
        {
            if (this.writer == null || xmp == null)
                return false;
            PdfSharp.Pdf.PdfDictionary metadata = new PdfSharp.Pdf.PdfDictionary(this.writer);
            metadata.Elements["/Type"] = new PdfSharp.Pdf.PdfName("/Metadata");
            metadata.Elements["/Subtype"] = new PdfSharp.Pdf.PdfName("/XML");
            metadata.CreateStream(System.Text.Encoding.UTF8.GetBytes(xmp));
            this.writer.Internals.AddObject(metadata);
            this.writer.Internals.Catalog.Elements["/Metadata"] = metadata.Reference;
            this.metadata = metadata;
            return true;
        }

        // PDFsharp saves an XMP of its own as the catalog's /Metadata. An incremental update after it
        // points the catalog back at the caller's packet (saved with the rest): the catalog again, its
        // cross-reference section, and PDFsharp's trailer with /Prev.
        private void AppendMetadata()
        {
            byte[] tail = new byte[Math.Min(this.output.Length, 1024)];
            this.output.Position = this.output.Length - tail.Length;
            this.output.Read(tail, 0, tail.Length);
            string text = System.Text.Encoding.ASCII.GetString(tail);
            string trailer = text.Substring(text.LastIndexOf("trailer") + 7).Trim();
            string previous = text.Substring(text.LastIndexOf("startxref") + 9).Trim().Split('\n')[0];
            PdfSharp.Pdf.Advanced.PdfCatalog catalog = this.writer.Internals.Catalog;
            catalog.Elements["/Metadata"] = this.metadata.Reference;
            long catalogAt = this.output.Position;
            this.writer.Internals.WriteObject(this.output, catalog);
            string update = string.Format("xref\n{0} 1\n{1:D10} {2:D5} n \ntrailer\n{3}/Prev {4}>>\nstartxref\n{5}\n%%EOF\n", PdfSharp.Pdf.Advanced.PdfInternals.GetObjectNumber(catalog), catalogAt,
                PdfSharp.Pdf.Advanced.PdfInternals.GenerationNumber(catalog), trailer.Substring(0, trailer.IndexOf(">>")), previous, this.output.Position);
            this.output.Write(System.Text.Encoding.ASCII.GetBytes(update), 0, update.Length);
            this.output.Close();
        }

        /// <summary>Text rendering mode of the text drawn from now on (PdfTextMode; 3 is invisible).</summary>
        public void SetTextMode(int mode)
        {
            this.textMode = mode;
        }

        /// <summary>Stroke colour.</summary>
        public void SetStrokeColor(Color color)
        {
            this.strokeColor = color;
        }

        /// <summary>Fill colour, also that of text.</summary>
        public void SetFillColor(Color color)
        {
            this.fillColor = color;
        }

        /// <summary>Line width.</summary>
        public void SetLineWidth(float width)
        {
            this.lineWidth = width;
        }

        /// <summary>Dash pattern: on and off lengths; a zero length draws solid lines.</summary>
        public void SetDash(float on, float off)
        {
            this.dash = on > 0f && off > 0f ? new double[] { on, off } : null;
        }

        /// <summary>Line cap (PdfLineCapStyle).</summary>
        public void SetLineCap(int cap)
        {
            this.lineCap = cap;
        }

        /// <summary>Line join (PdfLineJoinStyle).</summary>
        public void SetLineJoin(int join)
        {
            this.lineJoin = join;
        }

        private static XColor ToXColor(Color color)
        {
            return XColor.FromArgb(color.A, color.R, color.G, color.B);
        }

        private XPen Pen()
        {
            XPen pen = new XPen(ToXColor(this.strokeColor), this.lineWidth);
            pen.LineCap = (XLineCap)this.lineCap;
            pen.LineJoin = (XLineJoin)this.lineJoin;
            if (this.dash != null && this.lineWidth > 0f)
                // PDFsharp counts dashes in line widths.
                pen.DashPattern = new double[] { this.dash[0] / this.lineWidth, this.dash[1] / this.lineWidth };
            return pen;
        }

        // A PDF/A document is tagged: what is drawn goes in its structure (null otherwise).
        private StructureBuilder Structure()
        {
            return this.writer.IsPdfA ? UAManager.ForDocument(this.writer).StructureBuilder : null;
        }

        // Paints path as options say, turned by angle about (x, y).
        private void Paint(XGraphicsPath path, pdfPathOptions options, float angle = 0f, double x = 0, double y = 0)
        {
            XGraphics g = this.Surface();
            if (g == null)
                return;
            XGraphicsState state = g.Save();
            if (angle != 0f)
                g.RotateAtTransform(-angle, new XPoint(x, y));
            XPen pen = options == pdfPathOptions.Filled ? null : this.Pen();
            XBrush brush = options == pdfPathOptions.Stroked ? null : new XSolidBrush(ToXColor(this.fillColor));
            StructureBuilder structure = this.Structure();
            structure?.BeginArtifact();
            g.DrawPath(pen, brush, path);
            structure?.End();
            g.Restore(state);
        }

        /// <summary>Moves the current point to (x, y).</summary>
        public void MoveTo(float x, float y)
        {
            this.current = new XPoint(x, y);
        }

        /// <summary>Draws a line from the current point to (x, y), which becomes the current point.</summary>
        public void LineTo(float x, float y, pdfPathOptions options)
        {
            XGraphicsPath path = new XGraphicsPath();
            path.AddLine(this.current, new XPoint(x, y));
            this.Paint(path, options);
            this.current = new XPoint(x, y);
        }

        /// <summary>
        /// Draws a Bézier curve from the current point with control points (x1, y1) and (x2, y2)
        /// to (x3, y3), which becomes the current point.
        /// </summary>
        public void CurveTo(float x1, float y1, float x2, float y2, float x3, float y3, pdfPathOptions options)
        {
            XGraphicsPath path = new XGraphicsPath();
            path.AddBezier(this.current, new XPoint(x1, y1), new XPoint(x2, y2), new XPoint(x3, y3));
            this.Paint(path, options);
            this.current = new XPoint(x3, y3);
        }

        /// <summary>Draws a rectangle from (x, y), turned by angle about that corner.</summary>
        public void DrawRectangle(ref float x, ref float y, ref float width, ref float height, ref pdfPathOptions options, ref float angle)
        {
            XGraphicsPath path = new XGraphicsPath();
            path.AddRectangle(x, y, width, height);
            this.Paint(path, options, angle, x, y);
        }

        /// <summary>Draws a circle of radius r centred on (x, y).</summary>
        public void DrawCircle(float x, float y, float r, pdfPathOptions options)
        {
            XGraphicsPath path = new XGraphicsPath();
            path.AddEllipse(x - r, y - r, 2 * r, 2 * r);
            this.Paint(path, options);
        }

        /// <summary>
        /// Draws an arc of the ellipse centred on (x, y) with radii r and r * ratio, from
        /// startAngle to endAngle, counterclockwise when direction is 1 and clockwise otherwise;
        /// a pie joins its ends to the centre. The ellipse is turned by rotation.
        /// </summary>
        public void DrawArc(float x, float y, float r, float startAngle, float endAngle, float ratio, bool pie, float rotation, int direction, pdfPathOptions options)
        {
            float sweep = endAngle - startAngle;
            if (direction == 1 && sweep < 0f)
                sweep += 360f;
            else if (direction != 1 && sweep > 0f)
                sweep -= 360f;
            XRect bounds = new XRect(x - r, y - r * ratio, 2 * r, 2 * r * ratio);
            XGraphicsPath path = new XGraphicsPath();
            // A pie starts at the centre, and the arc joins it by a line (PDFsharp's AddPie writes no path).
            if (pie)
                path.AddLine(x, y, x, y);
            path.AddArc(bounds, -startAngle, -sweep);
            if (pie)
                path.CloseFigure();
            this.Paint(path, options, rotation, x, y);
        }

        /// <summary>
        /// Draws text in font fontNo with its baseline at y, starting, centred or ending at x as
        /// align says, turned by rotation about (x, y), in the fill colour and the text mode.
        /// </summary>
        public void DrawText(float x, float y, string text, int fontNo, float fontSize, TextAlign align, float rotation)
        {
            XFont font = this.Font(fontNo, fontSize);
            XGraphics g = this.Surface();
            if (font == null || g == null)
                return;
            XStringFormat format = align == TextAlign.TextAlignCenter ? XStringFormats.BaseLineCenter : align == TextAlign.TextAlignRight ? XStringFormats.BaseLineRight : XStringFormats.BaseLineLeft;
            XGraphicsState state = g.Save();
            if (rotation != 0f)
                g.RotateAtTransform(-rotation, new XPoint(x, y));
            StructureBuilder structure = this.Structure();
            structure?.BeginElement(PdfBlockLevelElementTag.Paragraph);
            // PDFsharp has no text mode of its own: the Tr operator goes straight into the page.
            g.Internals.ContentStringBuilder.Append(this.textMode).Append(" Tr\n");
            g.Internals.ContentStringBuilder.Append(FormattableString.Invariant($"{this.CharSpacing} Tc {this.WordSpacing} Tw {this.HorizontalScaling} Tz\n"));
            g.DrawString(text, font, new XSolidBrush(ToXColor(this.fillColor)), x, y, format);
            structure?.End();
            g.Restore(state);
        }

        /// <summary>
        /// Adds an image: kind 2 takes source as an image id of FrameCacheModule, kind 1 as a file
        /// path. Returns the image's number (from 1), or 0 when it can't be read. Colour images
        /// are stored as JPEG at quality JpegQuality, the others losslessly.
        /// </summary>
        public int AddImage(object source, int kind)
        {
            Bitmap bitmap;
            try
            {
                bitmap = kind == 2 ? FrameCacheModule.GetEntryBitmap((int)source) : kind == 1 ? new Bitmap((string)source) : null;
            }
            catch (ArgumentException)
            {
                return 0;
            }
            if (bitmap == null)
                return 0;
            MemoryStream stream = new MemoryStream();
            if ((bitmap.PixelFormat & PixelFormat.Indexed) != 0 || System.Drawing.Image.IsAlphaPixelFormat(bitmap.PixelFormat))
            {
                bitmap.Save(stream, ImageFormat.Png);
            }
            else
            {
                EncoderParameters parameters = new EncoderParameters(1);
                parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, this.JpegQuality);
                bitmap.Save(stream, Array.Find(ImageCodecInfo.GetImageEncoders(), codec => codec.FormatID == ImageFormat.Jpeg.Guid), parameters);
            }
            stream.Position = 0;
            this.images.Add(XImage.FromStream(stream));
            this.imageResolutions.Add(bitmap.HorizontalResolution);
            if (kind == 1)
                bitmap.Dispose();
            return this.images.Count;
        }

        /// <summary>Draws image imageNo stretched over the rectangle (x, y, width, height).</summary>
        public void DrawImage(ref int imageNo, float x, float y, float width, float height)
        {
            XGraphics g = this.Surface();
            if (imageNo < 1 || imageNo > this.images.Count || g == null)
                return;
            StructureBuilder structure = this.Structure();
            structure?.BeginElement(PdfIllustrationElementTag.Figure, "Image " + imageNo, new XRect(x, y, width, height));
            g.DrawImage(this.images[imageNo - 1], x, y, width, height);
            structure?.End();
        }

        /// <summary>Height of image imageNo in pixels.</summary>
        public int GetImageHeight(int imageNo)
        {
            return imageNo < 1 || imageNo > this.images.Count ? 0 : this.images[imageNo - 1].PixelHeight;
        }

        /// <summary>Width of image imageNo in pixels.</summary>
        public int GetImageWidth(int imageNo)
        {
            return imageNo < 1 || imageNo > this.images.Count ? 0 : this.images[imageNo - 1].PixelWidth;
        }

        /// <summary>Resolution of image imageNo in dots per inch.</summary>
        public double GetImageResolution(int imageNo)
        {
            return imageNo < 1 || imageNo > this.images.Count ? 0.0 : this.imageResolutions[imageNo - 1];
        }

        // Where the system has no font of the name (Linux), fontconfig's closest TrueType face.
        private sealed class SystemFonts : IFontResolver
        {
            public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
            {
                ProcessStartInfo start = new ProcessStartInfo("fc-match", "-f %{file} \"" + familyName + (bold ? ":bold" : "") + (italic ? ":italic" : "") + ":fontformat=TrueType\"");
                start.UseShellExecute = false;
                start.RedirectStandardOutput = true;
                try
                {
                    using (Process process = Process.Start(start))
                    {
                        string file = process.StandardOutput.ReadToEnd().Trim();
                        process.WaitForExit();
                        return File.Exists(file) ? new FontResolverInfo(file) : null;
                    }
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    return null;
                }
            }

            public byte[] GetFont(string faceName)
            {
                return File.ReadAllBytes(faceName);
            }
        }
    }
}
