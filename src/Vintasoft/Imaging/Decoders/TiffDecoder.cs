using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using Localization;

using Vintasoft.Imaging.Tiff;

namespace Vintasoft.Imaging.Decoders
{
    /// <summary>
    /// Decoder of TIFF files.
    /// </summary>
    public sealed class TiffDecoder : DecoderBase
    {
        #region Fields

        TiffFile tiffFile;
        #endregion


        #region Constructors

        internal TiffDecoder(Stream stream)
            : base(stream)
        {            
            // open tiff file
            tiffFile = new TiffFile(stream, false);

            // get primary information by first page           
            UpdateFrameInfo();
        }

        /// <summary>
        /// No TiffFile exists in image mode; every member that reads tiffFile must check the source
        /// kind first.
        /// </summary>
        internal TiffDecoder(Image image)
            : base(image)
        {
            // get primary information by first page           
            UpdateFrameInfo();
        }

        internal TiffDecoder(string filename, bool readonlyMode)
            : base(filename)
        {
            // Recorded so that TiffFile can open the file without write access when this is true.
            this.readonlyMode = readonlyMode;

            // open tiff file
            tiffFile = new TiffFile(filename, false, readonlyMode);

            // get primary information by first page           
            UpdateFrameInfo();
        }


        
        #endregion

       
        #region Properties

        /// <summary>
        /// Gets frame count.
        /// </summary>
        internal override int FrameCount
        {
            get
            {
                // Image mode has no TiffFile, so it falls back to the count taken from the GDI+
                // image.
                if (tiffFile == null)
                    return frameCount;
                return tiffFile.Pages.Count;
            }
        }

        /// <summary>
        /// Gets or sets the index of current frame.
        /// </summary>
        internal override int CurrentFrame
        {
            get
            {
                return currentFrame;
            }
            set
            {
                if (value < 0)
                    value = 0;
                // Uses the cached frameCount, which UpdateFrameInfo keeps equal to the page count.
                if (value > frameCount - 1)
                    value = frameCount - 1;

                currentFrame = value;
                // Reloads size, bit depth and resolution for the newly selected page.
                UpdateFrameInfo();
            }
        }

        /// <summary>
        /// Gets the current image.
        /// </summary>
        /// <value>The image.</value>
        internal override Image CurrentImage
        {
            get
            {
                if (sourceKind == SourceKind.FromFile ||
                    sourceKind == SourceKind.FromStream)
                {
                    return tiffFile.Pages[currentFrame].GetImage();
                }
                else if (sourceKind == SourceKind.FromImage)
                {
                    // This changes the active frame of the shared image, which every other user of
                    // that image also sees.
                    image.SelectActiveFrame(FrameDimension.Page, currentFrame);
                    return image;
                }         

                return null;
            }
        }

        /// <summary>
        /// Gets embedded metadata bytes of current image.
        /// </summary>
        internal override byte[] MetadataBytes
        {
            get
            {
                if (tiffFile == null)
                    return null;

                TiffTag metadataTag = tiffFile.Pages[currentFrame].Tags.FindTag(TiffTagId.XMLPacket);
                if (metadataTag != null)
                {
                    object metadataTagData = metadataTag.ReferencedData;
                    // Only raw byte[] data is returned; any other payload type gives null.
                    if (metadataTagData.GetType().IsArray && metadataTagData.GetType() == typeof(byte[]))
                    {
                        return (byte[])metadataTagData;
                    }                   
                }

                return null;
            }
        }
        #endregion



        #region Methods

        /// <summary>
        /// Updates the frame count.
        /// </summary>
        internal void UpdateFrameCount()
        {
            if (sourceKind == SourceKind.FromImage)
            {
                frameCount = 0;
                if (image != null)
                {
                    //get frame count
                    frameCount = image.GetFrameCount(FrameDimension.Page);
                }
                return;
            }
            frameCount = tiffFile.Pages.Count;
        }
        

        internal void UpdateFrameInfo()
        {
            if (sourceKind == SourceKind.FromImage)
            {
                frameCount = 0;
                if (image != null)
                {
                    //get frame count
                    frameCount = image.GetFrameCount(FrameDimension.Page);
                    // Must run before reading Width and Height, because GDI+ reports these for the
                    // active frame only.
                    image.SelectActiveFrame(FrameDimension.Page, currentFrame);
                    imageWidth = image.Width;
                    imageHeight = image.Height;
                    imageBitsPerPixel = ImageHelper.GetBitsPerPixel(image.PixelFormat);
                    imageHorizontalResolution = image.HorizontalResolution;
                    imageVerticalResolution = image.VerticalResolution;
                }
                return;
            }
            // Page 0 must exist; an empty TIFF makes the indexing below throw.
            frameCount = tiffFile.Pages.Count;

            //get values from current page
            imageWidth = tiffFile.Pages[currentFrame].Width;
            imageHeight = tiffFile.Pages[currentFrame].Height;
            imageBitsPerPixel = tiffFile.Pages[currentFrame].BitsPerPixel;
            imageHorizontalResolution = tiffFile.Pages[currentFrame].HorizontalResolution;
            imageVerticalResolution = tiffFile.Pages[currentFrame].VerticalResolution;
        }
                
        #endregion




        #region IDisposable

        ~TiffDecoder()
        {
            Dispose(false);
        }

        /// <summary>
        /// Releases all resources used by this object.
        /// </summary>
        public override sealed void Dispose()
        {
            Dispose(true);

            // Take yourself off the Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // If you need thread safety, use a lock around these  
            // operations, as well as in your methods that use the resource.
            if (!this.disposed)
            {
                // tiffFile is released only on an explicit Dispose; the finalizer leaves it to its
                // own finalization.
                if (disposing && tiffFile != null)
                {
                    // Dispose all managed resources.
                    tiffFile.Dispose();
                    tiffFile = null;
                }

                // Indicate that the instance has been disposed.
                this.disposed = true;
            }
        }
        #endregion

    }
}
