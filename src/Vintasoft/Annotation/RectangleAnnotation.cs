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

        internal override void ResizeTopLeft(ref PointF p)
        {
            if (negativeHeight)
            {
                if (p.Y <= lastClickPosition.Y)
                {
                    negativeHeight = false;
                }
            }
            else if (p.Y >= lastClickPosition.Y)
            {
                negativeHeight = true;
            }


            if (negativeWidth)
            {
                if (p.X <= lastClickPosition.X)
                {
                    negativeWidth = false;
                }
            }
            else if (p.X >= lastClickPosition.X)
            {
                negativeWidth = true;
            }
            if (Symmetry)
                p = Proportion(p);

            Size = new SizeF(Math.Abs(p.X - lastClickPosition.X), Math.Abs(p.Y - lastClickPosition.Y));
            PointF p1 = new PointF((p.X + lastClickPosition.X) / 2f, (p.Y + lastClickPosition.Y) / 2f);
            AnnotationBase.GetModifiedCoordinates(ref p1, this.Rotation);
            PointF p2 = Location;

            p2.X += p1.X;
            p2.Y += p1.Y;

            Location = p2;
        }

        internal override void ResizeTop(ref PointF p)
        {
            if (negativeHeight)
            {
                if (p.Y <= lastClickPosition.Y)
                {
                    negativeHeight = false;
                }
            }
            else if (p.Y >= lastClickPosition.Y)
            {
                negativeHeight = true;
            }

            if (!Symmetry)
                Size = new SizeF(Size.Width, Math.Abs(p.Y - lastClickPosition.Y));
            else
                Size = new SizeF(Math.Abs(p.Y - lastClickPosition.Y), Math.Abs(p.Y - lastClickPosition.Y));


            PointF p1 = new PointF(0, (p.Y + lastClickPosition.Y) / 2f);
            AnnotationBase.GetModifiedCoordinates(ref p1, Rotation);
            PointF p2 = Location;

            p2.X = p2.X + p1.X;
            p2.Y += p1.Y;

            Location = p2;
        }

        internal override void ResizeTopRight(ref PointF p)
        {
            if (negativeHeight)
            {
                if (p.Y <= lastClickPosition.Y)
                {
                    negativeHeight = false;
                }
            }
            else if (p.Y >= lastClickPosition.Y)
            {
                negativeHeight = true;
            }

            if (negativeWidth)
            {
                if (p.X >= lastClickPosition.X)
                {
                    negativeWidth = false;
                }
            }
            else if (p.X <= lastClickPosition.X)
            {
                negativeWidth = true;
            }
            if (Symmetry)
                p = Proportion(p);



            Size = new SizeF(Math.Abs(p.X - lastClickPosition.X), Math.Abs(p.Y - lastClickPosition.Y));
            PointF p1 = new PointF((p.X + lastClickPosition.X) / 2, (p.Y + lastClickPosition.Y) / 2);
            AnnotationBase.GetModifiedCoordinates(ref p1, Rotation);
            PointF p2 = Location;

            p2.X += p1.X;
            p2.Y += p1.Y;
            Location = p2;
        }

        internal override void ResizeRight(ref PointF p)
        {
            if (negativeWidth)
            {
                if (p.X >= lastClickPosition.X)
                {
                    negativeWidth = false;
                }
            }
            else if (p.X <= lastClickPosition.X)
            {
                negativeWidth = true;
            }
            if (!Symmetry)
                Size = new SizeF(Math.Abs(p.X - lastClickPosition.X), Size.Height);
            else
                Size = new SizeF(Math.Abs(p.X - lastClickPosition.X), Math.Abs(p.X - lastClickPosition.X));

            PointF p1 = new PointF((p.X + lastClickPosition.X) / 2, 0);
            AnnotationBase.GetModifiedCoordinates(ref p1, Rotation);
            PointF p2 = Location;

            p2.X += p1.X;
            p2.Y += p1.Y;
            Location = p2;
        }

        internal override void ResizeBottomRight(ref PointF p)
        {
            if (negativeHeight)
            {
                if (p.Y >= lastClickPosition.Y)
                {
                    negativeHeight = false;
                }
            }
            else if (p.Y <= lastClickPosition.Y)
            {
                negativeHeight = true;
            }
            if (negativeWidth)
            {
                if (p.X >= lastClickPosition.X)
                {
                    negativeWidth = false;
                }
            }
            else if (p.X <= lastClickPosition.X)
            {
                negativeWidth = true;
            }

            if (Symmetry)
                p = Proportion(p);

            Size = new SizeF(Math.Abs(p.X - lastClickPosition.X), Math.Abs(p.Y - lastClickPosition.Y));
            PointF p1 = new PointF((p.X + lastClickPosition.X) / 2, (p.Y + lastClickPosition.Y) / 2);
            AnnotationBase.GetModifiedCoordinates(ref p1, Rotation);
            PointF p2 = Location;

            p2.X += p1.X;
            p2.Y += p1.Y;

            Location = p2;
        }

        internal override void ResizeBottom(ref PointF p)
        {
            if (negativeHeight)
            {
                if (p.Y >= lastClickPosition.Y)
                {
                    negativeHeight = false;
                }
            }
            else if (p.Y <= lastClickPosition.Y)
            {
                negativeHeight = true;
            }
            if (!Symmetry)
                Size = new SizeF(Size.Width, Math.Abs(p.Y - lastClickPosition.Y));
            else
                Size = new SizeF(Math.Abs(p.Y - lastClickPosition.Y), Math.Abs(p.Y - lastClickPosition.Y));


            PointF p1 = new PointF(0, (p.Y + lastClickPosition.Y) / 2);
            AnnotationBase.GetModifiedCoordinates(ref p1, Rotation);
            PointF p2 = Location;

            p2.X += p1.X;
            p2.Y += p1.Y;

            Location = p2;
        }

        internal override void ResizeBottomLeft(ref PointF p)
        {
            if (negativeHeight)
            {
                if (p.Y >= lastClickPosition.Y)
                {
                    negativeHeight = false;
                }
            }
            else if (p.Y <= lastClickPosition.Y)
            {
                negativeHeight = true;
            }
            if (negativeWidth)
            {
                if (p.X <= lastClickPosition.X)
                {
                    negativeWidth = false;
                }
            }
            else if (p.X >= lastClickPosition.X)
            {
                negativeWidth = true;
            }
            if (Symmetry)
                p = Proportion(p);


            Size = new SizeF(Math.Abs(p.X - lastClickPosition.X), Math.Abs(p.Y - lastClickPosition.Y));
            PointF p1 = new PointF((p.X + lastClickPosition.X) / 2, (p.Y + lastClickPosition.Y) / 2);
            AnnotationBase.GetModifiedCoordinates(ref p1, Rotation);
            PointF p2 = Location;

            p2.X += p1.X;
            p2.Y += p1.Y;

            Location = p2;
        }

        internal override void ResizeLeft(ref PointF p)
        {
            if (negativeWidth)
            {
                if (p.X <= lastClickPosition.X)
                {
                    negativeWidth = false;
                }
            }
            else if (p.X >= lastClickPosition.X)
            {
                negativeWidth = true;
            }

            if (!Symmetry)
                Size = new SizeF(Math.Abs(p.X - lastClickPosition.X), Size.Height);
            else
                Size = new SizeF(Math.Abs(p.X - lastClickPosition.X), Math.Abs(p.X - lastClickPosition.X));


            PointF p1 = new PointF((p.X + lastClickPosition.X) / 2, 0);
            AnnotationBase.GetModifiedCoordinates(ref p1, Rotation);
            PointF p2 = Location;

            p2.X += p1.X;
            p2.Y += p1.Y;

            Location = p2;
        }

        protected override void DrawContent(Graphics g, Bitmap contentBitmap)
        {
            g.FillRectangle(new SolidBrush(BackColor), 0, 0, Size.Width, Size.Height);
            if (Border)
                DrawBorder(g, contentBitmap);
        }

        internal void DrawBorder(Graphics g, Bitmap contentBitmap)
        {
            int borderDifference = contentBitmap.Width >= contentBitmap.Height ? contentBitmap.Height : contentBitmap.Width;
            float width = BorderWidth <= borderDifference / 2 ? BorderWidth : (borderDifference / 2);
            if (zoom < 1f)
                normalPen.Width = width * zoom;
            else
                normalPen.Width = width;

            normalPen.Width = (int)normalPen.Width;
            if (normalPen.Width < 1f)
                normalPen.Width = 1;

            int lineOffset = 0;
            if (normalPen.Width % 2 > 0)
                lineOffset = 1;
            normalPen.Color = BorderColor;
            int buff = (int)(normalPen.Width / 2);
            g.DrawLine(normalPen, 0, buff, contentBitmap.Width, buff);
            g.DrawLine(normalPen, contentBitmap.Width - buff - lineOffset - 1, (int)(normalPen.Width), contentBitmap.Width - buff - lineOffset - 1,
                               contentBitmap.Height - (int)(normalPen.Width) - 1);
            g.DrawLine(normalPen, 0, contentBitmap.Height - buff - lineOffset - 1, contentBitmap.Width, contentBitmap.Height - buff - lineOffset - 1);
            g.DrawLine(normalPen, buff, (int)(normalPen.Width), buff, contentBitmap.Height - (int)(normalPen.Width) - 1);
        }

        PointF Proportion(PointF p)
        {
            float distanceX = Math.Abs(p.X - lastClickPosition.X);
            float distanceY = Math.Abs(p.Y - lastClickPosition.Y);
            if (distanceX < distanceY)
            {
                if (p.Y < lastClickPosition.Y)
                    p.Y = lastClickPosition.Y - distanceX;
                else
                    p.Y = lastClickPosition.Y + distanceX;
            }
            else
                if (p.X < lastClickPosition.X)
                p.X = lastClickPosition.X - distanceY;
            else
                p.X = lastClickPosition.X + distanceY;

            return p;
        }

        #endregion
    }

    #endregion

}
