/*
 * Saves an image as BMP through GDI+ to whichever target the base class last recorded. A
 * VintasoftImage is first turned into a temporary GDI+ image, which is disposed after saving.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Vintasoft.Imaging.Encoders
{
    /// <summary>
    /// Encoder to BMP files.
    /// </summary>
    public sealed class BmpEncoder : EncoderBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BmpEncoder"/> class.
        /// </summary>
        public BmpEncoder()
        {

        }

        /// <summary>
        /// The base constructor records the file as the target and deletes any existing file of
        /// that name.
        /// </summary>
        internal BmpEncoder(string filename)
            :base(filename)
        {            
        }
        
        #endregion
                    
        #region Methods

        internal override bool Encode(Image image)
        {            
            // With no target set, nothing is written, yet true is still returned.
            if (targetKind == TargetKind.File)
                image.Save(outputFileName, ImageFormat.Bmp);
            else if (targetKind == TargetKind.Stream)
                image.Save(outputStream, ImageFormat.Bmp);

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
