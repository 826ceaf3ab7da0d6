/*
 * Exercises the imaging library end to end through xUnit, with each test writing its own input
 * files into a private temporary folder and reading them back. Bitmaps from MakeBitmap and TIFFs
 * from MakeTiff feed the image collection, the decoders found by content, the encoders chosen by
 * extension, TiffFile page editing and XMP metadata. The last test checks that damaged files,
 * unknown formats and bad indices raise the expected exceptions. Every test depends on the folder
 * that the constructor creates and that Dispose deletes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Vintasoft.Imaging;
using Vintasoft.Imaging.Decoders;
using Vintasoft.Imaging.Encoders;
using Vintasoft.Imaging.Tiff;
using Xunit;

namespace Imaging.Tests
{
    // Vintasoft.Imaging: images and collections, decoders, encoders,
    // TiffFile, XMP metadata; each test makes its own input files.
    public class VintasoftImagingTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own folder under the
        /// system temp path, named with a fresh GUID so that parallel runs do not collide.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "vsimg-" + Guid.NewGuid().ToString("N"));

        public VintasoftImagingTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Only IOException is swallowed, so a file still held open does not fail a test that
            // already passed; other exceptions still propagate.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        string PathOf(string name)
        {
            return Path.Combine(dir, name);
        }

        static Bitmap MakeBitmap(int width, int height, Color color)
        {
            // A 24-bit bitmap with every pixel set to one colour and a fixed 150 dpi, which later
            // tests check as HorizontalResolution, VerticalResolution and the XResolution tag.
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(bitmap))
                g.Clear(color);
            bitmap.SetResolution(150, 150);
            return bitmap;
        }

        string MakeTiff(string name, params Size[] sizes)
        {
            string path = PathOf(name);
            // The using block disposes the TiffFile before the path is returned, so callers reopen
            // a finished file. Each size becomes one red page, added in order.
            using (TiffFile file = new TiffFile(path, true))
            {
                foreach (Size size in sizes)
                    using (Bitmap page = MakeBitmap(size.Width, size.Height, Color.Red))
                        file.Pages.Add(page);
            }
            return path;
        }

        // GIF with a 3x2 logical screen and two frames (1x1 and 2x1), LZW data made by hand.
        static readonly byte[] TwoFrameGif =
        {
            0x47, 0x49, 0x46, 0x38, 0x39, 0x61, 3, 0, 2, 0, 0x80, 0, 0,
            0, 0, 0, 255, 255, 255,
            0x21, 0xF9, 4, 0, 10, 0, 0, 0,
            0x2C, 0, 0, 0, 0, 1, 0, 1, 0, 0, 2, 2, 0x44, 0x01, 0,
            0x21, 0xF9, 4, 0, 10, 0, 0, 0,
            0x2C, 1, 0, 1, 0, 2, 0, 1, 0, 0, 2, 2, 0x4C, 0x0A, 0,
            0x3B,
        };

        // An EMF of a header and an end record (bounds 40x20 pixels), and a WMF of a header, window
        // origin and extent, and an end record.
        static byte[] Metafile(bool emf)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(stream);
            // BinaryWriter writes little-endian, as 32-bit words for the EMF and 16-bit words for
            // the WMF.
            if (emf)
                foreach (int word in new[] { 1, 88, 0, 0, 39, 19, 0, 0, 1058, 529, 0x464D4520, 0x10000, 108, 2, 1, 0, 0, 0, 1024, 768, 271, 203, 14, 20, 0, 16, 20 })
                    w.Write(word);
            else
                foreach (short word in new short[] { 1, 9, 0x300, 22, 0, 0, 5, 0, 0, 5, 0, 0x20B, 0, 0, 5, 0, 0x20C, 20, 40, 3, 0, 0 })
                    w.Write(word);
            // ToArray returns the whole buffer whatever the stream position is.
            return stream.ToArray();
        }

        [Fact]
        public void ImageCollection_AddsInsertsRemovesWithEventsAndSaves()
        {
            string tiff = MakeTiff("three.tif", new Size(10, 8), new Size(12, 9), new Size(14, 10));
            ImageCollection images = new ImageCollection();
            object added = null;
            CollectionChangeAction lastAction = CollectionChangeAction.Refresh;
            // Only the last event is kept, so each assertion below refers to the most recent
            // change.
            images.CollectionChanged += (s, e) => { lastAction = e.Action; added = e.Element; };

            images.Add(tiff);
            Assert.Equal(3, images.Count);
            // A three-page TIFF raises one event whose Element is an array holding the three
            // pages, not one event per page.
            Assert.Equal(3, ((VintasoftImage[])added).Length);
            using (Image page2 = images[1].GetImage())
                Assert.Equal(new Size(12, 9), page2.Size);

            using (Bitmap blue = MakeBitmap(5, 4, Color.Blue))
                images.Insert(0, blue);
            Assert.Equal(4, images.Count);
            // For a single insert, Element is the inserted image itself.
            Assert.Same(images[0], added);
            // The resolution comes from the 150 dpi that MakeBitmap sets.
            Assert.Equal(150f, images[0].HorizontalResolution);

            bool changed = false, saving = false;
            images[0].ImageChanged += (s, e) => changed = true;
            images[0].ImageSaving += (s, e) => saving = true;
            // SetImage replaces the content of the image at index 0, so the saved file below must
            // show green at 6x6 rather than blue at 5x4.
            using (Bitmap green = MakeBitmap(6, 6, Color.Green))
                images[0].SetImage(green);
            Assert.True(changed);

            string png = PathOf("saved.png");
            // The PNG encoder is picked from the extension, and the save raises ImageSaving on
            // that image.
            images[0].Save(png);
            Assert.True(saving);
            using (Image saved = Image.FromFile(png))
            {
                Assert.Equal(new Size(6, 6), saved.Size);
                Assert.Equal(Color.Green.ToArgb(), ((Bitmap)saved).GetPixel(3, 3).ToArgb());
            }

            VintasoftImage removed = images[0];
            images.RemoveAt(0);
            Assert.Equal(CollectionChangeAction.Remove, lastAction);
            // On RemoveAt the event carries the removed image, so `added` is now the image taken
            // out.
            Assert.Same(removed, added);
            Assert.Equal(3, images.Count);
            // Index 9 is beyond Count (3), so Insert throws before the collection changes.
            Assert.Throws<ArgumentOutOfRangeException>(() => images.Insert(9, new Bitmap(1, 1)));
            images.Dispose();
            // Disposing the collection also empties it.
            Assert.Equal(0, images.Count);
        }

        [Fact]
        public void Decoders_DetectAndDecodeEachFormat()
        {
            // The same red 20x10 bitmap is saved in three formats, so every decoder below must
            // report the same size.
            using (Bitmap bitmap = MakeBitmap(20, 10, Color.Red))
            {
                bitmap.Save(PathOf("a.bmp"), ImageFormat.Bmp);
                bitmap.Save(PathOf("a.jpg"), ImageFormat.Jpeg);
                bitmap.Save(PathOf("a.png"), ImageFormat.Png);
            }
            File.WriteAllBytes(PathOf("a.gif"), TwoFrameGif);
            MakeTiff("a.tif", new Size(20, 10), new Size(7, 5));
            using (FileStream icon = File.Create(PathOf("a.ico")))
                SystemIcons.Application.Save(icon);

            // libgdiplus writes a BMP at 3780 pixels per metre (96 dpi) and a JPEG with an aspect ratio only (JFIF units 0).
            ImageCollection files = new ImageCollection();
            files.Add(PathOf("a.bmp"));
            files.Add(PathOf("a.jpg"));
            // The last argument is a precision of one decimal place, since 3780 pixels per metre
            // is not exactly 96 dpi.
            Assert.Equal(96, files[0].VerticalResolution, 1);
            Assert.Equal(0f, files[1].HorizontalResolution);

            // FindDecoderType and FindDecoder get the format from the file's content.
            Assert.Equal(DecoderType.Bmp, AvailableDecoders.FindDecoderType(PathOf("a.bmp")));
            Assert.Equal(DecoderType.Tiff, AvailableDecoders.FindDecoderType(PathOf("a.tif")));
            foreach (string name in new[] { "a.bmp", "a.jpg", "a.png" })
            {
                DecoderBase decoder = AvailableDecoders.FindDecoder(PathOf(name));
                Assert.Equal(new Size(20, 10), new Size(decoder.Width, decoder.Height));
                using (Image image = decoder.CurrentImage)
                    Assert.Equal(new Size(20, 10), image.Size);
            }
            // 24 bits, matching the 24bpp format that MakeBitmap uses.
            Assert.Equal(24, AvailableDecoders.FindDecoder(PathOf("a.png")).BitsPerPixel);
            // A grey JPEG's frame header has one component, so its body is 11 bytes, not 17.
            byte[] grey = { 0xFF, 0xD8, 0xFF, 0xC0, 0, 11, 8, 0, 10, 0, 20, 1, 1, 0x11, 0, 0xFF, 0xD9 };
            // A decoder can also be found from a stream that has no file name at all.
            DecoderBase greyJpeg = AvailableDecoders.FindDecoder(new MemoryStream(grey));
            Assert.Equal(new Size(20, 10), new Size(greyJpeg.Width, greyJpeg.Height));
            Assert.Equal(8, greyJpeg.BitsPerPixel);

            using (FileStream gifStream = File.OpenRead(PathOf("a.gif")))
            {
                DecoderBase gif = AvailableDecoders.FindDecoder(gifStream);
                Assert.IsType<GifDecoder>(gif);
                // Width and Height describe the current frame. Frame 0 reports the 3x2 logical
                // screen, while frame 1 reports its own 2x1 size.
                Assert.Equal(2, gif.FrameCount);
                Assert.Equal(new Size(3, 2), new Size(gif.Width, gif.Height));
                gif.CurrentFrame = 1;
                Assert.Equal(new Size(2, 1), new Size(gif.Width, gif.Height));
                Assert.Equal(1, gif.BitsPerPixel);
            }
            ImageCollection frames = new ImageCollection();
            frames.Add(PathOf("a.gif"));
            Assert.Equal(2, frames.Count);
            // The frame is copied into a Bitmap so that GetPixel can be called. Reading (1,1)
            // means GetImage must return a frame at least two rows high, not the bare 2x1 frame.
            using (Bitmap frame = new Bitmap(frames[1].GetImage()))
                Assert.Equal(Color.White.ToArgb(), frame.GetPixel(1, 1).ToArgb());

            DecoderBase tiff = AvailableDecoders.FindDecoder(PathOf("a.tif"));
            Assert.Equal(2, tiff.FrameCount);
            // Setting CurrentFrame makes CurrentImage return the second page, 7x5.
            tiff.CurrentFrame = 1;
            using (Image page = tiff.CurrentImage)
                Assert.Equal(new Size(7, 5), page.Size);
            tiff.Dispose();

            File.WriteAllBytes(PathOf("a.emf"), Metafile(true));
            File.WriteAllBytes(PathOf("a.wmf"), Metafile(false));
            DecoderBase emf = AvailableDecoders.FindDecoder(PathOf("a.emf"));
            Assert.IsType<EmfDecoder>(emf);
            // For the EMF only a lower bound on the size is checked.
            Assert.True(emf.Width >= 40 && emf.Height >= 20);
            DecoderBase wmf = AvailableDecoders.FindDecoder(PathOf("a.wmf"));
            Assert.IsType<WmfDecoder>(wmf);
            using (Image image = wmf.CurrentImage)
                Assert.Equal(image.Size, new Size(wmf.Width, wmf.Height));

            DecoderBase ico = AvailableDecoders.FindDecoder(PathOf("a.ico"));
            Assert.IsType<IconDecoder>(ico);
            // The icon decoder reports the width of the icon saved above.
            Assert.Equal(SystemIcons.Application.Width, ico.Width);
            Assert.Equal(DecoderType.Emf, AvailableDecoders.FindDecoderType(PathOf("a.emf")));
            Assert.Equal(DecoderType.Wmf, AvailableDecoders.FindDecoderType(PathOf("a.wmf")));
            Assert.Equal(DecoderType.Icon, AvailableDecoders.FindDecoderType(PathOf("a.ico")));
        }

        [Fact]
        public void Decoders_ReadTheSameFileFromAStream()
        {
            using (Bitmap bitmap = MakeBitmap(9, 4, Color.Red))
                bitmap.Save(PathOf("s.png"), ImageFormat.Png);
            // This checks the stream path of FindDecoder against a PNG that exists as a file.
            using (FileStream stream = File.OpenRead(PathOf("s.png")))
            {
                DecoderBase decoder = AvailableDecoders.FindDecoder(stream);
                Assert.Equal(9, decoder.Width);
                using (Image image = decoder.CurrentImage)
                    Assert.Equal(new Size(9, 4), image.Size);
            }
        }

        [Fact]
        public void Encoders_SaveEachFormatAndReadBack()
        {
            VintasoftImage image;
            using (Bitmap bitmap = MakeBitmap(16, 12, Color.Blue))
                image = new VintasoftImage(bitmap);
            // Each file name selects its encoder by extension and is read back through the decoder
            // found by content.
            foreach (string name in new[] { "e.bmp", "e.gif", "e.jpg", "e.png", "e.tif" })
            {
                string path = PathOf(name);
                image.Save(path);
                DecoderBase decoder = AvailableDecoders.FindDecoder(path);
                Assert.NotNull(decoder);
                Assert.Equal(new Size(16, 12), new Size(decoder.Width, decoder.Height));
                using (Bitmap back = new Bitmap(decoder.CurrentImage))
                {
                    Color c = back.GetPixel(8, 6);
                    // The loose bounds accept any colour that is clearly blue, not an exact match.
                    // The message names the format and the colour read.
                    Assert.True(c.B > 200 && c.R < 60, name + " " + c);
                }
                decoder.Dispose();
            }

            MemoryStream stream = new MemoryStream();
            // Here an encoder is passed explicitly, so the extension plays no part and the TIFF
            // must be stored with JPEG compression.
            image.Save(stream, new TiffEncoder { Compression = TiffCompression.JPEG });
            // The stream is rewound so that TiffFile reads what was just written.
            stream.Position = 0;
            using (TiffFile file = new TiffFile(stream))
            {
                Assert.Equal(TiffCompression.JPEG, file.Pages[0].Compression);
                using (Bitmap back = (Bitmap)file.Pages[0].GetImage())
                    Assert.True(back.GetPixel(8, 6).B > 200);
            }
            // An unknown extension makes FindEncoder return null, and Save then throws
            // ArgumentException.
            Assert.Null(AvailableEncoders.FindEncoder("x.xyz"));
            Assert.Throws<ArgumentException>(() => image.Save(PathOf("x.xyz")));
        }

        [Fact]
        public void TiffFile_ThreePagesInsertRemoveTagsAndProgress()
        {
            string path = MakeTiff("t.tif", new Size(10, 8), new Size(12, 9), new Size(14, 10));
            using (TiffFile file = new TiffFile(path))
            {
                Assert.Equal(3, file.Pages.Count);
                TiffPage page = file.Pages[1];
                Assert.Equal(12, page.Width);
                Assert.Equal(9, page.Height);
                Assert.Equal(150f, page.HorizontalResolution);
                // The tag data is read as an Array and passed through Convert, so the test works
                // whatever integer type the tag holds.
                Assert.Equal(12, Convert.ToInt32(((Array)page.Tags.FindTag(TiffTagId.ImageWidth).ReferencedData).GetValue(0)));
                Rational[] xres = (Rational[])page.Tags.FindTag(TiffTagId.XResolution).ReferencedData;
                // Integer division of the rational gives the dpi, for example 150/1 or 300/2 both
                // give 150.
                Assert.Equal(150L, xres[0].Numerator / xres[0].Denominator);

                int progress = 0;
                // Only the last reported percentage is kept, so the insert must end its progress
                // at 100.
                file.ProgressChanged += (s, e) => progress = e.PercentComplete;
                using (Bitmap inserted = MakeBitmap(30, 20, Color.Yellow))
                    file.Pages.Insert(1, inserted);
                Assert.Equal(100, progress);
                file.Pages.RemoveAt(0);
                Assert.Equal(3, file.Pages.Count);
                // After page 0 is removed, the page inserted at index 1 becomes page 0.
                Assert.Equal(30, file.Pages[0].Width);
            }
            // Reopening the file shows that the insert and removal were written to disk, with page
            // widths 30, 12 and 14.
            using (TiffFile file = new TiffFile(path))
            {
                Assert.Equal(new[] { 30, 12, 14 }, new[] { file.Pages[0].Width, file.Pages[1].Width, file.Pages[2].Width });
                using (Bitmap first = (Bitmap)file.Pages[0].GetImage())
                {
                    Assert.Equal(new Size(30, 20), first.Size);
                    Assert.Equal(Color.Yellow.ToArgb(), first.GetPixel(15, 10).ToArgb());
                }
                using (Bitmap last = (Bitmap)file.Pages[2].GetImage())
                    Assert.Equal(new Size(14, 10), last.Size);
            }
        }

        [Fact]
        public void TiffFile_AddsPagesToABigEndianFile()
        {
            // A big-endian single-page file: the pages added to it change byte order.
            MemoryStream stream = new MemoryStream();
            Localization.TiffPageWriter.Write(stream, false, 4, 3, new ushort[] { 8, 8, 8 }, 2, 1, new byte[4 * 3 * 3], 72, 72);
            using (TiffFile file = new TiffFile(stream))
            {
                // The test relies on the page written above being big-endian, as the existing
                // comment states.
                Assert.False(file.IsLittleEndian);
                Assert.Equal(new Size(4, 3), new Size(file.Pages[0].Width, file.Pages[0].Height));
                using (Bitmap added = MakeBitmap(5, 7, Color.Blue))
                    file.Pages.Add(added);
            }
            // The stream is rewound so that the second TiffFile reads the file from its start.
            stream.Position = 0;
            using (TiffFile file = new TiffFile(stream))
            {
                Assert.Equal(2, file.Pages.Count);
                // The added page keeps the 150 dpi set by MakeBitmap.
                Assert.Equal(150f, file.Pages[1].VerticalResolution);
                using (Bitmap back = (Bitmap)file.Pages[1].GetImage())
                {
                    Assert.Equal(new Size(5, 7), back.Size);
                    Assert.Equal(Color.Blue.ToArgb(), back.GetPixel(2, 3).ToArgb());
                }
                // The original page must still read correctly after the page was added.
                using (Bitmap first = (Bitmap)file.Pages[0].GetImage())
                    Assert.Equal(Color.Black.ToArgb(), first.GetPixel(1, 1).ToArgb());
            }
        }

        [Fact]
        public void Metadata_XmpAnnotationsAreStoredInTheTiff()
        {
            byte[] xmp = System.Text.Encoding.UTF8.GetBytes("<x:xmpmeta xmlns:x=\"adobe:ns:meta/\"><annotations/></x:xmpmeta>");
            VintasoftImage image;
            using (Bitmap bitmap = MakeBitmap(8, 8, Color.Red))
                image = new VintasoftImage(bitmap);
            // The bytes are set on the image before the save, so the TIFF written by extension
            // must carry them.
            image.Metadata.XmpAnnotations = xmp;
            string path = PathOf("xmp.tif");
            image.Save(path);

            ImageCollection images = new ImageCollection();
            images.Add(path);
            // The XMP must round-trip byte for byte.
            Assert.Equal(xmp, images[0].Metadata.XmpAnnotations);
            // XMP that is not the annotations' own XML gives no annotations.
            Assert.Equal(0, new Vintasoft.Annotation.AnnotationController(images)[0].Count);
            images.Dispose();

            string plain = MakeTiff("plain.tif", new Size(4, 4));
            images = new ImageCollection();
            images.Add(plain);
            // A TIFF without XMP gives null, not an empty array.
            Assert.Null(images[0].Metadata.XmpAnnotations);
            images.Dispose();
        }

        [Fact]
        public void CorruptFilesAndBadIndicesAreRejected()
        {
            File.WriteAllBytes(PathOf("bad-version.tif"), new byte[] { 0x49, 0x49, 43, 0, 8, 0, 0, 0, 0, 0 });
            // Each hand-written header below must make the TiffFile constructor throw
            // TiffFileException rather than return a broken file.
            Assert.Throws<TiffFileException>(() => new TiffFile(PathOf("bad-version.tif")));
            File.WriteAllBytes(PathOf("bad-offset.tif"), new byte[] { 0x49, 0x49, 42, 0, 0, 1, 0, 0, 0, 0 });
            Assert.Throws<TiffFileException>(() => new TiffFile(PathOf("bad-offset.tif")));
            File.WriteAllBytes(PathOf("bad-order.tif"), new byte[] { 0x49, 0x4D, 42, 0, 8, 0, 0, 0 });
            Assert.Throws<TiffFileException>(() => new TiffFile(new MemoryStream(File.ReadAllBytes(PathOf("bad-order.tif")))));
            byte[] truncated = File.ReadAllBytes(MakeTiff("whole.tif", new Size(4, 4)));
            // Per the TIFF layout, byte 4 holds the offset of the first directory. The file is cut
            // 20 bytes past that offset, so the directory is incomplete.
            uint ifd = BitConverter.ToUInt32(truncated, 4);
            Array.Resize(ref truncated, (int)ifd + 20);
            Assert.Throws<TiffFileException>(() => new TiffFile(new MemoryStream(truncated)));

            byte[] gif = (byte[])TwoFrameGif.Clone();
            // Cut to its first 33 bytes, the GIF must make FindDecoder throw an exception rather
            // than return null.
            Array.Resize(ref gif, 33);
            Assert.Throws<Vintasoft.Imaging.ImageProcessing.ImageProcessingException>(() => AvailableDecoders.FindDecoder(new MemoryStream(gif)));

            File.WriteAllBytes(PathOf("unknown.dat"), new byte[] { 1, 2, 3, 4, 5 });
            // For unknown content FindDecoder returns null, while ImageCollection.Add throws
            // ArgumentException.
            Assert.Null(AvailableDecoders.FindDecoder(PathOf("unknown.dat")));
            Assert.Throws<ArgumentException>(() => new ImageCollection().Add(PathOf("unknown.dat")));

            string path = MakeTiff("idx.tif", new Size(4, 4), new Size(5, 5));
            using (TiffFile file = new TiffFile(path))
            {
                TiffPage removed = file.Pages[1];
                // With two pages, inserting at index 3 and removing at index 2 are both out of
                // range.
                Assert.Throws<ArgumentOutOfRangeException>(() => file.Pages.Insert(3, new Bitmap(2, 2)));
                Assert.Throws<ArgumentOutOfRangeException>(() => file.Pages.RemoveAt(2));
                file.Pages.RemoveAt(1);
                // A page object kept after its removal can no longer produce an image.
                Assert.Throws<TiffFileException>(() => removed.GetImage());
                Assert.Throws<NotSupportedException>(() => file.Pages.Clear());
            }
            // Opened as readOnly, the file refuses Add with a TiffFileException.
            using (TiffFile readOnly = new TiffFile(path, false, true))
                Assert.Throws<TiffFileException>(() => readOnly.Pages.Add(new Bitmap(2, 2)));
        }
    }
}
