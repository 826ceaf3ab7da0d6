/*
 * Declares constants and P/Invoke entry points into gdi32 and user32 so managed code can draw
 * through Win32 GDI: creating device contexts, bitmaps, pens and brushes, selecting them into a
 * context, copying pixels, filling and measuring text. The class holds no state. Callers own every
 * handle these calls create and must keep GDI's order: create a memory DC, select an object into
 * it, draw, select the earlier object back, then delete the object and the DC.
 */
#pragma warning disable IDE0079
#pragma warning disable
namespace App.Rendering
{
    /// <summary>
    /// Marks the class as a Visual Basic module, so VB code can call its static members without
    /// naming the class.
    /// </summary>
    [Microsoft.VisualBasic.CompilerServices.StandardModule]
	internal sealed class GdiNative
	{
		/// <summary>
		/// Passed as the rop argument of BitBlt or StretchBlt by callers that copy pixels
		/// unchanged.
		/// </summary>
		public const int SourceCopyRop = 13369376;
		public const short DibColorModeRgb = 0;
		public const short DibColorModePal = 1;
		public const short StretchHalftoneMode = 2;
		public const short ExtPenStyleFlag = 4;
		public const short PenStyleSolid = 2;
		public const short BkModeTransparent = 0;
		public const short BkModeOpaque = 1;
		public const short RopFlagPattern = 2;
		public const short RopFlagInvert = 3;
		public const short PenCapRound = 2;
		public const short DeviceCapsBitsPixel = 9;
		public const short DeviceCapsPlanes = 7;
		public const long ExtPenWidthLimit = 65536L;
		public const long ExtFloodFillFlagA = 256L;
		public const long ExtFloodFillFlagB = 256L;
		public const long ExtFloodFillFlagC = 512L;
		public const long BrushStyleNull = 0L;
		public const int ColorModeZero = 0;
		public const int ColorModeOne = 1;
		public const int RopXorValue = 14;

        /// <summary>
        /// Every declaration below sets SetLastError, so the runtime saves the Win32 error code and
        /// Marshal.GetLastWin32Error can read it after a failed call. ExactSpelling binds each
        /// entry point by exactly the name given, so names ending in A reach the ANSI variants.
        /// BitBlt copies a width by height block from (srcX, srcY) in hdcSrc to (x, y) in hdcDest.
        /// For example, width 100 and height 50 copies 5000 pixels, and a zero return means
        /// failure.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "BitBlt", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int BitBlt(System.IntPtr hdcDest, int x, int y, int width, int height, System.IntPtr hdcSrc, int srcX, int srcY, int rop);
		/// <summary>
		/// Pass the window or screen DC here, not a fresh memory DC, because a new memory DC holds
		/// a 1x1 monochrome bitmap, and a bitmap made from it would be monochrome too.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "CreateCompatibleBitmap", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern System.IntPtr CreateCompatibleBitmap(System.IntPtr hdc, int width, int height);
		/// <summary>
		/// The returned memory DC must be released with DeleteDC only after any object selected
		/// into it has been swapped back out.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "CreateCompatibleDC", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern System.IntPtr CreateCompatibleDC(System.IntPtr hdc);
		/// <summary>
		/// On success, bits receives a pointer to pixel memory owned by the returned bitmap. That
		/// pointer is valid only until DeleteObject frees the bitmap. With IntPtr.Zero as the
		/// section, the system allocates that memory.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "CreateDIBSection", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern System.IntPtr CreateDIBSection(System.IntPtr hdc, ref ColorPalettes.BITMAPINFO bitmapInfo, int usage, ref System.IntPtr bits, System.IntPtr section, int offset);
		/// <summary>
		/// Colors are COLORREF integers laid out as 0x00BBGGRR, so pure red is 255 and pure blue is
		/// 255 &lt;&lt; 16 = 16711680.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "CreatePen", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern System.IntPtr CreatePen(int penStyle, int width, int color);
		[System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "CreateSolidBrush", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern System.IntPtr CreateSolidBrush(int color);
		[System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "DeleteDC", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int DeleteDC(System.IntPtr hdc);
		/// <summary>
		/// Frees pens, brushes and bitmaps. An object still selected into a DC should not be
		/// deleted, so reselect the value SelectObject returned first.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "DeleteObject", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int DeleteObject(System.IntPtr graphicsObject);
		[System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "ExtCreatePen", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern System.IntPtr ExtCreatePen(int penStyle, int width, ref ColorPalettes.LOGBRUSH brush, int styleCount, int styles);
		/// <summary>
		/// Fills from left/top up to, but not including, right/bottom. A RECT of (0,0,10,10)
		/// therefore paints 100 pixels.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32", EntryPoint = "FillRect", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int FillRect(System.IntPtr hdc, ref ColorPalettes.RECT rect, System.IntPtr brush);
		[System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "GetCurrentObject", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int GetCurrentObject(System.IntPtr hdc, int objectType);
		/// <summary>
		/// IntPtr.Zero as the window handle returns a DC for the whole screen.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32", EntryPoint = "GetDC", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern System.IntPtr GetDC(System.IntPtr windowHandle);
		[System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "GetDeviceCaps", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int GetDeviceCaps(System.IntPtr hdc, int index);
		/// <summary>
		/// Bound by EntryPoint to GetDIBits, so the odd managed name still calls that export.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "GetDIBits", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int GetDibFromTorreZoImageits(System.IntPtr hdc, int bitmap, int startScan, int scanLines, int bits, ColorPalettes.BITMAPINFO bitmapInfo, int usage);
		/// <summary>
		/// VBByRefStr passes the string as a writable ANSI buffer and copies the text back. The
		/// string must be preallocated to at least bufferSize characters. bufferSize is read as the
		/// buffer length and written with the length needed.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "GetICMProfileA", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int GetICMProfileA(System.IntPtr hdc, ref int bufferSize, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string fileName);
		/// <summary>
		/// length counts characters of text to measure. size receives the width and height in
		/// logical units of the font currently selected into hdc.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "GetTextExtentPoint32A", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int GetTextExtentPoint32A(System.IntPtr hdc, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string text, int length, ref ColorPalettes.Size size);
		[System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "LineTo", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int LineTo(System.IntPtr hdc, int x, int y);
		/// <summary>
		/// Sets the current position used by the next LineTo, and previousPoint receives the old
		/// position.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "MoveToEx", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int MoveToEx(System.IntPtr hdc, int x, int y, ref ColorPalettes.POINTAPI previousPoint);
		/// <summary>
		/// Returns the object that was selected before. Keep it and select it back before deleting
		/// the new object or the DC.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "SelectObject", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern System.IntPtr SelectObject(System.IntPtr hdc, System.IntPtr graphicsObject);
		/// <summary>
		/// Writes scanLines rows starting at startScan from bits into the bitmap, interpreting them
		/// by the format in bitmapInfo.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "SetDIBits", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int SetDIBits(System.IntPtr hdc, System.IntPtr bitmap, int startScan, int scanLines, System.IntPtr bits, ref ColorPalettes.BITMAPINFO bitmapInfo, int colorUse);
		/// <summary>
		/// SetBkColor, SetBkMode and SetROP2 each return the previous setting, which callers can
		/// pass back later to restore the DC's state.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "SetBkColor", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int SetBkColor(System.IntPtr hdc, int color);
		[System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "SetBkMode", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int SetBkMode(System.IntPtr hdc, int mode);
		[System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "SetICMProfileA", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int SetICMProfileA(System.IntPtr hdc, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string fileName);
		[System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "SetICMMode", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int SetICMMode(System.IntPtr hdc, int mode);
		[System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "SetROP2", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int SetROP2(System.IntPtr hdc, int drawMode);
		[System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "SetStretchBltMode", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int SetStretchBltMode(System.IntPtr hdc, int stretchMode);
		/// <summary>
		/// Scales the source rectangle to the destination size. Copying 50x50 into 100x100 doubles
		/// each axis, and the mode chosen by SetStretchBltMode decides how pixels are merged or
		/// repeated.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "StretchBlt", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int StretchBlt(System.IntPtr hdcDest, int x, int y, int width, int height, System.IntPtr hdcSrc, int srcX, int srcY,
												  int srcWidth, int srcHeight, int rop);
		/// <summary>
		/// A first call with bufferSize 0 and a null pointer returns the size needed. A second call
		/// with a buffer of that size fills it.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "GetOutlineTextMetricsA", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int GetOutlineTextMetricsA(System.IntPtr hdc, int bufferSize, System.IntPtr metrics);
		/// <summary>
		/// fillType chooses between filling up to a border of the given color and filling the area
		/// that has that color, starting at (x, y).
		/// </summary>
		[System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "ExtFloodFill", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int ExtFloodFill(System.IntPtr hdc, int x, int y, int color, int fillType);
	}

}
