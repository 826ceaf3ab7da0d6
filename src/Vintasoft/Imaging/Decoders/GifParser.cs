/*
 * Parses a GIF stream into a header, taken from the logical screen descriptor, and a list of
 * frames, each pairing its image descriptor with a DataBlockSection over its image data. Parse
 * checks the signature, reads the screen descriptor, then dispatches on each block's introducer
 * byte. Extension blocks are skipped, image descriptors become GifFrame pages, and the trailer or
 * a clean end of stream stops the loop. Any other introducer, or a stream ending inside a block,
 * goes through Invalid.
 */
using System.IO;
using Localization;
using Vintasoft.Imaging.ImageProcessing;

namespace Vintasoft.Imaging.Decoders
{
    /// <summary>
    /// Parses the structure of a GIF stream: the logical screen descriptor and the frames.
    /// </summary>
    internal sealed class GifParser : TiffPagesParser
    {
        TiffHeader _header;

        public GifParser(Stream stream)
            : base(stream)
        {
        }

        public override TiffHeader Header
        {
            get { return _header; }
        }

        public override void Parse()
        {
            try
            {
                // Only the first three of the six signature bytes are checked, so any version
                // suffix is accepted.
                byte[] signature = new byte[6];
                for (int i = 0; i < 6; i++)
                    signature[i] = _reader.ReadByte();
                if (signature[0] != 'G' || signature[1] != 'I' || signature[2] != 'F')
                    Invalid();

                // The result becomes Header and gives the bit depth to frames without their own
                // colour table.
                _header = ReadDescriptor(0, null);
                while (true)
                {
                    int introducer;
                    // Running out of data exactly at a block boundary ends parsing quietly;
                    // running out inside a block reaches the outer catch instead.
                    try
                    {
                        introducer = _reader.ReadByte();
                    }
                    catch (EndOfStreamException)
                    {
                        // A stream that ends after its last block but lacks the trailer.
                        break;
                    }
                    if (introducer == 0x3B)
                        break;
                    if (introducer == 0x21)
                    {
                        // The extension label is read and discarded, whatever kind it is.
                        _reader.ReadByte();
                        SkipSubBlocks();
                    }
                    else if (introducer == 0x2C)
                    {
                        // left, top
                        _reader.ReadUInt16();
                        _reader.ReadUInt16();
                        // Passing the screen header lets a frame with no local colour table
                        // inherit its depth.
                        TiffHeader descriptor = ReadDescriptor(1, _header);
                        // The data starts right after the colour table that ReadDescriptor
                        // skipped.
                        DataBlockSection data = new DataBlockSection(_reader, (int)_reader.Position);
                        data.Parse();
                        _pages.Add(new GifFrame(descriptor, data));
                    }
                    else
                        Invalid();
                }
            }
            catch (EndOfStreamException)
            {
                Invalid();
            }
        }

        /// <summary>
        /// Reads a logical screen descriptor (kind 0) or the rest of an image descriptor (kind 1)
        /// and skips the colour table that follows it.
        /// </summary>
        TiffHeader ReadDescriptor(int kind, TiffHeader screen)
        {
            TiffHeader descriptor = new TiffHeader();
            descriptor.Width = _reader.ReadUInt16();
            descriptor.Height = _reader.ReadUInt16();
            byte packed = _reader.ReadByte();
            if (kind == 0)
            {
                // background colour index, pixel aspect ratio
                _reader.ReadByte();
                _reader.ReadByte();
            }
            // For example, packed 0xF7 has bit 7 set and low bits 7, giving 8 bits per pixel and a
            // 768-byte table to skip.
            bool hasTable = (packed & 0x80) != 0;
            if (hasTable)
            {
                descriptor.BitsPerPixel = (packed & 7) + 1;
                _reader.Position += 3 * (1 << descriptor.BitsPerPixel);
            }
            else if (kind == 0)
                descriptor.BitsPerPixel = ((packed >> 4) & 7) + 1;
            else
                descriptor.BitsPerPixel = screen.BitsPerPixel;
            return descriptor;
        }

        void SkipSubBlocks()
        {
            // Sub-blocks are length-prefixed and a zero length ends the run; sizes 3 then 0 skip 3
            // bytes and stop.
            byte size = _reader.ReadByte();
            while (size > 0)
            {
                _reader.Position += size;
                size = _reader.ReadByte();
            }
        }

        static void Invalid()
        {
            // ThrowError always throws, so Parse never continues past a call to Invalid.
            ImageProcessingException.ThrowError(Action.Decoding, ImageProcessingException.ErrorReason.SorceFileInvalid);
        }
    }

    /// <summary>
    /// A frame of a GIF stream: its image descriptor and its image data.
    /// </summary>
    internal sealed class GifFrame : TiffParserNode
    {
        /// <summary>
        /// Width and height come from the frame's image descriptor; its left and top offsets are
        /// not kept.
        /// </summary>
        public readonly TiffHeader Descriptor;
        public readonly DataBlockSection Data;

        public GifFrame(TiffHeader descriptor, DataBlockSection data)
        {
            Descriptor = descriptor;
            Data = data;
        }
    }
}
