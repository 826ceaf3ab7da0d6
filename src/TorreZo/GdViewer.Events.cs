/*
 * Declares the nested types of the GdViewer user control, a partial class: private value types for
 * region records and strings, delegate signatures for its events, and two COM-visible interfaces.
 * The first, _GdViewer, lists every property and method the control exposes to COM clients, each
 * tied to a fixed DispId. The second, __GdViewer, lists the event callbacks under their own
 * DispIds. A separate module in App.Rendering holds a Pi constant. The file holds only
 * declarations, so no state or call order is set here.
 */
using System.Diagnostics;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using App.Rendering;

namespace TorreZo
{
	public partial class GdViewer : UserControl, GdViewer._GdViewer
	{
		#region "Declares"

		/// <summary>
		/// One record per region. As a struct it has value semantics: reading it from an array or
		/// list yields a copy, so a changed field must be written back to the collection or the
		/// change is lost.
		/// </summary>
		private struct RegionInfo
		{
			/// <summary>
			/// A System.Drawing.Color, so the alpha channel is kept along with red, green and blue.
			/// </summary>
			public Color RegionColor;
			public int Page;
			/// <summary>
			/// Left, Top, Width and Height are floats, while AddRegion and GetRegionInformations in
			/// _GdViewer pass Int32 bounds.
			/// </summary>
			public float Left;
			public float Top;
			public float Width;
			public float Height;
			public string Name;
			/// <summary>
			/// The interface addresses regions by this ID (RemoveRegionByID,
			/// GetRegionInformations), by a separate RegionNo index (GetRegionID), and by Name
			/// (RemoveRegionByName).
			/// </summary>
			public int RegionId;
			public ForegroundMixMode MixMode;
		}

		/// <summary>
		/// Wraps one string in a struct. In a default instance, such as a fresh array element,
		/// Value is null, not an empty string, so readers must allow for null.
		/// </summary>
		private struct StringEntry
		{
			public string Value;
		}

		#region "Events"

		/// <summary>
		/// Delegates with no parameters only signal that something happened. The others carry the
		/// event's data, and their parameters match the methods of the same name in __GdViewer.
		/// </summary>
		public delegate void BeforeDocumentChangeEventHandler();
		public delegate void BeforePrintPageEventHandler(System.Int32 Page, System.Int32 PageLeft);
		public delegate void BeforeZoomChangeEventHandler();
		public delegate void ClickMenuEventHandler(System.Int32 MenuItem);
		/// <summary>
		/// SizeLeft and TotalLength are Int32, so a transfer reported through this event cannot
		/// exceed Int32.MaxValue, 2,147,483,647.
		/// </summary>
		public delegate void DataReceivedEventHandler(System.Single PercentProgress, System.Int32 SizeLeft, System.Int32 TotalLength);
		public delegate void PageChangedEventHandler();
		public delegate void PageDisplayedEventHandler();
		/// <summary>
		/// Carries the RotateFlipType that was applied, the same enum that Rotate in _GdViewer
		/// accepts.
		/// </summary>
		public delegate void RotationEventHandler(System.Drawing.RotateFlipType Rotation);
		public delegate void ScrollViewerEventHandler();

		#endregion

		#region "Interfaces"

		/// <summary>
		/// No InterfaceType attribute is given, so COM interop exposes this as a dual interface:
		/// both vtable and IDispatch callers can use it. Every member has a DispId, numbered 1 to
		/// 196 without gaps. COM clients that bind late call by these numbers, so changing or
		/// reusing a number breaks them even if the member names stay the same.
		/// </summary>
		[ComVisible(true)]
		public interface _GdViewer
		{
			/// <summary>
			/// Typed as Bitmap, which is narrower than the Image type of the inherited
			/// Control.BackgroundImage. The inherited property alone therefore cannot satisfy this
			/// member. EditorBrowsableState.Never hides it from IntelliSense, but it remains
			/// callable.
			/// </summary>
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never), DispId(1)]
			System.Drawing.Bitmap BackgroundImage
			{
				// Each accessor repeats its property's DispId, so the get and set share one
				// dispatch number and differ only in the invoke kind.
				[DispId(1)]
				get;
				[DispId(1)]
				set;
			}

			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never), DispId(2)]
			System.Windows.Forms.ImageLayout BackgroundImageLayout
			{
				[DispId(2)]
				get;
				[DispId(2)]
				set;
			}

			/// <summary>
			/// The members from HScrollVisible through HorizontalResolution that have only a get
			/// are read-only through COM. A client cannot assign them even if the class adds a
			/// setter.
			/// </summary>
			[DispId(3)]
			System.Boolean HScrollVisible
			{
				[DispId(3)]
				get;
			}

			[DispId(4)]
			System.Boolean VScrollVisible
			{
				[DispId(4)]
				get;
			}

			[DispId(5)]
			System.Drawing.Graphics Graphics
			{
				[DispId(5)]
				get;
			}

			/// <summary>
			/// This has the same name and type as Control.Cursor, so the public property the
			/// control inherits can serve as its implementation.
			/// </summary>
			[DispId(6)]
			System.Windows.Forms.Cursor Cursor
			{
				[DispId(6)]
				get;
				[DispId(6)]
				set;
			}

			[DispId(7)]
			System.Boolean ScrollBars
			{
				[DispId(7)]
				get;
				[DispId(7)]
				set;
			}

			[DispId(8)]
			System.Boolean OptimizeDrawingSpeed
			{
				[DispId(8)]
				get;
				[DispId(8)]
				set;
			}

			[DispId(9)]
			System.Boolean ForceScrollBars
			{
				[DispId(9)]
				get;
				[DispId(9)]
				set;
			}

			[DispId(10)]
			System.Boolean EnableMenu
			{
				[DispId(10)]
				get;
				[DispId(10)]
				set;
			}

			/// <summary>
			/// Zoom and ZoomMax are double, while ZoomStep below is Int32.
			/// </summary>
			[DispId(11)]
			double Zoom
			{
				[DispId(11)]
				get;
				[DispId(11)]
				set;
			}

			[DispId(12)]
			double ZoomMax
			{
				[DispId(12)]
				get;
			}

			[DispId(13)]
			System.Int32 PageWidth
			{
				[DispId(13)]
				get;
			}

			[DispId(14)]
			System.Int32 PageHeight
			{
				[DispId(14)]
				get;
			}

			[DispId(15)]
			ViewerMouseMode MouseMode
			{
				[DispId(15)]
				get;
				[DispId(15)]
				set;
			}

			[DispId(16)]
			System.Drawing.Color RectBorderColor
			{
				[DispId(16)]
				get;
				[DispId(16)]
				set;
			}

			[DispId(17)]
			System.Int32 ZoomStep
			{
				[DispId(17)]
				get;
				[DispId(17)]
				set;
			}

			[DispId(18)]
			System.Int32 RectBorderSize
			{
				[DispId(18)]
				get;
				[DispId(18)]
				set;
			}

			/// <summary>
			/// ScrollSmallChange and ScrollLargeChange are short, so they are limited to -32768 to
			/// 32767.
			/// </summary>
			[DispId(19)]
			short ScrollSmallChange
			{
				[DispId(19)]
				get;
				[DispId(19)]
				set;
			}

			[DispId(20)]
			short ScrollLargeChange
			{
				[DispId(20)]
				get;
				[DispId(20)]
				set;
			}

			[DispId(21)]
			float VerticalResolution
			{
				[DispId(21)]
				get;
			}

			[DispId(22)]
			float HorizontalResolution
			{
				[DispId(22)]
				get;
			}

			[DispId(23)]
			System.Int32 PageCount
			{
				[DispId(23)]
				get;
			}

			[DispId(24)]
			System.Int32 CurrentPage
			{
				[DispId(24)]
				get;
			}

			[DispId(25)]
			System.Boolean SilentMode
			{
				[DispId(25)]
				get;
				[DispId(25)]
				set;
			}

			[DispId(26)]
			System.Boolean ForceTemporaryModeForPDF
			{
				[DispId(26)]
				get;
				[DispId(26)]
				set;
			}

			[DispId(27)]
			System.Boolean ForceTemporaryModeForImage
			{
				[DispId(27)]
				get;
				[DispId(27)]
				set;
			}

			[DispId(28)]
			System.Boolean IgnoreDocumentResolution
			{
				[DispId(28)]
				get;
				[DispId(28)]
				set;
			}

			[DispId(29)]
			System.Boolean LockViewer
			{
				[DispId(29)]
				get;
				[DispId(29)]
				set;
			}

			[DispId(30)]
			ViewerZoomMode ZoomMode
			{
				[DispId(30)]
				get;
				[DispId(30)]
				set;
			}

			[DispId(31)]
			System.Boolean EnableMouseWheel
			{
				[DispId(31)]
				get;
				[DispId(31)]
				set;
			}

			[DispId(32)]
			ViewerDocumentAlignment DocumentAlignment
			{
				[DispId(32)]
				get;
				[DispId(32)]
				set;
			}

			[DispId(33)]
			ViewerDocumentPosition DocumentPosition
			{
				[DispId(33)]
				get;
				[DispId(33)]
				set;
			}

			[DispId(34)]
			System.Boolean AnimateGIF
			{
				[DispId(34)]
				get;
				[DispId(34)]
				set;
			}

			[DispId(35)]
			DisplayQuality DisplayQuality
			{
				[DispId(35)]
				get;
				[DispId(35)]
				set;
			}

			[DispId(36)]
			System.Boolean DisplayQualityAuto
			{
				[DispId(36)]
				get;
				[DispId(36)]
				set;
			}

			[DispId(37)]
			System.Boolean PdfDisplayFormField
			{
				[DispId(37)]
				get;
				[DispId(37)]
				set;
			}

			[DispId(38)]
			System.Boolean KeepDocumentPosition
			{
				[DispId(38)]
				get;
				[DispId(38)]
				set;
			}

			[DispId(39)]
			ViewerMouseWheelMode MouseWheelMode
			{
				[DispId(39)]
				get;
				[DispId(39)]
				set;
			}

			[DispId(40)]
			System.Single Gamma
			{
				[DispId(40)]
				get;
				[DispId(40)]
				set;
			}

			[DispId(41)]
			System.Boolean RectIsEditable
			{
				[DispId(41)]
				get;
				[DispId(41)]
				set;
			}

			[DispId(42)]
			System.Boolean ContinuousViewMode
			{
				[DispId(42)]
				get;
				[DispId(42)]
				set;
			}

			[DispId(43)]
			MouseButton MouseButtonForMouseMode
			{
				[DispId(43)]
				get;
				[DispId(43)]
				set;
			}

			/// <summary>
			/// These three overloads share one name but get separate DispIds (44, 45, 46), because
			/// IDispatch picks a member by number, not by its parameter list. The byte parameters
			/// keep each channel between 0 and 255 by type alone.
			/// </summary>
			[DispId(44)]
			System.Drawing.Color ARGB(byte Alpha, byte Red, byte Green, byte Blue);
			[DispId(45)]
			System.Drawing.Color ARGB(byte Red, byte Green, byte Blue);
			[DispId(46)]
			System.Drawing.Color ARGB(System.Int32 iargb);
			/// <summary>
			/// Takes integer bounds and returns an Int32, which the signatures of RemoveRegionByID
			/// and GetRegionInformations accept as a RegionID.
			/// </summary>
			[DispId(47)]
			System.Int32 AddRegion(string Name, System.Int32 Left, System.Int32 Top, System.Int32 Width, System.Int32 Height, ForegroundMixMode MixMode, System.Drawing.Color RegionColor);
			[DispId(48)]
			System.Boolean RemoveRegionByID(System.Int32 RegionID);
			[DispId(49)]
			System.Int32 GetRegionID(System.Int32 RegionNo);
			/// <summary>
			/// Every output comes back through a ref parameter and the Boolean reports the result,
			/// so COM callers must pass variables, not literals.
			/// </summary>
			[DispId(50)]
			System.Boolean GetRegionInformations(System.Int32 RegionID, ref string Name, ref System.Int32 Page, ref System.Int32 Left, ref System.Int32 Top, ref System.Int32 Width, ref System.Int32 Height, ref ForegroundMixMode MixMode, ref System.Drawing.Color RegionColor);
			[DispId(51)]
			System.Boolean RemoveRegionByName(string Name);
			[DispId(52)]
			System.Boolean RemoveAllRegions();
			[DispId(53)]
			System.Int32 RegionCount();
			[DispId(54)]
			TorreZoStatus DisplayNextPage();
			[DispId(55)]
			TorreZoStatus DisplayPreviousPage();
			[DispId(56)]
			TorreZoStatus DisplayFirstPage();
			[DispId(57)]
			TorreZoStatus DisplayLastPage();
			[DispId(58)]
			TorreZoStatus DisplayPage(System.Int32 Page);
			/// <summary>
			/// CloseDocument, DisplayFromFile, DisplayFromFileICM, PdfSearchText, PdfGetPageText
			/// and PdfGetPageTextArea are overloaded the same way, with one DispId per overload.
			/// </summary>
			[DispId(59)]
			void CloseDocument();
			[DispId(60)]
			void CloseDocument(System.Boolean NoCLear);
			[DispId(61)]
			TorreZoStatus ReleaseTorreZoImage(System.Int32 ImageID);
			[DispId(62)]
			System.Boolean IsRect();
			[DispId(63)]
			void GetDisplayedArea(ref System.Int32 Left, ref System.Int32 Top, ref System.Int32 Width, ref System.Int32 Height);
			[DispId(64)]
			void GetDisplayedAreaInches(ref System.Single Left, ref System.Single Top, ref System.Single Width, ref System.Single Height);
			[DispId(65)]
			void GetRectCoordinatesOnDocument(ref System.Int32 Left, ref System.Int32 Top, ref System.Int32 Width, ref System.Int32 Height);
			[DispId(66)]
			void GetRectCoordinatesOnDocumentInches(ref System.Single Left, ref System.Single Top, ref System.Single Width, ref System.Single Height);
			[DispId(67)]
			void GetRectCoordinatesOnViewer(ref System.Int32 Left, ref System.Int32 Top, ref System.Int32 Width, ref System.Int32 Height);
			[DispId(68)]
			System.Int32 GetRectLeftOnDocument();
			[DispId(69)]
			System.Int32 GetRectLeftOnViewer();
			[DispId(70)]
			System.Int32 GetRectTopOnDocument();
			[DispId(71)]
			System.Int32 GetRectTopOnViewer();
			[DispId(72)]
			System.Int32 GetRectHeightOnDocument();
			[DispId(73)]
			System.Int32 GetRectHeighOnViewer();
			[DispId(74)]
			System.Int32 GetRectWidthOnDocument();
			[DispId(75)]
			System.Int32 GetRectWidthOnViewer();
			[DispId(76)]
			void SetRectCoordinatesOnDocument(System.Int32 Left, System.Int32 Top, System.Int32 Width, System.Int32 Height);
			[DispId(77)]
			void SetRectCoordinatesOnDocumentInches(float Left, float Top, float Width, float Height);
			[DispId(78)]
			void SetRectCoordinatesOnViewer(System.Int32 Left, System.Int32 Top, System.Int32 Width, System.Int32 Height);
			[DispId(79)]
			void GifPlay();
			[DispId(80)]
			void GifStop();
			/// <summary>
			/// Most Display methods return TorreZoStatus. DisplayFromString and
			/// DisplayFromStringICM are the exceptions and return Int32.
			/// </summary>
			[DispId(81)]
			TorreZoStatus DisplayFromStream(System.IO.Stream Stream);
			[DispId(82)]
			TorreZoStatus DisplayFromStreamICM(System.IO.Stream Stream);
			[DispId(83)]
			void DisplayFromHTTPStop();
			[DispId(84)]
			TorreZoStatus DisplayFromFTP(string Host, string Path, string Login, string Password, System.Int32 FTPPort);
			[DispId(85)]
			void SetHttpTransfertBufferSize(System.Int32 Buffersize);
			[DispId(86)]
			void SetFtpPassiveMode(System.Boolean PassiveMode);
			[DispId(87)]
			TorreZoStatus DisplayFromHTTP(string Host, string Path, System.Int32 HTTPPort);
			/// <summary>
			/// The array is passed by ref, so the callee can replace the caller's array reference,
			/// not just read its contents.
			/// </summary>
			[DispId(88)]
			TorreZoStatus DisplayFromByteArray(ref byte[] arBytes);
			[DispId(89)]
			TorreZoStatus DisplayFromByteArrayICM(ref byte[] arBytes);
			[DispId(90)]
			System.Int32 DisplayFromString(string Data);
			[DispId(91)]
			System.Int32 DisplayFromStringICM(string Data);
			[DispId(92)]
			TorreZoStatus DisplayFromFile(string FilePath);
			[DispId(93)]
			TorreZoStatus DisplayFromFile(string FilePath, string PassWord);
			[DispId(94)]
			TorreZoStatus DisplayFromFileICM(string FilePath);
			[DispId(95)]
			TorreZoStatus DisplayFromFileICM(string FilePath, string PassWord);
			[DispId(96)]
			TorreZoStatus DisplayFromTorreZoImage(System.Int32 ImageID);
			[DispId(97)]
			TorreZoStatus DisplayFromHBitmap(System.IntPtr Hbitmap);
			[DispId(98)]
			TorreZoStatus DisplayFromHICON(System.IntPtr HICON);
			[DispId(99)]
			TorreZoStatus DisplayFromClipboard();
			[DispId(100)]
			TorreZoStatus DisplayFromDIB(System.IntPtr Dib);
			[DispId(101)]
			TorreZoStatus ZoomIN();
			[DispId(102)]
			TorreZoStatus ZoomOUT();
			[DispId(103)]
			void ClearRect();
			[DispId(104)]
			TorreZoStatus SetZoom100();
			[DispId(105)]
			TorreZoStatus SetZoomFitViewer();
			[DispId(106)]
			TorreZoStatus SetZoomWidthViewer();
			[DispId(107)]
			TorreZoStatus SetZoomHeightViewer();
			[DispId(108)]
			TorreZoStatus SetZoomViewer();
			[DispId(109)]
			bool SetLicenseNumber(string Key);
			[DispId(110)]
			bool SetLicenseNumberUpgrade(string OldKey, string UpgradeKey);
			[DispId(111)]
			TorreZoStatus Redraw();
			[DispId(112)]
			TorreZoStatus Rotate(System.Drawing.RotateFlipType Rotation);
			[DispId(113)]
			DocumentType GetDocumentType();
			[DispId(114)]
			System.Int32 GetHScrollBarMaxPosition();
			[DispId(115)]
			System.Int32 GetVScrollBarMaxPosition();
			[DispId(116)]
			System.Int32 GetHScrollBarPosition();
			[DispId(117)]
			System.Int32 GetVScrollBarPosition();
			[DispId(118)]
			void SetHScrollBarPosition(System.Int32 NewPos);
			[DispId(119)]
			void SetVScrollBarPosition(System.Int32 NewPos);
			[DispId(120)]
			void SetHVScrollBarPosition(System.Int32 NewPosH, System.Int32 NewPosV);
			[DispId(121)]
			TorreZoStatus ZoomRect();
			[DispId(122)]
			TorreZoStatus ZoomArea(System.Int32 Left, System.Int32 Top, System.Int32 Width, System.Int32 Height);
			[DispId(123)]
			void CenterOnRect();
			[DispId(124)]
			System.Int32 GetMouseLeftInDocument();
			[DispId(125)]
			System.Int32 GetMouseTopInDocument();
			/// <summary>
			/// PdfRenderPageToTorreZoImage and GetPageThumbnail return plain Int32 values.
			/// DisplayFromTorreZoImage and ReleaseTorreZoImage take an Int32 ImageID.
			/// </summary>
			[DispId(126)]
			System.Int32 PdfRenderPageToTorreZoImage(System.Int32 DPI, System.Int32 Page);
			[DispId(127)]
			System.Int32 GetPageThumbnail(System.Int32 Width, System.Int32 Height, System.Int32 Page, System.Drawing.Color BackColor);
			[DispId(128)]
			System.Boolean PdfSearchText(string Text, System.Int32 Occurrence, System.Boolean CaseSensitive);
			/// <summary>
			/// This overload takes an explicit page and returns the match bounds as Singles through
			/// ref parameters. The overload above takes neither.
			/// </summary>
			[DispId(129)]
			System.Boolean PdfSearchText(System.Int32 Page, string Text, System.Int32 Occurrence, System.Boolean CaseSensitive, ref System.Single Left, ref System.Single Top, ref System.Single Width, ref System.Single Height);
			[DispId(130)]
			string PdfGetPageText();
			[DispId(131)]
			string PdfGetPageText(System.Int32 Page);
			/// <summary>
			/// Passes the area by ref, so the same four floats both supply the rectangle and can
			/// receive values back from the callee.
			/// </summary>
			[DispId(132)]
			string PdfGetPageTextArea(ref float Left, ref float Top, ref float Width, ref float Height);
			[DispId(133)]
			string PdfGetPageTextArea(System.Int32 Page, ref float Left, ref float Top, ref float Width, ref float Height);
			[DispId(134)]
			string PdfGetVersion();
			[DispId(135)]
			string PdfGetMetadata();
			[DispId(136)]
			string PdfGetAuthor();
			[DispId(137)]
			string PdfGetTitle();
			[DispId(138)]
			string PdfGetSubject();
			[DispId(139)]
			string PdfGetKeywords();
			[DispId(140)]
			string PdfGetCreator();
			[DispId(141)]
			string PdfGetProducer();
			[DispId(142)]
			string PdfGetCreationDate();
			[DispId(143)]
			string PdfGetModificationDate();
			[DispId(144)]
			System.Int32 GetDocumentTop();
			[DispId(145)]
			System.Int32 GetDocumentLeft();
			[DispId(146)]
			double GetVersion();
			[DispId(147)]
			void Clear();
			/// <summary>
			/// The inputs are passed by value and the converted point comes back through the two
			/// ref parameters. CoordDocumentToViewer has the same shape in the opposite direction.
			/// </summary>
			[DispId(148)]
			void CoordViewerToDocument(System.Int32 ViewerLeft, System.Int32 ViewerTop, ref System.Int32 ImageLeft, ref System.Int32 ImageTop);
			[DispId(149)]
			void CoordDocumentToViewer(System.Int32 ImageLeft, System.Int32 ImageTop, ref System.Int32 ViewerLeft, ref System.Int32 ViewerTop);
			[DispId(150)]
			void SetItemMenuCaption(System.Int32 MenuItemIdx, string NewMenuCaption);
			[DispId(151)]
			void SetItemMenuEnabled(System.Int32 MenuItemIdx, System.Boolean Enable);
			[DispId(152)]
			TorreZoStatus CopyToClipboard();
			/// <summary>
			/// The source region is given as Int32 left, top, width and height, the same shape as
			/// ZoomArea and SetRectCoordinatesOnDocument.
			/// </summary>
			[DispId(153)]
			TorreZoStatus CopyRegionToClipboard(System.Int32 SrcLeft, System.Int32 SrcTop, System.Int32 Width, System.Int32 Height);
			[DispId(154)]
			TorreZoStatus GetStat();
			[DispId(155)]
			System.Int32 TagCount();
			[DispId(156)]
			System.Int32 IPTCCount();
			[DispId(157)]
			Tags TagGetID(System.Int32 TagNo);
			[DispId(158)]
			System.Int32 IPTCGetID(System.Int32 TagNo);
			[DispId(159)]
			string TagGetName(System.Int32 TagNo);
			[DispId(160)]
			string TagGetValueString(System.Int32 TagNo);
			[DispId(161)]
			string IPTCGetValueString(System.Int32 TagNo);
			[DispId(162)]
			PrinterColorMode PrintGetColorMode();
			[DispId(163)]
			void PrintSetColorMode(PrinterColorMode ColorMode);
			[DispId(164)]
			string PrintGetDocumentName();
			[DispId(165)]
			void PrintSetDocumentName(string DocumentName);
			[DispId(166)]
			bool PrintSetPaperBin(System.Int32 PaperBin);
			[DispId(167)]
			System.Int32 PrintGetPaperBin();
			[DispId(168)]
			void PrintSetFromToPage(System.Int32 FromPage, System.Int32 ToPage);
			[DispId(169)]
			PrintQuality PrintGetQuality();
			[DispId(170)]
			void PrintSetQuality(PrintQuality Quality);
			[DispId(171)]
			TorreZoStatus PrintGetStat();
			/// <summary>
			/// PrintSetCopies and PrintGetCopies use short, so the copy count is limited to 32767.
			/// </summary>
			[DispId(172)]
			void PrintSetCopies(short Copies);
			[DispId(173)]
			short PrintGetCopies();
			[DispId(174)]
			void PrintSetDuplexMode(Duplex DuplexMode);
			[DispId(175)]
			Duplex PrintGetDuplexMode();
			[DispId(176)]
			void PrintSetOrientation(PrinterOrientation Orientation);
			[DispId(177)]
			PrinterOrientation PrintGetOrientation();
			[DispId(178)]
			string PrintGetActivePrinter();
			[DispId(179)]
			bool PrintSetActivePrinter(string PrinterName);
			[DispId(180)]
			System.Int32 PrintGetPrintersCount();
			[DispId(181)]
			string PrintGetPrinterName(System.Int32 PrinterNo);
			[DispId(182)]
			bool PrintDialog();
			/// <summary>
			/// The overloads that take an IWin32Window accept an owner window for the dialog. The
			/// ones without it take no owner.
			/// </summary>
			[DispId(183)]
			bool PrintDialog(System.Windows.Forms.IWin32Window owner);
			[DispId(184)]
			bool PrintDialogFit();
			[DispId(185)]
			bool PrintDialogFit(System.Windows.Forms.IWin32Window owner);
			[DispId(186)]
			void Print();
			[DispId(187)]
			void PrintFit();
			[DispId(188)]
			void PrintSetStdPaperSize(System.Int32 PaperSize);
			[DispId(189)]
			void PrintSetUserPaperSize(System.Single PaperWidth, System.Single PaperHeight);
			[DispId(190)]
			float PrintGetPaperHeight();
			[DispId(191)]
			float PrintGetPaperWidth();
			[DispId(192)]
			PrintAlignment PrintGetAlignment();
			[DispId(193)]
			void PrintSetAlignment(PrintAlignment ImageAlignment);
			[DispId(194)]
			void PrintSetAutoRotation(System.Boolean AutoRotation);
			[DispId(195)]
			System.Int32 PrintGetPaperSize();
			/// <summary>
			/// Both margins come back through ref Singles, and the method has no return value.
			/// </summary>
			[DispId(196)]
			void PrintGetMargins(ref System.Single LeftMargin, ref System.Single TopMargin);
		}

		#endregion

		#endregion

		#region "Event source"

		/// <summary>
		/// InterfaceIsIDispatch makes this a pure dispatch interface. COM event sinks receive these
		/// calls only through IDispatch::Invoke by DispId, so the numbers 1 to 12 are what clients
		/// bind to. They are a separate numbering from the DispIds in _GdViewer.
		/// </summary>
		[InterfaceType(ComInterfaceType.InterfaceIsIDispatch), ComVisible(true)]
		public interface __GdViewer
		{
			/// <summary>
			/// Same parameters as BeforePrintPageEventHandler. AfterPrintPage below has the same
			/// shape but no matching delegate in this file.
			/// </summary>
			[DispId(1)]
			void BeforePrintPage(Int32 Page, Int32 PageLeft);
			[DispId(2)]
			void AfterPrintPage(Int32 Page, Int32 PageLeft);
			/// <summary>
			/// Matches DataReceivedEventHandler, but it is declared with float and Int32, the C#
			/// aliases of the Single and Int32 used there.
			/// </summary>
			[DispId(3)]
			void DataReceived(float PercentProgress, Int32 SizeLeft, Int32 TotalLength);
			[DispId(4)]
			void AfterZoomChange();
			[DispId(5)]
			void BeforeZoomChange();
			[DispId(6)]
			void ScrollViewer();
			[DispId(7)]
			void Rotation(RotateFlipType Rotation);
			[DispId(8)]
			void PageChanged();
			[DispId(9)]
			void BeforeDocumentChange();
			[DispId(10)]
			void AfterDocumentChange();
			[DispId(11)]
			void PageDisplayed();
			[DispId(12)]
			void ClickMenu(Int32 MenuItem);
		}

		#endregion
	}
}
namespace App.Rendering
{
	/// <summary>
	/// StandardModule marks the class as a Visual Basic module, so Visual Basic callers can use its
	/// members without naming the class. The class is sealed.
	/// </summary>
	[StandardModule()]
	sealed class MathConstants
	{
		/// <summary>
		/// A const is copied into each caller when that caller is compiled. Changing this value
		/// only takes effect in assemblies that are rebuilt against it.
		/// </summary>
		public const double Pi = 3.14159265358979;
	}
}
