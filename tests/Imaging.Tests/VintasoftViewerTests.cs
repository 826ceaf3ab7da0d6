using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using System.Windows.Forms;
using Vintasoft.Imaging;
using Vintasoft.Imaging.Print;
using Xunit;

namespace Imaging.Tests
{
	/// <summary>
	/// Vintasoft.Imaging: the viewer, the thumbnails and printing, on Forms under Xvfb.
	/// </summary>
	public class VintasoftViewerTests
	{
		// A 96 dpi image whose left (or top) half is `left` and the other half `right`, so that on a
		// 96 dpi screen Normal mode shows it pixel for pixel.
		static Bitmap MakeImage(int width, int height, Color left, Color right, float dpi = 96, bool topAndBottom = false)
		{
			Bitmap bitmap = new Bitmap(width, height);
			bitmap.SetResolution(dpi, dpi);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.Clear(right);
				using (Brush brush = new SolidBrush(left))
					g.FillRectangle(brush, 0, 0, topAndBottom ? width : width / 2, topAndBottom ? height / 2 : height);
			}
			return bitmap;
		}

		static Form Show(Control control, int width, int height)
		{
			Form form = new Form { ClientSize = new Size(width, height), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
			control.Dock = DockStyle.Fill;
			form.Controls.Add(control);
			form.Show();
			Application.DoEvents();
			return form;
		}

		static Bitmap Snapshot(Control control)
		{
			Bitmap bitmap = new Bitmap(control.Width, control.Height);
			control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
			return bitmap;
		}

		static void AssertColor(Color expected, Bitmap shot, int x, int y)
		{
			Color c = shot.GetPixel(x, y);
			Assert.True(Math.Abs(c.R - expected.R) < 40 && Math.Abs(c.G - expected.G) < 40 && Math.Abs(c.B - expected.B) < 40,
				string.Format("pixel ({0},{1}) is {2}, expected {3}", x, y, c, expected));
		}

		// The protected On* handlers, as the control's window calls them.
		static void Raise(Control control, string handler, EventArgs e)
		{
			control.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null)
				.Invoke(control, new object[] { e });
		}

		static MouseEventArgs Mouse(int x, int y)
		{
			return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
		}

		[Fact]
		public void ImageViewer_ShowsTheFocusedImageInEachSizeMode()
		{
			using (ImageViewer viewer = new ImageViewer())
			using (Form form = Show(viewer, 200, 150))
			{
				viewer.Images.Insert(0, MakeImage(100, 50, Color.Red, Color.Blue));
				Assert.Equal(0, viewer.FocusedIndex);

				// Normal: 100x50 centred at (50, 50).
				Bitmap shot = Snapshot(viewer);
				AssertColor(Color.Red, shot, 60, 75);
				AssertColor(Color.Blue, shot, 140, 75);
				AssertColor(viewer.BackColor, shot, 20, 20);
				AssertColor(viewer.BackColor, shot, 60, 40);

				// BestFit: doubled to 200x100 at (0, 25).
				viewer.SizeMode = ImageSizeMode.BestFit;
				shot = Snapshot(viewer);
				AssertColor(Color.Red, shot, 10, 30);
				AssertColor(Color.Blue, shot, 190, 120);
				AssertColor(viewer.BackColor, shot, 100, 10);

				// Scale 50 %: 50x25 at (75, 62).
				viewer.SizeMode = ImageSizeMode.Scale;
				viewer.ImageScale = 50;
				shot = Snapshot(viewer);
				AssertColor(Color.Red, shot, 85, 75);
				AssertColor(Color.Blue, shot, 115, 75);
				AssertColor(viewer.BackColor, shot, 65, 75);
				AssertColor(viewer.BackColor, shot, 100, 55);

				// What a Paint handler draws beside the image stays.
				viewer.Paint += (sender, e) => e.Graphics.FillRectangle(Brushes.Lime, 0, 0, 10, 10);
				AssertColor(Color.Lime, Snapshot(viewer), 5, 5);
			}
		}

		[Fact]
		public void ImageViewer_SizeModesFollowResolutionAndScrollBars()
		{
			using (ImageViewer viewer = new ImageViewer())
			using (Form form = Show(viewer, 200, 150))
			{
				// FitToWidth on a tall image leaves room for the vertical scroll bar, so no
				// horizontal one is needed.
				viewer.SizeMode = ImageSizeMode.FitToWidth;
				viewer.Images.Insert(0, MakeImage(100, 300, Color.Red, Color.Blue));
				int width = 200 - SystemInformation.VerticalScrollBarWidth;
				Assert.InRange(viewer.AutoScrollMinSize.Height, width * 3 - 1, width * 3);

				// 192 dpi: half size in Normal, pixel for pixel in PixelToPixel.
				viewer.Images.Insert(0, MakeImage(100, 50, Color.Red, Color.Blue, 192));
				viewer.SizeMode = ImageSizeMode.Normal;
				Assert.Equal(new Size(50, 25), viewer.AutoScrollMinSize);
				viewer.SizeMode = ImageSizeMode.PixelToPixel;
				Assert.Equal(new Size(100, 50), viewer.AutoScrollMinSize);

				// The scale is clamped to 10..1000 %.
				viewer.SizeMode = ImageSizeMode.Scale;
				viewer.ImageScale = 5;
				Assert.Equal(10, viewer.ImageScale);
				viewer.ImageScale = 5000;
				Assert.Equal(1000, viewer.ImageScale);

				Assert.Throws<ArgumentOutOfRangeException>(() => viewer.FocusedIndex = 2);

				// No resolution (0, as libgdiplus gives a new bitmap): shown at 96 dpi.
				viewer.SizeMode = ImageSizeMode.Normal;
				viewer.Images.Insert(0, new Bitmap(120, 60));
				Assert.Equal(new Size(120, 60), viewer.AutoScrollMinSize);
			}
		}

		[Fact]
		public void ImageViewer_ScrollsOverALargeImage()
		{
			using (ImageViewer viewer = new ImageViewer())
			using (Form form = Show(viewer, 200, 150))
			{
				// Top half red, bottom half blue.
				viewer.Images.Insert(0, MakeImage(400, 300, Color.Red, Color.Blue, 96, true));
				Assert.Equal(new Size(400, 300), viewer.AutoScrollMinSize);
				Bitmap shot = Snapshot(viewer);
				AssertColor(Color.Red, shot, 10, 10);
				AssertColor(Color.Red, shot, 100, 120);

				viewer.AutoScrollPosition = new Point(100, 100);
				shot = Snapshot(viewer);
				AssertColor(Color.Red, shot, 10, 10);
				AssertColor(Color.Blue, shot, 10, 60);
				AssertColor(Color.Blue, shot, 100, 120);
			}
		}

		[Fact]
		public void ImageViewer_SelectsARectangleWithTheMouse()
		{
			using (ImageViewer viewer = new ImageViewer())
			using (Form form = Show(viewer, 200, 150))
			{
				viewer.Images.Insert(0, MakeImage(100, 50, Color.Red, Color.Red));
				// The image is at (50, 50): a drag from (60, 60) to (100, 80) selects (10, 10, 40, 20).
				Raise(viewer, "OnMouseDown", Mouse(60, 60));
				Raise(viewer, "OnMouseMove", Mouse(100, 80));
				Raise(viewer, "OnMouseUp", Mouse(100, 80));
				Assert.Equal(new RectangleF(10, 10, 40, 20), viewer.SelectionRect);

				// Painted over the image, tinted; the image outside it stays red.
				Bitmap shot = Snapshot(viewer);
				Color inside = shot.GetPixel(80, 70);
				Assert.True(inside.B > 20, "the selection is not painted: " + inside);
				AssertColor(Color.Red, shot, 130, 90);

				// Dragging backwards past the image is clamped to it.
				Raise(viewer, "OnMouseDown", Mouse(190, 140));
				Raise(viewer, "OnMouseUp", Mouse(120, 70));
				Assert.Equal(new RectangleF(70, 20, 30, 30), viewer.SelectionRect);

				// A new image clears the selection.
				viewer.Images.Insert(0, MakeImage(10, 10, Color.Red, Color.Red));
				Assert.Equal(RectangleF.Empty, viewer.SelectionRect);
			}
		}

		[Fact]
		public void ImageViewer_DeletesCopiesAndCutsWithTheKeyboard()
		{
			using (ImageViewer viewer = new ImageViewer())
			using (Form form = Show(viewer, 200, 150))
			{
				viewer.Images.Insert(0, MakeImage(100, 50, Color.Lime, Color.Lime));
				viewer.Images.Insert(0, MakeImage(100, 50, Color.Red, Color.Red));
				viewer.FocusedIndex = 1;
				AssertColor(Color.Lime, Snapshot(viewer), 100, 75);

				// Copy, then delete the focused image: the other one is shown.
				Clipboard.Clear();
				Raise(viewer, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.C));
				Assert.True(Clipboard.ContainsImage());
				Raise(viewer, "OnKeyDown", new KeyEventArgs(Keys.Delete));
				Assert.Equal(1, viewer.Images.Count);
				Assert.Equal(0, viewer.FocusedIndex);
				AssertColor(Color.Red, Snapshot(viewer), 100, 75);

				// A change of the focused image's content is shown (pasting onto it sets it so; Mono's
				// clipboard does not hand images back, so the paste itself is not run here).
				viewer.Images[0].SetImage(MakeImage(100, 50, Color.Blue, Color.Blue));
				AssertColor(Color.Blue, Snapshot(viewer), 100, 75);

				// Cutting the last image leaves the viewer empty.
				Clipboard.Clear();
				Raise(viewer, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.X));
				Assert.True(Clipboard.ContainsImage());
				Assert.Equal(0, viewer.Images.Count);
				Assert.Equal(-1, viewer.FocusedIndex);
				AssertColor(viewer.BackColor, Snapshot(viewer), 100, 75);
			}
		}

		[Fact]
		public void ImageViewer_MagnifiesAroundTheCursor()
		{
			using (ImageViewer viewer = new ImageViewer())
			using (Form form = Show(viewer, 200, 150))
			{
				viewer.Images.Insert(0, MakeImage(100, 50, Color.Red, Color.Blue));
				viewer.Magnifier.BorderColor = Color.Lime;
				viewer.AutoMagnify = true;
				Cursor.Position = viewer.PointToScreen(new Point(100, 75));
				Application.DoEvents();

				// The 100x100 lens at (50, 25) shows the image 2.5 times larger, over the
				// background above the image, inside the border colour set.
				Bitmap shot = Snapshot(viewer);
				AssertColor(Color.Red, shot, 90, 30);
				AssertColor(Color.Blue, shot, 110, 30);
				AssertColor(Color.Lime, shot, 50, 75);
				AssertColor(viewer.BackColor, shot, 20, 30);

				viewer.AutoMagnify = false;
				AssertColor(viewer.BackColor, Snapshot(viewer), 90, 30);
			}
		}

		[Fact]
		public void ThumbnailViewer_FollowsTheViewersFocusedImage()
		{
			using (ImageViewer viewer = new ImageViewer())
			using (ThumbnailViewer thumbnails = new ThumbnailViewer())
			using (Form viewerForm = Show(viewer, 200, 150))
			using (Form thumbnailForm = Show(thumbnails, 340, 120))
			{
				thumbnails.MasterViewer = viewer;
				Assert.Same(thumbnails, viewer.ThumbnailViewer);
				viewer.Images.Insert(0, MakeImage(100, 50, Color.Blue, Color.Blue));
				viewer.Images.Insert(0, MakeImage(100, 50, Color.Lime, Color.Lime));
				viewer.Images.Insert(0, MakeImage(100, 50, Color.Red, Color.Red));
				Assert.Same(viewer.Images, thumbnails.Images);

				// Three thumbnails in a row; the viewer's focus moves the focused border.
				viewer.FocusedIndex = 2;
				Assert.Equal(2, thumbnails.FocusedIndex);
				Bitmap shot = Snapshot(thumbnails);
				AssertColor(Color.Red, shot, 54, 54);
				AssertColor(Color.Lime, shot, 158, 54);
				AssertColor(Color.Blue, shot, 262, 54);
				AssertColor(thumbnails.FocusedThumbnailAppearance.BorderColor, shot, 212, 54);
				AssertColor(thumbnails.ThumbnailAppearance.BorderColor, shot, 4, 54);

				// A click on a thumbnail focuses its image in the viewer.
				Raise(thumbnails, "OnMouseDown", Mouse(158, 54));
				Assert.Equal(1, viewer.FocusedIndex);
				Assert.Equal(new[] { 1 }, thumbnails.SelectedIndices.ToArray());
				AssertColor(Color.Lime, Snapshot(viewer), 100, 75);

				// After an index the viewer refuses, the two still follow each other.
				Assert.Throws<ArgumentOutOfRangeException>(() => thumbnails.FocusedIndex = 5);
				viewer.FocusedIndex = 0;
				Assert.Equal(0, thumbnails.FocusedIndex);

				// Unlinked, the thumbnails show their own (empty) collection.
				thumbnails.MasterViewer = null;
				Assert.Null(viewer.ThumbnailViewer);
				Assert.Equal(0, thumbnails.Images.Count);
			}
		}

		/// <summary>
		/// Prints on page bitmaps at the printer's resolution, as a printer would.
		/// </summary>
		internal class PagePrintController : PrintController
		{
			public System.Collections.Generic.List<Bitmap> Pages = new System.Collections.Generic.List<Bitmap>();

			public override Graphics OnStartPage(PrintDocument document, PrintPageEventArgs e)
			{
				PrinterResolution resolution = e.PageSettings.PrinterResolution;
				Bitmap page = new Bitmap(e.PageBounds.Width * resolution.X / 100, e.PageBounds.Height * resolution.Y / 100);
				page.SetResolution(resolution.X, resolution.Y);
				Pages.Add(page);
				Graphics g = Graphics.FromImage(page);
				g.Clear(Color.White);
				return g;
			}

			public override void OnEndPage(PrintDocument document, PrintPageEventArgs e)
			{
				e.Graphics.Dispose();
			}
		}

		// Prints the images in turn with the mode; returns the pages and the document's margins in dots.
		static PagePrintController Print(ImagePrintDocument document, params Bitmap[] images)
		{
			int next = 0;
			document.PrintImage += (sender, e) =>
			{
				e.Image = images[next++];
				e.HasMoreImages = next < images.Length;
			};
			PagePrintController controller = new PagePrintController();
			document.PrintController = controller;
			document.Print();
			return controller;
		}

		// The margin bounds in hundredths of an inch: one inch inside the paper.
		static Rectangle MarginBounds(PrintDocument document)
		{
			PaperSize paper = document.DefaultPageSettings.PaperSize;
			return new Rectangle(100, 100, paper.Width - 200, paper.Height - 200);
		}

		[Fact]
		public void ImagePrintDocument_PrintsEachImageFittedOnAPage()
		{
			ImagePrintDocument document = new ImagePrintDocument();
			document.PrintScaleMode = PrintScaleMode.BestFit;
			PagePrintController printed = Print(document, MakeImage(100, 100, Color.Red, Color.Red, 100), MakeImage(200, 100, Color.Red, Color.Blue, 100));

			Assert.Equal(2, printed.Pages.Count);
			int dpi = (int)printed.Pages[0].HorizontalResolution;
			Rectangle margins = MarginBounds(document);
			// Page 1: the square fills the margin width; page 2: the halves side by side.
			AssertColor(Color.Red, printed.Pages[0], (margins.Left + 10) * dpi / 100, (margins.Top + 10) * dpi / 100);
			AssertColor(Color.Red, printed.Pages[0], (margins.Right - 10) * dpi / 100, (margins.Top + 10) * dpi / 100);
			AssertColor(Color.White, printed.Pages[0], (margins.Left - 10) * dpi / 100, (margins.Top + 10) * dpi / 100);
			AssertColor(Color.Red, printed.Pages[1], (margins.Left + 10) * dpi / 100, (margins.Top + 10) * dpi / 100);
			AssertColor(Color.Blue, printed.Pages[1], (margins.Right - 10) * dpi / 100, (margins.Top + 10) * dpi / 100);
		}

		[Fact]
		public void ImagePrintDocument_ScaleModesPlaceTheImage()
		{
			// None: an image twice the margin width goes over two pages, left half first.
			ImagePrintDocument document = new ImagePrintDocument();
			Rectangle margins = MarginBounds(document);
			Bitmap wide = MakeImage(margins.Width * 2 - 10, 100, Color.Red, Color.Blue, 100);
			PagePrintController printed = Print(document, wide);
			int dpi = (int)printed.Pages[0].HorizontalResolution;
			Assert.Equal(2, printed.Pages.Count);
			AssertColor(Color.Red, printed.Pages[0], (margins.Left + 10) * dpi / 100, (margins.Top + 10) * dpi / 100);
			AssertColor(Color.Blue, printed.Pages[1], (margins.Left + 10) * dpi / 100, (margins.Top + 10) * dpi / 100);
			// On paper (the default queue's PostScript) a picture lands at its own size at the margins' corner.
			document = new ImagePrintDocument();
			string output = PrintedPage.ToFile(document);
			document.PrintImage += (sender, e) => e.Image = MakeImage(300, 200, Color.Red, Color.Blue, 100);
			document.Print();
			PrintedPage.AssertBox(new RectangleF(1, 1, 3, 2), output);

			// A job stopped on its second page: the next one prints its own image from the first slice.
			document = new ImagePrintDocument();
			Bitmap[] jobs = { MakeImage(margins.Width * 2 - 10, 100, Color.Red, Color.Blue, 100), MakeImage(margins.Width * 2 - 10, 100, Color.Lime, Color.Blue, 100) };
			int job = 0;
			document.PrintImage += (sender, e) => e.Image = jobs[job];
			document.PrintPage += (sender, e) => e.Cancel = job == 0 && ((PagePrintController)document.PrintController).Pages.Count == 2;
			document.PrintController = new PagePrintController();
			document.Print();
			job = 1;
			printed = new PagePrintController();
			document.PrintController = printed;
			document.Print();
			Assert.Equal(2, printed.Pages.Count);
			AssertColor(Color.Lime, printed.Pages[0], (margins.Left + 10) * dpi / 100, (margins.Top + 10) * dpi / 100);

			// CropToPageSize, centred: an image wider than the margins starts at the left margin.
			document = new ImagePrintDocument { PrintScaleMode = PrintScaleMode.CropToPageSize, Center = true };
			printed = Print(document, MakeImage(margins.Width * 2, 100, Color.Red, Color.Red, 100));
			int y = (margins.Top + margins.Height / 2) * dpi / 100;
			AssertColor(Color.Red, printed.Pages[0], (margins.Left + 5) * dpi / 100, y);
			AssertColor(Color.White, printed.Pages[0], (margins.Left - 5) * dpi / 100, y);

			// Mosaic: two columns, one image in each, on one page.
			document = new ImagePrintDocument { PrintScaleMode = PrintScaleMode.Mosaic, Columns = 2 };
			printed = Print(document, MakeImage(100, 100, Color.Red, Color.Red, 100), MakeImage(100, 100, Color.Blue, Color.Blue, 100));
			Assert.Single(printed.Pages);
			int middle = (margins.Top + margins.Height / 2) * dpi / 100;
			AssertColor(Color.Red, printed.Pages[0], (margins.Left + margins.Width / 4) * dpi / 100, middle);
			AssertColor(Color.Blue, printed.Pages[0], (margins.Left + margins.Width * 3 / 4) * dpi / 100, middle);

			// A handler that gives no image stops the print.
			document = new ImagePrintDocument { PrintScaleMode = PrintScaleMode.BestFit };
			document.PrintImage += (sender, e) => { };
			document.PrintController = new PagePrintController();
			Assert.Throws<ArgumentNullException>(() => document.Print());
		}
	}
}
