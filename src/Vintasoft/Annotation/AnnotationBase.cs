using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using System.Globalization;
namespace Vintasoft.Annotation
{
    /// <summary>
    /// Base class for all annotation types.
    /// </summary>
    public abstract partial class AnnotationBase : IDisposable, IComparable, IXmlSerializable
    {
		internal partial class HandleLayout
		{
			/// <summary>
			/// Ten slots, matching the ten points UpdateHandlePoints assigns.
			/// </summary>
			private PointF[] points = new PointF[10];

			public HandleLayout()
			{
			}
		}

		internal enum EditMode
		{
			Idle=0,
			Move=1,
			Rotate=2,
			Resize=3,
			Vertex=4,
			Custom=5,

		}

		private DateTime creationTime;
		private DateTime modifiedTime;
		/// <summary>
		/// Centre of the shape in image (unscaled) coordinates.
		/// </summary>
		private PointF location;
		private float rotationAngle;
		private SizeF size;
		private bool visible;
		private int zOrder;
		private bool selected;
		internal Pen borderPen;
		private Color backColor;
		private Color borderColor;
		private float borderWidth;
		private bool hasBorder;
		internal Size gripSize;
		/// <summary>
		/// Zoom passed to the last Render.
		/// </summary>
		internal float viewScale;
		internal HandleLayout handleLayout;
		internal Matrix transform;
		private RectangleF contentRect;
		internal bool flippedVertically;
		internal bool flippedHorizontally;
		/// <summary>
		/// Fixed grip for a resize, in local coordinates.
		/// </summary>
		internal PointF anchorPoint;
		internal EditMode editMode;
		internal Localization.HitTestResult hitHandle;
		/// <summary>
		/// Last pointer position of a move, in view coordinates.
		/// </summary>
		internal PointF lastPoint;
		internal PointF startPoint;
		internal bool isCreating;
		internal RotationAssistant rotationAssistant;
		internal bool isDisposed;
		private EventHandler zOrderChanged;
		private EventHandler selectedChanged;
		private EventHandler geometryChanged;



		/// <summary>
		/// Initializes all base fields.
		/// </summary>
		protected AnnotationBase()
		{
			// Other fields keep their defaults: not selected, no border, zero size, BackColor
			// Color.Empty, ZOrder 0.
			this.creationTime = DateTime.Now;
			this.borderColor = Color.Black;
			this.borderWidth = 1f;
			this.borderPen = new Pen(this.borderColor, this.borderWidth);
			this.visible = true;
			this.editMode = EditMode.Idle;
			this.handleLayout = new HandleLayout();
			this.transform = new Matrix();
			this.viewScale = 1f;
		}

		/// <summary>
		/// Gets or sets the time of the creation of the
		/// <see cref="AnnotationBase"/> object.
		/// </summary>
		/// <value>Default value is a time of the creation of the
		/// <see cref="AnnotationBase"/> object.</value>
		public DateTime CreationTime
		{
			get
			{
				return this.creationTime;
			}
			set
			{
				this.creationTime = value;
			}
		}

		/// <summary>
		/// Gets or sets the time when the
		/// <see cref="AnnotationBase"/>
		/// object was modified last time.
		/// </summary>
		/// <value>Modification time of the
		/// <see cref="AnnotationBase"/> object.</value>
		public DateTime ModifiedTime
		{
			// Holds default(DateTime) until a stamping setter or ReadXml sets it.
			get
			{
				return this.modifiedTime;
			}
			set
			{
				this.modifiedTime = value;
			}
		}

		/// <summary>
		/// Gets or sets a location of the
		/// <see cref="AnnotationBase"/> object.
		/// </summary>
		/// <value>A location of the object.</value>
		public PointF Location
		{
			get
			{
		  		return this.location;
			}
			set
			{
				// Location, Rotation, Size and Visible stamp ModifiedTime; colors and border
				// settings do not.
				this.location = value;
				this.ModifiedTime = DateTime.Now;
			}
		}

		/// <summary>
		/// Gets or sets an angle of rotation of the
		/// <see cref="AnnotationBase"/> object.
		/// </summary>
		/// <value>Default value is 0.</value>
		public virtual float Rotation
		{
			get
			{
				return this.rotationAngle;
			}
			set
			{
				// Not normalized: values outside 0..360 are stored as given. HitTest then picks no
				// cursor for them.
				this.rotationAngle = value;
				this.ModifiedTime = DateTime.Now;
			}
		}

		/// <summary>
		/// Gets or sets a size of the
		/// <see cref="AnnotationBase"/> object.
		/// </summary>
		public virtual SizeF Size
		{
			get
			{
				return this.size;
			}
			set
			{
				this.size = value;
				this.ModifiedTime = DateTime.Now;
			}
		}

		/// <summary>
		/// Gets or sets the value indicating whether the
		/// <see cref="AnnotationBase"/>
		/// object is visible.
		/// </summary>
		/// <value>If the
		/// <see cref="AnnotationBase"/> object
		/// is visible then value is true, otherwise the value is false.</value>
		public bool Visible
		{
			get
			{
				return this.visible;
			}
			set
			{
				this.visible = value;
				this.ModifiedTime = DateTime.Now;
			}
		}

		/// <summary>
		/// Gets or sets z-order of the
		/// <see cref="AnnotationBase"/> object.
		/// </summary>
		/// <remarks>
		/// Z-order should be positive integer number.
		/// If user tries to set lower then 0 z-order,
		/// z-order will be set to 0.
		/// </remarks>
		public int ZOrder
		{
			get
			{
				return this.zOrder;
			}
			set
			{
				this.zOrder = value;
				// Negative values become 0. ZOrderChanged fires on every set, even if the value is
				// unchanged, and before ModifiedTime is stamped.
				if (this.zOrder < 0)
				{
					this.zOrder = 0;
				}
				this.OnZOrderChanged(new EventArgs());
				this.ModifiedTime = DateTime.Now;
			}
		}

		internal bool IsSelected
		{
			get
			{
				return this.selected;
			}
			set
			{
				// Raises SelectedChanged even when the value did not change.
				this.selected = value;
				this.RaiseSelectedChanged(new EventArgs());
			}
		}

		/// <summary>
		/// Gets or sets the background color.
		/// </summary>
		/// <value>Background color of an object.</value>
		public Color BackColor
		{
			get
			{
				return this.backColor;
			}
			set
			{
				this.backColor = value;
			}
		}

		/// <summary>
		/// Gets or sets the own color of the
		/// <see cref="AnnotationBase"/>
		/// object.
		/// </summary>
		/// <value>Color of the <see cref="AnnotationBase"/>
		/// object.</value>
		public Color BorderColor
		{
			get
			{
				return this.borderColor;
			}
			set
			{
				this.borderColor = value;
			}
		}

		/// <summary>
		/// Gets or sets the border width of the
		/// <see cref="AnnotationBase"/> object.
		/// </summary>
		/// <remarks>If value is less than 1, then border widths equals 1.</remarks>
		public float BorderWidth
		{
			get
			{
				return this.borderWidth;
			}
			set
			{
				this.borderWidth = value;
				// Values below 1, including 0 and negatives, become 1.
				if (this.borderWidth < 1f)
				{
					this.borderWidth = 1f;
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the
		/// <see cref="AnnotationBase"/>
		/// object will have a border.
		/// </summary>
		/// <remarks>If value is true, then
		/// <see cref="AnnotationBase"/> object will have a border,
		/// otherwise - no border.</remarks>
		public bool Border
		{
			get
			{
				return this.hasBorder;
			}
			set
			{
				this.hasBorder = value;
			}
		}



		/// <summary>
		/// Occurs when the z-order is changed.
		/// </summary>
		public event EventHandler ZOrderChanged
		{
			add
			{
				this.zOrderChanged = (EventHandler)Delegate.Combine(this.zOrderChanged, value);
			}
			remove
			{
				this.zOrderChanged = (EventHandler)Delegate.Remove(this.zOrderChanged, value);
			}
		}

		internal event EventHandler SelectedChanged
		{
			add
			{
				this.selectedChanged = (EventHandler)Delegate.Combine(this.selectedChanged, value);
			}
			remove
			{
				this.selectedChanged = (EventHandler)Delegate.Remove(this.selectedChanged, value);
			}
		}

		internal event EventHandler GeometryChanged
		{
			add
			{
				this.geometryChanged = (EventHandler)Delegate.Combine(this.geometryChanged, value);
			}
			remove
			{
				this.geometryChanged = (EventHandler)Delegate.Remove(this.geometryChanged, value);
			}
		}



		/// <summary>
		/// Resizes the object by dragging the hit handle to a specified point.
		/// </summary>
		internal virtual void DragHandle(ref PointF point)
		{
			// Maps the view point into local, unscaled, unrotated coordinates centred on Location.
			// SetReferencePoint stores the anchor in this same frame.
			this.TransformToLocal(ref point, viewScale);
			// Grips are recomputed from the current size and flip state on every move, so the
			// anchor is taken from the shape as it was before this step.
			SetReferencePoint(this.hitHandle);
			switch (hitHandle)
			{
				case Localization.HitTestResult.Top:
					DragTopEdge(ref point);
					break;
				case Localization.HitTestResult.Bottom:
					DragBottomEdge(ref point);
					break;
				case Localization.HitTestResult.Left:
					DragRightEdge(ref point);
					break;
				case Localization.HitTestResult.Right:
					DragLeftEdge(ref point);
					break;
				case Localization.HitTestResult.TopLeft:
					DragCorner(ref point);
					break;
				case Localization.HitTestResult.TopRight:
					DragNorthEastCorner(ref point);
					break;
				case Localization.HitTestResult.BottomLeft:
					DragNorthWestCorner(ref point);
					break;
				case Localization.HitTestResult.BottomRight:
					DragSouthWestCorner(ref point);
					break;
			}
		}

        /// <summary>
        /// Resizes the object by moving a corner handle to a specified point.
        /// </summary>
		internal virtual void DragCorner(ref PointF point)
		{
			// A flip flag toggles when the pointer crosses the anchor on that axis, so dragging
			// past the opposite side mirrors the shape instead of giving a negative size. A
			// pointer exactly on the anchor toggles the flag from either state.
			if (this.flippedVertically)
			{
				if (point.Y <= this.anchorPoint.Y)
				{
					this.flippedVertically = false;
				}
			}
			else if (point.Y >= this.anchorPoint.Y)
			{
				this.flippedVertically = true;
			}
			if (this.flippedHorizontally)
			{
				if (point.X <= this.anchorPoint.X)
				{
					this.flippedHorizontally = false;
				}
			}
			else if (point.X >= this.anchorPoint.X)
			{
				this.flippedHorizontally = true;
			}
			// The anchor (the grip opposite the dragged one) stays fixed in the image. The new
			// size is the distance from the anchor to the pointer, and the centre moves to their
			// midpoint, rotated back into image axes. Example, rotation 0, size 100x50: anchor
			// (50,25) and pointer (-70,-35) give size 120x60 and midpoint (-10,-5). Location moves
			// by (-10,-5), and the anchor, now (60,30) from the new centre, stays at the same
			// image point.
			this.Size = new SizeF(Math.Abs(point.X - this.anchorPoint.X), Math.Abs(point.Y - this.anchorPoint.Y));
			PointF centerShift = new PointF((point.X + this.anchorPoint.X) / 2f, (point.Y + this.anchorPoint.Y) / 2f);
			AnnotationBase.RotatePoint(ref centerShift, this.Rotation);
			this.location.X += centerShift.X;
			this.location.Y += centerShift.Y;
		}

		internal virtual void DragTopEdge(ref PointF point)
		{
			if (this.flippedVertically)
			{
				if (point.Y <= this.anchorPoint.Y)
				{
					this.flippedVertically = false;
				}
			}
			else if (point.Y >= this.anchorPoint.Y)
			{
				this.flippedVertically = true;
			}
			// Edge drags change one dimension only. The midpoint is zero on the other axis, so the
			// centre slides only along the dragged axis.
			this.Size = new SizeF(this.size.Width, Math.Abs(point.Y - this.anchorPoint.Y));
			PointF centerShift = new PointF(0f, (point.Y + this.anchorPoint.Y) / 2f);
			AnnotationBase.RotatePoint(ref centerShift, this.rotationAngle);
			this.location.X += centerShift.X;
			this.location.Y += centerShift.Y;
		}

		internal virtual void DragNorthEastCorner(ref PointF point)
		{
			if (this.flippedVertically)
			{
				if (point.Y <= this.anchorPoint.Y)
				{
					this.flippedVertically = false;
				}
			}
			else if (point.Y >= this.anchorPoint.Y)
			{
				this.flippedVertically = true;
			}
			if (this.flippedHorizontally)
			{
				if (point.X >= this.anchorPoint.X)
				{
					this.flippedHorizontally = false;
				}
			}
			else if (point.X <= this.anchorPoint.X)
			{
				this.flippedHorizontally = true;
			}
			this.Size = new SizeF(Math.Abs(point.X - this.anchorPoint.X), Math.Abs(point.Y - this.anchorPoint.Y));
			PointF centerShift = new PointF((point.X + this.anchorPoint.X) / 2f, (point.Y + this.anchorPoint.Y) / 2f);
			AnnotationBase.RotatePoint(ref centerShift, this.rotationAngle);
			this.location.X += centerShift.X;
			this.location.Y += centerShift.Y;
		}

		internal virtual void DragLeftEdge(ref PointF point)
		{
			if (this.flippedHorizontally)
			{
				if (point.X >= this.anchorPoint.X)
				{
					this.flippedHorizontally = false;
				}
			}
			else if (point.X <= this.anchorPoint.X)
			{
				this.flippedHorizontally = true;
			}
			this.Size = new SizeF(Math.Abs(point.X - this.anchorPoint.X), this.size.Height);
			PointF centerShift = new PointF((point.X + this.anchorPoint.X) / 2f, 0f);
			AnnotationBase.RotatePoint(ref centerShift, this.rotationAngle);
			this.location.X += centerShift.X;
			this.location.Y += centerShift.Y;
		}

		internal virtual void DragSouthWestCorner(ref PointF point)
		{
			if (this.flippedVertically)
			{
				if (point.Y >= this.anchorPoint.Y)
				{
					this.flippedVertically = false;
				}
			}
			else if (point.Y <= this.anchorPoint.Y)
			{
				this.flippedVertically = true;
			}
			if (this.flippedHorizontally)
			{
				if (point.X >= this.anchorPoint.X)
				{
					this.flippedHorizontally = false;
				}
			}
			else if (point.X <= this.anchorPoint.X)
			{
				this.flippedHorizontally = true;
			}
			this.Size = new SizeF(Math.Abs(point.X - this.anchorPoint.X), Math.Abs(point.Y - this.anchorPoint.Y));
			PointF centerShift = new PointF((point.X + this.anchorPoint.X) / 2f, (point.Y + this.anchorPoint.Y) / 2f);
			AnnotationBase.RotatePoint(ref centerShift, this.rotationAngle);
			this.location.X += centerShift.X;
			this.location.Y += centerShift.Y;
		}

		internal virtual void DragBottomEdge(ref PointF point)
		{
			if (this.flippedVertically)
			{
				if (point.Y >= this.anchorPoint.Y)
				{
					this.flippedVertically = false;
				}
			}
			else if (point.Y <= this.anchorPoint.Y)
			{
				this.flippedVertically = true;
			}
			this.Size = new SizeF(this.size.Width, Math.Abs(point.Y - this.anchorPoint.Y));
			PointF centerShift = new PointF(0f, (point.Y + this.anchorPoint.Y) / 2f);
			AnnotationBase.RotatePoint(ref centerShift, this.rotationAngle);
			this.location.X += centerShift.X;
			this.location.Y += centerShift.Y;
		}

		internal virtual void DragNorthWestCorner(ref PointF point)
		{
			if (this.flippedVertically)
			{
				if (point.Y >= this.anchorPoint.Y)
				{
					this.flippedVertically = false;
				}
			}
			else if (point.Y <= this.anchorPoint.Y)
			{
				this.flippedVertically = true;
			}
			if (this.flippedHorizontally)
			{
				if (point.X <= this.anchorPoint.X)
				{
					this.flippedHorizontally = false;
				}
			}
			else if (point.X >= this.anchorPoint.X)
			{
				this.flippedHorizontally = true;
			}
			this.Size = new SizeF(Math.Abs(point.X - this.anchorPoint.X), Math.Abs(point.Y - this.anchorPoint.Y));
			PointF centerShift = new PointF((point.X + this.anchorPoint.X) / 2f, (point.Y + this.anchorPoint.Y) / 2f);
			AnnotationBase.RotatePoint(ref centerShift, this.rotationAngle);
			this.location.X += centerShift.X;
			this.location.Y += centerShift.Y;
		}

		internal virtual void DragRightEdge(ref PointF point)
		{
			if (this.flippedHorizontally)
			{
				if (point.X <= this.anchorPoint.X)
				{
					this.flippedHorizontally = false;
				}
			}
			else if (point.X >= this.anchorPoint.X)
			{
				this.flippedHorizontally = true;
			}
			this.Size = new SizeF(Math.Abs(point.X - this.anchorPoint.X), this.size.Height);
			PointF centerShift = new PointF((point.X + this.anchorPoint.X) / 2f, 0f);
			AnnotationBase.RotatePoint(ref centerShift, this.rotationAngle);
			this.location.X += centerShift.X;
			this.location.Y += centerShift.Y;
		}

		/// <summary>
		/// lastPoint and point are view points. Their difference is divided by viewScale to get image
		/// units, so at viewScale 2 a 10 px drag moves Location by 5. lastPoint must have been set
		/// by HandleMouseDown.
		/// </summary>
		internal virtual void MoveBy(ref PointF point)
		{
			float dx = this.lastPoint.X - point.X;
			float dy = this.lastPoint.Y - point.Y;

            // The location field is written directly, so moving does not stamp ModifiedTime.
            this.location.X -= dx / this.viewScale;
            this.location.Y -= dy / this.viewScale;
			this.lastPoint = point;
		}

		/// <summary>
		/// The pointer is a view point, compared with the view-space Center from the last Render.
		/// Snapping applies only within the assistant's radius; farther out the angle is free.
		/// </summary>
		internal virtual void RotateTo(ref PointF point)
		{
			float rotation = this.GetAngle(point, this.handleLayout.Center);
			if (this.rotationAssistant != null && AnnotationBase.Distance(point, this.handleLayout.Center) <= this.rotationAssistant.Radius)
			{
				rotation = this.rotationAssistant.Discrete(rotation);
			}
			// Set through the property so ModifiedTime is stamped.
			this.Rotation = rotation;
		}

		/// <summary>
		/// Angle of point around center in degrees, in the sense Rotation uses, within 0..360. Atan2
		/// receives (dx, dy), so 0 is straight up in y-down coordinates. A point above center gives 0
		/// and a point to its right gives 90, which keeps the rotation grip under the pointer.
		/// </summary>
		internal float GetAngle(PointF point, PointF center)
		{
			float angle = (float)Math.Atan2((point.X - center.X), (point.Y - center.Y));
			// When flipped vertically the rotation grip lies below the centre, so 180 is added to
			// keep it under the pointer.
			angle = (180 * (flippedVertically ? 1 : 0) + 180 - angle * 180f / 3.14159274f);
			// Atan2's range makes the raw value span 0 to 540, so at most one pass runs. 360
			// itself is kept, not folded to 0.
			while (angle > 360f)
			{
				angle -= 360f;
			}

			while (angle < 0f)
			{
				angle += 360f;
			}

			return angle;
		}

		/// <summary>
		/// Hit results not listed here leave editMode unchanged.
		/// </summary>
		internal virtual void SetEditMode(Localization.HitTestResult hit)
		{
			switch (hit)
			{
				case Localization.HitTestResult.None:
					this.editMode = EditMode.Idle;
					break;
				case Localization.HitTestResult.Body:
					this.editMode = EditMode.Move;
					break;
				case Localization.HitTestResult.RotationHandle:
					this.editMode = EditMode.Rotate;
					break;
				case Localization.HitTestResult.Top:
				case Localization.HitTestResult.Bottom:
				case Localization.HitTestResult.Left:
				case Localization.HitTestResult.Right:
				case Localization.HitTestResult.TopLeft:
				case Localization.HitTestResult.TopRight:
				case Localization.HitTestResult.BottomLeft:
				case Localization.HitTestResult.BottomRight:
					this.editMode = AnnotationBase.EditMode.Resize;
					break;
				case Localization.HitTestResult.Vertex:
					this.editMode = AnnotationBase.EditMode.Vertex;
					break;
			}
		}

		internal virtual void Render(Graphics graphics, float scale)
		{
			if (!this.visible)
			{
				return;
			}
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			// Later mouse operations use the scale stored here, so Render must run at the current
			// zoom before editing.
			this.viewScale = scale;
			int bitmapWidth = 0;
			int bitmapHeight = 0;
			// Below 100% zoom the content bitmap is drawn at the smaller on-screen size. At 100%
			// or more it stays at the annotation's own size and DrawImage stretches it.
			if (this.viewScale < 1f)
			{
				bitmapWidth = (int)(this.size.Width * this.viewScale);
				bitmapHeight = (int)(this.size.Height * this.viewScale);
			}
			else
			{
				bitmapWidth = (int)this.size.Width;
				bitmapHeight = (int)this.size.Height;
			}
			// Bitmap rejects a width or height of 0, so sizes that truncate to 0 (for example 0.6)
			// become 1.
			bitmapWidth = ((bitmapWidth == 0) ? 1 : bitmapWidth);
			bitmapHeight = ((bitmapHeight == 0) ? 1 : bitmapHeight);
			Bitmap contentBitmap = new Bitmap(bitmapWidth, bitmapHeight);
			Graphics g = Graphics.FromImage(contentBitmap);
			g.TranslateTransform(1f, 1f);
			this.DrawContent(g, contentBitmap);
			UpdateHandlePoints(this.size);
			// Grips are mapped to view coordinates here. Center, read below as the drawing origin,
			// and the grips used by HitTest and RotateTo are read from handleLayout after this
			// call.
			this.ApplyForwardTransform(this.handleLayout.Handles, this.viewScale);
            float destWidth = this.size.Width * this.viewScale;
            float destHeight = this.size.Height * this.viewScale;
            // Kept at least 1 so a zero-size shape still maps to a rectangle with extent.
            destWidth = ((destWidth < 1f) ? 1f : destWidth);
            destHeight = ((destHeight < 1f) ? 1f : destHeight);
			// The destination rectangle is centred on the origin. A flip moves its start to the
			// other side and makes that extent negative, so DrawImage mirrors the bitmap. Width
			// 100 unflipped gives X -50, Width 100; flipped it gives X 50, Width -100.
			float destX = -destWidth / 2f;
			float destY = -destHeight / 2f;
			if (this.flippedHorizontally)
			{
				destX += destWidth;
				destWidth = -destWidth;
			}
			if (this.flippedVertically)
			{
				destY += destHeight;
				destHeight = -destHeight;
			}
            this.contentRect = new RectangleF(destX, destY, destWidth, destHeight);
			// Translate, rotate, draw, then undo in reverse order. This leaves the caller's
			// transform as it was, apart from float rounding.
			graphics.TranslateTransform(this.handleLayout.Center.X, this.handleLayout.Center.Y);
			graphics.RotateTransform(this.rotationAngle);
			graphics.DrawImage(contentBitmap, this.contentRect, new RectangleF(0f, 0f, contentBitmap.Width, contentBitmap.Height), GraphicsUnit.Pixel);
			graphics.RotateTransform(-this.rotationAngle);
			graphics.TranslateTransform(-this.handleLayout.Center.X, -this.handleLayout.Center.Y);
			g.Dispose();
			contentBitmap.Dispose();
			this.DrawRotationDial(graphics);
		}

		/// <summary>
		/// Draws the snap dial only while rotating, and only when a rotation assistant is set.
		/// </summary>
		internal void DrawRotationDial(Graphics g)
		{
			if (this.editMode != EditMode.Rotate)
			{
				return;
			}
			if (this.rotationAssistant == null)
			{
				return;
			}

            SolidBrush brush = new SolidBrush(rotationAssistant.BackColor);

            g.FillEllipse(brush, new RectangleF(this.handleLayout.Center.X - this.rotationAssistant.Radius, this.handleLayout.Center.Y - this.rotationAssistant.Radius, this.rotationAssistant.Radius * 2f, this.rotationAssistant.Radius * 2f));
			// The step is in whole degrees and must be at least 1 after truncation; a step of 0
			// never ends the loop. Spokes are shifted back by half a step: with 45 they fall at
			// -22.5, 22.5, ... 292.5, eight in all.
			int step = (int)this.rotationAssistant.DiscreteAngle;
			float angle = 0f;
			while (angle < 360f)
			{
				PointF spokeEnd = new PointF(0f, -this.rotationAssistant.Radius);
				AnnotationBase.RotatePoint(ref spokeEnd, angle - step / 2f);

				spokeEnd.X += this.handleLayout.Center.X;
				spokeEnd.Y += this.handleLayout.Center.Y;
				g.DrawLine(new Pen(this.rotationAssistant.SegmentBorderColor), this.handleLayout.Center, spokeEnd);
				angle += step;
			}
		}

		/// <summary>
		/// Grip positions are local, around the centre (0,0). A flip swaps the sign on that axis,
		/// so TopLeft of a vertically flipped shape lies below the centre.
		/// </summary>
		internal virtual void UpdateHandlePoints(SizeF size)
		{
			float halfWidth = size.Width / 2f;
			float halfHeight = size.Height / 2f;
			int ySign = (this.flippedVertically) ? -1 : 1;
			int xSign = (this.flippedHorizontally) ? -1 : 1;

            this.handleLayout.TopLeft = new PointF(-xSign * halfWidth, -ySign * halfHeight);
            this.handleLayout.Top = new PointF(0f, -ySign * halfHeight);
			this.handleLayout.TopRight = new PointF(xSign * halfWidth, -ySign * halfHeight);
			this.handleLayout.Right = new PointF(xSign * halfWidth, 0f);
			this.handleLayout.BottomRight = new PointF(xSign * halfWidth, ySign * halfHeight);
			this.handleLayout.Bottom = new PointF(0f, ySign * halfHeight);
			this.handleLayout.BottomLeft = new PointF(-xSign * halfWidth, ySign * halfHeight);
			this.handleLayout.Left = new PointF(-xSign * halfWidth, 0f);
			// After scaling by viewScale, the rotation grip sits 25 units beyond the top edge at
			// any zoom. At viewScale 2 the local offset is 12.5, which ApplyForwardTransform
			// doubles back to 25.
			this.handleLayout.RotationHandle = new PointF(0f, -ySign * halfHeight - ySign * (25f / this.viewScale));
			this.handleLayout.Center = new PointF(0f, 0f);
		}

		internal virtual void DrawHandles(Graphics g)
		{
			for (int i = 0; i < this.handleLayout.Handles.Length; i++)
			{
				AnnotationBase.DrawHandle(g, this.handleLayout.Handles[i], (i == 0) ? Color.LightGreen : Color.White);
			}
		}

		/// <summary>
		/// point is a view point, compared with grip positions held in handleLayout. Grips count only
		/// when the shape is selected; otherwise only the body is tested. Sets Cursor.Current as a
		/// side effect.
		/// </summary>
		internal virtual Localization.HitTestResult HitTest(PointF point)
		{
			if (this.selected)
			{
				// The rotation grip is tested first, then the other grips in a fixed order. Where
				// grips overlap on a tiny shape, the first match wins.
				if (AnnotationBase.Distance(this.handleLayout.RotationHandle, point) <= 4.5)
				{
                    Cursor.Current = Localization.CursorSet.RotateCursor;
					return Localization.HitTestResult.RotationHandle;
				}
				if (AnnotationBase.Distance(this.handleLayout.TopLeft, point) <= 4.5)
				{
					// The cursor follows the grip's direction after rotation, in 45-degree sectors
					// centred on multiples of 45. Boundaries are inclusive in both neighbouring
					// tests, so at exactly 22.5 the later test decides. A Rotation outside 0..360
					// matches no sector and leaves the cursor unchanged. Mirroring exactly one
					// axis turns a diagonal into the other diagonal, hence the swapped cursors
					// when the flags differ.
					if ((rotationAngle >= 337.5 && rotationAngle <= 360) || (rotationAngle >= 0 && rotationAngle <= 22.5) || (rotationAngle >= 157.5 && rotationAngle <= 202.5))
						if (this.flippedVertically == this.flippedHorizontally)
						{
							Cursor.Current = Cursors.SizeNWSE;
						}
						else
						{
							Cursor.Current = Cursors.SizeNESW;
						}

					if ((rotationAngle >= 22.5 && rotationAngle <= 67.5) || (rotationAngle >= 202.5 && rotationAngle <= 247.5))
						if (this.flippedVertically == this.flippedHorizontally)
						{
							Cursor.Current = Cursors.SizeNS;
						}
						else
						{
							Cursor.Current = Cursors.SizeWE;
						}

					if ((rotationAngle >= 67.5 && rotationAngle <= 112.5) || (rotationAngle >= 247.5 && rotationAngle <= 292.5))
						if (this.flippedVertically == this.flippedHorizontally)
						{
							Cursor.Current = Cursors.SizeNESW;
						}
						else
						{
							Cursor.Current = Cursors.SizeNWSE;
						}

					if ((rotationAngle >= 112.5 && rotationAngle <= 157.5) || (rotationAngle >= 292.5 && rotationAngle <= 337.5))
						if (this.flippedVertically == this.flippedHorizontally)
						{
							Cursor.Current = Cursors.SizeWE;
						}
						else
						{
							Cursor.Current = Cursors.SizeNS;
						}

					return Localization.HitTestResult.TopLeft;
				}
				else if (AnnotationBase.Distance(this.handleLayout.Top, point) <= 4.5)
				{
					// Edge grips need no flip check, because mirroring keeps an edge on the same
					// axis.
					if ((rotationAngle >= 337.5 && rotationAngle <= 360) || (rotationAngle >= 0 && rotationAngle <= 22.5) || (rotationAngle >= 157.5 && rotationAngle <= 202.5))
						Cursor.Current = Cursors.SizeNS;

					if ((rotationAngle >= 22.5 && rotationAngle <= 67.5) || (rotationAngle >= 202.5 && rotationAngle <= 247.5))
						Cursor.Current = Cursors.SizeNESW;

					if ((rotationAngle >= 67.5 && rotationAngle <= 112.5) || (rotationAngle >= 247.5 && rotationAngle <= 292.5))
						Cursor.Current = Cursors.SizeWE;

					if ((rotationAngle >= 112.5 && rotationAngle <= 157.5) || (rotationAngle >= 292.5 && rotationAngle <= 337.5))
						Cursor.Current = Cursors.SizeNWSE;
					return Localization.HitTestResult.Top;
				}
				else if (AnnotationBase.Distance(this.handleLayout.TopRight, point) <= 4.5)
				{
					if ((rotationAngle >= 337.5 && rotationAngle <= 360) || (rotationAngle >= 0 && rotationAngle <= 22.5) || (rotationAngle >= 157.5 && rotationAngle <= 202.5))
						if (this.flippedVertically == this.flippedHorizontally)
						{
							Cursor.Current = Cursors.SizeNESW;
						}
						else
						{
							Cursor.Current = Cursors.SizeNWSE;
						}

					if ((rotationAngle >= 22.5 && rotationAngle <= 67.5) || (rotationAngle >= 202.5 && rotationAngle <= 247.5))
						if (this.flippedVertically == this.flippedHorizontally)
						{
							Cursor.Current = Cursors.SizeWE;
						}
						else
						{
							Cursor.Current = Cursors.SizeNS;
						}

					if ((rotationAngle >= 67.5 && rotationAngle <= 112.5) || (rotationAngle >= 247.5 && rotationAngle <= 292.5))
						if (this.flippedVertically == this.flippedHorizontally)
						{
							Cursor.Current = Cursors.SizeNWSE;
						}
						else
						{
							Cursor.Current = Cursors.SizeNESW;
						}

					if ((rotationAngle >= 112.5 && rotationAngle <= 157.5) || (rotationAngle >= 292.5 && rotationAngle <= 337.5))
						if (this.flippedVertically == this.flippedHorizontally)
						{
							Cursor.Current = Cursors.SizeNS;
						}
						else
						{
							Cursor.Current = Cursors.SizeWE;
						}
					return Localization.HitTestResult.TopRight;
				}
				else if (AnnotationBase.Distance(this.handleLayout.Right, point) <= 4.5)
				{
					if ((rotationAngle >= 337.5 && rotationAngle <= 360) || (rotationAngle >= 0 && rotationAngle <= 22.5) || (rotationAngle >= 157.5 && rotationAngle <= 202.5))
						Cursor.Current = Cursors.SizeWE;

					if ((rotationAngle >= 22.5 && rotationAngle <= 67.5) || (rotationAngle >= 202.5 && rotationAngle <= 247.5))
						Cursor.Current = Cursors.SizeNWSE;

					if ((rotationAngle >= 67.5 && rotationAngle <= 112.5) || (rotationAngle >= 247.5 && rotationAngle <= 292.5))
						Cursor.Current = Cursors.SizeNS;

					if ((rotationAngle >= 112.5 && rotationAngle <= 157.5) || (rotationAngle >= 292.5 && rotationAngle <= 337.5))
						Cursor.Current = Cursors.SizeNESW;
					return Localization.HitTestResult.Right;
				}
				else if (AnnotationBase.Distance(this.handleLayout.BottomRight, point) <= 4.5)
				{
					if ((rotationAngle >= 337.5 && rotationAngle <= 360) || (rotationAngle >= 0 && rotationAngle <= 22.5) || (rotationAngle >= 157.5 && rotationAngle <= 202.5))
						if (this.flippedVertically == this.flippedHorizontally)
						{
							Cursor.Current = Cursors.SizeNWSE;
						}
						else
						{
							Cursor.Current = Cursors.SizeNESW;
						}

					if ((rotationAngle >= 22.5 && rotationAngle <= 67.5) || (rotationAngle >= 202.5 && rotationAngle <= 247.5))
						if (this.flippedVertically == this.flippedHorizontally)
						{
							Cursor.Current = Cursors.SizeNS;
						}
						else
						{
							Cursor.Current = Cursors.SizeWE;
						}

					if ((rotationAngle >= 67.5 && rotationAngle <= 112.5) || (rotationAngle >= 247.5 && rotationAngle <= 292.5))
						if (this.flippedVertically == this.flippedHorizontally)
						{
							Cursor.Current = Cursors.SizeNESW;
						}
						else
						{
							Cursor.Current = Cursors.SizeNWSE;
						}

					if ((rotationAngle >= 112.5 && rotationAngle <= 157.5) || (rotationAngle >= 292.5 && rotationAngle <= 337.5))
						if (this.flippedVertically == this.flippedHorizontally)
						{
							Cursor.Current = Cursors.SizeWE;
						}
						else
						{
							Cursor.Current = Cursors.SizeNS;
						}
					return Localization.HitTestResult.BottomRight;
				}
				else if (AnnotationBase.Distance(this.handleLayout.Bottom, point) <= 4.5)
				{
					if ((rotationAngle >= 337.5 && rotationAngle <= 360) || (rotationAngle >= 0 && rotationAngle <= 22.5) || (rotationAngle >= 157.5 && rotationAngle <= 202.5))
						Cursor.Current = Cursors.SizeNS;

					if ((rotationAngle >= 22.5 && rotationAngle <= 67.5) || (rotationAngle >= 202.5 && rotationAngle <= 247.5))
						Cursor.Current = Cursors.SizeNESW;

					if ((rotationAngle >= 67.5 && rotationAngle <= 112.5) || (rotationAngle >= 247.5 && rotationAngle <= 292.5))
						Cursor.Current = Cursors.SizeWE;

					if ((rotationAngle >= 112.5 && rotationAngle <= 157.5) || (rotationAngle >= 292.5 && rotationAngle <= 337.5))
						Cursor.Current = Cursors.SizeNWSE;
					return Localization.HitTestResult.Bottom;
				}
				else if (AnnotationBase.Distance(this.handleLayout.BottomLeft, point) <= 4.5)
				{
					if ((rotationAngle >= 337.5 && rotationAngle <= 360) || (rotationAngle >= 0 && rotationAngle <= 22.5) || (rotationAngle >= 157.5 && rotationAngle <= 202.5))
						if (this.flippedVertically == this.flippedHorizontally)
						{
							Cursor.Current = Cursors.SizeNESW;
						}
						else
						{
							Cursor.Current = Cursors.SizeNWSE;
						}

					if ((rotationAngle >= 22.5 && rotationAngle <= 67.5) || (rotationAngle >= 202.5 && rotationAngle <= 247.5))
						if (this.flippedVertically == this.flippedHorizontally)
						{
							Cursor.Current = Cursors.SizeWE;
						}
						else
						{
							Cursor.Current = Cursors.SizeNS;
						}

					if ((rotationAngle >= 67.5 && rotationAngle <= 112.5) || (rotationAngle >= 247.5 && rotationAngle <= 292.5))
						if (this.flippedVertically == this.flippedHorizontally)
						{
							Cursor.Current = Cursors.SizeNWSE;
						}
						else
						{
							Cursor.Current = Cursors.SizeNESW;
						}

					if ((rotationAngle >= 112.5 && rotationAngle <= 157.5) || (rotationAngle >= 292.5 && rotationAngle <= 337.5))
						if (this.flippedVertically == this.flippedHorizontally)
						{
							Cursor.Current = Cursors.SizeNS;
						}
						else
						{
							Cursor.Current = Cursors.SizeWE;
						}

					return Localization.HitTestResult.BottomLeft;
				}
				else if (AnnotationBase.Distance(this.handleLayout.Left, point) <= 4.5)
				{
					if ((rotationAngle >= 337.5 && rotationAngle <= 360) || (rotationAngle >= 0 && rotationAngle <= 22.5) || (rotationAngle >= 157.5 && rotationAngle <= 202.5))
						Cursor.Current = Cursors.SizeWE;

					if ((rotationAngle >= 22.5 && rotationAngle <= 67.5) || (rotationAngle >= 202.5 && rotationAngle <= 247.5))
						Cursor.Current = Cursors.SizeNWSE;

					if ((rotationAngle >= 67.5 && rotationAngle <= 112.5) || (rotationAngle >= 247.5 && rotationAngle <= 292.5))
						Cursor.Current = Cursors.SizeNS;

					if ((rotationAngle >= 112.5 && rotationAngle <= 157.5) || (rotationAngle >= 292.5 && rotationAngle <= 337.5))
						Cursor.Current = Cursors.SizeNESW;

					return Localization.HitTestResult.Left;
				}
			}
			GraphicsPath graphicsPath = this.GetOutlinePath();
			// The border pen widens the hit area to points on the outline. borderPen keeps the
			// color and width set in the constructor; the BorderColor and BorderWidth setters do
			// not update it.
			if (graphicsPath.IsVisible(point) || graphicsPath.IsOutlineVisible(point, this.borderPen))
			{
				Cursor.Current = Cursors.SizeAll;
				return Localization.HitTestResult.Body;
			}
			return Localization.HitTestResult.None;
		}

		internal virtual GraphicsPath GetOutlinePath()
		{
			GraphicsPath graphicsPath = new GraphicsPath();
			graphicsPath.AddPolygon(new PointF[]
			{
				this.handleLayout.TopLeft, 
				this.handleLayout.TopRight, 
				this.handleLayout.BottomRight, 
				this.handleLayout.BottomLeft
			});
			return graphicsPath;
		}

		internal static void DrawHandle(Graphics g, PointF center, Color color)
		{
			g.FillEllipse(new SolidBrush(color), center.X - 5f, center.Y - 5f, 9f, 9f);
			g.DrawEllipse(new Pen(Brushes.Black), center.X - 5f, center.Y - 5f, 9f, 9f);
		}

		internal static float Distance(PointF a, PointF b)
		{
			return (float)Math.Sqrt(Math.Pow(a.X - b.X, 2.0) + Math.Pow(a.Y - b.Y, 2.0));
		}

		/// <summary>
		/// The distance in inches between two local points, each direction on the image measured at
		/// its own resolution (_gridSize): 300 px down a 150x300 DPI page is one inch.
		/// </summary>
		internal float DistanceInInches(PointF a, PointF b)
		{
			PointF d = new PointF(b.X - a.X, b.Y - a.Y);
			AnnotationBase.RotatePoint(ref d, this.rotationAngle);
			return Distance(PointF.Empty, new PointF(d.X / _gridSize.Width, d.Y / _gridSize.Height));
		}

		/// <summary>
		/// Takes the grip opposite the dragged one as the fixed point. Hit results that are not
		/// grips leave anchorPoint unchanged.
		/// </summary>
		internal void SetReferencePoint(Localization.HitTestResult hit)
		{
			// Overwrites handleLayout with local, unscaled positions.
			UpdateHandlePoints(this.size);
			switch (hit)
			{
				case Localization.HitTestResult.Top:
					this.anchorPoint = this.handleLayout.Bottom;
					return;
				case Localization.HitTestResult.Bottom:
					this.anchorPoint = this.handleLayout.Top;
					return;
				case Localization.HitTestResult.Left:
					this.anchorPoint = this.handleLayout.Right;
					return;
				case Localization.HitTestResult.Right:
					this.anchorPoint = this.handleLayout.Left;
					return;
				case Localization.HitTestResult.TopLeft:
					this.anchorPoint = this.handleLayout.BottomRight;
					return;
				case Localization.HitTestResult.TopRight:
					this.anchorPoint = this.handleLayout.BottomLeft;
					return;
				case Localization.HitTestResult.BottomLeft:
					this.anchorPoint = this.handleLayout.TopRight;
					return;
				case Localization.HitTestResult.BottomRight:
					this.anchorPoint = this.handleLayout.TopLeft;
					return;
			}
		}

		/// <summary>
		/// Rotates point about the origin by angle degrees, clockwise on a y-down surface: (0,-10) rotated
		/// by 90 gives (10,0).
		/// </summary>
		internal static void RotatePoint(ref PointF point, float angle)
		{
			Matrix matrix = new Matrix();
			PointF[] points = new PointF[]
			{
				point
			};
			matrix.Rotate(angle);
			matrix.TransformPoints(points);
			point = points[0];
			matrix.Dispose();
		}

		internal virtual void AttachToControl(Control control)
		{
		}

		internal virtual void RaiseSelectedChanged(EventArgs e)
		{
			if(selectedChanged !=  null)
            {
                selectedChanged(this, e);
            }
		}

		/// <summary>
		/// HitTest also sets the cursor. Only a move needs the start point recorded; rotate and
		/// resize work from the absolute pointer position.
		/// </summary>
		internal virtual void HandleMouseDown(PointF point)
		{
			this.hitHandle = this.HitTest(point);
			this.SetEditMode(this.hitHandle);
			switch (this.editMode)
			{
				case AnnotationBase.EditMode.Move:
					this.lastPoint = point;
					break;
			}
		}

		/// <summary>
		/// Idle returns without raising GeometryChanged. Vertex and Custom change nothing here but
		/// still raise it.
		/// </summary>
		internal virtual void HandleMouseMove(PointF point)
		{
			switch (this.editMode)
			{
				case AnnotationBase.EditMode.Idle:
					return;
				case AnnotationBase.EditMode.Move:
					this.MoveBy(ref point);
					break;
				case AnnotationBase.EditMode.Rotate:
					this.RotateTo(ref point);
					break;
				case AnnotationBase.EditMode.Resize:
					this.DragHandle(ref point);
					break;
			}
			this.RaiseGeometryChanged(EventArgs.Empty);
		}

		internal void ResetEditMode()
		{
			this.editMode = AnnotationBase.EditMode.Idle;
		}

		internal virtual void TransformToLocal(ref PointF point, float scale)
		{
			PointF[] points = new PointF[]
			{
				point
			};
			this.ApplyInverseTransform(points, scale);
			point = points[0];
		}

		/// <summary>
		/// Exact inverse of ApplyForwardTransform: divide by scale, subtract Location, then rotate back
		/// by the angle.
		/// </summary>
		internal virtual void ApplyInverseTransform(PointF[] points, float scale)
		{
            this.transform.Reset();
            this.transform.Rotate(-this.rotationAngle);
            this.transform.Translate(-this.location.X, -this.location.Y);
            this.transform.Scale(1f / scale, 1f / scale);
            this.transform.TransformPoints(points);
		}

		internal virtual void TransformToWorld(ref PointF point, float scale)
		{
			PointF[] points = new PointF[]
			{
				point
			};
			this.ApplyForwardTransform(points, scale);
			point = points[0];
		}

		/// <summary>
		/// Maps local points to view coordinates. Each point is rotated about the origin, then
		/// offset by Location, then scaled by scale. The order is the reverse of the calls because
		/// System.Drawing's Matrix prepends by default. With scale = 2, Location (100,50) and rotation
		/// 0, local (10,0) becomes (220,100).
		/// </summary>
		internal virtual void ApplyForwardTransform(PointF[] points, float scale)
		{
            this.transform.Reset();
            this.transform.Scale(scale, scale);
            this.transform.Translate(this.Location.X, this.Location.Y);
            this.transform.Rotate(this.rotationAngle);
            this.transform.TransformPoints(points);
		}

		/// <summary>
		/// Input is a view point, divided by the scale to get image units. Location holds the start
		/// point until UpdateCreate turns it into the centre.
		/// </summary>
		internal virtual void BeginCreate(PointF point)
		{
			point.X /= this.viewScale;
			point.Y /= this.viewScale;
			this.location = point;
			this.startPoint = point;
			this.size = SizeF.Empty;
			this.isCreating = true;
			this.RaiseGeometryChanged(EventArgs.Empty);
		}

		internal virtual void UpdateCreate(PointF point)
		{
			// Valid only between BeginCreate and EndCreate.
			if (!this.isCreating)
			{
				throw new InvalidOperationException(Localization.StringTable.ReadText27());
			}
			point.X /= this.viewScale;
			point.Y /= this.viewScale;
			// Orders the two points so a drag in any direction gives a positive size. Start
			// (100,100) and pointer (60,140) give size 40x40 and Location (80,120). Flip flags are
			// not touched while creating.
			PointF topLeft = new PointF(Math.Min(this.startPoint.X, point.X), Math.Min(this.startPoint.Y, point.Y));
			PointF bottomRight = new PointF(Math.Max(this.startPoint.X, point.X), Math.Max(this.startPoint.Y, point.Y));
			this.size = new SizeF(Math.Abs(bottomRight.X - topLeft.X), Math.Abs(bottomRight.Y - topLeft.Y));
			this.location.X = (bottomRight.X + topLeft.X) / 2f;
			this.location.Y = (bottomRight.Y + topLeft.Y) / 2f;
			this.RaiseGeometryChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Applies the final point, then clears the flag; UpdateCreate called afterwards throws.
		/// </summary>
		internal virtual void EndCreate(PointF point)
		{
			this.UpdateCreate(point);
			this.isCreating = false;
		}

		internal virtual void RaiseGeometryChanged(EventArgs e)
		{
			if(geometryChanged != null)
            {
                geometryChanged(this, e);
            }
		}



		/// <summary>
		/// Draws the inner content of the
		/// <see cref="AnnotationBase"/> object.
		/// </summary>
		/// <param name="g">Pointer on the
		/// <see cref="System.Drawing.Graphics"/> object, that can be used for
		/// inner drawing.</param>
		/// <param name="contentBitmap">Pointer on the bitmap that can be used for
		/// inner drawing.</param>
		protected virtual void DrawContent(Graphics g, Bitmap contentBitmap)
		{
		}

		/// <summary>
		/// Starts <see cref="ZOrderChanged"/> event.
		/// </summary>
		/// <param name="e">Link to the
		/// <see cref="System.EventArgs"/> object, that contains data.</param>
		protected virtual void OnZOrderChanged(EventArgs e)
		{
			if(zOrderChanged != null)
            {
                zOrderChanged(this, e);
            }
		}



		/// <summary>
		/// Releases the unmanaged resources of the object.
		/// </summary>
		~AnnotationBase()
		{
			this.Dispose(false);
		}

		/// <summary>
		/// Releases all resources used by this
		/// <see cref="AnnotationBase"/> object.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases the unmanaged resources used by the
		/// <see cref="AnnotationBase"/> and optionally
		/// releases the managed resources.
		/// </summary>
		/// <param name="disposing">If disposing equals true, method has been called directly
		/// or indirectly by user's code. Managed and unmanaged resources can be disposed.
		/// If disposing equals false, method has been called by runtime from inside the finalizer
		/// and only unmanaged resources can be disposed.</param>
		/// <remarks>This method may be called multiple times by other
		/// objects. When overriding it, be careful not to
		/// reference objects that have been previously
		/// disposed of in an earlier call to <b>Dispose</b>.</remarks>
		protected virtual void Dispose(bool disposing)
		{
			// Runs once; later calls do nothing. The finalizer path only sets the flag. After
			// disposal the transform and pen are gone, so the transform, render and hit-test
			// methods must not be called.
			if (!this.isDisposed)
			{
				if (disposing)
				{
					this.transform.Dispose();
					this.borderPen.Dispose();
				}
				this.isDisposed = true;
			}
		}



        /// <summary>
        /// Compares the current instance with another instance of the same type.
        /// </summary>
        /// <param name="obj">An object to compare with myself.</param>
        /// <returns>Less than zero - this object less then <b>obj</b>;<br />
        /// greater than zero - this object is greater then <b>obj</b>;<br />
        /// zero - this object equlas <b>obj</b>.</returns>
        public int CompareTo(object obj)
        {
            // Orders by ZOrder only. A null or non-annotation obj returns -1, putting this first.
            // Equal z-orders compare as 0, and Array.Sort does not keep their relative order.
            AnnotationBase temp = obj as AnnotationBase;

            if (temp == null)
                return -1;

            if (temp == this)
                return 0;

            if (this.ZOrder == temp.ZOrder)
                return 0;

            if (this.ZOrder > temp.ZOrder)
                return 1;

            return -1;
        }



		/// <summary>
		/// Returns schema of the serializable class.
		/// </summary>
		/// <returns>Schema of the <see cref="AnnotationBase"/> object.</returns>
		/// <remarks>Not supported; always throws <see cref="System.InvalidOperationException"/>.</remarks>
        public XmlSchema GetSchema()
        {
			throw new InvalidOperationException(Localization.StringTable.SchemaNotSupportedText());
        }

        /// <summary>
		/// Deserializes the <see cref="AnnotationBase"/> object.
		/// </summary>
		/// <param name="reader">The <see cref="System.Xml.XmlReader"/> object from which the
		/// <see cref="AnnotationBase"/> object is deserialized.</param>
        public void ReadXml(XmlReader reader)
        {
			// The reader must be on the annotation's start element. The loop runs until the end
			// element with that same name.
			String element = reader.Name;

			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement)
				{
					if (reader.Name == element)
					{
						break;
					}
					continue;
				}
				else
				{
					// Child elements match by name at any depth, and each value is the next node,
					// text or CDATA. A value that fails to parse is ignored and the field keeps
					// its previous value.
					switch (reader.Name)
					{
						case  "CreationTime":
							if (reader.Read())
							{
								try
								{
									this.creationTime = DateTime.Parse(reader.Value, CultureInfo.InvariantCulture);
								}
								catch (System.Exception exception)
								{}
							}
							break;
		  				case  "ModifiedTime":
							if (reader.Read())
							{
								try
								{
									this.modifiedTime = DateTime.Parse(reader.Value, CultureInfo.InvariantCulture);
								}
								catch (System.Exception exception)
								{}
							}
							break;
		  				case  "Location":
							if (reader.Read())
							{
								try
								{
									// Expects "x,y" in the invariant culture. A value without a
									// comma fails on args[1] and is ignored.
									String[] args = reader.Value.Split(new char[]
                                    {
                                        ','
                                    });
									float x = Single.Parse(args[0], CultureInfo.InvariantCulture);
									float y = Single.Parse(args[1], CultureInfo.InvariantCulture);
									this.location = new PointF(x, y);
								}
								catch (System.Exception exception)
								{}
							}
							break;
		  				case  "Rotation":
							if (reader.Read())
							{
								try
								{
									this.rotationAngle = Single.Parse(reader.Value, CultureInfo.InvariantCulture);
								}
								catch (System.Exception exception)
								{}
							}
							break;
		  				case  "Size":
							if (reader.Read())
							{
								try
								{
									String[] args = reader.Value.Split(new char[]
                                    {
                                        ','
                                    });
									float width = Single.Parse(args[0], CultureInfo.InvariantCulture);
									float height = Single.Parse(args[1], CultureInfo.InvariantCulture);
									this.size = new SizeF(width, height);
								}
								catch (System.Exception exception)
								{}
							}
							break;
		  				case  "Visible":
							if (reader.Read())
							{
		                		try
								{
									this.visible = Boolean.Parse(reader.Value);
								}
								catch (System.Exception exception)
								{}
		            		}
							break;
                        case "ConstrainedProportionsY":
                            if (reader.Read())
                            {
                                try
                                {
                                    // ConstrainedProportionsY holds the horizontal flip and
                                    // ConstrainedProportionsX the vertical one, matching WriteXml.
                                    // Change both methods together.
                                    this.flippedHorizontally = Boolean.Parse(reader.Value);
                                }
                                catch (System.Exception exception)
                                {}
                            }
                            break;
                        case "ConstrainedProportionsX":
                            if (reader.Read())
                            {
                                try
                                {
                                    this.flippedVertically = Boolean.Parse(reader.Value);
                                }
                                catch (System.Exception exception)
                                {}
                            }
                            break;
		  				case  "Border":
							if (reader.Read())
							{
								try
								{
									this.hasBorder = Boolean.Parse(reader.Value);
								}
								catch (System.Exception exception)
								{}
							}
							break;
		  				case  "BorderWidth":
							if (reader.Read())
							{
								try
								{
									// Set directly, so values below 1 are kept as read.
									this.borderWidth = Single.Parse(reader.Value, CultureInfo.InvariantCulture);
								}
								catch (System.Exception exception)
								{}
							}
							break;
		  				case  "ZOrder":
							if (reader.Read())
							{
								try
								{
									// Set directly: a negative value is kept, ModifiedTime is not
									// stamped and ZOrderChanged is not raised.
									this.zOrder = Int32.Parse(reader.Value, CultureInfo.InvariantCulture);
								}
								catch (System.Exception exception)
								{}
							}
							break;
                        case "BorderColor":
                            if (reader.Read())
                            {
                                try
                                {
                                    this.borderColor = Color.FromArgb(Int32.Parse(reader.Value, CultureInfo.InvariantCulture));
                                }
                                catch (System.Exception exception)
                                {}
                            }
                            break;
                        case "BackColor":
                            if (reader.Read())
                            {
                                try
                                {
                                    this.backColor = Color.FromArgb(Int32.Parse(reader.Value, CultureInfo.InvariantCulture));
                                }
                                catch (System.Exception exception)
                                {}
                            }
                            break;
					}
				}
				// Called after every node that is not an end element, including text nodes
				// consumed above. Overrides must check reader.Name and NodeType themselves.
				this.ReadXmlContent(reader);
			}
        }

		/// <summary>
		/// Deserializes the current object from the XML string, that
		/// contains xml element.
		/// </summary>
		/// <param name="reader">The <see cref="System.Xml.XmlReader"/> object from which the object
		/// is deserialized.</param>
		/// <remarks>Method is called from
		/// <see cref="ReadXml(System.Xml.XmlReader)"/>
		/// method.</remarks>
		protected virtual void ReadXmlContent(XmlReader reader)
		{
		}

        /// <summary>
		/// Serializes the <see cref="AnnotationBase"/> object.
		/// </summary>
		/// <param name="writer">The <see cref="System.Xml.XmlWriter"/> object to which the
		/// <see cref="AnnotationBase"/> object is serialized.</param>
        public void WriteXml(XmlWriter writer)
        {
			// Writes its own wrapper element named after the runtime type, with assembly and
			// namespace attributes. ReadXml reads neither these nor the Type attributes.
			writer.WriteStartElement(this.GetType().Name);
			writer.WriteAttributeString("AnnotationDLLName", this.GetType().Assembly.GetName().Name);
			writer.WriteAttributeString("AnnotationDLLNameSpace", this.GetType().Namespace);

			writer.WriteStartElement("CreationTime");
			writer.WriteAttributeString("Type", typeof(string).ToString());
			// Round-trip "o" format, read back by DateTime.Parse with the invariant culture.
			writer.WriteCData(this.CreationTime.ToString("o", CultureInfo.InvariantCulture));
			writer.WriteEndElement();

			writer.WriteStartElement("ModifiedTime");
			writer.WriteAttributeString("Type", typeof(string).ToString());
			writer.WriteCData(this.ModifiedTime.ToString("o", CultureInfo.InvariantCulture));
			writer.WriteEndElement();

			writer.WriteStartElement("Location");
			writer.WriteAttributeString("Type", typeof(string).ToString());
			writer.WriteCData(Convert.ToString(this.Location.X, CultureInfo.InvariantCulture) + "," + Convert.ToString(this.Location.Y, CultureInfo.InvariantCulture));
			writer.WriteEndElement();

			writer.WriteStartElement("Rotation");
			writer.WriteAttributeString("Type", typeof(float).ToString());
			writer.WriteString(Convert.ToString(this.Rotation, CultureInfo.InvariantCulture));
			writer.WriteEndElement();

			writer.WriteStartElement("Size");
			writer.WriteAttributeString("Type", typeof(string).ToString());
			writer.WriteCData(Convert.ToString(this.Size.Width, CultureInfo.InvariantCulture) + "," + Convert.ToString(this.Size.Height, CultureInfo.InvariantCulture));
			writer.WriteEndElement();

			writer.WriteStartElement("Visible");
			writer.WriteAttributeString("Type", typeof(bool).ToString());
			writer.WriteString(Convert.ToString(this.Visible, CultureInfo.InvariantCulture));
			writer.WriteEndElement();

            writer.WriteStartElement("ConstrainedProportionsY");
            writer.WriteAttributeString("Type", typeof(bool).ToString());
            writer.WriteString(Convert.ToString(this.flippedHorizontally, CultureInfo.InvariantCulture));
            writer.WriteEndElement();

            writer.WriteStartElement("ConstrainedProportionsX");
            writer.WriteAttributeString("Type", typeof(bool).ToString());
            writer.WriteString(Convert.ToString(this.flippedVertically, CultureInfo.InvariantCulture));
            writer.WriteEndElement();

			writer.WriteStartElement("Border");
			writer.WriteAttributeString("Type", typeof(bool).ToString());
			writer.WriteString(Convert.ToString(this.Border, CultureInfo.InvariantCulture));
			writer.WriteEndElement();

			writer.WriteStartElement("BorderWidth");
			writer.WriteAttributeString("Type", typeof(float).ToString());
			writer.WriteString(Convert.ToString(this.BorderWidth, CultureInfo.InvariantCulture));
			writer.WriteEndElement();

			writer.WriteStartElement("ZOrder");
			writer.WriteAttributeString("Type", typeof(int).ToString());
			writer.WriteString(Convert.ToString(this.ZOrder, CultureInfo.InvariantCulture));
			writer.WriteEndElement();

            writer.WriteStartElement("BorderColor");
            writer.WriteAttributeString("Type", typeof(int).ToString());
            // Colors are stored as signed ARGB integers; Color.Black is -16777216. A color read
            // back with Color.FromArgb has the same ARGB value but does not compare == to the
            // named color.
            writer.WriteString(Convert.ToString(this.BorderColor.ToArgb(), CultureInfo.InvariantCulture));
            writer.WriteEndElement();

            writer.WriteStartElement("BackColor");
            writer.WriteAttributeString("Type", typeof(int).ToString());
            writer.WriteString(Convert.ToString(this.BackColor.ToArgb(), CultureInfo.InvariantCulture));
            writer.WriteEndElement();

			// Derived content follows all base properties, inside the same element.
			this.WriteXmlContent(writer);
			writer.WriteEndElement();
        }

        /// <summary>
		/// Serializes the current object to the XML string, that
		/// contains xml element.
		/// </summary>
		/// <param name="writer">The <see cref="System.Xml.XmlWriter"/> object to which the object
		/// is serialized.</param>
		/// <remarks>Method is called from the
		/// <see cref="WriteXml(System.Xml.XmlWriter)"/> method.</remarks>
		protected virtual void WriteXmlContent(XmlWriter writer)
		{
		}
	}
}
