using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Vintasoft.Imaging;

namespace Vintasoft.Annotation
{
    /// <summary>
    /// An image viewer with an annotation layer: it paints the annotations of the focused image
    /// and hands them the mouse, to create, select, move, resize and rotate them.
    /// </summary>
    public class AnnotationViewer : ImageViewer
    {
        private AnnotationController controller;
        private RotationAssistant rotationAssistant = new RotationAssistant();
        // The annotation waiting for the first press, or being created when creating is set.
        private AnnotationBase building;
        private bool creating;
        // The annotation the left button moves, resizes or rotates.
        private AnnotationBase dragged;

        /// <summary>
        /// Initializes a new instance of the <see cref="AnnotationViewer"/> class.
        /// </summary>
        public AnnotationViewer()
        {
            controller = new AnnotationController(Images);
            controller.ControllerChanged += delegate { Invalidate(); };
        }

        /// <summary>
        /// Gets the controller holding one annotation collection for each image of the viewer.
        /// </summary>
        public AnnotationController AnnotationController
        {
            get { return controller; }
        }

        /// <summary>
        /// Gets the rotation assistant that snaps the angle of the annotation being rotated.
        /// </summary>
        public RotationAssistant RotationAssistant
        {
            get { return rotationAssistant; }
        }

        /// <summary>
        /// Starts building an annotation with the mouse: the next left press on the image adds it
        /// to the focused image's annotations, and the drag to the release gives its size. A
        /// <see cref="LinesAnnotation"/> takes one more point with each left press, until a
        /// right press ends it.
        /// </summary>
        public void BuildAnnotation(AnnotationBase annotation)
        {
            building = annotation;
            creating = false;
        }

        // Screen pixels per pixel of the focused image.
        private float Zoom
        {
            get { return CurrentBitmap == null ? 1f : ImageBounds.Width / CurrentBitmap.Width; }
        }

        // Annotations take points relative to the image's top left corner, at the view's scale.
        private PointF ToView(Point p)
        {
            return new PointF(p.X - ImageBounds.X, p.Y - ImageBounds.Y);
        }

        protected override void OnFocusedIndexChanged(EventArgs e)
        {
            base.OnFocusedIndexChanged(e);
            controller.SelectCollection(FocusedIndex >= 0 && FocusedIndex < Images.Count ? FocusedIndex : -1);
            Invalidate();
        }

        protected override void PaintContent(PaintEventArgs e)
        {
            base.PaintContent(e);
            AnnotationCollection collection = controller.SelectedCollection;
            if (collection == null || CurrentBitmap == null)
                return;
            GraphicsState state = e.Graphics.Save();
            e.Graphics.TranslateTransform(ImageBounds.X, ImageBounds.Y);
            collection.DrawAnnotations(e.Graphics, Zoom);
            e.Graphics.Restore(state);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            AnnotationCollection collection = controller.SelectedCollection;
            PointF p = ToView(e.Location);
            if (collection != null && building != null && (creating || e.Button == MouseButtons.Left))
            {
                if (!creating)
                {
                    collection.Add(building);
                    collection.SelectedAnnotation = building;
                    building.viewScale = Zoom;
                    building.BeginCreate(p);
                    creating = true;
                }
                else if (e.Button == MouseButtons.Right)
                    EndBuilding(p);
                else
                    ((LinesAnnotation)building).AddPoint(p);
                Invalidate();
                return;
            }
            if (collection != null && e.Button == MouseButtons.Left)
            {
                dragged = collection.HitTest(p);
                Invalidate();
                if (dragged != null)
                {
                    dragged.rotationAssistant = rotationAssistant.Enabled ? rotationAssistant : null;
                    dragged.HandleMouseDown(p);
                    return;
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            PointF p = ToView(e.Location);
            if (creating)
            {
                building.UpdateCreate(p);
                Invalidate();
            }
            else if (dragged != null)
            {
                dragged.HandleMouseMove(p);
                Invalidate();
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (creating && !(building is LinesAnnotation))
                EndBuilding(ToView(e.Location));
            if (dragged != null)
            {
                dragged.ResetEditMode();
                dragged = null;
                Invalidate();
            }
            base.OnMouseUp(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // A text annotation opens its editor; it keeps the text when it is deselected.
            AnnotationCollection collection = controller.SelectedCollection;
            if (!creating && collection != null && collection.SelectedAnnotation != null)
                collection.SelectedAnnotation.AttachToControl(this);
        }

        private void EndBuilding(PointF p)
        {
            building.EndCreate(p);
            building = null;
            creating = false;
            Invalidate();
        }
    }
}
