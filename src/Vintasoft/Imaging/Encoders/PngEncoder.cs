/*
 * Saves an image as PNG through GDI+ to the target recorded by the base class. A VintasoftImage
 * becomes a temporary GDI+ image for the save and is disposed afterwards.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Vintasoft.Imaging.Encoders
{
    /// <summary>
    /// Encoder to PNG files.
    /// </summary>
    public sealed class PngEncoder : EncoderBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PngEncoder"/> class.
        /// </summary>
        public PngEncoder()
        {
        }

        /// <summary>
        /// The base constructor makes this file the target and removes any file already at that
        /// path.
        /// </summary>
        internal PngEncoder(string filename)
            : base(filename)
        {
        }

        #endregion




        #region Methods      

        internal override bool Encode(Image image)
        {
            // When no target has been set, no data is written, and true is returned all the same.
            if (targetKind == TargetKind.File)
                image.Save(outputFileName, ImageFormat.Png);
            else if (targetKind == TargetKind.Stream)
                image.Save(outputStream, ImageFormat.Png);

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
