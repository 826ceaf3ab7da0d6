using System;
using System.Drawing;
using System.Windows.Forms;

namespace TorreZo {
	public partial class GdViewer : System.Windows.Forms.UserControl, GdViewer._GdViewer {

		#region Private Functions
		//---------------------------------------
		// Update the display of the check boxes in the menu
		//---------------------------------------
		private void UpdateMenuChecks() {
			// Each zoom item is checked only when its mode is active, so at most one zoom item
			// shows a check.
			MenuItem20.Checked = this.zoomMode == ViewerZoomMode.ZoomMode100;
			MenuItem22.Checked = this.zoomMode == ViewerZoomMode.ZoomModeFitToViewer;
			MenuItem24.Checked = this.zoomMode == ViewerZoomMode.ZoomModeWidthViewer;
			MenuItem25.Checked = this.zoomMode == ViewerZoomMode.ZoomModeHeightViewer;
			MenuItem23.Checked = this.zoomMode == ViewerZoomMode.ZoomModeToViewer;
			MenuItem32.Checked = this.continuousView;
			// In continuous view the quality items stay visible but cannot be picked; their checks
			// below still follow displayQuality.
			MenuItem33.Enabled = !this.continuousView;
			MenuItem34.Enabled = !this.continuousView;
			MenuItem35.Enabled = !this.continuousView;
			MenuItem36.Enabled = !this.continuousView;
			MenuItem37.Enabled = !this.continuousView;
			MenuItem33.Checked = this.displayQuality == TorreZo.DisplayQuality.DisplayQualityLow;
			MenuItem34.Checked = this.displayQuality == TorreZo.DisplayQuality.DisplayQualityBilinear;
			MenuItem35.Checked = this.displayQuality == TorreZo.DisplayQuality.DisplayQualityBicubic;
			MenuItem36.Checked = this.displayQuality == TorreZo.DisplayQuality.DisplayQualityBilinearHQ;
			MenuItem37.Checked = this.displayQuality == TorreZo.DisplayQuality.DisplayQualityBicubicHQ;
			// Each mouse mode checks exactly one of the four items and clears the other three. A
			// mode not listed here leaves the checks as they were.
			switch (activeMouseMode) {
				case ViewerMouseMode.MouseModeDefault:
					MenuItem30.Checked = false;
					MenuItem28.Checked = false;
					MenuItem27.Checked = true;
					MenuItem29.Checked = false;
					break;
				case ViewerMouseMode.MouseModeAreaSelection:
					MenuItem30.Checked = false;
					MenuItem28.Checked = false;
					MenuItem27.Checked = false;
					MenuItem29.Checked = true;
					break;
				case ViewerMouseMode.MouseModePan:
					MenuItem30.Checked = false;
					MenuItem28.Checked = true;
					MenuItem27.Checked = false;
					MenuItem29.Checked = false;
					break;
				case ViewerMouseMode.MouseModeAutoZoom:
					MenuItem30.Checked = true;
					MenuItem28.Checked = false;
					MenuItem27.Checked = false;
					MenuItem29.Checked = false;
					break;
			}

			switch (documentType) {
				case DocumentType.DocumentTypeMultiPage:
					MenuItem07.Enabled = true;
					MenuItem13.Enabled = true;
					MenuItem14.Enabled = true;
					MenuItem12.Enabled = true;
					MenuItem11.Enabled = true;
					break;
				case DocumentType.DocumentTypeStandard:
					MenuItem07.Enabled = false;
					MenuItem13.Enabled = true;
					MenuItem14.Enabled = true;
					MenuItem12.Enabled = true;
					MenuItem11.Enabled = true;
					break;
				case DocumentType.DocumentTypeSVG:
					MenuItem07.Enabled = true;
					MenuItem13.Enabled = false;
					MenuItem14.Enabled = false;
					MenuItem12.Enabled = false;
					MenuItem11.Enabled = false;
					break;
			}
			MenuItem07.Enabled = !(documentType == DocumentType.DocumentTypeMetaFile);
			MenuItem16.Enabled = !(documentType == DocumentType.DocumentTypeMetaFile);
		}

		//---------------------------------------
		// Set the timer
		//---------------------------------------
		private void SetTimerInterval(int interval) {
			GifFireTimer.Interval = interval;
		}

		//---------------------------------------
		// Updates the cursor for the pointers mouse
		//---------------------------------------
		private void UpdateCursor() {
			// When customCursor is true, the control never replaces the cursor the host has set.
			if (customCursor == false) {
				switch (activeMouseMode) {
					case ViewerMouseMode.MouseModeDefault:
						this.Cursor = System.Windows.Forms.Cursors.Default;
						break;
					case ViewerMouseMode.MouseModeAreaSelection:
					case ViewerMouseMode.MouseModeAutoZoom:
						this.Cursor = System.Windows.Forms.Cursors.Cross;
						break;
					case ViewerMouseMode.MouseModePan:
						// The pan cursor is loaded from embedded resource bytes each time this
						// runs.
						this.Cursor = new System.Windows.Forms.Cursor(new System.IO.MemoryStream(TorreZo.My.Resources.Resources.hand15_19));
						break;
				}
			}
		}

		//------------------------------------------
		// Refresh the positions and width and height of the scrollbars.
		//------------------------------------------
		private void UpdateScrollBars() {
			// The menu check is taken from the ScrollBars property, so the menu follows the
			// property however it was changed.
			MenuItem15.Checked = ScrollBars;
			if (!alwaysShowScrollBars) {
				// The fit and to-viewer zoom modes size the page to the control, so both bars are
				// hidden there whatever the scroll range is.
				if (!(this.zoomMode == ViewerZoomMode.ZoomModeFitToViewer) & !(this.zoomMode == ViewerZoomMode.ZoomModeToViewer)) {
					if (hScrollMax > 0) {
						// A bar is shown only if there is range to scroll and the ScrollBars
						// option is on.
						HorizontalScrollBar.Visible = this.ScrollBars;
					} else {
						HorizontalScrollBar.Visible = false;
					}
					if (vScrollMax > 0) {
						VerticalScrollBar.Visible = this.ScrollBars;
					} else {
						VerticalScrollBar.Visible = false;
					}
				} else {
					isMultiPage = true;
					hasAlpha = true;
					VerticalScrollBar.Visible = false;
					HorizontalScrollBar.Visible = false;
				}
			} else {

				// alwaysShowScrollBars overrides every zoom mode and scroll range.
				VerticalScrollBar.Visible = true;
				HorizontalScrollBar.Visible = true;
			}

			// The horizontal bar's visibility must be settled before this point, because the
			// vertical bar gives up its height only when the horizontal bar is shown.
			if (!HorizontalScrollBar.Visible) {
				VerticalScrollBar.Height = this.ClientRectangle.Height;
			} else {
				// Clamped at 0 so a client area shorter than the bar never gives a negative
				// height.
				VerticalScrollBar.Height = (this.ClientRectangle.Height - HorizontalScrollBar.Height) > 0 ? this.ClientRectangle.Height - HorizontalScrollBar.Height : 0;
			}
			if (!VerticalScrollBar.Visible) {
				HorizontalScrollBar.Width = this.ClientRectangle.Width;
			} else {
				HorizontalScrollBar.Width = (this.ClientRectangle.Width - VerticalScrollBar.Width) > 0 ? this.ClientRectangle.Width - VerticalScrollBar.Width : 0;
			}
			// The corner box fills the square where the two bars meet, so it is shown only when
			// both bars are visible.
			CornerPictureBox.Visible = HorizontalScrollBar.Visible & VerticalScrollBar.Visible;
		}

		//---------------------------------------
		// Set the scrollbar and picture offset values.
		//---------------------------------------
		private void RecalculateScrollRanges() {
			isEncrypted = false;
			int intPicD;
			if (documentWidth > this.ClientRectangle.Width) {
				// Math.Round rounds halves to even by default. Example: width 1000.4, client 800,
				// vertical bar 17 gives 1000 - 800 + 17 = 217.
				intPicD = (int)Math.Round(documentWidth) - this.ClientRectangle.Width + VerticalScrollBar.Width;
			} else {
				// Nothing overflows horizontally, so the view is brought back to the left edge.
				if (HorizontalScrollBar.Value != 0) {
					HorizontalScrollBar.Value = 0;
				}
				intPicD = 0;
			}
			int intPicW;
			if (documentHeight > this.ClientRectangle.Height) {
				// The horizontal bar takes height only when it will be shown. Example: height 600,
				// client 500, bar 17 gives 117, or 100 when nothing overflows sideways.
				if (intPicD > 0 | alwaysShowScrollBars) {
					intPicW = (int)Math.Round(documentHeight) - this.ClientRectangle.Height + HorizontalScrollBar.Height;
				} else {
					intPicW = (int)Math.Round(documentHeight) - this.ClientRectangle.Height;
				}
			} else {
				if (VerticalScrollBar.Value != 0) {
					VerticalScrollBar.Value = 0;
				}
				intPicW = 0;
			}
			int intPicH;

			// With only horizontal overflow the vertical bar will not be shown, so its width is
			// taken back out unless bars are always shown. Example: 217 - 17 = 200.
			if (intPicW == 0 & intPicD > 0) {
				intPicH = intPicD - (alwaysShowScrollBars ? 0 : VerticalScrollBar.Width);
			} else {

				intPicH = intPicD;
			}
			// Values are clamped to the new ranges before the Maximum properties are changed.
			if (HorizontalScrollBar.Value > intPicH) {
				HorizontalScrollBar.Value = intPicH;
			}
			if (VerticalScrollBar.Value > intPicW) {
				VerticalScrollBar.Value = intPicW;
			}
			// vScrollMax and hScrollMax keep the plain ranges, and the visibility and Enabled
			// checks read these. Maximum below gets frameIndex - 1 added, so that with LargeChange
			// = frameIndex the last Value reached is the plain range.
			vScrollMax = intPicW;
			hScrollMax = intPicH;
			if (intPicW > 0) {
				// Only a nonzero range is padded, so a zero range keeps Maximum at 0. Example:
				// range 117 and frameIndex 10 give Maximum 126.
				intPicW = intPicW + frameIndex - 1;
			}
			if (intPicH > 0) {
				intPicH = intPicH + frameIndex - 1;
			}
			if (VerticalScrollBar.Maximum != intPicW) {
				VerticalScrollBar.Maximum = intPicW;
			}
			if (HorizontalScrollBar.Maximum != intPicH) {
				HorizontalScrollBar.Maximum = intPicH;
			}
			VerticalScrollBar.Enabled = vScrollMax > 0;
			HorizontalScrollBar.Enabled = hScrollMax > 0;
			if (intPicW <= 0) {
				isMultiPage = true;
			}
			if (intPicH <= 0) {
				hasAlpha = true;
			}
			isEncrypted = true;
		}

		//---------------------------------------
		// Update the current page and the page navigation menu
		//---------------------------------------
		private void SetCurrentPage(int page) {
			currentPage = page;
			// The page-changed event fires only when the page really changes. It runs before
			// lastPageIndex and rotation are updated, so a handler still sees the old rotation.
			if (currentPage != lastPageIndex) {
				// The handler is copied to a local first, so it cannot turn null between the check
				// and the call.
				PageChangedEventHandler handler = this.pageChangedHandler;
				if (handler != null) {
					handler();
				}
				lastPageIndex = currentPage;
				// Rotation and flip apply to one page only and are reset whenever the page
				// changes.
				rotation = System.Drawing.RotateFlipType.RotateNoneFlipNone;
			}
			// Pages are numbered from 1. The back items are enabled above page 1 and the forward
			// items below pageCount.
			if (pageCount > 1) {
				MenuItem03.Enabled = currentPage < pageCount;
				MenuItem02.Enabled = currentPage > 1;
				MenuItem04.Enabled = currentPage < pageCount;
				MenuItem01.Enabled = currentPage > 1;
			} else {

				MenuItem02.Enabled = false;
				MenuItem03.Enabled = false;
				MenuItem04.Enabled = false;
				MenuItem01.Enabled = false;
			}
		}

		//---------------------------------------
		// Update the value of Zoom
		//---------------------------------------
		private void SetZoomValue(double zoom) {
			// Zoom is kept in (0, maxZoom]. Zero, negative or NaN input becomes 0.001, and
			// anything at or above maxZoom becomes maxZoom.
			if (zoom > 0) {
				if (zoom < maxZoom) {
					currentZoom = zoom;
				} else {
					currentZoom = maxZoom;
				}
			} else {
				currentZoom = 0.001;
			}
		}

		private void RaiseDataReceived(ref int pPercent, ref int pBitmapId, ref int pPageCount) {
			DataReceivedEventHandler handler = this.dataReceivedHandler;
			if (handler != null) {
				// The ref arguments are passed on by value and never changed.
				handler(pPercent, pBitmapId, pPageCount);
			}
		}

		#endregion

		#region Menu Options
		/// <summary>
		/// Performs the OnScrollBarsMenuClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnScrollBarsMenuClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnScrollBarsMenuClick(object eventSender, System.EventArgs eventArgs) {
			// The check is flipped first and then copied into ScrollBars. UpdateScrollBars then
			// sets the check again from the property.
			MenuItem15.Checked = !MenuItem15.Checked;
			this.ScrollBars = MenuItem15.Checked;
			UpdateScrollBars();
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				// The number passed to clickMenuHandler tells listeners which menu item was
				// clicked.
				handler(16);
			}
		}

		/// <summary>
		/// Performs the OnZoom100Click event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnZoom100Click <b>MenuStrip</b>.
		/// </remarks>
		private void OnZoom100Click(object eventSender, System.EventArgs eventArgs) {
			// Choosing the mode that is already active skips the recalculation, but listeners are
			// still told about the click.
			if (MenuItem20.Checked == false) {
				SetZoom100();
			}
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(21);
			}
		}

		/// <summary>
		/// Performs the OnZoomFitClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnZoomFitClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnZoomFitClick(object eventSender, System.EventArgs eventArgs) {
			if (MenuItem22.Checked == false) {
				SetZoomFitViewer();
			}
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(23);
			}
		}

		/// <summary>
		/// Performs the OnZoomInClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnZoomInClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnZoomInClick(object eventSender, System.EventArgs eventArgs) {
			ZoomIN();
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(19);
			}
		}

		/// <summary>
		/// Performs the OnZoomOutClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnZoomOutClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnZoomOutClick(object eventSender, System.EventArgs eventArgs) {
			ZoomOUT();
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(20);
			}
		}

		/// <summary>
		/// Performs the OnRotate180Click event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnRotate180Click <b>MenuStrip</b>.
		/// </remarks>
		private void OnRotate180Click(object eventSender, System.EventArgs eventArgs) {
			Rotate(System.Drawing.RotateFlipType.Rotate180FlipNone);
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(10);
			}
		}

		/// <summary>
		/// Performs the OnRotate180FlipXClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnRotate180FlipXClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnRotate180FlipXClick(object eventSender, System.EventArgs eventArgs) {
			Rotate(System.Drawing.RotateFlipType.Rotate180FlipX);
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(14);
			}
		}

		/// <summary>
		/// Performs the OnRotate270Click event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnRotate270Click <b>MenuStrip</b>.
		/// </remarks>
		private void OnRotate270Click(object eventSender, System.EventArgs eventArgs) {
			Rotate(System.Drawing.RotateFlipType.Rotate270FlipNone);
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(11);
			}
		}

		/// <summary>
		/// Performs the OnRotate270FlipXClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnRotate270FlipXClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnRotate270FlipXClick(object eventSender, System.EventArgs eventArgs) {
			Rotate(System.Drawing.RotateFlipType.Rotate270FlipX);
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(15);
			}
		}

		/// <summary>
		/// Performs the OnRotate90Click event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnRotate90Click <b>MenuStrip</b>.
		/// </remarks>
		private void OnRotate90Click(object eventSender, System.EventArgs eventArgs) {
			Rotate(System.Drawing.RotateFlipType.Rotate90FlipNone);
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(9);
			}
		}

		/// <summary>
		/// Performs the OnRotate90FlipXClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnRotate90FlipXClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnRotate90FlipXClick(object eventSender, System.EventArgs eventArgs) {
			Rotate(System.Drawing.RotateFlipType.Rotate90FlipX);
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(13);
			}
		}

		/// <summary>
		/// Performs the OnAreaSelectionClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnAreaSelectionClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnAreaSelectionClick(object eventSender, System.EventArgs eventArgs) {
			this.MouseMode = ViewerMouseMode.MouseModeAreaSelection;
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(30);
			}
		}

		/// <summary>
		/// Performs the OnContinuousViewClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnContinuousViewClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnContinuousViewClick(object eventSender, System.EventArgs eventArgs) {
			continuousView = !continuousView;
			// Lays the view out again in the new view mode.
			ApplyZoomAndPosition(0);
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(33);
			}
		}

		/// <summary>
		/// Performs the OnAutoZoomClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnAutoZoomClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnAutoZoomClick(object eventSender, System.EventArgs eventArgs) {
			this.MouseMode = ViewerMouseMode.MouseModeAutoZoom;
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(31);
			}
		}

		/// <summary>
		/// Performs the OnCopyClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnCopyClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnCopyClick(object eventSender, System.EventArgs eventArgs) {
			int l = default, t = default, r = default, b = default;
			// With a selection rectangle, only that region is copied, in document coordinates;
			// otherwise the whole image is copied.
			if (IsRect()) {
				GetRectCoordinatesOnDocument(ref l, ref t, ref r, ref b);
				CopyRegionToClipboard(l, t, r, b);
			} else {

				CopyToClipboard();
			}

			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(17);
			}
		}

		/// <summary>
		/// Performs the OnFirstPageClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnFirstPageClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnFirstPageClick(object eventSender, System.EventArgs eventArgs) {
			DisplayFirstPage();
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(2);
			}
		}

		/// <summary>
		/// Performs the OnFlipXClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnFlipXClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnFlipXClick(object eventSender, System.EventArgs eventArgs) {
			Rotate(System.Drawing.RotateFlipType.RotateNoneFlipX);
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(12);
			}
		}

		/// <summary>
		/// Performs the OnPanClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnPanClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnPanClick(object eventSender, System.EventArgs eventArgs) {
			this.MouseMode = ViewerMouseMode.MouseModePan;
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(29);
			}
		}

		/// <summary>
		/// Performs the OnLastPageClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnLastPageClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnLastPageClick(object eventSender, System.EventArgs eventArgs) {
			DisplayLastPage();
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(5);
			}
		}

		/// <summary>
		/// Performs the OnNextPageClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnNextPageClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnNextPageClick(object eventSender, System.EventArgs eventArgs) {
			DisplayNextPage();
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(4);
			}
		}

		/// <summary>
		/// Performs the OnGifPlayClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnGifPlayClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnGifPlayClick(object eventSender, System.EventArgs eventArgs) {
			GifPlay();
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(6);
			}
		}

		/// <summary>
		/// Performs the OnPreviousPageClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnPreviousPageClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnPreviousPageClick(object eventSender, System.EventArgs eventArgs) {
			DisplayPreviousPage();
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(3);
			}
		}

		/// <summary>
		/// Performs the OnQualityBicubicClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnQualityBicubicClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnQualityBicubicClick(object eventSender, System.EventArgs eventArgs) {
			// Auto quality is turned off before the explicit quality is set.
			DisplayQualityAuto = false;
			this.DisplayQuality = TorreZo.DisplayQuality.DisplayQualityBicubic;
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(36);
			}
		}

		/// <summary>
		/// Performs the OnQualityBicubicHQClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnQualityBicubicHQClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnQualityBicubicHQClick(object eventSender, System.EventArgs eventArgs) {
			DisplayQualityAuto = false;
			this.DisplayQuality = TorreZo.DisplayQuality.DisplayQualityBicubicHQ;
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(38);
			}
		}

		/// <summary>
		/// Performs the OnQualityBilinearClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnQualityBilinearClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnQualityBilinearClick(object eventSender, System.EventArgs eventArgs) {
			DisplayQualityAuto = false;
			this.DisplayQuality = TorreZo.DisplayQuality.DisplayQualityBilinear;
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(35);
			}
		}

		/// <summary>
		/// Performs the OnQualityBilinearHQClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnQualityBilinearHQClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnQualityBilinearHQClick(object eventSender, System.EventArgs eventArgs) {
			DisplayQualityAuto = false;
			this.DisplayQuality = TorreZo.DisplayQuality.DisplayQualityBilinearHQ;
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(37);
			}
		}

		/// <summary>
		/// Performs the OnQualityLowClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnQualityLowClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnQualityLowClick(object eventSender, System.EventArgs eventArgs) {
			DisplayQualityAuto = false;
			this.DisplayQuality = TorreZo.DisplayQuality.DisplayQualityLow;
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(34);
			}
		}

		/// <summary>
		/// Performs the OnDefaultModeClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnDefaultModeClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnDefaultModeClick(object eventSender, System.EventArgs eventArgs) {
			this.MouseMode = ViewerMouseMode.MouseModeDefault;
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(28);
			}
		}

		/// <summary>
		/// Performs the OnGifStopClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnGifStopClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnGifStopClick(object eventSender, System.EventArgs eventArgs) {
			GifStop();
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(7);
			}
		}

		/// <summary>
		/// Performs the OnZoomRectClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnZoomRectClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnZoomRectClick(object eventSender, System.EventArgs eventArgs) {
			ZoomRect();
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(22);
			}
		}

		/// <summary>
		/// Performs the OnZoomViewerClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnZoomViewerClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnZoomViewerClick(object eventSender, System.EventArgs eventArgs) {
			if (MenuItem23.Checked == false) {
				SetZoomViewer();
			}
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(24);
			}
		}

		/// <summary>
		/// Performs the OnZoomWidthClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnZoomWidthClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnZoomWidthClick(object eventSender, System.EventArgs eventArgs) {
			if (MenuItem24.Checked == false) {
				SetZoomWidthViewer();
			}
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(25);
			}
		}

		/// <summary>
		/// Performs the OnZoomHeightClick event.
		/// </summary>
		/// <remarks>
		/// This event is called when you click on the OnZoomHeightClick <b>MenuStrip</b>.
		/// </remarks>
		private void OnZoomHeightClick(object eventSender, System.EventArgs eventArgs) {
			if (MenuItem25.Checked == false) {
				SetZoomHeightViewer();
			}
			ClickMenuEventHandler handler = this.clickMenuHandler;
			if (handler != null) {
				handler(26);
			}
		}
		#endregion

		/// <summary>
		/// Performs the OnMouseUp event.
		/// </summary>
		/// <remarks>
		/// This event is called when a mouse button is released.
		/// </remarks>
		private void OnMouseUp(object eventSender, System.Windows.Forms.MouseEventArgs eventArgs) {
			int intX = eventArgs.X;
			int intY = eventArgs.Y;
			// With no image loaded, only clickPending is reset.
			if (imageId != 0) {
				if (!customCursor && activeMouseMode == ViewerMouseMode.MouseModePan) {
					// Puts back the open-hand cursor in place of the grabbed one that mouse-down
					// shows while panning.
					this.Cursor = new System.Windows.Forms.Cursor(new System.IO.MemoryStream(TorreZo.My.Resources.Resources.hand15_19));
				}
				CalculateMousePosition(intX, intY);
				if (activeMouseMode == ViewerMouseMode.MouseModeAutoZoom) {
					// isDirty is held true only while the dragged rectangle is turned into a zoom
					// and then cleared.
					isDirty = true;
					ZoomRect();
					ClearRect();
					isDirty = false;
				}
				// Ends any pan or drag that mouse-down started.
				panActive = false;
				printDuplex = false;
				printColor = false;
			}

			// Cleared whether or not an image is loaded.
			clickPending = false;
		}

		/// <summary>
		/// Performs the OnMouseDown event.
		/// </summary>
		/// <remarks>
		/// This event is called when a mouse button is pressed.
		/// </remarks>
		private void OnMouseDown(object eventSender, System.Windows.Forms.MouseEventArgs eventArgs) {
			// MouseButtons keeps its flags in high bits: Left 0x100000, Right 0x200000, Middle
			// 0x400000. Dividing by 1048576 gives 1, 2 or 4, which is then compared with panButton
			// as an integer.
			int intButton = (int)eventArgs.Button / 1048576;
			int intX = eventArgs.X;
			int intY = eventArgs.Y;
			CalculateMousePosition(intX, intY);
			// imageWidth and imageHeight keep the press point in client coordinates for the drag
			// that follows.
			imageWidth = intX;
			imageHeight = intY;
			// The right button opens the menu only when it is not the pan button, an image is
			// loaded and EnableMenu is set.
			if (intButton == 2 & panButton != MouseButton.MouseButtonRight) {
				if (imageId != 0 & EnableMenu) {
					ViewerContextMenu.Show(this, new System.Drawing.Point(intX, intY));
				}
			} else {
				if (imageId != 0) {
					if (intButton == (int)panButton) {
						if (activeMouseMode == ViewerMouseMode.MouseModeAreaSelection | activeMouseMode == ViewerMouseMode.MouseModeAutoZoom) {
							// The single | evaluates both sides, so IsPointOverImage is called
							// even when isGif is false.
							if (!isGif | !IsPointOverImage(intX, intY)) {
								// A start point outside the document bounds does not move the
								// rectangle's corner; the dragOutside flag records this for that
								// axis instead.
								if (imageWidth >= documentLeft & imageWidth <= documentLeft + documentWidth) {
									dragOutsideX = false;
									dragState.Left = imageWidth;
								} else {
									dragOutsideX = true;
								}
								if (imageHeight >= documentTop & imageHeight <= documentTop + documentHeight) {
									dragState.Top = imageHeight;
									dragOutsideY = false;
								} else {
									dragOutsideY = true;
								}
								// The rectangle starts as 1 by 1 and grows as the mouse moves.
								dragState.Width = 1;
								dragState.Height = 1;
								UpdateViewRect(true);
								printColor = true;
							} else {
								printDuplex = true;
							}
						} else if (activeMouseMode == ViewerMouseMode.MouseModePan) {
							if (!customCursor) {
								this.Cursor = new System.Windows.Forms.Cursor(new System.IO.MemoryStream(TorreZo.My.Resources.Resources.Grabbed15_19));
							}
							panActive = true;
						}
					}
				} else {
					// With no image loaded, any other button press clears a leftover rectangle.
					ClearRect();
				}
			}
		}
	}
}
