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

        internal PointCollection Vertices;
        internal int SelectedPointIndex;
        internal GraphicsPath OutlinePath;

        private GripMode gripMode;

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
            normalPen.LineJoin = LineJoin.Round;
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
                float angle = value - Rotation;
                if (Math.Abs(angle) > 0.2)
                {
                    PointF[] points = new PointF[] { Center };
                    transformationMatrix.Reset();
                    transformationMatrix.Translate(Location.X, Location.Y);
                    transformationMatrix.Rotate(Rotation);
                    transformationMatrix.TransformPoints(points);

                    base.Rotation = value;

                    transformationMatrix.Reset();
                    transformationMatrix.RotateAt(angle, points[0]);
                    PointF[] location = new PointF[] { Location };
                    transformationMatrix.TransformPoints(location);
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
                SizeF size = Size;

                float widthRatio = value.Width / size.Width;
                float heightRatio = value.Height / size.Height;

                transformationMatrix.Reset();
                transformationMatrix.Scale(widthRatio, heightRatio);

                PointF[] p = Vertices.PointArray;
                transformationMatrix.TransformPoints(p);
                Vertices.PointArray = p;
            }
            get
            {
                GraphicsPath path = new GraphicsPath();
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
            if (!isDisposed && disposing)
            {
                Vertices.Clear();
                this.OutlinePath.Dispose();
            }
            base.Dispose(disposing);
        }
        internal override void ResizeTopLeft(ref PointF figurePoint)
        {
            if (negativeHeight)
            {
                if (figurePoint.Y <= lastClickPosition.Y)
                {
                    negativeHeight = false;
                    MirrorPoints(false, true);
                }
            }
            else if (figurePoint.Y >= lastClickPosition.Y)
            {
                negativeHeight = true;
                MirrorPoints(false, true);
            }


            if (negativeWidth)
            {
                if (figurePoint.X <= lastClickPosition.X)
                {
                    negativeWidth = false;
                    MirrorPoints(true, false);
                }
            }
            else if (figurePoint.X >= lastClickPosition.X)
            {
                negativeWidth = true;
                MirrorPoints(true, false);
            }

            Size = new SizeF(Math.Abs(figurePoint.X - lastClickPosition.X), Math.Abs(figurePoint.Y - lastClickPosition.Y));

            PointF p = lastClickPosition;
            SetSize(SizeF.Empty);
            Begin(resizeGrip);

            PointF p1 = new PointF(p.X - lastClickPosition.X, p.Y - lastClickPosition.Y);
            AnnotationBase.GetModifiedCoordinates(ref p1, Rotation);
            Location = new PointF(Location.X + p1.X, Location.Y + p1.Y);
        }
        internal override void ResizeTop(ref PointF figurePoint)
        {

            if (negativeHeight)
            {
                if (figurePoint.Y <= lastClickPosition.Y)
                {
                    negativeHeight = false;
                    MirrorPoints(false, true);
                }


            }
            else if (figurePoint.Y >= lastClickPosition.Y)
            {
                negativeHeight = true;
                MirrorPoints(false, true);
            }


            Size = new SizeF(Size.Width, Math.Abs(figurePoint.Y - lastClickPosition.Y));
            PointF p = lastClickPosition;
            SetSize(SizeF.Empty);
            Begin(resizeGrip);

            PointF p1 = new PointF(0, p.Y - lastClickPosition.Y);
            AnnotationBase.GetModifiedCoordinates(ref p1, Rotation);
            Location = new PointF(Location.X + p1.X, Location.Y + p1.Y);

        }
        internal override void ResizeTopRight(ref PointF figurePoint)
        {

            if (negativeHeight)
            {
                if (figurePoint.Y <= lastClickPosition.Y)
                {
                    negativeHeight = false;
                    MirrorPoints(false, true);
                }


            }
            else if (figurePoint.Y >= lastClickPosition.Y)
            {
                negativeHeight = true;
                MirrorPoints(false, true);
            }

            if (negativeWidth)
            {
                if (figurePoint.X >= lastClickPosition.X)
                {
                    negativeWidth = false;
                    MirrorPoints(true, false);
                }
            }
            else if (figurePoint.X <= lastClickPosition.X)
            {
                negativeWidth = true;
                MirrorPoints(true, false);
            }

            Size = new SizeF(Math.Abs(figurePoint.X - lastClickPosition.X), Math.Abs(figurePoint.Y - lastClickPosition.Y));
            PointF p = lastClickPosition;
            SetSize(SizeF.Empty);
            Begin(resizeGrip);

            PointF p1 = new PointF(p.X - lastClickPosition.X, p.Y - lastClickPosition.Y);
            AnnotationBase.GetModifiedCoordinates(ref p1, Rotation);
            Location = new PointF(Location.X + p1.X, Location.Y + p1.Y);


        }
        internal override void ResizeRight(ref PointF figurePoint)
        {

            if (negativeWidth)
            {
                if (figurePoint.X >= lastClickPosition.X)
                {
                    negativeWidth = false;
                    MirrorPoints(true, false);
                }
            }
            else if (figurePoint.X <= lastClickPosition.X)
            {
                negativeWidth = true;
                MirrorPoints(true, false);
            }
            Size = new SizeF(Math.Abs(figurePoint.X - lastClickPosition.X), Size.Height);
            PointF p = lastClickPosition;
            SetSize(SizeF.Empty);
            Begin(resizeGrip);

            PointF p1 = new PointF(p.X - lastClickPosition.X, 0);
            AnnotationBase.GetModifiedCoordinates(ref p1, Rotation);
            Location = new PointF(Location.X + p1.X, Location.Y + p1.Y);

        }
        internal override void ResizeBottomRight(ref PointF figurePoint)
        {

            if (negativeHeight)
            {
                if (figurePoint.Y >= lastClickPosition.Y)
                {
                    negativeHeight = false;
                    MirrorPoints(false, true);
                }


            }
            else if (figurePoint.Y <= lastClickPosition.Y)
            {
                negativeHeight = true;
                MirrorPoints(false, true);
            }

            if (negativeWidth)
            {
                if (figurePoint.X >= lastClickPosition.X)
                {
                    negativeWidth = false;
                    MirrorPoints(true, false);
                }
            }
            else if (figurePoint.X <= lastClickPosition.X)
            {
                negativeWidth = true;
                MirrorPoints(true, false);
            }

            Size = new SizeF(Math.Abs(figurePoint.X - lastClickPosition.X), Math.Abs(figurePoint.Y - lastClickPosition.Y));
            PointF p = lastClickPosition;
            SetSize(SizeF.Empty);
            Begin(resizeGrip);

            PointF p1 = new PointF(p.X - lastClickPosition.X, p.Y - lastClickPosition.Y);
            AnnotationBase.GetModifiedCoordinates(ref p1, Rotation);
            Location = new PointF(Location.X + p1.X, Location.Y + p1.Y);

        }
        internal override void ResizeBottom(ref PointF figurePoint)
        {
            if (negativeHeight)
            {
                if (figurePoint.Y >= lastClickPosition.Y)
                {
                    negativeHeight = false;
                    MirrorPoints(false, true);
                }


            }
            else if (figurePoint.Y <= lastClickPosition.Y)
            {
                negativeHeight = true;
                MirrorPoints(false, true);
            }

            Size = new SizeF(Size.Width, Math.Abs(figurePoint.Y - lastClickPosition.Y));
            PointF p = lastClickPosition;
            SetSize(SizeF.Empty);
            Begin(resizeGrip);

            PointF p1 = new PointF(0, p.Y - lastClickPosition.Y);
            AnnotationBase.GetModifiedCoordinates(ref p1, Rotation);
            Location = new PointF(Location.X + p1.X, Location.Y + p1.Y);

        }
        internal override void ResizeBottomLeft(ref PointF figurePoint)
        {

            if (negativeHeight)
            {
                if (figurePoint.Y >= lastClickPosition.Y)
                {
                    negativeHeight = false;
                    MirrorPoints(false, true);
                }


            }
            else if (figurePoint.Y <= lastClickPosition.Y)
            {
                negativeHeight = true;
                MirrorPoints(false, true);
            }

            if (negativeWidth)
            {
                if (figurePoint.X <= lastClickPosition.X)
                {
                    negativeWidth = false;
                    MirrorPoints(true, false);
                }
            }
            else if (figurePoint.X >= lastClickPosition.X)
            {
                negativeWidth = true;
                MirrorPoints(true, false);
            }

            Size = new SizeF(Math.Abs(figurePoint.X - lastClickPosition.X), Math.Abs(figurePoint.Y - lastClickPosition.Y));
            PointF p = lastClickPosition;
            SetSize(SizeF.Empty);
            Begin(resizeGrip);

            PointF p1 = new PointF(p.X - lastClickPosition.X, p.Y - lastClickPosition.Y);
            AnnotationBase.GetModifiedCoordinates(ref p1, Rotation);
            Location = new PointF(Location.X + p1.X, Location.Y + p1.Y);


        }
        internal override void ResizeLeft(ref PointF figurePoint)
        {

            if (negativeWidth)
            {
                if (figurePoint.X <= lastClickPosition.X)
                {
                    negativeWidth = false;
                    MirrorPoints(true, false);
                }
            }
            else if (figurePoint.X >= lastClickPosition.X)
            {
                negativeWidth = true;
                MirrorPoints(true, false);
            }

            Size = new SizeF(Math.Abs(figurePoint.X - lastClickPosition.X), Size.Height);
            PointF p = lastClickPosition;
            SetSize(SizeF.Empty);
            Begin(resizeGrip);

            PointF p1 = new PointF(p.X - lastClickPosition.X, 0);
            AnnotationBase.GetModifiedCoordinates(ref p1, Rotation);
            Location = new PointF(Location.X + p1.X, Location.Y + p1.Y);

        }
        internal virtual void MoveSelectedPoint(ref PointF p)
        {
            if (SelectedPointIndex == -1)
                return;
            ConvertFromWinformsCoordinates(ref p, zoom);
            Vertices[SelectedPointIndex] = p;
        }
        internal override void Draw(Graphics g, float zoom)
        {
            if (!Visible || Vertices.Count == 0)
                return;

            g.SmoothingMode = SmoothingMode.AntiAlias;

            this.zoom = zoom;
            SetSize(SizeF.Empty);
            Begin(flipData.Points, this.zoom);
            OutlinePath.Transform(transformationMatrix);

            DrawBorder(g);
        }
        internal virtual void DrawBorder(Graphics g)
        {
            normalPen.Width = BorderWidth * zoom;
            normalPen.Color = BorderColor;
            g.DrawPath(normalPen, OutlinePath);
        }
        internal override void RecalculateBounds(SizeF size)
        {
            RebuildPath();
            RectangleF r = OutlinePath.GetBounds();
            base.SetSize(r.Size);

            Center = new PointF(r.X + r.Width / 2f, r.Y + r.Height / 2f);
            transformationMatrix.Reset();
            transformationMatrix.Translate(Center.X, Center.Y);
            transformationMatrix.TransformPoints(flipData.Points);
        }

        internal virtual void RebuildPath()
        {
            OutlinePath.Reset();
            OutlinePath.AddLines(Vertices.PointArray);
        }

        internal void MirrorPoints(bool isFlipHorizantally, bool isFlipVertically)
        {
            if (isFlipVertically)
            {
                float difference = 0f;
                for (int i = 0; i < Vertices.Count; i++)
                {
                    PointF point = Vertices[i];
                    difference = point.Y - lastClickPosition.Y;
                    point.Y = lastClickPosition.Y - difference;
                    Vertices[i] = point;
                }

            }
            if (isFlipHorizantally)
            {
                float difference = 0f;
                for (int i = 0; i < Vertices.Count; i++)
                {
                    PointF point = Vertices[i];
                    difference = point.X - lastClickPosition.X;
                    point.X = lastClickPosition.X - difference;
                    Vertices[i] = point;
                }
            }
        }
        internal override GraphicsPath GetPath()
        {
            return OutlinePath;
        }
        internal override void DrawGrips(Graphics g)
        {
            GripMode gripMode = GripMode;
            switch (gripMode)
            {
                case GripMode.Rectangular:
                    base.DrawFrameGrips(g);
                    break;
                case GripMode.Points:
                    PointF[] pointsF = OutlinePath.PathPoints;
                    foreach (PointF p in pointsF)
                        DrawResizeHandle(g, p, Color.White);
                    break;
                default:
                    break;

            }
        }
        internal override HitTestResult HitTestGrip(PointF p)
        {
            GripMode gripMode = GripMode;
            switch (gripMode)
            {
                case GripMode.Rectangular:
                    return base.HitTestBounds(p);
                case GripMode.Points:


                    PointF[] points = OutlinePath.PathPoints;
                    SelectedPointIndex = -1;

                    for (int i = 0; i < points.Length; i++)
                    {
                        if (AnnotationBase.CalculateDistance(p, points[i]) <= 4.5)
                        {
                            Cursor.Current = Cursors.SizeAll;
                            SelectedPointIndex = i;
                            return HitTestResult.ResizePoint;
                        }
                    }
                    GraphicsPath gp = GetFigurePath();
                    if (gp.IsVisible(p) || gp.IsOutlineVisible(p, normalPen))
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
        internal override void BeginDraw(PointF p)
        {
            Location = new PointF(p.X / zoom, p.Y / zoom);
            Vertices.Add(PointF.Empty);
            Vertices.Add(PointF.Empty);
            Size = SizeF.Empty;
            IsInFirstClick = true;
            OnModified(EventArgs.Empty);
        }
        /// <summary>
        /// Changes position of last point.
        /// </summary>
        /// <param name="p">Position point of mouse.</param>
        internal override void ContinueDraw(PointF p)
        {
            if (!IsInFirstClick)
                throw new InvalidOperationException(StringTable.ReadText27());

            ConvertFromWinformsCoordinates(ref p, zoom);
            Vertices[Vertices.Count - 1] = p;

            OnModified(EventArgs.Empty);
        }
        /// <summary>
        /// Ends the first click.
        /// </summary>
        /// <param name="p">Position point of mouse.</param>
        internal override void EndDraw(PointF p)
        {
            IsInFirstClick = false;
        }
        internal override void ApplyDragAction(PointF p)
        {
            AnnotationMode tmpState = this.tmpState;
            switch (tmpState)
            {
                case AnnotationMode.None:
                    return;
                case AnnotationMode.Move:
                    Move(ref p);
                    break;
                case AnnotationMode.Rotate:
                    Rotate(ref p);
                    break;
                case AnnotationMode.Resize:
                    Resize(ref p);
                    break;
                case AnnotationMode.ResizePoint:
                    MoveSelectedPoint(ref p);
                    break;
            }
            OnModified(EventArgs.Empty);
        }


        /// <summary>
        /// Write content of a line annotation to XML.
        /// </summary>
        /// <param name="writer">XML writer.</param>
        protected override void WriteXmlContent(System.Xml.XmlWriter writer)
        {
            base.WriteXmlContent(writer);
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
            if (name != null && name == StringTable.ReadText6())
            {
                if (reader.Read())
                {
                    try
                    {
                        string[] points = reader.Value.Split(new char[] { ';' });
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
