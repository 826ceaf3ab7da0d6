/*
 * Provides the shared base for Windows Forms image viewers. It is an owner-painted, scrollable
 * control that holds an ImageCollection, tracks a focused index and a selection rectangle, and
 * maps four configurable shortcut keys to clipboard and delete actions. Every change to the
 * collection, or to the content of an added image, runs UpdateScrollSize and then Invalidate, so
 * derived viewers lay out and repaint from those hooks. OnKeyDown raises the matching shortcut
 * event when it has subscribers and otherwise falls back to the overridable DoCopy, DoCut,
 * DoDelete or DoInsert. Painting fills the background itself according to BackgroundImageLayout,
 * then lets Paint handlers draw on top.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.ComponentModel;
using Localization;

namespace Vintasoft.Imaging
{
	/// <summary>
	/// Provides the common base for the image viewer controls.
	/// This is an abstract class.
	/// </summary>
	[Designer("System.Windows.Forms.Design.LabelDesigner, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"),
	Docking(DockingBehavior.Ask)]
	public abstract class ImageViewerBase : ScrollableControl
	{
		#region Constructor

		protected ImageViewerBase()
		{
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.ContainerControl, false);
			#region Platform optimization
			// With Opaque set the framework skips its own background pass, so OnPaint must fill
			// the client area itself through PaintBackground.
			SetStyle(ControlStyles.Opaque, true);
			#endregion
			this.Size = new Size(100, 50);
			// The collection is created and subscribed here, before any image can be added, so
			// every Add passes through OnImagesCollectionChanged.
			images = new ImageCollection();
			images.CollectionChanged += new CollectionChangeEventHandler(OnImagesCollectionChanged);
			// -1 means no focused image; the field is set directly so no FocusedIndexChanged is
			// raised during construction.
			mFocusedIndex = -1;

			// These values match the DefaultValue attributes on the shortcut properties.
			ShortcutDelete = Shortcut.Del;
			ShortcutInsert = Shortcut.CtrlV;
			ShortcutCopy = Shortcut.CtrlC;
			ShortcutCut = Shortcut.CtrlX;
		}

		#endregion



		#region Viewer state

		/// <summary>
		/// Interaction state shared with derived viewers; nothing in this class assigns these
		/// fields.
		/// </summary>
		internal bool isSelecting;
		internal ViewerState viewerState;
		internal bool isUpdating;
		internal Point anchorPoint;
		internal Point currentPoint;
		/// <summary>
		/// Set on a linked viewer before it is focused from this one, so it does not focus back.
		/// </summary>
		internal bool isFocusedByLinkedViewer;

		#endregion



		#region mFocusedIndex
		private int mFocusedIndex;

		/// <summary>
		/// Gets or sets the index of the image which is focused in the control.
		/// </summary>
		/// <value>The index.</value>
		[Browsable(false)]
		public virtual int FocusedIndex
		{
			get
			{
				return mFocusedIndex;
			}
			set
			{
				// The value is stored without a range check or comparison with the old value, so
				// each assignment raises FocusedIndexChanged with the new index in
				// ThumbnailAddedEventArgs.
				mFocusedIndex = value;
				OnFocusedIndexChanged(new ThumbnailAddedEventArgs(this.mFocusedIndex));
			}
		}

		/// <summary>
		/// Occurs when the FocusedIndex is changed.
		/// </summary>
		[Description("Occurs when the FocusedIndex is changed.")]
		[Category("Vintasoft")]
		public event EventHandler FocusedIndexChanged;
		#endregion



		#region BorderStyle
		private BorderStyle	mBorderStyle;
		
		/// <summary>
		/// Indicates wether the viewer should have a border.
		/// </summary>
		[Category("Appearance"), Description("Indicates wether the viewer should have a border."), DefaultValue(BorderStyle.None)]
		public BorderStyle BorderStyle 
		{
			get 
			{
				return mBorderStyle;
			}
			set 
			{
				// The border comes from window styles built in CreateParams, so the handle must be
				// recreated for a new style to take effect.
				mBorderStyle = value;
				RecreateHandle();
				Invalidate();
			}
		}

		#endregion



		#region Shortcuts
		
		#region ShortcutDelete
		private Shortcut m_ShortcutDelete;		
		/// <summary>
		/// The shortcut key associated with the delete action.
		/// </summary>
		[Description("The shortcut key associated with the delete action.")]
		[Category("Vintasoft")]
		[DefaultValue(Shortcut.Del)]
		public Shortcut ShortcutDelete
		{
			get
			{
				return m_ShortcutDelete;
			}
			set
			{
				m_ShortcutDelete = value;
			}
		}

		/// <summary>
		/// Occurs when the ShortcutDelete key is pressed.
		/// </summary>
		[Category("Vintasoft")]
		[Description("Occurs when the ShortcutDelete key is pressed.")]
		public event EventHandler DeleteKeyPressed;
		#endregion

		#region ShortcutInsert
		private Shortcut m_ShortcutInsert;
		/// <summary>
		/// The shortcut key associated with the insert action.
		/// </summary>
		[Description("The shortcut key associated with the insert action.")]
		[Category("Vintasoft")]
		[DefaultValue(Shortcut.CtrlV)]
		public Shortcut ShortcutInsert
		{
			get
			{
				return m_ShortcutInsert;
			}
			set
			{
				m_ShortcutInsert = value;
			}
		}

		/// <summary>
		/// Occurs when the ShortcutInsert key is pressed.
		/// </summary>
		[Category("Vintasoft")]
		[Description("Occurs when the ShortcutInsert key is pressed.")]
		public event EventHandler InsertKeyPressed;
		#endregion
				
		#region ShortcutCut
		private Shortcut m_ShortcutCut;
		/// <summary>
		/// The shortcut key associated with the cut action.
		/// </summary>
		[Description("The shortcut key associated with the cut action.")]
		[Category("Vintasoft")]
		[DefaultValue(Shortcut.CtrlX)]
		public Shortcut ShortcutCut
		{
			get
			{
				return m_ShortcutCut;
			}
			set
			{
				m_ShortcutCut = value;
			}
		}

		/// <summary>
		/// Occurs when the ShortcutCut key is pressed.
		/// </summary>
		[Category("Vintasoft")]
		[Description("Occurs when the ShortcutCut key is pressed.")]
		public event EventHandler CutKeyPressed;
		#endregion

		#region ShortcutCopy
		private Shortcut m_ShortcutCopy;
		/// <summary>
		/// The shortcut key associated with the copy action.
		/// </summary>
		[Description("The shortcut key associated with the copy action.")]
		[Category("Vintasoft")]
		[DefaultValue(Shortcut.CtrlC)]
		public Shortcut ShortcutCopy
		{
			get
			{
				return m_ShortcutCopy;
			}
			set
			{
				m_ShortcutCopy = value;
			}
		}

		/// <summary>
		/// Occurs when the ShortcutCopy key is pressed.
		/// </summary>
		[Category("Vintasoft")]
		[Description("Occurs when the ShortcutCopy key is pressed.")]
		public event EventHandler CopyKeyPressed;
		#endregion 

		#endregion



		#region mCreateParams

		protected override CreateParams CreateParams
		{
			[SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.UnmanagedCode)]
			get 
			{
				// Both border bits are cleared first and at most one is set again: FixedSingle
				// sets a bit in Style, Fixed3D sets one in ExStyle, and None leaves both cleared;
				// 0x10000 is added to ExStyle in every case.
				CreateParams cParams = base.CreateParams;
				cParams.ExStyle |= 0x10000;
				cParams.ExStyle &= ~0x200;
				cParams.Style &= ~0x800000;
				switch (mBorderStyle) 
				{
					case System.Windows.Forms.BorderStyle.FixedSingle:
						cParams.Style |= 0x800000;
						break;
					case System.Windows.Forms.BorderStyle.Fixed3D:
						cParams.ExStyle |= 0x200;
						break;
				}
				return cParams;
				
			}
		}
		#endregion
	
	
		#region Images

		internal ImageCollection images;

		/// <summary>
		/// Gets the Images.
		/// </summary>
		/// <value>An ImageCollection.</value>
		[Browsable(false)]
		public ImageCollection Images
		{	
			get 
			{
				return images;
			}
		}

		#endregion



		#region SelectionRect

		internal RectangleF selectionRect;
		/// <summary>
		/// A rectangle selection.
		/// </summary>
		[Browsable(false)]
		public virtual RectangleF SelectionRect
		{
			get
			{
				return selectionRect;
			}
			set
			{
				// No comparison with the previous rectangle is made; each assignment raises
				// SelectionRectChanged.
				selectionRect = value;
				OnSelectionRectChanged(new EventArgs());
			}
		}

		/// <summary>
		/// Occurs when the SelectionRect property has changed.
		/// </summary>
		[Category("Vintasoft"), 
		Description("Occurs when the SelectionRect property has changed.")]
		public event EventHandler SelectionRectChanged;

		#endregion
		
		

		#region FocusedImage

		/// <summary>
		/// Gets focused Image.
		/// </summary>
		[Browsable(false)]
		public VintasoftImage FocusedImage
		{
			get
			{
				// Any negative index means no focus and yields null; the upper bound is left to
				// the collection indexer.
				if (this.FocusedIndex < 0)
				{
					return null;
				}
				return images[this.FocusedIndex];
			}
		}

		#endregion



		protected virtual void DoDelete()
		{
			// Only the lower bound of FocusedIndex is checked here, and this method does not
			// change FocusedIndex after the removal.
			if (Images.Count > 0 && this.FocusedIndex > -1)
			{
				Images.RemoveAt(this.FocusedIndex);
			}
		}


		protected virtual void DoInsert()
		{
			// Nothing happens unless the clipboard holds an image. Example: with 3 images and
			// FocusedIndex 1, image 1 takes the clipboard bitmap through SetImage; with
			// FocusedIndex -1 or 3, or an empty collection, the bitmap is inserted at 0 and
			// FocusedIndex becomes 0, raising FocusedIndexChanged.
			if (Clipboard.ContainsImage())
			{
				this.Cursor = Cursors.WaitCursor;
				if (Images.Count > 0)
				{
					if (this.FocusedIndex < 0 || this.FocusedIndex >= Images.Count)
					{
						Images.Insert(0, Clipboard.GetImage());
						this.FocusedIndex = 0;
					}
					else
					{
						Images[this.FocusedIndex].SetImage(Clipboard.GetImage());
					}
				}
				else
				{
					Images.Insert(0, Clipboard.GetImage());
					this.FocusedIndex = 0;
				}
																		
				this.Cursor = Cursors.Default;
			}
		}
		
	
		protected virtual void DoCopy()
		{
			// Requires a focused index inside the collection bounds; otherwise the clipboard is
			// left untouched.
			if (Images.Count > 0 && this.FocusedIndex > -1 && this.FocusedIndex < Images.Count)
			{
				this.Cursor = Cursors.WaitCursor;
				Clipboard.SetImage(Images[this.FocusedIndex].GetImage());
				this.Cursor = Cursors.Default;
			}
		}


		protected virtual void DoCut()
		{
			if (Images.Count > 0 && this.FocusedIndex > -1 && this.FocusedIndex < Images.Count)
			{
				this.Cursor = Cursors.WaitCursor;
				// The image is copied before removal because RemoveAt shifts later images down, so
				// the same index would no longer name the cut image.
				Clipboard.SetImage(Images[this.FocusedIndex].GetImage());
				Images.RemoveAt(this.FocusedIndex);
				
				this.Cursor = Cursors.Default;
			}
		}


		#region OnPaint
		protected override void OnPaint(PaintEventArgs e)
		{
			// The background is painted first because the Opaque style suppresses the framework's
			// own pass; base.OnPaint then raises Paint so handlers draw over it.
			PaintBackground(e);
			base.OnPaint(e);

			if (this.DesignMode)
			{
                // In the designer a borderless viewer gets a dashed outline so its bounds stay
                // visible; width and height are reduced by 1 so the right and bottom edges fall
                // inside the client area.
                if(BorderStyle == System.Windows.Forms.BorderStyle.None)
				{
                    System.Drawing.Pen pen = new Pen(System.Drawing.Brushes.Black);
				    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    e.Graphics.DrawRectangle(pen, new Rectangle(0, 
                        0, 
                        this.ClientRectangle.Width - 1, 
                        this.ClientRectangle.Height - 1));
				}
			}
		}


		/// <summary>
		/// Empty in this class; derived viewers override it to draw their selection.
		/// </summary>
		protected virtual void PaintSelection(PaintEventArgs e)
		{
		}
		#endregion
		

		#region OnFocusedIndexChanged
		protected virtual void OnFocusedIndexChanged(EventArgs e)
		{
			if (this.FocusedIndexChanged != null)
			{
				this.FocusedIndexChanged(this, e);
			}
		}
		#endregion

		

		#region OnKeyDown

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// base.OnKeyDown runs first so KeyDown subscribers see the key before any shortcut
			// action. KeyData includes modifier flags and Shortcut values encode the same Keys
			// combination, so Ctrl+C matches Shortcut.CtrlC but plain C does not.
			base.OnKeyDown (e);
			if ((int)e.KeyData == (int)this.ShortcutCopy)
			{
				#region Copy
				// A subscribed event replaces the built-in action entirely; DoCopy runs only when
				// CopyKeyPressed has no handlers.
				if (this.CopyKeyPressed != null)
				{
					this.CopyKeyPressed(this, e);
				}
				else 
				{
					DoCopy();
				}
				#endregion
			}
			
			// The four checks are independent, so a key assigned to several shortcuts triggers
			// each of them in the order copy, cut, delete, insert.
			if ((int)e.KeyData == (int)this.ShortcutCut)
			{
				#region Cut
				if (this.CutKeyPressed != null)
				{
					this.CutKeyPressed(this, e);
				}
				else 
				{
					DoCut();
				}
				#endregion
			}

			if ((int)e.KeyData == (int)this.ShortcutDelete)
			{
				#region Delete
				if (this.DeleteKeyPressed != null)
				{
					this.DeleteKeyPressed(this, e);
				}
				else 
				{
					DoDelete();
				}
				#endregion
			}
				
			if ((int)e.KeyData == (int)this.ShortcutInsert)
			{
				#region Insert
				if (this.InsertKeyPressed != null)
				{
					this.InsertKeyPressed(this, e);
				}
				else 
				{
					DoInsert();
				}
				#endregion
			}
		}
		#endregion
		

		protected override void Dispose(bool disposing) 
		{
			// Images are disposed only on the explicit Dispose path, not from finalization.
			base.Dispose (disposing);
			if (disposing) 
			{
				images.Dispose();
			}
		}
	
		#region AutoScroll
		/// <summary>
		/// Scrolls by 25 pixels when the mouse lies within a 25-pixel band at an edge. Each axis is
		/// handled only when the control exceeds 50 pixels along it and the content is larger than
		/// the client area.
		/// </summary>
		internal void AutoScrollAtEdges(System.Drawing.Point mousePosition)
		{
			if (this.Height > 50)
			{
				if (this.AutoScrollMinSize.Height > this.ClientRectangle.Height)
				{
					if (new System.Drawing.Rectangle(0, 0, this.ClientRectangle.Width, 25).Contains(mousePosition))
					{
						// AutoScrollPosition reads back as negative offsets but is set with
						// positive ones, hence the negations. Example: reading (0,-100) with the
						// mouse in the top band sets (0,75), moving the view up 25 pixels.
						if (-this.AutoScrollPosition.Y > 0)
						{
							this.AutoScrollPosition = new System.Drawing.Point(-this.AutoScrollPosition.X, -this.AutoScrollPosition.Y - 25);
						}
					}
					if (new Rectangle(0, this.ClientRectangle.Height - 25, this.ClientRectangle.Width, 25).Contains(mousePosition))
					{
						// The view moves down only while the current offset is below
						// AutoScrollMinSize.Height.
						if (-this.AutoScrollPosition.Y < this.AutoScrollMinSize.Height)
						{
							this.AutoScrollPosition = new System.Drawing.Point(-this.AutoScrollPosition.X, -this.AutoScrollPosition.Y + 25);
						}
					}
				}
			}
			if (this.Width > 50)
			{
				if (this.AutoScrollMinSize.Width > this.ClientRectangle.Width)
				{
					if (new Rectangle(0, 0, 25, this.ClientRectangle.Height).Contains(mousePosition))
					{
						if (-this.AutoScrollPosition.X > 0)
						{
							this.AutoScrollPosition = new System.Drawing.Point(-this.AutoScrollPosition.X - 25, -this.AutoScrollPosition.Y);
						}
					}
					if (new Rectangle(this.ClientRectangle.Width - 25, 0, 25, this.ClientRectangle.Height).Contains(mousePosition))
					{
						if (-this.AutoScrollPosition.X < this.AutoScrollMinSize.Width)
						{
							this.AutoScrollPosition = new System.Drawing.Point(-this.AutoScrollPosition.X + 25, -this.AutoScrollPosition.Y);
						}
					}
				}
			}

		}
		#endregion		


		#region PaintBackground
		private void PaintBackground(PaintEventArgs e)
		{
			// Without a background image only BackColor is filled.
			if (this.BackgroundImage != null)
			{
				switch (this.BackgroundImageLayout)
				{
					// The image is drawn at its own size at the client origin, not shifted by
					// scrolling.
					case ImageLayout.None :
						{
							Brush brush = new SolidBrush(this.BackColor);
							e.Graphics.FillRectangle(brush, this.ClientRectangle);
							e.Graphics.DrawImage(this.BackgroundImage, new Rectangle(0, 0, this.BackgroundImage.Width, this.BackgroundImage.Height));
							break;
						}
					case ImageLayout.Tile:
						{
							// Tiles cover the larger of the content and client sizes, offset by
							// AutoScrollPosition so they move with the content; <= adds a final
							// partial tile. Example: 64-pixel tiles over a 200-pixel extent start
							// at 0, 64, 128 and 192.
							for (int j = 0; j <= Math.Max(this.AutoScrollMinSize.Height, this.ClientRectangle.Height); j = j + this.BackgroundImage.Height)
							{
								for (int i = 0; i <= Math.Max(this.AutoScrollMinSize.Width, this.ClientRectangle.Width); i = i + this.BackgroundImage.Width)
								{
									e.Graphics.DrawImage(this.BackgroundImage, new System.Drawing.Rectangle(AutoScrollPosition.X + i, AutoScrollPosition.Y + j, 
										this.BackgroundImage.Width, this.BackgroundImage.Height));
								}
							}
							break;
						}
					case ImageLayout.Center:
						{
							Brush brush = new SolidBrush(this.BackColor);
							e.Graphics.FillRectangle(brush, this.ClientRectangle);
							// Centers the image in the larger of content and client size, then
							// shifts it by the scroll offset. Example: width 400, image width 100,
							// no scrolling gives x = 200 - 50 = 150.
							int mWidth = Math.Max(this.AutoScrollMinSize.Width, this.ClientRectangle.Width);
							int mHeight = Math.Max(this.AutoScrollMinSize.Height, this.ClientRectangle.Height);
							e.Graphics.DrawImage(this.BackgroundImage, new System.Drawing.Rectangle(AutoScrollPosition.X + mWidth/2 - BackgroundImage.Width/2, 
								AutoScrollPosition.Y + mHeight/2 - BackgroundImage.Height/2, this.BackgroundImage.Width, this.BackgroundImage.Height));
							break;
						}
					case ImageLayout.Stretch:
						{
							// The image is drawn over the whole client area without filling
							// BackColor first.
							e.Graphics.DrawImage(this.BackgroundImage, new Rectangle(0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height));
							break;
						}
					case ImageLayout.Zoom:
						{
							// The image is fitted inside the client area keeping its aspect ratio:
							// the smaller scale factor sets both sides, and the result is
							// centered. Example: client 200x100 and image 100x100 give factors 2
							// and 1, so the width becomes 100, the height stays 100, and drawing
							// starts at (50, 0).
							Brush brush = new SolidBrush(this.BackColor);
							e.Graphics.FillRectangle(brush, this.ClientRectangle);

							float backGroundWidth = this.ClientRectangle.Width;
							float backGroundHeight = this.ClientRectangle.Height;

							float mWidth = backGroundWidth/this.BackgroundImage.Width;
							float mHeight = backGroundHeight/this.BackgroundImage.Height;

							if (mWidth < mHeight)
							{
								backGroundHeight = this.BackgroundImage.Height * mWidth;
							}
							if (mWidth > mHeight)
							{
								backGroundWidth = this.BackgroundImage.Width * mHeight;
							}
							float X = this.ClientRectangle.Width/2 - backGroundWidth/2;
							float Y = this.ClientRectangle.Height/2 - backGroundHeight/2;

							e.Graphics.DrawImage(this.BackgroundImage, new Rectangle((int)X, (int)Y, (int)backGroundWidth, (int)backGroundHeight));
							break;
						}
				}
			}
			else 
			{
				Brush brush = new SolidBrush(this.BackColor);
				e.Graphics.FillRectangle(brush, this.ClientRectangle);
			}
		}
		#endregion
		
		internal virtual void OnImagesCollectionChanged(object sender, System.ComponentModel.CollectionChangeEventArgs e)
		{
			#region e.Action == Add
			// Only Add hooks ImageChanged, for a single VintasoftImage or an array of them; every
			// action still ends with UpdateScrollSize and Invalidate.
			if (e.Action == CollectionChangeAction.Add)
			{
				if (e.Element is VintasoftImage)
				{
					((VintasoftImage)e.Element).ImageChanged += new EventHandler(OnImageChanged);
				}
				if (e.Element is VintasoftImage[])
				{
					VintasoftImage[] list = (VintasoftImage[])e.Element;
					for (int i = 0; i < list.Length; i++)
					{
						list[i].ImageChanged += new EventHandler(OnImageChanged);
					}
				}
			}
			#endregion
			
			UpdateScrollSize();
			Invalidate();
		}
		
		internal virtual void RefreshState()
		{
		}
				
		
		internal virtual void OnImageChanged(object sender, EventArgs e)
		{
			// A change to one image's content refreshes the scroll extent and repaints, just as a
			// collection change does.
			UpdateScrollSize();
			Invalidate();
		}
		
		/// <summary>
		/// Derived viewers recompute their layout and scroll size here after image or collection changes.
		/// </summary>
		internal virtual void UpdateScrollSize()
		{
		}

		/// <summary>
		/// Derived viewers compute SelectionRect here from anchorPoint and currentPoint.
		/// </summary>
		internal virtual void UpdateSelectionRect()
		{
		}

		#region ResetLayout
		internal virtual void ResetLayout()
		{
		}
		#endregion

		#region OnSelectionRectChanged
		internal virtual void OnSelectionRectChanged(EventArgs e)
		{
			if (this.SelectionRectChanged != null)
			{
				this.SelectionRectChanged(this, e);
			}
		}
		#endregion
	}
}
