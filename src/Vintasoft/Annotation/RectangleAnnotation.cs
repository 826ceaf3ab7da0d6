/*
 * Implements a filled, optionally bordered rectangle whose Size and Location are driven by handle
 * drags. Each Drag method toggles the flip flags when the pointer crosses anchorPoint and, when
 * Symmetry is on, snaps the pointer onto a square through Proportion. It then sets Size from the
 * pointer's distance to the anchor and shifts Location by the rotated midpoint of pointer and
 * anchor. DrawContent fills the content area and calls DrawBorder, which draws four whole-unit
 * lines fitted inside the content bitmap.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace Vintasoft.Annotation
{
    #region RectangleAnnotation

    /// <summary>
    /// Represents the rectangle with a certain border and filling.
    /// </summary>
    public class RectangleAnnotation : AnnotationBase
    {
        #region Fields

        /// <summary>
        /// Backing field for Symmetry; while it is true, drags make the width equal to the height.
        /// </summary>
        bool symmetry;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RectangleAnnotation"/> class.
        /// </summary>
        public RectangleAnnotation()
        {
            BackColor = Color.White;
            Border = true;
        }

        #endregion



        #region Properties

        /// <summary>
        /// Gets or sets a value at which value symmetry is provided.
        /// </summary>
        [DefaultValue(false)]
        public bool Symmetry
        {
            get
            {
                return symmetry;
            }
            set
            {
                // Turning Symmetry on enlarges the shorter side to the longer one, so 30x50
                // becomes 50x50. Turning it off leaves Size unchanged.
                symmetry = value;
                if (symmetry)
                    if (Size.Width != Size.Height)
                    {
                        float r = Math.Max(Size.Width, Size.Height);
                        Size = new SizeF(r, r);
                    }
            }
        }

        #endregion



        #region Methods

        /// <summary>
        /// Only the flip flags change here; unlike the polyline drags, nothing is mirrored.
        /// </summary>
        internal override void DragCorner(ref PointF p)
        {
            if (flippedVertically)
            {
                if (p.Y <= anchorPoint.Y)
                {
                    flippedVertically = false;
                }
            }
            else if (p.Y >= anchorPoint.Y)
            {
                flippedVertically = true;
            }


            if (flippedHorizontally)
            {
                if (p.X <= anchorPoint.X)
                {
                    flippedHorizontally = false;
                }
            }
            else if (p.X >= anchorPoint.X)
            {
                flippedHorizontally = true;
            }
            // With Symmetry, the pointer is first snapped onto a square, so Size and the midpoint
            // below use the adjusted point. Because p is passed by ref, the caller also sees the
            // adjusted point.
            if (Symmetry)
                p = Proportion(p);

            Size = new SizeF(Math.Abs(p.X - anchorPoint.X), Math.Abs(p.Y - anchorPoint.Y));
            // The midpoint of pointer and anchor, rotated by Rotation, is added to Location.
            // Example with zero rotation: anchor (-10,-10) and pointer (30,20) give size 40x30 and
            // move Location by (10,5).
            PointF p1 = new PointF((p.X + anchorPoint.X) / 2f, (p.Y + anchorPoint.Y) / 2f);
            AnnotationBase.RotatePoint(ref p1, this.Rotation);
            PointF p2 = Location;

            p2.X += p1.X;
            p2.Y += p1.Y;

            Location = p2;
        }

        /// <summary>
        /// On an edge drag with Symmetry, the vertical distance sets both sides; otherwise the
        /// width is kept. Location moves only by the rotated Y midpoint.
        /// </summary>
        internal override void DragTopEdge(ref PointF p)
        {
            if (flippedVertically)
            {
                if (p.Y <= anchorPoint.Y)
                {
                    flippedVertically = false;
                }
            }
            else if (p.Y >= anchorPoint.Y)
            {
                flippedVertically = true;
            }

            if (!Symmetry)
                Size = new SizeF(Size.Width, Math.Abs(p.Y - anchorPoint.Y));
            else
                Size = new SizeF(Math.Abs(p.Y - anchorPoint.Y), Math.Abs(p.Y - anchorPoint.Y));


            PointF p1 = new PointF(0, (p.Y + anchorPoint.Y) / 2f);
            AnnotationBase.RotatePoint(ref p1, Rotation);
            PointF p2 = Location;

            p2.X = p2.X + p1.X;
            p2.Y += p1.Y;

            Location = p2;
        }

        /// <summary>
        /// Y comparisons match DragCorner, and X comparisons are reversed.
        /// </summary>
        internal override void DragNorthEastCorner(ref PointF p)
        {
            if (flippedVertically)
            {
                if (p.Y <= anchorPoint.Y)
                {
                    flippedVertically = false;
                }
            }
            else if (p.Y >= anchorPoint.Y)
            {
                flippedVertically = true;
            }

            if (flippedHorizontally)
            {
                if (p.X >= anchorPoint.X)
                {
                    flippedHorizontally = false;
                }
            }
            else if (p.X <= anchorPoint.X)
            {
                flippedHorizontally = true;
            }
            if (Symmetry)
                p = Proportion(p);



            Size = new SizeF(Math.Abs(p.X - anchorPoint.X), Math.Abs(p.Y - anchorPoint.Y));
            PointF p1 = new PointF((p.X + anchorPoint.X) / 2, (p.Y + anchorPoint.Y) / 2);
            AnnotationBase.RotatePoint(ref p1, Rotation);
            PointF p2 = Location;

            p2.X += p1.X;
            p2.Y += p1.Y;
            Location = p2;
        }

        /// <summary>
        /// X comparisons are reversed relative to DragCorner. With Symmetry, the horizontal
        /// distance sets both sides.
        /// </summary>
        internal override void DragLeftEdge(ref PointF p)
        {
            if (flippedHorizontally)
            {
                if (p.X >= anchorPoint.X)
                {
                    flippedHorizontally = false;
                }
            }
            else if (p.X <= anchorPoint.X)
            {
                flippedHorizontally = true;
            }
            if (!Symmetry)
                Size = new SizeF(Math.Abs(p.X - anchorPoint.X), Size.Height);
            else
                Size = new SizeF(Math.Abs(p.X - anchorPoint.X), Math.Abs(p.X - anchorPoint.X));

            PointF p1 = new PointF((p.X + anchorPoint.X) / 2, 0);
            AnnotationBase.RotatePoint(ref p1, Rotation);
            PointF p2 = Location;

            p2.X += p1.X;
            p2.Y += p1.Y;
            Location = p2;
        }

        /// <summary>
        /// Both axes use comparisons opposite to DragCorner.
        /// </summary>
        internal override void DragSouthWestCorner(ref PointF p)
        {
            if (flippedVertically)
            {
                if (p.Y >= anchorPoint.Y)
                {
                    flippedVertically = false;
                }
            }
            else if (p.Y <= anchorPoint.Y)
            {
                flippedVertically = true;
            }
            if (flippedHorizontally)
            {
                if (p.X >= anchorPoint.X)
                {
                    flippedHorizontally = false;
                }
            }
            else if (p.X <= anchorPoint.X)
            {
                flippedHorizontally = true;
            }

            if (Symmetry)
                p = Proportion(p);

            Size = new SizeF(Math.Abs(p.X - anchorPoint.X), Math.Abs(p.Y - anchorPoint.Y));
            PointF p1 = new PointF((p.X + anchorPoint.X) / 2, (p.Y + anchorPoint.Y) / 2);
            AnnotationBase.RotatePoint(ref p1, Rotation);
            PointF p2 = Location;

            p2.X += p1.X;
            p2.Y += p1.Y;

            Location = p2;
        }

        /// <summary>
        /// Uses the Y comparisons of DragSouthWestCorner; with Symmetry, the vertical distance sets
        /// both sides.
        /// </summary>
        internal override void DragBottomEdge(ref PointF p)
        {
            if (flippedVertically)
            {
                if (p.Y >= anchorPoint.Y)
                {
                    flippedVertically = false;
                }
            }
            else if (p.Y <= anchorPoint.Y)
            {
                flippedVertically = true;
            }
            if (!Symmetry)
                Size = new SizeF(Size.Width, Math.Abs(p.Y - anchorPoint.Y));
            else
                Size = new SizeF(Math.Abs(p.Y - anchorPoint.Y), Math.Abs(p.Y - anchorPoint.Y));


            PointF p1 = new PointF(0, (p.Y + anchorPoint.Y) / 2);
            AnnotationBase.RotatePoint(ref p1, Rotation);
            PointF p2 = Location;

            p2.X += p1.X;
            p2.Y += p1.Y;

            Location = p2;
        }

        /// <summary>
        /// Y comparisons follow DragSouthWestCorner and X comparisons follow DragCorner.
        /// </summary>
        internal override void DragNorthWestCorner(ref PointF p)
        {
            if (flippedVertically)
            {
                if (p.Y >= anchorPoint.Y)
                {
                    flippedVertically = false;
                }
            }
            else if (p.Y <= anchorPoint.Y)
            {
                flippedVertically = true;
            }
            if (flippedHorizontally)
            {
                if (p.X <= anchorPoint.X)
                {
                    flippedHorizontally = false;
                }
            }
            else if (p.X >= anchorPoint.X)
            {
                flippedHorizontally = true;
            }
            if (Symmetry)
                p = Proportion(p);


            Size = new SizeF(Math.Abs(p.X - anchorPoint.X), Math.Abs(p.Y - anchorPoint.Y));
            PointF p1 = new PointF((p.X + anchorPoint.X) / 2, (p.Y + anchorPoint.Y) / 2);
            AnnotationBase.RotatePoint(ref p1, Rotation);
            PointF p2 = Location;

            p2.X += p1.X;
            p2.Y += p1.Y;

            Location = p2;
        }

        /// <summary>
        /// Uses the X comparisons of DragCorner; with Symmetry, the horizontal distance sets both
        /// sides.
        /// </summary>
        internal override void DragRightEdge(ref PointF p)
        {
            if (flippedHorizontally)
            {
                if (p.X <= anchorPoint.X)
                {
                    flippedHorizontally = false;
                }
            }
            else if (p.X >= anchorPoint.X)
            {
                flippedHorizontally = true;
            }

            if (!Symmetry)
                Size = new SizeF(Math.Abs(p.X - anchorPoint.X), Size.Height);
            else
                Size = new SizeF(Math.Abs(p.X - anchorPoint.X), Math.Abs(p.X - anchorPoint.X));


            PointF p1 = new PointF((p.X + anchorPoint.X) / 2, 0);
            AnnotationBase.RotatePoint(ref p1, Rotation);
            PointF p2 = Location;

            p2.X += p1.X;
            p2.Y += p1.Y;

            Location = p2;
        }

        protected override void DrawContent(Graphics g, Bitmap contentBitmap)
        {
            // The whole Size area is filled with BackColor first, so the border paints over the
            // fill.
            g.FillRectangle(new SolidBrush(BackColor), 0, 0, Size.Width, Size.Height);
            if (Border)
                DrawBorder(g, contentBitmap);
        }

        internal void DrawBorder(Graphics g, Bitmap contentBitmap)
        {
            // Border width is capped at half the smaller bitmap side (integer halving), scaled
            // down only when zoomed out, truncated to whole units and kept at least 1. Example:
            // BorderWidth 5 on a 100x60 bitmap at viewScale 0.5 gives 2.5, truncated to 2.
            int borderDifference = contentBitmap.Width >= contentBitmap.Height ? contentBitmap.Height : contentBitmap.Width;
            float width = BorderWidth <= borderDifference / 2 ? BorderWidth : (borderDifference / 2);
            if (viewScale < 1f)
                borderPen.Width = width * viewScale;
            else
                borderPen.Width = width;

            borderPen.Width = (int)borderPen.Width;
            if (borderPen.Width < 1f)
                borderPen.Width = 1;

            // Odd widths get one extra unit of inset on the right and bottom lines. buff is half
            // the width, so a stroke centred on it starts at the bitmap edge.
            int lineOffset = 0;
            if (borderPen.Width % 2 > 0)
                lineOffset = 1;
            borderPen.Color = BorderColor;
            int buff = (int)(borderPen.Width / 2);
            // Top and bottom lines span the full width, and the side lines run between bands one
            // pen width from the top and bottom. Continuing the example (width 2, buff 1): the top
            // line is at y 1, the right line at x 98 from y 2 to 57, the bottom line at y 58 and
            // the left line at x 1.
            g.DrawLine(borderPen, 0, buff, contentBitmap.Width, buff);
            g.DrawLine(borderPen, contentBitmap.Width - buff - lineOffset - 1, (int)(borderPen.Width), contentBitmap.Width - buff - lineOffset - 1,
                               contentBitmap.Height - (int)(borderPen.Width) - 1);
            g.DrawLine(borderPen, 0, contentBitmap.Height - buff - lineOffset - 1, contentBitmap.Width, contentBitmap.Height - buff - lineOffset - 1);
            g.DrawLine(borderPen, buff, (int)(borderPen.Width), buff, contentBitmap.Height - (int)(borderPen.Width) - 1);
        }

        /// <summary>
        /// Snaps the pointer so both distances from the anchor equal the smaller one, keeping the
        /// pointer on its side of the anchor. Example: with anchor (0,0) and pointer (30,-10), the
        /// X distance 30 exceeds the Y distance 10, so X becomes 10 and the result is (10,-10). On
        /// a tie, X is set to the same distance.
        /// </summary>
        PointF Proportion(PointF p)
        {
            float distanceX = Math.Abs(p.X - anchorPoint.X);
            float distanceY = Math.Abs(p.Y - anchorPoint.Y);
            if (distanceX < distanceY)
            {
                if (p.Y < anchorPoint.Y)
                    p.Y = anchorPoint.Y - distanceX;
                else
                    p.Y = anchorPoint.Y + distanceX;
            }
            else
                if (p.X < anchorPoint.X)
                p.X = anchorPoint.X - distanceY;
            else
                p.X = anchorPoint.X + distanceY;

            return p;
        }

        #endregion
    }

    #endregion

}
