using System;
using System.Collections;

namespace Vintasoft.Imaging.Tiff
{
    /// <summary>
    /// Compression of TIFF pages; the values are the TIFF compression codes (Auto chooses one).
    /// </summary>
    public enum TiffCompression
    {
        Auto = 0,
        None = 1,
        CCITRle = 2,
        CCITGroup3 = 3,
        CCITGroup4 = 4,
        LZW = 5,
        JPEG = 7,
        ZIP = 8,
        Packbits = 32773,
    }

    /// <summary>
    /// Identifiers of TIFF tags.
    /// </summary>
    [CLSCompliant(false)]
    public enum TiffTagId : ushort
    {
        ImageWidth = 256,
        ImageLength = 257,
        BitsPerSample = 258,
        Compression = 259,
        StripOffsets = 273,
        SamplesPerPixel = 277,
        RowsPerStrip = 278,
        StripByteCounts = 279,
        XResolution = 282,
        YResolution = 283,
        ResolutionUnit = 296,
        Predictor = 317,
        TileOffsets = 324,
        TileByteCounts = 325,
        XMLPacket = 700,
    }

    /// <summary>
    /// Data types of TIFF tags (TIFF 6.0 types 1-12 and the IFD type 13).
    /// </summary>
    public enum TiffTagDataType
    {
        Byte = 1,
        Ascii = 2,
        Short = 3,
        Long = 4,
        Rational = 5,
        SByte = 6,
        Undefined = 7,
        SShort = 8,
        SLong = 9,
        SRational = 10,
        Float = 11,
        Double = 12,
        Ifd = 13,
    }

    /// <summary>
    /// A range of bytes of a TIFF file: where it is (Offset) and where it was in its source (SourceOffset).
    /// </summary>
    internal sealed class ByteRange
    {
        internal uint Offset;
        internal uint Length;
        internal uint SourceOffset;

        internal ByteRange(uint offset, uint length, uint sourceOffset)
        {
            Offset = offset;
            Length = length;
            SourceOffset = sourceOffset;
        }
    }

    /// <summary>
    /// A list of byte ranges.
    /// </summary>
    internal sealed class RangeList
    {
        ArrayList ranges = new ArrayList();

        internal int Count
        {
            get { return ranges.Count; }
        }

        internal ByteRange this[int index]
        {
            get { return (ByteRange)ranges[index]; }
        }

        internal void Add(ByteRange range)
        {
            ranges.Add(range);
        }
    }
}
