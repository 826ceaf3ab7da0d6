using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Localization
{
	/// <summary>
	/// The BITMAPINFO (header and colour table) that describes a bitmap's locked pixels to StretchDIBits.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal sealed class BitmapBuffer
	{
		private int biSize;
		private int biWidth;
		private int biHeight;
		private short biPlanes;
		private short biBitCount;
		private int biCompression;
		private int biSizeImage;
		private int biXPelsPerMeter;
		private int biYPelsPerMeter;
		private int biClrUsed;
		private int biClrImportant;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
		private int[] bmiColors = new int[256];

		internal BitmapBuffer(Bitmap bitmap)
		{
			biSize = 40;
			biWidth = bitmap.Width;
			biHeight = bitmap.Height;
			biPlanes = 1;
			biBitCount = (short)Image.GetPixelFormatSize(bitmap.PixelFormat);
			biXPelsPerMeter = (int)(bitmap.HorizontalResolution / 0.0254f);
			biYPelsPerMeter = (int)(bitmap.VerticalResolution / 0.0254f);
			// Indexed bitmaps carry their palette as RGBQUADs (0x00RRGGBB).
			if ((bitmap.PixelFormat & PixelFormat.Indexed) != 0)
			{
				Color[] entries = bitmap.Palette.Entries;
				biClrUsed = entries.Length;
				for (int i = 0; i < entries.Length && i < bmiColors.Length; i++)
				{
					bmiColors[i] = entries[i].ToArgb() & 0xFFFFFF;
				}
			}
		}

		/// <summary>
		/// Height of the bitmap; positive for rows stored bottom-up, negative for top-down.
		/// </summary>
		internal int Height
		{
			get { return biHeight; }
			set { biHeight = value; }
		}
	}
}
