using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using TorreZo;

namespace App.Rendering
{
    /// <summary>
    /// The drawing objects of the image ids: graphics, pens, brushes, paths, regions, fonts,
    /// string formats and image attributes, each handed out as an int handle in the shape of
    /// GDI+'s flat API. GDI+'s own handles are pointers, which an int cannot hold on a 64-bit
    /// runtime, so the handles number System.Drawing objects that do the work.
    /// </summary>
    internal sealed partial class FrameCacheModule
    {
        /// <summary>
        /// One table for every kind of drawing object, shared by all threads and guarded by locking
        /// on itself.
        /// </summary>
        private static readonly Dictionary<int, object> drawingObjects = new Dictionary<int, object>();
        private static int lastDrawingHandle;

        /// <summary>
        /// Handles start at 1 and are never reused, so 0 is never a handle and a deleted handle
        /// stays unknown.
        /// </summary>
        private static int AddDrawingObject(object value)
        {
            lock (drawingObjects)
            {
                drawingObjects[++lastDrawingHandle] = value;
                return lastDrawingHandle;
            }
        }

        /// <summary>
        /// A handle that is unknown, deleted, or of another type throws ArgumentException, which
        /// Draw turns into InvalidParameter.
        /// </summary>
        private static T DrawingObject<T>(int handle) where T : class
        {
            lock (drawingObjects)
            {
                drawingObjects.TryGetValue(handle, out object value);
                if (value is T result)
                {
                    return result;
                }
            }
            throw new ArgumentException("Unknown handle", nameof(handle));
        }

        private static void DeleteDrawingObject(int handle)
        {
            object value;
            lock (drawingObjects)
            {
                // An unknown or already deleted handle is ignored, so deleting twice does nothing.
                if (!drawingObjects.TryGetValue(handle, out value))
                {
                    return;
                }
                // The object is disposed after the lock is left, so a slow Dispose does not hold
                // up the other handle lookups.
                drawingObjects.Remove(handle);
            }
            (value as IDisposable)?.Dispose();
        }

        /// <summary>Runs one drawing step: a bad handle or argument gives InvalidParameter, any other failure GenericError.</summary>
        private static TorreZoStatus Draw(Action step)
        {
            // ArgumentException is caught before Exception because it also covers
            // ArgumentNullException, ArgumentOutOfRangeException and InvalidEnumArgumentException
            // (an enum int System.Drawing refuses); all of these count as bad parameters.
            try
            {
                step();
                return TorreZoStatus.OK;
            }
            catch (ArgumentException)
            {
                return TorreZoStatus.InvalidParameter;
            }
            catch (Exception)
            {
                return TorreZoStatus.GenericError;
            }
        }

        /// <summary>
        /// On failure handle keeps its old value and nothing is added to the table.
        /// </summary>
        private static TorreZoStatus Create(ref int handle, Func<object> create)
        {
            object value = null;
            TorreZoStatus status = Draw(() => value = create());
            if (status == TorreZoStatus.OK)
            {
                // The object is registered only after create has succeeded, so a failed create
                // never takes a handle.
                handle = AddDrawingObject(value);
            }
            return status;
        }

        /// <summary>
        /// The caller must pass the first of count consecutive points in memory; they are copied
        /// into a managed array so that a lambda can use them, since a lambda cannot capture a ref
        /// parameter.
        /// </summary>
        private static Point[] PointsFrom(ref Point first, int count)
        {
            Point[] points = new Point[count];
            unsafe
            {
                fixed (Point* p = &first)
                {
                    for (int i = 0; i < count; i++)
                    {
                        points[i] = p[i];
                    }
                }
            }
            return points;
        }

        private static Graphics GraphicsOf(int graphics) => DrawingObject<Graphics>(graphics);

        private static Bitmap ImageOf(int imageId) => GetEntryBitmap(imageId) ?? throw new ArgumentException("Unknown image", nameof(imageId));

        /// <summary>A graphics that draws on the image (not on an indexed one).</summary>
        public static TorreZoStatus GetGraphicsFromImage(int imageId, ref int graphics, PixelFormat pixelFormat, bool reserved)
        {
            // An unknown image id gives InvalidParameter before anything else is done.
            Bitmap bitmap = GetEntryBitmap(imageId);
            if (bitmap == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            // Graphics.FromImage refuses indexed pixel formats, so these get their own status
            // instead of GenericError.
            if (IsIndexedPixelFormat(bitmap.PixelFormat))
            {
                return TorreZoStatus.UnsupportedPixelFormat;
            }
            // This is called only after both checks, so a refused request leaves the image id as
            // it was.
            ReleaseSourceFile(imageId);
            return Create(ref graphics, () => Graphics.FromImage(bitmap));
        }

        public static void DeleteGraphics(int graphics) => DeleteDrawingObject(graphics);

        /// <summary>
        /// The int is cast unchecked; a value outside the enum is rejected by the setter and comes
        /// back as InvalidParameter.
        /// </summary>
        public static TorreZoStatus SetSmoothingMode(int graphics, int mode) => Draw(() => GraphicsOf(graphics).SmoothingMode = (System.Drawing.Drawing2D.SmoothingMode)mode);

        public static TorreZoStatus SetPixelOffsetMode(int graphics, int mode) => Draw(() => GraphicsOf(graphics).PixelOffsetMode = (PixelOffsetMode)mode);

        public static TorreZoStatus SetCompositingQuality(int graphics, int quality) => Draw(() => GraphicsOf(graphics).CompositingQuality = (CompositingQuality)quality);

        public static TorreZoStatus SetTextRenderingHint(int graphics, int hint) => Draw(() => GraphicsOf(graphics).TextRenderingHint = (TextRenderingHint)hint);

        /// <summary>Puts the quality settings back to GDI+'s defaults.</summary>
        public static TorreZoStatus SetDefaultQuality(int graphics) => Draw(() =>
        {
            Graphics g = GraphicsOf(graphics);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Default;
            g.PixelOffsetMode = PixelOffsetMode.Default;
            g.CompositingQuality = CompositingQuality.Default;
        });

        public static TorreZoStatus ClearGraphics(int graphics, int argb) => Draw(() => GraphicsOf(graphics).Clear(Color.FromArgb(argb)));

        public static TorreZoStatus TranslateTransform(int graphics, int dx, int dy, int order) => Draw(() => GraphicsOf(graphics).TranslateTransform(dx, dy, (MatrixOrder)order));

        /// <summary>Converts count points in place from one coordinate space to another (0 world, 1 page, 2 device).</summary>
        public static unsafe TorreZoStatus TransformPoints(int graphics, int destSpace, int srcSpace, ref PointF points, int count)
        {
            // The pointer stays valid only inside this fixed block; Draw runs the lambda at once,
            // before the block ends.
            fixed (PointF* first = &points)
            {
                PointF* p = first;
                return Draw(() =>
                {
                    PointF[] values = new PointF[count];
                    for (int i = 0; i < count; i++)
                    {
                        values[i] = p[i];
                    }
                    // libgdiplus has no GdipTransformPoints: the graphics' world transform takes world
                    // points to page/device space (one space on an image's graphics), its inverse back.
                    using (Matrix transform = GraphicsOf(graphics).Transform)
                    {
                        // Example: with a world translation of (10, 5), world (0, 0) becomes page
                        // (10, 5), and page (10, 5) goes back to world (0, 0) through the inverse.
                        if (destSpace == 0 && srcSpace != 0)
                        {
                            transform.Invert();
                        }
                        // Between page and device, or within one space, the points are copied back
                        // unchanged.
                        if ((destSpace == 0) != (srcSpace == 0))
                        {
                            transform.TransformPoints(values);
                        }
                    }
                    // The results are written back only when nothing above threw; on failure the
                    // caller's points are left as they were.
                    for (int i = 0; i < count; i++)
                    {
                        p[i] = values[i];
                    }
                });
            }
        }

        public static TorreZoStatus SetClipRegion(int graphics, int region, int combineMode) => Draw(() => GraphicsOf(graphics).SetClip(DrawingObject<Region>(region), (CombineMode)combineMode));

        /// <summary>
        /// The pen is created from the color and width only.
        /// </summary>
        public static TorreZoStatus CreatePen(Color color, float width, int unit, ref int pen) => Create(ref pen, () => new Pen(color, width));

        /// <summary>A pen that paints with a brush.</summary>
        public static TorreZoStatus CreatePen(int brush, float width, int unit, ref int pen) => Create(ref pen, () => new Pen(DrawingObject<Brush>(brush), width));

        /// <summary>Sets the pen's end cap (a GDI+ LineCap, 20 the arrow anchor).</summary>
        public static TorreZoStatus SetPenEndCap(int pen, int endCap) => Draw(() => DrawingObject<Pen>(pen).EndCap = (LineCap)endCap);

        public static void DeletePen(int pen) => DeleteDrawingObject(pen);

        /// <summary>A solid brush.</summary>
        public static TorreZoStatus CreateSolidFill(Color color, ref int brush) => Create(ref brush, () => new SolidBrush(color));

        /// <summary>A linear gradient brush between two points.</summary>
        public static TorreZoStatus CreateLineBrush(ref Point start, ref Point end, Color startColor, Color endColor, int wrapMode, ref int brush)
        {
            // The ref parameters are copied to locals because a lambda cannot capture ref
            // parameters.
            Point from = start, to = end;
            return Create(ref brush, () => new LinearGradientBrush(from, to, startColor, endColor) { WrapMode = (WrapMode)wrapMode });
        }

        /// <summary>A linear gradient brush over a rectangle (RightRect is the width, Bottom the height).</summary>
        public static TorreZoStatus CreateLineBrush(ref ColorPalettes.RECTF rect, Color startColor, Color endColor, int mode, int wrapMode, ref int brush)
        {
            // Example: LeftRect 10, Top 20, RightRect 30, Bottom 40 gives a brush area from (10,
            // 20) to (40, 60).
            RectangleF area = new RectangleF(rect.LeftRect, rect.Top, rect.RightRect, rect.Bottom);
            return Create(ref brush, () => new LinearGradientBrush(area, startColor, endColor, (LinearGradientMode)mode) { WrapMode = (WrapMode)wrapMode });
        }

        /// <summary>A brush that tiles an image id.</summary>
        public static TorreZoStatus CreateTexture(int imageId, int wrapMode, ref int brush) => Create(ref brush, () => new TextureBrush(ImageOf(imageId), (WrapMode)wrapMode));

        public static void DeleteBrush(int brush) => DeleteDrawingObject(brush);

        /// <summary>Draws a line.</summary>
        public static TorreZoStatus DrawLine(int graphics, int pen, int x1, int y1, int x2, int y2) => Draw(() => GraphicsOf(graphics).DrawLine(DrawingObject<Pen>(pen), x1, y1, x2, y2));

        /// <summary>Outlines a rectangle.</summary>
        public static TorreZoStatus DrawRectangle(int graphics, int pen, int x, int y, int width, int height) => Draw(() => GraphicsOf(graphics).DrawRectangle(DrawingObject<Pen>(pen), x, y, width, height));

        /// <summary>Outlines count rectangles (RightRect is the width, Bottom the height).</summary>
        public static TorreZoStatus DrawRectangles(int graphics, int pen, ref ColorPalettes.RECTF rects, int count)
        {
            // The rectangles are read outside the lambda, which cannot capture the ref parameter.
            RectangleF[] areas = RectanglesFrom(ref rects, count);
            return Draw(() => GraphicsOf(graphics).DrawRectangles(DrawingObject<Pen>(pen), areas));
        }

        /// <summary>Fills count rectangles (RightRect is the width, Bottom the height).</summary>
        public static TorreZoStatus FillRectangles(int graphics, int brush, ref ColorPalettes.RECTF rects, int count)
        {
            RectangleF[] areas = RectanglesFrom(ref rects, count);
            return Draw(() => GraphicsOf(graphics).FillRectangles(DrawingObject<Brush>(brush), areas));
        }

        /// <summary>
        /// The caller must pass the first of count consecutive RECTF values in memory.
        /// </summary>
        private static unsafe RectangleF[] RectanglesFrom(ref ColorPalettes.RECTF first, int count)
        {
            RectangleF[] areas = new RectangleF[count];
            fixed (ColorPalettes.RECTF* p = &first)
            {
                for (int i = 0; i < count; i++)
                {
                    // RightRect and Bottom become the width and height, not the far edges.
                    areas[i] = new RectangleF(p[i].LeftRect, p[i].Top, p[i].RightRect, p[i].Bottom);
                }
            }
            return areas;
        }

        public static TorreZoStatus DrawEllipse(int graphics, int pen, int x, int y, int width, int height) => Draw(() => GraphicsOf(graphics).DrawEllipse(DrawingObject<Pen>(pen), x, y, width, height));

        /// <summary>Fills an ellipse.</summary>
        public static TorreZoStatus FillEllipse(int graphics, int brush, int x, int y, int width, int height) => Draw(() => GraphicsOf(graphics).FillEllipse(DrawingObject<Brush>(brush), x, y, width, height));

        public static TorreZoStatus DrawArc(int graphics, int pen, int x, int y, int width, int height, float startAngle, float sweepAngle) => Draw(() => GraphicsOf(graphics).DrawArc(DrawingObject<Pen>(pen), x, y, width, height, startAngle, sweepAngle));

        /// <summary>Outlines a pie.</summary>
        public static TorreZoStatus DrawPie(int graphics, int pen, int x, int y, int width, int height, float startAngle, float sweepAngle) => Draw(() => GraphicsOf(graphics).DrawPie(DrawingObject<Pen>(pen), x, y, width, height, startAngle, sweepAngle));

        /// <summary>Fills a pie.</summary>
        public static TorreZoStatus FillPie(int graphics, int brush, int x, int y, int width, int height, float startAngle, float sweepAngle) => Draw(() => GraphicsOf(graphics).FillPie(DrawingObject<Brush>(brush), x, y, width, height, startAngle, sweepAngle));

        public static TorreZoStatus DrawBezier(int graphics, int pen, int x1, int y1, int x2, int y2, int x3, int y3, int x4, int y4) => Draw(() => GraphicsOf(graphics).DrawBezier(DrawingObject<Pen>(pen), x1, y1, x2, y2, x3, y3, x4, y4));

        /// <summary>Draws a curve through count points.</summary>
        public static TorreZoStatus DrawCurve(int graphics, int pen, ref Point points, int count)
        {
            Point[] values = PointsFrom(ref points, count);
            return Draw(() => GraphicsOf(graphics).DrawCurve(DrawingObject<Pen>(pen), values));
        }

        /// <summary>Draws a closed curve through count points.</summary>
        public static TorreZoStatus DrawClosedCurve(int graphics, int pen, ref Point points, int count)
        {
            Point[] values = PointsFrom(ref points, count);
            return Draw(() => GraphicsOf(graphics).DrawClosedCurve(DrawingObject<Pen>(pen), values));
        }

        /// <summary>Outlines a polygon.</summary>
        public static TorreZoStatus DrawPolygon(int graphics, int pen, ref Point points, int count)
        {
            Point[] values = PointsFrom(ref points, count);
            return Draw(() => GraphicsOf(graphics).DrawPolygon(DrawingObject<Pen>(pen), values));
        }

        /// <summary>Fills a polygon.</summary>
        public static TorreZoStatus FillPolygon(int graphics, int brush, ref Point points, int count, int fillMode)
        {
            Point[] values = PointsFrom(ref points, count);
            return Draw(() => GraphicsOf(graphics).FillPolygon(DrawingObject<Brush>(brush), values, (FillMode)fillMode));
        }

        /// <summary>Fills a closed curve.</summary>
        public static TorreZoStatus FillClosedCurve(int graphics, int brush, ref Point points, int count, float tension, int fillMode)
        {
            Point[] values = PointsFrom(ref points, count);
            return Draw(() => GraphicsOf(graphics).FillClosedCurve(DrawingObject<Brush>(brush), values, (FillMode)fillMode, tension));
        }

        public static TorreZoStatus CreatePath(int fillMode, ref int path) => Create(ref path, () => new GraphicsPath((FillMode)fillMode));

        public static void DeletePath(int path) => DeleteDrawingObject(path);

        public static TorreZoStatus AddPathPolygon(int path, ref Point points, int count)
        {
            Point[] values = PointsFrom(ref points, count);
            return Draw(() => DrawingObject<GraphicsPath>(path).AddPolygon(values));
        }

        /// <summary>Adds a line to a path.</summary>
        public static TorreZoStatus AddPathLine(int path, float x1, float y1, float x2, float y2) => Draw(() => DrawingObject<GraphicsPath>(path).AddLine(x1, y1, x2, y2));

        /// <summary>Adds an arc to a path.</summary>
        public static TorreZoStatus AddPathArc(int path, float x, float y, float width, float height, float startAngle, float sweepAngle) => Draw(() => DrawingObject<GraphicsPath>(path).AddArc(x, y, width, height, startAngle, sweepAngle));

        /// <summary>Outlines a path.</summary>
        public static TorreZoStatus DrawPath(int graphics, int pen, int path) => Draw(() => GraphicsOf(graphics).DrawPath(DrawingObject<Pen>(pen), DrawingObject<GraphicsPath>(path)));

        /// <summary>Fills a path.</summary>
        public static TorreZoStatus FillPath(int graphics, int brush, int path) => Draw(() => GraphicsOf(graphics).FillPath(DrawingObject<Brush>(brush), DrawingObject<GraphicsPath>(path)));

        public static TorreZoStatus CreateRegionFromPath(int path, ref int region) => Create(ref region, () => new Region(DrawingObject<GraphicsPath>(path)));

        public static void DeleteRegion(int region) => DeleteDrawingObject(region);

        public static TorreZoStatus CreateFontFamilyFromName(string name, int fontCollection, ref int fontFamily) => Create(ref fontFamily, () => new FontFamily(name));

        public static void DeleteFontFamily(int fontFamily) => DeleteDrawingObject(fontFamily);

        public static TorreZoStatus CreateFont(int fontFamily, float size, int style, int unit, ref int font) => Create(ref font, () => new Font(DrawingObject<FontFamily>(fontFamily), size, (System.Drawing.FontStyle)style, (GraphicsUnit)unit));

        public static void DeleteFont(int font) => DeleteDrawingObject(font);

        public static TorreZoStatus CreateStringFormat(int flags, int language, ref int format) => Create(ref format, () => new StringFormat((StringFormatFlags)flags, language));

        public static void DeleteStringFormat(int format) => DeleteDrawingObject(format);

        public static TorreZoStatus SetStringFormatFlags(int format, int flags) => Draw(() => DrawingObject<StringFormat>(format).FormatFlags = (StringFormatFlags)flags);

        /// <summary>Sets the horizontal alignment of a string format.</summary>
        public static TorreZoStatus SetStringFormatAlign(int format, int alignment) => Draw(() => DrawingObject<StringFormat>(format).Alignment = (StringAlignment)alignment);

        /// <summary>Sets the vertical alignment of a string format.</summary>
        public static TorreZoStatus SetStringFormatLineAlign(int format, int alignment) => Draw(() => DrawingObject<StringFormat>(format).LineAlignment = (StringAlignment)alignment);

        /// <summary>Measures text in a layout rectangle (RightRect is the width, Bottom the height; 0 means unbounded).</summary>
        public static TorreZoStatus MeasureString(int graphics, string text, int length, int font, ref ColorPalettes.RECTF layout, int format, ref ColorPalettes.RECTF bounds, ref int charactersFitted, ref int linesFilled)
        {
            RectangleF area = new RectangleF(layout.LeftRect, layout.Top, layout.RightRect, layout.Bottom);
            // A negative length or one at least the text's length uses the whole text, and null
            // becomes ""; for example "Hello" with length 3 gives "Hel".
            string shown = length < 0 || text == null || length >= text.Length ? text ?? "" : text.Substring(0, length);
            SizeF size = SizeF.Empty;
            int fitted = 0, lines = 0;
            TorreZoStatus status = Draw(() => size = GraphicsOf(graphics).MeasureString(shown, DrawingObject<Font>(font), area.Size, DrawingObject<StringFormat>(format), out fitted, out lines));
            // bounds, charactersFitted and linesFilled are written only on success; otherwise the
            // caller's values stay.
            if (status == TorreZoStatus.OK)
            {
                // The bounds keep the layout origin and take the measured size as width and
                // height.
                bounds.LeftRect = area.X;
                bounds.Top = area.Y;
                bounds.RightRect = size.Width;
                bounds.Bottom = size.Height;
                charactersFitted = fitted;
                linesFilled = lines;
            }
            return status;
        }

        public static TorreZoStatus DrawString(int graphics, string text, int length, int font, ref ColorPalettes.RECTF layout, int format, int brush)
        {
            RectangleF area = new RectangleF(layout.LeftRect, layout.Top, layout.RightRect, layout.Bottom);
            string shown = length < 0 || text == null || length >= text.Length ? text ?? "" : text.Substring(0, length);
            return Draw(() =>
            {
                // Only when both width and height are zero is the text drawn from the point,
                // without wrapping or clipping; a single zero still uses the rectangle.
                if (area.Width == 0f && area.Height == 0f)
                {
                    GraphicsOf(graphics).DrawString(shown, DrawingObject<Font>(font), DrawingObject<Brush>(brush), area.Location, DrawingObject<StringFormat>(format));
                }
                else
                {
                    GraphicsOf(graphics).DrawString(shown, DrawingObject<Font>(font), DrawingObject<Brush>(brush), area, DrawingObject<StringFormat>(format));
                }
            });
        }

        public static TorreZoStatus CreateImageAttributes(ref int attributes) => Create(ref attributes, () => new ImageAttributes());

        public static void DisposeImageAttributes(int attributes) => DeleteDrawingObject(attributes);

        public static TorreZoStatus SetImageAttributesColorKeys(int attributes, int adjustType, int enable, Color low, Color high) => Draw(() =>
        {
            // A zero enable clears the setting for that adjust type instead of setting it.
            if (enable != 0)
            {
                DrawingObject<ImageAttributes>(attributes).SetColorKey(low, high, (ColorAdjustType)adjustType);
            }
            else
            {
                DrawingObject<ImageAttributes>(attributes).ClearColorKey((ColorAdjustType)adjustType);
            }
        });

        public static TorreZoStatus SetOutputChannel(int attributes, int adjustType, int enable, int channel) => Draw(() =>
        {
            if (enable != 0)
            {
                DrawingObject<ImageAttributes>(attributes).SetOutputChannel((ColorChannelFlag)channel, (ColorAdjustType)adjustType);
            }
            else
            {
                DrawingObject<ImageAttributes>(attributes).ClearOutputChannel((ColorAdjustType)adjustType);
            }
        });

        public static TorreZoStatus SetOutputChannelColorProfile(int attributes, int adjustType, int enable, string profilePath) => Draw(() =>
        {
            if (enable != 0)
            {
                DrawingObject<ImageAttributes>(attributes).SetOutputChannelColorProfile(profilePath, (ColorAdjustType)adjustType);
            }
            else
            {
                DrawingObject<ImageAttributes>(attributes).ClearOutputChannelColorProfile((ColorAdjustType)adjustType);
            }
        });

        /// <summary>Draws an image id at its own size.</summary>
        public static TorreZoStatus DrawImage(int graphics, int imageId, int x, int y, int width, int height) => DrawImageRect(graphics, imageId, x, y, width, height);

        /// <summary>
        /// The image is stretched to width by height.
        /// </summary>
        public static TorreZoStatus DrawImageRect(int graphics, int imageId, int x, int y, int width, int height) => Draw(() => GraphicsOf(graphics).DrawImage(ImageOf(imageId), x, y, width, height));

        public static TorreZoStatus DrawImageRectI(int graphics, int imageId, int x, int y, int width, int height) => DrawImageRect(graphics, imageId, x, y, width, height);

        /// <summary>Draws a part of an image id into a rectangle of the image destImageId with the given interpolation.</summary>
        public static TorreZoStatus DrawImageRect(int destImageId, int imageId, int x, int y, int width, int height, int srcX, int srcY, int srcWidth, int srcHeight, TorreZo.InterpolationMode interpolationMode) => Draw(() =>
        {
            // As in GetGraphicsFromImage, this runs before a graphics is made on the destination
            // image.
            ReleaseSourceFile(destImageId);
            // This graphics is private to the call and is disposed at the end, so its
            // interpolation setting affects nothing else.
            using (Graphics g = Graphics.FromImage(ImageOf(destImageId)))
            {
                g.InterpolationMode = (System.Drawing.Drawing2D.InterpolationMode)interpolationMode;
                g.DrawImage(ImageOf(imageId), new Rectangle(x, y, width, height), srcX, srcY, srcWidth, srcHeight, GraphicsUnit.Pixel);
            }
        });

        /// <summary>Draws a part of an image id into a rectangle through image attributes (0: none).</summary>
        public static TorreZoStatus DrawImageRectRect(int graphics, int imageId, int x, int y, int width, int height, int srcX, int srcY, int srcWidth, int srcHeight, int srcUnit, int attributes) => Draw(() =>
            GraphicsOf(graphics).DrawImage(ImageOf(imageId), new Rectangle(x, y, width, height), srcX, srcY, srcWidth, srcHeight, (GraphicsUnit)srcUnit, attributes == 0 ? null : DrawingObject<ImageAttributes>(attributes)));

        /// <summary>Draws an image id onto a parallelogram: count is 3, upper-left, upper-right and lower-left.</summary>
        public static TorreZoStatus DrawImagePoints(int graphics, int imageId, ref PointF points, int count)
        {
            // The points are copied before Draw because the lambda cannot capture the ref
            // parameter; the caller must pass count consecutive points.
            PointF[] values = new PointF[count];
            unsafe
            {
                fixed (PointF* p = &points)
                {
                    for (int i = 0; i < count; i++)
                    {
                        values[i] = p[i];
                    }
                }
            }
            return Draw(() => GraphicsOf(graphics).DrawImage(ImageOf(imageId), values));
        }
    }
}
