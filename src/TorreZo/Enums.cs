namespace TorreZo
{
    /// <summary>
    /// Status of every TorreZo call. The codes that GDI+ also has keep GDI+'s numbers, because
    /// FrameCacheModule casts GDI+ results straight to this type; the library's own codes follow.
    /// </summary>
    public enum TorreZoStatus
    {
        OK = 0,
        GenericError = 1,
        InvalidParameter = 2,
        OutOfMemory = 3,
        /// <summary>
        /// GDI+ codes not named here, such as 4 or 11, can still arrive through the cast. They stay
        /// valid values without a name.
        /// </summary>
        NotImplemented = 6,
        Win32Error = 7,
        Aborted = 9,
        FileNotFound = 10,
        ProfileNotFound = 21,
        InvalidLicense = 22,
        /// <summary>
        /// From here the values count on from 22: UnsupportedImageFormat is 23 and
        /// InternetHttpTransferError is 50. Inserting a member renumbers every code after it.
        /// </summary>
        UnsupportedImageFormat,
        UnsupportedPixelFormat,
        NotIndexedPixelFormat,
        GdimgplugDllRequired,
        CanNotCreateFile,
        InvalidBarCode,
        BadTwainState,
        TwainError,
        TwainInvalidTransferMode,
        TwainTransferCanceled,
        TwainTransferError,
        WrongGdTwainVersion,
        PdfErrorAddingImage,
        PdfRasterizerBadPassword,
        PdfRasterizerCanNotBeDecrypted,
        PdfRasterizerCanNotOpenFile,
        PdfRasterizerGenericError,
        PdfRasterizerPasswordNeeded,
        PdfRasterizerPluginNotLoaded,
        PdfRasterizerRenderingPageError,
        InternetOpenError,
        InternetConnectError,
        InternetFtpGetFileError,
        InternetHttpOpenRequestError,
        InternetHttpSendRequestError,
        InternetHttpQueryError,
        InternetHttpInvalidFileLength,
        InternetHttpTransferError,
    }

    public enum DocumentFormat
    {
        /// <summary>
        /// Implicit values follow declaration order, 0 to 12, and inserting a member renumbers
        /// every later one. The same holds for the other enums that have no explicit values.
        /// </summary>
        DocumentFormatUNKNOWN = 0,
        DocumentFormatBMP,
        DocumentFormatJPEG,
        DocumentFormatPNG,
        DocumentFormatGIF,
        DocumentFormatTIFF,
        DocumentFormatICO,
        DocumentFormatEMF,
        DocumentFormatWMF,
        DocumentFormatEXIF,
        DocumentFormatMemoryBMP,
        DocumentFormatMultiPageJPEG,
        DocumentFormatPDF,
    }

    public enum DocumentType
    {
        DocumentTypeNone = 0,
        DocumentTypeBitmap,
        DocumentTypeMetaFile,
        DocumentTypeMultiPage,
        DocumentTypePDF,
        DocumentTypeStandard,
        DocumentTypeSVG,
        DocumentTypeTorreZoImage,
    }

    public enum ViewerZoomMode
    {
        ZoomMode100 = 1, // the six modes are 1 to 6, the range the ZoomMode setter accepts
        ZoomModeCustom,
        ZoomModeFitToViewer,
        ZoomModeWidthViewer,
        ZoomModeHeightViewer,
        ZoomModeToViewer,
        // ZoomArea/ZoomRect select it through GdViewer's ZoomModeArea constant.
        ZoomModeRect = 99999,
    }

    public enum ViewerMouseMode
    {
        MouseModeDefault = 0,
        MouseModeAreaSelection,
        MouseModePan,
        MouseModeAutoZoom,
    }

    public enum ViewerMouseWheelMode
    {
        MouseWheelModeZoom = 0,
        MouseWheelModeVerticalScroll,
        MouseWheelModePageChange,
    }

    public enum ViewerDocumentAlignment
    {
        DocumentAlignmentTopLeft = 0,
        DocumentAlignmentTopCenter,
        DocumentAlignmentTopRight,
        DocumentAlignmentMiddleLeft,
        DocumentAlignmentMiddleCenter,
        DocumentAlignmentMiddleRight,
        DocumentAlignmentBottomLeft,
        DocumentAlignmentBottomCenter,
        DocumentAlignmentBottomRight,
    }

    public enum ViewerDocumentPosition
    {
        DocumentPositionTopLeft = 0,
        DocumentPositionTopCenter,
        DocumentPositionTopRight,
        DocumentPositionMiddleLeft,
        DocumentPositionMiddleCenter,
        DocumentPositionMiddleRight,
        DocumentPositionBottomLeft,
        DocumentPositionBottomCenter,
        DocumentPositionBottomRight,
    }

    public enum DisplayQuality
    {
        DisplayQualityLow = 0,
        DisplayQualityBilinear,
        DisplayQualityBilinearHQ,
        DisplayQualityBicubic,
        DisplayQualityBicubicHQ,
    }

    /// <summary>Mouse buttons as compared with <c>e.Button / 0x100000</c>.</summary>
    public enum MouseButton
    {
        /// <summary>
        /// MouseButtons.Right is 0x200000, and 0x200000 / 0x100000 = 2. Left and Right held
        /// together give 3, which matches no single member.
        /// </summary>
        MouseButtonLeft = 1,
        MouseButtonRight = 2,
        MouseButtonMiddle = 4,
    }

    /// <summary>GDI raster operations given to SetROP2.</summary>
    public enum ForegroundMixMode
    {
        /// <summary>
        /// 9 is R2_MASKPEN, where each result pixel is the pen AND the screen.
        /// </summary>
        ForegroundMixModeMASKPEN = 9,
    }

    public enum PrintAlignment
    {
        PrintAlignmentDefault = 0,
        PrintAlignmentTopLeft,
        PrintAlignmentTopCenter,
        PrintAlignmentTopRight,
        PrintAlignmentMiddleLeft,
        PrintAlignmentMiddleCenter,
        PrintAlignmentMiddleRight,
        PrintAlignmentBottomLeft,
        PrintAlignmentBottomCenter,
        PrintAlignmentBottomRight,
    }

    /// <summary>Cast from System.Drawing.Printing.PrinterResolutionKind.</summary>
    public enum PrintQuality
    {
        /// <summary>
        /// The values equal PrinterResolutionKind's, so the cast keeps High, Medium, Low, Draft and
        /// Custom.
        /// </summary>
        PrintQualityHigh = -4,
        PrintQualityMedium = -3,
        PrintQualityLow = -2,
        PrintQualityDraft = -1,
        PrintQualityCustom = 0,
    }

    public enum PrinterOrientation
    {
        PrinterOrientationPortrait = 1,
        PrinterOrientationLandscape = 2,
    }

    public enum PrinterColorMode
    {
        PrinterColorModeMonochrome = 1,
        PrinterColorModeColor = 2,
    }

    /// <summary>TIFF compression, as GDI+'s EncoderValue codes.</summary>
    public enum TiffCompression
    {
        /// <summary>
        /// These are EncoderValue codes, not TIFF Compression tag values (where no compression is 1
        /// and LZW is 5), and the two are not interchangeable.
        /// </summary>
        TiffCompressionLZW = 2,
        TiffCompressionCCITT3 = 3,
        TiffCompressionCCITT4 = 4,
        TiffCompressionRLE = 5,
        TiffCompressionNONE = 6,
    }

    public enum ExrCompression
    {
    }

    /// <summary>GDI+ interpolation modes; the callers pass them as int to GdipSetInterpolationMode.</summary>
    public enum InterpolationMode
    {
        /// <summary>
        /// The values are GDI+'s own, so the int passed on needs no mapping. GDI+'s Invalid (-1)
        /// has no member here.
        /// </summary>
        InterpolationModeDefault = 0,
        InterpolationModeLowQuality = 1,
        InterpolationModeHighQuality = 2,
        InterpolationModeBilinear = 3,
        InterpolationModeBicubic = 4,
        InterpolationModeNearestNeighbor = 5,
        InterpolationModeHighQualityBilinear = 6,
        InterpolationModeHighQualityBicubic = 7,
    }

    /// <summary>GDI+ smoothing modes, passed as int.</summary>
    public enum SmoothingMode
    {
        /// <summary>
        /// In GDI+ numbering, Default, HighSpeed and HighQuality take 0 to 2, so None starts at 3.
        /// </summary>
        SmoothingModeNone = 3,
        SmoothingModeAntiAlias = 4,
    }

    /// <summary>GDI+ font styles, passed as int to GdipCreateFont.</summary>
    [System.Flags]
    public enum FontStyle
    {
        /// <summary>
        /// Flags combine, so Bold | Italic is 3; Regular is the absence of all bits.
        /// </summary>
        FontStyleRegular = 0,
        FontStyleBold = 1,
        FontStyleItalic = 2,
        FontStyleUnderline = 4,
        FontStyleStrikeout = 8,
    }

    /// <summary>The pixel operators of DrawTorreZoImageOP; named Operators where it is used.</summary>
    public enum Operator
    {
        OperatorAnd = 0,
        OperatorOr,
        OperatorXor,
        OperatorMin,
        OperatorMax,
        OperatorAbs,
        OperatorMultiply,
        OperatorDivide,
        OperatorPlus,
        OperatorLess,
    }

    /// <summary>Units, passed on as the GDI+ unit.</summary>
    public enum UnitMode
    {
        /// <summary>
        /// 3 is GDI+'s UnitPoint, 1/72 inch.
        /// </summary>
        UnitPoint = 3,
    }

    /// <summary>Returned by PaletteGetType as the palette's GDI+ flags.</summary>
    public enum PaletteType
    {
        PaletteTypeUndefined = -1,
    }

    /// <summary>EXIF/GDI+ property tag ids.</summary>
    public enum Tags
    {
        /// <summary>
        /// Property tag ids as GDI+ numbers them; frame delay and loop count belong to animated
        /// GIFs.
        /// </summary>
        TagFrameDelay = 0x5100,
        TagLoopCount = 0x5101,
        TagICCProfile = 0x8773,
        TagExifUserComment = 0x9286,
    }

    public enum TagType
    {
        /// <summary>
        /// 1 is the GDI+ property type for bytes.
        /// </summary>
        TagTypeEnumerationarrayofbytes = 1,
    }

    public enum BitonalReduction
    {
    }

    public enum ImageColorSpace
    {
    }

    public enum JPEGTransformation
    {
    }

    public enum ReferencePoint
    {
    }

    public enum TextAlign
    {
        TextAlignLeft = 0,
        TextAlignCenter = 1,
        TextAlignRight = 2,
    }

    /// <summary>OCR languages; OcrEngine hands each on as Tesseract's language code.</summary>
    public enum TesseractDictionary
    {
        TesseractDictionaryEnglish = 0,
        TesseractDictionaryFrench = 1,
        TesseractDictionaryGerman = 2,
        TesseractDictionarySpanish = 3,
        TesseractDictionaryItalian = 4,
    }

    public enum PdfMeasurementUnit
    {
        PdfMeasurementUnitPoint = 0,
        PdfMeasurementUnitInch = 1,
        PdfMeasurementUnitMillimeter = 2,
        PdfMeasurementUnitCentimeter = 3,
    }

    public enum PdfRight
    {
        /// <summary>
        /// Rights are single bits that combine, as in CanView | CanPrint = 3; Undefined is no right
        /// at all.
        /// </summary>
        PdfRightUndefined = 0,
        PdfRightCanView = 1,
        PdfRightCanPrint = 2,
        PdfRightCanCopy = 4,
        PdfRightCanAddNotes = 8,
        PdfRightCanFillFields = 16,
        PdfRightCanCopyAccess = 32,
        PdfRightCanAssemble = 64,
        PdfRightCanPrintFull = 128,
        PdfRightCanModify = 256,
    }

    public enum PdfEncryption
    {
        PdfEncryptionNone = 0,
        PdfEncryption40BitsRC4 = 1,
        PdfEncryption128BitsRC4 = 2,
        PdfEncryption128BitsAES = 3,
        PdfEncryption256BitsAES = 4,
    }

    /// <summary>The PDF text rendering modes (the Tr operator) that PdfDocument writes.</summary>
    public enum PdfTextMode
    {
        PdfTextModeFill = 0,
        PdfTextModeStroke = 1,
        PdfTextModeFillAndStroke = 2,
        PdfTextModeInvisible = 3,
    }

    /// <summary>The PDF line joins (the j operator).</summary>
    public enum PdfLineJoinStyle
    {
        PdfLineJoinStyleMiter = 0,
        PdfLineJoinStyleRound = 1,
        PdfLineJoinStyleBevel = 2,
    }

    /// <summary>The PDF line caps (the J operator).</summary>
    public enum PdfLineCapStyle
    {
        PdfLineCapStyleButt = 0,
        PdfLineCapStyleRound = 1,
        PdfLineCapStyleSquare = 2,
    }

    public enum PdfPageOrientation
    {
        PdfPageOrientationPortrait = 0,
        PdfPageOrientationLandscape = 1,
    }

    /// <summary>TWAIN states; compared with &lt;, so they keep the specification's order.</summary>
    public enum TwainStatus
    {
        TWAIN_SM_OPEN = 3,
        TWAIN_SOURCE_OPEN = 4,
        TWAIN_SOURCE_ENABLED = 5,
    }

    /// <summary>TWAIN capability codes (TWAIN specification).</summary>
    public enum TwainCapabilities
    {
        /// <summary>
        /// Each value is explicit, so declaration order has no effect; the list is not sorted by
        /// code.
        /// </summary>
        ICAP_COMPRESSION = 0x0100,
        ICAP_PIXELTYPE = 0x0101,
        ICAP_XFERMECH = 0x0103,
        CAP_AUTOFEED = 0x1007,
        CAP_AUTOSCAN = 0x1010,
        CAP_DUPLEXENABLED = 0x1013,
        ICAP_AUTOBRIGHT = 0x1100,
        ICAP_SUPPORTEDSIZES = 0x1122,
        ICAP_AUTODISCARDBLANKPAGES = 0x1134,
        ICAP_AUTOMATICBORDERDETECTION = 0x1150,
        ICAP_AUTOMATICDESKEW = 0x1151,
        ICAP_AUTOMATICROTATE = 0x1152,
        ICAP_AUTOSIZE = 0x1156,
        ICAP_BARCODEDETECTIONENABLED = 0x1159,
        ICAP_SUPPORTEDBARCODETYPES = 0x115A,
        CAP_AUTHOR = 0x1000,
        CAP_CAPTION = 0x1001,
        CAP_FEEDERENABLED = 0x1002,
        CAP_FEEDERLOADED = 0x1003,
        CAP_TIMEDATE = 0x1004,
        CAP_DEVICEONLINE = 0x100F,
        CAP_DEVICETIMEDATE = 0x101F,
        CAP_CAMERAPREVIEWUI = 0x1021,
        CAP_SERIALNUMBER = 0x1024,
        CAP_PRINTERSTRING = 0x102A,
        CAP_PRINTERSUFFIX = 0x102B,
        ICAP_HALFTONES = 0x1109,
        ICAP_IMAGEFILEFORMAT = 0x110C,
        ICAP_PIXELFLAVOR = 0x111F,
        ICAP_PLANARCHUNKY = 0x1120,
        ICAP_THRESHOLD = 0x1123,
    }

    /// <summary>TWAIN item types (TWAIN specification); TWTY_INVALID is the library's "none".</summary>
    public enum TwainItemTypes
    {
        TWTY_INVALID = -1,
        /// <summary>
        /// FIX32 is 7 in the TWAIN specification, and -1 is no TWAIN type, so the two cannot clash.
        /// </summary>
        TWTY_FIX32 = 7,
    }

    public enum TwainConditionCode
    {
        /// <summary>
        /// 1 is the TWAIN specification's generic failure code.
        /// </summary>
        TWCC_BUMMER = 1,
    }

    public enum TwainPixelFlavor
    {
        TwainPixelFlavorUndefined = -1,
    }

    public enum TwainPixelType
    {
    }

    public enum TwainCompression
    {
    }

    public enum TwainImageFileFormats
    {
    }

    public enum TwainBarCodeType
    {
    }

    public enum TwainBarCodeRotation
    {
    }

    public enum TwainCountry
    {
    }

    public enum TwainLanguage
    {
    }

    public enum TwainPaperSize
    {
    }

    public enum TwainResultCode
    {
    }
}
