/*
 * Loads, lays out and draws a document inside the viewer control. LoadFromByteArray writes bytes
 * to a temporary file and displays it, and LoadImageInfo reads page count, frame delays, pixel
 * size and resolution from the frame cache into shared fields. ApplyZoomAndPosition uses those
 * fields to compute the zoom, the page's size on screen and its offset, then either redisplays a
 * PDF page or loads the image. RenderImage copies the visible source region into backGraphics with
 * a chosen interpolation and optional gamma, retrying at lower detail when memory runs out.
 * ResetViewer and CloseDocument2 clear this state, UpdateViewRect and InvalidateImageArea keep the
 * selection rectangle in viewer coordinates, and lastStatus carries the outcome of each step.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using App.Rendering;

namespace TorreZo
{
    public partial class GdViewer : UserControl, GdViewer._GdViewer
    {
        /// <summary>
        /// Builds the status text for a numeric error code: the code in decimal, then, for known
        /// codes, a colon and a description. Any other code returns the bare number. For example
        /// 0x194 is 404, giving "404: Invalid password.", and an unlisted 7 gives just "7". The 410
        /// case is written in decimal and equals 0x19A, the value after 0x199, so 0x191 through
        /// 0x19A form one unbroken run.
        /// </summary>
        private string GetErrorMessage(int errorCode)
        {
            // Conversion.Str puts a leading space before non-negative numbers, and Trim removes
            // it; a negative code keeps its minus sign, as in "-3".
            string message = Strings.Trim(Conversion.Str(errorCode));
            // Each case appends to message rather than replacing it, so the number always stays at
            // the front.
            switch (errorCode)
            {
                case 0x65:
                    message = message + ": The Strength parameter passed to the Encrypt function was invalid.";
                    break;
                case 0x66:
                    message = message + ": The Permissions parameter passed to the Encrypt function was invalid.";
                    break;
                case 0x67:
                    message = message + ": The Encrypt function was used on a document that was already encrypted.";
                    break;
                case 0x68:
                    message = message + ": The Encrypt function failed for an unknown reason.";
                    break;
                case 0xC9:
                    message = message + ": The SetInformation function failed because the document is encrypted.";
                    break;
                case 0xCA:
                    message = message + ": The Key parameter passed to the SetInformation function was out of range.";
                    break;
                case 0x12D:
                    message = message + ": An invalid combination of barcode and option was sent to the DrawBarcode function.";
                    break;
                case 0x12E:
                    message = message + ": Non-numeric characters were sent to DrawBarcode using EAN-13.";
                    break;
                case 0x12F:
                    message = message + ": The EAN-13 barcode has an invalid checksum character.";
                    break;
                case 0x191:
                    message = message + ": Could not open input file.";
                    break;
                case 0x192:
                    message = message + ": Output file already exists and could not be deleted.";
                    break;
                case 0x193:
                    message = message + ": Could not open output file.";
                    break;
                case 0x194:
                    message = message + ": Invalid password.";
                    break;
                case 0x195:
                    message = message + ": Document is not encrypted.";
                    break;
                case 0x196:
                    message = message + ": Document is already encrypted.";
                    break;
                case 0x197:
                    message = message + ": Invalid encryption strength.";
                    break;
                case 0x198:
                    message = message + ": Invalid permissions.";
                    break;
                case 0x199:
                    message = message + ": Invalid file structure, file is damaged.";
                    break;
                case 410:
                    message = message + ": One of the input files is encrypted.";
                    break;
                case 0x1F5:
                    message = message + ": The specified FileHandle was invalid.";
                    break;
                case 0x3E7:
                    message = message + ": The function could not be used because the library is not unlocked.";
                    break;
            }
            return message;
        }

        /// <summary>
        /// Picks the resampling mode used when the page bitmap is scaled onto the back buffer;
        /// RenderImage casts the result to the GDI+ InterpolationMode. At a base zoom of exactly
        /// 1.0, source and screen pixels match, so nearest neighbour is used whatever the quality
        /// setting. A DisplayQuality value not listed in the switch leaves the mode at 0.
        /// </summary>
        private InterpolationMode GetInterpolationMode()
        {
            double zoom = GetBaseZoom();
            InterpolationMode interpolation = 0;
            if (zoom != 1.0)
            {
                // In continuous view the DisplayQuality setting is not consulted: the mode depends
                // only on isPrintingDone, and the displayQuality field is overwritten to match as
                // a side effect of this call.
                if (continuousView)
                {
                    // Once isPrintingDone is set, the slower high-quality bicubic filter is used;
                    // before that, the fastest nearest-neighbour filter.
                    if (isPrintingDone)
                    {
                        interpolation = InterpolationMode.InterpolationModeHighQualityBicubic;
                        this.displayQuality = DisplayQuality.DisplayQualityBicubicHQ;
                    }
                    else
                    {
                        interpolation = InterpolationMode.InterpolationModeNearestNeighbor;
                        this.displayQuality = DisplayQuality.DisplayQualityLow;
                    }
                }
                else
                {
                    // Plain and HQ variants map to the same GDI+ filter: both bilinear settings
                    // give high-quality bilinear, and both bicubic settings give high-quality
                    // bicubic.
                    switch (this.DisplayQuality)
                    {
                        case DisplayQuality.DisplayQualityLow:
                            interpolation = InterpolationMode.InterpolationModeNearestNeighbor;
                            break;

                        case DisplayQuality.DisplayQualityBilinear:
                            interpolation = InterpolationMode.InterpolationModeHighQualityBilinear;
                            break;

                        case DisplayQuality.DisplayQualityBicubic:
                            interpolation = InterpolationMode.InterpolationModeHighQualityBicubic;
                            break;

                        case DisplayQuality.DisplayQualityBilinearHQ:
                            interpolation = InterpolationMode.InterpolationModeHighQualityBilinear;
                            break;

                        case DisplayQuality.DisplayQualityBicubicHQ:
                            interpolation = InterpolationMode.InterpolationModeHighQualityBicubic;
                            break;
                    }
                }
            }
            else
            {
                interpolation = InterpolationMode.InterpolationModeNearestNeighbor;
            }
            return interpolation;
        }

        /// <summary>
        /// Returns the page's width-to-height ratio as shown on screen; ApplyZoomAndPosition
        /// divides documentWidth by it to get documentHeight. For bitmaps and metafiles, the pixel
        /// ratio is multiplied by documentResolution, the vertical-over-horizontal resolution set
        /// in LoadImageInfo. An 800 by 600 image with documentResolution 2 gives 1.333 times 2 =
        /// 2.667, so a display 400 pixels wide is 150 pixels high. Any other document type keeps
        /// the ratio at 1.0.
        /// </summary>
        private double GetScaleFactor()
        {
            double ratio = 1.0;
            switch (this.documentType)
            {
                case DocumentType.DocumentTypeBitmap:
                case DocumentType.DocumentTypeMetaFile:
                    // A zero dimension would give a ratio of 0 or infinity, so the default of 1.0
                    // is kept instead and the later division never sees zero.
                    if ((this.pagePixelWidth > 0) && (this.pagePixelHeight > 0))
                    {
                        ratio = (((double)this.pagePixelWidth) / ((double)this.pagePixelHeight)) * this.documentResolution;
                    }
                    break;

                case DocumentType.DocumentTypePDF:
                {
                    double pdfWidth = 0.0;
                    double pdfHeight = 0.0;
                    // For PDF, the ratio comes from the current page's size in inches, requested
                    // with the present rotation value.
                    PdfNative.GetPageSizeInches(this.documentHandle, ref pdfWidth, ref pdfHeight, this.rotation, this.currentPage);
                    if ((pdfWidth > 0.0) && (pdfHeight > 0.0))
                    {
                        ratio = pdfWidth / pdfHeight;
                    }
                    break;
                }
            }
            return ratio;
        }

        /// <summary>
        /// Hit test against the selection bounds held in dragState, in viewer coordinates as set by
        /// InvalidateImageArea. The bounds are widened by 4 pixels on every side so a point just
        /// outside the border still counts: with Left 10 and Width 100, x from 6 to 114 passes.
        /// Returns false whenever IsRect reports no rectangle.
        /// </summary>
        private bool IsPointOverImage(int x, int y)
        {
            return ((((this.IsRect() && (x >= (this.dragState.Left - 4.0))) && ((x <= ((this.dragState.Left + this.dragState.Width) + 4.0)) && (y >= (this.dragState.Top - 4.0)))) && (y <= ((this.dragState.Top + this.dragState.Height) + 4.0))));
        }

        /// <summary>
        /// Shows a document held in memory by writing it to a new temporary file and passing that
        /// path to DisplayFromFileICM when useIcm is set, otherwise to DisplayFromFile. The display
        /// result is kept in lastStatus.
        /// </summary>
        private void LoadFromByteArray(ref byte[] data, bool useIcm = false)
        {
            string filename = ArrayUtils.GetTempFilePath();
            // FreeFile returns an unused file number. The file is closed again before display, so
            // the display routine opens it on its own.
            int fileNumber = FileSystem.FreeFile();
            FileSystem.FileOpen(fileNumber, filename, OpenMode.Binary, OpenAccess.Write, OpenShare.Default, -1);
            // Record number -1 writes at the current position, the start of the newly opened file.
            // With ArrayIsDynamic false, only the raw bytes are written, with no array descriptor.
            FileSystem.FilePut(fileNumber, data, -1L, false, false);
            FileSystem.FileClose(fileNumber);
            if (useIcm)
            {
                this.lastStatus = this.DisplayFromFileICM(filename);
            }
            else
            {
                this.lastStatus = this.DisplayFromFile(filename);
            }
            // On success the temporary file is kept and its path recorded. For bitmaps and
            // metafiles it becomes documentPath and isSaved is set. For PDF, isReadOnly is set and
            // the path goes into documentPassword, which CloseDocument2 reads to delete the file
            // when the document closes.
            if (this.lastStatus == TorreZoStatus.OK)
            {
                switch (this.documentType)
                {
                    case DocumentType.DocumentTypeBitmap:
                    case DocumentType.DocumentTypeMetaFile:
                        this.isSaved = true;
                        this.documentPath = filename;
                        break;

                    case DocumentType.DocumentTypePDF:
                        this.isReadOnly = true;
                        this.documentPassword = filename;
                        break;
                }
            }
            else
            {
                // On failure the temporary file is not recorded anywhere, so it is deleted right
                // away.
                FileSystem.Kill(filename);
            }
        }

        /// <summary>
        /// Reads an image's page count, frame delays, pixel size and resolution from the frame
        /// cache into the viewer's fields. With the default context 0, the current imageId is used
        /// and the page-count section runs. A non-zero context reads only the size and resolution
        /// of that image, leaving pageCount and the animation state untouched. lastStatus ends with
        /// the first failing status, or InvalidParameter when no image id is available.
        /// </summary>
        private void LoadImageInfo(int context = 0)
        {
            DocumentFormat format = default(DocumentFormat);
            bool hasContext = false;
            if (context == 0)
            {
                context = this.imageId;
                format = FrameCacheModule.GetDocumentFormat(context);
            }
            else
            {
                hasContext = true;
            }
            // Page counting here covers only raster and metafile documents; a PDF's page count is
            // not touched.
            if (((this.documentType == DocumentType.DocumentTypeBitmap) || (this.documentType == DocumentType.DocumentTypeMetaFile)) && !hasContext)
            {
                switch (format)
                {
                    // For a GIF, the frame count becomes pageCount, falling back to a single frame
                    // if the count can't be read.
                    case DocumentFormat.DocumentFormatGIF:
                        if (FrameCacheModule.GetFrameCount(context, ref this.pageCount) != TorreZoStatus.OK)
                        {
                            this.pageCount = 1;
                        }
                        if (this.pageCount > 1)
                        {
                            // The array has pageCount slots, one delay per frame, and is stored in
                            // selectedPages.
                            this.selectedPages = new int[(this.pageCount - 1) + 1];
                            FrameCacheModule.GetFrameDelays(context, ref this.selectedPages);
                            int first = 0;
                            int last = this.pageCount - 1;
                            // Each delay is rescaled in place: a stored 0 becomes 100, and any
                            // other value is multiplied by ten, so 5 becomes 50.
                            for (int i = first; i <= last; i++)
                            {
                                if (this.selectedPages[i] == 0)
                                {
                                    this.selectedPages[i] = 100;
                                }
                                else
                                {
                                    this.selectedPages[i] *= 10;
                                }
                            }
                        }
                        // Only a GIF with more than one frame counts as animated.
                        this.isAnimatedGif = this.pageCount > 1;
                        break;

                    case DocumentFormat.DocumentFormatTIFF:
                        // TIFF pages are counted but never animated, so isAnimatedGif stays false.
                        this.isAnimatedGif = false;
                        if (FrameCacheModule.GetPageCount(context, ref this.pageCount) != TorreZoStatus.OK)
                        {
                            this.pageCount = 1;
                        }
                        break;

                    default:
                        this.pageCount = 1;
                        break;
                }
                // An animated GIF starts playing at once when gifAnimating is set; otherwise the
                // play menu item is enabled just when the image is animated.
                if (this.isAnimatedGif && this.gifAnimating)
                {
                    this.GifPlay();
                }
                else
                {
                    this.MenuItem05.Enabled = this.isAnimatedGif;
                }
                // The menu's page items follow the page count just read.
                this.SetCurrentPage(this.currentPage);
            }
            // Height, width, horizontal resolution and vertical resolution are read in that order,
            // each only if the previous read succeeded. When showScrollBars is false, a failing
            // read also shows a message box. The horizontal resolution is read into dragStartY and
            // the vertical into dragStartX.
            if (context != 0)
            {
                this.lastStatus = FrameCacheModule.GetHeight(context, ref this.pagePixelHeight);
                if (this.lastStatus == TorreZoStatus.OK)
                {
                    this.lastStatus = FrameCacheModule.GetWidth(context, ref this.pagePixelWidth);
                    if (this.lastStatus == TorreZoStatus.OK)
                    {
                        this.lastStatus = FrameCacheModule.GetHorizontalResolution(context, ref this.dragStartY);
                        // A horizontal resolution of zero triggers the horizontal message and
                        // skips the vertical read, even though lastStatus stays OK.
                        if ((this.lastStatus == TorreZoStatus.OK) && (this.dragStartY != 0f))
                        {
                            this.lastStatus = FrameCacheModule.GetVerticalResolution(context, ref this.dragStartX);
                            if ((this.lastStatus != TorreZoStatus.OK) || (this.dragStartX == 0f))
                            {
                                if (!this.showScrollBars)
                                {
                                    Interaction.MsgBox("Invalid image: Can not get picture vertical resolution", MsgBoxStyle.Critical);
                                }
                            }
                        }
                        else if (!this.showScrollBars)
                        {
                            Interaction.MsgBox("Invalid image: Can not get picture horizontal resolution", MsgBoxStyle.Critical);
                        }
                        // Values are committed only while lastStatus is still OK. A failed height,
                        // width or vertical read therefore skips documentResolution, the size
                        // clamps and CalculateMinZoom.
                        if (this.lastStatus == TorreZoStatus.OK)
                        {
                            // documentResolution is vertical over horizontal resolution: 72
                            // horizontal and 144 vertical give 2.0, and equal resolutions give
                            // 1.0. It is forced to 1.0 when the horizontal value is zero, which
                            // avoids dividing by zero, or when fitWidth is set.
                            if ((this.dragStartY == 0f) || this.fitWidth)
                            {
                                this.documentResolution = 1.0;
                            }
                            else
                            {
                                this.documentResolution = this.dragStartX / this.dragStartY;
                            }
                            // Sizes are clamped to at least 1 pixel so GetScaleFactor and the zoom
                            // arithmetic never divide by zero.
                            if (this.pagePixelWidth < 1)
                            {
                                this.pagePixelWidth = 1;
                            }
                            if (this.pagePixelHeight < 1)
                            {
                                this.pagePixelHeight = 1;
                            }
                            // CalculateMinZoom runs only after size and resolution are final.
                            this.CalculateMinZoom();
                        }
                    }
                    else if (!this.showScrollBars)
                    {
                        Interaction.MsgBox("Invalid image: Can not get picture width", MsgBoxStyle.Critical);
                    }
                }
                else if (!this.showScrollBars)
                {
                    Interaction.MsgBox("Invalid image: Can not get picture height.", MsgBoxStyle.Critical);
                }
            }
            else
            {
                // context can still be 0 here only when imageId was 0.
                this.lastStatus = TorreZoStatus.InvalidParameter;
            }
        }

        /// <summary>
        /// Draws the visible part of displayBitmap into backGraphics, then repaints the control.
        /// Nothing is drawn when displayedImageId is 0 or the base zoom is not positive, and
        /// lastStatus is then Aborted. Placement comes from documentLeft, documentTop,
        /// documentWidth and documentHeight as set by ApplyZoomAndPosition. The source region found
        /// is kept in displayedLeft, displayedTop, displayedWidth and displayedHeight.
        /// </summary>
        private void RenderImage()
        {
            bool documentChanged = false;
            ImageAttributes imageAttr = new ImageAttributes();
            bool useGamma = false;
            // The timer is stopped first. Near the end it is re-enabled only in continuous view,
            // and only while isPrintingDone is false.
            this.QualityTimer.Enabled = false;
            this.UpdateScrollBars();
            if ((this.displayedImageId != 0) && (this.GetBaseZoom() > 0.0))
            {
                this.lastStatus = TorreZoStatus.OK;
                // The field pageHeight holds the handle of the last image drawn here, so a
                // different active handle marks a document change. The before-change handler fires
                // now and the after-change handler after drawing. CloseDocument2 sets the field to
                // 0, so after a close any non-zero handle counts as a change.
                if (this.GetActiveImageHandle() != this.pageHeight)
                {
                    if (this.beforeDocumentChangeHandler != null)
                    {
                        this.beforeDocumentChangeHandler();
                    }
                    documentChanged = true;
                    this.pageHeight = this.GetActiveImageHandle();
                }
                // With LockViewer set, the buffer is not redrawn, but the document-change
                // handlers, the selection bounds and Refresh still run.
                if (!this.LockViewer)
                {
                    if (this.continuousView && !this.isInitialized)
                    {
                        this.isPrintingDone = false;
                    }
                    double destX;
                    double destY;
                    double destWidth;
                    double destHeight;
                    Rectangle clientRectangle = base.ClientRectangle;
                    // The usable area excludes whichever scroll bars are currently visible.
                    int width = clientRectangle.Width - Conversions.ToInteger(Interaction.IIf(this.VerticalScrollBar.Visible, this.VerticalScrollBar.Width, 0));
                    clientRectangle = base.ClientRectangle;
                    int height = clientRectangle.Height - Conversions.ToInteger(Interaction.IIf(this.HorizontalScrollBar.Visible, this.HorizontalScrollBar.Height, 0));
                    // A gamma other than 1 is applied through ImageAttributes; at exactly 1, the
                    // DrawImage overload without attributes is used.
                    if (this.gamma != 1f)
                    {
                        useGamma = true;
                        imageAttr.SetGamma(this.gamma);
                    }
                    // Stretch mode draws the whole page into the whole usable area, ignoring
                    // scroll offsets and aspect ratio.
                    if (this.zoomMode == ViewerZoomMode.ZoomModeToViewer)
                    {
                        destX = 0.0;
                        destY = 0.0;
                        destHeight = height;
                        destWidth = width;
                        this.displayedLeft = 0.0;
                        this.displayedTop = 0.0;
                        this.displayedWidth = this.pagePixelWidth;
                        this.displayedHeight = this.pagePixelHeight;
                    }
                    else
                    {
                        // When the zoomed page is wider than the view, only a slice is drawn.
                        // documentLeft is the page's screen offset, zero or negative when
                        // scrolled, so its negation divided by the zoom gives the first source
                        // column. At zoom 2, with documentLeft -300 and a 500-pixel view, source
                        // columns 150 to 400 fill the view.
                        if (this.documentWidth > width)
                        {
                            this.displayedLeft = (int)Math.Round((double)(-this.documentLeft / this.GetBaseZoom()));
                            destX = 0.0;
                            destWidth = width;
                            this.displayedWidth = (int)Math.Round((double)(width / this.GetBaseZoom()));
                        }
                        else
                        {
                            // A page narrower than the view is drawn whole, at its screen offset
                            // and zoomed width.
                            this.displayedLeft = 0.0;
                            destX = this.documentLeft;
                            destWidth = this.documentWidth;
                            this.displayedWidth = this.pagePixelWidth;
                        }
                        // The vertical source values are also multiplied by documentResolution,
                        // because GetScaleFactor made screen height depend on it. At zoom 1, with
                        // documentResolution 2, documentTop -100 and a 400-pixel view, source rows
                        // 200 to 1000 are drawn.
                        if (this.documentHeight > height)
                        {
                            destY = 0.0;
                            destHeight = height;
                            this.displayedTop = ((-this.documentTop / this.GetBaseZoom()) * this.documentResolution);
                            this.displayedHeight = ((height / this.GetBaseZoom()) * this.documentResolution);
                        }
                        else
                        {
                            this.displayedTop = 0.0;
                            destY = this.documentTop;
                            destHeight = this.documentHeight;
                            this.displayedHeight = this.pagePixelHeight;
                        }
                    }
                    double srcX = this.displayedLeft;
                    double srcY = this.displayedTop;
                    double srcWidth = this.displayedWidth;
                    double srcHeight = this.displayedHeight;
                    // A slice that would run past the page's right or bottom edge is shifted back
                    // so it ends exactly on the edge; its size is unchanged. A 250-column slice
                    // starting at 800 on a 1000-pixel page starts at 750 instead.
                    if ((srcWidth + srcX) > this.pagePixelWidth)
                    {
                        srcX = this.pagePixelWidth - srcWidth;
                    }
                    if ((srcHeight + srcY) > this.pagePixelHeight)
                    {
                        srcY = this.pagePixelHeight - srcHeight;
                    }
                    // The buffer is cleared to BackColor so areas outside the page show the
                    // background. Smoothing, offset and compositing are set for speed; only the
                    // interpolation mode varies with quality.
                    this.backGraphics.Clear(this.BackColor);
                    this.backGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                    this.backGraphics.PixelOffsetMode = PixelOffsetMode.None;
                    this.backGraphics.CompositingQuality = CompositingQuality.HighSpeed;
                    this.backGraphics.InterpolationMode = (System.Drawing.Drawing2D.InterpolationMode)this.GetInterpolationMode();
                    // Out-of-memory errors are handled in three stages: draw normally, draw again
                    // after a garbage collection, then draw from a copy one third the size.
                    try
                    {
                        if (!useGamma)
                        {
                            this.backGraphics.DrawImage(this.displayBitmap, new Rectangle((int)Math.Round(destX), (int)Math.Round(destY), (int)Math.Round(destWidth), (int)Math.Round(destHeight)), (int)Math.Round(srcX), (int)Math.Round(srcY), (int)Math.Round(srcWidth), (int)Math.Round(srcHeight), GraphicsUnit.Pixel);
                        }
                        else
                        {
                            this.backGraphics.DrawImage(this.displayBitmap, new Rectangle((int)Math.Round(destX), (int)Math.Round(destY), (int)Math.Round(destWidth), (int)Math.Round(destHeight)), (int)Math.Round(srcX), (int)Math.Round(srcY), (int)Math.Round(srcWidth), (int)Math.Round(srcHeight), GraphicsUnit.Pixel, imageAttr);
                        }
                    }
                    catch (OutOfMemoryException outOfMemory)
                    {
                        // A first out-of-memory error triggers a full garbage collection and one
                        // identical retry. The ProjectData calls record and then clear the Visual
                        // Basic Err state around each handled exception.
                        ProjectData.SetProjectError(outOfMemory);
                        GC.Collect();
                        try
                        {
                            if (!useGamma)
                            {
                                this.backGraphics.DrawImage(this.displayBitmap, new Rectangle((int)Math.Round(destX), (int)Math.Round(destY), (int)Math.Round(destWidth), (int)Math.Round(destHeight)), (int)Math.Round(srcX), (int)Math.Round(srcY), (int)Math.Round(srcWidth), (int)Math.Round(srcHeight), GraphicsUnit.Pixel);
                            }
                            else
                            {
                                this.backGraphics.DrawImage(this.displayBitmap, new Rectangle((int)Math.Round(destX), (int)Math.Round(destY), (int)Math.Round(destWidth), (int)Math.Round(destHeight)), (int)Math.Round(srcX), (int)Math.Round(srcY), (int)Math.Round(srcWidth), (int)Math.Round(srcHeight), GraphicsUnit.Pixel, imageAttr);
                            }
                        }
                        catch (OutOfMemoryException retryOutOfMemory)
                        {
                            ProjectData.SetProjectError(retryOutOfMemory);
                            try
                            {
                                // Last stage: a thumbnail one third the width and height, with the
                                // source coordinates divided by 3 to match, so source column 150
                                // becomes 50. The destination rectangle is unchanged, so the view
                                // shows the same area at lower detail.
                                Image thumbnailImage = this.displayBitmap.GetThumbnailImage((int)Math.Round((double)(((double)this.displayBitmap.Width) / 3.0)), (int)Math.Round((double)(((double)this.displayBitmap.Height) / 3.0)), null, new IntPtr(0));
                                try
                                {
                                    if (!useGamma)
                                    {
                                        this.backGraphics.DrawImage(thumbnailImage, new Rectangle((int)Math.Round(destX), (int)Math.Round(destY), (int)Math.Round(destWidth), (int)Math.Round(destHeight)), (int)Math.Round((double)(srcX / 3.0)), (int)Math.Round((double)(srcY / 3.0)), (int)Math.Round((double)(srcWidth / 3.0)), (int)Math.Round((double)(srcHeight / 3.0)), GraphicsUnit.Pixel);
                                    }
                                    else
                                    {
                                        this.backGraphics.DrawImage(thumbnailImage, new Rectangle((int)Math.Round(destX), (int)Math.Round(destY), (int)Math.Round(destWidth), (int)Math.Round(destHeight)), (int)Math.Round((double)(srcX / 3.0)), (int)Math.Round((double)(srcY / 3.0)), (int)Math.Round((double)(srcWidth / 3.0)), (int)Math.Round((double)(srcHeight / 3.0)), GraphicsUnit.Pixel, imageAttr);
                                    }
                                }
                                catch (Exception drawError)
                                {
                                    ProjectData.SetProjectError(drawError);
                                    this.lastStatus = TorreZoStatus.OutOfMemory;
                                    ProjectData.ClearProjectError();
                                }
                                // The thumbnail is disposed whether or not its draw failed, since
                                // that failure is caught just above.
                                thumbnailImage.Dispose();
                            }
                            catch (Exception thumbnailError)
                            {
                                ProjectData.SetProjectError(thumbnailError);
                                this.lastStatus = TorreZoStatus.OutOfMemory;
                                ProjectData.ClearProjectError();
                            }
                            // Only a failure in this last stage sets OutOfMemory. The user then
                            // sees a message unless showScrollBars is true.
                            if (this.lastStatus == TorreZoStatus.OutOfMemory)
                            {
                                if (!this.showScrollBars)
                                {
                                    Interaction.MsgBox("Not enough memory to render the image.", MsgBoxStyle.OkOnly);
                                }
                            }
                            ProjectData.ClearProjectError();
                        }
                        ProjectData.ClearProjectError();
                    }
                    catch (Exception renderError)
                    {
                        // Any other error from the first draw sets GenericError, with a message
                        // under the same showScrollBars rule.
                        ProjectData.SetProjectError(renderError);
                        if (!this.showScrollBars)
                        {
                            Interaction.MsgBox("Unable to render this image.", MsgBoxStyle.OkOnly);
                        }
                        this.lastStatus = TorreZoStatus.GenericError;
                        ProjectData.ClearProjectError();
                    }
                    // The page-displayed handler fires after every draw attempt, including failed
                    // ones.
                    if (this.pageDisplayedHandler != null)
                    {
                        this.pageDisplayedHandler();
                    }
                    // QualityTimer runs only in continuous view, and only while isPrintingDone is
                    // false, the state in which GetInterpolationMode chose nearest neighbour.
                    if (!this.isPrintingDone)
                    {
                        this.QualityTimer.Enabled = this.continuousView;
                    }
                }
                if (useGamma)
                {
                    imageAttr.Dispose();
                }
                // The after-change handler pairs with the before-change call above and fires even
                // when LockViewer skipped drawing.
                if (documentChanged && (this.afterDocumentChangeHandler != null))
                {
                    this.afterDocumentChangeHandler();
                }
            }
            else
            {
                this.lastStatus = TorreZoStatus.Aborted;
            }
            // With an active selection, its fields rectLeftInches, leftMargin, bottomMargin and
            // rightMargin are passed as X, Y, width and height in document coordinates. They
            // become viewer bounds, so the selection follows the new scroll and zoom.
            if (this.rectActive && (this.displayedImageId != 0))
            {
                this.InvalidateImageArea(this.rectLeftInches, this.leftMargin, this.bottomMargin, this.rightMargin);
            }
            // Refresh repaints the control from the buffer. isEncrypted is then set true, as
            // ApplyZoomAndPosition also does at its end.
            base.Refresh();
            this.isEncrypted = true;
        }

        /// <summary>
        /// Closes the native PDF document and clears the page data, the handle, the rotation and
        /// the last-drawn handle kept in pageHeight. Returns 0 after closing, or -1 when no
        /// document handle was open. When isReadOnly is set, a temporary file made by
        /// LoadFromByteArray, whose path sits in documentPassword, is deleted if it is still found.
        /// </summary>
        private int CloseDocument2()
        {
            int result;
            if (this.documentHandle != 0)
            {
                PdfNative.Close(this.documentHandle);
                this.pageInfos = null;
                this.documentHandle = 0;
                this.rotation = RotateFlipType.RotateNoneFlipNone;
                this.pageHeight = 0;
                result = 0;
                if (this.isReadOnly)
                {
                    // Kill runs only when FindFile returns a non-empty result for the stored path.
                    if (!string.IsNullOrEmpty(ArrayUtils.FindFile(this.documentPassword)))
                    {
                        FileSystem.Kill(this.documentPassword);
                    }
                    this.isReadOnly = false;
                }
            }
            else
            {
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Converts a rectangle given in document coordinates to viewer coordinates and stores it
        /// as the bounds of dragState, which IsPointOverImage tests. It only updates those bounds;
        /// in RenderImage, the Refresh that follows does the repainting.
        /// </summary>
        private void InvalidateImageArea(double X, double Y, double Width, double Height)
        {
            double left = 0.0;
            double top = 0.0;
            // Both corners are converted, so the width and height reflect the current zoom and
            // scroll position.
            this.ConvertDocumentToViewer(X, Y, ref left, ref top);
            double right = 0.0;
            double bottom = 0.0;
            this.ConvertDocumentToViewer(X + Width, Y + Height, ref right, ref bottom);
            double height = bottom - top;
            double width = right - left;
            // A zero or negative size, such as from a zero-width selection, becomes 1 so the
            // bounds are never empty.
            if (height <= 0.0)
            {
                height = 1.0;
            }
            if (width <= 0.0)
            {
                width = 1.0;
            }
            this.dragState.SetBounds(left, top, width, height);
        }

        /// <summary>
        /// Recomputes the zoom, the page's displayed size and its position in the view, then loads
        /// the image at that layout. The order matters: zoom first, since documentWidth and
        /// documentHeight depend on it, then the scroll ranges, then horizontal and vertical
        /// placement. Each axis is aligned within the view when the page fits, or taken from the
        /// scroll bars when it overflows. A PDF whose zoom changed is instead redisplayed through
        /// DisplayPageCore, and the method returns early.
        /// </summary>
        private void ApplyZoomAndPosition(int context = 0)
        {
            bool zoomChanged = false;
            this.isPrintingDone = false;
            // A context of 0 means argbCopyId when it is non-zero, otherwise imageId.
            if (context == 0)
            {
                if (this.argbCopyId == 0)
                {
                    context = this.imageId;
                }
                else
                {
                    context = this.argbCopyId;
                }
            }
            Rectangle clientRectangle = base.ClientRectangle;
            // Scroll bars are subtracted here only when they are always shown; the isZoomLocked
            // branch below recomputes the view from the actual scroll ranges.
            int viewWidth = clientRectangle.Width - Conversions.ToInteger(Interaction.IIf(this.alwaysShowScrollBars, this.VerticalScrollBar.Width, 0));
            clientRectangle = base.ClientRectangle;
            int viewHeight = clientRectangle.Height - Conversions.ToInteger(Interaction.IIf(this.alwaysShowScrollBars, this.HorizontalScrollBar.Height, 0));
            // A zero or negative view size skips layout and loading but still runs the flag resets
            // at the end.
            if ((viewHeight > 0) && (viewWidth > 0))
            {
                double zoom = this.CalculateZoomFactor();
                this.SetZoomValue(zoom);
                // The zoom-area origin is rescaled by new over old zoom: 200 at zoom 1 becomes 300
                // at zoom 1.5. Because of the return, isBusy stays true and the final flag resets
                // are skipped.
                if ((this.documentType == DocumentType.DocumentTypePDF) && (this.lastZoom != this.currentZoom))
                {
                    this.isBusy = true;
                    this.zoomAreaLeft = (int)Math.Round((double)((this.zoomAreaLeft / this.lastZoom) * this.currentZoom));
                    this.zoomAreaTop = (int)Math.Round((double)((this.zoomAreaTop / this.lastZoom) * this.currentZoom));
                    this.DisplayPageCore(this.currentPage, true);
                    return;
                }
                else
                {
                    double vScrollRatio;
                    double hScrollRatio;
                    GdViewer.BeforeZoomChangeEventHandler beforeZoomChange;
                    // documentScale holds the zoom of the previous layout, so a difference marks a
                    // zoom change. The change clears a PDF selection and fires the before-zoom
                    // handler; the after-zoom handler fires only once the image is loaded below.
                    if (this.documentScale != this.currentZoom)
                    {
                        if (this.documentType == DocumentType.DocumentTypePDF)
                        {
                            this.ClearRect();
                        }
                        zoomChanged = true;
                        beforeZoomChange = this.beforeZoomChangeHandler;
                        if (beforeZoomChange != null)
                        {
                            beforeZoomChange();
                        }
                    }
                    this.documentScale = this.currentZoom;
                    // In ZoomModeToViewer, documentWidth and documentHeight are not recomputed and
                    // keep their previous values.
                    if (this.zoomMode != ViewerZoomMode.ZoomModeToViewer)
                    {
                        this.documentWidth = this.pagePixelWidth * this.GetBaseZoom();
                        // With pagePixelWidth 800, zoom 0.5 and ratio 1.333, documentWidth is 400 and
                        // documentHeight is 300.
                        this.documentHeight = this.documentWidth / this.GetScaleFactor();
                    }
                    // Scroll positions are saved as fractions of their old maximum before
                    // RecalculateScrollRanges changes the ranges. A view at 150 of 300 (0.5) lands
                    // at 250 when the new maximum is 500. A maximum of 0 gives a fraction of 0.
                    if (this.vScrollMax > 0)
                    {
                        vScrollRatio = this.VerticalScrollBar.Value / ((double)this.vScrollMax);
                    }
                    else
                    {
                        vScrollRatio = 0.0;
                    }
                    if (this.hScrollMax > 0)
                    {
                        hScrollRatio = this.HorizontalScrollBar.Value / ((double)this.hScrollMax);
                    }
                    else
                    {
                        hScrollRatio = 0.0;
                    }
                    this.RecalculateScrollRanges();
                    this.isEncrypted = false;
                    // While isLoading is set, the position comes from zoomAreaLeft and zoomAreaTop
                    // scaled by the zoom rather than from the scroll bars. It is clamped between
                    // minus the scroll maximum and 0, and the scroll bars are set to match.
                    // Clearing isMultiPage and hasAlpha stops them from triggering the alignment
                    // steps below until ResetViewer sets them again.
                    if (this.isLoading)
                    {
                        this.documentLeft = -this.zoomAreaLeft * this.GetBaseZoom();
                        this.documentTop = -this.zoomAreaTop * this.GetBaseZoom();
                        if (this.documentLeft < -((double)this.hScrollMax))
                        {
                            this.documentLeft = -((double)this.hScrollMax);
                        }
                        else if (this.documentLeft > 0.0)
                        {
                            this.documentLeft = 0.0;
                        }
                        if (this.documentTop < -((double)this.vScrollMax))
                        {
                            this.documentTop = -((double)this.vScrollMax);
                        }
                        else if (this.documentTop > 0.0)
                        {
                            this.documentTop = 0.0;
                        }
                        this.HorizontalScrollBar.Value = (int)Math.Round((double)-this.documentLeft);
                        this.VerticalScrollBar.Value = (int)Math.Round((double)-this.documentTop);
                        this.isMultiPage = false;
                        this.hasAlpha = false;
                    }
                    // With the zoom locked, each scroll bar's size is subtracted only when its
                    // range is non-zero or scroll bars are always shown.
                    if (this.isZoomLocked)
                    {
                        if ((this.hScrollMax > 0) || this.alwaysShowScrollBars)
                        {
                            clientRectangle = base.ClientRectangle;
                            viewHeight = clientRectangle.Height - this.HorizontalScrollBar.Height;
                        }
                        else
                        {
                            clientRectangle = base.ClientRectangle;
                            viewHeight = clientRectangle.Height;
                        }
                        if ((this.vScrollMax > 0) || this.alwaysShowScrollBars)
                        {
                            clientRectangle = base.ClientRectangle;
                            viewWidth = clientRectangle.Width - this.VerticalScrollBar.Width;
                        }
                        else
                        {
                            clientRectangle = base.ClientRectangle;
                            viewWidth = clientRectangle.Width;
                        }
                    }
                    // A page narrower than the view is placed by documentPosition. For an
                    // 800-pixel view and a 500-pixel page, left gives 0, centre gives 150 and
                    // right gives 300.
                    if (this.documentWidth <= viewWidth)
                    {
                        switch (this.documentPosition)
                        {
                            case ViewerDocumentPosition.DocumentPositionMiddleLeft:
                            case ViewerDocumentPosition.DocumentPositionTopLeft:
                            case ViewerDocumentPosition.DocumentPositionBottomLeft:
                                this.documentLeft = 0.0;
                                break;

                            case ViewerDocumentPosition.DocumentPositionMiddleRight:
                            case ViewerDocumentPosition.DocumentPositionTopRight:
                            case ViewerDocumentPosition.DocumentPositionBottomRight:
                                this.documentLeft = viewWidth - this.documentWidth;
                                break;

                            case ViewerDocumentPosition.DocumentPositionMiddleCenter:
                            case ViewerDocumentPosition.DocumentPositionTopCenter:
                            case ViewerDocumentPosition.DocumentPositionBottomCenter:
                                this.documentLeft = (viewWidth - this.documentWidth) / 2.0;
                                break;
                        }
                    }
                    else
                    {
                        // An overflowing page keeps its saved scroll fraction unless the alignment
                        // rule applies. The rule holds when hasAlpha is set, flipVertical is off
                        // or isGifLooping is on, and autoFit is off, or whenever keepFrames is
                        // set. documentAlignment then picks 0, 0.5 or 1 of the range. The scroll
                        // bar is set from the fraction, and documentLeft is its negation. While
                        // isLoading is set, the position computed above is kept instead.
                        if (!this.isLoading)
                        {
                            if ((this.hasAlpha && ((!this.flipVertical || this.isGifLooping) && !this.autoFit)) || this.keepFrames)
                            {
                                switch (this.documentAlignment)
                                {
                                    case ViewerDocumentAlignment.DocumentAlignmentMiddleLeft:
                                    case ViewerDocumentAlignment.DocumentAlignmentTopLeft:
                                    case ViewerDocumentAlignment.DocumentAlignmentBottomLeft:
                                        hScrollRatio = 0.0;
                                        break;

                                    case ViewerDocumentAlignment.DocumentAlignmentMiddleCenter:
                                    case ViewerDocumentAlignment.DocumentAlignmentTopCenter:
                                    case ViewerDocumentAlignment.DocumentAlignmentBottomCenter:
                                        hScrollRatio = 0.5;
                                        break;

                                    case ViewerDocumentAlignment.DocumentAlignmentMiddleRight:
                                    case ViewerDocumentAlignment.DocumentAlignmentTopRight:
                                    case ViewerDocumentAlignment.DocumentAlignmentBottomRight:
                                        hScrollRatio = 1.0;
                                        break;
                                }
                            }
                            this.HorizontalScrollBar.Value = (int)Math.Round((double)(this.hScrollMax * hScrollRatio));
                            this.documentLeft = -this.HorizontalScrollBar.Value;
                        }
                        // With flipVertical set and isGifLooping off, hasAlpha is cleared, so
                        // afterwards only keepFrames can trigger horizontal alignment.
                        if (this.flipVertical && !this.isGifLooping)
                        {
                            this.hasAlpha = false;
                        }
                    }
                    // Vertical placement mirrors the horizontal case: middle positions are
                    // centred, top positions go to 0, and bottom positions go to view height minus
                    // page height.
                    if (this.documentHeight <= viewHeight)
                    {
                        switch (this.documentPosition)
                        {
                            case ViewerDocumentPosition.DocumentPositionMiddleLeft:
                            case ViewerDocumentPosition.DocumentPositionMiddleRight:
                            case ViewerDocumentPosition.DocumentPositionMiddleCenter:
                                this.documentTop = (viewHeight - this.documentHeight) / 2.0;
                                break;

                            case ViewerDocumentPosition.DocumentPositionTopLeft:
                            case ViewerDocumentPosition.DocumentPositionTopRight:
                            case ViewerDocumentPosition.DocumentPositionTopCenter:
                                this.documentTop = 0.0;
                                break;

                            case ViewerDocumentPosition.DocumentPositionBottomLeft:
                            case ViewerDocumentPosition.DocumentPositionBottomRight:
                            case ViewerDocumentPosition.DocumentPositionBottomCenter:
                                this.documentTop = viewHeight - this.documentHeight;
                                break;
                        }
                    }
                    else
                    {
                        if (!this.isLoading)
                        {
                            // Same alignment rule as the horizontal one, but gated by isMultiPage
                            // and without the autoFit check.
                            if ((this.isMultiPage && (!this.flipVertical || this.isGifLooping)) || this.keepFrames)
                            {
                                switch (this.documentAlignment)
                                {
                                    case ViewerDocumentAlignment.DocumentAlignmentMiddleLeft:
                                    case ViewerDocumentAlignment.DocumentAlignmentMiddleRight:
                                    case ViewerDocumentAlignment.DocumentAlignmentMiddleCenter:
                                        vScrollRatio = 0.5;
                                        break;

                                    case ViewerDocumentAlignment.DocumentAlignmentTopLeft:
                                    case ViewerDocumentAlignment.DocumentAlignmentTopRight:
                                    case ViewerDocumentAlignment.DocumentAlignmentTopCenter:
                                        vScrollRatio = 0.0;
                                        break;

                                    case ViewerDocumentAlignment.DocumentAlignmentBottomLeft:
                                    case ViewerDocumentAlignment.DocumentAlignmentBottomRight:
                                    case ViewerDocumentAlignment.DocumentAlignmentBottomCenter:
                                        vScrollRatio = 1.0;
                                        break;
                                }
                            }
                            this.VerticalScrollBar.Value = (int)Math.Round((double)(this.vScrollMax * vScrollRatio));
                            this.documentTop = -this.VerticalScrollBar.Value;
                        }
                        if (this.flipVertical && !this.isGifLooping)
                        {
                            this.isMultiPage = false;
                        }
                    }
                    // Loading and the after-zoom handler run only when an image id is known, and
                    // UpdateCursor follows them.
                    if (context != 0)
                    {
                        this.LoadImage(context, false);
                        if (zoomChanged)
                        {
                            GdViewer.AfterZoomChangeEventHandler afterZoomChange = this.afterZoomChangeHandler;
                            if (afterZoomChange != null)
                            {
                                afterZoomChange();
                            }
                        }
                        this.UpdateCursor();
                    }
                }
            }
            // These resets run after every layout except the PDF early return. Setting
            // isGifLooping true makes later calls satisfy the flipVertical part of the alignment
            // rule. keepFrames is cleared once a document type is known, so it forces alignment
            // for at most one layout of a loaded document.
            this.UpdateMenuChecks();
            this.isBusy = false;
            this.isLoading = false;
            this.isEncrypted = true;
            this.isGifLooping = true;
            if (this.documentType != DocumentType.DocumentTypeNone)
            {
                this.keepFrames = false;
            }
        }

        /// <summary>
        /// Clears the viewer's document state, with each keep flag preserving one group of fields.
        /// keepDimensions is passed by reference but only read. The image, selection and GIF
        /// playback are stopped before any fields are cleared.
        /// </summary>
        private void ResetViewer([Optional, DefaultParameterValue(false)] bool keepPageCount, [Optional, DefaultParameterValue(false)] ref bool keepDimensions, bool printing = false, bool keepDocumentType = false, bool keepScrollBars = false, bool keepCurrentPage = false)
        {
            // The image and selection are dropped first. A playing GIF is stopped by disabling its
            // timer and menu item; the AnimateGIF setting stays for the next document.
            this.CloseImage();
            this.ClearRect();
            if (this.gifPlaying)
            {
                this.GifFireTimer.Enabled = false;
                this.MenuItem06.Enabled = false;
                this.gifPlaying = false;
            }
            this.MenuItem05.Enabled = false;
            this.MenuItem06.Enabled = false;
            // Without keepDimensions, every size, resolution and layout offset returns to zero,
            // with documentResolution back to 1.0.
            if (!keepDimensions)
            {
                this.pagePixelHeight = 0;
                this.pagePixelWidth = 0;
                this.dragStartY = 0f;
                this.dragStartX = 0f;
                this.documentResolution = 1.0;
                this.documentTop = 0.0;
                this.documentLeft = 0.0;
                this.documentHeight = 0.0;
                this.documentWidth = 0.0;
                this.displayedLeft = 0.0;
                this.displayedTop = 0.0;
                this.displayedWidth = 0.0;
                this.displayedHeight = 0.0;
            }
            if (!keepPageCount)
            {
                this.pageCount = 0;
            }
            if (!keepCurrentPage)
            {
                this.SetCurrentPage(0);
            }
            // Resetting the document type also clears isGifLooping, which ApplyZoomAndPosition
            // reads in its alignment rule.
            if (!keepDocumentType)
            {
                this.documentType = DocumentType.DocumentTypeNone;
                this.isGifLooping = false;
            }
            this.rectActive = false;
            this.mouseDocumentX = 0;
            this.mouseDocumentY = 0;
            // maxZoom returns to its default. lastZoom returns to 0 so the next PDF layout sees a
            // zoom change.
            this.maxZoom = DEFAULT_ZOOM_MAX;
            this.lastZoom = 0.0;
            if (!this.customCursor)
            {
                this.Cursor = Cursors.Default;
            }
            // While isBusy is true, as after ApplyZoomAndPosition starts redisplaying a PDF page
            // at a new zoom, the scroll values and ranges and the hasAlpha and isMultiPage flags
            // are left alone. Otherwise both flags are set, so the next layout may apply
            // documentAlignment.
            if (!this.isBusy)
            {
                this.hasAlpha = true;
                this.isMultiPage = true;
                this.isEncrypted = false;
                // flipVertical keeps both scroll values and maxima, and autoFit also keeps the
                // horizontal value.
                if (!(this.flipVertical || (this.VerticalScrollBar.Value == 0)))
                {
                    this.VerticalScrollBar.Value = 0;
                }
                if (!(this.flipVertical || ((this.HorizontalScrollBar.Value == 0) || this.autoFit)))
                {
                    this.HorizontalScrollBar.Value = 0;
                }
                // keepScrollBars keeps ranges and visibility. Otherwise each bar is enabled only
                // with a positive range, and shown only when alwaysShowScrollBars is set.
                if (!keepScrollBars)
                {
                    if (!(this.flipVertical || (this.vScrollMax == 0)))
                    {
                        this.VerticalScrollBar.Maximum = 0;
                        this.vScrollMax = 0;
                    }
                    if (!(this.flipVertical || (this.hScrollMax == 0)))
                    {
                        this.hScrollMax = 0;
                        this.HorizontalScrollBar.Maximum = 0;
                    }
                    this.VerticalScrollBar.Enabled = this.vScrollMax > 0;
                    this.HorizontalScrollBar.Enabled = this.hScrollMax > 0;
                    this.VerticalScrollBar.Visible = this.alwaysShowScrollBars;
                    this.HorizontalScrollBar.Visible = this.alwaysShowScrollBars;
                    this.CornerPictureBox.Visible = false;
                }
                this.isEncrypted = true;
            }
            this.isAnimatedGif = false;
            this.imageChanged = false;
            // With displayedImageId at 0, RenderImage aborts until another image is displayed.
            this.displayedImageId = 0;
            // isPrinting takes the printing argument, so a reset without it clears the flag.
            this.isPrinting = printing;
            this.Invalidate();
            this.lastStatus = TorreZoStatus.OK;
            this.isCached = false;
        }

        /// <summary>
        /// Refreshes the selection fields from the current rectangle and invalidates the control
        /// when any of them changed or forceInvalidate is set. rectLeftInches, leftMargin,
        /// bottomMargin and rightMargin hold X, Y, width and height in document coordinates, and
        /// RenderImage passes them to InvalidateImageArea. With no rectangle, the fields keep their
        /// old values and rectActive becomes false.
        /// </summary>
        private void UpdateViewRect(bool forceInvalidate = false)
        {
            double oldLeft = this.rectLeftInches;
            double oldTop = this.leftMargin;
            double oldWidth = this.bottomMargin;
            double oldHeight = this.rightMargin;
            this.rectActive = this.IsRect();
            if (this.rectActive)
            {
                this.GetRectCoordinatesDouble(ref this.rectLeftInches, ref this.leftMargin, ref this.bottomMargin, ref this.rightMargin);
            }
            // Comparing against the saved copies avoids a repaint when the rectangle has not
            // changed.
            if (((((oldLeft != this.rectLeftInches) || (oldTop != this.leftMargin)) || (oldWidth != this.bottomMargin)) || (oldHeight != this.rightMargin)) || forceInvalidate)
            {
                this.Invalidate();
            }
        }
    }
}
