/*
 * Draws EAN-13 barcodes, composites one image into another (scaled, faded, color-keyed,
 * polygon-clipped, combined byte by byte with an operator, or skewed), and strokes arcs, Bézier
 * curves and circles. Images are addressed by integer ids, and an id of 0 is rejected with
 * GenericError. Every public method reports through the shared lastStatus field: each step runs
 * only while it still holds OK, and the final value is returned. Graphics contexts, pens, paths,
 * regions and temporary images are released after their drawing step, in reverse order of
 * creation. For barcodes, the code is validated or completed and then encoded into a symbol
 * pattern. DrawEanBars paints that pattern, and CalculateEanWidth walks the same pattern to
 * measure it.
 */
using App.Rendering;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using VbOperators = Microsoft.VisualBasic.CompilerServices.Operators;
using Operators = TorreZo.Operator;

namespace TorreZo
{
    public partial class TorreZoImaging : TorreZoImaging._TorreZoImaging
    {
        // Draw an EAN13 barcode at a specified location in a TorreZo image
        public TorreZoStatus BarCodeDrawEAN13(int ImageID, string Code, int DstLeft, int DstTop, int Height, float FontSize, Color PenColor)
        {
            // A fresh encoder is created on every call and is used both to check or complete the
            // code and to turn it into the bar pattern.
            BarCodeEncoder encoder = new BarCodeEncoder();
            string EAN13Code;
            int BarWidth;
            if (ImageID != 0)
            {
                // Surrounding spaces are trimmed before the length test, so " 590123412345 "
                // counts as 12 characters and is accepted. Any other length below 12 or above 13
                // stops here with InvalidBarCode.
                Code = Strings.Trim(Code);
                if (Strings.Len(Code) < 12 | Strings.Len(Code) > 13)
                {
                    lastStatus = TorreZoStatus.InvalidBarCode;
                }
                else
                {
                    // A 13-character code must already pass the encoder's validity test. A
                    // 12-character code instead gets a check digit appended and is taken as OK, so
                    // Code is 13 characters whenever encoding starts.
                    if (Strings.Len(Code) == 13)
                    {
                        // IIf evaluates both branches and returns an object, hence the conversion
                        // to int followed by the cast back to the status enum.
                        lastStatus = (TorreZoStatus)Conversions.ToInteger(Interaction.IIf(encoder.IsValidEan13(Code), TorreZoStatus.OK, TorreZoStatus.InvalidBarCode));
                    }
                    else
                    {
                        // The completed code replaces Code, so the text printed under the bars
                        // also shows the appended digit.
                        Code = encoder.AddEan13CheckDigit(ref Code);
                        lastStatus = TorreZoStatus.OK;
                    }
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // The resulting pattern is read symbol by symbol in DrawEanBars: '0' and
                        // '1' are one bar width each, and '-' and '+' change the bar height.
                        EAN13Code = encoder.EncodeEan13(Code);
                        // The bar width is one pixel per 35 pixels of height, using Math.Round's
                        // default rounding to even. Height 70 gives 2 and height 105 gives 3,
                        // while height 17 gives 0.49, which rounds to 0 and is then raised to the
                        // minimum of 1.
                        BarWidth = (int)Math.Round(Math.Round(Height / 35.0));
                        if (BarWidth == 0)
                        {
                            BarWidth = 1;
                        }
                        // With text enabled, the guard extension is a tenth of the height
                        // converted to int, for example 7 for height 70. This is the amount that
                        // '-' takes off later bars. With FontSize 0 the extension is 0, so every
                        // bar keeps the full height and nothing is left clear for digits.
                        DrawEanBars(ImageID, ref EAN13Code, PenColor, BarWidth, Conversions.ToInteger(Interaction.IIf(FontSize > 0, Height / 10.0, 0)), Height, DstLeft, DstTop);
                        if (FontSize > 0)
                        {
                            // Digits are drawn at 90% of the height, inside the strip cleared by
                            // the shortened bars. The first digit sits 9 bar widths left of the
                            // barcode, digits 2–7 start 2 bar widths in, and digits 8–13 start 48
                            // bar widths in. For example, with DstLeft 100 and BarWidth 2 the
                            // three pieces start at x 82, 104 and 196.
                            DrawText(ImageID, Strings.Mid(Code, 1, 1), DstLeft - BarWidth * 9, (int)Math.Round(DstTop + Height * 0.9), FontSize, FontStyle.FontStyleRegular, PenColor, "Arial", true);
                            DrawText(ImageID, Strings.Mid(Code, 2, 6), DstLeft + BarWidth * 2, (int)Math.Round(DstTop + Height * 0.9), FontSize, FontStyle.FontStyleRegular, PenColor, "Arial", true);
                            DrawText(ImageID, Strings.Mid(Code, 8), DstLeft + 48 * BarWidth, (int)Math.Round(DstTop + Height * 0.9), FontSize, FontStyle.FontStyleRegular, PenColor, "Arial", true);
                        }
                    }
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            // The result is whatever the last executed step left in lastStatus, including the
            // text-drawing calls when FontSize is positive.
            return lastStatus;
        }
        // Retrieve the width of the image containing the generated EAN13 barcode
        public int BarCodeGetWidthEAN13(int ImageID, string Code, int Height)
        {
            // Repeats the validation and encoding path of BarCodeDrawEAN13 without drawing
            // anything. The return value stays 0 on every failure path, and the reason is in
            // lastStatus.
            BarCodeEncoder encoder = new BarCodeEncoder();
            string EAN13Code;
            int BarWidth;
            int barCodeGetWidthEAN13Result = default;

            if (ImageID != 0)
            {
                Code = Strings.Trim(Code);
                if (Strings.Len(Code) < 12 | Strings.Len(Code) > 13)
                {
                    lastStatus = TorreZoStatus.InvalidBarCode;
                }
                else
                {
                    if (Strings.Len(Code) == 13)
                    {
                        lastStatus = (TorreZoStatus)Conversions.ToInteger(Interaction.IIf(encoder.IsValidEan13(Code), TorreZoStatus.OK, TorreZoStatus.InvalidBarCode));
                    }
                    else
                    {
                        Code = encoder.AddEan13CheckDigit(ref Code);
                        lastStatus = TorreZoStatus.OK;
                    }
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        EAN13Code = encoder.EncodeEan13(Code);
                        // The bar width is derived exactly as in the drawing method, so the
                        // measured width matches what BarCodeDrawEAN13 would paint for the same
                        // height.
                        BarWidth = (int)Math.Round(Math.Round(Height / 35.0));
                        if (BarWidth == 0)
                        {
                            BarWidth = 1;
                        }
                        // ImageID is only checked for being non-zero; the measurement itself never
                        // reads the image.
                        barCodeGetWidthEAN13Result = CalculateEanWidth(EAN13Code, BarWidth, Height);
                    }
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            encoder = null;
            return barCodeGetWidthEAN13Result;
        }
        /// <summary>
        /// Walks the pattern from position 1 (VB string functions are 1-based) while x advances
        /// across the image. Consecutive '1' symbols are merged into a single rectangle. height is
        /// a by-value copy, so the '-' and '+' adjustments stay inside this call.
        /// </summary>
        private void DrawEanBars(int imageId, ref string pattern, System.Drawing.Color color, int barWidth, int guardExtension, int height, int left, int top)
        {
            // A failed check only records InvalidLicense in lastStatus; the drawing loop below
            // runs either way.
            if (!LicenseChecker.IsLicensed())
                lastStatus = TorreZoStatus.InvalidLicense;

            string symbol = null;
            int length = Strings.Len(pattern);
            int x = left;
            var position = 1;
            while (position <= length)
            {
                symbol = Strings.Mid(pattern, position, 1);
                if (VbOperators.CompareString(symbol, "-", false) == 0)
                {
                    // '-' shortens every following bar by guardExtension until a '+' adds it back.
                    // Neither symbol moves x.
                    height = height - guardExtension;
                    position = position + 1;
                }
                else if (VbOperators.CompareString(symbol, "+", false) == 0)
                {
                    height = height + guardExtension;
                    position = position + 1;
                }
                else if (VbOperators.CompareString(symbol, "0", false) == 0)
                {
                    // A '0' is an empty module: x moves on by one bar width and nothing is
                    // painted.
                    x = x + barWidth;
                    position = position + 1;
                }
                else if (VbOperators.CompareString(symbol, "1", false) == 0)
                {
                    var runLength = 0;
                    // Strings.Mid returns an empty string once the position passes the end of the
                    // pattern, which ends a run of '1' symbols that reaches the last character.
                    while (VbOperators.CompareString(Strings.Mid(pattern, position, 1), "1", false) == 0)
                    {
                        runLength = runLength + 1;
                        position = position + 1;
                    }
                    // One rectangle covers the whole run. For example, "0110" with barWidth 2 and
                    // left 10 skips to x 12, fills x 12–16 as a single 4-pixel bar, and leaves x
                    // at 16.
                    DrawFilledRectangle(imageId, x, top, barWidth * runLength, height, color, false);
                    x = x + barWidth * runLength;
                }
            }
        }

        /// <summary>
        /// Mirrors DrawEanBars' walk but only adds widths. '-' and '+' take no horizontal space.
        /// Leading '0' modules are counted, but trailing ones are removed at the end, so the width
        /// stops at the right edge of the last bar. The height parameter does not enter the
        /// calculation.
        /// </summary>
        private int CalculateEanWidth(string pattern, int barWidth, int height)
        {
            string symbol;
            int actualStrLen = Strings.Len(pattern);
            int width = 0;
            int position = 1;
            // This holds the width of the '0' modules since the last bar. Each run of '1' resets
            // it to 0.
            int trailingSpace = 0;
            while (position <= actualStrLen)
            {
                symbol = Strings.Mid(pattern, position, 1);
                if (VbOperators.CompareString(symbol, "-", false) == 0)
                {
                    position++;
                }
                else if (VbOperators.CompareString(symbol, "+", false) == 0)
                {
                    position++;
                }
                else if (VbOperators.CompareString(symbol, "0", false) == 0)
                {
                    width = width + barWidth;
                    position++;
                    trailingSpace = trailingSpace + barWidth;
                }
                else if (VbOperators.CompareString(symbol, "1", false) == 0)
                {
                    trailingSpace = 0;
                    var runLength = 0;
                    while (VbOperators.CompareString(Strings.Mid(pattern, position, 1), "1", false) == 0)
                    {
                        runLength++;
                        position++;
                    }
                    width = width + barWidth * runLength;
                }
            }
            // Example: "1010" with barWidth 2 adds up 2+2+2+2 = 8 with a trailing space of 2, so
            // the result is 6.
            return width - trailingSpace;
        }
        // Draw a TorreZo image into another TorreZo image with an applied transparency effect
        public TorreZoStatus DrawTorreZoImageTransparency(int SrcImage, int DstImage, int Transparency, int DstLeft, int DstTop, int DstWidth, int DstHeight, InterpolationMode InterpolationMode)
        {
            // Stays 0 if a size query fails, but the method stops before using it in that case.
            int SrcImageHeight = default;
            int SrcImageWidth = default;
            int tempImageID;
            if (!(SrcImage == 0) & !(DstImage == 0))
            {
                lastStatus = FrameCacheModule.GetHeight(SrcImage, ref SrcImageHeight);
                if (lastStatus == TorreZoStatus.OK)
                {
                    lastStatus = FrameCacheModule.GetWidth(SrcImage, ref SrcImageWidth);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // The alpha change is applied to a 32bpp premultiplied-ARGB clone, so the
                        // source image itself is left unaltered. The following check reads
                        // lastStatus, not the returned id.
                        tempImageID = CreateClonedTorreZoImage32BppPARGB(SrcImage);
                        if (lastStatus == TorreZoStatus.OK)
                        {
                            // The transparency value is passed negated to SetTransparency.
                            lastStatus = SetTransparency(tempImageID, -Transparency);
                            if (lastStatus == TorreZoStatus.OK)
                            {
                                // The whole source, 0,0 to its full width and height, is scaled
                                // into the destination rectangle with the given interpolation.
                                lastStatus = FrameCacheModule.DrawImageRect(DstImage, tempImageID, DstLeft, DstTop, DstWidth, DstHeight, 0, 0, SrcImageWidth, SrcImageHeight, InterpolationMode);
                            }
                            // The clone is released whether SetTransparency or the draw succeeded
                            // or failed.
                            ReleaseTorreZoImage(tempImageID);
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
        // Draw a TorreZo image into another TorreZo image with a specific color rendered transparent
        public TorreZoStatus DrawTorreZoImageTransparencyColor(int SrcImage, int DstImage, Color TransparentColor, int DstLeft, int DstTop, int DstWidth, int DstHeight, InterpolationMode InterpolationMode)
        {
            // Uses a fixed threshold of 100 for the color match.
            return DrawTorreZoImageTransparencyColor(SrcImage, DstImage, TransparentColor, 100f, DstLeft, DstTop, DstWidth, DstHeight, InterpolationMode);
        }
        // Draw a TorreZo image into another TorreZo image with a specific color rendered transparent and a customized threshold
        public TorreZoStatus DrawTorreZoImageTransparencyColor(int SrcImage, int DstImage, Color TransparentColor, float Threshold, int DstLeft, int DstTop, int DstWidth, int DstHeight, InterpolationMode InterpolationMode)
        {
            int SrcImageHeight = default;
            int SrcImageWidth = default;
            int TempImageID;
            if (!(SrcImage == 0) & !(DstImage == 0))
            {
                lastStatus = FrameCacheModule.GetHeight(SrcImage, ref SrcImageHeight);
                if (lastStatus == TorreZoStatus.OK)
                {
                    lastStatus = FrameCacheModule.GetWidth(SrcImage, ref SrcImageWidth);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        TempImageID = CreateClonedTorreZoImage32BppPARGB(SrcImage);
                        if (lastStatus == TorreZoStatus.OK)
                        {
                            // The color key and threshold are applied to the cloned copy only.
                            // Drawing and release then follow the same steps as in
                            // DrawTorreZoImageTransparency.
                            lastStatus = SetTransparencyColor(TempImageID, TransparentColor, Threshold);
                            if (lastStatus == TorreZoStatus.OK)
                            {
                                lastStatus = FrameCacheModule.DrawImageRect(DstImage, TempImageID, DstLeft, DstTop, DstWidth, DstHeight, 0, 0, SrcImageWidth, SrcImageHeight, InterpolationMode);
                            }
                            ReleaseTorreZoImage(TempImageID);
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
        // Draw a TorreZo image into another TorreZo image clipped to a polygon
        public TorreZoStatus DrawTorreZoImageClipped(int SrcImage, int DstImage, Point[] arPoints)
        {
            int arPointsSize;
            Point[] arPointsLocal;
            int i;
            int LLimit;
            int ULimit;
            int lngLoop;
            int graphicsHandle = default;
            int pathHandle = default;
            int regionHandle = default;
            int SrcImageWidth = default;
            int SrcImageHeigth = default;
            if (!(SrcImage == 0) & !(DstImage == 0))
            {
                // Gives the element count. A polygon needs at least 3 points, so 0, 1 or 2 points
                // end with InvalidParameter.
                arPointsSize = Information.UBound(arPoints, 1) - Information.LBound(arPoints, 1) + 1;
                if (arPointsSize > 2)
                {
                    // Allocates arPointsSize elements, indexed from 0, to receive a point-by-point
                    // copy of the caller's array.
                    arPointsLocal = new Point[arPointsSize - 1 + 1];
                    i = 0;
                    LLimit = Information.LBound(arPoints, 1);
                    ULimit = Information.UBound(arPoints, 1);
                    for (lngLoop = LLimit; lngLoop <= ULimit; lngLoop++)
                    {
                        arPointsLocal[i].X = arPoints[lngLoop].X;
                        arPointsLocal[i].Y = arPoints[lngLoop].Y;
                        i++;
                    }
                    // All drawing goes through a graphics context on the destination. Each later
                    // step needs the previous one OK, and only the handles that were actually
                    // created are deleted.
                    lastStatus = FrameCacheModule.GetGraphicsFromImage(DstImage, ref graphicsHandle, PixelFormat.Undefined, false);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // Called with mode 0 on the graphics context before any drawing.
                        lastStatus = FrameCacheModule.ApplyPluginOperation(graphicsHandle, 0);
                        if (lastStatus == TorreZoStatus.OK)
                        {
                            lastStatus = FrameCacheModule.CreatePath(0, ref pathHandle);
                            if (lastStatus == TorreZoStatus.OK)
                            {
                                // The polygon is passed as a reference to its first element plus a
                                // count. This depends on arPointsLocal being one contiguous array
                                // holding exactly arPointsSize points.
                                lastStatus = FrameCacheModule.AddPathPolygon(pathHandle, ref arPointsLocal[0], arPointsSize);
                                if (lastStatus == TorreZoStatus.OK)
                                {
                                    lastStatus = FrameCacheModule.CreateRegionFromPath(pathHandle, ref regionHandle);
                                    if (lastStatus == TorreZoStatus.OK)
                                    {
                                        // Installs the region built from the polygon as the clip,
                                        // so later drawing on this context only shows inside the
                                        // polygon.
                                        lastStatus = FrameCacheModule.SetClipRegion(graphicsHandle, regionHandle, 1);
                                        if (lastStatus == TorreZoStatus.OK)
                                        {
                                            FrameCacheModule.GetWidth(SrcImage, ref SrcImageWidth);
                                            FrameCacheModule.GetHeight(SrcImage, ref SrcImageHeigth);
                                            // The source is drawn unscaled at the destination's
                                            // origin. Polygon points are therefore destination
                                            // coordinates, and only the part of the source lying
                                            // under the polygon appears.
                                            lastStatus = FrameCacheModule.DrawImageRectI(graphicsHandle, SrcImage, 0, 0, SrcImageWidth, SrcImageHeigth);
                                        }
                                        // Cleanup runs in reverse order of creation: the region
                                        // here, then the path, then the graphics context.
                                        FrameCacheModule.DeleteRegion(regionHandle);
                                    }
                                }
                                FrameCacheModule.DeletePath(pathHandle);
                            }
                        }
                        FrameCacheModule.DeleteGraphics(graphicsHandle);
                    }
                }
                else
                {
                    lastStatus = TorreZoStatus.InvalidParameter;
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            arPointsLocal = null;
            return lastStatus;
        }
        // Take a TorreZo image and draw it into another TorreZo image
        public TorreZoStatus DrawTorreZoImage(int SrcImage, int DstImage, int DstLeft, int DstTop, int DstWidth, int DstHeight, InterpolationMode InterpolationMode)
        {
            int SrcImageHeight = default;
            int SrcImageWidth = default;
            if (!(SrcImage == 0) & !(DstImage == 0))
            {
                lastStatus = FrameCacheModule.GetHeight(SrcImage, ref SrcImageHeight);
                if (lastStatus == TorreZoStatus.OK)
                {
                    lastStatus = FrameCacheModule.GetWidth(SrcImage, ref SrcImageWidth);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // Draws the full source extent into the destination rectangle by
                        // delegating to DrawTorreZoImageRect.
                        lastStatus = DrawTorreZoImageRect(SrcImage, DstImage, DstLeft, DstTop, DstWidth, DstHeight, 0, 0, SrcImageWidth, SrcImageHeight, InterpolationMode);
                    }
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }
        // Take a rectangular cut within a TorreZo image and draw it into another TorreZo image
        public TorreZoStatus DrawTorreZoImageRect(int SrcImage, int DstImage, int DstLeft, int DstTop, int DstWidth, int DstHeight, int SrcLeft, int SrcTop, int SrcWidth, int SrcHeight, InterpolationMode InterpolationMode)
        {
            // FrameCacheModule takes the destination id first and the source id second, the
            // reverse of this method's parameters. This method does not set lastStatus itself;
            // callers in this file store the returned value.
            return FrameCacheModule.DrawImageRect(DstImage, SrcImage, DstLeft, DstTop, DstWidth, DstHeight, SrcLeft, SrcTop, SrcWidth, SrcHeight, InterpolationMode);
        }
        // Draw a TorreZo image into another TorreZo image with a logical operator applied
        public TorreZoStatus DrawTorreZoImageOP(int SrcImage, int DstImage, int DstLeft, int DstTop, int DstWidth, int DstHeight, Operators Op, InterpolationMode InterpolationMode)
        {
            int SrcImageHeight = default;
            int SrcImageWidth = default;
            if (!(SrcImage == 0) & !(DstImage == 0))
            {
                lastStatus = FrameCacheModule.GetHeight(SrcImage, ref SrcImageHeight);
                if (lastStatus == TorreZoStatus.OK)
                {
                    lastStatus = FrameCacheModule.GetWidth(SrcImage, ref SrcImageWidth);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // Passes the full source extent to DrawTorreZoImageOPRect, which performs
                        // the per-byte combination.
                        lastStatus = DrawTorreZoImageOPRect(SrcImage, DstImage, DstLeft, DstTop, DstWidth, DstHeight, 0, 0, SrcImageWidth, SrcImageHeight, Op, InterpolationMode);
                    }
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }
        // Draw a rectangular cut within a TorreZo image into another TorreZo image with a logical operator applied
        public TorreZoStatus DrawTorreZoImageOPRect(int SrcImage, int DstImage, int DstLeft, int DstTop, int DstWidth, int DstHeight, int SrcLeft, int SrcTop, int SrcWidth, int SrcHeight, Operators Op, InterpolationMode InterpolationMode)
        {
            // These one-byte arrays are only placeholders. GetArgbBytes receives them by ref to
            // fill on read.
            byte[] srcBytes = new byte[1];
            byte[] dstBytes = new byte[1];
            int SrcImageHeight = default;
            int SrcImageWidth = default;
            int DstImageHeight = default;
            int DstImageWidth = default;
            IntPtr scan0 = default;
            int tempImagePtr = default;
            ColorPalettes.RECT lockEx;
            bool readMode;
            int i;
            int iMax;
            int jMax;
            int kMax;
            int lMax;
            int oMax;
            int pMax;
            int qMax;
            int rMax;
            int sMax;
            int tMax;
            if (!(SrcImage == 0) & !(DstImage == 0))
            {
                FrameCacheModule.GetHeight(SrcImage, ref SrcImageHeight);
                FrameCacheModule.GetWidth(SrcImage, ref SrcImageWidth);
                FrameCacheModule.GetHeight(DstImage, ref DstImageHeight);
                FrameCacheModule.GetWidth(DstImage, ref DstImageWidth);
                // A rectangle that runs past its image's right or bottom edge is marked with -1.
                // For example, a destination width 100 with DstLeft 80 and DstWidth 30 reaches
                // 110, so DstWidth becomes -1.
                if (DstWidth + DstLeft > DstImageWidth)
                {
                    DstWidth = -1;
                }
                if (DstHeight + DstTop > DstImageHeight)
                {
                    DstHeight = -1;
                }
                if (SrcWidth + SrcLeft > SrcImageWidth)
                {
                    SrcWidth = -1;
                }
                if (SrcHeight + SrcTop > SrcImageHeight)
                {
                    SrcHeight = -1;
                }
                // Any marked size, or a width or height given as 0 or less, fails this test and
                // ends with InvalidParameter before any image is created.
                if (DstWidth > 0 & DstHeight > 0 & SrcHeight > 0 & SrcWidth > 0)
                {
                    // The temporary image has exactly the destination rectangle's size in 32bpp
                    // premultiplied ARGB, so its buffer lines up pixel for pixel with the
                    // destination region.
                    lastStatus = FrameCacheModule.CreateImage(DstWidth, DstHeight, 0, PixelFormat.Format32bppPArgb, scan0, ref tempImagePtr, false);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // The source rectangle is scaled into the temporary image. Different
                        // source and destination sizes are resolved here, before any byte
                        // arithmetic.
                        lastStatus = FrameCacheModule.DrawImageRect(tempImagePtr, SrcImage, 0, 0, DstWidth, DstHeight, SrcLeft, SrcTop, SrcWidth, SrcHeight, InterpolationMode);
                        if (lastStatus == TorreZoStatus.OK)
                        {
                            // The lock rectangle first covers the whole temporary image, from 0,0
                            // to DstWidth by DstHeight.
                            lockEx.Top = 0;
                            lockEx.LeftRect = 0;
                            lockEx.Bottom = DstHeight;
                            lockEx.RightRect = DstWidth;
                            readMode = true;
                            lastStatus = filterEngine.GetArgbBytes(tempImagePtr, ref srcBytes, ref lockEx, ref readMode);
                            if (lastStatus == TorreZoStatus.OK)
                            {
                                // Only Top and LeftRect change for the destination read. Bottom
                                // and RightRect keep the values set for the temporary image.
                                lockEx.Top = DstTop;
                                lockEx.LeftRect = DstLeft;
                                readMode = true;
                                lastStatus = filterEngine.GetArgbBytes(DstImage, ref dstBytes, ref lockEx, ref readMode);
                                if (lastStatus == TorreZoStatus.OK)
                                {
                                    // Each operator is applied to all four bytes of every pixel,
                                    // alpha included. An Op value not listed here leaves dstBytes
                                    // unchanged, but the buffer is still written back.
                                    switch (Op)
                                    {
                                        case Operators.OperatorAnd:
                                            {
                                                // The last index is width × height × 4 − 1. Each
                                                // step of 4 handles one pixel, so the same index i
                                                // addresses matching pixels in both buffers.
                                                iMax = DstHeight * DstWidth * 4 - 1;
                                                for (i = 0; i <= iMax; i += 4)
                                                {
                                                    dstBytes[i] = (byte)(dstBytes[i] & srcBytes[i]);
                                                    dstBytes[i + 1] = (byte)(dstBytes[i + 1] & srcBytes[i + 1]);
                                                    dstBytes[i + 2] = (byte)(dstBytes[i + 2] & srcBytes[i + 2]);
                                                    dstBytes[i + 3] = (byte)(dstBytes[i + 3] & srcBytes[i + 3]);
                                                }

                                                break;
                                            }

                                        case Operators.OperatorOr:
                                            {
                                                jMax = DstHeight * DstWidth * 4 - 1;
                                                for (i = 0; i <= jMax; i += 4)
                                                {
                                                    dstBytes[i] = (byte)(dstBytes[i] | srcBytes[i]);
                                                    dstBytes[i + 1] = (byte)(dstBytes[i + 1] | srcBytes[i + 1]);
                                                    dstBytes[i + 2] = (byte)(dstBytes[i + 2] | srcBytes[i + 2]);
                                                    dstBytes[i + 3] = (byte)(dstBytes[i + 3] | srcBytes[i + 3]);
                                                }

                                                break;
                                            }

                                        case Operators.OperatorXor:
                                            {
                                                kMax = DstHeight * DstWidth * 4 - 1;
                                                for (i = 0; i <= kMax; i += 4)
                                                {
                                                    dstBytes[i] = (byte)(dstBytes[i] ^ srcBytes[i]);
                                                    dstBytes[i + 1] = (byte)(dstBytes[i + 1] ^ srcBytes[i + 1]);
                                                    dstBytes[i + 2] = (byte)(dstBytes[i + 2] ^ srcBytes[i + 2]);
                                                    dstBytes[i + 3] = (byte)(dstBytes[i + 3] ^ srcBytes[i + 3]);
                                                }

                                                break;
                                            }

                                        case Operators.OperatorMin:
                                            {
                                                lMax = DstHeight * DstWidth * 4 - 1;
                                                for (i = 0; i <= lMax; i += 4)
                                                {
                                                    // Each byte keeps the lower of its two values. The
                                                    // result of ArrayUtils.Min is rounded and cast back
                                                    // to byte.
                                                    dstBytes[i] = (byte)Math.Round(ArrayUtils.Min(dstBytes[i], srcBytes[i]));
                                                    dstBytes[i + 1] = (byte)Math.Round(ArrayUtils.Min(dstBytes[i + 1], srcBytes[i + 1]));
                                                    dstBytes[i + 2] = (byte)Math.Round(ArrayUtils.Min(dstBytes[i + 2], srcBytes[i + 2]));
                                                    dstBytes[i + 3] = (byte)Math.Round(ArrayUtils.Min(dstBytes[i + 3], srcBytes[i + 3]));
                                                }

                                                break;
                                            }

                                        case Operators.OperatorMax:
                                            {
                                                oMax = DstHeight * DstWidth * 4 - 1;
                                                for (i = 0; i <= oMax; i += 4)
                                                {
                                                    // Each byte keeps the higher of its two values,
                                                    // rounded and cast the same way as in the Min case.
                                                    dstBytes[i] = (byte)Math.Round(ArrayUtils.Max(dstBytes[i], srcBytes[i]));
                                                    dstBytes[i + 1] = (byte)Math.Round(ArrayUtils.Max(dstBytes[i + 1], srcBytes[i + 1]));
                                                    dstBytes[i + 2] = (byte)Math.Round(ArrayUtils.Max(dstBytes[i + 2], srcBytes[i + 2]));
                                                    dstBytes[i + 3] = (byte)Math.Round(ArrayUtils.Max(dstBytes[i + 3], srcBytes[i + 3]));
                                                }

                                                break;
                                            }

                                        case Operators.OperatorAbs:
                                            {
                                                pMax = DstHeight * DstWidth * 4 - 1;
                                                for (i = 0; i <= pMax; i += 4)
                                                {
                                                    // This is the absolute difference computed in int
                                                    // before the cast. For example, 10 and 200 give 190,
                                                    // so the result always fits a byte.
                                                    dstBytes[i] = (byte)Math.Abs(dstBytes[i] - srcBytes[i]);
                                                    dstBytes[i + 1] = (byte)Math.Abs(dstBytes[i + 1] - srcBytes[i + 1]);
                                                    dstBytes[i + 2] = (byte)Math.Abs(dstBytes[i + 2] - srcBytes[i + 2]);
                                                    dstBytes[i + 3] = (byte)Math.Abs(dstBytes[i + 3] - srcBytes[i + 3]);
                                                }

                                                break;
                                            }

                                        case Operators.OperatorMultiply:
                                            {
                                                qMax = DstHeight * DstWidth * 4 - 1;
                                                for (i = 0; i <= qMax; i += 4)
                                                {
                                                    // Scaled multiply: 255 acts as 1. For example, 128 ×
                                                    // 128 / 255 = 64.25 becomes 64, while 255 with 255
                                                    // stays 255. Math.Round rounds halves to even.
                                                    dstBytes[i] = (byte)Math.Round(dstBytes[i] * srcBytes[i] / 255.0);
                                                    dstBytes[i + 1] = (byte)Math.Round(dstBytes[i + 1] * srcBytes[i + 1] / 255.0);
                                                    dstBytes[i + 2] = (byte)Math.Round(dstBytes[i + 2] * srcBytes[i + 2] / 255.0);
                                                    dstBytes[i + 3] = (byte)Math.Round(dstBytes[i + 3] * srcBytes[i + 3] / 255.0);
                                                }

                                                break;
                                            }

                                        case Operators.OperatorDivide:
                                            {
                                                rMax = DstHeight * DstWidth * 4 - 1;
                                                for (i = 0; i <= rMax; i += 4)
                                                {
                                                    // Divides destination by source and rounds. For
                                                    // example, 200 / 3 = 66.67 becomes 67, and 5 / 2 =
                                                    // 2.5 becomes 2. A zero source byte sets the result
                                                    // to 255 instead of dividing.
                                                    if (srcBytes[i] > 0)
                                                    {
                                                        dstBytes[i] = (byte)Math.Round(dstBytes[i] / (double)srcBytes[i]);
                                                    }
                                                    else
                                                    {
                                                        dstBytes[i] = byte.MaxValue;
                                                    }

                                                    if (srcBytes[i + 1] > 0)
                                                    {
                                                        dstBytes[i + 1] = (byte)Math.Round(dstBytes[i + 1] / (double)srcBytes[i + 1]);
                                                    }
                                                    else
                                                    {
                                                        dstBytes[i + 1] = byte.MaxValue;
                                                    }

                                                    if (srcBytes[i + 2] > 0)
                                                    {
                                                        dstBytes[i + 2] = (byte)Math.Round(dstBytes[i + 2] / (double)srcBytes[i + 2]);
                                                    }
                                                    else
                                                    {
                                                        dstBytes[i + 2] = byte.MaxValue;
                                                    }

                                                    if (srcBytes[i + 3] > 0)
                                                    {
                                                        dstBytes[i + 3] = (byte)Math.Round(dstBytes[i + 3] / (double)srcBytes[i + 3]);
                                                    }
                                                    else
                                                    {
                                                        dstBytes[i + 3] = byte.MaxValue;
                                                    }
                                                }

                                                break;
                                            }

                                        case Operators.OperatorPlus:
                                            {
                                                sMax = DstHeight * DstWidth * 4 - 1;
                                                for (i = 0; i <= sMax; i += 4)
                                                {
                                                    // Saturating add in int: 200 + 100 = 300 is clamped
                                                    // to 255 before the byte cast, so nothing wraps
                                                    // around.
                                                    int argvalue = dstBytes[i] + srcBytes[i];
                                                    if (argvalue > 255)
                                                    {
                                                        argvalue = 255;
                                                    }
                                                    dstBytes[i] = (byte)argvalue;
                                                    argvalue = dstBytes[i + 1] + srcBytes[i + 1];
                                                    if (argvalue > 255)
                                                    {
                                                        argvalue = 255;
                                                    }
                                                    dstBytes[i + 1] = (byte)argvalue;
                                                    argvalue = dstBytes[i + 2] + srcBytes[i + 2];
                                                    if (argvalue > 255)
                                                    {
                                                        argvalue = 255;
                                                    }
                                                    dstBytes[i + 2] = (byte)argvalue;
                                                    argvalue = dstBytes[i + 3] + srcBytes[i + 3];
                                                    if (argvalue > 255)
                                                    {
                                                        argvalue = 255;
                                                    }
                                                    dstBytes[i + 3] = (byte)argvalue;
                                                }

                                                break;
                                            }

                                        case Operators.OperatorLess:
                                            {
                                                tMax = DstHeight * DstWidth * 4 - 1;
                                                for (i = 0; i <= tMax; i += 4)
                                                {
                                                    // Saturating subtract: 50 − 80 = −30 is clamped to 0
                                                    // before the cast.
                                                    int argvalue = dstBytes[i] - srcBytes[i];
                                                    if (argvalue < 0)
                                                    {
                                                        argvalue = 0;
                                                    }
                                                    dstBytes[i] = (byte)argvalue;
                                                    argvalue = dstBytes[i + 1] - srcBytes[i + 1];
                                                    if (argvalue < 0)
                                                    {
                                                        argvalue = 0;
                                                    }
                                                    dstBytes[i + 1] = (byte)argvalue;
                                                    argvalue = dstBytes[i + 2] - srcBytes[i + 2];
                                                    if (argvalue < 0)
                                                    {
                                                        argvalue = 0;
                                                    }
                                                    dstBytes[i + 2] = (byte)argvalue;
                                                    argvalue = dstBytes[i + 3] - srcBytes[i + 3];
                                                    if (argvalue < 0)
                                                    {
                                                        argvalue = 0;
                                                    }
                                                    dstBytes[i + 3] = (byte)argvalue;
                                                }

                                                break;
                                            }
                                    }
                                    // readMode false turns the same call into a write of dstBytes
                                    // back into the destination.
                                    readMode = false;
                                    lastStatus = filterEngine.GetArgbBytes(DstImage, ref dstBytes, ref lockEx, ref readMode);
                                }
                            }
                            // The buffers are dropped once the combine step finishes or fails. The
                            // temporary image is released right after, on every path where it was
                            // created.
                            srcBytes = null;
                            dstBytes = null;
                        }
                        FrameCacheModule.ReleaseImage(tempImagePtr);
                    }
                }
                else
                {
                    lastStatus = TorreZoStatus.InvalidParameter;
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }
        // Draw a TorreZo image into another TorreZo image with applied custom skewing
        public TorreZoStatus DrawTorreZoImageSkewing(int SrcImage, int DstImage, int DstLeft1, int DstTop1, int DstLeft2, int DstTop2, int DstLeft3, int DstTop3, InterpolationMode InterpolationMode, bool AntiAlias)
        {
            // The array has four slots, but only the first three are filled. The count of 3 in
            // DrawImagePoints keeps the fourth slot out of the call.
            PointF[] tmpARPointF = new PointF[4];
            int gpImageRect = default;
            if (!(SrcImage == 0) & !(DstImage == 0))
            {
                tmpARPointF[0].X = DstLeft1;
                tmpARPointF[0].Y = DstTop1;
                tmpARPointF[1].X = DstLeft2;
                tmpARPointF[1].Y = DstTop2;
                tmpARPointF[2].X = DstLeft3;
                tmpARPointF[2].Y = DstTop3;
                lastStatus = FrameCacheModule.GetGraphicsFromImage(DstImage, ref gpImageRect, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    // The interpolation mode is passed as its integer value. Its status is tested
                    // only after the smoothing mode has been set.
                    lastStatus = FrameCacheModule.ApplyPluginOperation(gpImageRect, (int)InterpolationMode);
                    // The status of SetSmoothingMode is not checked. AntiAlias only chooses
                    // between the anti-alias and none smoothing modes.
                    FrameCacheModule.SetSmoothingMode(gpImageRect, Conversions.ToInteger(Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone)));
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // The source is mapped onto the three destination points in the order
                        // given: first, second, then third pair of coordinates.
                        lastStatus = FrameCacheModule.DrawImagePoints(gpImageRect, SrcImage, ref tmpARPointF[0], 3);
                    }
                    // The graphics context is deleted whether the draw ran or not.
                    FrameCacheModule.DeleteGraphics(gpImageRect);
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }
        // Draw an arc of an ellipse into a TorreZo image
        public TorreZoStatus DrawArc(int ImageID, int DstLeft, int DstTop, int Width, int Height, float StartAngle, float SweepAngle, int PenWidth, Color PenColor, bool AntiAlias)
        {
            // Follows a fixed order: graphics context, smoothing mode, pen, draw, then delete the
            // pen and the context. The pen exists only if CreatePen returned OK, which is why it
            // is deleted inside that branch.
            int imageGpImageRect = default;
            int penGdipPen = default;
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref imageGpImageRect, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    FrameCacheModule.SetSmoothingMode(imageGpImageRect, Conversions.ToInteger(Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone)));
                    // The pen takes the color and width, and the constant 2 is passed through
                    // unchanged.
                    lastStatus = FrameCacheModule.CreatePen(PenColor, PenWidth, 2, ref penGdipPen);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // The arc lies on the ellipse bounded by DstLeft, DstTop, Width and
                        // Height. StartAngle and SweepAngle are passed through as floats without
                        // adjustment.
                        lastStatus = FrameCacheModule.DrawArc(imageGpImageRect, penGdipPen, DstLeft, DstTop, Width, Height, StartAngle, SweepAngle);
                        FrameCacheModule.DeletePen(penGdipPen);
                    }
                    FrameCacheModule.DeleteGraphics(imageGpImageRect);
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }
        // Draw a bezeier curve into a TorreZo image
        public TorreZoStatus DrawBezier(int ImageID, int Left1, int Top1, int Left2, int Top2, int Left3, int Top3, int Left4, int Top4, int PenWidth, Color PenColor, bool AntiAlias)
        {
            int imageGpImageRect = default;
            int penGdipPen = default;
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref imageGpImageRect, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    FrameCacheModule.SetSmoothingMode(imageGpImageRect, Conversions.ToInteger(Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone)));
                    lastStatus = FrameCacheModule.CreatePen(PenColor, PenWidth, 2, ref penGdipPen);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        // The four coordinate pairs are passed in order: pairs 1 and 4 as the
                        // curve's ends and pairs 2 and 3 as its control points. Pen and context
                        // cleanup match DrawArc.
                        lastStatus = FrameCacheModule.DrawBezier(imageGpImageRect, penGdipPen, Left1, Top1, Left2, Top2, Left3, Top3, Left4, Top4);
                        FrameCacheModule.DeletePen(penGdipPen);
                    }
                    FrameCacheModule.DeleteGraphics(imageGpImageRect);
                }
            }
            else
            {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }
        // Draw a circle into a TorreZo image
        public TorreZoStatus DrawCircle(int ImageID, int DstLeft, int DstTop, int Diameter, Color PenColor, int PenWidth, bool AntiAlias)
        {
            int gpImageRect = default;
            int gdipPen = default;
            if (ImageID != 0)
            {
                lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref gpImageRect, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK)
                {
                    FrameCacheModule.SetSmoothingMode(gpImageRect, Conversions.ToInteger(Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone)));
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        lastStatus = FrameCacheModule.CreatePen(PenColor, PenWidth, 2, ref gdipPen);
                        if (lastStatus == TorreZoStatus.OK)
                        {
                            // DstLeft and DstTop are the circle's center. The bounding box starts
                            // Int(Diameter / 2) up and to the left of it. For example, diameter 11
                            // gives 5.5, truncated to 5, so the box runs from center − 5 with
                            // width and height 11; diameter 10 gives an offset of exactly 5.
                            lastStatus = FrameCacheModule.DrawEllipse(gpImageRect, gdipPen, (int)Math.Round(DstLeft - Conversion.Int(Diameter / 2.0)), (int)Math.Round(DstTop - Conversion.Int(Diameter / 2.0)), Diameter, Diameter);
                            FrameCacheModule.DeletePen(gdipPen);
                        }
                    }
                    FrameCacheModule.DeleteGraphics(gpImageRect);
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
