/*
 * Gives callers one place to read and write the pixels of an image, to set up and start printing,
 * and to rotate, resize, scale or add borders to an image, all addressed by an integer image id.
 * The pixel and transform methods forward to filterEngine or FrameCacheModule, and most of them
 * store that call's status in the shared lastStatus field as well as returning it, so a caller can
 * check lastStatus after a method that returns a value. Print settings and print jobs are
 * forwarded to imageState without changes, except for a few range checks. Each rotation and the
 * border method follow the same order of steps: SaveImageState, create a new image, copy the
 * palette, draw the source onto the new image through a graphics id, delete that graphics, and on
 * success RestoreImageState and ReplaceImage.
 */
using App.Rendering;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace TorreZo
{
    public partial class TorreZoImaging
    {
        /// <summary>
        /// Resets the OCR result by dropping the character buffer and zeroing its count together,
        /// so the two never disagree about how many characters are held.
        /// </summary>
        public void OCRTesseractClear()
        {
            ocrCharacters = null;
            ocrCharCount = 0;
        }

        public void OCRTesseractSetPassCount(int PassCount)
        {
            activeImageId = PassCount;
        }

        /// <summary>
        /// Returns the status from ocrEngine.Reinitialize directly and does not copy it into
        /// lastStatus, unlike the pixel and transform methods below.
        /// </summary>
        public TorreZoStatus OCRTesseractReinit()
        {
            return ocrEngine.Reinitialize();
        }

        /// <summary>
        /// Reads a block of 8-bit indexed pixels into arPixels. The image id must be nonzero and
        /// the image must report a bit depth of exactly 8. Otherwise the method returns
        /// UnsupportedPixelFormat or GenericError without touching arPixels. The status is stored
        /// in lastStatus and also returned.
        /// </summary>
        public TorreZoStatus GetPixelArrayByte8bpp(int ImageID, ref byte[] arPixels, int SrcLeft, int SrcTop, int Width, int Height)
        {
            // The RECT carries a size rather than two edges: Bottom receives Height and RightRect
            // receives Width. For SrcLeft 10, SrcTop 20, Width 64 and Height 32, the rect is Left
            // 10, Top 20, Right 64, Bottom 32. A change here must keep that meaning in step with
            // what GetPixelBytes expects.
            ColorPalettes.RECT rect;
            rect.Top = SrcTop;
            rect.Bottom = Height;
            rect.LeftRect = SrcLeft;
            rect.RightRect = Width;
            bool readPixels;
            if (ImageID != 0)
            {
                // Only an 8-bit image gets past this check, so 1-, 4-, 24- and 32-bit images all
                // end with UnsupportedPixelFormat. The integer and ARGB byte variants further down
                // do no depth check at all.
                if (GetBitDepth(ImageID) == 8)
                {
                    readPixels = true;
                    // readPixels is true here. This flag is the only value that differs from the
                    // call in SetPixelArrayByte8bpp, which goes through the same GetPixelBytes
                    // method with false.
                    this.lastStatus = this.filterEngine.GetPixelBytes(ImageID, ref arPixels, ref rect, ref readPixels, PixelFormat.Format8bppIndexed);
                }
                else
                {
                    this.lastStatus = TorreZoStatus.UnsupportedPixelFormat;
                }
            }
            else
            {
                // Id 0 never names an image, so it is rejected before any engine call.
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
        }

        /// <summary>
        /// Mirrors GetPixelArrayByte8bpp and has the same id and bit-depth rules, but passes false
        /// as the flag to GetPixelBytes. arPixels is still passed by ref, and the rect still holds
        /// Width and Height in its Right and Bottom fields.
        /// </summary>
        public TorreZoStatus SetPixelArrayByte8bpp(int ImageID, ref byte[] arPixels, int SrcLeft, int SrcTop, int Width, int Height)
        {
            ColorPalettes.RECT rect;
            rect.Top = SrcTop;
            rect.Bottom = Height;
            rect.LeftRect = SrcLeft;
            rect.RightRect = Width;
            bool readPixels;
            if (ImageID != 0)
            {
                if (GetBitDepth(ImageID) == 8)
                {
                    // False is the only difference from the read path. Setting it to true would
                    // turn this method into a second copy of GetPixelArrayByte8bpp.
                    readPixels = false;
                    this.lastStatus = this.filterEngine.GetPixelBytes(ImageID, ref arPixels, ref rect, ref readPixels, PixelFormat.Format8bppIndexed);
                }
                else
                {
                    this.lastStatus = TorreZoStatus.UnsupportedPixelFormat;
                }
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
        }

        /// <summary>
        /// Reads pixels as one int per pixel through GetArgbPixels. There is no bit-depth check, so
        /// any image with a nonzero id reaches the engine. The rect again holds Width and Height in
        /// RightRect and Bottom.
        /// </summary>
        public TorreZoStatus GetPixelArrayInteger(int ImageID, ref int[] arPixels, int SrcLeft, int SrcTop, int Width, int Height)
        {
            ColorPalettes.RECT rect;
            rect.Top = SrcTop;
            rect.Bottom = Height;
            rect.LeftRect = SrcLeft;
            rect.RightRect = Width;
            bool readPixels;
            if (ImageID != 0)
            {
                readPixels = true;
                // GetArgbPixels with the flag set to true. SetPixelArrayInteger calls the same
                // method with false.
                this.lastStatus = this.filterEngine.GetArgbPixels(ImageID, ref arPixels, ref rect, ref readPixels);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
        }

        /// <summary>
        /// Integer counterpart of SetPixelArrayByte8bpp without a depth check. DstLeft and DstTop
        /// fill the same rect fields that the read methods fill from SrcLeft and SrcTop.
        /// </summary>
        public TorreZoStatus SetPixelArrayInteger(int ImageID, ref int[] arPixels, int DstLeft, int DstTop, int Width, int Height)
        {
            ColorPalettes.RECT rect;
            rect.Top = DstTop;
            rect.Bottom = Height;
            rect.LeftRect = DstLeft;
            rect.RightRect = Width;
            bool readPixels;
            if (ImageID != 0)
            {
                readPixels = false;
                this.lastStatus = this.filterEngine.GetArgbPixels(ImageID, ref arPixels, ref rect, ref readPixels);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
        }

        /// <summary>
        /// Byte-array form of GetPixelArrayInteger. It goes through GetArgbBytes with the flag set
        /// to true, rejects only id 0, and returns the status that also lands in lastStatus.
        /// </summary>
        public TorreZoStatus GetPixelArrayByte(int ImageID, ref byte[] arPixels, int SrcLeft, int SrcTop, int Width, int Height)
        {
            ColorPalettes.RECT rect;
            rect.Top = SrcTop;
            rect.Bottom = Height;
            rect.LeftRect = SrcLeft;
            rect.RightRect = Width;
            bool readPixels;
            if (ImageID != 0)
            {
                readPixels = true;
                this.lastStatus = this.filterEngine.GetArgbBytes(ImageID, ref arPixels, ref rect, ref readPixels);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
        }

        /// <summary>
        /// Byte-array form of SetPixelArrayInteger. It differs from GetPixelArrayByte only in
        /// passing false to GetArgbBytes.
        /// </summary>
        public TorreZoStatus SetPixelArrayByte(int ImageID, ref byte[] arPixels, int DstLeft, int DstTop, int Width, int Height)
        {
            ColorPalettes.RECT rect;
            rect.Top = DstTop;
            rect.Bottom = Height;
            rect.LeftRect = DstLeft;
            rect.RightRect = Width;
            bool readPixels;
            if (ImageID != 0)
            {
                readPixels = false;
                this.lastStatus = this.filterEngine.GetArgbBytes(ImageID, ref arPixels, ref rect, ref readPixels);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
        }

        /// <summary>
        /// Returns a Color rather than a status, so the outcome is left in lastStatus. For id 0 the
        /// result stays default(Color), which is empty with all channels 0, and lastStatus becomes
        /// GenericError.
        /// </summary>
        public Color PixelGetColor(int ImageID, int SrcLeft, int SrcTop)
        {
            Color result = default(Color);
            if (ImageID != 0)
            {
                // result is passed by ref and is filled by GetPixelColor. If that call fails,
                // whatever it leaves in result is returned, and the caller has to check lastStatus
                // to tell a failure from a real pixel.
                this.lastStatus = FrameCacheModule.GetPixelColor(ImageID, SrcLeft, SrcTop, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return result;
        }

        /// <summary>
        /// Writes one pixel through FrameCacheModule and rejects id 0 the same way the other pixel
        /// methods do.
        /// </summary>
        public TorreZoStatus PixelSetColor(int ImageID, int DstLeft, int DstTop, Color PixelColor)
        {
            if (ImageID != 0)
            {
                this.lastStatus = FrameCacheModule.SetPixelColor(ImageID, DstLeft, DstTop, PixelColor);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
        }

        /// <summary>
        /// There is no id-0 check here. The id goes straight to FrameCacheModule, and only
        /// lastStatus shows whether the returned stride, which starts at 0, was filled in.
        /// </summary>
        public int GetStride(int ImageID)
        {
            int result = default(int);
            this.lastStatus = FrameCacheModule.GetStride(ImageID, ref result);
            return result;
        }

        /// <summary>
        /// Like GetStride, this passes any id through. The pointer starts as IntPtr.Zero and is
        /// returned as the call leaves it, so lastStatus must be checked before the pointer is
        /// used.
        /// </summary>
        public IntPtr GetBits(int ImageID)
        {
            IntPtr result = default(IntPtr);
            this.lastStatus = FrameCacheModule.GetScanPointer(ImageID, ref result);
            return result;
        }

        /// <summary>
        /// The color mode is kept as an int inside imageState and cast to and from PrinterColorMode
        /// here. A value outside the enum's members passes through the cast unchanged.
        /// </summary>
        public PrinterColorMode PrintGetColorMode()
        {
            return (PrinterColorMode)imageState.GetColorMode();
        }

        public void PrintSetColorMode(PrinterColorMode ColorMode)
        {
            imageState.SetColorMode((int)ColorMode);
        }

        public string PrintGetDocumentName()
        {
            return imageState.DocumentName;
        }

        public void PrintSetDocumentName(string DocumentName)
        {
            imageState.DocumentName = DocumentName;
        }

        /// <summary>
        /// Returns the bool from SetPaperSource, so a bin number that imageState does not accept
        /// shows up as false rather than through lastStatus.
        /// </summary>
        public bool PrintSetPaperBin(int PaperBin)
        {
            return imageState.SetPaperSource(PaperBin);
        }

        public int PrintGetPaperBin()
        {
            return imageState.GetPaperSourceKind();
        }

        public void PrintSetFromToPage(int FromPage, int ToPage)
        {
            imageState.SetPageRange(FromPage, ToPage);
        }

        public PrintQuality PrintGetQuality()
        {
            return imageState.GetPrintQuality();
        }

        public void PrintSetQuality(PrintQuality Quality)
        {
            imageState.SetPrintQuality(Quality);
        }

        /// <summary>
        /// The print status comes from imageState, not from lastStatus, so it is separate from the
        /// pixel and transform statuses in this class.
        /// </summary>
        public TorreZoStatus PrintGetStat()
        {
            return imageState.GetStatus();
        }

        public void PrintSetCopies(short Copies)
        {
            imageState.SetCopies(Copies);
        }

        public short PrintGetCopies()
        {
            return imageState.GetCopies();
        }

        public void PrintSetDuplexMode(Duplex DuplexMode)
        {
            imageState.SetDuplex(DuplexMode);
        }

        public Duplex PrintGetDuplexMode()
        {
            return imageState.GetDuplex();
        }

        /// <summary>
        /// Only the enum values 1 and 2 are forwarded, as a short. Any other value, including 0,
        /// returns silently and leaves the current orientation in place.
        /// </summary>
        public void PrintSetOrientation(PrinterOrientation Orientation)
        {
            if ((int)Orientation >= 1 && (int)Orientation <= 2)
            {
                imageState.SetOrientation((short)Orientation);
            }
        }

        public PrinterOrientation PrintGetOrientation()
        {
            return (PrinterOrientation)imageState.GetOrientation();
        }

        public string PrintGetActivePrinter()
        {
            return imageState.GetPrinterName();
        }

        /// <summary>
        /// Returns the bool from SelectPrinter, so an unknown printer name is reported to the
        /// caller through the return value.
        /// </summary>
        public bool PrintSetActivePrinter(string PrinterName)
        {
            return imageState.SelectPrinter(PrinterName);
        }

        public int PrintGetPrintersCount()
        {
            return imageState.GetPrinterCount();
        }

        /// <summary>
        /// Looks up an installed printer by number. Together with PrintGetPrintersCount, this lets
        /// a caller list the printers, though the valid range of numbers is left to imageState.
        /// </summary>
        public string PrintGetPrinterName(int PrinterNo)
        {
            return imageState.GetInstalledPrinter(PrinterNo);
        }

        /// <summary>
        /// Overload without an owner window. It forwards null as the owner, with the same fit and
        /// size choices as the two-argument form.
        /// </summary>
        public bool PrintDialog(int ImageID)
        {
            return this.PrintDialog(ImageID, null);
        }

        public bool PrintDialog(int ImageID, IWin32Window owner)
        {
            // Passes false for fit and 0 for all four position and size values. The sized overload
            // sends its real rectangle in those same four slots.
            return imageState.ShowPrintDialog(ImageID, owner, false, 0f, 0f, 0f, 0f);
        }

        public bool PrintDialogFit(int ImageID)
        {
            return this.PrintDialogFit(ImageID, null);
        }

        public bool PrintDialogFit(int ImageID, IWin32Window owner)
        {
            // Same as PrintDialog except that the fit flag is true. The four size values stay 0.
            return imageState.ShowPrintDialog(ImageID, owner, true, 0f, 0f, 0f, 0f);
        }

        public bool PrintDialogBySize(int ImageID, float DstLeft, float DstTop, float Width, float Height)
        {
            return this.PrintDialogBySize(ImageID, null, DstLeft, DstTop, Width, Height);
        }

        public bool PrintDialogBySize(int ImageID, IWin32Window owner, float DstLeft, float DstTop, float Width, float Height)
        {
            // Passes false for fit with the caller's left, top, width and height, so the dialog
            // path prints at an explicit size and place instead of fitting.
            return imageState.ShowPrintDialog(ImageID, owner, false, DstLeft, DstTop, Width, Height);
        }

        /// <summary>
        /// Prints with fit set to false. Id 0 is skipped silently, and no status is set because
        /// imageState.PrintDocument's result is not returned.
        /// </summary>
        public void Print(int ImageID)
        {
            if (ImageID != 0)
            {
                imageState.PrintDocument(ImageID, false);
            }
        }

        /// <summary>
        /// Same as Print but with fit set to true. Id 0 is ignored without any status.
        /// </summary>
        public void PrintFit(int ImageID)
        {
            if (ImageID != 0)
            {
                imageState.PrintDocument(ImageID, true);
            }
        }

        /// <summary>
        /// Sends an explicit rectangle to PrintDocumentWithMargins. As with Print, id 0 does
        /// nothing and nothing is reported.
        /// </summary>
        public void PrintBySize(int ImageID, float DstLeft, float DstTop, float Width, float Height)
        {
            if (ImageID != 0)
            {
                imageState.PrintDocumentWithMargins(ImageID, DstLeft, DstTop, Width, Height);
            }
        }

        /// <summary>
        /// Paper sizes below 1 are dropped without notice. Any value from 1 up is passed on as a
        /// raw kind, so range checking above that is left to imageState.
        /// </summary>
        public void PrintSetStdPaperSize(int PaperSize)
        {
            if (PaperSize >= 1)
            {
                imageState.SetPaperSizeByRawKind(PaperSize);
            }
        }

        /// <summary>
        /// Sends the custom width and height straight through without any checks. The unit is the
        /// one imageState uses for the values that PrintGetPaperWidth and PrintGetPaperHeight
        /// return.
        /// </summary>
        public void PrintSetUserPaperSize(float PaperWidth, float PaperHeight)
        {
            imageState.SetCustomPaperSize(PaperWidth, PaperHeight);
        }

        public float PrintGetPaperHeight()
        {
            return imageState.GetPaperHeight();
        }

        public float PrintGetPaperWidth()
        {
            return imageState.GetPaperWidth();
        }

        public PrintAlignment PrintGetAlignment()
        {
            return imageState.Alignment;
        }

        public void PrintSetAlignment(PrintAlignment Alignment)
        {
            imageState.Alignment = Alignment;
        }

        public void PrintSetAutoRotation(bool AutoRotation)
        {
            imageState.AutoRotate = AutoRotation;
        }

        public int PrintGetPaperSize()
        {
            return imageState.GetPaperSizeKind();
        }

        /// <summary>
        /// Fills both ref arguments from imageState. The values the caller passes in are only
        /// placeholders for the output.
        /// </summary>
        public void PrintGetMargins(ref float LeftMargin, ref float TopMargin)
        {
            imageState.GetHardMargins(ref LeftMargin, ref TopMargin);
        }

        /// <summary>
        /// Handles quarter turns and flips through a single RotateFlipImage call with false as the
        /// last argument. The status goes into lastStatus, and there is no id-0 check here.
        /// </summary>
        public TorreZoStatus Rotate(int ImageID, RotateFlipType Rotation)
        {
            this.lastStatus = FrameCacheModule.RotateFlipImage(ImageID, Rotation, false);
            return this.lastStatus;
        }

        /// <summary>
        /// Rotates by Angle onto a new canvas of the original width and height, so corners that
        /// turn outside the frame are lost. The image is turned about its center because the origin
        /// is moved there first. On success the result goes to ReplaceImage with the original id,
        /// and any failure status is returned.
        /// </summary>
        public TorreZoStatus RotateAnglePreserveDimensions(int ImageID, float Angle)
        {
            ColorPalettes.ColorPalette palette = default(ColorPalettes.ColorPalette);
            bool setupOption;
            if (ImageID != 0)
            {
                // The new image below takes its size and format from imageWidth, imageHeight and
                // pixelFormat, which are read after this call for the same id. Any reordering must
                // keep this call first.
                this.SaveImageState(ImageID);
                IntPtr scan = IntPtr.Zero;
                int newImageID = 0;
                // Creates an empty image of the same size with IntPtr.Zero as the scan pointer.
                // Any status other than OK skips every later step and is returned as it is.
                lastStatus = FrameCacheModule.CreateImage(this.imageWidth, this.imageHeight, 0, this.pixelFormat, scan, ref newImageID, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    // The palette is copied only when the source reports one with at least one
                    // entry. This keeps indexed images mapped to the same colors, while truecolor
                    // images skip the step.
                    if (FrameCacheModule.GetImagePalette(ImageID, ref palette) == TorreZoStatus.OK && palette.Count > 0)
                    {
                        FrameCacheModule.SetImagePalette(newImageID, ref palette);
                    }
                    int graphicsID = 0;

                    lastStatus = FrameCacheModule.GetGraphicsFromImage(newImageID, ref graphicsID, this.pixelFormat, false);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // The exact float values 90, 180 and 270 take the default-quality branch.
                        // Any other angle, including 0, -90 or 450, takes the first branch, which
                        // applies plugin operation 7 and smoothing mode 4.
                        if (Angle != 90f && Angle != 180f && Angle != 270f)
                        {
                            FrameCacheModule.ApplyPluginOperation(graphicsID, 7);
                            FrameCacheModule.SetSmoothingMode(graphicsID, 4);
                        }
                        else
                        {
                            FrameCacheModule.SetDefaultQuality(graphicsID);
                        }
                        // SetDpi receives the angle and 0. Its status gates the rest, so if it
                        // fails nothing is drawn and the graphics is still deleted below.
                        lastStatus = FrameCacheModule.SetDpi(graphicsID, Angle, 0);
                        if (lastStatus == TorreZoStatus.OK)
                        {
                            // Moves the origin to the middle of the canvas. For a 640x480 image
                            // this is (320, 240). With integer division an odd width such as 641
                            // also gives 320.
                            FrameCacheModule.TranslateTransform(graphicsID, this.imageWidth / 2, this.imageHeight / 2, 0);
                            // Draws the source with its top-left at minus half the size, so its
                            // center sits on the moved origin. For 640x480 it is drawn at (-320,
                            // -240) with size 640x480.
                            lastStatus = FrameCacheModule.DrawImage(graphicsID, ImageID, -this.imageWidth / 2, -this.imageHeight / 2, this.imageWidth, this.imageHeight);
                            if (lastStatus == TorreZoStatus.OK)
                            {
                                setupOption = false;
                                // The state saved at the start is applied to the new image with
                                // the option set to false, before the new image replaces the old
                                // one.
                                this.RestoreImageState(newImageID, ref setupOption);
                                ImageID = FrameCacheModule.ReplaceImage(ImageID, newImageID);
                            }
                            else
                            {
                                // On a failed draw the new image is released, and the source id is
                                // left as it was.
                                FrameCacheModule.ReleaseImage(newImageID);
                            }
                        }
                        // The graphics is deleted whenever it was obtained, whether drawing
                        // succeeded or failed, because this call sits outside the inner status
                        // checks.
                        FrameCacheModule.DeleteGraphics(graphicsID);
                    }
                }
            }
            else
            {
                // Id 0 sets GenericError and skips SaveImageState, so the size and format fields
                // are not touched.
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        /// <summary>
        /// Same steps as RotateAnglePreserveDimensions, except that the canvas is cleared to
        /// BackColor before drawing. Corners the rotated image does not cover show that color.
        /// </summary>
        public TorreZoStatus RotateAnglePreserveDimensionsBackColor(int ImageID, float Angle, Color BackColor)
        {
            ColorPalettes.ColorPalette palette = default(ColorPalettes.ColorPalette);
            bool setupOption;
            if (ImageID != 0)
            {
                this.SaveImageState(ImageID);
                IntPtr scan = IntPtr.Zero;
                int newImageID = 0;
                lastStatus = FrameCacheModule.CreateImage(this.imageWidth, this.imageHeight, 0, this.pixelFormat, scan, ref newImageID, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    if (FrameCacheModule.GetImagePalette(ImageID, ref palette) == TorreZoStatus.OK && palette.Count > 0)
                    {
                        FrameCacheModule.SetImagePalette(newImageID, ref palette);
                    }
                    int graphicsID = 0;

                    lastStatus = FrameCacheModule.GetGraphicsFromImage(newImageID, ref graphicsID, this.pixelFormat, false);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        if (Angle != 90f && Angle != 180f && Angle != 270f)
                        {
                            FrameCacheModule.ApplyPluginOperation(graphicsID, 7);
                            FrameCacheModule.SetSmoothingMode(graphicsID, 4);
                        }
                        else
                        {
                            FrameCacheModule.SetDefaultQuality(graphicsID);
                        }
                        // The clear comes after the quality setup and before SetDpi and the draw,
                        // so the drawn image lands on top of the fill. If the clear fails, nothing
                        // is drawn and only the graphics is deleted.
                        lastStatus = FrameCacheModule.ClearGraphics(graphicsID, checked((int)BackColor.ToArgb()));
                        if (lastStatus == TorreZoStatus.OK)
                        {
                            lastStatus = FrameCacheModule.SetDpi(graphicsID, Angle, 0);
                            if (lastStatus == TorreZoStatus.OK)
                            {
                                FrameCacheModule.TranslateTransform(graphicsID, this.imageWidth / 2, this.imageHeight / 2, 0);
                                lastStatus = FrameCacheModule.DrawImage(graphicsID, ImageID, -this.imageWidth / 2, -this.imageHeight / 2, this.imageWidth, this.imageHeight);
                                if (lastStatus == TorreZoStatus.OK)
                                {
                                    setupOption = false;
                                    this.RestoreImageState(newImageID, ref setupOption);
                                    ImageID = FrameCacheModule.ReplaceImage(ImageID, newImageID);
                                }
                                else
                                {
                                    FrameCacheModule.ReleaseImage(newImageID);
                                }
                            }
                        }
                        FrameCacheModule.DeleteGraphics(graphicsID);
                    }
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        /// <summary>
        /// Keeps the original canvas size like RotateAnglePreserveDimensions, but does not move the
        /// origin. Instead it runs the point (width, height) through TransformPoints and uses the
        /// result to place the drawn image.
        /// </summary>
        public TorreZoStatus RotateAnglePreserveDimensionsCenter(int ImageID, float Angle)
        {
            ColorPalettes.ColorPalette palette = default(ColorPalettes.ColorPalette);
            PointF pointF = default(PointF);
            bool setupOption;
            if (ImageID != 0)
            {
                this.SaveImageState(ImageID);
                // The point starts as the full width and height. Its transformed value then sets
                // the draw offset of half that point minus half the image size.
                pointF.X = (float)this.imageWidth;
                pointF.Y = (float)this.imageHeight;
                IntPtr scan = IntPtr.Zero;
                int newImageID = 0;
                lastStatus = FrameCacheModule.CreateImage(this.imageWidth, this.imageHeight, 0, this.pixelFormat, scan, ref newImageID, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    if (FrameCacheModule.GetImagePalette(ImageID, ref palette) == TorreZoStatus.OK && palette.Count > 0)
                    {
                        FrameCacheModule.SetImagePalette(newImageID, ref palette);
                    }
                    int graphicsID = 0;

                    lastStatus = FrameCacheModule.GetGraphicsFromImage(newImageID, ref graphicsID, this.pixelFormat, false);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        if (Angle != 90f && Angle != 180f && Angle != 270f)
                        {
                            FrameCacheModule.ApplyPluginOperation(graphicsID, 7);
                            FrameCacheModule.SetSmoothingMode(graphicsID, 4);
                        }
                        else
                        {
                            FrameCacheModule.SetDefaultQuality(graphicsID);
                        }
                        lastStatus = FrameCacheModule.SetDpi(graphicsID, Angle, 0);
                        if (lastStatus == TorreZoStatus.OK)
                        {
                            // Transforms the single point in place, passing 0 and 2 as the space
                            // arguments and 1 as the point count. It runs after SetDpi, so it
                            // works with whatever state that call left on the graphics.
                            FrameCacheModule.TransformPoints(graphicsID, 0, 2, ref pointF, 1);
                            // The offset is Round(point / 2 - size / 2) on each axis. If the point
                            // came back unchanged as (640, 480) for a 640x480 image, the offsets
                            // are (0, 0). The checked casts throw OverflowException if the result
                            // leaves the int range.
                            lastStatus = FrameCacheModule.DrawImage(graphicsID, ImageID, checked((int)Math.Round((double)pointF.X / 2.0 - unchecked((double)this.imageWidth) / 2.0)), checked((int)Math.Round((double)pointF.Y / 2.0 - unchecked((double)this.imageHeight) / 2.0)), this.imageWidth, this.imageHeight);
                            if (lastStatus == TorreZoStatus.OK)
                            {
                                setupOption = false;
                                this.RestoreImageState(newImageID, ref setupOption);
                                ImageID = FrameCacheModule.ReplaceImage(ImageID, newImageID);
                            }
                            else
                            {
                                FrameCacheModule.ReleaseImage(newImageID);
                            }
                        }
                        FrameCacheModule.DeleteGraphics(graphicsID);
                    }
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        /// <summary>
        /// Combines the background clear of the BackColor variant with the TransformPoints
        /// placement of RotateAnglePreserveDimensionsCenter. The order is quality setup, clear,
        /// SetDpi, TransformPoints and then draw, and each status gates the next step.
        /// </summary>
        public TorreZoStatus RotateAnglePreserveDimensionsCenterBackColor(int ImageID, float Angle, Color BackColor)
        {
            ColorPalettes.ColorPalette palette = default(ColorPalettes.ColorPalette);
            PointF pointF = default(PointF);
            bool setupOption;
            if (ImageID != 0)
            {
                this.SaveImageState(ImageID);
                pointF.X = (float)this.imageWidth;
                pointF.Y = (float)this.imageHeight;
                IntPtr scan = IntPtr.Zero;
                int newImageID = 0;
                lastStatus = FrameCacheModule.CreateImage(this.imageWidth, this.imageHeight, 0, this.pixelFormat, scan, ref newImageID, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    if (FrameCacheModule.GetImagePalette(ImageID, ref palette) == TorreZoStatus.OK && palette.Count > 0)
                    {
                        FrameCacheModule.SetImagePalette(newImageID, ref palette);
                    }
                    int graphicsID = 0;

                    lastStatus = FrameCacheModule.GetGraphicsFromImage(newImageID, ref graphicsID, this.pixelFormat, false);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        if (Angle != 90f && Angle != 180f && Angle != 270f)
                        {
                            FrameCacheModule.ApplyPluginOperation(graphicsID, 7);
                            FrameCacheModule.SetSmoothingMode(graphicsID, 4);
                        }
                        else
                        {
                            FrameCacheModule.SetDefaultQuality(graphicsID);
                        }
                        // Clears to BackColor's ARGB value before any drawing, so the corners of
                        // the fixed-size frame that the rotated image leaves uncovered take that
                        // color.
                        lastStatus = FrameCacheModule.ClearGraphics(graphicsID, checked((int)BackColor.ToArgb()));
                        if (lastStatus == TorreZoStatus.OK)
                        {
                            lastStatus = FrameCacheModule.SetDpi(graphicsID, Angle, 0);
                            if (lastStatus == TorreZoStatus.OK)
                            {
                                FrameCacheModule.TransformPoints(graphicsID, 0, 2, ref pointF, 1);
                                lastStatus = FrameCacheModule.DrawImage(graphicsID, ImageID, checked((int)Math.Round((double)pointF.X / 2.0 - unchecked((double)this.imageWidth) / 2.0)), checked((int)Math.Round((double)pointF.Y / 2.0 - unchecked((double)this.imageHeight) / 2.0)), this.imageWidth, this.imageHeight);
                                if (lastStatus == TorreZoStatus.OK)
                                {
                                    setupOption = false;
                                    this.RestoreImageState(newImageID, ref setupOption);
                                    ImageID = FrameCacheModule.ReplaceImage(ImageID, newImageID);
                                }
                                else
                                {
                                    FrameCacheModule.ReleaseImage(newImageID);
                                }
                            }
                        }
                        FrameCacheModule.DeleteGraphics(graphicsID);
                    }
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        /// <summary>
        /// Rotates onto a canvas enlarged to hold the whole turned image. The new size comes from
        /// the sine and cosine of the angle, and the canvas center, run through TransformPoints,
        /// sets where the source is drawn. The rest of the steps match
        /// RotateAnglePreserveDimensions.
        /// </summary>
        public TorreZoStatus RotateAngle(int ImageID, float Angle)
        {
            ColorPalettes.ColorPalette palette = default(ColorPalettes.ColorPalette);
            bool setupOption;
            if (ImageID != 0)
            {
                this.SaveImageState(ImageID);
                // Angle is multiplied by a fixed factor. The product goes to Math.Sin and
                // Math.Cos, which take radians.
                double value = Angle * 0.017453292538888887;
                // newWidth is |sin|·height + |cos|·width, rounded up, because -Int(-x) is the
                // ceiling when Int floors. For a 100x50 image at 30 degrees this is 0.5·50 +
                // 0.866·100 = 111.6, which becomes 112.
                int newWidth = checked((int)Math.Round(-Microsoft.VisualBasic.Conversion.Int(-(Math.Abs(Math.Sin(value)) * unchecked((double)this.imageHeight) + Math.Abs(Math.Cos(value)) * unchecked((double)this.imageWidth)))));
                // newHeight swaps the roles of width and height. For the same 100x50 image at 30
                // degrees it is 0.5·100 + 0.866·50 = 93.3, which becomes 94.
                int newHeight = checked((int)Math.Round(-Microsoft.VisualBasic.Conversion.Int(-(Math.Abs(Math.Sin(value)) * unchecked((double)this.imageWidth) + Math.Abs(Math.Cos(value)) * unchecked((double)this.imageHeight)))));
                PointF pointF = default(PointF);
                // The point is the canvas center, using Math.Round's default round-half-to-even. A
                // width of 112 gives 56, 111 gives 56 (55.5 rounds up to even) and 113 gives 56
                // (56.5 rounds down to even).
                pointF.X = (float)Math.Round(unchecked((double)newWidth / 2.0), 0);
                pointF.Y = (float)Math.Round(unchecked((double)newHeight / 2.0), 0);
                IntPtr scan = IntPtr.Zero;
                int newImageID = 0;
                // The new image uses the enlarged size but the saved pixelFormat. Only the
                // dimensions change from the original.
                lastStatus = FrameCacheModule.CreateImage(newWidth, newHeight, 0, this.pixelFormat, scan, ref newImageID, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    if (FrameCacheModule.GetImagePalette(ImageID, ref palette) == TorreZoStatus.OK && palette.Count > 0)
                    {
                        FrameCacheModule.SetImagePalette(newImageID, ref palette);
                    }
                    int graphicsID = 0;

                    lastStatus = FrameCacheModule.GetGraphicsFromImage(newImageID, ref graphicsID, this.pixelFormat, false);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        if (Angle != 90f && Angle != 180f && Angle != 270f)
                        {
                            FrameCacheModule.ApplyPluginOperation(graphicsID, 7);
                            FrameCacheModule.SetSmoothingMode(graphicsID, 4);
                        }
                        else
                        {
                            FrameCacheModule.SetDefaultQuality(graphicsID);
                        }
                        lastStatus = FrameCacheModule.SetDpi(graphicsID, Angle, 0);
                        if (lastStatus == TorreZoStatus.OK)
                        {
                            // Transforms the center point in place with the same arguments as the
                            // Center variants. The result is what places the image below.
                            FrameCacheModule.TransformPoints(graphicsID, 0, 2, ref pointF, 1);
                            // Draws the source with its top-left at the transformed center minus
                            // half the source size. If the point stayed at (56, 47) for a 100x50
                            // source, the draw position would be (6, 22).
                            lastStatus = FrameCacheModule.DrawImage(graphicsID, ImageID, checked((int)Math.Round((double)pointF.X + unchecked((double)this.imageWidth) * -0.5)), checked((int)Math.Round((double)pointF.Y + unchecked((double)this.imageHeight) * -0.5)), this.imageWidth, this.imageHeight);
                            if (lastStatus == TorreZoStatus.OK)
                            {
                                setupOption = false;
                                this.RestoreImageState(newImageID, ref setupOption);
                                ImageID = FrameCacheModule.ReplaceImage(ImageID, newImageID);
                            }
                            else
                            {
                                FrameCacheModule.ReleaseImage(newImageID);
                            }
                        }
                        FrameCacheModule.DeleteGraphics(graphicsID);
                    }
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        /// <summary>
        /// Same as RotateAngle, with the enlarged canvas cleared to BackColor first, so the
        /// triangles outside the rotated image take that color.
        /// </summary>
        public TorreZoStatus RotateAngleBackColor(int ImageID, float Angle, Color BackColor)
        {
            ColorPalettes.ColorPalette palette = default(ColorPalettes.ColorPalette);
            bool setupOption;
            if (ImageID != 0)
            {
                this.SaveImageState(ImageID);
                double value = Angle * 0.017453292538888887;
                int newWidth = checked((int)Math.Round(-Microsoft.VisualBasic.Conversion.Int(-(Math.Abs(Math.Sin(value)) * unchecked((double)this.imageHeight) + Math.Abs(Math.Cos(value)) * unchecked((double)this.imageWidth)))));
                int newHeight = checked((int)Math.Round(-Microsoft.VisualBasic.Conversion.Int(-(Math.Abs(Math.Sin(value)) * unchecked((double)this.imageWidth) + Math.Abs(Math.Cos(value)) * unchecked((double)this.imageHeight)))));
                PointF pointF = default(PointF);
                pointF.X = (float)Math.Round(unchecked((double)newWidth / 2.0), 0);
                pointF.Y = (float)Math.Round(unchecked((double)newHeight / 2.0), 0);
                IntPtr scan = IntPtr.Zero;
                int newImageID = 0;
                lastStatus = FrameCacheModule.CreateImage(newWidth, newHeight, 0, this.pixelFormat, scan, ref newImageID, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    if (FrameCacheModule.GetImagePalette(ImageID, ref palette) == TorreZoStatus.OK && palette.Count > 0)
                    {
                        FrameCacheModule.SetImagePalette(newImageID, ref palette);
                    }
                    int graphicsID = 0;

                    lastStatus = FrameCacheModule.GetGraphicsFromImage(newImageID, ref graphicsID, this.pixelFormat, false);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        if (Angle != 90f && Angle != 180f && Angle != 270f)
                        {
                            FrameCacheModule.ApplyPluginOperation(graphicsID, 7);
                            FrameCacheModule.SetSmoothingMode(graphicsID, 4);
                        }
                        else
                        {
                            FrameCacheModule.SetDefaultQuality(graphicsID);
                        }
                        // The clear runs before SetDpi and TransformPoints. A failure here skips
                        // the rotation but still deletes the graphics.
                        lastStatus = FrameCacheModule.ClearGraphics(graphicsID, checked((int)BackColor.ToArgb()));
                        if (lastStatus == TorreZoStatus.OK)
                        {
                            lastStatus = FrameCacheModule.SetDpi(graphicsID, Angle, 0);
                            if (lastStatus == TorreZoStatus.OK)
                            {
                                FrameCacheModule.TransformPoints(graphicsID, 0, 2, ref pointF, 1);
                                lastStatus = FrameCacheModule.DrawImage(graphicsID, ImageID, checked((int)Math.Round((double)pointF.X + unchecked((double)this.imageWidth) * -0.5)), checked((int)Math.Round((double)pointF.Y + unchecked((double)this.imageHeight) * -0.5)), this.imageWidth, this.imageHeight);
                                if (lastStatus == TorreZoStatus.OK)
                                {
                                    setupOption = false;
                                    this.RestoreImageState(newImageID, ref setupOption);
                                    ImageID = FrameCacheModule.ReplaceImage(ImageID, newImageID);
                                }
                                else
                                {
                                    FrameCacheModule.ReleaseImage(newImageID);
                                }
                            }
                        }
                        FrameCacheModule.DeleteGraphics(graphicsID);
                    }
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }

        /// <summary>
        /// Resizes in place. ResizeImage produces a new image id, and only when it reports OK does
        /// ReplaceImage get the original and new ids.
        /// </summary>
        public TorreZoStatus Resize(int ImageID, int NewImageWidth, int NewImageHeight, InterpolationMode InterpolationMode)
        {
            int newImageId = 0;
            // Undefined is passed as the pixel format, with true as the last flag, and the same
            // arguments are used by GetResizedTorreZoImage.
            if (this.ResizeImage(ImageID, ref newImageId, NewImageWidth, NewImageHeight, InterpolationMode, PixelFormat.Undefined, true) == TorreZoStatus.OK)
            {
                ImageID = FrameCacheModule.ReplaceImage(ImageID, newImageId);
            }
            // Returns the lastStatus field rather than the value ResizeImage returned. The two
            // match only if ResizeImage stores its result there.
            return this.lastStatus;
        }

        /// <summary>
        /// Returns the id of a resized copy and leaves the source id in place because ReplaceImage
        /// is not called. result starts at 0 and the status is in lastStatus.
        /// </summary>
        public int GetResizedTorreZoImage(int ImageID, int NewImageWidth, int NewImageHeight, InterpolationMode InterpolationMode)
        {
            int result = 0;
            this.lastStatus = this.ResizeImage(ImageID, ref result, NewImageWidth, NewImageHeight, InterpolationMode, PixelFormat.Undefined, true);
            return result;
        }

        /// <summary>
        /// Fixes the height and works out the width that keeps the aspect ratio, then hands both
        /// sizes to Resize.
        /// </summary>
        public TorreZoStatus ResizeHeightRatio(int ImageID, int NewImageHeight, InterpolationMode InterpolationMode)
        {
            if (ImageID != 0)
            {
                // Width divided by height as doubles. If GetHeight reports 0, the ratio becomes
                // infinity or NaN and the checked conversion below throws OverflowException.
                double aspectRatio = (double)this.GetWidth(ImageID) / (double)this.GetHeight(ImageID);
                // For an 800x600 image and a new height of 300, the ratio is 1.333 and the width
                // is Round(400.0), which gives 400. Half values round to even.
                int newWidth = checked((int)Math.Round(unchecked((double)NewImageHeight * aspectRatio)));
                this.lastStatus = this.Resize(ImageID, newWidth, NewImageHeight, InterpolationMode);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
        }

        /// <summary>
        /// Fixes the width and divides by the same width-to-height ratio to get the height. The
        /// outcome is in lastStatus because Resize's return value is not assigned here.
        /// </summary>
        public TorreZoStatus ResizeWidthRatio(int ImageID, int NewImageWidth, InterpolationMode InterpolationMode)
        {
            if (ImageID != 0)
            {
                double aspectRatio = (double)this.GetWidth(ImageID) / (double)this.GetHeight(ImageID);
                // For an 800x600 image and a new width of 200, the height is Round(200 / 1.333),
                // which gives 150.
                int newHeight = checked((int)Math.Round(unchecked((double)NewImageWidth / aspectRatio)));
                this.Resize(ImageID, NewImageWidth, newHeight, InterpolationMode);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
        }

        /// <summary>
        /// Resizes both sides by ScalePercent / 100. An id of 0, or a percent of 0 or less, skips
        /// the work and returns whatever lastStatus already held.
        /// </summary>
        public TorreZoStatus Scale(int ImageID, float ScalePercent, InterpolationMode InterpolationMode)
        {
            if (ImageID != 0 && ScalePercent > 0f)
            {
                // Each side is Round(size × percent / 100), computed in float. For example,
                // 640x480 at 50 becomes 320x240, and 101x51 at 50 becomes Round(50.5) = 50 by
                // Round(25.5) = 26 with half-to-even rounding.
                this.Resize(ImageID, checked((int)Math.Round(unchecked((double)(this.GetWidth(ImageID) * (ScalePercent / 100f))))), checked((int)Math.Round(unchecked((double)(this.GetHeight(ImageID) * (ScalePercent / 100f))))), InterpolationMode);
            }
            return this.lastStatus;
        }

        /// <summary>
        /// Grows the canvas by BorderWidth on every side and draws the original at (BorderWidth,
        /// BorderWidth). Unless BorderColor equals Color.Black, it then paints four rectangles in
        /// BorderColor over the margin.
        /// </summary>
        public TorreZoStatus AddBorders(int ImageID, int BorderWidth, Color BorderColor)
        {
            ColorPalettes.ColorPalette palette = default(ColorPalettes.ColorPalette);
            bool setupOption;
            if (ImageID != 0)
            {
                this.SaveImageState(ImageID);
                PixelFormat sourceFormat = default(PixelFormat);
                // The new canvas uses the source's own pixel format read here, while the graphics
                // below is requested with the pixelFormat field.
                lastStatus = FrameCacheModule.GetPixelFormat(ImageID, ref sourceFormat);
                if (lastStatus == TorreZoStatus.OK)
                {
                    IntPtr scan = IntPtr.Zero;
                    int newImageID = 0;
                    // Adds two border widths to each dimension, with checked overflow. For a
                    // 100x80 source with BorderWidth 5, the canvas is 110x90.
                    lastStatus = FrameCacheModule.CreateImage(checked(this.GetWidth(ImageID) + BorderWidth * 2), checked(this.GetHeight(ImageID) + BorderWidth * 2), 0, sourceFormat, scan, ref newImageID, false);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        if (FrameCacheModule.GetImagePalette(ImageID, ref palette) == TorreZoStatus.OK && palette.Count > 0)
                        {
                            FrameCacheModule.SetImagePalette(newImageID, ref palette);
                        }
                        int graphicsID = 0;

                        lastStatus = FrameCacheModule.GetGraphicsFromImage(newImageID, ref graphicsID, this.pixelFormat, false);
                        if (lastStatus == TorreZoStatus.OK)
                        {
                            FrameCacheModule.SetDefaultQuality(graphicsID);
                            // Draws the source at its original size, offset by the border width,
                            // which leaves a band BorderWidth wide around it that is not drawn on.
                            lastStatus = FrameCacheModule.DrawImage(graphicsID, ImageID, BorderWidth, BorderWidth, this.GetWidth(ImageID), this.GetHeight(ImageID));
                            if (lastStatus == TorreZoStatus.OK)
                            {
                                setupOption = false;
                                this.RestoreImageState(newImageID, ref setupOption);
                                ImageID = FrameCacheModule.ReplaceImage(ImageID, newImageID);
                            }
                            FrameCacheModule.DeleteGraphics(graphicsID);
                        }
                    }
                }
                // Color equality also compares whether a color is a named known color, so a black
                // made with Color.FromArgb is not equal to Color.Black and still gets painted. For
                // Color.Black the margin keeps whatever pixels the new image was created with.
                if (lastStatus == TorreZoStatus.OK && BorderColor != Color.Black)
                {
                    // Top band across the full width that GetWidth now reports, BorderWidth rows
                    // high. For a 110x90 result with BorderWidth 5, it is (0, 0, 110, 5).
                    lastStatus = this.DrawFilledRectangle(ImageID, 0, 0, this.GetWidth(ImageID), BorderWidth, BorderColor, false);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // Bottom band starting BorderWidth above the reported height, which for
                        // 110x90 is (0, 85, 110, 5). Each band runs only if the one before it
                        // succeeded.
                        lastStatus = this.DrawFilledRectangle(ImageID, 0, checked(this.GetHeight(ImageID) - BorderWidth), this.GetWidth(ImageID), BorderWidth, BorderColor, false);
                        if (lastStatus == TorreZoStatus.OK)
                        {
                            // Left band between the top and bottom bands, so corners are not
                            // painted twice. For 110x90 it is (0, 5, 5, 80).
                            lastStatus = this.DrawFilledRectangle(ImageID, 0, BorderWidth, BorderWidth, checked(this.GetHeight(ImageID) - BorderWidth * 2), BorderColor, false);
                            if (lastStatus == TorreZoStatus.OK)
                            {
                                // Right band, for 110x90 (105, 5, 5, 80). After this the four
                                // bands together cover the whole margin exactly once.
                                lastStatus = this.DrawFilledRectangle(ImageID, checked(this.GetWidth(ImageID) - BorderWidth), BorderWidth, BorderWidth, checked(this.GetHeight(ImageID) - BorderWidth * 2), BorderColor, false);
                            }
                        }
                    }
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }
    }
}
