using System;

namespace Vintasoft.Imaging.Encoders
{
    /// <summary>
    /// Types of the VintaSoft .NET encoders; the values combine as flags.
    /// </summary>
    [Flags]
    public enum EncoderType
    {
        Bmp = 1,
        Tiff = 2,
        Gif = 4,
        Jpeg = 8,
        Png = 16,
    }
}
