using System;

namespace App.Rendering
{
    /// <summary>
    /// Colour reduction for 8-bit output: Quantize builds a palette from a 24-bit buffer (the most
    /// used colours, at 5 bits per channel), GetColorIndex maps a colour to its nearest entry.
    /// </summary>
    internal static class PixelProcessor
    {
        /// <summary>The highest palette index that Quantize filled.</summary>
        public static int PaletteMaxIndex;

        private static byte[] paletteBlue = new byte[0];
        private static byte[] paletteGreen = new byte[0];
        private static byte[] paletteRed = new byte[0];
        private static readonly int[] nearest = new int[32768];

        private static int BinOf(byte blue, byte green, byte red)
        {
            // Red takes the highest bits: blue 255, green 0, red 8 gives 1 << 10 | 31 = 1055.
            return (red >> 3) << 10 | (green >> 3) << 5 | blue >> 3;
        }

        /// <summary>
        /// bits holds height rows of rowBytes bytes, each BGR pixels followed by padding bytes.
        /// At most colorCount colours are kept, and no more than 2^maxBits.
        /// </summary>
        public static void Quantize(int rowBytes, int height, int padding, ref byte[] bits, int colorCount, int maxBits)
        {
            // Example: colorCount 300 with maxBits 8 keeps 256; a colorCount of 0 or less keeps 1.
            colorCount = Math.Max(1, Math.Min(colorCount, 1 << maxBits));
            long[] count = new long[32768];
            long[] sumB = new long[32768];
            long[] sumG = new long[32768];
            long[] sumR = new long[32768];
            for (int y = 0; y < height; y++)
            {
                int row = y * rowBytes;
                for (int x = row; x < row + rowBytes - padding; x += 3)
                {
                    int bin = BinOf(bits[x], bits[x + 1], bits[x + 2]);
                    count[bin]++;
                    sumB[bin] += bits[x];
                    sumG[bin] += bits[x + 1];
                    sumR[bin] += bits[x + 2];
                }
            }
            int[] bins = new int[32768];
            for (int i = 0; i < bins.Length; i++)
            {
                bins[i] = i;
            }
            long[] order = (long[])count.Clone();
            Array.Sort(order, bins);
            // Array.Sort orders bins by count ascending, and reversing puts the most used first.
            // Equal counts come out in no set order.
            Array.Reverse(bins);
            int used = 0;
            // Stops at the first empty bin, so the palette never holds a colour absent from the
            // image.
            while (used < colorCount && used < bins.Length && count[bins[used]] > 0)
            {
                used++;
            }
            // An empty image still gets one entry; with n clamped to 1, that entry is 0,0,0.
            used = Math.Max(used, 1);
            paletteBlue = new byte[used];
            paletteGreen = new byte[used];
            paletteRed = new byte[used];
            for (int i = 0; i < used; i++)
            {
                long n = Math.Max(count[bins[i]], 1);
                paletteBlue[i] = (byte)(sumB[bins[i]] / n);
                paletteGreen[i] = (byte)(sumG[bins[i]] / n);
                paletteRed[i] = (byte)(sumR[bins[i]] / n);
            }
            PaletteMaxIndex = used - 1;
            for (int i = 0; i < nearest.Length; i++)
            {
                // -1 marks a bin not yet looked up. The reset comes after the palette swap so that
                // no index from the previous palette survives.
                nearest[i] = -1;
            }
        }

        public static byte GetColorIndex(byte blue, byte green, byte red)
        {
            int bin = BinOf(blue, green, red);
            if (nearest[bin] < 0)
            {
                int best = 0;
                int bestDistance = int.MaxValue;
                for (int i = 0; i < paletteBlue.Length; i++)
                {
                    int db = paletteBlue[i] - blue;
                    int dg = paletteGreen[i] - green;
                    int dr = paletteRed[i] - red;
                    int distance = db * db + dg * dg + dr * dr;
                    // Strict < keeps the lowest index on ties. The largest distance, 3 × 255²,
                    // fits an int.
                    if (distance < bestDistance)
                    {
                        bestDistance = distance;
                        best = i;
                    }
                }
                // The cache is keyed by 5-bit bin, so every colour in a bin gets the index found
                // for the first colour looked up in that bin.
                nearest[bin] = best;
            }
            return (byte)nearest[bin];
        }

        public static void GetPaletteColor(int index, ref byte blue, ref byte green, ref byte red)
        {
            blue = paletteBlue[index];
            green = paletteGreen[index];
            red = paletteRed[index];
        }
    }
}
