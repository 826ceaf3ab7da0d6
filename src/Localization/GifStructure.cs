using System.Collections;
using System.IO;

namespace Localization
{
    // The GIF infrastructure of the parsers in Parsers.cs (its "Tiff" names are GIF parts).

    /// <summary>
    /// A part of a parsed stream.
    /// </summary>
    internal abstract class TiffParserNode
    {
    }

    /// <summary>
    /// Reads the stream of a parser (GIF numbers are little-endian).
    /// </summary>
    internal sealed class TiffStreamReader
    {
        Stream _stream;
        TiffParserBase _container;

        public TiffStreamReader(Stream stream, TiffParserBase container)
        {
            _stream = stream;
            _container = container;
        }

        /// <summary>
        /// The parser that owns this reader.
        /// </summary>
        public TiffParserBase Container
        {
            get { return _container; }
        }

        public long Position
        {
            get { return _stream.Position; }
            set { _stream.Position = value; }
        }

        public byte ReadByte()
        {
            int value = _stream.ReadByte();
            if (value < 0)
                throw new EndOfStreamException();
            return (byte)value;
        }

        public int ReadUInt16()
        {
            int low = ReadByte();
            return low | (ReadByte() << 8);
        }
    }

    /// <summary>
    /// A data sub-block: its size byte at Offset, then Size bytes of data.
    /// </summary>
    internal sealed class DataBlock : TiffParserNode
    {
        public readonly int Offset;
        public readonly byte Size;

        public DataBlock(TiffStreamReader reader, int offset, byte size)
        {
            Offset = offset;
            Size = size;
        }
    }

    /// <summary>
    /// The data sub-blocks of a parsed stream.
    /// </summary>
    internal sealed class DataBlockCollection : CollectionBase
    {
        public void Add(DataBlock block)
        {
            List.Add(block);
        }

        public DataBlock this[int index]
        {
            get { return (DataBlock)List[index]; }
        }
    }

    /// <summary>
    /// A size descriptor: the logical screen descriptor of the stream, or the image descriptor of a frame.
    /// </summary>
    internal sealed class TiffHeader : TiffParserNode
    {
        public int Width;
        public int Height;
        public int BitsPerPixel;
    }

    /// <summary>
    /// The frames of a parsed stream.
    /// </summary>
    internal sealed class TiffPageCollection2 : CollectionBase
    {
        public void Add(TiffParserNode frame)
        {
            List.Add(frame);
        }

        public TiffParserNode this[int index]
        {
            get { return (TiffParserNode)List[index]; }
        }
    }

    internal abstract partial class TiffPagesParser
    {
        /// <summary>
        /// The frames found by Parse.
        /// </summary>
        public TiffPageCollection2 Frames
        {
            get { return _pages; }
        }
    }
}
