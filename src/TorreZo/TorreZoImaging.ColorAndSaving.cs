/*
 * Methods of the imaging class that add a border strip to one side of an image, read, write,
 * attach or remove ICC color profiles on images held in memory and on TIFF files, make a color
 * range transparent, count per-channel histograms, and save images in several formats. The editing
 * methods share one pattern: save the image state, build a new image through FrameCacheModule,
 * draw the old pixels into it, restore the state onto the new image, then let ReplaceImage swap it
 * in under the ID. Every method stores its outcome in the shared lastStatus field and returns it.
 * Several branches test lastStatus right after a call whose return value is ignored, so that
 * call's effect on the field decides the path. The checked blocks make integer overflow throw
 * instead of wrapping.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using App.Rendering;

namespace TorreZo
{
    public partial class TorreZoImaging
    {
        /// <summary>
        /// Grows the image by BorderHeight rows at the top. A new image of the same width and
        /// greater height is created, and the old pixels are drawn BorderHeight rows down, which
        /// leaves the strip above them. For a 100×50 image and BorderHeight 10, the new image is
        /// 100×60, the old pixels go to (0,10), and rows 0–9 form the strip. On any failure the
        /// original image stays as it was and the failing step's status is returned.
        /// </summary>
        public TorreZoStatus AddBorderTop(int ImageID, int BorderHeight, Color BorderColor)
        {
            ColorPalettes.ColorPalette palette = default(ColorPalettes.ColorPalette);
            PixelFormat PixelFormat = default(PixelFormat);
            IntPtr Graphics = (IntPtr)0;
            int newImageId = 0;
            int graphicsId = 0;
            bool skipIccProfile;
            // An ID of 0 is rejected with GenericError and nothing else is touched.
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.GetPixelFormat(ImageID, ref PixelFormat);
                if (lastStatus == TorreZoStatus.OK)
                {
                    // The state saved here is put back onto the new image by RestoreImageState
                    // below, so the enlarged image keeps the settings of the old one.
                    SaveImageState(ImageID);
                    // The new image keeps the source pixel format, so indexed images stay indexed.
                    lastStatus = FrameCacheModule.CreateImage(GetWidth(ImageID), GetHeight(ImageID) + BorderHeight, 0, PixelFormat, Graphics, ref newImageId, false);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // The palette is copied only when the source has one with entries. Without
                        // this step an indexed result would lose the source colors.
                        if (FrameCacheModule.GetImagePalette(ImageID, ref palette) == TorreZoStatus.OK && palette.Count > 0)
                        {
                            FrameCacheModule.SetImagePalette(newImageId, ref palette);
                        }
                        lastStatus = FrameCacheModule.GetGraphicsFromImage(newImageId, ref graphicsId, pixelFormat, false);
                        if (lastStatus == TorreZoStatus.OK)
                        {
                            FrameCacheModule.SetDefaultQuality(graphicsId);
                            // The old pixels are drawn at their own size, offset by BorderHeight
                            // on the y axis.
                            lastStatus = FrameCacheModule.DrawImageRect(graphicsId, ImageID, 0, BorderHeight, GetWidth(ImageID), GetHeight(ImageID));
                            if (lastStatus == TorreZoStatus.OK)
                            {
                                skipIccProfile = false;
                                // RestoreImageState is called with skipIccProfile false, so ICC
                                // data is not excluded from the restore.
                                this.RestoreImageState(newImageId, ref skipIccProfile);
                                // After the swap, ImageID refers to the enlarged image, so
                                // GetWidth and GetHeight below return the new size.
                                ImageID = FrameCacheModule.ReplaceImage(ImageID, newImageId);
                                // Color equality in System.Drawing also compares the named-color
                                // state. A black built with Color.FromArgb is therefore not equal
                                // to Color.Black and is still drawn. Only Color.Black itself
                                // leaves the strip as CreateImage made it.
                                if (BorderColor != Color.Black)
                                {
                                    lastStatus = DrawFilledRectangle(ImageID, 0, 0, GetWidth(ImageID), BorderHeight, BorderColor, false);
                                }
                            }
                            // The graphics object is released whether or not the drawing
                            // succeeded.
                            FrameCacheModule.DeleteGraphics(graphicsId);
                        }
                    }
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        /// <summary>
        /// Grows the image by BorderHeight rows at the bottom. The old pixels are drawn at (0,0)
        /// into an image that is BorderHeight rows taller, and the rows below them form the strip.
        /// The steps and failure handling match AddBorderTop.
        /// </summary>
        public TorreZoStatus AddBorderBottom(int ImageID, int BorderHeight, Color BorderColor)
        {
            ColorPalettes.ColorPalette palette = default(ColorPalettes.ColorPalette);
            PixelFormat PixelFormat = default(PixelFormat);
            IntPtr Graphics = (IntPtr)0;
            int newImageId = 0;
            int graphicsId = 0;
            bool skipIccProfile;
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.GetPixelFormat(ImageID, ref PixelFormat);
                if (lastStatus == TorreZoStatus.OK)
                {
                    SaveImageState(ImageID);
                    // Same width as the source, height increased by BorderHeight.
                    lastStatus = FrameCacheModule.CreateImage(GetWidth(ImageID), GetHeight(ImageID) + BorderHeight, 0, PixelFormat, Graphics, ref newImageId, false);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        if (FrameCacheModule.GetImagePalette(ImageID, ref palette) == TorreZoStatus.OK && palette.Count > 0)
                        {
                            FrameCacheModule.SetImagePalette(newImageId, ref palette);
                        }
                        lastStatus = FrameCacheModule.GetGraphicsFromImage(newImageId, ref graphicsId, pixelFormat, false);
                        if (lastStatus == TorreZoStatus.OK)
                        {
                            FrameCacheModule.SetDefaultQuality(graphicsId);
                            // No offset here, so the old pixels fill the top of the new image.
                            lastStatus = FrameCacheModule.DrawImageRect(graphicsId, ImageID, 0, 0, GetWidth(ImageID), GetHeight(ImageID));
                            if (lastStatus == TorreZoStatus.OK)
                            {
                                skipIccProfile = false;
                                this.RestoreImageState(newImageId, ref skipIccProfile);
                                ImageID = FrameCacheModule.ReplaceImage(ImageID, newImageId);
                                if (BorderColor != Color.Black)
                                {
                                    // GetHeight now returns the enlarged height. For a 50-row
                                    // image with BorderHeight 10 it returns 60, so the fill starts
                                    // at row 50 and covers rows 50–59.
                                    lastStatus = DrawFilledRectangle(ImageID, 0, GetHeight(ImageID) - BorderHeight, GetWidth(ImageID), BorderHeight, BorderColor, false);
                                }
                            }
                            FrameCacheModule.DeleteGraphics(graphicsId);
                        }
                    }
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        /// <summary>
        /// Grows the image by BorderWidth columns on the left. The old pixels are drawn BorderWidth
        /// columns to the right in a wider image, and the strip on the left is filled in the border
        /// color unless that color is Color.Black. The steps and failure handling match
        /// AddBorderTop.
        /// </summary>
        public TorreZoStatus AddBorderLeft(int ImageID, int BorderWidth, Color BorderColor)
        {
            ColorPalettes.ColorPalette palette = default(ColorPalettes.ColorPalette);
            PixelFormat PixelFormat = default(PixelFormat);
            IntPtr Graphics = (IntPtr)0;
            int newImageId = 0;
            int graphicsId = 0;
            bool skipIccProfile;
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.GetPixelFormat(ImageID, ref PixelFormat);
                if (lastStatus == TorreZoStatus.OK)
                {
                    SaveImageState(ImageID);
                    // Width increased by BorderWidth, height unchanged.
                    lastStatus = FrameCacheModule.CreateImage(GetWidth(ImageID) + BorderWidth, GetHeight(ImageID), 0, PixelFormat, Graphics, ref newImageId, false);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        if (FrameCacheModule.GetImagePalette(ImageID, ref palette) == TorreZoStatus.OK && palette.Count > 0)
                        {
                            FrameCacheModule.SetImagePalette(newImageId, ref palette);
                        }
                        lastStatus = FrameCacheModule.GetGraphicsFromImage(newImageId, ref graphicsId, pixelFormat, false);
                        if (lastStatus == TorreZoStatus.OK)
                        {
                            FrameCacheModule.SetDefaultQuality(graphicsId);
                            // For a 100-column image and BorderWidth 8, the old pixels occupy
                            // columns 8–107 of the 108-column result.
                            lastStatus = FrameCacheModule.DrawImageRect(graphicsId, ImageID, BorderWidth, 0, GetWidth(ImageID), GetHeight(ImageID));
                            if (lastStatus == TorreZoStatus.OK)
                            {
                                skipIccProfile = false;
                                this.RestoreImageState(newImageId, ref skipIccProfile);
                                ImageID = FrameCacheModule.ReplaceImage(ImageID, newImageId);
                                if (BorderColor != Color.Black)
                                {
                                    // The fill covers columns 0 to BorderWidth−1 over the full new
                                    // height.
                                    lastStatus = DrawFilledRectangle(ImageID, 0, 0, BorderWidth, GetHeight(ImageID), BorderColor, false);
                                }
                            }
                            FrameCacheModule.DeleteGraphics(graphicsId);
                        }
                    }
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        /// <summary>
        /// Grows the image by BorderWidth columns on the right. The old pixels stay at (0,0), and
        /// the columns after them form the strip, filled unless BorderColor is Color.Black. The
        /// steps and failure handling match AddBorderTop.
        /// </summary>
        public TorreZoStatus AddBorderRight(int ImageID, int BorderWidth, Color BorderColor)
        {
            ColorPalettes.ColorPalette palette = default(ColorPalettes.ColorPalette);
            PixelFormat PixelFormat = default(PixelFormat);
            IntPtr Graphics = (IntPtr)0;
            int newImageId = 0;
            int graphicsId = 0;
            bool skipIccProfile;
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.GetPixelFormat(ImageID, ref PixelFormat);
                if (lastStatus == TorreZoStatus.OK)
                {
                    SaveImageState(ImageID);
                    // Width increased by BorderWidth, height unchanged.
                    lastStatus = FrameCacheModule.CreateImage(GetWidth(ImageID) + BorderWidth, GetHeight(ImageID), 0, PixelFormat, Graphics, ref newImageId, false);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        if (FrameCacheModule.GetImagePalette(ImageID, ref palette) == TorreZoStatus.OK && palette.Count > 0)
                        {
                            FrameCacheModule.SetImagePalette(newImageId, ref palette);
                        }
                        lastStatus = FrameCacheModule.GetGraphicsFromImage(newImageId, ref graphicsId, pixelFormat, false);
                        if (lastStatus == TorreZoStatus.OK)
                        {
                            FrameCacheModule.SetDefaultQuality(graphicsId);
                            lastStatus = FrameCacheModule.DrawImageRect(graphicsId, ImageID, 0, 0, GetWidth(ImageID), GetHeight(ImageID));
                            if (lastStatus == TorreZoStatus.OK)
                            {
                                skipIccProfile = false;
                                this.RestoreImageState(newImageId, ref skipIccProfile);
                                ImageID = FrameCacheModule.ReplaceImage(ImageID, newImageId);
                                if (BorderColor != Color.Black)
                                {
                                    // GetWidth returns the enlarged width here. For 100 columns
                                    // plus 8 it returns 108, so the fill starts at column 100.
                                    lastStatus = DrawFilledRectangle(ImageID, GetWidth(ImageID) - BorderWidth, 0, BorderWidth, GetHeight(ImageID), BorderColor, false);
                                }
                            }
                            FrameCacheModule.DeleteGraphics(graphicsId);
                        }
                    }
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        /// <summary>
        /// Each of these four methods returns ExtractColorChannel's result for the named channel
        /// flag. They differ only in the flag they pass.
        /// </summary>
        public int GetColorChannelFlagsC(int ImageID)
        {
            return this.ExtractColorChannel(ImageID, ColorChannelFlag.ColorChannelC);
        }

        public int GetColorChannelFlagsM(int ImageID)
        {
            return this.ExtractColorChannel(ImageID, ColorChannelFlag.ColorChannelM);
        }

        public int GetColorChannelFlagsY(int ImageID)
        {
            return this.ExtractColorChannel(ImageID, ColorChannelFlag.ColorChannelY);
        }

        public int GetColorChannelFlagsK(int ImageID)
        {
            return this.ExtractColorChannel(ImageID, ColorChannelFlag.ColorChannelK);
        }

        /// <summary>
        /// Re-renders the image's pixels through a Windows GDI memory DC that has the given profile
        /// set and image color management switched on. The pixels are written into a 32-bit DIB
        /// section on that DC, and the DIB section is then turned back into an image that replaces
        /// the original. Paths that are empty, blank or one character long skip all work, and
        /// lastStatus comes back unchanged.
        /// </summary>
        public TorreZoStatus ICCSetRGBProfile(int ImageID, string ProfilePath)
        {
            byte[] pixelBytes = new byte[1];
            int Stride = 0;
            ColorPalettes.BITMAPINFO dibHeader = default(ColorPalettes.BITMAPINFO);
            IntPtr Graphics = (IntPtr)0;
            IntPtr hdc;
            IntPtr bits;
            int RetImageID = 0;
            bool skipIccProfile;
            checked
            {
                // The & operator evaluates both tests, not just the first. A path must trim to
                // non-empty and be longer than one character.
                if (Operators.CompareString(ArrayUtils.TrimText(ProfilePath), "", false) != 0 & Strings.Len(ProfilePath) > 1)
                {
                    SaveImageState(ImageID);
                    FrameCacheModule.GetStride(ImageID, ref Stride);
                    // VB's Len on a structure gives its size in bytes, which is what biSize must
                    // hold.
                    dibHeader.bmiHeader.biSize = Strings.Len(dibHeader.bmiHeader);
                    // Width and height come from the imageWidth and imageHeight fields, not from
                    // ImageID, so those fields must already describe this image.
                    dibHeader.bmiHeader.biWidth = imageWidth;
                    // A negative height makes the DIB top-down, so row 0 of the pixel bytes is the
                    // top row of the image.
                    dibHeader.bmiHeader.biHeight = -imageHeight;
                    dibHeader.bmiHeader.biPlanes = 1;
                    dibHeader.bmiHeader.biBitCount = 32;
                    // 32 bits per pixel with compression 0 (BI_RGB) means four uncompressed bytes
                    // per pixel.
                    dibHeader.bmiHeader.biCompression = 0;
                    // Buffer size is stride times rows. For example, a stride of 400 bytes and 50
                    // rows give 20000.
                    dibHeader.bmiHeader.biSizeImage = Stride * imageHeight;
                    // Passing a zero handle creates a memory DC compatible with the screen.
                    hdc = GdiNative.CreateCompatibleDC(Graphics);
                    GdiNative.SetICMProfileA(hdc, ref ProfilePath);
                    // Win32 defines ICM mode 2 as on and 3 as a query. The query below confirms
                    // that color management was actually enabled before any pixels are converted.
                    GdiNative.SetICMMode(hdc, 2);
                    // If the query does not report ICM as on, the method ends with ProfileNotFound
                    // and no image is created.
                    if (GdiNative.SetICMMode(hdc, 3) == 2)
                    {
                        bits = Graphics;
                        // bits receives the address of the DIB section's pixel memory. A zero
                        // handle back means creation failed, reported as OutOfMemory.
                        IntPtr inputObject = GdiNative.CreateDIBSection(hdc, ref dibHeader, 0, ref bits, Graphics, 0);
                        if (inputObject != (IntPtr)0)
                        {
                            GdiNative.SelectObject(hdc, inputObject);
                            // The branch after this call tests lastStatus, so it depends on
                            // GetPixelArrayByte setting that field for this read.
                            GetPixelArrayByte(ImageID, ref pixelBytes, 0, 0, imageWidth, imageHeight);
                            if (lastStatus == TorreZoStatus.OK)
                            {
                                // Writing the bytes through the ICM-enabled DC applies the profile
                                // while the bits are stored in the DIB section.
                                GdiNative.SetDIBits(hdc, inputObject, 0, imageHeight, ArrayUtils.GetAddress(pixelBytes), ref dibHeader, 0);
                                // The converted bitmap becomes a new image. The GDI objects are
                                // released right after, whether or not that creation succeeded.
                                lastStatus = FrameCacheModule.CreateImageFromHBitmap(inputObject, Graphics, ref RetImageID);
                                GdiNative.DeleteObject(inputObject);
                                GdiNative.DeleteDC(hdc);
                                if (lastStatus == TorreZoStatus.OK)
                                {
                                    skipIccProfile = false;
                                    this.RestoreImageState(RetImageID, ref skipIccProfile);
                                    ImageID = FrameCacheModule.ReplaceImage(ImageID, RetImageID);
                                }
                            }
                        }
                        else
                        {
                            lastStatus = TorreZoStatus.OutOfMemory;
                        }
                    }
                    else
                    {
                        lastStatus = TorreZoStatus.ProfileNotFound;
                    }
                }
                // The local reference to the pixel buffer is dropped before returning.
                pixelBytes = null;
                return lastStatus;
            }
        }

        /// <summary>
        /// Writes the raw bytes of the image's ICC profile tag to FilePath. The tags are scanned
        /// from index 1 to TagCount, and only the first ICC profile tag is written. If there is
        /// none, the status is ProfileNotFound and no file is opened.
        /// </summary>
        public TorreZoStatus ICCExportToFile(int ImageID, string FilePath)
        {
            byte[] Data = new byte[1];
            if (!LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return lastStatus;
            }
            checked
            {
                // ProfileNotFound is the result unless a profile tag is found, so an image with no
                // tags returns it directly.
                lastStatus = TorreZoStatus.ProfileNotFound;
                bool fileOpen = false;
                int fileNumber = 0;
                int tagCount = TagCount(ImageID);
                int tagIndex = 1;
                while (true)
                {
                    if (tagIndex <= tagCount)
                    {
                        // Tag indexes start at 1 and run through tagCount inclusive.
                        if (TagGetID(ImageID, tagIndex) != Tags.TagICCProfile)
                        {
                            tagIndex++;
                            continue;
                        }
                        TagGetValueBytes(ImageID, tagIndex, ref Data);
                        // A failed read of the tag value ends the search with that failure status,
                        // and no file is written.
                        if (lastStatus != TorreZoStatus.OK)
                        {
                            break;
                        }
                        try
                        {
                            // FreeFile supplies an unused VB file number for the binary write.
                            fileNumber = FileSystem.FreeFile();
                            FileSystem.FileOpen(fileNumber, FilePath, OpenMode.Binary, OpenAccess.Write);
                            // fileOpen records that the file is open. If FilePut throws, the
                            // handle is still closed after the loop.
                            fileOpen = true;
                            FileSystem.FilePut(fileNumber, Data);
                            FileSystem.FileClose(fileNumber);
                            fileOpen = false;
                            lastStatus = TorreZoStatus.OK;
                        }
                        catch (Exception projectError)
                        {
                            ProjectData.SetProjectError(projectError);
                            lastStatus = TorreZoStatus.CanNotCreateFile;
                            ProjectData.ClearProjectError();
                        }
                        break;
                    }
                    break;
                }
                // fileOpen is still true only if the write threw before FileClose ran, so the
                // handle is closed here on that path.
                if (fileOpen)
                {
                    FileSystem.FileClose(fileNumber);
                }
                return lastStatus;
            }
        }

        /// <summary>
        /// Deletes the first ICC profile tag of the image and returns TagDelete's status. If no
        /// such tag exists, the status is ProfileNotFound. Later profile tags, if any, are left in
        /// place.
        /// </summary>
        public TorreZoStatus ICCRemove(int ImageID)
        {
            if (!LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return lastStatus;
            }
            checked
            {
                lastStatus = TorreZoStatus.ProfileNotFound;
                int tagCount = TagCount(ImageID);
                int tagIndex = 1;
                while (true)
                {
                    if (tagIndex <= tagCount)
                    {
                        // The search stops after the first deletion. Because it stops there, a
                        // changed tag numbering after the delete cannot affect the loop.
                        if (TagGetID(ImageID, tagIndex) == Tags.TagICCProfile)
                        {
                            lastStatus = TagDelete(ImageID, tagIndex);
                            break;
                        }
                        tagIndex++;
                        continue;
                    }
                    break;
                }
                return lastStatus;
            }
        }

        /// <summary>
        /// Reads a whole profile file and stores its bytes as the image's ICC profile tag,
        /// replacing any existing one. A blank path or a file that does not exist gives
        /// FileNotFound. A zero-length file skips the read, and lastStatus is returned as it was.
        /// </summary>
        public TorreZoStatus ICCAddFromFile(int ImageID, string FilePath)
        {
            if (!LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return lastStatus;
            }
            // The path is normalized before it is tested, so the existence check and the read use
            // the same string.
            FilePath = ArrayUtils.NormalizePath(FilePath);
            bool fileOpen = false;
            checked
            {
                int fileNumber = 0;
                if (Operators.CompareString(ArrayUtils.TrimText(FilePath), "", false) != 0 & Strings.Len(FilePath) > 0 && System.IO.File.Exists(FilePath))
                {
                    fileNumber = FileSystem.FreeFile();
                    // The cast runs inside the checked block and before the try. A file longer
                    // than int.MaxValue bytes throws OverflowException to the caller.
                    int fileLength = (int)FileSystem.FileLen(FilePath);
                    if (fileLength > 0)
                    {
                        try
                        {
                            // The size expression fileLength - 1 + 1 equals fileLength, so the array holds
                            // exactly the file length.
                            byte[] profileBytes = new byte[fileLength - 1 + 1];
                            FileSystem.FileOpen(fileNumber, FilePath, OpenMode.Binary, OpenAccess.Read);
                            fileOpen = true;
                            int lastIndex = fileLength - 1;
                            // The file is read one byte at a time into profileBytes, index 0
                            // through fileLength−1.
                            for (int i = 0; i <= lastIndex; i = unchecked(i + 1))
                            {
                                FileSystem.FileGet(fileNumber, ref profileBytes[i]);
                            }
                            FileSystem.FileClose(fileNumber);
                            fileOpen = false;
                            // The old profile is removed first, so the image holds a single
                            // profile tag. Its status is overwritten by SetTagValue on the next
                            // line.
                            ICCRemove(ImageID);
                            // UBound + 1 is the element count. For a 3144-byte file that is 3143 +
                            // 1 = 3144 bytes passed from profileBytes' address.
                            lastStatus = FrameCacheModule.SetTagValue(ImageID, Tags.TagICCProfile, TagType.TagTypeEnumerationarrayofbytes, Information.UBound(profileBytes, 1) + 1, ArrayUtils.GetAddress(profileBytes), true);
                            // The buffer is zeroed once the tag has been set.
                            System.Array.Clear(profileBytes, 0, profileBytes.Length);
                        }
                        catch (Exception projectError)
                        {
                            // Any exception during the read or tag write gives GenericError, and
                            // an open handle is closed after the try.
                            ProjectData.SetProjectError(projectError);
                            lastStatus = TorreZoStatus.GenericError;
                            ProjectData.ClearProjectError();
                        }
                    }
                }
                else
                {
                    lastStatus = TorreZoStatus.FileNotFound;
                }
                if (fileOpen)
                {
                    FileSystem.FileClose(fileNumber);
                }
                return lastStatus;
            }
        }

        /// <summary>
        /// Returns true as soon as any tag of the image has the ICC profile ID. When unlicensed it
        /// returns false and sets lastStatus to InvalidLicense, so a false result alone does not
        /// prove the profile is absent. On licensed calls lastStatus is left untouched.
        /// </summary>
        public bool ICCImageHasProfile(int ImageID)
        {
            if (!LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return false;
            }
            checked
            {
                bool result = false;
                int tagCount = TagCount(ImageID);
                int tagIndex = 1;
                while (true)
                {
                    if (tagIndex <= tagCount)
                    {
                        if (TagGetID(ImageID, tagIndex) == Tags.TagICCProfile)
                        {
                            result = true;
                            break;
                        }
                        tagIndex++;
                        continue;
                    }
                    break;
                }
                return result;
            }
        }

        /// <summary>
        /// Strips the embedded ICC profile from a TIFF file on disk and saves it back to the same
        /// path. Other formats give UnsupportedImageFormat, a blank path gives FileNotFound, and a
        /// file with no profile gives ProfileNotFound and is not rewritten.
        /// </summary>
        public TorreZoStatus ICCRemoveProfileOfFile(string FilePath)
        {
            if (!LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return lastStatus;
            }
            FilePath = ArrayUtils.NormalizePath(FilePath);
            bool reserved = false;
            checked
            {
                if (Operators.CompareString(ArrayUtils.TrimText(FilePath), "", false) != 0 & Strings.Len(FilePath) > 0)
                {
                    // GetFileType decides the format from the file. Unrecognized files also fall
                    // into the unsupported branch.
                    FreeImageApi.FREE_IMAGE_FORMAT fileType = (FreeImageApi.FREE_IMAGE_FORMAT)FreeImageApi.GetFileType(ref FilePath, 0);
                    if (fileType == FreeImageApi.FREE_IMAGE_FORMAT.FIF_TIFF)
                    {
                        // size holds the format value cast to int and is passed by reference to
                        // LoadBitmap.
                        int size = (int)fileType;
                        IntPtr dib = FreeImageApi.LoadBitmap(ref size, FilePath, ref reserved, true);
                        if (dib != IntPtr.Zero)
                        {
                            // A profile size of 0 means the file carries no profile, so there is
                            // nothing to remove.
                            if (FreeImageApi.GetIccProfileSize(dib) != 0)
                            {
                                FreeImageApi.DestroyIccProfile(dib);
                                // IIf returns an object, so the chosen status is converted to an
                                // integer and cast back to the enum: OK when Save returns true,
                                // GenericError otherwise.
                                lastStatus = (TorreZoStatus)Conversions.ToInteger(RuntimeHelpers.GetObjectValue(Interaction.IIf(FreeImageApi.Save(fileType, dib, FilePath, 1), TorreZoStatus.OK, TorreZoStatus.GenericError)));
                            }
                            else
                            {
                                // The loaded bitmap is still unloaded below on this path.
                                lastStatus = TorreZoStatus.ProfileNotFound;
                            }
                            FreeImageApi.Unload(dib);
                        }
                        else
                        {
                            lastStatus = TorreZoStatus.OutOfMemory;
                        }
                    }
                    else
                    {
                        lastStatus = TorreZoStatus.UnsupportedImageFormat;
                    }
                }
                else
                {
                    lastStatus = TorreZoStatus.FileNotFound;
                }
                return lastStatus;
            }
        }

        /// <summary>
        /// Embeds the profile file at ProfilePath into the TIFF file at ImagePath and saves the
        /// file over itself. Both paths are normalized and must be non-blank, or the result is
        /// FileNotFound. Formats other than TIFF give UnsupportedImageFormat.
        /// </summary>
        public TorreZoStatus ICCAddProfileToFile(string ImagePath, string ProfilePath)
        {
            if (!LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return lastStatus;
            }
            ImagePath = ArrayUtils.NormalizePath(ImagePath);
            ProfilePath = ArrayUtils.NormalizePath(ProfilePath);
            bool reserved = false;
            checked
            {
                // All four tests are joined with & and each is evaluated. Only the image path
                // reaches a format check, so a missing profile file shows up as the GenericError
                // below.
                if (Operators.CompareString(ArrayUtils.TrimText(ImagePath), "", false) != 0 & Strings.Len(ImagePath) > 0 & Operators.CompareString(ArrayUtils.TrimText(ProfilePath), "", false) != 0 & Strings.Len(ProfilePath) > 0)
                {
                    FreeImageApi.FREE_IMAGE_FORMAT fileType = (FreeImageApi.FREE_IMAGE_FORMAT)FreeImageApi.GetFileType(ref ImagePath, 0);
                    if (fileType == FreeImageApi.FREE_IMAGE_FORMAT.FIF_TIFF)
                    {
                        int size = (int)fileType;
                        IntPtr dib = FreeImageApi.LoadBitmap(ref size, ImagePath, ref reserved, true);
                        if (dib != IntPtr.Zero)
                        {
                            // A return of 1 is treated as success. Any other value leaves the file
                            // unsaved and gives GenericError.
                            if (FreeImageApi.CreateIccProfileFromFile(dib, ref ProfilePath) == 1)
                            {
                                lastStatus = (TorreZoStatus)Conversions.ToInteger(RuntimeHelpers.GetObjectValue(Interaction.IIf(FreeImageApi.Save(fileType, dib, ImagePath, 1), TorreZoStatus.OK, TorreZoStatus.GenericError)));
                            }
                            else
                            {
                                lastStatus = TorreZoStatus.GenericError;
                            }
                            FreeImageApi.Unload(dib);
                        }
                        else
                        {
                            lastStatus = TorreZoStatus.OutOfMemory;
                        }
                    }
                    else
                    {
                        lastStatus = TorreZoStatus.UnsupportedImageFormat;
                    }
                }
                else
                {
                    lastStatus = TorreZoStatus.FileNotFound;
                }
                return lastStatus;
            }
        }

        /// <summary>
        /// Makes every pixel whose color lies between ColorLow and ColorHigh transparent. The image
        /// is redrawn into a new image through an attributes object that holds that color-key
        /// range, and the result replaces the original. If the redraw fails, the new image and its
        /// graphics are released, and the original stays unchanged.
        /// </summary>
        public TorreZoStatus SetColorKey(int ImageID, Color ColorLow, Color ColorHigh)
        {
            int imgAttr = 0;
            PixelFormat PixelFormat;
            bool skipIccProfile;
            checked
            {
                if (ImageID != 0)
                {
                    // The attributes object created here is disposed at the end once the color
                    // keys have been set.
                    lastStatus = FrameCacheModule.CreateImageAttributes(ref imgAttr);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        lastStatus = FrameCacheModule.SetImageAttributesColorKeys(imgAttr, 0, 1, ColorLow, ColorHigh);
                        if (lastStatus == TorreZoStatus.OK)
                        {
                            SaveImageState(ImageID);
                            // Indexed sources are redrawn into a 24-bit RGB image. Other sources
                            // use the pixelFormat field, which must therefore match this image.
                            PixelFormat = ((!IsPixelFormatIndexed(ImageID)) ? this.pixelFormat : PixelFormat.Format24bppRgb);
                            int newImageId = 0;
                            lastStatus = FrameCacheModule.CreateImage(imageWidth, imageHeight, 0, PixelFormat, (IntPtr)0, ref newImageId, false);
                            if (lastStatus == TorreZoStatus.OK)
                            {
                                int graphicsId = 0;
                                lastStatus = FrameCacheModule.GetGraphicsFromImage(newImageId, ref graphicsId, PixelFormat, false);
                                if (lastStatus == TorreZoStatus.OK)
                                {
                                    FrameCacheModule.SetDefaultQuality(graphicsId);
                                    // Source and destination rectangles are the same full-image
                                    // size, so no scaling takes place. Only the color key changes
                                    // pixels.
                                    lastStatus = FrameCacheModule.DrawImageRectRect(graphicsId, ImageID, 0, 0, imageWidth, imageHeight, 0, 0, imageWidth, imageHeight, 2, imgAttr);
                                    if (lastStatus == TorreZoStatus.OK)
                                    {
                                        skipIccProfile = false;
                                        this.RestoreImageState(newImageId, ref skipIccProfile);
                                        ImageID = FrameCacheModule.ReplaceImage(ImageID, newImageId);
                                    }
                                    else
                                    {
                                        FrameCacheModule.DeleteGraphics(graphicsId);
                                        FrameCacheModule.ReleaseImage(newImageId);
                                        // graphicsId is set to 0 after the graphics is deleted, so
                                        // the check below does not delete it a second time.
                                        graphicsId = 0;
                                    }
                                    if (graphicsId != 0)
                                    {
                                        FrameCacheModule.DeleteGraphics(graphicsId);
                                    }
                                }
                                else
                                {
                                    // If no graphics could be created, the new image is released
                                    // and the original is kept.
                                    FrameCacheModule.ReleaseImage(newImageId);
                                }
                            }
                            FrameCacheModule.DisposeImageAttributes(imgAttr);
                        }
                    }
                }
                else
                {
                    lastStatus = TorreZoStatus.GenericError;
                }
                return lastStatus;
            }
        }

        /// <summary>
        /// Each of the four single-channel methods passes one-element placeholder arrays for the
        /// channels it does not want. HistogramGetARGB replaces each placeholder with a 256-entry
        /// array, fills all four, and the unwanted ones are discarded.
        /// </summary>
        public TorreZoStatus HistogramGetRed(int ImageID, ref int[] arHistoR)
        {
            int[] arHistoA = new int[1];
            int[] arHistoG = new int[1];
            int[] arHistoB = new int[1];
            HistogramGetARGB(ImageID, ref arHistoA, ref arHistoR, ref arHistoG, ref arHistoB);
            arHistoA = null;
            arHistoG = null;
            arHistoB = null;
            return lastStatus;
        }

        public TorreZoStatus HistogramGetGreen(int ImageID, ref int[] arHistoG)
        {
            int[] arHistoA = new int[1];
            int[] arHistoR = new int[1];
            int[] arHistoB = new int[1];
            HistogramGetARGB(ImageID, ref arHistoA, ref arHistoR, ref arHistoG, ref arHistoB);
            arHistoA = null;
            arHistoR = null;
            arHistoB = null;
            return lastStatus;
        }

        public TorreZoStatus HistogramGetBlue(int ImageID, ref int[] arHistoB)
        {
            int[] arHistoA = new int[1];
            int[] arHistoR = new int[1];
            int[] arHistoG = new int[1];
            HistogramGetARGB(ImageID, ref arHistoA, ref arHistoR, ref arHistoG, ref arHistoB);
            arHistoA = null;
            arHistoR = null;
            arHistoG = null;
            return lastStatus;
        }

        public TorreZoStatus HistogramGetAlpha(int ImageID, ref int[] arHistoA)
        {
            int[] arHistoR = new int[1];
            int[] arHistoG = new int[1];
            int[] arHistoB = new int[1];
            HistogramGetARGB(ImageID, ref arHistoA, ref arHistoR, ref arHistoG, ref arHistoB);
            arHistoR = null;
            arHistoG = null;
            arHistoB = null;
            return lastStatus;
        }

        /// <summary>
        /// Counts how many pixels have each value from 0 to 255 in the alpha, red, green and blue
        /// channels. All pixels are copied into a managed buffer in 32-bit premultiplied ARGB and
        /// then tallied in one pass. The arrays are filled only on success. An ImageID of 0 gives
        /// GenericError.
        /// </summary>
        public TorreZoStatus HistogramGetARGB(int ImageID, ref int[] arHistoA, ref int[] arHistoR, ref int[] arHistoG, ref int[] arHistoB)
        {
            ColorPalettes.ColorARGB[] colorARGBData = new ColorPalettes.ColorARGB[1];
            if (!LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return lastStatus;
            }
            checked
            {
                if (ImageID != 0)
                {
                    // Arrays shorter than 256 are replaced with new zeroed ones. An array of 256
                    // or more entries is reused as is, so any counts it already holds are added
                    // to.
                    if (ArrayUtils.GetLength(ref arHistoA) < 256)
                    {
                        arHistoA = new int[256];
                    }
                    if (ArrayUtils.GetLength(ref arHistoR) < 256)
                    {
                        arHistoR = new int[256];
                    }
                    if (ArrayUtils.GetLength(ref arHistoG) < 256)
                    {
                        arHistoG = new int[256];
                    }
                    if (ArrayUtils.GetLength(ref arHistoB) < 256)
                    {
                        arHistoB = new int[256];
                    }
                    // The status tested is the one of this image's size lookup, not one left by
                    // an earlier call.
                    GetWidth(ImageID);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        ColorPalettes.RECT rectR = default(ColorPalettes.RECT);
                        rectR.Top = 0;
                        rectR.LeftRect = 0;
                        rectR.Bottom = GetHeight(ImageID);
                        rectR.RightRect = GetWidth(ImageID);
                        // One ARGB element per pixel. A 100×50 image needs 5000, and in the
                        // checked block a product past int.MaxValue throws.
                        lastStatus = ArrayUtils.AllocateArgbBuffer(ref colorARGBData, rectR.Bottom * rectR.RightRect);
                        if (lastStatus == TorreZoStatus.OK)
                        {
                            ColorPalettes.BitmapData lockedBitmapData = default(ColorPalettes.BitmapData);
                            lockedBitmapData.Height = rectR.Bottom;
                            lockedBitmapData.Width = rectR.RightRect;
                            // The stride is computed for 32 bits per pixel across the full width,
                            // matching the ARGB element layout of the buffer.
                            lockedBitmapData.stride = FrameCacheModule.GetAlignedStride(rectR.RightRect, 32);
                            // Premultiplied ARGB stores color scaled by alpha. A pure red pixel at
                            // alpha 128 is counted with a red value of 128, not 255.
                            lockedBitmapData.PixelFormat = PixelFormat.Format32bppPArgb;
                            // scan0 points at colorARGBData, the buffer the lock fills with the
                            // image's pixels.
                            lockedBitmapData.scan0 = ArrayUtils.GetAddress(colorARGBData);
                            lastStatus = FrameCacheModule.LockBits(ImageID, ref rectR, 5, PixelFormat.Format32bppPArgb, ref lockedBitmapData);
                            if (lastStatus == TorreZoStatus.OK)
                            {
                                // The pixel values are read only after UnlockBits has returned OK.
                                lastStatus = FrameCacheModule.UnlockBits(ImageID, ref lockedBitmapData);
                                if (lastStatus == TorreZoStatus.OK)
                                {
                                    // For a 100×50 image, lastIndex is 4999, and i visits every
                                    // element from 0 to 4999.
                                    int lastIndex = rectR.Bottom * rectR.RightRect - 1;
                                    int i = 0;
                                    while (true)
                                    {
                                        if (i > lastIndex)
                                        {
                                            break;
                                        }
                                        // Each channel byte is 0 to 255, so it is always a valid
                                        // index into arrays of at least 256 entries.
                                        arHistoA[colorARGBData[i].Alpha]++;
                                        arHistoR[colorARGBData[i].Red]++;
                                        arHistoG[colorARGBData[i].Green]++;
                                        arHistoB[colorARGBData[i].Blue]++;
                                        i++;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    lastStatus = TorreZoStatus.GenericError;
                }
                colorARGBData = null;
                return lastStatus;
            }
        }

        /// <summary>
        /// The save methods below check the license, reject an ImageID of 0 with GenericError, and
        /// otherwise return the status of the matching FrameCacheModule save call.
        /// </summary>
        public TorreZoStatus SaveAsBMP(int ImageID, string FilePath)
        {
            if (!LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return lastStatus;
            }
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.SaveAsBmp(ImageID, FilePath);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        public TorreZoStatus SaveAsWBMP(int ImageID, string FilePath)
        {
            if (!LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return lastStatus;
            }
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.SaveAsWbmp(ImageID, FilePath);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        public TorreZoStatus SaveAsXPM(int ImageID, string FilePath)
        {
            if (!LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return lastStatus;
            }
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.SaveAsXpm(ImageID, FilePath);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        /// <summary>
        /// Saves as an icon and treats TransparentColor as the transparent color.
        /// </summary>
        public TorreZoStatus SaveAsICO(int ImageID, string FilePath, Color TransparentColor)
        {
            return SaveAsIcoInternal(ImageID, FilePath, UseTranspColor: true, TransparentColor);
        }

        /// <summary>
        /// Saves as an icon with no transparent color. The default Color passed here is ignored
        /// because UseTranspColor is false.
        /// </summary>
        public TorreZoStatus SaveAsICO(int ImageID, string FilePath)
        {
            Color TransparentColor = default(Color);
            return SaveAsIcoInternal(ImageID, FilePath, UseTranspColor: false, TransparentColor);
        }

        /// <summary>
        /// Produces a 32×32 icon. A 32×32 source is cloned into 32-bit premultiplied ARGB, and any
        /// other size is scaled into a new 32×32 image. It then optionally sets a transparent
        /// color, saves the icon and releases the working image. Without the FreeImage library the
        /// result is GdimgplugDllRequired.
        /// </summary>
        private TorreZoStatus SaveAsIcoInternal(int ImageID, string FilePath, bool UseTranspColor, Color TransparentColor)
        {
            if (!LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return lastStatus;
            }
            checked
            {
                int destImageId = default(int);
                if (FreeImageApi.IsAvailable())
                {
                    int percentage;
                    // Both size checks are evaluated, since & does not short-circuit. In this
                    // branch, lastStatus at the test below is whatever the preceding calls left,
                    // because the clone does not assign it.
                    if (GetWidth(ImageID) == 32 & GetHeight(ImageID) == 32)
                    {
                        // The value 100 goes to SetTransparencyColor for exact-size sources, and
                        // 80 for scaled ones. It is passed as a float.
                        percentage = 100;
                        destImageId = CreateClonedTorreZoImage32BppPARGB(ImageID);
                    }
                    else
                    {
                        percentage = 80;
                        // A scaled icon is built on a blank 32×32 premultiplied ARGB image.
                        lastStatus = FrameCacheModule.CreateImage(32, 32, 0, PixelFormat.Format32bppPArgb, IntPtr.Zero, ref destImageId, false);
                        if (lastStatus == TorreZoStatus.OK)
                        {
                            // The whole source rectangle is drawn into 32×32 with high-quality
                            // bicubic interpolation. A 48×48 source, for example, is shrunk by a
                            // factor of 1.5.
                            lastStatus = FrameCacheModule.DrawImageRect(destImageId, ImageID, 0, 0, 32, 32, 0, 0, GetWidth(ImageID), GetHeight(ImageID), InterpolationMode.InterpolationModeHighQualityBicubic);
                        }
                    }
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        if (UseTranspColor)
                        {
                            // The transparent color is applied to the working image, not to the
                            // caller's image.
                            SetTransparencyColor(destImageId, TransparentColor, checked((float)percentage));
                        }
                        lastStatus = FrameCacheModule.SaveAsIco(destImageId, FilePath);
                        // The working image is released after the save attempt, whether or not it
                        // succeeded.
                        FrameCacheModule.ReleaseImage(destImageId);
                    }
                }
                else
                {
                    lastStatus = TorreZoStatus.GdimgplugDllRequired;
                }
                return lastStatus;
            }
        }

        /// <summary>
        /// Saves through FrameCacheModule.SaveAsGif with false as its last argument.
        /// </summary>
        public TorreZoStatus SaveAsGIF(int ImageID, string FilePath)
        {
            if (!LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return lastStatus;
            }
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.SaveAsGif(ImageID, FilePath, false);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        /// <summary>
        /// Saves through FrameCacheModule.SaveAsPng with false as its last argument.
        /// </summary>
        public TorreZoStatus SaveAsPNG(int ImageID, string FilePath)
        {
            if (!LicenseChecker.IsLicensed())
            {
                lastStatus = TorreZoStatus.InvalidLicense;
                return lastStatus;
            }
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.SaveAsPng(ImageID, FilePath, false);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        /// <summary>
        /// Calls the three-argument SaveAsJPEG overload with 75 as its third argument.
        /// </summary>
        public TorreZoStatus SaveAsJPEG(int ImageID, string FilePath)
        {
            return SaveAsJPEG(ImageID, FilePath, 75);
        }
    }

}
