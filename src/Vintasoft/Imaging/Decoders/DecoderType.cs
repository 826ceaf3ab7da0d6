using System;

namespace Vintasoft.Imaging.Decoders
{
    /// <summary>
    /// Types of the VintaSoft .NET decoders; the values combine as flags.
    /// </summary>
    [Flags]
    public enum DecoderType
    {
        None = 0,
        Bmp = 1,
        Tiff = 2,
        Gif = 4,
        Jpeg = 8,
        Png = 16,
        Emf = 32,
        Icon = 64,
        Wmf = 128,
    }
}
