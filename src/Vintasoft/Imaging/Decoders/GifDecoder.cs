/*
 * Describes a GIF's frames for paging. At construction a GifParser reads the stream, and the
 * decoder stores the frame count, the header's width, height and bit depth, and a size record for
 * each frame. Setting CurrentFrame then copies that frame's size and depth into the shared fields.
 * CurrentImage loads the source again and picks the current frame along the Time dimension.
 * Sources built from an Image take their frame count and sizes from the image itself.
 */
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using Localization;

namespace Vintasoft.Imaging.Decoders
{
    /// <summary>
    /// Decoder of GIF files.
    /// </summary>
#pragma warning disable 1591
    public sealed class GifDecoder : DecoderBase
    {

        #region Structs

        /// <summary>
        /// Size and bit depth of one frame, copied from its descriptor so that changing frames
        /// needs no further parsing.
        /// </summary>
        private struct FrameInfo
        {
            public int Width;
            public int Height;
            public int BitsPerPixel;
        }

        #endregion 



        #region Fields

        /// <summary>
        /// Stays null in image mode, where every frame keeps the size and depth of the image.
        /// </summary>
        FrameInfo[] _gifFrames;

        #endregion



        #region Constructors

        internal GifDecoder(string filename, Stream stream)
            : base(filename)
        {
            ReadHeader(stream);
        }

        internal GifDecoder(Stream stream)
            : base(stream)
        {
            ReadHeader(stream);
        }
        #endregion




        #region Properties       
        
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
                // Clamps into 0..frameCount-1: with 3 frames, 5 becomes 2 and -1 becomes 0.
                if (value > frameCount - 1)
                    value = frameCount - 1;

                currentFrame = value;
                if (_gifFrames == null)
                    return;

                // Until a frame is chosen, the shared fields hold the header values; from here on
                // they hold the chosen frame's descriptor values.
                imageWidth = _gifFrames[currentFrame].Width;
                imageHeight = _gifFrames[currentFrame].Height;
                imageBitsPerPixel = _gifFrames[currentFrame].BitsPerPixel;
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
                if (sourceKind == SourceKind.FromFile)
                {
                    // Each call loads the file again and returns a new Image.
                    if (frameCount == 1)
                        return Image.FromFile(fileName);
                    else
                    {
                        Image image = Image.FromFile(fileName);
                        // A multi-frame file is loaded whole, and the current frame is taken from
                        // it by index along the Time dimension.
                        return ImageHelper.GetFrame(image, currentFrame, FrameDimension.Time);
                    }
                }
                if (sourceKind == SourceKind.FromStream)
                {
                    if (frameCount == 1)
                        return new Bitmap(stream);
                    else
                    {
                        Image image = new Bitmap(stream);
                        return ImageHelper.GetFrame(image, currentFrame, FrameDimension.Time);
                    }
                }
                if (sourceKind == SourceKind.FromImage)
                {
                    // For an Image source, the held image itself is returned, not a copy.
                    if (frameCount == 1)
                        return image;
                    else
                        return ImageHelper.GetFrame(image, currentFrame, FrameDimension.Time);
                }

                return null;
            }
        }
        

        #endregion



        #region Methods        

        internal override void ReadHeader(Stream stream)
        {
            //check sourceStream type
            if (sourceKind == SourceKind.FromImage)
            {
                // Counts along the Time dimension, where CurrentImage selects the frames.
                frameCount = 0;
                if (image != null)
                {
                    frameCount = image.GetFrameCount(FrameDimension.Time);
                    imageWidth = image.Width;
                    imageHeight = image.Height;
                    imageBitsPerPixel = ImageHelper.GetBitsPerPixel(image.PixelFormat);
                    imageHorizontalResolution = image.HorizontalResolution;
                    imageVerticalResolution = image.VerticalResolution;
                }
                return;
            }

            // The finder has already read the signature, so the parser starts at the beginning.
            stream.Position = 0;
            GifParser gifParser = new GifParser(stream);
            gifParser.Parse();

            // The frame count comes from the parser's frame list, and the FrameInfo array below is
            // sized from it, so the two always match.
            frameCount = ((TiffPagesParser)gifParser).Frames.Count;

            // Resolution is not set on this path and keeps its default of zero.
            imageWidth = gifParser.Header.Width;
            imageHeight = gifParser.Header.Height;
            imageBitsPerPixel = gifParser.Header.BitsPerPixel;

            _gifFrames = new FrameInfo[frameCount];
            // Each parsed frame is cast to GifFrame to reach its descriptor.
            for (int i = 0; i < frameCount; i++)
            {
                _gifFrames[i].Width = ((GifFrame)(((TiffPagesParser)gifParser).Frames[i])).Descriptor.Width;
                _gifFrames[i].Height = ((GifFrame)(((TiffPagesParser)gifParser).Frames[i])).Descriptor.Height;
                _gifFrames[i].BitsPerPixel = ((GifFrame)(((TiffPagesParser)gifParser).Frames[i])).Descriptor.BitsPerPixel;
            }
        }

        #endregion

    }
#pragma warning restore 1591
}
