/*
 * Declares direct P/Invoke entry points into gdiplus.dll for images and bitmaps, drawing, paths,
 * brushes, pens, fonts, text layout, regions, image attributes and image metadata. Each
 * declaration except GdipAlloc returns a GDI+ status code, where 0 means success, and hands back
 * created objects through ref parameters. Images and bitmaps are passed as nint handles, while
 * graphics, pens, brushes, paths, regions, fonts, string formats and image attributes are passed
 * as int handles. A caller usually creates a graphics object from a device context, window or
 * image, creates pens, brushes or paths, draws with them, and then releases each handle with its
 * matching Delete or Dispose call. GUID strings for image formats, encoder parameters and frame
 * dimensions, plus a text rendering hint enum, are also kept here.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic.CompilerServices;

namespace App.Rendering
{
    /// <summary>
    /// StandardModule makes this sealed class a Visual Basic module, so its members are called as
    /// shared members with no instance, and Visual Basic code can call them without naming the
    /// class.
    /// </summary>
    [StandardModule]
    internal sealed class GdiPlusNative
    {
        /// <summary>
        /// Adds an arc to an existing path handle. The arc is part of the ellipse bounded by the
        /// given rectangle. Angles are in degrees, measured clockwise from the positive x axis, so
        /// a start of 0 with a sweep of 90 traces the lower right quarter.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipAddPathArc", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipAddPathArc(int path, float x, float y, float width, float height, float startAngle, float sweepAngle);

        /// <summary>
        /// Adds a whole ellipse, with integer bounds, to the path as a new closed figure.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipAddPathEllipseI", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipAddPathEllipseI(int path, int x, int y, int width, int height);

        /// <summary>
        /// Adds a straight segment from (x1, y1) to (x2, y2) to the path. If the path's current
        /// figure is still open, the segment joins it.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipAddPathLine", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipAddPathLine(int path, float x1, float y1, float x2, float y2);

        /// <summary>
        /// Pass the first element of a Point array by ref, so the native side sees a pointer to
        /// contiguous memory. It then reads count points from there, so the array must hold at
        /// least count elements.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipAddPathPolygonI", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipAddPathPolygonI(int path, ref Point points, int count);

        /// <summary>
        /// Allocates size bytes from the GDI+ allocator and returns the raw pointer, which is 0
        /// when the allocation fails. Unlike the other declarations, it returns no status code.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipAlloc", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern nint GdipAlloc(int size);

        /// <summary>
        /// Reads one pixel as a packed 32-bit ARGB value into color. For example, opaque pure red
        /// comes back as 0xFFFF0000, which is -65536 as a signed int. Coordinates outside the
        /// bitmap give a nonzero status.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipBitmapGetPixel", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipBitmapGetPixel(nint bitmap, int x, int y, ref int color);

        /// <summary>
        /// Locks a rectangle of the bitmap so its pixels can be read or written directly through
        /// the Scan0 pointer and stride filled into lockedData. Every successful lock must be
        /// followed by GdipBitmapUnlockBits, passing the same lockedData structure; until then,
        /// other operations on the bitmap can fail.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipBitmapLockBits", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipBitmapLockBits(nint bitmap, ref ColorPalettes.RECT rect, int flags, int format, ref ColorPalettes.BitmapData lockedData);

        /// <summary>
        /// Ends a lock started by GdipBitmapLockBits. When the lock asked for write access, this is
        /// also the point where edited pixels are written back into the bitmap.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipBitmapUnlockBits", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipBitmapUnlockBits(nint bitmap, ref ColorPalettes.BitmapData lockedData);

        /// <summary>
        /// Writes one packed ARGB pixel. This is fine for a few pixels, but for whole images the
        /// LockBits path avoids one native call per pixel.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipBitmapSetPixel", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipBitmapSetPixel(nint bitmap, int x, int y, int color);

        /// <summary>
        /// Copies a rectangle of the source bitmap into a new bitmap with the given pixel format
        /// and returns it in destinationBitmap. The new bitmap belongs to the caller, who releases
        /// it with GdipDisposeImage.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCloneBitmapAreaI", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCloneBitmapAreaI(int x, int y, int width, int height, int format, nint sourceBitmap, ref nint destinationBitmap);

        /// <summary>
        /// Creates an independent copy of an image. The clone must be disposed separately from the
        /// original.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCloneImage", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCloneImage(nint image, ref nint cloneImage);

        /// <summary>
        /// VBByRefStr passes the string as a modifiable buffer, and CharSet.Unicode makes that
        /// buffer wide characters, which the GDI+ file functions expect. The file stays open while
        /// the bitmap exists, so it cannot be overwritten until the bitmap is disposed.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateBitmapFromFile", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int GdipCreateBitmapFromFile([MarshalAs(UnmanagedType.VBByRefStr)] ref string fileName, ref nint bitmap);

        /// <summary>
        /// Same as GdipCreateBitmapFromFile, but colors are adjusted using any color management
        /// information embedded in the file.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateBitmapFromFileICM", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int GdipCreateBitmapFromFileICM([MarshalAs(UnmanagedType.VBByRefStr)] ref string fileName, ref nint bitmap);

        /// <summary>
        /// Builds a bitmap from a device independent bitmap, given a pointer to its header
        /// information and a pointer to its pixel bytes.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateBitmapFromGdiDib", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCreateBitmapFromGdiDib(nint bitmapInfo, nint bitmapData, ref nint bitmap);

        /// <summary>
        /// Creates an empty bitmap of the given size whose resolution matches the graphics object
        /// passed in.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateBitmapFromGraphics", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCreateBitmapFromGraphics(int width, int height, int graphics, ref nint bitmap);

        /// <summary>
        /// Creates a GDI+ bitmap from a GDI bitmap handle and an optional palette handle; the
        /// palette is 0 when the bitmap needs none. The GDI handle remains the caller's to delete.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateBitmapFromHBITMAP", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCreateBitmapFromHBITMAP(nint hbitmap, nint hpalette, ref nint bitmap);

        /// <summary>
        /// Creates a bitmap from an icon handle. The icon's transparency comes across as alpha.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateBitmapFromHICON", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCreateBitmapFromHICON(nint hicon, ref nint bitmap);

        /// <summary>
        /// With scan0 set to 0, GDI+ allocates the pixel memory itself. Otherwise scan0 must point
        /// to memory that stays valid for the bitmap's lifetime, and stride is the byte length of
        /// one row, rounded up to a multiple of 4. For example, 10 pixels at 32 bits per pixel
        /// gives a stride of 40, while 10 pixels at 24 bits gives 30, rounded up to 32.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateBitmapFromScan0", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, nint scan0, ref nint bitmap);

        /// <summary>
        /// Creates an empty image attributes object for the GdipSetImageAttributes calls below.
        /// Release it with GdipDisposeImageAttributes.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateImageAttributes", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCreateImageAttributes(ref int imageAttributes);

        /// <summary>
        /// Creates a font from a family handle. emSize is measured in the given unit, and style is
        /// a bitwise combination of style flags. The returned font is released with GdipDeleteFont.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateFont", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCreateFont(int fontFamily, float emSize, int style, int unit, ref int font);

        /// <summary>
        /// Looks up a font family by name. A fontCollection of 0 searches the fonts installed on
        /// the system, and a name that cannot be found returns a nonzero status. Release the family
        /// with GdipDeleteFontFamily.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateFontFamilyFromName", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int GdipCreateFontFamilyFromName([MarshalAs(UnmanagedType.VBByRefStr)] ref string name, int fontCollection, ref int fontFamily);

        /// <summary>
        /// Wraps an existing device context in a graphics object. The device context must outlive
        /// the graphics, so delete the graphics with GdipDeleteGraphics before releasing the device
        /// context.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateFromHDC", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCreateFromHDC(nint hdc, ref int graphics);

        /// <summary>
        /// Creates a graphics object that draws directly onto the client area of a window.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateFromHWND", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCreateFromHWND(nint hwnd, ref int graphics);

        /// <summary>
        /// Same as GdipCreateFromHWND, but drawing on the resulting graphics is color-managed.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateFromHWNDICM", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCreateFromHWNDICM(nint hwnd, ref int graphics);

        /// <summary>
        /// Produces a new GDI bitmap handle from the image. background is the ARGB color placed
        /// behind transparent or partly transparent pixels, because a GDI bitmap keeps no alpha
        /// there. The caller owns the returned handle and must free it with GDI.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateHBITMAPFromBitmap", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCreateHBITMAPFromBitmap(nint bitmap, ref nint hbitmap, int background);

        /// <summary>
        /// Produces a new icon handle from the bitmap. The caller owns that handle and must destroy
        /// it.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateHICONFromBitmap", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCreateHICONFromBitmap(nint bitmap, ref nint hicon);

        /// <summary>
        /// Creates a linear gradient brush that goes from color1 at point1 to color2 at point2,
        /// repeating beyond those points according to wrapMode.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateLineBrushI", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCreateLineBrushI(ref Point point1, ref Point point2, int color1, int color2, int wrapMode, ref int lineGradient);

        /// <summary>
        /// Creates a linear gradient brush across a rectangle. mode selects the direction, with
        /// horizontal as value 0; wrapMode controls how the gradient repeats outside the rectangle.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateLineBrushFromRect", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCreateLineBrushFromRect(ref ColorPalettes.RECTF rect, int color1, int color2, int mode, int wrapMode, ref int lineGradient);

        /// <summary>
        /// When deleteEmf is nonzero, the metafile takes ownership of the enhanced metafile handle
        /// and deletes it when the metafile is disposed. When it is 0, the caller must still delete
        /// that handle afterwards.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateMetafileFromEmf", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCreateMetafileFromEmf(int hemf, int deleteEmf, ref nint metafile);

        /// <summary>
        /// Opens a metafile from disk. As with the bitmap file loaders, the file name is passed as
        /// a wide, modifiable string buffer.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateMetafileFromFile", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int GdipCreateMetafileFromFile([MarshalAs(UnmanagedType.VBByRefStr)] ref string fileName, ref nint metafile);

        /// <summary>
        /// Creates a metafile from a Windows metafile handle. The header supplies the bounds and
        /// units that such a handle does not carry; deleteWmf has the same ownership meaning as
        /// deleteEmf.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateMetafileFromWmf", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCreateMetafileFromWmf(int hwmf, int deleteWmf, ref ColorPalettes.WmfPlaceableFileHeader header, ref nint metafile);

        /// <summary>
        /// Creates a path gradient brush whose boundary is the path's outline. The center and
        /// surround colors are then set with the GdipSetPathGradient calls further down.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreatePathGradientFromPath", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCreatePathGradientFromPath(int path, ref int pathGradient);

        /// <summary>
        /// Creates a solid pen from a packed ARGB color, with width measured in the given unit.
        /// Release it with GdipDeletePen.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreatePen1", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCreatePen1(int color, float width, int unit, ref int pen);

        /// <summary>
        /// Creates a pen that strokes with an existing brush, such as a gradient or texture brush,
        /// instead of a single color.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreatePen2", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCreatePen2(int brush, float width, int unit, ref int pen);

        /// <summary>
        /// Creates a single-color brush. The returned handle is released with GdipDeleteBrush, like
        /// the other brush constructors here.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateSolidFill", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCreateSolidFill(int color, ref int brush);

        /// <summary>
        /// language is a 16-bit language identifier, and 0 means language-neutral. Adjust the
        /// result with the GdipSetStringFormat calls and release it with GdipDeleteStringFormat.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateStringFormat", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCreateStringFormat(int formatAttributes, short language, ref int format);

        /// <summary>
        /// Creates an empty path. fillMode 0 fills by the alternate (even-odd) rule and 1 by the
        /// winding rule, which decides whether overlapping figures leave holes.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreatePath", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCreatePath(int fillMode, ref int path);

        /// <summary>
        /// Creates a region from the area enclosed by a path, for use with GdipSetClipRegion.
        /// Release it with GdipDeleteRegion.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateRegionPath", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCreateRegionPath(int path, ref int region);

        /// <summary>
        /// Creates a brush that tiles the image across the filled area, following wrapMode.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateTexture", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipCreateTexture(nint image, int wrapMode, ref int texture);

        /// <summary>
        /// Releases any brush handle, whatever it was created by: solid fill, line gradient, path
        /// gradient or texture.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipDeleteBrush", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDeleteBrush(int brush);

        [DllImport("gdiplus.dll", EntryPoint = "GdipDeleteFont", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDeleteFont(int font);

        [DllImport("gdiplus.dll", EntryPoint = "GdipDeleteFontFamily", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDeleteFontFamily(int fontFamily);

        /// <summary>
        /// Releases a graphics handle. Delete it before destroying the window, device context or
        /// image it was created from.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipDeleteGraphics", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDeleteGraphics(int graphics);

        [DllImport("gdiplus.dll", EntryPoint = "GdipDeletePath", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDeletePath(int path);

        [DllImport("gdiplus.dll", EntryPoint = "GdipDeletePen", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDeletePen(int pen);

        [DllImport("gdiplus.dll", EntryPoint = "GdipDeleteRegion", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDeleteRegion(int region);

        [DllImport("gdiplus.dll", EntryPoint = "GdipDeleteStringFormat", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDeleteStringFormat(int format);

        /// <summary>
        /// Releases a bitmap, image or metafile handle returned by any of the create, clone or
        /// thumbnail calls here.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipDisposeImage", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDisposeImage(nint image);

        [DllImport("gdiplus.dll", EntryPoint = "GdipDisposeImageAttributes", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDisposeImageAttributes(int imageAttributes);

        /// <summary>
        /// Integer-coordinate variant of the arc drawing call. The angles follow the same
        /// clockwise, degree-based convention as GdipAddPathArc.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipDrawArcI", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDrawArcI(int graphics, int pen, int x, int y, int width, int height, float startAngle, float sweepAngle);

        /// <summary>
        /// Draws one cubic Bezier curve from (x1, y1) to (x4, y4). The two middle points are
        /// control points that shape the curve, and the curve does not pass through them.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipDrawBezierI", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDrawBezierI(int graphics, int pen, int x1, int y1, int x2, int y2, int x3, int y3, int x4, int y4);

        /// <summary>
        /// Draws a smooth closed cardinal spline through every point, joining the last point back
        /// to the first. The points array rule described for GdipAddPathPolygonI applies here too.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipDrawClosedCurveI", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDrawClosedCurveI(int graphics, int pen, ref Point points, int count);

        [DllImport("gdiplus.dll", EntryPoint = "GdipDrawCurveI", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDrawCurveI(int graphics, int pen, ref Point points, int count);

        [DllImport("gdiplus.dll", EntryPoint = "GdipDrawEllipseI", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDrawEllipseI(int graphics, int pen, int x, int y, int width, int height);

        /// <summary>
        /// Draws the image at its natural size with its top-left corner at (x, y). That size comes
        /// from the image's resolution, so it may not be one screen pixel per image pixel.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipDrawImageI", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDrawImageI(int graphics, nint image, int x, int y);

        [DllImport("gdiplus.dll", EntryPoint = "GdipDrawImageRect", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDrawImageRect(int graphics, nint image, float x, float y, float width, float height);

        /// <summary>
        /// Scales the whole image to fit the given destination rectangle.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipDrawImageRectI", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDrawImageRectI(int graphics, nint image, int x, int y, int width, int height);

        /// <summary>
        /// Draws the source rectangle, measured in srcUnit, stretched into the destination
        /// rectangle. The trailing parameters default to 0, meaning no image attributes and no
        /// abort callback; pass a handle from GdipCreateImageAttributes to apply color keys, gamma
        /// or remapping while drawing.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipDrawImageRectRectI", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDrawImageRectRectI(int graphics, nint image, int destX, int destY, int destWidth, int destHeight, int srcX, int srcY, int srcWidth, int srcHeight, int srcUnit, int imageAttributes = 0, int callback = 0, int callbackData = 0);

        [DllImport("gdiplus.dll", EntryPoint = "GdipDrawLineI", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDrawLineI(int graphics, int pen, int x1, int y1, int x2, int y2);

        /// <summary>
        /// Strokes the outline of every figure in the path with the pen.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipDrawPath", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDrawPath(int graphics, int pen, int path);

        [DllImport("gdiplus.dll", EntryPoint = "GdipDrawPie", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDrawPie(int graphics, int pen, float x, float y, float width, float height, float startAngle, float sweepAngle);

        /// <summary>
        /// Draws the outline of the polygon through the points and closes it back to the first
        /// point.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipDrawPolygonI", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDrawPolygonI(int graphics, int pen, ref Point points, int count);

        /// <summary>
        /// count must be 3. The points give the destination's upper-left, upper-right and
        /// lower-left corners, so the image can be drawn skewed or rotated as a parallelogram.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipDrawImagePoints", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDrawImagePoints(int graphics, nint image, ref PointF destPoints, int count);

        [DllImport("gdiplus.dll", EntryPoint = "GdipDrawRectangle", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDrawRectangle(int graphics, int pen, float x, float y, float width, float height);

        [DllImport("gdiplus.dll", EntryPoint = "GdipDrawRectangleI", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDrawRectangleI(int graphics, int pen, int x, int y, int width, int height);

        /// <summary>
        /// Draws count rectangles in one call, from a contiguous array of RECTF structures whose
        /// first element is passed by ref.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipDrawRectangles", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipDrawRectangles(int graphics, int pen, ref ColorPalettes.RECTF rects, int count);

        /// <summary>
        /// A length of -1 tells GDI+ the text ends at a null character; otherwise only length
        /// characters are drawn. The text is laid out inside layoutRect using the string format and
        /// painted with the brush.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipDrawString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int GdipDrawString(int graphics, [MarshalAs(UnmanagedType.VBByRefStr)] ref string text, int length, int font, ref ColorPalettes.RECTF layoutRect, int stringFormat, int brush);

        /// <summary>
        /// tension 0 joins the points with straight segments, and larger values curve the joins
        /// more. fillMode follows the same 0 alternate, 1 winding rule as GdipCreatePath.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipFillClosedCurve2I", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipFillClosedCurve2I(int graphics, int brush, ref Point points, int count, float tension, int fillMode);

        [DllImport("gdiplus.dll", EntryPoint = "GdipFillEllipseI", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipFillEllipseI(int graphics, int brush, int x, int y, int width, int height);

        /// <summary>
        /// Fills the interior of every figure in the path with the brush, using the path's own fill
        /// mode.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipFillPath", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipFillPath(int graphics, int brush, int path);

        /// <summary>
        /// Fills the wedge between the ellipse's center and the arc given by the start and sweep
        /// angles.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipFillPie", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipFillPie(int graphics, int brush, float x, float y, float width, float height, float startAngle, float sweepAngle);

        /// <summary>
        /// Fills the polygon; fillMode decides how self-overlapping areas are treated.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipFillPolygonI", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipFillPolygonI(int graphics, int brush, ref Point points, int count, int fillMode);

        [DllImport("gdiplus.dll", EntryPoint = "GdipFillRectangle", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipFillRectangle(int graphics, int brush, float x, float y, float width, float height);

        [DllImport("gdiplus.dll", EntryPoint = "GdipFillRectangles", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipFillRectangles(int graphics, int brush, ref ColorPalettes.RECTF rects, int count);

        /// <summary>
        /// Returns a device context for the graphics so GDI calls can draw on the same surface.
        /// Every successful call must be matched by GdipReleaseDC; until then, other calls on that
        /// graphics object fail.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipGetDC", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipGetDC(int graphics, ref nint hdc);

        /// <summary>
        /// Returns a bit set of image properties, such as whether the image has alpha.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipGetImageFlags", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipGetImageFlags(nint image, ref int flags);

        [DllImport("gdiplus.dll", EntryPoint = "GdipGetImageGraphicsContext", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipGetImageGraphicsContext(nint image, ref int graphics);

        /// <summary>
        /// The width and height calls report pixel size for bitmaps and their own unit for
        /// metafiles.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipGetImageHeight", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipGetImageHeight(nint image, ref int height);

        [DllImport("gdiplus.dll", EntryPoint = "GdipGetImageHorizontalResolution", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipGetImageHorizontalResolution(nint image, ref float resolution);

        /// <summary>
        /// Returns the palette's size in bytes, which is the buffer size needed to read the
        /// palette; images without a palette report a small header-only size.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipGetImagePaletteSize", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipGetImagePaletteSize(nint image, ref int size);

        /// <summary>
        /// Fills a System.Drawing.Imaging PixelFormat directly, because that enum uses the same
        /// numeric values as the GDI+ pixel format constants.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipGetImagePixelFormat", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipGetImagePixelFormat(nint image, ref PixelFormat format);

        [DllImport("gdiplus.dll", EntryPoint = "GdipGetImageVerticalResolution", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipGetImageVerticalResolution(nint image, ref float resolution);

        [DllImport("gdiplus.dll", EntryPoint = "GdipGetImageWidth", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipGetImageWidth(nint image, ref int width);

        /// <summary>
        /// Creates a new image of thumbWidth by thumbHeight holding a reduced copy, or the
        /// thumbnail embedded in the file when there is one. The caller must dispose the returned
        /// image.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipGetImageThumbnail", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipGetImageThumbnail(nint image, int thumbWidth, int thumbHeight, ref nint thumbImage, int callback = 0, int callbackData = 0);

        /// <summary>
        /// Metadata is read in a fixed order. First get the count, then pass the first element of
        /// an int array of that length to GdipGetPropertyIdList. Next, for each id, get the item
        /// size and pass a buffer of that many bytes to GdipGetPropertyItem.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipGetPropertyCount", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipGetPropertyCount(nint image, ref int propertyCount);

        [DllImport("gdiplus.dll", EntryPoint = "GdipGetPropertyIdList", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipGetPropertyIdList(nint image, int propertyCount, ref int list);

        /// <summary>
        /// buffer is the address of memory at least propertySize bytes long, as reported by
        /// GdipGetPropertyItemSize. The item's value pointer points into that same buffer, so the
        /// buffer must stay allocated while the value is read.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipGetPropertyItem", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipGetPropertyItem(nint image, int propertyId, int propertySize, int buffer);

        [DllImport("gdiplus.dll", EntryPoint = "GdipGetPropertyItemSize", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipGetPropertyItemSize(nint image, int propertyId, ref int size);

        /// <summary>
        /// Fills the whole drawing surface, ignoring clipping, with one packed ARGB color.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipGraphicsClear", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipGraphicsClear(int graphics, int color);

        /// <summary>
        /// Forces the image to be decoded immediately instead of on first use, so decode errors
        /// show up in this status code.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipImageForceValidation", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipImageForceValidation(nint image);

        /// <summary>
        /// Rotates and/or flips the image in place; its width and height swap for quarter turns.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipImageRotateFlip", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipImageRotateFlip(nint image, int rotateFlipType);

        [DllImport("gdiplus.dll", EntryPoint = "GdipIsStyleAvailable", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int GdipIsStyleAvailable(int fontFamily, int style, ref int isAvailable);

        /// <summary>
        /// Lays out the text the same way GdipDrawString would, without drawing it. boundingBox
        /// receives the space used, codepointsFitted the number of characters that fit inside
        /// layoutRect, and linesFilled the number of lines.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipMeasureString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int GdipMeasureString(int graphics, [MarshalAs(UnmanagedType.VBByRefStr)] ref string text, int length, int font, ref ColorPalettes.RECTF layoutRect, int stringFormat, ref ColorPalettes.RECTF boundingBox, ref int codepointsFitted, ref int linesFilled);

        /// <summary>
        /// Ends the device context borrowed with GdipGetDC. The hdc passed here must be the same
        /// one that call returned.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipReleaseDC", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipReleaseDC(int graphics, nint hdc);

        [DllImport("gdiplus.dll", EntryPoint = "GdipRemovePropertyItem", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipRemovePropertyItem(nint image, int propertyId);

        /// <summary>
        /// Adds a rotation, in degrees, to the world transform. order 0 prepends it, so it applies
        /// before the existing transform; 1 appends it, so it applies after.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipRotateWorldTransform", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipRotateWorldTransform(int graphics, float angle, int order);

        /// <summary>
        /// combineMode 0 replaces the current clip with the region; other values intersect, union
        /// or otherwise combine the two.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipSetClipRegion", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipSetClipRegion(int graphics, int region, int combineMode);

        [DllImport("gdiplus.dll", EntryPoint = "GdipSetCompositingQuality", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipSetCompositingQuality(int graphics, int compositingQuality);

        [DllImport("gdiplus.dll", EntryPoint = "GdipSetImageAttributesOutputChannelColorProfile", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int GdipSetImageAttributesOutputChannelColorProfile(int imageAttributes, int adjustType, int enableFlag, [MarshalAs(UnmanagedType.VBByRefStr)] ref string colorProfileFileName);

        /// <summary>
        /// When enabled, pixels whose color lies between colorLow and colorHigh in every channel
        /// become fully transparent when the image is drawn with these attributes.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipSetImageAttributesColorKeys", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipSetImageAttributesColorKeys(int imageAttributes, int adjustType, int enableFlag, int colorLow, int colorHigh);

        [DllImport("gdiplus.dll", EntryPoint = "GdipSetImageAttributesGamma", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipSetImageAttributesGamma(int imageAttributes, int adjustType, int enableFlag, float gamma);

        [DllImport("gdiplus.dll", EntryPoint = "GdipSetImageAttributesOutputChannel", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipSetImageAttributesOutputChannel(int imageAttributes, int adjustType, int enableFlag, int channelFlags);

        /// <summary>
        /// mapSize is the number of entries in the contiguous ColorMapStructure array whose first
        /// element is passed by ref. Each entry replaces an old color with a new one when drawing.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipSetImageAttributesRemapTable", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipSetImageAttributesRemapTable(int imageAttributes, int adjustType, int enableFlag, int mapSize, ref ColorPalettes.ColorMapStructure map);

        /// <summary>
        /// palette points to a native palette structure whose layout matches what
        /// GdipGetImagePaletteSize reports.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipSetImagePalette", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipSetImagePalette(nint image, nint palette);

        [DllImport("gdiplus.dll", EntryPoint = "GdipSetInterpolationMode", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipSetInterpolationMode(int graphics, int interpolationMode);

        [DllImport("gdiplus.dll", EntryPoint = "GdipSetPageUnit", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipSetPageUnit(int graphics, int unit);

        [DllImport("gdiplus.dll", EntryPoint = "GdipSetPathGradientCenterColor", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipSetPathGradientCenterColor(int brush, int color);
        [DllImport("gdiplus.dll", EntryPoint = "GdipSetPathGradientCenterPointI", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipSetPathGradientCenterPointI(int brush, ref Point point);

        [DllImport("gdiplus.dll", EntryPoint = "GdipSetPathGradientFocusScales", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipSetPathGradientFocusScales(int brush, float xScale, float yScale);

        /// <summary>
        /// count passes in how many ARGB colors are in the array and, on return, holds how many
        /// were actually set. It can be smaller when the path has fewer boundary points than the
        /// colors given.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipSetPathGradientSurroundColorsWithCount", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipSetPathGradientSurroundColorsWithCount(int brush, ref int colors, ref int count);

        [DllImport("gdiplus.dll", EntryPoint = "GdipSetPenEndCap", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipSetPenEndCap(int pen, int endCap);

        [DllImport("gdiplus.dll", EntryPoint = "GdipSetPixelOffsetMode", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipSetPixelOffsetMode(int graphics, int pixelOffsetMode);

        /// <summary>
        /// Changes only the bitmap's recorded dots per inch, not its pixels. The change does affect
        /// the natural size used by GdipDrawImageI.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipBitmapSetResolution", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipBitmapSetResolution(nint bitmap, float xDpi, float yDpi);

        /// <summary>
        /// Adds or replaces one metadata item on the image. The item's value pointer must point to
        /// memory that stays valid for the duration of the call.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipSetPropertyItem", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipSetPropertyItem(nint image, ref ColorPalettes.PropertyItem item);

        [DllImport("gdiplus.dll", EntryPoint = "GdipSetSmoothingMode", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipSetSmoothingMode(int graphics, int smoothingMode);

        [DllImport("gdiplus.dll", EntryPoint = "GdipSetStringFormatAlign", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipSetStringFormatAlign(int format, int alignment);

        [DllImport("gdiplus.dll", EntryPoint = "GdipSetStringFormatFlags", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipSetStringFormatFlags(int format, int flags);

        [DllImport("gdiplus.dll", EntryPoint = "GdipSetStringFormatLineAlign", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipSetStringFormatLineAlign(int format, int alignment);

        [DllImport("gdiplus.dll", EntryPoint = "GdipSetTextRenderingHint", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipSetTextRenderingHint(int graphics, int mode);

        /// <summary>
        /// Converts count points in place from srcSpace to destSpace, where 0 is world, 1 is page
        /// and 2 is device coordinates. Converting world to device, for example, applies both the
        /// world transform and the page unit.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipTransformPoints", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipTransformPoints(int graphics, int destSpace, int srcSpace, ref PointF points, int count);

        /// <summary>
        /// Adds a translation by (dx, dy) to the world transform. order has the same prepend and
        /// append meaning as in GdipRotateWorldTransform.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipTranslateWorldTransform", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GdipTranslateWorldTransform(int graphics, float dx, float dy, int order);

        /// <summary>
        /// Image format identifiers in braced text form. They can be turned into a Guid with new
        /// Guid(text) and compared with an image's raw format value.
        /// </summary>
        public const string ImageFormatUndefined = "{B96B3CA9-0728-11D3-9D7B-0000F81EF32E}";

        public const string ImageFormatMemoryBMP = "{B96B3CAA-0728-11D3-9D7B-0000F81EF32E}";

        public const string ImageFormatBMP = "{B96B3CAB-0728-11D3-9D7B-0000F81EF32E}";

        public const string ImageFormatEMF = "{B96B3CAC-0728-11D3-9D7B-0000F81EF32E}";

        public const string ImageFormatWMF = "{B96B3CAD-0728-11D3-9D7B-0000F81EF32E}";

        public const string ImageFormatJPEG = "{B96B3CAE-0728-11D3-9D7B-0000F81EF32E}";

        public const string ImageFormatPNG = "{B96B3CAF-0728-11D3-9D7B-0000F81EF32E}";

        public const string ImageFormatGIF = "{B96B3CB0-0728-11D3-9D7B-0000F81EF32E}";

        public const string ImageFormatTIFF = "{B96B3CB1-0728-11D3-9D7B-0000F81EF32E}";

        public const string ImageFormatEXIF = "{B96B3CB2-0728-11D3-9D7B-0000F81EF32E}";

        public const string ImageFormatIcon = "{B96B3CB5-0728-11D3-9D7B-0000F81EF32E}";

        /// <summary>
        /// Encoder parameter category identifiers in braced text form, used to build encoder
        /// parameters when saving an image.
        /// </summary>
        public const string EncoderCompression = "{e09d739d-ccd4-44ee-8eba-3fbf8be4fc58}";

        public const string EncoderColorDepth = "{66087055-ad66-4c7c-9a18-38a2310b8337}";

        public const string EncoderQuality = "{1d5be4b5-fa4a-452d-9cdd-5db35105e7eb}";

        public const string EncoderTransformation = "{8d0eb2d1-a58e-4ea8-aa14-108074b7b6f9}";

        public const string EncoderSaveFlag = "{292266fc-ac40-47bf-8cfc-a85b89a655de}";

        public const string EncoderRenderMethod = "{6D42C53A-229A-4825-8BB7-5C99E2B9A8B8}";

        /// <summary>
        /// Frame dimension identifiers for multi-frame images, such as animations with time frames
        /// or documents with pages, used when selecting or counting frames.
        /// </summary>
        public const string FrameDimensionTime = "{6aedbd6d-3fb5-418a-83a6-7f45229dc872}";

        public const string FrameDimensionPage = "{7462dc86-6180-4c7e-8e3f-ee7333a7a483}";

        public const int ReservedValue = -1698247209;

        /// <summary>
        /// Values match the numbering GdipSetTextRenderingHint expects, so a member can be cast to
        /// int and passed as its mode argument.
        /// </summary>
        public enum TextRenderingHint
        {
            TextRenderingHintSystemDefault = 0,
            TextRenderingHintSingleBitPerPixelGridFit = 1,
            TextRenderingHintSingleBitPerPixel = 2,
            TextRenderingHintAntiAliasGridFit = 3,
            TextRenderingHintAntiAlias = 4,
            TextRenderingHintClearTypeGridFit = 5
        }
    }
}
