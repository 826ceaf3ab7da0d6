using App.Rendering;
using Xunit;

namespace Imaging.Tests
{
    // The numbers ColorRGBtoCMYK/ColorCMYKtoRGB and ColorRGBtoCMY/ColorCMYtoRGB rest on.
    public class ColorConversionTests
    {
        [Fact]
        public void RgbToCmykAndBack()
        {
            // Red sits in the low byte. K = 255 - 200 = 55; C = (255-100-55)/(255-55)*255 = 127.5,
            // rounded to 128; M = 63.75, rounded to 64.
            var c = new ColorConverter { Rgb = 100 + 150 * 256 + 200 * 65536 };
            Assert.Equal(new[] { 128, 64, 0, 55 }, new[] { c.Cyan, c.Magenta, c.Yellow, c.Black });

            var back = new ColorConverter();
            back.SetCmykValues(128, 64, 0, 55);
            Assert.Equal(new[] { 100, 150, 200 }, new[] { back.Red, back.Green, back.Blue });
        }

        [Fact]
        public void PureBlackHasAllInksFull()
        {
            var c = new ColorConverter { Rgb = 0 };
            // With K = 255 the divisor 255 - K is zero; the expected answer is every ink at 255.
            Assert.Equal(new[] { 255, 255, 255, 255 }, new[] { c.Cyan, c.Magenta, c.Yellow, c.Black });
        }

        [Fact]
        public void RgbToCmyAndBack()
        {
            var c = new ColorChannels { Argb = 10 + 20 * 256 + 30 * 65536 };
            Assert.Equal(new[] { 245, 235, 225 }, new[] { c.InvertedRed, c.InvertedGreen, c.InvertedBlue });

            // Each channel comes back as 255 minus its inverted value: 255 - 128 = 127.
            c.SetInvertedChannels(0, 255, 128);
            Assert.Equal(new[] { 255, 0, 127 }, new[] { c.Red, c.Green, c.Blue });
        }
    }
}
