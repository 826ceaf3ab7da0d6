using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using App.Rendering;
using TorreZo;
using Xunit;

namespace Imaging.Tests
{
    // The image-id cache: files into ids, ids into files, pixels in place.
    public class FrameCacheTests
    {
        private static string Picture(int width, int height)
        {
            string path = Path.GetTempFileName() + ".png";
            using (var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(bitmap)) g.Clear(Color.White);
                bitmap.SetPixel(0, 0, Color.Red);
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }

        private static int Open(string path)
        {
            int id = 0;
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.CreateImageFromFile(ref id, path, false, false, true, null, false, true));
            return id;
        }

        private static Size SizeOf(int id)
        {
            int w = 0, h = 0;
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.GetWidth(id, ref w));
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.GetHeight(id, ref h));
            return new Size(w, h);
        }

        [Fact]
        public void OpensAPictureFileIntoAnId()
        {
            int id = Open(Picture(7, 5));
            Assert.Equal(new Size(7, 5), SizeOf(id));
            Assert.Equal(DocumentFormat.DocumentFormatPNG, FrameCacheModule.GetDocumentFormat(id));
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.ReleaseImage(id));
        }

        [Fact]
        public void SavesAnIdInEachFormatAndReadsItBack()
        {
            int id = Open(Picture(7, 5));
            // These temp names end in .tmp, so the format asserts below show the format is read
            // from the content, not the extension.
            string png = Path.GetTempFileName(), jpeg = Path.GetTempFileName(), tiff = Path.GetTempFileName(), tga = Path.GetTempFileName();
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.SaveAsPng(id, png));
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.SaveAsJpeg(id, jpeg, 90, false, false));
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.SaveAsTiffCompressionType(id, tiff, TiffCompression.TiffCompressionLZW));
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.SaveAsTarga(id, tga));
            foreach (var (path, format) in new[] { (png, DocumentFormat.DocumentFormatPNG), (jpeg, DocumentFormat.DocumentFormatJPEG), (tiff, DocumentFormat.DocumentFormatTIFF) })
            {
                int back = Open(path);
                Assert.Equal(format, FrameCacheModule.GetDocumentFormat(back));
                Assert.Equal(new Size(7, 5), SizeOf(back));
            }
            // Targa is FreeImage's alone: the file loads through it, red pixel included.
            int targa = Open(tga);
            Assert.Equal(new Size(7, 5), SizeOf(targa));
            Color corner = Color.Empty;
            FrameCacheModule.GetPixelColor(targa, 0, 0, ref corner);
            Assert.Equal(Color.Red.ToArgb(), corner.ToArgb());
        }

        [Fact]
        public void RotatesAnIdInPlace()
        {
            int id = Open(Picture(7, 5));
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.RotateFlipImage(id, RotateFlipType.Rotate90FlipNone));
            Assert.Equal(new Size(5, 7), SizeOf(id));
            // Read the pixels into our own buffer (lock flags 5: read, user buffer).
            byte[] bits = new byte[5 * 4 * 7];
            // After the 90-degree turn the image is 5 wide and 7 high; only the far edges are set,
            // so the rectangle starts at 0, 0.
            var rect = new ColorPalettes.RECT { RightRect = 5, Bottom = 7 };
            // Stride 20 is 5 pixels x 4 bytes; the buffer holds exactly 7 such rows.
            var data = new ColorPalettes.BitmapData { scan0 = ArrayUtils.GetAddress(bits), stride = 20 };
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.LockBits(id, ref rect, 5, PixelFormat.Format32bppArgb, ref data));
            // Each pixel is stored as B, G, R, A, so pixel x of row 0 starts at byte 4x: red at x
            // = 4 reads 0, 0, 255, 255 at bytes 16-19.
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.UnlockBits(id, ref data));
            // The red corner pixel went from top-left to top-right.
            Assert.Equal(new byte[] { 0, 0, 255, 255 }, new[] { bits[16], bits[17], bits[18], bits[19] });
            Assert.Equal(new byte[] { 255, 255, 255, 255 }, new[] { bits[0], bits[1], bits[2], bits[3] });
        }

        [Fact]
        public void DrawsOnAnIdThroughHandles()
        {
            int id = Open(Picture(7, 5)), graphics = 0, brush = 0;
            int bits = 0;
            // The 24-bit source format is kept by the load; drawing below goes straight into this
            // id.
            FrameCacheModule.GetBitCount(id, ref bits);
            Assert.Equal(24, bits);
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.GetGraphicsFromImage(id, ref graphics, PixelFormat.Undefined, false));
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.CreateSolidFill(Color.Blue, ref brush));
            // Pixel (3, 2) comes out filled and (5, 2) does not, so RightRect and Bottom are taken
            // as width 3 and height 2: columns 2-4, rows 1-2.
            var rect = new ColorPalettes.RECTF { LeftRect = 2, Top = 1, RightRect = 3, Bottom = 2 };
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.FillRectangles(graphics, brush, ref rect, 1));
            FrameCacheModule.DeleteBrush(brush);
            FrameCacheModule.DeleteGraphics(graphics);
            // Once deleted, the handles are unknown and the call answers InvalidParameter instead
            // of drawing.
            Assert.Equal(TorreZoStatus.InvalidParameter, FrameCacheModule.FillRectangles(graphics, brush, ref rect, 1));
            Color inside = Color.Empty, outside = Color.Empty;
            FrameCacheModule.GetPixelColor(id, 3, 2, ref inside);
            FrameCacheModule.GetPixelColor(id, 5, 2, ref outside);
            Assert.Equal(Color.Blue.ToArgb(), inside.ToArgb());
            Assert.Equal(Color.White.ToArgb(), outside.ToArgb());
        }

        [Fact]
        public void BuildsAMultiPageTiffAndReadsItsPages()
        {
            int first = Open(Picture(7, 5)), second = Open(Picture(3, 4)), set = 0;
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.CreateMultiPageTiff(first, ref set));
            Assert.True(FrameCacheModule.IsEditableTiff(set));
            Assert.Equal(DocumentFormat.DocumentFormatTIFF, new TorreZoImaging().GetImageFormat(set));
            // The insert position is 1-based: page 2 is placed after the first page.
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.InsertTiffPage(set, 2, second));
            // Selection is 0-based: index 1 is the 3 x 4 page just inserted.
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.SelectTiffPage(set, 1));
            Assert.Equal(new Size(3, 4), SizeOf(set));
            string file = Path.GetTempFileName();
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.SaveMultiPageTiff(set, file, TiffCompression.TiffCompressionLZW));
            int back = Open(file), pages = 0;
            Assert.True(FrameCacheModule.IsMultiPageTiff(back));
            // A set read back from a file is multi-page but not editable; only the set built by
            // CreateMultiPageTiff is.
            Assert.False(FrameCacheModule.IsEditableTiff(back));
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.GetPageCount(back, ref pages));
            Assert.Equal(2, pages);
            Assert.Equal(new Size(7, 5), SizeOf(back));
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.SelectTiffPage(back, 1));
            Assert.Equal(new Size(3, 4), SizeOf(back));
            // With two pages, index 2 is past the end.
            Assert.Equal(TorreZoStatus.InvalidParameter, FrameCacheModule.SelectTiffPage(back, 2));
        }

        [Fact]
        public void ReducesAnIdToAPalettedCopy()
        {
            string path = Path.GetTempFileName() + ".png";
            using (var bitmap = new Bitmap(5, 3, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(bitmap)) g.Clear(Color.FromArgb(0, 128, 0));
                bitmap.SetPixel(4, 0, Color.Red);
                bitmap.SetPixel(0, 2, Color.Blue);
                bitmap.Save(path, ImageFormat.Png);
            }
            int id = Open(path), paletted = 0, colors = 256;
            // The resolution is set on the source, so the asserts below show it is carried over to
            // the paletted copy.
            FrameCacheModule.SetResolution(id, 72, 144, false);
            var palette = new ColorPalettes.ColorPalette();
            // colors goes in as the limit (256) and comes back as the number used: green, red and
            // blue make 3.
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.ConvertToPaletted(id, ref paletted, ref colors, ref palette, false, Color.Empty, true));
            Assert.Equal(3, colors);
            Assert.Equal(PixelFormat.Format8bppIndexed, FrameCacheModule.GetPixelFormat(paletted));
            Color red = Color.Empty, blue = Color.Empty, green = Color.Empty;
            FrameCacheModule.GetPixelColor(paletted, 4, 0, ref red);
            FrameCacheModule.GetPixelColor(paletted, 0, 2, ref blue);
            FrameCacheModule.GetPixelColor(paletted, 2, 1, ref green);
            Assert.Equal(new[] { Color.Red.ToArgb(), Color.Blue.ToArgb(), Color.FromArgb(0, 128, 0).ToArgb() }, new[] { red.ToArgb(), blue.ToArgb(), green.ToArgb() });
            float h = 0, v = 0;
            FrameCacheModule.GetHorizontalResolution(paletted, ref h);
            FrameCacheModule.GetVerticalResolution(paletted, ref v);
            Assert.Equal(new[] { 72f, 144f }, new[] { h, v });
        }

        [Fact]
        public void MakesAnIdFromABottomUpDib()
        {
            // A 2 x 2, 24-bit packed DIB: header, then the bottom row (blue, green) and the top row (red, white).
            byte[] dib = new byte[40 + 16];
            // Standard 40-byte BITMAPINFOHEADER fields: size at 0, width at 4, height at 8
            // (positive, so bottom-up), planes at 12, bits per pixel at 14; the zeros leave it
            // uncompressed. Each 6-byte row is padded to 8, hence 16 pixel bytes.
            BitConverter.GetBytes(40).CopyTo(dib, 0);
            BitConverter.GetBytes(2).CopyTo(dib, 4);
            BitConverter.GetBytes(2).CopyTo(dib, 8);
            BitConverter.GetBytes((short)1).CopyTo(dib, 12);
            BitConverter.GetBytes((short)24).CopyTo(dib, 14);
            new byte[] { 255, 0, 0, 0, 255, 0, 0, 0, 0, 0, 255, 255, 255, 255, 0, 0 }.CopyTo(dib, 40);
            int id = 0;
            // Pinned so the address handed to the native-style call stays fixed while it runs.
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(dib, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Assert.Equal(TorreZoStatus.OK, FrameCacheModule.CreateImageFromDib(ref id, handle.AddrOfPinnedObject(), false));
            }
            finally
            {
                handle.Free();
            }
            var seen = new int[4];
            for (int i = 0; i < 4; i++)
            {
                Color c = Color.Empty;
                // i % 2 and i / 2 walk the top row and then the bottom row; Lime is pure green 0,
                // 255, 0.
                FrameCacheModule.GetPixelColor(id, i % 2, i / 2, ref c);
                seen[i] = c.ToArgb();
            }
            Assert.Equal(new[] { Color.Red.ToArgb(), Color.White.ToArgb(), Color.Blue.ToArgb(), Color.Lime.ToArgb() }, seen);
        }

        [Fact]
        public void BuildsAnAnimatedGifAndReadsItsDelays()
        {
            int first = Open(Picture(6, 4)), second = Open(Picture(6, 4)), set = 0;
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.CreateMultiFrameGif(first, ref set));
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.InsertGifFrame(set, 2, second));
            // Frame numbers are 1-based here; the first frame keeps the delay of 25 read back
            // below.
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.SetGifFrameTime(set, 2, 70));
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.SetGifLoopCount(set, 5));
            // Only frame 2 gets disposal 1; the first frame is expected to keep disposal 2.
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.SetGifFrameDisposal(set, 2, 1));
            string file = Path.GetTempFileName();
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.SaveMultiFrameGif(set, file));
            // the NETSCAPE2.0 block holds the loop count; each frame's graphic control extension (21 F9 04) its disposal in bits 2-4
            byte[] gif = File.ReadAllBytes(file);
            // ASCII decoding yields one char per byte, so the string index equals the byte offset.
            int netscape = System.Text.Encoding.ASCII.GetString(gif).IndexOf("NETSCAPE2.0");
            // After the 11 letters come the sub-block size and id, so the loop count is the
            // little-endian word at offsets 13-14.
            Assert.Equal(5, gif[netscape + 13] | gif[netscape + 14] << 8);
            var disposals = Enumerable.Range(0, gif.Length - 3).Where(i => gif[i] == 0x21 && gif[i + 1] == 0xF9 && gif[i + 2] == 4).Select(i => gif[i + 3] >> 2 & 7);
            Assert.Equal(new[] { 2, 1 }, disposals);
            int back = 0, frames = 0;
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.CreateImageFromFile(ref back, file, false, false, false, null, false, false));
            Assert.True(FrameCacheModule.IsEditableGif(back));
            Assert.Equal(DocumentFormat.DocumentFormatGIF, new TorreZoImaging().GetImageFormat(back));
            FrameCacheModule.GetFrameCount(back, ref frames);
            Assert.Equal(2, frames);
            int[] delays = null;
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.GetFrameDelays(back, ref delays));
            Assert.Equal(new[] { 25, 70 }, delays);
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.SelectGifFrame(back, 1));
            Assert.Equal(1, FrameCacheModule.GetActiveGifFrame(back));
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.ReleaseImage(back));
        }

        [Fact]
        public void RefusesUnknownIdsAndFiles()
        {
            int w = 0, id = 0;
            // 987654 is an id this test never opened.
            Assert.Equal(TorreZoStatus.InvalidParameter, FrameCacheModule.GetWidth(987654, ref w));
            Assert.Equal(TorreZoStatus.InvalidParameter, FrameCacheModule.SaveAsPng(987654, Path.GetTempFileName()));
            Assert.Equal(TorreZoStatus.InvalidParameter, FrameCacheModule.ReleaseImage(987654));
            string text = Path.GetTempFileName();
            File.WriteAllText(text, "not a picture");
            Assert.Equal(TorreZoStatus.UnsupportedImageFormat, FrameCacheModule.CreateImageFromFile(ref id, text, false, false, true, null, false, true));
            Assert.Equal(TorreZoStatus.FileNotFound, FrameCacheModule.CreateImageFromFile(ref id, text + ".missing", false, false, true, null, false, true));
            // Failed loads leave the id at 0.
            Assert.Equal(0, id);
        }
    }
}
