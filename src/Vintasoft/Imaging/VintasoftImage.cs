using System;
using System.Drawing;
using System.IO;
using Vintasoft.Imaging.Decoders;
using Vintasoft.Imaging.Encoders;

namespace Vintasoft.Imaging
{
    /// <summary>
    /// Represents an image: held in memory, or a frame/page of a decoded file.
    /// </summary>
    public sealed class VintasoftImage : IDisposable
    {
        #region Fields

        Image image;
        DecoderBase decoder;
        int frameIndex;
        Guid guid = Guid.NewGuid();
        Metadata metadata;
        float horizontalResolution;
        float verticalResolution;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VintasoftImage"/> class with a copy of an image.
        /// </summary>
        public VintasoftImage(Image image)
        {
            if (image == null)
                throw new ArgumentNullException("image");
            SetImageCore(image);
            this.metadata = new Metadata(this);
        }

        /// <summary>
        /// Initializes an image that is the frame of a decoder.
        /// </summary>
        internal VintasoftImage(DecoderBase decoder, int frameIndex)
        {
            this.decoder = decoder;
            this.frameIndex = frameIndex;
            decoder.CurrentFrame = frameIndex;
            horizontalResolution = decoder.HorizontalResolution;
            verticalResolution = decoder.VerticalResolution;
            this.metadata = new Metadata(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the unique identifier of this image.
        /// </summary>
        public Guid Guid
        {
            get { return guid; }
        }

        /// <summary>
        /// Gets the metadata of this image.
        /// </summary>
        public Metadata Metadata
        {
            get { return metadata; }
        }

        /// <summary>
        /// Gets the horizontal resolution, in dots per inch.
        /// </summary>
        public float HorizontalResolution
        {
            get { return horizontalResolution; }
        }

        /// <summary>
        /// Gets the vertical resolution, in dots per inch.
        /// </summary>
        public float VerticalResolution
        {
            get { return verticalResolution; }
        }

        /// <summary>
        /// The metadata bytes of the source file's frame, or <b>null</b>.
        /// </summary>
        internal byte[] SourceMetadataBytes
        {
            get
            {
                if (decoder == null)
                    return null;
                decoder.CurrentFrame = frameIndex;
                return decoder.MetadataBytes;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the image is replaced.
        /// </summary>
        public event EventHandler ImageChanged;

        /// <summary>
        /// Occurs before the image is saved.
        /// </summary>
        public event EventHandler ImageSaving;

        #endregion

        #region Methods

        /// <summary>
        /// Returns a new copy of the image; the caller disposes it.
        /// </summary>
        public Image GetImage()
        {
            Image result;
            if (image != null)
                // A copy made under Mono has no resolution of its own.
                result = new Bitmap(image);
            else
            {
                decoder.CurrentFrame = frameIndex;
                result = decoder.CurrentImage;
            }
            // The image's own resolution; where none is known (0), 96, as Windows reports and ImageViewer shows.
            if (result is Bitmap)
                ((Bitmap)result).SetResolution(horizontalResolution > 0 ? horizontalResolution : 96,
                    verticalResolution > 0 ? verticalResolution : 96);
            return result;
        }

        /// <summary>
        /// Replaces the image with a copy of the given one.
        /// </summary>
        public void SetImage(Image image)
        {
            if (image == null)
                throw new ArgumentNullException("image");
            SetImageCore(image);
            if (ImageChanged != null)
                ImageChanged(this, EventArgs.Empty);
        }

        void SetImageCore(Image source)
        {
            Image old = this.image;
            this.image = new Bitmap(source);
            if (source.HorizontalResolution > 0 && source.VerticalResolution > 0)
                ((Bitmap)this.image).SetResolution(source.HorizontalResolution, source.VerticalResolution);
            horizontalResolution = source.HorizontalResolution;
            verticalResolution = source.VerticalResolution;
            if (old != null)
                old.Dispose();
        }

        /// <summary>
        /// Saves the image to a file, in the format of the file's extension.
        /// </summary>
        public void Save(string filename)
        {
            EncoderBase encoder = AvailableEncoders.FindEncoder(filename);
            if (encoder == null)
                throw new ArgumentException(Localization.ResourceStrings.UnsupportedFormatMessage(), "filename");
            Save(filename, encoder);
        }

        /// <summary>
        /// Saves the image to a file with the given encoder.
        /// </summary>
        public void Save(string filename, EncoderBase encoder)
        {
            if (encoder == null)
                throw new ArgumentNullException("encoder");
            OnImageSaving();
            encoder.OutputFileName = filename;
            encoder.PrepareOutput(false);
            encoder.Encode(this);
        }

        /// <summary>
        /// Saves the image to a stream with the given encoder.
        /// </summary>
        public void Save(Stream stream, EncoderBase encoder)
        {
            if (encoder == null)
                throw new ArgumentNullException("encoder");
            OnImageSaving();
            encoder.OutputStream = stream;
            encoder.PrepareOutput(false);
            encoder.Encode(this);
        }

        void OnImageSaving()
        {
            if (ImageSaving != null)
                ImageSaving(this, EventArgs.Empty);
        }

        /// <summary>
        /// Receives the progress of an operation on this image; the image never asks to interrupt it.
        /// </summary>
        internal void ReportProgress(ImageProcessing.Action action, int progress, bool canInterrupt, out bool interrupt)
        {
            interrupt = false;
        }

        /// <summary>
        /// Releases the image.
        /// </summary>
        public void Dispose()
        {
            if (image != null)
            {
                image.Dispose();
                image = null;
            }
            decoder = null;
        }

        #endregion
    }
}
