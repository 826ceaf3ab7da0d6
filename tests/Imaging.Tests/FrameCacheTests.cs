using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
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
            // Targa is FreeImage's alone: read it back there, red pixel included (rows bottom-up).
            Assert.Equal(FreeImageApi.FREE_IMAGE_FORMAT.FIF_TARGA, FreeImageApi.GetFileType(tga, 0));
            IntPtr dib = FreeImageApi.Load(FreeImageApi.FREE_IMAGE_FORMAT.FIF_TARGA, tga, 0);
            Assert.Equal(7, FreeImageApi.GetWidth(dib));
            Assert.Equal(5, FreeImageApi.GetHeight(dib));
            byte[] top = new byte[3];
            System.Runtime.InteropServices.Marshal.Copy(FreeImageApi.GetScanLine(dib, 4), top, 0, 3);
            Assert.Equal(new byte[] { 0, 0, 255 }, top);
            FreeImageApi.Unload(dib);
        }

        [Fact]
        public void RotatesAnIdInPlace()
        {
            int id = Open(Picture(7, 5));
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.RotateFlipImage(id, RotateFlipType.Rotate90FlipNone));
            Assert.Equal(new Size(5, 7), SizeOf(id));
            // Read the pixels into our own buffer (lock flags 5: read, user buffer).
            byte[] bits = new byte[5 * 4 * 7];
            var rect = new ColorPalettes.RECT { RightRect = 5, Bottom = 7 };
            var data = new ColorPalettes.BitmapData { scan0 = ArrayUtils.GetAddress(bits), stride = 20 };
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.LockBits(id, ref rect, 5, PixelFormat.Format32bppArgb, ref data));
            Assert.Equal(TorreZoStatus.OK, FrameCacheModule.UnlockBits(id, ref data));
            // The red corner pixel went from top-left to top-right.
            Assert.Equal(new byte[] { 0, 0, 255, 255 }, new[] { bits[16], bits[17], bits[18], bits[19] });
            Assert.Equal(new byte[] { 255, 255, 255, 255 }, new[] { bits[0], bits[1], bits[2], bits[3] });
        }

        [Fact]
        public void RefusesUnknownIdsAndFiles()
        {
            int w = 0, id = 0;
            Assert.Equal(TorreZoStatus.InvalidParameter, FrameCacheModule.GetWidth(987654, ref w));
            Assert.Equal(TorreZoStatus.InvalidParameter, FrameCacheModule.SaveAsPng(987654, Path.GetTempFileName()));
            Assert.Equal(TorreZoStatus.InvalidParameter, FrameCacheModule.ReleaseImage(987654));
            string text = Path.GetTempFileName();
            File.WriteAllText(text, "not a picture");
            Assert.Equal(TorreZoStatus.UnsupportedImageFormat, FrameCacheModule.CreateImageFromFile(ref id, text, false, false, true, null, false, true));
            Assert.Equal(TorreZoStatus.FileNotFound, FrameCacheModule.CreateImageFromFile(ref id, text + ".missing", false, false, true, null, false, true));
            Assert.Equal(0, id);
        }
    }
}
