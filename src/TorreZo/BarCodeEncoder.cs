using System.Text;

namespace TorreZo
{
    /// <summary>
    /// Turns barcode values into module patterns for DrawEanBars: "1" is a bar module, "0" a space
    /// module, "+" makes the following bars longer (EAN-13 guard bars) and "-" ends that. EAN-13,
    /// interleaved 2 of 5, Code 39 and Code 128 follow their public standards; wide elements of
    /// 2 of 5 and Code 39 are three modules. An invalid value gives an empty pattern.
    /// </summary>
    internal class BarCodeEncoder
    {
        private static readonly string[] EanL = { "0001101", "0011001", "0010011", "0111101", "0100011", "0110001", "0101111", "0111011", "0110111", "0001011" };
        private static readonly string[] EanG = { "0100111", "0110011", "0011011", "0100001", "0011101", "0111001", "0000101", "0010001", "0001001", "0010111" };
        private static readonly string[] EanR = { "1110010", "1100110", "1101100", "1000010", "1011100", "1001110", "1010000", "1000100", "1001000", "1110100" };
        private static readonly string[] EanParity = { "LLLLLL", "LLGLGG", "LLGGLG", "LLGGGL", "LGLLGG", "LGGLLG", "LGGGLL", "LGLGLG", "LGLGGL", "LGGLGL" };

        // Interleaved 2 of 5: the five elements of each digit, 1 = wide.
        private static readonly string[] Itf = { "00110", "10001", "01001", "11000", "00101", "10100", "01100", "00011", "10010", "01010" };

        // Code 39: the characters in check-value order and their nine elements (bar first), 1 = wide.
        private const string Code39Chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";
        private static readonly string[] Code39 =
        {
            "000110100", "100100001", "001100001", "101100000", "000110001", "100110000", "001110000", "000100101", "100100100", "001100100",
            "100001001", "001001001", "101001000", "000011001", "100011000", "001011000", "000001101", "100001100", "001001100", "000011100",
            "100000011", "001000011", "101000010", "000010011", "100010010", "001010010", "000000111", "100000110", "001000110", "000010110",
            "110000001", "011000001", "111000000", "010010001", "110010000", "011010000", "010000101", "110000100", "011000100", "010101000",
            "010100010", "010001010", "000101010",
        };
        private const string Code39Star = "010010100";

        // Code 128: the widths (bar, space, bar, space, bar, space) of symbols 0-105, then the stop.
        private static readonly string[] Code128 =
        {
            "212222", "222122", "222221", "121223", "121322", "131222", "122213", "122312", "132212", "221213",
            "221312", "231212", "112232", "122132", "122231", "113222", "123122", "123221", "223211", "221132",
            "221231", "213212", "223112", "312131", "311222", "321122", "321221", "312212", "322112", "322211",
            "212123", "212321", "232121", "111323", "131123", "131321", "112313", "132113", "132311", "211313",
            "231113", "231311", "112133", "112331", "132131", "113123", "113321", "133121", "313121", "211331",
            "231131", "213113", "213311", "213131", "311123", "311321", "331121", "312113", "312311", "332111",
            "314111", "221411", "431111", "111224", "111422", "121124", "121421", "141122", "141221", "112214",
            "112412", "122114", "122411", "142112", "142211", "241211", "221114", "413111", "241112", "134111",
            "111242", "121142", "121241", "114212", "124112", "124211", "411212", "421112", "421211", "212141",
            "214121", "412121", "111143", "111341", "131141", "114113", "114311", "411113", "411311", "113141",
            "114131", "311141", "411131", "211412", "211214", "211232", "2331112",
        };
        private const int Code128StartB = 104;
        private const int Code128Stop = 106;

        private static bool IsDigits(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return false;
            }
            foreach (char c in code)
            {
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>The check digit of the first 12 digits: weights 1 and 3 from the left.</summary>
        private static int Ean13CheckDigit(string code)
        {
            int sum = 0;
            for (int i = 0; i < 12; i++)
            {
                sum += (code[i] - '0') * (i % 2 == 0 ? 1 : 3);
            }
            return (10 - sum % 10) % 10;
        }

        public bool IsValidEan13(string code)
        {
            return code != null && code.Length == 13 && IsDigits(code) && Ean13CheckDigit(code) == code[12] - '0';
        }

        /// <summary>Returns the 12 digits with their check digit appended ("" when they are not 12 digits).</summary>
        public string AddEan13CheckDigit(ref string code)
        {
            if (code == null || code.Length != 12 || !IsDigits(code))
            {
                return "";
            }
            return code + Ean13CheckDigit(code).ToString();
        }

        /// <summary>The 95 modules of a valid 13-digit code, with the guard bars lengthened.</summary>
        public string EncodeEan13(string code)
        {
            if (!IsValidEan13(code))
            {
                return "";
            }
            string parity = EanParity[code[0] - '0'];
            var pattern = new StringBuilder("+101-");
            for (int i = 1; i <= 6; i++)
            {
                int digit = code[i] - '0';
                pattern.Append(parity[i - 1] == 'L' ? EanL[digit] : EanG[digit]);
            }
            pattern.Append("+01010-");
            for (int i = 7; i <= 12; i++)
            {
                pattern.Append(EanR[code[i] - '0']);
            }
            pattern.Append("+101-");
            return pattern.ToString();
        }

        /// <summary>The interleaved 2 of 5 check digit: weights 3 and 1 from the rightmost digit ("" when not digits).</summary>
        public string Get25iCheckDigit(string code)
        {
            if (!IsDigits(code))
            {
                return "";
            }
            int sum = 0;
            for (int i = 0; i < code.Length; i++)
            {
                sum += (code[code.Length - 1 - i] - '0') * (i % 2 == 0 ? 3 : 1);
            }
            return ((10 - sum % 10) % 10).ToString();
        }

        /// <summary>
        /// Interleaved 2 of 5, optionally with its check digit. An odd number of digits gets a
        /// leading zero, as the symbology encodes digits in pairs (bars, then spaces).
        /// </summary>
        public string Encode25i(string code, bool addCheckSum)
        {
            if (!IsDigits(code))
            {
                return "";
            }
            if (addCheckSum)
            {
                code += Get25iCheckDigit(code);
            }
            if (code.Length % 2 == 1)
            {
                code = "0" + code;
            }
            var pattern = new StringBuilder("1010");
            for (int i = 0; i < code.Length; i += 2)
            {
                string bars = Itf[code[i] - '0'];
                string spaces = Itf[code[i + 1] - '0'];
                for (int e = 0; e < 5; e++)
                {
                    pattern.Append(bars[e] == '1' ? "111" : "1");
                    pattern.Append(spaces[e] == '1' ? "000" : "0");
                }
            }
            pattern.Append("11101");
            return pattern.ToString();
        }

        /// <summary>The Code 39 modulo-43 check character ("" when a character has no Code 39 symbol).</summary>
        public string Get39CheckCharacter(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return "";
            }
            int sum = 0;
            foreach (char c in code.ToUpperInvariant())
            {
                int value = Code39Chars.IndexOf(c);
                if (value < 0)
                {
                    return "";
                }
                sum += value;
            }
            return Code39Chars[sum % 43].ToString();
        }

        /// <summary>Code 39 between its start/stop characters, optionally with the check character; lower case is taken as upper.</summary>
        public string Encode39(string code, bool addCheckSum)
        {
            string check = Get39CheckCharacter(code);
            if (check.Length == 0)
            {
                return "";
            }
            code = code.ToUpperInvariant();
            if (addCheckSum)
            {
                code += check;
            }
            var pattern = new StringBuilder();
            AppendCode39(pattern, Code39Star);
            foreach (char c in code)
            {
                pattern.Append('0');
                AppendCode39(pattern, Code39[Code39Chars.IndexOf(c)]);
            }
            pattern.Append('0');
            AppendCode39(pattern, Code39Star);
            return pattern.ToString();
        }

        private static void AppendCode39(StringBuilder pattern, string elements)
        {
            for (int e = 0; e < 9; e++)
            {
                char module = e % 2 == 0 ? '1' : '0';
                pattern.Append(module, elements[e] == '1' ? 3 : 1);
            }
        }

        /// <summary>Code 128 in code set B (ASCII 32-126), with its modulo-103 check symbol and the stop.</summary>
        public string Encode128(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return "";
            }
            var symbols = new System.Collections.Generic.List<int> { Code128StartB };
            int check = Code128StartB;
            for (int i = 0; i < code.Length; i++)
            {
                if (code[i] < ' ' || code[i] > '~')
                {
                    return "";
                }
                int value = code[i] - ' ';
                symbols.Add(value);
                check += value * (i + 1);
            }
            symbols.Add(check % 103);
            symbols.Add(Code128Stop);
            var pattern = new StringBuilder();
            foreach (int symbol in symbols)
            {
                string widths = Code128[symbol];
                for (int e = 0; e < widths.Length; e++)
                {
                    pattern.Append(e % 2 == 0 ? '1' : '0', widths[e] - '0');
                }
            }
            return pattern.ToString();
        }
    }
}
