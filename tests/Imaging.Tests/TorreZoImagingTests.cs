using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using App.Rendering;
using TorreZo;
using Xunit;

namespace Imaging.Tests
{
    // The work of TorreZo.TorreZoImaging through the class as a caller uses it, on
    // pictures made here and fetched with CreateTorreZoImageFromHTTP from 127.0.0.1. Gated
    // members refuse without a key; the work behind their checks is run from behind them.
    public class TorreZoImagingTests : IClassFixture<LocalServers>, IDisposable
    {
        private readonly LocalServers servers;
        private readonly TorreZoImaging imaging = new TorreZoImaging();
        private readonly string dir = Path.Combine(Path.GetTempPath(), "tzi-" + Guid.NewGuid().ToString("N"));

        public TorreZoImagingTests(LocalServers servers)
        {
            this.servers = servers;
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        private string PathOf(string name) => Path.Combine(dir, name);

        private int NewImage(int width, int height, Color color)
        {
            string name = Guid.NewGuid().ToString("N") + ".png";
            using (var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(bitmap))
                    g.Clear(color);
                bitmap.Save(Path.Combine(servers.WebDir, name), ImageFormat.Png);
            }
            int id = imaging.CreateTorreZoImageFromHTTP("127.0.0.1", "/" + name, servers.HttpPort);
            Assert.NotEqual(0, id);
            return id;
        }

        private Color Pixel(int id, int x, int y) => imaging.GetBitmapFromTorreZoImage(id).GetPixel(x, y);

        private static bool Dark(Color c) => c.R + c.G + c.B < 200;

        [Fact]
        public void CreatesImagesOverHttpAndBehindTheChecks()
        {
            int fetched = imaging.CreateTorreZoImageFromHTTP("127.0.0.1", "/pic.png", servers.HttpPort);
            Assert.Equal(TorreZoStatus.OK, imaging.GetStat());
            Assert.Equal(new Size(160, 120), new Size(imaging.GetWidth(fetched), imaging.GetHeight(fetched)));

            // A new image goes through the gated pixel-format overload; behind its check the
            // image is created and cleared to the colour.
            Assert.Equal(0, imaging.CreateNewTorreZoImage(40, 30, (short)24, Color.Red));
            Assert.Equal(TorreZoStatus.InvalidLicense, imaging.GetStat());
            int created = 0, graphics = 0;
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.CreateImage(40, 30, 0, PixelFormat.Format24bppRgb, IntPtr.Zero, ref created, false));
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.GetGraphicsFromImage(created, ref graphics, PixelFormat.Undefined, false));
            FrameCacheModule.ClearGraphics(graphics, Color.Red.ToArgb());
            FrameCacheModule.DeleteGraphics(graphics);
            Assert.Equal(Color.Red.ToArgb(), Pixel(created, 39, 29).ToArgb());
            // A new bitmap has the screen's 96 dpi, so a resolution can be set on one axis.
            Assert.Equal(TorreZoStatus.OK, imaging.SetHorizontalResolution(created, 300));
            Assert.Equal(96f, imaging.GetVerticalResolution(created));

            string file = Path.Combine(servers.WebDir, "pic.png");
            Assert.Equal(0, imaging.CreateTorreZoImageFromFile(file));
            Assert.Equal(TorreZoStatus.InvalidLicense, imaging.GetStat());
            int loaded = 0;
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.CreateImageFromFile(ref loaded, file, false, false, true, null, false, true));
            Assert.Equal(160, imaging.GetWidth(loaded));
        }

        [Fact]
        public void ReadsImageInformation()
        {
            int id = NewImage(64, 48, Color.Blue);
            Assert.Equal(64, imaging.GetWidth(id));
            Assert.Equal(48, imaging.GetHeight(id));
            Assert.Equal(24, imaging.GetBitDepth(id));
            Assert.Equal(PixelFormat.Format24bppRgb, imaging.GetPixelFormat(id));
            Assert.True(imaging.GetHorizontalResolution(id) > 0);

            int fonts = imaging.FontGetCount();
            Assert.True(fonts > 0);
            Assert.Contains("DejaVu Sans", Enumerable.Range(1, fonts).Select(imaging.FontGetName));
            Assert.True(imaging.FontIsStyleAvailable("DejaVu Sans", TorreZo.FontStyle.FontStyleRegular));
        }

        [Fact]
        public void SavesInTheFormatsAndUploadsOverFtp()
        {
            int id = NewImage(64, 48, Color.Green);
            Assert.Equal(TorreZoStatus.InvalidLicense, imaging.SaveAsBMP(id, PathOf("a.bmp")));
            Assert.False(File.Exists(PathOf("a.bmp")));
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.SaveAsBmp(id, PathOf("a.bmp")));
            using (var bmp = new Bitmap(PathOf("a.bmp")))
                Assert.Equal(64, bmp.Width);

            Assert.Equal(TorreZoStatus.OK, imaging.SaveAsJPEG(id, PathOf("a.jpg"), 90));
            Assert.Equal(TorreZoStatus.OK, imaging.SaveAsTGA(id, PathOf("a.tga")));
            Assert.Equal(TorreZoStatus.OK, imaging.SaveAsWMF(id, PathOf("a.wmf")));
            using (var wmf = Image.FromFile(PathOf("a.wmf")))
                Assert.Equal(new Size(64, 48), wmf.Size);
            Assert.True(new FileInfo(PathOf("a.tga")).Length > 64 * 48 * 3);

            byte[] bytes = null;
            int length = 0;
            Assert.Equal(TorreZoStatus.OK, imaging.SaveAsByteArray(id, ref bytes, ref length, DocumentFormat.DocumentFormatPNG, 0));
            using (var png = new Bitmap(new MemoryStream(bytes, 0, length)))
                Assert.Equal(Color.Green.ToArgb(), png.GetPixel(5, 5).ToArgb());
            // as a string, one character a byte, read back behind CreateTorreZoImageFromString's check
            string text = imaging.SaveAsString(id, DocumentFormat.DocumentFormatPNG, 0);
            int fromText = 0;
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.CreateImageFromString(ref fromText, ref text, false, false, false));
            Assert.Equal(Color.Green.ToArgb(), Pixel(fromText, 5, 5).ToArgb());

            Assert.Equal(TorreZoStatus.OK, imaging.SaveToFTP(id, DocumentFormat.DocumentFormatPNG, 0, "127.0.0.1", "up.png", "user", "secret", servers.FtpPort));
            using (var uploaded = new Bitmap(Path.Combine(servers.FtpDir, "up.png")))
                Assert.Equal(48, uploaded.Height);

            int port = LocalServers.FreePort();
            using (var listener = new System.Net.HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                var received = System.Threading.Tasks.Task.Run(() =>
                {
                    var context = listener.GetContext();
                    var body = new MemoryStream();
                    context.Request.InputStream.CopyTo(body);
                    context.Response.StatusCode = 201;
                    context.Response.Close();
                    return context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + new Bitmap(body).Width;
                });
                Assert.Equal(TorreZoStatus.OK, imaging.SaveToHTTP(id, DocumentFormat.DocumentFormatPNG, 0, "http://127.0.0.1:" + port + "/upload"));
                Assert.Equal("POST /upload 64", received.Result);
            }
        }

        [Fact]
        public void MergesTiffFilesAndRefusesPageEditing()
        {
            int a = NewImage(30, 20, Color.White), b = NewImage(30, 20, Color.Black);
            Assert.Equal(TorreZoStatus.OK, imaging.SaveAsTIFF(a, PathOf("a.tif"), TiffCompression.TiffCompressionLZW));
            Assert.Equal(TorreZoStatus.OK, imaging.SaveAsTIFF(b, PathOf("b.tif"), TiffCompression.TiffCompressionLZW));
            Assert.Equal(TorreZoStatus.OK, imaging.TiffMerge2Files(PathOf("a.tif"), PathOf("b.tif"), PathOf("ab.tif"), TiffCompression.TiffCompressionLZW));
            using (var merged = Image.FromFile(PathOf("ab.tif")))
                Assert.Equal(2, merged.GetFrameCount(FrameDimension.Page));
            // page by page, behind TiffSaveAsMultiPageFile's, TiffAddToMultiPageFile's and TiffCloseMultiPageFile's checks
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.SaveAsTiffWithCompression(a, PathOf("pages.tif"), (int)TiffCompression.TiffCompressionLZW));
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.AppendFrame(a, b));
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.FlushMultiPage(a));
            using (var pages = Image.FromFile(PathOf("pages.tif")))
                Assert.Equal(2, pages.GetFrameCount(FrameDimension.Page));

            Assert.Equal(TorreZoStatus.InvalidLicense, imaging.TiffAppendPageFromTorreZoImage(a, b));
        }

        [Fact]
        public void GifEditingRefusesWithTheLicenceStatus()
        {
            int id = NewImage(10, 10, Color.White);
            Assert.Equal(TorreZoStatus.InvalidLicense, imaging.GifSetLoopCount(id, 3));
            Assert.Equal(TorreZoStatus.InvalidLicense, imaging.GifSetFrameTime(id, 1, 20));
        }

        [Fact]
        public void ConvertsColoursAndBitDepth()
        {
            int c = 0, m = 0, y = 0, k = 0, r = 0, g = 0, b = 0;
            imaging.ColorRGBtoCMYK(255, 0, 0, ref c, ref m, ref y, ref k);
            Assert.Equal(new[] { 0, 255, 255, 0 }, new[] { c, m, y, k });
            imaging.ColorCMYKtoRGB(c, m, y, k, ref r, ref g, ref b);
            Assert.Equal(new[] { 255, 0, 0 }, new[] { r, g, b });
            imaging.ColorRGBtoCMY(10, 20, 30, ref c, ref m, ref y);
            Assert.Equal(new[] { 245, 235, 225 }, new[] { c, m, y });

            float h = 0, s = 0, l = 0;
            byte rb = 0, gb = 0, bb = 0;
            imaging.ColorRGBtoHSL(30, 120, 200, ref h, ref s, ref l);
            imaging.ColorHSLtoRGB(h, s, l, ref rb, ref gb, ref bb);
            Assert.Equal(new byte[] { 30, 120, 200 }, new[] { rb, gb, bb });

            int id = NewImage(20, 10, Color.FromArgb(100, 100, 100));
            imaging.DrawFilledRectangle(id, 10, 0, 10, 10, Color.FromArgb(200, 200, 200), false);
            Assert.Equal(TorreZoStatus.OK, imaging.ConvertTo16BppRGB565(id));
            Assert.Equal(PixelFormat.Format16bppRgb565, imaging.GetPixelFormat(id));
            Assert.Equal(TorreZoStatus.OK, imaging.ConvertTo32BppARGB(id));
            Assert.Equal(PixelFormat.Format32bppArgb, imaging.GetPixelFormat(id));
            int fast = NewImage(4, 4, Color.Gray);
            Assert.Equal(TorreZoStatus.OK, imaging.ConvertTo1BppFast(fast));
            Assert.Equal(PixelFormat.Format1bppIndexed, imaging.GetPixelFormat(fast));
            Assert.Equal(TorreZoStatus.OK, imaging.ConvertTo1Bpp(id, 150));
            Assert.Equal(PixelFormat.Format1bppIndexed, imaging.GetPixelFormat(id));
            Assert.True(Dark(Pixel(id, 2, 2)));
            Assert.False(Dark(Pixel(id, 15, 2)));
            // red is not in the black and white palette, and a 1-bit palette has no room for it
            Assert.Equal(TorreZoStatus.OK, imaging.PaletteSetTransparentColor(id, Color.Red));
            Assert.Equal(Color.White.ToArgb(), Pixel(id, 15, 2).ToArgb());
            // white is in it: the named colour finds its entry
            Assert.Equal(TorreZoStatus.OK, imaging.PaletteSetTransparentColor(id, Color.White));
            Assert.Equal(Color.FromArgb(0, 255, 255, 255).ToArgb(), imaging.PaletteGetTransparentColor(id).ToArgb());

            Assert.Equal(TorreZoStatus.InvalidLicense, imaging.SetBrightness(id, 20));
        }

        [Fact]
        public void IccProfileConvertsThePixelsBehindTheCheck()
        {
            // ICCSetRGBProfile reads the pixels behind GetPixelArrayByte's check; its steps after it
            string profile = "/usr/share/color/icc/colord/SwappedRedAndGreen.icc";
            Assert.Equal(TorreZoStatus.InvalidLicense, imaging.ICCSetRGBProfile(NewImage(2, 1, Color.Red), profile));
            IntPtr dc = GdiNative.CreateCompatibleDC(IntPtr.Zero), bits = IntPtr.Zero;
            GdiNative.SetICMProfileA(dc, ref profile);
            GdiNative.SetICMMode(dc, 2);
            var info = new ColorPalettes.BITMAPINFO { bmiHeader = { biSize = 40, biWidth = 2, biHeight = -1, biPlanes = 1, biBitCount = 32 } };
            IntPtr dib = GdiNative.CreateDIBSection(dc, ref info, 0, ref bits, IntPtr.Zero, 0);
            GdiNative.SelectObject(dc, dib);
            byte[] red = { 0, 0, 255, 255, 0, 0, 255, 255 };
            Assert.Equal(1, GdiNative.SetDIBits(dc, dib, 0, 1, ArrayUtils.GetAddress(red), ref info, 0));
            int converted = 0;
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.CreateImageFromHBitmap(dib, IntPtr.Zero, ref converted));
            Assert.Equal(Color.Lime.ToArgb(), Pixel(converted, 1, 0).ToArgb());
            GdiNative.DeleteObject(dib);
            GdiNative.DeleteDC(dc);
        }

        [Fact]
        public void SwapColorKeysAreTheArgbValuesTheFilterDecodes()
        {
            // Behind the filter's check: the pixel step gets the keys SwapColor now passes.
            var pixels = new[] { new ColorPalettes.ColorARGB { Alpha = 255, Red = 255 }, new ColorPalettes.ColorARGB { Alpha = 255, Blue = 255 } };
            var filter = new FilterProcessor();
            typeof(FilterProcessor).GetField("_width", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(filter, 2);
            typeof(FilterProcessor).GetField("_height", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(filter, 1);
            object[] args = { Color.Red.ToArgb(), Color.Lime.ToArgb(), 100.0, pixels };
            typeof(FilterProcessor).GetMethod("SwapColor", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(filter, args);
            pixels = (ColorPalettes.ColorARGB[])args[3];
            Assert.Equal(new byte[] { 0, 255, 0 }, new[] { pixels[0].Red, pixels[0].Green, pixels[0].Blue });
            Assert.Equal(255, pixels[1].Blue);
        }

        [Fact]
        public void AnalysesDistanceHistogramAndRefusesGatedTests()
        {
            int id = NewImage(10, 10, Color.White);
            Assert.Equal(5.0, imaging.GetDistance(id, 1, 1, 4, 5));
            Assert.False(imaging.IsGrayscale(id));
            Assert.Equal(TorreZoStatus.InvalidLicense, imaging.GetStat());
            Assert.Equal(0f, imaging.GetSkewAngle(id, 10));
            Assert.Equal(TorreZoStatus.InvalidLicense, imaging.GetStat());

            int indexed = 0, reserved = 0;
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.CreateImage(8, 4, 0, PixelFormat.Format8bppIndexed, IntPtr.Zero, ref indexed, false));
            int[] histogram = null;
            Assert.Equal(TorreZoStatus.OK, imaging.HistogramGet8Bpp(indexed, ref histogram));
            Assert.Equal(32, histogram[0]);
            Assert.Equal(TorreZoStatus.UnsupportedPixelFormat, imaging.HistogramGet8Bpp(id, ref histogram));
        }

        [Fact]
        public void RotatesCropsAndCropsBorders()
        {
            int id = NewImage(40, 20, Color.White);
            Assert.Equal(TorreZoStatus.OK, imaging.Rotate(id, RotateFlipType.Rotate90FlipNone));
            Assert.Equal(new Size(20, 40), new Size(imaging.GetWidth(id), imaging.GetHeight(id)));

            imaging.DrawFilledRectangle(id, 5, 10, 8, 12, Color.Black, false);
            Assert.Equal(TorreZoStatus.OK, imaging.CropWhiteBorders(id));
            Assert.Equal(new Size(8, 12), new Size(imaging.GetWidth(id), imaging.GetHeight(id)));
            Assert.True(Dark(Pixel(id, 0, 0)));

            Assert.Equal(TorreZoStatus.OK, imaging.Crop(id, 2, 3, 4, 5));
            Assert.Equal(new Size(4, 5), new Size(imaging.GetWidth(id), imaging.GetHeight(id)));
            Assert.Equal(TorreZoStatus.InvalidParameter, imaging.Crop(id, 2, 3, 40, 5));

            int thumbnail = imaging.CreateThumbnailHQ(id, 20, 20, Color.Red);
            Assert.Equal(new Size(20, 20), new Size(imaging.GetWidth(thumbnail), imaging.GetHeight(thumbnail)));
            Assert.Equal(Color.Red.ToArgb(), Pixel(thumbnail, 0, 10).ToArgb());
            Assert.Equal(TorreZoStatus.OK, imaging.Resize(id, 12, 10, InterpolationMode.InterpolationModeBilinear));

            int turned = NewImage(30, 20, Color.Black);
            Assert.Equal(TorreZoStatus.OK, imaging.RotateAngleBackColor(turned, 30, Color.White));
            using (var b = imaging.GetBitmapFromTorreZoImage(turned))
            {
                // 30 x 20 turned by 30 degrees fills a 36 x 33 canvas: centred and whole, the
                // picture's dark pixels come within 2 pixels of each edge.
                Assert.Equal(new Size(36, 33), b.Size);
                var dark = Enumerable.Range(0, b.Width * b.Height).Where(i => Dark(b.GetPixel(i % b.Width, i / b.Width))).ToArray();
                Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { dark.Min(i => i % b.Width), b.Width - 1 - dark.Max(i => i % b.Width), dark.Min(i => i / b.Width), b.Height - 1 - dark.Max(i => i / b.Width) }.Select(margin => margin / 3));
            }
            Assert.Equal(new Size(12, 10), new Size(imaging.GetWidth(id), imaging.GetHeight(id)));
        }

        [Fact]
        public void DrawsBarcodesAndOnAGraphics()
        {
            Assert.Equal("7", imaging.BarCodeGetChecksumEAN13("590123412345"));
            Assert.True(imaging.BarCodeIsValidEAN13("5901234123457"));
            Assert.False(imaging.BarCodeIsValidEAN13("5901234123458"));

            int id = NewImage(400, 60, Color.White);
            int width = imaging.BarCodeGetWidth39(id, "AB12", 35, true);
            // Code 39 with its check character: start, 5 characters and stop, 15 modules each
            // (wide elements are 3) with a one-module gap between them.
            Assert.Equal(7 * 16 - 1, width);
            imaging.BarCodeDraw39(id, "AB12", 10, 5, 35, true, Color.Black);
            Assert.True(Dark(Pixel(id, 10, 20)));
            Assert.True(Dark(Pixel(id, 10 + width - 1, 20)));
            Assert.False(Dark(Pixel(id, 10 + width, 20)));
            Assert.Equal(0, imaging.BarCodeGetWidth128(0, "X", 35));

            int canvas = NewImage(20, 20, Color.White);
            Assert.Equal(TorreZoStatus.OK, imaging.DrawTorreZoImageRect(NewImage(4, 4, Color.Blue), canvas, 10, 10, 8, 8, 0, 0, 4, 4, InterpolationMode.InterpolationModeNearestNeighbor));
            Assert.Equal(Color.Blue.ToArgb(), Pixel(canvas, 14, 14).ToArgb());
            Assert.Equal(Color.White.ToArgb(), Pixel(canvas, 8, 14).ToArgb());

            using (var target = new Bitmap(50, 50))
            using (var g = Graphics.FromImage(target))
            {
                Assert.Equal(TorreZoStatus.OK, imaging.DrawTorreZoImageOnGraphics(NewImage(10, 10, Color.Red), g, 20, 20, 10, 10, InterpolationMode.InterpolationModeNearestNeighbor));
                Assert.Equal(Color.Red.ToArgb(), target.GetPixel(25, 25).ToArgb());
                Assert.Equal(0, target.GetPixel(5, 5).A);
                IntPtr hdc = g.GetHdc();
                Assert.Equal(TorreZoStatus.OK, imaging.DrawTorreZoImageRectOnHDC(NewImage(10, 10, Color.Blue), hdc, 0, 0, 10, 10, 0, 0, 5, 5, InterpolationMode.InterpolationModeNearestNeighbor));
                g.ReleaseHdc(hdc);
                Assert.Equal(Color.Blue.ToArgb(), target.GetPixel(9, 9).ToArgb());
            }
        }

        [Fact]
        public void ReadsAndWritesPixelsAndFloodFills()
        {
            int id = NewImage(6, 4, Color.White);
            Assert.Equal(TorreZoStatus.OK, imaging.PixelSetColor(id, 2, 1, Color.Blue));
            Assert.Equal(Color.Blue.ToArgb(), imaging.PixelGetColor(id, 2, 1).ToArgb());
            int[] pixels = new int[4];
            Assert.Equal(TorreZoStatus.InvalidLicense, imaging.SetPixelArrayInteger(id, ref pixels, 1, 1, 2, 2));

            imaging.DrawFilledRectangle(id, 0, 2, 6, 1, Color.Black, false);
            Assert.Equal(TorreZoStatus.OK, imaging.FloodFill(id, 0, 0, Color.Red));
            Assert.Equal(Color.Red.ToArgb(), Pixel(id, 5, 1).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), Pixel(id, 2, 1).ToArgb());
            Assert.Equal(Color.White.ToArgb(), Pixel(id, 0, 3).ToArgb());
        }

        [Fact]
        public void WritesReadsAndDeletesExifTags()
        {
            int id = NewImage(8, 8, Color.White);
            var description = (Tags)0x010E;
            int before = imaging.TagCount(id);
            Assert.Equal(TorreZoStatus.OK, imaging.TagSetValueString(id, description, (TagType)2, "a test"));
            Assert.Equal(before + 1, imaging.TagCount(id));
            int tag = Enumerable.Range(1, before + 1).Single(n => imaging.TagGetID(id, n) == description);
            Assert.Equal(7, imaging.TagGetLength(id, tag));
            Assert.Contains("a test", imaging.TagGetValueString(id, tag));
            byte[] data = null;
            Assert.Equal(7, imaging.TagGetValueBytes(id, tag, ref data));
            Assert.Equal(TorreZoStatus.OK, imaging.TagDelete(id, tag));
            Assert.Equal(before, imaging.TagCount(id));
            Assert.Equal(TorreZoStatus.OK, imaging.TagDeleteAll(id));
            Assert.Equal(0, imaging.TagCount(id));
            Assert.Equal(TorreZoStatus.InvalidParameter, imaging.TagDelete(id, 1));
        }

        private int TextImage(string text)
        {
            int id = NewImage(600, 120, Color.White);
            imaging.DrawText(id, text, 20, 30, 40, TorreZo.FontStyle.FontStyleRegular, Color.Black, "DejaVu Sans", true);
            return id;
        }

        [Fact]
        public void RecognisesTextAndWritesItIntoAPdf()
        {
            int id = TextImage("HELLO 42");
            string text = imaging.OCRTesseractDoOCR(id, TesseractDictionary.TesseractDictionaryEnglish, "", "");
            Assert.Contains("HELLO 42", text);
            Assert.True(imaging.OCRTesseractGetCharCount() >= 7);

            int pdf = imaging.PdfOCRStart(PathOf("ocr.pdf"), false, "t", "a", "s", "k", "c");
            Assert.NotEqual(0, pdf);
            Assert.Contains("HELLO", imaging.PdfAddTorreZoImageToPdfOCR(pdf, id, TesseractDictionary.TesseractDictionaryEnglish, "", ""));
            Assert.Equal(TorreZoStatus.OK, imaging.PdfOCRStop(pdf));
            using (var doc = PdfSharp.Pdf.IO.PdfReader.Open(PathOf("ocr.pdf"), PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
                Assert.Equal(1, doc.PageCount);
        }

        [Fact]
        public void IdentifiesADocumentByItsTemplate()
        {
            int letter = TextImage("INVOICE"), form = NewImage(600, 120, Color.White);
            imaging.DrawFilledRectangle(form, 0, 0, 300, 120, Color.Black, false);
            int letterTemplate = imaging.ADRCreateTemplateFromTorreZoImage(letter);
            int formTemplate = imaging.ADRCreateTemplateFromTorreZoImage(form);
            Assert.NotEqual(letterTemplate, formTemplate);
            Assert.Equal(formTemplate, imaging.ADRGetCloserTemplateForTorreZoImage(form));
            Assert.Equal(letterTemplate, imaging.ADRGetCloserTemplateForTorreZoImage(TextImage("INVOICE")));
            using (var file = new Bitmap(600, 120))
            {
                using (var g = Graphics.FromImage(file))
                {
                    g.Clear(Color.White);
                    g.FillRectangle(Brushes.Black, 0, 0, 300, 120);
                }
                file.Save(PathOf("form.png"), ImageFormat.Png);
            }
            Assert.Equal(formTemplate, imaging.ADRGetCloserTemplateForFileICM(PathOf("form.png")));
        }

        [Fact]
        public void WritesAPdfAndReadsItBack()
        {
            int pdf = imaging.PdfNewPdf(PathOf("doc.pdf"), "Title", "Author", "Subject", "Keys", "Creator");
            Assert.NotEqual(0, pdf);
            Assert.Equal(1, imaging.PdfNewPage(pdf, 300, 200));
            int image = imaging.PdfAddImageFromTorreZoImage(pdf, NewImage(30, 20, Color.Red));
            imaging.PdfDrawImage(pdf, image, 10, 10, 60, 40);
            imaging.PdfSetCharSpacing(pdf, 2);
            string xmp = "<x:xmpmeta xmlns:x=\"adobe:ns:meta/\"/>";
            Assert.True(imaging.PdfSetMetadata(pdf, xmp));
            Assert.Equal(2, imaging.PdfNewPage(pdf));
            imaging.PdfEndPdf(pdf);
            using (var doc = PdfSharp.Pdf.IO.PdfReader.Open(PathOf("doc.pdf"), PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
            {
                Assert.Equal(2, doc.PageCount);
                Assert.Equal(300, doc.Pages[0].Width.Point, 1);
                Assert.Equal("Title", doc.Info.Title);
                Assert.Equal(xmp, doc.Internals.Catalog.Elements.GetDictionary("/Metadata").Stream.ToString());
            }
            Assert.Equal(0, imaging.PdfNewPage(pdf));

            Assert.Equal(TorreZoStatus.OK, imaging.PdfCreateFromMultipageTIFF(NewImage(72, 144, Color.Blue), PathOf("one.pdf"), false, "", "", "", "", ""));
            using (var doc = PdfSharp.Pdf.IO.PdfReader.Open(PathOf("one.pdf"), PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
                Assert.Equal(1, doc.PageCount);
        }

        [Fact]
        public void PrintsOnTheDefaultPrinter()
        {
            int id = NewImage(2000, 1000, Color.Black); // wider than the page
            Assert.True(imaging.PrintGetPrintersCount() > 0);
            object printer = typeof(TorreZoImaging).GetField("imageState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(imaging);
            string output = PrintedPage.ToFile((System.Drawing.Printing.PrintDocument)typeof(PagePrinter).GetField("printDocument", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(printer));
            imaging.PrintSetCopies(1);
            imaging.Print(id);
            Assert.Equal(TorreZoStatus.OK, imaging.PrintGetStat());
            PrintedPage.AssertBox(new RectangleF(0, 0, 8.27f, 4.135f), output); // shrunk to the A4 page's width
        }

        [Fact]
        public void NegotiatesScannerCapabilitiesAndRefusesTheGatedAcquire()
        {
            Assert.True(imaging.TwainIsAvailable());
            Assert.Equal(1, imaging.TwainGetSourceCount(IntPtr.Zero));
            Assert.Equal("Stand-in Flatbed Scanner", imaging.TwainGetSourceName(IntPtr.Zero, 1));
            Assert.Equal("", imaging.TwainGetSourceName(IntPtr.Zero, 2));
            Assert.True(imaging.TwainOpenDefaultSource(IntPtr.Zero));
            try
            {
                Assert.Equal(TwainStatus.TWAIN_SOURCE_OPEN, imaging.TwainGetState());
                Assert.True(imaging.TwainIsAutoFeedAvailable());
                Assert.True(imaging.TwainSetAutoFeed(false));
                Assert.False(imaging.TwainIsAutoFeedEnabled());
                Assert.True(imaging.TwainSetAutomaticDiscardBlankPages(true));
                Assert.True(imaging.TwainIsAutomaticDiscardBlankPagesEnabled());
                Assert.True(imaging.TwainIsPixelTypeAvailable((TwainPixelType)1));
                Assert.False(imaging.TwainIsPixelTypeAvailable((TwainPixelType)5));
                Assert.True(imaging.TwainIFileTransferModeAvailable());
                Assert.Equal(4, imaging.TwainGetAvailablePaperSizeCount());
                Assert.Equal((TwainPaperSize)1, imaging.TwainGetAvailablePaperSizeNo(2));
                Assert.True(imaging.TwainSetPixelType((TwainPixelType)1));
                Assert.True(imaging.TwainSetResolution(75));

                Assert.Equal(0, imaging.TwainAcquireToTorreZoImage(IntPtr.Zero));
                Assert.Equal(TorreZoStatus.InvalidLicense, imaging.GetStat());
            }
            finally
            {
                imaging.TwainCloseSource();
                imaging.TwainUnloadSourceManager(IntPtr.Zero);
            }
        }

        [Fact]
        public void HandsOutAndTakesBackHandles()
        {
            int id = NewImage(12, 8, Color.Red);
            IntPtr hbitmap = imaging.GetHBitmapFromTorreZoImage(id);
            using (var copy = Image.FromHbitmap(hbitmap))
                Assert.Equal(new Size(12, 8), copy.Size);
            imaging.ReleaseHBitmap(hbitmap);

            IntPtr dib = imaging.GetDibFromTorreZoImage(id);
            int fromDib = 0;
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.CreateImageFromDib(ref fromDib, dib, false));
            imaging.ReleaseDib(dib);
            Assert.Equal(Color.Red.ToArgb(), Pixel(fromDib, 11, 0).ToArgb());

            using (var g = imaging.GetGraphicsFromTorreZoImage(id))
                g.FillRectangle(Brushes.Blue, 0, 0, 2, 2);
            Assert.Equal(Color.Blue.ToArgb(), Pixel(id, 1, 1).ToArgb());

            IntPtr hdc = imaging.GetDCFromTorreZoImage(id);
            Assert.NotEqual(IntPtr.Zero, hdc);
            Assert.Equal(TorreZoStatus.OK, imaging.ReleaseTorreZoImageDC(hdc));
            Assert.Equal(TorreZoStatus.InvalidParameter, imaging.ReleaseTorreZoImageDC(hdc));
        }

        [Fact]
        public void TransformsJpegLosslesslyCopiesAndEncodesBase64()
        {
            int id = NewImage(32, 16, Color.White);
            imaging.DrawFilledRectangle(id, 0, 0, 8, 8, Color.Black, false);
            Assert.Equal(TorreZoStatus.OK, imaging.SaveAsJPEG(id, PathOf("in.jpg"), 95));
            Assert.Equal(TorreZoStatus.OK, imaging.TransformJPEG(PathOf("in.jpg"), PathOf("out.jpg"), (JPEGTransformation)5));
            using (var turned = new Bitmap(PathOf("out.jpg")))
            {
                Assert.Equal(new Size(16, 32), turned.Size);
                // Turned 90 degrees clockwise, the top-left block is now at the top right.
                Assert.True(Dark(turned.GetPixel(12, 3)));
                Assert.False(Dark(turned.GetPixel(3, 3)));
            }
            Assert.Equal(TorreZoStatus.FileNotFound, imaging.TransformJPEG(PathOf("none.jpg"), PathOf("x.jpg"), (JPEGTransformation)5));

            Assert.Equal(TorreZoStatus.InvalidLicense, imaging.CopyToClipboard(id));
            // Behind the checks: the copy goes on the clipboard as a DIB and comes back with its pixels.
            int pasted = 0;
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.CopyToClipboard(id));
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.CreateImageFromClipboard(ref pasted));
            Assert.True(Dark(Pixel(pasted, 7, 7)));
            Assert.False(Dark(Pixel(pasted, 8, 7)));

            Assert.Equal("aMOpbGxv", imaging.Encode64String("héllo"));
            Assert.Equal("héllo", imaging.Decode64String("aMOpbGxv"));
            Assert.Equal("", imaging.Decode64String("not base64!"));
        }

        [Fact]
        public void FailsOnBadIdsPagesFormatsAndDownloads()
        {
            Assert.Equal(0, imaging.GetWidth(987654));
            Assert.NotEqual(TorreZoStatus.OK, imaging.GetStat());
            Assert.Equal(TorreZoStatus.GenericError, imaging.Crop(0, 0, 0, 1, 1));
            Assert.Equal(0, imaging.PdfNewPage(77));
            Assert.Equal(TorreZoStatus.InvalidParameter, imaging.PdfOCRStop(77));

            File.WriteAllText(Path.Combine(servers.WebDir, "note.txt"), "not a picture");
            Assert.Equal(0, imaging.CreateTorreZoImageFromHTTP("127.0.0.1", "/note.txt", servers.HttpPort));
            Assert.NotEqual(TorreZoStatus.OK, imaging.GetStat());
            Assert.Equal(0, imaging.CreateTorreZoImageFromHTTP("127.0.0.1", "/missing.png", servers.HttpPort));
            Assert.Equal(TorreZoStatus.InternetHttpSendRequestError, imaging.GetStat());
            Assert.Equal(TorreZoStatus.FileNotFound, imaging.UploadFileToFTP(PathOf("none.png"), "127.0.0.1", "x.png", "user", "secret", servers.FtpPort));
        }
    }
}
