using System.Windows.Forms;

namespace Localization
{
    /// <summary>
    /// Part of an annotation under a point. Body, Inside and Move name the same result (the
    /// shape itself), as do Vertex and ResizePoint (one point of a line annotation).
    /// </summary>
    internal enum HitTestResult
    {
        None,
        Body,
        Inside = Body,
        Move = Body,
        RotationHandle,
        Top,
        Bottom,
        Left,
        Right,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Vertex,
        ResizePoint = Vertex,
    }

    /// <summary>
    /// Cursors of the annotation layer.
    /// </summary>
    internal static class CursorSet
    {
        /// <summary>
        /// Cursor over the rotation grip. Placeholder: the art of the rotation cursor is not in
        /// the sources, so the default arrow stands in for it.
        /// </summary>
        internal static Cursor RotateCursor
        {
            get { return Cursors.Default; }
        }
    }
}
