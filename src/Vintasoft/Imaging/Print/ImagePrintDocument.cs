/*
 * Prints images supplied by the PrintImage event handler inside the page's margin box, using one
 * of five PrintScaleMode layouts. Each page asks the handler for an image, reads its HasMoreImages
 * flag and draws the image in device pixels. Mosaic asks once per grid cell, and None asks once
 * per image and spreads that image across several pages. Sizes are carried in inches: margin
 * bounds (hundredths of an inch) are divided by 100, and image pixels are divided by image DPI.
 * Both are multiplied by printer DPI when drawn. In None mode the slice list, slice index, current
 * image and firstImage flag persist across page calls, and OnBeginPrint resets them.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Localization;

namespace Vintasoft.Imaging.Print
{
    /// <summary>
    /// Represents printing behavior for an image.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDispatch), DesignerCategory("Component")]
    public sealed class ImagePrintDocument : PrintDocument
    {
        #region Fields & Properties

        #region Fields

        /// <summary>
        /// Used only by BestFit and CropToPageSize; true centres the drawn image inside the margin
        /// box instead of placing it at the box's top-left corner.
        /// </summary>
        private bool center;
        /// <summary>
        /// Slices of the current image for None mode, as RectangleF values in inches measured from
        /// the image's top-left corner, in the order they are printed; empty whenever a new image
        /// is due.
        /// </summary>
        private ArrayList printRectangles;
        /// <summary>
        /// The image most recently returned by the PrintImage handler; in None mode it is kept
        /// across pages until its last slice is printed.
        /// </summary>
        private Image bmp;
        /// <summary>
        /// Index into printRectangles of the slice the next None-mode page prints.
        /// </summary>
        private int printRectangleIndex;
        /// <summary>
        /// The handler's HasMoreImages answer for the current None-mode image, held back until that
        /// image's last slice decides whether another page follows.
        /// </summary>
        private bool mHasMoreImages;
        private PrintScaleMode scaleMode;
        private int columns;
        private int rows;
        /// <summary>
        /// Space around each Mosaic cell in hundredths of an inch, the same unit as the margin
        /// bounds before both are divided by 100.
        /// </summary>
        private int imageMargin;
        private PrintImageEventDelegate printImageEvent;
        /// <summary>
        /// True when the next None-mode page must request a new image from the handler rather than
        /// continue slicing the current one.
        /// </summary>
        private bool firstImage = true;

        #endregion


        #region Properties

        /// <summary>
        /// Get or sets a value indicating whether the bitmap is centered
        /// </summary>
        [Description("Get or sets a value indicating whether the bitmap is centered")]
        public bool Center
        {
            get
            {
                return center;
            }
            set
            {
                center = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating how to scale bitmap
        /// </summary>
        [Description("Gets or sets a value indicating how to scale bitmap")]
        public PrintScaleMode PrintScaleMode
        {
            get
            {
                return scaleMode;
            }
            set
            {
                scaleMode = value;
            }
        }

        /// <summary>
        /// The number of images displayed horizontally across the page
        /// </summary>
        [Description("The number of images displayed horizontally across the page"), DefaultValue(1)]
        public int Columns
        {
            get
            {
                return columns;
            }
            set
            {
                columns = value;
                // Out-of-range values are clamped rather than rejected: 0 becomes 1 and 15 becomes
                // 10, which also keeps Mosaic's cell-width division from dividing by zero.
                if (columns < 1)
                    columns = 1;
                else if (columns > 10)
                    columns = 10;
            }
        }

        /// <summary>
        /// The number of images displayed vertically down the page.
        /// </summary>
        [Description("The number of images displayed vertically down the page."), DefaultValue(1)]
        public int Rows
        {
            get
            {
                return rows;
            }
            set
            {
                rows = value;
                // Clamped like Columns to 1..10, so Mosaic's ph = height / rows always has a
                // non-zero divisor.
                if (rows < 1)
                    rows = 1;
                else if (rows > 10)
                    rows = 10;
            }
        }

        /// <summary>
        /// Specifies space between images.
        /// </summary>
        [Description("Specifies space between images."), DefaultValue(5)]
        public int ImageMargin
        {
            get
            {
                return imageMargin;
            }
            set
            {
                imageMargin = value;
                // Clamped to 0..30, that is at most 0.3 inch once Mosaic divides it by 100.
                if (imageMargin < 0)
                    imageMargin = 0;
                else if (imageMargin > 30)
                    imageMargin = 30;
            }
        }
        #endregion

        #endregion



        #region Methods

        #region PrintImage

        /// <summary>
        /// Occurs when image is about to print.
        /// </summary>
        public event PrintImageEventDelegate PrintImage
        {
            // Synchronized locks on this instance, so concurrent subscribe and unsubscribe calls,
            // each a read-modify-write of the delegate field, cannot lose a handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                printImageEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                printImageEvent -= value;
            }
        }

        /// <summary>
        /// Callback from a printer in order to print another image.
        /// </summary>
        /// <param name="args">The event args.</param>
        internal void RaisePrintImage(PrintImageEventArgs args)
        {
            // With no subscriber nothing is called and args.Image stays null; every print mode
            // reads that image's size, so a subscriber is required.
            if (printImageEvent != null)
            {
                printImageEvent(this, args);
                // A handler that leaves Image null is reported here with a localized message,
                // before any mode tries to measure or draw it.
                if (args.Image == null)
                {
                    throw new ArgumentNullException(ResourceStrings.ImageIsNullMessage(), innerException: null);
                }
            }
        }

        #endregion

        #region OnBeginPrint

        /// <summary>
        /// Actions on the start of printing session.
        /// </summary>
        protected override void OnBeginPrint(PrintEventArgs e)
        {
            base.OnBeginPrint(e);

            if (DesignMode)
                return;

            // A new print job always starts by asking the host for a new image and splits it from
            // its first slice, even if an earlier job stopped partway through splitting one.
            firstImage = true;
            printRectangles.Clear();
            printRectangleIndex = 0;
        }

        #endregion

        #region OnPrintPage

        /// <summary>
        /// Provides to a printer and to the operating system a standard interface for drawing.
        /// </summary>
        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage( e );

            if( DesignMode )
                return;
            // Cancel may already have been set by a PrintPage subscriber run from
            // base.OnPrintPage; in that case no image is requested or drawn.
            if (e.Cancel)
                return;

            float x = 0.0f;
            float y = 0.0f;
	        // Margin box size in inches: MarginBounds is in hundredths of an inch, so 650 x 900
	        // becomes 6.5 x 9.
	        float width = e.MarginBounds.Width / 100f;
            float height = e.MarginBounds.Height / 100f;
            float newWidth = 0f;
            float newHeight = 0f;

            switch ( PrintScaleMode )
            {
                case (PrintScaleMode.None):
                {
                        // Only the first page of each image asks the handler; later pages reuse
                        // bmp and print its next slice.
                        if (firstImage)
                        {
                            PrintImageEventArgs args = new PrintImageEventArgs();
                            RaisePrintImage(args);
                            e.Cancel = args.Cancel;
                            e.HasMorePages = args.HasMoreImages;
                            // The handler's answer is kept in a field because e.HasMorePages is
                            // rewritten below and takes this value only after the last slice.
                            mHasMoreImages = args.HasMoreImages;
                            bmp = args.Image;
                        }
                        firstImage = false;

                        PrintImagePart(e);
                        // PrintImagePart sets firstImage back to true right after printing an
                        // image's last slice, so this tests whether the image is finished.
                        if (firstImage)
                        {
                            // Finished image: another page follows only if the handler said more
                            // images follow, and the image is released.
                            e.HasMorePages = mHasMoreImages;
                            bmp.Dispose();
                            GC.Collect();
                        }
                        else
                        {  
                            // Slices of the current image remain, so another page is requested
                            // whatever the handler answered.
                            e.HasMorePages = true; 
                        }
                        break;
                }
                case (PrintScaleMode.BestFit):
                {
                        PrintImageEventArgs args = new PrintImageEventArgs();
                        RaisePrintImage(args);
                        e.Cancel = args.Cancel;
                        e.HasMorePages = args.HasMoreImages;
                        bmp = args.Image;
		                
                        float fitWidth = width;
                        float fitHeight = height;
                        // Image size in inches, pixels divided by DPI: 2000 x 1000 pixels at 200
                        // DPI is 10 x 5 inches.
                        newWidth = ((float)bmp.Width / bmp.HorizontalResolution) / 1;
                        newHeight = ((float)bmp.Height / bmp.VerticalResolution) / 1;
                        // Each ratio would make the image fill the box's width or height, and the
                        // smaller one fits both. A 10 x 5 inch image in a 6.5 x 9 inch box gives
                        // wr = 0.65 and hr = 1.8, so fitHeight = 5 * 0.65 = 3.25 and fitWidth
                        // stays 6.5; equal ratios keep the full box.
                        float wr = width / newWidth;
                        float hr = height / newHeight;
                        if (wr < hr)
                        {
                            fitHeight = newHeight * wr;
                        }
                        if (wr > hr)
                        {
                            fitWidth = newWidth * hr;
                        }
                        // Centring offsets by half the leftover space inside the box, then adds
                        // the box's left and top edges; values stay in inches until multiplied by
                        // printer DPI.
                        if (center)
                        {
                            x = ((width / 2) - (fitWidth / 2)) + (e.MarginBounds.Left / 100f);
                            y = ((height / 2) - (fitHeight / 2)) + (e.MarginBounds.Top / 100f);
                            x *= e.PageSettings.PrinterResolution.X;
                            y *= e.PageSettings.PrinterResolution.Y;
                        }
                        else
                        {
                            x = (e.MarginBounds.X / 100f) * e.PageSettings.PrinterResolution.X;
                            y = (e.MarginBounds.Y / 100f) * e.PageSettings.PrinterResolution.Y;
                        }
                        // With Pixel units coordinates are device dots, so inches times
                        // PrinterResolution give positions: 6.5 inches at 600 DPI is 3900 dots.
                        e.Graphics.PageUnit = GraphicsUnit.Pixel;
                        e.Graphics.DrawImage(bmp, new RectangleF(x, y, fitWidth * e.PageSettings.PrinterResolution.X, fitHeight * e.PageSettings.PrinterResolution.Y));

                        bmp.Dispose();
                        GC.Collect();
                        break;
                }
                case (PrintScaleMode.Stretch):
                {
                        PrintImageEventArgs args = new PrintImageEventArgs();
                        RaisePrintImage(args);
                        e.Cancel = args.Cancel;
                        e.HasMorePages = args.HasMoreImages;
                        bmp = args.Image;
                        // Stretch ignores aspect ratio and Center and fills the whole margin box
                        // from its top-left corner.
                        x = (e.MarginBounds.X / 100f) * e.PageSettings.PrinterResolution.X;
                        y = (e.MarginBounds.Y / 100f) * e.PageSettings.PrinterResolution.Y;
                        e.Graphics.PageUnit = GraphicsUnit.Pixel;
                        e.Graphics.DrawImage(bmp, new RectangleF(x, y, width * e.PageSettings.PrinterResolution.X, height * e.PageSettings.PrinterResolution.Y));

                        bmp.Dispose();
                        GC.Collect();
                        break;
                }
                case (PrintScaleMode.CropToPageSize):
                {
                        PrintImageEventArgs args = new PrintImageEventArgs();
                        RaisePrintImage(args);
                        e.Cancel = args.Cancel;
                        e.HasMorePages = args.HasMoreImages;
                        bmp = args.Image;
                        // CropToPageSize keeps the image at its natural physical size (pixels /
                        // DPI), neither enlarging nor shrinking it.
                        newWidth = ((float)bmp.Width / bmp.HorizontalResolution) / 1;
                        newHeight = ((float)bmp.Height / bmp.VerticalResolution) / 1;
                        if (center)
                        {
                            x = ((width / 2) - (newWidth / 2)) + (e.MarginBounds.Left / 100f);
                            y = ((height / 2) - (newHeight / 2)) + (e.MarginBounds.Top / 100f);
                            // When the image is larger than the box, the centred position would
                            // fall left of or above the margin, so it is pinned to the margin edge
                            // and the image extends only to the right and bottom.
                            x = (x < e.MarginBounds.X / 100f) ? e.MarginBounds.X / 100f : x;
                            y = (y < e.MarginBounds.Y / 100f) ? e.MarginBounds.Y / 100f : y;
                            x *= e.PageSettings.PrinterResolution.X;
                            y *= e.PageSettings.PrinterResolution.Y;
                        }
                        else
                        {
                            x = (e.MarginBounds.X / 100f) * e.PageSettings.PrinterResolution.X;
                            y = (e.MarginBounds.Y / 100f) * e.PageSettings.PrinterResolution.Y;
                        }
                        e.Graphics.PageUnit = GraphicsUnit.Pixel;
                        // The part taken is a margin-box-sized area from the image's top-left
                        // corner, so anything past it is cut off; it is drawn at its own size.
                        RectangleF part = RectangleF.Intersect(new RectangleF(0, 0, (width) * bmp.HorizontalResolution, (height) * bmp.VerticalResolution), new RectangleF(0, 0, bmp.Width, bmp.Height));
                        using (Image crop = ((Bitmap)bmp).Clone(part, bmp.PixelFormat))
                        {
                            // The destination size converts the crop back to inches and then to
                            // printer dots, keeping its physical size.
                            e.Graphics.DrawImage(crop, new RectangleF(x, y, part.Width / bmp.HorizontalResolution * e.PageSettings.PrinterResolution.X, part.Height / bmp.VerticalResolution * e.PageSettings.PrinterResolution.Y));
                        }
                        
                        bmp.Dispose();
                        GC.Collect();
                        break;
                }
                case (PrintScaleMode.Mosaic):
                {
                        // The margin box is divided into a rows x columns grid: with 6.5 inches
                        // and 2 columns each cell is 3.25 inches wide.
                        float pw = width / this.columns;
                        float ph = height / this.rows;
                        // The margin (5 hundredths, so 0.05 inch) drops to zero when the cell
                        // minus a margin on both sides would be 0.1 inch or less.
                        float marg = (pw - 2 * (this.imageMargin / 100f) > 0.1) ? this.imageMargin / 100f : 0;
                        float margh = (ph - 2 * (this.imageMargin / 100f) > 0.1) ? this.imageMargin / 100f : 0;
                        float lx = e.MarginBounds.X / 100f;
                        float ly = e.MarginBounds.Y / 100f;
                        // Cells are filled row by row, left to right, with one image requested per
                        // cell.
                        for (int ii = 0; ii < this.rows; ii++)
                        {
                            for (int jj = 0; jj < this.columns; jj++)
                            {
                                PrintImageEventArgs args = new PrintImageEventArgs();
                                RaisePrintImage(args);
                                e.Cancel = args.Cancel;
                                e.HasMorePages = args.HasMoreImages;
                                bmp = args.Image;
                                // The cell rectangle in inches is shifted right and down by the
                                // margin and shrunk by it once.
                                RectangleF PrintRect = new RectangleF(lx + (jj * pw) + marg, ly + (ii * ph) + margh, pw-marg, ph-margh);
                                float hn = (float)bmp.Width / bmp.HorizontalResolution;
                                float vn = (float)bmp.Height / bmp.VerticalResolution;
                                float wr = PrintRect.Width / hn;
                                float hr = PrintRect.Height / vn;
                                // The smaller ratio fits the image in the cell with its aspect
                                // ratio kept; the result is then centred in the cell after
                                // conversion to printer dots.
                                float r = Math.Min(wr, hr);
                                newWidth = hn * r;
                                newHeight = vn * r;
                                x = (PrintRect.X * e.PageSettings.PrinterResolution.X) + (PrintRect.Width * e.PageSettings.PrinterResolution.X / 2) - (newWidth * e.PageSettings.PrinterResolution.X / 2);
                                y = (PrintRect.Y * e.PageSettings.PrinterResolution.Y) + (PrintRect.Height * e.PageSettings.PrinterResolution.Y / 2) - (newHeight * e.PageSettings.PrinterResolution.Y / 2); ;

                                RectangleF cropRect = new RectangleF(x, y, newWidth * e.PageSettings.PrinterResolution.X, newHeight * e.PageSettings.PrinterResolution.Y);
                                e.Graphics.PageUnit = GraphicsUnit.Pixel;
                                e.Graphics.DrawImage(bmp, cropRect);
                                // When the handler reports no more images, the remaining cells
                                // stay empty and both loops stop; HasMorePages is false, so
                                // printing ends after this page.
                                if (!e.HasMorePages)
                                { break; }
                            }
                            if (!e.HasMorePages)
                            { break; }
                        }

                        bmp.Dispose();
                        GC.Collect();
                        break;
                }
            }
        }
        #endregion

        #region PrintImagePart

        /// <summary>
        /// Prints one slice of bmp per call. The first call for an image builds the slice list, and
        /// the call after the last slice resets the state for the next image.
        /// </summary>
        private void PrintImagePart(PrintPageEventArgs e)
        {
            int cols = 1;
            int rows = 1;
            float x = 0, y = 0, width, height, filledWidth, filledHeight, printWidth, printHeight;

            //split image into page-sized parts
            if (printRectangles.Count == 0)
            {
                // The grid is computed only while the list is empty, once per image; later pages
                // reuse it.
                width = e.MarginBounds.Width / 100f;
                height = e.MarginBounds.Height / 100f;
                filledWidth = ((float)bmp.Width / bmp.HorizontalResolution);
                filledHeight = ((float)bmp.Height / bmp.VerticalResolution);

                if (filledWidth > width)
                {
                    // The page count in each direction is the ceiling of image size over box size:
                    // 10 inches over 6.5 gives (int)1.54 = 1, plus 1 for the 3.5 inch remainder,
                    // so 2 columns.
                    cols = (int)(filledWidth / width);
                    cols = ((filledWidth % width) > 0) ? cols + 1 : cols;
                }
                if (filledHeight > height)
                {
                    rows = (int)(filledHeight / height);
                    rows = ((filledHeight % height) > 0) ? rows + 1 : rows;
                }
                float currentY = 0;
                printWidth = 0; printHeight = 0; printWidth = 0;

                // Slices are built row by row from the top left. Each is a full box except in the
                // last column or row, which takes the remainder, for example (0,0,6.5,5) and then
                // (6.5,0,3.5,5).
                for (int ii = 0; ii < rows; ii++)
                {
                    if (height <= filledHeight - (ii * height))
                    {
                        printHeight = height;
                    }
                    else
                    {
                        printHeight = filledHeight - (ii * height);
                    }

                    for (int jj = 0; jj < cols; jj++)
                    {
                        if (width <= filledWidth - (jj * width))
                        {
                            printWidth = width;
                        }
                        else
                        {
                            printWidth = filledWidth - (jj * width);
                        }

                        printRectangles.Add(new RectangleF(x, currentY, printWidth, printHeight));
                        x += printWidth;
                    }

                    x = 0;
                    currentY = currentY + printHeight;
                }

            }

            // Each slice is drawn at the margin box's top-left corner at its true size, inches
            // times printer DPI.
            x = (e.MarginBounds.X / 100f) * e.PageSettings.PrinterResolution.X;
            y = (e.MarginBounds.Y / 100f) * e.PageSettings.PrinterResolution.Y;
            RectangleF destRect = new RectangleF(x, y,
                 ((RectangleF)printRectangles[printRectangleIndex]).Width *
                 e.PageSettings.PrinterResolution.X,
                ((RectangleF)printRectangles[printRectangleIndex]).Height *
                e.PageSettings.PrinterResolution.Y);

            // The same slice in image pixels is inches times image DPI: at 200 DPI the second
            // slice above starts at pixel 1300 and is 700 wide.
            RectangleF sourceRect = new RectangleF(
                    ((RectangleF)printRectangles[printRectangleIndex]).X *
                    bmp.HorizontalResolution, // x
                    ((RectangleF)printRectangles[printRectangleIndex]).Y *
                    bmp.VerticalResolution, // y
                    ((RectangleF)printRectangles[printRectangleIndex]).Width *
                    bmp.HorizontalResolution, // width
                    ((RectangleF)printRectangles[printRectangleIndex]).Height *
                    bmp.VerticalResolution); // height

            e.Graphics.PageUnit = GraphicsUnit.Pixel;
            // The slice is cut out and drawn on its own: given a source rectangle as well, a
            // printed page's Graphics under libgdiplus takes the destination in points.
            using (Image part = ((Bitmap)bmp).Clone(sourceRect, bmp.PixelFormat))
            {
                e.Graphics.DrawImage(part, destRect);
            }
            // Moving past the last slice resets the index and list and sets firstImage, which
            // tells OnPrintPage the image is complete and makes the next page request a new one.
            printRectangleIndex += 1;
            if (printRectangleIndex >= printRectangles.Count)
            {
                printRectangleIndex = 0;
                printRectangles.Clear();
                firstImage = true;
            }
        }

        #endregion

        #region ValidateLicensing

        /// <summary>
        /// Checks the license through LicenseManager; at runtime the check runs with the license
        /// context locked.
        /// </summary>
        private void ValidateLicensing()
        {
            // At runtime the lock plus LockContext keep LicenseManager.CurrentContext from being
            // replaced until UnlockContext is called with the same cookie object.
            if (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
            {
                lock (typeof(LicenseManager))
                {
                    object oCookie = new object();

                    try
                    {
                        LicenseManager.LockContext(oCookie);
                        ValidateLicensingInternal();
                    }
                    finally
                    {
                        // The finally block unlocks even if the check throws, so the context is
                        // not left locked.
                        LicenseManager.UnlockContext(oCookie);
                    }
                }
            }
            else
            {
                ValidateLicensingInternal();
            }
        }

        private void ValidateLicensingInternal()
        {
            License license = null;
            // Any license returned is disposed straight away.
            LicenseManager.IsValid(this.GetType(), this, out license);

            if (license != null)
            {
                license.Dispose();
                license = null;
            }
        }

        #endregion

        #endregion


        /// <summary>
        /// Creates a new <see cref="ImagePrintDocument"/> class.
        /// </summary>
        public ImagePrintDocument()
        {
            // Rows and columns start at 1, and printRectangles is created here because
            // OnBeginPrint clears it and None mode reads it.
            rows = 1;
            columns = 1;
            printRectangles = new ArrayList();
            ValidateLicensing();
        }
    }
}
