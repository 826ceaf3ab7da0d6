/*
 * Converts, rotates and encodes images that the module keeps in its entry table, addressed by
 * integer ids and looked up through FindEntry before any work. ConvertToPaletted quantizes an
 * image into a new 8-bit indexed image, and RotateFlipImage turns an image on a fresh clone. The
 * save methods write through one of two paths. One is the System.Drawing encoders, reached through
 * SaveWithFormat, SaveWithEncoder or SaveToStream. The other is FreeImageApi, which works from a
 * native bitmap made by CreateBitmap and must be unloaded after each save. Multi-page TIFF output
 * needs its calls in order: SaveAsTiffWithCompression, then AppendFrame any number of times, then
 * FlushMultiPage once, all sharing state through multiPageFiles.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Encoder = System.Drawing.Imaging.Encoder;

namespace App.Rendering
{
    internal sealed partial class FrameCacheModule
    {
        /// <summary>
        /// Quantizes a 24-bit copy of imageId into at most colorCount colours, writes one palette
        /// index per pixel into a new 8-bit indexed image, and returns its id through newImageId.
        /// On return, colorCount and palette hold the palette actually built. An unknown imageId
        /// returns the default status without creating anything. When keepMetadata is set,
        /// resolution and metadata items are copied over as well.
        /// </summary>
        public static TorreZo.TorreZoStatus ConvertToPaletted(int imageId, ref int newImageId, ref int colorCount, ref ColorPalettes.ColorPalette palette, bool useTransparentColor, Color transparentColor, bool keepMetadata)
        {
            byte[] sourceBits = new byte[1];
            byte[] indexedBits = new byte[1];
            // colorCount is clamped to the range 8 to 256 before use, so 4 becomes 8 and 300
            // becomes 256.
            if (colorCount < 8)
            {
                colorCount = 8;
            }
            if (colorCount > 256)
            {
                colorCount = 256;
            }
            int wid = 0;
            int heig = 0;
            float hRes = 0f;
            float vRes = 0f;
            int tagCount = 0;
            ColorPalettes.RECT rect2;
            ColorPalettes.BitmapData bmpData2 = default;
            TorreZo.TorreZoStatus status = default;
            if (FindEntry(imageId, false) != -1)
            {
                GetWidth(imageId, ref wid);
                GetHeight(imageId, ref heig);
                if (keepMetadata)
                {
                    GetHorizontalResolution(imageId, ref hRes);
                    GetVerticalResolution(imageId, ref vRes);
                    GetMetadataCount(imageId, ref tagCount);
                }
                palette.Initialize();
                rect2.Top = 0;
                rect2.LeftRect = 0;
                rect2.Bottom = heig;
                rect2.RightRect = wid;
                bmpData2.Height = heig;
                bmpData2.Width = wid;
                bmpData2.PixelFormat = PixelFormat.Format24bppRgb;
                int oriWidth = wid;
                // Rounds each 24-bit row up to a multiple of 4 bytes. For a width of 10, stride is
                // 30, wid becomes 32, and stride then holds the 2 padding bytes per row. From here
                // on wid is a byte count per row, and oriWidth keeps the pixel width.
                int stride = wid * 3;
                wid = stride + 3 & -4;
                stride = wid - stride;
                status = ArrayUtils.AllocateByteBuffer(ref sourceBits, wid * heig);
                if (status == TorreZo.TorreZoStatus.OK)
                {
                    // sourceBits becomes the scan0 buffer of the lock, with the padded row length
                    // as its stride. Quantize works on sourceBits right after the lock, so the
                    // lock is the step that fills it with the image's pixels.
                    bmpData2.scan0 = ArrayUtils.GetAddress(sourceBits);
                    bmpData2.stride = wid;
                    rect2.Bottom = heig;
                    rect2.RightRect = oriWidth;
                    status = LockBits(imageId, ref rect2, 5, PixelFormat.Format24bppRgb, ref bmpData2);
                    if (status == TorreZo.TorreZoStatus.OK)
                    {
                        // Quantize is given the padded row length and the padding count so it can
                        // skip the pad bytes. Its palette is read back later through
                        // PaletteMaxIndex and GetPaletteColor, so it must run before those calls.
                        PixelProcessor.Quantize(wid, heig, stride, ref sourceBits, colorCount, 8);
                        UnlockBits(imageId, ref bmpData2);
                        // Padding for the 8-bit rows: a width of 10 rounds up to 12, leaving 2 pad
                        // bytes per indexed row.
                        int paddedWidth = (short)(oriWidth + 3 & -4) - oriWidth;
                        status = ArrayUtils.AllocateByteBuffer(ref indexedBits, (oriWidth + paddedWidth) * heig);
                        if (status == TorreZo.TorreZoStatus.OK)
                        {
                            // sourceRow starts one byte before the last source row. Adding column
                            // (at most oriWidth*3) and subtracting 2 then reaches the three bytes
                            // of that row's last pixel. For width 10 and wid 32, the first pixel
                            // read is at bytes 32*(heig-1)+27 to +29.
                            int sourceRow = wid * (heig - 1) - 1;
                            // targetIndex starts at the last real pixel of the last indexed row,
                            // skipping that row's pad bytes.
                            int targetIndex = (oriWidth + paddedWidth) * heig - 1 - paddedWidth;
                            do
                            {
                                int column = wid - stride;
                                do
                                {
                                    // The three bytes are passed in blue, green, red order, which
                                    // is the byte order of a 24-bit pixel in memory. GetColorIndex
                                    // maps them to a palette index.
                                    indexedBits[targetIndex] = PixelProcessor.GetColorIndex(sourceBits[column + sourceRow - 2], sourceBits[column + sourceRow - 1], sourceBits[column + sourceRow]);
                                    targetIndex--;
                                    column -= 3;
                                }
                                while (column > 0);
                                // After each row, the target skips its pad bytes and the source
                                // moves up one padded row. The loop ends after row 0, where
                                // sourceRow is -1.
                                targetIndex -= paddedWidth;
                                sourceRow -= wid;
                            }
                            while (sourceRow > -2);
                            // PaletteMaxIndex is the highest palette index, so the count is that
                            // value plus one. It is capped again at 256 below.
                            colorCount = PixelProcessor.PaletteMaxIndex;
                            int firstEntry = 0;
                            int cnt = PixelProcessor.PaletteMaxIndex;
                            int entry = firstEntry;
                            byte blu = 0;
                            byte grn = 0;
                            byte red = 0;
                            while (entry <= cnt)
                            {
                                PixelProcessor.GetPaletteColor(entry, ref blu, ref grn, ref red);
                                // Palette entries are stored as opaque ARGB integers.
                                // GetPaletteColor fills blue, green and red through its ref
                                // arguments.
                                palette.Entries[entry] = Color.FromArgb(0xff, red, grn, blu).ToArgb();
                                entry++;
                            }
                            colorCount++;
                            if (colorCount > 256) { colorCount = 256; }
                            palette.Count = colorCount;
                            // Halftone is the default flag. It is replaced with HasAlpha only when
                            // a transparent entry is set below.
                            palette.flags = PaletteFlags.Halftone;
                            if (useTransparentColor)
                            {
                                int firstIndex = 0;
                                int lastIndex = palette.Count - 1;
                                int index = firstIndex;
                                while (index <= lastIndex)
                                {
                                    // Manhattan distance between an entry and transparentColor.
                                    // For example, white against an entry of (253, 255, 254) gives
                                    // 2 + 0 + 1 = 3, which still matches.
                                    int distance = (int)(Math.Abs((int)(transparentColor.B - Color.FromArgb(palette.Entries[index]).B)) + Math.Abs((int)(transparentColor.G - Color.FromArgb(palette.Entries[index]).G))) + Math.Abs((int)(transparentColor.R - Color.FromArgb(palette.Entries[index]).R));
                                    if (distance <= 3)
                                    {
                                        // Only the first entry within distance 3 is made fully
                                        // transparent; the break leaves any later close entries
                                        // opaque.
                                        palette.Entries[index] = Color.FromArgb(0, (int)transparentColor.R, (int)transparentColor.G, (int)transparentColor.B).ToArgb();
                                        palette.flags = PaletteFlags.HasAlpha;
                                        break;
                                    }
                                    index++;
                                }
                            }
                            // If CreateImage fails, newImageId is left as the call set it and no
                            // cleanup runs here.
                            status = CreateImage(oriWidth, heig, 0, PixelFormat.Format8bppIndexed, default, ref newImageId, false);
                            if (status == TorreZo.TorreZoStatus.OK)
                            {
                                // The palette is set before the pixel copy so that the indexes
                                // written next refer to these colours.
                                SetImagePalette(newImageId, ref palette);
                                rect2.RightRect = oriWidth;
                                rect2.Bottom = heig;
                                bmpData2.Height = heig;
                                bmpData2.Width = oriWidth;
                                bmpData2.PixelFormat = PixelFormat.Format8bppIndexed;
                                // indexedBits is passed as the scan0 of a second lock with the
                                // padded 8-bit stride. The unlock that follows is what leaves the
                                // new image holding these indexes.
                                bmpData2.scan0 = ArrayUtils.GetAddress(indexedBits);
                                bmpData2.stride = oriWidth + paddedWidth;
                                status = LockBits(newImageId, ref rect2, 6, PixelFormat.Format8bppIndexed, ref bmpData2);
                                if (status == TorreZo.TorreZoStatus.OK)
                                {
                                    UnlockBits(newImageId, ref bmpData2);
                                    if (keepMetadata)
                                    {
                                        // Resolution is copied only when both values read from the
                                        // source are positive.
                                        if (vRes > 0f && hRes > 0f)
                                        {
                                            SetResolution(newImageId, hRes, vRes, true);
                                        }
                                        if (tagCount > 0)
                                        {
                                            int firstTag = 0;
                                            int lastTag = tagCount - 1;
                                            int tagIndex = firstTag;
                                            while (tagIndex <= lastTag)
                                            {
                                                // GetMetadataItem is called with a 1-based position
                                                // plus the total count. Each item is re-added to the
                                                // new image with its tag id, type, length and value
                                                // unchanged.
                                                ColorFilter ext = GetMetadataItem(imageId, tagIndex + 1, tagCount);
                                                AddMetadataItem(newImageId, (TorreZo.Tags)ext.TagId, ext.TagType, ext.Length, ext.Value, false);
                                                tagIndex++;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // When the second lock fails, the new image is released and
                                    // newImageId is reset to 0, so callers never get a half-filled
                                    // image.
                                    ReleaseImage(newImageId);
                                    newImageId = 0;
                                }
                            }
                        }
                    }
                }
            }
            // The buffers are dropped on every path. status carries whichever step failed first.
            sourceBits = null;
            indexedBits = null;
            return status;
        }

        /// <summary>
        /// Rotates or flips the image behind imageId, always on a clone that replaces the entry
        /// first. An unknown id gives InvalidParameter. On success the entry's source file is
        /// released unless keepSourceFile is set.
        /// </summary>
        public static TorreZo.TorreZoStatus RotateFlipImage(int imageId, RotateFlipType rotateFlipType, bool keepSourceFile = false)
        {
            PixelFormat pixelFormat = default;
            int cloneId = 0;
            TorreZo.TorreZoStatus status = TorreZo.TorreZoStatus.OK;
            // The source kind is read before the FindEntry check and is only used when the entry
            // exists.
            EntryState tp = GetSourceKind(imageId);
            if (FindEntry(imageId, false) != -1)
            {
                GetPixelFormat(imageId, ref pixelFormat);
                // First clone case: a 1-bit image of one of the listed bitmap kinds, with any
                // rotation other than no change, a plain X flip, or 180 plus X flip. ReplaceImage
                // puts the clone in place of the entry under the same id.
                if ((((tp == EntryState.TemporaryBitmap | tp == EntryState.MaskBitmap) | tp == EntryState.StencilBitmap) | tp == EntryState.MonoBitmap | tp == EntryState.bitmap) && !(rotateFlipType == RotateFlipType.RotateNoneFlipNone | rotateFlipType == RotateFlipType.RotateNoneFlipX | rotateFlipType == RotateFlipType.Rotate180FlipX) && pixelFormat == PixelFormat.Format1bppIndexed)
                {
                    status = CloneImage(imageId, ref cloneId);
                    if (status == TorreZo.TorreZoStatus.OK)
                    {
                        ReplaceImage(imageId, cloneId);
                    }
                }
                // Any other image is turned on a fresh clone too: libgdiplus frees the pixels of an
                // image that has been drawn twice when it is turned in place.
                if (status == TorreZo.TorreZoStatus.OK && cloneId == 0)
                {
                    status = CloneImage(imageId, ref cloneId);
                    if (status == TorreZo.TorreZoStatus.OK)
                    {
                        ReplaceImage(imageId, cloneId);
                    }
                }
                if (status == TorreZo.TorreZoStatus.OK)
                {
                    try
                    {
                        // For 1-bit images, a 180-degree turn is done as two 90-degree turns on
                        // the entry's bitmap rather than one RotateFlip call.
                        if (pixelFormat == PixelFormat.Format1bppIndexed && rotateFlipType == RotateFlipType.Rotate180FlipNone)
                        {
                            GetEntryBitmap(imageId).RotateFlip(RotateFlipType.Rotate90FlipNone);
                            GetEntryBitmap(imageId).RotateFlip(RotateFlipType.Rotate90FlipNone);
                        }
                        else
                        {
                            GetEntryBitmap(imageId).RotateFlip(rotateFlipType);
                        }
                    }
                    catch (System.Exception exception)
                    {
                        ProjectData.SetProjectError(exception);
                        // Any exception from RotateFlip is reported as OutOfMemory. The VB project
                        // error is set and cleared so the Err state is left as it was.
                        status = TorreZo.TorreZoStatus.OutOfMemory;
                        ProjectData.ClearProjectError();
                    }
                }
            }
            else
            {
                status = TorreZo.TorreZoStatus.InvalidParameter;
            }
            // The source file is released only after a successful turn. A failed rotate leaves the
            // entry's source file as it was.
            if (status == TorreZo.TorreZoStatus.OK && !keepSourceFile)
            {
                ReleaseSourceFile(imageId);
            }
            return status;
        }

        /// <summary>
        /// Applies a rotation by angle degrees to the world transform of a graphics handle
        /// (a handle of FrameCacheModule.Drawing.cs: GDI+'s own pointer does not fit the int).
        /// </summary>
        public static TorreZo.TorreZoStatus SetDpi(int graphicsHandle, float angle, int matrixOrder)
        {
            // Draw runs the lambda against the Graphics that GraphicsOf resolves for the int
            // handle and returns its status. matrixOrder is cast straight to MatrixOrder.
            TorreZo.TorreZoStatus status = Draw(() => GraphicsOf(graphicsHandle).RotateTransform(angle, (System.Drawing.Drawing2D.MatrixOrder)matrixOrder));
            return status;
        }

        /// <summary>
        /// ApplyResolution runs before the save so the stored resolution is written into the BMP.
        /// </summary>
        public static TorreZo.TorreZoStatus SaveAsBmp(int imageId, string filePath)
        {
            ApplyResolution(imageId);
            TorreZo.TorreZoStatus status = SaveWithFormat(imageId, filePath, ImageFormat.Bmp);
            return status;
        }

        public static TorreZo.TorreZoStatus SetPropertyItem(int imageId, ref ColorPalettes.PropertyItem item, bool releaseSource)
        {
            // The property item goes straight to the native GDI+ call on the entry's handle, and
            // its return code is cast to the module's status.
            TorreZo.TorreZoStatus status = (TorreZo.TorreZoStatus)GdiPlusNative.GdipSetPropertyItem(GetEntryHandle(imageId), ref item);
            // The source file is released only when the native call succeeded and releaseSource is
            // true.
            if (status == TorreZo.TorreZoStatus.OK & releaseSource)
            {
                ReleaseSourceFile(imageId);
            }
            return status;
        }

        /// <summary>
        /// Encodes the entry's bitmap to filePath with the encoder found for mimeType and the given
        /// parameters. A missing entry gives InvalidParameter, and any exception from Save becomes
        /// GenericError.
        /// </summary>
        public static TorreZo.TorreZoStatus SaveWithEncoder(int imageId, string filePath, string mimeType, ref EncoderParameters parameters)
        {
            int index = FindEntry(imageId, true);
            TorreZo.TorreZoStatus status;
            if (index != -1)
            {
                status = TorreZo.TorreZoStatus.OK;
                try
                {
                    entries[index].Bitmap.Save(filePath, GetImageEncoder(mimeType), parameters);
                }
                catch (System.Exception exception)
                {
                    ProjectData.SetProjectError(exception);
                    status = TorreZo.TorreZoStatus.GenericError;
                    ProjectData.ClearProjectError();
                }
            }
            else
            {
                status = TorreZo.TorreZoStatus.InvalidParameter;
            }
            return status;
        }

        /// <summary>
        /// Same as SaveWithEncoder, but the bitmap is saved with a plain ImageFormat and no encoder
        /// parameters.
        /// </summary>
        public static TorreZo.TorreZoStatus SaveWithFormat(int imageId, string filePath, ImageFormat format)
        {
            TorreZo.TorreZoStatus status = TorreZo.TorreZoStatus.OK;
            int index = FindEntry(imageId, true);
            if (index != -1)
            {
                try
                {
                    entries[index].Bitmap.Save(filePath, format);
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    status = TorreZo.TorreZoStatus.GenericError;
                    ProjectData.ClearProjectError();
                }
            }
            else
            {
                status = TorreZo.TorreZoStatus.InvalidParameter;
            }
            return status;
        }

        /// <summary>
        /// Encodes the image in memory and returns its bytes in data, with the byte count in
        /// length. Callers such as GetDocumentString rely on data holding exactly length bytes.
        /// </summary>
        public static TorreZo.TorreZoStatus GetDocumentBytes(int imageId, ref int length, ref byte[] data, TorreZo.DocumentFormat format, int quality = 0)
        {
            bool ok = true;
            TorreZo.TorreZoStatus status = default;
            // An 8-bit grayscale-palette image saved as JPEG goes through a temporary file so that
            // SaveAsJpeg can pick its FreeImage path. Every other case skips straight to the
            // stream path below.
            if (format == TorreZo.DocumentFormat.DocumentFormatJPEG && GetBitDepth(imageId) == 8 && IsGrayscalePalette(imageId))
            {
                string tempFile = ArrayUtils.GetTempFilePath();
                if (SaveAsJpeg(imageId, tempFile, quality, false, false) == TorreZo.TorreZoStatus.OK)
                {
                    FileInfo fileInfo = new FileInfo(tempFile);
                    Stream stream = fileInfo.OpenRead();
                    long fileLength = stream.Length;
                    if (fileLength > 0L)
                    {
                        // The array size works out to fileLength bytes. For a 5000-byte file,
                        // index bound 4999 gives 5000 elements.
                        data = new byte[(int)fileLength - 1 + 1];
                        stream.Read(data, 0, (int)fileLength);
                        stream.Close();
                        length = (int)fileLength;
                        // Clearing ok marks the bytes as done so the stream path is skipped. If
                        // the temp file is empty or SaveAsJpeg fails, ok stays true and the image
                        // is encoded again through SaveToStream.
                        ok = false;
                        status = TorreZo.TorreZoStatus.OK;
                    }
                    // The temp file is deleted whether or not bytes were read, but only after
                    // SaveAsJpeg reported OK.
                    FileSystem.Kill(tempFile);
                }
            }
            if (ok)
            {
                Stream stream = null;
                status = SaveToStream(imageId, ref stream, format, quality, false);
                if (status == TorreZo.TorreZoStatus.OK)
                {
                    // SaveToStream leaves the stream's position at the end after writing, so it is
                    // rewound before reading.
                    stream.Seek(0L, SeekOrigin.Begin);
                    int streamLength = (int)stream.Length;
                    if (streamLength > 0)
                    {
                        data = new byte[streamLength - 1 + 1];
                        stream.Read(data, 0, streamLength);
                        length = streamLength;
                    }
                    else
                    {
                        // An empty encoded stream is treated as a failure, and data and length are
                        // left unchanged.
                        status = TorreZo.TorreZoStatus.GenericError;
                    }
                    stream.Dispose();
                }
            }
            return status;
        }

        /// <summary>
        /// ApplyResolution runs first, then the image is saved with the GIF ImageFormat. reserved
        /// is not read.
        /// </summary>
        public static TorreZo.TorreZoStatus SaveAsGif(int imageId, string filePath, bool reserved = false)
        {
            ApplyResolution(imageId);
            TorreZo.TorreZoStatus status = SaveWithFormat(imageId, filePath, ImageFormat.Gif);
            return status;
        }

        /// <summary>
        /// Writes a JPEG 2000 codestream through FreeImage. Only 8-bit indexed, 24-bit RGB and the
        /// three 32-bit formats are accepted; any other gives UnsupportedPixelFormat. Without
        /// FreeImage the result is GdimgplugDllRequired, and an unknown id returns the default
        /// status.
        /// </summary>
        public static TorreZo.TorreZoStatus SaveAsJ2k(int imageId, string filePath, int quality)
        {
            TorreZo.TorreZoStatus torreZoStatus = default;
            if (FreeImageApi.IsAvailable())
            {
                if (FindEntry(imageId, false) != -1)
                {
                    PixelFormat pixelFormat = GetPixelFormat(imageId);
                    if (pixelFormat == PixelFormat.Format8bppIndexed || pixelFormat == PixelFormat.Format24bppRgb || pixelFormat == PixelFormat.Format32bppArgb || pixelFormat == PixelFormat.Format32bppRgb || pixelFormat == PixelFormat.Format32bppPArgb)
                    {
                        if (torreZoStatus == TorreZo.TorreZoStatus.OK)
                        {
                            ApplyResolution(imageId);
                            IntPtr dib = IntPtr.Zero;
                            // CreateBitmap builds a FreeImage bitmap from the entry. It is
                            // unloaded right after the save attempt, whether Save succeeded or
                            // not.
                            torreZoStatus = CreateBitmap(ref dib, imageId);
                            if (torreZoStatus == TorreZo.TorreZoStatus.OK)
                            {
                                // FreeImageApi.Save returns a bool, which is turned into OK or
                                // GenericError. quality is passed through as the save flags.
                                torreZoStatus = (TorreZo.TorreZoStatus)Conversions.ToInteger(Interaction.IIf(FreeImageApi.Save(FreeImageApi.FREE_IMAGE_FORMAT.FIF_J2K, dib, filePath, quality), TorreZo.TorreZoStatus.OK, TorreZo.TorreZoStatus.GenericError));
                                FreeImageApi.Unload(dib);
                            }
                        }
                        else
                        {
                            torreZoStatus = TorreZo.TorreZoStatus.InvalidParameter;
                        }
                    }
                    else
                    {
                        torreZoStatus = TorreZo.TorreZoStatus.UnsupportedPixelFormat;
                    }
                }
            }
            else
            {
                torreZoStatus = TorreZo.TorreZoStatus.GdimgplugDllRequired;
            }
            return torreZoStatus;
        }

        /// <summary>
        /// Writes an OpenEXR file. The entry is first turned into a FreeImage bitmap and then into
        /// a floating-point RGB bitmap, because the EXR save is given only the converted one. There
        /// is no pixel-format check before the conversion.
        /// </summary>
        public static TorreZo.TorreZoStatus SaveAsExr(int imageId, string filePath, TorreZo.ExrCompression compression)
        {
            TorreZo.TorreZoStatus torreZoStatus = default;
            if (FreeImageApi.IsAvailable())
            {
                if (FindEntry(imageId, false) != -1)
                {
                    if (torreZoStatus == TorreZo.TorreZoStatus.OK)
                    {
                        ApplyResolution(imageId);
                        IntPtr dib = IntPtr.Zero;
                        torreZoStatus = CreateBitmap(ref dib, imageId);
                        if (torreZoStatus == TorreZo.TorreZoStatus.OK)
                        {
                            // The source bitmap is unloaded as soon as the float copy exists. A
                            // null result from ConvertToRgbf is reported as OutOfMemory.
                            IntPtr floatBitmap = FreeImageApi.ConvertToRgbf(dib);
                            FreeImageApi.Unload(dib);
                            if (floatBitmap != default(IntPtr))
                            {
                                // The compression enum value is passed as FreeImage's save flags.
                                torreZoStatus = (TorreZo.TorreZoStatus)Conversions.ToInteger(Interaction.IIf(FreeImageApi.Save(FreeImageApi.FREE_IMAGE_FORMAT.FIF_EXR, floatBitmap, filePath, (int)compression), TorreZo.TorreZoStatus.OK, TorreZo.TorreZoStatus.GenericError));
                                FreeImageApi.Unload(floatBitmap);
                            }
                            else
                            {
                                torreZoStatus = TorreZo.TorreZoStatus.OutOfMemory;
                            }
                        }
                    }
                    else
                    {
                        torreZoStatus = TorreZo.TorreZoStatus.InvalidParameter;
                    }
                }
            }
            else
            {
                torreZoStatus = TorreZo.TorreZoStatus.GdimgplugDllRequired;
            }
            return torreZoStatus;
        }

        /// <summary>
        /// Writes an icon file through FreeImage with no pixel-format check here. The pixel format
        /// is read but its result is not used.
        /// </summary>
        public static TorreZo.TorreZoStatus SaveAsIco(int imageId, string filePath)
        {
            TorreZo.TorreZoStatus torreZoStatus = default;
            if (FreeImageApi.IsAvailable())
            {
                if (FindEntry(imageId, false) != -1)
                {
                    GetPixelFormat(imageId);
                    if (torreZoStatus == TorreZo.TorreZoStatus.OK)
                    {
                        ApplyResolution(imageId);
                        IntPtr dib = IntPtr.Zero;
                        torreZoStatus = CreateBitmap(ref dib, imageId);
                        if (torreZoStatus == TorreZo.TorreZoStatus.OK)
                        {
                            torreZoStatus = (TorreZo.TorreZoStatus)Conversions.ToInteger(Interaction.IIf(FreeImageApi.Save(FreeImageApi.FREE_IMAGE_FORMAT.FIF_ICO, dib, filePath, 0), 0, TorreZo.TorreZoStatus.GenericError));
                            FreeImageApi.Unload(dib);
                        }
                    }
                    else
                    {
                        torreZoStatus = TorreZo.TorreZoStatus.InvalidParameter;
                    }
                }
            }
            else
            {
                torreZoStatus = TorreZo.TorreZoStatus.GdimgplugDllRequired;
            }
            return torreZoStatus;
        }

        /// <summary>
        /// Writes a PBM file through FreeImage. Only 1-bit and 8-bit indexed, 24-bit RGB and 32-bit
        /// RGB sources are accepted; any other gives UnsupportedPixelFormat.
        /// </summary>
        public static TorreZo.TorreZoStatus SaveAsPbm(int imageId, string filePath)
        {
            TorreZo.TorreZoStatus torreZoStatus = default;
            if (FreeImageApi.IsAvailable())
            {
                if (FindEntry(imageId, false) != -1)
                {
                    PixelFormat pixelFormat = GetPixelFormat(imageId);
                    if (pixelFormat == PixelFormat.Format8bppIndexed || pixelFormat == PixelFormat.Format24bppRgb || pixelFormat == PixelFormat.Format1bppIndexed || pixelFormat == PixelFormat.Format32bppRgb)
                    {
                        if (torreZoStatus == TorreZo.TorreZoStatus.OK)
                        {
                            ApplyResolution(imageId);
                            IntPtr dib = IntPtr.Zero;
                            torreZoStatus = CreateBitmap(ref dib, imageId);
                            if (torreZoStatus == TorreZo.TorreZoStatus.OK)
                            {
                                torreZoStatus = (TorreZo.TorreZoStatus)Conversions.ToInteger(Interaction.IIf(FreeImageApi.Save(FreeImageApi.FREE_IMAGE_FORMAT.FIF_PBM, dib, filePath, 0), 0, TorreZo.TorreZoStatus.GenericError));
                                FreeImageApi.Unload(dib);
                            }
                        }
                        else
                        {
                            torreZoStatus = TorreZo.TorreZoStatus.InvalidParameter;
                        }
                    }
                    else
                    {
                        torreZoStatus = TorreZo.TorreZoStatus.UnsupportedPixelFormat;
                    }
                }
            }
            else
            {
                torreZoStatus = TorreZo.TorreZoStatus.GdimgplugDllRequired;
            }
            return torreZoStatus;
        }

        /// <summary>
        /// Writes a JBIG file through FreeImage, accepting only 1-bit indexed images.
        /// </summary>
        public static TorreZo.TorreZoStatus SaveAsJbig(int imageId, string filePath)
        {
            TorreZo.TorreZoStatus torreZoStatus = default;
            if (FreeImageApi.IsAvailable())
            {
                if (FindEntry(imageId, false) != -1)
                {
                    PixelFormat pixelFormat = GetPixelFormat(imageId);
                    if (pixelFormat == PixelFormat.Format1bppIndexed)
                    {
                        if (torreZoStatus == TorreZo.TorreZoStatus.OK)
                        {
                            ApplyResolution(imageId);
                            IntPtr dib = IntPtr.Zero;
                            torreZoStatus = CreateBitmap(ref dib, imageId);
                            if (torreZoStatus == TorreZo.TorreZoStatus.OK)
                            {
                                torreZoStatus = (TorreZo.TorreZoStatus)Conversions.ToInteger(Interaction.IIf(FreeImageApi.Save(FreeImageApi.FREE_IMAGE_FORMAT.FIF_JBIG, dib, filePath, 0), 0, TorreZo.TorreZoStatus.GenericError));
                                FreeImageApi.Unload(dib);
                            }
                        }
                        else
                        {
                            torreZoStatus = TorreZo.TorreZoStatus.InvalidParameter;
                        }
                    }
                    else
                    {
                        torreZoStatus = TorreZo.TorreZoStatus.UnsupportedPixelFormat;
                    }
                }
            }
            else
            {
                torreZoStatus = TorreZo.TorreZoStatus.GdimgplugDllRequired;
            }
            return torreZoStatus;
        }

        /// <summary>
        /// Writes a JP2 file through FreeImage. It accepts the same five pixel formats as SaveAsJ2k
        /// and passes quality as the save flags.
        /// </summary>
        public static TorreZo.TorreZoStatus SaveAsJp2(int imageId, string filePath, int quality)
        {
            TorreZo.TorreZoStatus torreZoStatus = default;
            if (FreeImageApi.IsAvailable())
            {
                if (FindEntry(imageId, false) != -1)
                {
                    PixelFormat pixelFormat = GetPixelFormat(imageId);
                    if (pixelFormat == PixelFormat.Format8bppIndexed || pixelFormat == PixelFormat.Format24bppRgb || pixelFormat == PixelFormat.Format32bppArgb || pixelFormat == PixelFormat.Format32bppRgb || pixelFormat == PixelFormat.Format32bppPArgb)
                    {
                        if (torreZoStatus == TorreZo.TorreZoStatus.OK)
                        {
                            ApplyResolution(imageId);
                            IntPtr dib = IntPtr.Zero;
                            torreZoStatus = CreateBitmap(ref dib, imageId);
                            if (torreZoStatus == TorreZo.TorreZoStatus.OK)
                            {
                                torreZoStatus = (TorreZo.TorreZoStatus)Conversions.ToInteger(Interaction.IIf(FreeImageApi.Save(FreeImageApi.FREE_IMAGE_FORMAT.FIF_JP2, dib, filePath, quality), 0, TorreZo.TorreZoStatus.GenericError));
                                FreeImageApi.Unload(dib);
                            }
                        }
                        else
                        {
                            torreZoStatus = TorreZo.TorreZoStatus.InvalidParameter;
                        }
                    }
                    else
                    {
                        torreZoStatus = TorreZo.TorreZoStatus.UnsupportedPixelFormat;
                    }
                }
            }
            else
            {
                torreZoStatus = TorreZo.TorreZoStatus.GdimgplugDllRequired;
            }
            return torreZoStatus;
        }

        /// <summary>
        /// Writes a TGA file through FreeImage for any format of 8 to 32 bits per pixel, both ends
        /// included. A 1-bit or 4-bit image, for example, gives UnsupportedPixelFormat.
        /// </summary>
        public static TorreZo.TorreZoStatus SaveAsTarga(int imageId, string filePath)
        {
            TorreZo.TorreZoStatus torreZoStatus = default;
            if (FreeImageApi.IsAvailable())
            {
                if (FindEntry(imageId, false) != -1)
                {
                    PixelFormat pixelFormat = GetPixelFormat(imageId);
                    if (GetBitsPerPixel(pixelFormat) >= 8 & GetBitsPerPixel(pixelFormat) <= 32)
                    {
                        ApplyResolution(imageId);
                        IntPtr dib = IntPtr.Zero;
                        torreZoStatus = CreateBitmap(ref dib, imageId);
                        if (torreZoStatus == TorreZo.TorreZoStatus.OK)
                        {
                            torreZoStatus = (TorreZo.TorreZoStatus)Conversions.ToInteger(Interaction.IIf(FreeImageApi.Save(FreeImageApi.FREE_IMAGE_FORMAT.FIF_TARGA, dib, filePath, 0), 0, TorreZo.TorreZoStatus.GenericError));
                            FreeImageApi.Unload(dib);
                        }
                    }
                    else
                    {
                        torreZoStatus = TorreZo.TorreZoStatus.UnsupportedPixelFormat;
                    }
                }
            }
            else
            {
                torreZoStatus = TorreZo.TorreZoStatus.GdimgplugDllRequired;
            }
            return torreZoStatus;
        }

        /// <summary>
        /// Writes a TIFF through FreeImage for 8-bit or 24-bit images only.
        /// </summary>
        public static TorreZo.TorreZoStatus SaveAsTiffFreeImage(int imageId, string filePath, int quality = 75)
        {
            TorreZo.TorreZoStatus torreZoStatus = default;
            if (FreeImageApi.IsAvailable())
            {
                if (FindEntry(imageId, false) != -1)
                {
                    // quality is clamped to 0 to 100 and handed to FreeImage through
                    // SetJpegQuality, not through the save flags. A value of 150 becomes 100, and
                    // -5 becomes 0.
                    if (quality < 0)
                    {
                        quality = 0;
                    }
                    if (quality > 100)
                    {
                        quality = 100;
                    }
                    // The quality is set before the format check, so it stays set even when the
                    // format is then refused.
                    FreeImageApi.SetJpegQuality(quality);
                    PixelFormat pixelFormat = GetPixelFormat(imageId);
                    if (GetBitsPerPixel(pixelFormat) == 8 | GetBitsPerPixel(pixelFormat) == 24)
                    {
                        ApplyResolution(imageId);
                        IntPtr dib = IntPtr.Zero;
                        torreZoStatus = CreateBitmap(ref dib, imageId);
                        if (torreZoStatus == TorreZo.TorreZoStatus.OK)
                        {
                            // The fixed flag value, not quality, is what goes to Save here.
                            torreZoStatus = (TorreZo.TorreZoStatus)Conversions.ToInteger(Interaction.IIf(FreeImageApi.Save(FreeImageApi.FREE_IMAGE_FORMAT.FIF_TIFF, dib, filePath, -32768), 0, TorreZo.TorreZoStatus.GenericError));
                            FreeImageApi.Unload(dib);
                        }
                    }
                    else
                    {
                        torreZoStatus = TorreZo.TorreZoStatus.UnsupportedPixelFormat;
                    }
                }
            }
            else
            {
                torreZoStatus = TorreZo.TorreZoStatus.GdimgplugDllRequired;
            }
            return torreZoStatus;
        }

        /// <summary>
        /// Writes a WBMP file through FreeImage, accepting only 1-bit images. A failed CreateBitmap
        /// is reported as InvalidParameter.
        /// </summary>
        public static TorreZo.TorreZoStatus SaveAsWbmp(int imageId, string filePath)
        {
            TorreZo.TorreZoStatus torreZoStatus = default;
            if (FreeImageApi.IsAvailable())
            {
                if (FindEntry(imageId, false) != -1)
                {
                    PixelFormat pixelFormat = GetPixelFormat(imageId);
                    if (GetBitsPerPixel(pixelFormat) == 1)
                    {
                        ApplyResolution(imageId);
                        IntPtr dib = IntPtr.Zero;
                        torreZoStatus = CreateBitmap(ref dib, imageId);
                        if (torreZoStatus == TorreZo.TorreZoStatus.OK)
                        {
                            torreZoStatus = (TorreZo.TorreZoStatus)Conversions.ToInteger(Interaction.IIf(FreeImageApi.Save(FreeImageApi.FREE_IMAGE_FORMAT.FIF_WBMP, dib, filePath, 0), 0, TorreZo.TorreZoStatus.GenericError));
                            FreeImageApi.Unload(dib);
                        }
                        else
                        {
                            torreZoStatus = TorreZo.TorreZoStatus.InvalidParameter;
                        }
                    }
                    else
                    {
                        torreZoStatus = TorreZo.TorreZoStatus.UnsupportedPixelFormat;
                    }
                }
            }
            else
            {
                torreZoStatus = TorreZo.TorreZoStatus.GdimgplugDllRequired;
            }
            return torreZoStatus;
        }

        /// <summary>
        /// Writes an XPM file through FreeImage for 8-bit or 24-bit images. A failed CreateBitmap
        /// gives InvalidParameter.
        /// </summary>
        public static TorreZo.TorreZoStatus SaveAsXpm(int imageId, string filePath)
        {
            TorreZo.TorreZoStatus torreZoStatus = default;
            if (FreeImageApi.IsAvailable())
            {
                if (FindEntry(imageId, false) != -1)
                {
                    PixelFormat pixelFormat = GetPixelFormat(imageId);
                    if (GetBitsPerPixel(pixelFormat) == 8 | GetBitsPerPixel(pixelFormat) == 24)
                    {
                        ApplyResolution(imageId);
                        IntPtr dib = IntPtr.Zero;
                        torreZoStatus = CreateBitmap(ref dib, imageId);
                        if (torreZoStatus == TorreZo.TorreZoStatus.OK)
                        {
                            torreZoStatus = (TorreZo.TorreZoStatus)Conversions.ToInteger(Interaction.IIf(FreeImageApi.Save(FreeImageApi.FREE_IMAGE_FORMAT.FIF_XPM, dib, filePath, 0), 0, TorreZo.TorreZoStatus.GenericError));
                            FreeImageApi.Unload(dib);
                        }
                        else
                        {
                            torreZoStatus = TorreZo.TorreZoStatus.InvalidParameter;
                        }
                    }
                    else
                    {
                        torreZoStatus = TorreZo.TorreZoStatus.UnsupportedPixelFormat;
                    }
                }
            }
            else
            {
                torreZoStatus = TorreZo.TorreZoStatus.GdimgplugDllRequired;
            }
            return torreZoStatus;
        }

        /// <summary>
        /// Saves a JPEG, through FreeImage for 8-bit grayscale-palette images when it is available
        /// and forceGdiPlus is false, and through the System.Drawing JPEG encoder otherwise.
        /// reserved is not read.
        /// </summary>
        public static TorreZo.TorreZoStatus SaveAsJpeg(int imageId, string filePath, int quality, bool reserved, bool forceGdiPlus)
        {
            bool ok = true;
            TorreZo.TorreZoStatus status = default;
            if (!forceGdiPlus && GetBitDepth(imageId) == 8 && FreeImageApi.IsAvailable() && IsGrayscalePalette(imageId))
            {
                ApplyResolution(imageId);
                IntPtr dib = IntPtr.Zero;
                if (CreateBitmap(ref dib, imageId) == TorreZo.TorreZoStatus.OK)
                {
                    // ok is cleared only when FreeImage actually wrote the file. A failed
                    // CreateBitmap or Save falls back to the encoder path below.
                    if (FreeImageApi.Save(FreeImageApi.FREE_IMAGE_FORMAT.FIF_JPEG, dib, filePath, quality))
                    {
                        status = TorreZo.TorreZoStatus.OK;
                        ok = false;
                    }
                    FreeImageApi.Unload(dib);
                }
            }
            if (ok)
            {
                // A quality of 0 or more is sent as the JPEG Quality parameter. A negative value,
                // such as -1, saves with the default JPEG ImageFormat and no parameters.
                if (quality >= 0)
                {
                    EncoderParameter encoderParameter = new EncoderParameter(Encoder.Quality, (long)quality);
                    EncoderParameters encoderParameters = new EncoderParameters(1);
                    encoderParameters.Param[0] = encoderParameter;
                    status = SaveWithEncoder(imageId, filePath, "image/jpeg", ref encoderParameters);
                }
                else
                {
                    status = SaveWithFormat(imageId, filePath, ImageFormat.Jpeg);
                }
            }
            return status;
        }

        /// <summary>The FreeImage multi-page TIFF that a MultiFrame save opened for an image id, and its save flags.</summary>
        private static readonly Dictionary<int, KeyValuePair<IntPtr, int>> multiPageFiles = new Dictionary<int, KeyValuePair<IntPtr, int>>();

        /// <summary>
        /// Adds frameId as a new page of the multi-page file that imageId is being saved to, through
        /// FreeImage (libgdiplus has no SaveAdd). The file must already have been opened by a
        /// MultiFrame save.
        /// </summary>
        public static TorreZo.TorreZoStatus AppendFrame(int imageId, int frameId)
        {
            TorreZo.TorreZoStatus status = TorreZo.TorreZoStatus.OK;
            int index = FindEntry(imageId, false);
            int frameIndex = FindEntry(frameId, false);
            // All three checks must pass: both images must be known, and imageId must have an open
            // multi-page file from SaveAsTiffWithCompression. Otherwise the result is
            // InvalidParameter and nothing is written.
            if (index != -1 && frameIndex != -1 && multiPageFiles.ContainsKey(imageId))
            {
                IntPtr dib = IntPtr.Zero;
                status = CreateBitmap(ref dib, frameId);
                if (status == TorreZo.TorreZoStatus.OK)
                {
                    // The frame is converted to a FreeImage bitmap, appended as the next page of
                    // the open file, and then unloaded. The result of AppendPage is not checked.
                    FreeImageApi.AppendPage(multiPageFiles[imageId].Key, dib);
                    FreeImageApi.Unload(dib);
                }
            }
            else
            {
                status = TorreZo.TorreZoStatus.InvalidParameter;
            }
            return status;
        }

        /// <summary>
        /// Closes a multi-page save: FreeImage writes the file with every page. Call it once after
        /// the last AppendFrame.
        /// </summary>
        public static TorreZo.TorreZoStatus FlushMultiPage(int imageId)
        {
            TorreZo.TorreZoStatus status = TorreZo.TorreZoStatus.OK;
            int index = FindEntry(imageId, false);
            if (index != -1 && multiPageFiles.ContainsKey(imageId))
            {
                // The stored save flags from the MultiFrame save are passed to CloseMultiBitmap
                // along with the handle.
                if (!FreeImageApi.CloseMultiBitmap(multiPageFiles[imageId].Key, multiPageFiles[imageId].Value))
                {
                    status = TorreZo.TorreZoStatus.GenericError;
                }
                // The entry is removed even when closing fails. A second FlushMultiPage for the
                // same id therefore returns InvalidParameter.
                multiPageFiles.Remove(imageId);
            }
            else
            {
                status = TorreZo.TorreZoStatus.InvalidParameter;
            }
            return status;
        }

        /// <summary>
        /// Saves one TIFF page with the MultiFrame save flag and the given compression code. When
        /// FreeImage is available, the file is then opened for later AppendFrame and FlushMultiPage
        /// calls.
        /// </summary>
        public static TorreZo.TorreZoStatus SaveAsTiffWithCompression(int imageId, string filePath, int compression)
        {
            EncoderParameters encoderParameters = new EncoderParameters(2);
            TorreZo.TorreZoStatus status = TorreZo.TorreZoStatus.OK;
            int index = FindEntry(imageId, false);
            int bitCount = 0;
            if (index != -1)
            {
                // Compression codes 3, 4 and 5 are kept only for 1-bit images; any deeper image
                // gets code 2 instead. For example, a 24-bit image saved with code 4 is written
                // with code 2.
                if (compression == 5 || compression == 4 || compression == 3)
                {
                    GetBitCount(imageId, ref bitCount);
                    if (bitCount > 1)
                    {
                        compression = 2;
                    }
                }
                ApplyResolution(imageId);
                // SaveFlag 18 is EncoderValue.MultiFrame. libgdiplus writes this one page; the file is
                // then opened through FreeImage for later AppendFrame calls.
                encoderParameters.Param[0] = new EncoderParameter(Encoder.SaveFlag, 18L);
                // The compression code, possibly remapped above, goes to the TIFF encoder as a
                // long.
                encoderParameters.Param[1] = new EncoderParameter(Encoder.Compression, (long)compression);
                status = SaveWithEncoder(imageId, filePath, "image/tiff", ref encoderParameters);
                // The multi-page handle is stored only after libgdiplus has written the first
                // page. A second call for the same id overwrites the stored handle and flags.
                if (status == TorreZo.TorreZoStatus.OK && FreeImageApi.IsAvailable())
                {
                    // The flags stored beside the handle come from TiffSaveFlags for the same
                    // compression code, so the pages FreeImage adds use matching compression.
                    multiPageFiles[imageId] = new KeyValuePair<IntPtr, int>(FreeImageApi.OpenMultiBitmap(FreeImageApi.FREE_IMAGE_FORMAT.FIF_TIFF, filePath, 0, 0, 1, 0), TiffSaveFlags((TorreZo.TiffCompression)compression));
                }
            }
            else
            {
                status = TorreZo.TorreZoStatus.InvalidParameter;
            }
            return status;
        }

        /// <summary>
        /// ApplyResolution runs first, then the image is saved as PNG with no encoder parameters.
        /// </summary>
        public static TorreZo.TorreZoStatus SaveAsPng(int imageId, string filePath, bool reserved = false)
        {
            ApplyResolution(imageId);
            TorreZo.TorreZoStatus status = SaveWithFormat(imageId, filePath, ImageFormat.Png);
            return status;
        }

        /// <summary>
        /// Encodes the entry into a new MemoryStream that replaces whatever stream the caller
        /// passed in. The stream's position is left at the end of the data. A missing entry gives
        /// InvalidParameter, and exceptions from Save are not caught here.
        /// </summary>
        public static TorreZo.TorreZoStatus SaveToStream(int imageId, ref Stream stream, TorreZo.DocumentFormat format, int encoderValue = 0, bool reserved = false)
        {
            TorreZo.TorreZoStatus status = default;
            EncoderParameters encoderParameters = new EncoderParameters();
            bool flag = false;
            int index = FindEntry(imageId, true);
            if (index != -1)
            {
                // An encoderValue of 0 means no parameters: the bitmap is saved with the plain
                // ImageFormat for the format.
                if (encoderValue != 0)
                {
                    // The switch is on the offset from DocumentFormatJPEG. Case 0 is JPEG itself,
                    // and case 3 is the format three places after it in the enum.
                    switch (format - TorreZo.DocumentFormat.DocumentFormatJPEG)
                    {
                        case 0:
                            // A JPEG quality outside 0 to 100 falls back to 75. For example, 150
                            // becomes 75.
                            if (encoderValue < 0 || encoderValue > 100)
                            {
                                encoderValue = 75;
                            }
                            encoderParameters = new EncoderParameters(1);
                            encoderParameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)encoderValue);
                            flag = true;
                            break;
                        case 3:
                            // For the case-3 format, a compression value outside 2 to 6 falls back
                            // to 2. For example, 9 becomes 2.
                            if (encoderValue < 2 || encoderValue > 6)
                            {
                                encoderValue = 2;
                            }
                            encoderParameters = new EncoderParameters(1);
                            encoderParameters.Param[0] = new EncoderParameter(Encoder.Compression, (long)encoderValue);
                            flag = true;
                            break;
                    }
                }
                stream = new MemoryStream();
                // The encoder path is taken only when a parameter was built. Any other format with
                // a non-zero encoderValue still uses the plain ImageFormat save.
                if (flag)
                {
                    entries[index].Bitmap.Save(stream, GetImageEncoder(GetMimeType(format)), encoderParameters);
                }
                else
                {
                    entries[index].Bitmap.Save(stream, GetImageFormat(format));
                }
            }
            else
            {
                status = TorreZo.TorreZoStatus.InvalidParameter;
            }
            return status;
        }

        /// <summary>
        /// Returns the encoded bytes as text, one character per byte (the form CreateImageFromString reads back).
        /// </summary>
        public static TorreZo.TorreZoStatus GetDocumentString(int imageId, ref string text, TorreZo.DocumentFormat format, int encoderValue = 0)
        {
            byte[] array = new byte[1];
            int length = 0;
            // encoderValue is passed on as GetDocumentBytes' quality, and from there to
            // SaveToStream for the stream path.
            TorreZo.TorreZoStatus result = GetDocumentBytes(imageId, ref length, ref array, format, encoderValue);
            if (result == TorreZo.TorreZoStatus.OK)
            {
                // Each byte becomes the char with the same value, from 0 to 255, so the string
                // length equals the byte count. For example, bytes 0xFF and 0xD8 become the chars
                // U+00FF and U+00D8. On failure, text is left unchanged.
                text = new string(Array.ConvertAll(array, b => (char)b));
            }
            array = null;
            return result;
        }

        /// <summary>
        /// Saves a single-page TIFF with one Compression parameter. Unlike
        /// SaveAsTiffWithCompression, it sets no MultiFrame flag and opens no FreeImage handle, so
        /// AppendFrame will not accept this id afterwards.
        /// </summary>
        public static TorreZo.TorreZoStatus SaveAsTiffCompressionType(int imageId, string filePath, TorreZo.TiffCompression compression, bool reserved = false)
        {
            EncoderParameters encoderParameters = new EncoderParameters(1);
            TorreZo.TorreZoStatus status = TorreZo.TorreZoStatus.OK;
            int index = FindEntry(imageId, false);
            int bitCount = 0;
            if (index != -1)
            {
                // NONE, CCITT4 and CCITT3 are kept only for 1-bit images; any deeper image is
                // saved with LZW.
                if (compression == TorreZo.TiffCompression.TiffCompressionNONE || compression == TorreZo.TiffCompression.TiffCompressionCCITT4 || compression == TorreZo.TiffCompression.TiffCompressionCCITT3)
                {
                    GetBitCount(imageId, ref bitCount);
                    if (bitCount > 1)
                    {
                        compression = TorreZo.TiffCompression.TiffCompressionLZW;
                    }
                }
                ApplyResolution(imageId);
                encoderParameters.Param[0] = new EncoderParameter(Encoder.Compression, (long)((int)compression));
                status = SaveWithEncoder(imageId, filePath, "image/tiff", ref encoderParameters);
            }
            else
            {
                status = TorreZo.TorreZoStatus.InvalidParameter;
            }
            return status;
        }

        /// <summary>
        /// Sets the interpolation mode of a graphics handle (a handle of FrameCacheModule.Drawing.cs).
        /// </summary>
        public static TorreZo.TorreZoStatus ApplyPluginOperation(int graphicsHandle, int mode)
        {
            // Draw runs the assignment on the Graphics resolved from the handle and returns its
            // status. mode is cast straight to InterpolationMode without a check in this method.
            TorreZo.TorreZoStatus status = Draw(() => GraphicsOf(graphicsHandle).InterpolationMode = (System.Drawing.Drawing2D.InterpolationMode)mode);
            return status;
        }
    }
}
