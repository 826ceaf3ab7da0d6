/*
 * Exposes the viewer control's public surface: events, property wrappers over private fields, a
 * list of named regions, page navigation, rectangle queries and loading from streams or FTP. Many
 * setters store a value and then call ApplyZoomAndPosition(0), often only when imageId is
 * non-zero, so a value set before loading is simply stored. Regions live in frameInfos, with
 * frameDelay as the live count and frameLoopCount as the id counter. Their coordinates are stored
 * divided by resolution: horizontal values by dragStartY and vertical values by dragStartX. Page
 * changes go through DisplayPageCore, which branches on documentType, and then reload image info
 * and lay out again on success.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.IO;
using App.Rendering;

namespace TorreZo
{
    public partial class GdViewer : System.Windows.Forms.UserControl, GdViewer._GdViewer
    {
        #region "events"

        /// <summary>
        /// Both accessors carry MethodImplOptions.Synchronized, so concurrent subscribe and
        /// unsubscribe calls serialize on the instance lock. Delegate.Combine and Delegate.Remove
        /// build a new delegate that is written back to pageChangedHandler. Removing a handler that
        /// was never added leaves the field as it was.
        /// </summary>
        public event PageChangedEventHandler PageChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { pageChangedHandler = (PageChangedEventHandler)Delegate.Combine(pageChangedHandler, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { pageChangedHandler = (PageChangedEventHandler)Delegate.Remove(pageChangedHandler, value); }
        }

        /// <summary>
        /// Uses the same locked Combine and Remove pattern, with beforeDocumentChangeHandler
        /// holding every subscriber as one combined delegate.
        /// </summary>
        public event BeforeDocumentChangeEventHandler BeforeDocumentChange
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { beforeDocumentChangeHandler = (BeforeDocumentChangeEventHandler)Delegate.Combine(beforeDocumentChangeHandler, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { beforeDocumentChangeHandler = (BeforeDocumentChangeEventHandler)Delegate.Remove(beforeDocumentChangeHandler, value); }
        }

        /// <summary>
        /// Subscribers accumulate in afterDocumentChangeHandler. Adding the same handler twice
        /// registers it twice, because Delegate.Combine does not remove duplicates.
        /// </summary>
        public event AfterDocumentChangeEventHandler AfterDocumentChange
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { afterDocumentChangeHandler = (AfterDocumentChangeEventHandler)Delegate.Combine(afterDocumentChangeHandler, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { afterDocumentChangeHandler = (AfterDocumentChangeEventHandler)Delegate.Remove(afterDocumentChangeHandler, value); }
        }

        /// <summary>
        /// Handlers are combined into pageDisplayedHandler under the instance lock, as with the
        /// other events.
        /// </summary>
        public event PageDisplayedEventHandler PageDisplayed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { pageDisplayedHandler = (PageDisplayedEventHandler)Delegate.Combine(pageDisplayedHandler, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { pageDisplayedHandler = (PageDisplayedEventHandler)Delegate.Remove(pageDisplayedHandler, value); }
        }

        /// <summary>
        /// Stores subscribers in clickMenuHandler. Once the last handler is removed,
        /// Delegate.Remove returns null.
        /// </summary>
        public event ClickMenuEventHandler ClickMenu
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { clickMenuHandler = (ClickMenuEventHandler)Delegate.Combine(clickMenuHandler, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { clickMenuHandler = (ClickMenuEventHandler)Delegate.Remove(clickMenuHandler, value); }
        }

        #endregion

        #region "properties - read only"

        public bool HScrollVisible
        {
            get
            {
                // Reads the scrollbar control's Visible flag directly, so the value reflects
                // whatever last changed that flag, not a stored setting.
                return HorizontalScrollBar.Visible;
            }
        }

        public bool VScrollVisible
        {
            get
            {
                return VerticalScrollBar.Visible;
            }
        }

        /// <summary>
        /// Returns the backGraphics reference itself, so callers share the instance the control
        /// holds. Disposing it would also affect the control's own use of it.
        /// </summary>
        public System.Drawing.Graphics Graphics { get { var Graphics = backGraphics; return Graphics; } }

        public override Cursor Cursor
        {
            get { Cursor Cursor = base.Cursor; return Cursor; }
            // customCursor becomes true for any cursor other than Cursors.Default. Assigning
            // Cursors.Default clears the flag again.
            set { base.Cursor = value; customCursor = value != Cursors.Default; }
        }

        #endregion

        #region "properties - write and read"

        /// <summary>
        /// ScrollBars is backed by isZoomLocked and works as a pair with ForceScrollBars, which is
        /// backed by alwaysShowScrollBars. The two setters keep the rule that alwaysShowScrollBars
        /// can be true only while isZoomLocked is true.
        /// </summary>
        public bool ScrollBars
        {
            get { bool ScrollBars = isZoomLocked; return ScrollBars; }
            set
            {
                // An unchanged value returns early, which avoids a needless relayout.
                if (value != isZoomLocked)
                {
                    isZoomLocked = value;
                    // Turning ScrollBars off also turns ForceScrollBars off, so the pair never
                    // ends up forced on while ScrollBars is off.
                    if (!isZoomLocked)
                    {
                        alwaysShowScrollBars = false;
                    }
                    // Runs the layout even when no image is loaded, unlike the Zoom setter.
                    ApplyZoomAndPosition(0);
                }
            }
        }

        public bool OptimizeDrawingSpeed
        {
            get { bool OptimizeDrawingSpeed = isFrameBusy; return OptimizeDrawingSpeed; }
            // A plain store into isFrameBusy; nothing in this file acts on the change immediately.
            set { isFrameBusy = value; }
        }

        public bool ForceScrollBars
        {
            get { bool ForceScrollBars = alwaysShowScrollBars; return ForceScrollBars; }
            set
            {
                if (alwaysShowScrollBars != value)
                {
                    alwaysShowScrollBars = value;
                    // Forcing scrollbars on also sets isZoomLocked, so ScrollBars reads true
                    // afterwards. Turning ForceScrollBars off leaves ScrollBars unchanged.
                    if (alwaysShowScrollBars)
                    {
                        isZoomLocked = true;
                    }
                    ApplyZoomAndPosition(0);
                }
            }
        }

        public bool EnableMenu
        {
            get { bool EnableMenu = autoScrollEnabled; return EnableMenu; }
            // EnableMenu reads and writes autoScrollEnabled.
            set { autoScrollEnabled = value; }
        }

        public double Zoom
        {
            get { double Zoom = currentZoom; return Zoom; }
            set
            {
                // Non-positive values and the current value are silently ignored. For example,
                // Zoom = 0 does nothing, while Zoom = 1.5 while in a fit mode switches zoomMode to
                // ZoomModeCustom.
                if (value != currentZoom && value > 0d)
                {
                    zoomMode = ViewerZoomMode.ZoomModeCustom;
                    SetZoomValue(value);
                    // Without a loaded image (imageId == 0) the value is only recorded through
                    // SetZoomValue and is applied at the next layout.
                    if (imageId != 0)
                    {
                        ApplyZoomAndPosition(0);
                    }
                }
            }
        }

        public double ZoomMax { get { double ZoomMax = maxZoom; return ZoomMax; } }
        public int PageWidth { get { int PageWidth = pagePixelWidth; return PageWidth; } }
        public int PageHeight { get { int PageHeight = pagePixelHeight; return PageHeight; } }

        public ViewerMouseMode MouseMode
        {
            get { ViewerMouseMode MouseMode = activeMouseMode; return MouseMode; }
            set
            {
                // Only raw enum values 0 to 3 are accepted; anything else is dropped with no
                // error. Both comparisons are evaluated because & does not short-circuit.
                if ((int)value >= 0 & (int)value <= 3)
                {
                    // Switching to the default or pan mode clears any existing rectangle through
                    // ClearRect before the mode changes.
                    if (value == ViewerMouseMode.MouseModeDefault | value == ViewerMouseMode.MouseModePan)
                    {
                        ClearRect();
                    }

                    activeMouseMode = value;
                    // Menu check marks are updated even with no document. The cursor is updated
                    // only when an image is loaded.
                    UpdateMenuChecks();
                    if (imageId != 0)
                    {
                        UpdateCursor();
                    }
                }
            }
        }

        public System.Drawing.Color RectBorderColor
        {
            get { var RectBorderColor = dragState.TextColor; return RectBorderColor; }
            // The border color is kept in dragState.TextColor, the same object that holds the
            // rectangle bounds read by the GetRect methods.
            set { dragState.TextColor = value; }
        }

        public int ZoomStep
        {
            get { int ZoomStep = zoomStep; return ZoomStep; }
            set
            {
                // Zero or negative steps are ignored, so the previous step stays in force.
                if (value > 0)
                {
                    zoomStep = value;
                }
            }
        }

        public int RectBorderSize
        {
            get { int RectBorderSize = dragState.PageScale; return RectBorderSize; }
            // The border size is kept in dragState.PageScale.
            set { dragState.PageScale = value; }
        }

        public short ScrollSmallChange
        {
            get { short ScrollSmallChange = frameCount; return ScrollSmallChange; }
            set
            {
                // Non-positive values are ignored. An accepted value is stored in frameCount and
                // copied into SmallChange on both scrollbars at once.
                if (value > 0)
                {
                    frameCount = value;
                    HorizontalScrollBar.SmallChange = frameCount;
                    VerticalScrollBar.SmallChange = frameCount;
                }
            }
        }

        public short ScrollLargeChange
        {
            get { short ScrollLargeChange = frameIndex; return ScrollLargeChange; }
            set
            {
                // Uses the same rule as ScrollSmallChange, but the value goes into frameIndex and
                // the LargeChange of both scrollbars.
                if (value > 0)
                {
                    frameIndex = value;
                    HorizontalScrollBar.LargeChange = frameIndex;
                    VerticalScrollBar.LargeChange = frameIndex;
                }
            }
        }

        /// <summary>
        /// VerticalResolution reads dragStartX and HorizontalResolution reads dragStartY. Every
        /// inch and region conversion below uses this pairing: vertical values with dragStartX,
        /// horizontal values with dragStartY.
        /// </summary>
        public float VerticalResolution { get { float VerticalResolution = dragStartX; return VerticalResolution; } }
        public float HorizontalResolution { get { float HorizontalResolution = dragStartY; return HorizontalResolution; } }
        /// <summary>
        /// pageCount and currentPage are the bounds that the navigation methods check before
        /// calling DisplayPage.
        /// </summary>
        public int PageCount { get { int PageCount = pageCount; return PageCount; } }
        public int CurrentPage { get { int CurrentPage = currentPage; return CurrentPage; } }

        public bool SilentMode
        {
            get { bool SilentMode = showScrollBars; return SilentMode; }
            // The showScrollBars field behind SilentMode is passed to PdfNative.RenderPageToBitmap
            // when a PDF page is shown.
            set { showScrollBars = value; }
        }

        public bool ForceTemporaryModeForPDF
        {
            get { bool ForceTemporaryModeForPDF = allowZoom; return ForceTemporaryModeForPDF; }
            // A plain store into allowZoom; nothing in this file reads it directly.
            set { allowZoom = value; }
        }

        public bool ForceTemporaryModeForImage
        {
            get { bool ForceTemporaryModeForImage = copyFileOnOpen; return ForceTemporaryModeForImage; }
            // A plain store into copyFileOnOpen.
            set { copyFileOnOpen = value; }
        }

        public bool IgnoreDocumentResolution
        {
            get { bool IgnoreDocumentResolution = fitWidth; return IgnoreDocumentResolution; }
            // A plain store into fitWidth.
            set { fitWidth = value; }
        }

        public bool LockViewer
        {
            get { bool LockViewer = dragging; return LockViewer; }
            // A plain store into the dragging field.
            set { dragging = value; }
        }

        public ViewerZoomMode ZoomMode
        {
            get { ViewerZoomMode ZoomMode = zoomMode; return ZoomMode; }
            set
            {
                if (value != zoomMode)
                {
                    // Only raw values 1 to 6 are accepted, and an unchanged mode returns early.
                    if ((int)value > 0 & (int)value <= 6)
                    {
                        switch (value)
                        {
                            case ViewerZoomMode.ZoomMode100:
                                {
                                    SetZoom100();
                                    break;
                                }

                            case ViewerZoomMode.ZoomModeFitToViewer:
                                {
                                    SetZoomFitViewer();
                                    break;
                                }

                            case ViewerZoomMode.ZoomModeWidthViewer:
                                {
                                    SetZoomWidthViewer();
                                    break;
                                }

                            // Choosing custom calls no helper: the current zoom stays as it is and
                            // only the mode changes.
                            case ViewerZoomMode.ZoomModeCustom:
                                {
                                    break;
                                }

                            case ViewerZoomMode.ZoomModeHeightViewer:
                                {
                                    SetZoomHeightViewer();
                                    break;
                                }

                            case ViewerZoomMode.ZoomModeToViewer:
                                {
                                    SetZoomViewer();
                                    break;
                                }
                        }

                        // zoomMode is assigned only after the helper has run, so each Set helper
                        // still sees the previous mode while it works.
                        zoomMode = value;
                    }
                }
            }
        }

        public bool EnableMouseWheel
        {
            get { bool EnableMouseWheel = enableMouseWheel; return EnableMouseWheel; }
            // A plain store into enableMouseWheel.
            set { enableMouseWheel = value; }
        }

        public ViewerDocumentAlignment DocumentAlignment
        {
            get { ViewerDocumentAlignment DocumentAlignment = documentAlignment; return DocumentAlignment; }
            set
            {
                var old = documentAlignment;
                if (old != value)
                {
                    documentAlignment = value;
                    // With a loaded image, the setter sets isMultiPage and hasAlpha to true, the
                    // same two flags DisplayPageCore sets for bitmap pages, before reloading the
                    // image info and laying out again.
                    if (imageId != 0)
                    {
                        isMultiPage = true;
                        hasAlpha = true;
                        LoadImageInfo(0);
                        ApplyZoomAndPosition(0);
                    }
                }
            }
        }

        public ViewerDocumentPosition DocumentPosition
        {
            get { ViewerDocumentPosition DocumentPosition = documentPosition; return DocumentPosition; }
            set
            {
                if (value != documentPosition)
                {
                    documentPosition = value;
                    // Unlike DocumentAlignment, this setter leaves isMultiPage and hasAlpha alone
                    // and only reloads info and lays out when an image is loaded.
                    if (imageId != 0)
                    {
                        LoadImageInfo(0);
                        ApplyZoomAndPosition(0);
                    }
                }
            }
        }

        public bool AnimateGIF
        {
            get { bool AnimateGIF = gifAnimating; return AnimateGIF; }
            set
            {
                if (value != gifAnimating)
                {
                    gifAnimating = value;
                    // GifPlay starts playback only for an animated GIF that is not already
                    // playing. Setting true on other documents still leaves gifAnimating true.
                    if (gifAnimating)
                    {
                        GifPlay();
                    }
                    else
                    {
                        GifStop();
                    }
                }
            }
        }

        public DisplayQuality DisplayQuality
        {
            get { DisplayQuality DisplayQuality = displayQuality; return DisplayQuality; }
            set
            {
                // Stores the value and lays out again every time, even if the value is unchanged
                // or no image is loaded.
                displayQuality = value;
                ApplyZoomAndPosition(0);
            }
        }

        public bool DisplayQualityAuto
        {
            get { bool DisplayQualityAuto = continuousView; return DisplayQualityAuto; }
            set
            {
                continuousView = value;
                // The QualityTimer follows this flag directly: it is enabled when the flag is true
                // and disabled when it is false.
                QualityTimer.Enabled = value;
            }
        }

        public bool PdfDisplayFormField
        {
            get { bool PdfDisplayFormField = pdfFormFieldsDisplayed; return PdfDisplayFormField; }
            // Passed to PdfNative.RenderPageToBitmap when a PDF page is rendered, so a change
            // shows only on the next page display.
            set { pdfFormFieldsDisplayed = value; }
        }

        public bool KeepDocumentPosition
        {
            get { bool KeepDocumentPosition = flipVertical; return KeepDocumentPosition; }
            // A plain store into flipVertical.
            set { flipVertical = value; }
        }

        public ViewerMouseWheelMode MouseWheelMode
        {
            get { ViewerMouseWheelMode MouseWheelMode = mouseWheelMode; return MouseWheelMode; }
            // A plain store into mouseWheelMode.
            set { mouseWheelMode = value; }
        }

        public float Gamma
        {
            get { float Gamma = gamma; return Gamma; }
            // Stored with no range check and no redraw.
            set { gamma = value; }
        }

        public bool RectIsEditable
        {
            get { bool RectIsEditable = isGif; return RectIsEditable; }
            // A plain store into isGif.
            set { isGif = value; }
        }

        public bool ContinuousViewMode
        {
            get { bool ContinuousViewMode = continuousViewEnabled; return ContinuousViewMode; }
            // A plain store into continuousViewEnabled.
            set { continuousViewEnabled = value; }
        }

        public MouseButton MouseButtonForMouseMode
        {
            get { MouseButton MouseButtonForMouseMode = panButton; return MouseButtonForMouseMode; }
            // A plain store into panButton.
            set { panButton = value; }
        }

        #endregion

        #region "public methods"

        public System.Drawing.Color ARGB(byte Alpha, byte Red, byte Green, byte Blue)
        {
            return System.Drawing.Color.FromArgb(Alpha, Red, Green, Blue);
        }

        public System.Drawing.Color ARGB(byte Red, byte Green, byte Blue)
        {
            // The three-component overload fixes alpha at 255, which gives a fully opaque color.
            return ARGB(byte.MaxValue, Red, Green, Blue);
        }

        public System.Drawing.Color ARGB(int iargb)
        {
            // Color.FromArgb(int) reads the int as packed 0xAARRGGBB, so 0xFF0000FF is opaque
            // blue.
            return System.Drawing.Color.FromArgb(iargb);
        }

        public int AddRegion(string Name, int Left, int Top, int Width, int Height, ForegroundMixMode MixMode, Color RegionColor)
        {
            // Regions can be added only while a document is open; otherwise the method returns 0,
            // which no region id can equal.
            if (documentType != DocumentType.DocumentTypeNone)
            {
                int Page = currentPage;
                // frameDelay counts the live regions. frameLoopCount only grows, so ids are not
                // reused until CloseDocument resets it.
                frameDelay++;
                frameLoopCount++;
                // The array is resized to count + 1, so one spare slot always stays past the last
                // live entry.
                frameInfos = (RegionInfo[])Utils.CopyArray(frameInfos, new RegionInfo[frameDelay + 1]);
                int index = frameDelay - 1;
                // Values are stored divided by resolution. With both resolutions at 200, pixel
                // values 100, 50, 400 and 200 are stored as 0.5, 0.25, 2 and 1.
                frameInfos[index].Left = Left / dragStartY;
                frameInfos[index].Top = Top / dragStartX;
                frameInfos[index].Width = Width / dragStartY;
                frameInfos[index].Height = Height / dragStartX;
                frameInfos[index].RegionColor = RegionColor;
                frameInfos[index].Name = Name;
                // The region is tied to the page that is current at the time of the call.
                frameInfos[index].Page = Page;
                frameInfos[index].RegionId = frameLoopCount;
                frameInfos[index].MixMode = MixMode;
                return frameLoopCount;
            }

            return 0;
        }

        /// <summary>
        /// Removal moves the last region into the freed slot, so order is not kept. With ids
        /// [1,2,3], removing 1 leaves [3,2], which changes the RegionNo seen by GetRegionID.
        /// </summary>
        public bool RemoveRegionByID(int RegionID)
        {
            bool RemoveRegionByID = false;
            int index = 0;
            int last = frameDelay - 1;
            for (int i = index; i <= last; i++)
            {
                if (frameInfos[i].RegionId == RegionID)
                {
                    frameDelay--;
                    if (frameDelay > 0)
                    {
                        if (i != frameDelay)
                        {
                            frameInfos[i] = frameInfos[frameDelay];
                        }

                        // The shrunk array keeps the same spare slot as AddRegion. When the count
                        // reaches zero, the array is set to null instead.
                        frameInfos = (RegionInfo[])Utils.CopyArray(frameInfos, new RegionInfo[frameDelay + 1]);
                    }
                    else
                    {
                        frameInfos = null;
                    }

                    RemoveRegionByID = true;
                }
            }

            return RemoveRegionByID;
        }

        public int GetRegionID(int RegionNo)
        {
            int GetRegionID = 0;
            // RegionNo is 1-based. Out-of-range numbers, including 0, return 0 rather than
            // throwing.
            if (RegionNo > 0 & RegionNo <= frameDelay)
            {
                GetRegionID = frameInfos[RegionNo - 1].RegionId;
            }
            return GetRegionID;
        }

        public bool GetRegionInformations(int RegionID, ref string Name, ref int Page, ref int Left, ref int Top, ref int Width, ref int Height, ref ForegroundMixMode MixMode, ref System.Drawing.Color RegionColor)
        {
            bool GetRegionInformations = false;
            int index = 0;
            int last = frameDelay - 1;
            for (int i = index; i <= last; i++)
            {
                // Stored values are multiplied back by resolution. A Left of 0.5 at 200 returns
                // 100, and Math.Round uses banker's rounding by default, so 2.5 becomes 2.
                if (frameInfos[i].RegionId == RegionID)
                {
                    Name = frameInfos[i].Name;
                    RegionColor = frameInfos[i].RegionColor;
                    Page = frameInfos[i].Page;
                    Left = (int)Math.Round(frameInfos[i].Left * dragStartY);
                    Top = (int)Math.Round(frameInfos[i].Top * dragStartX);
                    Width = (int)Math.Round(frameInfos[i].Width * dragStartY);
                    Height = (int)Math.Round(frameInfos[i].Height * dragStartX);
                    MixMode = frameInfos[i].MixMode;
                    GetRegionInformations = true;
                }
            }

            // When no id matches, the ref arguments are left as the caller passed them and the
            // method returns false.
            return GetRegionInformations;
        }

        public bool RemoveRegionByName(string Name)
        {
            bool RemoveRegionByName = false;
            int index = 0;
            int last = frameDelay - 1;
            for (int i = index; i <= last; i++)
            {
                // The comparison is binary, so case matters. Operators.CompareString also treats
                // null and an empty string as equal.
                if (Operators.CompareString(frameInfos[i].Name, Name, false) == 0)
                {
                    RemoveRegionByName = RemoveRegionByID(frameInfos[i].RegionId);
                }
            }

            return RemoveRegionByName;
        }

        public bool RemoveAllRegions()
        {
            bool RemoveAllRegions;
            if (frameDelay > 0)
            {
                // Clears the regions but not frameLoopCount, so ids keep rising afterwards, unlike
                // after CloseDocument.
                frameDelay = 0;
                frameInfos = null;
                RemoveAllRegions = true;
            }
            else
            {
                RemoveAllRegions = false;
            }
            return RemoveAllRegions;
        }

        public int RegionCount()
        {
            return frameDelay;
        }

        public TorreZoStatus DisplayNextPage()
        {
            // At the last page nothing is displayed, and the method returns lastStatus from
            // whatever operation ran before, not a fresh OK.
            if (currentPage < pageCount)
            {
                DisplayPage(currentPage + 1);
            }
            return lastStatus;
        }

        public TorreZoStatus DisplayPreviousPage()
        {
            // Does nothing on page 1 and returns the previous lastStatus.
            if (currentPage > 1)
            {
                DisplayPage(currentPage - 1);
            }
            return lastStatus;
        }

        public TorreZoStatus DisplayFirstPage()
        {
            // Calls DisplayPage(1) whenever the current page is not 1. DisplayPage(1) does nothing
            // and returns OK if pageCount is 0.
            if (currentPage != 1)
            {
                DisplayPage(1);
            }
            return lastStatus;
        }

        public TorreZoStatus DisplayLastPage()
        {
            // With no pages this calls DisplayPage(0), which falls outside the range check and
            // returns OK.
            if (currentPage != pageCount)
            {
                DisplayPage(pageCount);
            }
            return lastStatus;
        }

        public TorreZoStatus DisplayPage(int Page)
        {
            var DisplayPage = DisplayPageCore(Page, false);

            return DisplayPage;
        }

        private TorreZoStatus DisplayPageCore(int page, bool internalCall)
        {
            // lastStatus is reset first, so an out-of-range page returns OK without changing
            // anything.
            lastStatus = TorreZoStatus.OK;
            if (page <= pageCount & page > 0)
            {
                switch (documentType)
                {
                    case DocumentType.DocumentTypeBitmap:
                    case DocumentType.DocumentTypeTorreZoImage:
                        {
                            hasAlpha = true;
                            isMultiPage = true;
                            ReleaseArgbCopy();
                            // GIF frames and TIFF pages are selected with 0-based indexes, hence
                            // page - 1.
                            if (isAnimatedGif)
                            {
                                lastStatus = FrameCacheModule.SelectGifFrame(imageId, page - 1);
                                SetCurrentPage(page);
                            }
                            else if (FrameCacheModule.IsMultiPageTiff(imageId))
                            {
                                lastStatus = FrameCacheModule.SelectTiffPage(imageId, page - 1);
                                // The current page is read back from the active TIFF page, plus 1,
                                // so it reflects what the module actually selected.
                                SetCurrentPage(FrameCacheModule.GetActiveTiffPage(imageId) + 1);
                            }
                            else
                            {
                                // A single-page bitmap always ends up on page 1, whatever page was
                                // asked for.
                                SetCurrentPage(1);
                            }
                            break;
                        }

                    case DocumentType.DocumentTypePDF:
                        {
                            bool keepState = false;
                            ResetViewer(true, ref keepState, true, true, true, true);
                            // The page and zoom must be set before rendering, because
                            // RenderPageToBitmap takes currentZoom and currentPage and writes the
                            // new image into imageId.
                            SetCurrentPage(page);
                            CalculateMinZoom();
                            SetZoomValue(CalculateZoomFactor());
                            lastZoom = currentZoom;
                            lastStatus = PdfNative.RenderPageToBitmap(ref imageId, documentHandle, currentPage, (float)currentZoom, 96, showScrollBars, pdfFormFieldsDisplayed, rotation);
                            break;
                        }
                }
                // On success the image info is reloaded and laid out; on failure only Redraw2
                // runs. Document types with no case fall through with lastStatus OK and take the
                // success path.
                if (lastStatus == TorreZoStatus.OK)
                {
                    LoadImageInfo(0);
                    ApplyZoomAndPosition(0);
                }
                else
                {
                    Redraw2();
                }
            }
            TorreZoStatus DisplayPage = lastStatus;

            return DisplayPage;
        }

        public void CloseDocument()
        {
            CloseDocument(false);
        }

        public void CloseDocument(bool NoCLear)
        {
            // Closing clears the regions and the id counter first, then the document, then the
            // viewer. ResetViewer receives NoCLear both by reference and as a value.
            frameInfos = null;
            frameDelay = 0;
            frameLoopCount = 0;
            CloseDocument2();
            ResetViewer(false, ref NoCLear, NoCLear, false, false, false);
        }

        public TorreZoStatus ReleaseTorreZoImage(int ImageID)
        {
            // Id 0 is rejected with InvalidParameter before the image module is called.
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.ReleaseImage(ImageID);
                if (lastStatus == TorreZoStatus.OK)
                {
                    // Releasing the displayed image sets imageId to zero, which makes setters such
                    // as Zoom and MouseMode skip their layout and cursor updates.
                    if (ImageID == imageId)
                    {
                        imageId = 0;
                    }
                }
            }
            else
            {
                lastStatus = TorreZoStatus.InvalidParameter;
            }

            return lastStatus;

        }

        // returns true if there is a rect on the viewer control
        public bool IsRect()
        {
            bool IsRect;
            // Both sides must exceed 1 here, while the GetRect methods accept either side. A 100x1
            // rectangle gives false here, yet GetRectCoordinatesOnViewer still returns 100x1.
            if (dragState.Width > 1d & dragState.Height > 1d)
            {
                IsRect = true;
            }
            else
            {
                IsRect = false;
            }
            return IsRect;
        }

        public void GetDisplayedArea(ref int Left, ref int Top, ref int Width, ref int Height)
        {
            // Rounds the stored double fields with Math.Round; no unit conversion is done.
            Left = (int)Math.Round(displayedLeft);
            Top = (int)Math.Round(displayedTop);
            Width = (int)Math.Round(displayedWidth);
            Height = (int)Math.Round(displayedHeight);
        }

        public void GetDisplayedAreaInches(ref float Left, ref float Top, ref float Width, ref float Height)
        {
            // A resolution of zero or less yields zeros instead of dividing. A displayedHeight of
            // 600 with dragStartX at 300 gives 2 inches.
            if (dragStartX > 0f)
            {
                Height = (float)(displayedHeight / dragStartX);
                Top = (float)(displayedTop / dragStartX);
            }
            else
            {
                Height = 0f;
                Top = 0f;
            }
            if (dragStartY > 0f)
            {
                Left = (float)(displayedLeft / dragStartY);
                Width = (float)(displayedWidth / dragStartY);
            }
            else
            {
                Left = 0f;
                Width = 0f;
            }
        }

        public void GetRectCoordinatesOnDocument(ref int Left, ref int Top, ref int Width, ref int Height)
        {
            int right = 0, bottom = 0;
            // Both corners are converted to document pixels and subtracted to get the size.
            if (dragState.Width > 1d | dragState.Height > 1d)
            {
                ConvertViewerToDocument(dragState.Left, dragState.Top, ref Left, ref Top);
                ConvertViewerToDocument(dragState.Left + dragState.Width, dragState.Top + dragState.Height, ref right, ref bottom);
                Height = bottom - Top;
                Width = right - Left;
                // Only the bottom and right edges are clipped to the page. For example, with
                // pagePixelWidth 1000, Left 900 and right 1100, Width is clipped from 200 to 100.
                // Left and top are not clamped.
                if (Height + Top > pagePixelHeight)
                {
                    Height = pagePixelHeight - Top;
                }
                if (Width + Left > pagePixelWidth)
                {
                    Width = pagePixelWidth - Left;
                }
            }
            else
            {
                Top = 0;
                Left = 0;
                Width = 0;
                Height = 0;
            }
        }

        public void GetRectCoordinatesOnDocumentInches(ref float Left, ref float Top, ref float Width, ref float Height)
        {
            int right = 0, bottom = 0;
            if (dragState.Width > 1d | dragState.Height > 1d)
            {
                // Clipping happens in document pixels first. The results are then divided by
                // resolution, vertical by dragStartX and horizontal by dragStartY.
                ConvertViewerToDocument(dragState.Left, dragState.Top, ref Left, ref Top);
                ConvertViewerToDocument(dragState.Left + dragState.Width, dragState.Top + dragState.Height, ref right, ref bottom);
                Height = bottom - Top;
                Width = right - Left;
                if (Height + Top > pagePixelHeight)
                {
                    Height = pagePixelHeight - Top;
                }
                if (Width + Left > pagePixelWidth)
                {
                    Width = pagePixelWidth - Left;
                }
                // A resolution of zero or less gives zeros for that axis instead of dividing by
                // it.
                if (dragStartX > 0f)
                {
                    Top = Top / dragStartX;
                    Height = Height / dragStartX;
                }
                else
                {
                    Top = 0f;
                    Height = 0f;
                }
                if (dragStartY > 0f)
                {
                    Left = Left / dragStartY;
                    Width = Width / dragStartY;
                }
                else
                {
                    Left = 0f;
                    Width = 0f;
                }
            }
            else
            {
                Top = 0f;
                Left = 0f;
                Width = 0f;
                Height = 0f;
            }
        }

        /// <summary>
        /// Does the same conversion and clipping as GetRectCoordinatesOnDocument, but in double
        /// precision with no rounding.
        /// </summary>
        private void GetRectCoordinatesDouble(ref double left, ref double top, ref double width, ref double height)
        {
            double right = 0d;
            double bottom = 0d;
            if (dragState.Width > 1d | dragState.Height > 1d)
            {
                ConvertViewerToDocument(dragState.Left, dragState.Top, ref left, ref top);
                ConvertViewerToDocument(dragState.Left + dragState.Width, dragState.Top + dragState.Height, ref right, ref bottom);
                height = bottom - top;
                width = right - left;
                if (height + top > pagePixelHeight)
                {
                    height = pagePixelHeight - top;
                }
                if (width + left > pagePixelWidth)
                {
                    width = pagePixelWidth - left;
                }
            }
            else
            {
                top = 0d;
                left = 0d;
                width = 0d;
                height = 0d;
            }
        }

        public void GetRectCoordinatesOnViewer(ref int Left, ref int Top, ref int Width, ref int Height)
        {
            // Returns the rectangle in control coordinates, rounded, with no conversion or
            // clipping.
            if (dragState.Width > 1d | dragState.Height > 1d)
            {
                Left = (int)Math.Round(dragState.Left);
                Top = (int)Math.Round(dragState.Top);
                Width = (int)Math.Round(dragState.Width);
                Height = (int)Math.Round(dragState.Height);
            }
            else
            {
                Top = 0;
                Left = 0;
                Width = 0;
                Height = 0;
            }
        }

        /// <summary>
        /// Each single-value getter runs the full four-value conversion and keeps only one result.
        /// </summary>
        public int GetRectLeftOnDocument()
        {
            int Left = 0, Top = 0, Width = 0, Height = 0;
            GetRectCoordinatesOnDocument(ref Left, ref Top, ref Width, ref Height);
            var GetRectLeftOnDocument = Left;

            return GetRectLeftOnDocument;
        }

        public int GetRectLeftOnViewer()
        {
            int Left = 0, Top = 0, Width = 0, Height = 0;
            GetRectCoordinatesOnViewer(ref Left, ref Top, ref Width, ref Height);
            var GetRectLeftOnViewer = Left;

            return GetRectLeftOnViewer;
        }

        public int GetRectTopOnDocument()
        {
            int Left = 0, Top = 0, Width = 0, Height = 0;
            GetRectCoordinatesOnDocument(ref Left, ref Top, ref Width, ref Height);
            var GetRectTopOnDocument = Top;

            return GetRectTopOnDocument;
        }

        public int GetRectTopOnViewer()
        {
            int Left = 0, Top = 0, Width = 0, Height = 0;
            GetRectCoordinatesOnViewer(ref Left, ref Top, ref Width, ref Height);
            var GetRectTopOnViewer = Top;

            return GetRectTopOnViewer;
        }

        public int GetRectHeightOnDocument()
        {
            int Left = 0, Top = 0, Width = 0, Height = 0;
            GetRectCoordinatesOnDocument(ref Left, ref Top, ref Width, ref Height);
            var GetRectHeightOnDocument = Height;

            return GetRectHeightOnDocument;
        }

        public int GetRectHeighOnViewer()
        {
            int Left = 0, Top = 0, Width = 0, Height = 0;
            GetRectCoordinatesOnViewer(ref Left, ref Top, ref Width, ref Height);
            var GetRectHeighOnViewer = Height;

            return GetRectHeighOnViewer;
        }

        public int GetRectWidthOnDocument()
        {
            int Left = 0, Top = 0, Width = 0, Height = 0;
            GetRectCoordinatesOnDocument(ref Left, ref Top, ref Width, ref Height);
            var GetRectWidthOnDocument = Width;

            return GetRectWidthOnDocument;
        }

        public int GetRectWidthOnViewer()
        {
            int Left = 0, Top = 0, Width = 0, Height = 0;
            GetRectCoordinatesOnViewer(ref Left, ref Top, ref Width, ref Height);
            var GetRectWidthOnViewer = Width;

            return GetRectWidthOnViewer;
        }

        public void SetRectCoordinatesOnDocument(int Left, int Top, int Width, int Height)
        {
            // Passes the values to InvalidateImageArea as document pixels, then refreshes the
            // rectangle through UpdateViewRect(false).
            InvalidateImageArea(Left, Top, Width, Height);
            UpdateViewRect(false);
        }

        public void SetRectCoordinatesOnDocumentInches(float Left, float Top, float Width, float Height)
        {
            // Inches are multiplied by resolution, the reverse of the inch getters. 1.5 inches at
            // 200 becomes 300.
            InvalidateImageArea(Left * dragStartY, Top * dragStartX, Width * dragStartY, Height * dragStartX);
            UpdateViewRect(false);
        }

        public void SetRectCoordinatesOnViewer(int Left, int Top, int Width, int Height)
        {
            // A zero or negative size leaves dragState unchanged, but UpdateViewRect still runs.
            if (Width > 0 & Height > 0)
            {
                dragState.SetBounds(Left, Top, Width, Height);
            }
            UpdateViewRect(false);
        }

        public void GifPlay()
        {
            // Does nothing unless the document is an animated GIF and playback is not already
            // running.
            if (!gifPlaying && isAnimatedGif)
            {
                gifAnimating = true;
                gifPlaying = true;
                // The timer is turned off and on again around the frame reset, which restarts its
                // interval count from frame 1.
                GifFireTimer.Enabled = false;
                gifFrameIndex = 1;
                GifFireTimer.Enabled = true;
                // MenuItem06 and MenuItem05 swap their enabled states; GifStop swaps them back.
                MenuItem06.Enabled = true;
                MenuItem05.Enabled = false;
            }
        }

        public void GifStop()
        {
            // Stops the timer even when nothing is playing. MenuItem05 is re-enabled only for an
            // animated GIF.
            GifFireTimer.Enabled = false;
            MenuItem06.Enabled = false;
            if (isAnimatedGif)
            {
                MenuItem05.Enabled = true;
            }
            gifPlaying = false;
            gifAnimating = false;
        }

        public TorreZoStatus DisplayFromStream(Stream Stream)
        {
            // An open PDF is closed through CloseDocument2 before the viewer is reset and the
            // stream is decoded into imageId.
            if (documentType == DocumentType.DocumentTypePDF)
            {
                CloseDocument2();
            }
            bool keepState = false;
            ResetViewer(false, ref keepState, false, false, false, false);
            lastStatus = FrameCacheModule.CreateImageFromStream(ref imageId, Stream, false, true, true);
            // Only on success does the document become a bitmap on page 1 with fresh layout.
            if (lastStatus == TorreZoStatus.OK)
            {
                documentType = DocumentType.DocumentTypeBitmap;
                SetCurrentPage(1);
                LoadImageInfo(0);
                ApplyZoomAndPosition(0);
            }
            TorreZoStatus DisplayFromStream = lastStatus;

            return DisplayFromStream;
        }

        public TorreZoStatus DisplayFromStreamICM(Stream Stream)
        {
            if (documentType == DocumentType.DocumentTypePDF)
            {
                CloseDocument2();
            }
            bool keepState = false;
            ResetViewer(false, ref keepState, false, false, false, false);
            // Differs from DisplayFromStream only in passing true as the third argument to
            // CreateImageFromStream.
            lastStatus = FrameCacheModule.CreateImageFromStream(ref imageId, Stream, true, true, true);
            if (lastStatus == TorreZoStatus.OK)
            {
                documentType = DocumentType.DocumentTypeBitmap;
                SetCurrentPage(1);
                LoadImageInfo(0);
                ApplyZoomAndPosition(0);
            }
            TorreZoStatus DisplayFromStreamICM = lastStatus;

            return DisplayFromStreamICM;
        }

        public void DisplayFromHTTPStop()
        {
            // The abort flag is set only while an HTTP transfer is marked active; otherwise the
            // call does nothing.
            if (httpTransferActive)
            {
                ReceiverControl.AbortTransfer = true;
            }
        }

        public TorreZoStatus DisplayFromFTP(string Host, string Path, string Login, string Password, int FTPPort)
        {
            TorreZoStatus DisplayFromFTP;
            // A new InternetClient is created on each call and set back to null before returning.
            ReceiverControl = new InternetClient();
            if (documentType == DocumentType.DocumentTypePDF)
            {
                CloseDocument2();
            }
            bool keepState = false;
            ResetViewer(false, ref keepState, false, false, false, false);
            string tempFile = null;
            int testResult;
            // A zero session handle gives InternetOpenError and a zero connection gives
            // InternetConnectError. Neither path downloads anything.
            if (ReceiverControl.SessionHandle != 0)
            {
                ReceiverControl.PassiveMode = ftpPassiveMode;
                testResult = ReceiverControl.FtpConnect(Host, (WinInetApi.INETPORT)FTPPort, Login, Password);
                if (testResult != 0)
                {
                    VBMath.Randomize();
                    tempFile = ArrayUtils.GetTempFilePath();
                    // Backslashes become forward slashes and up to two leading slashes are
                    // removed. For example, \docs\a.pdf becomes docs/a.pdf, and ///x becomes /x.
                    Path = Strings.Trim(Strings.Replace(Path, @"\", "/", 1, -1, Microsoft.VisualBasic.CompareMethod.Binary));
                    if (Strings.Mid(Path, 1, 1) == "/")
                    {
                        Path = Strings.Mid(Path, 2);
                    }
                    if (Strings.Mid(Path, 1, 1) == "/")
                    {
                        Path = Strings.Mid(Path, 2);
                    }
                    if (WinInetApi.FtpGetFileA(testResult, ref Path, ref tempFile, false, 0, 0, 0))
                    {
                        // On success the temporary file path is recorded on the image. On failure
                        // the file is deleted, and any delete error is cleared and ignored.
                        if (DisplayFromFile(tempFile) == TorreZoStatus.OK)
                        {
                            FrameCacheModule.SetImageFilePath(imageId, tempFile);
                        }
                        else
                        {
                            try
                            {
                                FileSystem.Kill(tempFile);
                            }
                            catch (Exception ex)
                            {
                                ProjectData.SetProjectError(ex);
                                ProjectData.ClearProjectError();
                            }
                        }
                    }
                    else
                    {
                        lastStatus = TorreZoStatus.InternetFtpGetFileError;
                    }
                    // The FTP connection handle is closed whether or not the download succeeded.
                    WinInetApi.InternetCloseHandle(testResult);
                }
                else
                {
                    lastStatus = TorreZoStatus.InternetConnectError;
                }
            }
            else
            {
                lastStatus = TorreZoStatus.InternetOpenError;
            }
            ReceiverControl = null;
            DisplayFromFTP = lastStatus;

            return DisplayFromFTP;
        }

        public void SetHttpTransfertBufferSize(int Buffersize)
        {
            // The size is stored in connectionFlags with no validation.
            connectionFlags = Buffersize;
        }

        public void SetFtpPassiveMode(bool PassiveMode)
        {
            // Takes effect at the next DisplayFromFTP call, when it is copied to
            // ReceiverControl.PassiveMode.
            ftpPassiveMode = PassiveMode;
        }
        #endregion

    }
}
