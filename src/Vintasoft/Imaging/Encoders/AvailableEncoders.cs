using System;
using System.Drawing.Imaging;
using System.IO;
using Vintasoft.Imaging;

namespace Vintasoft.Imaging.Encoders
{
    /// <summary>
    /// Statics methods - getting list of encoders.
    /// </summary>
    public sealed class AvailableEncoders
    {
        #region Constructors

        /// <summary>
        /// Prevents a default instance of the <see cref="AvailableEncoders"/> class from being created.
        /// </summary>
        private AvailableEncoders()
        {

        }

        #endregion


        #region Fields

        /// <summary>
        /// Must be kept in step with the number of flags set in encoders below.
        /// </summary>
        static int count = 5;
        static EncoderType encoders = EncoderType.Bmp |
                                      EncoderType.Tiff |
                                      EncoderType.Gif |
                                      EncoderType.Jpeg |
                                      EncoderType.Png;
        #endregion



        #region Properties

        /// <summary>
        /// Gets count of VintaSoft .NET encoders.
        /// </summary>
        public static int Count
        {
            get
            {
                return count;
            }
        }




        /// <summary>
        /// Gets list of VintaSoft .NET encoders.
        /// </summary>
        public static EncoderType Encoders
        {
            get
            {
                return encoders;
            }
        }        
        #endregion



        #region Methods

        /// <summary>
        /// Find encoder by specified filename.
        /// </summary>
        /// <param name="filename">The file name.</param>
        public static EncoderBase FindEncoder(string filename)
        {
            // Stays null for unknown extensions, including names without an extension.
            EncoderBase encoder = null;

            // GetExtension returns null for a null name, so the switch below would throw on it.
            string tempExtension = Path.GetExtension(filename);
            // Invariant culture makes the comparison independent of the user's locale.
            switch (tempExtension.ToUpper(System.Globalization.CultureInfo.InvariantCulture))
            {
                case ".BMP":
                    encoder = new BmpEncoder(filename);
                    break;
                case ".GIF":
                    encoder = new GifEncoder(filename);
                    break;
                case ".JPG":
                case ".JPEG":
                    encoder = new JpegEncoder(filename);
                    break;
                case ".PNG":
                    encoder = new PngEncoder(filename);
                    break;
                case ".TIF":
                case ".TIFF":
                    encoder = new TiffEncoder(filename);
                    break;
                default:
                    break;
            }

            return encoder;
        }

        #endregion

    }
}
