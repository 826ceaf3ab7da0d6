using System;
using System.Runtime.InteropServices;

namespace Localization
{
	/// <summary>
	/// The gdi32 functions the viewers draw with (a native stand-in serves them under Mono, see README).
	/// </summary>
	internal static class GdiNative
	{
		internal enum StretchMode
		{
			HALFTONE = 4
		}

		internal enum RasterOperation : uint
		{
			SRCCOPY = 0x00CC0020
		}

		[DllImport("gdi32.dll")]
		internal static extern int SetStretchBltMode(IntPtr hdc, StretchMode mode);

		[DllImport("gdi32.dll", SetLastError = true)]
		internal static extern int StretchDIBits(IntPtr hdc, int xDest, int yDest, int destWidth, int destHeight,
			int xSrc, int ySrc, int srcWidth, int srcHeight, IntPtr bits, IntPtr bitmapInfo, uint usage, RasterOperation rop);
	}
}
