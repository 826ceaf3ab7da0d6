using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using Xunit;

namespace Imaging.Tests
{
    // A print to the default queue's PostScript as a file, which Ghostscript turns back into pixels to measure.
    static class PrintedPage
    {
        const int Dpi = 50;

        // Sends the document's print to a PostScript file; returns its path.
        public static string ToFile(PrintDocument document)
        {
            string path = Path.GetTempFileName() + ".ps";
            document.PrinterSettings.PrintToFile = true;
            document.PrinterSettings.PrintFileName = path;
            return path;
        }

        // The box of the first page's non-white pixels, in inches from the page's top-left corner, is the one expected.
        public static void AssertBox(RectangleF expected, string ps)
        {
            string png = ps + ".png";
            using (var gs = Process.Start(new ProcessStartInfo("gs", $"-q -dBATCH -dNOPAUSE -dLastPage=1 -sDEVICE=png16m -r{Dpi} -sOutputFile={png} {ps}") { UseShellExecute = false }))
                gs.WaitForExit();
            int left = int.MaxValue, top = int.MaxValue, right = 0, bottom = 0;
            using (var page = new Bitmap(png))
                for (int y = 0; y < page.Height; y++)
                    for (int x = 0; x < page.Width; x++)
                        if (page.GetPixel(x, y).GetBrightness() < 0.9f)
                            (left, top, right, bottom) = (Math.Min(left, x), Math.Min(top, y), Math.Max(right, x + 1), Math.Max(bottom, y + 1));
            var box = RectangleF.FromLTRB(left / (float)Dpi, top / (float)Dpi, right / (float)Dpi, bottom / (float)Dpi);
            Assert.True(Math.Abs(box.Left - expected.Left) < 0.05f && Math.Abs(box.Top - expected.Top) < 0.05f
                && Math.Abs(box.Right - expected.Right) < 0.05f && Math.Abs(box.Bottom - expected.Bottom) < 0.05f, $"printed at {box}, expected {expected}");
        }
    }
}
