using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace Vintasoft.Imaging.Decoders
{
    /// <summary>
    /// Statics methods - getting list of decoders.
    /// </summary>
    public sealed class AvailableDecoders
    {
        #region Constructors

        /// <summary>
        /// Prevents a default instance of the <see cref="AvailableDecoders"/> class from being created.
        /// </summary>
        private AvailableDecoders()
        {

        }

        #endregion


        #region Fields

        static int count = 8;
        static DecoderType decoders = DecoderType.Bmp |
            DecoderType.Tiff |
            DecoderType.Gif |
            DecoderType.Jpeg |
            DecoderType.Png |
            DecoderType.Emf |
            DecoderType.Icon |
            DecoderType.Wmf;

        #endregion



        #region Properties

        /// <summary>
        /// Gets count of VintaSoft .NET decoders.
        /// </summary>
        public static int Count 
        { 
            get
            {
                return count;
            }
        }




        /// <summary>
        /// Gets the list of VintaSoft .NET decoders.
        /// </summary>
        public static DecoderType Decoders
        {
            get
            {
                return decoders;
            }
        }
                
        #endregion



        #region Methods        

        /// <summary>
        /// Find decoder by specified filename.
        /// </summary>
        /// <param name="filename">The file name.</param>
        public static DecoderBase FindDecoder(string filename)
        {
            return FindDecoder(filename, true);
        }
        
        /// <summary>
        /// Find decoder by specified filename.
        /// </summary>
        /// <param name="filename">The file name.</param>
        /// <param name="readonlyMode">true if file must be readonly otherwise false</param>
        public static DecoderBase FindDecoder(string filename, bool readonlyMode)
        {
            // Stays null when the first four bytes match none of the signatures below; callers
            // must handle a null result.
            DecoderBase decoder = null;

            FileStream file;
            try
            {
                // open file
                file = new FileStream(filename, System.IO.FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch
            {
                throw;
            }
            // The reader and the file are both closed before returning, so each decoder built
            // below reads its header from this stream inside its constructor and later reopens the
            // file by name.
            BinaryReader reader = new BinaryReader(file);

            // read 4 fist bytes
            byte[] tBuffer = new byte[4];
            // The return value is ignored; a file shorter than four bytes leaves the tail of the
            // buffer as zero, which can still match the Icon test below.
            reader.Read(tBuffer, 0, 4);

            // if file is Bmp
            if (tBuffer[0] == 66 && tBuffer[1] == 77)
                decoder = new BmpDecoder(filename, file);
            // if file is Tiff
            else if ((tBuffer[0] == 73 && tBuffer[1] == 73 ||
                tBuffer[0] == 77 && tBuffer[1] == 77))
            {
                // TIFF is the only format that opens the file again by name and keeps it, so it
                // alone receives the read-only flag.
                decoder = new TiffDecoder(filename, readonlyMode);
            }
            // if file is Jpeg
            else if (tBuffer[0] == 255 && tBuffer[1] == 216)
                decoder = new JpegDecoder(filename, file);
            // if file is Gif
            else if (tBuffer[0] == 71 && tBuffer[1] == 73 && tBuffer[2] == 70)
                decoder = new GifDecoder(filename, file);
            // if file is Png
            else if (tBuffer[0] == 137 && tBuffer[1] == 80 && tBuffer[2] == 78 && tBuffer[3] == 71)
                decoder = new PngDecoder(filename, file);
            // if file is Emf
            else if (tBuffer[0] == 1 && tBuffer[1] == 0 && tBuffer[2] == 0 && tBuffer[3] == 0)
                decoder = new EmfDecoder(filename, file);
            // if file is Wmf
            else if (tBuffer[0] == 1 && tBuffer[1] == 0 && tBuffer[2] == 9 && tBuffer[3] == 0)
                decoder = new WmfDecoder(filename, file);
            // if file is Icon
            else if (tBuffer[0] == 0 && tBuffer[1] == 0 && tBuffer[2] == 1 && tBuffer[3] == 0)
                decoder = new IconDecoder(filename, file);

            reader.Close();
            reader = null;
            file.Close();
            file = null;

            return decoder;
        }        

        /// <summary>
        /// Find decoder by specified stream.
        /// </summary>
        /// <param name="stream">Stream with data.</param>
        public static DecoderBase FindDecoder(Stream stream)
        {
            DecoderBase decoder = null;

            // An empty stream is rejected with ArgumentNullException as well, so callers cannot
            // tell an empty stream from a null one by exception type.
            if (stream == null || stream.Length == 0)
                throw new ArgumentNullException("stream");

            // Bytes 0 to 3 are consumed here; each decoder constructor below sets the stream
            // position it needs itself.
            BinaryReader reader = new BinaryReader(stream);
            // read 4 fist bytes
            byte[] tBuffer = new byte[4];
            reader.Read(tBuffer, 0, 4);


            // if stream is Bmp
            if (tBuffer[0] == 66 && tBuffer[1] == 77)
                decoder = new BmpDecoder(stream);
            // if stream is Tiff
            else if ((tBuffer[0] == 73 && tBuffer[1] == 73 ||
                tBuffer[0] == 77 && tBuffer[1] == 77))
            {
                // The stream position is left at 4 when the TIFF decoder receives it.
                decoder = new TiffDecoder(stream);
            }
            // if stream is Jpeg
            else if (tBuffer[0] == 255 && tBuffer[1] == 216)
                decoder = new JpegDecoder(stream);
            // if stream is Gif
            else if (tBuffer[0] == 71 && tBuffer[1] == 73 && tBuffer[2] == 70)
                decoder = new GifDecoder(stream);
            // if stream is Png
            else if (tBuffer[0] == 137 && tBuffer[1] == 80 && tBuffer[2] == 78 && tBuffer[3] == 71)
                decoder = new PngDecoder(stream);
            // if stream is Emf
            else if (tBuffer[0] == 1 && tBuffer[1] == 0 && tBuffer[2] == 0 && tBuffer[3] == 0)
                decoder = new EmfDecoder(stream);
            // if stream is Wmf
            else if (tBuffer[0] == 1 && tBuffer[1] == 0 && tBuffer[2] == 9 && tBuffer[3] == 0)
                decoder = new WmfDecoder(stream);
            // if stream is Icon
            else if (tBuffer[0] == 0 && tBuffer[1] == 0 && tBuffer[2] == 1 && tBuffer[3] == 0)
                decoder = new IconDecoder(stream);

            // Null when no signature matches, the same as the filename overload.
            return decoder;
        }
        
        /// <summary>
        /// Find decoder type by specified filename.
        /// </summary>
        /// <param name="filename">The file name.</param>
        public static DecoderType FindDecoderType(string filename)
        {
            FileStream file;
            try
            {
                // open file
                file = new FileStream(filename, System.IO.FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch
            {
                throw;
            }
            BinaryReader reader = new BinaryReader(file);

            // read 4 fist bytes
            byte[] tBuffer = new byte[4];
            reader.Read(tBuffer, 0, 4);
            // The stream is closed before the signature tests because only the type is needed; no
            // decoder is built here.
            reader.Close();
            reader = null;
            file.Close();
            file = null;

            // if file is Bmp
            if (tBuffer[0] == 66 && tBuffer[1] == 77)
                return DecoderType.Bmp;
            // if file is Tiff
            else if ((tBuffer[0] == 73 && tBuffer[1] == 73 ||
                    tBuffer[0] == 77 && tBuffer[1] == 77))
                return DecoderType.Tiff;
            // if file is Jpeg
            else if (tBuffer[0] == 255 && tBuffer[1] == 216)
                return DecoderType.Jpeg;
            // if file is Gif
            else if (tBuffer[0] == 71 && tBuffer[1] == 73 && tBuffer[2] == 70)
                return DecoderType.Gif;
            // if file is Png
            else if (tBuffer[0] == 137 && tBuffer[1] == 80 && tBuffer[2] == 78 && tBuffer[3] == 71)
                return DecoderType.Png;
            // if file is Emf
            else if (tBuffer[0] == 1 && tBuffer[1] == 0 && tBuffer[2] == 0 && tBuffer[3] == 0)
                return DecoderType.Emf;
            // if file is Wmf
            else if (tBuffer[0] == 1 && tBuffer[1] == 0 && tBuffer[2] == 9 && tBuffer[3] == 0)
                return DecoderType.Wmf;
            // if file is Icon
            else if (tBuffer[0] == 0 && tBuffer[1] == 0 && tBuffer[2] == 1 && tBuffer[3] == 0)
                return DecoderType.Icon;
            else
                return DecoderType.None;
        }

        /// <summary>
        /// Chooses TIFF for any image that has more than one page and PNG for everything else,
        /// whatever the image's real format is.
        /// </summary>
        internal static DecoderBase FindDecoderForImage(Image image)
        {
            if (image == null)
                return null;

            DecoderBase decoder = null;
            if (image.GetFrameCount(System.Drawing.Imaging.FrameDimension.Page) > 1)
                decoder = new TiffDecoder(image);
            else
                decoder = new PngDecoder(image);

            return decoder;
        }

        #endregion

    }
}
