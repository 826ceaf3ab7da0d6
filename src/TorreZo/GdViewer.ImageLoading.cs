/*
 * Connects this control's context-menu items, network client and printer to its own handlers
 * through property setters. It also maps mouse points to document pixels, computes the zoom factor
 * for the current zoom mode and an upper zoom bound, and tracks which image handle is shown.
 * Several methods share the image state: imageId holds the loaded image, argbCopyId holds an
 * optional 32bppPArgb copy and displayedImageId holds the one actually drawn. CloseImage releases
 * the copy before the source. LoadImage settles on a handle, converting it if needed, before it
 * fetches the bitmap and calls RenderImage.
 */
using TorreZo;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using App.Rendering;
namespace TorreZo
{
    public partial class GdViewer : UserControl
    {
        /// <summary>
        /// Clicks on the item stored here go to OnFirstPageClick. The setter moves that
        /// subscription from the old item to the new one, so a replaced item keeps no handler from
        /// this control.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem01
        {
            get
            {
                return firstFrameMenuItem;
            }
            // Synchronized makes the setter lock on this instance, so two assignments cannot
            // interleave between the detach and the attach.
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // A new delegate is built on each call. Removal still works because delegates with
                // the same target and method compare equal.
                EventHandler handler = new(OnFirstPageClick);
                // On the first assignment the field is still null, so there is nothing to detach.
                if (firstFrameMenuItem != null)
                {
                    firstFrameMenuItem.Click -= handler;
                }

                firstFrameMenuItem = value;
                // Assigning null only detaches, which leaves the property empty with no
                // subscription.
                if (firstFrameMenuItem != null)
                {
                    firstFrameMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Uses the same detach-then-attach setter as MenuItem01, with clicks routed to
        /// OnPreviousPageClick.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem02
        {
            get
            {
                return previousFrameMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnPreviousPageClick);
                if (previousFrameMenuItem != null)
                {
                    previousFrameMenuItem.Click -= handler;
                }

                previousFrameMenuItem = value;
                if (previousFrameMenuItem != null)
                {
                    previousFrameMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Clicks on the assigned item go to OnNextPageClick. Any previously assigned item loses
        /// that subscription first.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem03
        {
            get
            {
                return nextFrameMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnNextPageClick);
                if (nextFrameMenuItem != null)
                {
                    nextFrameMenuItem.Click -= handler;
                }

                nextFrameMenuItem = value;
                if (nextFrameMenuItem != null)
                {
                    nextFrameMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Clicks on the assigned item go to OnLastPageClick, with the same swap of subscriptions
        /// on reassignment.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem04
        {
            get
            {
                return lastFrameMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnLastPageClick);
                if (lastFrameMenuItem != null)
                {
                    lastFrameMenuItem.Click -= handler;
                }

                lastFrameMenuItem = value;
                if (lastFrameMenuItem != null)
                {
                    lastFrameMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Routes clicks to OnGifPlayClick. Replacing the item moves the subscription to the new
        /// one.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem05
        {
            get
            {
                return playGifMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnGifPlayClick);
                if (playGifMenuItem != null)
                {
                    playGifMenuItem.Click -= handler;
                }

                playGifMenuItem = value;
                if (playGifMenuItem != null)
                {
                    playGifMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Routes clicks to OnGifStopClick. Replacing the item moves the subscription to the new
        /// one.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem06
        {
            get
            {
                return stopGifMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnGifStopClick);
                if (stopGifMenuItem != null)
                {
                    stopGifMenuItem.Click -= handler;
                }

                stopGifMenuItem = value;
                if (stopGifMenuItem != null)
                {
                    stopGifMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Unlike most of its siblings, this setter only stores the item and attaches no click
        /// handler here.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem07
        {
            get
            {
                return rotationMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                rotationMenuItem = value;
            }
        }

        /// <summary>
        /// Routes clicks to OnRotate90Click, detaching from the previous item before attaching to
        /// the new one.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem08
        {
            get
            {
                return rotate90MenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnRotate90Click);
                if (rotate90MenuItem != null)
                {
                    rotate90MenuItem.Click -= handler;
                }

                rotate90MenuItem = value;
                if (rotate90MenuItem != null)
                {
                    rotate90MenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Routes clicks to OnRotate180Click, detaching from the previous item before attaching to
        /// the new one.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem09
        {
            get
            {
                return rotate180MenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnRotate180Click);
                if (rotate180MenuItem != null)
                {
                    rotate180MenuItem.Click -= handler;
                }

                rotate180MenuItem = value;
                if (rotate180MenuItem != null)
                {
                    rotate180MenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Routes clicks to OnRotate270Click, detaching from the previous item before attaching to
        /// the new one.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem10
        {
            get
            {
                return rotate270MenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnRotate270Click);
                if (rotate270MenuItem != null)
                {
                    rotate270MenuItem.Click -= handler;
                }

                rotate270MenuItem = value;
                if (rotate270MenuItem != null)
                {
                    rotate270MenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Routes clicks to OnFlipXClick. Setting null leaves no item subscribed.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem11
        {
            get
            {
                return flipXMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnFlipXClick);
                if (flipXMenuItem != null)
                {
                    flipXMenuItem.Click -= handler;
                }

                flipXMenuItem = value;
                if (flipXMenuItem != null)
                {
                    flipXMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Routes clicks to OnRotate90FlipXClick, using the same swap of subscriptions as the other
        /// items.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem12
        {
            get
            {
                return rotateFlip90MenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnRotate90FlipXClick);
                if (rotateFlip90MenuItem != null)
                {
                    rotateFlip90MenuItem.Click -= handler;
                }

                rotateFlip90MenuItem = value;
                if (rotateFlip90MenuItem != null)
                {
                    rotateFlip90MenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Routes clicks to OnRotate180FlipXClick, using the same swap of subscriptions as the
        /// other items.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem13
        {
            get
            {
                return rotateFlip180MenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnRotate180FlipXClick);
                if (rotateFlip180MenuItem != null)
                {
                    rotateFlip180MenuItem.Click -= handler;
                }

                rotateFlip180MenuItem = value;
                if (rotateFlip180MenuItem != null)
                {
                    rotateFlip180MenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Routes clicks to OnRotate270FlipXClick, using the same swap of subscriptions as the
        /// other items.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem14
        {
            get
            {
                return rotateFlip270MenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnRotate270FlipXClick);
                if (rotateFlip270MenuItem != null)
                {
                    rotateFlip270MenuItem.Click -= handler;
                }

                rotateFlip270MenuItem = value;
                if (rotateFlip270MenuItem != null)
                {
                    rotateFlip270MenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Routes clicks to OnScrollBarsMenuClick. The previous item, if any, is unsubscribed
        /// first.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem15
        {
            get
            {
                return scrollMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnScrollBarsMenuClick);
                if (scrollMenuItem != null)
                {
                    scrollMenuItem.Click -= handler;
                }

                scrollMenuItem = value;
                if (scrollMenuItem != null)
                {
                    scrollMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Routes clicks to OnCopyClick. The previous item, if any, is unsubscribed first.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem16
        {
            get
            {
                return clipboardMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnCopyClick);
                if (clipboardMenuItem != null)
                {
                    clipboardMenuItem.Click -= handler;
                }

                clipboardMenuItem = value;
                if (clipboardMenuItem != null)
                {
                    clipboardMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Stores the item only. No click handler is attached by this setter.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem17
        {
            get
            {
                return zoomMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                zoomMenuItem = value;
            }
        }

        /// <summary>
        /// Routes clicks to OnZoomInClick, moving the subscription when the item is replaced.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem18
        {
            get
            {
                return zoomInMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnZoomInClick);
                if (zoomInMenuItem != null)
                {
                    zoomInMenuItem.Click -= handler;
                }

                zoomInMenuItem = value;
                if (zoomInMenuItem != null)
                {
                    zoomInMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Routes clicks to OnZoomOutClick, moving the subscription when the item is replaced.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem19
        {
            get
            {
                return zoomOutMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnZoomOutClick);
                if (zoomOutMenuItem != null)
                {
                    zoomOutMenuItem.Click -= handler;
                }

                zoomOutMenuItem = value;
                if (zoomOutMenuItem != null)
                {
                    zoomOutMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Routes clicks to OnZoom100Click, moving the subscription when the item is replaced.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem20
        {
            get
            {
                return zoom100MenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnZoom100Click);
                if (zoom100MenuItem != null)
                {
                    zoom100MenuItem.Click -= handler;
                }

                zoom100MenuItem = value;
                if (zoom100MenuItem != null)
                {
                    zoom100MenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Routes clicks to OnZoomRectClick, moving the subscription when the item is replaced.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem21
        {
            get
            {
                return zoomRectMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnZoomRectClick);
                if (zoomRectMenuItem != null)
                {
                    zoomRectMenuItem.Click -= handler;
                }

                zoomRectMenuItem = value;
                if (zoomRectMenuItem != null)
                {
                    zoomRectMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Routes clicks to OnZoomFitClick, moving the subscription when the item is replaced.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem22
        {
            get
            {
                return zoomFitMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnZoomFitClick);
                if (zoomFitMenuItem != null)
                {
                    zoomFitMenuItem.Click -= handler;
                }

                zoomFitMenuItem = value;
                if (zoomFitMenuItem != null)
                {
                    zoomFitMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Routes clicks to OnZoomViewerClick, moving the subscription when the item is replaced.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem23
        {
            get
            {
                return zoomViewerMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnZoomViewerClick);
                if (zoomViewerMenuItem != null)
                {
                    zoomViewerMenuItem.Click -= handler;
                }

                zoomViewerMenuItem = value;
                if (zoomViewerMenuItem != null)
                {
                    zoomViewerMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Routes clicks to OnZoomWidthClick, moving the subscription when the item is replaced.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem24
        {
            get
            {
                return zoomWidthMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnZoomWidthClick);
                if (zoomWidthMenuItem != null)
                {
                    zoomWidthMenuItem.Click -= handler;
                }

                zoomWidthMenuItem = value;
                if (zoomWidthMenuItem != null)
                {
                    zoomWidthMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Routes clicks to OnZoomHeightClick, moving the subscription when the item is replaced.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem25
        {
            get
            {
                return zoomHeightMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnZoomHeightClick);
                if (zoomHeightMenuItem != null)
                {
                    zoomHeightMenuItem.Click -= handler;
                }

                zoomHeightMenuItem = value;
                if (zoomHeightMenuItem != null)
                {
                    zoomHeightMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Stores the item only. Like MenuItem07 and MenuItem17, this setter attaches no handler.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem26
        {
            get
            {
                return mouseModeMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                mouseModeMenuItem = value;
            }
        }

        /// <summary>
        /// Routes clicks to OnDefaultModeClick. Reassigning detaches the handler from the old item
        /// first.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem27
        {
            get
            {
                return standardMouseMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnDefaultModeClick);
                if (standardMouseMenuItem != null)
                {
                    standardMouseMenuItem.Click -= handler;
                }

                standardMouseMenuItem = value;
                if (standardMouseMenuItem != null)
                {
                    standardMouseMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Routes clicks to OnPanClick. Reassigning detaches the handler from the old item first.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem28
        {
            get
            {
                return handCursorMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnPanClick);
                if (handCursorMenuItem != null)
                {
                    handCursorMenuItem.Click -= handler;
                }

                handCursorMenuItem = value;
                if (handCursorMenuItem != null)
                {
                    handCursorMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Routes clicks to OnAreaSelectionClick. Reassigning detaches the handler from the old
        /// item first.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem29
        {
            get
            {
                return areaSelectionMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnAreaSelectionClick);
                if (areaSelectionMenuItem != null)
                {
                    areaSelectionMenuItem.Click -= handler;
                }

                areaSelectionMenuItem = value;
                if (areaSelectionMenuItem != null)
                {
                    areaSelectionMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Routes clicks to OnAutoZoomClick. Reassigning detaches the handler from the old item
        /// first.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem30
        {
            get
            {
                return autoZoomMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnAutoZoomClick);
                if (autoZoomMenuItem != null)
                {
                    autoZoomMenuItem.Click -= handler;
                }

                autoZoomMenuItem = value;
                if (autoZoomMenuItem != null)
                {
                    autoZoomMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Stores the item only, with no click handler attached here.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem31
        {
            get
            {
                return viewQualityMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                viewQualityMenuItem = value;
            }
        }

        /// <summary>
        /// Routes clicks to OnContinuousViewClick, using the same swap of subscriptions as the
        /// other items.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem32
        {
            get
            {
                return automaticQualityMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnContinuousViewClick);
                if (automaticQualityMenuItem != null)
                {
                    automaticQualityMenuItem.Click -= handler;
                }

                automaticQualityMenuItem = value;
                if (automaticQualityMenuItem != null)
                {
                    automaticQualityMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Routes clicks to OnQualityLowClick, using the same swap of subscriptions as the other
        /// items.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem33
        {
            get
            {
                return qualityLowMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnQualityLowClick);
                if (qualityLowMenuItem != null)
                {
                    qualityLowMenuItem.Click -= handler;
                }

                qualityLowMenuItem = value;
                if (qualityLowMenuItem != null)
                {
                    qualityLowMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Routes clicks to OnQualityBilinearClick, using the same swap of subscriptions as the
        /// other items.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem34
        {
            get
            {
                return qualityBilinearMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnQualityBilinearClick);
                if (qualityBilinearMenuItem != null)
                {
                    qualityBilinearMenuItem.Click -= handler;
                }

                qualityBilinearMenuItem = value;
                if (qualityBilinearMenuItem != null)
                {
                    qualityBilinearMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Routes clicks to OnQualityBicubicClick, using the same swap of subscriptions as the
        /// other items.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem35
        {
            get
            {
                return qualityBicubicMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnQualityBicubicClick);
                if (qualityBicubicMenuItem != null)
                {
                    qualityBicubicMenuItem.Click -= handler;
                }

                qualityBicubicMenuItem = value;
                if (qualityBicubicMenuItem != null)
                {
                    qualityBicubicMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Routes clicks to OnQualityBilinearHQClick, using the same swap of subscriptions as the
        /// other items.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem36
        {
            get
            {
                return qualityBilinearHqMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnQualityBilinearHQClick);
                if (qualityBilinearHqMenuItem != null)
                {
                    qualityBilinearHqMenuItem.Click -= handler;
                }

                qualityBilinearHqMenuItem = value;
                if (qualityBilinearHqMenuItem != null)
                {
                    qualityBilinearHqMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// Routes clicks to OnQualityBicubicHQClick, using the same swap of subscriptions as the
        /// other items.
        /// </summary>
        internal virtual ToolStripMenuItem MenuItem37
        {
            get
            {
                return qualityBicubicHqMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new(OnQualityBicubicHQClick);
                if (qualityBicubicHqMenuItem != null)
                {
                    qualityBicubicHqMenuItem.Click -= handler;
                }

                qualityBicubicHqMenuItem = value;
                if (qualityBicubicHqMenuItem != null)
                {
                    qualityBicubicHqMenuItem.Click += handler;
                }
            }
        }

        /// <summary>
        /// A separator raises no clicks, so the setter only stores it under the same instance lock.
        /// </summary>
        internal virtual ToolStripSeparator MenuSeparator
        {
            get
            {
                return trailSeparator;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                trailSeparator = value;
            }
        }

        /// <summary>
        /// PacketReceived events from whichever client is assigned go to RaiseDataReceived. The
        /// setter swaps the subscription in the same detach-then-attach order as the menu items.
        /// </summary>
        private InternetClient ReceiverControl
        {
            get
            {
                return imageNetClient;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                InternetClient.PacketReceievedEventHandler handler = new(RaiseDataReceived);
                if (imageNetClient is not null)
                {
                    imageNetClient.PacketReceived -=  handler;
                }

                imageNetClient = value;
                if (imageNetClient is not null)
                {
                    imageNetClient.PacketReceived +=  handler;
                }
            }
        }

        /// <summary>
        /// Both printer events move together on reassignment: AfterPrintPage goes to
        /// RaiseAfterPrintPage and BeforePrintPage goes to RaiseBeforePrintPage.
        /// </summary>
        private PagePrinter Printer
        {
            get
            {
                return printerDocument;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                PagePrinter.AfterPrintPageEventHandler afterPrintHandler = new(RaiseAfterPrintPage);
                PagePrinter.BeforePrintPageEventHandler beforePrintHandler = new(RaiseBeforePrintPage);
                // Both handlers are removed from the old printer before the field changes, so it
                // stops raising into this control.
                if (printerDocument is not null)
                {
                    printerDocument.AfterPrintPage -=  afterPrintHandler;
                    printerDocument.BeforePrintPage -=  beforePrintHandler;
                }

                printerDocument = value;
                if (printerDocument is not null)
                {
                    printerDocument.AfterPrintPage +=  afterPrintHandler;
                    printerDocument.BeforePrintPage +=  beforePrintHandler;
                }
            }
        }

        /// <summary>
        /// The getter always returns null and the setter discards its value. Because this uses new
        /// rather than override, code that holds the control as a UserControl or Control still
        /// reaches the inherited property. EditorBrowsable Never hides it from IntelliSense.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new Bitmap BackgroundImage
        {
            get
            {
                return null;
            }

            set
            {
            }
        }

        /// <summary>
        /// Always reports ImageLayout.None and ignores assignments. As with BackgroundImage, this
        /// hides the inherited member only for callers typed as GdViewer.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new ImageLayout BackgroundImageLayout
        {
            get
            {
                return ImageLayout.None;
            }

            set
            {
            }
        }

        /// <summary>
        /// Converts a viewer point to document coordinates, clamped to 0 through pagePixelWidth - 1 and 0
        /// through pagePixelHeight - 1. For example, with pagePixelWidth of 800, a point mapped to 812 becomes 799.
        /// </summary>
        private void CalculateMousePosition(int x, int y)
        {
            // Any exception from the mapping lands in the catch below, so the mouse fields may
            // keep whatever values were set before the failure.
            try
            {
                // Mapping runs only when an image id is set, the base zoom is non-zero and the
                // client area is non-empty. GetBaseZoom returns 1 for PDF, so for PDF only the
                // other three checks can block it.
                if (imageId != 0 && GetBaseZoom() != 0d && ClientRectangle.Height > 0 && ClientRectangle.Width > 0)
                {
                    // CoordViewerToDocument writes into mouseDocumentX and mouseDocumentY through
                    // ref, and the clamps below then correct those same fields in place.
                    CoordViewerToDocument(x, y, ref mouseDocumentX, ref mouseDocumentY);
                    if (mouseDocumentX < 0)
                    {
                        mouseDocumentX = 0;
                    }
                    else if (mouseDocumentX > pagePixelWidth - 1)
                    {
                        mouseDocumentX = pagePixelWidth - 1;
                    }

                    if (mouseDocumentY < 0)
                    {
                        mouseDocumentY = 0;
                    }
                    else if (mouseDocumentY > pagePixelHeight - 1)
                    {
                        mouseDocumentY = pagePixelHeight - 1;
                    }
                }
                else
                {
                    // Without a usable image or view, the position resets to the origin instead of
                    // keeping its last value.
                    mouseDocumentX = 0;
                    mouseDocumentY = 0;
                }
            }
            catch (Exception ex)
            {
                // A failure records GenericError in lastStatus. The message box appears only when
                // SilentMode is off.
                lastStatus = TorreZoStatus.GenericError;
                if (!SilentMode)
                {
                    Interaction.MsgBox("Mouse Position Calc: " + ex.Message, MsgBoxStyle.OkOnly, null);
                }
            }
        }

        /// <summary>
        /// Returns the zoom for the current zoomMode without applying it. ZoomModeToViewer also
        /// overwrites documentWidth and documentHeight, and a usable ZoomModeRect also changes
        /// zoomMode and isLoading, so calling it is not free of side effects.
        /// </summary>
        private double CalculateZoomFactor()
        {
            double zoom = 0;
            double ratio = 0;
            double scaledWidth;
            double scaledHeight;
            // Scroll bar space is taken off up front only when alwaysShowScrollBars is set. For
            // example, an 800 by 600 client with a 17-pixel vertical bar gives an availableWidth
            // of 783. Otherwise the locked width and height modes take the bar off later, and only
            // when the page overflows.
            int availableWidth = ClientRectangle.Width - (alwaysShowScrollBars ? VerticalScrollBar.Width : 0);
            int availableHeight = ClientRectangle.Height - (alwaysShowScrollBars ? HorizontalScrollBar.Height : 0);
            switch (zoomMode)
            {
                case ViewerZoomMode.ZoomMode100:
                    zoom = 1d;
                    break;
                case ViewerZoomMode.ZoomModeFitToViewer:
                    // ratio is viewport width over height, so 800 by 600 gives about 1.333.
                    // Comparing it with GetScaleFactor() decides whether height or width limits
                    // the fit.
                    ratio = (double)availableWidth / (double)availableHeight;
                    switch (documentType)
                    {
                        case DocumentType.DocumentTypeBitmap:
                        case DocumentType.DocumentTypeMetaFile:
                            if (GetScaleFactor() < ratio)
                            {
                                // Only height-based bitmap formulas multiply by
                                // documentResolution. Width-based ones do not. For example, an
                                // available height of 500, pagePixelHeight of 1000 and documentResolution
                                // of 1 give 0.5.
                                zoom = (double)availableHeight / (double)pagePixelHeight * documentResolution;
                            }
                            else
                            {
                                // Width-based fit: an availableWidth of 800 and a pagePixelWidth
                                // of 1000 give 0.8.
                                zoom = (double)availableWidth / (double)pagePixelWidth;
                            }
                            break;
                        case DocumentType.DocumentTypePDF:
                            if (GetScaleFactor() < ratio)
                            {
                                // For PDF, the scale comes from PdfNative using the document
                                // handle, the target size, the rotation and the current page.
                                zoom = PdfNative.ComputeHeightScale(documentHandle, availableHeight, rotation, currentPage);
                            }
                            else
                            {
                                zoom = PdfNative.ComputeWidthScale(documentHandle, availableWidth, rotation, currentPage);
                            }
                            break;
                    }
                    break;
                case ViewerZoomMode.ZoomModeWidthViewer:
                    switch (documentType)
                    {
                        case DocumentType.DocumentTypeBitmap:
                        case DocumentType.DocumentTypeMetaFile:
                            // The page is fitted to the width first. scaledHeight is then derived
                            // through GetScaleFactor() to test whether the page overflows
                            // vertically.
                            zoom = (double)availableWidth / (double)pagePixelWidth;
                            scaledWidth = pagePixelWidth * zoom;
                            scaledHeight = scaledWidth / GetScaleFactor();
                            // Only when isZoomLocked is set and the page would be taller than the
                            // viewport is the vertical scroll bar's width taken off and the zoom
                            // recomputed.
                            if (scaledHeight > availableHeight && isZoomLocked)
                            {
                                // For example, with a client width of 800, a scroll bar width of
                                // 17 and pagePixelWidth of 1000, the zoom drops from 0.8 to 0.783.
                                availableWidth = ClientRectangle.Width - VerticalScrollBar.Width;
                                zoom = (double)availableWidth / (double)pagePixelWidth;
                                scaledWidth = pagePixelWidth * zoom;
                                scaledHeight = scaledWidth / GetScaleFactor();
                                // If the narrower fit no longer overflows vertically, the
                                // height-based formula replaces it.
                                if (scaledHeight < availableHeight)
                                {
                                    zoom = (double)availableHeight / (double)pagePixelHeight * documentResolution;
                                }
                            }
                            break;
                        case DocumentType.DocumentTypePDF:
                            // This follows the same steps as the bitmap branch, but PdfNative
                            // turns the scale back into pixel sizes for the overflow test.
                            zoom = PdfNative.ComputeWidthScale(documentHandle, availableWidth, rotation, currentPage);
                            scaledWidth = PdfNative.ConvertWidthToPixels(documentHandle, zoom, rotation, currentPage);
                            scaledHeight = PdfNative.ConvertHeightToPixels(documentHandle, zoom, rotation, currentPage);
                            if (scaledHeight > availableHeight && isZoomLocked)
                            {
                                availableWidth = ClientRectangle.Width - VerticalScrollBar.Width;
                                zoom = PdfNative.ComputeWidthScale(documentHandle, availableWidth, rotation, currentPage);
                                scaledWidth = PdfNative.ConvertWidthToPixels(documentHandle, zoom, rotation, currentPage);
                                scaledHeight = PdfNative.ConvertHeightToPixels(documentHandle, zoom, rotation, currentPage);
                                if (scaledHeight < availableHeight)
                                {
                                    zoom = PdfNative.ComputeHeightScale(documentHandle, availableHeight, rotation, currentPage);
                                }
                            }
                            break;
                    }
                    break;
                case ViewerZoomMode.ZoomModeHeightViewer:
                    switch (documentType)
                    {
                        case DocumentType.DocumentTypeBitmap:
                        case DocumentType.DocumentTypeMetaFile:
                            // Height fit mirrors the width case. For example, an availableHeight
                            // of 600, a pagePixelHeight of 1200 and a documentResolution of 1 give
                            // 0.5, and pagePixelWidth × 0.5 is then tested against availableWidth.
                            zoom = (double)availableHeight / (double)pagePixelHeight * documentResolution;
                            scaledWidth = pagePixelWidth * zoom;
                            if (scaledWidth > availableWidth && isZoomLocked)
                            {
                                // When the page overflows horizontally under isZoomLocked, the
                                // horizontal scroll bar's height is taken off and the zoom is
                                // recomputed.
                                availableHeight = ClientRectangle.Height - HorizontalScrollBar.Height;
                                zoom = (double)availableHeight / (double)pagePixelHeight * documentResolution;
                                scaledWidth = pagePixelWidth * zoom;
                                if (scaledWidth < availableWidth)
                                {
                                    zoom = (double)availableWidth / (double)pagePixelWidth;
                                }
                            }
                            break;
                        case DocumentType.DocumentTypePDF:
                            // This follows the same steps as the bitmap branch, with PdfNative
                            // converting the height-based scale to a pixel width for the overflow
                            // test.
                            zoom = PdfNative.ComputeHeightScale(documentHandle, availableHeight, rotation, currentPage);
                            scaledWidth = PdfNative.ConvertWidthToPixels(documentHandle, zoom, rotation, currentPage);
                            if (scaledWidth > availableWidth && isZoomLocked)
                            {
                                availableHeight = ClientRectangle.Height - HorizontalScrollBar.Height;
                                zoom = PdfNative.ComputeHeightScale(documentHandle, availableHeight, rotation, currentPage);
                                scaledWidth = PdfNative.ConvertWidthToPixels(documentHandle, zoom, rotation, currentPage);
                                if (scaledWidth < availableWidth)
                                {
                                    zoom = PdfNative.ComputeWidthScale(documentHandle, availableWidth, rotation, currentPage);
                                }
                            }
                            break;
                    }
                    break;
                case ViewerZoomMode.ZoomModeToViewer:
                    // Only this mode overwrites documentWidth and documentHeight with the
                    // available viewport size.
                    documentWidth = availableWidth;
                    documentHeight = availableHeight;
                    ratio = (double)availableWidth / (double)availableHeight;
                    switch (documentType)
                    {
                        case DocumentType.DocumentTypeBitmap:
                        case DocumentType.DocumentTypeMetaFile:
                            // Bitmaps here always fit by height, using the full client height
                            // rather than availableHeight and ignoring ratio. A client height of
                            // 600, a pagePixelHeight of 1200 and a resolution of 1 give 0.5.
                            zoom = (double)ClientRectangle.Height / (double)pagePixelHeight * documentResolution;
                            break;
                        case DocumentType.DocumentTypePDF:
                            if (GetScaleFactor() < ratio)
                            {
                                zoom = PdfNative.ComputeHeightScale(documentHandle, availableHeight, rotation, currentPage);
                            }
                            else
                            {
                                zoom = PdfNative.ComputeWidthScale(documentHandle, availableWidth, rotation, currentPage);
                            }
                            break;
                    }
                    break;
                // The rectangle zoom takes the smaller of the width ratio and the height ratio, so
                // both extents of zoomAreaWidth and zoomAreaHeight fit the viewport. ClearRect
                // runs first on every call, even when no rectangle is usable.
                case ViewerZoomMode.ZoomModeRect:
                    ClearRect();
                    // A zero or negative extent leaves the current zoom unchanged and keeps the
                    // mode as it is.
                    if (zoomAreaWidth > 0 && zoomAreaHeight > 0)
                    {
                        switch (documentType)
                        {
                            case DocumentType.DocumentTypeBitmap:
                            case DocumentType.DocumentTypeMetaFile:
                                // For example, an 800 by 600 viewport and a 400 by 400 area give a
                                // width ratio of 2 and a height ratio of 1.5, so 1.5 is chosen.
                                zoom = (double)availableWidth / (double)zoomAreaWidth;
                                if ((double)availableHeight / (double)zoomAreaHeight < zoom)
                                {
                                    zoom = (double)availableHeight / (double)zoomAreaHeight;
                                }
                                break;
                            // For PDF, both extents are first divided by currentZoom, then the
                            // viewport is divided by the result. For example, an available width
                            // of 800, zoomAreaWidth 200 and currentZoom 2 give 800 / (200 / 2) = 8.
                            case DocumentType.DocumentTypePDF:
                                zoom = availableWidth / (zoomAreaWidth / currentZoom);
                                if (availableHeight / (zoomAreaHeight / currentZoom) < zoom)
                                {
                                    zoom = availableHeight / (zoomAreaHeight / currentZoom);
                                }
                                break;
                        }

                        // After a usable rectangle the mode becomes ZoomModeCustom, so the next
                        // call takes the default branch and returns currentZoom instead of
                        // re-applying the rectangle. isLoading is raised too.
                        zoomMode = ViewerZoomMode.ZoomModeCustom;
                        isLoading = true;
                    }
                    else
                    {
                        zoom = currentZoom;
                    }
                    break;
                default:
                    // ZoomModeCustom and any mode not listed above keep currentZoom.
                    zoom = currentZoom;
                    break;
            }

            // zoom starts at 0, so a documentType that matches no inner case returns 0.
            return zoom;
        }

        /// <summary>
        /// Sets maxZoom, the upper zoom bound for the current document. It then lowers currentZoom
        /// through SetZoomValue when currentZoom exceeds that bound. For document types other than
        /// those listed, maxZoom keeps its previous value.
        /// </summary>
        private void CalculateMinZoom()
        {
            switch (documentType)
            {
                case DocumentType.DocumentTypeBitmap:
                case DocumentType.DocumentTypeMetaFile:
                    // For example, pagePixelWidth of 4000, a client width of 800 and a scroll bar width of
                    // 17 give maxWidth = 33548 and maxZoom ≈ 8.387.
                    int maxWidth = 32765 + ClientRectangle.Width - VerticalScrollBar.Width;
                    int maxHeight = 32765 + ClientRectangle.Height - HorizontalScrollBar.Height;
                    // Without positive page dimensions, maxZoom falls back to 1.
                    if (pagePixelWidth > 0 && pagePixelHeight > 0)
                    {
                        // The side compared as larger decides which cap applies. pagePixelHeight is divided
                        // by documentResolution so both sides are compared on the same footing.
                        if (pagePixelWidth > pagePixelHeight / documentResolution)
                        {
                            maxZoom = (double)maxWidth / (double)pagePixelWidth;
                        }
                        else
                        {
                            maxZoom = maxHeight / (pagePixelHeight / documentResolution);
                        }
                    }
                    else
                    {
                        maxZoom = 1d;
                    }
                    break;
                case DocumentType.DocumentTypePDF:
                    // The scales PdfNative returns for a 10000-pixel width and a 10000-pixel
                    // height are compared, and the smaller becomes maxZoom.
                    double widthScale = PdfNative.ComputeWidthScale(documentHandle, 10000, rotation, currentPage);
                    double heightScale = PdfNative.ComputeHeightScale(documentHandle, 10000, rotation, currentPage);
                    if (heightScale > widthScale)
                    {
                        maxZoom = widthScale;
                    }
                    else
                    {
                        maxZoom = heightScale;
                    }
                    break;
            }

            // The clamp only lowers the zoom. A currentZoom at or below maxZoom is left alone.
            if (currentZoom > maxZoom)
            {
                SetZoomValue(maxZoom);
            }
        }

        /// <summary>
        /// Any earlier copy is released first, so argbCopyId never holds more than one ARGB copy.
        /// lastRenderedPage is updated only on success.
        /// </summary>
        private TorreZoStatus CreateArgbCopy()
        {
            ReleaseArgbCopy();
            // The copy is made from imageId, not displayedImageId, and comes back through ref in
            // argbCopyId.
            TorreZoStatus status = FrameCacheModule.CreateBitmapFromHandle(imageId, PixelFormat.Format32bppPArgb, true, ref argbCopyId);
            if (status == TorreZoStatus.OK)
            {
                lastRenderedPage = currentPage;
            }

            return status;
        }

        /// <summary>
        /// An argbCopyId value of 0 means no copy exists. Releasing it also resets
        /// lastRenderedPage so the next render does not assume the copy is current.
        /// </summary>
        private void ReleaseArgbCopy()
        {
            if (argbCopyId != 0)
            {
                FrameCacheModule.ReleaseImage(argbCopyId);
                argbCopyId = 0;
                lastRenderedPage = 0;
            }
        }

        /// <summary>
        /// Releases the ARGB copy first, then the source image, and returns lastStatus. When
        /// imageChanged is set, imageId is not passed to ReleaseImage and the status is simply OK.
        /// In every path imageId ends as 0. With no image open, nothing is released and the earlier
        /// lastStatus is returned.
        /// </summary>
        private TorreZoStatus CloseImage()
        {
            ReleaseArgbCopy();
            if (imageId != 0)
            {
                if (imageChanged)
                {
                    lastStatus = TorreZoStatus.OK;
                }
                else
                {
                    lastStatus = FrameCacheModule.ReleaseImage(imageId);
                }

                imageId = 0;
                // The temporary file is deleted only when an image was actually open.
                DeleteTempFile();
            }

            imageId = 0;
            return lastStatus;
        }

        /// <summary>
        /// Acts only when isSaved is set. A blank documentPath is skipped and any deletion error is
        /// swallowed. isSaved is cleared afterwards whether or not the delete succeeded, so a later
        /// call does not retry.
        /// </summary>
        private void DeleteTempFile()
        {
            if (isSaved)
            {
                try
                {
                    if (ArrayUtils.TrimText(documentPath) != "")
                    {
                        FileSystem.Kill(documentPath);
                    }
                }
                catch (Exception)
                {
                }

                isSaved = false;
            }
        }

        /// <summary>
        /// Chooses the handle to display and, when isFrameBusy is set, makes sure it is in
        /// 32bppPArgb format before the bitmap is fetched. An explicit imageHandle wins. Otherwise
        /// the ARGB copy in argbCopyId is used when one exists, and imageId is used when none
        /// does. The result is kept in displayedImageId.
        /// </summary>
        private void LoadImage(int imageHandle = 0, bool initialize = false)
        {
            // isInitialized takes the argument on every call, so a call without initialize clears
            // it.
            isInitialized = initialize;
            if (imageHandle == 0)
            {
                if (argbCopyId == 0)
                {
                    if (displayedImageId != imageId)
                    {
                        displayedImageId = imageId;
                    }
                }
                else if (displayedImageId != argbCopyId)
                {
                    displayedImageId = argbCopyId;
                }
            }
            else if (displayedImageId != imageHandle)
            {
                displayedImageId = imageHandle;
            }

            // Conversion is considered only while isFrameBusy is set and never for GIF documents.
            if (isFrameBusy & FrameCacheModule.GetDocumentFormat(displayedImageId) != DocumentFormat.DocumentFormatGIF)
            {
                PixelFormat pixelFormat = FrameCacheModule.GetPixelFormat(displayedImageId);
                if (pixelFormat != PixelFormat.Format32bppPArgb)
                {
                    // With imageChanged set, a fresh ARGB copy of imageId replaces the displayed
                    // handle. If creating it fails, the handle chosen above stays displayed.
                    if (imageChanged)
                    {
                        if (CreateArgbCopy() == TorreZoStatus.OK)
                        {
                            displayedImageId = argbCopyId;
                        }
                    }
                    else if (!(documentType == DocumentType.DocumentTypeBitmap && pageCount > 1))
                    {
                        int convertedHandle = 0;
                        FrameCacheModule.CreateBitmapFromHandle(displayedImageId, PixelFormat.Format32bppPArgb, false, ref convertedHandle);
                    }
                    else if (CreateArgbCopy() == TorreZoStatus.OK)
                    {
                        displayedImageId = argbCopyId;
                    }
                }
            }

            // Whatever handle displayedImageId holds now is the one rendered. This step must come after
            // the conversion branch above, or an unconverted frame would be drawn.
            displayBitmap = FrameCacheModule.GetEntryBitmap(displayedImageId);
            RenderImage();
        }

        /// <summary>
        /// Bitmaps and metafiles report currentZoom, while PDF and any other type report 1. As a
        /// result, CalculateMousePosition's zero-zoom check can stop the mapping only for bitmaps
        /// and metafiles.
        /// </summary>
        private double GetBaseZoom()
        {
            switch (documentType)
            {
                case DocumentType.DocumentTypeBitmap:
                case DocumentType.DocumentTypeMetaFile:
                    return currentZoom;
                case DocumentType.DocumentTypePDF:
                    return 1d;
                default:
                    return 1d;
            }
        }

        /// <summary>
        /// Prefers the ARGB copy over imageId. This matches the handle LoadImage picks when no
        /// explicit handle is passed.
        /// </summary>
        private int GetCurrentImageId()
        {
            int currentId;
            if (argbCopyId == 0)
            {
                currentId = imageId;
            }
            else
            {
                currentId = argbCopyId;
            }

            return currentId;
        }

        /// <summary>
        /// Ignores any ARGB copy. Bitmaps and metafiles return imageId, PDF returns documentHandle
        /// and any other type returns 0, so callers get the source handle rather than the drawn
        /// one.
        /// </summary>
        private int GetActiveImageHandle()
        {
            switch (documentType)
            {
                case DocumentType.DocumentTypeBitmap:
                case DocumentType.DocumentTypeMetaFile:
                    return imageId;
                case DocumentType.DocumentTypePDF:
                    return documentHandle;
                default:
                    return 0;
            }
        }
    }
}
