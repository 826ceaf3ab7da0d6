/*
 * Exposes image handling as methods keyed by integer image IDs. Each method forwards to
 * FrameCacheModule or TemplateManager and usually keeps the outcome in the shared lastStatus field
 * while returning the value itself, so a zero or default result only shows up as a failure in
 * lastStatus. Most creation and GIF-editing methods first ask LicenseChecker; when it refuses,
 * they set InvalidLicense and return 0 before the cache is touched. File, stream, string,
 * byte-array, FTP and HTTP loads read the instance settings PreserveFormat and
 * OpenMultiFrameAsReadOnly, so those must be set before the load. GIF edits are gated on
 * IsEditableGif, template calls go to TemplateManager, and the two network loaders share the
 * InternetClient field.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Drawing;
using App.Rendering;

namespace TorreZo
{
    public partial class TorreZoImaging : TorreZoImaging._TorreZoImaging
    {
        //  FONT FUNCTIONS
        public string FontGetName(int FontNo)
        {
            string strRetVal = "";
            // FontNo counts from 1 against the installed families list, so FontNo 1 reads
            // Families[0]. Zero, negatives and numbers past FontGetCount return the empty string.
            // The single & means FontGetCount runs even when FontNo is already below 1.
            if ((FontNo > 0) & (FontNo <= FontGetCount()))
            {
                strRetVal = FontFamily.Families[FontNo - 1].Name;
            }
            return strRetVal;
        }

        public bool FontIsStyleAvailable(string FontName, FontStyle FontStyle)
        {
            bool boolIsStyleAvailable = false;
            // Only the flag is returned. Whether the query itself succeeded is left in lastStatus,
            // and the flag stays false when the module does not set it.
            lastStatus = FrameCacheModule.IsFontStyleAvailable(FontName, (int)FontStyle, ref boolIsStyleAvailable);
            return boolIsStyleAvailable;
        }

        // GENERIC FUNCTIONS
        public int GetWidth(int ImageID)
        {
            int intWidth = 0;
            // Like the other getters here, a failed lookup returns the initial 0, and the reason
            // is only visible in lastStatus.
            lastStatus = FrameCacheModule.GetWidth(ImageID, ref intWidth);
            return intWidth;
        }

        public int GetHeight(int ImageID)
        {
            int intHeight = 0;
            lastStatus = FrameCacheModule.GetHeight(ImageID, ref intHeight);
            return intHeight;
        }

        /// <summary>
        /// Divides the pixel height by the vertical resolution: 3000 pixels at 300 dots per inch
        /// gives 10.0. The int-by-float division is done in floating point, so 1000 at 300 gives
        /// about 3.33, not 3. Returns 0 when either lookup fails or the resolution is not positive,
        /// which also avoids a division by zero; lastStatus then holds the status of the step that
        /// stopped it.
        /// </summary>
        public double GetHeightInches(int ImageID)
        {
            int intHeight = 0;
            lastStatus = FrameCacheModule.GetHeight(ImageID, ref intHeight);
            float htValue = 0;
            double RetVal = 0;
            if (lastStatus == TorreZoStatus.OK)
            {
                lastStatus = FrameCacheModule.GetVerticalResolution(ImageID, ref htValue);
                if ((lastStatus == TorreZoStatus.OK) && (htValue > 0f))
                {
                    RetVal = intHeight / htValue;
                }
            }
            return RetVal;
        }

        /// <summary>
        /// Width counterpart of GetHeightInches, divided by the horizontal resolution: 2550 pixels
        /// at 300 gives 8.5, and a failed lookup or non-positive resolution gives 0.
        /// </summary>
        public double GetWidthInches(int ImageID)
        {
            int intWidth = 0;
            lastStatus = FrameCacheModule.GetWidth(ImageID, ref intWidth);
            float vtValue = 0;
            double RetVal = 0;
            if (lastStatus == TorreZoStatus.OK)
            {
                lastStatus = FrameCacheModule.GetHorizontalResolution(ImageID, ref vtValue);

                if ((lastStatus == TorreZoStatus.OK) && (vtValue > 0f))
                {
                    RetVal = intWidth / vtValue;
                }
            }
            return RetVal;
        }

        public DocumentFormat GetImageFormat(int ImageID)
        {
            // Unlike the neighbouring getters, this one does not write lastStatus, so lastStatus
            // still holds the status of whatever call came before.
            return FrameCacheModule.GetDocumentFormat(ImageID);
        }

        public System.Drawing.Imaging.PixelFormat GetPixelFormat(int ImageID)
        {
            System.Drawing.Imaging.PixelFormat PixelFormat = default;
            // On a failed lookup the default PixelFormat value, Undefined, is returned.
            lastStatus = FrameCacheModule.GetPixelFormat(ImageID, ref PixelFormat);
            return PixelFormat;
        }

        public ImageColorSpace GetImageColorSpace(int ImageID)
        {
            ImageColorSpace ImageColorSpace = default;
            lastStatus = FrameCacheModule.GetImageColorSpace(ImageID, ref ImageColorSpace);
            return ImageColorSpace;
        }

        public int GetBitDepth(int ImageID)
        {
            int BitDepth = 0;
            // The bit depth comes from the module's bit count for the image, and stays 0 when that
            // lookup fails.
            lastStatus = FrameCacheModule.GetBitCount(ImageID, ref BitDepth);
            return BitDepth;
        }

        public bool IsPixelFormatIndexed(int ImageID)
        {
            System.Drawing.Imaging.PixelFormat PixelFormat = default;
            lastStatus = FrameCacheModule.GetPixelFormat(ImageID, ref PixelFormat);
            bool EditableMultiframe = false;
            // Returns false both for a non-indexed format and for a failed format lookup; only
            // lastStatus tells the two apart.
            if (lastStatus == TorreZoStatus.OK)
            {
                EditableMultiframe = FrameCacheModule.IsIndexedPixelFormat(PixelFormat);
            }
            return EditableMultiframe;
        }

        public bool IsPixelFormatHasAlpha(int ImageID)
        {
            System.Drawing.Imaging.PixelFormat PixelFormat = default;
            lastStatus = FrameCacheModule.GetPixelFormat(ImageID, ref PixelFormat);
            bool EditableMultiframe = false;
            // Same pattern as IsPixelFormatIndexed: false can mean no alpha or a failed lookup.
            if (lastStatus == TorreZoStatus.OK)
            {
                EditableMultiframe = FrameCacheModule.IsAlphaPixelFormat(PixelFormat);
            }
            return EditableMultiframe;
        }

        public float GetHorizontalResolution(int ImageID)
        {
            float HorizontalResolution = 0;
            lastStatus = FrameCacheModule.GetHorizontalResolution(ImageID, ref HorizontalResolution);
            return HorizontalResolution;
        }

        public float GetVerticalResolution(int ImageID)
        {
            float VerticalResolution = 0;
            lastStatus = FrameCacheModule.GetVerticalResolution(ImageID, ref VerticalResolution);
            return VerticalResolution;
        }

        public TorreZoStatus SetHorizontalResolution(int ImageID, float HorizontalResolution)
        {
            // An ID of 0 is rejected with GenericError here, while ReleaseTorreZoImage rejects it
            // with InvalidParameter.
            if (ImageID != 0)
            {
                // The current vertical resolution is read first and passed back unchanged, so only
                // the horizontal value moves. That read also writes lastStatus, which
                // SetResolution then overwrites.
                lastStatus = FrameCacheModule.SetResolution(ImageID, HorizontalResolution, GetVerticalResolution(ImageID), false);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        public TorreZoStatus SetVerticalResolution(int ImageID, float VerticalResolution)
        {
            if (ImageID != 0)
            {
                // Mirror of SetHorizontalResolution: the current horizontal value is read and
                // kept, and only the vertical one is replaced.
                lastStatus = FrameCacheModule.SetResolution(ImageID, GetHorizontalResolution(ImageID), VerticalResolution, false);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        public TorreZoStatus GifSetTransparency(int ImageID, Color TransparentColor)
        {
            // Indexed images get the colour through their palette, and others through
            // SetTransparencyColor. IsPixelFormatIndexed returns false when the format cannot be
            // read, so such an image also takes the second branch.
            if (IsPixelFormatIndexed(ImageID))
            {
                PaletteSetTransparentColor(ImageID, TransparentColor);
            }
            else
            {
                SetTransparencyColor(ImageID, TransparentColor);
            }
            // Returns lastStatus as left by the branch taken rather than a value of its own.
            return lastStatus;
        }

        // GIF MULTIFRAME FUNCTIONS
        public int GifCreateMultiFrameFromFile(string FilePath)
        {
            // Licence gate shared by most creators and GIF editors in this class: on refusal
            // lastStatus becomes InvalidLicense and 0 is returned before any image is loaded.
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return 0;
            }
            int gif = 0;
            // This load passes fixed flags instead of the instance settings that
            // CreateTorreZoImageFromFile passes.
            lastStatus = FrameCacheModule.CreateImageFromFile(ref gif, FilePath, false, false, true, null, false, false);
            int RetVal = 0;
            if (lastStatus == TorreZoStatus.OK)
            {
                // An image that already loads as an editable multi-frame GIF is returned as is.
                // Otherwise it is converted, and only when conversion gives a non-zero ID is the
                // loaded image released, so the caller then holds just the converted one.
                if (GifIsEditableMultiFrame(gif))
                {
                    RetVal = gif;
                }
                else
                {
                    // From here lastStatus holds the conversion status, not the load status.
                    RetVal = GifCreateMultiFrameFromTorreZoImage(gif);
                    if (RetVal != 0)
                    {
                        FrameCacheModule.ReleaseImage(gif);
                    }
                }
            }
            return RetVal;
        }

        public int GifCreateMultiFrameFromTorreZoImage(int ImageID)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return 0;
            }
            int intID = 0;
            // On failure intID stays 0, which is what the caller receives.
            lastStatus = FrameCacheModule.CreateMultiFrameGif(ImageID, ref intID);
            return intID;
        }

        public int GifGetLoopCount(int ImageID)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return 0;
            }
            // On success lastStatus is not written here, so it keeps whatever the previous call
            // left.
            int loopvalue = FrameCacheModule.GetGifLoopCount(ImageID);
            return loopvalue;
        }

        public TorreZoStatus GifSetLoopCount(int ImageID, int LoopCount)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return lastStatus;
            }
            // The status is returned but not stored in lastStatus, unlike most calls in this
            // class.
            TorreZoStatus RetVal = FrameCacheModule.SetGifLoopCount(ImageID, LoopCount);
            return RetVal;
        }

        public TorreZoStatus GifSelectFrame(int ImageID, int Frame)
        {
            // Callers count frames from 1, and the module index from 0: Frame 3 selects index 2. A
            // non-animated image gives UnsupportedImageFormat without calling the module.
            if (FrameCacheModule.IsAnimatedGif(ImageID))
            {
                lastStatus = FrameCacheModule.SelectGifFrame(ImageID, Frame - 1);
            }
            else
            {
                lastStatus = TorreZoStatus.UnsupportedImageFormat;
            }
            return lastStatus;
        }

        public int GifGetFrameTime(int ImageID, int Frame)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return 0;
            }
            // The one-element array is only a starting value; GetFrameDelays receives it by ref
            // and may replace it.
            int[] FrameTimeArray = new int[1];
            lastStatus = FrameCacheModule.GetFrameDelays(ImageID, ref FrameTimeArray);
            int FrameTimeResult = 0;
            // Frames below 1, or past the number of delays, give 0 rather than an exception.
            // Both sides of the non-short-circuit & are always evaluated.
            if (ArrayUtils.GetLength(ref FrameTimeArray) >= Frame & Frame >= 1)
            {
                // Frame 1 reads the first delay, at index 0.
                FrameTimeResult = FrameTimeArray[Frame - 1];
            }
            FrameTimeArray = null;
            return FrameTimeResult;
        }

        public TorreZoStatus GifSetFrameTime(int ImageID, int Frame, int FrameTime)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return lastStatus;
            }
            // Frame is passed through unchanged here, unlike GifSelectFrame, which subtracts 1.
            // The status is returned without updating lastStatus.
            TorreZoStatus RetVal = FrameCacheModule.SetGifFrameTime(ImageID, Frame, FrameTime);
            return RetVal;
        }

        public TorreZoStatus GifSetFrameDisposal(int ImageID, int Frame, int FrameDisposal)
        {
            // No licence check and no lastStatus update; the disposal value goes to the module as
            // given.
            TorreZoStatus RetVal = FrameCacheModule.SetGifFrameDisposal(ImageID, Frame, FrameDisposal);
            return RetVal;
        }

        public int GifGetFrameCount(int ImageID)
        {
            int intFrameCount = 0;
            // The count stays 0 when the lookup fails.
            lastStatus = FrameCacheModule.GetFrameCount(ImageID, ref intFrameCount);
            return intFrameCount;
        }

        public int GifGetCurrentFrame(int ImageID)
        {
            // Adds 1 to the module's 0-based active frame so the result matches the numbering
            // GifSelectFrame accepts: active index 0 reports frame 1.
            int frame = 1 + FrameCacheModule.GetActiveGifFrame(ImageID);
            return frame;
        }

        public bool GifIsMultiFrame(int ImageID)
        {
            // GifSelectFrame needs only IsAnimatedGif, while the editing calls below need
            // IsEditableGif. So an animated GIF that is not editable can have a frame selected but
            // cannot be changed through these methods.
            bool isMultiFrame = FrameCacheModule.IsAnimatedGif(ImageID);
            return isMultiFrame;
        }

        public bool GifIsEditableMultiFrame(int ImageID)
        {
            bool editableMultiFrame = FrameCacheModule.IsEditableGif(ImageID);
            return editableMultiFrame;
        }

        public TorreZoStatus GifDeleteFrame(int ImageID, int Frame)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return lastStatus;
            }
            // Each editing call checks IsEditableGif and otherwise returns UnsupportedImageFormat
            // without touching the image.
            if (FrameCacheModule.IsEditableGif(ImageID))
            {
                lastStatus = FrameCacheModule.DeleteGifFrame(ImageID, Frame);
            }
            else
            {
                lastStatus = TorreZoStatus.UnsupportedImageFormat;
            }
            return lastStatus;
        }

        public void GifOpenMultiFrameAsReadOnly(bool OpenAsReadOnly)
        {
            // Only stores the flag. It takes effect on later loads that pass
            // OpenMultiFrameAsReadOnly, so it must be called before loading, not after.
            OpenMultiFrameAsReadOnly = OpenAsReadOnly;
        }

        public TorreZoStatus GifSaveMultiFrameToFile(int ImageID, string FilePath)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return lastStatus;
            }
            if (FrameCacheModule.IsEditableGif(ImageID))
            {
                // Saving is allowed only for editable GIFs; other images give
                // UnsupportedImageFormat and no file is written by this method.
                lastStatus = FrameCacheModule.SaveMultiFrameGif(ImageID, FilePath);
            }
            else
            {
                lastStatus = TorreZoStatus.UnsupportedImageFormat;
            }
            return lastStatus;
        }

        public TorreZoStatus GifAppendFrameFromFile(int ImageID, string FilePath)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return lastStatus;
            }
            // Appends by inserting at frame count plus one: with 3 frames the position passed is
            // 4. The count lookup writes lastStatus, but the insert then overwrites it.
            TorreZoStatus RetVal = GifInsertFrameFromFile(ImageID, GifGetFrameCount(ImageID) + 1, FilePath);
            return RetVal;
        }

        public TorreZoStatus GifAppendFrameFromTorreZoImage(int ImageID, int ImageToAddID)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return lastStatus;
            }
            // Same position rule as GifAppendFrameFromFile, with the new frame taken from an
            // existing image ID.
            TorreZoStatus RetVal = GifInsertFrameFromTorreZoImage(ImageID, GifGetFrameCount(ImageID) + 1, ImageToAddID);
            return RetVal;
        }

        public TorreZoStatus GifInsertFrameFromFile(int ImageID, int Position, string FilePath)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return lastStatus;
            }
            if (FrameCacheModule.IsEditableGif(ImageID))
            {
                lastStatus = FrameCacheModule.InsertGifFrameFromFile(ImageID, Position, FilePath, false);
            }
            else
            {
                lastStatus = TorreZoStatus.UnsupportedImageFormat;
            }
            return lastStatus;
        }

        public TorreZoStatus GifInsertFrameFromTorreZoImage(int ImageID, int Position, int ImageToAddID)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return lastStatus;
            }
            if (FrameCacheModule.IsEditableGif(ImageID))
            {
                // This method does not release ImageToAddID, so its lifetime stays with the
                // caller.
                lastStatus = FrameCacheModule.InsertGifFrame(ImageID, Position, ImageToAddID);
            }
            else
            {
                lastStatus = TorreZoStatus.UnsupportedImageFormat;
            }
            return lastStatus;
        }

        public TorreZoStatus GifSwapFrames(int ImageID, int Frame1, int Frame2)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return lastStatus;
            }
            if (FrameCacheModule.IsEditableGif(ImageID))
            {
                // Frame1 and Frame2 go to the module unchanged, without the 1-to-0 conversion
                // GifSelectFrame applies.
                lastStatus = FrameCacheModule.SwapGifFrames(ImageID, Frame1, Frame2);
            }
            else
            {
                lastStatus = TorreZoStatus.UnsupportedImageFormat;
            }
            return lastStatus;
        }

        // GENERIC

        public TorreZoStatus ReleaseTorreZoImage(int ImageID)
        {
            // An ID of 0 is never passed to the module; it yields InvalidParameter.
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.ReleaseImage(ImageID);
            }
            else
            {
                lastStatus = TorreZoStatus.InvalidParameter;
            }
            return lastStatus;
        }

        public int CreateClonedTorreZoImage(int ImageID)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return 0;
            }
            int clonedImageID = 0;

            // SaveImageState runs on the source before cloning, and RestoreImageState runs on the clone only when cloning
            // succeeded. Keep that order if the steps change.
            SaveImageState(ImageID);

            lastStatus = FrameCacheModule.CloneImage(ImageID, ref clonedImageID);
            if (lastStatus == TorreZoStatus.OK)
            {
                bool copyFlag = false;
                // copyFlag is passed by reference, and its value afterwards is not used.
                RestoreImageState(clonedImageID, ref copyFlag);
            }
            // On a failed clone the ID is still 0 and RestoreImageState is skipped.
            return clonedImageID;
        }

        public int CreateClonedTorreZoImageI(int ImageID)
        {
            // Plain clone, without the licence check and without the SaveImageState and
            // RestoreImageState pair that CreateClonedTorreZoImage wraps around the same call.
            int intResult = 0;
            lastStatus = FrameCacheModule.CloneImage(ImageID, ref intResult);
            return intResult;
        }

        public int CreateClonedTorreZoImage32BppARGB(int ImageID)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return 0;
            }
            int CreateCloneTorreZoImage32BppARGB = 0;
            // The new ID arrives through the ref argument and stays 0 unless CopyToPixelFormat
            // sets it.
            CopyToPixelFormat(ImageID, ref CreateCloneTorreZoImage32BppARGB, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            return CreateCloneTorreZoImage32BppARGB;
        }

        public int CreateClonedTorreZoImage32BppPARGB(int ImageID)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return 0;
            }
            int CreateCloneTorreZoImage32BppPARGB = 0;
            // Same as the ARGB variant, but asks for the premultiplied 32-bit format.
            CopyToPixelFormat(ImageID, ref CreateCloneTorreZoImage32BppPARGB, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            return CreateCloneTorreZoImage32BppPARGB;
        }

        public int CreateClonedTorreZoImageArea(int ImageID, int SrcLeft, int SrcTop, int Width, int Height)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return 0;
            }
            int CreateClonedTorreZoImageAreaRet = 0;
            if (ImageID != 0)
            {
                // The source's own pixel format is read first and handed to CopyRegion, so the
                // copy keeps that format. If the read fails, no region is copied and 0 is
                // returned.
                System.Drawing.Imaging.PixelFormat EnumPixelFormat = System.Drawing.Imaging.PixelFormat.Undefined;
                lastStatus = FrameCacheModule.GetPixelFormat(ImageID, ref EnumPixelFormat);
                if (lastStatus == TorreZoStatus.OK)
                {
                    // The area is given as left, top, width and height: 10, 20, 100, 50 asks for a
                    // 100 by 50 block whose corner is at column 10, row 20.
                    lastStatus = FrameCacheModule.CopyRegion(SrcLeft, SrcTop, Width, Height, (int) EnumPixelFormat, ImageID, ref CreateClonedTorreZoImageAreaRet);
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return CreateClonedTorreZoImageAreaRet;
        }

        public int CreateTorreZoImageFromByteArray(ref byte[] arBytes)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return 0;
            }
            int TorreZoImageCreateFromByteArray = 0;
            // The third argument is false here and true in the ICM variant below; that flag is the
            // only difference between the two loaders.
            lastStatus = FrameCacheModule.CreateImageFromByteArray(ref TorreZoImageCreateFromByteArray, ref arBytes, false, PreserveFormat, OpenMultiFrameAsReadOnly);
            return TorreZoImageCreateFromByteArray;
        }

        public int CreateTorreZoImageFromByteArrayICM(ref byte[] arBytes)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return 0;
            }
            int TorreZoImageCreateFromByteArrayICM = 0;
            lastStatus = FrameCacheModule.CreateImageFromByteArray(ref TorreZoImageCreateFromByteArrayICM, ref arBytes, true, PreserveFormat, OpenMultiFrameAsReadOnly);
            return TorreZoImageCreateFromByteArrayICM;
        }

        public int CreateTorreZoImageFromClipboard()
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return 0;
            }
            int TorreZoImageCreateFromClipboard = 0;
            // The clipboard, DIB, GDI+, HBITMAP and HICON loaders do not receive PreserveFormat or
            // OpenMultiFrameAsReadOnly.
            lastStatus = FrameCacheModule.CreateImageFromClipboard(ref TorreZoImageCreateFromClipboard);
            return TorreZoImageCreateFromClipboard;
        }

        public int CreateTorreZoImageFromDIB(IntPtr Dib)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return 0;
            }
            int TorreZoImageCreateFromDIB = 0;
            lastStatus = FrameCacheModule.CreateImageFromDib(ref TorreZoImageCreateFromDIB, Dib, false);
            return TorreZoImageCreateFromDIB;
        }

        public int CreateTorreZoImageFromGdiplusImage(IntPtr GdiplusImage)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return 0;
            }
            int TorreZoImageCreateFromGdiplusImage = 0;
            lastStatus = FrameCacheModule.CreateImageFromGdiplusImage(ref TorreZoImageCreateFromGdiplusImage, GdiplusImage);
            return TorreZoImageCreateFromGdiplusImage;
        }

        public int CreateTorreZoImageFromFile(string FilePath)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return 0;
            }
            int intID = 0;
            // The ADR template loaders further down also ignore these two instance settings and
            // pass true in both positions.
            lastStatus = FrameCacheModule.CreateImageFromFile(ref intID, FilePath, false, false, PreserveFormat, null, false, OpenMultiFrameAsReadOnly);
            return intID;
        }

        public int CreateTorreZoImageFromMetaFile(string FilePath)
        {
            // Delegates to the overload below with a scale factor of 1.0.
            return CreateTorreZoImageFromMetaFile(FilePath, 1.0f);
        }

        public int CreateTorreZoImageFromMetaFile(string FilePath, float ScaleBy)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return 0;
            }
            int intID = 0;
            // ScaleBy goes to the module as given, together with a fixed true flag.
            lastStatus = FrameCacheModule.CreateImageFromMetaFile(ref intID, FilePath, ScaleBy, true);
            return intID;
        }

        public int CreateTorreZoImageFromFileICM(string FilePath)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return 0;
            }
            int TorreZoImageCreateFromFileICM = 0;
            lastStatus = FrameCacheModule.CreateImageFromFile(ref TorreZoImageCreateFromFileICM, FilePath, true, false, PreserveFormat, null, false, OpenMultiFrameAsReadOnly);
            return TorreZoImageCreateFromFileICM;
        }

        public int CreateTorreZoImageFromHBitmap(IntPtr hBitmap)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return 0;
            }
            int Generic = 0;
            // The second handle argument is always the zero IntPtr here, and the window-capture
            // path below does the same.
            IntPtr hMonochromaticBmp = default;
            lastStatus = FrameCacheModule.CreateImageFromHBitmap(hBitmap, hMonochromaticBmp, ref Generic);
            return Generic;
        }

        public int CreateTorreZoImageFromHICON(IntPtr hicon)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return 0;
            }
            int iTorreZoImageCreateFromHICON = 0;
            lastStatus = FrameCacheModule.CreateImageFromHIcon(hicon, ref iTorreZoImageCreateFromHICON);
            return iTorreZoImageCreateFromHICON;
        }

        public int CreateTorreZoImageFromHwnd(IntPtr HANDLE)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return 0;
            }
            int CreateTorreZoImageFromHwnd = 0;

            IntPtr CDC;
            // The capture size comes from the window rectangle: a window spanning 100 to 740
            // horizontally and 50 to 530 vertically gives a 640 by 480 bitmap compatible with the
            // window DC.
            CDC = KernelApi.GetWindowDC(HANDLE);
            ColorPalettes.RECT WinRect = default;
            KernelApi.GetWindowRect(HANDLE, ref WinRect);
            int Width = WinRect.RightRect - WinRect.LeftRect;
            int Height = WinRect.Bottom - WinRect.Top;
            IntPtr TargetDC = GdiNative.CreateCompatibleDC(CDC);
            IntPtr TargetBitmap = GdiNative.CreateCompatibleBitmap(CDC, Width, Height);
            // The bitmap must be selected into the memory DC for BitBlt to draw into it. The old
            // bitmap is selected back before the DC is deleted, so TargetBitmap is no longer
            // selected anywhere when it is handed on.
            IntPtr OldTargetBitmap = GdiNative.SelectObject(TargetDC, TargetBitmap);
            // Copies Width by Height pixels from the window's origin to the bitmap's origin, using
            // the raster-operation code given as the last argument.
            GdiNative.BitBlt(TargetDC, 0, 0, Width, Height, CDC, 0, 0, 0x00CC0020);
            GdiNative.SelectObject(TargetDC, OldTargetBitmap);
            GdiNative.DeleteDC(TargetDC);
            // The window DC is released as soon as the copy is done, before the image is built
            // from the bitmap.
            KernelApi.ReleaseDC(HANDLE, CDC);
            IntPtr hMonochromaticBmp = default;
            lastStatus = FrameCacheModule.CreateImageFromHBitmap(TargetBitmap, hMonochromaticBmp, ref CreateTorreZoImageFromHwnd);
            // The GDI bitmap is deleted right after the image is created, whether or not that
            // succeeded, so this method keeps no GDI handle.
            GdiNative.DeleteObject(TargetBitmap);
            return CreateTorreZoImageFromHwnd;
        }

        public int CreateTorreZoImageFromRawBits(int Width, int Height, int Stride, System.Drawing.Imaging.PixelFormat PixelFormat, IntPtr Bits)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return 0;
            }
            int CreateTorreZoImageFromRawBits = 0;
            // Stride is passed through unchanged. CreateNewTorreZoImage calls the same routine
            // with stride 0 and a zero Bits pointer.
            lastStatus = FrameCacheModule.CreateImage(Width, Height, Stride, PixelFormat, Bits, ref CreateTorreZoImageFromRawBits, false);
            return CreateTorreZoImageFromRawBits;
        }

        public int CreateTorreZoImageFromStream(System.IO.Stream Stream)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return 0;
            }
            int TorreZoImageFromStream = 0;
            lastStatus = FrameCacheModule.CreateImageFromStream(ref TorreZoImageFromStream, Stream, false, PreserveFormat, OpenMultiFrameAsReadOnly);
            return TorreZoImageFromStream;
        }

        public int CreateTorreZoImageFromStreamICM(System.IO.Stream Stream)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return 0;
            }
            int TorreZoImageFromStreamICM = 0;
            lastStatus = FrameCacheModule.CreateImageFromStream(ref TorreZoImageFromStreamICM, Stream, true, PreserveFormat, OpenMultiFrameAsReadOnly);
            return TorreZoImageFromStreamICM;
        }

        public int CreateTorreZoImageFromString(string ImageData)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return 0;
            }
            int TorreZoImageCreateFromString = 0;
            // ImageData is passed by reference to the module, but the method took it by value, so
            // any change the module makes stays local to this call.
            lastStatus = FrameCacheModule.CreateImageFromString(ref TorreZoImageCreateFromString, ref ImageData, false, PreserveFormat, OpenMultiFrameAsReadOnly);
            return TorreZoImageCreateFromString;
        }

        public int CreateTorreZoImageFromStringICM(string ImageData)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return 0;
            }
            int TorreZoImageCreateFromStringICM = 0;
            lastStatus = FrameCacheModule.CreateImageFromString(ref TorreZoImageCreateFromStringICM, ref ImageData, true, PreserveFormat, OpenMultiFrameAsReadOnly);
            return TorreZoImageCreateFromStringICM;
        }

        public int CreateTorreZoImageFromFTP(string Host, string Path, string Login, string Password, int FTPPort)
        {
            // A new InternetClient replaces the field on each call. A zero SessionHandle means the
            // session could not be opened and gives InternetOpenError.
            InternetClient = new InternetClient();
            int InternetFtpConnect;
            int CreateTorreZoImageFromFTP = 0;
            if (InternetClient.SessionHandle != 0)
            {
                InternetClient.PassiveMode = FtpPassiveMode;
                // The port number is cast straight to the INETPORT enum, so any int value passes
                // through unchecked here.
                InternetFtpConnect = InternetClient.FtpConnect(Host, (WinInetApi.INETPORT)FTPPort, Login, Password);
                if (InternetFtpConnect != 0)
                {
                    VBMath.Randomize();
                    // The file is first downloaded to a temporary path and then loaded like an
                    // ordinary file.
                    string FileNameBackgound = ArrayUtils.GetTempFilePath();
                    // Backslashes become forward slashes and surrounding spaces are removed. The
                    // two identical checks below then strip up to two leading slashes:
                    // \\images\a.gif becomes images/a.gif, while ///a.gif keeps one slash.
                    Path = Strings.Trim(Strings.Replace(Path, @"\", "/", 1, -1, CompareMethod.Binary));
                    if (Operators.CompareString(Strings.Mid(Path, 1, 1), "/", false) == 0)
                    {
                        Path = Strings.Mid(Path, 2);
                    }
                    if (Operators.CompareString(Strings.Mid(Path, 1, 1), "/", false) == 0)
                    {
                        Path = Strings.Mid(Path, 2);
                    }
                    // If FtpGetFileA fails, the status becomes InternetFtpGetFileError and no load
                    // is attempted.
                    if (WinInetApi.FtpGetFileA(InternetFtpConnect, ref Path, ref FileNameBackgound, false, 0, 0, 0))
                    {
                        {
                            lastStatus = FrameCacheModule.CreateImageFromFile(ref CreateTorreZoImageFromFTP, FileNameBackgound, false, false, PreserveFormat, null, false, OpenMultiFrameAsReadOnly);
                            if (lastStatus == TorreZoStatus.OK)
                            {
                                // On success the local file is kept and passed to SetImageFilePath together
                                // with the new image. The local copy is removed here only when the
                                // load fails.
                                FrameCacheModule.SetImageFilePath(CreateTorreZoImageFromFTP, FileNameBackgound);
                            }
                            else
                            {
                                try { FileSystem.Kill(FileNameBackgound); } catch (Exception) { }
                            }
                        }
                    }
                    else
                    {
                        lastStatus = TorreZoStatus.InternetFtpGetFileError;
                    }
                    // Once the connect succeeded, the FTP connection handle is closed on both the
                    // success and the failure paths.
                    WinInetApi.InternetCloseHandle(InternetFtpConnect);
                }
                else
                {
                    lastStatus = TorreZoStatus.InternetConnectError;
                }
            }
            else
            {
                lastStatus = TorreZoStatus.InternetOpenError;
            }
            return CreateTorreZoImageFromFTP;
        }

        public int CreateTorreZoImageFromHTTP(string Host, string Path, int HTTPPort)
        {
            byte[] ReadBytes = new byte[1];
            int CreateTorreZoImageFromHTTP = 0;
            // While HttpDownloadInProgress is set, a further call returns 0 and leaves lastStatus
            // as it was. The flag is cleared again once this attempt ends, whatever its outcome.
            if (!HttpDownloadInProgress)
            {
                InternetClient = new InternetClient();
                if (InternetClient.SessionHandle != 0)
                {
                    InternetClient.ConnectionFlags = HttpAccessType;
                    HttpDownloadInProgress = true;
                    if (Operators.CompareString(Strings.UCase(Strings.Mid(Strings.Trim(Host), 1, 7)), "HTTP://", false) == 0)
                    {
                        Host = Strings.Mid(Strings.Trim(Host), 8);
                    }
                    if (Operators.CompareString(Strings.UCase(Strings.Mid(Strings.Trim(Host), 1, 8)), "HTTPS://", false) == 0)
                    {
                        Host = Strings.Mid(Strings.Trim(Host), 9);
                    }
                    Path = Strings.Replace(Path, @"\", "/", 1, -1, CompareMethod.Binary);
                    string Verb = "GET", ContentType = "*/*";
                    var HTTPPortINETPORT = (WinInetApi.INETPORT)HTTPPort;
                    var HTTPPortINETSERVICE = WinInetApi.INETSERVICE.INTERNET_SERVICE_HTTP;
                    if (InternetClient.OpenRequest(ref Verb, ref Host, ref Path, HTTPPortINETPORT, HTTPPortINETSERVICE, ref ContentType) != 0)
                    {
                        string ReferrerURL = null, AcceptTypes0 = null;
                        if (InternetClient.SendRequest(ref ReferrerURL, ref AcceptTypes0) != 0)
                        {
                            // Asks for the Content-Length header as a number. A failed query gives
                            // InternetHttpQueryError, and a reported length of 0 gives
                            // InternetHttpInvalidFileLength without a download.
                            WinInetApi.HTTPQUERY QueryFlags = WinInetApi.HTTPQUERY.HTTP_QUERY_CONTENT_LENGTH | WinInetApi.HTTPQUERY.HTTP_QUERY_FLAG_NUMBER;
                            string Buffer = null;
                            int BufferLength = 0;
                            if (InternetClient.QueryInfo(QueryFlags, ref Buffer, ref BufferLength) != 0)
                            {
                                if (BufferLength > 0)
                                {
                                    // BufferLength bytes are requested into ReadBytes, which
                                    // ReadData receives by ref and may resize. The bytes are then
                                    // decoded in memory with the instance settings, as in
                                    // CreateTorreZoImageFromByteArray.
                                    if (InternetClient.ReadData(ref ReadBytes, BufferLength))
                                    {
                                        lastStatus = FrameCacheModule.CreateImageFromByteArray(ref CreateTorreZoImageFromHTTP, ref ReadBytes, false, PreserveFormat, OpenMultiFrameAsReadOnly);
                                    }
                                    else
                                    {
                                        lastStatus = TorreZoStatus.InternetHttpTransferError;
                                    }
                                }
                                else
                                {
                                    lastStatus = TorreZoStatus.InternetHttpInvalidFileLength;
                                }
                            }
                            else
                            {
                                lastStatus = TorreZoStatus.InternetHttpQueryError;
                            }
                        }
                        else
                        {
                            lastStatus = TorreZoStatus.InternetHttpSendRequestError;
                        }
                    }
                    else if (InternetClient.ConnectHandle == 0) {  
                        lastStatus = TorreZoStatus.InternetConnectError;
                    }
                    else
                    {
                        lastStatus = TorreZoStatus.InternetHttpOpenRequestError;
                    }
                }
                else
                {
                    lastStatus = TorreZoStatus.InternetOpenError;
                }
                HttpDownloadInProgress = false;
            }
            ReadBytes = null;
            return CreateTorreZoImageFromHTTP;
        }

        public int CreateNewTorreZoImage(int Width, int Height, short BitDepth, Color BackColor)
        {
            // Maps a bit count to a pixel format: 24 gives Format24bppRgb, 16 the 555 RGB layout,
            // 32 ARGB and 64 premultiplied ARGB. Any other depth, such as 2 or 12, returns 0
            // without a licence check and without changing lastStatus.
            switch (BitDepth)
            {
                case 1:
                    {
                        return CreateNewTorreZoImage(Width, Height, System.Drawing.Imaging.PixelFormat.Format1bppIndexed, BackColor);
                    }

                case 4:
                    {
                        return CreateNewTorreZoImage(Width, Height, System.Drawing.Imaging.PixelFormat.Format4bppIndexed, BackColor);
                    }

                case 8:
                    {
                        return CreateNewTorreZoImage(Width, Height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed, BackColor);
                    }

                case 16:
                    {
                        return CreateNewTorreZoImage(Width, Height, System.Drawing.Imaging.PixelFormat.Format16bppRgb555, BackColor);
                    }

                case 24:
                    {
                        return CreateNewTorreZoImage(Width, Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb, BackColor);
                    }

                case 32:
                    {
                        return CreateNewTorreZoImage(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb, BackColor);
                    }

                case 48:
                    {
                        return CreateNewTorreZoImage(Width, Height, System.Drawing.Imaging.PixelFormat.Format48bppRgb, BackColor);
                    }

                case 64:
                    {
                        return CreateNewTorreZoImage(Width, Height, System.Drawing.Imaging.PixelFormat.Format64bppPArgb, BackColor);
                    }
            }
            return 0;
        }

        public int CreateNewTorreZoImage(int Width, int Height, System.Drawing.Imaging.PixelFormat PixelFormat, Color BackColor)
        {
            if (! LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return 0;
            }
            int intID = 0;
            IntPtr Bits = default;
            lastStatus = FrameCacheModule.CreateImage(Width, Height, 0, PixelFormat, Bits, ref intID, false);
            if (lastStatus == TorreZoStatus.OK)
            {
                // Only non-indexed formats are filled with BackColor, through a temporary graphics
                // object. For indexed formats BackColor is not applied by this method.
                if (!FrameCacheModule.IsIndexedPixelFormat(PixelFormat))
                {
                    int GdFontAutofit = default;
                    if (FrameCacheModule.GetGraphicsFromImage(intID, ref GdFontAutofit, System.Drawing.Imaging.PixelFormat.Undefined, false) == TorreZoStatus.OK)
                    {
                        // The graphics object is deleted right after clearing. If it cannot be
                        // obtained, the image stays unfilled but its ID is still returned.
                        FrameCacheModule.ClearGraphics(GdFontAutofit, BackColor.ToArgb());
                        FrameCacheModule.DeleteGraphics(GdFontAutofit);
                    }
                }
            }
            else
            {
                // A failed create returns 0 even if the module wrote an ID.
                intID = 0;
            }
            return intID;
        }

        public int ADRCreateTemplateFromFile(string FilePath)
        {
            int CreateTorreZoImageFromFile = 0;
            // The source is loaded with fixed flags rather than the instance settings, used to
            // build the template and then released, so the caller gets only a template ID.
            lastStatus = FrameCacheModule.CreateImageFromFile(ref CreateTorreZoImageFromFile, FilePath, false, false, true, null, false, true);
            int TempVar;
            if (lastStatus == TorreZoStatus.OK)
            {
                TempVar = ADRCreateTemplateFromTorreZoImage(CreateTorreZoImageFromFile);
                FrameCacheModule.ReleaseImage(CreateTorreZoImageFromFile);
            }
            else
            {
                TempVar = 0;
            }
            return TempVar;
        }

        public int ADRCreateTemplateEmpty()
        {
            // Creates a template with no samples; images are added afterwards with
            // ADRAddTorreZoImageToTemplate.
            int NewTemplateID = TemplateManager.AddTemplate();
            return NewTemplateID;
        }

        public int ADRCreateTemplateFromFileICM(string FilePath)
        {
            int CreateTorreZoImageFromFile = 0;
            // Same as ADRCreateTemplateFromFile, except that the third argument is true.
            lastStatus = FrameCacheModule.CreateImageFromFile(ref CreateTorreZoImageFromFile, FilePath, true, false, true, null, false, true);
            int TempVar;
            if (lastStatus == TorreZoStatus.OK)
            {
                TempVar = ADRCreateTemplateFromTorreZoImage(CreateTorreZoImageFromFile);
                FrameCacheModule.ReleaseImage(CreateTorreZoImageFromFile);
            }
            else
            {
                TempVar = 0;
            }
            return TempVar;
        }

        public int ADRCreateTemplateFromTorreZoImage(int ImageID)
        {
            int TemplateID = TemplateManager.AddTemplate();
            // If the first sample cannot be added, the new template is removed again, so a failure
            // returns 0 and leaves no empty template behind.
            lastStatus = TemplateManager.AddSample(TemplateID, ImageID);
            if (lastStatus != TorreZoStatus.OK)
            {
                TemplateManager.RemoveTemplate(TemplateID);
                TemplateID = 0;
            }
            return TemplateID;
        }

        public TorreZoStatus ADRAddTorreZoImageToTemplate(int TemplateID, int ImageID)
        {
            // The status is returned but not stored in lastStatus.
            TorreZoStatus AddTorreZoImageToTemplate = TemplateManager.AddSample(TemplateID, ImageID);
            return AddTorreZoImageToTemplate;
        }

        public bool ADRDeleteTemplate(int TemplateID)
        {
            // This call and the template calls below return TemplateManager's result directly and
            // do not touch lastStatus.
            bool DeleteTemplate = TemplateManager.RemoveTemplate(TemplateID);
            return DeleteTemplate;
        }

        public bool ADRSetTemplateTag(int TemplateID, string TemplateTag)
        {
            bool ADRSetTemplateTagRet = TemplateManager.SetLabel(TemplateID, TemplateTag);
            return ADRSetTemplateTagRet;
        }

        public bool ADRLoadTemplateConfig(string FileConfig)
        {
            // Loads a template configuration from the given file; ADRSaveTemplateConfig writes one
            // with the same manager.
            bool ADRLoadTemplateConfigRet = TemplateManager.LoadFromFile(FileConfig);
            return ADRLoadTemplateConfigRet;
        }

        public void ADRStartNewTemplateConfig()
        {
            TemplateManager.Reset();
        }

        public bool ADRSaveTemplateConfig(string FileConfig)
        {
            bool SaveTemplateConfig = TemplateManager.SaveToFile(FileConfig);
            return SaveTemplateConfig;
        }

        public string ADRGetTemplateTag(int TemplateID)
        {
            string ADRGetTemplateTagRet = TemplateManager.GetLabel(TemplateID);
            return ADRGetTemplateTagRet;
        }

        public int ADRGetTemplateImageCount(int TemplateID)
        {
            int ADRGetTemplateImageCountRet = TemplateManager.GetSampleCount(TemplateID);
            return ADRGetTemplateImageCountRet;
        }

        public int ADRGetTemplateCount()
        {
            int ADRGetTemplateCountRet = TemplateManager.GetTemplateCount();
            return ADRGetTemplateCountRet;
        }

        public int ADRGetTemplateID(int TemplateNo)
        {
            // TemplateNo selects an entry in TemplateManager's list, and the result is the
            // template ID the other ADR calls take. ADRGetTemplateCount gives the number of
            // entries.
            int ADRGetTemplateIDRet = TemplateManager.GetIdAt(TemplateNo);
            return ADRGetTemplateIDRet;
        }

    }
}
