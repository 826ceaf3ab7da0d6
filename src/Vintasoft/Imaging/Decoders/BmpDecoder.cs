/*
 * Reads a BMP's width, height, bit depth and resolution from fixed header offsets when the decoder
 * is built. Both constructors hand a stream to ReadHeader, and the file constructor also keeps the
 * file name for later loading. Image sources copy the same values from the loaded image instead.
 */
using System.IO;
using Localization;

namespace Vintasoft.Imaging.Decoders
{
    /// <summary>
    /// Decoder of BMP files.
    /// </summary>
#pragma warning disable 1591
    public sealed class BmpDecoder : DecoderBase
    {

        #region Constructors

        internal BmpDecoder(string filename, Stream stream)
            : base(filename)
        {
            ReadHeader(stream);
        }

        internal BmpDecoder(Stream stream)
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

            // Offset 18 follows the 14-byte file header and the 4-byte header-size field. Width
            // and height are stored as read, so a negative height stays negative.
            stream.Position = 18;
            imageWidth = reader.ReadInt32();
            imageHeight = reader.ReadInt32();

            stream.Position += 2; // skip planes

            imageBitsPerPixel = reader.ReadInt16();
            // Skips the 4-byte compression and 4-byte image-size fields that sit between the bit
            // depth and the resolution.
            stream.Position += 8;

            // These values are stored as pixels per metre: 0.0254 metre per inch gives DPI, for
            // example 3780 × 0.0254 ≈ 96.
            imageHorizontalResolution = reader.ReadInt32() * 0.0254f;
            imageVerticalResolution = reader.ReadInt32() * 0.0254f;

            // Rewinds so the stream can be read again from its first byte.
            stream.Position = 0;
        }
        
            

        #endregion

    }
#pragma warning restore 1591
}
