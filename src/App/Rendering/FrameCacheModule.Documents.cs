/*
 * Keeps the bookkeeping for a static image cache held in the shared entries array, whose live
 * length is entryCount. It covers lookup by id or handle, state and handle updates, format
 * detection, and editing of multipage TIFF and animated GIF frame sets. A frame set is either
 * native, where the library selects pages on the container or its stream, or editable, where each
 * frame lives in its own temporary file. An editable frame is loaded into a separate cache slot
 * only while selected, and that slot's id is kept in FrameIds at the CurrentFrame index.
 * SetActiveFrame flushes the old frame through FlushFrameChanges before loading the new one, and
 * insert, delete and swap keep the five parallel per-frame arrays aligned and move CurrentFrame
 * with the frame it pointed at. Lookups give -1, null or a zero handle for an id that isn't
 * cached.
 */
using System;
using TorreZo;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;

namespace App.Rendering
{
    internal sealed partial class FrameCacheModule
    {

        /// <summary>
        /// Searches the first entryCount slots in order for the slot whose Id equals imageId, and
        /// returns -1 for id 0 or no match. With followFrames set on a TIFF or GIF frame set, it
        /// returns the slot that holds the pixels instead. For a native set in the Native state
        /// that is the container itself; otherwise it is the slot of the selected frame, found by a
        /// recursive call without following.
        /// </summary>
        private static int FindEntry(int imageId, bool followFrames = false)
        {
            int index = -1;
            // Id 0 is what ReleaseImage leaves in a freed slot (RemoveEmptyEntries depends on it),
            // so 0 is never searched for and can't match a freed slot.
            if (imageId != 0)
            {
                // With entryCount 0, lastIndex is -1 and the loop body never runs, so the null
                // entries array that RemoveEmptyEntries leaves behind is never indexed.
                int lastIndex = checked(entryCount - 1);
                for (int i = 0; i <= lastIndex; i = checked(i + 1))
                {
                    if (imageId == entries[i].Id)
                    {
                        if (followFrames & (entries[i].IsMultiPageTiff | entries[i].IsAnimatedGif))
                        {
                            // A frame set with no frames ends the search with index still -1, even
                            // though the container slot itself matched.
                            if (entries[i].Frames.FrameCount <= 0)
                                break;
                            // Both operands of & are always evaluated. For an editable set whose
                            // selected FrameIds value is 0 (frame not loaded), the recursive call
                            // gets id 0 and returns -1. With CurrentFrame at -1 the result also
                            // stays -1.
                            if (entries[i].Frames.IsNative & entries[i].State == EntryState.Native)
                                index = i;
                            else if (entries[i].Frames.CurrentFrame >= 0)
                                index = FindEntry(entries[i].Frames.FrameIds[entries[i].Frames.CurrentFrame], false);
                            break;
                        }
                        // Plain images, and frame sets when followFrames is false, return the
                        // matching slot itself.
                        index = i;
                        break;
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// Reverse lookup by the native handle stored in a slot. The first match in array order
        /// wins, and -1 means no slot holds that handle.
        /// </summary>
        private static int FindEntryByHandle(System.IntPtr handle)
        {
            int result = -1;
            int lastIndex = checked(entryCount - 1);
            for (int i = 0; i <= lastIndex; i = checked(i + 1))
            {
                if (handle == entries[i].Handle)
                {
                    result = i;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Puts the first slot with this id into the Pending state and stores the handle. An
        /// unknown id changes nothing and reports nothing.
        /// </summary>
        private static void SetPendingHandle(int imageId, nint handle)
        {
            int lastIndex = checked(entryCount - 1);
            for (int i = 0; i <= lastIndex; i = checked(i + 1))
            {
                if (imageId == entries[i].Id)
                {
                    entries[i].State = EntryState.Pending;
                    entries[i].PendingHandle = handle;
                    break;
                }
            }
        }

        /// <summary>
        /// Records a stream handle and the Stream state for the first slot with this id. An unknown
        /// id changes nothing.
        /// </summary>
        private static void SetStreamHandle(int imageId, nint streamHandle)
        {
            int lastIndex = checked(entryCount - 1);
            for (int i = 0; i <= lastIndex; i = checked(i + 1))
            {
                if (imageId == entries[i].Id)
                {
                    entries[i].State = EntryState.Stream;
                    entries[i].StreamHandle = streamHandle;
                    break;
                }
            }
        }

        /// <summary>
        /// The StreamPage state keeps both the parent multipage stream and one locked page.
        /// SetActiveFrame calls this on the cache slot it has just made from that page.
        /// </summary>
        private static void SetStreamHandles(int imageId, nint streamHandle, nint pageHandle)
        {
            int lastIndex = checked(entryCount - 1);
            for (int i = 0; i <= lastIndex; i = checked(i + 1))
            {
                if (imageId == entries[i].Id)
                {
                    entries[i].State = EntryState.StreamPage;
                    entries[i].StreamHandle = streamHandle;
                    entries[i].PageHandle = pageHandle;
                    break;
                }
            }
        }

        /// <summary>
        /// Stores only the format and leaves the state untouched. ResolveDocumentFormat reads this
        /// field back for slots that have no bitmap.
        /// </summary>
        private static void SetDocumentFormat(int imageId, DocumentFormat format)
        {
            int lastIndex = checked(entryCount - 1);
            for (int i = 0; i <= lastIndex; i = checked(i + 1))
            {
                if (imageId == entries[i].Id)
                {
                    entries[i].Format = format;
                    break;
                }
            }
        }

        /// <summary>
        /// Empties the whole cache: the loop runs until entryCount reaches 0, and entries ends as
        /// null.
        /// </summary>
        private static void RemoveEmptyEntries()
        {
            // Works from the end of the array backwards. A slot with a live id is handed to ReleaseImage,
            // and the loop relies on ReleaseImage clearing that id to 0 on a later pass. A slot already at
            // 0 is dropped by shrinking the array by one.
            while (entryCount > 0)
            {
                if (entries[checked(entryCount - 1)].Id != 0)
                {
                    ReleaseImage(entries[checked(entryCount - 1)].Id);
                }
                else
                {
                    // Shrinking keeps the leading slots. For example, with 3 slots and the last
                    // one freed, entries becomes a 2-element array holding slots 0 and 1.
                    entryCount = checked(entryCount - 1);
                    // When the final slot goes, entries becomes null rather than an empty array,
                    // so every other loop here depends on entryCount being 0 before it touches
                    // entries.
                    if (entryCount > 0)
                        entries = (ImageSlot[])Utils.CopyArray((Array)entries, (Array)new ImageSlot[checked(entryCount - 1 + 1)]);
                    else
                        entries = null;
                }
            }
        }

        /// <summary>
        /// Returns true only for a palette of exactly 256 entries where entry i has red, green and
        /// blue all equal to i, an ascending gray ramp from 0 to 255. An unknown id, a failed
        /// palette read, any other size, or any entry off the ramp returns false. Alpha is not
        /// checked.
        /// </summary>
        public static bool IsGrayscalePalette(int imageId)
        {
            checked {
                ColorPalettes.ColorPaletteARGB palette = default(ColorPalettes.ColorPaletteARGB);
                bool result = false;
                // && short-circuits, so the palette is read only for a cached id, and its size is
                // checked only after the read reports OK.
                if (FindEntry(imageId, false) != -1 && GetImagePalette(imageId, ref palette) == TorreZo.TorreZoStatus.OK && palette.Count == 256)
                {
                    result = true;
                    int lastIndex = palette.Count - 1;
                    for (int i = 0; i <= lastIndex; i = unchecked(i + 1))
                    {
                        // For example, entry 10 must be (10,10,10). An entry (10,10,11) sets false
                        // and stops the loop at that point.
                        if (!(palette.Entries[i].Blue == i & palette.Entries[i].Red == i & palette.Entries[i].Green == i))
                        {
                            result = false;
                            break;
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Returns only the format and drops the status. An unknown id yields DocumentFormatUNKNOWN
        /// because ResolveDocumentFormat sets that before looking anything up.
        /// </summary>
        internal static DocumentFormat GetDocumentFormat(int imageId)
        {
            DocumentFormat result = default;
            ResolveDocumentFormat(imageId, ref result);
            return result;
        }

        /// <summary>
        /// Setting the format to UNKNOWN first means every path that finds no match returns it. The
        /// status becomes InvalidParameter only for an id that isn't cached.
        /// </summary>
        private static TorreZo.TorreZoStatus ResolveDocumentFormat(int imageId, ref DocumentFormat format)
        {
            format = TorreZo.DocumentFormat.DocumentFormatUNKNOWN;
            int index = FindEntry(imageId, false);
            TorreZo.TorreZoStatus result = default;
            if (index != -1)
            {
                // An editable multipage TIFF or GIF holds no bitmap of its own (its frames do), so
                // it gives the format it was made as. Any other entry is told by its bitmap.
                if (entries[index].Bitmap == null)
                    format = entries[index].Format;
                else if (result == TorreZo.TorreZoStatus.OK)
                {
                    // The tests are independent ifs on RawFormat.Guid. Each ImageFormat Guid is
                    // distinct, so at most one assignment runs, and a raw format outside this list
                    // leaves UNKNOWN.
                    if (ImageFormat.Bmp.Guid == entries[index].Bitmap.RawFormat.Guid)
                    {
                        format = TorreZo.DocumentFormat.DocumentFormatBMP;
                    }
                    if (ImageFormat.Emf.Guid == entries[index].Bitmap.RawFormat.Guid)
                    {
                        format = TorreZo.DocumentFormat.DocumentFormatEMF;
                    }
                    if (ImageFormat.Exif.Guid == entries[index].Bitmap.RawFormat.Guid)
                    {
                        format = TorreZo.DocumentFormat.DocumentFormatEXIF;
                    }
                    if (ImageFormat.Gif.Guid == entries[index].Bitmap.RawFormat.Guid)
                    {
                        format = TorreZo.DocumentFormat.DocumentFormatGIF;
                    }
                    if (ImageFormat.Icon.Guid == entries[index].Bitmap.RawFormat.Guid)
                    {
                        format = TorreZo.DocumentFormat.DocumentFormatICO;
                    }
                    if (ImageFormat.Jpeg.Guid == entries[index].Bitmap.RawFormat.Guid)
                    {
                        format = TorreZo.DocumentFormat.DocumentFormatJPEG;
                    }
                    // MemoryBmp is the raw format GDI+ gives a bitmap created in memory rather
                    // than decoded from a file.
                    if (ImageFormat.MemoryBmp.Guid == entries[index].Bitmap.RawFormat.Guid)
                    {
                        format = TorreZo.DocumentFormat.DocumentFormatMemoryBMP;
                    }
                    if (ImageFormat.Png.Guid == entries[index].Bitmap.RawFormat.Guid)
                    {
                        format = TorreZo.DocumentFormat.DocumentFormatPNG;
                    }
                    if (ImageFormat.Tiff.Guid == entries[index].Bitmap.RawFormat.Guid)
                    {
                        format = TorreZo.DocumentFormat.DocumentFormatTIFF;
                    }
                    if (ImageFormat.Wmf.Guid == entries[index].Bitmap.RawFormat.Guid)
                    {
                        format = TorreZo.DocumentFormat.DocumentFormatWMF;
                    }
                }
            }
            else
                result = TorreZo.TorreZoStatus.InvalidParameter;
            return result;
        }

        /// <summary>
        /// Success returns the default status with pageCount filled in. An id that isn't cached
        /// returns InvalidParameter.
        /// </summary>
        internal static TorreZo.TorreZoStatus GetPageCount(int imageId, ref int pageCount)
        {
            int index = FindEntry(imageId, false);
            TorreZo.TorreZoStatus result = default;
            if (index != -1)
            {
                // Counts pages along FrameDimension.Page of the cached Bitmap (a frame set built
                // without one counts its frames). When the entry is missing, pageCount is left
                // untouched.
                pageCount = entries[index].Bitmap?.GetFrameCount(FrameDimension.Page) ?? entries[index].Frames.FrameCount;
            }
            else
            {
                result = TorreZo.TorreZoStatus.InvalidParameter;
            }
            return result;
        }

        /// <summary>
        /// Unloads the selected frame of a frame set before another frame is selected. If that
        /// frame's slot is marked, its image is saved to a fresh temp file (LZW TIFF for "TIFF",
        /// PNG for "GIF"), the old frame file is deleted, and the stored path is replaced. An
        /// unmarked frame is only released. Either way FrameIds at that index becomes 0 and
        /// CurrentFrame becomes -1, so the next selection reloads the frame from its path.
        /// </summary>
        private static void FlushFrameChanges(int imageId, string formatName)
        {
            int lastIndex = checked(entryCount - 1);
            for (int i = 0; i <= lastIndex; i = checked(i + 1))
            {
                if (imageId == entries[i].Id)
                {
                    // With no frame selected there is nothing to flush, and this also keeps the -1
                    // index out of the array reads below.
                    if (entries[i].Frames.CurrentFrame < 0)
                        break;
                    if (entries[i].Frames.FrameCount > 0 && entries[i].Frames.FrameIds[entries[i].Frames.CurrentFrame] != 0)
                    {
                        bool frameModified = false;
                        // For a native set the marked flag is never read, so its frame slot is
                        // only released.
                        if (!entries[i].Frames.IsNative)
                        {
                            int frameIndex = FindEntry(entries[i].Frames.FrameIds[entries[i].Frames.CurrentFrame], false);
                            if (frameIndex != -1)
                                frameModified = entries[frameIndex].IsMarked;
                        }
                        if (frameModified)
                        {
                            // The new file is written before the old one is touched, so a failed
                            // save leaves the old file and its stored path as they were.
                            string tempPath = ArrayUtils.GetTempFilePath();
                            TorreZo.TorreZoStatus status = default;
                            // Format names are compared case-sensitively. A name other than "TIFF"
                            // or "GIF" makes no save call.
                            if (Operators.CompareString(formatName, "TIFF", false) == 0)
                            {
                                status = SaveAsTiffCompressionType(entries[i].Frames.FrameIds[entries[i].Frames.CurrentFrame], tempPath, TorreZo.TiffCompression.TiffCompressionLZW, true);
                            }
                            else if (Operators.CompareString(formatName, "GIF", false) == 0)
                            {
                                status = SaveAsPng(entries[i].Frames.FrameIds[entries[i].Frames.CurrentFrame], tempPath, true);
                            }
                            // The frame slot is released whatever the save result. Only a
                            // successful save deletes the old file and points the path at
                            // tempPath.
                            ReleaseImage(entries[i].Frames.FrameIds[entries[i].Frames.CurrentFrame]);
                            if (status == TorreZo.TorreZoStatus.OK)
                            {
                                FileSystem.Kill(entries[i].Frames.FramePaths[entries[i].Frames.CurrentFrame]);
                                entries[i].Frames.FramePaths[entries[i].Frames.CurrentFrame] = tempPath;
                            }
                        }
                        else
                            ReleaseImage(entries[i].Frames.FrameIds[entries[i].Frames.CurrentFrame]);
                        // Clearing the id and the selection together leaves the set with nothing
                        // loaded and nothing selected.
                        entries[i].Frames.FrameIds[entries[i].Frames.CurrentFrame] = 0;
                        entries[i].Frames.CurrentFrame = -1;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Saves the selected frame unconditionally, drops it, then reselects it through SelectTiffPage, so it
        /// is reloaded from the new file.
        /// </summary>
        private static void FlushCurrentFrame(int imageId)
        {
                int lastIndex = checked(entryCount - 1);
                for (int i = 0; i <= lastIndex; i = checked(i + 1))
                {
                    if (imageId == entries[i].Id)
                    {
                        // No selected frame means nothing to save, and the loop ends here.
                        if (entries[i].Frames.CurrentFrame < 0)
                            break;
                        if (entries[i].Frames.FrameCount > 0 && entries[i].Frames.FrameIds[entries[i].Frames.CurrentFrame] != 0)
                        {
                            string tempPath = ArrayUtils.GetTempFilePath();
                            // Unlike FlushFrameChanges, this saves as LZW TIFF whatever kind the
                            // set is and whether or not the frame is marked. If the save fails,
                            // nothing is changed and the frame stays loaded and selected.
                            if (SaveAsTiffCompressionType(entries[i].Frames.FrameIds[entries[i].Frames.CurrentFrame], tempPath, TorreZo.TiffCompression.TiffCompressionLZW, true) == TorreZo.TorreZoStatus.OK)
                            {
                                // The index is kept before CurrentFrame is cleared, because SelectTiffPage
                                // needs it afterwards to select the same frame again.
                                int selectedFrame = entries[i].Frames.CurrentFrame;
                                // The order matters: release the slot, delete the old file, point
                                // the path at the new file, then clear the id and selection.
                                // Reselection therefore starts from the same empty state that
                                // FlushFrameChanges leaves.
                                ReleaseImage(entries[i].Frames.FrameIds[entries[i].Frames.CurrentFrame]);
                                FileSystem.Kill(entries[i].Frames.FramePaths[entries[i].Frames.CurrentFrame]);
                                entries[i].Frames.FramePaths[entries[i].Frames.CurrentFrame] = tempPath;
                                entries[i].Frames.FrameIds[entries[i].Frames.CurrentFrame] = 0;
                                entries[i].Frames.CurrentFrame = -1;
                                SelectTiffPage(imageId, selectedFrame);
                            }
                        }
                        break;
                    }
                }
        }

        /// <summary>
        /// Resolves the id the same way FindEntry does with followFrames, but returns a native
        /// Handle. A native set in the Native state gives its own handle; otherwise the call
        /// recurses on the selected frame's id. An unknown id, an empty frame set, or an editable
        /// set with nothing selected gives a zero handle.
        /// </summary>
        internal static nint GetEntryHandle(int imageId)
        {
            int lastIndex = checked(entryCount - 1);
            for (int i = 0; i <= lastIndex; i = checked(i + 1))
            {
                if (imageId == entries[i].Id)
                {
                    if (entries[i].IsMultiPageTiff | entries[i].IsAnimatedGif) {
                        if (entries[i].Frames.FrameCount <= 0)
                            break;
                        if (entries[i].Frames.IsNative & entries[i].State == EntryState.Native)
                            return entries[i].Handle;
                        else if (entries[i].Frames.CurrentFrame >= 0)
                            return GetEntryHandle(entries[i].Frames.FrameIds[entries[i].Frames.CurrentFrame]);
                        break;
                    }
                    // A plain image, not a TIFF or GIF frame set, returns its own stored handle
                    // directly.
                    return entries[i].Handle;
                }
            }
            return default(nint);
        }

        /// <summary>
        /// Mirror of GetEntryHandle that returns the Bitmap: the container's for a native set in
        /// the Native state, the selected frame's otherwise. It returns null in the same cases
        /// where GetEntryHandle returns zero.
        /// </summary>
        internal static Bitmap GetEntryBitmap(int imageId)
        {
            checked
            {
                int lastIndex = entryCount - 1;
                for (int i = 0; i <= lastIndex; i = unchecked(i + 1))
                {
                    if (imageId == entries[i].Id)
                    {
                        if (entries[i].IsMultiPageTiff | entries[i].IsAnimatedGif)
                        {
                            if (entries[i].Frames.FrameCount <= 0)
                                break;
                            if (entries[i].Frames.IsNative & entries[i].State == EntryState.Native)
                                return entries[i].Bitmap;
                            else if (entries[i].Frames.CurrentFrame >= 0)
                                return GetEntryBitmap(entries[i].Frames.FrameIds[entries[i].Frames.CurrentFrame]);
                            break;
                        }
                        return entries[i].Bitmap;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Maps an id to the id whose slot holds the pixels currently being edited. Unknown ids,
        /// plain images and native sets in the Native state map to themselves. An editable set maps
        /// to FrameIds[CurrentFrame], and a set with no frames maps to 0, which FindEntry never
        /// matches.
        /// </summary>
        private static int GetCurrentFrameId(int imageId)
        {
            int result = imageId;
            int lastIndex = checked(entryCount - 1);
            for (int i = 0; i <= lastIndex; i = checked(i + 1))
            {
                if (imageId == entries[i].Id)
                {
                    if (!(entries[i].IsMultiPageTiff | entries[i].IsAnimatedGif))
                        break;
                    // A native set that isn't in the Native state (for example Stream) is treated
                    // like an editable one here and maps to its selected frame's id.
                    if (!(entries[i].Frames.IsNative & entries[i].State == EntryState.Native))
                    {
                        if (entries[i].Frames.FrameCount > 0)
                            result = entries[i].Frames.FrameIds[entries[i].Frames.CurrentFrame];
                        else
                            result = 0;
                    }
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Does two things. First, a native TIFF or GIF set in the Native state with fewer than two
        /// pages stops being treated as a multipage TIFF, and its path, id and format arrays are
        /// dropped. Second, it sets IsMarked on the slot that holds the current pixels;
        /// FlushFrameChanges reads that flag to decide whether the frame must be saved when the
        /// selection moves.
        /// </summary>
        private static void ReleaseSourceFile(int imageId)
        {
            int index = FindEntry(imageId, false);
            int pageCount = default;
            // && keeps entries from being indexed with -1. The remaining flag tests use &, so they
            // are all evaluated.
            if (index >= 0 && (entries[index].IsMultiPageTiff | entries[index].IsAnimatedGif) & entries[index].Frames.IsNative & entries[index].State == EntryState.Native)
            {
                if (entries[index].IsMultiPageTiff)
                {
                    GetPageCount(imageId, ref pageCount);
                }
                if (entries[index].IsAnimatedGif)
                {
                    // For GIF the page count comes from GetFrameCount rather than from the Bitmap's page
                    // dimension.
                    GetFrameCount(imageId, ref pageCount);
                }
                // For example, a one-page TIFF gives pageCount 1. A failed count leaves the
                // default 0, which also takes this branch. Only IsMultiPageTiff is cleared, and
                // FrameDelays and FrameOptions are left in place.
                if (pageCount < 2)
                {
                    entries[index].IsMultiPageTiff = false;
                    entries[index].Frames.FrameIds = null;
                    entries[index].Frames.FrameFormats = null;
                    entries[index].Frames.FramePaths = null;
                }
            }
            // For an editable set this is the selected frame's own slot, so marking it makes the
            // next flush rewrite that frame's temp file.
            int frameId = GetCurrentFrameId(imageId);
            index = FindEntry(frameId, false);
            if (index >= 0)
            {
                entries[index].IsMarked = true;
            }
        }

        /// <summary>
        /// Clears the flag on the same slot that ReleaseSourceFile marks, so a later flush only
        /// releases the frame and doesn't rewrite its file.
        /// </summary>
        private static void ClearMarkedFlag(int imageId)
        {
            int frameId = GetCurrentFrameId(imageId);
            int index = FindEntry(frameId, false);
            if (index >= 0)
            {
                entries[index].IsMarked = false;
            }
        }

        /// <summary>
        /// Reads both resolutions and writes them back through SetResolution with true as the last
        /// argument. If either value is zero, for example after a read that left the default,
        /// nothing is written.
        /// </summary>
        private static void ApplyResolution(int imageId)
        {
                float yResolution = default;
                GetVerticalResolution(imageId, ref yResolution);
                float xResolution = default;
                GetHorizontalResolution(imageId, ref xResolution);
                if (!(xResolution == 0f | yResolution == 0f))
                {
                    SetResolution(imageId, xResolution, yResolution, true);
                }
        }

        /// <summary>
        /// Selects zero-based frame `frame` in a set of the kind named by formatName. An unknown id
        /// gives GenericError, a set of another kind gives UnsupportedImageFormat, and a frame out
        /// of range gives InvalidParameter. Otherwise the result of loading or selecting the frame
        /// is returned. Reselecting the current frame returns OK without reloading anything, but
        /// for GIF the delay, loop and comment tags are still written.
        /// </summary>
        private static TorreZo.TorreZoStatus SetActiveFrame(int imageId, int frame, string formatName)
        {
                TorreZo.TorreZoStatus result = TorreZo.TorreZoStatus.GenericError;
                int lastIndex = checked(entryCount - 1);
                for (int i = 0; i <= lastIndex; i = checked(i + 1))
                {
                    if (imageId == entries[i].Id)
                    {
                        bool isFrameSet = false;
                        if (Operators.CompareString(formatName, "TIFF", false) == 0)
                        {
                            isFrameSet = entries[i].IsMultiPageTiff;
                        }
                        else if (Operators.CompareString(formatName, "GIF", false) == 0)
                        {
                            isFrameSet = entries[i].IsAnimatedGif;
                        }
                        if (isFrameSet)
                        {
                            // Valid indexes run from 0 to FrameCount-1; with 3 frames that is 0, 1
                            // or 2.
                            if (frame < entries[i].Frames.FrameCount & frame >= 0)
                            {
                                result = TorreZo.TorreZoStatus.OK;
                                if (entries[i].Frames.CurrentFrame != frame)
                                {
                                    // The flush must run while CurrentFrame still names the old
                                    // frame, because it works on whatever frame is currently
                                    // selected.
                                    FlushFrameChanges(imageId, formatName);
                                    // CurrentFrame moves before the load, so after a failed load
                                    // the set selects a frame whose FrameIds entry is still 0.
                                    entries[i].Frames.CurrentFrame = frame;
                                    if (!entries[i].Frames.IsNative)
                                    {
                                        if (entries[i].Frames.FrameIds[frame] == 0)
                                        {
                                            int frameId = 0;
                                            // An empty path, such as one cleared by DeleteFrame,
                                            // can't be loaded and gives GenericError.
                                            if (Strings.Len(entries[i].Frames.FramePaths[frame]) > 0)
                                            {
                                                result = CreateImageFromFile(ref frameId, entries[i].Frames.FramePaths[frame], false, false, true, null, false, true);
                                            }
                                            else
                                                result = TorreZo.TorreZoStatus.GenericError;
                                            if (result == TorreZo.TorreZoStatus.OK)
                                            {
                                                entries[i].Frames.FrameIds[frame] = frameId;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (entries[i].State == EntryState.Stream)
                                        {
                                            // The zero-based frame is passed as the page index. If
                                            // LockPage returns a zero handle, nothing is converted
                                            // and FrameIds[frame] keeps its previous value.
                                            System.IntPtr pageHandle = FreeImageApi.LockPage(entries[i].StreamHandle, frame);
                                            if (pageHandle != default(nint))
                                            {
                                                bool keepStream = true;
                                                bool releasePage = false;
                                                int frameId = 0;
                                                // On return, frameId holds the id of the cache slot
                                                // built from the page; it is stored below only on
                                                // OK.
                                                result = ConvertToBitmap(ref pageHandle, ref frameId, ref releasePage, keepStream, entries[i].StreamHandle);
                                                // When ConvertToBitmap reports releasePage, the page
                                                // goes back to its stream through FreeImageApi.UnlockPage. Otherwise the
                                                // new frame entry keeps both the stream and page
                                                // handles, so it can release them later.
                                                if (releasePage)
                                                {
                                                    if (keepStream)
                                                    {
                                                        FreeImageApi.UnlockPage(entries[i].StreamHandle, pageHandle, 0);
                                                    }
                                                    else
                                                    {
                                                        FreeImageApi.Unload(pageHandle);
                                                    }
                                                }
                                                else if (keepStream)
                                                {
                                                    SetStreamHandles(frameId, entries[i].StreamHandle, pageHandle);
                                                }
                                                else
                                                {
                                                    SetStreamHandle(frameId, pageHandle);
                                                }
                                                if (result == TorreZo.TorreZoStatus.OK)
                                                {
                                                    entries[i].Frames.FrameIds[frame] = frameId;
                                                }
                                            }
                                        }
                                        // A native set in the Native state lets the library select
                                        // the page on the container itself, through SelectNativeTiffPage for TIFF
                                        // and SelectNativeGifFrame for GIF.
                                        if (entries[i].State == EntryState.Native)
                                        {
                                            // For a native set the returned status comes from the
                                            // library's own page or frame selection on the
                                            // container id.
                                            if (Operators.CompareString(formatName, "TIFF", false) == 0)
                                            {
                                                result = SelectNativeTiffPage(entries[i].Id, frame);
                                            }
                                            else if (Operators.CompareString(formatName, "GIF", false) == 0)
                                            {
                                                result = SelectNativeGifFrame(entries[i].Id, frame);
                                            }
                                        }
                                    }
                                }
                                // Only a successful GIF selection continues past here, to write
                                // the set's delays, loop count and comment as tags on the
                                // container entry. Every other case leaves with the result it has
                                // so far.
                                if (!(result == TorreZo.TorreZoStatus.OK & Operators.CompareString(formatName, "GIF", false) == 0))
                                {
                                    break;
                                }
                                // The delays are joined with commas into one string. For example,
                                // delays {25, 10} give " 25, 10", because Conversion.Str puts a
                                // leading space before non-negative numbers.
                                string delays = "";
                                int lastFrame = checked(entries[i].Frames.FrameCount - 1);
                                for (int j = 0; j <= lastFrame; j = checked(j + 1))
                                {
                                    if (Strings.Len(delays) > 0)
                                    {
                                        delays += ",";
                                    }
                                    delays += Conversion.Str(entries[i].Frames.FrameDelays[j]);
                                }
                                // The whole list is written as one string on the container's id,
                                // not on the selected frame's slot.
                                WriteLongTag(entries[i].Id, TorreZo.Tags.TagFrameDelay, delays, false, false);
                                WriteShortTag(entries[i].Id, TorreZo.Tags.TagLoopCount, Conversion.Str(entries[i].Frames.LoopCount), false);
                                // A comment made only of spaces is not written.
                                if (Strings.Len(Strings.Trim(entries[i].Frames.Comment)) > 0)
                                {
                                    WriteTextTag(entries[i].Id, TorreZo.Tags.TagExifUserComment, entries[i].Frames.Comment, false);
                                }
                                break;
                            }
                            // Reached only when the frame index is out of range, because every
                            // path through the valid branch has already left the loop.
                            result = TorreZo.TorreZoStatus.InvalidParameter;
                            break;
                        }
                        // Reached when the slot isn't a frame set of the named kind, which
                        // includes any formatName other than "TIFF" or "GIF".
                        result = TorreZo.TorreZoStatus.UnsupportedImageFormat;
                        break;
                    }
                }
                return result;
        }

        /// <summary>
        /// Removes one-based frameNumber from an editable (non-native) set: it releases the frame's
        /// loaded slot, deletes its temp file, shifts later frames down, and shrinks the five
        /// arrays by one. If the removed frame was selected, a neighbouring frame is reselected;
        /// otherwise CurrentFrame, which is zero-based, is adjusted to keep pointing at the same
        /// frame.
        /// </summary>
        private static TorreZo.TorreZoStatus DeleteFrame(int imageId, int frameNumber, string formatName)
        {
            TorreZo.TorreZoStatus result = TorreZo.TorreZoStatus.GenericError;
            int lastIndex = checked(entryCount - 1);
            for (int i = 0; i <= lastIndex; i = checked(i + 1))
            {
                if (imageId == entries[i].Id)
                {
                    bool isEditable = false;
                    if (Operators.CompareString(formatName, "GIF", false) == 0)
                    {
                        isEditable = (entries[i].IsAnimatedGif & !entries[i].Frames.IsNative);
                    }
                    else if (Operators.CompareString(formatName, "TIFF", false) == 0)
                    {
                        isEditable = (entries[i].IsMultiPageTiff & !entries[i].Frames.IsNative);
                    }
                    if (isEditable)
                    {
                        checked
                        {
                            // Valid numbers run from 1 to FrameCount; with 4 frames that is 1 to
                            // 4.
                            if (frameNumber <= entries[i].Frames.FrameCount & frameNumber > 0)
                            {
                                result = TorreZo.TorreZoStatus.OK;
                                bool wasSelected = false;
                                // The selection is cleared before the frame is released, so the
                                // set never selects a frame that has been removed.
                                if (frameNumber == entries[i].Frames.CurrentFrame + 1)
                                {
                                    wasSelected = true;
                                    entries[i].Frames.CurrentFrame = -1;
                                }
                                if (entries[i].Frames.FrameIds[frameNumber - 1] != 0)
                                {
                                    ReleaseImage(entries[i].Frames.FrameIds[frameNumber - 1]);
                                    entries[i].Frames.FrameIds[frameNumber - 1] = 0;
                                }
                                // An empty path means the frame has no file to delete.
                                if (Operators.CompareString(entries[i].Frames.FramePaths[frameNumber - 1], "", false) != 0)
                                {
                                    FileSystem.Kill(entries[i].Frames.FramePaths[frameNumber - 1]);
                                    entries[i].Frames.FramePaths[frameNumber - 1] = "";
                                }
                                // When the only frame is removed, nothing is shifted or resized:
                                // the arrays keep one emptied element while FrameCount drops to 0.
                                if (entries[i].Frames.FrameCount > 1)
                                {
                                    int lastShifted = entries[i].Frames.FrameCount - 2;
                                    // For example, deleting frame 2 of 4: j runs from 1 to 2,
                                    // copying index 2 to 1 and 3 to 2, then the arrays shrink to 3
                                    // elements.
                                    for (int j = frameNumber - 1; j <= lastShifted; j = unchecked(j + 1))
                                    {
                                        entries[i].Frames.FramePaths[j] = entries[i].Frames.FramePaths[unchecked(j + 1)];
                                        entries[i].Frames.FrameIds[j] = entries[i].Frames.FrameIds[unchecked(j + 1)];
                                        entries[i].Frames.FrameFormats[j] = entries[i].Frames.FrameFormats[unchecked(j + 1)];
                                        entries[i].Frames.FrameDelays[j] = entries[i].Frames.FrameDelays[unchecked(j + 1)];
                                        entries[i].Frames.FrameOptions[j] = entries[i].Frames.FrameOptions[unchecked(j + 1)];
                                    }
                                    // The new size, written as FrameCount - 2 + 1, is one element
                                    // fewer than before, since FrameCount is decremented only
                                    // afterwards.
                                    entries[i].Frames.FramePaths = (string[])Utils.CopyArray((Array)entries[i].Frames.FramePaths, (Array)new string[entries[i].Frames.FrameCount - 2 + 1]);
                                    entries[i].Frames.FrameIds = (int[])Utils.CopyArray((Array)entries[i].Frames.FrameIds, (Array)new int[entries[i].Frames.FrameCount - 2 + 1]);
                                    entries[i].Frames.FrameFormats = (int[])Utils.CopyArray((Array)entries[i].Frames.FrameFormats, (Array)new int[entries[i].Frames.FrameCount - 2 + 1]);
                                    entries[i].Frames.FrameDelays = (int[])Utils.CopyArray((Array)entries[i].Frames.FrameDelays, (Array)new int[entries[i].Frames.FrameCount - 2 + 1]);
                                    entries[i].Frames.FrameOptions = (int[])Utils.CopyArray((Array)entries[i].Frames.FrameOptions, (Array)new int[entries[i].Frames.FrameCount - 2 + 1]);
                                }
                                entries[i].Frames.FrameCount = entries[i].Frames.FrameCount - 1;
                                if (wasSelected)
                                {
                                    // Deleting the last frame moves the selection back one. For
                                    // example, deleting frame 4 of 4 reselects zero-based 2, while
                                    // deleting frame 2 of 4 reselects zero-based 1, the frame that
                                    // moved into its place.
                                    if (frameNumber - 1 >= entries[i].Frames.FrameCount)
                                    {
                                        frameNumber = frameNumber - 1;
                                    }
                                    if (Operators.CompareString(formatName, "GIF", false) == 0)
                                    {
                                        // Reselects a frame through SelectGifFrame for GIF and SelectTiffPage for TIFF,
                                        // both with a zero-based index. When no frames remain the
                                        // index passed is -1.
                                        SelectGifFrame(imageId, frameNumber - 1);
                                        break;
                                    }
                                    if (Operators.CompareString(formatName, "TIFF", false) == 0)
                                    {
                                        SelectTiffPage(imageId, frameNumber - 1);
                                        break;
                                    }
                                    break;
                                }
                                // For example, with CurrentFrame 3 and frame 2 deleted,
                                // CurrentFrame becomes 2, the same frame at its new index. A
                                // CurrentFrame of -1 is never shifted.
                                if (entries[i].Frames.CurrentFrame > frameNumber - 1)
                                {
                                    entries[i].Frames.CurrentFrame = entries[i].Frames.CurrentFrame - 1;
                                }
                                break;
                            }
                        }
                        // Reached only when frameNumber is out of range.
                        result = TorreZo.TorreZoStatus.InvalidParameter;
                        break;
                    }
                    // Reached when the slot is native or isn't a frame set of the named kind.
                    result = TorreZo.TorreZoStatus.UnsupportedImageFormat;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a new editable frame set from an existing image. It saves the image to a temp
        /// file (PNG for GIF, LZW TIFF for TIFF), allocates a slot whose id comes back in
        /// newImageId, and sets that slot up with one frame pointing at the file, selected and
        /// loaded into its own slot. For PNG no file is written and neither frame-set flag is set.
        /// The save status is returned, and a failed save creates no slot.
        /// </summary>
        private static TorreZo.TorreZoStatus CreateDocumentEntry(int imageId, ref int newImageId, DocumentFormat format)
        {
            string tempPath = ArrayUtils.GetTempFilePath();
            TorreZo.TorreZoStatus torreZoStatus = TorreZo.TorreZoStatus.OK;
            switch (format)
            {
                case TorreZo.DocumentFormat.DocumentFormatGIF:
                    torreZoStatus = SaveAsPng(imageId, tempPath, true);
                    break;
                case TorreZo.DocumentFormat.DocumentFormatPNG:
                    break;
                case TorreZo.DocumentFormat.DocumentFormatTIFF:
                    torreZoStatus = SaveAsTiffCompressionType(imageId, tempPath, TorreZo.TiffCompression.TiffCompressionLZW, true);
                    break;
            }
            if (torreZoStatus == TorreZo.TorreZoStatus.OK)
            {
                // The source image's detected format becomes the first frame's recorded format.
                int frameFormat = (int)GetDocumentFormat(imageId);
                // The new slot gets a zero handle and EntryState.None, so it is neither in the
                // Native nor in a stream state.
                int index = AllocateSlot(ref newImageId, default(IntPtr), format, "", EntryState.None);
                switch (format)
                {
                    case TorreZo.DocumentFormat.DocumentFormatGIF:
                        entries[index].IsAnimatedGif = true;
                        break;
                    case TorreZo.DocumentFormat.DocumentFormatPNG:
                        break;
                    case TorreZo.DocumentFormat.DocumentFormatTIFF:
                        entries[index].IsMultiPageTiff = true;
                        break;
                }
                checked
                {
                    entries[index].Frames.FramePaths = new string[1];
                    entries[index].Frames.FrameIds = new int[1];
                    entries[index].Frames.FrameFormats = new int[1];
                    entries[index].Frames.FrameDelays = new int[1];
                    entries[index].Frames.FrameOptions = new int[1];
                    entries[index].Frames.FrameCount = 1;
                    entries[index].Frames.FramePaths[0] = tempPath;
                    entries[index].Frames.FrameFormats[0] = frameFormat;
                    // Delay 25 and option -1 are the same defaults that InsertFrame gives new
                    // frames.
                    entries[index].Frames.FrameDelays[0] = 25;
                    entries[index].Frames.FrameOptions[0] = -1;
                    // With frame 0 selected and loaded, GetEntryBitmap on the new id resolves
                    // straight to that frame's slot.
                    entries[index].Frames.CurrentFrame = 0;
                    int frameId = 0;
                    CreateImageFromFile(ref frameId, tempPath, false, false, true, null, false, true);
                    entries[index].Frames.FrameIds[0] = frameId;
                }
            }
            return torreZoStatus;
        }

        /// <summary>
        /// Loads the file into a temporary cache slot, passes it to InsertFrame, which writes its
        /// own copy to a temp file, then releases the temporary slot. A failed load returns its
        /// status with nothing inserted.
        /// </summary>
        private static TorreZo.TorreZoStatus AddFrameFromFile(int imageId, int position, string filePath, bool loadInMemory, string formatName)
        {
            int sourceId = default;
            TorreZo.TorreZoStatus torreZoStatus = CreateImageFromFile(ref sourceId, filePath, loadInMemory, false, true, null, false, true);
            if (torreZoStatus == TorreZo.TorreZoStatus.OK)
            {
                torreZoStatus = InsertFrame(imageId, position, sourceId, formatName);
                // The temporary slot is released whether or not the insert succeeded.
                ReleaseImage(sourceId);
            }
            return torreZoStatus;
        }

        /// <summary>
        /// Inserts a copy of image sourceId at one-based position in an editable set, as judged by
        /// IsEditableTiff or IsEditableGif. The copy is written to a temp file and left unloaded
        /// (FrameIds 0) until it is selected.
        /// </summary>
        private static TorreZo.TorreZoStatus InsertFrame(int imageId, int position, int sourceId, string formatName)
        {
            TorreZo.TorreZoStatus torreZoStatus = TorreZo.TorreZoStatus.GenericError;
            int lastIndex = checked(entryCount - 1);
            for (int i = 0; i <= lastIndex; i = checked(i + 1))
            {
                if (imageId == entries[i].Id)
                {
                    bool isEditable = false;
                    if (Operators.CompareString(formatName, "TIFF", false) == 0)
                    {
                        isEditable = IsEditableTiff(imageId);
                    }
                    else if (Operators.CompareString(formatName, "GIF", false) == 0)
                    {
                        isEditable = IsEditableGif(imageId);
                    }
                    if (isEditable)
                    {
                        // Position is clamped to the range 1 to FrameCount+1. For example, with 3
                        // frames, 0 becomes 1 and 9 becomes 4, which appends.
                        if (position > checked(entries[i].Frames.FrameCount + 1))
                        {
                            position = checked(entries[i].Frames.FrameCount + 1);
                        }
                        if (position < 1)
                        {
                            position = 1;
                        }
                        // A sourceId that isn't cached gives GenericError and leaves the set
                        // unchanged.
                        torreZoStatus = (TorreZo.TorreZoStatus)Conversions.ToInteger(Interaction.IIf(FindEntry(sourceId, false) != -1, TorreZo.TorreZoStatus.OK, TorreZo.TorreZoStatus.GenericError));
                        if (torreZoStatus != TorreZo.TorreZoStatus.OK)
                        {
                            break;
                        }
                        string tempPath = ArrayUtils.GetTempFilePath();
                        if (Operators.CompareString(formatName, "TIFF", false) == 0)
                        {
                            torreZoStatus = SaveAsTiffCompressionType(sourceId, tempPath, TorreZo.TiffCompression.TiffCompressionLZW, true);
                        }
                        else if (Operators.CompareString(formatName, "GIF", false) == 0)
                        {
                            torreZoStatus = SaveAsPng(sourceId, tempPath, true);
                        }
                        // If the save fails, the arrays are untouched and the save status is
                        // returned.
                        if (torreZoStatus == TorreZo.TorreZoStatus.OK)
                        {
                            checked {
                                // FrameCount grows first, so resizing to FrameCount elements adds
                                // one empty element at the end.
                                entries[i].Frames.FrameCount = entries[i].Frames.FrameCount + 1;
                                entries[i].Frames.FramePaths = (string[])Utils.CopyArray((Array)entries[i].Frames.FramePaths, (Array)new string[entries[i].Frames.FrameCount - 1 + 1]);
                                entries[i].Frames.FrameIds = (int[])Utils.CopyArray((Array)entries[i].Frames.FrameIds, (Array)new int[entries[i].Frames.FrameCount - 1 + 1]);
                                entries[i].Frames.FrameFormats = (int[])Utils.CopyArray((Array)entries[i].Frames.FrameFormats, (Array)new int[entries[i].Frames.FrameCount - 1 + 1]);
                                entries[i].Frames.FrameDelays = (int[])Utils.CopyArray((Array)entries[i].Frames.FrameDelays, (Array)new int[entries[i].Frames.FrameCount - 1 + 1]);
                                entries[i].Frames.FrameOptions = (int[])Utils.CopyArray((Array)entries[i].Frames.FrameOptions, (Array)new int[entries[i].Frames.FrameCount - 1 + 1]);
                                // For example, with CurrentFrame 2 and an insert at position 2
                                // (index 1), 2 is at least 1, so CurrentFrame becomes 3, the same
                                // frame.
                                if (entries[i].Frames.CurrentFrame >= position - 1)
                                {
                                    entries[i].Frames.CurrentFrame = entries[i].Frames.CurrentFrame + 1;
                                }
                                // Shifts from the end down to index position. For example, 3
                                // frames with an insert at 2: FrameCount is 4, and j runs 3 then
                                // 2, copying index 2 to 3 and 1 to 2, which frees index 1.
                                for (int j = entries[i].Frames.FrameCount - 1; j >= position; j = unchecked(j + -1))
                                {
                                    entries[i].Frames.FramePaths[j] = entries[i].Frames.FramePaths[j - 1];
                                    entries[i].Frames.FrameIds[j] = entries[i].Frames.FrameIds[j - 1];
                                    entries[i].Frames.FrameFormats[j] = entries[i].Frames.FrameFormats[j - 1];
                                    entries[i].Frames.FrameDelays[j] = entries[i].Frames.FrameDelays[j - 1];
                                    entries[i].Frames.FrameOptions[j] = entries[i].Frames.FrameOptions[j - 1];
                                }
                                entries[i].Frames.FramePaths[position - 1] = tempPath;
                                entries[i].Frames.FrameIds[position - 1] = 0;
                                // The new frame records the format detected on the source image.
                                entries[i].Frames.FrameFormats[position - 1] = (int)GetDocumentFormat(sourceId);
                                entries[i].Frames.FrameDelays[position - 1] = 25;
                                entries[i].Frames.FrameOptions[position - 1] = -1;
                            }
                        }
                        break;
                    }
                    torreZoStatus = TorreZo.TorreZoStatus.UnsupportedImageFormat;
                    break;
                }
            }
            return torreZoStatus;
        }

        /// <summary>
        /// Swaps two one-based frames across all five arrays, loaded ids included, so a loaded
        /// frame keeps its slot. CurrentFrame follows the selected frame to its new index. Swapping
        /// a frame with itself changes nothing.
        /// </summary>
        private static TorreZo.TorreZoStatus SwapFrames(int imageId, int firstFrame, int secondFrame, string formatName)
        {
                TorreZo.TorreZoStatus torreZoStatus = TorreZo.TorreZoStatus.GenericError;
                int lastIndex = checked(entryCount - 1);
                for (int i = 0; i <= lastIndex; i = checked(i + 1))
                {
                    if (imageId == entries[i].Id)
                    {
                        bool isEditable = false;
                        if (Operators.CompareString(formatName, "TIFF", false) == 0)
                        {
                            isEditable = IsEditableTiff(imageId);
                        }
                        else if (Operators.CompareString(formatName, "GIF", false) == 0)
                        {
                            isEditable = IsEditableGif(imageId);
                        }
                        if (isEditable)
                        {
                            // Valid numbers run from 1 to FrameCount for both frames. The
                            // comparison with 0.0 gives the same result as comparing with 0.
                            if (firstFrame <= entries[i].Frames.FrameCount & secondFrame <= entries[i].Frames.FrameCount & firstFrame > 0 & secondFrame > 0.0)
                            {
                                torreZoStatus = TorreZo.TorreZoStatus.OK;
                                // For example, with frame 2 selected (CurrentFrame 1) and frames 2
                                // and 5 swapped, CurrentFrame becomes 4.
                                if (checked(entries[i].Frames.CurrentFrame + 1) == firstFrame)
                                {
                                    entries[i].Frames.CurrentFrame = checked(secondFrame - 1);
                                }
                                else if (checked(entries[i].Frames.CurrentFrame + 1) == secondFrame)
                                {
                                    entries[i].Frames.CurrentFrame = checked(firstFrame - 1);
                                }
                                int frameFormat = entries[i].Frames.FrameFormats[checked(firstFrame - 1)];
                                int frameId = entries[i].Frames.FrameIds[checked(firstFrame - 1)];
                                string framePath = entries[i].Frames.FramePaths[checked(firstFrame - 1)];
                                int delay = entries[i].Frames.FrameDelays[checked(firstFrame - 1)];
                                int frameOption = entries[i].Frames.FrameOptions[checked(firstFrame - 1)];
                                entries[i].Frames.FrameFormats[checked(firstFrame - 1)] = entries[i].Frames.FrameFormats[checked(secondFrame - 1)];
                                entries[i].Frames.FrameIds[checked(firstFrame - 1)] = entries[i].Frames.FrameIds[checked(secondFrame - 1)];
                                entries[i].Frames.FramePaths[checked(firstFrame - 1)] = entries[i].Frames.FramePaths[checked(secondFrame - 1)];
                                entries[i].Frames.FrameDelays[checked(firstFrame - 1)] = entries[i].Frames.FrameDelays[checked(secondFrame - 1)];
                                entries[i].Frames.FrameOptions[checked(firstFrame - 1)] = entries[i].Frames.FrameOptions[checked(secondFrame - 1)];
                                entries[i].Frames.FrameFormats[checked(secondFrame - 1)] = frameFormat;
                                entries[i].Frames.FrameIds[checked(secondFrame - 1)] = frameId;
                                entries[i].Frames.FramePaths[checked(secondFrame - 1)] = framePath;
                                entries[i].Frames.FrameDelays[checked(secondFrame - 1)] = delay;
                                entries[i].Frames.FrameOptions[checked(secondFrame - 1)] = frameOption;
                                break;
                            }
                            torreZoStatus = TorreZo.TorreZoStatus.InvalidParameter;
                            break;
                        }
                        torreZoStatus = TorreZo.TorreZoStatus.UnsupportedImageFormat;
                        break;
                    }
                }
                return torreZoStatus;
        }

        /// <summary>
        /// Returns the GDI+ encoder whose MimeType equals the argument exactly and
        /// case-sensitively, such as "image/png", or null when none matches.
        /// </summary>
        private static ImageCodecInfo GetImageEncoder(string mimeType)
        {
            checked
            {
                ImageCodecInfo[] imageEncoders = ImageCodecInfo.GetImageEncoders();
                int lastIndex = imageEncoders.Length - 1;
                for (int i = 0; i <= lastIndex; i = unchecked(i + 1))
                {
                    if (Operators.CompareString(imageEncoders[i].MimeType, mimeType, false) == 0)
                    {
                        return imageEncoders[i];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Maps a document format to its System.Drawing ImageFormat. Any value not listed,
        /// including BMP, MemoryBMP, EMF and UNKNOWN, falls back to Bmp.
        /// </summary>
        private static ImageFormat GetImageFormat(DocumentFormat format)
        {
            ImageFormat result;
            switch (format)
            {
                case TorreZo.DocumentFormat.DocumentFormatICO:
                    result = ImageFormat.Icon;
                    break;
                case TorreZo.DocumentFormat.DocumentFormatJPEG:
                    result = ImageFormat.Jpeg;
                    break;
                case TorreZo.DocumentFormat.DocumentFormatGIF:
                    result = ImageFormat.Gif;
                    break;
                case TorreZo.DocumentFormat.DocumentFormatPNG:
                    result = ImageFormat.Png;
                    break;
                case TorreZo.DocumentFormat.DocumentFormatTIFF:
                    result = ImageFormat.Tiff;
                    break;
                case TorreZo.DocumentFormat.DocumentFormatEXIF:
                    result = ImageFormat.Exif;
                    break;
                case TorreZo.DocumentFormat.DocumentFormatWMF:
                    result = ImageFormat.Wmf;
                    break;
                default:
                    result = ImageFormat.Bmp;
                    break;
            }
            return result;
        }

    }
}
