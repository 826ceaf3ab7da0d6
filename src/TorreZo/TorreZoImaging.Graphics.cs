/*
 * Draws onto an image identified by an integer ID: filled and outlined rectangles placed through
 * an angle, a line stroked with a texture loaded from a file, text in several styles, and a box of
 * aligned text. It also measures the width and height of a string. All drawing goes through
 * handle-based calls on FrameCacheModule. Each method gets a graphics handle for the image,
 * creates the brushes, pens, fonts and string formats it needs, checks lastStatus after each step,
 * and deletes its handles before it returns. lastStatus is an instance field, so every call
 * overwrites it, and the two float-returning measurers leave their outcome only there.
 */
using Microsoft.VisualBasic;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using App.Rendering;
namespace TorreZo {
    public partial class TorreZoImaging : TorreZoImaging._TorreZoImaging {
        /// <summary>
        /// Fills a Width by Height rectangle whose top-left corner is the point (DstLeft, DstTop)
        /// after that point is mapped by TransformPoints once SetDpi has received Angle. An ImageID
        /// of 0 returns GenericError without touching any handle. Otherwise the result is the last
        /// status set, so a failure at any step is the value returned. For example, Angle 30 with
        /// origin (10, 20) and size 100 by 50 keeps the size 100 by 50 and uses the mapped X and Y
        /// as the corner.
        /// </summary>
        public TorreZoStatus DrawRotatedFillRectangle(int ImageID, float Angle, int DstLeft, int DstTop, int Width, int Height, Color FillColor, bool AntiAlias) {
            if (ImageID != 0) {
                // The RECTF is used as an origin plus a size: RightRect and Bottom take Width and
                // Height, not far-edge coordinates. LeftRect and Top are filled only after the
                // point mapping below, and they must be set before FillRectangles reads the
                // struct.
                ColorPalettes.RECTF DstRect;
                DstRect.RightRect = Width;
                DstRect.Bottom = Height;
                int imageHandle = 0;
                int fillBrushHandle = 0;
                // The graphics handle comes back through the ref argument. Only an OK status lets
                // the drawing steps run, and DeleteGraphics sits inside this branch, so a failed
                // lookup leaves nothing to release.
                lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref imageHandle, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK) {
                    // Interaction.IIf evaluates both enum arguments and returns object, which is
                    // unboxed to int for the call. The smoothing mode has to be set before any
                    // fill for it to affect the edges.
                    FrameCacheModule.SetSmoothingMode(imageHandle,(int)Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone));
                    // Angle goes to SetDpi together with 1. The status from this call is not
                    // tested until after TransformPoints has run, so the point is mapped even when
                    // this step failed.
                    lastStatus = FrameCacheModule.SetDpi(imageHandle, Angle, 1);
                    // The destination corner is copied into a PointF so TransformPoints can
                    // rewrite it in place through ref. A count of 1 maps just this single point.
                    PointF PTF = new PointF();
                    PTF.X = DstLeft;
                    PTF.Y = DstTop;
                    FrameCacheModule.TransformPoints(imageHandle, 0, 2, ref PTF, 1);
                    // The mapped coordinates become the rectangle's origin, and Width and Height
                    // stay as they were given. With a mapped point of (14.2, 25.7), the fill
                    // starts at (14.2, 25.7) and still spans 100 by 50.
                    DstRect.LeftRect = PTF.X;
                    DstRect.Top = PTF.Y;
                    // This check still holds the SetDpi status, because TransformPoints and
                    // SetSmoothingMode do not assign lastStatus.
                    if (lastStatus == TorreZoStatus.OK) {
                        lastStatus = FrameCacheModule.CreateSolidFill(FillColor, ref fillBrushHandle);
                        if (lastStatus == TorreZoStatus.OK) {
                            lastStatus = FrameCacheModule.FillRectangles(imageHandle, fillBrushHandle, ref DstRect, 1);
                        }
                    }
                    // Both deletes run whenever the graphics handle was obtained. fillBrushHandle
                    // stays 0 if CreateSolidFill was never reached or failed.
                    FrameCacheModule.DeleteGraphics(imageHandle);
                    FrameCacheModule.DeleteBrush(fillBrushHandle);
                }
            } else {
                // A zero ImageID is refused before any FrameCacheModule call, so no handles are
                // created for it.
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }
        /// <summary>
        /// Outlines a Width by Height rectangle with a pen of PenWidth in PenColor, at the point
        /// (DstLeft, DstTop) after TransformPoints maps it. Unlike the fill version, the mapped
        /// point is rounded to int because DrawRectangle takes integer coordinates here. An ImageID
        /// of 0 yields GenericError.
        /// </summary>
        public TorreZoStatus DrawRotatedRectangle(int ImageID, float Angle, int DstLeft, int DstTop, int Width, int Height, int PenWidth, Color PenColor, bool AntiAlias) {
            if (ImageID != 0) {
                int imageHandle = 0;
                int penHandle = 0;
                // If this lookup fails, control skips to the deletes below with imageHandle and
                // penHandle still at 0.
                lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref imageHandle, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK) {
                    FrameCacheModule.SetSmoothingMode(imageHandle,(int)Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone));
                    // Here the SetDpi status is checked before the point is mapped, so a failure
                    // skips both the mapping and the drawing.
                    lastStatus = FrameCacheModule.SetDpi(imageHandle, Angle, 1);
                    if (lastStatus == TorreZoStatus.OK) {
                        PointF PTF = new PointF();
                        PTF.X = DstLeft;
                        PTF.Y = DstTop;
                        FrameCacheModule.TransformPoints(imageHandle, 0, 2, ref PTF, 1);
                        // The pen gets PenWidth and 2 as its third argument and is written to
                        // penHandle through ref.
                        lastStatus = FrameCacheModule.CreatePen(PenColor, PenWidth, 2, ref penHandle);
                        if (lastStatus == TorreZoStatus.OK) {
                            // Math.Round uses banker's rounding, so a mapped X of 12.5 becomes 12
                            // and 13.5 becomes 14. Width and Height are passed through unchanged
                            // as the rectangle's size.
                            lastStatus = FrameCacheModule.DrawRectangle(imageHandle, penHandle, (int)Math.Round(PTF.X), (int)Math.Round(PTF.Y), Width, Height);
                        }
                    }
                }
                // These deletes sit outside the status checks, so they run on every path where
                // ImageID is nonzero, whatever step stopped the drawing.
                FrameCacheModule.DeletePen(penHandle);
                FrameCacheModule.DeleteGraphics(imageHandle);
            } else {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }
        /// <summary>
        /// Strokes a straight line from (SrcLeft, SrcTop) to (DstLeft, DstTop) with a pen built
        /// from a texture brush. The brush tiles an image loaded from TextureFilePath on each call.
        /// There is no ImageID guard, so the outcome depends only on GetGraphicsFromImage and the
        /// steps after it. The handles are nested four deep, image, texture brush and pen, and each
        /// is released only when its own creation returned OK.
        /// </summary>
        public TorreZoStatus DrawTexturedLine(int ImageID, int SrcLeft, int SrcTop, int DstLeft, int DstTop, int PenWidth, string TextureFilePath, bool AntiAlias) {
            int imageHandle = 0;
            // When this fails, the method returns that status and no other FrameCacheModule call
            // is made.
            lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref imageHandle, PixelFormat.Undefined, false);
            if (lastStatus == TorreZoStatus.OK) {
                FrameCacheModule.SetSmoothingMode(imageHandle, (int)Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone));
                int sourceImageHandle = 0;
                // The texture file is read fresh on each call into sourceImageHandle. A bad path
                // or unreadable file fails here, and that status is returned after the graphics
                // handle is deleted.
                lastStatus = FrameCacheModule.CreateImageFromFile(ref sourceImageHandle, TextureFilePath, false, false, true, null, false, true);
                if (lastStatus == TorreZoStatus.OK) {
                    int sourceBrushHandle = 0;
                    // The brush wraps the loaded image. The image must stay alive until the brush
                    // and the pen built on it are deleted, which is why ReleaseImage comes last in
                    // this chain.
                    lastStatus = FrameCacheModule.CreateTexture(sourceImageHandle, 0, ref sourceBrushHandle);
                    if (lastStatus == TorreZoStatus.OK) {
                        int PenHandle = 0;
                        // This overload builds the pen from the texture brush handle rather than
                        // from a colour, so the line is painted with the image.
                        lastStatus = FrameCacheModule.CreatePen(sourceBrushHandle, PenWidth, 2, ref PenHandle);
                        if (lastStatus == TorreZoStatus.OK) {
                            int penWidth = 0;
                            int fWidth = 0;
                            FrameCacheModule.GetHeight(sourceImageHandle, ref penWidth);
                            FrameCacheModule.GetHeight(sourceImageHandle, ref fWidth);
                            // The line is drawn with integer end points in image coordinates, and
                            // no angle mapping is applied in this method.
                            lastStatus = FrameCacheModule.DrawLine(imageHandle, PenHandle, SrcLeft, SrcTop, DstLeft, DstTop);
                            FrameCacheModule.DeletePen(PenHandle);
                        }
                        FrameCacheModule.DeleteBrush(sourceBrushHandle);
                    }
                    // The image is released after its brush is gone, the reverse of the order in
                    // which they were created.
                    FrameCacheModule.ReleaseImage(sourceImageHandle);
                }
                // The graphics handle is deleted last, after every object drawn through it has
                // been freed.
                FrameCacheModule.DeleteGraphics(imageHandle);
            }
            return lastStatus;
        }
        /// <summary>
        /// Draws Text with its origin at (DstLeft, DstTop) after that point is mapped by
        /// TransformPoints once SetDpi has received Angle, using the named font, size, style and a
        /// solid TextColor brush. Resources nest as font family, graphics, brush, font and string
        /// format, and each is deleted in the reverse of that order only when its creation
        /// succeeded. An ImageID of 0 yields GenericError.
        /// </summary>
        public TorreZoStatus DrawRotatedText(int ImageID, float Angle, string Text, int DstLeft, int DstTop, float FontSize, FontStyle FontStyle, Color TextColor, string FontName, bool AntiAlias) {
            if (ImageID != 0) {
                // Strings.Len returns 0 for a null string, so a null Text gives a length of 0 here
                // rather than throwing.
                int textLength = Strings.Len(Text);
                int fontHandle = 0;
                // The font family is resolved by name before the graphics handle exists. An
                // unknown FontName stops the method here, and its status is returned.
                lastStatus = FrameCacheModule.CreateFontFamilyFromName(FontName, 0, ref fontHandle);
                if (lastStatus == TorreZoStatus.OK) {
                    int imageHandle = 0;
                    lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref imageHandle, PixelFormat.Undefined, false);
                    if (lastStatus == TorreZoStatus.OK) {
                        // Text anti-aliasing is chosen through the text rendering hint rather than
                        // the smoothing mode. When AntiAlias is false, the single-bit-per-pixel
                        // hint is used.
                        FrameCacheModule.SetTextRenderingHint(imageHandle,(int)Interaction.IIf(AntiAlias, GdiPlusNative.TextRenderingHint.TextRenderingHintAntiAlias, GdiPlusNative.TextRenderingHint.TextRenderingHintSingleBitPerPixel));
                        int textBrushHandle = 0;
                        lastStatus = FrameCacheModule.CreateSolidFill(TextColor, ref textBrushHandle);
                        if (lastStatus == TorreZoStatus.OK) {
                            int fontStyleHanlde = 0;
                            // The font is built from the family with FontSize and the FontStyle
                            // bits, and its unit comes from the shared unitMode field. Changing
                            // that field changes how FontSize is read by every text method.
                            lastStatus = FrameCacheModule.CreateFont(fontHandle, FontSize, (int)FontStyle, (int)unitMode, ref fontStyleHanlde);
                            if (lastStatus == TorreZoStatus.OK) {
                                // The status from SetDpi is held until the check below, after the
                                // origin has been mapped.
                                lastStatus = FrameCacheModule.SetDpi(imageHandle, Angle, 1);
                                // A fresh RECTF starts with all four fields at 0. Only LeftRect
                                // and Top are set, so the layout passed to MeasureString and
                                // DrawString has zero width and height.
                                ColorPalettes.RECTF DstRect = new ColorPalettes.RECTF();
                                PointF PTF = new PointF();
                                PTF.X = DstLeft;
                                PTF.Y = DstTop;
                                // The text origin is mapped in place. For example, (40, 60)
                                // becomes whatever point TransformPoints yields, and that point
                                // becomes the layout's LeftRect and Top.
                                FrameCacheModule.TransformPoints(imageHandle, 0, 2, ref PTF, 1);
                                DstRect.LeftRect = PTF.X;
                                DstRect.Top = PTF.Y;
                                // This tests the SetDpi result. TransformPoints does not update
                                // lastStatus, so a failed SetDpi skips the format, the measuring
                                // and the drawing.
                                if (lastStatus == TorreZoStatus.OK) {
                                    int formatHandle = 0;
                                    // The string format created here gets the format flags below
                                    // and is deleted only after DrawString.
                                    lastStatus = FrameCacheModule.CreateStringFormat(0, 0, ref formatHandle);
                                    if (lastStatus == TorreZoStatus.OK) {
                                        lastStatus = FrameCacheModule.SetStringFormatFlags(formatHandle, 2048);
                                        if (lastStatus == TorreZoStatus.OK) {
                                            ColorPalettes.RECTF layoutRect = new ColorPalettes.RECTF();
                                            int leftInset = 0;
                                            int topInset = 0;
                                            // MeasureString gets the counted length and returns
                                            // the bounds in layoutRect together with two inset
                                            // values. Here its status only gates the drawing, and
                                            // the measured box is not used further.
                                            lastStatus = FrameCacheModule.MeasureString(imageHandle, Text, (int)textLength, fontStyleHanlde, ref DstRect, formatHandle, ref layoutRect, ref leftInset, ref topInset);
                                            if (lastStatus == TorreZoStatus.OK) {
                                                // DrawString is passed -1 as the length, while
                                                // MeasureString above got textLength.
                                                lastStatus = FrameCacheModule.DrawString(imageHandle, Text, -1, fontStyleHanlde, ref DstRect, formatHandle, textBrushHandle);
                                            }
                                        }
                                        // The string format is deleted whether or not the flags,
                                        // measure or draw steps succeeded, because this line
                                        // follows only its own creation check.
                                        FrameCacheModule.DeleteStringFormat(formatHandle);
                                    }
                                }
                                FrameCacheModule.DeleteFont(fontStyleHanlde);
                            }
                            FrameCacheModule.DeleteBrush(textBrushHandle);
                        }
                        FrameCacheModule.DeleteGraphics(imageHandle);
                    }
                    FrameCacheModule.DeleteFontFamily(fontHandle);
                }
            } else {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }
        /// <summary>
        /// Works like DrawRotatedText, but first fills the measured text bounds with a BackColor
        /// brush and then draws the text over it, so the text appears on a solid backing. It also
        /// sets the smoothing mode, which affects the backing fill's edges. Two solid brushes are
        /// created, the text brush first, and they are deleted in the reverse order.
        /// </summary>
        public TorreZoStatus DrawRotatedTextBackColor(int ImageID, float Angle, string Text, int DstLeft, int DstTop, float FontSize, FontStyle FontStyle, Color TextColor, Color BackColor, string FontName, bool AntiAlias) {
            if (ImageID != 0) {
                int textLength =Strings.Len(Text);
                int fontHandle = 0;
                lastStatus = FrameCacheModule.CreateFontFamilyFromName(FontName, 0, ref fontHandle);
                if (lastStatus == TorreZoStatus.OK) {
                    int imageHandle = 0;
                    lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref imageHandle, PixelFormat.Undefined, false);
                    if (lastStatus == TorreZoStatus.OK) {
                        FrameCacheModule.SetTextRenderingHint(imageHandle,(int)Interaction.IIf(AntiAlias, GdiPlusNative.TextRenderingHint.TextRenderingHintAntiAlias, GdiPlusNative.TextRenderingHint.TextRenderingHintSingleBitPerPixel));
                        // The smoothing mode matters here because FillRectangles draws the
                        // backing. The text itself follows the rendering hint set just above.
                        FrameCacheModule.SetSmoothingMode(imageHandle,(int)Interaction.IIf(AntiAlias, SmoothingMode.SmoothingModeAntiAlias, SmoothingMode.SmoothingModeNone));
                        int textBrushHandle = 0;
                        lastStatus = FrameCacheModule.CreateSolidFill(TextColor, ref textBrushHandle);
                        if (lastStatus == TorreZoStatus.OK) {
                            int backBrushHandle = 0;
                            // The background brush nests inside the text brush's success branch. A
                            // failure here deletes only the text brush on the way out.
                            lastStatus = FrameCacheModule.CreateSolidFill(BackColor, ref backBrushHandle);
                            if (lastStatus == TorreZoStatus.OK) {
                                int fontStyleHanlde = 0;
                                lastStatus = FrameCacheModule.CreateFont(fontHandle, FontSize, (int)FontStyle, (int)unitMode, ref fontStyleHanlde);
                                if (lastStatus == TorreZoStatus.OK) {
                                    // Unlike DrawRotatedText, SetDpi is checked before the origin
                                    // is mapped, so a failure skips the mapping as well.
                                    lastStatus = FrameCacheModule.SetDpi(imageHandle, Angle, 1);
                                    if (lastStatus == TorreZoStatus.OK) {
                                        ColorPalettes.RECTF DstRect = new ColorPalettes.RECTF();
                                        PointF PTF = new PointF();
                                        PTF.X = DstLeft;
                                        PTF.Y = DstTop;
                                        FrameCacheModule.TransformPoints(imageHandle, 0, 2, ref PTF, 1);
                                        DstRect.LeftRect = PTF.X;
                                        DstRect.Top = PTF.Y;
                                        int formatHandle = 0;
                                        lastStatus = FrameCacheModule.CreateStringFormat(0, 0, ref formatHandle);
                                        if (lastStatus == TorreZoStatus.OK) {
                                            lastStatus = FrameCacheModule.SetStringFormatFlags(formatHandle, 2048);
                                            if (lastStatus == TorreZoStatus.OK) {
                                                ColorPalettes.RECTF layoutRect = new ColorPalettes.RECTF();
                                                int leftInset = 0;
                                                int topInset = 0;
                                                // layoutRect receives the measured bounds of Text
                                                // laid out at the mapped origin. That box is exactly
                                                // the area filled with BackColor next.
                                                lastStatus = FrameCacheModule.MeasureString(imageHandle, Text, (int)textLength, fontStyleHanlde, ref DstRect, formatHandle, ref layoutRect, ref leftInset, ref topInset);
                                                if (lastStatus == TorreZoStatus.OK) {
                                                    // The backing is filled before DrawString so the
                                                    // text is drawn on top. Swapping these two calls
                                                    // would paint the background over the glyphs.
                                                    lastStatus = FrameCacheModule.FillRectangles(imageHandle, backBrushHandle, ref layoutRect, 1);
                                                    if (lastStatus == TorreZoStatus.OK) {
                                                        // The text is drawn only when the backing fill
                                                        // succeeded, so a failed fill leaves nothing drawn
                                                        // and returns the fill's status.
                                                        lastStatus = FrameCacheModule.DrawString(imageHandle, Text, -1, fontStyleHanlde, ref DstRect, formatHandle, textBrushHandle);
                                                    }
                                                }
                                            }
                                            FrameCacheModule.DeleteStringFormat(formatHandle);
                                        }
                                    }
                                    FrameCacheModule.DeleteFont(fontStyleHanlde);
                                }
                                // The back brush is deleted before the text brush, the reverse of
                                // the order in which they were created.
                                FrameCacheModule.DeleteBrush(backBrushHandle);
                            }
                            FrameCacheModule.DeleteBrush(textBrushHandle);
                        }
                        FrameCacheModule.DeleteGraphics(imageHandle);
                    }
                    FrameCacheModule.DeleteFontFamily(fontHandle);
                }
            } else {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }
        /// <summary>
        /// Draws Text unrotated with its origin at (DstLeft, DstTop), using a solid TextColor brush
        /// and the named font. This follows the same nested create, measure, draw and delete
        /// sequence as the rotated version, minus SetDpi and TransformPoints. An ImageID of 0
        /// returns GenericError.
        /// </summary>
        public TorreZoStatus DrawText(int ImageID, string Text, int DstLeft, int DstTop, float FontSize, FontStyle FontStyle, Color TextColor, string FontName, bool AntiAlias) {
            if (ImageID != 0) {
                int textLength = Strings.Len(Text);
                int fontHandle = 0;
                lastStatus = FrameCacheModule.CreateFontFamilyFromName(FontName, 0, ref fontHandle);
                if (lastStatus == TorreZoStatus.OK) {
                    int imageHandle = 0;
                    lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref imageHandle, PixelFormat.Undefined, false);
                    if (lastStatus == TorreZoStatus.OK) {
                        FrameCacheModule.SetTextRenderingHint(imageHandle,(int)Interaction.IIf(AntiAlias, GdiPlusNative.TextRenderingHint.TextRenderingHintAntiAlias, GdiPlusNative.TextRenderingHint.TextRenderingHintSingleBitPerPixel));
                        int textBrushHandle = 0;
                        lastStatus = FrameCacheModule.CreateSolidFill(TextColor, ref textBrushHandle);
                        if (lastStatus == TorreZoStatus.OK) {
                            int fontStyleHanlde = 0;
                            lastStatus = FrameCacheModule.CreateFont(fontHandle, FontSize, (int)FontStyle, (int)unitMode, ref fontStyleHanlde);
                            if (lastStatus == TorreZoStatus.OK) {
                                // The origin is taken directly from the arguments, and the layout
                                // width and height stay 0 as set by the fresh RECTF.
                                ColorPalettes.RECTF DstRect = new ColorPalettes.RECTF();
                                DstRect.LeftRect = DstLeft;
                                DstRect.Top = DstTop;
                                int formatHandle = 0;
                                lastStatus = FrameCacheModule.CreateStringFormat(0, 0, ref formatHandle);
                                if (lastStatus == TorreZoStatus.OK) {
                                    lastStatus = FrameCacheModule.SetStringFormatFlags(formatHandle, 2048);
                                    if (lastStatus == TorreZoStatus.OK) {
                                        ColorPalettes.RECTF layoutRect = new ColorPalettes.RECTF();
                                        int leftInset = 0;
                                        int topInset = 0;
                                        // The measurement only gates the drawing. layoutRect is
                                        // filled but not read afterwards in this method.
                                        lastStatus = FrameCacheModule.MeasureString(imageHandle, Text, (int)textLength, fontStyleHanlde, ref DstRect, formatHandle, ref layoutRect, ref leftInset, ref topInset);
                                        if (lastStatus == TorreZoStatus.OK) {
                                            lastStatus = FrameCacheModule.DrawString(imageHandle, Text, -1, fontStyleHanlde, ref DstRect, formatHandle, textBrushHandle);
                                        }
                                    }
                                    FrameCacheModule.DeleteStringFormat(formatHandle);
                                }
                                FrameCacheModule.DeleteFont(fontStyleHanlde);
                            }
                            FrameCacheModule.DeleteBrush(textBrushHandle);
                        }
                        FrameCacheModule.DeleteGraphics(imageHandle);
                    }
                    FrameCacheModule.DeleteFontFamily(fontHandle);
                }
            } else {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }
        /// <summary>
        /// Measures Text in the given font and returns the measured Bottom field as its height. It
        /// draws nothing on the image and uses the image only to get a graphics context to measure
        /// with. On an ImageID of 0 or any failed step it returns 0 or whatever partial value
        /// MeasureString left, and the cause is found only in lastStatus.
        /// </summary>
        public float GetTextHeight(int ImageID, string Text, string FontName, float FontSize, FontStyle FontStyle) {
            // This is declared before the ImageID check so the final return always has a value. A
            // default RECTF gives 0 when the lookup fails.
            ColorPalettes.RECTF layoutRect = new ColorPalettes.RECTF();
            if (ImageID != 0) {
                int textLength = Strings.Len(Text);
                int fontHandle = 0;
                lastStatus = FrameCacheModule.CreateFontFamilyFromName(FontName, 0, ref fontHandle);
                if (lastStatus == TorreZoStatus.OK) {
                    int imageHandle = 0;
                    lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref imageHandle, PixelFormat.Undefined, false);
                    if (lastStatus == TorreZoStatus.OK) {
                        int fontStyleHanlde = 0;
                        lastStatus = FrameCacheModule.CreateFont(fontHandle, FontSize, (int)FontStyle, (int)unitMode, ref fontStyleHanlde);
                        if (lastStatus == TorreZoStatus.OK) {
                            // Measuring at origin (0, 0) with a zero size means the returned box
                            // starts at the top-left, so its size fields can be read as the text's
                            // size.
                            ColorPalettes.RECTF NDstRec = new ColorPalettes.RECTF();
                            NDstRec.LeftRect = (int)(0);
                            NDstRec.Top = 0;
                            int formatHandle = 0;
                            lastStatus = FrameCacheModule.CreateStringFormat(0, 0, ref formatHandle);
                            if (lastStatus == TorreZoStatus.OK) {
                                lastStatus = FrameCacheModule.SetStringFormatFlags(formatHandle, 2048);
                                if (lastStatus == TorreZoStatus.OK) {
                                    int leftInset = 0;
                                    int topInset = 0;
                                    // The measured bounds are written into layoutRect, which is
                                    // the value the method reports. The two insets are discarded.
                                    lastStatus = FrameCacheModule.MeasureString(imageHandle, Text, (int)textLength, fontStyleHanlde, ref NDstRec, formatHandle, ref layoutRect, ref (leftInset), ref (topInset));
                                }
                                FrameCacheModule.DeleteStringFormat(formatHandle);
                            }
                            FrameCacheModule.DeleteFont(fontStyleHanlde);
                        }
                        FrameCacheModule.DeleteGraphics(imageHandle);
                    }
                    FrameCacheModule.DeleteFontFamily(fontHandle);
                }
            } else {
                lastStatus = TorreZoStatus.GenericError;
            }
            // Bottom holds the height because RECTF is used as an origin plus a size in this code.
            // For example, a box measured as (0, 0, 87.3, 18.1) returns 18.1.
            return layoutRect.Bottom;
        }
        /// <summary>
        /// Mirrors GetTextHeight but returns the measured width, with the same behaviour on
        /// failure: 0 or a partial value comes back, and the status is left in lastStatus.
        /// </summary>
        public float GetTextWidth(int ImageID,string Text,string FontName, float FontSize,FontStyle FontStyle) {
            ColorPalettes.RECTF layoutRect = new ColorPalettes.RECTF();
            if (ImageID != 0) {
                int textLength = Strings.Len(Text);
                int fontHandle = 0;
                lastStatus = FrameCacheModule.CreateFontFamilyFromName(FontName, 0, ref fontHandle);
                if (lastStatus == TorreZoStatus.OK) {
                    int imageHandle = 0;
                    lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref imageHandle, PixelFormat.Undefined, false);
                    if (lastStatus == TorreZoStatus.OK) {
                        int fontStyleHanlde = 0;
                        lastStatus = FrameCacheModule.CreateFont(fontHandle, FontSize,(int)FontStyle, (int)unitMode, ref fontStyleHanlde);
                        if (lastStatus == TorreZoStatus.OK) {
                            ColorPalettes.RECTF NDstRec = new ColorPalettes.RECTF();
                            NDstRec.LeftRect = (int)(0);
                            NDstRec.Top = 0;
                            int formatHandle = 0;
                            lastStatus = FrameCacheModule.CreateStringFormat(0, 0, ref formatHandle);
                            if (lastStatus == TorreZoStatus.OK) {
                                lastStatus = FrameCacheModule.SetStringFormatFlags(formatHandle, 2048);
                                if (lastStatus == TorreZoStatus.OK) {
                                    int leftInset = 0;
                                    int topInset = 0;
                                    lastStatus = FrameCacheModule.MeasureString(imageHandle, Text, (int)textLength, fontStyleHanlde, ref NDstRec, formatHandle,ref layoutRect, ref (leftInset), ref (topInset));
                                }
                                FrameCacheModule.DeleteStringFormat(formatHandle);
                            }
                            FrameCacheModule.DeleteFont(fontStyleHanlde);
                        }
                        FrameCacheModule.DeleteGraphics(imageHandle);
                    }
                    FrameCacheModule.DeleteFontFamily(fontHandle);
                }
            } else {
                lastStatus = TorreZoStatus.GenericError;
            }
            // RightRect is read as the width of the measured box. For a box of (0, 0, 87.3, 18.1),
            // this returns 87.3.
            return layoutRect.RightRect;
        }
        /// <summary>
        /// Draws Text unrotated at (DstLeft, DstTop) over a rectangle filled with BackColor that
        /// matches the text's measured bounds. Unlike the rotated variant, it does not set the
        /// smoothing mode, so the backing fill uses whatever mode the graphics handle has by
        /// default.
        /// </summary>
        public TorreZoStatus DrawTextBackColor(int ImageID, string Text, int DstLeft, int DstTop, float FontSize, FontStyle FontStyle, Color TextColor, Color BackColor, string FontName, bool AntiAlias) {
            if (ImageID != 0) {
                int textLength = Strings.Len(Text);
                int fontHandle = 0;
                lastStatus = FrameCacheModule.CreateFontFamilyFromName(FontName, 0, ref fontHandle);
                if (lastStatus == TorreZoStatus.OK) {
                    int imageHandle = 0;
                    lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref imageHandle, PixelFormat.Undefined, false);
                    if (lastStatus == TorreZoStatus.OK) {
                        FrameCacheModule.SetTextRenderingHint(imageHandle,(int)Interaction.IIf(AntiAlias, GdiPlusNative.TextRenderingHint.TextRenderingHintAntiAlias, GdiPlusNative.TextRenderingHint.TextRenderingHintSingleBitPerPixel));
                        int textBrushHandle = 0;
                        lastStatus = FrameCacheModule.CreateSolidFill(TextColor, ref textBrushHandle);
                        if (lastStatus == TorreZoStatus.OK) {
                            int backBrushHandle = 0;
                            lastStatus = FrameCacheModule.CreateSolidFill(BackColor, ref backBrushHandle);
                            if (lastStatus == TorreZoStatus.OK) {
                                int fontStyleHanlde = 0;
                                lastStatus = FrameCacheModule.CreateFont(fontHandle, FontSize, (int)FontStyle, (int)unitMode, ref fontStyleHanlde);
                                if (lastStatus == TorreZoStatus.OK) {
                                    ColorPalettes.RECTF DstRect = new ColorPalettes.RECTF();
                                    DstRect.LeftRect = DstLeft;
                                    DstRect.Top = DstTop;
                                    int formatHandle = 0;
                                    lastStatus = FrameCacheModule.CreateStringFormat(0, 0, ref formatHandle);
                                    if (lastStatus == TorreZoStatus.OK) {
                                        lastStatus = FrameCacheModule.SetStringFormatFlags(formatHandle, 2048);
                                        if (lastStatus == TorreZoStatus.OK) {
                                            ColorPalettes.RECTF layoutRect = new ColorPalettes.RECTF();
                                            int leftInset = 0;
                                            int topInset = 0;
                                            // The measured box is computed at the unmapped origin,
                                            // so it lines up with where DrawString places the text
                                            // below.
                                            lastStatus = FrameCacheModule.MeasureString(imageHandle, Text, (int)textLength, fontStyleHanlde, ref DstRect, formatHandle, ref layoutRect, ref leftInset, ref topInset);
                                            if (lastStatus == TorreZoStatus.OK) {
                                                // The background goes down first so that the glyphs
                                                // drawn next sit on top of it.
                                                lastStatus = FrameCacheModule.FillRectangles(imageHandle, backBrushHandle, ref layoutRect, 1);
                                                if (lastStatus == TorreZoStatus.OK) {
                                                    lastStatus = FrameCacheModule.DrawString(imageHandle, Text, -1, fontStyleHanlde, ref DstRect, formatHandle, textBrushHandle);
                                                }
                                            }
                                            FrameCacheModule.DeleteStringFormat(formatHandle);
                                        }
                                    }
                                    FrameCacheModule.DeleteFont(fontStyleHanlde);
                                }
                                FrameCacheModule.DeleteBrush(backBrushHandle);
                            }
                            FrameCacheModule.DeleteBrush(textBrushHandle);
                        }
                        FrameCacheModule.DeleteGraphics(imageHandle);
                    }
                    FrameCacheModule.DeleteFontFamily(fontHandle);
                }
            } else {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }
        /// <summary>
        /// Draws Text wrapped inside the box at (Left, Top) of size Width by Height, using the same
        /// Alignment value for both the horizontal and the line alignment. When DrawBox is true, it
        /// then outlines that box with a black pen one unit wide. Here the graphics handle is
        /// obtained before the font family, unlike the other text methods, and cleanup runs in the
        /// exact reverse of creation.
        /// </summary>
        public TorreZoStatus DrawTextBox(int ImageID, string Text, int Left, int Top, int Width, int Height, float FontSize, TextAlign Alignment, FontStyle FontStyle, Color TextColor, string FontName, bool DrawBox, bool AntiAlias) {
            if (ImageID != 0) {
                int imageHandle = 0;
                lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref imageHandle, PixelFormat.Undefined, false);
                if (lastStatus == TorreZoStatus.OK) {
                    int textForeBrushHandle=0;
                    lastStatus = FrameCacheModule.CreateSolidFill(TextColor, ref textForeBrushHandle);
                    if (lastStatus == TorreZoStatus.OK) {
                        int fontHandle = 0;
                        lastStatus = FrameCacheModule.CreateFontFamilyFromName(FontName, 0, ref fontHandle);
                        if (lastStatus == TorreZoStatus.OK) {
                            int fontStyleHanlde = 0;
                            lastStatus = FrameCacheModule.CreateFont(fontHandle, FontSize,(int)FontStyle, (int)unitMode, ref fontStyleHanlde);
                            if (lastStatus == TorreZoStatus.OK) {
                                int formatHandle = 0;
                                lastStatus = FrameCacheModule.CreateStringFormat(0, 0, ref formatHandle);
                                if (lastStatus == TorreZoStatus.OK) {
                                    // All four fields are set, so this layout has a real size.
                                    // Width and Height bound the text, unlike the zero-size
                                    // layouts used elsewhere in this file.
                                    ColorPalettes.RECTF DstRect;
                                    DstRect.LeftRect = Left;
                                    DstRect.Top = Top;
                                    DstRect.RightRect = Width;
                                    DstRect.Bottom = Height;
                                    // The Alignment enum is cast to int and passed unchanged. The
                                    // numeric values of TextAlign therefore have to match what
                                    // SetStringFormatAlign expects.
                                    lastStatus = FrameCacheModule.SetStringFormatAlign(formatHandle, (int)Alignment);
                                    if (lastStatus == TorreZoStatus.OK) {
                                        // The same value sets the vertical line alignment, so
                                        // Alignment positions the text along both axes within the
                                        // box at once.
                                        lastStatus = FrameCacheModule.SetStringFormatLineAlign(formatHandle,(int)Alignment);
                                        if (lastStatus == TorreZoStatus.OK) {
                                            // No measuring step runs here. The format's alignment
                                            // and the sized layout decide where the text lands
                                            // inside the box.
                                            lastStatus = FrameCacheModule.DrawString(imageHandle, Text, -1, fontStyleHanlde,ref DstRect, formatHandle, textForeBrushHandle);
                                            // The outline is drawn after the text, so the box edge
                                            // sits on top. When DrawBox is true, the returned
                                            // status comes from the pen and rectangle calls rather
                                            // than from DrawString.
                                            if (DrawBox) {
                                                int penHandle = 0;
                                                // The pen colour and width are fixed, Black at 1f,
                                                // and do not follow TextColor.
                                                lastStatus = FrameCacheModule.CreatePen(Color.Black, 1f, 2, ref penHandle);
                                                if (lastStatus == TorreZoStatus.OK) {
                                                    // The outline uses the same DstRect as the text, so
                                                    // it traces exactly the box the text was laid out
                                                    // in.
                                                    lastStatus = FrameCacheModule.DrawRectangles(imageHandle, penHandle, ref DstRect, 1);
                                                    FrameCacheModule.DeletePen(penHandle);
                                                }
                                            }
                                        }
                                    }
                                    FrameCacheModule.DeleteStringFormat(formatHandle);
                                }
                                FrameCacheModule.DeleteFont(fontStyleHanlde);
                            }
                            FrameCacheModule.DeleteFontFamily(fontHandle);
                        }
                        FrameCacheModule.DeleteBrush(textForeBrushHandle);
                    }
                    FrameCacheModule.DeleteGraphics(imageHandle);
                }
            } else {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }
        /// <summary>
        /// Draws Text at (DstLeft, DstTop) with a linear gradient from StartColor to EndColor that
        /// spans the text's measured bounds. The text has to be measured first, because the
        /// gradient brush is built from that measured box. An ImageID of 0 returns GenericError.
        /// </summary>
        public TorreZoStatus DrawTextGradient(int ImageID, string Text, int DstLeft, int DstTop, Color StartColor, Color EndColor, float FontSize, FontStyle FontStyle, string FontName, bool AntiAlias) {
            if (ImageID != 0) {
                int textLength = Strings.Len(Text);
                int fontHandle = 0;
                lastStatus = FrameCacheModule.CreateFontFamilyFromName(FontName, 0, ref fontHandle);
                if (lastStatus == TorreZoStatus.OK) {
                    int imageHandle = 0;
                    lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref imageHandle, PixelFormat.Undefined, false);
                    if (lastStatus == TorreZoStatus.OK) {
                        FrameCacheModule.SetTextRenderingHint(imageHandle,(int)Interaction.IIf(AntiAlias, GdiPlusNative.TextRenderingHint.TextRenderingHintAntiAlias, GdiPlusNative.TextRenderingHint.TextRenderingHintSingleBitPerPixel));
                        int fontStyleHanlde = 0;
                        lastStatus = FrameCacheModule.CreateFont(fontHandle, FontSize,(int)FontStyle, (int)unitMode, ref fontStyleHanlde);
                        if (lastStatus == TorreZoStatus.OK) {
                            ColorPalettes.RECTF DstRect = new ColorPalettes.RECTF();
                            DstRect.LeftRect = DstLeft;
                            DstRect.Top = DstTop;
                            int formatHandle = 0;
                            lastStatus = FrameCacheModule.CreateStringFormat(0, 0, ref formatHandle);
                            if (lastStatus == TorreZoStatus.OK) {
                                lastStatus = FrameCacheModule.SetStringFormatFlags(formatHandle, 2048);
                                if (lastStatus == TorreZoStatus.OK) {
                                    // lRect receives the measured text bounds and then becomes the
                                    // extent of the gradient brush.
                                    var lRect = new ColorPalettes.RECTF();
                                    int leftInset = 0;
                                    int topInset = 0;
                                    // The measured box starts at the given origin. For text
                                    // measured at (20, 30) with size 120 by 24, lRect covers that
                                    // area.
                                    lastStatus = FrameCacheModule.MeasureString(imageHandle, Text,(int)textLength, fontStyleHanlde, ref DstRect,(int)formatHandle, ref lRect, ref(leftInset), ref (topInset));
                                    if (lastStatus == TorreZoStatus.OK) {
                                        int textBrushHandle = 0;
                                        // The gradient runs across lRect from StartColor to
                                        // EndColor, with 0 and 0 as the remaining two arguments.
                                        // Because the brush is sized to the text, the full colour
                                        // range falls across the glyphs.
                                        lastStatus = FrameCacheModule.CreateLineBrush(ref lRect,StartColor, EndColor, 0, 0, ref textBrushHandle);
                                        if (lastStatus == TorreZoStatus.OK) {
                                            lastStatus = FrameCacheModule.DrawString(imageHandle, Text, -1, fontStyleHanlde, ref DstRect, formatHandle, textBrushHandle);
                                            // The gradient brush exists only for this one
                                            // DrawString and is deleted right after it, whatever
                                            // DrawString returned.
                                            FrameCacheModule.DeleteBrush(textBrushHandle);
                                        }
                                    }
                                    FrameCacheModule.DeleteStringFormat(formatHandle);
                                }
                            }
                            FrameCacheModule.DeleteFont(fontStyleHanlde);
                        }
                        FrameCacheModule.DeleteGraphics(imageHandle);
                    }
                    FrameCacheModule.DeleteFontFamily(fontHandle);
                }
            } else {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }
        /// <summary>
        /// Draws Text at (DstLeft, DstTop) filled with an image loaded from TextureFilePath. The
        /// font family, graphics, font and format are set up first, and the file is read only after
        /// measuring succeeds. A missing or unreadable texture file therefore fails late, after
        /// that setup, and its status is returned once everything is deleted.
        /// </summary>
        public TorreZoStatus DrawTextTextureFromFile(int ImageID, string Text, int DstLeft, int DstTop, string TextureFilePath, float FontSize, FontStyle FontStyle, string FontName, bool AntiAlias) {
            if (ImageID != 0) {
                int textLength = Strings.Len(Text);
                int fontHandle = 0;
                lastStatus = FrameCacheModule.CreateFontFamilyFromName(FontName, 0, ref fontHandle);
                if (lastStatus == TorreZoStatus.OK) {
                    int imageHandle = 0;
                    lastStatus = FrameCacheModule.GetGraphicsFromImage(ImageID, ref imageHandle, PixelFormat.Undefined, false);
                    if (lastStatus == TorreZoStatus.OK) {
                        FrameCacheModule.SetTextRenderingHint(imageHandle,(int)Interaction.IIf(AntiAlias, GdiPlusNative.TextRenderingHint.TextRenderingHintAntiAlias, GdiPlusNative.TextRenderingHint.TextRenderingHintSingleBitPerPixel));
                        int fontStyleHanlde = 0;
                        lastStatus = FrameCacheModule.CreateFont(fontHandle, FontSize,(int)FontStyle, (int)unitMode, ref fontStyleHanlde);
                        if (lastStatus == TorreZoStatus.OK) {
                            ColorPalettes.RECTF DstRect = new ColorPalettes.RECTF();
                            DstRect.LeftRect = DstLeft;
                            DstRect.Top = DstTop;
                            int formatHandle = 0;
                            lastStatus = FrameCacheModule.CreateStringFormat(0, 0, ref formatHandle);
                            if (lastStatus == TorreZoStatus.OK) {
                                lastStatus = FrameCacheModule.SetStringFormatFlags(formatHandle, 2048);
                                if (lastStatus == TorreZoStatus.OK) {
                                    var lRect = new ColorPalettes.RECTF();
                                    int leftInset = 0;
                                    int topInset = 0;
                                    // Only a successful measurement lets the texture file be
                                    // loaded. The measured box in lRect is not read afterwards.
                                    lastStatus = FrameCacheModule.MeasureString(imageHandle, Text, (int)textLength, fontStyleHanlde, ref DstRect,(int)formatHandle, ref lRect, ref( leftInset), ref(topInset));
                                    if (lastStatus == TorreZoStatus.OK) {
                                        int sourceImageHandle = 0;
                                        // The texture image is loaded with the same arguments as
                                        // in DrawTexturedLine, once per call.
                                        lastStatus = FrameCacheModule.CreateImageFromFile(ref sourceImageHandle, TextureFilePath, false, false, true, null, false, true);
                                        if (lastStatus == TorreZoStatus.OK) {
                                            int sourceBrushHandle = 0;
                                            lastStatus = FrameCacheModule.CreateTexture(sourceImageHandle, 0, ref sourceBrushHandle);
                                            if (lastStatus == TorreZoStatus.OK) {
                                                // The glyphs are filled through the texture brush,
                                                // so the loaded image shows through the letter
                                                // shapes.
                                                lastStatus = FrameCacheModule.DrawString(imageHandle, Text, -1, fontStyleHanlde, ref DstRect, formatHandle, sourceBrushHandle);
                                                FrameCacheModule.DeleteBrush(sourceBrushHandle);
                                            }
                                            // The texture image is released after its brush, and
                                            // both are freed before the string format, font and
                                            // graphics handles.
                                            FrameCacheModule.ReleaseImage(sourceImageHandle);
                                        }
                                    }
                                }
                                FrameCacheModule.DeleteStringFormat(formatHandle);
                            }
                            FrameCacheModule.DeleteFont(fontStyleHanlde);
                        }
                        FrameCacheModule.DeleteGraphics(imageHandle);
                    }
                    FrameCacheModule.DeleteFontFamily(fontHandle);
                }
            } else {
                lastStatus = TorreZoStatus.GenericError;
            }
            return lastStatus;
        }
    }
}
