using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Rendering;
using TorreZo;
using Vintasoft.Imaging.Tiff;
using Xunit;

namespace Imaging.Tests
{
    // GdViewer on a Form under Xvfb, fed as a program feeds it; the licence-gated loaders are run from behind their check.
    public class GdViewerTests : IDisposable
    {
        private readonly Form form = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual };
        private readonly GdViewer viewer = new GdViewer { Dock = DockStyle.Fill, SilentMode = true };

        public GdViewerTests()
        {
            form.ClientSize = new Size(400, 300);
            form.Controls.Add(viewer);
            form.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            viewer.CloseDocument();
            form.Dispose();
        }

        private static string DataFile(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);

        private static Bitmap Picture(int width, int height, Color left, Color right)
        {
            var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(left);
                using (var brush = new SolidBrush(right)) g.FillRectangle(brush, width / 2, 0, width - width / 2, height);
            }
            bitmap.SetResolution(96, 96);
            return bitmap;
        }

        private static MemoryStream Png(int width, int height, Color left, Color right)
        {
            var stream = new MemoryStream();
            using (Bitmap bitmap = Picture(width, height, left, right)) bitmap.Save(stream, ImageFormat.Png);
            stream.Position = 0;
            return stream;
        }

        private object Call(string name, params object[] args)
        {
            MethodInfo method = typeof(GdViewer).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic);
            return method.Invoke(viewer, args);
        }

        private static MemoryStream Tiff(params Color[] pages)
        {
            string path = Path.GetTempFileName();
            using (var file = new TiffFile(path, true))
                for (int i = 0; i < pages.Length; i++)
                    using (Bitmap page = Picture(40 - 10 * i, 30 - 10 * i, pages[i], pages[i])) file.Pages.Add(page);
            var stream = new MemoryStream(File.ReadAllBytes(path));
            File.Delete(path);
            return stream;
        }

        private Bitmap Shot()
        {
            var shot = new Bitmap(viewer.Width, viewer.Height);
            viewer.DrawToBitmap(shot, new Rectangle(0, 0, shot.Width, shot.Height));
            return shot;
        }

        private static void AssertColor(Color expected, Color actual) => Assert.Equal(expected.ToArgb(), actual.ToArgb());

        [Fact]
        public void MultiPageTiffFromAStreamMovesThroughItsPages()
        {
            int changes = 0;
            viewer.PageChanged += () => changes++;
            Assert.Equal(TorreZoStatus.OK, viewer.DisplayFromStream(Tiff(Color.Red, Color.Lime, Color.Blue)));
            Assert.Equal(3, viewer.PageCount);
            Assert.Equal(1, viewer.CurrentPage);
            Assert.Equal(new Size(40, 30), new Size(viewer.PageWidth, viewer.PageHeight));
            Assert.Equal(TorreZoStatus.OK, viewer.DisplayNextPage());
            Assert.Equal(2, viewer.CurrentPage);
            Assert.Equal(new Size(30, 20), new Size(viewer.PageWidth, viewer.PageHeight));
            Assert.Equal(TorreZoStatus.OK, viewer.DisplayLastPage());
            Assert.Equal(new Size(20, 10), new Size(viewer.PageWidth, viewer.PageHeight));
            Assert.Equal(TorreZoStatus.OK, viewer.DisplayPreviousPage());
            // an out-of-range page changes nothing
            Assert.Equal(TorreZoStatus.OK, viewer.DisplayPage(4));
            Assert.Equal(2, viewer.CurrentPage);
            Assert.Equal(4, changes);

            // the thumbnail of page 1 is taken from page 1 while page 2 is shown
            int thumbnail = viewer.GetPageThumbnail(8, 8, 1, Color.White);
            AssertColor(Color.Red, FrameCacheModule.GetEntryBitmap(thumbnail).GetPixel(4, 4));
            FrameCacheModule.ReleaseImage(thumbnail);
            Assert.Equal(2, viewer.CurrentPage);
            AssertColor(Color.Lime, FrameCacheModule.GetEntryBitmap(viewer.GetPageThumbnail(8, 8, 2, Color.White)).GetPixel(4, 4));
        }

        [Fact]
        public void AnimatedGifPlaysItsFramesAndStops()
        {
            // a 3 x 2 GIF of two frames, each shown 100 ms (LZW data made by hand)
            byte[] gif =
            {
                0x47, 0x49, 0x46, 0x38, 0x39, 0x61, 3, 0, 2, 0, 0x80, 0, 0, 0, 0, 0, 255, 255, 255,
                0x21, 0xF9, 4, 0, 10, 0, 0, 0, 0x2C, 0, 0, 0, 0, 1, 0, 1, 0, 0, 2, 2, 0x44, 0x01, 0,
                0x21, 0xF9, 4, 0, 10, 0, 0, 0, 0x2C, 1, 0, 1, 0, 2, 0, 1, 0, 0, 2, 2, 0x4C, 0x0A, 0, 0x3B,
            };
            var pages = new List<int>();
            viewer.PageChanged += () => pages.Add(viewer.CurrentPage);
            Assert.Equal(TorreZoStatus.OK, viewer.DisplayFromStream(new MemoryStream(gif)));
            Assert.Equal(2, viewer.PageCount);
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (pages.Count < 3 && clock.ElapsedMilliseconds < 3000)
                Application.DoEvents();
            Assert.Equal(new[] { 1, 2, 1 }, pages.Take(3).ToArray());
            // a GIF shown while one plays plays too: the setting stays on
            Assert.Equal(TorreZoStatus.OK, viewer.DisplayFromStream(new MemoryStream(gif)));
            Assert.True(viewer.AnimateGIF && viewer.MenuItem06.Enabled);
            viewer.GifStop();
            Assert.True(viewer.MenuItem05.Enabled);
            int shown = pages.Count;
            clock.Restart();
            while (clock.ElapsedMilliseconds < 400)
                Application.DoEvents();
            Assert.Equal(shown, pages.Count);
        }

        [Fact]
        public void AGifPageThumbnailIsTakenFromItsFrame()
        {
            // a 2 x 1 GIF of a black frame and a white one
            byte[] gif =
            {
                0x47, 0x49, 0x46, 0x38, 0x39, 0x61, 2, 0, 1, 0, 0x80, 0, 0, 0, 0, 0, 255, 255, 255,
                0x21, 0xF9, 4, 0, 10, 0, 0, 0, 0x2C, 0, 0, 0, 0, 2, 0, 1, 0, 0, 2, 2, 0x04, 0x0A, 0,
                0x21, 0xF9, 4, 0, 10, 0, 0, 0, 0x2C, 0, 0, 0, 0, 2, 0, 1, 0, 0, 2, 2, 0x4C, 0x0A, 0, 0x3B,
            };
            Assert.Equal(TorreZoStatus.OK, viewer.DisplayFromStream(new MemoryStream(gif)));
            AssertColor(Color.White, FrameCacheModule.GetEntryBitmap(viewer.GetPageThumbnail(2, 1, 2, Color.Red)).GetPixel(1, 0));
            AssertColor(Color.Black, FrameCacheModule.GetEntryBitmap(viewer.GetPageThumbnail(2, 1, 1, Color.Red)).GetPixel(1, 0));
        }

        [Fact]
        public void EachZoomModeGivesItsFactorForTheViewerSize()
        {
            // a 200 x 100 picture in a 400 x 300 viewer; scroll bars 16 wide
            Assert.Equal(TorreZoStatus.OK, viewer.DisplayFromStream(Png(200, 100, Color.Red, Color.Blue)));
            int bar = viewer.HorizontalScrollBar.Height;
            var factors = new Dictionary<ViewerZoomMode, double>
            {
                { ViewerZoomMode.ZoomModeFitToViewer, 2 },
                { ViewerZoomMode.ZoomModeWidthViewer, 2 },
                // by height it overflows the width, so the horizontal bar's height is taken off
                { ViewerZoomMode.ZoomModeHeightViewer, (300.0 - bar) / 100 },
                { ViewerZoomMode.ZoomModeToViewer, 3 },
                { ViewerZoomMode.ZoomMode100, 1 },
            };
            foreach (var pair in factors)
            {
                viewer.ZoomMode = pair.Key;
                Assert.Equal(pair.Value, viewer.Zoom, 6);
            }
            viewer.Zoom = 1.5;
            Assert.Equal(ViewerZoomMode.ZoomModeCustom, viewer.ZoomMode);
            Assert.Equal(TorreZoStatus.OK, viewer.ZoomIN());
            Assert.Equal(1.5 * 1.25, viewer.Zoom, 6);
            Assert.Equal(TorreZoStatus.OK, viewer.ZoomArea(0, 0, 50, 50));
            Assert.Equal(6, viewer.Zoom, 6);
            viewer.SetRectCoordinatesOnDocument(0, 0, 100, 20);
            Assert.Equal(TorreZoStatus.OK, viewer.ZoomRect());
            Assert.Equal(4, viewer.Zoom, 6);
        }

        [Fact]
        public void ScrollBarsReachTheEndOfTheDocumentAndNoFurther()
        {
            Assert.Equal(TorreZoStatus.OK, viewer.DisplayFromStream(Png(200, 100, Color.Red, Color.Blue)));
            viewer.Zoom = 4;
            int bar = viewer.VerticalScrollBar.Width;
            Assert.Equal(800 - (400 - bar), viewer.GetHScrollBarMaxPosition());
            Assert.Equal(400 - (300 - bar), viewer.GetVScrollBarMaxPosition());
            viewer.SetHVScrollBarPosition(100, 50);
            Assert.Equal(100, viewer.GetHScrollBarPosition());
            Assert.Equal(-100, viewer.GetDocumentLeft());
            Assert.Equal(-50, viewer.GetDocumentTop());
            // the bar's own last value is the document's end: Maximum is padded by the large step
            HScrollBar horizontal = viewer.HorizontalScrollBar;
            Assert.Equal(viewer.GetHScrollBarMaxPosition(), horizontal.Maximum - horizontal.LargeChange + 1);
            viewer.SetHScrollBarPosition(100000);
            Assert.Equal(viewer.GetHScrollBarMaxPosition(), viewer.GetHScrollBarPosition());
        }

        [Fact]
        public void RotationTurnsTheDisplayedSize()
        {
            var turns = new List<RotateFlipType>();
            viewer.Rotation += r => turns.Add(r);
            Assert.Equal(TorreZoStatus.OK, viewer.DisplayFromStream(Png(200, 100, Color.Red, Color.Blue)));
            Assert.Equal(TorreZoStatus.OK, viewer.Rotate(RotateFlipType.Rotate90FlipNone));
            Assert.Equal(new Size(100, 200), new Size(viewer.PageWidth, viewer.PageHeight));
            // the right half (blue) is now the bottom half
            viewer.ZoomMode = ViewerZoomMode.ZoomMode100;
            using (Bitmap shot = Shot())
            {
                int left = viewer.GetDocumentLeft(), top = viewer.GetDocumentTop();
                AssertColor(Color.Red, shot.GetPixel(left + 50, top + 10));
                AssertColor(Color.Blue, shot.GetPixel(left + 50, top + 190));
            }
            Assert.Equal(TorreZoStatus.OK, viewer.Rotate(RotateFlipType.RotateNoneFlipX));
            Assert.Equal(new Size(100, 200), new Size(viewer.PageWidth, viewer.PageHeight));
            Assert.Equal(new[] { RotateFlipType.Rotate90FlipNone, RotateFlipType.RotateNoneFlipX }, turns.ToArray());
        }

        [Fact]
        public void RegionsAreAddedFoundAndRemoved()
        {
            Assert.Equal(TorreZoStatus.OK, viewer.DisplayFromStream(Png(200, 100, Color.Red, Color.Blue)));
            int first = viewer.AddRegion("first", 10, 20, 30, 40, ForegroundMixMode.ForegroundMixModeMASKPEN, Color.Green);
            int second = viewer.AddRegion("second", 1, 2, 3, 4, ForegroundMixMode.ForegroundMixModeMASKPEN, Color.Yellow);
            Assert.Equal(2, viewer.RegionCount());
            Assert.Equal(second, viewer.GetRegionID(2));
            string name = null;
            int page = 0, left = 0, top = 0, width = 0, height = 0;
            var mode = default(ForegroundMixMode);
            Color color = Color.Empty;
            Assert.True(viewer.GetRegionInformations(first, ref name, ref page, ref left, ref top, ref width, ref height, ref mode, ref color));
            Assert.Equal(("first", 1, 10, 20, 30, 40, Color.Green.ToArgb()), (name, page, left, top, width, height, color.ToArgb()));
            // at a zoom the region still covers its rectangle, far corner included
            viewer.Zoom = 2.4;
            using (Bitmap shot = Shot())
                AssertColor(Color.Green, shot.GetPixel(viewer.GetDocumentLeft() + (int)(38 * 2.4), viewer.GetDocumentTop() + (int)(58 * 2.4)));
            Assert.True(viewer.RemoveRegionByName("first"));
            Assert.Equal(1, viewer.RegionCount());
            Assert.False(viewer.GetRegionInformations(first, ref name, ref page, ref left, ref top, ref width, ref height, ref mode, ref color));
            Assert.True(viewer.RemoveRegionByID(second));
            Assert.Equal(0, viewer.RegionCount());
        }

        [Fact]
        public void TheRectangleIsKeptInDocumentCoordinates()
        {
            Assert.Equal(TorreZoStatus.OK, viewer.DisplayFromStream(Png(200, 100, Color.Red, Color.Blue)));
            viewer.ZoomMode = ViewerZoomMode.ZoomModeFitToViewer;
            int x = viewer.GetDocumentLeft(), y = viewer.GetDocumentTop();
            viewer.SetRectCoordinatesOnDocument(10, 20, 30, 40);
            Assert.True(viewer.IsRect());
            int left = 0, top = 0, width = 0, height = 0;
            viewer.GetRectCoordinatesOnViewer(ref left, ref top, ref width, ref height);
            Assert.Equal((x + 20, y + 40, 60, 80), (left, top, width, height));
            viewer.SetRectCoordinatesOnViewer(x + 100, y + 50, 40, 20);
            viewer.GetRectCoordinatesOnDocument(ref left, ref top, ref width, ref height);
            Assert.Equal((50, 25, 20, 10), (left, top, width, height));
            float inLeft = 0, inTop = 0, inWidth = 0, inHeight = 0;
            viewer.GetRectCoordinatesOnDocumentInches(ref inLeft, ref inTop, ref inWidth, ref inHeight);
            Assert.Equal(50 / 96f, inLeft, 4);
            Assert.Equal(10 / 96f, inHeight, 4);
            int vx = 0, vy = 0;
            viewer.CoordDocumentToViewer(10, 20, ref vx, ref vy);
            Assert.Equal((x + 20, y + 40), (vx, vy));
            viewer.ClearRect();
            Assert.False(viewer.IsRect());
        }

        [Fact]
        public void ContextMenuItemsRaiseClickMenuWithTheirIds()
        {
            var ids = new List<int>();
            viewer.ClickMenu += id => ids.Add(id);
            Assert.Equal(TorreZoStatus.OK, viewer.DisplayFromStream(Tiff(Color.Red, Color.Lime)));
            viewer.MenuItem03.PerformClick(); // next page
            Assert.Equal(2, viewer.CurrentPage);
            viewer.MenuItem08.PerformClick(); // rotate 90
            Assert.Equal(new Size(20, 30), new Size(viewer.PageWidth, viewer.PageHeight));
            viewer.MenuItem11.PerformClick(); // flip X
            viewer.MenuItem22.PerformClick(); // fit to viewer
            Assert.Equal(ViewerZoomMode.ZoomModeFitToViewer, viewer.ZoomMode);
            Assert.Equal(new[] { 4, 9, 12, 23 }, ids.ToArray());
        }

        [Fact]
        public void PrintsEachPageWithItsEvents()
        {
            Assert.Equal(TorreZoStatus.OK, viewer.DisplayFromStream(Tiff(Color.Red, Color.Lime, Color.Blue)));
            // the print goes to the default queue's PostScript as a file, which Ghostscript turns back into pixels
            object printer = typeof(GdViewer).GetProperty("Printer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(viewer);
            var document = (PrintDocument)printer.GetType().GetField("printDocument", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(printer);
            string output = Path.GetTempFileName();
            document.PrinterSettings.PrintToFile = true;
            document.PrinterSettings.PrintFileName = output + ".ps";
            var before = new List<int>();
            var after = new List<int>();
            // a print that throws (here on a preview, which leaves no print job open) leaves no page handler behind for the next one
            bool fail = true;
            viewer.BeforePrintPage += (page, left) => { if (fail) { fail = false; throw new InvalidOperationException(); } };
            PrintController standard = document.PrintController;
            document.PrintController = new PreviewPrintController();
            Assert.Throws<InvalidOperationException>(() => viewer.PrintFit());
            document.PrintController = standard;
            viewer.BeforePrintPage += (page, left) => before.Add(page);
            viewer.AfterPrintPage += (page, left) => after.Add(page);

            viewer.PrintSetFromToPage(2, 3);
            viewer.PrintFit();
            Assert.Equal(TorreZoStatus.OK, viewer.PrintGetStat());
            Assert.Equal(new[] { 1, 2 }, before.ToArray());
            Assert.Equal(new[] { 2, 3 }, after.ToArray());
            viewer.Zoom = 2; // redrawn, the viewer still shows page 1
            using (Bitmap shot = Shot()) AssertColor(Color.Red, shot.GetPixel(viewer.GetDocumentLeft() + 5, viewer.GetDocumentTop() + 5));
            var gs = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("gs", $"-q -dBATCH -dNOPAUSE -sDEVICE=png16m -r20 -sOutputFile={output}-%d.png {output}.ps") { UseShellExecute = false });
            gs.WaitForExit();
            Assert.False(File.Exists(output + "-3.png"));
            foreach (var (file, color) in new[] { (output + "-1.png", Color.Lime), (output + "-2.png", Color.Blue) })
                using (var page = new Bitmap(file))
                    AssertColor(color, page.GetPixel(page.Width / 2, page.Height / 3));
        }

        [Fact]
        public void PdfBehindTheFileCheckShowsItsPagesTextAndSearch()
        {
            Call("LoadPdfFile", DataFile("sample.pdf"), "", true);
            Assert.Equal(TorreZoStatus.OK, viewer.GetStat());
            Assert.Equal(DocumentType.DocumentTypePDF, viewer.GetDocumentType());
            Assert.Equal(2, viewer.PageCount);
            Assert.Equal("Jane Roe", viewer.PdfGetAuthor());
            Assert.Equal("Hello first page", viewer.PdfGetPageText(1).Trim());
            Assert.Equal("", viewer.PdfGetPageText(0));
            float left = 0, top = 0, width = 0, height = 0;
            Assert.True(viewer.PdfSearchText(1, "FIRST page", 1, false, ref left, ref top, ref width, ref height));
            Assert.InRange(left, 1.2f, 2.5f);
            Assert.InRange(top, 1f, 1.4f);
            Assert.InRange(width, 0.5f, 1.5f);
            Assert.False(viewer.PdfSearchText(1, "FIRST page", 1, true, ref left, ref top, ref width, ref height));
            // "page" is the page's last word: the words after it are past the end of its text
            Assert.False(viewer.PdfSearchText(1, "page two", 1, false, ref left, ref top, ref width, ref height));
            // the tall page 1 stretched to the viewer is limited by its height, as in the fit
            ViewerZoomMode mode = viewer.ZoomMode;
            viewer.ZoomMode = ViewerZoomMode.ZoomModeFitToViewer;
            double fit = viewer.Zoom;
            viewer.ZoomMode = ViewerZoomMode.ZoomModeToViewer;
            Assert.Equal(fit, viewer.Zoom, 6);
            viewer.ZoomMode = mode;
            Assert.Equal(TorreZoStatus.OK, viewer.DisplayNextPage());
            Assert.Equal(2, viewer.CurrentPage);
            // page 2 shows 400 x 300 points turned, at 96 dpi and the zoom in force
            Assert.InRange((double)viewer.PageWidth / viewer.PageHeight, 1.32, 1.35);

            // ForceTemporaryModeForPDF shows a copy, deleted when the document closes
            viewer.CloseDocument();
            viewer.ForceTemporaryModeForPDF = true;
            Call("LoadPdfFile", DataFile("sample.pdf"), "", true);
            string copy = (string)typeof(GdViewer).GetField("documentPassword", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(viewer);
            Assert.True(File.Exists(copy));
            viewer.CloseDocument();
            Assert.False(File.Exists(copy));
        }

        private static byte[] JpegWithMake(string make)
        {
            byte[] jpeg;
            using (var stream = new MemoryStream())
            using (Bitmap bitmap = Picture(16, 16, Color.Red, Color.Red))
            {
                bitmap.Save(stream, ImageFormat.Jpeg);
                jpeg = stream.ToArray();
            }
            // APP1 "Exif": a little-endian TIFF header and one IFD with the Make tag (ASCII)
            var exif = new List<byte> { 0xFF, 0xE1, 0, 0 };
            exif.AddRange(new byte[] { (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0, (byte)'I', (byte)'I', 42, 0, 8, 0, 0, 0, 1, 0 });
            exif.AddRange(new byte[] { 0x0F, 0x01, 2, 0, (byte)(make.Length + 1), 0, 0, 0, 26, 0, 0, 0, 0, 0, 0, 0 });
            exif.AddRange(System.Text.Encoding.ASCII.GetBytes(make + "\0"));
            exif[2] = (byte)((exif.Count - 2) >> 8);
            exif[3] = (byte)(exif.Count - 2);
            var file = new List<byte>(jpeg.Take(2));
            file.AddRange(exif);
            file.AddRange(jpeg.Skip(2));
            return file.ToArray();
        }

        [Fact]
        public void ExifTagsOfTheShownJpeg()
        {
            // libgdiplus reads EXIF from files only, so the file loader is run (from behind the file check)
            string path = Path.GetTempFileName() + ".jpg";
            File.WriteAllBytes(path, JpegWithMake("GdTest"));
            Call("LoadBitmapFile", path, false);
            int count = viewer.TagCount();
            int make = Enumerable.Range(1, count).First(i => (int)viewer.TagGetID(i) == 0x010F);
            Assert.Equal("Make", viewer.TagGetName(make));
            Assert.Equal("GdTest", viewer.TagGetValueString(make));
            Assert.Equal((Tags)0, viewer.TagGetID(count + 1));
            // the ungated display from a stream keeps the same tags
            Assert.Equal(TorreZoStatus.OK, viewer.DisplayFromStream(new MemoryStream(JpegWithMake("GdTest"))));
            Assert.Equal(count, viewer.TagCount());
            // an IPTC dataset 2:5 (object name): its id (record * 256 + dataset), as TorreZoImaging.IPTCGetID gives it
            byte[] iptc = { 0x1C, 2, 5, 0, 3, (byte)'a', (byte)'b', (byte)'c' };
            int id = (int)Call("GetActiveImageHandle");
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.SetTag(id, (Tags)0x83BB, (TagType)7, ref iptc, false));
            Assert.Equal(0x0205, viewer.IPTCGetID(1));
        }

        [Fact]
        public void GatedDisplayCallsAnswerAborted()
        {
            string png = Path.GetTempFileName();
            File.WriteAllBytes(png, Png(20, 10, Color.Red, Color.Red).ToArray());
            byte[] bytes = File.ReadAllBytes(png);
            int image = 0;
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.CreateImageFromFile(ref image, png, false, false, true, null, true, true));
            using (var bitmap = new Bitmap(png))
            {
                Assert.Equal(TorreZoStatus.Aborted, viewer.DisplayFromFile(png));
                Assert.Equal(TorreZoStatus.Aborted, viewer.DisplayFromFileICM(png));
                Assert.Equal(TorreZoStatus.Aborted, viewer.DisplayFromByteArray(ref bytes));
                Assert.Equal((int)TorreZoStatus.Aborted, viewer.DisplayFromString(System.Text.Encoding.Default.GetString(bytes)));
                Assert.Equal(TorreZoStatus.Aborted, viewer.DisplayFromHTTP("127.0.0.1", "/pic.png", 1));
                Assert.Equal(TorreZoStatus.Aborted, viewer.DisplayFromClipboard());
                Assert.Equal(TorreZoStatus.Aborted, viewer.DisplayFromHBitmap(bitmap.GetHbitmap()));
                Assert.Equal(TorreZoStatus.Aborted, viewer.DisplayFromHICON(bitmap.GetHicon()));
                Assert.Equal(TorreZoStatus.Aborted, viewer.DisplayFromDIB(IntPtr.Zero));
                Assert.Equal(TorreZoStatus.Aborted, viewer.DisplayFromTorreZoImage(image));
            }
            Assert.Equal(DocumentType.DocumentTypeNone, viewer.GetDocumentType());
            Assert.Equal(0, viewer.PageCount);
            Assert.False(viewer.SetLicenseNumber("anything"));
            FrameCacheModule.ReleaseImage(image);
        }

        [Fact]
        public void FileLoadersBehindTheCheckShowTheirDocuments()
        {
            string png = Path.GetTempFileName();
            File.WriteAllBytes(png, Png(20, 10, Color.Red, Color.Blue).ToArray());
            Call("LoadBitmapFile", png, false);
            Assert.Equal(TorreZoStatus.OK, viewer.GetStat());
            Assert.Equal(DocumentType.DocumentTypeBitmap, viewer.GetDocumentType());
            Assert.Equal(new Size(20, 10), new Size(viewer.PageWidth, viewer.PageHeight));
            // a missing file fails at the loader
            Call("LoadBitmapFile", png + ".missing", false);
            Assert.NotEqual(TorreZoStatus.OK, viewer.GetStat());

            // a WMF of a header, window origin and extent 40 x 20, and an end record
            string wmf = Path.GetTempFileName() + ".wmf";
            using (var writer = new BinaryWriter(File.Create(wmf)))
                foreach (short word in new short[] { 1, 9, 0x300, 22, 0, 0, 5, 0, 0, 5, 0, 0x20B, 0, 0, 5, 0, 0x20C, 20, 40, 3, 0, 0 })
                    writer.Write(word);
            Call("LoadMetaFile", wmf);
            Assert.Equal(TorreZoStatus.OK, viewer.GetStat());
            Assert.Equal(DocumentType.DocumentTypeMetaFile, viewer.GetDocumentType());
            Assert.True(viewer.PageWidth > 0 && viewer.PageHeight > 0);
        }

        [Fact]
        public void HttpDownloadShowsItsDocument()
        {
            using (var servers = new LocalServers())
            {
                // the receiver's steps of DisplayFromHTTP, then the ungated display of the bytes
                var client = new InternetClient();
                string verb = "GET", host = "127.0.0.1", path = "/pic.png", accept = "*/*", headers = null, body = null, length = null;
                int size = 0;
                Assert.NotEqual(0, client.OpenRequest(ref verb, ref host, ref path, (WinInetApi.INETPORT)servers.HttpPort, WinInetApi.INETSERVICE.INTERNET_SERVICE_HTTP, ref accept));
                Assert.NotEqual(0, client.SendRequest(ref headers, ref body));
                Assert.NotEqual(0, client.QueryInfo(WinInetApi.HTTPQUERY.HTTP_QUERY_CONTENT_LENGTH | WinInetApi.HTTPQUERY.HTTP_QUERY_FLAG_NUMBER, ref length, ref size));
                var bytes = new byte[1];
                Assert.True(client.ReadData(ref bytes, size));
                Assert.Equal(TorreZoStatus.OK, viewer.DisplayFromStream(new MemoryStream(bytes)));
                Assert.Equal(new Size(160, 120), new Size(viewer.PageWidth, viewer.PageHeight));
                // the FTP download runs up to the file display's check
                Assert.Equal(TorreZoStatus.Aborted, viewer.DisplayFromFTP("127.0.0.1", "/pic.png", "user", "secret", servers.FtpPort));
            }
        }

        [Fact]
        public void DrawToBitmapShowsTheDocumentsPixels()
        {
            // a viewer taller than wide, stretched to it
            form.ClientSize = new Size(200, 300);
            Application.DoEvents();
            Assert.Equal(TorreZoStatus.OK, viewer.DisplayFromStream(Png(20, 10, Color.Red, Color.Blue)));
            viewer.ZoomMode = ViewerZoomMode.ZoomModeToViewer;
            using (Bitmap shot = Shot())
            {
                AssertColor(Color.Red, shot.GetPixel(40, 40));
                AssertColor(Color.Blue, shot.GetPixel(160, 40));
                AssertColor(Color.Red, shot.GetPixel(40, 250));
                AssertColor(Color.Blue, shot.GetPixel(160, 250));
            }
        }
    }
}
