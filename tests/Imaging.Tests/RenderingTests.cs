/*
 * Drives the TorreZo imaging layer through its public entry points and, by reflection, through
 * private filter steps and fields. Each image starts as an in-memory Bitmap, is written to a
 * temporary PNG and loaded with FrameCacheModule.CreateImageFromFile, which hands back an integer
 * id that the tests pass to filters, the skew estimate, the template database or the page printer,
 * and release with FrameCacheModule.ReleaseImage where they do. The private steps read _width,
 * _height and _index, so the tests set those fields before invoking them. The printing test
 * redirects PagePrinter's private PrintDocument to a PostScript file and measures the result with
 * PrintedPage.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using App.Rendering;
using TorreZo;
using Xunit;

namespace Imaging.Tests
{
    // The layer under both TorreZo classes: filters, skew, document templates.
    public class RenderingTests
    {
        /// <summary>
        /// Returns the frame-cache id that CreateImageFromFile writes through its ref argument, and
        /// fails the test unless loading reports OK.
        /// </summary>
        private static int Open(Bitmap bitmap)
        {
            string path = Path.GetTempFileName() + ".png";
            bitmap.Save(path, ImageFormat.Png);
            int id = 0;
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.CreateImageFromFile(ref id, path, false, false, true, null, false, true));
            return id;
        }

        /// <summary>
        /// Alpha is 255, so every test pixel is fully opaque.
        /// </summary>
        private static ColorPalettes.ColorARGB Pixel(byte r, byte g, byte b) => new ColorPalettes.ColorARGB { Red = r, Green = g, Blue = b, Alpha = 255 };

        // Runs one of FilterProcessor's private filter steps on a pixel row, as ApplyFilter does after its licence check.
        private static ColorPalettes.ColorARGB[] RunFilterStep(string step, object[] leading, ColorPalettes.ColorARGB[] pixels)
        {
            var filters = new FilterProcessor();
            Type type = typeof(FilterProcessor);
            // The row is treated as an image one pixel high and as wide as the array, starting at
            // index 0; for the two-pixel rows below the region is 2×1.
            type.GetField("_width", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(filters, pixels.Length);
            type.GetField("_height", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(filters, 1);
            type.GetField("_index", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(filters, 0);
            // The pixel array always goes last, after the step's own leading arguments.
            var args = new object[leading.Length + 1];
            leading.CopyTo(args, 0);
            args[leading.Length] = pixels;
            type.GetMethod(step, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(filters, args);
            // The array is read back from args because MethodInfo.Invoke copies ref parameters
            // back into that array after the call.
            return (ColorPalettes.ColorARGB[])args[leading.Length];
        }

        [Fact]
        public void FiltersRefuseWithoutALicence()
        {
            int id = Open(new Bitmap(4, 4));
            var rect = new ColorPalettes.RECT { RightRect = 4, Bottom = 4 };
            var matrix = new ColorPalettes.Matrix3x3xFilter();
            double result = 0;
            // The source image is never checked afterwards; only the InvalidLicense status is
            // asserted.
            Assert.Equal(TorreZoStatus.InvalidLicense, new FilterProcessor().ApplyFilter(FilterProcessor.TorreZoFilter.fNEGATIVE, id, 0, ref rect, ref matrix, 0f, 0.5f, 1f, 0, 0, 0, ref result));
            FrameCacheModule.ReleaseImage(id);
        }

        [Fact]
        public void NegativeAndBrightnessChangeThePixels()
        {
            // The expected values are 255 minus each channel: 0 becomes 255, 100 becomes 155, and
            // 10, 20, 30 become 245, 235, 225.
            var negative = RunFilterStep("Negative", new object[0], new[] { Pixel(0, 100, 255), Pixel(10, 20, 30) });
            Assert.Equal(new byte[] { 255, 155, 0 }, new[] { negative[0].Red, negative[0].Green, negative[0].Blue });
            Assert.Equal(new byte[] { 245, 235, 225 }, new[] { negative[1].Red, negative[1].Green, negative[1].Blue });

            // The assertions expect a 50 percent scale clamped at 255, not an addition: 2, 10, 4
            // become 3, 15, 6, 100 becomes 150, and 200 would be 300, so it stops at 255.
            var brighter = RunFilterStep("Brightness", new object[] { 50 }, new[] { Pixel(100, 200, 0), Pixel(2, 10, 4) });
            Assert.Equal(new byte[] { 150, 255, 0 }, new[] { brighter[0].Red, brighter[0].Green, brighter[0].Blue });
            Assert.Equal(new byte[] { 3, 15, 6 }, new[] { brighter[1].Red, brighter[1].Green, brighter[1].Blue });
        }

        [Fact]
        public void DitheringThresholdsABrightRegionOfNineMegapixels()
        {
            // The mean grey of nine million near-white pixels passes int's range when summed.
            var filters = new FilterProcessor();
            // 3000 × 3000 gives 9,000,000 pixels, and 9,000,000 × 255 is 2,295,000,000, past
            // int.MaxValue of 2,147,483,647.
            typeof(FilterProcessor).GetField("_width", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(filters, 3000);
            typeof(FilterProcessor).GetField("_height", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(filters, 3000);
            foreach (string step in new[] { "BurkeBw", "StuckiBw", "FloydSteinbergBwDither" })
            {
                // each step walks _index through the region from where it stands
                typeof(FilterProcessor).GetField("_index", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(filters, 0);
                // A fresh array for each step, sized to match _width × _height.
                var pixels = new ColorPalettes.ColorARGB[9000000];
                for (int i = 1; i < pixels.Length; i++)
                    pixels[i] = Pixel(255, 255, 255);
                // A single black pixel in a white field: the assertion expects it to stay 0 and
                // its white neighbour to become 255.
                pixels[0] = Pixel(0, 0, 0);
                var args = new object[] { pixels, 10 };
                typeof(FilterProcessor).GetMethod(step, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(filters, args);
                // Read back from args because the step may replace the array through a ref
                // parameter.
                pixels = (ColorPalettes.ColorARGB[])args[0];
                Assert.Equal(new byte[] { 0, 255 }, new[] { pixels[0].Red, pixels[1].Red });
            }
        }

        [Fact]
        public void ColorizeGivesTheHueAtTheSourcesLightness()
        {
            // Hue 0 (red), full saturation: a white source pixel at luminance 0.5 becomes pure red.
            var filters = new FilterProcessor();
            Type type = typeof(FilterProcessor);
            type.GetField("_width", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(filters, 1);
            type.GetField("_height", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(filters, 1);
            var source = new[] { Pixel(255, 255, 255) };
            var target = new ColorPalettes.ColorARGB[1];
            // The first three arguments are hue, saturation and luminance, followed by the target
            // and then the source. _index is not set and stays at its default of 0.
            var args = new object[] { 0f, 1f, 0.5f, target, source };
            type.GetMethod("Colorize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(filters, args);
            target = (ColorPalettes.ColorARGB[])args[3];
            Assert.Equal(new byte[] { 255, 0, 0 }, new[] { target[0].Red, target[0].Green, target[0].Blue });
        }

        [Fact]
        public void SkewEstimateRefusesWithoutALicence()
        {
            int id = Open(new Bitmap(100, 100));
            // The blank 100×100 page is never inspected; EstimateSkewAngle is expected to refuse
            // before returning an angle.
            Assert.Equal(TorreZoStatus.InvalidLicense, new HoughTransform().EstimateSkewAngle(id));
            FrameCacheModule.ReleaseImage(id);
        }

        [Fact]
        public void LicenceChecksRefuseEveryKey()
        {
            Assert.False(LicenseChecker.RegisterKey("0000-0000-0000-0000"));
            Assert.False(LicenseChecker.RegisterUpgradeKey("a", "b"));
            Assert.False(LicenseChecker.IsLicensed());
            // With no key accepted, the checker reports demo mode, the state the other refusal
            // tests rely on.
            Assert.True(LicenseChecker.IsDemoMode());
        }

        /// <summary>
        /// Builds a 200×280 white page. One layout has two black columns, 75 wide, at x 15 and 110.
        /// The other has a full-width black band 60 high and a grey bar below it. A nonzero shift
        /// moves the columns right or moves the band and bar down, so a shift of 4 puts the band at
        /// y 14 to 74.
        /// </summary>
        private static Bitmap Page(bool twoColumns, int shift)
        {
            var page = new Bitmap(200, 280, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                if (twoColumns)
                {
                    g.FillRectangle(Brushes.Black, 15 + shift, 20, 75, 240);
                    g.FillRectangle(Brushes.Black, 110 + shift, 20, 75, 240);
                }
                else
                {
                    g.FillRectangle(Brushes.Black, 0, 10 + shift, 200, 60);
                    g.FillRectangle(Brushes.Gray, 20, 120 + shift, 160, 20);
                }
            }
            return page;
        }

        [Fact]
        public void TemplatesIdentifyTheClosestLayout()
        {
            var db = new TemplateDatabase();
            // With no templates stored, Identify returns 0.
            Assert.Equal(0, db.Identify(Open(Page(false, 0))));

            int header = db.AddTemplate();
            int columns = db.AddTemplate();
            Assert.Equal(TorreZoStatus.OK, db.AddSample(header, Open(Page(false, 0))));
            Assert.Equal(TorreZoStatus.OK, db.AddSample(columns, Open(Page(true, 0))));
            // Id 99 was never returned by AddTemplate here, so the sample is refused.
            Assert.Equal(TorreZoStatus.InvalidParameter, db.AddSample(99, Open(Page(true, 0))));
            Assert.True(db.SetLabel(header, "header band"));

            // The probe is the header page moved 4 pixels down, so it should score closer to the
            // header sample than to the columns.
            int probe = Open(Page(false, 4));
            Assert.Equal(header, db.Identify(probe));
            Assert.True(db.GetScore(header) > db.GetScore(columns));
            Assert.Equal(db.GetScore(header), db.GetBestScore());

            string file = Path.GetTempFileName();
            Assert.True(db.SaveToFile(file));
            // Reset empties the database, so the counts below can only come from the file.
            db.Reset();
            Assert.Equal(0, db.GetTemplateCount());
            Assert.True(db.LoadFromFile(file));
            Assert.Equal(2, db.GetTemplateCount());
            // After loading, the template at position 1 carries the header's label, so labels
            // survive the round trip.
            Assert.Equal("header band", db.GetLabel(db.GetIdAt(1)));
            Assert.Equal(header, db.Identify(probe));

            File.WriteAllText(file, "not a template file");
            Assert.False(db.LoadFromFile(file));
            // A file that fails to load leaves the two templates already loaded in place.
            Assert.Equal(2, db.GetTemplateCount());
        }
    }
}

namespace Imaging.Tests
{
    public class PagePrinterTests
    {
        [Fact]
        public void PrintsASlotOnAPage()
        {
            // In AssertBox, Color.Blue has a brightness of (1 + 0) / 2 = 0.5, under the 0.9
            // cut-off, so the whole printed image counts as ink.
            var bitmap = new Bitmap(300, 200, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(Color.Blue);
            string path = Path.GetTempFileName() + ".png";
            bitmap.Save(path, ImageFormat.Png);
            int id = 0;
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.CreateImageFromFile(ref id, path, false, false, true, null, false, true));

            var printer = new PagePrinter();
            // The redirect must be made before printing, because PrintedPage.ToFile only sets the
            // file settings on the PrintDocument it is given.
            string output = PrintedPage.ToFile((System.Drawing.Printing.PrintDocument)typeof(PagePrinter).GetField("printDocument", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(printer));
            int before = 0, after = 0;
            // Passing (1, 1) means BeforePrintPage saw page 0 and AfterPrintPage saw page 1, for a
            // single page.
            printer.BeforePrintPage += (ref int page, ref int left) => before = page + 1;
            printer.AfterPrintPage += (ref int page, ref int left) => after = page;
            // The arguments are left, top, width and height in inches, the same values as the
            // expected box.
            printer.PrintDocumentWithMargins(id, 0.5f, 0.5f, 3.4f, 2.4f); // TorreZoImaging.PrintBySize

            Assert.Equal(TorreZoStatus.OK, printer.GetStatus());
            Assert.Equal((1, 1), (before, after));
            // The box spans 0.5 to 3.9 inches across and 0.5 to 2.9 down. Each edge may be off by
            // 0.05 inch, which is 2.5 pixels at the 50 dpi used.
            PrintedPage.AssertBox(new RectangleF(0.5f, 0.5f, 3.4f, 2.4f), output);
            FrameCacheModule.ReleaseImage(id);
        }
    }
}
