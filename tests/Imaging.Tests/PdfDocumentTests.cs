using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using App.Rendering;
using TorreZo;
using Xunit;

namespace Imaging.Tests
{
    // PdfDocument through the calls TorreZoImaging.TemplatesTiffAndPdf.cs makes, read back with poppler's tools.
    public class PdfDocumentTests
    {
        private static string TempFile(string extension) => Path.Combine(Path.GetTempPath(), "pdfdoc-" + Guid.NewGuid().ToString("N") + extension);

        // Runs one of poppler's tools; returns what it prints, errors included.
        private static string Poppler(string tool, params string[] args)
        {
            var start = new ProcessStartInfo(tool, string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")))
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var process = Process.Start(start))
            {
                // stderr is appended, so a tool's error messages, such as a refused password,
                // reach the assertions.
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        private static string Text(string pdf) => Poppler("pdftotext", "-layout", pdf, "-");

        // The page rendered at 36 dpi (a pixel is 2 points).
        private static Bitmap Render(string pdf, int page)
        {
            string prefix = TempFile("");
            // -singlefile writes prefix.png with no page-number suffix, the name Bitmap opens
            // next.
            Poppler("pdftoppm", "-r", "36", "-f", page.ToString(), "-l", page.ToString(), "-png", "-singlefile", pdf, prefix);
            return new Bitmap(prefix + ".png");
        }

        // True when some pixel of the rectangle (in points; the whole page by default) isn't white.
        private static bool HasInk(Bitmap page, int x = 0, int y = 0, int width = 10000, int height = 10000)
        {
            // Points are halved into pixels and clamped to the page. For example, (110, 60, 30,
            // 30) scans pixels 55..69 by 30..44.
            for (int py = y / 2; py < Math.Min(page.Height, (y + height) / 2); py++)
                for (int px = x / 2; px < Math.Min(page.Width, (x + width) / 2); px++)
                    if (page.GetPixel(px, py).ToArgb() != Color.White.ToArgb())
                        return true;
            return false;
        }

        // A picture file opened into an image id; libgdiplus writes no resolution, so it reads back at 96 dpi.
        private static int ImageId(int width, int height)
        {
            string path = TempFile(".png");
            // 24-bit RGB, so pdfimages lists the embedded image as rgb.
            using (var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(bitmap)) g.Clear(Color.SteelBlue);
                bitmap.Save(path, ImageFormat.Png);
            }
            int id = 0;
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.CreateImageFromFile(ref id, path, false, false, true, null, false, true));
            return id;
        }

        private static PdfDocument Open(string path, string title = "", string author = "", string subject = "", string keywords = "", string creator = "", bool pdfA = false,
            PdfEncryption encryption = PdfEncryption.PdfEncryptionNone, PdfRight rights = PdfRight.PdfRightUndefined, string userPassword = "", string ownerPassword = "")
        {
            var pdf = new PdfDocument();
            pdf.PageOrientation = PdfPageOrientation.PdfPageOrientationPortrait;
            pdf.JpegQuality = 75;
            // BeginDocument takes the owner password before the user password, the reverse of this
            // method's parameters.
            Assert.Equal(TorreZoStatus.OK, pdf.BeginDocument(path, title, author, subject, keywords, creator, pdfA, encryption, rights, ownerPassword, userPassword));
            return pdf;
        }

        [Fact]
        public void WritesOnePageWithTheImageFillingIt()
        {
            // 192 x 96 pixels at 96 dpi: 2 x 1 inches, 144 x 72 points (WritePdfFromImage).
            int imageId = ImageId(192, 96);
            string path = TempFile(".pdf");
            // 192 / 96 * 72 = 144 and 96 / 96 * 72 = 72 points.
            float pageWidth = 192 / 96f * 72f, pageHeight = 96 / 96f * 72f;
            PdfDocument pdf = Open(path);
            Assert.True(pdf.AddImage(imageId, 2) > 0);
            pdf.BeginPage();
            // The page size is set after BeginPage, on the page just begun.
            pdf.PageHeight = pageHeight;
            pdf.PageWidth = pageWidth;
            int imageNo = 1;
            pdf.DrawImage(ref imageNo, 0f, 0f, pageWidth, pageHeight);
            Assert.Equal(192, pdf.GetImageWidth(1));
            Assert.Equal(96, pdf.GetImageHeight(1));
            Assert.Equal(96.0, pdf.GetImageResolution(1), 1);
            pdf.EndDocument();

            string info = Poppler("pdfinfo", path);
            Assert.Contains("Pages:           1", info);
            Assert.Contains("Page size:       144 x 72 pts", info);
            // pdfimages columns: page 1, image number 0, type image, 192 x 96, colour rgb.
            Assert.Matches(@"\n\s*1\s+0\s+image\s+192\s+96\s+rgb", Poppler("pdfimages", "-list", path));
            Assert.True(HasInk(Render(path, 1)));
        }

        [Fact]
        public void WritesNothingWhenTheImageCannotBeAddedAndRefusesAFileItCannotCreate()
        {
            // WritePdfFromImage's failure path: AddImage gives 0, then EndDocument still closes the document.
            string path = TempFile(".pdf");
            PdfDocument pdf = Open(path);
            // A fresh temp path names no file, so the image can't be added.
            Assert.Equal(0, pdf.AddImage(TempFile(".png"), 1));
            pdf.EndDocument();
            Assert.False(File.Exists(path));

            // The folder part is a fresh temp name that doesn't exist, so the file can't be
            // created.
            string noFolder = Path.Combine(TempFile(""), "out.pdf");
            Assert.Equal(TorreZoStatus.CanNotCreateFile, new PdfDocument().BeginDocument(noFolder, "", "", "", "", "", false, PdfEncryption.PdfEncryptionNone, PdfRight.PdfRightUndefined, "", ""));
        }

        [Fact]
        public void DrawsShapesAndTextOnNumberedPages()
        {
            string path = TempFile(".pdf");
            PdfDocument pdf = Open(path);
            int font = pdf.AddFont("DejaVu Sans", false, false);
            Assert.Equal(1, font);
            pdf.BeginPage();
            Assert.Equal(1, pdf.CurrentPage);
            // PdfDrawArc, PdfDrawFilledRectangle, PdfDrawCircle, PdfDrawCurve, PdfDrawLine, PdfDrawText in turn.
            pdf.SetStrokeColor(Color.Red);
            pdf.SetLineWidth(2f);
            pdf.DrawArc(100f, 100f, 50f, 0f, 90f, 1f, true, 0f, 1, PdfDocument.pdfPathOptions.Stroked);
            pdf.SetFillColor(Color.Blue);
            float x = 200f, y = 200f, width = 100f, height = 50f, angle = 30f;
            var options = PdfDocument.pdfPathOptions.FilledAndStroked;
            pdf.DrawRectangle(ref x, ref y, ref width, ref height, ref options, ref angle);
            pdf.DrawCircle(300f, 400f, 40f, PdfDocument.pdfPathOptions.Stroked);
            pdf.SetDash(4f, 2f);
            pdf.MoveTo(50f, 500f);
            pdf.CurveTo(50f, 500f, 150f, 450f, 250f, 550f, PdfDocument.pdfPathOptions.Stroked);
            pdf.MoveTo(50f, 600f);
            pdf.LineTo(400f, 600f, PdfDocument.pdfPathOptions.Stroked);
            pdf.SetFillColor(Color.Black);
            pdf.DrawText(72f, 700f, "Hello PDF", font, 14f, TextAlign.TextAlignLeft, 0);
            Assert.InRange(pdf.GetTextWidth("Hello PDF", font, 14f), 50f, 100f);
            // Width scales with size, to two decimal places: 28 points is twice 14.
            Assert.Equal(2 * pdf.GetTextWidth("Hello PDF", font, 14f), pdf.GetTextWidth("Hello PDF", font, 28f), 2);
            // The second page holds only invisible text (mode 3, the OCR layer of WritePdfOcrFromImage).
            pdf.BeginPage();
            Assert.Equal(2, pdf.CurrentPage);
            // Mode 3 draws glyphs that take no ink but still yield text, so pdftotext finds them
            // and page 2 renders white.
            pdf.SetTextMode(3);
            pdf.DrawText(72f, 100f, "Hidden words", font, 12f, TextAlign.TextAlignLeft, 0f);
            pdf.EndDocument();

            Assert.Contains("Pages:           2", Poppler("pdfinfo", path));
            string text = Text(path);
            Assert.Contains("Hello PDF", text);
            Assert.Contains("Hidden words", text);
            // Each shape where it was drawn, from the top-left corner, angles counterclockwise.
            Bitmap page = Render(path, 1);
            // With the origin at the top left and angles counterclockwise, the 0..90 degree arc
            // around (100, 100) bends through the upper right. The upper left stays empty.
            Assert.True(HasInk(page, 110, 60, 30, 30));
            Assert.False(HasInk(page, 60, 60, 30, 30));
            Assert.True(HasInk(page, 246, 190, 20, 14));
            // The circle's bounding box, 260..340 by 360..440, plus a small margin.
            Assert.True(HasInk(page, 255, 355, 90, 90));
            Assert.True(HasInk(page, 40, 440, 100, 60));
            // Starts at x = 70 so the check falls inside the dashed line rather than at its first
            // point.
            Assert.True(HasInk(page, 70, 590, 330, 20));
            // No shape reaches this corner.
            Assert.False(HasInk(page, 400, 50, 150, 100));
            Assert.False(HasInk(Render(path, 2)));
        }

        [Fact]
        public void WritesTheMetadataAndPdfA()
        {
            string path = TempFile(".pdf");
            PdfDocument pdf = Open(path, "A title", "An author", "A subject", "one two", "A creator", pdfA: true);
            int font = pdf.AddFont("Courier New", false, false);
            pdf.BeginPage();
            // A PDF/A document is tagged: text, images and shapes each go in its structure.
            pdf.DrawText(72f, 100f, "Archived", font, 12f, TextAlign.TextAlignLeft, 0f);
            pdf.DrawCircle(100f, 200f, 20f, PdfDocument.pdfPathOptions.Filled);
            pdf.EndDocument();

            string info = Poppler("pdfinfo", path);
            Assert.Contains("Title:           A title", info);
            Assert.Contains("Author:          An author", info);
            Assert.Contains("Subject:         A subject", info);
            Assert.Contains("Keywords:        one two", info);
            Assert.Contains("Creator:         A creator", info);
            Assert.Contains("Tagged:          yes", info);
            // The XMP metadata marks the file as PDF/A part 1.
            Assert.Contains("<pdfaid:part>1</pdfaid:part>", Poppler("pdfinfo", "-meta", path));
            Assert.Contains("Archived", Text(path));
        }

        [Fact]
        public void EncryptsWithAUserPasswordAndWithholdsPrinting()
        {
            string path = TempFile(".pdf");
            // Printing is left out of the rights, so pdfinfo must report print:no.
            PdfRight rights = PdfRight.PdfRightCanView | PdfRight.PdfRightCanCopy;
            PdfDocument pdf = Open(path, encryption: PdfEncryption.PdfEncryption128BitsAES, rights: rights, userPassword: "user", ownerPassword: "owner");
            int font = pdf.AddFont("DejaVu Sans", false, false);
            pdf.BeginPage();
            pdf.DrawText(72f, 100f, "Secret", font, 12f, TextAlign.TextAlignLeft, 0);
            pdf.EndDocument();

            // Without the user password, pdfinfo can't open the file at all.
            Assert.Contains("Incorrect password", Poppler("pdfinfo", path));
            string info = Poppler("pdfinfo", "-upw", "user", path);
            Assert.Contains("Encrypted:       yes (print:no copy:yes", info);
            Assert.Contains("algorithm:AES", info);
            Assert.Contains("Secret", Poppler("pdftotext", "-upw", "user", path, "-"));
        }
    }
}
