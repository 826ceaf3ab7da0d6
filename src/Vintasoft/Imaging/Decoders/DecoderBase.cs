using System;
using System.IO;
using System.Drawing;

namespace Vintasoft.Imaging.Decoders
{
    /// <summary>
    /// Base class for all VintaSoft .NET decoders.
    /// </summary>
    public abstract class DecoderBase : IDisposable
    {

        #region Constructors        

        /// <summary>
        /// Initializes a new instance of the <see cref="DecoderBase"/> class.
        /// </summary>
        protected DecoderBase()
        {

        }

        /// <summary>
        /// Keeps only the name; CurrentImage reloads the file from it each time.
        /// </summary>
        internal DecoderBase(string filename)
        {
            this.fileName = filename;
            sourceKind = SourceKind.FromFile;
        }
        internal DecoderBase(Stream stream)
        {
            this.stream = stream;
            sourceKind = SourceKind.FromStream;
        }
        internal DecoderBase(Image image)
        {
            this.image = image;
            sourceKind = SourceKind.FromImage;
        }

        #endregion



        #region Enums

        internal enum SourceKind
        {
            Unspecified = 0,
            FromFile = 1,
            FromImage = 2,
            FromStream = 3,
        }

        #endregion



        #region Fields

        /// <summary>
        /// Selects which of fileName, stream or image is valid; only the field matching this kind
        /// is set.
        /// </summary>
        internal SourceKind sourceKind;
        internal string fileName;
        internal Stream stream;
        internal Image image;

        /// <summary>
        /// Starts at 1 so that a single-frame decoder without its own count still lets CurrentFrame
        /// be 0.
        /// </summary>
        internal int frameCount = 1;
        internal int currentFrame;

        internal bool readonlyMode;

        internal int imageWidth;
        internal int imageHeight;
        internal int imageBitsPerPixel;
        internal float imageHorizontalResolution;
        internal float imageVerticalResolution;

        internal bool disposed = false;

        #endregion



        #region Properties

        /// <summary>
        /// Gets the number of frames.
        /// </summary>
        /// <value>The number of frames.</value>
        internal virtual int FrameCount              
        {
            get
            {
                return frameCount;
            }
        }

        /// <summary>
        /// Gets or sets the index of current frame.
        /// </summary>
        /// <value>The index of current frame.</value>
        internal virtual int CurrentFrame
        {
            get
            {
                return currentFrame;
            }
            set
            {
                // Clamps instead of throwing; if frameCount is 0 the result is -1.
                if (value < 0)
                    value = 0;
                if (value > frameCount - 1)
                    value = frameCount - 1;

                currentFrame = value;
            }
        }

        /// <summary>
        /// Gets current image.
        /// </summary>
        /// <value>The image.</value>
        internal virtual Image CurrentImage             
        {         
            // In file and stream mode every call builds a new Image that the caller must dispose;
            // in image mode the same shared instance comes back.
            get
            {
                if (sourceKind == SourceKind.FromFile)
                    return Image.FromFile(fileName);

                if (sourceKind == SourceKind.FromStream)
                    return new Bitmap(stream);

                if (sourceKind == SourceKind.FromImage)
                    return image;

                return null;
            }
        }

        /// <summary>
        /// Gets embedded metadata bytes of the current image.
        /// </summary>
        /// <value>The embedded metadata bytes of current image.</value>
        internal virtual byte[] MetadataBytes
        {
            // Null means no metadata; only the TIFF decoder overrides this.
            get { return null; }
        }
        

        /// <summary>
        /// Gets the width of current image..
        /// </summary>
        /// <value>The width of current image.</value>
        internal int Width           
        { 
            get
            {
                return imageWidth;
            }
        }

        /// <summary>
        /// Gets the height of current image.
        /// </summary>
        /// <value>The height of current image.</value>
        internal int Height           
        { 
            get
            {
                return imageHeight;
            }
        }
        

        /// <summary>
        /// Gets the bits per pixel of current image.
        /// </summary>
        /// <value>The bits per pixel of current image.</value>
        internal int BitsPerPixel
        { 
            get
            {
                return imageBitsPerPixel;
            }
        }

        /// <summary>
        /// Gets horizontal resolution of current image.
        /// </summary>
        /// <value>Horizontal resolution of current image.</value>
        internal float HorizontalResolution
        { 
            get
            {
                return imageHorizontalResolution;
            }
        }

        /// <summary>
        /// Gets vertical resolution of current image.
        /// </summary>
        /// <value>Vertical resolution of current image.</value>
        internal float VerticalResolution
        { 
            get
            {
                return imageVerticalResolution;
            }
        }
               

        #endregion



        #region Methods

        /// <summary>
        /// Parse stream.
        /// </summary>
        /// <param name="stream">The source stream.</param>
        internal virtual void ReadHeader(Stream stream)
        {
            // Zero in every field means the header could not be read.
            imageWidth = 0;
            imageHeight = 0;
            imageBitsPerPixel = 0;
            imageHorizontalResolution = 0f;
            imageVerticalResolution = 0f;
        }        

        #endregion




        #region IDisposable

        /// <summary>
        /// The finalizer only sets the flag because this base class holds no unmanaged resources of
        /// its own.
        /// </summary>
        ~DecoderBase()
        {
            Dispose(false);
        }

        /// <summary>
        /// Releases all resources used by this object.
        /// </summary>
        public virtual void Dispose()
        {
            Dispose(true);

            // Take yourself off the Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The base class owns nothing to release; subclasses that hold resources declare their own
        /// Dispose(bool).
        /// </summary>
        private void Dispose(bool disposing)
        {
            // If you need thread safety, use a lock around these  
            // operations, as well as in your methods that use the resource.
            if (!this.disposed)
            {
                // Indicate that the instance has been disposed.
                this.disposed = true;
            }
        }      

        #endregion

    }
}
