/*
 * Saves an image as JPEG through the GDI+ JPEG codec, passing the stored quality as the only
 * encoder parameter. A VintasoftImage is first turned into a temporary GDI+ image that is disposed
 * after saving.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Vintasoft.Imaging.Encoders
{
    /// <summary>
    /// Encoder to JPEG files.
    /// </summary>
    public sealed class JpegEncoder: EncoderBase
    {
        /// <summary>
        /// Used when no quality is given.
        /// </summary>
        private int quality = 90;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="JpegEncoder"/> class.
        /// </summary>
        public JpegEncoder()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JpegEncoder"/> class.
        /// </summary>
        /// <param name="quality">The compress quality.</param>
        public JpegEncoder(int quality)
        {            
            // Stored as given, because only the Quality setter clamps, so a value of 5 stays 5
            // here.
            this.quality = quality;
        }

        internal JpegEncoder(string filename)
            :base(filename)
        {            
        }
        /// <summary>
        /// The stream becomes the target and is emptied at once by the base constructor.
        /// </summary>
        internal JpegEncoder(Stream stream)
            : base(stream)
        {
        }
        #endregion


        #region Properties
        /// <summary>
        /// Gets or sets the compress quality.
        /// </summary>
        public int Quality
        {
            get
            {
                return quality;
            }
            set
            {
                // Clamps to 10..100: 5 becomes 10 and 150 becomes 100.
                if (value < 10)
                    value = 10;
                if (value > 100)
                    value = 100;
                
                quality = value;
            }
        }

        #endregion


        #region Methods

        internal override bool Encode(Image image)
        {
            ImageCodecInfo jpgEncoder = FindCodecInfo("image/jpeg");

            EncoderParameters eParams = new EncoderParameters(1);
            // The long cast selects the EncoderParameter overload that takes a 64-bit value.
            eParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
            
            // Nothing is written when no target was set.
            if (targetKind == TargetKind.File)
                image.Save(outputFileName, jpgEncoder, eParams);
            else if (targetKind == TargetKind.Stream)
                image.Save(outputStream, jpgEncoder, eParams);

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
