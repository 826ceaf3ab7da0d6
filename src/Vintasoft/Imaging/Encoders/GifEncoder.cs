/*
 * Writes an image in GIF format through GDI+ to the file or stream recorded in the base class. A
 * VintasoftImage is converted to a temporary GDI+ image first, and that image is disposed once
 * saved.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Vintasoft.Imaging.Encoders
{
    /// <summary>
    /// Encoder to GIF files.
    /// </summary>
    public sealed class GifEncoder : EncoderBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GifEncoder"/> class.
        /// </summary>
        public GifEncoder()
        {

        }

        /// <summary>
        /// Through the base constructor, the file becomes the target and any existing file at that
        /// path is deleted.
        /// </summary>
        internal GifEncoder(string filename)
            :base(filename)
        {            
        }

        #endregion


        #region Methods

        internal override bool Encode(Image image)
        {            
            // If neither a file nor a stream was set, nothing is saved, but the method still
            // reports true.
            if (targetKind == TargetKind.File)
                image.Save(outputFileName, ImageFormat.Gif);
            else if (targetKind == TargetKind.Stream)
                image.Save(outputStream, ImageFormat.Gif);

            return true;
        }

        internal override bool Encode(VintasoftImage image)
        {
            ValidateImage(image);

            Image tempImage = image.GetImage();
            Encode(tempImage);
            tempImage.Dispose();
            tempImage = null;

            return true;
        }


        #endregion

    }
}
