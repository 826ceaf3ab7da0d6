using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using TorreZo;

namespace App.Rendering
{
    /// <summary>
    /// The image-id operations of the viewer and the imaging class: ids made from memory, streams,
    /// handles, the clipboard and metafiles, copies and thumbnails, pixels, frame sets and metadata.
    /// </summary>
    internal sealed partial class FrameCacheModule
    {
        /// <summary>Decodes a picture held in a byte array into a new id.</summary>
        public static TorreZoStatus CreateImageFromByteArray(ref int imageId, ref byte[] data, bool useIcm, bool tiffReadOnly, bool gifReadOnly)
        {
            return LoadImage(ref imageId, new MemoryStream(data, false), "", useIcm, tiffReadOnly, gifReadOnly);
        }

        /// <summary>Decodes a picture held in a string, one character a byte (the form GetDocumentString gives).</summary>
        public static TorreZoStatus CreateImageFromString(ref int imageId, ref string data, bool useIcm, bool tiffReadOnly, bool gifReadOnly)
        {
            byte[] bytes = Array.ConvertAll(data.ToCharArray(), c => (byte)c);
            return CreateImageFromByteArray(ref imageId, ref bytes, useIcm, tiffReadOnly, gifReadOnly);
        }

        /// <summary>Decodes a picture read from a stream into a new id.</summary>
        public static TorreZoStatus CreateImageFromStream(ref int imageId, Stream stream, bool useIcm, bool tiffReadOnly, bool gifReadOnly)
        {
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            copy.Position = 0;
            TorreZoStatus status = LoadImage(ref imageId, copy, "", useIcm, tiffReadOnly, gifReadOnly);
            AddJpegExif(status, imageId, "", copy);
            return status;
        }

        /// <summary>A new id holding a copy of a GDI+ image given by its handle.</summary>
        public static TorreZoStatus CreateImageFromGdiplusImage(ref int imageId, IntPtr gdiplusImage)
        {
            IntPtr clone = IntPtr.Zero;
            TorreZoStatus status = (TorreZoStatus)GdiPlusNative.GdipCloneImage(gdiplusImage, ref clone);
            if (status == TorreZoStatus.OK)
            {
                MethodInfo fromNative = typeof(Bitmap).GetMethod("FromGDIplus", BindingFlags.NonPublic | BindingFlags.Static);
                Bitmap bitmap = fromNative != null
                    ? (Bitmap)fromNative.Invoke(null, new object[] { clone })
                    : (Bitmap)Activator.CreateInstance(typeof(Bitmap), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { clone }, null);
                AddBitmap(bitmap, ref imageId, EntryState.bitmap, null);
            }
            return status;
        }

        private static TorreZoStatus AddFrom(ref int imageId, Func<Image> make)
        {
            Image image;
            try
            {
                image = make();
            }
            catch (ArgumentException)
            {
                return TorreZoStatus.InvalidParameter;
            }
            catch (Exception)
            {
                return TorreZoStatus.GenericError;
            }
            if (image == null)
            {
                return TorreZoStatus.GenericError;
            }
            AddBitmap(image as Bitmap ?? new Bitmap(image), ref imageId, EntryState.bitmap, null);
            return TorreZoStatus.OK;
        }

        public static TorreZoStatus CreateImageFromHBitmap(IntPtr hbitmap, IntPtr hpalette, ref int imageId) => AddFrom(ref imageId, () => Image.FromHbitmap(hbitmap, hpalette));

        public static TorreZoStatus CreateImageFromHIcon(IntPtr hicon, ref int imageId) => AddFrom(ref imageId, () => Bitmap.FromHicon(hicon));

        /// <summary>A new id from the clipboard's DIB (CF_DIB), read through user32: the WinForms clipboard gives no image back under Mono.</summary>
        public static TorreZoStatus CreateImageFromClipboard(ref int imageId)
        {
            if (!NativeClipboard.OpenClipboard(IntPtr.Zero))
            {
                return TorreZoStatus.Win32Error;
            }
            IntPtr memory = NativeClipboard.GetClipboardData(8);
            TorreZoStatus status = memory == IntPtr.Zero ? TorreZoStatus.GenericError : CreateImageFromDib(ref imageId, KernelApi.GlobalLock(memory), false);
            KernelApi.GlobalUnlock(memory);
            NativeClipboard.CloseClipboard();
            return status;
        }

        /// <summary>Puts the image on the clipboard as a DIB (CF_DIB) in global memory, which the clipboard then owns.</summary>
        public static TorreZoStatus CopyToClipboard(int imageId)
        {
            IntPtr dib = IntPtr.Zero;
            TorreZoStatus status = CreatePackedDib(imageId, ref dib);
            if (status != TorreZoStatus.OK)
            {
                return status;
            }
            if (!NativeClipboard.OpenClipboard(IntPtr.Zero))
            {
                KernelApi.GlobalFree(dib);
                return TorreZoStatus.Win32Error;
            }
            NativeClipboard.EmptyClipboard();
            if (NativeClipboard.SetClipboardData(8, dib) == IntPtr.Zero)
            {
                KernelApi.GlobalFree(dib);
                status = TorreZoStatus.Win32Error;
            }
            NativeClipboard.CloseClipboard();
            return status;
        }

        /// <summary>A new id from a packed DIB: a BITMAPINFOHEADER, its colour table, then bottom-up rows.</summary>
        public static TorreZoStatus CreateImageFromDib(ref int imageId, IntPtr dib, bool reserved)
        {
            if (dib == IntPtr.Zero)
            {
                return TorreZoStatus.InvalidParameter;
            }
            ColorPalettes.BITMAPINFOHEADER header = Marshal.PtrToStructure<ColorPalettes.BITMAPINFOHEADER>(dib);
            PixelFormat format;
            switch (header.biBitCount)
            {
                case 1: format = PixelFormat.Format1bppIndexed; break;
                case 4: format = PixelFormat.Format4bppIndexed; break;
                case 8: format = PixelFormat.Format8bppIndexed; break;
                case 16: format = PixelFormat.Format16bppRgb555; break;
                case 24: format = PixelFormat.Format24bppRgb; break;
                case 32: format = PixelFormat.Format32bppRgb; break;
                default: return TorreZoStatus.UnsupportedPixelFormat;
            }
            int colors = header.biBitCount <= 8 ? (header.biClrUsed != 0 ? header.biClrUsed : 1 << header.biBitCount) : 0;
            // BI_BITFIELDS keeps three masks after the header.
            int masks = header.biCompression == 3 ? 12 : 0;
            IntPtr bits = dib + header.biSize + masks + 4 * colors;
            int height = Math.Abs(header.biHeight);
            int stride = GetAlignedStride(header.biWidth, header.biBitCount);
            // Rows run bottom-up when the height is positive: start at the last row, step backwards.
            IntPtr scan0 = header.biHeight > 0 ? bits + (height - 1) * stride : bits;
            TorreZoStatus status = CreateImage(header.biWidth, height, header.biHeight > 0 ? -stride : stride, format, scan0, ref imageId, false);
            if (status == TorreZoStatus.OK && colors > 0)
            {
                ColorPalettes.ColorPalette palette = new ColorPalettes.ColorPalette { Count = colors, Entries = new int[256] };
                for (int i = 0; i < colors && i < 256; i++)
                {
                    palette.Entries[i] = Marshal.ReadInt32(dib, header.biSize + masks + 4 * i) | unchecked((int)0xFF000000);
                }
                status = SetImagePalette(imageId, ref palette);
            }
            if (status == TorreZoStatus.OK && header.biXPelsPerMeter > 0 && header.biYPelsPerMeter > 0)
            {
                SetResolution(imageId, header.biXPelsPerMeter * 0.0254f, header.biYPelsPerMeter * 0.0254f, false);
            }
            return status;
        }

        /// <summary>A new 32-bit id with a metafile drawn at scale times its size.</summary>
        public static TorreZoStatus CreateImageFromMetaFile(ref int imageId, string filePath, float scale, bool reserved)
        {
            if (!File.Exists(filePath))
            {
                return TorreZoStatus.FileNotFound;
            }
            if (scale <= 0f)
            {
                scale = 1f;
            }
            return AddFrom(ref imageId, () =>
            {
                using (Image metafile = Image.FromFile(filePath))
                {
                    Bitmap bitmap = new Bitmap(Math.Max(1, (int)Math.Round(metafile.Width * scale)), Math.Max(1, (int)Math.Round(metafile.Height * scale)), PixelFormat.Format32bppArgb);
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.DrawImage(metafile, 0, 0, bitmap.Width, bitmap.Height);
                    }
                    return bitmap;
                }
            });
        }

        /// <summary>
        /// Converts an image to another pixel format: into a new id (newImageId) when keepSource is
        /// set, otherwise in place.
        /// </summary>
        public static TorreZoStatus CreateBitmapFromHandle(int imageId, PixelFormat pixelFormat, bool keepSource, ref int newImageId)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            int copyId = 0;
            TorreZoStatus status = AddFrom(ref copyId, () => Converted(bitmap, pixelFormat));
            if (status == TorreZoStatus.OK)
            {
                if (keepSource)
                {
                    newImageId = copyId;
                }
                else
                {
                    newImageId = ReplaceImage(imageId, copyId);
                }
            }
            return status;
        }

        /// <summary>
        /// A copy in another pixel format. libgdiplus's Clone(rect, format) keeps the source's format,
        /// so the pixels go as 32-bit ARGB into a new bitmap of the format, which converts them on UnlockBits.
        /// </summary>
        private static unsafe Bitmap Converted(Bitmap bitmap, PixelFormat pixelFormat)
        {
            Rectangle area = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            Bitmap copy = new Bitmap(bitmap.Width, bitmap.Height, pixelFormat);
            copy.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
            BitmapData target = copy.LockBits(area, ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            BitmapData source = bitmap.LockBits(area, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Buffer.MemoryCopy((void*)source.Scan0, (void*)target.Scan0, (long)target.Stride * bitmap.Height, (long)source.Stride * bitmap.Height);
            bitmap.UnlockBits(source);
            copy.UnlockBits(target);
            return copy;
        }

        /// <summary>A new id holding an area of an image in a pixel format (0: the image's own).</summary>
        public static TorreZoStatus CopyRegion(int left, int top, int width, int height, int pixelFormat, int imageId, ref int newImageId)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            PixelFormat format = pixelFormat == 0 ? bitmap.PixelFormat : (PixelFormat)pixelFormat;
            return AddFrom(ref newImageId, () => bitmap.Clone(new Rectangle(left, top, width, height), format));
        }

        /// <summary>A width x height thumbnail: the image scaled to fit, centred on backColor.</summary>
        public static TorreZoStatus CreateThumbnail(int imageId, ref int thumbnailId, int width, int height, Color backColor)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null || width <= 0 || height <= 0)
            {
                return TorreZoStatus.InvalidParameter;
            }
            return AddFrom(ref thumbnailId, () =>
            {
                Bitmap thumbnail = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                double scale = Math.Min((double)width / bitmap.Width, (double)height / bitmap.Height);
                int w = Math.Max(1, (int)Math.Round(bitmap.Width * scale));
                int h = Math.Max(1, (int)Math.Round(bitmap.Height * scale));
                using (Graphics graphics = Graphics.FromImage(thumbnail))
                {
                    graphics.Clear(backColor);
                    graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    graphics.DrawImage(bitmap, (width - w) / 2, (height - h) / 2, w, h);
                }
                return thumbnail;
            });
        }

        /// <summary>GDI+'s own thumbnail of the image (the embedded one when there is one).</summary>
        public static TorreZoStatus GetThumbnailImage(int imageId, int width, int height, ref int thumbnailId)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            return AddFrom(ref thumbnailId, () => bitmap.GetThumbnailImage(width, height, () => false, IntPtr.Zero));
        }

        public static TorreZoStatus GetPixelColor(int imageId, int x, int y, ref Color color)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            Color value = Color.Empty;
            TorreZoStatus status = Draw(() => value = bitmap.GetPixel(x, y));
            color = status == TorreZoStatus.OK ? value : color;
            return status;
        }

        public static TorreZoStatus SetPixelColor(int imageId, int x, int y, Color color)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            ReleaseSourceFile(imageId);
            return Draw(() => bitmap.SetPixel(x, y, color));
        }

        /// <summary>The address of the image's first row in GDI+'s memory (stable while the image lives).</summary>
        public static TorreZoStatus GetScanPointer(int imageId, ref IntPtr scan0)
        {
            IntPtr first = IntPtr.Zero;
            int stride = 0;
            TorreZoStatus status = ReadLayout(imageId, ref first, ref stride);
            scan0 = status == TorreZoStatus.OK ? first : scan0;
            return status;
        }

        /// <summary>The byte distance between rows of the image in GDI+'s memory.</summary>
        public static TorreZoStatus GetStride(int imageId, ref int stride)
        {
            IntPtr first = IntPtr.Zero;
            int value = 0;
            TorreZoStatus status = ReadLayout(imageId, ref first, ref value);
            stride = status == TorreZoStatus.OK ? value : stride;
            return status;
        }

        private static TorreZoStatus ReadLayout(int imageId, ref IntPtr scan0, ref int stride)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, bitmap.PixelFormat);
            scan0 = data.Scan0;
            stride = data.Stride;
            bitmap.UnlockBits(data);
            return TorreZoStatus.OK;
        }

        /// <summary>Records the file an id's picture came from.</summary>
        public static void SetImageFilePath(int imageId, string filePath)
        {
            int index = FindEntry(imageId, false);
            if (index != -1)
            {
                entries[index].FilePath = filePath;
            }
        }

        /// <summary>Whether a file holds a picture GDI+ reads as one of the known formats, and which.</summary>
        public static DocumentFormat GetDocumentFormat(string filePath)
        {
            try
            {
                using (FileStream stream = File.OpenRead(filePath))
                using (Image image = Image.FromStream(stream, false, false))
                {
                    return FormatOf(image.RawFormat);
                }
            }
            catch (Exception)
            {
                return DocumentFormat.DocumentFormatUNKNOWN;
            }
        }

        public static TorreZoStatus IsFontStyleAvailable(string fontName, int style, ref bool available)
        {
            bool result = false;
            TorreZoStatus status = Draw(() =>
            {
                using (FontFamily family = new FontFamily(fontName))
                {
                    result = family.IsStyleAvailable((System.Drawing.FontStyle)style);
                }
            });
            available = result;
            return status;
        }

        // The frame sets, as the imaging class and the viewer reach them.

        /// <summary>True for a multi-page TIFF whose pages can be changed (not opened read-only).</summary>
        public static bool IsEditableTiff(int imageId)
        {
            int index = FindEntry(imageId, false);
            return index != -1 && entries[index].IsMultiPageTiff && !entries[index].Frames.IsNative;
        }

        /// <summary>True for an animated GIF whose frames can be changed (not opened read-only).</summary>
        public static bool IsEditableGif(int imageId)
        {
            int index = FindEntry(imageId, false);
            return index != -1 && entries[index].IsAnimatedGif && !entries[index].Frames.IsNative;
        }

        /// <summary>The selected page (0-based) of a multi-page TIFF.</summary>
        public static int GetActiveTiffPage(int imageId) => CurrentFrameOf(imageId);

        /// <summary>The selected frame (0-based) of an animated GIF.</summary>
        public static int GetActiveGifFrame(int imageId) => CurrentFrameOf(imageId);

        private static int CurrentFrameOf(int imageId)
        {
            int index = FindEntry(imageId, false);
            return index == -1 ? -1 : entries[index].Frames.CurrentFrame;
        }

        /// <summary>A new one-page TIFF frame set holding a copy of the image.</summary>
        public static TorreZoStatus CreateMultiPageTiff(int imageId, ref int newImageId) => CreateDocumentEntry(imageId, ref newImageId, DocumentFormat.DocumentFormatTIFF);

        /// <summary>A new one-frame GIF frame set holding a copy of the image.</summary>
        public static TorreZoStatus CreateMultiFrameGif(int imageId, ref int newImageId) => CreateDocumentEntry(imageId, ref newImageId, DocumentFormat.DocumentFormatGIF);

        /// <summary>Inserts a picture file as the page at position (1-based) of a TIFF frame set.</summary>
        public static TorreZoStatus InsertTiffPageFromFile(int imageId, int position, string filePath, bool useIcm) => AddFrameFromFile(imageId, position, filePath, useIcm, "TIFF");

        /// <summary>Inserts a picture file as the frame at position (1-based) of a GIF frame set.</summary>
        public static TorreZoStatus InsertGifFrameFromFile(int imageId, int position, string filePath, bool useIcm) => AddFrameFromFile(imageId, position, filePath, useIcm, "GIF");

        /// <summary>Inserts a copy of an image as the page at position (1-based) of a TIFF frame set.</summary>
        public static TorreZoStatus InsertTiffPage(int imageId, int position, int sourceId) => InsertFrame(imageId, position, sourceId, "TIFF");

        /// <summary>Inserts a copy of an image as the frame at position (1-based) of a GIF frame set.</summary>
        public static TorreZoStatus InsertGifFrame(int imageId, int position, int sourceId) => InsertFrame(imageId, position, sourceId, "GIF");

        /// <summary>Removes a page (1-based) of a TIFF frame set.</summary>
        public static TorreZoStatus DeleteTiffPage(int imageId, int page) => DeleteFrame(imageId, page, "TIFF");

        /// <summary>Removes a frame (1-based) of a GIF frame set.</summary>
        public static TorreZoStatus DeleteGifFrame(int imageId, int frame) => DeleteFrame(imageId, frame, "GIF");

        /// <summary>Swaps two pages (1-based) of a TIFF frame set.</summary>
        public static TorreZoStatus SwapTiffPages(int imageId, int first, int second) => SwapFrames(imageId, first, second, "TIFF");

        /// <summary>Swaps two frames (1-based) of a GIF frame set.</summary>
        public static TorreZoStatus SwapGifFrames(int imageId, int first, int second) => SwapFrames(imageId, first, second, "GIF");

        /// <summary>The delay of each frame, in hundredths of a second.</summary>
        public static TorreZoStatus GetFrameDelays(int imageId, ref int[] delays)
        {
            int index = FindEntry(imageId, false);
            if (index == -1 || entries[index].Frames.FrameDelays == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            delays = new int[entries[index].Frames.FrameCount];
            Array.Copy(entries[index].Frames.FrameDelays, delays, delays.Length);
            return TorreZoStatus.OK;
        }

        /// <summary>The loop count of a GIF frame set, as its file holds it (0: forever).</summary>
        public static int GetGifLoopCount(int imageId)
        {
            int index = FindEntry(imageId, false);
            return index == -1 || entries[index].Frames.LoopCount == null ? 0 : Convert.ToInt32(entries[index].Frames.LoopCount);
        }

        public static TorreZoStatus SetGifLoopCount(int imageId, int loopCount)
        {
            int index = FindEntry(imageId, false);
            if (index == -1 || !entries[index].IsAnimatedGif)
            {
                return TorreZoStatus.InvalidParameter;
            }
            entries[index].Frames.LoopCount = loopCount;
            return TorreZoStatus.OK;
        }

        /// <summary>Sets the delay of a frame (1-based), in hundredths of a second.</summary>
        public static TorreZoStatus SetGifFrameTime(int imageId, int frame, int delay) => SetFrameValue(imageId, frame, delay, true);

        /// <summary>Sets the disposal option of a frame (1-based).</summary>
        public static TorreZoStatus SetGifFrameDisposal(int imageId, int frame, int disposal) => SetFrameValue(imageId, frame, disposal, false);

        private static TorreZoStatus SetFrameValue(int imageId, int frame, int value, bool delay)
        {
            int index = FindEntry(imageId, false);
            if (index == -1 || !entries[index].IsAnimatedGif || frame < 1 || frame > entries[index].Frames.FrameCount)
            {
                return TorreZoStatus.InvalidParameter;
            }
            (delay ? entries[index].Frames.FrameDelays : entries[index].Frames.FrameOptions)[frame - 1] = value;
            return TorreZoStatus.OK;
        }

        /// <summary>Writes a TIFF frame set (or a single image) as one multi-page TIFF file, through FreeImage.</summary>
        public static TorreZoStatus SaveMultiPageTiff(int imageId, string filePath, TiffCompression compression)
        {
            return SaveFrames(imageId, filePath, FreeImageApi.FREE_IMAGE_FORMAT.FIF_TIFF, TiffSaveFlags(compression));
        }

        /// <summary>FreeImage's TIFF save flag for a compression: CCITT3, CCITT4, none, else LZW.</summary>
        internal static int TiffSaveFlags(TiffCompression compression)
        {
            switch (compression)
            {
                case TiffCompression.TiffCompressionCCITT3: return 0x1000;
                case TiffCompression.TiffCompressionCCITT4: return 0x2000;
                case TiffCompression.TiffCompressionNONE: return 0x0800;
                default: return 0x4000;
            }
        }

        /// <summary>Writes a GIF frame set as one animated GIF file, with its delays and loop count, through FreeImage.</summary>
        public static TorreZoStatus SaveMultiFrameGif(int imageId, string filePath) => SaveFrames(imageId, filePath, FreeImageApi.FREE_IMAGE_FORMAT.FIF_GIF, 0);

        private static TorreZoStatus SaveFrames(int imageId, string filePath, FreeImageApi.FREE_IMAGE_FORMAT format, int flags)
        {
            int index = FindEntry(imageId, false);
            if (index == -1)
            {
                return TorreZoStatus.InvalidParameter;
            }
            if (!FreeImageApi.IsAvailable())
            {
                return TorreZoStatus.GdimgplugDllRequired;
            }
            bool gif = format == FreeImageApi.FREE_IMAGE_FORMAT.FIF_GIF;
            int frames = entries[index].Frames.FrameCount > 0 ? entries[index].Frames.FrameCount : 1;
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            IntPtr multi = FreeImageApi.OpenMultiBitmap(format, filePath, 1, 0, 1, 0);
            if (multi == IntPtr.Zero)
            {
                return TorreZoStatus.CanNotCreateFile;
            }
            TorreZoStatus status = TorreZoStatus.OK;
            for (int frame = 0; frame < frames && status == TorreZoStatus.OK; frame++)
            {
                int frameId = 0;
                status = FrameImage(imageId, frame, ref frameId);
                if (status != TorreZoStatus.OK)
                {
                    break;
                }
                IntPtr dib = IntPtr.Zero;
                if (gif && GetBitDepth(frameId) > 8)
                {
                    // GIF pages are 8-bit: the frame goes through the cache's own colour reduction.
                    int colors = 256, paletted = 0;
                    ColorPalettes.ColorPalette palette = default(ColorPalettes.ColorPalette);
                    status = ConvertToPaletted(frameId, ref paletted, ref colors, ref palette, false, Color.Empty, false);
                    ReleaseImage(frameId);
                    frameId = paletted;
                }
                if (status == TorreZoStatus.OK)
                {
                    status = CreateBitmap(ref dib, frameId);
                }
                ReleaseImage(frameId);
                if (status == TorreZoStatus.OK)
                {
                    if (gif)
                    {
                        int delay = entries[index].Frames.FrameDelays == null ? 25 : entries[index].Frames.FrameDelays[frame];
                        FreeImageApi.SetAnimationValue(dib, "FrameTime", 4, BitConverter.GetBytes(delay * 10));
                        if (entries[index].Frames.FrameOptions != null && entries[index].Frames.FrameOptions[frame] >= 0)
                        {
                            FreeImageApi.SetAnimationValue(dib, "DisposalMethod", 1, new[] { (byte)entries[index].Frames.FrameOptions[frame] });
                        }
                        if (frame == 0)
                        {
                            // FreeImage's "Loop" counts the plays and writes one less: the stored count is the one written.
                            FreeImageApi.SetAnimationValue(dib, "Loop", 4, BitConverter.GetBytes(GetGifLoopCount(imageId) == 0 ? 0 : GetGifLoopCount(imageId) + 1));
                        }
                    }
                    FreeImageApi.AppendPage(multi, dib);
                    FreeImageApi.Unload(dib);
                }
            }
            return FreeImageApi.CloseMultiBitmap(multi, flags) && status == TorreZoStatus.OK ? status : status == TorreZoStatus.OK ? TorreZoStatus.GenericError : status;
        }

        /// <summary>A new id holding a copy of one frame (0-based) of a frame set, or of a plain image.</summary>
        private static TorreZoStatus FrameImage(int imageId, int frame, ref int frameId)
        {
            int index = FindEntry(imageId, false);
            if (!(entries[index].IsMultiPageTiff | entries[index].IsAnimatedGif) || entries[index].Frames.IsNative)
            {
                Bitmap bitmap = entries[index].Bitmap;
                if (entries[index].Frames.IsNative)
                {
                    bitmap.SelectActiveFrame(entries[index].IsAnimatedGif ? GifFrames(bitmap) : FrameDimension.Page, frame);
                }
                TorreZoStatus status = AddFrom(ref frameId, () => new Bitmap(bitmap));
                if (entries[index].Frames.IsNative)
                {
                    bitmap.SelectActiveFrame(entries[index].IsAnimatedGif ? GifFrames(bitmap) : FrameDimension.Page, Math.Max(entries[index].Frames.CurrentFrame, 0));
                }
                return status;
            }
            if (entries[index].Frames.FrameIds[frame] != 0)
            {
                return CloneImage(entries[index].Frames.FrameIds[frame], ref frameId);
            }
            return CreateImageFromFile(ref frameId, entries[index].Frames.FramePaths[frame], false, false, true, null, false, true);
        }

        // Metadata.

        /// <summary>Writes a tag's raw bytes into the image.</summary>
        public static TorreZoStatus SetTag(int imageId, Tags tag, TagType type, ref byte[] data, bool releaseSource)
        {
            return WriteTag(imageId, (int)tag, (short)type, data, releaseSource);
        }

        /// <summary>Writes a tag of length bytes read from value.</summary>
        public static TorreZoStatus SetTagValue(int imageId, Tags tag, TagType type, int length, IntPtr value, bool releaseSource)
        {
            byte[] data = new byte[length];
            Marshal.Copy(value, data, 0, length);
            return WriteTag(imageId, (int)tag, (short)type, data, releaseSource);
        }

        /// <summary>The value of a metadata item (1-based) as text: numbers joined by ", ", rationals as n/d.</summary>
        public static string GetExifTagValueAsFormattedString(int imageId, int index)
        {
            int count = 0;
            GetMetadataCount(imageId, ref count);
            ColorFilter tag = GetMetadataItem(imageId, index, count);
            if (tag == null || tag.Value == null)
            {
                return "";
            }
            byte[] v = tag.Value;
            List<string> parts = new List<string>();
            switch ((int)tag.TagType)
            {
                case 2:
                    return Encoding.ASCII.GetString(v).TrimEnd('\0');
                case 3:
                    for (int i = 0; i + 1 < v.Length; i += 2) parts.Add(BitConverter.ToUInt16(v, i).ToString());
                    break;
                case 4:
                    for (int i = 0; i + 3 < v.Length; i += 4) parts.Add(BitConverter.ToUInt32(v, i).ToString());
                    break;
                case 9:
                    for (int i = 0; i + 3 < v.Length; i += 4) parts.Add(BitConverter.ToInt32(v, i).ToString());
                    break;
                case 5:
                    for (int i = 0; i + 7 < v.Length; i += 8) parts.Add(BitConverter.ToUInt32(v, i) + "/" + BitConverter.ToUInt32(v, i + 4));
                    break;
                case 10:
                    for (int i = 0; i + 7 < v.Length; i += 8) parts.Add(BitConverter.ToInt32(v, i) + "/" + BitConverter.ToInt32(v, i + 4));
                    break;
                default:
                    foreach (byte b in v) parts.Add(b.ToString());
                    break;
            }
            return string.Join(", ", parts);
        }

        /// <summary>The IPTC datasets of the image (tag 0x83BB): record, dataset number and data of each.</summary>
        private static List<KeyValuePair<int, byte[]>> IptcDatasets(int imageId)
        {
            List<KeyValuePair<int, byte[]>> datasets = new List<KeyValuePair<int, byte[]>>();
            Bitmap bitmap = GetEntryBitmap(imageId);
            byte[] iptc = bitmap == null ? null : TagValue(bitmap, 0x83BB);
            int at = 0;
            while (iptc != null && at + 5 <= iptc.Length && iptc[at] == 0x1C)
            {
                int id = iptc[at + 1] << 8 | iptc[at + 2];
                int length = iptc[at + 3] << 8 | iptc[at + 4];
                at += 5;
                if ((length & 0x8000) != 0)
                {
                    // An extended length: the next (length & 0x7FFF) bytes hold it.
                    int size = length & 0x7FFF;
                    length = 0;
                    for (int i = 0; i < size && at < iptc.Length; i++)
                    {
                        length = length << 8 | iptc[at++];
                    }
                }
                length = Math.Min(length, iptc.Length - at);
                byte[] data = new byte[length];
                Array.Copy(iptc, at, data, 0, length);
                datasets.Add(new KeyValuePair<int, byte[]>(id, data));
                at += length;
            }
            return datasets;
        }

        public static TorreZoStatus GetIPTCTagCount(int imageId, ref int count)
        {
            if (GetEntryBitmap(imageId) == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            count = IptcDatasets(imageId).Count;
            return TorreZoStatus.OK;
        }

        /// <summary>The data of an IPTC dataset (1-based) read as a big-endian number.</summary>
        public static TorreZoStatus GetIPTCTagValueAsInt(int imageId, int index, ref int value)
        {
            List<KeyValuePair<int, byte[]>> datasets = IptcDatasets(imageId);
            if (index < 1 || index > datasets.Count)
            {
                return TorreZoStatus.InvalidParameter;
            }
            int result = 0;
            foreach (byte b in datasets[index - 1].Value)
            {
                result = result << 8 | b;
            }
            value = result;
            return TorreZoStatus.OK;
        }

        /// <summary>The data of an IPTC dataset (1-based) as text.</summary>
        public static TorreZoStatus GetIPTCTagValueAsString(int imageId, int index, ref string value)
        {
            List<KeyValuePair<int, byte[]>> datasets = IptcDatasets(imageId);
            if (index < 1 || index > datasets.Count)
            {
                return TorreZoStatus.InvalidParameter;
            }
            value = Encoding.UTF8.GetString(datasets[index - 1].Value).TrimEnd('\0');
            return TorreZoStatus.OK;
        }
    }
}
