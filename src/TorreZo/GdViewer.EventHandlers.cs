/*
 * Turns the viewer control's mouse, wheel, keyboard, scroll-bar, resize, timer and paint input
 * into changes to the selection rectangle in dragState, the document offset in documentLeft and
 * documentTop, the scroll bar positions and the displayed page. A mouse move either picks and
 * drags a part of the selection rectangle, stretches a new rectangle from a fixed point, or pans
 * the document. Depending on the branch, imageWidth and imageHeight hold that fixed point or the
 * previous pointer position. The isEncrypted flag is cleared around programmatic scroll bar
 * assignments, and ApplyVerticalScroll and ApplyHorizontalScroll do their work only while it is
 * true; after a key event, the next of those two calls instead restores the bar positions saved by
 * the key handler. The constructor sets defaults, wires the handlers and builds per-instance temp
 * paths, and the custom events use synchronized add and remove.
 */
namespace TorreZo
{
    using App.Rendering;
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    public partial class GdViewer : UserControl, GdViewer._GdViewer
    {
        /// <summary>
        /// Runs on every MouseMove. The area-selection part sets the cursor and records in copies
        /// which part of the rectangle is under the pointer, or, while printDuplex is set, reshapes
        /// the rectangle using that recorded part. The pan-button part then either stretches a new
        /// rectangle or pans. Errors, whether thrown or left in the VB Err object, set lastStatus
        /// to GenericError and show a message box unless SilentMode is set.
        /// </summary>
        private void HandleMouseMove(object sender, MouseEventArgs e)
        {
            // Dividing e.Button by 0x100000 scales the flag value down to the integer compared
            // with panButton below; for example, a button value of 0x200000 gives 2, and no button
            // gives 0.
            int button = ((int) e.Button) / 0x100000;
            int x = e.X;
            int y = e.Y;
            // Resets the VB Err object so the Err check at the end of the try block sees only
            // errors raised during this call.
            ProjectData.ClearProjectError();
            try
            {
                // Set when the pan below changes documentTop or documentLeft; it decides whether
                // the image is reloaded and whether a page turn is tried instead.
                bool scrolled = false;
                this.CalculateMousePosition(x, y);
                // Selection handling needs an image loaded, isGif set and the area-selection mouse
                // mode.
                if (((this.imageId != 0) & this.isGif) && (this.activeMouseMode == ViewerMouseMode.MouseModeAreaSelection))
                {
                    // Hover case: the pointer is over the image and none of printColor,
                    // printDuplex or panActive is set. The checks run in a fixed order with a
                    // 4-pixel tolerance: the four corners first, then the left, right, bottom and
                    // top edges, and anything else gives 9. With Left 100, Top 50, Width 200 and
                    // Height 80, a pointer at (298, 52) is within 4 of the top-right corner and
                    // gives copies 2.
                    if (this.IsPointOverImage(x, y) && !((this.printColor | this.printDuplex) | this.panActive))
                    {
                        if ((Math.Abs((double) (this.dragState.Left - x)) <= 4.0) && (Math.Abs((double) (this.dragState.Top - y)) <= 4.0))
                        {
                            // When customCursor is set, the caller's cursor is kept, but copies is
                            // still recorded so a later drag knows which part to move.
                            if (!this.customCursor)
                            {
                                base.Cursor = Cursors.SizeNWSE;
                            }
                            this.copies = 1;
                        }
                        else if ((Math.Abs((double) ((this.dragState.Left + this.dragState.Width) - x)) <= 4.0) && (Math.Abs((double) (this.dragState.Top - y)) <= 4.0))
                        {
                            if (!this.customCursor)
                            {
                                base.Cursor = Cursors.SizeNESW;
                            }
                            this.copies = 2;
                        }
                        else if ((Math.Abs((double) (this.dragState.Left - x)) <= 4.0) && (Math.Abs((double) ((this.dragState.Top + this.dragState.Height) - y)) <= 4.0))
                        {
                            if (!this.customCursor)
                            {
                                base.Cursor = Cursors.SizeNESW;
                            }
                            this.copies = 3;
                        }
                        else if ((Math.Abs((double) ((this.dragState.Left + this.dragState.Width) - x)) <= 4.0) && (Math.Abs((double) ((this.dragState.Top + this.dragState.Height) - y)) <= 4.0))
                        {
                            if (!this.customCursor)
                            {
                                base.Cursor = Cursors.SizeNWSE;
                            }
                            this.copies = 4;
                        }
                        else if (Math.Abs((double) (this.dragState.Left - x)) <= 4.0)
                        {
                            if (!this.customCursor)
                            {
                                base.Cursor = Cursors.SizeWE;
                            }
                            this.copies = 5;
                        }
                        else if (Math.Abs((double) ((this.dragState.Left + this.dragState.Width) - x)) <= 4.0)
                        {
                            if (!this.customCursor)
                            {
                                base.Cursor = Cursors.SizeWE;
                            }
                            this.copies = 6;
                        }
                        else if (Math.Abs((double) ((this.dragState.Top + this.dragState.Height) - y)) <= 4.0)
                        {
                            if (!this.customCursor)
                            {
                                base.Cursor = Cursors.SizeNS;
                            }
                            this.copies = 7;
                        }
                        else if (Math.Abs((double) (this.dragState.Top - y)) <= 4.0)
                        {
                            if (!this.customCursor)
                            {
                                base.Cursor = Cursors.SizeNS;
                            }
                            this.copies = 8;
                        }
                        else
                        {
                            // Any other point over the image, inside the rectangle or not, gives
                            // 9, which the drag below treats as moving the whole rectangle.
                            if (!this.customCursor)
                            {
                                base.Cursor = Cursors.SizeAll;
                            }
                            this.copies = 9;
                        }
                    }
                    else if (!this.printDuplex)
                    {
                        // Reached with the pointer off the image, or with a drag or pan flag set,
                        // while printDuplex is clear; the cursor is then left to UpdateCursor.
                        this.UpdateCursor();
                    }
                    else
                    {
                        // While printDuplex is set, the part recorded in copies picks which edges
                        // follow the pointer, with case n handling copies n+1; the opposite edges
                        // stay where they are. A copies value outside 1 to 9 leaves all four
                        // values at 0, and the zero width fails the check below, so nothing moves.
                        double newLeft = 0.0;
                        double width = 0.0;
                        double newTop = 0.0;
                        double height = 0.0;
                        switch ((this.copies - 1))
                        {
                            // Top-left corner: the bottom-right corner stays fixed. With Left 100,
                            // Width 200 and x 90, newLeft is 90 and width is (200 + 100) - 90 =
                            // 210.
                            case 0:
                                newLeft = x;
                                newTop = y;
                                width = (this.dragState.Width + this.dragState.Left) - x;
                                height = (this.dragState.Height + this.dragState.Top) - y;
                                break;

                            // Top-right corner: Left and the bottom edge stay fixed, while the
                            // right edge and top follow the pointer.
                            case 1:
                                newLeft = this.dragState.Left;
                                newTop = y;
                                width = x - this.dragState.Left;
                                height = (this.dragState.Height + this.dragState.Top) - y;
                                break;

                            // Bottom-left corner: Top and the right edge stay fixed.
                            case 2:
                                newLeft = x;
                                newTop = this.dragState.Top;
                                width = (this.dragState.Width + this.dragState.Left) - x;
                                height = y - this.dragState.Top;
                                break;

                            // Bottom-right corner: Left and Top stay, and only the size follows
                            // the pointer.
                            case 3:
                                newLeft = this.dragState.Left;
                                newTop = this.dragState.Top;
                                width = x - this.dragState.Left;
                                height = y - this.dragState.Top;
                                break;

                            // Left edge only; Top and Height are kept.
                            case 4:
                                newLeft = x;
                                newTop = this.dragState.Top;
                                width = (this.dragState.Width + this.dragState.Left) - x;
                                height = this.dragState.Height;
                                break;

                            // Right edge only; Left, Top and Height are kept.
                            case 5:
                                newLeft = this.dragState.Left;
                                newTop = this.dragState.Top;
                                width = x - this.dragState.Left;
                                height = this.dragState.Height;
                                break;

                            // Bottom edge only; Left, Top and Width are kept.
                            case 6:
                                newLeft = this.dragState.Left;
                                newTop = this.dragState.Top;
                                width = this.dragState.Width;
                                height = y - this.dragState.Top;
                                break;

                            // Top edge only; the bottom edge stays fixed.
                            case 7:
                                newLeft = this.dragState.Left;
                                newTop = y;
                                width = this.dragState.Width;
                                height = (this.dragState.Height + this.dragState.Top) - y;
                                break;

                            // Whole-rectangle move: the offset is the pointer movement since the
                            // previous position kept in imageWidth and imageHeight. With Left 100,
                            // a previous x of 150 and x 160, newLeft is 110; x and y are then
                            // stored as the new previous position.
                            case 8:
                                newLeft = (this.dragState.Left + x) - imageWidth;
                                newTop = (this.dragState.Top + y) - imageHeight;
                                width = this.dragState.Width;
                                height = this.dragState.Height;
                                imageWidth = x;
                                imageHeight = y;
                                break;
                        }
                        // The new bounds are used only if width and height are positive and the
                        // whole rectangle lies inside the document area, from documentLeft and
                        // documentTop to documentLeft + documentWidth and documentTop +
                        // documentHeight; otherwise the rectangle keeps its old bounds. For a
                        // move, the previous pointer position has already been updated, so the
                        // rejected movement is dropped rather than applied on the next event.
                        if (((((width > 0.0) & (height > 0.0)) & (newLeft >= this.documentLeft)) & (newTop >= this.documentTop)) && ((newTop + height) <= (this.documentHeight + this.documentTop)))
                        {
                            if ((newLeft + width) <= (this.documentWidth + this.documentLeft))
                            {
                                // Values are rounded to whole pixels before SetBounds, and
                                // UpdateViewRect(false) is called only when the rectangle changed.
                                this.dragState.SetBounds((int) Math.Round(newLeft), (int) Math.Round(newTop), (int) Math.Round(width), (int) Math.Round(height));
                                this.UpdateViewRect(false);
                            }
                        }
                    }
                }
                // Pan-button handling runs independently of the selection part above. The button
                // integer must equal panButton exactly, so a combination of buttons gives a
                // different integer and fails the test.
                if ((button == ((int) this.panButton)) && (this.imageId != 0))
                {
                    // Stretching a new rectangle while printColor is set in area-selection or
                    // auto-zoom mode. imageWidth and imageHeight are not changed in this branch,
                    // so they act as the fixed corner, and the rectangle spans from there to the
                    // pointer, clipped to the document area.
                    if (((this.activeMouseMode == ViewerMouseMode.MouseModeAreaSelection) | (this.activeMouseMode == ViewerMouseMode.MouseModeAutoZoom)) & this.printColor)
                    {
                        // Skipped while dragOutsideX or dragOutsideY is set, though UpdateViewRect
                        // below still runs.
                        if (!this.dragOutsideX & !this.dragOutsideY)
                        {
                            // Pointer right of the fixed x: Left is the fixed x and the width runs
                            // to the pointer, capped at the document's right edge. With fixed x
                            // 100, documentLeft 0, documentWidth 500 and x 650, the width is 400.
                            if (x >= this.imageWidth)
                            {
                                this.dragState.Left = this.imageWidth;
                                if (x <= (this.documentWidth + this.documentLeft))
                                {
                                    this.dragState.Width = (int) Math.Round(Math.Abs((double) (x - this.dragState.Left)));
                                }
                                else
                                {
                                    this.dragState.Width = (int) Math.Round((double) ((this.documentWidth + this.documentLeft) - this.dragState.Left));
                                }
                            }
                            else if (x >= this.documentLeft)
                            {
                                // Pointer between the document's left edge and the fixed x: the
                                // rectangle starts at the pointer and ends at the fixed x.
                                this.dragState.Width = Math.Abs((int) (this.imageWidth - x));
                                this.dragState.Left = x;
                            }
                            else
                            {
                                // Pointer left of the document: the rectangle starts at
                                // documentLeft. With fixed x 100 and documentLeft 20, the width is
                                // 80.
                                this.dragState.Width = (int) Math.Round(Math.Abs((double) (this.imageWidth - this.documentLeft)));
                                this.dragState.Left = (int) Math.Round(this.documentLeft);
                            }
                            // The vertical extent follows the same three cases as the horizontal
                            // one above, against documentTop and documentHeight.
                            if (y >= this.imageHeight)
                            {
                                this.dragState.Top = this.imageHeight;
                                if (y <= (this.documentHeight + this.documentTop))
                                {
                                    this.dragState.Height = (int) Math.Round(Math.Abs((double) (y - this.dragState.Top)));
                                }
                                else
                                {
                                    this.dragState.Height = (int) Math.Round((double) ((this.documentHeight + this.documentTop) - this.dragState.Top));
                                }
                            }
                            else if (y >= this.documentTop)
                            {
                                this.dragState.Height = Math.Abs((int) (this.imageHeight - y));
                                this.dragState.Top = y;
                            }
                            else
                            {
                                this.dragState.Height = (int) Math.Round(Math.Abs((double) (this.imageHeight - this.documentTop)));
                                this.dragState.Top = (int) Math.Round(this.documentTop);
                            }
                        }
                        this.UpdateViewRect(false);
                    }
                    else if ((this.activeMouseMode == ViewerMouseMode.MouseModePan) && this.panActive)
                    {
                        // Pan deltas since the previous move; the document follows the pointer.
                        // Last x 300 and x 280 give deltaX 20, so documentLeft -100 becomes -120 and
                        // the horizontal bar shows 120.
                        int deltaX = this.imageWidth - x;
                        int deltaY = this.imageHeight - y;
                        // A move that leaves the pointer where it was does nothing here.
                        if ((Math.Abs(deltaX) > 0) | (Math.Abs(deltaY) > 0))
                        {
                            double newLeft = this.documentLeft - deltaX;
                            double newTop = this.documentTop - deltaY;
                            // Each axis is applied separately, and only if a scroll range exists
                            // or alwaysShowScrollBars is set, the new offset stays within 0 to
                            // vScrollMax, and the offset actually changes. A pan past the end is
                            // dropped for that axis instead of clamped: with vScrollMax 300,
                            // documentTop -290 and deltaY 20, -newTop would be 310, so the
                            // vertical offset stays.
                            if (((this.vScrollMax > 0) | this.alwaysShowScrollBars) && (((-newTop >= 0.0) & (-newTop <= ((double) this.vScrollMax))) & (newTop != this.documentTop)))
                            {
                                scrolled = true;
                                this.documentTop = newTop;
                                // isEncrypted is cleared while the bar's Value is assigned, so
                                // ApplyVerticalScroll does nothing if it is reached during the
                                // assignment; the offset has already been set here.
                                this.isEncrypted = false;
                                this.VerticalScrollBar.Value = (int) Math.Round((double) -this.documentTop);
                                this.isEncrypted = true;
                            }
                            // The same rules apply to the horizontal axis, checked against
                            // hScrollMax.
                            if (((this.hScrollMax > 0) | this.alwaysShowScrollBars) && (((-newLeft >= 0.0) & (-newLeft <= ((double) this.hScrollMax))) & (newLeft != this.documentLeft)))
                            {
                                scrolled = true;
                                this.documentLeft = newLeft;
                                this.isEncrypted = false;
                                this.HorizontalScrollBar.Value = (int) Math.Round((double) -this.documentLeft);
                                this.isEncrypted = true;
                            }
                            // The previous pointer position is updated even when neither axis
                            // moved, so the next delta is measured from here.
                            this.imageWidth = x;
                            this.imageHeight = y;
                            // Both flags are cleared before the reload, the same way
                            // ApplyVerticalScroll clears isMultiPage and ApplyHorizontalScroll
                            // clears hasAlpha before theirs.
                            this.isMultiPage = false;
                            this.hasAlpha = false;
                            if (scrolled)
                            {
                                // The image is reloaded only when an offset changed.
                                this.LoadImage(0, false);
                            }
                        }
                        // Nothing scrolled but the pointer moved vertically, so in continuous view
                        // the drag has reached the top or bottom and turns the page instead.
                        // Dragging upward (deltaY > 0) goes to the next page; dragging downward goes
                        // to the previous one.
                        if (((!scrolled & this.continuousViewEnabled) && !this.clickPending) && (deltaY != 0))
                        {
                            // Alignment and flip are saved so they can be restored after the page
                            // change.
                            ViewerDocumentAlignment alignment = this.documentAlignment;
                            bool savedFlip = this.flipVertical;
                            // No page turn happens while gifPlaying is set.
                            if (!this.gifPlaying)
                            {
                                if (deltaY > 0)
                                {
                                    if (this.CurrentPage < this.PageCount)
                                    {
                                        // clickPending is set first and the entry test requires it
                                        // clear, so this method turns at most one page until
                                        // something else clears it. panActive is off during
                                        // DisplayNextPage; the top-center alignment shows the new
                                        // page from its top, flipVertical is off and autoFit is on
                                        // just for the call. The saved values then come back, the
                                        // pointer position is reset so the next delta starts here,
                                        // and panning resumes.
                                        this.clickPending = true;
                                        this.panActive = false;
                                        this.documentAlignment = ViewerDocumentAlignment.DocumentAlignmentTopCenter;
                                        this.flipVertical = false;
                                        this.autoFit = true;
                                        this.DisplayNextPage();
                                        this.autoFit = false;
                                        this.documentAlignment = alignment;
                                        this.flipVertical = savedFlip;
                                        this.imageWidth = x;
                                        this.imageHeight = y;
                                        this.panActive = true;
                                    }
                                }
                                else if (this.CurrentPage > 1)
                                {
                                    // Reached with deltaY below zero; on page 1 there is no
                                    // previous page, so nothing happens.
                                    this.clickPending = true;
                                    this.panActive = false;
                                    // Bottom-center alignment shows the previous page from its
                                    // bottom; the other steps mirror the next-page case.
                                    this.documentAlignment = ViewerDocumentAlignment.DocumentAlignmentBottomCenter;
                                    this.flipVertical = false;
                                    this.autoFit = true;
                                    this.DisplayPreviousPage();
                                    this.autoFit = false;
                                    this.documentAlignment = alignment;
                                    this.flipVertical = savedFlip;
                                    this.imageWidth = x;
                                    this.imageHeight = y;
                                    this.panActive = true;
                                }
                            }
                        }
                    }
                }
                // Errors recorded in Err without an exception are reported the same way as thrown
                // ones.
                if (Information.Err().Number > 0)
                {
                    this.lastStatus = TorreZoStatus.GenericError;
                    if (!this.SilentMode)
                    {
                        Interaction.MsgBox("Mouse Move Error: " + Information.Err().Description, MsgBoxStyle.OkOnly, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // SetProjectError fills the VB Err object from the exception so its Description
                // can go in the message; Err is cleared again afterwards.
                ProjectData.SetProjectError(ex);
                if (Information.Err().Number > 0)
                {
                    this.lastStatus = TorreZoStatus.GenericError;
                    if (!this.SilentMode)
                    {
                        Interaction.MsgBox("Mouse Move Error: " + Information.Err().Description, MsgBoxStyle.OkOnly, null);
                    }
                }
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Acts only when enableMouseWheel is set. A negative Delta (the wheel rolled toward the
        /// user) takes the first branch, while zero or positive takes the second. Depending on
        /// mouseWheelMode, it zooms, scrolls by one LargeChange, or changes page.
        /// </summary>
        private void HandleMouseWheel(object sender, MouseEventArgs e)
        {
            bool scroll = false;
            if (this.enableMouseWheel)
            {
                bool savedFlip;
                ViewerDocumentAlignment alignment;
                if (e.Delta < 0)
                {
                    // Rolling toward the user zooms out in zoom mode and shows the next page in
                    // page-change mode.
                    switch (this.mouseWheelMode)
                    {
                        case ViewerMouseWheelMode.MouseWheelModeZoom:
                            this.ZoomOUT();
                            break;

                        case ViewerMouseWheelMode.MouseWheelModeVerticalScroll:
                            // In continuous view with the bar already at vScrollMax, the wheel
                            // moves to the next page instead of scrolling, shown from the top with
                            // flipVertical off and autoFit on for the call; on the last page
                            // nothing happens.
                            if (this.continuousViewEnabled && (this.VerticalScrollBar.Value == this.vScrollMax))
                            {
                                if (this.CurrentPage < this.PageCount)
                                {
                                    alignment = this.documentAlignment;
                                    savedFlip = this.flipVertical;
                                    this.flipVertical = false;
                                    this.documentAlignment = ViewerDocumentAlignment.DocumentAlignmentTopCenter;
                                    this.autoFit = true;
                                    this.DisplayNextPage();
                                    this.autoFit = false;
                                    this.documentAlignment = alignment;
                                    this.flipVertical = savedFlip;
                                }
                            }
                            else
                            {
                                scroll = true;
                            }
                            if (scroll)
                            {
                                // The bar is stepped by LargeChange and clamped to vScrollMax:
                                // with Value 180, LargeChange 50 and vScrollMax 200, it goes to
                                // 200.
                                if ((this.VerticalScrollBar.Value + this.VerticalScrollBar.LargeChange) <= this.vScrollMax)
                                {
                                    this.VerticalScrollBar.Value = this.VerticalScrollBar.Value + this.VerticalScrollBar.LargeChange;
                                }
                                else
                                {
                                    this.VerticalScrollBar.Value = this.vScrollMax;
                                }
                                // ApplyVerticalScroll reads the new position from the bar, so the
                                // bar is set before the call.
                                this.ApplyVerticalScroll(0);
                            }
                            break;

                        case ViewerMouseWheelMode.MouseWheelModePageChange:
                            this.DisplayNextPage();
                            break;
                    }
                }
                else
                {
                    switch (this.mouseWheelMode)
                    {
                        case ViewerMouseWheelMode.MouseWheelModeZoom:
                            this.ZoomIN();
                            break;

                        case ViewerMouseWheelMode.MouseWheelModeVerticalScroll:
                            // At the top in continuous view, the previous page is shown from its
                            // bottom instead of scrolling; on page 1 nothing happens.
                            if (this.continuousViewEnabled && (this.VerticalScrollBar.Value == 0))
                            {
                                if (this.CurrentPage > 1)
                                {
                                    alignment = this.documentAlignment;
                                    this.documentAlignment = ViewerDocumentAlignment.DocumentAlignmentBottomCenter;
                                    savedFlip = this.flipVertical;
                                    this.flipVertical = false;
                                    this.autoFit = true;
                                    this.DisplayPreviousPage();
                                    this.autoFit = false;
                                    this.documentAlignment = alignment;
                                    this.flipVertical = savedFlip;
                                }
                            }
                            else
                            {
                                scroll = true;
                            }
                            if (scroll)
                            {
                                // Stepping up is clamped at 0: Value 30 with LargeChange 50
                                // becomes 0.
                                if ((this.VerticalScrollBar.Value - this.VerticalScrollBar.LargeChange) >= 0)
                                {
                                    this.VerticalScrollBar.Value = this.VerticalScrollBar.Value - this.VerticalScrollBar.LargeChange;
                                }
                                else
                                {
                                    this.VerticalScrollBar.Value = 0;
                                }
                                this.ApplyVerticalScroll(0);
                            }
                            break;

                        case ViewerMouseWheelMode.MouseWheelModePageChange:
                            this.DisplayPreviousPage();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Draws on top of the background, which holds the back-buffer bitmap that HandleResize
        /// assigns. The order is an optional clear, then the selection rectangle, an optional DEMO
        /// label, and finally the GDI line marks stored in frameInfos for the current page.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // The clear runs when no image is displayed or isCached is set, and not while
            // isPrinting is set; the constructor starts with isPrinting true. A transparent
            // BackColor skips the clear so the parent shows through, and isCached is reset so it
            // causes only one clear.
            if (((this.displayedImageId == 0) | this.isCached) & !this.isPrinting)
            {
                if (this.BackColor != Color.Transparent)
                {
                    e.Graphics.Clear(this.BackColor);
                }
                this.isCached = false;
            }
            // The pen is PageScale wide; the path is inset by half that, rounded down, and the
            // size shrinks by the full width, pulling the centered stroke in from the outer
            // bounds. With PageScale 3, Left 10 and Width 100, the path runs from x 11 to 108.
            if (this.IsRect() & !this.isDirty)
            {
                int inset = (int) Math.Round(Conversion.Int((double) (this.dragState.PageScale / 2.0)));
                e.Graphics.DrawRectangle(new Pen(this.dragState.TextColor, (float) this.dragState.PageScale), (float) (this.dragState.Left + inset), (float) (this.dragState.Top + inset), (float) (this.dragState.Width - this.dragState.PageScale), (float) (this.dragState.Height - this.dragState.PageScale));
            }
            if (LicenseChecker.IsDemoMode())
            {
                e.Graphics.DrawString("DEMO", new Font("Arial", 20f, System.Drawing.FontStyle.Bold, GraphicsUnit.Pixel), Brushes.Blue, 1f, 2f);
            }
            double viewerX = 0.0;
            double viewerY = 0.0;
            ColorPalettes.LOGBRUSH logbrush = default(ColorPalettes.LOGBRUSH);
            ColorPalettes.POINTAPI point = default(ColorPalettes.POINTAPI);
            // frameDelay is used as the number of frameInfos entries to draw; at 0, as the
            // constructor sets it, no marks are drawn and no device context is taken.
            if (this.frameDelay > 0)
            {
                // While the HDC is held, GDI calls draw directly, and the Graphics object must not
                // be used until ReleaseHdc below.
                IntPtr hdc = e.Graphics.GetHdc();
                int lastIndex = this.frameDelay - 1;
                for (int i = 0; i <= lastIndex; i++)
                {
                    // Only entries whose Page equals currentPage are drawn.
                    if (this.frameInfos[i].Page == this.currentPage)
                    {
                        // Document coordinates are scaled, x by dragStartY and y by dragStartX,
                        // before conversion to viewer pixels.
                        this.ConvertDocumentToViewer(this.frameInfos[i].Left * this.dragStartY, this.frameInfos[i].Top * this.dragStartX, ref viewerX, ref viewerY);
                        // Each entry's MixMode sets how its line combines with the pixels already
                        // drawn.
                        GdiNative.SetROP2(hdc, (int) this.frameInfos[i].MixMode);
                        // The pen is as wide as the mark's height in viewer pixels, so the line runs
                        // through the middle of the band. A converted top of 20 with Height 4, scale 2
                        // and zoom 1 draws at y 24 with an 8-pixel pen, covering 20 to 28.
                        viewerY = viewerY + ((this.frameInfos[i].Height * this.dragStartX * this.GetBaseZoom() / this.documentResolution) / 2f);
                        // The entry's color is packed by Information.RGB into the COLORREF value
                        // the brush description needs.
                        logbrush.lbColor = Information.RGB((int) this.frameInfos[i].RegionColor.R, (int) this.frameInfos[i].RegionColor.G, (int) this.frameInfos[i].RegionColor.B);
                        logbrush.lbStyle = 0;
                        logbrush.lbHatch = 0;
                        // The pen width is the same converted height used for the vertical offset
                        // above, rounded to whole pixels.
                        IntPtr pen = GdiNative.ExtCreatePen(0x10200, (int) Math.Round((double) (this.frameInfos[i].Height * this.dragStartX * this.GetBaseZoom() / this.documentResolution)), ref logbrush, 0, 0);
                        // The old pen is reselected and the new one deleted after the line, so
                        // each entry creates and frees its own pen and the HDC is returned with
                        // its original pen.
                        IntPtr oldPen = GdiNative.SelectObject(hdc, pen);
                        int y = (int) Math.Round(viewerY);
                        ColorPalettes.POINTAPI lpPoint = point;
                        GdiNative.MoveToEx(hdc, (int) Math.Round(viewerX), y, ref lpPoint);
                        // The line starts at the converted left edge, runs for Width scaled by
                        // dragStartY and the base zoom, and sits at the vertical centre of the
                        // band.
                        GdiNative.LineTo(hdc, ((int) Math.Round(viewerX)) + ((int) Math.Round((double) (this.frameInfos[i].Width * this.dragStartY * this.GetBaseZoom()))), (int) Math.Round(viewerY));
                        GdiNative.SelectObject(hdc, oldPen);
                        GdiNative.DeleteObject(pen);
                    }
                }
                // Released once after the loop, matching the single GetHdc.
                e.Graphics.ReleaseHdc(hdc);
            }
        }

        private void RaiseBeforePrintPage(ref int page, ref int pagesLeft)
        {
            // Copied to a local so that a handler removed on another thread between the check and
            // the call cannot leave a null. The handler receives plain values, so any change it
            // makes does not reach page and pagesLeft.
            BeforePrintPageEventHandler handler = this.beforePrintPageHandler;
            if (handler != null)
            {
                handler(page, pagesLeft);
            }
        }

        /// <summary>
        /// Raises AfterPrintPage the same way RaiseBeforePrintPage raises BeforePrintPage.
        /// </summary>
        private void RaiseAfterPrintPage(ref int page, ref int pagesLeft)
        {
            AfterPrintPageEventHandler handler = this.afterPrintPageHandler;
            if (handler != null)
            {
                handler(page, pagesLeft);
            }
        }

        /// <summary>
        /// Rebuilds the back buffer at the new client size, lays out the scroll bars and corner
        /// box, then reapplies zoom and position. Nothing is rebuilt while either client dimension
        /// is 0. Errors are reported as in HandleMouseMove.
        /// </summary>
        private void HandleResize(object sender, EventArgs e)
        {
            ProjectData.ClearProjectError();
            try
            {
                Rectangle clientRectangle = this.ClientRectangle;
                if (((clientRectangle.Height) > 0) && (this.ClientRectangle.Width > 0))
                {
                    // A PDF document is switched to the custom zoom mode on every resize, before
                    // the zoom is reapplied.
                    if (this.documentType == DocumentType.DocumentTypePDF)
                    {
                        this.zoomMode = ViewerZoomMode.ZoomModeCustom;
                    }
                    int width = this.ClientRectangle.Width;
                    clientRectangle = this.ClientRectangle;
                    // The old bitmap and Graphics are disposed only after the new bitmap has
                    // become BackgroundImage, so BackgroundImage is not left pointing at a
                    // disposed image; the Graphics is disposed first because it draws into the old
                    // bitmap.
                    Image oldBitmap = this.backBitmap;
                    Graphics oldGraphics = this.backGraphics;
                    // The buffer matches the client area and uses 32-bit premultiplied ARGB.
                    this.backBitmap = new Bitmap(width, clientRectangle.Height, 0, PixelFormat.Format32bppPArgb, IntPtr.Zero);
                    this.backGraphics = Graphics.FromImage(this.backBitmap);
                    base.BackgroundImage = this.backBitmap;
                    if (oldGraphics != null)
                    {
                        oldGraphics.Dispose();
                    }
                    if (oldBitmap != null)
                    {
                        oldBitmap.Dispose();
                    }
                    // With an 800 by 600 client area and 17-pixel bars, the vertical bar goes to x
                    // 783 with height 583, the horizontal bar to y 583 with width 783, and the
                    // corner box to (783, 583). Each part is skipped when the client area is no
                    // larger than the other bar.
                    if ((this.ClientRectangle.Height - this.HorizontalScrollBar.Height) > 0)
                    {
                        this.VerticalScrollBar.Left = this.ClientRectangle.Width - this.VerticalScrollBar.Width;
                        this.VerticalScrollBar.Height = this.ClientRectangle.Height - this.HorizontalScrollBar.Height;
                        // BoundsSpecified.Location moves the bar without touching its size, which
                        // the next lines set.
                        this.HorizontalScrollBar.SetBounds(0, this.ClientRectangle.Height - this.HorizontalScrollBar.Height, 0, 0, BoundsSpecified.Location);
                    }
                    if ((this.ClientRectangle.Width - this.VerticalScrollBar.Width) > 0)
                    {
                        this.HorizontalScrollBar.Width = this.ClientRectangle.Width - this.VerticalScrollBar.Width;
                    }
                    // The corner box sits where the two bars meet, using the positions just set.
                    this.CornerPictureBox.SetBounds(this.VerticalScrollBar.Left, this.HorizontalScrollBar.Top, 0, 0, BoundsSpecified.Location);
                    // ApplyZoomAndPosition(0) runs before CalculateMinZoom, with the new buffer
                    // and layout already in place.
                    this.ApplyZoomAndPosition(0);
                    this.CalculateMinZoom();
                }
                if (Information.Err().Number > 0)
                {
                    this.lastStatus = TorreZoStatus.GenericError;
                    if (!this.SilentMode)
                    {
                        Interaction.MsgBox("Resize Error: " + Information.Err().Description, MsgBoxStyle.OkOnly, null);
                    }
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                if (Information.Err().Number > 0)
                {
                    this.lastStatus = TorreZoStatus.GenericError;
                    if (!this.SilentMode)
                    {
                        Interaction.MsgBox("Resize Error: " + Information.Err().Description, MsgBoxStyle.OkOnly, null);
                    }
                }
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// A key down or up saves both bar positions and sets printReverse. The next
        /// ApplyVerticalScroll or ApplyHorizontalScroll then restores these saved positions instead
        /// of applying a scroll.
        /// </summary>
        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            this.printReverse = true;
            this.printDpi = this.VerticalScrollBar.Value;
            this.printScale = this.HorizontalScrollBar.Value;
        }

        /// <summary>
        /// Same as HandleKeyDown, so a key release saves the positions again.
        /// </summary>
        private void HandleKeyUp(object sender, KeyEventArgs e)
        {
            this.printReverse = true;
            this.printDpi = this.VerticalScrollBar.Value;
            this.printScale = this.HorizontalScrollBar.Value;
        }

        private void HandleHorizontalScroll(object sender, ScrollEventArgs e)
        {
            // ApplyHorizontalScroll takes the offset from HorizontalScrollBar.Value.
            this.ApplyHorizontalScroll(e.NewValue);
        }

        private void HandleVerticalScroll(object sender, ScrollEventArgs e)
        {
            // ApplyVerticalScroll takes the offset from VerticalScrollBar.Value.
            this.ApplyVerticalScroll(e.NewValue);
        }

        /// <summary>
        /// Normal case, with printReverse clear: while isEncrypted is set, documentTop becomes
        /// minus the bar's Value (Value 120 gives -120), isMultiPage is cleared, the image is
        /// reloaded and ScrollViewer is raised. After a key event, it instead clears printReverse
        /// and writes both saved positions back with isEncrypted off around each assignment,
        /// leaving isEncrypted true even if it was false on entry.
        /// </summary>
        private void ApplyVerticalScroll(int value)
        {
            if (!this.printReverse)
            {
                if (this.isEncrypted)
                {
                    this.isMultiPage = false;
                    this.documentTop = -this.VerticalScrollBar.Value;
                    this.LoadImage(0, false);
                    ScrollViewerEventHandler handler = this.scrollViewerHandler;
                    if (handler != null)
                    {
                        handler();
                    }
                }
            }
            else
            {
                this.printReverse = false;
                this.isEncrypted = false;
                this.VerticalScrollBar.Value = this.printDpi;
                this.isEncrypted = true;
                this.isEncrypted = false;
                this.HorizontalScrollBar.Value = this.printScale;
                this.isEncrypted = true;
            }
        }

        /// <summary>
        /// Horizontal counterpart: documentLeft follows HorizontalScrollBar.Value and hasAlpha is
        /// cleared. The key-event branch matches ApplyVerticalScroll and restores both bars.
        /// </summary>
        private void ApplyHorizontalScroll(int value)
        {
            if (!this.printReverse)
            {
                if (this.isEncrypted)
                {
                    this.hasAlpha = false;
                    this.documentLeft = -this.HorizontalScrollBar.Value;
                    this.LoadImage(0, false);
                    ScrollViewerEventHandler handler = this.scrollViewerHandler;
                    if (handler != null)
                    {
                        handler();
                    }
                }
            }
            else
            {
                this.printReverse = false;
                this.isEncrypted = false;
                this.VerticalScrollBar.Value = this.printDpi;
                this.isEncrypted = true;
                this.isEncrypted = false;
                this.HorizontalScrollBar.Value = this.printScale;
                this.isEncrypted = true;
            }
        }

        /// <summary>
        /// Runs LoadImage(0, true) once in continuous view. isPrintingDone is set before the call,
        /// so later calls do nothing until it is cleared.
        /// </summary>
        private void RefreshPendingRender(object sender, EventArgs e)
        {
            if (this.continuousView && !this.isPrintingDone)
            {
                this.isPrintingDone = true;
                this.LoadImage(0, true);
            }
        }

        /// <summary>
        /// During gif playback, each call shows frame gifFrameIndex, sets the next interval from
        /// selectedPages for the current page, and advances the index.
        /// </summary>
        private void HandleSlideshowTick(object sender, EventArgs e)
        {
            if (this.gifPlaying)
            {
                // If an ARGB copy exists, it is released, and the image info, zoom and position
                // are reloaded for imageId before the frame is shown.
                if (this.argbCopyId != 0)
                {
                    this.ReleaseArgbCopy();
                    this.LoadImageInfo(this.imageId);
                    this.ApplyZoomAndPosition(this.imageId);
                }
                // flipVertical is forced on only for DisplayPage, and hasAlpha and isMultiPage are
                // put back to their values from before the call.
                bool savedFlip = this.flipVertical;
                bool savedHasAlpha = this.hasAlpha;
                bool savedMultiPage = this.isMultiPage;
                this.flipVertical = true;
                this.DisplayPage(this.gifFrameIndex);
                this.flipVertical = savedFlip;
                this.hasAlpha = savedHasAlpha;
                this.isMultiPage = savedMultiPage;
                // currentPage is 1-based, so it must be at least 1 here to index selectedPages.
                this.SetTimerInterval(this.selectedPages[this.currentPage - 1]);
                this.gifFrameIndex++;
                // The index wraps after pageCount: with 3 pages it goes 1, 2, 3, 1.
                if (this.gifFrameIndex > this.pageCount)
                {
                    this.gifFrameIndex = 1;
                }
            }
        }

        /// <summary>
        /// The handlers are attached and the defaults set before InitializeComponent; the scroll
        /// steps, styles, ResetViewer and temp paths come after it.
        /// </summary>
        public GdViewer()
        {
            this.MouseUp += new MouseEventHandler(this.OnMouseUp);
            this.MouseDown += new MouseEventHandler(this.OnMouseDown);
            this.MouseMove += new MouseEventHandler(this.HandleMouseMove);
            this.MouseWheel += new MouseEventHandler(this.HandleMouseWheel);
            this.Resize += new EventHandler(this.HandleResize);
            this.Load += new EventHandler(this.OnEventIgnored);
            this.gifAnimating = true;
            this.zoomMode = ViewerZoomMode.ZoomMode100;
            this.isZoomLocked = true;
            this.currentZoom = 1.0;
            this.maxZoom = DEFAULT_ZOOM_MAX;
            this.autoScrollEnabled = true;
            this.pageCount = 0;
            this.currentPage = 0;
            // frameIndex 50 and frameCount 1 become the scroll large and small steps after
            // InitializeComponent.
            this.frameIndex = 50;
            this.frameCount = 1;
            this.zoomStep = 0x19;
            this.activeMouseMode = ViewerMouseMode.MouseModePan;
            this.pagePixelWidth = 0;
            this.pagePixelHeight = 0;
            this.dragging = false;
            this.dragStartX = 0f;
            this.dragStartY = 0f;
            this.showScrollBars = false;
            this.allowZoom = false;
            this.copyFileOnOpen = false;
            this.fitWidth = false;
            this.enableMouseWheel = true;
            this.documentAlignment = ViewerDocumentAlignment.DocumentAlignmentMiddleCenter;
            this.documentPosition = ViewerDocumentPosition.DocumentPositionMiddleCenter;
            this.displayQuality = TorreZo.DisplayQuality.DisplayQualityBicubicHQ;
            this.continuousView = false;
            this.flipVertical = false;
            this.mouseWheelMode = ViewerMouseWheelMode.MouseWheelModeZoom;
            this.pdfFormFieldsDisplayed = true;
            this.alwaysShowScrollBars = false;
            this.gamma = 1f;
            this.isGif = true;
            this.continuousViewEnabled = true;
            this.panButton = MouseButton.MouseButtonLeft;
            // isPrinting starts true, which keeps OnPaint from clearing the background.
            this.isPrinting = true;
            this.isDirty = false;
            this.customCursor = false;
            this.rotation = RotateFlipType.RotateNoneFlipNone;
            this.isLoading = false;
            this.isBusy = false;
            this.scaleFactor = 1.0;
            this.dragState = new DragAnchor();
            this.ftpPassiveMode = true;
            this.connectionFlags = 0x1000;
            this.Printer = new PagePrinter();
            // frameDelay 0 means OnPaint draws no line marks.
            this.frameDelay = 0;
            this.frameLoopCount = 0;
            this.keepFrames = true;
            this.isFrameBusy = false;
            FrameCacheModule.Initialize();
            NativeRuntime.Initialize();
            this.InitializeComponent();
            // The scroll steps reach the bars: Maximum is padded by the large step minus one.
            this.ScrollLargeChange = this.frameIndex;
            this.ScrollSmallChange = this.frameCount;
            // UserPaint with OptimizedDoubleBuffer makes the control paint itself through a
            // buffer, and SupportsTransparentBackColor allows the Transparent BackColor that
            // OnPaint checks; UpdateStyles applies these styles.
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.ContainerControl, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.UpdateStyles();
            bool keepDimensions = false;
            this.ResetViewer(false, ref keepDimensions, false, false, false, false);
            // Reading Handle creates the window handle if needed. Conversion.Str puts a leading
            // space before a positive number and Strings.Trim removes it, so a handle of 6699
            // gives the temp folder followed by 6699, and documentPassword gives the same with
            // .pdf appended.
            this.documentPath = ArrayUtils.GetTempFolder() + Strings.Trim(Conversion.Str((object) Math.Abs(this.Handle.ToInt32())));
            this.documentPassword = ArrayUtils.GetTempFolder() + Strings.Trim(Conversion.Str((object) Math.Abs(this.Handle.ToInt32()))) + ".pdf";
        }

        protected override void Dispose(bool disposing)
        {
            // CloseDocument runs only on an explicit dispose when a components container exists;
            // the base dispose runs in every case.
            if (disposing && (this.components != null))
            {
                this.CloseDocument();
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Synchronized accessors lock on the instance, so concurrent adds and removes do not lose
        /// handlers. Delegate.Combine and Remove build a new delegate each time, and removing the
        /// last handler leaves the field null, which is why the raisers check for null.
        /// </summary>
        public event AfterPrintPageEventHandler AfterPrintPage
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.afterPrintPageHandler = (AfterPrintPageEventHandler) System.Delegate.Combine(this.afterPrintPageHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.afterPrintPageHandler = (AfterPrintPageEventHandler) System.Delegate.Remove(this.afterPrintPageHandler, value);
            }
        }

        public event AfterZoomChangeEventHandler AfterZoomChange
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.afterZoomChangeHandler = (AfterZoomChangeEventHandler) System.Delegate.Combine(this.afterZoomChangeHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.afterZoomChangeHandler = (AfterZoomChangeEventHandler) System.Delegate.Remove(this.afterZoomChangeHandler, value);
            }
        }

        public event BeforePrintPageEventHandler BeforePrintPage
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.beforePrintPageHandler = (BeforePrintPageEventHandler) System.Delegate.Combine(this.beforePrintPageHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.beforePrintPageHandler = (BeforePrintPageEventHandler) System.Delegate.Remove(this.beforePrintPageHandler, value);
            }
        }

        public event BeforeZoomChangeEventHandler BeforeZoomChange
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.beforeZoomChangeHandler = (BeforeZoomChangeEventHandler) System.Delegate.Combine(this.beforeZoomChangeHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.beforeZoomChangeHandler = (BeforeZoomChangeEventHandler) System.Delegate.Remove(this.beforeZoomChangeHandler, value);
            }
        }

        public event DataReceivedEventHandler DataReceived
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.dataReceivedHandler = (DataReceivedEventHandler) System.Delegate.Combine(this.dataReceivedHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.dataReceivedHandler = (DataReceivedEventHandler) System.Delegate.Remove(this.dataReceivedHandler, value);
            }
        }

        public event RotationEventHandler Rotation
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.rotationHandler = (RotationEventHandler) System.Delegate.Combine(this.rotationHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.rotationHandler = (RotationEventHandler) System.Delegate.Remove(this.rotationHandler, value);
            }
        }

        /// <summary>
        /// ScrollViewer is raised by ApplyVerticalScroll and ApplyHorizontalScroll after each
        /// scroll-driven reload.
        /// </summary>
        public event ScrollViewerEventHandler ScrollViewer
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.scrollViewerHandler = (ScrollViewerEventHandler) System.Delegate.Combine(this.scrollViewerHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.scrollViewerHandler = (ScrollViewerEventHandler) System.Delegate.Remove(this.scrollViewerHandler, value);
            }
        }
    }
}
