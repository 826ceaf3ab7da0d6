/*
 * Exposes image adjustments, clipboard copies and palette edits over integer image handles as a
 * COM class, and each operation reports a TorreZoStatus. The colour effects share one pattern. A
 * handle of 0 gets GenericError; otherwise the method refreshes the shared bounds rectangle
 * through UpdateBounds, sometimes converts the pixel format first, and then passes a filter code
 * and numeric arguments to filterEngine.ApplyFilter. Clipboard methods check the licence before
 * anything else and work through FrameCacheModule. Palette methods read the palette into
 * System.Drawing.Color arrays, edit alpha values and write the result back through PaletteSet.
 * Methods that return a colour, count, flag or type still leave their failure reason in
 * lastStatus.
 */
using App.Rendering;

namespace TorreZo
{
    [Microsoft.VisualBasic.ComClass]
    [System.Runtime.InteropServices.ProgId("TorreZoImaging")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public partial class TorreZoImaging : TorreZoImaging._TorreZoImaging
    {
        private string sourcePath;
        // Set by TwainAcquireToTorreZoImage around its TwainAcquireToDib call, which then keeps a raw transfer for it.
        private bool keepRawTransfer;
        private ColorPalettes.ColorARGB[] argbColors;
        private ColorFilter[] savedTags;
        private bool PreserveFormat;
        private bool OpenMultiFrameAsReadOnly;
        private bool HttpDownloadInProgress;
        private PdfMeasurementUnit measurementUnit;
        private int imageWidth;
        private int imageHeight;
        private float savedVerticalResolution;
        private float savedHorizontalResolution;
        private System.Drawing.Imaging.PixelFormat pixelFormat;
        private int HttpAccessType;
        private bool FtpPassiveMode;
        private bool preserveTags;
        private int savedTagCount;
        /// <summary>
        /// Outcome of the most recent operation on this instance. Each method except
        /// DeleteClipboardData overwrites it, so it only describes the last call. Methods that
        /// return a colour, count or flag give a default value on failure, and this field is the
        /// only place that tells that failure apart from a genuine result.
        /// </summary>
        private TorreZoStatus lastStatus;
        private int activeImageId;
        private UnitMode unitMode;
        private PagePrinter imageState;
        private TemplateDatabase TemplateManager;
        /// <summary>
        /// Every effect in the regions below goes through ApplyFilter. Its arguments are a filter
        /// code, one main double value, the bounds, a matrix slot, two numeric tuning values and
        /// three integer slots, which some filters use for packed colours or per-channel
        /// adjustments.
        /// </summary>
        private FilterProcessor filterEngine;
        private InternetClient InternetClient;
        private int regionIndex;
        /// <summary>
        /// The area the filters work on. It is passed by reference to ApplyFilter, and UpdateBounds
        /// refreshes it from the image just before every filter call, so each effect works on the
        /// current image and not on a rectangle left over from an earlier one.
        /// </summary>
        private ColorPalettes.RECT bounds;
        private TesseractPlugin.TESSERACTOCRPLUG_CHAR[] ocrCharacters;
        private TesseractPlugin.ARRAY_TESSERACTOCRPLUG_CHAR[] ocrCharacterGroups;
        private int ocrCharCount;
        private OcrEngine ocrEngine;

        #region "Image Effects"

        /// <summary>
        /// Uses the default threshold of 100 for the colour match; the overload below does the
        /// work.
        /// </summary>
        public TorreZoStatus SetTransparencyColor(int ImageID, System.Drawing.Color TransparentColor)
        {
            return SetTransparencyColor(ImageID, TransparentColor, 100);
        }

        public TorreZoStatus SetTransparencyColor(int ImageID, System.Drawing.Color TransparentColor, float Threshold)
        {
            // The matrix and FilterInfo are filled only to satisfy ApplyFilter's by-reference
            // parameters; this method never reads them after the call.
            ColorPalettes.Matrix3x3xFilter newMatrixEffect = default(ColorPalettes.Matrix3x3xFilter);
            double FilterInfo = 0;
            int ConvertedImageID = 0;
            if (ImageID != 0)
            {
                UpdateBounds(ImageID);
                lastStatus = TorreZoStatus.OK;
                // An image without an alpha channel first goes through CreateBitmapFromHandle with
                // 32bpp premultiplied ARGB, because a transparent pixel needs an alpha value to
                // land in.
                if (!IsPixelFormatHasAlpha(ImageID))
                {
                    lastStatus = FrameCacheModule.CreateBitmapFromHandle(ImageID, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, false, ref ConvertedImageID);
                }
                // The filter runs only if no conversion was needed or the conversion reported OK.
                // A failed conversion returns its own status and leaves the image unfiltered.
                if (lastStatus == TorreZoStatus.OK)
                {
                    // The threshold becomes the filter's main double value, and the key colour
                    // goes as a packed ARGB integer in the first integer slot.
                    lastStatus = filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fTransparencyColor, ImageID, (double)Threshold, ref bounds, ref newMatrixEffect, 0, 0, 0, TransparentColor.ToArgb(), 0, 0, ref FilterInfo);
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        /// <summary>
        /// Applies a uniform transparency level through the fTRANSPARENCY filter, with
        /// TransparencyValue passed as the main double value.
        /// </summary>
        public TorreZoStatus SetTransparency(int ImageID, int TransparencyValue)
        {
            ColorPalettes.Matrix3x3xFilter newMatrixEffect = default(ColorPalettes.Matrix3x3xFilter);
            double FilterInfo = 0;
            int ConvertedImageID = 0;
            if (ImageID != 0)
            {
                UpdateBounds(ImageID);
                lastStatus = TorreZoStatus.OK;
                // The same alpha-channel conversion as in SetTransparencyColor. Here the filter
                // call follows whatever status the conversion reports, and that status is then
                // replaced by the filter's.
                if (!IsPixelFormatHasAlpha(ImageID))
                {
                    lastStatus = FrameCacheModule.CreateBitmapFromHandle(ImageID, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, false, ref ConvertedImageID);
                }
                lastStatus = filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fTRANSPARENCY, ImageID, (double)TransparencyValue, ref bounds, ref newMatrixEffect, 0, 0.5f, 1, 0, 0, 0, ref FilterInfo);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        /// <summary>
        /// Brightness, contrast, gamma and saturation follow one shape: refresh the bounds, widen
        /// 1-bit images, then run the matching filter with the caller's value as the main double.
        /// </summary>
        public TorreZoStatus SetBrightness(int ImageID, int Brightness)
        {
            ColorPalettes.Matrix3x3xFilter newMatrixEffect = default(ColorPalettes.Matrix3x3xFilter);
            double FilterInfo = 0;
            if (ImageID != 0)
            {
                UpdateBounds(ImageID);
                // A 1-bit image goes through ConvertColorDepth with argument 3 before filtering,
                // so the adjustment has more than two levels to work with. The conversion's result
                // is not checked here.
                if (GetBitDepth(ImageID) == 1)
                    ConvertColorDepth(ImageID, 3);
                // The brightness amount is converted to double unchanged, so its range and sign
                // are whatever fBRIGHTNESS accepts.
                lastStatus = filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fBRIGHTNESS, ImageID, (double)Brightness, ref bounds, ref newMatrixEffect, 0, 0.5f, 1, 0, 0, 0, ref FilterInfo);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        public TorreZoStatus SetContrast(int ImageID, int Contrast)
        {
            ColorPalettes.Matrix3x3xFilter newMatrixEffect = default(ColorPalettes.Matrix3x3xFilter);
            double FilterInfo = 0;
            if (ImageID != 0)
            {
                UpdateBounds(ImageID);
                if (GetBitDepth(ImageID) == 1)
                    ConvertColorDepth(ImageID, 3);
                // The contrast amount goes through unchanged as the main double value, after the
                // same 1-bit widening as for brightness.
                lastStatus = filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fCONTRAST, ImageID, (double)Contrast, ref bounds, ref newMatrixEffect, 0, 0.5f, 1, 0, 0, 0, ref FilterInfo);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        public TorreZoStatus SetGammaCorrection(int ImageID, int Gamma)
        {
            ColorPalettes.Matrix3x3xFilter newMatrixEffect = default(ColorPalettes.Matrix3x3xFilter);
            double FilterInfo = 0;
            if (ImageID != 0)
            {
                UpdateBounds(ImageID);
                if (GetBitDepth(ImageID) == 1)
                    ConvertColorDepth(ImageID, 3);
                // The gamma value is offset by 100 before it reaches the filter. A Gamma of 0
                // sends 100, a Gamma of 25 sends 125 and a Gamma of -20 sends 80.
                lastStatus = filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fGAMMA, ImageID, (double)(100 + Gamma), ref bounds, ref newMatrixEffect, 0, 0.5f, 1, 0, 0, 0, ref FilterInfo);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        public TorreZoStatus SetSaturation(int ImageID, int Saturation)
        {
            ColorPalettes.Matrix3x3xFilter newMatrixEffect = default(ColorPalettes.Matrix3x3xFilter);
            double FilterInfo = 0;
            if (ImageID != 0)
            {
                UpdateBounds(ImageID);
                if (GetBitDepth(ImageID) == 1)
                    ConvertColorDepth(ImageID, 3);
                // The saturation amount goes through unchanged as the main double value.
                lastStatus = filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fSATURATION, ImageID, (double)Saturation, ref bounds, ref newMatrixEffect, 0, 0.5f, 1, 0, 0, 0, ref FilterInfo);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }
        #endregion

        #region "Clipboard Management"

        /// <summary>
        /// Copies a rectangle of the image to the clipboard by cutting it into a temporary bitmap
        /// first. The licence check comes before the handle check, so an unlicensed call returns
        /// InvalidLicense even for handle 0.
        /// </summary>
        public TorreZoStatus CopyRegionToClipboard(int ImageID, int SrcLeft, int SrcTop, int Width, int Height)
        {
            TorreZoStatus functionReturnValue = default(TorreZoStatus);
            System.Drawing.Imaging.PixelFormat ImagePixelFormat = default(System.Drawing.Imaging.PixelFormat);
            int BitmapID = 0;
            if (LicenseChecker.IsLicensed() == false)
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                functionReturnValue = lastStatus;
                return functionReturnValue;
            }
            if (ImageID != 0)
            {
                // The source pixel format is read first and passed to CopyRegion, so the temporary
                // bitmap keeps the source's format. If this read fails, nothing is copied.
                lastStatus = FrameCacheModule.GetPixelFormat(ImageID, ref ImagePixelFormat);
                if (lastStatus == TorreZoStatus.OK)
                {
                    // CopyRegion creates a new image whose handle comes back in BitmapID. The
                    // region is given as left, top, width and height, not as right and bottom
                    // edges.
                    lastStatus = FrameCacheModule.CopyRegion(SrcLeft, SrcTop, Width, Height, (int)ImagePixelFormat, ImageID, ref BitmapID);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        lastStatus = FrameCacheModule.CopyToClipboard(BitmapID);
                        // The temporary bitmap is released whether or not the clipboard copy
                        // succeeded. When CopyRegion itself fails there is no handle, so nothing
                        // is released.
                        FrameCacheModule.ReleaseImage(BitmapID);
                    }
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            functionReturnValue = lastStatus;
            return functionReturnValue;
        }

        /// <summary>
        /// Unlike the region copy, this passes the handle straight to FrameCacheModule after the
        /// licence check and does no check for handle 0.
        /// </summary>
        public TorreZoStatus CopyToClipboard(int ImageID)
        {
            TorreZoStatus functionReturnValue = default(TorreZoStatus);
            if (LicenseChecker.IsLicensed() == false)
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                functionReturnValue = lastStatus;
                return functionReturnValue;
            }
            lastStatus = FrameCacheModule.CopyToClipboard(ImageID);
            functionReturnValue = lastStatus;
            return functionReturnValue;
        }

        /// <summary>
        /// Clipboard.Clear empties the whole system clipboard, including data other programs placed
        /// there. It does not touch lastStatus, and Windows Forms requires the calling thread to be
        /// in a single-threaded apartment.
        /// </summary>
        public void DeleteClipboardData()
        {
            System.Windows.Forms.Clipboard.Clear();
        }
        #endregion

        #region "Image Manipulation"

        /// <summary>
        /// The three adjustments go in the integer slots in red, green, blue order. The main double
        /// value is FilterInfo, which is still 0 at this point.
        /// </summary>
        public TorreZoStatus AdjustRGB(int ImageID, int RedAdjust, int GreenAdjust, int BlueAdjust)
        {
            ColorPalettes.Matrix3x3xFilter newMatrixEffect = default(ColorPalettes.Matrix3x3xFilter);
            double FilterInfo = 0;
            if (ImageID != 0)
            {
                UpdateBounds(ImageID);
                lastStatus = filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fADJUSTRGB, ImageID, FilterInfo, ref bounds, ref newMatrixEffect, 0, 0.5f, 1, RedAdjust, GreenAdjust, BlueAdjust, ref FilterInfo);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        public TorreZoStatus SwapColor(int ImageID, System.Drawing.Color ColorSrc, System.Drawing.Color ColorDst)
        {
            // Uses the default threshold of 100; the overload below does the work.
            return SwapColor(ImageID, ColorSrc, ColorDst, 100);
        }

        public TorreZoStatus SwapColor(int ImageID, System.Drawing.Color ColorSrc, System.Drawing.Color ColorDst, float Threshold)
        {
            ColorPalettes.Matrix3x3xFilter newMatrixEffect = default(ColorPalettes.Matrix3x3xFilter);
            double FilterInfo = 0;
            if (ImageID != 0)
            {
                // Refreshes the bounds before the colour swap, the same way every effect here
                // does.
                UpdateBounds(ImageID);
                // The keys go as packed ARGB values, the form the filter decodes with
                // Color.FromArgb, alpha included.
                lastStatus = filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fSWAPCOLOR, ImageID, (double)Threshold, ref bounds, ref newMatrixEffect, 0, 0, 0, ColorSrc.ToArgb(), ColorDst.ToArgb(), 0, ref FilterInfo);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        /// <summary>
        /// The keep, remove and scale filters for each channel differ only in filter code. The keep
        /// and remove variants pass FilterInfo, still 0, as their main value.
        /// </summary>
        public TorreZoStatus KeepRedComponent(int ImageID)
        {
            ColorPalettes.Matrix3x3xFilter newMatrixEffect = default(ColorPalettes.Matrix3x3xFilter);
            double FilterInfo = 0;
            if (ImageID != 0)
            {
                UpdateBounds(ImageID);
                lastStatus = filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fRedComponents, ImageID, FilterInfo, ref bounds, ref newMatrixEffect, 0, 0.5f, 1, 0, 0, 0, ref FilterInfo);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        public TorreZoStatus KeepGreenComponent(int ImageID)
        {
            ColorPalettes.Matrix3x3xFilter newMatrixEffect = default(ColorPalettes.Matrix3x3xFilter);
            double FilterInfo = 0;
            if (ImageID != 0)
            {
                UpdateBounds(ImageID);
                lastStatus = filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fGreenComponents, ImageID, FilterInfo, ref bounds, ref newMatrixEffect, 0, 0.5f, 1, 0, 0, 0, ref FilterInfo);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        public TorreZoStatus KeepBlueComponent(int ImageID)
        {
            ColorPalettes.Matrix3x3xFilter newMatrixEffect = default(ColorPalettes.Matrix3x3xFilter);
            double FilterInfo = 0;
            if (ImageID != 0)
            {
                UpdateBounds(ImageID);
                lastStatus = filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fBlueComponents, ImageID, FilterInfo, ref bounds, ref newMatrixEffect, 0, 0.5f, 1, 0, 0, 0, ref FilterInfo);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        /// <summary>
        /// Same shape as the keep filters, using the remove code for red.
        /// </summary>
        public TorreZoStatus RemoveRedComponent(int ImageID)
        {
            ColorPalettes.Matrix3x3xFilter newMatrixEffect = default(ColorPalettes.Matrix3x3xFilter);
            double FilterInfo = 0;
            if (ImageID != 0)
            {
                UpdateBounds(ImageID);
                lastStatus = filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fRedComponentsRemove, ImageID, FilterInfo, ref bounds, ref newMatrixEffect, 0, 0.5f, 1, 0, 0, 0, ref FilterInfo);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        public TorreZoStatus RemoveGreenComponent(int ImageID)
        {
            ColorPalettes.Matrix3x3xFilter newMatrixEffect = default(ColorPalettes.Matrix3x3xFilter);
            double FilterInfo = 0;
            if (ImageID != 0)
            {
                UpdateBounds(ImageID);
                lastStatus = filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fGreenComponentsRemove, ImageID, FilterInfo, ref bounds, ref newMatrixEffect, 0, 0.5f, 1, 0, 0, 0, ref FilterInfo);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        public TorreZoStatus RemoveBlueComponent(int ImageID)
        {
            ColorPalettes.Matrix3x3xFilter newMatrixEffect = default(ColorPalettes.Matrix3x3xFilter);
            double FilterInfo = 0;
            if (ImageID != 0)
            {
                UpdateBounds(ImageID);
                lastStatus = filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fBlueComponentsRemove, ImageID, FilterInfo, ref bounds, ref newMatrixEffect, 0, 0.5f, 1, 0, 0, 0, ref FilterInfo);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        /// <summary>
        /// The scale factor is the main double value, so its meaning, multiplier or percentage, is
        /// set by the filter, not by this wrapper.
        /// </summary>
        public TorreZoStatus ScaleBlueComponent(int ImageID, float Factor)
        {
            ColorPalettes.Matrix3x3xFilter newMatrixEffect = default(ColorPalettes.Matrix3x3xFilter);
            double FilterInfo = 0;
            if (ImageID != 0)
            {
                UpdateBounds(ImageID);
                lastStatus = filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fBlueComponentsScale, ImageID, (double)Factor, ref bounds, ref newMatrixEffect, 0, 0.5f, 1, 0, 0, 0, ref FilterInfo);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        public TorreZoStatus ScaleGreenComponent(int ImageID, float Factor)
        {
            ColorPalettes.Matrix3x3xFilter newMatrixEffect = default(ColorPalettes.Matrix3x3xFilter);
            double FilterInfo = 0;
            if (ImageID != 0)
            {
                UpdateBounds(ImageID);
                lastStatus = filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fGreenComponentsScale, ImageID, (double)Factor, ref bounds, ref newMatrixEffect, 0, 0.5f, 1, 0, 0, 0, ref FilterInfo);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        public TorreZoStatus ScaleRedComponent(int ImageID, float Factor)
        {
            ColorPalettes.Matrix3x3xFilter newMatrixEffect = default(ColorPalettes.Matrix3x3xFilter);
            double FilterInfo = 0;
            if (ImageID != 0)
            {
                UpdateBounds(ImageID);
                lastStatus = filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fRedComponentsScale, ImageID, (double)Factor, ref bounds, ref newMatrixEffect, 0, 0.5f, 1, 0, 0, 0, ref FilterInfo);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        /// <summary>
        /// All five channel reorders use fSWAPBANK and differ only in the main value: 1 for BRG, 2
        /// for GBR, 3 for RBG, 4 for BGR and 5 for GRB.
        /// </summary>
        public TorreZoStatus SwapColorsRGBtoBRG(int ImageID)
        {
            ColorPalettes.Matrix3x3xFilter newMatrixEffect = default(ColorPalettes.Matrix3x3xFilter);
            double FilterInfo = 0;
            if (ImageID != 0)
            {
                UpdateBounds(ImageID);
                lastStatus = filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fSWAPBANK, ImageID, (double)1, ref bounds, ref newMatrixEffect, 0, 0.5f, 1, 0, 0, 0, ref FilterInfo);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        public TorreZoStatus SwapColorsRGBtoGBR(int ImageID)
        {
            ColorPalettes.Matrix3x3xFilter newMatrixEffect = default(ColorPalettes.Matrix3x3xFilter);
            double FilterInfo = 0;
            if (ImageID != 0)
            {
                UpdateBounds(ImageID);
                lastStatus = filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fSWAPBANK, ImageID, (double)2, ref bounds, ref newMatrixEffect, 0, 0.5f, 1, 0, 0, 0, ref FilterInfo);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        /// <summary>
        /// Code 3 selects the RBG order.
        /// </summary>
        public TorreZoStatus SwapColorsRGBtoRBG(int ImageID)
        {
            ColorPalettes.Matrix3x3xFilter newMatrixEffect = default(ColorPalettes.Matrix3x3xFilter);
            double FilterInfo = 0;
            if (ImageID != 0)
            {
                UpdateBounds(ImageID);
                lastStatus = filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fSWAPBANK, ImageID, (double)3, ref bounds, ref newMatrixEffect, 0, 0.5f, 1, 0, 0, 0, ref FilterInfo);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        public TorreZoStatus SwapColorsRGBtoBGR(int ImageID)
        {
            ColorPalettes.Matrix3x3xFilter newMatrixEffect = default(ColorPalettes.Matrix3x3xFilter);
            double FilterInfo = 0;
            if (ImageID != 0)
            {
                UpdateBounds(ImageID);
                lastStatus = filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fSWAPBANK, ImageID, (double)4, ref bounds, ref newMatrixEffect, 0, 0.5f, 1, 0, 0, 0, ref FilterInfo);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        /// <summary>
        /// Code 5 selects the GRB order.
        /// </summary>
        public TorreZoStatus SwapColorsRGBtoGRB(int ImageID)
        {
            ColorPalettes.Matrix3x3xFilter newMatrixEffect = default(ColorPalettes.Matrix3x3xFilter);
            double FilterInfo = 0;
            if (ImageID != 0)
            {
                UpdateBounds(ImageID);
                lastStatus = filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fSWAPBANK, ImageID, (double)5, ref bounds, ref newMatrixEffect, 0, 0.5f, 1, 0, 0, 0, ref FilterInfo);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }
        #endregion

        #region "Palette"

        /// <summary>
        /// Marks an indexed image's palette as halftone. The palette is read, the Halftone flag is
        /// ORed into its flags, and the palette is written back between two lock and unlock pairs
        /// on the full image rectangle.
        /// </summary>
        public TorreZoStatus PaletteConvertToHalftone(int ImageID)
        {
            ColorPalettes.ColorPalette Palette = default(ColorPalettes.ColorPalette);
            System.Drawing.Imaging.PixelFormat PixelFormat = default(System.Drawing.Imaging.PixelFormat);
            // The pixel format and the rectangle are read before the handle test. The rectangle
            // spans the whole image, from 0,0 to its width and height, so the locks cover every
            // pixel.
            FrameCacheModule.GetPixelFormat(ImageID, ref PixelFormat);
            ColorPalettes.RECT BitmapRectangle = default(ColorPalettes.RECT);
            BitmapRectangle.LeftRect = 0;
            BitmapRectangle.Top = 0;
            BitmapRectangle.RightRect = GetWidth(ImageID);
            BitmapRectangle.Bottom = GetHeight(ImageID);
            ColorPalettes.BitmapData BitmapData = default(ColorPalettes.BitmapData);
            if (ImageID != 0)
            {
                // Non-indexed images have no palette to mark, so they return NotIndexedPixelFormat
                // without any change.
                if (IsPixelFormatIndexed(ImageID))
                {
                    lastStatus = FrameCacheModule.GetImagePalette(ImageID, ref Palette);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // The flag is added with OR, so any flags the palette already carries are
                        // kept.
                        Palette.flags |= System.Drawing.Imaging.PaletteFlags.Halftone;
                        // Each later step runs only if the one before reported OK. lastStatus
                        // therefore holds the first failure, and a failure partway can leave the
                        // palette written but the second lock not yet done.
                        lastStatus = FrameCacheModule.LockBits(ImageID, ref BitmapRectangle, 1, PixelFormat, ref BitmapData);
                        if (lastStatus == TorreZoStatus.OK)
                        {
                            //Unlock the bitmap
                            lastStatus = FrameCacheModule.UnlockBits(ImageID, ref BitmapData);
                            if (lastStatus == TorreZoStatus.OK)
                            {
                                //Set the bitmap color palette
                                lastStatus = FrameCacheModule.SetImagePalette(ImageID, ref Palette);
                                if (lastStatus == TorreZoStatus.OK)
                                {
                                    lastStatus = FrameCacheModule.LockBits(ImageID, ref BitmapRectangle, 3, PixelFormat, ref BitmapData);
                                    if (lastStatus == TorreZoStatus.OK)
                                    {
                                        //Unlock the bitmap
                                        lastStatus = FrameCacheModule.UnlockBits(ImageID, ref BitmapData);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    lastStatus = TorreZoStatus.NotIndexedPixelFormat;
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        /// <summary>
        /// Makes one colour of an indexed palette transparent, either by zeroing the alpha of
        /// matching entries or by adding a new transparent entry. There is no check for handle 0
        /// beyond IsPixelFormatIndexed.
        /// </summary>
        public TorreZoStatus PaletteSetTransparentColor(int ImageID, System.Drawing.Color TransparentColor)
        {
            System.Drawing.Color[] Colors = new System.Drawing.Color[1];
            int count = 0;
            int i = 0;
            bool PaletteModified = false;
            bool TransparentColorFound = false;
            if (IsPixelFormatIndexed(ImageID))
            {
                lastStatus = PaletteGet(ImageID, ref Colors, ref count);
                if (lastStatus == TorreZoStatus.OK)
                {
                    // Every matching entry is changed, not only the first. Entries that were
                    // already transparent keep alpha 0, so a palette can end up with several
                    // transparent colours.
                    for (i = 0; i <= count - 1; i++)
                    {
                        // ARGB values are compared, so a named colour such as Color.Red matches
                        // the entry FromArgb(255, 255, 0, 0).
                        if (Colors[i].ToArgb() == TransparentColor.ToArgb())
                        {
                            PaletteModified = true;
                            TransparentColorFound = true;
                            Colors[i] = System.Drawing.Color.FromArgb(0, Colors[i].R, Colors[i].G, Colors[i].B);
                        }
                    }
                    // If the colour is absent, it is added only while the palette has fewer than
                    // 256 entries. A 16-colour palette becomes 17 entries with index 16
                    // transparent. A full 256-entry palette without the colour is left unchanged,
                    // and lastStatus stays OK from PaletteGet.
                    if (TransparentColorFound == false && count < 256)
                    {
                        PaletteModified = true;
                        // CopyArray keeps the existing entries and grows the array by one. With an
                        // empty palette PaletteGet leaves the initial one-element array in place,
                        // so the result is a single transparent entry.
                        Colors = (System.Drawing.Color[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(Colors, new System.Drawing.Color[count + 1]);
                        Colors[count] = System.Drawing.Color.FromArgb(0, TransparentColor.R, TransparentColor.G, TransparentColor.B);
                    }
                    // The palette is written back only when something changed, so a colour that is
                    // already transparent still triggers a write, because the match sets the flag.
                    if (PaletteModified)
                        lastStatus = PaletteSet(ImageID, ref Colors);
                }
            }
            else
            {
                lastStatus = TorreZoStatus.NotIndexedPixelFormat;
            }
            return lastStatus;
        }

        //Gets the color currently set to be treated as transparent of an indexed image. 
        public System.Drawing.Color PaletteGetTransparentColor(int ImageID)
        {
            System.Drawing.Color[] Colors = new System.Drawing.Color[1];
            int count = 0;
            int i = 0;
            System.Drawing.Color TransparentColor = default(System.Drawing.Color);
            if (IsPixelFormatIndexed(ImageID))
            {
                lastStatus = PaletteGet(ImageID, ref Colors, ref count);
                if (lastStatus == TorreZoStatus.OK)
                {
                    // The loop does not stop at the first hit, so when several entries have alpha
                    // 0 the last one wins. With none, or on a non-indexed image or a failed read,
                    // the result is the default Color, whose ARGB value is 0.
                    for (i = 0; i <= count - 1; i++)
                    {
                        if (Colors[i].A == 0)
                            TransparentColor = Colors[i];
                    }
                }
            }
            else
            {
                lastStatus = TorreZoStatus.NotIndexedPixelFormat;
            }
            return TransparentColor;
        }

        //Checks the color palette of an indexed image to see if it has a transparent color. 
        public bool PaletteHasTransparentColor(int ImageID)
        {
            bool functionReturnValue = false;
            System.Drawing.Color[] Colors = new System.Drawing.Color[1];
            bool PaletteModified = false;
            int count = 0;
            int i = 0;
            if (IsPixelFormatIndexed(ImageID))
            {
                lastStatus = PaletteGet(ImageID, ref Colors, ref count);
                if (lastStatus == TorreZoStatus.OK)
                {
                    // Any entry with alpha 0 counts; the variable named PaletteModified serves
                    // only as the found flag here. Non-indexed images and failed palette reads
                    // both give false, with lastStatus showing which.
                    for (i = 0; i <= count - 1; i++)
                    {
                        if (Colors[i].A == 0)
                            PaletteModified = true;
                    }
                }
            }
            else
            {
                lastStatus = TorreZoStatus.NotIndexedPixelFormat;
            }

            functionReturnValue = PaletteModified;
            return functionReturnValue;
        }

        /// <summary>
        /// Converts the image palette into a Color array and its count. Each entry is a packed ARGB
        /// integer decoded with Color.FromArgb, so alpha is kept.
        /// </summary>
        public TorreZoStatus PaletteGet(int ImageID, ref System.Drawing.Color[] ColorEntries, ref int EntriesCount)
        {
            ColorPalettes.ColorPalette Palette = default(ColorPalettes.ColorPalette);
            int ColorIndex = 0;
            lastStatus = FrameCacheModule.GetImagePalette(ImageID, ref Palette);
            if (lastStatus == TorreZoStatus.OK)
            {
                // EntriesCount is set only when the read succeeds. On failure both outputs keep
                // the caller's values.
                EntriesCount = Palette.Count;
                // An empty palette leaves ColorEntries as the caller passed it, so callers must
                // use EntriesCount rather than the array length. PaletteSetTransparentColor relies
                // on this.
                if (EntriesCount > 0)
                {
                    // Count - 1 + 1 is simply Count elements, one for each palette entry.
                    ColorEntries = new System.Drawing.Color[Palette.Count - 1 + 1];
                    var loopTo = Palette.Count - 1;
                    for (ColorIndex = 0; ColorIndex <= loopTo; ColorIndex++)
                        ColorEntries[ColorIndex] = System.Drawing.Color.FromArgb(Palette.Entries[ColorIndex]);
                }
            }
            return lastStatus;
        }

        //Returns a value from the PaletteType enumeration.
        public PaletteType PaletteGetType(int ImageID)
        {
            ColorPalettes.ColorPalette Palette = default(ColorPalettes.ColorPalette);
            PaletteType functionReturnValue = default(PaletteType);
            functionReturnValue = PaletteType.PaletteTypeUndefined;
            lastStatus = FrameCacheModule.GetImagePalette(ImageID, ref Palette);
            if (lastStatus == TorreZoStatus.OK)
                functionReturnValue = (PaletteType)Palette.flags;
            return functionReturnValue;
        }

        //Gets the number of colors in an indexed image palette. 
        public int PaletteGetColorsCount(int ImageID)
        {
            ColorPalettes.ColorPalette Palette = default(ColorPalettes.ColorPalette);
            int functionReturnValue = 0;
            lastStatus = FrameCacheModule.GetImagePalette(ImageID, ref Palette);
            if (lastStatus == TorreZoStatus.OK)
                functionReturnValue = Palette.Count;
            return functionReturnValue;
        }

        public System.Drawing.Color PaletteGetEntry(int ImageID, int Entry)
        {
            ColorPalettes.ColorPalette Palette = default(ColorPalettes.ColorPalette);
            System.Drawing.Color functionReturnValue = default(System.Drawing.Color);
            int PaletteLength = 0;
            lastStatus = FrameCacheModule.GetImagePalette(ImageID, ref Palette);
            if (lastStatus == TorreZoStatus.OK)
            {
                PaletteLength = Palette.Count;
                // An Entry at or beyond the palette length returns the default Color. With 16
                // entries, Entry 15 passes the check and Entry 16 does not.
                if (PaletteLength >= Entry + 1)
                    functionReturnValue = System.Drawing.Color.FromArgb(Palette.Entries[Entry]);
            }
            return functionReturnValue;
        }
        #endregion
    }
}
