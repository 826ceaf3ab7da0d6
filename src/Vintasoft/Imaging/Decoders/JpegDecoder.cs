/*
 * Finds a JPEG's size, bit depth and resolution by walking its markers once at construction.
 * TryParseJpegMarker yields each marker code, and ReadHeader reads the big-endian length that
 * follows, then either parses a frame or application-0 body or skips the body. The walk stops
 * after two parsed markers, at the end of the stream, or when a length cannot be read. The stream
 * is then rewound.
 */
using System.IO;
using Localization;

namespace Vintasoft.Imaging.Decoders
{
    /// <summary>
    /// Decoder of JPEG files.
    /// </summary>
#pragma warning disable 1591
    public sealed class JpegDecoder : DecoderBase
    {

        #region Constructors

        internal JpegDecoder(string filename, Stream stream)
            : base(filename)
        {
            ReadHeader(stream);
        }

        internal JpegDecoder(Stream stream)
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

            // Zeroing first means any value whose marker is never found reads as 0.
            imageWidth = 0;
            imageHeight = 0;
            imageBitsPerPixel = 0;
            imageHorizontalResolution = 0f;
            imageVerticalResolution = 0f;

            // Position 2 follows the two start bytes the finder checked, so the first read lands
            // on the next marker's 255 byte.
            stream.Position = 2; // skip jpeg marker

            BinaryReader reader = new BinaryReader(stream);

            int markersRead = 0;

            while (TryParseJpegMarker(reader, out byte marker))
            {
                //read marker body length - always big endian
                ushort markerDataLength;
                try
                {
                    // A length that cannot be read ends the walk as if no markers were left.
                    markerDataLength = BinaryHelper.ReadBigEndianInt16(reader);
                }
                catch (System.IO.EndOfStreamException)
                {
                    break;
                }

                // For these frame markers, the body starts with precision, height, width and
                // component count.
                if (marker == 192 || marker == 193)
                {
                    //frame marker - contains coded size of image
                    //search body length of the frame marker
                    if (markerDataLength >= 8)
                    {
                        long filepos = stream.Position;
                        //read bitsPerPixel
                        imageBitsPerPixel = reader.ReadByte();
                        //read the height
                        imageHeight = BinaryHelper.ReadBigEndianInt16(reader);
                        //read the width
                        imageWidth = BinaryHelper.ReadBigEndianInt16(reader);
                        // Bits per pixel is precision times component count: 8-bit samples with 3
                        // components give 24.
                        imageBitsPerPixel = imageBitsPerPixel * reader.ReadByte();

                        markersRead++;

                        // Two parsed markers end the walk early. Otherwise the position returns to
                        // the body start, so the skip of length minus 2 (the length counts its own
                        // two bytes) lands on the next marker; a length of 17 skips 15 bytes.
                        if (markersRead == 2)
                            break;
                        else
                            stream.Position = filepos;
                    }
                }
                else if (marker == 224)
                {
                    //Jpeg-Application-0 marker - contains resolution
                    //search body length of the marker
                    if (markerDataLength == 16)
                    {
                        long filepos = stream.Position;
                        // Skips the seven bytes that come before the units byte in an
                        // application-0 body of length 16.
                        stream.Position += 7;

                        byte tmpByte;
                        tmpByte = reader.ReadByte();

                        //read resolution
                        imageHorizontalResolution = BinaryHelper.ReadBigEndianInt16(reader);
                        imageVerticalResolution = BinaryHelper.ReadBigEndianInt16(reader);

                        //tmpByte = 0 - No-units, resolution contains aspect (no resolution: 0)
                        //tmpByte = 1 - Dots per Inch
                        //tmpByte = 2 - Dots per cm
                        switch (tmpByte)
                        {
                            case 1:
                                break;
                            case 2:
                                // Dots per centimetre become dots per inch: 38 × 2.54 = 96.52.
                                imageHorizontalResolution = imageHorizontalResolution * 2.54f;
                                imageVerticalResolution = imageVerticalResolution * 2.54f;
                                break;
                            default:
                                // Any other unit value, including 0 for an aspect ratio only,
                                // leaves no usable resolution.
                                imageHorizontalResolution = 0f;
                                imageVerticalResolution = 0f;
                                break;
                        }

                        markersRead++;

                        if (markersRead == 2)
                            break;
                        else
                            stream.Position = filepos;
                    }
                }

                //skip the marker data
                stream.Position += (markerDataLength - 2);
            }

            // Rewinding lets later decoding read the stream from its first byte.
            stream.Position = 0; // reset the file pointer
        }

        /// <summary>
        /// Reads bytes until one is not 255 and reports that byte as the marker, so runs of 255
        /// fill bytes are skipped; the first non-255 byte counts even when no 255 came before it.
        /// Returns false only when the stream ends first.
        /// </summary>
        static bool TryParseJpegMarker(BinaryReader reader, out byte marker)
        {
            marker = 0;

            try
            {
                // Search next marker
                while (true)
                {
                    // 255 - first byte jpeg marker
                    byte lastByte = reader.ReadByte();
                    marker = lastByte;
                    if (lastByte != 255)
                        break;
                }
            }
            catch (System.IO.EndOfStreamException)
            {
                return false;
            }

            return true;
        }

        #endregion
    }
#pragma warning restore 1591
}
