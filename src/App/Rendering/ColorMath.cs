namespace App.Rendering
{
    internal static class ColorMath
    {
        /// <summary>Brings a hue on the 0..239 scale of the HSL filters back into that range (250 gives 10, -10 gives 230).</summary>
        public static int WrapHue(int hue)
        {
            return (hue % 240 + 240) % 240;
        }
    }
}
