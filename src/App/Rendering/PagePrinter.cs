/*
 * Prints images held by FrameCacheModule, or documents rendered by PdfNative, through a
 * System.Drawing PrintDocument, and exposes its printer, paper, color, quality, duplex and source
 * settings as getters and setters that mostly swallow exceptions. Every print entry point
 * (PrintDocument, PrintToPrinter, the margin variants and ShowPrintDialog) ends in PrintImage,
 * which stores the image id, size, margins and fit flags in fields, works out how many pages to
 * print from the page range, attaches OnPrintPage and calls Print. For each page, OnPrintPage
 * selects or renders the page with PreparePage, sizes it with ComputePrintSize, then places and
 * possibly rotates it with ComputePlacement, and draws it onto the printer HDC. BeforePrintPage
 * and AfterPrintPage are raised around that work. Settings must be made before the print call,
 * because the page handler reads them from DefaultPageSettings while printing.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Drawing;
using System.Drawing.Printing;
using TorreZo;
using System.Diagnostics;
using System.Windows.Forms;

namespace App.Rendering
{
    /// <summary>
    /// One instance owns one PrintDocument, so settings made through its setters stay in force
    /// across print calls, and so do the page range fields.
    /// </summary>
    internal class PagePrinter
    {

        /// <summary>
        /// Raised before each page with a page number and the count of pages left. Both are passed
        /// by ref, but OnPrintPage recomputes them from fields for every call, so values a handler
        /// writes back are never read.
        /// </summary>
        public delegate void BeforePrintPageEventHandler(ref int PageNo, ref int PageLeft);
        /// <summary>
        /// Sizes and hard margins in its DefaultPageSettings are in hundredths of an inch, and the
        /// getters below divide by 100 to work in inches.
        /// </summary>
        private System.Drawing.Printing.PrintDocument printDocument;
        /// <summary>
        /// One-based page range. SetPageRange sets it, PrintImage clamps it to the page count, and
        /// the clamped values are kept for later calls.
        /// </summary>
        private int fromPage;
        private int toPage;
        /// <summary>
        /// When false, PrintImage prints a single page, even for multi-page images.
        /// </summary>
        private bool pageRangeSet;
        /// <summary>
        /// Result of the last frame, render or draw call. OnPrintPage stops drawing once it is not
        /// OK, and GetStatus exposes it.
        /// </summary>
        private TorreZoStatus status;
        /// <summary>
        /// Image dpi, filled by ComputePrintSize each page and replaced by 72 when the image
        /// reports zero or less.
        /// </summary>
        private float horizontalResolution;
        private float verticalResolution;
        /// <summary>
        /// Job state written by PrintImage before Print and read by OnPrintPage for every page.
        /// </summary>
        private int imageId;
        private int pagesToPrint;
        /// <summary>
        /// Pages handled so far in the current job. OnPrintPage increments it before rendering, so
        /// fromPage + pagesPrinted - 1 is the page being printed.
        /// </summary>
        private int pagesPrinted;
        /// <summary>
        /// Page position in inches inside the printable area. ComputePlacement writes into these
        /// fields through ref, so the position it computes stays here for the following pages.
        /// </summary>
        private float leftMargin;
        private float topMargin;
        /// <summary>
        /// Requested print size in inches; zero in either one makes ComputePrintSize derive both
        /// from pixels and resolution.
        /// </summary>
        private float printWidth;
        private float printHeight;
        /// <summary>
        /// Fit flags for the job; stretch wins over shrink when both are set.
        /// </summary>
        private bool shrinkToPage;
        private bool stretchToPage;
        /// <summary>
        /// When true, pages come from PdfNative, rendered to a new bitmap per page; otherwise the
        /// frames of a GIF or TIFF are selected in place on the caller's image.
        /// </summary>
        private bool useDocumentEngine;
        private string documentName;
        /// <summary>
        /// When true, ComputePlacement may turn an image 270 degrees so that it matches the paper's
        /// shape.
        /// </summary>
        private bool autoRotate;
        private PrintAlignment alignment;

        /// <summary>
        /// Handlers run synchronously inside Print, on the thread that started the job.
        /// </summary>
        public event BeforePrintPageEventHandler BeforePrintPage;
        public delegate void AfterPrintPageEventHandler(ref int PageNo, ref int PageLeft);
        /// <summary>
        /// Raised after each page, including a page skipped because status failed, with the page
        /// just handled and the pages remaining.
        /// </summary>
        public event AfterPrintPageEventHandler AfterPrintPage;

        /// <summary>
        /// Must be set before printing or ShowPrintDialog, since GetPageCount and PreparePage both
        /// branch on it.
        /// </summary>
        public bool UseDocumentEngine
        {
            get
            {
                bool result = useDocumentEngine;
                return result;
            }

            set
            {
                useDocumentEngine = value;
            }
        }

        public bool AutoRotate
        {
            get
            {
                bool result = autoRotate;
                return result;
            }

            set
            {
                autoRotate = value;
            }
        }

        /// <summary>
        /// Read by ComputePlacement for every page; Default keeps the given left and top.
        /// </summary>
        public PrintAlignment Alignment
        {
            get
            {
                PrintAlignment result = alignment;
                return result;
            }

            set
            {
                alignment = value;
            }
        }

        /// <summary>
        /// Copied onto the PrintDocument at the start of each job, where it names the spooled job.
        /// </summary>
        public string DocumentName
        {
            get
            {
                string result = documentName;
                return result;
            }

            set
            {
                documentName = value;
            }
        }

        /// <summary>
        /// Width and height in inches are turned into rounded hundredths of an inch, so 8.5 by 11
        /// becomes 850 by 1100.
        /// </summary>
        public void SetCustomPaperSize(float width, float height)
        {
            try
            {
                PaperSize paperSize = new PaperSize("CustomPaperSize", (int)Math.Round((double)(width * 100f)), (int)Math.Round((double)(height * 100f)));
                this.printDocument.DefaultPageSettings.PaperSize = paperSize;
            }
            catch (Exception exp)
            {
                // SetProjectError followed by ClearProjectError records and at once clears the
                // exception, so a failure here is silent and the previous paper size stays; the
                // other try blocks follow the same pattern.
                ProjectData.SetProjectError(exp);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Returns inches from the hundredths stored in PaperSize, so 850 gives 8.5, or 0 when
        /// reading fails.
        /// </summary>
        public float GetPaperWidth()
        {
            float width = default;
            try
            {
                width = (float)(this.printDocument.DefaultPageSettings.PaperSize.Width / 100d);
            }
            catch (Exception exp)
            {
                ProjectData.SetProjectError(exp);
                ProjectData.ClearProjectError();
            }
            return width;
        }

        public float GetPaperHeight()
        {
            float Height = default;
            try
            {
                Height = (float)(this.printDocument.DefaultPageSettings.PaperSize.Height / 100d);
            }
            catch (Exception exp)
            {
                ProjectData.SetProjectError(exp);
                ProjectData.ClearProjectError();
            }
            return Height;
        }

        public string GetPrinterName()
        {
            return this.printDocument.PrinterSettings.PrinterName;
        }

        /// <summary>
        /// Compares against every installed printer name with a case-sensitive comparison (the
        /// false argument). The printer changes only on an exact match, and the result tells the
        /// caller whether one was found.
        /// </summary>
        public bool SelectPrinter(string printerName)
        {
            bool found = false;
            var loopTo = PrinterSettings.InstalledPrinters.Count - 1;
            for (int i = 0; i <= loopTo; i++)
            {
                if (Operators.CompareString(printerName, PrinterSettings.InstalledPrinters[i], false) == 0)
                {
                    this.printDocument.PrinterSettings.PrinterName = printerName;
                    found = true;
                }
            }
            return found;
        }

        /// <summary>
        /// Maps the color flag to 2 for color and 1 for monochrome; 0 comes back when reading
        /// throws.
        /// </summary>
        public int GetColorMode()
        {
            int colorMode = default;
            try
            {
                colorMode = Conversions.ToInteger(Interaction.IIf(this.printDocument.DefaultPageSettings.Color, 2, 1));
            }
            catch (Exception exp)
            {
                ProjectData.SetProjectError(exp);
                ProjectData.ClearProjectError();
            }
            return colorMode;
        }

        /// <summary>
        /// Only 2 turns color on; any other value, 0 included, selects monochrome.
        /// </summary>
        public void SetColorMode(int colorMode)
        {
            try
            {
                this.printDocument.DefaultPageSettings.Color = colorMode == 2;
            }
            catch (Exception exp)
            {
                ProjectData.SetProjectError(exp);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Casts the current resolution kind into PrintQuality, giving the default value when
        /// reading throws.
        /// </summary>
        public PrintQuality GetPrintQuality()
        {
            PrintQuality quality = default;
            try
            {
                quality = (PrintQuality)this.printDocument.DefaultPageSettings.PrinterResolution.Kind;
            }
            catch (Exception exp)
            {
                ProjectData.SetProjectError(exp);
                ProjectData.ClearProjectError();
            }
            return quality;
        }

        /// <summary>
        /// Searches the printer's resolutions for one whose kind equals the requested value. With
        /// no match the resolution stays as it was, and with several matches the last one wins
        /// because the loop does not stop.
        /// </summary>
        public void SetPrintQuality(PrintQuality quality)
        {
            try
            {
                var loopTo = this.printDocument.DefaultPageSettings.PrinterSettings.PrinterResolutions.Count - 1;
                for (int i = 0; i <= loopTo; i++)
                {
                    if ((int)this.printDocument.DefaultPageSettings.PrinterSettings.PrinterResolutions[i].Kind == (int)quality)
                    {
                        this.printDocument.DefaultPageSettings.PrinterResolution = this.printDocument.DefaultPageSettings.PrinterSettings.PrinterResolutions[i];
                    }
                }
            }
            catch (Exception exp)
            {
                ProjectData.SetProjectError(exp);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Returns the paper size kind as an integer, 0 on failure.
        /// </summary>
        public int GetPaperSizeKind()
        {
            int kind = default;
            try
            {
                kind = (int)this.printDocument.DefaultPageSettings.PaperSize.Kind;
            }
            catch (Exception exp)
            {
                ProjectData.SetProjectError(exp);
                ProjectData.ClearProjectError();
            }
            return kind;
        }

        /// <summary>
        /// Picks the printer's first paper size with the given raw kind. If none matches, the
        /// current size is kept.
        /// </summary>
        public void SetPaperSizeByRawKind(int rawKind)
        {
            try
            {
                var loopTo = this.printDocument.DefaultPageSettings.PrinterSettings.PaperSizes.Count - 1;
                for (int i = 0; i <= loopTo; i++)
                {
                    if (this.printDocument.DefaultPageSettings.PrinterSettings.PaperSizes[i].RawKind == rawKind)
                    {
                        this.printDocument.DefaultPageSettings.PaperSize = this.printDocument.DefaultPageSettings.PrinterSettings.PaperSizes[i];
                        break;
                    }
                }
            }
            catch (Exception exp)
            {
                ProjectData.SetProjectError(exp);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// An exception from the settings class is cleared and leaves the copy count unchanged.
        /// </summary>
        public void SetCopies(short copies)
        {
            try
            {
                this.printDocument.PrinterSettings.Copies = copies;
            }
            catch (Exception exp)
            {
                ProjectData.SetProjectError(exp);
                ProjectData.ClearProjectError();
            }
        }

        public short GetCopies()
        {
            short copies = default;
            try
            {
                copies = this.printDocument.PrinterSettings.Copies;
            }
            catch (Exception exp)
            {
                ProjectData.SetProjectError(exp);
                ProjectData.ClearProjectError();
            }
            return copies;
        }

        /// <summary>
        /// Nothing prints, and nothing reports it, when the id is 0 or no printer is installed. The
        /// size comes from the image; it is shrunk to the printable area when too big, or scaled to
        /// fill it when stretchToFit is set.
        /// </summary>
        public void PrintDocument(int imageId, bool stretchToFit = false)
        {
            if (!(imageId == 0) & this.GetPrinterCount() > 0)
            {
                this.PrintImage(imageId, 0f, 0f, 0f, 0f, true, stretchToFit);
            }
        }

        /// <summary>
        /// Prints only when the named printer is installed. The return value says whether it was
        /// found, not whether printing succeeded.
        /// </summary>
        public bool PrintToPrinter(int imageId, string printerName, bool stretchToFit = false)
        {
            bool selected = this.SelectPrinter(printerName);
            if (selected)
            {
                this.PrintDocument(imageId, stretchToFit);
            }
            bool result = selected;
            return result;
        }

        /// <summary>
        /// Uses the given position and size in inches with no shrinking or stretching. A width or
        /// height of zero makes ComputePrintSize take the size from pixels and resolution instead.
        /// </summary>
        public void PrintDocumentWithMargins(int imageId, float left, float top, float width, float height)
        {
            if (!(imageId == 0) & this.GetPrinterCount() > 0)
            {
                this.PrintImage(imageId, left, top, width, height, false, false);
            }
        }

        /// <summary>
        /// Same printer check as PrintToPrinter, followed by the explicit layout path.
        /// </summary>
        public bool PrintToPrinterWithMargins(int imageId, string printerName, float left, float top, float width, float height)
        {
            bool selected = this.SelectPrinter(printerName);
            if (selected)
            {
                this.PrintDocumentWithMargins(imageId, left, top, width, height);
            }
            bool result = selected;
            return result;
        }

        public int GetPrinterCount()
        {
            int count = PrinterSettings.InstalledPrinters.Count;
            return count;
        }

        /// <summary>
        /// The index is one-based, so 1 gives the first installed printer; an index out of range
        /// returns an empty string.
        /// </summary>
        public string GetInstalledPrinter(int index)
        {
            string printerName = "";
            try
            {
                printerName = PrinterSettings.InstalledPrinters[index - 1];
            }
            catch (Exception exp)
            {
                ProjectData.SetProjectError(exp);
                ProjectData.ClearProjectError();
            }
            return printerName;
        }

        /// <summary>
        /// An invalid value or a settings error is cleared silently, leaving duplex unchanged.
        /// </summary>
        public void SetDuplex(Duplex duplex)
        {
            try
            {
                this.printDocument.PrinterSettings.Duplex = duplex;
            }
            catch (Exception exp)
            {
                ProjectData.SetProjectError(exp);
                ProjectData.ClearProjectError();
            }
        }

        public Duplex GetDuplex()
        {
            Duplex duplex = default;
            try
            {
                duplex = this.printDocument.PrinterSettings.Duplex;
            }
            catch (Exception exp)
            {
                ProjectData.SetProjectError(exp);
                ProjectData.ClearProjectError();
            }
            return duplex;
        }

        /// <summary>
        /// A new PrintDocument targets the system default printer. The range starts at 1 to 1 but
        /// unset, so one page prints until SetPageRange is called.
        /// </summary>
        public PagePrinter()
        {
            this.printDocument = new System.Drawing.Printing.PrintDocument();
            this.pageRangeSet = false;
            this.fromPage = 1;
            this.toPage = 1;
            this.status = TorreZoStatus.OK;
            this.useDocumentEngine = false;
            this.documentName = "TorreZo Print Process";
            this.alignment = PrintAlignment.PrintAlignmentDefault;
            this.autoRotate = false;
        }

        /// <summary>
        /// Counts frames for GIF, pages for TIFF, and treats other formats as one page. In document
        /// mode it first makes imageId the current PdfNative document when it is not, since
        /// PageCount reads whichever document is current; that switch stays in place afterwards.
        /// </summary>
        private int GetPageCount(int imageId)
        {
            int pageCount = default;
            if (!this.useDocumentEngine)
            {
                var format = FrameCacheModule.GetDocumentFormat(imageId);
                if (format == DocumentFormat.DocumentFormatGIF)
                {
                    FrameCacheModule.GetFrameCount(imageId, ref pageCount);
                }
                else if (format == DocumentFormat.DocumentFormatTIFF)
                {
                    FrameCacheModule.GetPageCount(imageId, ref pageCount);
                }
                else
                {
                    pageCount = 1;
                }
            }
            else
            {
                if (PdfNative.GetNativePDF() != imageId)
                {
                    PdfNative.SetNativePDF(imageId);
                }
                pageCount = PdfNative.PageCount();
            }
            int result = pageCount;
            return result;
        }

        /// <summary>
        /// 1 is portrait and 2 landscape; any other value changes nothing.
        /// </summary>
        public void SetOrientation(short orientation)
        {
            try
            {
                if (orientation == 1)
                {
                    this.printDocument.DefaultPageSettings.Landscape = false;
                }
                if (orientation == 2)
                {
                    this.printDocument.DefaultPageSettings.Landscape = true;
                }
            }
            catch (Exception exp)
            {
                ProjectData.SetProjectError(exp);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Returns 2 for landscape and 1 otherwise, including when reading throws.
        /// </summary>
        public short GetOrientation()
        {
            short orientation = 1;
            try
            {
                if (this.printDocument.DefaultPageSettings.Landscape)
                {
                    orientation = 2;
                }
            }
            catch (Exception exp)
            {
                ProjectData.SetProjectError(exp);
                ProjectData.ClearProjectError();
            }
            return orientation;
        }

        /// <summary>
        /// Adjusts one page's size and position in inches after ComputePrintSize. Left and top are
        /// measured inside the printable area, which is the paper minus twice each hard margin.
        /// Default and the Left alignments keep the incoming left, and Default and the Top
        /// alignments keep the incoming top.
        /// </summary>
        private void ComputePlacement(int imageId, ref int rotatedId, int pageNo, ref float width, ref float height, ref float left, ref float top)
        {
            if (this.autoRotate)
            {
                float imageRatio = height / width;
                float paperRatio = this.GetPaperHeight() / this.GetPaperWidth();
                // Conversion.Int truncates both ratios, so a turn happens only when their whole
                // parts differ and the image overflows the paper in either direction. An 11 by 8.5
                // image (0.77, truncated 0) on 8.5 by 11 paper (1.29, truncated 1) is wider than
                // the paper, so it becomes 8.5 by 11.
                if (!(Conversion.Int(imageRatio) == Conversion.Int(paperRatio)) & (height > this.GetPaperHeight() | width > this.GetPaperWidth()))
                {
                    float swap = width;
                    width = height;
                    height = swap;
                    // Outside document mode a successful clone receives the rotation, and for
                    // pages after the first the clone is set to the same zero-based page
                    // PreparePage selected. In document mode the per-page rendered bitmap is
                    // rotated in place.
                    if (!this.useDocumentEngine)
                    {
                        if (FrameCacheModule.CloneImage(imageId, ref rotatedId) == TorreZoStatus.OK)
                        {
                            if (pageNo > 1)
                            {
                                FrameCacheModule.SelectTiffPage(rotatedId, pageNo - 1);
                            }
                            imageId = rotatedId;
                        }
                    }
                    FrameCacheModule.RotateFlipImage(imageId, RotateFlipType.Rotate270FlipNone, false);
                }
            }
            float hardMarginX = default;
            float hardMarginY = default;
            this.GetHardMargins(ref hardMarginX, ref hardMarginY);
            float printableWidth = this.GetPaperWidth() - hardMarginX * 2f;
            float printableHeight = this.GetPaperHeight() - hardMarginY * 2f;
            switch (this.alignment)
            {
                case PrintAlignment.PrintAlignmentTopRight:
                case PrintAlignment.PrintAlignmentMiddleRight:
                case PrintAlignment.PrintAlignmentBottomRight:
                    {
                        // Right alignment puts the right edge at the printable width: an 8 inch
                        // area with a 6 inch image gives left 2.
                        left = printableWidth - width;
                        break;
                    }

                case PrintAlignment.PrintAlignmentTopCenter:
                case PrintAlignment.PrintAlignmentMiddleCenter:
                case PrintAlignment.PrintAlignmentBottomCenter:
                    {
                        // Centering splits the free width evenly, so the same 8 and 6 give left 1.
                        left = (printableWidth - width) / 2f;
                        break;
                    }

                case PrintAlignment.PrintAlignmentTopLeft:
                    break;

                case PrintAlignment.PrintAlignmentMiddleLeft:
                    break;

                case PrintAlignment.PrintAlignmentBottomLeft:
                    break;
            }

            switch (this.alignment)
            {
                case PrintAlignment.PrintAlignmentDefault:
                case PrintAlignment.PrintAlignmentTopLeft:
                case PrintAlignment.PrintAlignmentTopRight:
                case PrintAlignment.PrintAlignmentTopCenter:
                    {
                        break;
                    }

                case PrintAlignment.PrintAlignmentMiddleLeft:
                case PrintAlignment.PrintAlignmentMiddleRight:
                case PrintAlignment.PrintAlignmentMiddleCenter:
                    {
                        // Middle alignments center vertically: a 10.5 inch printable height and a
                        // 4.5 inch image give top 3.
                        top = (printableHeight - height) / 2f;
                        break;
                    }

                case PrintAlignment.PrintAlignmentBottomLeft:
                case PrintAlignment.PrintAlignmentBottomRight:
                case PrintAlignment.PrintAlignmentBottomCenter:
                    {
                        // Bottom alignments put the lower edge at the printable height; the same
                        // numbers give top 6.
                        top = printableHeight - height;
                        break;
                    }
            }
        }

        /// <summary>
        /// Works out the printed size in inches. Without a positive width and height, the pixel
        /// size is divided by the image dpi, so 1700 pixels at 200 dpi give 8.5 inches. With
        /// neither fit flag the size is kept as it is.
        /// </summary>
        private void ComputePrintSize(int imageId, ref float width, ref float height, bool shrinkToFit, bool stretchToFit)
        {
            int pixelWidth = default;
            int pixelHeight = default;
            float hardMarginX = default;
            float hardMarginY = default;
            float aspect = default;
            if (!(width > 0f & height > 0f))
            {
                FrameCacheModule.GetWidth(imageId, ref pixelWidth);
                FrameCacheModule.GetHeight(imageId, ref pixelHeight);
                FrameCacheModule.GetHorizontalResolution(imageId, ref this.horizontalResolution);
                FrameCacheModule.GetVerticalResolution(imageId, ref this.verticalResolution);
                if (this.horizontalResolution <= 0f)
                {
                    this.horizontalResolution = 72f;
                }
                if (this.verticalResolution <= 0f)
                {
                    this.verticalResolution = 72f;
                }
                width = pixelWidth / this.horizontalResolution;
                height = pixelHeight / this.verticalResolution;
            }
            // The fit modes work against the printable area, which is the paper size minus each
            // hard margin twice.
            if (shrinkToFit | stretchToFit)
            {
                float paperWidth = this.GetPaperWidth();
                float paperHeight = this.GetPaperHeight();
                GetHardMargins(ref hardMarginX, ref hardMarginY);
                float printableWidth = paperWidth - hardMarginX * 2f;
                float printableHeight = paperHeight - hardMarginY * 2f;
                int shrinkMode;
                // Shrinking keeps the aspect ratio and happens only on overflow: mode 1 fits the
                // width, mode 2 fits the height, and mode 0 leaves the size alone.
                if (!stretchToFit)
                {
                    if (width > printableWidth | height > printableHeight)
                    {
                        aspect = width / height;
                        if (width > printableWidth & height > printableHeight)
                        {
                            // When both sides overflow, the side with the larger excess is fitted.
                            // A 12 by 14 image on an 8 by 10.5 area exceeds by 4 and 3.5, so width
                            // becomes 8 and height becomes 8 / (12/14) = 9.33.
                            shrinkMode = Conversions.ToInteger(Interaction.IIf(width - printableWidth >= height - printableHeight, 1, 2));
                        }
                        else
                        {
                            // When one side overflows, that side is fitted: 10 by 5 on 8 by 10.5
                            // becomes 8 by 4.
                            shrinkMode = Conversions.ToInteger(Interaction.IIf(width > printableWidth, 1, 2));
                        }
                    }
                    else
                    {
                        shrinkMode = 0;
                    }

                    switch (shrinkMode)
                    {
                        case 1:
                            {
                                width = printableWidth;
                                height = width / aspect;
                                break;
                            }

                        case 2:
                            {
                                height = printableHeight;
                                width = height * aspect;
                                break;
                            }
                    }
                }
                else
                {
                    // Stretching scales up or down by the one factor that fills the limiting side.
                    // A 4 by 3 image (ratio 1.33) on an 8 by 10.5 area (ratio 0.76) is wider in
                    // shape, so the scale is 8 / 4 = 2, giving 8 by 6.
                    float imageRatio = width / height;
                    float areaRatio = printableWidth / printableHeight;
                    float scale;
                    if (imageRatio < areaRatio)
                    {
                        scale = printableHeight / height;
                    }
                    else
                    {
                        scale = printableWidth / width;
                    }
                    width = width * scale;
                    height = height * scale;
                }
            }
        }

        /// <summary>
        /// Returns the id to draw for a page. In document mode it renders that page at the given
        /// dpi into a new bitmap, which OnPrintPage releases after drawing. Otherwise it selects
        /// the zero-based frame or page on the caller's image itself, returns the same id, and
        /// leaves single-frame images as they are; failures show in status.
        /// </summary>
        private int PreparePage(ref int imageId, int pageNo, int dpi)
        {
            int renderedId = default;
            int result;
            if (this.useDocumentEngine)
            {
                this.RenderDocumentPage(imageId, ref renderedId, pageNo, dpi);
                result = renderedId;
            }
            else
            {
                result = imageId;
                var format = FrameCacheModule.GetDocumentFormat(imageId);
                if (format == DocumentFormat.DocumentFormatGIF)
                {
                    if (FrameCacheModule.IsAnimatedGif(imageId))
                    {
                        this.status = FrameCacheModule.SelectGifFrame(imageId, pageNo - 1);
                    }
                }
                else if (format == DocumentFormat.DocumentFormatTIFF)
                {
                    if (FrameCacheModule.IsMultiPageTiff(imageId))
                    {
                        this.status = FrameCacheModule.SelectTiffPage(imageId, pageNo - 1);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The render result goes into status, which OnPrintPage checks before drawing, and
        /// bitmapId receives the new image.
        /// </summary>
        private void RenderDocumentPage(int documentId, ref int bitmapId, int pageNo, int dpi)
        {
            this.status = PdfNative.RenderPageToBitmap(ref bitmapId, documentId, pageNo, 1f, dpi, true, false, RotateFlipType.RotateNoneFlipNone);
        }

        /// <summary>
        /// Passing both as 0 clears the range, so one page prints. Otherwise values of 0 or below
        /// become 1, so (0, 5) is stored as 1 to 5. A reversed range such as 5 to 3 is stored, but
        /// PrintImage then prints one page.
        /// </summary>
        public void SetPageRange(int firstPage, int lastPage)
        {
            if (firstPage == 0 & lastPage == 0)
            {
                this.pageRangeSet = false;
            }
            else
            {
                this.fromPage = Conversions.ToInteger(Interaction.IIf(firstPage > 0, firstPage, 1));
                this.toPage = Conversions.ToInteger(Interaction.IIf(lastPage > 0, lastPage, 1));
                this.pageRangeSet = true;
            }
        }

        public bool IsPageRangeSet()
        {
            bool result = this.pageRangeSet;
            return result;
        }

        /// <summary>
        /// Returns the hard margins in inches. Callers subtract each one twice, once per side, to
        /// get the printable size.
        /// </summary>
        public void GetHardMargins(ref float marginX, ref float marginY)
        {
            marginX = this.printDocument.DefaultPageSettings.HardMarginX / 100f;
            marginY = this.printDocument.DefaultPageSettings.HardMarginY / 100f;
        }

        /// <summary>
        /// Takes the first source whose kind matches. The result is read back from the current
        /// source, so it is true when no match was found but the source already had that kind, and
        /// false on an exception.
        /// </summary>
        public bool SetPaperSource(int sourceKind)
        {
            bool selected = default;
            try
            {
                var loopTo = this.printDocument.DefaultPageSettings.PrinterSettings.PaperSources.Count - 1;
                for (int i = 0; i <= loopTo; i++)
                {
                    if ((int)this.printDocument.DefaultPageSettings.PrinterSettings.PaperSources[i].Kind == sourceKind)
                    {
                        this.printDocument.DefaultPageSettings.PaperSource = this.printDocument.DefaultPageSettings.PrinterSettings.PaperSources[i];
                        break;
                    }
                }
                selected = (int)this.printDocument.DefaultPageSettings.PaperSource.Kind == sourceKind;
            }
            catch (Exception exp)
            {
                ProjectData.SetProjectError(exp);
                ProjectData.ClearProjectError();
            }
            return selected;
        }

        /// <summary>
        /// This getter has no try block, so an exception from the settings reaches the caller.
        /// </summary>
        public int GetPaperSourceKind()
        {
            int kind = (int)this.printDocument.DefaultPageSettings.PaperSource.Kind;
            return kind;
        }

        public TorreZoStatus GetStatus()
        {
            TorreZoStatus result = this.status;
            return result;
        }

        /// <summary>
        /// Runs one print job synchronously: it stores the parameters in fields for OnPrintPage,
        /// works out pagesToPrint, and Print then raises PrintPage until HasMorePages is false.
        /// Status is reset to OK first, so a failure in an earlier job does not block this one.
        /// </summary>
        private void PrintImage(int imageId, float left, float top, float width = 0f, float height = 0f, bool shrinkToFit = false, bool stretchToFit = false)
        {
            bool rangeValid = false;
            this.status = TorreZoStatus.OK;
            this.printDocument.DocumentName = this.documentName;
            this.imageId = imageId;
            this.leftMargin = left;
            this.topMargin = top;
            this.printWidth = width;
            this.printHeight = height;
            this.shrinkToPage = shrinkToFit;
            this.stretchToPage = stretchToFit;
            this.pagesPrinted = 0;
            int pageCount = this.GetPageCount(this.imageId);
            // Only multi-page images use the range, and a valid range is clamped to the page
            // count: 3 to 20 on a 10-page TIFF becomes 3 to 10, which is eight pages. A
            // single-page image always starts at page 1.
            if (pageCount > 1)
            {
                if (this.toPage >= this.fromPage)
                {
                    rangeValid = true;
                    if (this.fromPage > pageCount)
                    {
                        this.fromPage = pageCount;
                    }
                    if (this.toPage > pageCount)
                    {
                        this.toPage = pageCount;
                    }
                }
            }
            else
            {
                this.fromPage = 1;
            }
            // Without a range that is both set and valid, one page prints, starting at fromPage.
            if (!rangeValid | !this.pageRangeSet)
            {
                this.pagesToPrint = 1;
            }
            else
            {
                this.pagesToPrint = this.toPage - this.fromPage + 1;
            }
            // Read before Print, because PreparePage changes the selected frame during the job.
            int shownFrame = FrameCacheModule.GetActiveTiffPage(imageId);
            // The handler is attached only for this call and removed in finally, so an exception
            // from Print does not leave it attached to draw a later job twice.
            this.printDocument.PrintPage += new PrintPageEventHandler(OnPrintPage);
            try
            {
                this.printDocument.Print();
            }
            finally
            {
                this.printDocument.PrintPage -= new PrintPageEventHandler(OnPrintPage);
            }
            // PreparePage selects the printed pages on the caller's image, which a viewer may be
            // showing, so the frame it had before is selected back.
            if (FrameCacheModule.IsAnimatedGif(imageId))
            {
                FrameCacheModule.SelectGifFrame(imageId, shownFrame);
            }
            else if (FrameCacheModule.IsMultiPageTiff(imageId))
            {
                FrameCacheModule.SelectTiffPage(imageId, shownFrame);
            }
        }

        /// <summary>
        /// Handles one page per call. Page numbers come from fromPage + pagesPrinted - 1; before
        /// the increment this is one below the page about to print. With fromPage 3, the first
        /// BeforePrintPage call gets 2 and AfterPrintPage gets 3, while pagesLeft drops from
        /// pagesToPrint to pagesToPrint - 1.
        /// </summary>
        private void OnPrintPage(object sender, PrintPageEventArgs e)
        {
            int pageNo;
            int pagesLeft;
            BeforePrintPageEventHandler beforeHandler = this.BeforePrintPage;
            if (beforeHandler != null)
            {
                pageNo = this.fromPage + this.pagesPrinted - 1;
                pagesLeft = this.pagesToPrint - this.pagesPrinted;
                beforeHandler(ref pageNo, ref pagesLeft);
            }
            // The device's horizontal dpi sets the render resolution for document pages. Anything
            // above 600 is lowered to 300, so a 1200 dpi device renders at 300 while 600 stays
            // 600.
            float dpi = e.Graphics.DpiX;
            if (dpi > 600f)
            {
                dpi = 300f;
            }
            this.pagesPrinted = this.pagesPrinted + 1;
            // The HDC must be released with ReleaseHdc on every path. Graphics cannot be used
            // between GetHdc and ReleaseHdc, so the InterpolationMode and SmoothingMode settings
            // are made before the handle is taken.
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
            IntPtr hdc = e.Graphics.GetHdc();
            int pageImageId = this.imageId;
            float width;
            float height;
            int rotatedId = default;
            // Once status is not OK, drawing is skipped and the job ends after this page.
            if (this.status == TorreZoStatus.OK)
            {
                pageImageId = this.PreparePage(ref this.imageId, this.fromPage + this.pagesPrinted - 1, (int)Math.Round((double)dpi));
                if (this.status == TorreZoStatus.OK)
                {
                    // Width and height restart from the requested size on every page, so one
                    // page's fitted size does not carry into the next.
                    width = this.printWidth;
                    height = this.printHeight;
                    this.ComputePrintSize(pageImageId, ref width, ref height, this.shrinkToPage, this.stretchToPage);
                    this.ComputePlacement(pageImageId, ref rotatedId, this.fromPage + this.pagesPrinted - 1, ref width, ref height, ref this.leftMargin, ref this.topMargin);
                    if (this.status == TorreZoStatus.OK)
                    {
                        // The rotated copy is drawn when one exists, otherwise the prepared page.
                        this.status = FrameCacheModule.DrawImageOnHdc(Conversions.ToInteger(Interaction.IIf(!(rotatedId == 0), rotatedId, pageImageId)), hdc, this.leftMargin, this.topMargin, width, height, 3, 7, 4);
                        if (rotatedId != 0)
                        {
                            FrameCacheModule.ReleaseImage(rotatedId);
                        }
                        rotatedId = 0;
                    }
                }
                // Document-mode bitmaps are created per page by PreparePage and released here; in
                // frame mode pageImageId is the caller's image and is kept.
                if (this.useDocumentEngine)
                {
                    FrameCacheModule.ReleaseImage(pageImageId);
                }
                // With pagesToPrint 8, the job ends after the eighth page, when pagesPrinted
                // reaches 8.
                e.HasMorePages = this.pagesPrinted < this.pagesToPrint;
            }
            else
            {
                e.HasMorePages = false;
            }
            AfterPrintPageEventHandler afterHandler = this.AfterPrintPage;
            if (afterHandler != null)
            {
                pageNo = this.fromPage + this.pagesPrinted - 1;
                pagesLeft = this.pagesToPrint - this.pagesPrinted;
                afterHandler(ref pageNo, ref pagesLeft);
            }
            e.Graphics.ReleaseHdc(hdc);
        }

        /// <summary>
        /// Shows the system print dialog and, when the user accepts, copies its printer, copies,
        /// range, orientation, duplex, paper size, color, quality and source onto this instance
        /// before printing. Multi-page images get a page range of 1 to the page count. The result
        /// is true only when the user chose OK, whether or not anything printed.
        /// </summary>
        public bool ShowPrintDialog(int imageId, IWin32Window owner, bool stretchToFit = false, float left = 0f, float top = 0f, float width = 0f, float height = 0f)
        {
            var dialog = new PrintDialog();
            int pageCount = this.GetPageCount(imageId);
            if (pageCount > 1)
            {
                dialog.PrinterSettings.MaximumPage = pageCount;
                dialog.PrinterSettings.MinimumPage = 1;
                dialog.PrinterSettings.FromPage = 1;
                dialog.PrinterSettings.ToPage = pageCount;
                dialog.AllowSelection = false;
                dialog.AllowSomePages = true;
            }
            else
            {
                dialog.PrinterSettings.MaximumPage = 0;
            }
            dialog.AllowPrintToFile = true;
            dialog.UseEXDialog = true;
            bool accepted = default;
            if (dialog.ShowDialog(owner) == DialogResult.OK)
            {
                accepted = true;
                // The printer is selected first, because the later setters look up paper sizes,
                // resolutions and sources in the selected printer's own lists.
                this.SelectPrinter(dialog.PrinterSettings.PrinterName);
                this.SetCopies(dialog.PrinterSettings.Copies);
                this.SetPageRange(dialog.PrinterSettings.FromPage, dialog.PrinterSettings.ToPage);
                this.SetOrientation(Conversions.ToShort(Interaction.IIf(dialog.PrinterSettings.DefaultPageSettings.Landscape, 2, 1)));
                this.SetDuplex(dialog.PrinterSettings.Duplex);
                this.SetPaperSizeByRawKind((int)dialog.PrinterSettings.DefaultPageSettings.PaperSize.RawKind);
                this.SetColorMode(Conversions.ToInteger(Interaction.IIf(dialog.PrinterSettings.DefaultPageSettings.Color, 2, 1)));
                this.SetPrintQuality((PrintQuality)dialog.PrinterSettings.DefaultPageSettings.PrinterResolution.Kind);
                this.SetPaperSource((int)dialog.PrinterSettings.DefaultPageSettings.PaperSource.Kind);
                // All four at zero means no layout was given, so the image prints at its own size,
                // shrunk or stretched to the page; any nonzero value takes the margin path with no
                // fitting.
                if (left == 0f & top == 0f & width == 0f & height == 0f)
                {
                    this.PrintDocument(imageId, stretchToFit);
                }
                else
                {
                    this.PrintDocumentWithMargins(imageId, left, top, width, height);
                }
            }
            bool result = accepted;
            return result;
        }
    }
}
