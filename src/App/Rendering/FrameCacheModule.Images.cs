using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using Microsoft.VisualBasic;
using TorreZo;

namespace App.Rendering
{
    /// <summary>Where a slot's pixels come from.</summary>
    internal enum EntryState
    {
        None,
        bitmap,
        TemporaryBitmap,
        MaskBitmap,
        StencilBitmap,
        MonoBitmap,
        Native,
        Pending,
        Stream,
        StreamPage
    }

    /// <summary>
    /// The pages of a multi-page TIFF or the frames of an animated GIF. A native set pages the
    /// container's own image; otherwise each frame lives in a temporary file and is loaded into
    /// its own id while it is the current one.
    /// </summary>
    internal struct FrameSet
    {
        public bool IsNative;
        public int FrameCount;
        public int CurrentFrame;
        public int[] FrameIds;
        public string[] FramePaths;
        public int[] FrameFormats;
        public int[] FrameDelays;
        public int[] FrameOptions;
        public object LoopCount;
        public string Comment;
    }

    /// <summary>One image id of the cache. Id 0 marks a free slot.</summary>
    internal struct ImageSlot
    {
        public int Id;
        public Bitmap Bitmap;
        /// <summary>The GDI+ image behind Bitmap, for the flat API.</summary>
        public IntPtr Handle;
        public DocumentFormat Format;
        public EntryState State;
        public string FilePath;
        public bool IsMultiPageTiff;
        public bool IsAnimatedGif;
        public bool IsMarked;
        public IntPtr PendingHandle;
        public IntPtr StreamHandle;
        public IntPtr PageHandle;
        /// <summary>The stream the image was decoded from; GDI+ may read it while the image lives.</summary>
        public Stream Source;
        public FrameSet Frames;
    }

    internal sealed partial class FrameCacheModule
    {
        private static ImageSlot[] entries;
        private static int entryCount;
        private static int lastImageId;

        /// <summary>One locked area: the bitmap, its GDI+ lock, and the caller's buffer when it gave one.</summary>
        private sealed class BitsLock
        {
            public Bitmap Bitmap;
            public BitmapData Locked;
            public IntPtr UserBuffer;
            public int UserStride;
            public bool WriteBack;
        }

        private static readonly Dictionary<IntPtr, BitsLock> locks = new Dictionary<IntPtr, BitsLock>();

        public static void Initialize()
        {
            // The table is created on the first call only. Later calls keep existing ids, while
            // NativeRuntime.Initialize runs every time.
            if (entries == null)
            {
                entries = new ImageSlot[0];
                entryCount = 0;
            }
            NativeRuntime.Initialize();
        }

        /// <summary>Takes a free slot (or adds one) under a new id and returns its index.</summary>
        private static int AllocateSlot(ref int newImageId, IntPtr handle, DocumentFormat format, string filePath, EntryState state)
        {
            int index = -1;
            // The first free slot (Id 0) is reused before the array grows.
            for (int i = 0; i < entryCount; i++)
            {
                if (entries[i].Id == 0)
                {
                    index = i;
                    break;
                }
            }
            if (index == -1)
            {
                // The array grows one slot at a time and never shrinks. Freed slots stay in place
                // with Id 0.
                Array.Resize(ref entries, entryCount + 1);
                index = entryCount;
                entryCount++;
            }
            // Clears whatever the slot's previous image left behind.
            entries[index] = default(ImageSlot);
            // Ids start at 1 and only rise, even when slots are reused, so a freed id never names
            // a later image.
            entries[index].Id = ++lastImageId;
            entries[index].Handle = handle;
            entries[index].Format = format;
            entries[index].FilePath = filePath;
            entries[index].State = state;
            // -1 means no frame has been selected yet.
            entries[index].Frames.CurrentFrame = -1;
            newImageId = entries[index].Id;
            return index;
        }

        private static int AddBitmap(Bitmap bitmap, ref int newImageId, EntryState state, Stream source, string filePath = "")
        {
            // libgdiplus gives a new bitmap, a copy and a loaded BMP 0 dpi; Windows gives them the screen's 96.
            if (bitmap.HorizontalResolution <= 0f || bitmap.VerticalResolution <= 0f)
            {
                bitmap.SetResolution(96f, 96f);
            }
            // The slot starts as UNKNOWN; the bitmap must be stored before GetDocumentFormat reads
            // it back by id below.
            int index = AllocateSlot(ref newImageId, NativeHandleOf(bitmap), DocumentFormat.DocumentFormatUNKNOWN, filePath, state);
            entries[index].Bitmap = bitmap;
            entries[index].Source = source;
            entries[index].Format = GetDocumentFormat(newImageId);
            return index;
        }

        /// <summary>The GDI+ image that a System.Drawing image wraps.</summary>
        private static IntPtr NativeHandleOf(Image image)
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            // The private field holding the GDI+ pointer is named differently across
            // System.Drawing implementations, so both names are tried and the first one found is
            // used.
            FieldInfo field = typeof(Image).GetField("nativeObject", flags) ?? typeof(Image).GetField("nativeImage", flags);
            return (IntPtr)field.GetValue(image);
        }

        /// <summary>
        /// Loads a picture file into a new id. A multi-page TIFF (or animated GIF) opened read-only
        /// pages its own image; opened editable, its frames are written to temporary files.
        /// </summary>
        public static TorreZoStatus CreateImageFromFile(ref int imageId, string filePath, bool useIcm, bool reserved, bool tiffReadOnly, object reserved2, bool reserved3, bool gifReadOnly)
        {
            if (!File.Exists(filePath))
            {
                return TorreZoStatus.FileNotFound;
            }
            // The file is read whole, so the image holds no open handle on it. The memory stream
            // becomes the id's source.
            TorreZoStatus status = LoadImage(ref imageId, new MemoryStream(File.ReadAllBytes(filePath)), filePath, useIcm, tiffReadOnly, gifReadOnly);
            AddJpegExif(status, imageId, filePath, null);
            return status;
        }

        /// <summary>
        /// libgdiplus reads a JPEG's EXIF only from a file, not from a stream: a loaded JPEG with no
        /// items gets those of its file, or of a temporary file written from its bytes.
        /// </summary>
        private static void AddJpegExif(TorreZoStatus status, int imageId, string filePath, MemoryStream bytes)
        {
            Bitmap loaded = status == TorreZoStatus.OK ? GetEntryBitmap(imageId) : null;
            // Only a loaded JPEG with no metadata items is filled in. A JPEG whose items came
            // through the stream is left as it is.
            if (loaded == null || loaded.RawFormat.Guid != ImageFormat.Jpeg.Guid || loaded.PropertyIdList.Length != 0)
            {
                return;
            }
            if (bytes != null)
            {
                // Bytes with no file behind them are written to a temporary file, which is deleted
                // again below.
                filePath = Path.GetTempFileName();
                File.WriteAllBytes(filePath, bytes.ToArray());
            }
            // Image.FromFile keeps its file open until disposed, so this scope must end before the
            // temporary file is deleted.
            using (Image file = Image.FromFile(filePath))
            {
                foreach (PropertyItem item in file.PropertyItems)
                {
                    loaded.SetPropertyItem(item);
                }
            }
            if (bytes != null)
            {
                File.Delete(filePath);
            }
        }

        /// <summary>Decodes a picture held in source into a new id; the id keeps the stream.</summary>
        private static TorreZoStatus LoadImage(ref int imageId, Stream source, string filePath, bool useIcm, bool tiffReadOnly, bool gifReadOnly)
        {
            Image image;
            try
            {
                image = Image.FromStream(source, useIcm);
            }
            catch (ArgumentException)
            {
                // The stream is closed before the fallback, which decodes again from filePath.
                // With an empty path, that is a stream load, and the result is
                // UnsupportedImageFormat.
                source.Dispose();
                return LoadThroughFreeImage(ref imageId, filePath);
            }
            DocumentFormat format = FormatOf(image.RawFormat);
            Bitmap bitmap = image as Bitmap;
            if (bitmap == null)
            {
                // A metafile is kept as its rendering.
                bitmap = new Bitmap(image);
                // The rendering does not depend on the metafile, so the metafile is freed.
                image.Dispose();
            }
            bool tiff = format == DocumentFormat.DocumentFormatTIFF;
            bool gif = format == DocumentFormat.DocumentFormatGIF;
            FrameDimension dimension = gif ? GifFrames(bitmap) : FrameDimension.Page;
            // Only TIFF and GIF are counted; any other format is taken as one frame.
            int frameCount = tiff | gif ? bitmap.GetFrameCount(dimension) : 1;
            if (frameCount < 2)
            {
                // A single image keeps source open for as long as the id lives.
                int index = AddBitmap(bitmap, ref imageId, EntryState.bitmap, source, filePath);
                // AddBitmap derives the format from the stored bitmap. It is overwritten here with
                // the format read from the decoded image, which a metafile's rendering no longer
                // carries.
                entries[index].Format = format;
                return TorreZoStatus.OK;
            }
            bool native = tiff ? tiffReadOnly : gifReadOnly;
            // Only a native set keeps the container's GDI+ handle. An editable set starts with no
            // handle and state None, and gets its frame through SetActiveFrame at the end.
            int slot = AllocateSlot(ref imageId, native ? NativeHandleOf(bitmap) : IntPtr.Zero, format, filePath, native ? EntryState.Native : EntryState.None);
            entries[slot].IsMultiPageTiff = tiff;
            entries[slot].IsAnimatedGif = gif;
            entries[slot].Frames.IsNative = native;
            entries[slot].Frames.FrameCount = frameCount;
            entries[slot].Frames.FrameIds = new int[frameCount];
            entries[slot].Frames.FramePaths = new string[frameCount];
            entries[slot].Frames.FrameFormats = new int[frameCount];
            entries[slot].Frames.FrameDelays = new int[frameCount];
            entries[slot].Frames.FrameOptions = new int[frameCount];
            entries[slot].Frames.Comment = "";
            entries[slot].Frames.LoopCount = 0;
            byte[] loops = TagValue(bitmap, (int)Tags.TagLoopCount);
            if (loops != null && loops.Length >= 2)
            {
                // The loop count is read as a 16-bit value from the item's first two bytes.
                // Without the tag, or with a shorter item, it stays 0.
                entries[slot].Frames.LoopCount = BitConverter.ToInt16(loops, 0);
            }
            for (int i = 0; i < frameCount; i++)
            {
                entries[slot].Frames.FramePaths[i] = "";
                entries[slot].Frames.FrameFormats[i] = (int)format;
                // GDI+ lists every frame's delay in one item; libgdiplus gives the selected frame's alone.
                if (gif)
                {
                    bitmap.SelectActiveFrame(dimension, i);
                }
                byte[] delays = gif ? TagValue(bitmap, (int)Tags.TagFrameDelay) : null;
                // A full list has 4 bytes per frame: with 3 frames it is 12 bytes, and frame 2
                // reads offset 8. A 4-byte item holds only the selected frame's delay and is read
                // at offset 0. A missing or shorter item gives 25.
                entries[slot].Frames.FrameDelays[i] = delays == null || delays.Length < 4 ? 25 : BitConverter.ToInt32(delays, delays.Length >= 4 * (i + 1) ? 4 * i : 0);
                entries[slot].Frames.FrameOptions[i] = -1;
            }
            // Selecting frames for their delays moves the active frame, so it is set back to 0. A
            // native set starts on frame 0, matching CurrentFrame below.
            bitmap.SelectActiveFrame(dimension, 0);
            if (native)
            {
                entries[slot].Bitmap = bitmap;
                entries[slot].Source = source;
                entries[slot].Frames.CurrentFrame = 0;
                return TorreZoStatus.OK;
            }
            try
            {
                for (int i = 0; i < frameCount; i++)
                {
                    bitmap.SelectActiveFrame(dimension, i);
                    string framePath = ArrayUtils.GetTempFilePath();
                    // The copy holds only the selected frame, so each temporary file gets one page
                    // or frame.
                    using (Bitmap frame = new Bitmap(bitmap))
                    {
                        // TIFF pages are written as TIFF, and GIF frames as PNG.
                        frame.Save(framePath, tiff ? ImageFormat.Tiff : ImageFormat.Png);
                    }
                    entries[slot].Frames.FramePaths[i] = framePath;
                }
            }
            finally
            {
                bitmap.Dispose();
                source.Dispose();
            }
            // Loads frame 0 from its file into its own id.
            return SetActiveFrame(imageId, 0, tiff ? "TIFF" : "GIF");
        }

        /// <summary>A file System.Drawing cannot decode (TGA, ...), loaded by FreeImage into a new 32-bit id.</summary>
        private static TorreZoStatus LoadThroughFreeImage(ref int imageId, string filePath)
        {
            // An empty path or a missing FreeImage library skips detection and leaves the format
            // unknown.
            FreeImageApi.FREE_IMAGE_FORMAT format = filePath.Length > 0 && FreeImageApi.IsAvailable() ? FreeImageApi.GetFileType(ref filePath, 0) : FreeImageApi.FREE_IMAGE_FORMAT.FIF_UNKNOWN;
            IntPtr dib = format == FreeImageApi.FREE_IMAGE_FORMAT.FIF_UNKNOWN ? IntPtr.Zero : FreeImageApi.Load(format, filePath, 0);
            if (dib == IntPtr.Zero)
            {
                return TorreZoStatus.UnsupportedImageFormat;
            }
            bool releasePage = false;
            TorreZoStatus status = ConvertToBitmap(ref dib, ref imageId, ref releasePage, false, IntPtr.Zero);
            // ConvertToBitmap copies the pixels, so the FreeImage bitmap is freed here whatever
            // the status.
            FreeImageApi.Unload(dib);
            return status;
        }

        private static DocumentFormat FormatOf(ImageFormat rawFormat)
        {
            // The first format whose GUID matches wins. EMF and MemoryBmp are checked after the
            // list, and anything else is UNKNOWN.
            foreach (DocumentFormat format in new[] { DocumentFormat.DocumentFormatBMP, DocumentFormat.DocumentFormatJPEG, DocumentFormat.DocumentFormatPNG, DocumentFormat.DocumentFormatGIF, DocumentFormat.DocumentFormatTIFF, DocumentFormat.DocumentFormatICO, DocumentFormat.DocumentFormatWMF, DocumentFormat.DocumentFormatEXIF })
            {
                if (GetImageFormat(format).Guid == rawFormat.Guid)
                {
                    return format;
                }
            }
            if (rawFormat.Guid == ImageFormat.Emf.Guid)
            {
                return DocumentFormat.DocumentFormatEMF;
            }
            return rawFormat.Guid == ImageFormat.MemoryBmp.Guid ? DocumentFormat.DocumentFormatMemoryBMP : DocumentFormat.DocumentFormatUNKNOWN;
        }

        /// <summary>A new image of the given size; with scan0, a copy of the pixels found there.</summary>
        public static TorreZoStatus CreateImage(int width, int height, int stride, PixelFormat pixelFormat, IntPtr scan0, ref int newImageId, bool reserved)
        {
            Bitmap bitmap;
            try
            {
                bitmap = new Bitmap(width, height, pixelFormat);
                if (scan0 != IntPtr.Zero)
                {
                    // The rows are copied in (a negative stride walks upwards from scan0), since
                    // libgdiplus reads 24-bit pixels at scan0 as its own 32-bit layout.
                    if (stride == 0)
                    {
                        // A zero stride means tightly aligned rows. For example, width 10 at 24
                        // bits gives (240 + 31) / 32 * 4 = 32 bytes.
                        stride = GetAlignedStride(width, GetBitsPerPixel(pixelFormat));
                    }
                    BitmapData locked = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, pixelFormat);
                    // Only the pixel bytes of a row are copied, never its padding. For width 10 at
                    // 24 bits that is (240 + 7) / 8 = 30 bytes.
                    int rowBytes = (width * GetBitsPerPixel(pixelFormat) + 7) / 8;
                    unsafe
                    {
                        for (int y = 0; y < height; y++)
                        {
                            // The offset is computed in long so that y * stride cannot overflow
                            // int on tall images.
                            Buffer.MemoryCopy((byte*)scan0 + (long)y * stride, (byte*)locked.Scan0 + (long)y * locked.Stride, rowBytes, rowBytes);
                        }
                    }
                    bitmap.UnlockBits(locked);
                }
            }
            catch (ArgumentException)
            {
                return TorreZoStatus.InvalidParameter;
            }
            AddBitmap(bitmap, ref newImageId, EntryState.TemporaryBitmap, null);
            return TorreZoStatus.OK;
        }

        /// <summary>Bytes per row of width pixels at bitsPerPixel, rounded up to whole 32-bit words as GDI+ lays rows out.</summary>
        public static int GetAlignedStride(int width, int bitsPerPixel)
        {
            // For width 3 at 1 bit: (3 + 31) / 32 * 4 = 4 bytes.
            return (width * bitsPerPixel + 31) / 32 * 4;
        }

        public static bool IsIndexedPixelFormat(PixelFormat pixelFormat)
        {
            return (pixelFormat & PixelFormat.Indexed) != 0;
        }

        public static bool IsAlphaPixelFormat(PixelFormat pixelFormat)
        {
            return Image.IsAlphaPixelFormat(pixelFormat);
        }

        public static TorreZoStatus CloneImage(int imageId, ref int cloneId)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            AddBitmap((Bitmap)bitmap.Clone(), ref cloneId, EntryState.TemporaryBitmap, null);
            return TorreZoStatus.OK;
        }

        /// <summary>
        /// Puts the image of newImageId in place of imageId's (the selected frame's, for a frame set)
        /// and frees newImageId. imageId stays the id of the image and is returned.
        /// </summary>
        public static int ReplaceImage(int imageId, int newImageId)
        {
            int index = FindEntry(imageId, true);
            int source = FindEntry(newImageId, false);
            if (index == -1)
            {
                // An unknown imageId leaves newImageId untouched and returns it.
                return newImageId;
            }
            // A missing new id, or one naming the same slot, changes nothing.
            if (source == -1 || source == index)
            {
                return imageId;
            }
            // The old image and its stream are freed before the new ones take their place.
            entries[index].Bitmap?.Dispose();
            entries[index].Source?.Dispose();
            entries[index].Bitmap = entries[source].Bitmap;
            entries[index].Handle = entries[source].Handle;
            entries[index].Source = entries[source].Source;
            entries[index].IsMarked = true;
            // The source slot is cleared without disposing anything, because its bitmap and stream
            // now belong to imageId. Its id becomes free.
            entries[source] = default(ImageSlot);
            return imageId;
        }

        /// <summary>Frees an id: its image, and for a frame set its loaded frames and their files.</summary>
        public static TorreZoStatus ReleaseImage(int imageId)
        {
            int index = FindEntry(imageId, false);
            if (index == -1)
            {
                return TorreZoStatus.InvalidParameter;
            }
            // A native set has no frame ids or files. An editable set frees each loaded frame id
            // and deletes each temporary file.
            if (!entries[index].Frames.IsNative && entries[index].Frames.FrameIds != null)
            {
                for (int i = 0; i < entries[index].Frames.FrameIds.Length; i++)
                {
                    if (entries[index].Frames.FrameIds[i] != 0)
                    {
                        ReleaseImage(entries[index].Frames.FrameIds[i]);
                    }
                    if (!string.IsNullOrEmpty(entries[index].Frames.FramePaths[i]) && File.Exists(entries[index].Frames.FramePaths[i]))
                    {
                        File.Delete(entries[index].Frames.FramePaths[i]);
                    }
                }
            }
            entries[index].Bitmap?.Dispose();
            entries[index].Source?.Dispose();
            // Id 0 marks the slot free for AllocateSlot to reuse.
            entries[index] = default(ImageSlot);
            return TorreZoStatus.OK;
        }

        public static EntryState GetSourceKind(int imageId)
        {
            int index = FindEntry(imageId, false);
            // An unknown id reads the same as a slot whose state is None.
            return index == -1 ? EntryState.None : entries[index].State;
        }

        public static TorreZoStatus GetWidth(int imageId, ref int width)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            width = bitmap.Width;
            return TorreZoStatus.OK;
        }

        public static TorreZoStatus GetHeight(int imageId, ref int height)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            height = bitmap.Height;
            return TorreZoStatus.OK;
        }

        public static TorreZoStatus GetHorizontalResolution(int imageId, ref float resolution)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            resolution = bitmap.HorizontalResolution;
            return TorreZoStatus.OK;
        }

        public static TorreZoStatus GetVerticalResolution(int imageId, ref float resolution)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            resolution = bitmap.VerticalResolution;
            return TorreZoStatus.OK;
        }

        /// <summary>Sets the image's DPI; releaseSource then treats the image as changed (ReleaseSourceFile).</summary>
        public static TorreZoStatus SetResolution(int imageId, float horizontal, float vertical, bool releaseSource)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            bitmap.SetResolution(horizontal, vertical);
            if (releaseSource)
            {
                ReleaseSourceFile(imageId);
            }
            return TorreZoStatus.OK;
        }

        public static PixelFormat GetPixelFormat(int imageId)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            return bitmap == null ? PixelFormat.Undefined : bitmap.PixelFormat;
        }

        public static TorreZoStatus GetPixelFormat(int imageId, ref PixelFormat pixelFormat)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            pixelFormat = bitmap.PixelFormat;
            return TorreZoStatus.OK;
        }

        public static int GetBitsPerPixel(PixelFormat pixelFormat)
        {
            return Image.GetPixelFormatSize(pixelFormat);
        }

        public static int GetBitDepth(int imageId)
        {
            return GetBitsPerPixel(GetPixelFormat(imageId));
        }

        public static TorreZoStatus GetBitCount(int imageId, ref int bitCount)
        {
            PixelFormat pixelFormat = PixelFormat.Undefined;
            TorreZoStatus status = GetPixelFormat(imageId, ref pixelFormat);
            if (status == TorreZoStatus.OK)
            {
                bitCount = GetBitsPerPixel(pixelFormat);
            }
            return status;
        }

        /// <summary>Pages of a frame set, or of the image itself along its first frame dimension.</summary>
        public static TorreZoStatus GetFrameCount(int imageId, ref int frameCount)
        {
            int index = FindEntry(imageId, false);
            if (index == -1)
            {
                return TorreZoStatus.InvalidParameter;
            }
            Bitmap bitmap = entries[index].Bitmap;
            if (bitmap == null)
            {
                // A slot without a bitmap reports the count stored for its frame set.
                frameCount = entries[index].Frames.FrameCount;
            }
            else
            {
                // For a single-frame image this is 1. A native set is counted on its own image.
                frameCount = bitmap.GetFrameCount(new FrameDimension(bitmap.FrameDimensionsList[0]));
            }
            return TorreZoStatus.OK;
        }

        public static bool IsMultiPageTiff(int imageId)
        {
            int index = FindEntry(imageId, false);
            return index != -1 && entries[index].IsMultiPageTiff;
        }

        public static bool IsAnimatedGif(int imageId)
        {
            int index = FindEntry(imageId, false);
            return index != -1 && entries[index].IsAnimatedGif;
        }

        /// <summary>Makes a page (0-based) of a multi-page TIFF the current one.</summary>
        public static TorreZoStatus SelectTiffPage(int imageId, int page)
        {
            return SetActiveFrame(imageId, page, "TIFF");
        }

        /// <summary>Makes a frame (0-based) of an animated GIF the current one.</summary>
        public static TorreZoStatus SelectGifFrame(int imageId, int frame)
        {
            return SetActiveFrame(imageId, frame, "GIF");
        }

        /// <summary>Selects a page of a native TIFF frame set on its own image.</summary>
        private static TorreZoStatus SelectNativeTiffPage(int imageId, int page)
        {
            return SelectNativeFrame(imageId, page, FrameDimension.Page);
        }

        /// <summary>Selects a frame of a native GIF frame set on its own image.</summary>
        private static TorreZoStatus SelectNativeGifFrame(int imageId, int frame)
        {
            return SelectNativeFrame(imageId, frame, FrameDimension.Time);
        }

        private static TorreZoStatus SelectNativeFrame(int imageId, int frame, FrameDimension dimension)
        {
            int index = FindEntry(imageId, false);
            if (index == -1 || entries[index].Bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            try
            {
                // GIFs use the dimension picked by GifFrames, as at load, so selection and
                // counting agree. A frame the image rejects returns InvalidParameter.
                entries[index].Bitmap.SelectActiveFrame(dimension.Equals(FrameDimension.Time) ? GifFrames(entries[index].Bitmap) : dimension, frame);
                return TorreZoStatus.OK;
            }
            catch (ArgumentException)
            {
                return TorreZoStatus.InvalidParameter;
            }
        }

        /// <summary>Locks an area of the image. Lock flag 4 (UserInputBuffer) reads into, or writes from, the caller's scan0.</summary>
        public static TorreZoStatus LockBits(int imageId, ref ColorPalettes.RECT rect, int flags, PixelFormat pixelFormat, ref ColorPalettes.BitmapData bitmapData)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            BitsLock bitsLock = new BitsLock { Bitmap = bitmap };
            try
            {
                // RightRect and Bottom are passed as the width and height of the area. The low two
                // bits of flags are the ImageLockMode read and write bits; bit 4 is handled here
                // and is never passed on.
                bitsLock.Locked = bitmap.LockBits(new Rectangle(rect.LeftRect, rect.Top, rect.RightRect, rect.Bottom), (ImageLockMode)(flags & 3), pixelFormat);
            }
            catch (ArgumentException)
            {
                return TorreZoStatus.InvalidParameter;
            }
            bitmapData.Width = bitsLock.Locked.Width;
            bitmapData.Height = bitsLock.Locked.Height;
            bitmapData.PixelFormat = pixelFormat;
            // With a caller buffer, GDI+ still locks its own memory. The pixels are copied between
            // that memory and the caller's scan0 at each end.
            if ((flags & 4) != 0)
            {
                bitsLock.UserBuffer = bitmapData.scan0;
                bitsLock.UserStride = bitmapData.stride;
                // Copying back to the image is deferred to UnlockBits and happens only when the
                // write bit is set.
                bitsLock.WriteBack = (flags & 2) != 0;
                if ((flags & 1) != 0)
                {
                    // The read bit fills the caller's buffer now.
                    CopyRows(bitsLock.Locked.Scan0, bitsLock.Locked.Stride, bitsLock.UserBuffer, bitsLock.UserStride, bitsLock.Locked);
                }
            }
            else
            {
                bitmapData.scan0 = bitsLock.Locked.Scan0;
                bitmapData.stride = bitsLock.Locked.Stride;
            }
            // The static table is shared across calls, so every access is locked.
            lock (locks)
            {
                // A lock is keyed by the scan0 the caller holds, so UnlockBits can find it from
                // bitmapData alone. A second lock with the same scan0 replaces the first entry.
                locks[bitmapData.scan0] = bitsLock;
            }
            return TorreZoStatus.OK;
        }

        public static TorreZoStatus UnlockBits(int imageId, ref ColorPalettes.BitmapData bitmapData)
        {
            BitsLock bitsLock;
            lock (locks)
            {
                if (!locks.TryGetValue(bitmapData.scan0, out bitsLock))
                {
                    return TorreZoStatus.InvalidParameter;
                }
                // The entry is removed before the copy, so a second unlock of the same scan0
                // returns InvalidParameter.
                locks.Remove(bitmapData.scan0);
            }
            if (bitsLock.WriteBack)
            {
                // This must run before UnlockBits, after which the locked Scan0 is no longer
                // valid.
                CopyRows(bitsLock.UserBuffer, bitsLock.UserStride, bitsLock.Locked.Scan0, bitsLock.Locked.Stride, bitsLock.Locked);
            }
            bitsLock.Bitmap.UnlockBits(bitsLock.Locked);
            ArrayUtils.Unpin(bitmapData.scan0);
            return TorreZoStatus.OK;
        }

        /// <summary>Locks the whole image for reading and writing in its own format; bits receives the first row.</summary>
        public static TorreZoStatus LockImageBits(int imageId, ref IntPtr bits)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            ColorPalettes.RECT rect = new ColorPalettes.RECT { RightRect = bitmap.Width, Bottom = bitmap.Height };
            ColorPalettes.BitmapData bitmapData = default(ColorPalettes.BitmapData);
            // Flags 3 means read and write with no caller buffer, so bits points into GDI+'s own
            // memory.
            TorreZoStatus status = LockBits(imageId, ref rect, 3, bitmap.PixelFormat, ref bitmapData);
            bits = bitmapData.scan0;
            return status;
        }

        public static void ReleaseImageBits(IntPtr bits)
        {
            ColorPalettes.BitmapData bitmapData = new ColorPalettes.BitmapData { scan0 = bits };
            // Locks are found by their pointer, so the id passed here is 0.
            UnlockBits(0, ref bitmapData);
        }

        private static unsafe void CopyRows(IntPtr from, int fromStride, IntPtr to, int toStride, BitmapData area)
        {
            // Strides may differ between the two buffers; only each row's pixel bytes are copied.
            int rowBytes = (area.Width * GetBitsPerPixel(area.PixelFormat) + 7) / 8;
            for (int y = 0; y < area.Height; y++)
            {
                Buffer.MemoryCopy((byte*)from + (long)y * fromStride, (byte*)to + (long)y * toStride, rowBytes, rowBytes);
            }
        }

        public static TorreZoStatus SetImagePalette(int imageId, ref ColorPalettes.ColorPaletteARGB palette)
        {
            ColorPalettes.ColorPalette values = new ColorPalettes.ColorPalette { flags = palette.flags, Count = palette.Count, Entries = new int[256] };
            for (int i = 0; i < palette.Count; i++)
            {
                ColorPalettes.ColorARGB entry = palette.Entries[i];
                // Packs each entry into one ARGB int, as GDI+ palettes hold them.
                values.Entries[i] = Color.FromArgb(entry.Alpha, entry.Red, entry.Green, entry.Blue).ToArgb();
            }
            return SetImagePalette(imageId, ref values);
        }

        /// <summary>Sets the palette (with its flags) through GDI+.</summary>
        public static TorreZoStatus SetImagePalette(int imageId, ref ColorPalettes.ColorPalette palette)
        {
            // The flat API is used because System.Drawing's ColorPalette does not let its Flags be
            // set.
            IntPtr handle = GetEntryHandle(imageId);
            if (handle == IntPtr.Zero)
            {
                return TorreZoStatus.InvalidParameter;
            }
            // The GDI+ ColorPalette layout is a 4-byte flags field, a 4-byte count, then 4 bytes
            // per ARGB entry. For example, 256 colours need 1032 bytes.
            IntPtr native = Marshal.AllocHGlobal(8 + 4 * palette.Count);
            try
            {
                Marshal.WriteInt32(native, 0, (int)palette.flags);
                Marshal.WriteInt32(native, 4, palette.Count);
                Marshal.Copy(palette.Entries, 0, native + 8, palette.Count);
                return (TorreZoStatus)GdiPlusNative.GdipSetImagePalette(handle, native);
            }
            finally
            {
                // The buffer is freed whether or not the call succeeds.
                Marshal.FreeHGlobal(native);
            }
        }

        public static TorreZoStatus GetImagePalette(int imageId, ref ColorPalettes.ColorPaletteARGB palette)
        {
            ColorPalettes.ColorPalette values = default(ColorPalettes.ColorPalette);
            TorreZoStatus status = GetImagePalette(imageId, ref values);
            if (status == TorreZoStatus.OK)
            {
                palette.Initialize();
                palette.flags = values.flags;
                palette.Count = values.Count;
                for (int i = 0; i < values.Count; i++)
                {
                    Color color = Color.FromArgb(values.Entries[i]);
                    palette.Entries[i] = new ColorPalettes.ColorARGB { Alpha = color.A, Red = color.R, Green = color.G, Blue = color.B };
                }
            }
            return status;
        }

        public static TorreZoStatus GetImagePalette(int imageId, ref ColorPalettes.ColorPalette palette)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            // Palette returns a copy. A non-indexed image gives no entries, so Count is 0.
            System.Drawing.Imaging.ColorPalette source = bitmap.Palette;
            palette.Initialize();
            palette.flags = (PaletteFlags)source.Flags;
            // The count is capped at 256 to fit Entries.
            palette.Count = Math.Min(source.Entries.Length, 256);
            for (int i = 0; i < palette.Count; i++)
            {
                palette.Entries[i] = source.Entries[i].ToArgb();
            }
            return TorreZoStatus.OK;
        }

        public static TorreZoStatus GetMetadataCount(int imageId, ref int count)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            count = bitmap.PropertyIdList.Length;
            return TorreZoStatus.OK;
        }

        /// <summary>The metadata item at a 1-based index, of count items.</summary>
        public static ColorFilter GetMetadataItem(int imageId, int index, int count)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            PropertyItem[] items = bitmap == null ? new PropertyItem[0] : bitmap.PropertyItems;
            // The index is 1-based. An unknown id or an index out of range returns null.
            if (index < 1 || index > items.Length)
            {
                return null;
            }
            PropertyItem item = items[index - 1];
            return new ColorFilter { TagId = item.Id, TagType = (TagType)item.Type, Length = item.Len, Value = item.Value };
        }

        public static TorreZoStatus AddMetadataItem(int imageId, Tags tag, TagType type, int length, byte[] value, bool releaseSource)
        {
            // The value is cut or zero-padded to length. For example, length 6 with 4 bytes of
            // value adds 2 zero bytes.
            byte[] data = new byte[length];
            Array.Copy(value, data, Math.Min(length, value.Length));
            return WriteTag(imageId, (int)tag, (short)type, data, releaseSource);
        }

        /// <summary>Writes a tag of whole numbers (PropertyTagTypeLong) given as a comma-separated list.</summary>
        private static TorreZoStatus WriteLongTag(int imageId, Tags tag, string values, bool releaseSource, bool reserved)
        {
            List<byte> data = new List<byte>();
            foreach (string value in values.Split(','))
            {
                // Val reads a leading number and gives 0 for text without one; the cast drops any
                // fraction. "1,2.7" gives 8 bytes: 1 and 2.
                data.AddRange(BitConverter.GetBytes((int)Conversion.Val(value)));
            }
            return WriteTag(imageId, (int)tag, 4, data.ToArray(), releaseSource);
        }

        /// <summary>Writes a tag holding one short (PropertyTagTypeShort) given as text.</summary>
        private static TorreZoStatus WriteShortTag(int imageId, Tags tag, string value, bool releaseSource)
        {
            // One 2-byte short (type 3). A value with a fraction is cut to its whole part.
            return WriteTag(imageId, (int)tag, 3, BitConverter.GetBytes((short)Conversion.Val(value)), releaseSource);
        }

        /// <summary>Writes a text tag: a user comment as EXIF's ASCII-prefixed undefined type, others as ASCII.</summary>
        private static TorreZoStatus WriteTextTag(int imageId, Tags tag, string text, bool releaseSource)
        {
            if (tag == Tags.TagExifUserComment)
            {
                // An EXIF user comment starts with an 8-byte character code and needs no
                // terminator. Characters outside ASCII become '?'.
                return WriteTag(imageId, (int)tag, 7, Encoding.ASCII.GetBytes("ASCII\0\0\0" + text), releaseSource);
            }
            // ASCII (type 2) counts the closing NUL in its length.
            return WriteTag(imageId, (int)tag, 2, Encoding.ASCII.GetBytes(text + "\0"), releaseSource);
        }

        private static TorreZoStatus WriteTag(int imageId, int tagId, short type, byte[] value, bool releaseSource)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            // PropertyItem has no public constructor, so an uninitialized instance is filled in.
            PropertyItem item = (PropertyItem)FormatterServices.GetUninitializedObject(typeof(PropertyItem));
            item.Id = tagId;
            item.Type = type;
            item.Len = value.Length;
            item.Value = value;
            try
            {
                // Any rejection maps to GenericError. The source is released only after the tag is
                // set.
                bitmap.SetPropertyItem(item);
            }
            catch (Exception)
            {
                return TorreZoStatus.GenericError;
            }
            if (releaseSource)
            {
                ReleaseSourceFile(imageId);
            }
            return TorreZoStatus.OK;
        }

        private static byte[] TagValue(Image image, int tagId)
        {
            // The id list is checked first, because GetPropertyItem throws for a tag the image
            // lacks. A missing tag returns null.
            return Array.IndexOf(image.PropertyIdList, tagId) < 0 ? null : image.GetPropertyItem(tagId).Value;
        }

        /// <summary>
        /// Draws the image into a rectangle of a device context given in inches (the printer's
        /// page), scaled by the context's resolution. A GDI+ interpolation mode other
        /// than nearest neighbour (5) stretches in HALFTONE mode; smoothing and pixel offset have
        /// no GDI counterpart for a bitmap copy.
        /// </summary>
        public static TorreZoStatus DrawImageOnHdc(int imageId, IntPtr hdc, float x, float y, float width, float height, int smoothingMode, int interpolationMode, int pixelOffsetMode)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            // Drawn through GDI: the device context is held by its Graphics (a printer page's
            // GetHdc), so the image goes in through a memory DC rather than a second Graphics.
            // The handle is made from a copy: libgdiplus makes it from the first frame of a multi-page image.
            IntPtr hBitmap;
            using (Bitmap frame = new Bitmap(bitmap))
            {
                hBitmap = frame.GetHbitmap();
            }
            IntPtr memoryDc = GdiNative.CreateCompatibleDC(hdc);
            IntPtr previous = GdiNative.SelectObject(memoryDc, hBitmap);
            // 3 is COLORONCOLOR and 4 is HALFTONE.
            GdiNative.SetStretchBltMode(hdc, interpolationMode == 5 ? 3 : 4);
            // 88 and 90 are LOGPIXELSX and LOGPIXELSY. At 600 dpi, x = 1.5 inches becomes 900
            // pixels.
            int dpiX = GdiNative.GetDeviceCaps(hdc, 88);
            int dpiY = GdiNative.GetDeviceCaps(hdc, 90);
            // The whole bitmap is the source, stretched to the target rectangle. A zero return
            // gives Win32Error.
            int drawn = GdiNative.StretchBlt(hdc, (int)Math.Round(x * dpiX), (int)Math.Round(y * dpiY), (int)Math.Round(width * dpiX), (int)Math.Round(height * dpiY), memoryDc, 0, 0, bitmap.Width, bitmap.Height, GdiNative.SourceCopyRop);
            // The bitmap must be deselected from the memory DC before that DC and the bitmap are
            // deleted.
            GdiNative.SelectObject(memoryDc, previous);
            GdiNative.DeleteDC(memoryDc);
            GdiNative.DeleteObject(hBitmap);
            return drawn != 0 ? TorreZoStatus.OK : TorreZoStatus.Win32Error;
        }

        private static string GetMimeType(DocumentFormat format)
        {
            Guid formatId = GetImageFormat(format).Guid;
            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
            {
                if (codec.FormatID == formatId)
                {
                    return codec.MimeType;
                }
            }
            // A format with no encoder gives an empty string.
            return "";
        }

        /// <summary>A FreeImage copy of the image (1, 4 and 8 bits with their palette, else 24 or 32 bits); free it with FreeImageApi.Unload.</summary>
        private static unsafe TorreZoStatus CreateBitmap(ref IntPtr dib, int imageId)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            PixelFormat format = bitmap.PixelFormat;
            int bpp = GetBitsPerPixel(format);
            if ((format & PixelFormat.Indexed) == 0)
            {
                // 32bppRgb goes to 32 bits together with the alpha formats. Every other direct
                // format goes to 24 bits.
                bool alpha = Image.IsAlphaPixelFormat(format) || format == PixelFormat.Format32bppRgb;
                format = alpha ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb;
                bpp = alpha ? 32 : 24;
            }
            dib = FreeImageApi.Allocate(bitmap.Width, bitmap.Height, bpp, 0xFF0000, 0xFF00, 0xFF);
            if (dib == IntPtr.Zero)
            {
                return TorreZoStatus.OutOfMemory;
            }
            // Locking in the chosen format lets GDI+ convert, for instance 16-bit pixels to 24.
            BitmapData locked = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, format);
            try
            {
                int rowBytes = (bitmap.Width * bpp + 7) / 8;
                for (int y = 0; y < bitmap.Height; y++)
                {
                    // FreeImage keeps its rows bottom-up.
                    Buffer.MemoryCopy((byte*)locked.Scan0 + (long)y * locked.Stride, (byte*)FreeImageApi.GetScanLine(dib, bitmap.Height - 1 - y), rowBytes, rowBytes);
                }
            }
            finally
            {
                bitmap.UnlockBits(locked);
            }
            if (bpp <= 8)
            {
                Color[] colors = bitmap.Palette.Entries;
                byte* quad = (byte*)FreeImageApi.GetPalette(dib);
                // Bounded by both the palette and 2^bpp; at 4 bits that is at most 16 entries. The
                // fourth byte of each quad is not written.
                for (int i = 0; i < colors.Length && i < 1 << bpp; i++)
                {
                    quad[4 * i] = colors[i].B;
                    quad[4 * i + 1] = colors[i].G;
                    quad[4 * i + 2] = colors[i].R;
                }
            }
            // Dots per inch to dots per metre: 96 / 0.0254 = 3779.5, rounded to 3780.
            FreeImageApi.SetDotsPerMeterX(dib, (uint)Math.Round(bitmap.HorizontalResolution / 0.0254));
            FreeImageApi.SetDotsPerMeterY(dib, (uint)Math.Round(bitmap.VerticalResolution / 0.0254));
            return TorreZoStatus.OK;
        }

        /// <summary>
        /// Copies a FreeImage bitmap (a page of a paged stream) into a new 32-bit id. The copy
        /// leaves the page free, so releasePage is set: the caller gives it back.
        /// </summary>
        private static unsafe TorreZoStatus ConvertToBitmap(ref IntPtr dib, ref int newImageId, ref bool releasePage, bool keepStream, IntPtr stream)
        {
            // ConvertTo32Bits returns a new bitmap. dib itself is left for the caller to free.
            IntPtr converted = FreeImageApi.ConvertTo32Bits(dib);
            if (converted == IntPtr.Zero)
            {
                return TorreZoStatus.OutOfMemory;
            }
            int width = FreeImageApi.GetWidth(converted);
            int height = FreeImageApi.GetHeight(converted);
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData locked = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < height; y++)
            {
                // FreeImage rows run bottom-up, so row y comes from scan line height - 1 - y. Each
                // row is width * 4 bytes.
                Buffer.MemoryCopy((byte*)FreeImageApi.GetScanLine(converted, height - 1 - y), (byte*)locked.Scan0 + (long)y * locked.Stride, width * 4, width * 4);
            }
            bitmap.UnlockBits(locked);
            FreeImageApi.Unload(converted);
            AddBitmap(bitmap, ref newImageId, EntryState.bitmap, null);
            releasePage = true;
            return TorreZoStatus.OK;
        }
    }
}
