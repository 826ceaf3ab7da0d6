using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace App.Rendering
{
    /// <summary>
    /// The records that cross into GDI, GDI+ and the shell, and the pixel records of the filters.
    /// </summary>
    internal static class ColorPalettes
    {
        /// <summary>A GDI RECT, or a GDI+ Rect (then RightRect is the width and Bottom the height).</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int LeftRect;
            public int Top;
            public int RightRect;
            public int Bottom;
        }

        /// <summary>A GDI+ RectF: RightRect is the width and Bottom the height.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECTF
        {
            public float LeftRect;
            public float Top;
            public float RightRect;
            public float Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINTAPI
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct Size
        {
            public int cx;
            public int cy;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct LOGBRUSH
        {
            public int lbStyle;
            public int lbColor;
            public int lbHatch;
        }

        /// <summary>GDI+ BitmapData.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct BitmapData
        {
            public int Width;
            public int Height;
            public int stride;
            public PixelFormat PixelFormat;
            public IntPtr scan0;
            public IntPtr Reserved;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BITMAPINFOHEADER
        {
            public int biSize;
            public int biWidth;
            public int biHeight;
            public short biPlanes;
            public short biBitCount;
            public int biCompression;
            public int biSizeImage;
            public int biXPelsPerMeter;
            public int biYPelsPerMeter;
            public int biClrUsed;
            public int biClrImportant;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BITMAPINFO
        {
            public BITMAPINFOHEADER bmiHeader;
            public int bmiColors;
        }

        /// <summary>One pixel in GDI+'s 32bpp ARGB memory order.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct ColorARGB
        {
            public byte Blue;
            public byte Green;
            public byte Red;
            public byte Alpha;
        }

        /// <summary>GDI+ ColorPalette with room for 256 entries.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct ColorPalette
        {
            public PaletteFlags flags;
            public int Count;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public int[] Entries;

            public void Initialize()
            {
                Entries = new int[256];
            }
        }

        /// <summary>The same palette with its entries seen as ARGB records.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct ColorPaletteARGB
        {
            public PaletteFlags flags;
            public int Count;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public ColorARGB[] Entries;

            public void Initialize()
            {
                Entries = new ColorARGB[256];
            }
        }

        /// <summary>Nine pixels of a 3x3 neighbourhood.</summary>
        public struct PixelMatrix3x3
        {
            public ColorARGB[] n3xPixelsMatrix;

            public void Initialize()
            {
                n3xPixelsMatrix = new ColorARGB[9];
            }
        }

        /// <summary>A 3x3 pattern to find (IN) and what replaces it (OUT).</summary>
        public struct Matrix3x3xFilter
        {
            public PixelMatrix3x3 Matrix3x3xIN;
            public PixelMatrix3x3 Matrix3x3xOUT;
        }

        /// <summary>GDI+ PropertyItem: an EXIF tag header whose value lies at <c>value</c>.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PropertyItem
        {
            public int id;
            public int length;
            public short type;
            public IntPtr value;
        }

        /// <summary>GDI+ ColorMap: one old colour and the new one, as ARGB.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct ColorMapStructure
        {
            public int oldColor;
            public int newColor;
        }

        /// <summary>The header of a placeable (Aldus) WMF file.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct WmfPlaceableFileHeader
        {
            public int Key;
            public short Hmf;
            public short BoundingBoxLeft;
            public short BoundingBoxTop;
            public short BoundingBoxRight;
            public short BoundingBoxBottom;
            public short Inch;
            public int Reserved;
            public short Checksum;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct SHELLEXECUTEINFO
        {
            public int cbSize;
            public int fMask;
            public IntPtr hwnd;
            public string lpVerb;
            public string lpFile;
            public string lpParameters;
            public string lpDirectory;
            public int nShow;
            public IntPtr hInstApp;
            public IntPtr lpIDList;
            public string lpClass;
            public IntPtr hkeyClass;
            public int dwHotKey;
            public IntPtr hIcon;
            public IntPtr hProcess;
        }
    }
}
