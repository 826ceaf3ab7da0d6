using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using TorreZo;

namespace App.Rendering
{
    /// <summary>
    /// Members of the image-id cache that TorreZoImaging calls: the table of open PDF documents
    /// (PdfSlots, PdfSlotCount) whose slot numbers from 1 are the PdfIDs of the Pdf* members, and the image
    /// operations of its members that the cache did not hold.
    /// </summary>
    internal sealed partial class FrameCacheModule
    {
        internal enum PDFUsage
        {
            /// <summary>
            /// Must stay the first member (value 0), so that a default PdfSlot counts as free.
            /// </summary>
            PDFUsageNone,
            PDFUsageStd,
            PDFUsageOCR,
            PDFUsageTwain
        }

        internal struct PdfSlot
        {
            public PDFUsage Usage;
            public PdfDocument oPDF;
        }

        internal static PdfSlot[] PdfSlots = new PdfSlot[0];
        internal static int PdfSlotCount;

        /// <summary>Puts pdf in the first free slot, growing the table when none is free; returns its PdfID.</summary>
        internal static int AddPdfSlot(PdfDocument pdf, PDFUsage usage)
        {
            lock (PdfSlots.SyncRoot)
            {
                int index = Array.FindIndex(PdfSlots, slot => slot.Usage == PDFUsage.PDFUsageNone);
                if (index < 0)
                {
                    // There is no free slot, so the table grows by one. Slots freed by
                    // RemovePdfSlot are reused before the table grows.
                    index = PdfSlotCount;
                    PdfSlotCount++;
                    Array.Resize(ref PdfSlots, PdfSlotCount);
                }
                PdfSlots[index].Usage = usage;
                PdfSlots[index].oPDF = pdf;
                // PdfIDs start at 1, so 0 never names a document.
                return index + 1;
            }
        }

        internal static void RemovePdfSlot(int pdfId)
        {
            if (pdfId > 0 && pdfId <= PdfSlotCount)
            {
                // The default slot has Usage PDFUsageNone, which marks it free for AddPdfSlot.
                // PdfSlotCount never shrinks, so other ids stay valid. Out-of-range ids are
                // ignored.
                PdfSlots[pdfId - 1] = default(PdfSlot);
            }
        }

        /// <summary>Makes sure the image of the id is loaded before its information is read.</summary>
        internal static void SelectImage(int imageId)
        {
            GetEntryBitmap(imageId);
        }

        /// <summary>The colour space flags of the image (the ImageFlagsColorSpace bits of its flags).</summary>
        internal static TorreZoStatus GetImageColorSpace(int imageId, ref ImageColorSpace colorSpace)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            // 0x1F0 is ImageFlags ColorSpaceRgb | Cmyk | Gray | Ycbcr | Ycck (0x10 through 0x100).
            colorSpace = (ImageColorSpace)(bitmap.Flags & 0x1F0);
            return TorreZoStatus.OK;
        }

        /// <summary>True when the file's image is stored in CMYK (ImageFlagsColorSpaceCMYK or YCCK).</summary>
        internal static bool IsCmykFile(string filePath)
        {
            try
            {
                // Disposing the image releases the file. Any load failure counts as "not CMYK".
                using (Image image = Image.FromFile(filePath))
                {
                    return (image.Flags & ((int)ImageFlags.ColorSpaceCmyk | (int)ImageFlags.ColorSpaceYcck)) != 0;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Reads every pixel of the image once; an image that can't be decoded fails.</summary>
        internal static TorreZoStatus ValidateImage(int imageId)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            try
            {
                // Locking the full rectangle forces every pixel to be decoded, which surfaces a
                // corrupt image as an exception.
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
                bitmap.UnlockBits(data);
                return TorreZoStatus.OK;
            }
            catch (Exception)
            {
                return TorreZoStatus.GenericError;
            }
        }

        /// <summary>Redraws the image with each OldColor of the table replaced by its NewColor.</summary>
        internal static TorreZoStatus RemapColors(int imageId, ColorMap[] table)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null || table == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            int newImageId = 0;
            return AddFrom(ref newImageId, () =>
            {
                Bitmap copy = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppArgb);
                // The copy keeps the source DPI. Without this it would take the default
                // resolution.
                copy.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
                using (Graphics g = Graphics.FromImage(copy))
                using (ImageAttributes attributes = new ImageAttributes())
                {
                    attributes.SetRemapTable(table);
                    g.DrawImage(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height), 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, attributes);
                }
                return copy;
            }) == TorreZoStatus.OK ? Replaced(imageId, newImageId) : TorreZoStatus.GenericError;
        }

        private static TorreZoStatus Replaced(int imageId, int newImageId)
        {
            ReplaceImage(imageId, newImageId);
            return TorreZoStatus.OK;
        }

        /// <summary>Swaps two palette entries of an indexed image (from 0), and the pixels that use them.</summary>
        internal static TorreZoStatus SwapPaletteEntries(int imageId, int entry1, int entry2)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            if (bitmap.PixelFormat != PixelFormat.Format8bppIndexed && bitmap.PixelFormat != PixelFormat.Format4bppIndexed && bitmap.PixelFormat != PixelFormat.Format1bppIndexed)
            {
                return TorreZoStatus.NotIndexedPixelFormat;
            }
            System.Drawing.Imaging.ColorPalette palette = bitmap.Palette;
            if (entry1 < 0 || entry2 < 0 || entry1 >= palette.Entries.Length || entry2 >= palette.Entries.Length)
            {
                return TorreZoStatus.InvalidParameter;
            }
            Color swap = palette.Entries[entry1];
            palette.Entries[entry1] = palette.Entries[entry2];
            palette.Entries[entry2] = swap;
            // The Palette getter hands back a copy, so the swapped entries take effect only once
            // the palette is assigned back.
            bitmap.Palette = palette;
            int bits = Image.GetPixelFormatSize(bitmap.PixelFormat);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, bitmap.PixelFormat);
            // Stride is negative for bottom-up bitmaps, so the row buffer uses its magnitude.
            byte[] row = new byte[Math.Abs(data.Stride)];
            for (int y = 0; y < bitmap.Height; y++)
            {
                IntPtr line = data.Scan0 + y * data.Stride;
                Marshal.Copy(line, row, 0, row.Length);
                for (int x = 0; x < bitmap.Width; x++)
                {
                    // Bit offset of pixel x inside its byte, with the leftmost pixel in the high
                    // bits. At 4 bpp and x = 3, the byte is 12 / 8 = 1 and the shift is 8 - 4 - 12
                    // % 8 = 0. At 1 bpp and x = 5, the byte is 0 and the shift is 2. At 8 bpp the
                    // shift is always 0.
                    int shift = 8 - bits - x * bits % 8;
                    int index = row[x * bits / 8] >> shift & (1 << bits) - 1;
                    int swapped = index == entry1 ? entry2 : index == entry2 ? entry1 : index;
                    // Clears only the bits of this pixel and puts the swapped index in their
                    // place. The other pixels that share the byte keep their values.
                    row[x * bits / 8] = (byte)(row[x * bits / 8] & ~((1 << bits) - 1 << shift) | swapped << shift);
                }
                Marshal.Copy(row, 0, line, row.Length);
            }
            bitmap.UnlockBits(data);
            return TorreZoStatus.OK;
        }

        /// <summary>The image as 1 bpp: pixels whose brightness reaches threshold are white, the others black.</summary>
        internal static TorreZoStatus ThresholdTo1Bpp(int imageId, byte threshold)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            int newImageId = 0;
            TorreZoStatus status = AddFrom(ref newImageId, () =>
            {
                Bitmap source = Converted(bitmap, PixelFormat.Format32bppArgb);
                Bitmap result = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format1bppIndexed);
                result.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
                BitmapData src = source.LockBits(new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                BitmapData dst = result.LockBits(new Rectangle(0, 0, result.Width, result.Height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
                int[] pixels = new int[source.Width];
                byte[] bits = new byte[dst.Stride];
                for (int y = 0; y < source.Height; y++)
                {
                    Marshal.Copy(src.Scan0 + y * src.Stride, pixels, 0, source.Width);
                    // The buffer is reused across rows, so it must be cleared first. Otherwise
                    // white bits from the row above would carry over.
                    Array.Clear(bits, 0, bits.Length);
                    for (int x = 0; x < source.Width; x++)
                    {
                        Color c = Color.FromArgb(pixels[x]);
                        // These luma weights sum to 1000, so the brightness stays in 0..255. Pure
                        // red (255, 0, 0) gives 76.
                        if ((c.R * 299 + c.G * 587 + c.B * 114) / 1000 >= threshold)
                        {
                            // MSB-first packing: x = 10 sets bit 0x20 of byte 1. A set bit selects
                            // palette entry 1, which is white in the default 1 bpp palette.
                            bits[x >> 3] |= (byte)(0x80 >> (x & 7));
                        }
                    }
                    Marshal.Copy(bits, 0, dst.Scan0 + y * dst.Stride, bits.Length);
                }
                source.UnlockBits(src);
                result.UnlockBits(dst);
                source.Dispose();
                return result;
            });
            return status == TorreZoStatus.OK ? Replaced(imageId, newImageId) : status;
        }

        /// <summary>Counts of the palette indexes of an 8 bpp image's pixels (256 entries).</summary>
        internal static TorreZoStatus GetIndexHistogram(int imageId, ref int[] histogram)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            if (bitmap.PixelFormat != PixelFormat.Format8bppIndexed)
            {
                return TorreZoStatus.UnsupportedPixelFormat;
            }
            // The histogram is reallocated on each successful call and left untouched on failure.
            histogram = new int[256];
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
            // Width bytes per row reads exactly the 8 bpp indexes and skips the stride padding.
            byte[] row = new byte[bitmap.Width];
            for (int y = 0; y < bitmap.Height; y++)
            {
                Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                foreach (byte index in row)
                {
                    histogram[index]++;
                }
            }
            bitmap.UnlockBits(data);
            return TorreZoStatus.OK;
        }

        /// <summary>
        /// A packed DIB of the image in global memory: a BITMAPINFOHEADER, then 32 bpp rows from
        /// the bottom up. Free it with GlobalFree.
        /// </summary>
        internal static TorreZoStatus CreatePackedDib(int imageId, ref IntPtr dib)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            using (Bitmap source = Converted(bitmap, PixelFormat.Format32bppArgb))
            {
                int stride = source.Width * 4;
                ColorPalettes.BITMAPINFOHEADER header = new ColorPalettes.BITMAPINFOHEADER
                {
                    biSize = Marshal.SizeOf(typeof(ColorPalettes.BITMAPINFOHEADER)),
                    biWidth = source.Width,
                    biHeight = source.Height,
                    biPlanes = 1,
                    biBitCount = 32,
                    biSizeImage = stride * source.Height,
                    biXPelsPerMeter = (int)Math.Round(source.HorizontalResolution / 0.0254),
                    biYPelsPerMeter = (int)Math.Round(source.VerticalResolution / 0.0254),
                };
                // 0x42 is GMEM_MOVEABLE | GMEM_ZEROINIT. A moveable block has to be locked to get
                // a pointer. The caller owns the handle.
                dib = KernelApi.GlobalAlloc(0x42, header.biSize + header.biSizeImage);
                if (dib == IntPtr.Zero)
                {
                    return TorreZoStatus.OutOfMemory;
                }
                IntPtr memory = KernelApi.GlobalLock(dib);
                Marshal.StructureToPtr(header, memory, false);
                BitmapData data = source.LockBits(new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                byte[] row = new byte[stride];
                for (int y = 0; y < source.Height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, stride);
                    // A positive biHeight means bottom-up rows, so source row y lands at Height -
                    // 1 - y. A stride of width * 4 already meets the DIB's 4-byte row alignment.
                    Marshal.Copy(row, 0, memory + header.biSize + (source.Height - 1 - y) * stride, stride);
                }
                source.UnlockBits(data);
                KernelApi.GlobalUnlock(dib);
            }
            return TorreZoStatus.OK;
        }

        /// <summary>Removes the tag tagId from the image.</summary>
        internal static TorreZoStatus RemoveTag(int imageId, int tagId)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            // RemovePropertyItem throws for a missing tag, so absence is checked first and
            // reported as InvalidParameter.
            if (bitmap == null || Array.IndexOf(bitmap.PropertyIdList, tagId) < 0)
            {
                return TorreZoStatus.InvalidParameter;
            }
            bitmap.RemovePropertyItem(tagId);
            return TorreZoStatus.OK;
        }

        /// <summary>The IPTC dataset index (from 1): its record and dataset number (record * 256 + dataset) and its data.</summary>
        internal static TorreZoStatus GetIPTCDataset(int imageId, int index, ref int id, ref byte[] data)
        {
            List<KeyValuePair<int, byte[]>> datasets = IptcDatasets(imageId);
            if (index < 1 || index > datasets.Count)
            {
                return TorreZoStatus.InvalidParameter;
            }
            // Record 2, dataset 120 gives id 2 * 256 + 120 = 632.
            id = datasets[index - 1].Key;
            data = datasets[index - 1].Value;
            return TorreZoStatus.OK;
        }

        /// <summary>
        /// Writes a placeable Windows metafile that draws the image: its header, the window
        /// origin and extent in pixels, one StretchDIB record with a 24 bpp DIB, and the end.
        /// </summary>
        internal static TorreZoStatus SaveAsWmf(int imageId, string filePath)
        {
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            using (Bitmap source = Converted(bitmap, PixelFormat.Format24bppRgb))
            using (MemoryStream records = new MemoryStream())
            {
                // DIB rows are padded to 4 bytes. Width 3 gives (9 + 3) & ~3 = 12.
                int width = source.Width, height = source.Height, stride = (width * 3 + 3) & ~3;
                BinaryWriter w = new BinaryWriter(records);
                w.Write((int)5); w.Write((short)0x020B); w.Write((short)0); w.Write((short)0);        // SetWindowOrg
                // WMF parameters are stored in reverse order, so height is written before width.
                // This applies to the origin and to the StretchDIB rectangles too.
                w.Write((int)5); w.Write((short)0x020C); w.Write((short)height); w.Write((short)width); // SetWindowExt
                int dibSize = 40 + stride * height;
                // WMF record sizes count 16-bit words: 14 words of fixed fields plus the DIB. The
                // DIB's byte count is even because stride is a multiple of 4.
                w.Write((int)(14 + dibSize / 2)); w.Write((short)0x0F43);                             // StretchDIB
                w.Write(GdiNative.SourceCopyRop); w.Write(GdiNative.DibColorModeRgb);                // SRCCOPY, DIB_RGB_COLORS
                w.Write((short)height); w.Write((short)width); w.Write((short)0); w.Write((short)0);   // source
                w.Write((short)height); w.Write((short)width); w.Write((short)0); w.Write((short)0);   // destination
                w.Write(40); w.Write(width); w.Write(height); w.Write((short)1); w.Write((short)24);
                w.Write(0); w.Write(stride * height); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
                BitmapData data = source.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                byte[] row = new byte[stride];
                for (int y = height - 1; y >= 0; y--)
                {
                    // Only width * 3 bytes are copied per row. The padding at the end of the
                    // reused row stays zero. Rows are written bottom-up to match the positive DIB
                    // height.
                    Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, width * 3);
                    w.Write(row);
                }
                source.UnlockBits(data);
                w.Write((int)3); w.Write((short)0);                                                    // EOF
                w.Flush();
                byte[] body = records.ToArray();
                int maxRecord = 14 + dibSize / 2;
                try
                {
                    using (BinaryWriter file = new BinaryWriter(File.Create(filePath)))
                    {
                        short dpi = (short)Math.Round(source.HorizontalResolution);
                        short[] placeable = { 0, 0, (short)width, (short)height, dpi };
                        // The checksum is the XOR of the ten 16-bit words before it. The key
                        // contributes 0xCDD7 and 0x9AC6, and the zero handle and zero reserved
                        // field add nothing.
                        ushort checksum = 0xCDD7 ^ 0x9AC6;
                        file.Write(unchecked((int)0x9AC6CDD7)); file.Write((short)0);
                        foreach (short value in placeable)
                        {
                            file.Write(value);
                            checksum ^= (ushort)value;
                        }
                        file.Write(0); file.Write(checksum);
                        // METAHEADER: memory metafile, a 9-word header, version 0x0300, the total
                        // size in words (records plus this 18-byte header), no objects, and the
                        // largest record. The 22-byte placeable header is not counted.
                        file.Write((short)1); file.Write((short)9); file.Write((short)0x0300);
                        file.Write((body.Length + 18) / 2); file.Write((short)0); file.Write(maxRecord); file.Write((short)0);
                        file.Write(body);
                    }
                }
                catch (IOException)
                {
                    return TorreZoStatus.CanNotCreateFile;
                }
                catch (UnauthorizedAccessException)
                {
                    return TorreZoStatus.CanNotCreateFile;
                }
            }
            return TorreZoStatus.OK;
        }

        /// <summary>Writes the pages of every file, in order, as one multipage TIFF, through FreeImage.</summary>
        internal static TorreZoStatus MergeTiffFiles(string[] filePaths, string fileDest, TiffCompression compression)
        {
            if (!FreeImageApi.IsAvailable())
            {
                return TorreZoStatus.GdimgplugDllRequired;
            }
            // TiffMerge2Files hands a VB-sized array, whose last entry is null.
            filePaths = Array.FindAll(filePaths, path => path != null);
            foreach (string path in filePaths)
            {
                if (!File.Exists(path))
                {
                    return TorreZoStatus.FileNotFound;
                }
            }
            // Any existing file at fileDest is removed before the multipage bitmap is opened.
            if (File.Exists(fileDest))
            {
                File.Delete(fileDest);
            }
            // Arguments: create new, not read-only, keep cache in memory. Pages are only written
            // when the bitmap is closed with the TIFF save flags.
            IntPtr output = FreeImageApi.OpenMultiBitmap(FreeImageApi.FREE_IMAGE_FORMAT.FIF_TIFF, fileDest, 1, 0, 1, 0);
            if (output == IntPtr.Zero)
            {
                return TorreZoStatus.CanNotCreateFile;
            }
            TorreZoStatus status = TorreZoStatus.OK;
            foreach (string path in filePaths)
            {
                string name = path;
                FreeImageApi.FREE_IMAGE_FORMAT format = FreeImageApi.GetFileType(ref name, 0);
                // Each input is opened read-only. The page is appended while still locked and then
                // unlocked unchanged.
                IntPtr input = FreeImageApi.OpenMultiBitmap(format, path, 0, 1, 1, 0);
                if (input == IntPtr.Zero)
                {
                    status = TorreZoStatus.UnsupportedImageFormat;
                    break;
                }
                int pages = FreeImageApi.GetPageCount(input);
                for (int page = 0; page < pages; page++)
                {
                    IntPtr dib = FreeImageApi.LockPage(input, page);
                    FreeImageApi.AppendPage(output, dib);
                    FreeImageApi.UnlockPage(input, dib, 0);
                }
                FreeImageApi.CloseMultiBitmap(input, 0);
            }
            // The output is closed even after a failed input, so the pages appended so far are
            // written. A close failure is reported only when no earlier error was set.
            if (!FreeImageApi.CloseMultiBitmap(output, TiffSaveFlags(compression)) && status == TorreZoStatus.OK)
            {
                status = TorreZoStatus.GenericError;
            }
            return status;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct TurboJpegTransform
        {
            public int X, Y, Width, Height, Op, Options;
            public IntPtr Data, CustomFilter;
        }

        [DllImport("turbojpeg", EntryPoint = "tjInitTransform")]
        private static extern IntPtr TjInitTransform();

        [DllImport("turbojpeg", EntryPoint = "tjTransform")]
        private static extern int TjTransform(IntPtr handle, byte[] jpegBuf, UIntPtr jpegSize, int n, ref IntPtr dstBuf, ref UIntPtr dstSize, ref TurboJpegTransform transform, int flags);

        [DllImport("turbojpeg", EntryPoint = "tjDestroy")]
        private static extern int TjDestroy(IntPtr handle);

        [DllImport("turbojpeg", EntryPoint = "tjFree")]
        private static extern void TjFree(IntPtr buffer);

        /// <summary>
        /// Rotates or flips a JPEG file on its compressed blocks, with libjpeg-turbo's lossless
        /// transform (operation 0 none, 1 flip horizontal, 2 flip vertical, 3 transpose,
        /// 4 transverse, 5 rotate 90, 6 rotate 180, 7 rotate 270). Partial edge blocks that
        /// can't be moved are trimmed.
        /// </summary>
        internal static TorreZoStatus TransformJpegFile(string inputFile, string outputFile, int operation)
        {
            if (!File.Exists(inputFile))
            {
                return TorreZoStatus.FileNotFound;
            }
            if (operation < 0 || operation > 7)
            {
                return TorreZoStatus.InvalidParameter;
            }
            byte[] input = File.ReadAllBytes(inputFile);
            IntPtr handle;
            try
            {
                handle = TjInitTransform();
            }
            catch (DllNotFoundException)
            {
                return TorreZoStatus.NotImplemented;
            }
            IntPtr output = IntPtr.Zero;
            UIntPtr outputSize = UIntPtr.Zero;
            // Options 2 is TJXOPT_TRIM, which drops the partial edge blocks that a lossless
            // transform could not move. Op uses the TJXOP values listed above.
            TurboJpegTransform transform = new TurboJpegTransform { Op = operation, Options = 2 };
            // With dstBuf null and no flags, tjTransform allocates the output itself. That is why
            // the buffer is released with tjFree and not by managed code.
            int result = TjTransform(handle, input, (UIntPtr)input.Length, 1, ref output, ref outputSize, ref transform, 0);
            TorreZoStatus status = result == 0 ? TorreZoStatus.OK : TorreZoStatus.UnsupportedImageFormat;
            if (status == TorreZoStatus.OK)
            {
                byte[] bytes = new byte[(int)outputSize.ToUInt64()];
                Marshal.Copy(output, bytes, 0, bytes.Length);
                try
                {
                    File.WriteAllBytes(outputFile, bytes);
                }
                catch (IOException)
                {
                    status = TorreZoStatus.CanNotCreateFile;
                }
            }
            if (output != IntPtr.Zero)
            {
                TjFree(output);
            }
            TjDestroy(handle);
            return status;
        }
    }
}
