using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using Vintasoft.Annotation;

namespace Vintasoft.Imaging
{
	/// <summary>
	/// Panel which is used to display an image.
	/// </summary>
	[LicenseProvider(typeof(VintasoftLicenseProvider))]
	public class ImageViewer : ImageViewerBase
	{
		#region Fields

		internal float HorizontalFitScale = 0f;
		internal float VerticalFitScale = 0f;

		internal int CurrentImageIndex = 0;

		internal Bitmap CurrentBitmap;
        internal Localization.BitmapBuffer CurrentBitmapBuffer;

		internal Bitmap HalfSizeBitmap;
        internal Localization.BitmapBuffer HalfSizeBuffer;

		internal Bitmap QuarterSizeBitmap;
        internal Localization.BitmapBuffer QuarterSizeBuffer;

		internal RectangleF ImageBounds = new RectangleF();

		/// <summary>
		/// Bitmaps of the loaded image; null when no image is loaded.
		/// </summary>
		private ImageBitmaps _bitmaps;

		/// <summary>
		/// ImageScale in percentage.
		/// </summary>
		private int _imageScale = 100;

        /// <summary>
        /// Mode of image displaying.
        /// </summary>
        private ImageSizeMode _sizeMode = ImageSizeMode.Normal;

		/// <summary>
		/// Thumbnail viewer of the viewer.
		/// </summary>
		/// <remarks>
		/// For internal use only.
		/// </remarks>
		internal ThumbnailViewer ThumbnailView = null;


		/// <summary>
		/// Specifies whether the selection rectangle is visible or not.
		/// </summary>
		private bool _selVisible = true;

		/// <summary>
		/// Specifies whether magnifier is enabled or not.
		/// </summary>
		private bool _magnifierView;

		/// <summary>
		/// Specifies whether magnifier will be enabled automatically or not.
		/// </summary>
		private bool _autoMagnify;

		/// <summary>
		/// Magnifier.
		/// </summary>
		private Magnifier _magnifier = new Magnifier();

		/// <summary>
		/// The key associated with the <see cref="Magnifier"/> showing action.
		/// </summary>
		private Keys _shortcutMagnifier = Keys.ShiftKey;

		#endregion



		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="Vintasoft.Imaging.ImageViewer"/> class.
		/// </summary>
		public ImageViewer()
		{
			// SizeMode is set through the property so the scroll size is recomputed during
			// construction, before any image is loaded.
			this.SizeMode = ImageSizeMode.Normal;
			this._imageScale = 100;
			this._magnifier = new Magnifier();
			this._shortcutMagnifier = Keys.ShiftKey;

			// The licence is checked last, once every field has its default, so a failure in the
			// check leaves no half-set state behind.
			CheckLicense();
		}
		#endregion



		#region Properties

		/// <summary>
		/// Gets a reference to a rectangle containing the image.
		/// </summary>
		protected RectangleF ImageRectangle
		{
			get { return ImageBounds; }
		}

		/// <summary>
		/// Specifies the image scale.
		/// </summary>
		[Description("Specifies the image scale.")]
		[DefaultValue(100)]
		[Category("Vintasoft")]
		public int ImageScale
		{
			get { return _imageScale; }
			set
			{
				// The old scroll range and position are read before the scale changes so the view
				// can keep the same relative spot. For example, a position of 200 in a range of
				// 400 that grows to 800 becomes a position of 400.
				float oldScrollRangeX = this.AutoScrollMinSize.Width - this.ClientRectangle.Width;
				float oldScrollRangeY = this.AutoScrollMinSize.Height - this.ClientRectangle.Height;
				float oldScrollX = -this.AutoScrollPosition.X;
				float oldScrollY = -this.AutoScrollPosition.Y;

				// The scale is kept between 10 and 1000 percent; values outside that range are
				// clamped, not rejected.
				this._imageScale = value;
				if (this._imageScale < 10)
				{
					this._imageScale = 10;
				}
				if (this._imageScale > 1000)
				{
					this._imageScale = 1000;
				}

				// The scroll size has to be recomputed before the new ranges are read below,
				// because they come from the updated AutoScrollMinSize.
				this.UpdateScrollSize();

				float newScrollRangeX = this.AutoScrollMinSize.Width - this.ClientRectangle.Width;
				float newScrollRangeY = this.AutoScrollMinSize.Height - this.ClientRectangle.Height;

				// When the image fits the client area, an old range is zero or negative, and the
				// ratio divides by it; the int cast then decides the position.
				this.AutoScrollPosition = new Point(
                    (int)(oldScrollX * (newScrollRangeX / oldScrollRangeX)), (int)(oldScrollY * (newScrollRangeY / oldScrollRangeY)));
				this.Invalidate();
			}
		}

		/// <summary>
		/// Specifies how an image is positioned within
		/// <see cref="Vintasoft.Imaging.ImageViewer"/>.
		/// </summary>
		[Description("Specifies how an image is positioned within ImageViewer.")]
		[DefaultValue(ImageSizeMode.Normal)]
		[Category("Vintasoft")]
		public ImageSizeMode SizeMode
		{
			get
			{
				return this._sizeMode;
			}
			set
			{
				// Changing the mode alters ImageBounds and the scroll extent, so both are rebuilt
				// before the repaint.
				this._sizeMode = value;

				this.UpdateScrollSize();

                this.Invalidate();
			}
		}

		/// <summary>
		/// Gets <see cref="Vintasoft.Imaging.ThumbnailViewer"/>
		/// associated with this <see cref="Vintasoft.Imaging.ImageViewer"/>.
		/// </summary>
		[Category("Vintasoft")]
		[Description("The ThumbnailViewer associated with this ImageViewer.")]
		public ThumbnailViewer ThumbnailViewer
		{
			get { return this.ThumbnailView; }
		}

		/// <summary>
		/// Gets or sets the focused image in the
		/// <see cref="Vintasoft.Imaging.ImageViewerBase.Images"/> of the viewer.
		/// </summary>
		/// <value>
		/// An index of the focused image in the
		/// <see cref="Vintasoft.Imaging.ImageViewerBase.Images"/> of viewer;
		/// or value <b>-1</b> when the viewer has no focused image.
		/// </value>
		[Browsable(false)]
		public override int FocusedIndex
		{
			get { return base.FocusedIndex; }
			set
			{
				// An index of -1 clears the focus. AutoScroll is switched off while the minimum
				// size is reset to the client size and then restored, so the scroll bars collapse
				// with no image shown.
				if (value == -1)
				{
					bool autoScroll = this.AutoScroll;
					this.AutoScroll = false;
					this.AutoScrollMinSize = this.ClientSize;
					this.AutoScroll = autoScroll;

					base.FocusedIndex = value;
					return;
				}

				// With an empty collection, any index other than -1 is ignored without error.
				if (this.images.Count == 0)
				{
					return;
				}

				if (value < 0 || value >= this.Images.Count)
				{
                    throw new ArgumentOutOfRangeException(Localization.ResourceStrings.ArgumentName(), Localization.ResourceStrings.ArgumentOutOfRangeMessage());
				}

				// load the image
				this.LoadImage(this.Images[value]);

                // The half and quarter copies have to be rebuilt for the newly loaded bitmap, or
                // PaintImage would draw the reduced copies of the previous image.
                this.BuildScaledBitmaps();

				// if needed, focus thumbnailviewer
				if (this.ThumbnailView != null)
				{
					// This flag stops endless mutual updates. This viewer sets it on the thumbnail
					// viewer before focusing it, and when the thumbnail viewer calls back with the
					// flag already set here, the flag is only cleared and no focus is sent back.
					if (!isFocusedByLinkedViewer)
					{
						this.ThumbnailView.isFocusedByLinkedViewer = true;
						this.ThumbnailView.FocusedIndex = value;
					}
					else
					{
						isFocusedByLinkedViewer = false;
					}
				}
					
				// focus this viewer
				base.FocusedIndex = value;
			}
		}

		/// <summary>
		/// Determines whether the selection rectangle is visible or hidden.
		/// </summary>
		[Description("Determines whether the selection rectangle is visible or hidden")]
		[DefaultValue(true)]
		[Category("Vintasoft")]
		public bool SelectionVisible
		{
			get { return _selVisible; }
			set { _selVisible = value; }
		}

		/// <summary>
		/// Indicates whether the <see cref="Magnifier"/> should be enabled automatically.
		/// </summary>
		[Category("Vintasoft")]
		[DefaultValue(false)]
		[Description("Indicates whether the Magnifier should be enabled automatically.")]
		public bool AutoMagnify
		{
			get { return _autoMagnify; }
			set { _autoMagnify = value; }
		}

		/// <summary>
		/// Displays a magnified region of the image when holding the Shift key down.
		/// </summary>
		[Category("Vintasoft")]
		[Description("Displays a magnified region of the image when holding the Shift key down.")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public Magnifier Magnifier
		{
			get { return _magnifier; }
			set { _magnifier = value; }
		}

		/// <summary>
		/// The key associated with the <see cref="Magnifier"/> showing action.
		/// </summary>
		[DefaultValue(Keys.ShiftKey)]
		[Category("Vintasoft")]
		[Description("The key associated with the Magnifier showing action.")]
		public Keys ShortcutMagnifier
		{
			get { return _shortcutMagnifier; }
			set { _shortcutMagnifier = value; }
		}
		#endregion

		#region Methods


		#region Events of the base class

		/// <summary>
		/// Raises the <see cref="Vintasoft.Imaging.ImageViewer.Resize"/> event.
		/// </summary>
		/// <param name="e">Instance of <see cref="System.EventArgs"/>
		/// containing the event data.</param>
		protected override void OnResize(EventArgs e)
		{
            this.UpdateScrollSize();
			base.OnResize(e);
		}

		/// <summary>
		/// Raises the <see cref="Control.Paint"/> event.
		/// </summary>
		/// <param name="e">A <see cref="PaintEventArgs"/> that contains
		/// the event data</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			// The paint order is image, then extra content, then selection, then magnifier, so
			// each layer is drawn over the one before it.
			base.OnPaint(e);

			this.PaintImage(e);
				
			PaintContent(e);
			if (_selVisible)
				PaintSelection(e);

            if (this._magnifierView || this._autoMagnify)
			{
				Point point = this.PointToClient(Cursor.Position);
				if (this.ImageBounds.Contains(point))
				{
					float scale = this.GetScale();
					float x = 0f;
					float y = 0f;

					// The cursor is turned from client pixels into image coordinates: the image
					// origin is subtracted, the result is divided by the scale, and then it is
					// converted from screen DPI to the bitmap's own resolution.
					x = (point.X - this.ImageBounds.X) / scale;
					y = (point.Y - this.ImageBounds.Y) / scale;

                    x = x / e.Graphics.DpiX * this.CurrentBitmap.HorizontalResolution;
                    y = y / e.Graphics.DpiY * this.CurrentBitmap.VerticalResolution;

					// The scale is converted into bitmap pixels per screen pixel for the
					// magnifier. For example, a 2x scale on a 300 dpi bitmap shown at 96 dpi
					// becomes 2 / 3.125, which is 0.64.
					scale = scale / 
                        (this.CurrentBitmap.HorizontalResolution / e.Graphics.DpiX);

                    this._magnifier.DrawMagnifiedArea(e.Graphics, point.X, point.Y, this.CurrentBitmap, 
                        this.CurrentBitmapBuffer, (int)x, (int)y, scale);
				}
			}
        }
		#endregion


        private void CheckLicense()
        {
            // At run time the licence context is locked while validating so that no other thread
            // can swap the context in the middle; the lock on the LicenseManager type keeps two
            // viewers from locking at once.
            if (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
            {
                lock (typeof(LicenseManager))
                {
                    object contextKey = new object();
                    try
                    {
                        LicenseManager.LockContext(contextKey);
                        ValidateLicense();
                    }
                    finally
                    {
                        // Unlocking happens in finally, so the context is released even when
                        // validation throws.
                        LicenseManager.UnlockContext(contextKey);
                    }
                }
            }
            else
            {
                ValidateLicense();
            }
        }
        private void ValidateLicense()
        {
            License license = null;
            // Only the validity call matters here; the returned licence object is disposed at
            // once, because nothing else in the viewer holds on to it.
            LicenseManager.IsValid(typeof(ImageViewer), this, out license);
            if (license != null)
            {
                license.Dispose();
                license = null;
            }
        }


		/// <summary>
		/// Makes the image the one the viewer draws: its bitmap becomes CurrentBitmap.
		/// </summary>
		private void LoadImage(VintasoftImage image)
		{
			this._bitmaps = new ImageBitmaps(image);
			this.CurrentImageIndex = 0;
			this.OnImageChanged(image, EventArgs.Empty);
		}

		/// <summary>
		/// The bitmaps of the loaded image, index 0 being the image itself. Each is a copy of the
		/// image's current content, so the viewer's bitmap outlives the image's own.
		/// </summary>
		private sealed class ImageBitmaps
		{
			private readonly VintasoftImage image;

			internal ImageBitmaps(VintasoftImage image)
			{
				this.image = image;
			}

			internal Image GetBitmap(int index)
			{
				// The copy keeps the image's resolution, which the size modes read. An unknown
				// resolution (0, as a decoder reports for a file without one) is taken as 96 DPI,
				// as AnnotationController does.
				Bitmap bitmap = new Bitmap(this.image.GetImage());
				bitmap.SetResolution(this.image.HorizontalResolution > 0 ? this.image.HorizontalResolution : 96,
					this.image.VerticalResolution > 0 ? this.image.VerticalResolution : 96);
				return bitmap;
			}
		}


		#region Events handlers

		/// <summary>
		/// Occures when the current image is loaded or an image of the collection is changed.
		/// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Instance of <see cref="System.EventArgs"/>
		/// containing the event data.</param>
        internal override void OnImageChanged(object sender, EventArgs e)
		{
            // The bitmap is fetched by CurrentImageIndex and a new buffer is built from it, so the
            // bitmap and its buffer always describe the same image.
            this.CurrentBitmap = (Bitmap)this._bitmaps.GetBitmap(this.CurrentImageIndex);
            this.CurrentBitmapBuffer = new Localization.BitmapBuffer(this.CurrentBitmap);

            this.BuildScaledBitmaps();

            base.OnImageChanged(sender, e);
		}

		/// <summary>
		/// Occures when the collection of images is changed.
		/// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Instance of <see cref="System.ComponentModel.CollectionChangeEventArgs"/>
		/// containing the event data.</param>
        internal override void OnImagesCollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            // perform base action
            base.OnImagesCollectionChanged(sender, e);

            // After a removal, a focus index past the end is moved to the new last item. When the
            // collection becomes empty, the bitmaps are dropped and the focus is cleared to -1.
            if (e.Action == CollectionChangeAction.Remove)
            {
                if (this.images.Count > 0)
                {
                    if (this.FocusedIndex > this.images.Count - 1)
                        this.FocusedIndex = this.Images.Count - 1;

                    this.LoadImage(this.Images[this.FocusedIndex]);
                }
                else
                {
                    this._bitmaps = null;
                    this.CurrentBitmap = null;
                    this.ImageBounds = RectangleF.Empty;
                    this.CurrentImageIndex = 0;

                    this.FocusedIndex = -1;
                }
            }

            // The first image added to an empty viewer gets focus automatically; otherwise the
            // focused image is reloaded, because its index may now point to a different item.
            if (e.Action == CollectionChangeAction.Add)
            {
                if (this.FocusedIndex == -1)
                {
                    this.FocusedIndex = 0;
                }
                else
                {
                    this.LoadImage(this.Images[this.FocusedIndex]);
                }
            }

            // Any change to the collection clears the selection, because it was held in the old
            // image's pixel coordinates.
            this.SelectionRect = new RectangleF();
        }
		#endregion

		/// <summary>
		/// Paints additional content over the image.
		/// </summary>
		/// <param name="e">A <see cref="PaintEventArgs"/> that contains
		/// the event data</param>
		protected virtual void PaintContent(PaintEventArgs e)
		{
		}

		/// <summary>
		/// Paints an image on the control's surface.
		/// </summary>
		/// <param name="e">Instance of <see cref="PaintEventArgs"/>
		/// class</param>
        internal void PaintImage(PaintEventArgs e)
		{
            // The bounds are recomputed on every paint so that scroll and size changes since the
            // last layout are taken into account.
            this.CalculateImageBounds();

			if (this.CurrentBitmap == null)
			{
				return;
			}

            Bitmap bitmap = this.CurrentBitmap;

            Localization.BitmapBuffer buffer = this.CurrentBitmapBuffer;

            float reduction = 1f;
			// A reduced copy is used when the displayed width or height is no larger than that
			// copy. The quarter-size check comes second, so it wins when both apply. For example,
			// a 4000 px wide image shown 800 px wide uses the 1000 px quarter copy, with a
			// reduction of 0.25.
			if (this.HalfSizeBitmap != null)
			{
				if (this.ImageBounds.Width <=
					this.HalfSizeBitmap.Width ||
                    this.ImageBounds.Height <=
					this.HalfSizeBitmap.Height)
				{
					bitmap = HalfSizeBitmap;

					buffer = HalfSizeBuffer;

					reduction = 0.5f;
				}
			}

			if (this.QuarterSizeBitmap != null)
			{
				if (this.ImageBounds.Width <=
					this.QuarterSizeBitmap.Width ||
                    this.ImageBounds.Height <=
					this.QuarterSizeBitmap.Height)
				{
					bitmap = QuarterSizeBitmap;

					buffer = QuarterSizeBuffer;

					reduction = 0.25f;
				}
			}

            float dpiX = e.Graphics.DpiX;
            float dpiY = e.Graphics.DpiY;

            // The source rectangle is worked out in the pixels of the chosen copy, which is why
            // the reduction is passed in.
            RectangleF sourceRect = this.GetSourceRectangle(dpiX, dpiY, reduction);
            this.DrawBitmapWithGdi(e.Graphics, bitmap, buffer, new Rectangle(
                (int)sourceRect.X, (int)sourceRect.Y,
                (int)sourceRect.Width, (int)sourceRect.Height));
		}

        private RectangleF GetSourceRectangle(float dpiX, float dpiY, float reduction)
		{
			// if no image then return
			if (this.CurrentBitmap == null)
				return new RectangleF(
					0, 0, 1, 1);

			// current image scale
            float scale = this.GetScale();
            // Dividing by the reduction gives screen pixels per pixel of the reduced copy. For
            // example, a scale of 0.2 on a half-size copy becomes 0.4.
            scale = scale / reduction;
			
			// current image region
            RectangleF region;
            // The visible client area, moved by the scroll offset, is mapped back into image
            // space: first it is divided by the scale, then it is converted from screen DPI to the
            // bitmap's resolution.
            region = new RectangleF(-this.AutoScrollPosition.X,
                -this.AutoScrollPosition.Y,
                this.ClientRectangle.Width,
                this.ClientRectangle.Height);
            region = new RectangleF(
                 region.X / scale,
                 region.Y / scale,
                 region.Width / scale,
                 region.Height / scale);
            //convert inches to pixels
            region = new RectangleF(
                region.X / dpiX *
                this.CurrentBitmap.HorizontalResolution,
                region.Y / dpiY *
                this.CurrentBitmap.VerticalResolution,
                region.Width / dpiX *
                this.CurrentBitmap.HorizontalResolution,
                region.Height / dpiY *
                this.CurrentBitmap.VerticalResolution);
            return region;
		}

		/// <summary>
		/// Paint the selection.
		/// </summary>
		/// <param name="e">
		/// A <see cref="System.Windows.Forms.PaintEventArgs">PaintEventArgs</see>
		/// that contains the event data.
		/// </param>
		protected override void PaintSelection(PaintEventArgs e)
		{
			// if selection is correct
			if (this.images.Count == 0 || this._bitmaps == null)
				return;

			// The selection is stored in image pixels. Here it is scaled, converted to screen DPI
			// and shifted by the image origin and the scroll offset to get client coordinates.
			float f = GetScale();
			RectangleF r = new RectangleF(this.SelectionRect.X * f, SelectionRect.Y * f, 
				this.SelectionRect.Width * f, this.SelectionRect.Height * f);

			// A negative image origin is not added, because in that case the scroll offset already
			// accounts for the shift.
			float left = r.X / this.CurrentBitmap.HorizontalResolution * e.Graphics.DpiX +
                (ImageBounds.X > 0 ? this.ImageBounds.X : 0);
			RectangleF shiftedR = new RectangleF(left + this.AutoScrollPosition.X,
				r.Y / this.CurrentBitmap.VerticalResolution * e.Graphics.DpiY +
                (ImageBounds.Y > 0 ? this.ImageBounds.Y : 0) + this.AutoScrollPosition.Y,
				r.Width / this.CurrentBitmap.HorizontalResolution * e.Graphics.DpiX,
				r.Height / this.CurrentBitmap.VerticalResolution * e.Graphics.DpiY);

			e.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(50, 0, 200, 255)), shiftedR);
			e.Graphics.DrawRectangle(new Pen(Color.FromArgb(100, 0, 200, 255)), shiftedR.X, shiftedR.Y, shiftedR.Width, shiftedR.Height);
		}

		/// <summary>
		/// Raises the <see cref="Control.MouseLeave"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event
		/// data.</param>
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);

			// Leaving the control ends the Shift-style magnifier. The cursor is shown again here
			// because it was hidden when the magnifier started.
			if (this._magnifierView)
			{
				this._magnifierView = false;
				Cursor.Show();
				this.Invalidate();
			}	
		}

		/// <summary>
		/// Raises the <see cref="Control.KeyDown"/> event.
		/// </summary>
		/// <param name="e">A <see cref="KeyEventArgs"/> that contains
		/// the event data.</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			// if action key down
			if (e.KeyCode == this._shortcutMagnifier)
			{
				// if the magnifier show is disabled and magnifier should be shown
				if (!this._magnifierView &&
					this.ClientRectangle.Contains(this.PointToClient(Cursor.Position)))
				{
					this._magnifierView = true;
					Cursor.Hide();
					this.Invalidate();
				}
			}
			// if another key is pressed
			else
			{
				// if the magnifier show is enabled
				if (this._magnifierView)
				{
					this._magnifierView = false;
					Cursor.Show();
					this.Invalidate();
				}
			}
		}

		/// <summary>
		/// Raises the <see cref="Vintasoft.Imaging.ImageViewer.MouseWheel"/> event.
		/// </summary>
		/// <param name="e">An <see cref="System.Windows.Forms.MouseEventArgs"/> that contains
		/// the event data.</param>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			this.Invalidate();

			base.OnMouseWheel(e);
		}

		/// <summary>
		/// Raises the <see cref="Vintasoft.Imaging.ImageViewer.KeyUp"/> event.
		/// </summary>
		/// <param name="e">An <see cref="System.Windows.Forms.KeyEventArgs"/> that contains
		/// the event data.</param>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);

			// Releasing the shortcut always ends the magnifier and shows the cursor again.
			if (e.KeyCode == _shortcutMagnifier)
			{
				_magnifierView = false;
				Cursor.Show();
				this.Invalidate();
			}
		}

		/// <summary>
		/// Raises the <see cref="Vintasoft.Imaging.ImageViewer.MouseMove"/> event.
		/// </summary>
		/// <param name="e">An <see cref="System.Windows.Forms.MouseEventArgs"/> that contains
		/// the event data.</param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			// if the selection is in progress
			if (isSelecting)
			{
				// Drag points are stored in scrolled content coordinates, so the selection stays
				// fixed to the image while the view scrolls.
				currentPoint = new Point(e.Location.X - this.AutoScrollPosition.X, e.Location.Y - this.AutoScrollPosition.Y);
				AutoScrollAtEdges(e.Location);

				this.UpdateSelectionRect();

				this.Invalidate();
			}

			// The magnifier follows the cursor, so every mouse move needs a repaint.
			if (this._magnifierView || this._autoMagnify)
			{
				this.Invalidate();
			}
		}

		/// <summary>
		/// Raises the <see cref="Vintasoft.Imaging.ImageViewer.MouseDown"/> event.
		/// </summary>
		/// <param name="e">An <see cref="System.Windows.Forms.MouseEventArgs"/> that contains
		/// the event data.</param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			if (!this.Focused)
				this.Focus();

			if (e.Button == MouseButtons.Left)
			{
				isSelecting = true;
				// A left press starts a selection at the content point under the cursor.
				anchorPoint = new Point(e.Location.X - this.AutoScrollPosition.X, e.Location.Y - this.AutoScrollPosition.Y);
			}
		}

		/// <summary>
		/// Raises the <see cref="Vintasoft.Imaging.ImageViewer.MouseUp"/> event.
		/// </summary>
		/// <param name="e">An <see cref="System.Windows.Forms.MouseEventArgs"/> that contains
		/// the event data.</param>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			if (isSelecting && e.Button == MouseButtons.Left)
			{
				isSelecting = false;
				currentPoint = new Point(e.Location.X - this.AutoScrollPosition.X, e.Location.Y - this.AutoScrollPosition.Y);

				this.UpdateSelectionRect();
				this.Invalidate();
			}
		}

		/// <summary>
		/// Calculate the scale.
		/// </summary>
		private void CalculateImageBounds()
		{
			// Nothing is computed without images or bitmaps, so the previous ImageBounds stays in
			// place.
			if (this.images == null || this.images.Count == 0 || this._bitmaps == null)
				return;

			float width = 0;
			float height = 0;

			float width2 = 0;
			float height2 = 0;


			Graphics g = Graphics.FromHwnd(this.Handle);

			// real image size
			width2 = this.CurrentBitmap.Width / this.CurrentBitmap.HorizontalResolution;
			height2 = this.CurrentBitmap.Height / this.CurrentBitmap.VerticalResolution;

			width2 = width2 * g.DpiX;
			height2 = height2 * g.DpiY;

			g.Dispose();

			SizeF imageSize = new SizeF(width, height);
			imageSize = new SizeF(width2, height2);

			// image position starts at the origin
			width2 = 0;
			height2 = 0;

			// reset the fit scales
			this.HorizontalFitScale = 0;
			this.VerticalFitScale = 0;

			switch (this._sizeMode)
			{
				case ImageSizeMode.FitToWidth:
					width = this.ClientRectangle.Width;
					this.HorizontalFitScale = width / imageSize.Width;

                    height = imageSize.Height * this.HorizontalFitScale;

					// When the fitted height overflows and no vertical scroll bar is shown yet,
					// the bar's width is taken off in advance, so the bar that then appears does
					// not cause a horizontal scroll.
					if (height >= this.ClientRectangle.Height && !this.VScroll)
					{
						// vertical scrollbar needed
						// correct image width
						width -= SystemInformation.VerticalScrollBarWidth;
						this.HorizontalFitScale = width / imageSize.Width;
						height = imageSize.Height * this.HorizontalFitScale;
					}

					// top
					height2 = this.AutoScrollPosition.Y;
					// The image is centred vertically, but never placed above the scrolled top
					// edge.
					height2 += (this.ClientRectangle.Height / 2 - height / 2);
					if (height2 < this.AutoScrollPosition.Y)
					{
						height2 = this.AutoScrollPosition.Y;
					}
					break;

				case ImageSizeMode.FitToHeight:
					height = this.ClientRectangle.Height;
					this.VerticalFitScale = height / imageSize.Height;
					width = imageSize.Width * this.VerticalFitScale;
					if (width >= this.ClientRectangle.Width && !this.HScroll)
					{
						// horizontal scrollbar needed
						// correct image height
						height -= SystemInformation.HorizontalScrollBarHeight;
						this.VerticalFitScale = height / imageSize.Height;
						width = imageSize.Width * this.VerticalFitScale;
					}
					// left
					width2 = this.AutoScrollPosition.X;
					width2 += (this.ClientRectangle.Width / 2 - width / 2);
					if (width2 < this.AutoScrollPosition.X)
					{
						width2 = this.AutoScrollPosition.X;
					}
					break;

				case ImageSizeMode.BestFit:
					width = this.ClientRectangle.Width;
					height = this.ClientRectangle.Height;
					this.HorizontalFitScale = width / imageSize.Width;
					this.VerticalFitScale = height / imageSize.Height;

					// BestFit uses the smaller of the two fit scales on the limiting axis; the
					// other axis is reduced to keep the aspect ratio, and the image is centred.
					if (this.HorizontalFitScale < this.VerticalFitScale)
					{
						height = imageSize.Height * this.HorizontalFitScale;
					}

					if (this.HorizontalFitScale > this.VerticalFitScale)
					{
						width = imageSize.Width * this.VerticalFitScale;
					}

					// left
					width2 = this.ClientRectangle.Width / 2 - width / 2;
					if (width2 < 0)
					{
						width2 = 0;
					}

					// top
					height2 = this.ClientRectangle.Height / 2 - height / 2;
					if (height2 < 0)
					{
						height2 = 0;
					}
					break;

				case ImageSizeMode.Scale:
					// In Scale mode the natural size is multiplied by the percentage. For example,
					// 960 px at 150 percent gives 1440 px.
					width = imageSize.Width * (ImageScale / 100f);
					height = imageSize.Height * (ImageScale/ 100f);

                    width2 = this.AutoScrollPosition.X +
                        this.ClientRectangle.Width / 2 - width / 2;
                    if (width2 < this.AutoScrollPosition.X)
                    {
                        width2 = this.AutoScrollPosition.X;
                    }
                    height2 = this.AutoScrollPosition.Y +
                        this.ClientRectangle.Height / 2 - height / 2;
                    if (height2 < this.AutoScrollPosition.Y)
                    {
                        height2 = this.AutoScrollPosition.Y;
                    }
					break;

				case ImageSizeMode.Normal:
					width = imageSize.Width;
					height = imageSize.Height;
                    width2 = this.AutoScrollPosition.X +
                        this.ClientRectangle.Width / 2 - imageSize.Width / 2;
                    if (width2 < this.AutoScrollPosition.X)
                    {
                        width2 = this.AutoScrollPosition.X;
                    }
                    height2 = this.AutoScrollPosition.Y +
                        this.ClientRectangle.Height / 2 - imageSize.Height / 2;
                    if (height2 < this.AutoScrollPosition.Y)
                    {
                        height2 = this.AutoScrollPosition.Y;
                    }
					break;


				case ImageSizeMode.PixelToPixel:
					// PixelToPixel ignores DPI, so one bitmap pixel takes one screen pixel.
					width = this.CurrentBitmap.Width;
					height = this.CurrentBitmap.Height;
                    width2 = this.AutoScrollPosition.X +
                        this.ClientRectangle.Width / 2 - width / 2;
                    if (width2 < this.AutoScrollPosition.X)
                    {
                        width2 = this.AutoScrollPosition.X;
                    }
                    height2 = this.AutoScrollPosition.Y +
                        this.ClientRectangle.Height / 2 - height / 2;
                    if (height2 < this.AutoScrollPosition.Y)
                    {
                        height2 = this.AutoScrollPosition.Y;
                    }
					break;

				default:
					break;
			}

			// The X and Y values here are the top-left position, already including the scroll
			// offset, and the width and height are the displayed size.
			this.ImageBounds = new RectangleF(width2, height2, width, height);
		}

        internal override void UpdateScrollSize()
		{
			// The bounds must be current before they are copied into AutoScrollMinSize. The fit
			// modes keep the fitted axis at the client size, so only the other axis scrolls.
			this.CalculateImageBounds();
			switch (this._sizeMode)
			{
				case ImageSizeMode.FitToWidth:
					this.AutoScrollMinSize = new Size(this.ClientRectangle.Width,
						(int)(this.ImageBounds.Height));
					break;
				case ImageSizeMode.FitToHeight:
					this.AutoScrollMinSize = new Size((int)(this.ImageBounds.Width),
						this.ClientRectangle.Height);
					break;
				case ImageSizeMode.BestFit:
					this.AutoScrollMinSize = new Size((int)(this.ImageBounds.Width),
						(int)(this.ImageBounds.Height));
					break;

				case ImageSizeMode.Scale:
					this.AutoScrollMinSize = new Size((int)(this.ImageBounds.Width),
						(int)(this.ImageBounds.Height));
					break;

				case ImageSizeMode.Normal:
					this.AutoScrollMinSize = new Size((int)(this.ImageBounds.Width),
						(int)(this.ImageBounds.Height));
					break;

				case ImageSizeMode.PixelToPixel:
					this.AutoScrollMinSize = new Size((int)(this.ImageBounds.Width),
						(int)(this.ImageBounds.Height));
					break;
			}

		}

        internal void BuildScaledBitmaps()
        {
            // The old copies are disposed first, so images that are too small to need copies end
            // up with none.
            if (this.HalfSizeBitmap != null)
            {
                (this.HalfSizeBitmap).Dispose();
                this.HalfSizeBitmap = null;
            }

            if (this.QuarterSizeBitmap != null)
            {
                (this.QuarterSizeBitmap).Dispose();
                this.QuarterSizeBitmap = null;
            }

            // A half-size copy is made only above 2000 by 1500 px. A quarter copy is made from the
            // half copy only when the half copy is still above 1700 by 1100 px. For example, 6000
            // by 4000 gives copies of 3000 by 2000 and 1500 by 1000.
            if (this.CurrentBitmap.Width > 2000 || this.CurrentBitmap.Height > 1500)
            {
                this.HalfSizeBitmap = new Bitmap(this.CurrentBitmap.Width / 2, this.CurrentBitmap.Height / 2);
                using (Graphics g = Graphics.FromImage(this.HalfSizeBitmap))
                {
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.DrawImage(this.CurrentBitmap, new Rectangle(0, 0, this.HalfSizeBitmap.Width, this.HalfSizeBitmap.Height),
                        new Rectangle(0, 0, this.CurrentBitmap.Width, this.CurrentBitmap.Height), GraphicsUnit.Pixel);
                    this.HalfSizeBuffer = new Localization.BitmapBuffer(this.HalfSizeBitmap);
                }

                if (this.HalfSizeBitmap.Width > 1700 || this.HalfSizeBitmap.Height > 1100)
                {
                    this.QuarterSizeBitmap = new Bitmap(this.HalfSizeBitmap.Width / 2, this.HalfSizeBitmap.Height / 2);
                    using (Graphics g = Graphics.FromImage(this.QuarterSizeBitmap))
                    {
                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        g.DrawImage(this.HalfSizeBitmap, new Rectangle(0, 0, this.QuarterSizeBitmap.Width, this.QuarterSizeBitmap.Height),
                            new Rectangle(0, 0, this.HalfSizeBitmap.Width, this.HalfSizeBitmap.Height), GraphicsUnit.Pixel);
                        this.QuarterSizeBuffer = new Localization.BitmapBuffer(this.QuarterSizeBitmap);
                    }
                }
            }
        }

        internal void DrawBitmapWithGdi(Graphics graphics, Bitmap bitmap, Localization.BitmapBuffer buffer, Rectangle sourceRect)
        {
            // The HDC is taken before the bits are locked and released last, so the locked pixels
            // stay valid for the whole native draw.
            IntPtr hdc = graphics.GetHdc();

            BitmapData bitmaData = bitmap.LockBits(
                new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                ImageLockMode.ReadWrite, bitmap.PixelFormat);

            if (bitmaData.Stride < 0 && buffer.Height < 0)
            {
                buffer.Height = -buffer.Height;
            }

            // The buffer struct is copied to unmanaged memory for StretchDIBits and freed after
            // the blit.
            IntPtr lpbi = Marshal.AllocHGlobal(Marshal.SizeOf(buffer));
            Marshal.StructureToPtr(buffer, lpbi, true);

            Localization.GdiNative.SetStretchBltMode(hdc, Localization.GdiNative.StretchMode.HALFTONE);

            float px = 0;
            float my = 0;
            // An image smaller than the client area is offset so that it is centred; a larger
            // image starts at the origin.
            if (this.ImageBounds.Width < this.ClientRectangle.Width)
            {
                px = (this.ClientRectangle.Width / 2 - this.ImageBounds.Width / 2);
            }

            if (this.ImageBounds.Height < this.ClientRectangle.Height)
            {
                my = (this.ClientRectangle.Height / 2 - this.ImageBounds.Height / 2);
            }

            // A positive stride means the rows are stored top-down. The source is given from the
            // bottom with a negative height, so the rows come out the right way up.
            if (bitmaData.Stride > 0)
            {
                Localization.GdiNative.StretchDIBits(hdc,
                      (int)px, (int)my,
                      this.ClientRectangle.Width, this.ClientRectangle.Height,
                      sourceRect.X, sourceRect.Height + sourceRect.Y + 1, sourceRect.Width, -sourceRect.Height, bitmaData.Scan0, lpbi, 0, 
                      Localization.GdiNative.RasterOperation.SRCCOPY);
            }
            else
            {
                // With a negative stride, the pointer passed is moved to the last row in memory,
                // and the sign of the buffer height is flipped back after the draw.
                int result = Localization.GdiNative.StretchDIBits(hdc,
                      (int)px, -(int)my,
                      this.ClientRectangle.Width, this.ClientRectangle.Height,
                      sourceRect.X, bitmaData.Height <= sourceRect.Height ? 0 : 
                      bitmaData.Height - sourceRect.Height - sourceRect.Y, sourceRect.Width, sourceRect.Height,
                      new IntPtr(bitmaData.Scan0.ToInt64() +
                      (long)bitmaData.Stride * (bitmaData.Height - 1)), lpbi, 0, 
                      Localization.GdiNative.RasterOperation.SRCCOPY);
                if (result == 0)
                    Marshal.GetLastWin32Error();
                if (buffer.Height > 0)
                {
                    buffer.Height = -buffer.Height;
                }
            }

            Marshal.FreeHGlobal(lpbi);

            bitmap.UnlockBits(bitmaData);

            graphics.ReleaseHdc(hdc);
        }


		/// <summary>
		/// Update the coordinates of selection rectangle.
		/// </summary>
        internal override void UpdateSelectionRect()
		{
			Graphics g = Graphics.FromHwndInternal(Handle);

			// Points are made relative to the image origin and clamped to the image so the
			// selection can never extend past it.
			PointF p1 = new PointF(anchorPoint.X - (ImageBounds.X > 0 ? this.ImageBounds.X : 0),
                anchorPoint.Y - (ImageBounds.Y > 0 ? this.ImageBounds.Y : 0));
			PointF p2 = new PointF(currentPoint.X - (ImageBounds.X > 0 ? this.ImageBounds.X : 0),
                currentPoint.Y - (ImageBounds.Y > 0 ? this.ImageBounds.Y : 0));

			// make them locked
			if (p1.X < 0)
				p1.X = 0;
			if (p1.X > this.ImageBounds.Width)
				p1.X = this.ImageBounds.Width;

			if (p1.Y < 0)
				p1.Y = 0;
			if (p1.Y > this.ImageBounds.Height)
				p1.Y = this.ImageBounds.Height;

			if (p2.X < 0)
				p2.X = 0;
			if (p2.X > this.ImageBounds.Width)
				p2.X = this.ImageBounds.Width;

			if (p2.Y < 0)
				p2.Y = 0;
			if (p2.Y > this.ImageBounds.Height)
				p2.Y = this.ImageBounds.Height;


			// convert inches to pixels
			p1 = new PointF(p1.X / g.DpiX * 
                (this.CurrentBitmap != null ? this.CurrentBitmap.HorizontalResolution : g.DpiX),
                p1.Y / g.DpiY * (this.CurrentBitmap != null ? this.CurrentBitmap.VerticalResolution : g.DpiY));
			p2 = new PointF(p2.X / g.DpiX * 
                (this.CurrentBitmap != null ? this.CurrentBitmap.HorizontalResolution : g.DpiX),
                p2.Y / g.DpiY * (this.CurrentBitmap != null ? this.CurrentBitmap.VerticalResolution : g.DpiY));

			float f = GetScale();
			p1 = new PointF(p1.X/f, p1.Y/f);
			p2 = new PointF(p2.X/f, p2.Y/f);

            // Rounding away from zero puts the selection edges on whole image pixels. For example,
            // 10.5 becomes 11.
            p1 = new PointF((float)Math.Round(p1.X, 0, MidpointRounding.AwayFromZero),
                            (float)Math.Round(p1.Y, 0, MidpointRounding.AwayFromZero));
            p2 = new PointF((float)Math.Round(p2.X, 0, MidpointRounding.AwayFromZero),
                            (float)Math.Round(p2.Y, 0, MidpointRounding.AwayFromZero));

			// calculate topleft and bottomright points
			float left = 0, top = 0, right = 0, bottom = 0;
			// The corners are sorted, so dragging in any direction gives a positive width and
			// height.
			if (p1.X<p2.X)
			{
				left = p1.X;
				right = p2.X;
			}
			else
			{
				left = p2.X;
				right = p1.X;
			}
			
			if (p1.Y<p2.Y)
			{
				top = p1.Y;
				bottom = p2.Y;
			}
			else
			{
				top = p2.Y;
				bottom = p1.Y;
			}
			this.SelectionRect = new RectangleF(left, top, right-left,
				bottom-top);

			g.Dispose();
		}

		/// <summary>
		/// Calculate the scale of the image.
		/// </summary>
		/// <returns>Normal scale of the image.</returns>
		protected float GetScale()
		{
			// The fit scales apply only in the fit modes. In the fit modes, one fit scale is left
			// at zero, so the other one is used instead of the minimum.
			float width = this.HorizontalFitScale;
			float height = VerticalFitScale;

			// if scale mode and scale to custom scale
			if (this.SizeMode == ImageSizeMode.Scale)
			{
				width = ImageScale / 100f;
				height = ImageScale / 100f;
			}

			// if scale mode and scale is normal
			if (this.SizeMode == ImageSizeMode.Normal)
			{
				width = 1f;
				height = 1f;
			}

			// if pixel to pixel mode
			if (this.SizeMode == ImageSizeMode.PixelToPixel)
			{
				using (Graphics g = Graphics.FromHwnd(this.Handle))
				{
					// PixelToPixel uses the ratio of bitmap DPI to screen DPI. For example, 300 /
					// 96 gives 3.125.
					width = this.CurrentBitmap.HorizontalResolution / g.DpiX;
					height = this.CurrentBitmap.VerticalResolution / g.DpiY;
				}
			}

			// if it is 0 - then can't get min
			float scale = 1;

			if (width == 0 || height == 0)
			{
				if (width == 0)
					scale = height;
				else
					scale = width;
			}
			else
			{
				scale = Math.Min(width, height);
			}

			return scale;
		}

		#region WinAPI

		private const int WM_HSCROLL = 0x0114;
		private const int WM_VSCROLL = 0x0115;

		/// <summary>
		/// Processes Windows messages.
		/// </summary>
		/// <param name="m">The Windows <see cref="Message"/> to process.</param>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		protected override void WndProc(ref Message m)
		{
			// handle windows messages
			switch (m.Msg)
			{
				// Scrolling moves the drawn region, so the whole control is repainted instead of
				// relying on the scrolled pixels.
				case WM_HSCROLL:
					Invalidate();
					base.WndProc(ref m);
					break;
				case WM_VSCROLL:
					Invalidate();
					base.WndProc(ref m);
					break;
				default:
					base.WndProc(ref m);
					break;
			}
		}
			#endregion

		#endregion
    }
}
