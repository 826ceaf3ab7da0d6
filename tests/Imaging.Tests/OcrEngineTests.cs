using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using App.Rendering;
using TorreZo;
using Xunit;

namespace Imaging.Tests
{
    // Recognition through OcrEngine and the Tesseract plug-in as TorreZoImaging.ConversionAndOcr.cs calls them.
    public class OcrEngineTests
    {
        /// <summary>
        /// Digits and both letter cases, with no punctuation.
        /// </summary>
        private const string Letters = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

        [Fact]
        public void ReadsTwoLinesWithBoxesAndConfidences()
        {
            var chars = Recognize(Words(), null);
            Assert.Equal(new[] { "Hello world 42", "Second line" }, Lines(chars));
            Assert.All(chars, c =>
            {
                Assert.InRange(c.LeftPos, 0, c.RightPos);
                Assert.InRange(c.RightPos, c.LeftPos, 600);
                Assert.InRange(c.Top, 0, c.Bottom);
                Assert.InRange(c.Bottom, c.Top, 200);
                // Every box must lie inside the 600 x 200 picture, and every confidence must be at
                // least 1.
                Assert.InRange(c.confidence, 1, 255);
            });
        }

        [Fact]
        public void AWhitelistWithoutLettersKeepsOnlyTheDigits()
        {
            // Only the digits survive, and no blanks are added between them.
            Assert.Equal("42", string.Concat(Recognize(Words(), "0123456789").Select(c => (char)c.char_code)));
        }

        [Fact]
        public void AnEmptyPictureGivesNoCharacters()
        {
            var blank = new Bitmap(300, 100);
            using (var g = Graphics.FromImage(blank))
                g.Clear(Color.White);
            Assert.Empty(Recognize(blank, null));
        }

        [Fact]
        public void TextTurnedAQuarterIsReadWorseThanUpright()
        {
            var upright = Recognize(Words(), Letters);
            var turned = Words();
            turned.RotateFlip(RotateFlipType.Rotate90FlipNone);
            var sideways = Recognize(turned, Letters);
            // Tesseract may read nothing sideways. The empty case is checked first because Average
            // throws on an empty sequence.
            Assert.True(sideways.Length == 0 || sideways.Average(c => c.confidence) < upright.Average(c => c.confidence));
        }

        // A few words in a large plain font on white, on two lines.
        private static Bitmap Words()
        {
            var picture = new Bitmap(600, 200);
            using (var g = Graphics.FromImage(picture))
            using (var font = new Font(FontFamily.GenericSansSerif, 32))
            {
                g.Clear(Color.White);
                g.DrawString("Hello world 42", font, Brushes.Black, 10, 20);
                g.DrawString("Second line", font, Brushes.Black, 10, 110);
            }
            return picture;
        }

        private static TesseractPlugin.TESSERACTOCRPLUG_CHAR[] Recognize(Bitmap picture, string whiteList)
        {
            string path = Path.GetTempFileName();
            picture.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            int imageId = 0;
            FrameCacheModule.CreateImageFromFile(ref imageId, path, false, false, true, null, false, true);
            var engine = new OcrEngine();
            IntPtr handle = IntPtr.Zero;
            int count = 0;
            try
            {
                Assert.Equal(TorreZoStatus.OK, engine.Recognize(imageId, 0, 0, picture.Width, picture.Height, TesseractDictionary.TesseractDictionaryEnglish, "", whiteList, ref handle, ref count, 1));
                var chars = new TesseractPlugin.TESSERACTOCRPLUG_CHAR[count];
                // The handle is locked only when there are records. They follow one another at a
                // stride of the struct's marshalled size.
                IntPtr records = count > 0 ? KernelApi.GlobalLock(handle) : IntPtr.Zero;
                for (int i = 0; i < count; i++)
                    chars[i] = Marshal.PtrToStructure<TesseractPlugin.TESSERACTOCRPLUG_CHAR>(records + i * Marshal.SizeOf(chars[0]));
                if (count > 0)
                    KernelApi.GlobalUnlock(handle);
                return chars;
            }
            finally
            {
                // Runs even when an assertion fails, so results, image ids and temp files don't
                // pile up across tests.
                engine.FreeResults();
                FrameCacheModule.ReleaseImage(imageId);
                File.Delete(path);
            }
        }

        private static string[] Lines(TesseractPlugin.TESSERACTOCRPLUG_CHAR[] chars)
        {
            // blanks holds the spaces before a character, so joining a line's characters rebuilds
            // "Hello world 42".
            return chars.GroupBy(c => c.Line).OrderBy(g => g.Key)
                .Select(g => string.Concat(g.Select(c => new string(' ', c.blanks) + (char)c.char_code))).ToArray();
        }
    }
}
