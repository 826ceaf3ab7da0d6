/*
 * Sets up a Windows Forms user control that is also exposed to COM, with a ProgId, an event source
 * interface and no generated class interface. The fields hold viewer state for zoom, pages and GIF
 * frames, mouse dragging, printing options and event delegates. The internal properties wrap the
 * child controls; the timer and scroll-bar setters move their Tick, Scroll and KeyDown handlers
 * from the old instance to the new one. InitializeComponent creates every child through those
 * properties, so handlers are attached as soon as each control exists, then lays out the scroll
 * bars and builds the context menu.
 */
using App.Rendering;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace TorreZo
{
    [ProgId("GdViewer")]
    [ComClass]
    [ComSourceInterfaces("TorreZo.GdViewer+__GdViewer")]
    [DesignerGenerated]
    [ToolboxBitmap(typeof(GdViewer), "toolbox.bmp")]
    [ClassInterface(ClassInterfaceType.None)]
    public partial class GdViewer : UserControl, GdViewer._GdViewer
    {
        #region Private fields

        /// <summary>
        /// Both timers and the context menu are created with this container passed in, so they are
        /// registered in it rather than in the Controls collection.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Its Tick is routed to RefreshPendingRender by the QualityTimer setter, and
        /// InitializeComponent gives it a 1000 ms interval.
        /// </summary>
        private Timer qualityTimer;

        private PictureBox cornerBox;

        private VScrollBar verticalScrollBar;

        private HScrollBar horizontalScrollBar;

        /// <summary>
        /// Its Tick is routed to HandleSlideshowTick by the GifFireTimer setter;
        /// InitializeComponent sets no interval for it.
        /// </summary>
        private Timer gifFireTimer;

        private ContextMenuStrip contextMenuStrip;

        private ToolStripMenuItem framesMenuItem;

        private ToolStripMenuItem firstFrameMenuItem;

        private ToolStripMenuItem previousFrameMenuItem;

        private ToolStripMenuItem nextFrameMenuItem;

        private ToolStripMenuItem lastFrameMenuItem;

        private ToolStripMenuItem playGifMenuItem;

        private ToolStripMenuItem stopGifMenuItem;

        private ToolStripMenuItem rotationMenuItem;

        private ToolStripMenuItem rotate90MenuItem;

        private ToolStripMenuItem rotate180MenuItem;

        private ToolStripMenuItem rotate270MenuItem;

        private ToolStripMenuItem flipXMenuItem;

        private ToolStripMenuItem rotateFlip90MenuItem;

        private ToolStripMenuItem rotateFlip180MenuItem;

        private ToolStripMenuItem rotateFlip270MenuItem;

        private ToolStripMenuItem scrollMenuItem;

        private ToolStripMenuItem clipboardMenuItem;

        private ToolStripMenuItem zoomMenuItem;

        private ToolStripMenuItem zoomInMenuItem;

        private ToolStripMenuItem zoomOutMenuItem;

        private ToolStripMenuItem zoom100MenuItem;

        private ToolStripMenuItem zoomRectMenuItem;

        private ToolStripMenuItem zoomFitMenuItem;

        private ToolStripMenuItem zoomViewerMenuItem;

        private ToolStripMenuItem zoomWidthMenuItem;

        private ToolStripMenuItem zoomHeightMenuItem;

        private ToolStripMenuItem mouseModeMenuItem;

        private ToolStripMenuItem standardMouseMenuItem;

        private ToolStripMenuItem handCursorMenuItem;

        private ToolStripMenuItem areaSelectionMenuItem;

        private ToolStripMenuItem autoZoomMenuItem;

        private ToolStripMenuItem viewQualityMenuItem;

        private ToolStripMenuItem automaticQualityMenuItem;

        private ToolStripMenuItem qualityLowMenuItem;

        private ToolStripMenuItem qualityBilinearMenuItem;

        private ToolStripMenuItem qualityBicubicMenuItem;

        private ToolStripMenuItem qualityBilinearHqMenuItem;

        private ToolStripMenuItem qualityBicubicHqMenuItem;

        private ToolStripSeparator trailSeparator;

        private const short BorderWidth = 4;

        public const double DEFAULT_ZOOM_MAX = 100.0;

        private bool isInitialized;
        private bool gifAnimating;
        private ViewerZoomMode zoomMode;
        private bool isZoomLocked;
        private double currentZoom;
        private double maxZoom;
        private bool autoScrollEnabled;

        private int pageCount;

        private int currentPage;

        private short frameIndex;

        private short frameCount;

        private int zoomStep;

        private ViewerMouseMode activeMouseMode;

        private int pagePixelWidth;

        private int pagePixelHeight;

        private bool dragging;

        private float dragStartX;

        private float dragStartY;

        private bool showScrollBars;

        private bool allowZoom;

        private bool copyFileOnOpen;

        private bool fitWidth;

        private bool enableMouseWheel;

        private ViewerDocumentAlignment documentAlignment;

        private ViewerDocumentPosition documentPosition;

        private DisplayQuality displayQuality;

        private bool continuousView;

        private bool flipVertical;

        private ViewerMouseWheelMode mouseWheelMode;

        private bool pdfFormFieldsDisplayed;

        private bool alwaysShowScrollBars;

        private float gamma;

        private bool isGif;

        private bool continuousViewEnabled;

        private MouseButton panButton;

        private bool isPrinting;

        private bool isDirty;

        private bool autoFit;

        private bool customCursor;

        /// <summary>
        /// System.Drawing enum whose values pair a rotation in 90-degree steps with an optional
        /// flip on the X axis.
        /// </summary>
        private System.Drawing.RotateFlipType rotation;

        private bool isLoading;

        private bool isBusy;

        private double scaleFactor;

        private int displayedImageId;

        private Bitmap displayBitmap;

        private bool isCached;

        private bool imageChanged;

        private double lastZoom;

        private int gifFrameIndex;

        private DragAnchor dragState;

        private Bitmap backBitmap;

        private Graphics backGraphics;

        private bool httpTransferActive;

        private bool ftpPassiveMode;

        private int selectionIndex;

        private StringEntry[] pageInfos;

        private int connectionFlags;

        private InternetClient imageNetClient;

        private double leftMargin;

        private double rectLeftInches;

        private double rightMargin;

        private double bottomMargin;

        private bool rectActive;

        private bool dragOutsideX;

        private bool dragOutsideY;

        private bool panActive;

        private bool printDuplex;

        private bool printColor;

        private int copies;

        private int[] selectedPages;

        private int documentHandle;

        private bool gifPlaying;

        private bool isAnimatedGif;

        private bool printReverse;

        private int printScale;

        private int printDpi;

        private bool isPrintingDone;

        private double documentTop;

        private double documentLeft;

        private double documentWidth;

        private double documentHeight;

        private double displayedLeft;

        private double displayedTop;

        private double displayedWidth;

        private double displayedHeight;

        private int zoomAreaLeft;

        private int zoomAreaTop;

        private int zoomAreaWidth;

        private int zoomAreaHeight;

        private TorreZoStatus lastStatus;

        private int imageWidth;

        private int imageHeight;

        private int mouseDocumentX;

        private int mouseDocumentY;

        private bool hasAlpha;

        private bool isMultiPage;

        private DocumentType documentType;

        private bool isEncrypted;

        private double documentScale;

        private bool clickPending;

        private int imageId;

        private int pageHeight;

        private int argbCopyId;

        private int lastRenderedPage;

        private string documentPath;

        private string documentPassword;

        private bool isSaved;

        private bool isReadOnly;

        private double documentResolution;

        private PagePrinter printerDocument;

        private int lastPageIndex;

        private int vScrollMax;

        private int hScrollMax;

        private RegionInfo[] frameInfos;

        private int frameDelay;

        private int frameLoopCount;

        private bool isGifLooping;

        private bool keepFrames;

        private bool isFrameBusy;

        /// <summary>
        /// Delegate fields, one per notification kind, each holding the handlers subscribed to that
        /// kind.
        /// </summary>
        private BeforePrintPageEventHandler beforePrintPageHandler;

        private AfterPrintPageEventHandler afterPrintPageHandler;

        private DataReceivedEventHandler dataReceivedHandler;

        private AfterZoomChangeEventHandler afterZoomChangeHandler;

        private BeforeZoomChangeEventHandler beforeZoomChangeHandler;

        private ScrollViewerEventHandler scrollViewerHandler;

        private RotationEventHandler rotationHandler;

        private PageChangedEventHandler pageChangedHandler;

        private BeforeDocumentChangeEventHandler beforeDocumentChangeHandler;

        private AfterDocumentChangeEventHandler afterDocumentChangeHandler;

        private PageDisplayedEventHandler pageDisplayedHandler;

        private ClickMenuEventHandler clickMenuHandler;

        #endregion

        #region  Properties

        /// <summary>
        /// Backed by qualityTimer; the setter keeps RefreshPendingRender attached to exactly the
        /// timer currently stored.
        /// </summary>
        internal virtual Timer QualityTimer {
            get
            {
                return qualityTimer;
            }

            // Synchronized locks on this instance for the duration of the set, so two threads
            // cannot interleave the detach, assign and attach steps.
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // The delegate is built before the checks so the same handler is used both for
                // removal from the old timer and for adding to the new one.
                EventHandler withEventArgs = RefreshPendingRender;
                // Detaching first means assigning the same or another timer never leaves
                // RefreshPendingRender subscribed twice or still firing from a replaced timer.
                if (qualityTimer != null) {
                    qualityTimer.Tick -= withEventArgs;
                }

                qualityTimer = value;
                // Assigning null leaves the field null with no handler attached anywhere.
                if (qualityTimer != null) {
                    qualityTimer.Tick += withEventArgs;
                }
            }
        }

        /// <summary>
        /// Plain wrapper with no event wiring; InitializeComponent places this box at the corner
        /// where the two scroll bars meet.
        /// </summary>
        internal virtual PictureBox CornerPictureBox {
            get
            {
                return cornerBox;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                cornerBox = value;
            }
        }

        /// <summary>
        /// Setter wires Scroll to HandleVerticalScroll and KeyDown to HandleKeyDown, removing both
        /// from any previous bar first.
        /// </summary>
        internal virtual VScrollBar VerticalScrollBar {
            get
            {
                return verticalScrollBar;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                ScrollEventHandler withEventArgs = HandleVerticalScroll;
                // HandleKeyDown is shared with the horizontal bar, so key presses reach the same
                // handler whichever bar has focus.
                KeyEventHandler withEventArgs1 = HandleKeyDown;
                if (verticalScrollBar != null) {
                    verticalScrollBar.Scroll -= withEventArgs;
                    verticalScrollBar.KeyDown -= withEventArgs1;
                }

                verticalScrollBar = value;
                if (verticalScrollBar != null) {
                    verticalScrollBar.Scroll += withEventArgs;
                    verticalScrollBar.KeyDown += withEventArgs1;
                }
            }
        }

        /// <summary>
        /// Mirrors VerticalScrollBar, but routes Scroll to HandleHorizontalScroll while sharing
        /// HandleKeyDown.
        /// </summary>
        internal virtual HScrollBar HorizontalScrollBar {
            get
            {
                return horizontalScrollBar;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                ScrollEventHandler withEventArgs = HandleHorizontalScroll;
                KeyEventHandler withEventArgs1 = HandleKeyDown;
                if (horizontalScrollBar != null) {
                    horizontalScrollBar.Scroll -= withEventArgs;
                    horizontalScrollBar.KeyDown -= withEventArgs1;
                }

                horizontalScrollBar = value;
                if (horizontalScrollBar != null) {
                    horizontalScrollBar.Scroll += withEventArgs;
                    horizontalScrollBar.KeyDown += withEventArgs1;
                }
            }
        }

        /// <summary>
        /// Same detach, assign, attach pattern as QualityTimer, applied to HandleSlideshowTick.
        /// </summary>
        internal virtual Timer GifFireTimer {
            get
            {
                return gifFireTimer;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler withEventArgs = HandleSlideshowTick;
                if (gifFireTimer != null) {
                    gifFireTimer.Tick -= withEventArgs;
                }

                gifFireTimer = value;
                if (gifFireTimer != null) {
                    gifFireTimer.Tick += withEventArgs;
                }
            }
        }

        /// <summary>
        /// Plain wrapper; the menu's items are added in InitializeComponent, not here.
        /// </summary>
        internal virtual ContextMenuStrip ViewerContextMenu {
            get
            {
                return contextMenuStrip;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                contextMenuStrip = value;
            }
        }

        /// <summary>
        /// Parent of the four Goto First, Previous, Next and Last entries.
        /// </summary>
        internal virtual ToolStripMenuItem FramesMenuItem {
            get
            {
                return framesMenuItem;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                framesMenuItem = value;
            }
        }
        #endregion

        #region Initialize

        /// <summary>
        /// Creates all children through their properties, then brackets setup in
        /// BeginInit/SuspendLayout and EndInit/ResumeLayout so layout runs once at the end. Both
        /// bars start disabled with Maximum 0 and LargeChange 1. In the 59 by 49 control the
        /// vertical bar spans x 44 to 60 and the horizontal bar y 35 to 51; the 17 by 17 box at
        /// (44, 34) fills the gap where they cross. The menu has nine top-level items, with
        /// submenus of four, seven, eight, four and seven entries, the last including a separator.
        /// </summary>
        [DebuggerStepThrough]
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            MenuSeparator = new ToolStripSeparator();
            QualityTimer = new Timer(components);
            GifFireTimer = new Timer(components);
            CornerPictureBox = new PictureBox();
            VerticalScrollBar = new VScrollBar();
            HorizontalScrollBar = new HScrollBar();
            ViewerContextMenu = new ContextMenuStrip(components);
            FramesMenuItem = new ToolStripMenuItem();
            MenuItem01 = new ToolStripMenuItem();
            MenuItem02 = new ToolStripMenuItem();
            MenuItem03 = new ToolStripMenuItem();
            MenuItem04 = new ToolStripMenuItem();
            MenuItem05 = new ToolStripMenuItem();
            MenuItem06 = new ToolStripMenuItem();
            MenuItem07 = new ToolStripMenuItem();
            MenuItem08 = new ToolStripMenuItem();
            MenuItem09 = new ToolStripMenuItem();
            MenuItem10 = new ToolStripMenuItem();
            MenuItem11 = new ToolStripMenuItem();
            MenuItem12 = new ToolStripMenuItem();
            MenuItem13 = new ToolStripMenuItem();
            MenuItem14 = new ToolStripMenuItem();
            MenuItem15 = new ToolStripMenuItem();
            MenuItem16 = new ToolStripMenuItem();
            MenuItem17 = new ToolStripMenuItem();
            MenuItem18 = new ToolStripMenuItem();
            MenuItem19 = new ToolStripMenuItem();
            MenuItem20 = new ToolStripMenuItem();
            MenuItem21 = new ToolStripMenuItem();
            MenuItem22 = new ToolStripMenuItem();
            MenuItem23 = new ToolStripMenuItem();
            MenuItem24 = new ToolStripMenuItem();
            MenuItem25 = new ToolStripMenuItem();
            MenuItem26 = new ToolStripMenuItem();
            MenuItem27 = new ToolStripMenuItem();
            MenuItem28 = new ToolStripMenuItem();
            MenuItem29 = new ToolStripMenuItem();
            MenuItem30 = new ToolStripMenuItem();
            MenuItem31 = new ToolStripMenuItem();
            MenuItem32 = new ToolStripMenuItem();
            MenuItem33 = new ToolStripMenuItem();
            MenuItem34 = new ToolStripMenuItem();
            MenuItem35 = new ToolStripMenuItem();
            MenuItem36 = new ToolStripMenuItem();
            MenuItem37 = new ToolStripMenuItem();
            ((ISupportInitialize)CornerPictureBox).BeginInit();
            ViewerContextMenu.SuspendLayout();
            SuspendLayout();
            //
            //mntrail
            //
            MenuSeparator.Name = "mntrail";
            MenuSeparator.Size = new Size(160, 6);
            //
            //TmQual
            //
            QualityTimer.Interval = 1000;
            //
            //shCorner
            //
            CornerPictureBox.BackColor = System.Drawing.Color.White;
            CornerPictureBox.Cursor = System.Windows.Forms.Cursors.Default;
            CornerPictureBox.ForeColor = System.Drawing.SystemColors.ControlText;
            CornerPictureBox.Location = new Point(44, 34);
            CornerPictureBox.Name = "shCorner";
            CornerPictureBox.RightToLeft = RightToLeft.No;
            CornerPictureBox.Size = new Size(17, 17);
            CornerPictureBox.TabIndex = 3;
            CornerPictureBox.TabStop = false;
            //
            //oVScroll
            //
            VerticalScrollBar.Cursor = System.Windows.Forms.Cursors.Arrow;
            VerticalScrollBar.Enabled = false;
            VerticalScrollBar.LargeChange = 1;
            VerticalScrollBar.Location = new Point(44, 0);
            VerticalScrollBar.Maximum = 0;
            VerticalScrollBar.Name = "oVScroll";
            VerticalScrollBar.Size = new Size(16, 32);
            VerticalScrollBar.TabIndex = 1;
            //
            //oHScroll
            //
            HorizontalScrollBar.Cursor = System.Windows.Forms.Cursors.Arrow;
            HorizontalScrollBar.Enabled = false;
            HorizontalScrollBar.LargeChange = 1;
            HorizontalScrollBar.Location = new Point(0, 35);
            HorizontalScrollBar.Maximum = 0;
            HorizontalScrollBar.Name = "oHScroll";
            HorizontalScrollBar.RightToLeft = RightToLeft.No;
            HorizontalScrollBar.Size = new Size(44, 16);
            HorizontalScrollBar.TabIndex = 0;
            //
            //GdViewerContextMenu
            //
            ViewerContextMenu.Items.AddRange(new ToolStripItem[] { FramesMenuItem, MenuItem05, MenuItem06, MenuItem07, MenuItem15, MenuItem16, MenuItem17, MenuItem26, MenuItem31 });
            ViewerContextMenu.Name = "GdViewerContextMenu";
            ViewerContextMenu.Size = new Size(167, 202);
            //
            //mnframes
            //
            FramesMenuItem.DropDownItems.AddRange(new ToolStripItem[] { MenuItem01, MenuItem02, MenuItem03, MenuItem04 });
            FramesMenuItem.Name = "mnframes";
            FramesMenuItem.Size = new Size(166, 22);
            FramesMenuItem.Text = "Pages / Frames";
            //
            //mnfirstframe
            //
            MenuItem01.Name = "mnfirstframe";
            MenuItem01.Size = new Size(141, 22);
            MenuItem01.Text = "Goto First";
            //
            //mnpreviousframe
            //
            MenuItem02.Name = "mnpreviousframe";
            MenuItem02.Size = new Size(141, 22);
            MenuItem02.Text = "Goto Previous";
            //
            //mnnextframe
            //
            MenuItem03.Name = "mnnextframe";
            MenuItem03.Size = new Size(141, 22);
            MenuItem03.Text = "Goto Next";
            //
            //mnlastframe
            //
            MenuItem04.Name = "mnlastframe";
            MenuItem04.Size = new Size(141, 22);
            MenuItem04.Text = "Goto Last";
            //
            //mnplaygif
            //
            MenuItem05.Name = "mnplaygif";
            MenuItem05.Size = new Size(166, 22);
            MenuItem05.Text = "Play Gif";
            //
            //mnstopgif
            //
            MenuItem06.Name = "mnstopgif";
            MenuItem06.Size = new Size(166, 22);
            MenuItem06.Text = "Stop GIF Animation";
            //
            //mnRotation
            //
            MenuItem07.DropDownItems.AddRange(new ToolStripItem[] { MenuItem08, MenuItem09, MenuItem10, MenuItem11, MenuItem12, MenuItem13, MenuItem14 });
            MenuItem07.Name = "mnRotation";
            MenuItem07.Size = new Size(166, 22);
            MenuItem07.Text = "Rotations - Flips";
            //
            //mn90
            //
            MenuItem08.Name = "mn90";
            MenuItem08.Size = new Size(152, 22);
            MenuItem08.Text = "Rotate 90°";
            //
            //mn180
            //
            MenuItem09.Name = "mn180";
            MenuItem09.Size = new Size(152, 22);
            MenuItem09.Text = "Rotate 180°";
            //
            //mn270
            //
            MenuItem10.Name = "mn270";
            MenuItem10.Size = new Size(152, 22);
            MenuItem10.Text = "Rotate 270°";
            //
            //mnflipx
            //
            MenuItem11.Name = "mnflipx";
            MenuItem11.Size = new Size(152, 22);
            MenuItem11.Text = "Flip X";
            //
            //mn90flipx
            //
            MenuItem12.Name = "mn90flipx";
            MenuItem12.Size = new Size(152, 22);
            MenuItem12.Text = "RotateFlip 90°";
            //
            //mn180Flipx
            //
            MenuItem13.Name = "mn180Flipx";
            MenuItem13.Size = new Size(152, 22);
            MenuItem13.Text = "RotateFlip 180°";
            //
            //mn270FlipX
            //
            MenuItem14.Name = "mn270FlipX";
            MenuItem14.Size = new Size(152, 22);
            MenuItem14.Text = "RotateFlip 270° ";
            //
            //mnscroll
            //
            MenuItem15.Name = "mnscroll";
            MenuItem15.Size = new Size(166, 22);
            MenuItem15.Text = "ScrollBars";
            //
            //mnclipboard
            //
            MenuItem16.Name = "mnclipboard";
            MenuItem16.Size = new Size(166, 22);
            MenuItem16.Text = "Copy to Clipboard";
            //
            //mnzoom
            //
            MenuItem17.DropDownItems.AddRange(new ToolStripItem[] { MenuItem18, MenuItem19, MenuItem20, MenuItem21, MenuItem22, MenuItem23, MenuItem24, MenuItem25 });
            MenuItem17.Name = "mnzoom";
            MenuItem17.Size = new Size(166, 22);
            MenuItem17.Text = "Zoom";
            //
            //mnZoomin
            //
            MenuItem18.Name = "mnZoomin";
            MenuItem18.Size = new Size(286, 22);
            MenuItem18.Text = "Zoom in";
            //
            //mnzoomout
            //
            MenuItem19.Name = "mnzoomout";
            MenuItem19.Size = new Size(286, 22);
            MenuItem19.Text = "Zoom out";
            //
            //mnzoom100
            //
            MenuItem20.Name = "mnzoom100";
            MenuItem20.Size = new Size(286, 22);
            MenuItem20.Text = "Zoom 100%";
            //
            //mnzoomrect
            //
            MenuItem21.Name = "mnzoomrect";
            MenuItem21.Size = new Size(286, 22);
            MenuItem21.Text = "Zoom to selected area";
            //
            //mnzoomfit
            //
            MenuItem22.Name = "mnzoomfit";
            MenuItem22.Size = new Size(286, 22);
            MenuItem22.Text = "Fit image to viewer (keep aspect ratio)";
            //
            //mnzoomviewer
            //
            MenuItem23.Name = "mnzoomviewer";
            MenuItem23.Size = new Size(286, 22);
            MenuItem23.Text = "Fit image to viewer (don't keep aspect ratio)";
            //
            //mnZoomwidth
            //
            MenuItem24.Name = "mnZoomwidth";
            MenuItem24.Size = new Size(286, 22);
            MenuItem24.Text = "Fit image to viewer width";
            //
            //mnZoomheight
            //
            MenuItem25.Name = "mnZoomheight";
            MenuItem25.Size = new Size(286, 22);
            MenuItem25.Text = "Fit image to viewer height";
            //
            //mnmousemode
            //
            MenuItem26.DropDownItems.AddRange(new ToolStripItem[] { MenuItem27, MenuItem28, MenuItem29, MenuItem30 });
            MenuItem26.Name = "mnmousemode";
            MenuItem26.Size = new Size(166, 22);
            MenuItem26.Text = "Mouse Mode";
            //
            //mnstandard
            //
            MenuItem27.Name = "mnstandard";
            MenuItem27.Size = new Size(166, 22);
            MenuItem27.Text = "Nothing";
            //
            //mnhandcursor
            //
            MenuItem28.Name = "mnhandcursor";
            MenuItem28.Size = new Size(166, 22);
            MenuItem28.Text = "Hand Pan Tool";
            //
            //mnareaselection
            //
            MenuItem29.Name = "mnareaselection";
            MenuItem29.Size = new Size(166, 22);
            MenuItem29.Text = "Area Selection Tool";
            //
            //mnautozoom
            //
            MenuItem30.Name = "mnautozoom";
            MenuItem30.Size = new Size(166, 22);
            MenuItem30.Text = "Auto Zoom Tool";
            //
            //mnviewquality
            //
            MenuItem31.DropDownItems.AddRange(new ToolStripItem[] { MenuItem32, MenuSeparator, MenuItem33, MenuItem34, MenuItem35, MenuItem36, MenuItem37 });
            MenuItem31.Name = "mnviewquality";
            MenuItem31.Size = new Size(166, 22);
            MenuItem31.Text = "Viewer Quality";
            //
            //mnautomatic
            //
            MenuItem32.Name = "mnautomatic";
            MenuItem32.Size = new Size(163, 22);
            MenuItem32.Text = "Automatic";
            //
            //mnqualitylow
            //
            MenuItem33.Name = "mnqualitylow";
            MenuItem33.Size = new Size(163, 22);
            MenuItem33.Text = "Quality Low";
            //
            //mnqualitybilinear
            //
            MenuItem34.Name = "mnqualitybilinear";
            MenuItem34.Size = new Size(163, 22);
            MenuItem34.Text = "Quality Bilinear";
            //
            //mnqualitybicubic
            //
            MenuItem35.Name = "mnqualitybicubic";
            MenuItem35.Size = new Size(163, 22);
            MenuItem35.Text = "Quality Bicubic";
            //
            //mnqualitybilinearhq
            //
            MenuItem36.Name = "mnqualitybilinearhq";
            MenuItem36.Size = new Size(163, 22);
            MenuItem36.Text = "Quality Bilinear HQ";
            //
            //mnqualitybicubichq
            //
            MenuItem37.Name = "mnqualitybicubichq";
            MenuItem37.Size = new Size(163, 22);
            MenuItem37.Text = "Quality Bicubic HQ";
            //
            //GdViewer
            //
            AllowDrop = true;
            BackColor = System.Drawing.Color.Black;
            Controls.Add(VerticalScrollBar);
            Controls.Add(CornerPictureBox);
            Controls.Add(HorizontalScrollBar);
            DoubleBuffered = true;
            ForeColor = System.Drawing.Color.Black;
            Name = "GdViewer";
            Size = new Size(59, 49);
            ((ISupportInitialize)CornerPictureBox).EndInit();
            ViewerContextMenu.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion
    }
}
