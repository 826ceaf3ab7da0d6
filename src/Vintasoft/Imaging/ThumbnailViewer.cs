using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Vintasoft.Imaging
{
	/// <summary>
	/// Shows the images of a collection as thumbnails, row by row; linked to an
	/// <see cref="ImageViewer"/>, it shows the viewer's images and follows its focused image.
	/// </summary>
	public class ThumbnailViewer : ImageViewerBase
	{
		#region Fields

		/// <summary>
		/// Space between the thumbnails and around them, in pixels.
		/// </summary>
		private const int ThumbnailSpacing = 4;

		/// <summary>
		/// The collection this viewer was created with, shown again when it is unlinked.
		/// </summary>
		private readonly ImageCollection ownImages;

		private ImageViewer masterViewer;
		private Size thumbnailSize = new Size(100, 100);
		private ThumbnailAppearance thumbnailAppearance = new ThumbnailAppearance();
		private ThumbnailAppearance focusedThumbnailAppearance = new ThumbnailAppearance();
		private IndicesCollection selectedIndices = new IndicesCollection();

		#endregion



		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ThumbnailViewer"/> class.
		/// </summary>
		public ThumbnailViewer()
		{
			this.ownImages = this.images;
			this.AutoScroll = true;

			this.thumbnailAppearance.BackColor = Color.White;
			this.thumbnailAppearance.BorderColor = Color.Gray;
			this.thumbnailAppearance.BorderWidth = 1;
			this.thumbnailAppearance.BorderStyle = ButtonBorderStyle.Solid;

			this.focusedThumbnailAppearance.BackColor = Color.White;
			this.focusedThumbnailAppearance.BorderColor = Color.Blue;
			this.focusedThumbnailAppearance.BorderWidth = 2;
			this.focusedThumbnailAppearance.BorderStyle = ButtonBorderStyle.Solid;
		}

		#endregion



		#region Properties

		/// <summary>
		/// Gets or sets the <see cref="ImageViewer"/> whose images this viewer shows and whose
		/// focused image it follows; null shows this viewer's own images.
		/// </summary>
		[Category("Vintasoft")]
		[Description("The ImageViewer whose images are shown and whose focused image is followed.")]
		[DefaultValue(null)]
		public ImageViewer MasterViewer
		{
			get { return masterViewer; }
			set
			{
				if (masterViewer != null)
				{
					masterViewer.ThumbnailView = null;
				}
				masterViewer = value;
				this.images.CollectionChanged -= new CollectionChangeEventHandler(OnImagesCollectionChanged);
				this.images = value != null ? value.Images : this.ownImages;
				this.images.CollectionChanged += new CollectionChangeEventHandler(OnImagesCollectionChanged);
				if (value != null)
				{
					value.ThumbnailView = this;
					base.FocusedIndex = value.FocusedIndex;
				}
				this.selectedIndices.Clear();
				UpdateScrollSize();
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the size of a thumbnail in pixels.
		/// </summary>
		[Category("Vintasoft")]
		[Description("The size of a thumbnail in pixels.")]
		public Size ThumbnailSize
		{
			get { return thumbnailSize; }
			set
			{
				thumbnailSize = value;
				UpdateScrollSize();
				Invalidate();
			}
		}

		/// <summary>
		/// Gets the look of the thumbnails.
		/// </summary>
		[Category("Vintasoft")]
		[Description("The look of the thumbnails.")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public ThumbnailAppearance ThumbnailAppearance
		{
			get { return thumbnailAppearance; }
		}

		/// <summary>
		/// Gets the look of the focused thumbnail.
		/// </summary>
		[Category("Vintasoft")]
		[Description("The look of the focused thumbnail.")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public ThumbnailAppearance FocusedThumbnailAppearance
		{
			get { return focusedThumbnailAppearance; }
		}

		/// <summary>
		/// Gets the indices of the selected thumbnails.
		/// </summary>
		[Browsable(false)]
		public IndicesCollection SelectedIndices
		{
			get { return selectedIndices; }
		}

		/// <summary>
		/// Gets or sets the index of the focused thumbnail; a linked viewer focuses the same image.
		/// </summary>
		[Browsable(false)]
		public override int FocusedIndex
		{
			get { return base.FocusedIndex; }
			set
			{
				// The same flag as in ImageViewer.FocusedIndex keeps the two viewers from focusing
				// each other back and forth; the master's flag is cleared after it, also when it refuses the index.
				if (this.masterViewer != null)
				{
					if (!isFocusedByLinkedViewer)
					{
						this.masterViewer.isFocusedByLinkedViewer = true;
						try
						{
							this.masterViewer.FocusedIndex = value;
						}
						finally
						{
							this.masterViewer.isFocusedByLinkedViewer = false;
						}
					}
					else
					{
						isFocusedByLinkedViewer = false;
					}
				}
				base.FocusedIndex = value;
				Invalidate();
			}
		}

		#endregion



		#region Methods

		/// <summary>
		/// Gets the rectangle of a thumbnail in client coordinates.
		/// </summary>
		/// <param name="index">Index of the image.</param>
		internal Rectangle GetThumbnailRectangle(int index)
		{
			int columns = GetColumnCount();
			return new Rectangle(
				this.AutoScrollPosition.X + ThumbnailSpacing + (index % columns) * (thumbnailSize.Width + ThumbnailSpacing),
				this.AutoScrollPosition.Y + ThumbnailSpacing + (index / columns) * (thumbnailSize.Height + ThumbnailSpacing),
				thumbnailSize.Width, thumbnailSize.Height);
		}

		/// <summary>
		/// Gets the index of the thumbnail at a client point, or -1.
		/// </summary>
		/// <param name="point">The point in client coordinates.</param>
		internal int GetThumbnailIndexAt(Point point)
		{
			for (int i = 0; i < this.images.Count; i++)
			{
				if (GetThumbnailRectangle(i).Contains(point))
				{
					return i;
				}
			}
			return -1;
		}

		private int GetColumnCount()
		{
			return Math.Max(1, (this.ClientSize.Width - ThumbnailSpacing) / (thumbnailSize.Width + ThumbnailSpacing));
		}

		internal override void UpdateScrollSize()
		{
			int columns = GetColumnCount();
			int rows = (this.images.Count + columns - 1) / columns;
			this.AutoScrollMinSize = new Size(
				ThumbnailSpacing + Math.Min(columns, this.images.Count) * (thumbnailSize.Width + ThumbnailSpacing),
				ThumbnailSpacing + rows * (thumbnailSize.Height + ThumbnailSpacing));
		}

		internal override void OnImagesCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			base.OnImagesCollectionChanged(sender, e);
			this.selectedIndices.Clear();
			// Without a linked viewer to set it, the focus is kept on an existing image.
			if (this.masterViewer == null && this.FocusedIndex >= this.images.Count)
			{
				this.FocusedIndex = this.images.Count - 1;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			// The base constructor sizes the control before it creates the collection.
			if (this.images != null)
			{
				UpdateScrollSize();
			}
			base.OnResize(e);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			for (int i = 0; i < this.images.Count; i++)
			{
				Rectangle rect = GetThumbnailRectangle(i);
				if (!rect.IntersectsWith(e.ClipRectangle))
				{
					continue;
				}
				ThumbnailAppearance appearance = i == this.FocusedIndex ? focusedThumbnailAppearance : thumbnailAppearance;
				using (Brush brush = new SolidBrush(appearance.BackColor))
				{
					e.Graphics.FillRectangle(brush, rect);
				}

				// The image is fitted into the thumbnail inside its border, keeping its aspect ratio.
				Image image = this.images[i].GetImage();
				Rectangle inner = Rectangle.Inflate(rect, -appearance.BorderWidth - 1, -appearance.BorderWidth - 1);
				float scale = Math.Min((float)inner.Width / image.Width, (float)inner.Height / image.Height);
				int width = Math.Max(1, (int)(image.Width * scale));
				int height = Math.Max(1, (int)(image.Height * scale));
				e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
				e.Graphics.DrawImage(image, new Rectangle(inner.X + (inner.Width - width) / 2, inner.Y + (inner.Height - height) / 2, width, height));

				if (this.selectedIndices.Contains(i))
				{
					using (Brush brush = new SolidBrush(Color.FromArgb(50, 0, 200, 255)))
					{
						e.Graphics.FillRectangle(brush, rect);
					}
				}
				ControlPaint.DrawBorder(e.Graphics, rect, appearance.BorderColor, appearance.BorderWidth, appearance.BorderStyle,
					appearance.BorderColor, appearance.BorderWidth, appearance.BorderStyle,
					appearance.BorderColor, appearance.BorderWidth, appearance.BorderStyle,
					appearance.BorderColor, appearance.BorderWidth, appearance.BorderStyle);
			}
		}

		/// <summary>
		/// A click focuses and selects the thumbnail under the mouse; with Control held it is
		/// added to the selection or taken out of it.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (!this.Focused)
			{
				this.Focus();
			}
			int index = GetThumbnailIndexAt(e.Location);
			if (index < 0 || e.Button != MouseButtons.Left)
			{
				return;
			}
			if ((Control.ModifierKeys & Keys.Control) == 0)
			{
				this.selectedIndices.Clear();
			}
			if (this.selectedIndices.Contains(index))
			{
				this.selectedIndices.Remove(index);
			}
			else
			{
				this.selectedIndices.Add(index);
			}
			this.FocusedIndex = index;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.MasterViewer = null;
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
