/*
 * Gets an EMF's size, bit depth and resolution by letting GDI+ load the whole stream into a Bitmap
 * once, at construction, and then releasing it. For a file source the stream is the one the finder
 * opened, and only the file name is kept for later loads through the base CurrentImage.
 */
using System.IO;
using System.Drawing;
using Localization;

namespace Vintasoft.Imaging.Decoders
{
    /// <summary>
    /// Decoder of EMF files.
    /// </summary>
#pragma warning disable 1591
    public sealed class EmfDecoder : DecoderBase
    {

        #region Constructors

        internal EmfDecoder(string filename, Stream stream)
            : base(filename)
        {
            ReadHeader(stream);
        }

        internal EmfDecoder(Stream stream)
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
            // The finder has already read four signature bytes, so without this rewind GDI+ would
            // not start at the beginning of the data.
            stream.Position = 0;//Need for right stream processing

            //create Bitmap by stream
            Bitmap emfImage = new Bitmap(stream);

            //get image information
            imageWidth = emfImage.Width;
            imageHeight = emfImage.Height;
            imageBitsPerPixel = ImageHelper.GetBitsPerPixel(emfImage.PixelFormat);
            imageHorizontalResolution = emfImage.HorizontalResolution;
            imageVerticalResolution = emfImage.VerticalResolution;

            //release
            emfImage.Dispose();
            emfImage = null;
            // The collection is forced right after the temporary bitmap is disposed, so its memory
            // is reclaimed before the decoder is handed back.
            System.GC.Collect();
        }
        #endregion
    }
#pragma warning restore 1591
}
