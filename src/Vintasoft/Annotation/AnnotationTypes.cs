using System.Drawing;

namespace Vintasoft.Annotation
{
    /// <summary>
    /// Units in which rulers measure.
    /// </summary>
    public enum UnitsOfMeasure
    {
        Pixels,
        Inches,
        Centimeters,
        Millimeters,
    }

    /// <summary>
    /// Step of the rotation snapping of <see cref="RotationAssistant"/>; the value is the step in
    /// degrees.
    /// </summary>
    public enum DiscreteAngle
    {
        angle45 = 45,
    }

    /// <summary>
    /// How a polyline is built with the mouse.
    /// </summary>
    public enum BuildingMode
    {
        Points,
    }

    /// <summary>
    /// Grips of a line annotation: the frame around it, or one grip for each of its points.
    /// </summary>
    public enum GripMode
    {
        Rectangular,
        Points,
    }

    /// <summary>
    /// Marks the measuring annotations.
    /// </summary>
    public interface IRuler
    {
    }

    /// <summary>
    /// Represents a straight line between two points.
    /// </summary>
    public class LineAnnotation : LineAnnotationBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LineAnnotation"/> class.
        /// </summary>
        public LineAnnotation()
        {
            Vertices.Add(PointF.Empty);
            Vertices.Add(PointF.Empty);
        }

        internal override void BeginCreate(PointF p)
        {
            // The base adds the two points of the line.
            Vertices.Clear();
            base.BeginCreate(p);
        }
    }

    public abstract partial class AnnotationBase
    {
        /// <summary>
        /// Resolution (pixels per inch) of the image the annotation lies on, set by its collection.
        /// </summary>
        internal Size _gridSize;

        internal partial class HandleLayout
        {
            /// <summary>
            /// All points, in the order of the named members below; transforming this array moves
            /// them all.
            /// </summary>
            internal PointF[] Handles { get { return points; } }
            internal PointF RotationHandle { get { return points[0]; } set { points[0] = value; } }
            internal PointF TopLeft { get { return points[1]; } set { points[1] = value; } }
            internal PointF Top { get { return points[2]; } set { points[2] = value; } }
            internal PointF TopRight { get { return points[3]; } set { points[3] = value; } }
            internal PointF Right { get { return points[4]; } set { points[4] = value; } }
            internal PointF BottomRight { get { return points[5]; } set { points[5] = value; } }
            internal PointF Bottom { get { return points[6]; } set { points[6] = value; } }
            internal PointF BottomLeft { get { return points[7]; } set { points[7] = value; } }
            internal PointF Left { get { return points[8]; } set { points[8] = value; } }
            internal PointF Center { get { return points[9]; } set { points[9] = value; } }
        }
    }
}
