/*
 * Reads a PNG's width, height and bit depth from the IHDR chunk at construction, after checking
 * the eight signature bytes itself. Image sources copy these values, plus resolution, from the
 * loaded image instead.
 */
using System.IO;
using System.Drawing;
using Localization;

namespace Vintasoft.Imaging.Decoders
{
    /// <summary>
    /// Decoder of PNG files.
    /// </summary>
#pragma warning disable 1591
    public sealed class PngDecoder : DecoderBase
    {

        #region Constructors

        internal PngDecoder(string filename, Stream stream)
            : base(filename)
        {
            ReadHeader(stream);
        }

        internal PngDecoder(Image image)
            : base(image)
        {
            // Null is never read, because the image branch of ReadHeader returns before touching
            // the stream.
            ReadHeader(null);
        }

        internal PngDecoder(Stream stream)
            : base(stream)
        {
            ReadHeader(stream);
        }
        #endregion
        


        #region Methods

        internal override void ReadHeader(Stream stream)
        {
            //check sourceStream type
            if (sourceKind == SourceKind.FromImage)
            {
                if (image != null)
                {
                    imageWidth = image.Width;
                    imageHeight = image.Height;
                    imageBitsPerPixel = ImageHelper.GetBitsPerPixel(image.PixelFormat);
                    imageHorizontalResolution = image.HorizontalResolution;
                    imageVerticalResolution = image.VerticalResolution;
                }
                return;
            }

            BinaryReader reader = new BinaryReader(stream); // will not close the stream
            stream.Position = 0; // reset the file pointer

            // Do signature check here with purpose:
            // some pngs -was not really good placed starts position
            int signature1 = reader.ReadInt32();
            // The two reads take the eight signature bytes as two little-endian Int32 values,
            // which are compared with the constants below.
            int signature2 = reader.ReadInt32();
            const int _CORRECT_PNG_SIGNATURE1 = 1196314761;
            const int _CORRECT_PNG_SIGNATURE2 = 169478669;

            if (_CORRECT_PNG_SIGNATURE1 != signature1 ||
                _CORRECT_PNG_SIGNATURE2 != signature2)
            {
                // On a mismatch, every value keeps its default of zero.
                return;
            }

            // 4 bytes - data length of the chunk (uninterested for us )
            BinaryHelper.ReadBigEndianUInt32(reader);

            // 4 bytes - chunk type code
            string chunkType = string.Empty;
            // Each ReadChar takes one byte for ASCII letters under the reader's default UTF-8
            // encoding.
            chunkType += reader.ReadChar();
            chunkType += reader.ReadChar();
            chunkType += reader.ReadChar();
            chunkType += reader.ReadChar();

            // Only a first chunk named IHDR is parsed; otherwise width, height and bit depth stay
            // zero. Resolution is never read on this path.
            if (chunkType == "IHDR")
            {
                imageWidth = (int)BinaryHelper.ReadBigEndianUInt32(reader);
                imageHeight = (int)BinaryHelper.ReadBigEndianUInt32(reader);
                byte tempBitsPerPixel = reader.ReadByte();
                byte colorType = reader.ReadByte();

                // Bits per pixel is bit depth times channel count: colour type 2 at depth 8 gives
                // 24, type 6 gives 32 and type 4 gives 16. Types 0 and 3 use the depth alone, and
                // 5 or any unlisted type leaves the value at zero.
                switch (colorType)
                {
                    case 0://greyscale - 0
                        imageBitsPerPixel = tempBitsPerPixel;
                        break;
                    case 2://RGB - 2
                        imageBitsPerPixel = tempBitsPerPixel * 3;
                        break;
                    case 3:
                        imageBitsPerPixel = tempBitsPerPixel;
                        break;
                    case 4:
                        imageBitsPerPixel = tempBitsPerPixel * 2;
                        break;
                    case 5:
                        break;
                    case 6:
                        imageBitsPerPixel = tempBitsPerPixel * 4;
                        break;
                }
            }
        }

        #endregion
    }
#pragma warning restore 1591
}
