using System.Drawing;
using System.IO;
using Vintasoft.Imaging.Tiff;

namespace Vintasoft.Imaging.Encoders
{
    /// <summary>
    /// Encoder to TIFF files.
    /// </summary>
    public sealed class TiffEncoder : EncoderBase
    {
        private TiffCompression compression = TiffCompression.Auto;

        /// <summary>
        /// Initializes a new instance of the <see cref="TiffEncoder"/> class.
        /// </summary>
        public TiffEncoder()
        {
        }

        internal TiffEncoder(string filename)
            : base(filename)
        {
        }

        /// <summary>
        /// Gets or sets the compression of the written page.
        /// </summary>
        public TiffCompression Compression
        {
            get { return compression; }
            set { compression = value; }
        }

        /// <summary>
        /// Writes the image as a single-page TIFF file.
        /// </summary>
        internal override bool Encode(Image image)
        {
            return Encode(image, null);
        }

        /// <summary>
        /// Writes the image with its XMP annotations (TIFF tag 700).
        /// </summary>
        internal override bool Encode(VintasoftImage image)
        {
            ValidateImage(image);

            Image tempImage = image.GetImage();
            Encode(tempImage, image.Metadata.XmpAnnotations);
            tempImage.Dispose();
            tempImage = null;

            return true;
        }

        private bool Encode(Image image, byte[] xmpPacket)
        {
            TiffFile file = null;
            if (targetKind == TargetKind.File)
                file = new TiffFile(outputFileName, true);
            else if (targetKind == TargetKind.Stream)
                file = new TiffFile(outputStream, true);
            if (file == null)
                return true;

            file.Compression = compression;
            file.InsertPage(0, image, xmpPacket);
            file.Dispose();
            return true;
        }
    }
}
