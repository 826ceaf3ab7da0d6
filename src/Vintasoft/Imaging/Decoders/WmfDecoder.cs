/*
 * Gets a WMF's size, bit depth and resolution by having GDI+ load the whole stream into a
 * temporary Bitmap at construction, then disposing it. For a file source the stream is the
 * finder's open file stream, and only the file name is kept for later loading through the base
 * CurrentImage.
 */
using System.IO;
using System.Drawing;
using Localization;

namespace Vintasoft.Imaging.Decoders
{
    /// <summary>
    /// Decoder of WMF files.
    /// </summary>
#pragma warning disable 1591
    public sealed class WmfDecoder : DecoderBase
    {

        #region Constructors

        internal WmfDecoder(string filename, Stream stream)
            : base(filename)
        {
            ReadHeader(stream);
        }

        internal WmfDecoder(Stream stream)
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
            
            // Without this rewind GDI+ would start after the four signature bytes the finder
            // already consumed.
            stream.Position = 0;//Need for right stream processing
            
            //create Bitmap by stream
            Bitmap wmfImage = new Bitmap(stream);

            //get image information
            imageWidth = wmfImage.Width;
            imageHeight = wmfImage.Height;
            imageBitsPerPixel = ImageHelper.GetBitsPerPixel(wmfImage.PixelFormat);
            imageHorizontalResolution = wmfImage.HorizontalResolution;
            imageVerticalResolution = wmfImage.VerticalResolution;


            //release
            wmfImage.Dispose();
            wmfImage = null;
            // Forces a collection once the temporary bitmap is disposed, so its memory is
            // reclaimed before construction ends.
            System.GC.Collect();
        }
        #endregion
    }
#pragma warning restore 1591
}
