/*
 * Applies drawing and filter operations in place to an image identified by the integer handle
 * ImageID. Every method records its outcome in the shared lastStatus field and also returns it.
 * When ImageID is zero, the method sets GenericError and does nothing else, except FloodFill. Most
 * Fx methods follow the same path: UpdateBounds(ImageID) refreshes the shared bounds field, then
 * filterEngine.ApplyFilter receives a filter kind, a numeric mode, that bounds value by reference,
 * a 3x3 matrix pair, three float parameters and three double parameters. Text drawing goes through
 * the GDI+ wrappers in FrameCacheModule, and FloodFill goes through Win32 GDI calls.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using App.Rendering;

namespace TorreZo
{
public partial class TorreZoImaging
{
    /// <summary>
    /// Draws Text onto image ImageID, filled with a brush built from image ImageTexture, at
    /// DstLeft/DstTop. Resources are created in a chain: font family, graphics, font, string
    /// format, texture brush. Each one is created only if the previous step returned OK, and each
    /// is deleted after the steps nested inside it. The result is the status of the first failing
    /// step, or of DrawString when every step succeeds.
    /// </summary>
    public TorreZoStatus DrawTextTextureFromTorreZoImage(int ImageID, string Text, int DstLeft, int DstTop, int ImageTexture, float FontSize, FontStyle FontStyle, string FontName, bool AntiAlias)
    {
        int textLength;
        int graphics = 0;
        int textureBrush = 0;
        int fontFamily = 0;
        int font = 0;
        int stringFormat = 0;
        ColorPalettes.RECTF layoutRect = new ColorPalettes.RECTF();
        ColorPalettes.RECTF boundingBox = new ColorPalettes.RECTF();
        int measuredWidth = 0;
        int measuredHeight = 0;
            // A zero image handle skips all GDI+ work, so nothing is created and nothing needs to
            // be freed.
            if (ImageID != 0)
            {
                // Strings.Len returns 0 for a null string, so a null Text yields a length of 0
                // here instead of throwing.
                textLength = Strings.Len(Text);
                this.lastStatus = FrameCacheModule.CreateFontFamilyFromName(FontName, 0, ref fontFamily);
                if (this.lastStatus == TorreZoStatus.OK)
                {
                    // The graphics object is tied to the pixels of ImageID, so the later
                    // DrawString writes directly into that image.
                    this.lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref graphics, PixelFormat.Undefined, false);
                    if (this.lastStatus == TorreZoStatus.OK)
                    {
                        // Interaction.IIf evaluates both hint values and returns a boxed object,
                        // so the chosen enum is converted back to an integer. AntiAlias true
                        // selects the anti-aliased hint, and false selects single-bit-per-pixel
                        // rendering.
                        FrameCacheModule.SetTextRenderingHint(graphics, Conversions.ToInteger(Interaction.IIf(AntiAlias, (object) GdiPlusNative.TextRenderingHint.TextRenderingHintAntiAlias, (object) GdiPlusNative.TextRenderingHint.TextRenderingHintSingleBitPerPixel)));
                        // The unitMode field sets the unit in which FontSize is interpreted, so
                        // the same FontSize can give different pixel sizes depending on that
                        // field.
                        this.lastStatus = FrameCacheModule.CreateFont(fontFamily, FontSize, (int) FontStyle, (int) this.unitMode, ref font);
                        if (this.lastStatus == TorreZoStatus.OK)
                        {
                            // Only the left and top edges of the layout rectangle are set. The
                            // rectangle is passed by reference to MeasureString and then to
                            // DrawString, so DrawString sees it as MeasureString left it.
                            layoutRect.LeftRect = (float) DstLeft;
                            layoutRect.Top = (float) DstTop;
                            this.lastStatus = FrameCacheModule.CreateStringFormat(0, 0, ref stringFormat);
                            if (this.lastStatus == TorreZoStatus.OK)
                            {
                                // If setting the flags fails, measuring and drawing are skipped,
                                // but the string format is still deleted below.
                                this.lastStatus = FrameCacheModule.SetStringFormatFlags(stringFormat, 2048);
                                if (this.lastStatus == TorreZoStatus.OK)
                                {
                                    // MeasureString fills boundingBox and the two measured counts
                                    // from the first textLength characters. A failure here stops
                                    // the chain before any texture brush exists.
                                    this.lastStatus = FrameCacheModule.MeasureString(graphics, Text, textLength, font, ref layoutRect, stringFormat, ref boundingBox, ref measuredWidth, ref measuredHeight);
                                    if (this.lastStatus == TorreZoStatus.OK)
                                    {
                                        // The texture brush is built from the image handle
                                        // ImageTexture with 0 as its second argument. If creation
                                        // fails, only the brush step and the draw step are
                                        // skipped.
                                        this.lastStatus = FrameCacheModule.CreateTexture(ImageTexture, 0, ref textureBrush);
                                        if (this.lastStatus == TorreZoStatus.OK)
                                        {
                                            // DrawString receives -1 for the length, while
                                            // MeasureString received textLength. The draw status
                                            // becomes the method's result, and the brush is freed
                                            // immediately after drawing because nothing else uses
                                            // it.
                                            this.lastStatus = FrameCacheModule.DrawString(graphics, Text, -1, font, ref layoutRect, stringFormat, textureBrush);
                                            FrameCacheModule.DeleteBrush(textureBrush);
                                        }
                                    }
                                }
                                // The Delete calls run in reverse order of creation. Their return
                                // values are not stored, so lastStatus keeps the status of the
                                // last creating or drawing step.
                                FrameCacheModule.DeleteStringFormat(stringFormat);
                            }
                            FrameCacheModule.DeleteFont(font);
                        }
                        FrameCacheModule.DeleteGraphics(graphics);
                    }
                    FrameCacheModule.DeleteFontFamily(fontFamily);
                }
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// Sends a fixed pair of 3x3 pixel patterns to the fMATRIX filter. The input pattern is a black
    /// center surrounded by eight white neighbours, and the output pattern is all white.
    /// </summary>
    public TorreZoStatus FxBitonalRemoveIsolatedDots8(int ImageID)
    {
        ColorPalettes.Matrix3x3xFilter xIN = new ColorPalettes.Matrix3x3xFilter();
            // Initialize is called on both halves before any n3xPixelsMatrix entry is written
            // below.
            xIN.Matrix3x3xIN.Initialize();
            xIN.Matrix3x3xOUT.Initialize();
        // The counter is one-based and is shifted by one when indexing, so it covers entries 0
        // through 8 of each nine-element matrix.
        byte index = 1;
            if (ImageID != 0)
            {
                // The loop runs exactly nine times, index 1 to 9, and exits when index reaches 10.
                // It sets all four channels of every entry in both matrices to 0xff.
                do {
                    xIN.Matrix3x3xIN.n3xPixelsMatrix[index - 1].Blue = 0xff;
                    xIN.Matrix3x3xIN.n3xPixelsMatrix[index - 1].Green = 0xff;
                    xIN.Matrix3x3xIN.n3xPixelsMatrix[index - 1].Red = 0xff;
                    xIN.Matrix3x3xIN.n3xPixelsMatrix[index - 1].Alpha = 0xff;
                    xIN.Matrix3x3xOUT.n3xPixelsMatrix[index - 1].Blue = 0xff;
                    xIN.Matrix3x3xOUT.n3xPixelsMatrix[index - 1].Green = 0xff;
                    xIN.Matrix3x3xOUT.n3xPixelsMatrix[index - 1].Red = 0xff;
                    xIN.Matrix3x3xOUT.n3xPixelsMatrix[index - 1].Alpha = 0xff;
                    index = (byte) (index + 1);
                }
                while (index <= 9);
                // Entry 4 is the middle of the nine (row 1, column 1). Only the input pattern's
                // center becomes black, with alpha kept at 0xff.
                xIN.Matrix3x3xIN.n3xPixelsMatrix[4].Blue = 0;
                xIN.Matrix3x3xIN.n3xPixelsMatrix[4].Green = 0;
                xIN.Matrix3x3xIN.n3xPixelsMatrix[4].Red = 0;
                xIN.Matrix3x3xIN.n3xPixelsMatrix[4].Alpha = 0xff;
                // UpdateBounds must run before ApplyFilter because the bounds field is passed by
                // reference and describes the region to filter.
                this.UpdateBounds(ImageID);
                double result = 0.0;
                // The mode is 0.0 and the float and double parameters are zero, so only the matrix
                // pair varies the behaviour. The result output is not read afterwards.
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fMATRIX, ImageID, 0.0, ref this.bounds, ref xIN, 0f, 0f, 0f, 0.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// The matrix is a freshly constructed, unfilled value, passed only because ApplyFilter takes
    /// it by reference. The filter kind and the mode 1.0 select the behaviour.
    /// </summary>
    public TorreZoStatus FxBitonalRemoveIsolatedDots4(int ImageID)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fREMOVEISOLATEDBLACK, ImageID, 1.0, ref this.bounds, ref argMatrix, 0f, 0f, 0f, 0.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// Same call shape as FxBitonalRemoveIsolatedDots4, with the 2x2 filter kind and mode 1.0.
    /// </summary>
    public TorreZoStatus FxBitonalRemoveIsolatedDots2x2(int ImageID)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fREMOVEISOLATEDBLACK2X2, ImageID, 1.0, ref this.bounds, ref argMatrix, 0f, 0f, 0f, 0.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// Uses the fFillHolesBLACK filter with mode 1.0. FxBitonalFillHolesH uses the same filter with
    /// mode 2.0, so the mode is the only difference between the two.
    /// </summary>
    public TorreZoStatus FxBitonalFillHolesV(int ImageID)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fFillHolesBLACK, ImageID, 1.0, ref this.bounds, ref argMatrix, 0f, 0f, 0f, 0.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// Mode 2.0 here and 1.0 in FxBitonalFillHolesV is the only difference between the two methods.
    /// </summary>
    public TorreZoStatus FxBitonalFillHolesH(int ImageID)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fFillHolesBLACK, ImageID, 2.0, ref this.bounds, ref argMatrix, 0f, 0f, 0f, 0.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// Uses the fREMOVELINES filter with mode 2.0, which the H variants use, and 1.0 for the first
    /// double parameter. Across the six RemoveLines methods, the mode is 2.0 for H and 1.0 for V,
    /// and the first double parameter is 1.0, 2.0 or 3.0 for the plain, 2 and 3 variants.
    /// </summary>
    public TorreZoStatus FxBitonaRemoveLinesH(int ImageID)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fREMOVELINES, ImageID, 2.0, ref this.bounds, ref argMatrix, 0f, 0f, 0f, 1.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// The V counterpart of FxBitonaRemoveLinesH: mode 1.0, first double parameter 1.0.
    /// </summary>
    public TorreZoStatus FxBitonaRemoveLinesV(int ImageID)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fREMOVELINES, ImageID, 1.0, ref this.bounds, ref argMatrix, 0f, 0f, 0f, 1.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// Same as FxBitonaRemoveLinesH except that the first double parameter is 2.0.
    /// </summary>
    public TorreZoStatus FxBitonaRemoveLinesH2(int ImageID)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fREMOVELINES, ImageID, 2.0, ref this.bounds, ref argMatrix, 0f, 0f, 0f, 2.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// Mode 1.0 as in the other V variants, first double parameter 2.0.
    /// </summary>
    public TorreZoStatus FxBitonaRemoveLinesV2(int ImageID)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fREMOVELINES, ImageID, 1.0, ref this.bounds, ref argMatrix, 0f, 0f, 0f, 2.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// H variant with the first double parameter raised to 3.0.
    /// </summary>
    public TorreZoStatus FxBitonaRemoveLinesH3(int ImageID)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fREMOVELINES, ImageID, 2.0, ref this.bounds, ref argMatrix, 0f, 0f, 0f, 3.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// V variant, mode 1.0, with the first double parameter raised to 3.0.
    /// </summary>
    public TorreZoStatus FxBitonaRemoveLinesV3(int ImageID)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fREMOVELINES, ImageID, 1.0, ref this.bounds, ref argMatrix, 0f, 0f, 0f, 3.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// Uses the fDILATEBLACK filter with mode 1.0. FxBitonalDilate4 passes 2.0 and FxBitonalDilateV
    /// passes 3.0 to the same filter.
    /// </summary>
    public TorreZoStatus FxBitonalDilate8(int ImageID)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fDILATEBLACK, ImageID, 1.0, ref this.bounds, ref argMatrix, 0f, 0f, 0f, 0.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// Same filter as FxBitonalDilate8, with mode 2.0.
    /// </summary>
    public TorreZoStatus FxBitonalDilate4(int ImageID)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fDILATEBLACK, ImageID, 2.0, ref this.bounds, ref argMatrix, 0f, 0f, 0f, 0.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// Uses the fERODEBLACK filter with mode 2.0. For erosion, the 8 variant passes 2.0 and the 4
    /// variant passes 1.0, the reverse of the dilate pair, so these values must be kept as written.
    /// </summary>
    public TorreZoStatus FxBitonalErode8(int ImageID)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fERODEBLACK, ImageID, 2.0, ref this.bounds, ref argMatrix, 0f, 0f, 0f, 0.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// Erosion with mode 1.0. Compare FxBitonalErode8, which passes 2.0.
    /// </summary>
    public TorreZoStatus FxBitonalErode4(int ImageID)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fERODEBLACK, ImageID, 1.0, ref this.bounds, ref argMatrix, 0f, 0f, 0f, 0.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// Dilation with mode 3.0, the third mode value used with fDILATEBLACK in this class.
    /// </summary>
    public TorreZoStatus FxBitonalDilateV(int ImageID)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fDILATEBLACK, ImageID, 3.0, ref this.bounds, ref argMatrix, 0f, 0f, 0f, 0.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// Fills the connected area around (XStart, YStart) with FillColor, using GDI. The image's
    /// HBITMAP is selected into a memory DC, flooded there, and then copied back with BitBlt onto a
    /// DC obtained from the image.
    /// </summary>
    public TorreZoStatus FloodFill(int ImageID, int XStart, int YStart, Color FillColor)
    {
        // SaveImageState runs before any check, including when ImageID is zero.
        this.SaveImageState(ImageID);
        // The seed color is read before the fill, so it describes the pixel's original color. It
        // is later passed to ExtFloodFill as the reference color.
        Color seedColor = this.PixelGetColor(ImageID, XStart, YStart);
            // Passing IntPtr.Zero to CreateCompatibleDC creates a memory DC compatible with the
            // screen. The else branch below handles only this call failing.
            IntPtr hManagedHDC = GdiNative.CreateCompatibleDC(IntPtr.Zero);
            if (hManagedHDC != IntPtr.Zero)
            {
                IntPtr hBitmap = this.GetHBitmapFromTorreZoImage(ImageID);
                if (hBitmap != IntPtr.Zero)
                {
                    // The value returned by SelectObject is not kept, so the DC's original bitmap
                    // is not restored before DeleteDC.
                    GdiNative.SelectObject(hManagedHDC, hBitmap);
                    // lastStatus here still holds whatever earlier calls left in it. If it is not
                    // OK, no brush is made and neither the bitmap nor the DC is released in this
                    // method.
                    if (this.lastStatus == TorreZoStatus.OK)
                    {
                        // Information.RGB packs the channels as R + G*256 + B*65536 and drops
                        // alpha. For example, FillColor (255, 128, 0) gives 255 + 32768 = 33023.
                        IntPtr lhBrush = GdiNative.CreateSolidBrush(Information.RGB(FillColor.R, FillColor.G, FillColor.B));
                        GdiNative.SelectObject(hManagedHDC, lhBrush);
                        // Any return value other than 1 is treated as a failure and sets
                        // Win32Error.
                        if (GdiNative.ExtFloodFill(hManagedHDC, XStart, YStart, Information.RGB(seedColor.R, seedColor.G, seedColor.B), 1) != 1)
                        {
                            this.lastStatus = TorreZoStatus.Win32Error;
                        }
                        // The brush is deleted whether or not the fill succeeded.
                        GdiNative.DeleteObject(lhBrush);
                        if (this.lastStatus == TorreZoStatus.OK)
                        {
                            // The copy back happens only when the fill succeeded. It covers
                            // imageWidth by imageHeight from origin (0, 0), using the instance
                            // fields as they stand at this point.
                            IntPtr handle = this.GetDCFromTorreZoImage(ImageID);
                            if (GdiNative.BitBlt(handle, 0, 0, this.imageWidth, this.imageHeight, hManagedHDC, 0, 0, 0xcc0020) != 1)
                            {
                                this.lastStatus = TorreZoStatus.Win32Error;
                            }
                            this.ReleaseTorreZoImageDC(handle);
                        }
                        // The HBITMAP and the memory DC are released on both the success path and
                        // the fill-failure path.
                        this.ReleaseHBitmap(hBitmap);
                        GdiNative.DeleteDC(hManagedHDC);
                    }
                }
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// Uses the Twirl filter with Factor as the mode and float parameters 0, 0.5 and 1. Several
    /// other methods below pass the same float triple.
    /// </summary>
    public TorreZoStatus FxTwirl(int ImageID, float Factor)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.Twirl, ImageID, Factor, ref this.bounds, ref argMatrix, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// Same call shape as FxTwirl, but with the fSWIRL filter kind.
    /// </summary>
    public TorreZoStatus FxSwirl(int ImageID, float Factor)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fSWIRL, ImageID, Factor, ref this.bounds, ref argMatrix, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// Uses the fMIRRORROUNDED filter with no caller input: mode 0.0 and float parameters 0, 0.5
    /// and 1.
    /// </summary>
    public TorreZoStatus FxMirrorRounded(int ImageID)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fMIRRORROUNDED, ImageID, 0.0, ref this.bounds, ref argMatrix, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// The fHWAVES filter receives HeightWave as the first double parameter and WidthWave as the
    /// second. FxvWaves passes them in the opposite order, so each method's order must be kept with
    /// its filter.
    /// </summary>
    public TorreZoStatus FxhWaves(int ImageID, int WidthWave, int HeightWave)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fHWAVES, ImageID, 0.0, ref this.bounds, ref argMatrix, 0f, 0f, 0f, (double) HeightWave, (double) WidthWave, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// The fVWAVES filter receives WidthWave first and HeightWave second, the reverse of FxhWaves.
    /// </summary>
    public TorreZoStatus FxvWaves(int ImageID, int WidthWave, int HeightWave)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fVWAVES, ImageID, 0.0, ref this.bounds, ref argMatrix, 0f, 0f, 0f, (double) WidthWave, (double) HeightWave, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// Uses the fBLUR filter with fixed arguments: mode 0.0 and float parameters 0, 0.5 and 1.
    /// </summary>
    public TorreZoStatus FxBlur(int ImageID)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fBLUR, ImageID, 0.0, ref this.bounds, ref argMatrix, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// Uses the fSCANLINE filter with the same fixed arguments as FxBlur.
    /// </summary>
    public TorreZoStatus FxScanLine(int ImageID)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fSCANLINE, ImageID, 0.0, ref this.bounds, ref argMatrix, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// Uses the fCOLORIZE filter with fixed factors 0.5, 0.25 and 1. In FxColorize terms these
    /// correspond to a wrapped hue of 20, Saturation 25 and Luminosity 100.
    /// </summary>
    public TorreZoStatus FxSepia(int ImageID)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fCOLORIZE, ImageID, 0.0, ref this.bounds, ref argMatrix, 0.5f, 0.25f, 1f, 0.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// Uses the fCOLORIZE filter with factors converted from the caller's hue, saturation and
    /// luminosity.
    /// </summary>
    public TorreZoStatus FxColorize(int ImageID, float Hue, float Saturation, float Luminosity)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                // Hue is scaled by 2.4 and rounded (Math.Round uses banker's rounding by default),
                // wrapped by ColorMath.WrapHue, then divided by 40. For example, Hue 50 gives 120
                // before wrapping, and if WrapHue returns 120 the factor is 3.
                float hueFactor = ColorMath.WrapHue((int) Math.Round(2.4 * Hue)) / 40f;
                // Saturation and Luminosity are treated as percentages: 25 gives 0.25 and 100
                // gives 1.0. No clamping is done here.
                float saturationFactor = Saturation / 100f;
                float luminosityFactor = Luminosity / 100f;
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fCOLORIZE, ImageID, 0.0, ref this.bounds, ref argMatrix, hueFactor, saturationFactor, luminosityFactor, 0.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// Uses the fDILATE filter with fixed arguments: mode 0.0 and float parameters 0, 0.5 and 1.
    /// </summary>
    public TorreZoStatus FxDilate(int ImageID)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fDILATE, ImageID, 0.0, ref this.bounds, ref argMatrix, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// Uses the fSTRETCH filter with the same fixed arguments as FxBlur.
    /// </summary>
    public TorreZoStatus FxStretchContrast(int ImageID)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fSTRETCH, ImageID, 0.0, ref this.bounds, ref argMatrix, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }

    /// <summary>
    /// Uses the fEQUALIZEINTENSITY filter with the same fixed arguments as FxBlur. As with every Fx
    /// method here, the result output is discarded and only the status is returned.
    /// </summary>
    public TorreZoStatus FxEqualizeIntensity(int ImageID)
    {
            ColorPalettes.Matrix3x3xFilter argMatrix = new ColorPalettes.Matrix3x3xFilter();
            if (ImageID != 0)
            {
                this.UpdateBounds(ImageID);
                double result = 0.0;
                this.lastStatus = this.filterEngine.ApplyFilter(FilterProcessor.TorreZoFilter.fEQUALIZEINTENSITY, ImageID, 0.0, ref this.bounds, ref argMatrix, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref result);
            }
            else
            {
                this.lastStatus = TorreZoStatus.GenericError;
            }
            return this.lastStatus;
    }
}
}
