using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Vintasoft.Imaging.Tiff;

namespace Localization
{
    partial class TiffImageWriter
    {
        /// <summary>
        /// Writes the image (16-bpp grayscale or 48-bpp RGB) as an uncompressed single-page TIFF.
        /// </summary>
        public void Write()
        {
            Bitmap bitmap = _image as Bitmap ?? new Bitmap(_image);
            bool rgb = bitmap.PixelFormat == PixelFormat.Format48bppRgb;
            int samples = rgb ? 3 : 1;
            int width = bitmap.Width;
            int height = bitmap.Height;
            int rowLength = width * samples * 2;
            byte[] row = new byte[rowLength];
            byte[] strip = new byte[rowLength * height];

            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
            try
            {
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), row, 0, rowLength);
                    for (int x = 0; x < width; x++)
                    {
                        for (int c = 0; c < samples; c++)
                        {
                            // GDI+ keeps BGR order and 13-bit samples (0..8192); TIFF wants RGB and 16 bits.
                            int source = (x * samples + (samples - 1 - c)) * 2;
                            // Scales 0..8192 to 0..65535, so 4096 becomes 32767; anything above
                            // 8192 is clamped to 65535.
                            int value = Math.Min(65535, (row[source] | (row[source + 1] << 8)) * 65535 / 8192);
                            int target = y * rowLength + (x * samples + c) * 2;
                            TiffPageWriter.PutUInt16(strip, target, (ushort)value, _intelFormat);
                        }
                    }
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }

            ushort[] bits = rgb ? new ushort[] { 16, 16, 16 } : new ushort[] { 16 };
            // Photometric 2 is RGB; 1 is BlackIsZero, where sample 0 shows as black.
            TiffPageWriter.Write(_stream, _intelFormat, width, height, bits, (ushort)(rgb ? 2 : 1), (ushort)TiffCompression.None, strip,
                _image.HorizontalResolution, _image.VerticalResolution);
        }
    }

    /// <summary>
    /// Writes JPEG-compressed images as single-page TIFF: one strip holding a complete JPEG stream.
    /// </summary>
    class JpegEncoder2
    {
        private Image _image;
        private bool _intelFormat;
        private Stream _stream;

        public JpegEncoder2(Image image, bool intelFormat, Stream stream)
        {
            if (image == null)
                throw new ArgumentNullException(ResourceStrings.Α());
            if (stream == null)
                throw new ArgumentNullException(ResourceStrings.ani());
            _image = image;
            _intelFormat = intelFormat;
            _stream = stream;
        }

        public void Write()
        {
            MemoryStream jpeg = new MemoryStream();
            _image.Save(jpeg, ImageFormat.Jpeg);
            // Photometric 6 is YCbCr. The one strip is the whole JPEG stream that the Save call
            // produces.
            TiffPageWriter.Write(_stream, _intelFormat, _image.Width, _image.Height, new ushort[] { 8, 8, 8 }, 6, (ushort)TiffCompression.JPEG,
                jpeg.ToArray(), _image.HorizontalResolution, _image.VerticalResolution);
        }
    }

    /// <summary>
    /// Inverts the pixels of 1-bpp images and swaps their two palette entries, so that the picture
    /// stays the same and its first palette entry changes polarity.
    /// </summary>
    class BilevelInverter : ImageProgressReporter
    {
        public BilevelInverter(Vintasoft.Imaging.VintasoftImage vsImage)
            : base(vsImage)
        {
        }

        public void Invert(Image image)
        {
            Bitmap bitmap = (Bitmap)image;
            Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData data = bitmap.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format1bppIndexed);
            try
            {
                // Math.Abs is needed because a bottom-up bitmap has a negative Stride; Scan0 + y *
                // Stride still reaches row y.
                byte[] row = new byte[Math.Abs(data.Stride)];
                for (int y = 0; y < bitmap.Height; y++)
                {
                    IntPtr line = new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride);
                    Marshal.Copy(line, row, 0, row.Length);
                    for (int i = 0; i < row.Length; i++)
                        row[i] = (byte)~row[i];
                    Marshal.Copy(row, 0, line, row.Length);
                    // Percent done after each row: with height 200, row 99 reports 50 and the last
                    // row reports 100.
                    DoEvents(Vintasoft.Imaging.ImageProcessing.Action.Encoding, (y + 1) * 100 / bitmap.Height, false);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            // Palette returns a copy, so the swapped entries take effect only once the copy is
            // assigned back.
            ColorPalette palette = bitmap.Palette;
            Color first = palette.Entries[0];
            palette.Entries[0] = palette.Entries[1];
            palette.Entries[1] = first;
            bitmap.Palette = palette;
        }
    }

    /// <summary>
    /// Writes a single-page TIFF with one strip: header, strip, values, IFD.
    /// </summary>
    static class TiffPageWriter
    {
        internal static void PutUInt16(byte[] buffer, int at, ushort value, bool intel)
        {
            // With intel the low byte comes first; otherwise the high byte does.
            buffer[at + (intel ? 0 : 1)] = (byte)value;
            buffer[at + (intel ? 1 : 0)] = (byte)(value >> 8);
        }

        static void PutUInt32(byte[] buffer, int at, uint value, bool intel)
        {
            PutUInt16(buffer, at + (intel ? 0 : 2), (ushort)value, intel);
            PutUInt16(buffer, at + (intel ? 2 : 0), (ushort)(value >> 16), intel);
        }

        internal static void Write(Stream stream, bool intel, int width, int height, ushort[] bitsPerSample,
            ushort photometric, ushort compression, byte[] strip, float dpiX, float dpiY)
        {
            const int EntryCount = 12;
            int stripAt = 8;
            // The strip is padded to an even length so the values after it start on a word
            // boundary, as TIFF wants for offsets. Example: a 1001-byte strip with 3 samples gives
            // bitsAt 1010, xResAt 1016, yResAt 1024, ifdAt 1032 and a 1182-byte file.
            int bitsAt = stripAt + strip.Length + (strip.Length & 1);
            int xResAt = bitsAt + (bitsPerSample.Length > 2 ? bitsPerSample.Length * 2 : 0);
            int yResAt = xResAt + 8;
            int ifdAt = yResAt + 8;
            // The trailing 4 bytes stay zero, and a next-IFD offset of 0 ends the file after one
            // page.
            byte[] file = new byte[ifdAt + 2 + EntryCount * 12 + 4];

            // 'II' (0x49) marks little-endian and 'MM' (0x4D) big-endian; 42 follows in that byte
            // order.
            file[0] = file[1] = (byte)(intel ? 0x49 : 0x4D);
            PutUInt16(file, 2, 42, intel);
            PutUInt32(file, 4, (uint)ifdAt, intel);
            Buffer.BlockCopy(strip, 0, file, stripAt, strip.Length);
            // Resolution is the rational dpi/1 with dpi rounded, so 299.6 gives 300/1. A zero or
            // negative dpi becomes 96.
            PutUInt32(file, xResAt, (uint)Math.Round(dpiX <= 0 ? 96 : dpiX), intel);
            PutUInt32(file, xResAt + 4, 1, intel);
            PutUInt32(file, yResAt, (uint)Math.Round(dpiY <= 0 ? 96 : dpiY), intel);
            PutUInt32(file, yResAt + 4, 1, intel);

            PutUInt16(file, ifdAt, EntryCount, intel);
            int entry = ifdAt + 2;
            Action<ushort, ushort, uint, uint> put = (id, type, count, value) =>
            {
                PutUInt16(file, entry, id, intel);
                PutUInt16(file, entry + 2, type, intel);
                PutUInt32(file, entry + 4, count, intel);
                // A single Short sits in the first two bytes of the value field. Written as a
                // 32-bit value, it would land in the wrong half on big-endian ('MM') files.
                if (type == (ushort)TiffTagDataType.Short && count == 1)
                    PutUInt16(file, entry + 8, (ushort)value, intel);
                else
                    PutUInt32(file, entry + 8, value, intel);
                // Entries are placed in call order, so the put calls must keep tag ids ascending
                // and must number exactly EntryCount (12).
                entry += 12;
            };
            put((ushort)TiffTagId.ImageWidth, (ushort)TiffTagDataType.Long, 1, (uint)width);
            put((ushort)TiffTagId.ImageLength, (ushort)TiffTagDataType.Long, 1, (uint)height);
            // Only more than two samples store their values out of line at bitsAt. xResAt leaves
            // room for them only in this case.
            if (bitsPerSample.Length > 2)
            {
                for (int i = 0; i < bitsPerSample.Length; i++)
                    PutUInt16(file, bitsAt + i * 2, bitsPerSample[i], intel);
                put((ushort)TiffTagId.BitsPerSample, (ushort)TiffTagDataType.Short, (uint)bitsPerSample.Length, (uint)bitsAt);
            }
            else
                put((ushort)TiffTagId.BitsPerSample, (ushort)TiffTagDataType.Short, 1, bitsPerSample[0]);
            put((ushort)TiffTagId.Compression, (ushort)TiffTagDataType.Short, 1, compression);
            put(262, (ushort)TiffTagDataType.Short, 1, photometric);
            put((ushort)TiffTagId.StripOffsets, (ushort)TiffTagDataType.Long, 1, (uint)stripAt);
            put((ushort)TiffTagId.SamplesPerPixel, (ushort)TiffTagDataType.Short, 1, (uint)bitsPerSample.Length);
            put((ushort)TiffTagId.RowsPerStrip, (ushort)TiffTagDataType.Long, 1, (uint)height);
            put((ushort)TiffTagId.StripByteCounts, (ushort)TiffTagDataType.Long, 1, (uint)strip.Length);
            put((ushort)TiffTagId.XResolution, (ushort)TiffTagDataType.Rational, 1, (uint)xResAt);
            put((ushort)TiffTagId.YResolution, (ushort)TiffTagDataType.Rational, 1, (uint)yResAt);
            // Unit 2 is inch, matching the dpi values.
            put((ushort)TiffTagId.ResolutionUnit, (ushort)TiffTagDataType.Short, 1, 2);
            stream.Write(file, 0, file.Length);
        }
    }
}
