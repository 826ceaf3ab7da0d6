using System;
using System.IO;

namespace Localization
{
    #region class TiffPageDecoder

    /// <summary>
    /// tiff file information in a form class
    /// </summary>
    class TiffPageDecoder
    {
        /// <summary>
        /// tiff file information page number         
        /// </summary>
        private Vintasoft.Imaging.Tiff.TiffPage _tiffPage;
        /// <summary>
        /// page width
        /// </summary>
        private int _width;
        /// <summary>
        /// page height
        /// </summary>
        private int _height;
        /// <summary>
        /// number of channels
        /// </summary>
        private int _channels;
        /// <summary>
        /// bits per pixel
        /// </summary>
        private int _bitPerPixel;
        /// <summary>
        /// image resolution (dpi)
        /// </summary>
        private int _resolution;
        /// <summary>
        /// is it tiled TIFF
        /// </summary>
        private bool _isTiled;
        /// <summary>
        /// file stream
        /// </summary>
        private System.IO.Stream _stream;
        /// <summary>
        /// read data of file
        /// </summary>
        private System.IO.BinaryReader _reader;
        /// <summary>
        /// location of image data
        /// </summary>
        private uint _dataLocation;
        /// <summary>
        /// amount of data
        /// </summary>
        private uint _dataAmount;
        /// <summary>
        /// other options for coding
        /// </summary>
        private uint _encodeOptions;
        /// <summary>
        /// buffer length
        /// </summary>
        private int _bufferLength;
        /// <summary>
        /// width of the structural elements in a two-dimensional code
        /// </summary>
        private int _horizPixels;
        /// <summary>
        /// height of the structural elements in a two-dimensional code
        /// </summary>
        private int _vertPixels;
        /// <summary>
        /// buffer
        /// </summary>
        private byte[] _buffer;
        /// <summary>
        /// image information
        /// </summary>
        private System.Drawing.Imaging.BitmapData _dataInfo;
        /// <summary>
        /// the location of the tiles in the page
        /// </summary>
        private UInt32[] _tilesOffsets;
        /// <summary>
        /// the sizes of tiles in the page
        /// </summary>
        private UInt32[] _tilesSizes;
        /// <summary>
        /// format of TAG data blocks
        /// </summary>
        private Vintasoft.Imaging.Tiff.TiffTagDataType _tiffTagType;
        /// <summary>
        /// information about subformat
        /// CCITT Group 3 (T.4) or Group 4 (T.6)
        /// </summary>
        private IntPtr _compressionInfo;
        /// <summary>
        /// reverse bit ordering
        /// </summary>
        private int _reverseBitOrdering;
    }
    #endregion class TiffPageDecoder

    #region class TiffImageWriter
    partial class TiffImageWriter
    {
        private System.Drawing.Image _image;
        private bool _intelFormat;
        private System.IO.Stream _stream;

        /// <summary>
        /// Создаёт TiffImageWriter
        /// </summary>
        /// <param name="image">Изображение, которое будет записано</param>
        /// <param name="intelFormat">Задаёт порядок байтов при записи изображения</param>
        /// <param name="stream">Поток ввода-вывода.</param>
        public TiffImageWriter(System.Drawing.Image image, bool intelFormat, System.IO.Stream stream)
        {
            // Both arguments are required; a null value throws at construction rather than later
            // during writing.
            if (image == null)
                throw new ArgumentNullException(ResourceStrings.Α());

            if (stream == null)
                throw new ArgumentNullException(ResourceStrings.ani());

            _image = image;
            _intelFormat = intelFormat;
            _stream = stream;
        }
    }
    #endregion class TiffImageWriter


    /// <summary>
    ///informs the progress of the operation image processing
    /// </summary>
    class ProgressReporterBase
    {
        /// <summary>
        /// reference to the processed image
        /// </summary>
        protected internal Vintasoft.Imaging.VintasoftImage _vsImage;

        /// <summary>
        /// Initializes a new instance of the ProgressReporterBase class
        /// </summary>
        /// <param name="vsImage">processed image</param>
        public ProgressReporterBase(Vintasoft.Imaging.VintasoftImage vsImage)
        {
            _vsImage = vsImage;
        }

        /// <summary>
        /// reports the progress of the image processing operation to the processed image
        /// </summary>
        /// <param name="action">processing operation in which the event occurs</param>
        /// <param name="progress">percentage completion of processing operations</param>
        /// <param name="canInterrupt">the flag indicating the possibility of a forced termination of the processing</param>
        protected internal void DoEvents(Vintasoft.Imaging.ImageProcessing.Action action, int progress, bool canInterrupt)
        {
            bool interrupt = false;
            // Without an image nothing is reported, and interrupt stays false.
            if (_vsImage != null)
                _vsImage.ReportProgress(action, progress, canInterrupt, out interrupt);
            // The processing is stopped only when the image asked to interrupt.
            if (interrupt)
                Vintasoft.Imaging.ImageProcessing.ImageProcessingException.ThrowError(action,
                    Vintasoft.Imaging.ImageProcessing.ImageProcessingException.ErrorReason.SorceFileInvalid);
        }
    }

    /// <summary>
    ///a group of ready-made tools for image raster
    /// </summary>
    class ImageProgressReporter : ProgressReporterBase
    {

        /// <summary>
        ///Initializes a new instance of the ImageProgressReporter
        /// </summary>
        /// <param name="vsImage">handling image</param>
        public ImageProgressReporter(Vintasoft.Imaging.VintasoftImage vsImage)
            : base(vsImage)
        {
        }
    }

    #region class DataBlockParser
    internal abstract class DataBlockParser : TiffParserNode
    {
        protected System.Collections.ArrayList _dataBlocks;
        protected TiffStreamReader _reader;
        protected int _offset;
        protected int _length;

        //методы
        #region методы

        /// <summary>
        /// разбор объекта
        /// </summary>
        public abstract void Parse();

        #endregion

        //конструктор
        #region конструктор
        public DataBlockParser(TiffStreamReader reader, int offset)
        {
            _reader = reader;
            _offset = offset;
            // The list starts empty. Derived parsers fill it in Parse.
            _dataBlocks = new System.Collections.ArrayList();
        }
        #endregion
    }
    #endregion

    #region class TiffParserBase
    /// <summary>
    /// базовый класс для поддержки всей работы с потоком.
    /// </summary>
    internal abstract class TiffParserBase : TiffParserNode
    {
        protected TiffStreamReader _reader;
        private DataBlockCollection _blocks;

        /// <summary>
        /// разбор данных изображения
        /// </summary>
        public abstract void Parse();

        /// <summary>
        /// конструктор
        /// </summary>
        protected TiffParserBase(System.IO.Stream stream)
        {
            // The reader is given this parser as its second argument.
            _reader = new TiffStreamReader(stream, this);
            _blocks = new DataBlockCollection();
        }

        public virtual TiffHeader Header
        {
            // The base class has no header and returns null; derived parsers override this.
            get { return null; }
        }
        public virtual DataBlockCollection Blocks
        {
            get { return _blocks; }
            set { _blocks = value; }
        }
    }
    #endregion

    #region class TiffPagesParser
    /// <summary>
    /// базовый класс для поддержки всей работы с потоком для объектов, владеющих несколькими страницами.
    /// </summary>
    internal abstract partial class TiffPagesParser : TiffParserBase
    {
        protected TiffPageCollection2 _pages;
        public abstract override void Parse();
        protected TiffPagesParser(System.IO.Stream stream)
            : base(stream)
        {
            // The page collection starts empty. Derived parsers fill it in Parse.
            _pages = new TiffPageCollection2();
        }
    }
    #endregion
}
