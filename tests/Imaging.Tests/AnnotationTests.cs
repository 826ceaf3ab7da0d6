using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Vintasoft.Annotation;
using Vintasoft.Imaging;
using Vintasoft.Imaging.Encoders;
using Xunit;

namespace Imaging.Tests
{
    // The jobs of Vintasoft.Annotation, through an AnnotationViewer on a Form, driven by mouse events.
    public class AnnotationTests : IDisposable
    {
        class Viewer : AnnotationViewer
        {
            void Send(Action<MouseEventArgs> on, MouseButtons b, PointF p)
            {
                on(new MouseEventArgs(b, 1, (int)Math.Round(ImageBounds.X + p.X), (int)Math.Round(ImageBounds.Y + p.Y), 0));
                Refresh();
            }
            public void Down(float x, float y, MouseButtons b = MouseButtons.Left) { Send(OnMouseDown, b, new PointF(x, y)); }
            public void Move(float x, float y) { Send(OnMouseMove, MouseButtons.Left, new PointF(x, y)); }
            public void Up(float x, float y) { Send(OnMouseUp, MouseButtons.Left, new PointF(x, y)); }
            public void Drag(float x0, float y0, float x1, float y1)
            {
                Down(x0, y0);
                Move((x0 + x1) / 2, (y0 + y1) / 2);
                Move(x1, y1);
                Up(x1, y1);
            }
            public Bitmap Shot()
            {
                Bitmap b = new Bitmap(Width, Height);
                DrawToBitmap(b, new Rectangle(0, 0, Width, Height));
                return b;
            }
        }

        readonly Form form = new Form();
        readonly Viewer viewer = new Viewer();

        public AnnotationTests()
        {
            form.ClientSize = new Size(420, 320);
            viewer.Dock = DockStyle.Fill;
            viewer.SizeMode = ImageSizeMode.Normal;
            form.Controls.Add(viewer);
            form.Show();
            viewer.Images.Add(Blank(300, 200));
            viewer.FocusedIndex = 0;
            viewer.Refresh();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        static Bitmap Blank(int w, int h)
        {
            Bitmap b = new Bitmap(w, h);
            b.SetResolution(96, 96);
            using (Graphics g = Graphics.FromImage(b))
                g.Clear(Color.White);
            return b;
        }

        AnnotationCollection Annotations
        {
            get { return viewer.AnnotationController.SelectedCollection; }
        }

        // Draws a polyline: a press and release at the first point, a press at each next one, a right press to end.
        void Polyline(AnnotationBase a, params PointF[] points)
        {
            viewer.BuildAnnotation(a);
            viewer.Down(points[0].X, points[0].Y);
            viewer.Up(points[0].X, points[0].Y);
            for (int i = 1; i < points.Length; i++)
            {
                viewer.Move(points[i].X, points[i].Y);
                if (i < points.Length - 1)
                    viewer.Down(points[i].X, points[i].Y);
            }
            viewer.Down(points[points.Length - 1].X, points[points.Length - 1].Y, MouseButtons.Right);
        }

        static PointF[] World(LineAnnotationBase a)
        {
            PointF[] p = a.Vertices.PointArray;
            for (int i = 0; i < p.Length; i++)
                p[i] = new PointF(p[i].X + a.Location.X, p[i].Y + a.Location.Y);
            return p;
        }

        static void Near(PointF[] expected, PointF[] actual)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
                Near(expected[i], actual[i]);
        }

        static void Near(PointF expected, PointF actual)
        {
            Assert.Equal(expected.X, actual.X, 2);
            Assert.Equal(expected.Y, actual.Y, 2);
        }

        static int Changed(Bitmap before, Bitmap after, Rectangle r)
        {
            int n = 0;
            for (int x = r.Left; x < r.Right; x++)
                for (int y = r.Top; y < r.Bottom; y++)
                    if (before.GetPixel(x, y) != after.GetPixel(x, y))
                        n++;
            return n;
        }

        [Fact]
        public void ControllerKeepsOneCollectionPerImage()
        {
            viewer.Images.Add(Blank(100, 100));
            viewer.BuildAnnotation(new RectangleAnnotation());
            viewer.Drag(10, 10, 50, 50);
            AnnotationCollection left = null;
            viewer.AnnotationController.AnnotationsSaving += (s, e) => left = Annotations;
            viewer.FocusedIndex = 1;
            Assert.Same(viewer.AnnotationController[0], left);
            Assert.Same(viewer.AnnotationController[1], Annotations);
            Assert.Equal(0, Annotations.Count);
            Assert.Equal(1, viewer.AnnotationController[0].Count);
        }

        [Fact]
        public void EachKindIsCreatedWithTheMouse()
        {
            string picture = Path.GetTempFileName();
            Blank(10, 10).Save(picture, System.Drawing.Imaging.ImageFormat.Png);
            AnnotationBase[] boxes = { new RectangleAnnotation(), new TextAnnotation(), new StampAnnotation(), new ReferencedImageAnnotation(picture) };
            foreach (AnnotationBase a in boxes)
            {
                Bitmap before = viewer.Shot();
                viewer.BuildAnnotation(a);
                viewer.Drag(150, 100, 50, 40);
                Assert.Same(a, Annotations.SelectedAnnotation);
                Assert.Equal(new PointF(100, 70), a.Location);
                Assert.Equal(new SizeF(100, 60), a.Size);
                Annotations.SelectedAnnotation = null;
                viewer.Refresh();
                Rectangle r = Rectangle.Round(new RectangleF(viewer.ImageBounds.X + 50, viewer.ImageBounds.Y + 40, 100, 60));
                Assert.True(Changed(before, viewer.Shot(), r) > 100, a.GetType().Name);
                Annotations.Remove(a);
            }

            viewer.BuildAnnotation(new RulerAnnotation());
            viewer.Drag(20, 30, 120, 30);
            Near(new[] { new PointF(20, 30), new PointF(120, 30) }, World((LineAnnotationBase)Annotations[0]));

            PointF[] points = { new PointF(20, 20), new PointF(80, 20), new PointF(80, 80) };
            foreach (LinesAnnotation a in new LinesAnnotation[] { new LinesAnnotation(), new PolygonAnnotation(), new RulersAnnotation() })
            {
                Polyline(a, points);
                Near(points, World(a));
            }
            Assert.Equal(4, Annotations.Count);
            // The triangle is closed: its third side runs back from the last point to the first.
            Annotations.SelectedAnnotation = null;
            viewer.Refresh();
            Assert.NotEqual(Color.White.ToArgb(), viewer.Shot().GetPixel((int)viewer.ImageBounds.X + 40, (int)viewer.ImageBounds.Y + 40).ToArgb());
        }

        [Fact]
        public void SelectMoveResizeAndRotate()
        {
            RectangleAnnotation a = new RectangleAnnotation();
            viewer.BuildAnnotation(a);
            viewer.Drag(50, 40, 150, 100);
            viewer.Down(250, 180);
            viewer.Up(250, 180);
            Assert.Null(Annotations.SelectedAnnotation);

            viewer.Drag(100, 70, 120, 80);
            Assert.Same(a, Annotations.SelectedAnnotation);
            Near(new PointF(120, 80), a.Location);

            // The bottom right grip, the top left corner staying where it is.
            viewer.Drag(170, 110, 190, 130);
            Near(new PointF(120, 80), a.Size.ToPointF());
            Near(new PointF(130, 90), a.Location);

            // The rotation grip, 25 above the top edge; 40 degrees snaps to 45 within the assistant's radius.
            PointF c = a.Location;
            viewer.Drag(c.X, c.Y - 65, c.X + 50 * (float)Math.Sin(40 * Math.PI / 180), c.Y - 50 * (float)Math.Cos(40 * Math.PI / 180));
            Assert.Equal(45f, a.Rotation, 3);
            // Beyond the radius the angle is free.
            PointF grip = new PointF(c.X + 65 * (float)Math.Sin(Math.PI / 4), c.Y - 65 * (float)Math.Cos(Math.PI / 4));
            viewer.Drag(grip.X, grip.Y, c.X + 150 * (float)Math.Sin(40 * Math.PI / 180), c.Y - 150 * (float)Math.Cos(40 * Math.PI / 180));
            Assert.Equal(40f, a.Rotation, 0);

            // A polyline's frame grips scale its points.
            LinesAnnotation lines = new LinesAnnotation();
            Polyline(lines, new PointF(20, 20), new PointF(80, 20), new PointF(80, 80));
            viewer.Drag(80, 80, 100, 110);
            Near(new[] { new PointF(20, 20), new PointF(100, 20), new PointF(100, 110) }, World(lines));
        }

        [Fact]
        public void GripsOfTheSelectionWinAndDraggingPastTheAnchorFlips()
        {
            RectangleAnnotation under = new RectangleAnnotation(), selected = new RectangleAnnotation();
            viewer.BuildAnnotation(under);
            viewer.Drag(50, 50, 150, 150);
            viewer.BuildAnnotation(selected);
            viewer.Drag(140, 140, 240, 190);

            // The top left grip lies on the other rectangle: the selection keeps it.
            viewer.Drag(140, 140, 120, 120);
            Assert.Same(selected, Annotations.SelectedAnnotation);
            Near(new PointF(100, 100), under.Location);
            Near(new PointF(120, 70), selected.Size.ToPointF());

            // The bottom right grip dragged beyond the top left corner mirrors the shape around it.
            viewer.Drag(240, 190, 100, 100);
            Near(new PointF(20, 20), selected.Size.ToPointF());
            Near(new PointF(110, 110), selected.Location);
            Assert.True(selected.flippedHorizontally && selected.flippedVertically);
        }

        [Fact]
        public void AnnotationsAreSavedAndLoadedAsXml()
        {
            viewer.BuildAnnotation(new RectangleAnnotation());
            viewer.Drag(50, 40, 150, 100);
            TextAnnotation text = new TextAnnotation();
            text.Text = "a <b> & c";
            viewer.BuildAnnotation(text);
            viewer.Drag(10, 10, 60, 30);
            RulerAnnotation ruler = new RulerAnnotation();
            viewer.BuildAnnotation(ruler);
            viewer.Drag(20, 150, 116, 150);
            ruler.UnitsOfMeasure = UnitsOfMeasure.Millimeters;
            Polyline(new PolygonAnnotation(), new PointF(200, 20), new PointF(250, 20), new PointF(250, 70));
            RulersAnnotation rulers = new RulersAnnotation();
            Polyline(rulers, new PointF(200, 100), new PointF(248, 100), new PointF(248, 196));
            rulers.UnitsOfMeasure = UnitsOfMeasure.Inches;

            XmlDocument xml = Annotations.Save();
            AnnotationCollection loaded = new AnnotationCollection();
            loaded.Load(xml);
            AssertSame(Annotations, loaded);
            Assert.Equal(UnitsOfMeasure.Millimeters, ((RulerAnnotation)Find(loaded, typeof(RulerAnnotation))).UnitsOfMeasure);
            Assert.Equal("a <b> & c", ((TextAnnotation)Find(loaded, typeof(TextAnnotation))).Text);

            // Inside the image's metadata: the XMP tag of a TIFF file, read by a new controller.
            string file = Path.GetTempFileName();
            viewer.Images[0].Save(file, new TiffEncoder());
            ImageCollection images = new ImageCollection();
            images.Add(file);
            AnnotationCollection fromTiff = new AnnotationController(images)[0];
            AssertSame(Annotations, fromTiff);
            // The rulers' lengths are right as soon as they are read, at the image's 96 dpi.
            Assert.Equal(25.4, ((RulerAnnotation)Find(fromTiff, typeof(RulerAnnotation))).Length, 3);
            Assert.Equal(1.5, ((RulersAnnotation)Find(fromTiff, typeof(RulersAnnotation))).Length, 3);
        }

        static AnnotationBase Find(AnnotationCollection c, Type t)
        {
            for (int i = 0; i < c.Count; i++)
                if (c[i].GetType() == t)
                    return c[i];
            return null;
        }

        static void AssertSame(AnnotationCollection expected, AnnotationCollection actual)
        {
            Assert.Equal(expected.Count, actual.Count);
            for (int i = 0; i < expected.Count; i++)
            {
                AnnotationBase e = expected[i], a = Find(actual, expected[i].GetType());
                Assert.NotNull(a);
                Assert.Equal(e.Location, a.Location);
                Assert.Equal(e.Size, a.Size);
                Assert.Equal(e.Rotation, a.Rotation);
                if (e is LineAnnotationBase)
                    Assert.Equal(((LineAnnotationBase)e).Vertices.PointArray, ((LineAnnotationBase)a).Vertices.PointArray);
            }
        }

        [Fact]
        public void AnnotationsAreBurntIntoTheImage()
        {
            RectangleAnnotation a = new RectangleAnnotation();
            a.BackColor = Color.Blue;
            viewer.BuildAnnotation(a);
            viewer.Drag(50, 120, 150, 180);
            Bitmap burnt = (Bitmap)viewer.AnnotationController.GetImageWithAnnotations(0);
            Assert.Equal(Color.Blue.ToArgb(), burnt.GetPixel(100, 150).ToArgb());
            // The trial watermark: white behind black text, centred at the top.
            Assert.Equal(Color.White.ToArgb(), burnt.GetPixel(30, 150).ToArgb());
            Assert.Contains(Color.Black.ToArgb(), Row(burnt, 0, 60));

            viewer.AnnotationController.MergeImageWithAnnotations(0);
            Assert.Equal(0, Annotations.Count);
            Assert.Equal(Color.Blue.ToArgb(), ((Bitmap)viewer.Images[0].GetImage()).GetPixel(100, 150).ToArgb());

            // A picture without a resolution is burnt in at 96 dpi.
            viewer.Images.Add(new Bitmap(50, 40));
            Assert.Equal(96, viewer.AnnotationController.GetImageWithAnnotations(1).HorizontalResolution);
        }

        static int[] Row(Bitmap b, int y0, int y1)
        {
            int[] argb = new int[b.Width * (y1 - y0)];
            for (int y = y0; y < y1; y++)
                for (int x = 0; x < b.Width; x++)
                    argb[(y - y0) * b.Width + x] = b.GetPixel(x, y).ToArgb();
            return argb;
        }

        [Fact]
        public void RulersMeasureInEachUnit()
        {
            RulerAnnotation ruler = new RulerAnnotation();
            viewer.BuildAnnotation(ruler);
            viewer.Drag(10, 10, 202, 10);
            RulersAnnotation rulers = new RulersAnnotation();
            Polyline(rulers, new PointF(10, 50), new PointF(106, 50), new PointF(106, 194));
            // 192 and 96 + 144 pixels, at 96 pixels per inch.
            UnitsOfMeasure[] units = { UnitsOfMeasure.Pixels, UnitsOfMeasure.Inches, UnitsOfMeasure.Centimeters, UnitsOfMeasure.Millimeters };
            double[] ofRuler = { 192, 2, 5.08, 50.8 }, ofRulers = { 240, 2.5, 6.35, 63.5 };
            for (int i = 0; i < units.Length; i++)
            {
                ruler.UnitsOfMeasure = units[i];
                rulers.UnitsOfMeasure = units[i];
                Assert.Equal(ofRuler[i], ruler.Length, 3);
                Assert.Equal(ofRulers[i], rulers.Length, 3);
            }

            // A 150 x 300 dpi page (as fax pages are) measures each direction at its own resolution.
            Bitmap fax = Blank(200, 300);
            fax.SetResolution(150, 300);
            viewer.Images.Add(fax);
            viewer.FocusedIndex = 1;
            viewer.SizeMode = ImageSizeMode.PixelToPixel;
            RulerAnnotation down = new RulerAnnotation();
            viewer.BuildAnnotation(down);
            viewer.Drag(10, 10, 10, 160);
            RulersAnnotation path = new RulersAnnotation();
            Polyline(path, new PointF(10, 10), new PointF(160, 10), new PointF(160, 160));
            down.UnitsOfMeasure = path.UnitsOfMeasure = UnitsOfMeasure.Inches;
            Assert.Equal(0.5, down.Length, 2);
            Assert.Equal(1.5, path.Length, 2);
        }

        [Fact]
        public void ReadingALineReplacesItsPoints()
        {
            LinesAnnotation empty = new LinesAnnotation();
            Assert.NotNull(Xml(empty));
            LinesAnnotation lines = new LinesAnnotation();
            Polyline(lines, new PointF(20, 20), new PointF(80, 20), new PointF(80, 80));
            string xml = Xml(lines);
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                reader.MoveToContent();
                lines.ReadXml(reader);
            }
            Assert.Equal(3, lines.Vertices.Count);
        }

        static string Xml(AnnotationBase a)
        {
            StringWriter s = new StringWriter();
            using (XmlWriter w = XmlWriter.Create(s))
                a.WriteXml(w);
            return s.ToString();
        }

        [Fact]
        public void MisuseIsRefused()
        {
            Assert.Throws<ArgumentException>(() => Annotations.SelectedAnnotation = new RectangleAnnotation());
            Assert.Throws<InvalidOperationException>(() => new RectangleAnnotation().UpdateCreate(PointF.Empty));
        }
    }
}
