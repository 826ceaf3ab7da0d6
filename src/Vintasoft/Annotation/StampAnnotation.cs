using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Xml;
using Localization;

namespace Vintasoft.Annotation
{
    /// <summary>
    /// Class of annotation which like marker.
    /// This class cannot be inherited.
    /// </summary>
    public sealed class StampAnnotation : TextAnnotation
    {

        #region Fields

        /// <summary>
        /// A value of the corner radius.
        /// </summary>
        private float cornerRadius;

        /// <summary>
        /// The rectangle, is drawn with font.
        /// </summary>
        private RectangleF textBounds;

        /// <summary>
        /// A stamp color.
        /// </summary>
        private Color stampColor;

        #endregion


        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="StampAnnotation"/> class.
        /// </summary>
        public StampAnnotation()
        {
            Border = true;
            cornerRadius = 1f;
            stampColor = Color.DarkRed;
            BorderWidth = 10f;
            // The corner radius that takes effect is 15 and the border width is 10, so a new stamp
            // has a 10-unit frame with rounded corners.
            cornerRadius = 15f;
        }

        #endregion



        #region Properties

        /// <summary>
        /// Gets or sets a corner raduce.
        /// </summary>
        /// <value>Value of corner raduce.</value>
        public float CornerRadius
        {
            get
            {
                return cornerRadius;
            }

            set
            {
                cornerRadius = value;
                // Values below 1 are raised to 1, so a zero or negative radius never reaches the
                // arc sizes in DrawRoundRectangle.
                if (cornerRadius < 1)
                    cornerRadius = 1;
                // Changing the radius updates ModifiedTime; StampColor does not.
                ModifiedTime = DateTime.Now;
            }
        }


        /// <summary>
        /// Gets or sets a stamp color.
        /// </summary>
        /// <value>The color of the stamp.</value>
        public Color StampColor
        {
            get
            {
                return stampColor;
            }

            set
            {
                stampColor = value;
            }
        }

        #endregion


        #region Methods

        /// <summary>
        /// When overridden in a derived class, paints the content of the annotation.
        /// </summary>
        /// <param name="g">The Graphics object that paints annotation content.</param>
        /// <param name="contentBitmap">Image buffer where annotation content will be rendered.</param>
        protected override void DrawContent(Graphics g, Bitmap contentBitmap)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            SolidBrush brush = new SolidBrush(stampColor);
            // draw the background of the annotation
            using (GraphicsPath path = DrawRoundRectangle(contentBitmap.Size))
                g.FillPath(brush, path);

            using (GraphicsPath path = new GraphicsPath())
            {
                // The string is laid out at the origin at its natural size, then stretched into
                // textBounds.
                path.AddString(Text, Font.FontFamily, (int)Font.Style, Font.Size, new PointF(0, 0), StringFormat.GenericDefault);
                RectangleF pos = path.GetBounds();
                // Doubling the offset leaves the same margin on the far side as on the near side.
                // Example: textBounds width 170, path X 2, path width 96 gives 170 / (96 + 4) =
                // 1.7.
                float scaleWidth = textBounds.Width / (pos.Width + pos.X * 2);
                float scaleHeight = textBounds.Height / (pos.Height + pos.Y * 2);
                Matrix mtx = new Matrix();
                // set the new bounds of the text annotation                    
                mtx.Translate(textBounds.X, textBounds.Y);
                // Translate is applied before Scale, so the offset stays in unscaled units while
                // the glyphs are stretched.
                mtx.Scale(scaleWidth, scaleHeight);
                path.Transform(mtx);

                // A transparent font draws only a 0.1-wide outline of the glyphs instead of
                // filling them.
                if (FontTransparent)
                    g.DrawPath(new Pen(brush, 0.1f), path);
                else
                    g.FillPath(brush, path);
            }
            
            brush.Dispose();
        }


        #region Utils

        /// <summary>
        /// Returns the graphics path for drawing of round rectangle.
        /// </summary>
        /// <param name="size">A fixed size of round rectangle.</param>
        /// <returns>A graphics path that represents round rectangle.</returns>
        private GraphicsPath DrawRoundRectangle(SizeF size)
        {
            GraphicsPath path = new GraphicsPath();

            // Determine zoom factor with which the annotation is drawn on the screen

            float zoomFactor = (viewScale < 1) ? viewScale : 1;
            // Calculate real border width
            float realBorderWidth = BorderWidth * zoomFactor;

            // Check bounds of annotation, if the attributes of border entered
            // incorrectly, picture degenerate
            if (size.Width < realBorderWidth * 2 || size.Height < realBorderWidth * 2)
            {
                // The border is clamped to half the smaller side, so the inner figure cannot turn
                // inside out.
                realBorderWidth = ((size.Width < size.Height) ? size.Width : size.Height) / 2;
            }

            float radius = cornerRadius * zoomFactor;

            // Check bounds of annotation, if the attributes of border entered
            // incorrectly, picture degenerate
            if (size.Width < cornerRadius * 2 || size.Height < cornerRadius*  2)
            {
                // The radius is limited to half the smaller side, but only when that is smaller
                // than the zoomed radius.
                float minRadius = ((size.Width < size.Height) ? size.Width : size.Height) / 2;
                radius = (minRadius > radius) ? radius : minRadius;
            }
            // Calculate effective radius
            radius = (radius < 1) ? 1 : radius;
            // This is the radius of the inner figure. It never goes below 1, so the arcs keep a
            // positive size.
            float effectiveRadius = radius - realBorderWidth;
            effectiveRadius = (effectiveRadius < 1) ? 1 : effectiveRadius;

            // Example: radius 15, border 10 and size 200x100 give X = Y = 12.5, width 175 and
            // height 75.
            textBounds = new RectangleF((radius + realBorderWidth) / 2, (radius + realBorderWidth) / 2,
                size.Width - (radius + realBorderWidth), size.Height - (radius + realBorderWidth));

            // Add border part of annotation path
            path.AddLine(realBorderWidth + effectiveRadius, realBorderWidth + 1,
                size.Width - effectiveRadius * 2 - (realBorderWidth + 2), realBorderWidth + 1);
            path.AddArc(size.Width - effectiveRadius * 2 - (realBorderWidth + 2),
                realBorderWidth + 1, effectiveRadius * 2, effectiveRadius * 2, 270, 90);
            path.AddLine(size.Width - (realBorderWidth + 2), effectiveRadius,
                size.Width - (realBorderWidth + 2), size.Height - effectiveRadius * 2 - (realBorderWidth + 2));
            path.AddArc(size.Width - effectiveRadius * 2 - (realBorderWidth + 2),
                size.Height - effectiveRadius * 2 - (realBorderWidth + 2),
                effectiveRadius * 2, effectiveRadius * 2, 0, 90);
            path.AddLine(size.Width - effectiveRadius * 2 - (realBorderWidth + 2),
                size.Height - (realBorderWidth + 2), effectiveRadius + realBorderWidth,
                size.Height - (realBorderWidth + 2));
            path.AddArc(realBorderWidth + 1, size.Height - effectiveRadius * 2 - (realBorderWidth + 2),
                effectiveRadius * 2, effectiveRadius * 2, 90, 90);
            path.AddLine(realBorderWidth + 1, size.Height - effectiveRadius * 2 - (realBorderWidth + 2),
                realBorderWidth + 1, effectiveRadius + realBorderWidth + 1);
            path.AddArc(realBorderWidth + 1, realBorderWidth + 1, effectiveRadius * 2, effectiveRadius * 2,
                180, 90);

            // The inner figure is closed separately. With the default alternate fill mode, the
            // area it covers is left unfilled, so the fill in DrawContent paints only a frame.
            path.CloseFigure();

            // Add bacground part of annotation path
            path.AddLine(radius, 1, size.Width - radius * 2 - 1, 1);
            path.AddArc(size.Width - radius * 2 - 2, 1, radius * 2, radius * 2, 270, 90);
            path.AddLine(size.Width - 2, radius, size.Width - 2, size.Height - radius * 2);
            path.AddArc(size.Width - radius * 2 - 2, size.Height - radius * 2 - 2,
                radius * 2, radius * 2, 0, 90);
            path.AddLine(size.Width - radius * 2, size.Height - 2, radius, size.Height - 2);
            path.AddArc(1, size.Height - radius * 2 - 2, radius * 2, radius * 2, 90, 90);
            path.AddLine(1, size.Height - radius * 2, 1, radius);
            path.AddArc(1, 1, radius * 2, radius * 2, 180, 90);

            // The outer figure sits 1 to 2 pixels inside the bitmap edges, so anti-aliased edges
            // are not clipped.
            path.CloseFigure();

            return path;
        }


        #endregion


        #region XML serialization

        /// <summary>
        /// Override method for reading of annotation data from XML document.
        /// </summary>
        /// <param name="reader">XMLReader that read template of annotation.</param>
        protected override void ReadXmlContent(XmlReader reader)
        {
            // The base class reads its own elements first. This override only adds the stamp
            // colour and the corner radius.
            base.ReadXmlContent(reader);
            string name = reader.Name;
            if (name == StringTable.Σ())
            {
                if (reader.Read())
                    this.stampColor = Color.FromArgb(int.Parse(reader.Value, CultureInfo.InvariantCulture));
            }
            else if (name == StringTable.Τ())
            {
                if (reader.Read())
                    cornerRadius = float.Parse(reader.Value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Override method for writing annotation data into XML document.
        /// </summary>
        /// <param name="writer">Writes elements and attributes of annotation.</param>
        protected override void WriteXmlContent(XmlWriter writer)
        {
            base.WriteXmlContent(writer);
            // The colour is written as a signed ARGB integer in invariant culture. This matches
            // the int.Parse used on reading.
            writer.WriteStartElement(StringTable.Σ());
            writer.WriteAttributeString(StringTable.ReadText22(), typeof(int).ToString());
            writer.WriteString(StampColor.ToArgb().ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
            writer.WriteStartElement(StringTable.Τ());
            writer.WriteAttributeString(StringTable.ReadText22(), typeof(float).ToString());
            // The radius is written in invariant culture, so files read the same on any locale.
            writer.WriteString(CornerRadius.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }

        #endregion

        #endregion

    }
}
