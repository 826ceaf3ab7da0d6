/*
 * Provides the shared behaviour of polyline-style annotations whose shape is a list of vertices in
 * local coordinates. RebuildPath turns those vertices into OutlinePath. UpdateHandlePoints calls
 * it before laying out handles and recording Center, and Render calls UpdateHandlePoints before
 * drawing the path. Handle drags reflect the vertices about anchorPoint when the pointer crosses
 * it, rescale them through the Size setter and shift Location. In Points grip mode, single
 * vertices are hit-tested and dragged instead. Creation runs BeginCreate, then UpdateCreate on
 * each move, then EndCreate, and the vertex list round-trips to XML as one flat list of
 * invariant-culture numbers.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Localization;

namespace Vintasoft.Annotation
{
    #region LineAnnotationBase

    /// <summary>
    /// Base class for annotations, which consist from line segments.
    /// </summary>
    public abstract class LineAnnotationBase : AnnotationBase
    {

        #region Fields

        /// <summary>
        /// Vertices in the annotation's local coordinate space. Mouse points reach them only
        /// through TransformToLocal, and the Size setter rescales them in place.
        /// </summary>
        internal PointCollection Vertices;
        /// <summary>
        /// Set by HitTest in Points grip mode from an index into OutlinePath.PathPoints and read by
        /// MoveSelectedPoint. -1 means no vertex is selected and makes MoveSelectedPoint do
        /// nothing.
        /// </summary>
        internal int SelectedPointIndex;
        /// <summary>
        /// Rebuilt from Vertices by RebuildPath and then transformed in place during Render.
        /// RebuildPath resets it first, so the transform does not pile up across repaints. It is
        /// disposed with the annotation.
        /// </summary>
        internal GraphicsPath OutlinePath;

        private GripMode gripMode;

        /// <summary>
        /// Centre of the path bounds in local coordinates, refreshed by UpdateHandlePoints. The
        /// Rotation setter uses it as the pivot.
        /// </summary>
        internal PointF Center;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LineAnnotationBase"/> class.
        /// </summary>
        protected LineAnnotationBase()
        {
            OutlinePath = new GraphicsPath();
            Vertices = new PointCollection();
            // Round joins make the corners of thick polylines drawn with this pen rounded rather
            // than mitered.
            borderPen.LineJoin = LineJoin.Round;
        }

        #endregion



        #region Properties

        /// <summary>
        /// Gets or sets the appearance and behaviour of grips.
        /// </summary>
        public GripMode GripMode
        {
            get
            {
                return gripMode;
            }
            set
            {
                gripMode = value;
            }
        }

        /// <summary>
        /// Gets or sets the degree of rotation of annotation in degrees. 
        /// </summary>
        public override float Rotation
        {
            get
            {
                return base.Rotation;
            }
            set
            {
                // Only the change in angle is applied. A change of 0.2 degrees or less leaves both
                // Rotation and Location untouched.
                float angle = value - Rotation;
                if (Math.Abs(angle) > 0.2)
                {
                    // Center is mapped to page space with the old rotation (translate by Location,
                    // then rotate by the current Rotation), before base.Rotation changes.
                    PointF[] points = new PointF[] { Center };
                    transform.Reset();
                    transform.Translate(Location.X, Location.Y);
                    transform.Rotate(Rotation);
                    transform.TransformPoints(points);

                    base.Rotation = value;

                    // Location is rotated by the angle difference about that page-space centre, so
                    // the shape turns about its middle rather than about Location. For example,
                    // going from 0 to 90 degrees with Location (0,0) and mapped centre (10,0)
                    // moves Location to (10,-10).
                    transform.Reset();
                    transform.RotateAt(angle, points[0]);
                    PointF[] location = new PointF[] { Location };
                    transform.TransformPoints(location);
                    Location = location[0];
                }
            }
        }

        /// <summary>
        /// Gets or sets size of rectangle containing annotation.
        /// </summary>
        public override SizeF Size
        {
            set
            {
                // Vertices are scaled about the local origin by the ratio of new to old size, and
                // the getter never returns a zero dimension. Example: old size 10x20 and new size
                // 20x10 give ratios 2 and 0.5, so vertex (4,8) becomes (8,4). Setting SizeF.Empty
                // multiplies every vertex by zero.
                SizeF size = Size;

                float widthRatio = value.Width / size.Width;
                float heightRatio = value.Height / size.Height;

                transform.Reset();
                transform.Scale(widthRatio, heightRatio);

                PointF[] p = Vertices.PointArray;
                transform.TransformPoints(p);
                Vertices.PointArray = p;
            }
            get
            {
                // Size is the bounding box of the vertex polyline, with a zero width or height
                // raised to 1. For example, vertices (0,0) and (10,0) give 10x1. A temporary path
                // is used, so OutlinePath is not touched.
                GraphicsPath path = new GraphicsPath();
                if (Vertices.Count > 0)
                    path.AddLines(Vertices.PointArray);

                RectangleF r = path.GetBounds();

                SizeF size = r.Size;
                if (size.Width <= 0)
                    size.Width = 1;
                if (size.Height <= 0)
                    size.Height = 1;

                path.Dispose();
                return size;
            }
        }
        #endregion


        #region Methods

        /// <summary>
        /// Releases all resources used by the <see cref="LineAnnotationBase"/>.
        /// </summary>
        /// <param name="disposing">
        /// <b>True</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Vertices are cleared and OutlinePath is disposed only while not yet disposed and on
            // an explicit dispose; base.Dispose runs in every case.
            if (!isDisposed && disposing)
            {
                Vertices.Clear();
                this.OutlinePath.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// On a corner drag, each axis has a flip flag that toggles, and mirrors Vertices about
        /// anchorPoint, whenever the pointer crosses the anchor on that axis. This keeps the size
        /// positive and turns the polyline over. The new size is the pointer's distance from the
        /// anchor on each axis.
        /// </summary>
        internal override void DragCorner(ref PointF figurePoint)
        {
            if (flippedVertically)
            {
                if (figurePoint.Y <= anchorPoint.Y)
                {
                    flippedVertically = false;
                    MirrorPoints(false, true);
                }
            }
            else if (figurePoint.Y >= anchorPoint.Y)
            {
                flippedVertically = true;
                MirrorPoints(false, true);
            }


            if (flippedHorizontally)
            {
                if (figurePoint.X <= anchorPoint.X)
                {
                    flippedHorizontally = false;
                    MirrorPoints(true, false);
                }
            }
            else if (figurePoint.X >= anchorPoint.X)
            {
                flippedHorizontally = true;
                MirrorPoints(true, false);
            }

            Size = new SizeF(Math.Abs(figurePoint.X - anchorPoint.X), Math.Abs(figurePoint.Y - anchorPoint.Y));

            // anchorPoint is saved because UpdateHandlePoints and SetReferencePoint(hitHandle) run
            // next, and the anchor read after them may differ. The difference, rotated by
            // Rotation, is added to Location to offset that shift.
            PointF p = anchorPoint;
            UpdateHandlePoints(SizeF.Empty);
            SetReferencePoint(hitHandle);

            PointF p1 = new PointF(p.X - anchorPoint.X, p.Y - anchorPoint.Y);
            AnnotationBase.RotatePoint(ref p1, Rotation);
            Location = new PointF(Location.X + p1.X, Location.Y + p1.Y);
        }
        /// <summary>
        /// Same steps as DragCorner, limited to the vertical axis. Only flippedVertically and a
        /// vertical mirror can change, the width is kept, and the Location correction has zero X
        /// before rotation.
        /// </summary>
        internal override void DragTopEdge(ref PointF figurePoint)
        {

            if (flippedVertically)
            {
                if (figurePoint.Y <= anchorPoint.Y)
                {
                    flippedVertically = false;
                    MirrorPoints(false, true);
                }


            }
            else if (figurePoint.Y >= anchorPoint.Y)
            {
                flippedVertically = true;
                MirrorPoints(false, true);
            }


            Size = new SizeF(Size.Width, Math.Abs(figurePoint.Y - anchorPoint.Y));
            PointF p = anchorPoint;
            UpdateHandlePoints(SizeF.Empty);
            SetReferencePoint(hitHandle);

            PointF p1 = new PointF(0, p.Y - anchorPoint.Y);
            AnnotationBase.RotatePoint(ref p1, Rotation);
            Location = new PointF(Location.X + p1.X, Location.Y + p1.Y);

        }
        /// <summary>
        /// The flip tests match DragCorner on Y but are reversed on X. The horizontal flag sets
        /// when the pointer is at or left of the anchor and clears when it is at or right of it.
        /// </summary>
        internal override void DragNorthEastCorner(ref PointF figurePoint)
        {

            if (flippedVertically)
            {
                if (figurePoint.Y <= anchorPoint.Y)
                {
                    flippedVertically = false;
                    MirrorPoints(false, true);
                }


            }
            else if (figurePoint.Y >= anchorPoint.Y)
            {
                flippedVertically = true;
                MirrorPoints(false, true);
            }

            if (flippedHorizontally)
            {
                if (figurePoint.X >= anchorPoint.X)
                {
                    flippedHorizontally = false;
                    MirrorPoints(true, false);
                }
            }
            else if (figurePoint.X <= anchorPoint.X)
            {
                flippedHorizontally = true;
                MirrorPoints(true, false);
            }

            Size = new SizeF(Math.Abs(figurePoint.X - anchorPoint.X), Math.Abs(figurePoint.Y - anchorPoint.Y));
            PointF p = anchorPoint;
            UpdateHandlePoints(SizeF.Empty);
            SetReferencePoint(hitHandle);

            PointF p1 = new PointF(p.X - anchorPoint.X, p.Y - anchorPoint.Y);
            AnnotationBase.RotatePoint(ref p1, Rotation);
            Location = new PointF(Location.X + p1.X, Location.Y + p1.Y);


        }
        /// <summary>
        /// Horizontal-only counterpart of DragTopEdge, using the X comparisons of
        /// DragNorthEastCorner; the height is kept.
        /// </summary>
        internal override void DragLeftEdge(ref PointF figurePoint)
        {

            if (flippedHorizontally)
            {
                if (figurePoint.X >= anchorPoint.X)
                {
                    flippedHorizontally = false;
                    MirrorPoints(true, false);
                }
            }
            else if (figurePoint.X <= anchorPoint.X)
            {
                flippedHorizontally = true;
                MirrorPoints(true, false);
            }
            Size = new SizeF(Math.Abs(figurePoint.X - anchorPoint.X), Size.Height);
            PointF p = anchorPoint;
            UpdateHandlePoints(SizeF.Empty);
            SetReferencePoint(hitHandle);

            PointF p1 = new PointF(p.X - anchorPoint.X, 0);
            AnnotationBase.RotatePoint(ref p1, Rotation);
            Location = new PointF(Location.X + p1.X, Location.Y + p1.Y);

        }
        /// <summary>
        /// Both axes use the opposite comparisons to DragCorner. A flag sets when the pointer is at
        /// or below the anchor coordinate and clears when it is at or above it.
        /// </summary>
        internal override void DragSouthWestCorner(ref PointF figurePoint)
        {

            if (flippedVertically)
            {
                if (figurePoint.Y >= anchorPoint.Y)
                {
                    flippedVertically = false;
                    MirrorPoints(false, true);
                }


            }
            else if (figurePoint.Y <= anchorPoint.Y)
            {
                flippedVertically = true;
                MirrorPoints(false, true);
            }

            if (flippedHorizontally)
            {
                if (figurePoint.X >= anchorPoint.X)
                {
                    flippedHorizontally = false;
                    MirrorPoints(true, false);
                }
            }
            else if (figurePoint.X <= anchorPoint.X)
            {
                flippedHorizontally = true;
                MirrorPoints(true, false);
            }

            Size = new SizeF(Math.Abs(figurePoint.X - anchorPoint.X), Math.Abs(figurePoint.Y - anchorPoint.Y));
            PointF p = anchorPoint;
            UpdateHandlePoints(SizeF.Empty);
            SetReferencePoint(hitHandle);

            PointF p1 = new PointF(p.X - anchorPoint.X, p.Y - anchorPoint.Y);
            AnnotationBase.RotatePoint(ref p1, Rotation);
            Location = new PointF(Location.X + p1.X, Location.Y + p1.Y);

        }
        /// <summary>
        /// Vertical-only counterpart, using the Y comparisons of DragSouthWestCorner; the width is
        /// kept.
        /// </summary>
        internal override void DragBottomEdge(ref PointF figurePoint)
        {
            if (flippedVertically)
            {
                if (figurePoint.Y >= anchorPoint.Y)
                {
                    flippedVertically = false;
                    MirrorPoints(false, true);
                }


            }
            else if (figurePoint.Y <= anchorPoint.Y)
            {
                flippedVertically = true;
                MirrorPoints(false, true);
            }

            Size = new SizeF(Size.Width, Math.Abs(figurePoint.Y - anchorPoint.Y));
            PointF p = anchorPoint;
            UpdateHandlePoints(SizeF.Empty);
            SetReferencePoint(hitHandle);

            PointF p1 = new PointF(0, p.Y - anchorPoint.Y);
            AnnotationBase.RotatePoint(ref p1, Rotation);
            Location = new PointF(Location.X + p1.X, Location.Y + p1.Y);

        }
        /// <summary>
        /// Y comparisons follow DragSouthWestCorner and X comparisons follow DragCorner.
        /// </summary>
        internal override void DragNorthWestCorner(ref PointF figurePoint)
        {

            if (flippedVertically)
            {
                if (figurePoint.Y >= anchorPoint.Y)
                {
                    flippedVertically = false;
                    MirrorPoints(false, true);
                }


            }
            else if (figurePoint.Y <= anchorPoint.Y)
            {
                flippedVertically = true;
                MirrorPoints(false, true);
            }

            if (flippedHorizontally)
            {
                if (figurePoint.X <= anchorPoint.X)
                {
                    flippedHorizontally = false;
                    MirrorPoints(true, false);
                }
            }
            else if (figurePoint.X >= anchorPoint.X)
            {
                flippedHorizontally = true;
                MirrorPoints(true, false);
            }

            Size = new SizeF(Math.Abs(figurePoint.X - anchorPoint.X), Math.Abs(figurePoint.Y - anchorPoint.Y));
            PointF p = anchorPoint;
            UpdateHandlePoints(SizeF.Empty);
            SetReferencePoint(hitHandle);

            PointF p1 = new PointF(p.X - anchorPoint.X, p.Y - anchorPoint.Y);
            AnnotationBase.RotatePoint(ref p1, Rotation);
            Location = new PointF(Location.X + p1.X, Location.Y + p1.Y);


        }
        /// <summary>
        /// Horizontal-only counterpart, using the X comparisons of DragCorner; the height is kept.
        /// </summary>
        internal override void DragRightEdge(ref PointF figurePoint)
        {

            if (flippedHorizontally)
            {
                if (figurePoint.X <= anchorPoint.X)
                {
                    flippedHorizontally = false;
                    MirrorPoints(true, false);
                }
            }
            else if (figurePoint.X >= anchorPoint.X)
            {
                flippedHorizontally = true;
                MirrorPoints(true, false);
            }

            Size = new SizeF(Math.Abs(figurePoint.X - anchorPoint.X), Size.Height);
            PointF p = anchorPoint;
            UpdateHandlePoints(SizeF.Empty);
            SetReferencePoint(hitHandle);

            PointF p1 = new PointF(p.X - anchorPoint.X, 0);
            AnnotationBase.RotatePoint(ref p1, Rotation);
            Location = new PointF(Location.X + p1.X, Location.Y + p1.Y);

        }
        /// <summary>
        /// In Points grip mode, the picked vertex follows the pointer after conversion to local
        /// coordinates with the viewScale of the last Render.
        /// </summary>
        internal virtual void MoveSelectedPoint(ref PointF p)
        {
            if (SelectedPointIndex == -1)
                return;
            TransformToLocal(ref p, viewScale);
            Vertices[SelectedPointIndex] = p;
        }
        internal override void Render(Graphics g, float zoom)
        {
            // When the annotation is hidden or has no vertices, nothing is drawn and viewScale is
            // not updated.
            if (!Visible || Vertices.Count == 0)
                return;

            g.SmoothingMode = SmoothingMode.AntiAlias;

            // viewScale is stored here, and mouse handlers later read it to convert pointer
            // positions to local coordinates.
            this.viewScale = zoom;
            UpdateHandlePoints(SizeF.Empty);
            ApplyForwardTransform(handleLayout.Handles, this.viewScale);
            // UpdateHandlePoints has just rebuilt the path in local coordinates, so it is
            // transformed once with whatever transform holds after ApplyForwardTransform. The
            // drawn path and HitTest both use this transformed OutlinePath.
            OutlinePath.Transform(transform);

            DrawBorder(g);
        }
        internal virtual void DrawBorder(Graphics g)
        {
            // Pen width grows with zoom; for example, BorderWidth 2 at zoom 1.5 draws 3 units
            // wide.
            borderPen.Width = BorderWidth * viewScale;
            borderPen.Color = BorderColor;
            g.DrawPath(borderPen, OutlinePath);
        }
        internal override void UpdateHandlePoints(SizeF size)
        {
            // The size argument is ignored. Handles are laid out for the bounds of the freshly
            // rebuilt path and then offset by Center, and transform is overwritten in the process.
            RebuildPath();
            RectangleF r = OutlinePath.GetBounds();
            base.UpdateHandlePoints(r.Size);

            Center = new PointF(r.X + r.Width / 2f, r.Y + r.Height / 2f);
            transform.Reset();
            transform.Translate(Center.X, Center.Y);
            transform.TransformPoints(handleLayout.Handles);
        }

        /// <summary>
        /// Builds an open polyline through the vertices in order; overrides can replace this shape.
        /// </summary>
        internal virtual void RebuildPath()
        {
            OutlinePath.Reset();
            OutlinePath.AddLines(Vertices.PointArray);
        }

        /// <summary>
        /// Reflects every vertex across the horizontal and/or vertical line through anchorPoint, so
        /// y becomes 2*anchor.Y - y. With anchor Y at 10, a vertex at Y 4 moves to 16. Applying the
        /// same flip twice restores the original.
        /// </summary>
        internal void MirrorPoints(bool isFlipHorizantally, bool isFlipVertically)
        {
            if (isFlipVertically)
            {
                float difference = 0f;
                for (int i = 0; i < Vertices.Count; i++)
                {
                    PointF point = Vertices[i];
                    difference = point.Y - anchorPoint.Y;
                    point.Y = anchorPoint.Y - difference;
                    Vertices[i] = point;
                }

            }
            if (isFlipHorizantally)
            {
                float difference = 0f;
                for (int i = 0; i < Vertices.Count; i++)
                {
                    PointF point = Vertices[i];
                    difference = point.X - anchorPoint.X;
                    point.X = anchorPoint.X - difference;
                    Vertices[i] = point;
                }
            }
        }
        internal override GraphicsPath GetOutlinePath()
        {
            return OutlinePath;
        }
        internal override void DrawHandles(Graphics g)
        {
            // Rectangular mode uses the base handles, Points mode draws a white handle at every
            // OutlinePath point, and any other mode draws none.
            switch (GripMode)
            {
                case GripMode.Rectangular:
                    base.DrawHandles(g);
                    break;
                case GripMode.Points:
                    foreach (PointF p in OutlinePath.PathPoints)
                        DrawHandle(g, p, Color.White);
                    break;
                default:
                    break;

            }
        }
        internal override HitTestResult HitTest(PointF p)
        {
            switch (GripMode)
            {
                case GripMode.Rectangular:
                    return base.HitTest(p);
                case GripMode.Points:


                    // SelectedPointIndex is reset to -1 on every Points-mode test. Vertex handles
                    // within 4.5 units are checked before the move test, so a click on a vertex
                    // selects it instead of starting a move. The first match in path order wins.
                    PointF[] points = OutlinePath.PathPoints;
                    SelectedPointIndex = -1;

                    for (int i = 0; i < points.Length; i++)
                    {
                        if (AnnotationBase.Distance(p, points[i]) <= 4.5)
                        {
                            Cursor.Current = Cursors.SizeAll;
                            SelectedPointIndex = i;
                            return HitTestResult.ResizePoint;
                        }
                    }
                    GraphicsPath gp = GetOutlinePath();
                    // Otherwise, a point inside the filled area or on the stroke drawn with
                    // borderPen counts as a move.
                    if (gp.IsVisible(p) || gp.IsOutlineVisible(p, borderPen))
                    {
                        Cursor.Current = Cursors.SizeAll;
                        return HitTestResult.Move;
                    }
                    return HitTestResult.None;


                default:
                    return HitTestResult.None;
            }

        }

        /// <summary>
        /// Draws points with lines.
        /// </summary>
        /// <param name="p">Position point of mouse.</param>
        internal override void BeginCreate(PointF p)
        {
            // Location is the click position divided by viewScale, and both vertices start at the
            // local origin; UpdateCreate then moves the last one. Setting Size to empty scales the
            // two origin points by zero, so they stay at the origin.
            Location = new PointF(p.X / viewScale, p.Y / viewScale);
            Vertices.Add(PointF.Empty);
            Vertices.Add(PointF.Empty);
            Size = SizeF.Empty;
            isCreating = true;
            RaiseGeometryChanged(EventArgs.Empty);
        }
        /// <summary>
        /// Changes position of last point.
        /// </summary>
        /// <param name="p">Position point of mouse.</param>
        internal override void UpdateCreate(PointF p)
        {
            // Valid only between BeginCreate and EndCreate.
            if (!isCreating)
                throw new InvalidOperationException(StringTable.ReadText27());

            // Only the last vertex tracks the pointer, so earlier vertices stay fixed while
            // drawing.
            TransformToLocal(ref p, viewScale);
            Vertices[Vertices.Count - 1] = p;

            RaiseGeometryChanged(EventArgs.Empty);
        }
        /// <summary>
        /// Ends the first click.
        /// </summary>
        /// <param name="p">Position point of mouse.</param>
        internal override void EndCreate(PointF p)
        {
            // Only clears the creating flag; the point argument is not used here.
            isCreating = false;
        }
        internal override void HandleMouseMove(PointF p)
        {
            // Idle returns without raising GeometryChanged. Every other mode, including values not
            // listed, raises it after the matching edit.
            switch (this.editMode)
            {
                case EditMode.Idle:
                    return;
                case EditMode.Move:
                    MoveBy(ref p);
                    break;
                case EditMode.Rotate:
                    RotateTo(ref p);
                    break;
                case EditMode.Resize:
                    DragHandle(ref p);
                    break;
                case EditMode.Vertex:
                    MoveSelectedPoint(ref p);
                    break;
            }
            RaiseGeometryChanged(EventArgs.Empty);
        }


        /// <summary>
        /// Write content of a line annotation to XML.
        /// </summary>
        /// <param name="writer">XML writer.</param>
        protected override void WriteXmlContent(System.Xml.XmlWriter writer)
        {
            base.WriteXmlContent(writer);
            // Vertices are written inside CDATA as one flat list X, Y, X, Y, each number formatted
            // with the invariant culture and joined by the point separator. For example, (1.5,2)
            // and (3,4) give 1.5, 2, 3 and 4 separated by it, with no separator after the last
            // value.
            writer.WriteStartElement(StringTable.ReadText6());
            writer.WriteAttributeString(StringTable.ReadText22(), typeof(String).ToString());
            StringBuilder points = new StringBuilder();
            for (int i = 0; i < this.Vertices.Count; i++)
            {
                points.Append(this.Vertices[i].X.ToString(CultureInfo.InvariantCulture) + StringTable.ReadPointSeparator() + this.Vertices[i].Y.ToString(CultureInfo.InvariantCulture));
                if (i < this.Vertices.Count - 1)
                    points.Append(StringTable.ReadPointSeparator());
            }
            writer.WriteCData(points.ToString());
            writer.WriteEndElement();

        }
        /// <summary>
        /// Read content of a line annotation from XML.
        /// </summary>
        /// <param name="reader">XML reader.</param>
        protected override void ReadXmlContent(XmlReader reader)
        {
            base.ReadXmlContent(reader);
            string name = reader.Name;
            // Acts only when the reader is on the points element. Read moves to the content node,
            // whose Value holds the flat list.
            if (name != null && name == StringTable.ReadText6())
            {
                if (reader.Read())
                {
                    try
                    {
                        // Values are consumed in pairs. A value that fails to parse, or an odd
                        // trailing value, throws and is caught, so Vertices keeps only the pairs
                        // added before it. Vertices stays empty if the first pair fails.
                        string[] points = reader.Value.Split(new string[] { StringTable.ReadPointSeparator() }, StringSplitOptions.None);
                        this.Vertices.Clear();
                        for (int i = 0; i < points.Length; i += 2)
                            this.Vertices.Add(new PointF(float.Parse(points[i], CultureInfo.InvariantCulture),
                                float.Parse(points[i + 1], CultureInfo.InvariantCulture)));
                    }
                    catch { }
                }
            }
        }

        #endregion

    }

    #endregion


}
