/*
 * Holds the output target shared by the encoders: a file name or a stream, chosen through a
 * constructor or a setter. It also provides the helpers the encoders call before saving. The file
 * and stream constructors clear the target at once through PrepareOutput, so an existing file is
 * deleted or the stream emptied before any image is encoded. The setters only switch the target
 * and clear nothing.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;


namespace Vintasoft.Imaging.Encoders
{
    /// <summary>
    /// Base class for all VintaSoft .NET encoders.
    /// </summary>
    public abstract class EncoderBase
    {

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EncoderBase"/> class.
        /// </summary>
        protected EncoderBase()
        {

        }

        internal EncoderBase(string filename)
        {
            this.outputFileName = filename;
            targetKind = TargetKind.File;

            PrepareOutput(true);          
        }

        internal EncoderBase(Stream stream)
        {
            this.outputStream = stream;
            targetKind = TargetKind.Stream;

            PrepareOutput(true);
        }

        #endregion


        #region Enums

        internal enum TargetKind
        {
            Unspecified = 0,
            File = 1,
            Stream = 2,
        }

        #endregion
        

        #region Fields

        internal TargetKind targetKind;
        /// <summary>
        /// Starts empty rather than null, so the null check in PrepareOutput fails only if null is
        /// assigned.
        /// </summary>
        internal string outputFileName = string.Empty;
        internal Stream outputStream;
        #endregion


        #region Properties

        internal string OutputFileName
        {
            set
            {
                outputFileName = value;
                targetKind = TargetKind.File;
            }
        }
        internal Stream OutputStream
        {
            set
            {
                outputStream = value;
                targetKind = TargetKind.Stream;
            }
        }
        #endregion



        #region Methods

        internal virtual bool Encode(Image image)
        {
            return false;
        }
        internal virtual bool Encode(VintasoftImage image)
        {
            return false;
        }

        /// <summary>
        /// With SetLength true the target is cleared: a file is deleted if present, and a stream is
        /// truncated to zero length. With false it only checks that a target is set. An Unspecified
        /// target is neither checked nor cleared.
        /// </summary>
        internal void PrepareOutput(bool SetLength)
        {
            if (targetKind == TargetKind.File)
            {
                if (outputFileName == null)
                    throw new ArgumentException("Please specify output file");
                else if (SetLength && System.IO.File.Exists(outputFileName))
                    System.IO.File.Delete(outputFileName);
            }
            else if (targetKind == TargetKind.Stream)
            {
                if (outputStream == null)
                    throw new ArgumentException("Please specify output stream");
                else if (SetLength)
                    outputStream.SetLength(0);
            }
        }

        /// <summary>
        /// Scans the installed GDI+ encoders for an exact MIME type match, such as image/jpeg, and
        /// returns null when none matches.
        /// </summary>
        internal static ImageCodecInfo FindCodecInfo(string mimeType)
        {
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();

            // Is image type supported?
            for (int i = 0; i < encoders.Length; i++)
            {
                if (encoders[i].MimeType == mimeType)
                    return encoders[i];
            }            

            return null;
        }

        /// <summary>
        /// A null image raises ArgumentException, not ArgumentNullException.
        /// </summary>
        internal static void ValidateImage(VintasoftImage image)
        {
            if (image == null)
                throw new ArgumentException("Please specify image");
        }
        #endregion

    }
}
