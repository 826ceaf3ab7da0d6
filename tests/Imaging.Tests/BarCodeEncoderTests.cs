using TorreZo;
using Xunit;

namespace Imaging.Tests
{
    public class BarCodeEncoderTests
    {
        private static readonly BarCodeEncoder Encoder = new BarCodeEncoder();

        /// <summary>
        /// Counts modules only: the '+' and '-' marks around the guards are not bars or spaces, so
        /// "+101-" counts as 3.
        /// </summary>
        private static int Modules(string pattern) => pattern.Replace("+", "").Replace("-", "").Length;

        [Fact]
        public void Ean13CheckDigitAndValidity()
        {
            string code = "400638133393";
            // Worked check digit: weights 1,3,1,3... over the 12 digits give
            // 4+0+0+18+3+24+1+9+3+9+9+9 = 89, and (10 - 89 % 10) % 10 = 1.
            Assert.Equal("4006381333931", Encoder.AddEan13CheckDigit(ref code));
            Assert.True(Encoder.IsValidEan13("5901234123457"));
            Assert.False(Encoder.IsValidEan13("5901234123458"));
            Assert.False(Encoder.IsValidEan13("590123412345"));
            // A wrong check digit gives an empty pattern, not an exception.
            Assert.Equal("", Encoder.EncodeEan13("5901234123458"));
        }

        [Fact]
        public void Ean13PatternHasGuardsAndParityOfFirstDigit()
        {
            string pattern = Encoder.EncodeEan13("5901234123457");
            // 95 = 3 start guard + 6 x 7 left digits + 5 centre guard + 6 x 7 right digits + 3 end
            // guard.
            Assert.Equal(95, Modules(pattern));
            Assert.StartsWith("+101-", pattern);
            Assert.Contains("+01010-", pattern);
            // First digit 5 gives the parity LGGLLG: digit 9 in L, digit 0 in G.
            Assert.Equal("0001011" + "0100111", pattern.Substring(5, 14));
            // The right half starts with digit 1 in R.
            Assert.Equal("1100110", pattern.Substring(5 + 42 + 7, 7));
        }

        [Fact]
        public void Code39WithStartStopAndModulo43Check()
        {
            // C=12, O=24, D=13, E=14, 3=3, 9=9 sum to 75; 75 mod 43 = 32, the index of W after 0-9
            // and A-V.
            Assert.Equal("W", Encoder.Get39CheckCharacter("CODE39"));
            string star = "100010111011101";
            // Lower case is accepted: "a" comes out as the pattern of A.
            string pattern = Encoder.Encode39("a", false);
            // *A*: three 15-module characters and two gaps; A is wide bar, narrow..., wide bar last.
            Assert.Equal(47, pattern.Length);
            Assert.StartsWith(star, pattern);
            Assert.EndsWith(star, pattern);
            // Offset 16 skips the 15-module start character and the one-module gap.
            Assert.Equal("111010100010111", pattern.Substring(16, 15));
            // The check character adds one more 15-module character and its gap: 16 modules.
            Assert.Equal(47 + 16, Encoder.Encode39("A", true).Length);
            // '_' is outside the Code 39 set, so the whole result is empty.
            Assert.Equal("", Encoder.Encode39("a_b", false));
        }

        [Fact]
        public void Interleaved2of5PadsOddLengthAndAddsCheckDigit()
        {
            // Weights 3,1,3... from the right: 7x3+6+5x3+4+3x3+2+1x3 = 60, so the check digit is
            // 0.
            Assert.Equal("0", Encoder.Get25iCheckDigit("1234567"));
            string padded = Encoder.Encode25i("123", false);
            // An odd count of digits is padded with a leading 0, since digits are encoded in
            // pairs.
            Assert.Equal(Encoder.Encode25i("0123", false), padded);
            Assert.StartsWith("1010", padded);
            Assert.EndsWith("11101", padded);
            // Start 4, two digit pairs of 18 modules each, stop 5.
            Assert.Equal(4 + 2 * 18 + 5, padded.Length);
            // Seven digits plus the check digit make eight, so no padding is added.
            Assert.Equal(Encoder.Encode25i("12345670", false), Encoder.Encode25i("1234567", true));
            Assert.Equal("", Encoder.Encode25i("12a", false));
        }

        [Fact]
        public void Code128SetBWithModulo103Check()
        {
            string pattern = Encoder.Encode128("ABC");
            // Start B, A, B, C, check symbol 1 ((104 + 33 + 68 + 105) mod 103), stop.
            Assert.Equal(5 * 11 + 13, pattern.Length);
            Assert.StartsWith("11010010000", pattern);
            // Offset 44 is 4 x 11: after start B, A, B and C comes the check symbol.
            Assert.Equal("11001101100", pattern.Substring(44, 11));
            Assert.EndsWith("1100011101011", pattern);
            // é has no Code 128 set B value, so the result is empty.
            Assert.Equal("", Encoder.Encode128("\u00e9"));
        }
    }
}
