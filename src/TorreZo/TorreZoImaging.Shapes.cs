/*
 * Draws outlined and filled shapes onto the image identified by ImageID, working only through
 * integer handles from FrameCacheModule. Each method runs the same sequence: it rejects ImageID 0
 * with GenericError, gets a graphics handle for the image, sets smoothing from AntiAlias (DrawGrid
 * skips this), creates a pen or brush, draws or fills, and then releases the pen or brush before
 * the graphics handle. Each status is stored in the shared lastStatus member, and the later steps
 * run only while it holds OK. Methods that take a point array first copy the caller's points into
 * a new array, then pass its first element by ref together with a count.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using App.Rendering;

namespace TorreZo
{
    public partial class TorreZoImaging : TorreZoImaging._TorreZoImaging
    {
        #region Shape functions

        /// <summary>
        /// Draws an open curve through arPoints with a solid pen of PenWidth and PenColor. It
        /// returns GenericError for ImageID 0. Otherwise it returns the first non-OK status from
        /// getting the graphics or creating the pen, or else the status of the curve draw. The same
        /// value is left in lastStatus.
        /// </summary>
        public TorreZoStatus DrawCurve(int ImageID, Point[] arPoints, int PenWidth, Color PenColor, bool AntiAlias)
        {
            // grp and pen start at 0 and receive handles through ref from FrameCacheModule, so
            // each has a value before any call fills it.
            int grp = 0, pen = 0;
            if (ImageID != 0)
            {
                // count is the number of points given to the draw call. A null arPoints throws
                // here. An empty one gives count 0, and points[0] below then throws
                // IndexOutOfRangeException, so at least one point is required.
                int count = arPoints.Length;
                // count - 1 + 1 equals count, so the copy has the same length as the input; for
                // example, 5 points give a 5-element array.
                Point[] points = new Point[count - 1 + 1];
                int i = 0;
                // On a C# array, UBound and LBound of dimension 1 are the last and first index, so
                // for 5 points the loop runs i = 0 to 4 and copies each point to the same index.
                int loopTo = (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Information.UBound(arPoints, 1));
                for (i = (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Information.LBound(arPoints, 1)); i <= loopTo; i++)
                {
                    points[i].X = arPoints[i].X;
                    points[i].Y = arPoints[i].Y;
                }

                // The graphics handle goes into grp. All drawing below depends on this returning
                // OK, and grp is released only on that path.
                lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref grp, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    // IIf boxes both SmoothingMode values, and ToInteger turns the chosen one back
                    // into the int that SetSmoothingMode takes. The status of SetSmoothingMode is not checked.
                    FrameCacheModule.SetSmoothingMode(grp, (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone)));
                    // The pen is made only after grp is OK. It is released inside the success
                    // branch, so a pen that failed to build is never passed to DeletePen.
                    lastStatus = FrameCacheModule.CreatePen(PenColor, PenWidth, 2, ref pen);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // The points are passed as a ref to the first element plus count, so
                        // points must hold count consecutive elements starting at index 0. This
                        // draw status replaces the OK from CreatePen.
                        lastStatus = FrameCacheModule.DrawCurve(grp, pen, ref points[0], count);
                        // The pen is released straight after the draw, whatever the draw returned,
                        // because its status is already saved in lastStatus.
                        FrameCacheModule.DeletePen(pen);
                    }

                    // grp is released last, after the pen.
                    FrameCacheModule.DeleteGraphics(grp);
                }
            }
            else
            {
                // ImageID 0 is rejected before any handle is made, so nothing is drawn and nothing
                // needs releasing.
                lastStatus = TorreZoStatus.GenericError;
            }

            // The status is both returned and kept in lastStatus, so a later read of that member
            // sees the outcome of this call.
            return lastStatus;
        }
       
        /// <summary>
        /// Fills the closed curve through arPoints with a solid brush of FillColor. Tension and
        /// FillMD are handed to FillClosedCurve as given, with FillMD cast to its int value. The
        /// status flow matches DrawCurve, with a brush in place of the pen.
        /// </summary>
        public TorreZoStatus DrawFilledClosedCurve(int ImageID, Point[] arPoints, Color FillColor, float Tension, FillMode FillMD, bool AntiAlias)
        {
            int grp = 0, brush = 0;
            if (ImageID != 0)
            {
                // The same copy rules apply as in DrawCurve: one element per input point, and at
                // least one point so that points[0] exists.
                int count = arPoints.Length;
                Point[] points = new Point[count - 1 + 1];
                int i = 0;
                int loopTo = (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Information.UBound(arPoints, 1));
                for (i = (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Information.LBound(arPoints, 1)); i <= loopTo; i++)
                {
                    points[i].X = arPoints[i].X;
                    points[i].Y = arPoints[i].Y;
                }

                lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref grp, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    // Smoothing is set on grp before the brush is made, so it applies to the fill
                    // that follows.
                    FrameCacheModule.SetSmoothingMode(grp, (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone)));
                    lastStatus = FrameCacheModule.CreateSolidFill(FillColor, ref brush);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // Tension passes through unchanged as a float. The fill status becomes the
                        // return value when graphics and brush were both made.
                        lastStatus = FrameCacheModule.FillClosedCurve(grp, brush, ref points[0], count, Tension, (int)FillMD);
                        // The brush is freed inside the success branch, so a failed
                        // CreateSolidFill never reaches DeleteBrush.
                        FrameCacheModule.DeleteBrush(brush);
                    }

                    // grp is released after the brush and only when GetGraphicsFromImage
                    // succeeded.
                    FrameCacheModule.DeleteGraphics(grp);
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }

            return lastStatus;
        }
        
        /// <summary>
        /// Outlines a closed curve through arPoints with a solid pen. It takes the same steps and
        /// point copy as DrawCurve but finishes with FrameCacheModule.DrawClosedCurve.
        /// </summary>
        public TorreZoStatus DrawClosedCurve(int ImageID, Point[] arPoints, int PenWidth, Color PenColor, bool AntiAlias)
        {
            int grp = 0, pen = 0;
            if (ImageID != 0)
            {
                // An empty arPoints gives count 0, and the later points[0] then throws, so at
                // least one point is needed here too.
                int count = arPoints.Length;
                Point[] points = new Point[count - 1 + 1];
                int i = 0;
                int loopTo = (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Information.UBound(arPoints, 1));
                for (i = (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Information.LBound(arPoints, 1)); i <= loopTo; i++)
                {
                    points[i].X = arPoints[i].X;
                    points[i].Y = arPoints[i].Y;
                }

                lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref grp, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    FrameCacheModule.SetSmoothingMode(grp, (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone)));
                    lastStatus = FrameCacheModule.CreatePen(PenColor, PenWidth, 2, ref pen);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // Only this draw status overwrites the OK from CreatePen, so it is what
                        // the caller gets when the pen was created.
                        lastStatus = FrameCacheModule.DrawClosedCurve(grp, pen, ref points[0], count);
                        FrameCacheModule.DeletePen(pen);
                    }

                    FrameCacheModule.DeleteGraphics(grp);
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }

            return lastStatus;
        }
       
        /// <summary>
        /// Outlines the polygon whose vertices are arPoints in the caller's order. It uses a solid
        /// pen and the same steps as DrawCurve, finishing with FrameCacheModule.DrawPolygon.
        /// </summary>
        public TorreZoStatus DrawPolygon(int ImageID, Point[] arPoints, int PenWidth, Color PenColor, bool AntiAlias)
        {
            int grp = 0, pen = 0;
            if (ImageID != 0)
            {
                int count = arPoints.Length;
                Point[] points = new Point[count - 1 + 1];
                int i = 0;
                int loopTo = (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Information.UBound(arPoints, 1));
                for (i = (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Information.LBound(arPoints, 1)); i <= loopTo; i++)
                {
                    points[i].X = arPoints[i].X;
                    points[i].Y = arPoints[i].Y;
                }

                lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref grp, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    FrameCacheModule.SetSmoothingMode(grp, (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone)));
                    lastStatus = FrameCacheModule.CreatePen(PenColor, PenWidth, 2, ref pen);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // The copied points keep the input order, so the vertex order is the
                        // caller's, and count vertices are read from points[0].
                        lastStatus = FrameCacheModule.DrawPolygon(grp, pen, ref points[0], count);
                        FrameCacheModule.DeletePen(pen);
                    }

                    FrameCacheModule.DeleteGraphics(grp);
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }

            return lastStatus;
        }
       
        /// <summary>
        /// Outlines the ellipse in the box at (DstLeft, DstTop) of Width by Height with a solid
        /// pen. No point array is involved, because the box values go straight to
        /// FrameCacheModule.DrawEllipse. Note that the parameters run PenColor then PenWidth here,
        /// the reverse of DrawLine and DrawRectangle.
        /// </summary>
        public TorreZoStatus DrawEllipse(int ImageID, int DstLeft, int DstTop, int Width, int Height, Color PenColor, int PenWidth, bool AntiAlias)
        {
            int grp = 0, pen = 0;
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref grp, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    FrameCacheModule.SetSmoothingMode(grp, (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone)));
                    lastStatus = FrameCacheModule.CreatePen(PenColor, PenWidth, 2, ref pen);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // The ellipse draw status is returned when the pen was created. Otherwise
                        // the CreatePen status stays in lastStatus.
                        lastStatus = FrameCacheModule.DrawEllipse(grp, pen, DstLeft, DstTop, Width, Height);
                    }

                    // Here DeletePen(pen) runs even when CreatePen did not return OK. In that case pen still
                    // holds its starting value of 0.
                    FrameCacheModule.DeletePen(pen);
                    FrameCacheModule.DeleteGraphics(grp);
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }

            return lastStatus;
        }
       
        /// <summary>
        /// Fills a circle of Diameter centred on (DstLeft, DstTop), unlike the box methods where
        /// DstLeft and DstTop are the top-left corner. The status flow is otherwise the same as
        /// DrawFilledEllipse.
        /// </summary>
        public TorreZoStatus DrawFilledCircle(int ImageID, int DstLeft, int DstTop, int Diameter, Color FillColor, bool AntiAlias)
        {
            int grp = 0, brush = 0;
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref grp, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    FrameCacheModule.SetSmoothingMode(grp, (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone)));
                    // Nothing between the outer check and this one assigns lastStatus, so this
                    // test repeats the outer one.
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        lastStatus = FrameCacheModule.CreateSolidFill(FillColor, ref brush);
                        if (lastStatus == TorreZoStatus.OK)
                        {
                            // The box moves left and up by the integer half of Diameter to centre
                            // the circle. For example, DstLeft 100, DstTop 50 and Diameter 9 give
                            // 9 / 2d = 4.5, which Int truncates to 4, so the box starts at (96,
                            // 46) and is 9 by 9. Math.Round then turns the double result into an
                            // int.
                            lastStatus = FrameCacheModule.FillEllipse(grp, brush, (int)Math.Round(DstLeft - Microsoft.VisualBasic.Conversion.Int(Diameter / 2d)), (int)Math.Round(DstTop - Microsoft.VisualBasic.Conversion.Int(Diameter / 2d)), Diameter, Diameter);
                        }

                        // This release sits outside the CreateSolidFill check, so it also runs
                        // when the brush could not be made and brush still holds 0.
                        FrameCacheModule.DeleteBrush(brush);
                    }

                    // grp is released after the brush, inside the branch where the graphics handle
                    // was obtained.
                    FrameCacheModule.DeleteGraphics(grp);
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }

            return lastStatus;
        }
        
        /// <summary>
        /// Fills the polygon through arPoints with a solid brush. FillMD is passed as its int value
        /// to choose how overlapping areas are filled. The status flow matches
        /// DrawFilledClosedCurve.
        /// </summary>
        public TorreZoStatus DrawFilledPolygon(int ImageID, Point[] arPoints, Color FillColor, FillMode FillMD, bool AntiAlias)
        {
            int grp = 0, brush = 0;
            if (ImageID != 0)
            {
                // count and the copy follow the same rules as in DrawCurve, including the need for
                // at least one point.
                int count = arPoints.Length;
                Point[] points = new Point[count - 1 + 1];
                int i = 0;
                int loopTo = (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Information.UBound(arPoints, 1));
                for (i = (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Information.LBound(arPoints, 1)); i <= loopTo; i++)
                {
                    points[i].X = arPoints[i].X;
                    points[i].Y = arPoints[i].Y;
                }

                lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref grp, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    FrameCacheModule.SetSmoothingMode(grp, (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone)));
                    lastStatus = FrameCacheModule.CreateSolidFill(FillColor, ref brush);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // Unlike FillClosedCurve, there is no tension argument, only the points,
                        // count and fill mode.
                        lastStatus = FrameCacheModule.FillPolygon(grp, brush, ref points[0], count, (int)FillMD);
                        FrameCacheModule.DeleteBrush(brush);
                    }

                    FrameCacheModule.DeleteGraphics(grp);
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }

            return lastStatus;
        }
        
        /// <summary>
        /// Fills the ellipse in the box whose top-left corner is (DstLeft, DstTop), Width by
        /// Height. DrawFilledCircle, by contrast, centres its box on the given point.
        /// </summary>
        public TorreZoStatus DrawFilledEllipse(int ImageID, int DstLeft, int DstTop, int Width, int Height, Color FillColor, bool AntiAlias)
        {
            int grp = 0, brush = 0;
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref grp, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    FrameCacheModule.SetSmoothingMode(grp, (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone)));
                    lastStatus = FrameCacheModule.CreateSolidFill(FillColor, ref brush);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // The fill status is returned when graphics and brush were both made.
                        lastStatus = FrameCacheModule.FillEllipse(grp, brush, DstLeft, DstTop, Width, Height);
                    }

                    // This brush release is outside the success check, so it also runs when CreateSolidFill
                    // failed and brush is still 0.
                    FrameCacheModule.DeleteBrush(brush);
                    FrameCacheModule.DeleteGraphics(grp);
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }

            return lastStatus;
        }
        
        /// <summary>
        /// Fills one rectangle by passing a single RECTF, built from the four position and size
        /// arguments, to FillRectangles with a solid brush.
        /// </summary>
        public TorreZoStatus DrawFilledRectangle(int ImageID, int DstLeft, int DstTop, int Width, int Height, Color FillColor, bool AntiAlias)
        {
            // Rect is a struct local, and all four fields are set before it is passed by ref,
            // which C# definite assignment requires.
            ColorPalettes.RECTF Rect;
            int grp = 0, brush = 0;

            if (ImageID != 0)
            {
                Rect.LeftRect = DstLeft;
                Rect.Top = DstTop;
                Rect.RightRect = Width;
                Rect.Bottom = Height;

                lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref grp, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    FrameCacheModule.SetSmoothingMode(grp, (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone)));
                    lastStatus = FrameCacheModule.CreateSolidFill(FillColor, ref brush);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // Rect is passed by ref with a count of 1, so exactly one rectangle is
                        // filled.
                        lastStatus = FrameCacheModule.FillRectangles(grp, brush, ref Rect, 1);
                        FrameCacheModule.DeleteBrush(brush);
                    }

                    FrameCacheModule.DeleteGraphics(grp);
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }

            return lastStatus;
        }
        
        /// <summary>
        /// Draws an open curve through arPoints with a pen built from a gradient brush. The brush
        /// is given the first and last points with StartColor and EndColor. Handles are made in the
        /// order graphics, brush, pen and released in reverse: pen, brush, graphics.
        /// </summary>
        public TorreZoStatus DrawGradientCurve(int ImageID, Point[] arPoints, int PenWidth, Color StartColor, Color EndColor, bool AntiAlias)
        {
            Point startPt = default;
            Point endPt = default;
            int grp = 0, brush = 0, pen = 0;

            if (ImageID != 0)
            {
                // startPt and endPt are taken from the first and last elements. With a single
                // point they are the same point, and an empty array throws here.
                startPt.X = arPoints[(int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Information.LBound(arPoints, 1))].X;
                startPt.Y = arPoints[(int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Information.LBound(arPoints, 1))].Y;
                endPt.X = arPoints[(int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Information.UBound(arPoints, 1))].X;
                endPt.Y = arPoints[(int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Information.UBound(arPoints, 1))].Y;

                // UBound - LBound + 1 is the array length; for example, indices 0 to 4 give 5.
                int count = (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Information.UBound(arPoints, 1) - Microsoft.VisualBasic.Information.LBound(arPoints, 1) + 1);
                int i = 0;
                Point[] points = new Point[count - 1 + 1];
                int loopTo = (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Information.UBound(arPoints, 1));
                int j;
                // j walks the source indices while i counts from 0 in the copy, so points always
                // starts filling at index 0.
                for (j = (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Information.LBound(arPoints, 1)); j <= loopTo; j++)
                {
                    points[i].X = arPoints[j].X;
                    points[i].Y = arPoints[j].Y;
                    i++;
                }

                lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref grp, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    FrameCacheModule.SetSmoothingMode(grp, (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone)));
                    // The gradient direction is passed as the numeric value of
                    // LinearGradientMode.Horizontal, and the brush handle goes into brush.
                    lastStatus = FrameCacheModule.CreateLineBrush(ref startPt, ref endPt, StartColor, EndColor, (int)LinearGradientMode.Horizontal, ref brush);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // This CreatePen overload takes the brush handle instead of a colour, so
                        // the pen strokes with the gradient. The brush must therefore exist before
                        // the pen.
                        lastStatus = FrameCacheModule.CreatePen(brush, PenWidth, 2, ref pen);
                        if (lastStatus == TorreZoStatus.OK)
                        {
                            // The curve is drawn with the same ref-to-first-element and count
                            // convention as DrawCurve.
                            lastStatus = FrameCacheModule.DrawCurve(grp, pen, ref points[0], count);
                            FrameCacheModule.DeletePen(pen);
                        }

                        // The brush is released after the pen that was built from it, and only
                        // when CreateLineBrush succeeded.
                        FrameCacheModule.DeleteBrush(brush);
                    }

                    FrameCacheModule.DeleteGraphics(grp);
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }

            return lastStatus;
        }
        
        /// <summary>
        /// Draws a straight line from (SrcLeft, SrcTop) to (DstLeft, DstTop) with a gradient pen.
        /// The brush gets the same two points as the line, StartColor with the source point and
        /// EndColor with the destination. Handle order and release order match DrawGradientCurve.
        /// </summary>
        public TorreZoStatus DrawGradientLine(int ImageID, int SrcLeft, int SrcTop, int DstLeft, int DstTop, int PenWidth, Color StartColor, Color EndColor, bool AntiAlias)
        {
            Point startPt = default;
            startPt.X = SrcLeft;
            startPt.Y = SrcTop;
            Point endPt = default;
            endPt.X = DstLeft;
            endPt.Y = DstTop;
            int grp = 0, brush = 0, pen = 0;
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref grp, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    FrameCacheModule.SetSmoothingMode(grp, (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone)));
                    lastStatus = FrameCacheModule.CreateLineBrush(ref startPt, ref endPt, StartColor, EndColor, (int)LinearGradientMode.Horizontal, ref brush);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        lastStatus = FrameCacheModule.CreatePen(brush, PenWidth, 2, ref pen);
                        if (lastStatus == TorreZoStatus.OK)
                        {
                            // The line uses the same coordinates that were given to the brush, so
                            // the gradient's two points coincide with the line's ends.
                            lastStatus = FrameCacheModule.DrawLine(grp, pen, SrcLeft, SrcTop, DstLeft, DstTop);
                            FrameCacheModule.DeletePen(pen);
                        }

                        FrameCacheModule.DeleteBrush(brush);
                    }

                    FrameCacheModule.DeleteGraphics(grp);
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }

            return lastStatus;
        }

        /// <summary>
        /// Draws vertical lines every HorizontalStep pixels and horizontal lines every VerticalStep
        /// pixels across the box at (DstLeft, DstTop) of Width by Height, using a solid pen. There
        /// is no AntiAlias parameter, and no smoothing mode is set.
        /// </summary>
        public TorreZoStatus DrawGrid(int ImageID, int DstLeft, int DstTop, int Width, int Height, int HorizontalStep, int VerticalStep, int PenWidth, Color PenColor)
        {
            // A step of zero or less would keep the loops below from ever advancing, so it is
            // replaced by 2; for example, HorizontalStep -3 becomes 2.
            if (HorizontalStep <= 0)
            {
                HorizontalStep = 2;
            }

            if (VerticalStep <= 0)
            {
                VerticalStep = 2;
            }

            int grp = 0, pen = 0;
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref grp, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    // Unlike the other methods, no SetSmoothingMode call comes between getting grp
                    // and making the pen.
                    lastStatus = FrameCacheModule.CreatePen(PenColor, PenWidth, 2, ref pen);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        int i = (int)DstLeft;
                        int j = (int)DstTop;
                        // Vertical lines fall at x = DstLeft, DstLeft + step, and so on, while x
                        // <= DstLeft + Width, each running from DstTop to DstTop + Height. For
                        // example, DstLeft 0, Width 10 and HorizontalStep 4 draw x = 0, 4 and 8,
                        // and no line at x = 10 because 12 is past it.
                        for (i = (int)DstLeft; i <= DstLeft + Width; i += HorizontalStep)
                            FrameCacheModule.DrawLine(grp, pen, i, j, i, j + Height);

                        // i must be reset because the first loop left it beyond the right edge,
                        // and the second loop uses it as the fixed left end of every horizontal
                        // line. The value set for j here is overwritten by the loop start.
                        i = (int)DstLeft;
                        j = (int)DstTop;
                        // Horizontal lines run from x = DstLeft to DstLeft + Width at y = DstTop,
                        // DstTop + step, and so on up to DstTop + Height inclusive, with the same
                        // stepping rule as the vertical lines.
                        for (j = (int)DstTop; j <= DstTop + Height; j += VerticalStep)
                            FrameCacheModule.DrawLine(grp, pen, i, j, i + Width, j);

                        // The status returned is the one from CreatePen, not from any of the line draws.
                        FrameCacheModule.DeletePen(pen);
                    }

                    FrameCacheModule.DeleteGraphics(grp);
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }

            return lastStatus;
        }
        
        /// <summary>
        /// Draws one straight line from (SrcLeft, SrcTop) to (DstLeft, DstTop) with a solid pen.
        /// The line draw status is returned when graphics and pen were both made.
        /// </summary>
        public TorreZoStatus DrawLine(int ImageID, int SrcLeft, int SrcTop, int DstLeft, int DstTop, int PenWidth, Color PenColor, bool AntiAlias)
        {
            int grp = 0, pen = 0;
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref grp, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    FrameCacheModule.SetSmoothingMode(grp, (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone)));
                    lastStatus = FrameCacheModule.CreatePen(PenColor, PenWidth, 2, ref pen);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // This status replaces the OK from CreatePen, and the pen is freed right
                        // after.
                        lastStatus = FrameCacheModule.DrawLine(grp, pen, SrcLeft, SrcTop, DstLeft, DstTop);
                        FrameCacheModule.DeletePen(pen);
                    }

                    FrameCacheModule.DeleteGraphics(grp);
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }

            return lastStatus;
        }
       
        /// <summary>
        /// Same as DrawLine, except that SetPenEndCap(pen, 20) is applied to the pen before the line is
        /// drawn.
        /// </summary>
        public TorreZoStatus DrawLineArrow(int ImageID, int SrcLeft, int SrcTop, int DstLeft, int DstTop, int PenWidth, Color PenColor, bool AntiAlias)
        {
            int grp = 0, pen = 0;
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref grp, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    FrameCacheModule.SetSmoothingMode(grp, (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone)));
                    lastStatus = FrameCacheModule.CreatePen(PenColor, PenWidth, 2, ref pen);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // This must come after CreatePen and before DrawLine, so that the line is drawn with
                        // the changed pen.
                        FrameCacheModule.SetPenEndCap(pen, 20);
                        lastStatus = FrameCacheModule.DrawLine(grp, pen, SrcLeft, SrcTop, DstLeft, DstTop);
                        FrameCacheModule.DeletePen(pen);
                    }

                    FrameCacheModule.DeleteGraphics(grp);
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }

            return lastStatus;
        }
       
        /// <summary>
        /// Outlines a rectangle with rounded corners by building one path of four straight edges
        /// and four quarter arcs, then drawing it with a solid pen. Radius is clamped to 0..90
        /// before the path is built.
        /// </summary>
        public TorreZoStatus DrawRoundedRectangle(int ImageID, int DstLeft, int DstTop, int Width, int Height, float Radius, int PenWidth, Color PenColor, bool AntiAlias)
        {
            int grp = 0, pen = 0, path = 0;
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref grp, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    FrameCacheModule.SetSmoothingMode(grp, (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone)));
                    lastStatus = FrameCacheModule.CreatePen(PenColor, PenWidth, 2, ref pen);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // Examples: Radius 120 becomes 90, Radius -5 becomes 0, and 12.5 stays
                        // 12.5. With 0, every arc box is 0 by 0.
                        if (Radius > 90f)
                        {
                            Radius = 90f; // Maximum radius 
                        }

                        if (Radius < 0f)
                        {
                            Radius = 0f; // negative radius invalid
                        }

                        // The path is released with DeletePath only inside the success branch, after it
                        // has been drawn.
                        FrameCacheModule.CreatePath(1, ref path);

                        // Top
                        FrameCacheModule.AddPathLine(path, DstLeft + Radius, DstTop, DstLeft + Width - Radius * 2f, DstTop);
                        // Each arc's box is a 2*Radius square in its corner. For example, DstLeft
                        // 10, DstTop 20, Width 100 and Radius 10 put the top-right box at x
                        // 90..110, y 20..40, with the arc starting at 270 degrees and sweeping 90.
                        FrameCacheModule.AddPathArc(path, DstLeft + Width - Radius * 2f, DstTop, Radius * 2f, Radius * 2f, 270f, 90f);

                        // Right
                        FrameCacheModule.AddPathLine(path, DstLeft + Width, DstTop + Radius, DstLeft + Width, DstTop + Height - Radius * 2f);
                        // GDI+ angles run clockwise from the right-hand point of the box, so 0 to
                        // 90 goes from the right side of the bottom-right box down to its bottom.
                        FrameCacheModule.AddPathArc(path, DstLeft + Width - Radius * 2f, DstTop + Height - Radius * 2f, Radius * 2f, Radius * 2f, 0f, 90f);

                        // Bottom
                        FrameCacheModule.AddPathLine(path, DstLeft + Width - Radius * 2f, DstTop + Height, DstLeft + Radius, DstTop + Height);
                        // The bottom-left box starts at DstTop + Height - 2*Radius, and its arc
                        // runs 90 to 180, from the bottom of the box to its left side.
                        FrameCacheModule.AddPathArc(path, DstLeft, DstTop + Height - Radius * 2f, Radius * 2f, Radius * 2f, 90f, 90f);

                        // Left
                        FrameCacheModule.AddPathLine(path, DstLeft, DstTop + Height - Radius * 2f, DstLeft, DstTop + Radius);
                        // The top-left box sits at (DstLeft, DstTop), and its arc runs 180 to 270,
                        // from the left side to the top, ending where the top edge began.
                        FrameCacheModule.AddPathArc(path, DstLeft, DstTop, Radius * 2f, Radius * 2f, 180f, 90f);
                        // The status of the path draw is not kept, so lastStatus still holds the
                        // result of CreatePen.
                        FrameCacheModule.DrawPath(grp, pen, path);
                        // The path is released before the pen and grp below.
                        FrameCacheModule.DeletePath(path);
                    }
                }

                // The pen and grp are released outside the inner checks, so they run even when GetGraphicsFromImage
                // or CreatePen failed.
                FrameCacheModule.DeletePen(pen);
                FrameCacheModule.DeleteGraphics(grp);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }

            return lastStatus;
        }
        
        /// <summary>
        /// Fills the same rounded-rectangle path as DrawRoundedRectangle, with identical Radius
        /// clamping, corner boxes and edge order, using a solid brush in place of the pen.
        /// </summary>
        public TorreZoStatus DrawFilledRoundedRectangle(int ImageID, int DstLeft, int DstTop, int Width, int Height, float Radius, Color FillColor, bool AntiAlias)
        {
            int grp = 0, brush = 0, path = 0;
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref grp, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    FrameCacheModule.SetSmoothingMode(grp, (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone)));
                    lastStatus = FrameCacheModule.CreateSolidFill(FillColor, ref brush);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // This is the same clamp as in DrawRoundedRectangle, so Radius ends in
                        // 0..90; for example, 200 gives 90.
                        if (Radius > 90f)
                        {
                            Radius = 90f; // Maximum radius 
                        }

                        if (Radius < 0f)
                        {
                            Radius = 0f; // negative radius invalid
                        }

                        // A new path handle is made for each call and released straight after the
                        // fill.
                        FrameCacheModule.CreatePath(1, ref path);

                        // Top
                        FrameCacheModule.AddPathLine(path, DstLeft + Radius, DstTop, DstLeft + Width - Radius * 2f, DstTop);
                        // These are the same corner boxes and angles as in DrawRoundedRectangle,
                        // so the filled and outlined shapes line up for equal arguments.
                        FrameCacheModule.AddPathArc(path, DstLeft + Width - Radius * 2f, DstTop, Radius * 2f, Radius * 2f, 270f, 90f);

                        // Right
                        FrameCacheModule.AddPathLine(path, DstLeft + Width, DstTop + Radius, DstLeft + Width, DstTop + Height - Radius * 2f);
                        FrameCacheModule.AddPathArc(path, DstLeft + Width - Radius * 2f, DstTop + Height - Radius * 2f, Radius * 2f, Radius * 2f, 0f, 90f);

                        // Bottom
                        FrameCacheModule.AddPathLine(path, DstLeft + Width - Radius * 2f, DstTop + Height, DstLeft + Radius, DstTop + Height);
                        FrameCacheModule.AddPathArc(path, DstLeft, DstTop + Height - Radius * 2f, Radius * 2f, Radius * 2f, 90f, 90f);

                        // Left
                        FrameCacheModule.AddPathLine(path, DstLeft, DstTop + Height - Radius * 2f, DstLeft, DstTop + Radius);
                        FrameCacheModule.AddPathArc(path, DstLeft, DstTop, Radius * 2f, Radius * 2f, 180f, 90f);
                        // The status of the fill is not kept, so lastStatus still holds the result
                        // of CreateSolidFill.
                        FrameCacheModule.FillPath(grp, brush, path);
                        FrameCacheModule.DeletePath(path);
                    }
                }

                // The brush and grp are released outside the inner checks, so they run even when
                // GetGraphicsFromImage or CreateSolidFill failed.
                FrameCacheModule.DeleteBrush(brush);
                FrameCacheModule.DeleteGraphics(grp);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }

            return lastStatus;
        }
        
        /// <summary>
        /// Outlines the box at (DstLeft, DstTop) of Width by Height with a solid pen. The rectangle
        /// draw status is returned when graphics and pen were both made.
        /// </summary>
        public TorreZoStatus DrawRectangle(int ImageID, int DstLeft, int DstTop, int Width, int Height, int PenWidth, Color PenColor, bool AntiAlias)
        {
            int grp = 0, pen = 0;
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref grp, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    FrameCacheModule.SetSmoothingMode(grp, (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone)));
                    lastStatus = FrameCacheModule.CreatePen(PenColor, PenWidth, 2, ref pen);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // Only this assignment overwrites the CreatePen OK, so a failed rectangle
                        // draw shows up in the return value.
                        lastStatus = FrameCacheModule.DrawRectangle(grp, pen, DstLeft, DstTop, Width, Height);
                    }
                }

                // The pen and grp are released outside the inner checks, so they run even when GetGraphicsFromImage
                // or CreatePen failed.
                FrameCacheModule.DeletePen(pen);
                FrameCacheModule.DeleteGraphics(grp);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }

            return lastStatus;
        }
       
        /// <summary>
        /// Outlines the pie slice of the ellipse in the box at (DstLeft, DstTop), Width by Height,
        /// starting at StartAngle and sweeping SweepAngle degrees, with a solid pen.
        /// </summary>
        public TorreZoStatus DrawPie(int ImageID, int DstLeft, int DstTop, int Width, int Height, float StartAngle, float SweepAngle, int PenWidth, Color PenColor, bool AntiAlias)
        {
            int grp = 0, pen = 0;
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref grp, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    FrameCacheModule.SetSmoothingMode(grp, (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone)));
                    lastStatus = FrameCacheModule.CreatePen(PenColor, PenWidth, 2, ref pen);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // The angles go through as floats, unchanged.
                        lastStatus = FrameCacheModule.DrawPie(grp, pen, DstLeft, DstTop, Width, Height, StartAngle, SweepAngle);
                    }
                }

                // These releases sit outside both status checks, as in DrawRectangle, so pen or
                // grp may still be 0 when they run.
                FrameCacheModule.DeletePen(pen);
                FrameCacheModule.DeleteGraphics(grp);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }

            return lastStatus;
        }
        
        /// <summary>
        /// Fills the pie slice of the ellipse in the box at (DstLeft, DstTop), Width by Height,
        /// from StartAngle through SweepAngle degrees, with a solid brush.
        /// </summary>
        public TorreZoStatus DrawFilledPie(int ImageID, int DstLeft, int DstTop, int Width, int Height, float StartAngle, float SweepAngle, Color FillColor, bool AntiAlias)
        {
            int grp = 0, brush = 0;
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref grp, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    FrameCacheModule.SetSmoothingMode(grp, (int)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(Microsoft.VisualBasic.Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone)));
                    lastStatus = FrameCacheModule.CreateSolidFill(FillColor, ref brush);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // The fill status is returned when graphics and brush were both made.
                        lastStatus = FrameCacheModule.FillPie(grp, brush, DstLeft, DstTop, Width, Height, StartAngle, SweepAngle);
                    }
                }

                // The brush and grp are released outside the inner checks, so they run even when
                // GetGraphicsFromImage or CreateSolidFill failed.
                FrameCacheModule.DeleteBrush(brush);
                FrameCacheModule.DeleteGraphics(grp);
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }

            return lastStatus;
        }
        #endregion
    }
}
