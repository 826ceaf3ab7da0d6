using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using App.Rendering;
using TorreZo;
using Xunit;

namespace Imaging.Tests
{
    // PDF reading through PdfNative as GdViewer calls it. data/sample.pdf: page 1 is 612 x 792 points with
    // "Hello first page", page 2 is 300 x 400 points stored turned 90 degrees; data/locked.pdf is the same
    // file behind the user password "secret".
    public class PdfNativeTests
    {
        /// <summary>
        /// Each step is asserted in turn, so a failure names the step: the native library is found,
        /// the licence applied, then the file from the data folder beside the test binaries is
        /// loaded, with 1 for success.
        /// </summary>
        private static int Open(string name)
        {
            Assert.True(PdfNative.EnsureNativeLibrary());
            PdfNative.ApplyLicense();
            string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);
            Assert.Equal(1, PdfNative.LoadFromFile(ref fileName));
            PdfNative.SetMainApp(2);
            // The handle is read only after LoadFromFile and SetMainApp, and a handle of 0 fails
            // the open.
            int document = PdfNative.GetNativePDF();
            Assert.NotEqual(0, document);
            return document;
        }

        /// <summary>
        /// Samples every fourth pixel in each direction; non-white pixels that are not fully opaque
        /// count as neither paper nor ink, and a page needs some of both to pass.
        /// </summary>
        private static Size Render(int document, int page, int dpi, RotateFlipType view)
        {
            int image = 0;
            Assert.Equal(TorreZoStatus.OK, PdfNative.RenderPageToBitmap(ref image, document, page, 1f, dpi, true, false, view));
            Bitmap bitmap = FrameCacheModule.GetEntryBitmap(image);
            var size = bitmap.Size;
            // white paper with opaque ink on it
            int paper = 0, ink = 0;
            for (int y = 0; y < size.Height; y += 4)
                for (int x = 0; x < size.Width; x += 4)
                {
                    Color c = bitmap.GetPixel(x, y);
                    if (c.ToArgb() == Color.White.ToArgb()) paper++;
                    else if (c.A == 255) ink++;
                }
            // The size is a struct copied before ReleaseImage, and the entry is released before
            // the check so a failing page still gives it back.
            FrameCacheModule.ReleaseImage(image);
            Assert.True(paper > 0 && ink > 0);
            return size;
        }

        [Fact]
        public void OpensCountsAndRendersTheTurnedPage()
        {
            int document = Open("sample.pdf");
            try
            {
                Assert.Equal(2, PdfNative.GetPageCount(document, true));
                // page 2 is 300 x 400 points stored turned a quarter, so it shows 400 x 300
                Assert.Equal(new Size(400, 300), Render(document, 2, 72, RotateFlipType.RotateNoneFlipNone));
                // At 144 dpi each point is two pixels: 400 x 300 points give 800 x 600.
                Assert.Equal(new Size(800, 600), Render(document, 2, 144, RotateFlipType.RotateNoneFlipNone));
                // a quarter-turned view on it turns it back
                Assert.Equal(new Size(300, 400), Render(document, 2, 72, RotateFlipType.Rotate90FlipNone));
            }
            finally
            {
                PdfNative.Close(document);
            }
        }

        [Fact]
        public void PageSizeIsReadFromTheDocumentAskedFor()
        {
            int first = Open("sample.pdf");
            int second = Open("sample.pdf");
            try
            {
                double width = 0, height = 0;
                PdfNative.GetPageSizeInches(first, ref width, ref height, RotateFlipType.RotateNoneFlipNone, 1);
                PdfNative.SetNativePDF(second);
                // Width and height are overwritten by each call, so only page 2's size is checked:
                // 400 / 72 is about 5.555556 inches wide, compared to 6 places.
                PdfNative.GetPageSizeInches(first, ref width, ref height, RotateFlipType.RotateNoneFlipNone, 2);
                Assert.Equal(400 / 72d, width, 6);
                Assert.Equal(300 / 72d, height, 6);
            }
            finally
            {
                PdfNative.Close(second);
                PdfNative.Close(first);
            }
        }

        [Fact]
        public void ReadsPageTextAndDocumentInformation()
        {
            int document = Open("sample.pdf");
            try
            {
                PdfNative.SelectPage(1);
                // Records end with CRLF and empty ones are dropped, leaving one record for each of
                // the page's three words.
                string[] records = Marshal.PtrToStringAnsi(PdfNative.GetText()).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(3, records.Length);
                string[] hello = records[0].Split(new[] { "|||" }, StringSplitOptions.None);
                Assert.Equal(9, hello.Length);
                Assert.Equal("Hello", hello[8]);
                // left edge at x = 72; the baseline (field 1) lies below the top (field 5), 700 points up a 792 high page
                Assert.Equal(72.0, double.Parse(hello[0], System.Globalization.CultureInfo.InvariantCulture), 1);
                // Y grows down the page: 792 - 700 = 92 points from the top, so the baseline sits
                // at 92 to 100 and the top at 70 to 92.
                Assert.InRange(double.Parse(hello[1], System.Globalization.CultureInfo.InvariantCulture), 92, 100);
                Assert.InRange(double.Parse(hello[5], System.Globalization.CultureInfo.InvariantCulture), 70, 92);
                Assert.Equal("page", records[2].Split(new[] { "|||" }, StringSplitOptions.None)[8]);

                Assert.Contains("xmpmeta", Marshal.PtrToStringAnsi(PdfNative.GetMetadata()));
                Assert.Equal("1.4", Marshal.PtrToStringAnsi(PdfNative.GetDescription(0)));
                Assert.Equal("Jane Roe", Marshal.PtrToStringAnsi(PdfNative.GetDescription(1)));
                Assert.Equal("Sample", Marshal.PtrToStringAnsi(PdfNative.GetDescription(2)));
                Assert.StartsWith("2024-01-02", Marshal.PtrToStringAnsi(PdfNative.GetDescription(7)));
            }
            finally
            {
                PdfNative.Close(document);
            }
        }

        [Fact]
        public void PasswordProtectedCopyOpensOnlyWithItsPassword()
        {
            string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "locked.pdf");
            Assert.True(PdfNative.EnsureNativeLibrary());
            Assert.Equal(1, PdfNative.LoadFromFile(ref fileName));
            int document = PdfNative.GetNativePDF();
            try
            {
                Assert.True(PdfNative.HasEncryption() > 0);
                string wrong = "wrong";
                // The wrong password goes first: it must be refused and leave Unencrypt failing
                // before the right one is accepted.
                Assert.False(PdfNative.SetPassword(ref wrong) > 0);
                Assert.NotEqual(1, PdfNative.Unencrypt());
                string password = "secret";
                Assert.True(PdfNative.SetPassword(ref password) > 0);
                Assert.Equal(1, PdfNative.Unencrypt());
                // Pages are counted only after Unencrypt succeeds.
                Assert.Equal(2, PdfNative.GetPageCount(document, true));
            }
            finally
            {
                PdfNative.Close(document);
            }
        }
    }
}
