namespace TorreZo
{
    /// <summary>Hue arithmetic of the colour filters.</summary>
    internal static class ColorMath
    {
        /// <summary>Wraps a hue on the 0..239 scale (240 steps a turn) into that range: 240 gives 0, -1 gives 239.</summary>
        internal static int WrapHue(int hue)
        {
            hue %= 240;
            return hue < 0 ? hue + 240 : hue;
        }

        /// <summary>
        /// HSL to RGB. The hue is in sextants (0..6, one per 60 degrees), saturation and lightness
        /// in 0..1; values outside are wrapped (hue) or clamped (the others).
        /// </summary>
        internal static void HslToRgb(float hue, float saturation, float lightness, ref byte red, ref byte green, ref byte blue)
        {
            double s = System.Math.Max(0.0, System.Math.Min(1.0, saturation));
            double l = System.Math.Max(0.0, System.Math.Min(1.0, lightness));
            double h = hue % 6.0;
            if (h < 0) h += 6.0;
            double chroma = (1.0 - System.Math.Abs(2.0 * l - 1.0)) * s;
            double x = chroma * (1.0 - System.Math.Abs(h % 2.0 - 1.0));
            double r = 0, g = 0, b = 0;
            switch ((int)h)
            {
                case 0: r = chroma; g = x; break;
                case 1: r = x; g = chroma; break;
                case 2: g = chroma; b = x; break;
                case 3: g = x; b = chroma; break;
                case 4: r = x; b = chroma; break;
                default: r = chroma; b = x; break;
            }
            double m = l - chroma / 2.0;
            red = (byte)System.Math.Round((r + m) * 255.0);
            green = (byte)System.Math.Round((g + m) * 255.0);
            blue = (byte)System.Math.Round((b + m) * 255.0);
        }
    }
}
