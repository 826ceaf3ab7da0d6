using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Collections;
using System.ComponentModel;
using Vintasoft.Imaging;
using System.Globalization;
using Vintasoft.Imaging.Encoders;
using Localization;
using Vintasoft.Annotation;
using Action = Vintasoft.Imaging.ImageProcessing.Action;

namespace Vintasoft.Imaging.Tiff
{
    /// <summary>
    /// Represents rational value, which consists of numerator and denominator.
    /// </summary>
    public sealed class Rational
    {
        /// <summary>
        /// Fields are unsigned 32-bit values (TIFF type RATIONAL), and the properties widen them to long.
        /// </summary>
        private uint numerator;
        private uint denominator;

        /// <summary>
        /// Initializes a new instance of the <see cref="Rational"/> class.
        /// </summary>
        /// <param name="numerator">Numerator.</param>
        /// <param name="denominator">Denominator.</param>
        [CLSCompliant( false )]
        public Rational( uint numerator, uint denominator )
        {
            this.numerator = numerator;
            this.denominator = denominator;
        }

        /// <summary>
        /// Gets the numerator.
        /// </summary>
        public long Numerator
        {
            get { return numerator; }
        }

        /// <summary>
        /// Gets the denominator.
        /// </summary>
        public long Denominator
        {
            get { return denominator; }
        }

        /// <summary>
        /// Returns string representation of the value.
        /// </summary>
        public override string ToString()
        {
            return numerator.ToString( CultureInfo.InvariantCulture ) + ResourceStrings.RationalSeparator() + denominator.ToString( CultureInfo.InvariantCulture );
        }
    }

    /// <summary>
    /// Represents rational value, which consists of numerator and denominator.
    /// </summary>
    public sealed class SRational
    {
        /// <summary>
        /// Fields are signed 32-bit values (TIFF type SRATIONAL), and the properties widen them to long.
        /// </summary>
        private int numerator;
        private int denominator;

        /// <summary>
        /// Initializes a new instance of the <see cref="SRational"/> class.
        /// </summary>
        /// <param name="numerator">Numerator.</param>
        /// <param name="denominator">Denominator.</param>
        public SRational( int numerator, int denominator )
        {
            this.numerator = numerator;
            this.denominator = denominator;
        }

        /// <summary>
        /// Gets the numerator.
        /// </summary>
        public long Numerator
        {
            get { return numerator; }
        }

        /// <summary>
        /// Gets the denominator.
        /// </summary>
        public long Denominator
        {
            get { return denominator; }
        }

        /// <summary>
        /// Returns string representation of the value.
        /// </summary>
        public override string ToString()
        {
            return numerator.ToString( CultureInfo.InvariantCulture ) + ResourceStrings.RationalSeparator() + denominator.ToString( CultureInfo.InvariantCulture );
        }
    }

    /// <summary>
    /// Represents TIFF-file.
    /// </summary>
    [System.ComponentModel.LicenseProviderAttribute(typeof(VintasoftLicenseProvider))]
    public sealed partial class TiffFile : IDisposable
    {
        #region TiffFile

        #region Fields

        /// <summary>
        /// Represents a set of methods that will handle progress changing.
        /// </summary>
        public delegate void ProgressChangedEventHandler( object sender, ProgressChangedEventArgs e );
        private ProgressChangedEventHandler onProgressChanged;

        #region Constants
        
        /// <summary>
        /// Kinds of file's source.
        /// </summary>
        private enum SourceKind : int
        {
            /// <summary>
            /// Source is unknown.
            /// </summary>
            Unknown = 0,

            /// <summary>
            /// Source is the filename.
            /// </summary>
            File = 1,

            /// <summary>
            /// Source is the Stream object.
            /// </summary>
            FromStream = 2,
        }

        #endregion

        /// <summary>
        /// Source of the file.
        /// </summary>
        private SourceKind source;

        /// <summary>
        /// List of byte ranges of the file.
        /// </summary>
        private RangeList rangeList;

        /// <summary>
        /// Flag determines, whether the file is disposed.
        /// </summary>
        private bool disposed;

        #region Properties

        /// <summary>
        /// Filename of the current file.
        /// </summary>
        private string filename = String.Empty;

        /// <summary>
        /// Stream of the current file.
        /// </summary>
        private Stream stream = null;

        /// <summary>
        /// Access mode to file.
        /// </summary>
        private FileAccess fileAccess = FileAccess.ReadWrite;

        /// <summary>
        /// BinaryReader object for reading from file.
        /// </summary>
        private BinaryReader reader = null;

        /// <summary>
        /// BinaryWriter object for writing in file.
        /// </summary>
        private BinaryWriter writer = null;

        /// <summary>
        /// Flag determines, is file's byte order little-endian.
        /// </summary>
        private bool isLittleEndianOrder = true;
        
        /// <summary>
        /// Returns current file name.
        /// </summary>
        public string Filename
        {
            get { return filename; }
        }

        /// <summary>
        /// Returns current file's stream.
        /// </summary>
        internal Stream BaseStream
        {
            get { return stream; }
        }

        /// <summary>
        /// Returns file's reader.
        /// </summary>
        internal BinaryReader Reader
        {
            get { return reader; }
        }

        /// <summary>
        /// Returns file's writer.
        /// </summary>
        internal BinaryWriter Writer
        {
            get { return writer; }
        }

        /// <summary>
        /// Returns byte-order flag (true - little-endian order).
        /// </summary>
        internal bool IsLittleEndian
        {
            get { return isLittleEndianOrder; }
        }

        /// <summary>
        /// Gets or sets file's compression type.
        /// Each pages of the TIF file is compressed by this type.
        /// </summary>
        public TiffCompression Compression
        {
            set
            {
                compression = value;
            }
            get
            {
                return compression;
            }
        }

        /// <summary>
        /// File's compression type.
        /// Each pages of the TIF file is compressed by this type.
        /// </summary>
        private TiffCompression compression = TiffCompression.Auto;

        /// <summary>
        /// Gets collection of file's pages.
        /// </summary>
        public TiffPageCollection Pages
        {
            get
            {
                return pages;
            }
        }
        /// <summary>
        /// Collection of file's pages.
        /// </summary>
        private TiffPageCollection pages;

        /// <summary>
        /// Gets last page of tiff-file, or <b>null</b> if there are not pages in file.
        /// </summary>
        public TiffPage LastPage
        {
            get
            {
                if( pages.Count > 0 )
                    return pages[pages.Count - 1];
                else
                    return null;
            }
        }
        #endregion /* Properties */

        #region ProgressChanged event

        /// <summary>
        /// Occurs when file progress has changed.
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged
        {
            // Synchronized accessors keep concurrent subscriptions from losing handlers.
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
            add { onProgressChanged = (ProgressChangedEventHandler) Delegate.Combine( onProgressChanged, value ); }
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
            remove { onProgressChanged = (ProgressChangedEventHandler) Delegate.Remove( onProgressChanged, value ); }
        }

        #endregion

        /// <summary>
        /// Represents the data of TiffFile's ProgressChanged event.
        /// </summary>
        public sealed class ProgressChangedEventArgs : EventArgs
        {
            #region Fields

            private Action action;
            private int percentComplete = 0;
            private bool interrupt = false;
            private bool canInterrupt = false;

            /// <overloads>
            /// Initializes a new instance of the <b>ProgressChangedEventArgs</b> class
            /// with action, percent complete and field, which is used for stopping file processing.
            /// </overloads>
            /// <summary>
            /// Initializes a new instance of the <b>ProgressChangedEventArgs</b> class
            /// with action and percent complete.
            /// </summary>
            /// <param name="action">Action, that causes progress changing.</param>
            /// <param name="percent">Percent complete.</param>
            /// <param name="canInterrupt">True - progress can intertupt; false - progress cannot intertupt.</param>
            public ProgressChangedEventArgs( Action action, int percent, bool canInterrupt )
            {
                this.action = action;
                percentComplete = percent;
                this.canInterrupt = canInterrupt;
            } //ProgressChangedEventArgs

            #endregion

            #region Properties

            /// <summary>
            /// Gets the action, that causes progress changing.
            /// </summary>
            public Action Action
            {
                get
                {
                    return action;
                }
            }

            /// <summary>
            /// Gets the percent complete for current operation.
            /// </summary>
            public int PercentComplete
            {
                get
                {
                    return percentComplete;
                }
            }

            /// <summary>
            /// Gets or sets the flag, that allows to intertupt file processing inside ProgressChanged event handler.
            /// </summary>
            /// <remarks>
            /// When <b>Interrupt</b> is setted to <b>true</b>, file processing is breaked.
            /// </remarks>
            public bool Interrupt
            {
                get
                {
                    return interrupt;
                }
                set
                {
                    interrupt = value;
                }
            }

            /// <summary>
            /// Gets a value indicating whether this instance is interruptible.
            /// </summary>
            /// <value>
            /// 	<b>true</b> if inertuptible; otherwise, <b>false</b>.
            /// </value>
            public bool CanInterrupt
            {
                get
                {
                    return canInterrupt;
                }
            }

            #endregion
        } /* class ProgressChangedEventArgs */

        #endregion /* TiffFile */

        #region TIFF file structure

        /* TIFF file structure

        8-byte image file header:
        ____________________________________________________________
       |offset| length |                purpose                    |
       |--------------------------------------------------------------|
       | 0    |     2  | Byte order: "II" or "MM"                     |
       | 2    |     2  | Version: 42     (0x2a)                       |
       | 4    |     4  | Offset of the first Image file directory     |
       |______|________|______________________________________________|

        IFD parameters:
        _______________________________________________________________________
       |offset   | length   |                     purpose                     |
       |---------------------------------------------------------------------|
       | 0       |      2   | Number N of directory entries (tags)           |
       | 2       |    12*N  | Directory entries (IDF)                        |
       | 2+12*N  |      4   | Offset of the next directory.                  |
	   |         |          | The value is 0 in case of the last directory   |
	   |_________|__________|____________________________________________________|

        Each directory entry:
        ___________________________________________________________________________
       |offset |   length  |                         purpose                         |
       |---------------------------------------------------------------------------|
       | 0     |      2    | Tag ID of Directory entry                               |
	   | 2     |	     2    | Type of entry (1 to 12)                                 |
	   | 4     |	     4    | Number of items in entry                                |
       | 8     |      4    | Value(s), or offset to value(s) if they take > 4 bytes. |
       |_______|___________|_________________________________________________________|
        */

        #endregion /* TIFF file structure */

        #region static MemoryStream methods

        /// <summary>
        /// Reads a 16-bit unsigned integer from the current stream and advances the current position of the stream by two bytes.
        /// </summary>
        /// <param name="stream">An MemoryStream object.</param>
        /// <param name="isLittle">Flag determines byte order (true - little-endian order).</param>
        /// <returns>A 16-bit unsigned integer read from the stream.</returns>
        private static ushort ReadUInt16( MemoryStream stream, bool isLittle )
        {
            // stream.ReadByte returns -1 at end of stream, which corrupts the result, so at least
            // 2 bytes must remain.
            ushort ret = 0;
            if( isLittle )
            {
                ret = (ushort)stream.ReadByte();
                ret = (ushort)( ret + (ushort)( stream.ReadByte() << 8 ) );
            }
            else
            {
                ret = (ushort)( stream.ReadByte() << 8 );
                ret = (ushort)( ret + (ushort)stream.ReadByte() );
            }
            return ret;
        } /* ReadUInt16 */

        /// <summary>
        /// Reads a 32-bit unsigned integer from the current stream and advances the current position of the stream by four bytes.
        /// </summary>
        /// <param name="stream">An MemoryStream object.</param>
        /// <param name="isLittle">Flag determines byte order (true - little-endian order).</param>
        /// <returns>A 32-bit unsigned integer read from the stream.</returns>
        private static uint ReadUInt32( MemoryStream stream, bool isLittle )
        {
            // At least 4 bytes must remain. ReadByte's -1 at end of stream would corrupt the
            // value.
            uint ret = 0;
            if( isLittle )
            {
                ret = (uint)stream.ReadByte();
                ret = ret + (uint)( stream.ReadByte() << 8 );
                ret = ret + (uint)( stream.ReadByte() << 16 );
                ret = ret + (uint)( stream.ReadByte() << 24 );
            }
            else
            {
                ret = (uint)( stream.ReadByte() << 24 );
                ret = ret + (uint)( stream.ReadByte() << 16 );
                ret = ret + (uint)( stream.ReadByte() << 8 );
                ret = ret + (uint)stream.ReadByte();
            }
            return ret;
        } /* ReadUInt32 */

        /// <summary>
        /// Writes a 16-bit unsigned integer to the current stream and advances the current position of the stream by two bytes.
        /// </summary>
        /// <param name="stream">An MemoryStream object.</param>
        /// <param name="value">A 16-bit unsigned integer to write.</param>
        private void Write( MemoryStream stream, ushort value )
        {
            if( isLittleEndianOrder )
            {
                stream.WriteByte( (byte)( value & 0xFF ) );
                stream.WriteByte( (byte)( ( value & 0xFF00 ) >> 8 ) );
            }
            else
            {
                stream.WriteByte( (byte)( ( value & 0xFF00 ) >> 8 ) );
                stream.WriteByte( (byte)( value & 0xFF ) );
            }
        } /* Write */

        /// <summary>
        /// Writes a 32-bit unsigned integer to the current stream and advances the current position of the stream by four bytes.
        /// </summary>
        /// <param name="stream">An MemoryStream object.</param>
        /// <param name="value">A 32-bit unsigned integer to write.</param>
        private void Write( MemoryStream stream, uint value )
        {
            if( isLittleEndianOrder )
            {
                stream.WriteByte( (byte)( value & 0xFF ) );
                stream.WriteByte( (byte)( ( value & 0xFF00 ) >> 8 ) );
                stream.WriteByte( (byte)( ( value & 0xFF0000 ) >> 16 ) );
                stream.WriteByte( (byte)( ( value & 0xFF000000 ) >> 24 ) );
            }
            else
            {
                stream.WriteByte( (byte)( ( value & 0xFF000000 ) >> 24 ) );
                stream.WriteByte( (byte)( ( value & 0xFF0000 ) >> 16 ) );
                stream.WriteByte( (byte)( ( value & 0xFF00 ) >> 8 ) );
                stream.WriteByte( (byte)( value & 0xFF ) );
            }
        } /* Write */

        #endregion /* static MemoryStream methods */

        #region .ctor

        /// <overloads>
        /// Initializes a new instance of the <see cref="TiffFile"/> class with filename or with stream.
        /// </overloads>
        /// <summary>
        /// Initializes a new instance of the <see cref="TiffFile"/> class with filename.
        /// </summary>
        /// <param name="filename">Filename the <see cref="TiffFile"/> instance.</param>
        /// <remarks>
        /// Tiff-file must exist. 
        /// </remarks>
        public TiffFile( string filename )
        {
            source = SourceKind.File;
            this.filename = filename;
            this.pages = new TiffPageCollection( this );
            CheckLicense();
            initTiffFile();
        }//TiffFile

        /// <summary>
        /// Initializes a new instance of the <see cref="TiffFile"/> class with filename.
        /// </summary>
        /// <param name="filename">Filename the <see cref="TiffFile"/> instance.</param>
        /// <param name="createNewFile">Create new file or open exist file.</param>
        public TiffFile( string filename, bool createNewFile )
        {
            // Creating a new file deletes any existing one first. initTiffFile then starts from an
            // empty file.
            if( createNewFile && File.Exists(filename) )
                File.Delete(filename);

            source = SourceKind.File;
            this.filename = filename;
            this.pages = new TiffPageCollection( this );
            CheckLicense();
            initTiffFile();
        }//TiffFile

        /// <summary>
        /// Initializes a new instance of the <see cref="TiffFile"/> class with stream.
        /// </summary>
        /// <param name="stream">Stream with <see cref="TiffFile"/> content.</param>
        public TiffFile( Stream stream )
        {
            source = SourceKind.FromStream;
            this.stream = stream;
            this.pages = new TiffPageCollection( this );
            CheckLicense();
            initTiffFile();
        }//TiffFile

        /// <summary>
        /// Initializes a new instance of the <see cref="TiffFile"/> class with stream.
        /// </summary>
        /// <param name="stream">Stream with <see cref="TiffFile"/> content.</param>
        /// <param name="createNewFile">Create new file or open exist file.</param>
        public TiffFile( Stream stream, bool createNewFile )
        {
            // The null check comes first because SetLength would fail on a null stream.
            if( stream == null )
            {
                TiffFileException.ThrowError( TiffFileException.ErrorCode.StreamIsNull );
                return;
            } 
            // Truncating the stream to zero length discards its existing contents.
            if(createNewFile)
                stream.SetLength(0);

            source = SourceKind.FromStream;
            this.stream = stream;
            this.pages = new TiffPageCollection( this );
            CheckLicense();
            initTiffFile();
        }//TiffFile

        internal TiffFile( string filename, bool createNewFile, bool readOnly )
        {
            if(createNewFile && System.IO.File.Exists( filename ))
                System.IO.File.Delete( filename );

            source = SourceKind.File;
            this.filename = filename;
            // Read-only mode changes only the file access mode.
            if (readOnly)
                fileAccess = System.IO.FileAccess.Read;
            pages = new TiffPageCollection(this);
            CheckLicense();
            initTiffFile();
        } //TiffFile

        /// <summary>
        /// Performs application-defined tasks associated with freeing,
        /// releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose( true );
            GC.SuppressFinalize( this );
        } /* Dispose */

        #endregion /* .ctor */

        #region Methods:Internal

        /// <summary>
        /// Called when progress changing.
        /// </summary>
        /// <param name="action">Action.</param>
        /// <param name="percent">Complete percent.</param>
        /// <param name="canInterrupt">True - progress can intertupt; false - progress cannot intertupt.</param>
        private void NotifyProgress( Action action, int percent, bool canInterrupt )
        {
            // Progress is reported only when there are subscribers. Each call creates new args, so
            // an Interrupt flag does not carry over.
            if( onProgressChanged != null )
            {
                ProgressChangedEventArgs e = new ProgressChangedEventArgs( action, percent, canInterrupt );
                onProgressChanged( this, e );
            }
        } /* NotifyProgress */

        /// <summary>
        /// Reserves the image.
        /// </summary>
        /// <param name="image">Image.</param>
        internal void ReserveImage( ref System.Drawing.Image image )
        {
        } /* ReserveImage */

        #endregion /* Methods:Internal */

        #region Methods:Private

        #region Methods:Private:Open/Save/Free

        /// <summary>
        /// Called to check license
        /// </summary>
        private void CheckLicense()
        {
            // At runtime the license check runs under a locked LicenseManager context. The lock on
            // LicenseManager's type keeps concurrent checks from taking the context at the same
            // time.
            if (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
            {
                lock (typeof(LicenseManager))
                {
                    object obj = new object();
                    try
                    {
                        LicenseManager.LockContext(obj);
                        CheckLicenseCore();
                    }
                    finally
                    {
                        LicenseManager.UnlockContext(obj);
                    }
                }
            }
            else
            {
                CheckLicenseCore();
            }
        }
        private void CheckLicenseCore()
        {
            License _license = null;
            // validate product license
            LicenseManager.IsValid(typeof(TiffFile), this, out _license);
            // The license object is disposed at once. Only the validation itself matters here.
            if (_license != null)
            {
                _license.Dispose();
                _license = null;
            }
        }

        /// <summary>
        /// Releases all resources used by this <see cref="TiffFile"/>.
        /// </summary>
        private void Dispose( bool disposing )
        {
            // Dispose may be called more than once. Only the first call frees resources, and the
            // finalizer path never touches managed objects.
            if( disposed )
                return;
            if( disposing )
                freeTiffFile();
            disposed = true;
        } /* Dispose */

        /// <summary>
        /// Called to free TIFF file.
        /// </summary>
        ~TiffFile()
        {
            this.Dispose( false );
        } /* ~TiffFile */

        /// <summary>
        /// Returns the shift of the offset, which is located in one of the specified ranges.
        /// </summary>
        /// <param name="offset">Offset.</param>
        /// <param name="ranges">List of ranges.</param>
        /// <returns>The shift of the offset or 0, if offset is not located in any range.</returns>
        private static uint GetOffsetShift( uint offset, RangeList ranges )
        {
            // Offset 0 means "no offset" and is never shifted.
            if( offset == 0 )
                return 0;
            for( int i = 0; i < ranges.Count; i++ )
            {
                ByteRange range = ranges[i];
                // The upper bound is exclusive: an offset at exactly the end of a range is where the
                // next range begins, and gets that range's shift.
                if( offset >= range.Offset && offset < range.Offset + range.Length )
                    return range.Offset - range.SourceOffset;
            }
            return 0;
        } /* GetOffsetShift */

        /// <summary>
        /// Called to free TIFF file.
        /// </summary>
        private void freeTiffFile()
        {
            // Only sources opened by file name are closed. A caller's stream is left open for the
            // caller to manage.
            if( source == SourceKind.File )
            {
                #region Source is Filename
                if( this.stream != null )
                {
                    // The flush comes before the reader and writer are closed, so buffered data
                    // reaches the stream before it is closed.
                    if( stream.CanRead)
                        stream.Flush();
                }
                if( reader != null )
                {
                    reader.Close();
                    reader = null;
                }
                if( writer != null )
                {
                    writer.Close();
                    writer = null;
                }
                if( this.stream != null )
                {
                    stream.Close();
                    stream = null;
                } 
                #endregion
            }
        } /* freeTiffFile */

        #region Methods:Private:Open/Save/Free:Open file

        /// <summary>
        /// Returns file's byte order.
        /// </summary>
        private bool openFileByteOrder()
        {
            stream.Seek( 0, SeekOrigin.Begin );

            //Get file's byte order
            isLittleEndianOrder = true;

            ushort order = read_uint16();
            switch( order )
            {
                case 0x4949:
                    break;
                case 0x4d4d:
                    break;
                default:
                    // The file is freed before the exception is thrown, so an invalid header
                    // leaves no open handles.
                    freeTiffFile();
                    TiffFileException.ThrowError( TiffFileException.ErrorCode.InvalidByteOrder );
                    break;
            }
            if( order == 0x4d4d )
                isLittleEndianOrder = false;

            // The stream is rewound so the header can be read again from the start.
            stream.Seek( 0, SeekOrigin.Begin );
            return true;
        } /* openFileByteOrder */

        #endregion /* Methods:Private:Open/Save/Free:Open file */

        #region Methods:Private:Open/Save/Free:Save file

        /// <summary>
        /// Initializes compression type.
        /// </summary>
        /// <param name="pf">Pixel format of image, which will be saved.</param>
        private long GetFileCompression( PixelFormat pf )
        {
            int bitsPerPixel = ImageHelper.GetBitsPerPixel( pf );
            // When the bit depth is unknown (0), the image is saved without compression.
            if( bitsPerPixel != 0 )
                return GetFileCompression( bitsPerPixel);
            else
                return (long)EncoderValue.CompressionNone;
        } /* GetFileCompression */

        /// <summary>
        /// Initializes compression type.
        /// </summary>
        /// <param name="bitsPerPixel">Pixel format of image, which will be saved.</param>
        private long GetFileCompression( int bitsPerPixel )
        {
            // The default of CCITT4 covers Auto and any type without its own branch below. The
            // adjustments that follow then depend on bit depth.
            long compr = (long)EncoderValue.CompressionCCITT4;
            if( compression == TiffCompression.None )
                compr = (long)EncoderValue.CompressionNone;
            else if( compression == TiffCompression.Packbits )
                compr = (long)EncoderValue.CompressionRle;
            else if( compression == TiffCompression.CCITGroup3 )
                compr = (long)EncoderValue.CompressionCCITT3;
            else if( compression == TiffCompression.CCITGroup4 )
                compr = (long)EncoderValue.CompressionCCITT4;
            else if( compression == TiffCompression.LZW )
                compr = (long)EncoderValue.CompressionLZW;

            // LZW is replaced by CCITT4 for 1-bit images.
            if( bitsPerPixel == 1 && compr == (long)EncoderValue.CompressionLZW )
                compr = (long)EncoderValue.CompressionCCITT4;
            // Images that are not 1-bit may use only no compression or LZW. CCITT and RLE settings
            // are changed to LZW, so a JPEG setting never reaches the encoder from here.
            if( bitsPerPixel != 1 && compr != (long)EncoderValue.CompressionNone && compr != (long)EncoderValue.CompressionLZW)
                compr = (long)EncoderValue.CompressionLZW;

            return compr;
        } /* GetFileCompression */

        /// <summary>
        /// Returns codec object or <b>null</b>, if codec is not installed.
        /// </summary>
        /// <param name="mimeType">Mimetipe of the codec, that is returned.</param>
        private static ImageCodecInfo GetCodec( string mimeType )
        {
            ImageCodecInfo[] info = ImageCodecInfo.GetImageEncoders();
            for( int i = 0; i < info.Length; i++ )
            {
                if( info[i].MimeType == mimeType )
                    return info[i];
            }
            return null;
        } /* GetCodec */

        /// <summary>
        /// Saves Image to file or to file's stream.
        /// </summary>
        /// <param name="img">Image, which will be saved.</param>
        /// <param name="stream">Stream of the file, where image must be saved (may be <b>null</b>).</param>
        /// <param name="isCloseStream">Flag determines, whether file's stream must be closed after saving data or not.</param>
        private void SaveToFile( System.Drawing.Image img, System.IO.Stream stream, bool isCloseStream )
        {
            PixelFormat pf = img.PixelFormat;
            // The standard codec path is not used for 16-bit gray or 48-bit RGB. These images go
            // to a dedicated writer, and the Compression setting is ignored for them.
            if( pf == PixelFormat.Format16bppGrayScale || pf == PixelFormat.Format48bppRgb )
            {
                #region Save 48-bpp RGB or 16-bpp grayscale image
                TiffImageWriter writer = new TiffImageWriter( img, isLittleEndianOrder, stream );
                writer.Write();
                #endregion
            }
            else if (compression == TiffCompression.JPEG)
            {
                #region Save JPEG-compressed image
                JpegEncoder2 jpegWriter = new JpegEncoder2(img, isLittleEndianOrder, stream);
                jpegWriter.Write();
                #endregion
            }
            else
            {
                #region Save 1-bit, 8-bpp RGB or 8-bpp gray image with standard codec

                long compr = GetFileCompression( pf );

                ImageCodecInfo myImageCodecInfo = GetCodec( ResourceStrings.TiffMimeType() );
                EncoderParameters myEncoderParameters = new EncoderParameters( 1 );
                myEncoderParameters.Param[0] = new EncoderParameter( System.Drawing.Imaging.Encoder.Compression, compr );
                // A 1-bit image whose first palette entry is white is inverted before CCITT or RLE
                // encoding. The bilevel codecs expect the opposite polarity. The caller's image is
                // changed in place.
                if (img.PixelFormat == PixelFormat.Format1bppIndexed &&
                    img.Palette.Entries[0].R == 255)
                {
                    if( compr == (long)EncoderValue.CompressionCCITT3 ||
                        compr == (long)EncoderValue.CompressionCCITT4 ||
                        compr == (long)EncoderValue.CompressionRle)
                    {
                        BilevelInverter inverter = new BilevelInverter(null);
                        inverter.Invert(img);
                    }
                }
                // When no stream is given, the image is written to the file by name.
                if( stream != null )
                    img.Save( stream, myImageCodecInfo, myEncoderParameters );
                else
                    img.Save( filename, myImageCodecInfo, myEncoderParameters );
                #endregion
            }
            // isCloseStream requires a non-null stream, because it is flushed and closed here.
            if( isCloseStream )
            {
                stream.Flush();
                stream.Close();
            }
        } /* SaveToFile */

        #endregion /* Methods:Private:Open/Save/Free:Save file */

        #endregion

        #region Methods:Private:Reading and Writing

        /// <summary>
        /// Reads a 16-bit unsigned integer from the current stream and advances the current position of the stream by two bytes.
        /// </summary>
        /// <returns>A 16-bit unsigned integer read from this stream.</returns>
        private ushort read_uint16()
        {
            ushort ret = reader.ReadUInt16();
            if( isLittleEndianOrder )
                return ret;
            // The reader always decodes little-endian, so big-endian values are byte-swapped
            // afterward. For example, raw 0x2A00 becomes 0x002A.
            return (ushort)( ( ( ret & 0xFF ) << 8 ) + ( ( ret & 0xFF00 ) >> 8 ) );
        } /* read_uint16 */

        /// <summary>
        /// Reads a 32-bit unsigned integer from the current stream and advances the current position of the stream by four bytes.
        /// </summary>
        /// <returns>A 32-bit unsigned integer read from the current stream.</returns>
        private uint read_uint32()
        {
            uint ret = reader.ReadUInt32();
            if( isLittleEndianOrder )
                return ret;
            return ( ( ret & 0xFF ) << 24 ) + ( ( ret & 0xFF00 ) << 8 ) + ( ( ret & 0xFF0000 ) >> 8 ) + ( ( ret & 0xFF000000 ) >> 24 );
        } /* read_uint32 */

        /// <summary>
        /// Writes a 32-bit unsigned integer to the current stream and advances the current position of the stream by four bytes.
        /// </summary>
        /// <param name="val">A 32-bit unsigned integer to write.</param>
        private void write_uint32( uint val )
        {
            if( !isLittleEndianOrder )
                val = ( ( val & 0xFF ) << 24 ) + ( ( val & 0xFF00 ) << 8 ) + ( ( val & 0xFF0000 ) >> 8 ) + ( ( val & 0xFF000000 ) >> 24 );
            writer.Write( val );
        } /* write_uint32 */

        /// <summary>
        /// Read 32-bit unsigned integer from byte array from specified position.
        /// </summary>
        /// <param name="array">An array of 8-bit unsigned integers.</param>
        /// <param name="startIndex">A zero-based byte offset in array.</param>
        /// <returns>A 32-bit unsigned integer.</returns>
        private uint read_uint32( byte[] array, int startIndex )
        {
            if( isLittleEndianOrder )
                return ( array[startIndex] + ( (uint)array[startIndex + 1] << 8 ) + ( (uint)array[startIndex + 2] << 16 ) + ( (uint)array[startIndex + 3] << 24 ) );
            else
                return ( array[startIndex + 3] + ( (uint)array[startIndex + 2] << 8 ) + ( (uint)array[startIndex + 1] << 16 ) + ( (uint)array[startIndex] << 24 ) );
        } /* read_uint32 */

        /// <summary>
        /// Writes 32-bit unsigned integer to array of 8-bit unsigned integers in specified position.
        /// </summary>
        /// <param name="array">An array of 8-bit unsigned integers.</param>
        /// <param name="startIndex">A zero-based byte offset in array.</param>
        /// <param name="value">The 32-bit unsigned integer.</param>
        private void write_uint32( byte[] array, int startIndex, uint value )
        {
            if( isLittleEndianOrder )
            {
                array[startIndex] = (byte)( value & 0xFF );
                array[startIndex + 1] = (byte)( ( value & 0xFF00 ) >> 8 );
                array[startIndex + 2] = (byte)( ( value & 0xFF0000 ) >> 16 );
                array[startIndex + 3] = (byte)( ( value & 0xFF000000 ) >> 24 );
            }
            else
            {
                array[startIndex + 3] = (byte)( value & 0xFF );
                array[startIndex + 2] = (byte)( ( value & 0xFF00 ) >> 8 );
                array[startIndex + 1] = (byte)( ( value & 0xFF0000 ) >> 16 );
                array[startIndex] = (byte)( ( value & 0xFF000000 ) >> 24 );
            }
        } /* write_uint32 */

        /// <summary>
        /// Called to write the offset of the first Image File Directory.
        /// </summary>
        /// <param name="off">The offset of IDF.</param>
        internal void WriteFirstIfdOffset( uint off )
        {
            // The first IFD offset sits at byte 4 of the header, right after the byte order and
            // version fields.
            this.stream.Position = 4;
            write_uint32( off );
        } /* WriteFirstIfdOffset */

        #endregion /* Methods:Private:Writes */
        #endregion /* Methods:Private */

        #endregion /* TiffFile */
    }

    /// <summary>
    /// Represents an error that occurs while processing TIFF-file.
    /// </summary>
    [Serializable]
    public sealed class TiffFileException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TiffFileException"/> class with message.
        /// </summary>
        /// <param name="message">Message of the exception.</param>
        public TiffFileException( string message ) : base( message )
        {
        }

        /// <summary>
        /// Throws the exception with message, which corresponds to the error code.
        /// </summary>
        /// <param name="code">Error code.</param>
        internal static void ThrowError( ErrorCode code )
        {
            string message = ResourceStrings.DefaultErrorMessage();
            switch( code )
            {
                case ErrorCode.InvalidByteOrder:
                    message = ResourceStrings.InvalidByteOrderMessage();
                    break;
                case ErrorCode.UnsupportedFormat:
                    message = ResourceStrings.UnsupportedFormatMessage();
                    break;
                case ErrorCode.UnknownCompression:
                    message = ResourceStrings.UnknownCompressionMessage();
                    break;
                case ErrorCode.InvalidTagData:
                    message = ResourceStrings.InvalidTagDataMessage();
                    break;
                case ErrorCode.PageNotAvailable:
                    message = ResourceStrings.PageNotAvailableMessage();
                    break;
                case ErrorCode.InvalidPageData:
                    message = ResourceStrings.InvalidPageDataMessage();
                    break;
                case ErrorCode.InvalidStripData:
                    message = ResourceStrings.InvalidStripDataMessage();
                    break;
                case ErrorCode.UnsupportedBitDepth:
                    message = ResourceStrings.UnsupportedBitDepthMessage();
                    break;
                case ErrorCode.UnsupportedColorModel:
                    message = ResourceStrings.UnsupportedColorModelMessage();
                    break;
                case ErrorCode.InvalidOffset:
                    message = ResourceStrings.InvalidOffsetMessage();
                    break;
                case ErrorCode.UnsupportedPixelFormat:
                    message = ResourceStrings.UnsupportedPixelFormatMessage();
                    break;
                case ErrorCode.EncodingFailed:
                    message = ResourceStrings.EncodingFailedMessage();
                    break;
                case ErrorCode.DecodingFailed:
                    message = ResourceStrings.DecodingFailedMessage();
                    break;
                case ErrorCode.ReadFailed:
                    message = ResourceStrings.ReadFailedMessage();
                    break;
                case ErrorCode.WriteFailed:
                    message = ResourceStrings.WriteFailedMessage();
                    break;
                case ErrorCode.SeekFailed:
                    message = ResourceStrings.SeekFailedMessage();
                    break;
                case ErrorCode.InvalidSize:
                    message = ResourceStrings.InvalidSizeMessage();
                    break;
                case ErrorCode.StreamIsNull:
                    message = ResourceStrings.StreamIsNullMessage();
                    break;
                case ErrorCode.UnknownError:
                    message = ResourceStrings.UnknownErrorMessage();
                    break;
            }
            throw new TiffFileException( message );
        } /* ThrowError */

        /// <summary>
        /// Codes of errors.
        /// </summary>
        internal enum ErrorCode : int
        {
            InvalidByteOrder = 1,
            UnsupportedFormat = 2,
            UnknownCompression = 3,
            InvalidTagData = 4,
            PageNotAvailable = 5,
            InvalidPageData = 6,
            InvalidStripData = 7,
            UnsupportedBitDepth = 8,
            UnsupportedColorModel = 9,
            InvalidOffset = 10,
            UnsupportedPixelFormat = 11,
            EncodingFailed = 12,
            DecodingFailed = 13,
            ReadFailed = 14,
            WriteFailed = 15,
            SeekFailed = 16,
            InvalidSize = 17,
            StreamIsNull = 18,
            UnknownError = 19,
        }
    }

    /// <summary>
    /// Represents a collection of <see cref="TiffPage"/> objects that can be individually accessed by index.
    /// </summary>
    public sealed class TiffPageCollection : CollectionBase
    {
        #region Fields

        internal TiffFile owner;

        #endregion /* Fields */

        #region Constructors

        internal TiffPageCollection( TiffFile file )
        {
            this.owner = file;
        } /* TiffPageCollection */

        #endregion /* Constructors */

        #region Public:Method

        #region Properties
        /// <summary>
        /// Gets the <see cref="TiffPage"/> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to get.</param>
        /// <returns>The <see cref="TiffPage"/> at the specified index.</returns>
        public TiffPage this[int index]
        {
            get
            {
    			return (TiffPage)List[index];
            }
        } /* this */

        #endregion /* Properties */

        #region Methods

        /// <summary>
        /// Adds an object to the end of the collection.
        /// </summary>
        /// <param name="image">The <see cref="Image"/> to be added to the end of the collection.</param>
        /// <returns>The index at which the <b>Image</b> has been added.</returns>
        public int Add( System.Drawing.Image image )
        {
            if( image == null )
                throw new ArgumentNullException( "image" );
            // The new page's index is taken as the last one, so WriteSaveImage must append exactly
            // one page.
            owner.WriteSaveImage( image );
            return List.Count - 1;
        }//Add

        internal int AddInternal(TiffPage page)
        {
            return ( (IList)this ).Add( page );
        }//AddInternal

        /// <summary>
        /// Inserts an image into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which <b>Image</b> should be inserted.</param>
        /// <param name="image">The <see cref="Image"/> to insert into the collection.</param>
        public void Insert( int index, System.Drawing.Image image )
        {
            if( image == null )
                throw new ArgumentNullException( "image" );
            owner.Insert( index, image );
        } /* Insert */
        
        internal void InsertInternal( int index, TiffPage page )
        {
            ( (IList)this ).Insert( index, page );
        } /* InsertInternal */

        /// <summary>
        /// Removes all objects from the collection.
        /// </summary>
        public new void Clear()
        {
            // Pages cannot be cleared as a whole.
            throw new NotSupportedException( "Unsupported operation" );
        } /* Clear */

        /// <summary>
        /// Removes the object at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        public void RemoveAt( int index )
        {
            owner.RemoveAt( index );
        } /* RemoveAt */

        internal void RemoveInternal( int index )
        {
            ( (IList)this ).RemoveAt( index );
        } /* RemoveInternal */

        #endregion /* Methods */

        #endregion /* Public:Method */
    }

    /// <summary>
    /// Represent page of TIF file.
    /// </summary>
    public sealed partial class TiffPage
    {
        #region Constants

        /// <summary>
        /// Sizes match the IFD layout: a 2-byte count, 12-byte entries, and a 4-byte next-IFD
        /// offset.
        /// </summary>
        private const int EntryCountSize = 2;
        private const int NextIfdOffsetSize = 4;
        private const int TagIdSize = 2;
        private const int TagTypeSize = 2;
        private const int TagCountSize = 4;
        private const int ShortValueSize = 2;
        private const int TagSize = 12;

        #endregion /* Constants */


        #region Fields

        /// <summary>
        /// Offset of Image File Directory.
        /// </summary>
        private uint ifdOffset = 0;

        /// <summary>
        /// Offset of next Image File Directory.
        /// </summary>
        internal uint nextIfdOffset = 0;

        /// <summary>
        /// Collection of tags.
        /// </summary>
        internal TiffTagCollection tagList;

        /// <summary>
        /// Tag with offsets of image data.
        /// </summary>
        internal TiffTag dataOffsetTag;

        /// <summary>
        /// Tag with lengths of image data.
        /// </summary>
        internal TiffTag dataLengthTag;

        /// <summary>
        /// Additional tag.
        /// </summary>
        internal TiffTag extraTag;

        /// <summary>
        /// Rows per strip value.
        /// </summary>
        internal int rowsPerStrip;

        /// <summary>
        /// Width of page image.
        /// </summary>
        internal int imageWidth;

        /// <summary>
        /// Height of page image.
        /// </summary>
        internal int imageHeight;

        /// <summary>
        /// Bit per pixel value.
        /// </summary>
        internal int bitDepth;

        /// <summary>
        /// Samples per pixel. 3 for RGB. 1 for bitonal and grayscale images.
        /// </summary>
        internal int channelCount;

        /// <summary>
        /// Compression of image in this page.
        /// </summary>
        internal TiffCompression compressionType;

        /// <summary>
        /// Predictor value.
        /// </summary>
        internal int predictor;

        /// <summary>
        /// Count of pending tags.
        /// </summary>
        internal int pendingTagCount;

        /// <summary>
        /// Horizontal resolution.
        /// </summary>
        internal float horizontalDpi;

        /// <summary>
        /// Vertical resolution.
        /// </summary>
        internal float verticalDpi;

        /// <summary>
        /// Primary range of the page.
        /// </summary>
        private ByteRange primaryRange;

        /// <summary>
        /// Secondary range of the page.
        /// </summary>
        private ByteRange secondaryRange;

        /// <summary>
        /// Ranges of bytes of the page.
        /// </summary>
        private RangeList rangeTable;

        /// <summary>
        /// Tiff file.
        /// </summary>
        private TiffFile file;

        /// <summary>
        /// Stream of the file.
        /// </summary>
        private Stream stream;

        /// <summary>
        /// Page's reader.
        /// </summary>
        private BinaryReader reader;

        /// <summary>
        /// Flag determines, is page's byte order little-endian.
        /// </summary>
        private bool isLittleEndianOrder;

        /// <summary>
        /// Writer of the page.
        /// </summary>
        private BinaryWriter writer = null;

        /// <summary>
        /// Index of the page.
        /// </summary>
        private int index;
        #endregion /* Fields */

        #region Properties

        /// <summary>
        /// Returns the width of page's image.
        /// </summary>
        public int Width
        {
            get { return imageWidth; }
        }

        /// <summary>
        /// Returns the height of page's image.
        /// </summary>
        public int Height
        {
            get { return imageHeight; }
        }

        /// <summary>
        /// Returns the number of bits in a pixel.
        /// </summary>
        public int BitsPerPixel
        {
            get { return bitDepth; }
        }

        /// <summary>
        /// Returns the samples per pixel value.
        /// </summary>
        public int SamplesPerPixel
        {
            get { return channelCount; }
        }

        /// <summary>
        /// Returns page's compression type.
        /// </summary>
        public TiffCompression Compression
        {
            get { return compressionType; }
        }

        /// <summary>
        /// Returns the horizontal resolution.
        /// </summary>
        public float HorizontalResolution
        {
            // Values of 1 or less, including a missing 0, are reported as 96 dpi.
            get { return horizontalDpi <= 1 ? 96 : horizontalDpi; }
        }

        /// <summary>
        /// Returns the vertical resolution.
        /// </summary>
        public float VerticalResolution
        {
            get { return verticalDpi <= 1 ? 96 : verticalDpi; }
        }

        /// <summary>
        /// Collection of tags.
        /// </summary>
        public TiffTagCollection Tags
        {
            get { return tagList; }
        }
        #endregion /* Properties */

        #region Public:Methods

        /// <summary>
        /// Returns the image of page.
        /// </summary>
        public System.Drawing.Image GetImage()
        {
            // The page must be attached to a file and have a valid index before its image is read.
            if (file == null || index == -1)
                TiffFileException.ThrowError(TiffFileException.ErrorCode.PageNotAvailable);

            return file.GetImage(index);
        } /* GetImage */

        /// <summary>
        /// Saves page image to TIF file.
        /// </summary>
        /// <param name="filename">Filename, where page must be saved.</param>
        public void Save(string filename)
        {
            // The decoded image is disposed after saving. If Save throws, the image is not
            // disposed.
            System.Drawing.Image image = GetImage();
            VintasoftImage vintasoftImage = new VintasoftImage(image);
            vintasoftImage.Save(filename);
            image.Dispose();
            image = null;
        }//Save

        /// <summary>
        /// Saves page image to TIF file.
        /// </summary>
        /// <param name="filename">Filename, where page must be saved.</param>
        /// <param name="encoder">Encoder object.</param>
        public void Save(string filename, EncoderBase encoder)
        {
            System.Drawing.Image image = GetImage();
            VintasoftImage vintasoftImage = new VintasoftImage(image);
            vintasoftImage.Save(filename, encoder);
            image.Dispose();
            image = null;
        }//Save

        /// <summary>
        /// Saves page image to TIF file.
        /// </summary>
        /// <param name="stream">File's stream, where page must be saved.</param>
        /// <param name="encoder">Encoder object.</param>
        public void Save(Stream stream, EncoderBase encoder)
        {
            System.Drawing.Image image = GetImage();
            VintasoftImage vintasoftImage = new VintasoftImage(image);
            vintasoftImage.Save(stream, encoder);
            image.Dispose();
            image = null;
        }//Save

        #endregion

        #region Private:Methods

        #region Internal:Methods:Set:Some parameters

        /// <summary>
        /// Returns ranges of bytes of the page.
        /// </summary>
        internal RangeList RangeTable
        {
            get { return rangeTable; }
        } /* RangeTable */

        /// <summary>
        /// Returns primary range of the page.
        /// </summary>
        internal ByteRange PrimaryRange
        {
            get { return primaryRange; }
        } /* PrimaryRange */

        /// <summary>
        /// Sets primary range of the page.
        /// </summary>
        /// <param name="range">Range.</param>
        internal void SetPrimaryRange( ByteRange range )
        {
            this.primaryRange = range;
        } /* SetPrimaryRange */

        /// <summary>
        /// Returns secondary range of the page.
        /// </summary>
        internal ByteRange SecondaryRange
        {
            get { return secondaryRange; }
        } /* SecondaryRange */

        /// <summary>
        /// Sets secondary range of the page.
        /// </summary>
        /// <param name="range">Range.</param>
        internal void SetSecondaryRange( ByteRange range )
        {
            this.secondaryRange = range;
        } /* SetSecondaryRange */

        /// <summary>
        /// Returns the index of the page.
        /// </summary>
        internal int PageIndex
        {
            get { return index; }
        }

        /// <summary>
        /// Returns the IFD's offset value.
        /// </summary>
        internal uint IfdOffset
        {
            get { return ifdOffset; }
        }

        /// <summary>
        /// Sets page's IFD offset.
        /// </summary>
        /// <param name="off">IFD offset.</param>
        internal void SetIfdOffset(uint off)
        {
            this.ifdOffset = off;
        } /* SetIfdOffset */

        /// <summary>
        /// Sets next Image File Directory offset and modifies this offset in document stream.
        /// </summary>
        /// <param name="off">Next IFD offset.</param>
        internal void SetNextIfdOffset(uint off)
        {
            this.nextIfdOffset = off;
            // The next-IFD offset follows the 2-byte entry count and the 12-byte entries. For
            // example, an IFD at 8 with 10 tags has it at 8 + 2 + 120 = 130.
            this.stream.Position = ifdOffset + EntryCountSize + (tagList.Count * TagSize);
            Write(off);
        } /* SetNextIfdOffset */

        /// <summary>
        /// Called to save all tags of the page.
        /// </summary>
        internal void FinalizeTags()
        {
            foreach (TiffTag tag in tagList)
            {
                tag.Save();
            }
        } /* FinalizeTags */

        /// <summary>
        /// Returns Tiff compression type from parameter.
        /// </summary>
        /// <param name="compression">Type of image compression.</param>
        internal static TiffCompression ParseCompression( int compression )
        {
            // Codes 2 and 32771 both map to CCITRle, 6 and 7 both map to JPEG, and 8 and 32946
            // both map to ZIP. Any other code throws, so Auto is never returned.
            TiffCompression compr = TiffCompression.Auto;
            if( compression == 1 )
                compr = TiffCompression.None;
            else if( compression == 2 || compression == 32771 )
                compr = TiffCompression.CCITRle;
            else if( compression == 3 )
                compr = TiffCompression.CCITGroup3;
            else if( compression == 4 )
                compr = TiffCompression.CCITGroup4;
            else if( compression == 32773 )
                compr = TiffCompression.Packbits;
            else if( compression == 5 )
                compr = TiffCompression.LZW;
            else if( compression == 6 || compression == 7 )
                compr = TiffCompression.JPEG;
            else if( compression == 8 || compression == 32946 )
                compr = TiffCompression.ZIP;
            else
                TiffFileException.ThrowError( TiffFileException.ErrorCode.UnknownCompression );
            return compr;
        } /* ParseCompression */

        #endregion /* Methods:Set:Some parameters */

        #region Methods:Reading

        /// <summary>
        /// Reads all fields of IFD and all tags in it.
        /// </summary>
        internal void ReadTags()
        {
            int len = GetEntryCount();
            for (int i = 0; i < len; i++)
            {
                TiffTag tag = new TiffTag(file, this);
                tag.readFrom();
                tagList.Add(tag);
            }
            nextIfdOffset = GetIFDOffset();
        }

        /// <summary>
        /// Tries to read the page at current position of a stream.
        /// </summary>
        /// <returns>true - a page was read; otherwise - false.</returns>
        internal bool TryReadTags()
        {
            // At least a 2-byte entry count, one 12-byte entry and the 4-byte next-IFD offset must
            // remain, or the position cannot start a plausible IFD.
            if (this.stream.Length < this.stream.Position + EntryCountSize + TagSize + NextIfdOffsetSize)
                return false;

            int len = GetEntryCount();
            // More than 60 entries is taken as a sign that the bytes are not an IFD, and the read
            // is rejected.
            if (len > 60)
                return false;                              

            for (int i = 0; i < len; i++)
            {
                TiffTag tag = new TiffTag(file, this);
                bool needNextLevel = tag.readFrom();
                if (!needNextLevel) // a stream does not contain a valid structure of IFD
                    return false;

                tagList.Add(tag);
            }
            nextIfdOffset = GetIFDOffset();

            // The read succeeds only when the directory is the last in its chain. A directory that
            // links to a next IFD is rejected.
            if (nextIfdOffset != 0)
                return false;

            return true;
        }

        private ushort GetEntryCount()
        {
            ushort ret = reader.ReadUInt16();
            if (isLittleEndianOrder)
                return ret;
            return (ushort)(((ret & 0xFF) << 8) + ((ret & 0xFF00) >> 8));
        }

        private uint GetIFDOffset()
        {
            uint ret = reader.ReadUInt32();
            if (isLittleEndianOrder)
                return ret;
            return ((ret & 0xFF) << 24) + ((ret & 0xFF00) << 8) + ((ret & 0xFF0000) >> 8) + ((ret & 0xFF000000) >> 24);
        }

        #endregion /* Methods:Reading */

        #region Methods:Writing

        private void Write(ushort val)
        {
            if (!isLittleEndianOrder)
                val = (ushort)(((val & 0xFF) << 8) + ((val & 0xFF00) >> 8));
            writer.Write(val);
        } /* write_uint16 */

        /// <summary>
        /// Writes a 32-bit unsigned integer to the current stream and advances the current position of the stream by four bytes.
        /// </summary>
        /// <param name="val">A 32-bit unsigned integer to write.</param>
        private void Write(uint val)
        {
            if (!isLittleEndianOrder)
                val = ((val & 0xFF) << 24) + ((val & 0xFF00) << 8) + ((val & 0xFF0000) >> 8) + ((val & 0xFF000000) >> 24);
            writer.Write(val);
        } /* write_uint32 */

        /// <summary>
        /// Increment a 16-bit unsigned integer that is storet in byte array.
        /// </summary>
        /// <param name="array">Byte array.</param>
        /// <param name="startIndex">Start index, where the 16-bit unigned integer is located.</param>
        private void IncrementUInt16(byte[] array, int startIndex)
        {
            // The stored 16-bit value is read in page byte order, incremented, and written back in
            // the same order. At 65535 it wraps around to 0.
            ushort value = 0;
            if (isLittleEndianOrder)
                value = (ushort)(array[startIndex] + (array[startIndex + 1] << 8));
            else
                value = (ushort)(array[startIndex + 1] + (array[startIndex] << 8));
            value += 1;

            if (isLittleEndianOrder)
            {
                array[startIndex] = (byte)(value & 0xFF);
                array[startIndex + 1] = (byte)((value & 0xFF00) >> 8);
            }
            else
            {
                array[startIndex + 1] = (byte)(value & 0xFF);
                array[startIndex] = (byte)((value & 0xFF00) >> 8);
            }
        }
        
        #endregion /* Methods:Writing */

        #endregion /* Private:Methods */
    }

    /// <summary>
    /// Represents tag of TiffFile's IDF.
    /// </summary>
    public sealed partial class TiffTag
    {
        #region Constants

        /// <summary>
        /// Size of Id field, in bytes.
        /// </summary>
        internal const int IdLength = 2;

        /// <summary>
        /// Size of Type field, in bytes.
        /// </summary>
        internal const int TypeLength = 2;

        /// <summary>
        /// Size of Len field, in bytes.
        /// </summary>
        internal const int ValueLength = 4;

        #endregion

        #region Fields

        internal ushort tagId;
        internal ushort dataType;
        /// <summary>
        /// A new tag defaults to one value.
        /// </summary>
        internal uint valueCount = 1;
        internal uint valueOffset;

        internal TiffFile file;
        internal TiffPage parentPage;
        private TiffPage currentPage;

        internal Stream stream;
        internal BinaryReader reader;
        internal BinaryWriter writer;
        internal bool littleEndian;

        /// <summary>
        /// Offset of the tag in the stream.
        /// </summary>
        internal uint tagOffset;

        #endregion /* Fields */

        #region .ctor

        internal TiffTag(TiffTagId id, TiffTagDataType type)
        {
            this.tagId = (ushort)id;
            this.dataType = (ushort)type;
        } /* .ctor */

        #endregion

        #region Properties

        /// <summary>
        /// Returns tag identifier.
        /// </summary>
        [CLSCompliant( false )]
        public ushort Id
        {
            get { return tagId; }
        }

        /// <summary>
        /// Returns tag type.
        /// </summary>
        [CLSCompliant( false )]
        public ushort Type
        {
            get { return dataType; }
        }

        /// <summary>
        /// Returns count of tag's values.
        /// </summary>
        [CLSCompliant(false)]
        public uint Len
        {
            get { return valueCount; }
        }

        #endregion

        #region Methods: Internal

        /// <summary>
        /// Sets count of values and writes this count to stream.
        /// </summary>
        /// <param name="count">Count of values.</param>
        internal void SetValueCount( int count )
        {
            this.valueCount = (uint)count;
            // The count field follows the 2-byte id and the 2-byte type, so it starts 4 bytes into
            // the entry.
            this.stream.Position = tagOffset + IdLength + TypeLength;
            Write(valueCount);
        } /* SetValueCount */

        /// <summary>
        /// Returns the value or offset of values of field.
        /// </summary>
        internal uint ValueOffset
        {
            get { return valueOffset; }
        } /* ValueOffset */

        /// <summary>
        /// Sets the value of field.
        /// </summary>
        /// <param name="val">value of field.</param>
        internal void SetValueOffset( uint val )
        {
            this.valueOffset = val;
        } /* SetValueOffset */

        /// <summary>
        /// Sets value or offset of values and writes it to stream.
        /// </summary>
        /// <param name="val">Value or offset of values.</param>
        internal void WriteValueOffset( uint val )
        {
            this.valueOffset = val;
            // The value/offset field starts 8 bytes into the 12-byte entry, after the id, type and
            // count.
            this.stream.Position = tagOffset + IdLength + TypeLength + ValueLength;
            Write(val);
        } /* WriteValueOffset */

        /// <summary>
        /// Writes bytes of values to stream at the offset of values.
        /// </summary>
        /// <param name="bytes">Bytes of values.</param>
        internal void WriteValueBytes( byte[] bytes )
        {
            // This writes at valueOffset, so WriteValueOffset or SetValueOffset must set it first.
            this.stream.Position = valueOffset;
            writer.Write(bytes);
        } /* WriteValueBytes */

        /// <summary>
        /// Returns offset of current field.
        /// </summary>
        internal uint TagOffset
        {
            get { return tagOffset; }
        } /* TagOffset */

        /// <summary>
        /// Sets offset of current field.
        /// </summary>
        /// <param name="offset">Offset of field.</param>
        internal void SetTagOffset( uint offset )
        {
            this.tagOffset = offset;
        } /* SetTagOffset */

        /// <summary>
        /// Gets or sets the current page.
        /// </summary>
        /// <value>The current page.</value>
        internal TiffPage CurrentPage
        {
            get
            {
                return currentPage;
            }
            set
            {
                currentPage = value;
            }
        }

        #endregion /* Methods: Internal */

        #region Methods:Boolean

        internal bool IsOutOfLine
        {
            get
            {
                // A value is out-of-line when it does not fit the 4-byte field or is always stored
                // by offset.
                return isValueMoreThanLimit(tagId, dataType, valueCount);
            }
        }

        internal bool HasPointerValue
        {
            get
            {
                return isOffsetLocationValidType(tagId, dataType, valueCount);
            }
        }

        internal bool IsStripData
        {
            get
            {
                // Only multi-value offset tags count as strip data. With one value, the offset
                // sits directly in the entry.
                if (tagId == (ushort)TiffTagId.StripOffsets && valueCount > 1)
                    return true;
                else if (tagId == 288 && valueCount > 1) // FreeOffsets
                    return true;
                else if (tagId == (ushort)TiffTagId.TileOffsets && valueCount > 1)
                    return true;
                else
                    return false;
            }
        }

        internal bool PointsToIfd
        {
            get
            {
                return isSeparateSpecification(tagId, dataType, valueCount);
            }
        }

        #endregion /* Methods:Boolean */

        #region Methods:Private:Reading

        private ushort Read()
        {
            ushort ret = reader.ReadUInt16();
            if (littleEndian)
                return ret;
            return (ushort)(((ret & 0xFF) << 8) + ((ret & 0xFF00) >> 8));
        } /* read_uint16 */

        private uint getUint()
        {
            uint ret = reader.ReadUInt32();
            if (littleEndian)
                return ret;
            return ((ret & 0xFF) << 24) + ((ret & 0xFF00) << 8) + ((ret & 0xFF0000) >> 8) + ((ret & 0xFF000000) >> 24);
        } /* read_uint32 */

        /// <summary>
        /// Writes a 32-bit unsigned integer to the current stream and advances the current position of the stream by four bytes.
        /// </summary>
        /// <param name="val">A 32-bit unsigned integer to write.</param>
        private void Write(uint val)
        {
            if (!littleEndian)
                val = ((val & 0xFF) << 24) + ((val & 0xFF00) << 8) + ((val & 0xFF0000) >> 8) + ((val & 0xFF000000) >> 24);
            writer.Write(val);
        } /* write_uint32 */

        /// <summary>
        /// Gets the size of the tag's type, in bytes.
        /// </summary>
        /// <returns>the size of the tag's type.</returns>
        internal byte GetTypeByteSize()
        {
            return (byte) GetTypeSize(dataType);
        }

        #endregion /* Methods:Private:Reading */

        #region Methods:Static

        /// <summary>
        /// Relocates field value of MemoryStream.
        /// </summary>
        /// <param name="msOrig">Original memory stream.</param>
        /// <param name="isLittleOrig">Flag whether original memory stream has little-endian byte order.</param>
        /// <param name="isLittleNew">Flag whether new memory stream has little-endian byte order.</param>
        /// <param name="newId">Identifier of field.</param>
        /// <param name="newType">Type of field.</param>
        /// <param name="newLen">Length of field.</param>
        /// <param name="newOff">Shift of offset of field values.</param>
        internal static void RelocateValue(
            MemoryStream msOrig, bool isLittleOrig, bool isLittleNew,
            ushort newId, ushort newType, uint newLen, uint newOff)
        {
            long pos = msOrig.Position;

            // An out-of-line field holds an offset, not values. Only this offset needs moving by
            // the shift, and its bytes are rewritten in the new order even when both orders agree.
            if (isValueMoreThanLimit(newId, newType, newLen))
            {
                #region Move pointer
                uint off = ReadUInt32(msOrig, isLittleOrig);
                // The read moved four bytes forward. Stepping back rewrites the offset in place,
                // shifted by newOff and in the new byte order.
                msOrig.Position = msOrig.Position - 4;
                Write(msOrig, isLittleNew, off + newOff); 
                #endregion
            }
            else if (isLittleOrig != isLittleNew)
            {
                #region Change byte order of values
                int size = GetTypeSize(newType);
                if (size != 1)
                {
                    if (size == 2)
                    {
                        ushort value = ReadUInt16(msOrig, isLittleOrig);
                        // The read advanced four bytes, so stepping back four puts the write over
                        // the same field. For example, at position 100 the read ends at 104 and
                        // the write restarts at 100.
                        msOrig.Position = msOrig.Position - 4;
                        Write(msOrig, isLittleNew, value);
                    }
                    else if (size == 4)
                    {
                        uint value = ReadUInt32(msOrig, isLittleOrig);
                        msOrig.Position = msOrig.Position - 4;
                        Write(msOrig, isLittleNew, value);
                    }
                }
                #endregion
            }

            // The position always ends just past the 4-byte value field, whatever branch ran.
            // Callers can then read the next entry in sequence.
            msOrig.Position = (pos + 4);
        } /* RelocateValue */

        /// <summary>
        /// Called to determine how large the field value is.
        /// </summary>
        /// <param name="newId">Identifier of field.</param>
        /// <param name="newType">Type of field.</param>
        /// <param name="newLen">Length of field.</param>
        /// <returns>true if the length of value is too long; otherwise, false.</returns>
        private static bool isValueMoreThanLimit(ushort newId, ushort newType, uint newLen )
        {
            // Offset tags and IFD pointers count as out-of-line whatever their length, so their
            // value is treated as a relocatable offset.
            if (isOffsetLocationValidType(newId, newType, newLen) ||
                isSeparateSpecification(newId, newType, newLen))
                return true;

            // A field is in-line only when its values fit in 4 bytes: up to 4 bytes, 2 shorts, or
            // 1 long. Types of 8 bytes never fit and always count as out-of-line.
            int size = GetTypeSize(newType);
            if (size == 1) /* type(byte) = 1 */
            {
                if (newLen > 4)
                    return true;
            }
            else if (size == 2) /* type(short) = 2 */
            {
                if (newLen > 2)
                    return true;
            }
            else if (size == 4) /* type(int) = 4 */
            {
                if (newLen > 1)
                    return true;
            }
            else
            {
                return true;
            }
            return false;
        } /* isValueMoreThanLimit */

        /// <summary>
        /// Can be used in the case when the offset of the values is used.
        /// </summary>
        /// <param name="newId">Identifier of field.</param>
        /// <param name="newType">Type of field.</param>
        /// <param name="newLen">Length of field.</param>
        /// <returns>true if the offset of the values is used; otherwise, false.</returns>
        private static bool isOffsetLocationValidType(ushort newId, ushort newType, uint newLen )
        {
            switch (newId)
            {
                // These tag ids are always treated as holding offsets, even when the value would
                // fit in the 4-byte field, so relocation always shifts them.
                case 513:
                case 347:
                case 521:
                case 520:
                case 519:
                case (ushort)TiffTagId.XMLPacket:
                case (ushort)TiffTagId.StripOffsets:
                case 288: /* FreeOffsets */
                case (ushort)TiffTagId.TileOffsets:
                    return true;
            }
            // The product is taken in long, so a huge count cannot overflow. For example, a count
            // of 3 with type 3 is 3 * 2 = 6 bytes, which is more than 4, so the value is stored at
            // an offset.
            if( (long)newLen * GetTypeSize(newType) > 4)
                return true;
            return false;
        } /* isOffsetLocationValidType */

        /// <summary>
        /// Can be used in the case when the field points to Image File Directory.
        /// </summary>
        /// <param name="newId">Identifier of field.</param>
        /// <param name="newType">Type of field.</param>
        /// <param name="newLen">Length of field.</param>
        /// <returns>true if the field points to IFD; otherwise, false.</returns>
        private static bool isSeparateSpecification( ushort newId, ushort newType, uint newLen )
        {
            // These tags point to IFDs only when they carry at least one value. Type 13 counts as
            // an IFD pointer whatever its count.
            if (newId == 330 && newLen > 0)
                return true;
            if (newId == 400 && newLen > 0)
                return true;
            if (newId == 34665 && newLen > 0)
                return true;
            if (newId == 34853 && newLen > 0)
                return true;
            if (newId == 40965 && newLen > 0)
                return true;
            if (newType == (ushort)TiffTagDataType.Ifd)
                return true;

            return false;
        } /* isSeparateSpecification */

        /// <summary>
        /// Returns size of type.
        /// </summary>
        /// <param name="newType">Type of field.</param>
        /// <returns>Size of the type.</returns>
        private static int GetTypeSize(ushort newType)
        {
            if (newType == 1 || newType == 2 || newType == 6 || newType == 7)
                return 1; /* size(byte) = 1 */

            if (newType == 3 || newType == 8)
                return 2; /* size(short) = 2 */

            if (newType == 4 || newType == 9 || newType == 11 || newType == 13)
                return 4; /* size(long) = 4 */

            if (newType == 5 || newType == 10 || newType == 12)
                return 8;

            // Unknown type codes fall back to a size of 1. isValueMoreThanLimit then judges them
            // by the byte rule of at most 4 values in-line.
            return 1; /* size(byte) = 1 */
        } /* GetTypeSize */

        /// <summary>
        /// Reads a 16-bit unsigned integer from the 4-byte field of the current stream and advances the current position of the stream by four bytes.
        /// </summary>
        /// <param name="stream">An MemoryStream object.</param>
        /// <param name="isLittle">Flag determines byte order (true - little-endian order).</param>
        /// <returns>A 16-bit unsigned integer read from the stream.</returns>
        private static ushort ReadUInt16(MemoryStream stream, bool isLittle)
        {
            // The value sits in the first two bytes of the 4-byte field in either byte order, so
            // the unused tail is skipped after reading; the position ends four bytes on.
            ushort ret = 0;
            if( isLittle )
            {
                ret = (ushort)stream.ReadByte();
                ret = (ushort)(ret + (ushort)(stream.ReadByte() << 8));
            }
            else
            {
                ret = (ushort)(stream.ReadByte() << 8);
                ret = (ushort)(ret + (ushort)stream.ReadByte());
            }
            stream.Position = stream.Position + 2;
            return ret;
        } /* ReadUInt16 */

        /// <summary>
        /// Writes a 16-bit unsigned integer to the 4-byte field of the current stream and advances the current position of the stream by four bytes.
        /// </summary>
        /// <param name="stream">An MemoryStream object.</param>
        /// <param name="isLittle">Flag determines byte order (true - little-endian order).</param>
        /// <param name="value">A 16-bit unsigned integer to write.</param>
        private static void Write(MemoryStream stream, bool isLittle, ushort value)
        {
            // The value goes into the first half of the 4-byte field in either byte order, where
            // ReadUInt16 of this class reads it, and the position is moved past the rest.
            if( isLittle )
            {
                stream.WriteByte((byte)(value & 0xFF));
                stream.WriteByte((byte)((value & 0xFF00) >> 8));
            }
            else
            {
                stream.WriteByte((byte)((value & 0xFF00) >> 8));
                stream.WriteByte((byte)(value & 0xFF));
            }
            stream.Position = stream.Position + 2;
        } /* Write */

        /// <summary>
        /// Reads a 32-bit unsigned integer from the current stream and advances the current position of the stream by four bytes.
        /// </summary>
        /// <param name="stream">An MemoryStream object.</param>
        /// <param name="isLittle">Flag determines byte order (true - little-endian order).</param>
        /// <returns>A 32-bit unsigned integer read from the stream.</returns>
        private static uint ReadUInt32( MemoryStream stream, bool isLittle )
        {
            uint ret = 0;
            if( isLittle )
            {
                ret = (uint)stream.ReadByte();
                ret = ret + (uint)(stream.ReadByte() << 8);
                ret = ret + (uint)(stream.ReadByte() << 16);
                ret = ret + (uint)(stream.ReadByte() << 24);
            }
            else
            {
                ret = (uint)(stream.ReadByte() << 24);
                ret = ret + (uint)(stream.ReadByte() << 16);
                ret = ret + (uint)(stream.ReadByte() << 8);
                ret = ret + (uint)stream.ReadByte();
            }
            return ret;
        } /* ReadUInt32 */

        /// <summary>
        /// Writes a 32-bit unsigned integer to the current stream and advances the current position of the stream by four bytes.
        /// </summary>
        /// <param name="stream">An MemoryStream object.</param>
        /// <param name="isLittle">Flag determines byte order (true - little-endian order).</param>
        /// <param name="value">A 32-bit unsigned integer to write.</param>
        private static void Write( MemoryStream stream, bool isLittle, uint value )
        {
            if( isLittle )
            {
                stream.WriteByte( (byte)( value & 0xFF ) );
                stream.WriteByte( (byte)( ( value & 0xFF00 ) >> 8 ) );
                stream.WriteByte( (byte)( ( value & 0xFF0000 ) >> 16 ) );
                stream.WriteByte( (byte)( ( value & 0xFF000000 ) >> 24 ) );
            }
            else
            {
                stream.WriteByte( (byte)( ( value & 0xFF000000 ) >> 24 ) );
                stream.WriteByte( (byte)( ( value & 0xFF0000 ) >> 16 ) );
                stream.WriteByte( (byte)( ( value & 0xFF00 ) >> 8 ) );
                stream.WriteByte( (byte)( value & 0xFF ) );
            }
        } /* Write */
        
        #endregion /* Methods:Static */
    }

}
