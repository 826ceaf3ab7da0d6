using System.Drawing;

namespace Vintasoft.Annotation
{
    /// <summary>
    /// Represents the polygon. Consist of more than two line segments.
    /// </summary>
    public sealed class PolygonAnnotation : LinesAnnotation
    {

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PolygonAnnotation"/> class.
        /// </summary>
        public PolygonAnnotation()
        {
            Border = true;
            BackColor = Color.White;
        }

        #endregion



        #region Methods

        /// <summary>
        /// The fill goes before the outline so the stroke stays on top. The fill is drawn even when
        /// Border is off.
        /// </summary>
        internal override void DrawBorder(Graphics g)
        {
            borderPen.Width = BorderWidth * viewScale;
            borderPen.Color = BorderColor;
            g.FillPath(new SolidBrush(BackColor), OutlinePath);
            if (Border)
                g.DrawPath(borderPen, OutlinePath);

        }
        internal override void RebuildPath()
        {
            OutlinePath.Reset();
            // Fewer than three vertices, as while the second point is being placed, enclose no
            // area and stay an open line.
            if (Vertices.Count > 2)
                OutlinePath.AddPolygon(Vertices.PointArray);
            else
                OutlinePath.AddLines(Vertices.PointArray);
        }

        #endregion
    }
}
