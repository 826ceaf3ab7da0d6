/*
 * Reads an icon's size, bit depth and resolution by converting it to a bitmap once at
 * construction. CurrentImage converts it again on each call, so each read from a file or stream
 * returns a new Bitmap the decoder does not keep. Image sources are passed through unchanged.
 */
using System.IO;
using System.Drawing;
using Localization;

namespace Vintasoft.Imaging.Decoders
{
    /// <summary>
    /// Decoder of ICON files.
    /// </summary>
#pragma warning disable 1591
    public sealed class IconDecoder : DecoderBase
    {

        #region Constructors

        internal IconDecoder(string filename, Stream stream)
            : base(filename)
        {
            ReadHeader(stream);
        }

        internal IconDecoder(Stream stream)
            : base(stream)
        {
            ReadHeader(stream);
        }
        #endregion



        #region Properties        
        
        /// <summary>
        /// Gets the current image.
        /// </summary>
        /// <value>The image.</value>
        internal override Image CurrentImage
        {
            get
            {
                if (sourceKind == SourceKind.FromFile)
                {
                    // The Icon built here is not kept; only the bitmap made from it is returned.
                    Icon icon = new Icon(fileName);
                    return icon.ToBitmap();
                }
                else if (sourceKind == SourceKind.FromStream)
                {
                    Icon ico = new Icon(stream);
                    return ico.ToBitmap();
                }
                else if (sourceKind == SourceKind.FromImage)
                {
                    // Returns the stored image itself rather than a copy.
                    return image;
                }
                else
                {
                    return null;
                }
            }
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

            // Rewinds past the four bytes the finder read, so the Icon constructor sees the start
            // of the data.
            stream.Position = 0;//Need for right stream processing

            Icon icon = new Icon(stream);

            //get bitmap
            Bitmap iconImage = icon.ToBitmap();

            //get image information
            imageWidth = iconImage.Width;
            imageHeight = iconImage.Height;
            // All of these values describe the bitmap that ToBitmap produced, not fields read from
            // the icon's own header.
            imageBitsPerPixel = ImageHelper.GetBitsPerPixel(iconImage.PixelFormat);
            imageHorizontalResolution = iconImage.HorizontalResolution;
            imageVerticalResolution = iconImage.VerticalResolution;

            //release
            iconImage.Dispose();
            iconImage = null;
            icon.Dispose();
            icon = null;
            // Both the bitmap and the icon are disposed before the forced collection, so neither
            // is held after construction.
            System.GC.Collect();
        }
        #endregion
    }
#pragma warning restore 1591
}
