/*
 * Declares the COM-visible interface that TorreZoImaging implements, listing every imaging,
 * drawing, file, PDF, OCR, printing, tag and Twain member that COM clients can reach on one
 * object. Most members name their target by plain int values such as ImageID, SrcImage, DstImage,
 * TemplateID or PdfID instead of object references, and many creation members return an int of
 * that same type. Each member carries its own DispId, numbered 1 to 693 in declaration order with
 * no gaps or repeats, and no InterfaceType attribute is given, so the runtime exposes it as a dual
 * interface whose vtable order is also declaration order. Several groups take no handle at all
 * (print, font, Twain, OCR character, region-of-interest and read-only switches), so whatever they
 * set or read is not tied to an image passed in.
 */
using System;
using Operators = TorreZo.Operator;

namespace TorreZo
{
    public partial class TorreZoImaging : TorreZoImaging._TorreZoImaging
    {

    /// <summary>
    /// C# lets a class implement an interface nested in itself, so outside code names this
    /// TorreZoImaging._TorreZoImaging. As a dual interface it serves early-bound COM callers
    /// through vtable slots in declaration order and late-bound callers through the DispIds, so a
    /// new member belongs at the end with the next free id, 694; inserting or reordering members
    /// shifts the slot of everything after it even when the DispIds stay put.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface _TorreZoImaging
        {
						/// <summary>
						/// COM has no overloading, so the type library exporter keeps the plain
						/// name for the first overload and appends a suffix such as _2 to later
						/// ones in declaration order; COM clients call this pair as
						/// SetTransparencyColor and SetTransparencyColor_2, and swapping the
						/// declarations swaps what those names reach. No member uses DispId 0, the
						/// COM default-member id, so no member is reachable by invoking the object
						/// itself.
						/// </summary>
						[System.Runtime.InteropServices.DispId(1)]
            TorreZoStatus SetTransparencyColor(int ImageID, System.Drawing.Color TransparentColor);
						/// <summary>
						/// Differs from DispId 1 only by the trailing float Threshold, so a C#
						/// caller picks it just by passing a third argument; an int such as 10
						/// converts implicitly to float and still resolves here, while a double
						/// needs a cast.
						/// </summary>
						[System.Runtime.InteropServices.DispId(2)]
            TorreZoStatus SetTransparencyColor(int ImageID, System.Drawing.Color TransparentColor, float Threshold);
						[System.Runtime.InteropServices.DispId(3)]
            TorreZoStatus SetTransparency(int ImageID, int TransparencyValue);
						[System.Runtime.InteropServices.DispId(4)]
            TorreZoStatus SetBrightness(int ImageID, int Brightness);
						[System.Runtime.InteropServices.DispId(5)]
            TorreZoStatus SetContrast(int ImageID, int Contrast);
						/// <summary>
						/// Gamma is an int like the other single-value adjustments in this block,
						/// so a fractional gamma cannot be passed through this member.
						/// </summary>
						[System.Runtime.InteropServices.DispId(6)]
            TorreZoStatus SetGammaCorrection(int ImageID, int Gamma);
						[System.Runtime.InteropServices.DispId(7)]
            TorreZoStatus SetSaturation(int ImageID, int Saturation);
						/// <summary>
						/// The region is a corner plus Width and Height, the same convention as
						/// Crop and CreateClonedTorreZoImageArea, not two corners: a 100-pixel-wide
						/// strip starting at x = 20 is SrcLeft 20, Width 100, not a right edge of
						/// 120.
						/// </summary>
						[System.Runtime.InteropServices.DispId(8)]
            TorreZoStatus CopyRegionToClipboard(int ImageID, int SrcLeft, int SrcTop, int Width, int Height);
						[System.Runtime.InteropServices.DispId(9)]
            TorreZoStatus CopyToClipboard(int ImageID);
						/// <summary>
						/// Takes no ImageID, so it cannot single out clipboard content that came
						/// from one particular image.
						/// </summary>
						[System.Runtime.InteropServices.DispId(10)]
            void DeleteClipboardData();
						/// <summary>
						/// The three adjustments are all int in red, green, blue order, so a
						/// positional mix-up compiles and silently adjusts the wrong channel.
						/// </summary>
						[System.Runtime.InteropServices.DispId(11)]
            TorreZoStatus AdjustRGB(int ImageID, int RedAdjust, int GreenAdjust, int BlueAdjust);
						[System.Runtime.InteropServices.DispId(12)]
            TorreZoStatus SwapColor(int ImageID, System.Drawing.Color ColorSrc, System.Drawing.Color ColorDst);
						/// <summary>
						/// Exported second as SwapColor_2. ColorSrc comes before ColorDst and both
						/// are Color, so reversing them compiles and inverts the replacement.
						/// </summary>
						[System.Runtime.InteropServices.DispId(13)]
            TorreZoStatus SwapColor(int ImageID, System.Drawing.Color ColorSrc, System.Drawing.Color ColorDst, float Threshold);
						/// <summary>
						/// The six Keep and Remove members take only an image id; which channel is
						/// affected is fixed by the member chosen, so code selecting a channel at
						/// run time has to branch between members.
						/// </summary>
						[System.Runtime.InteropServices.DispId(14)]
            TorreZoStatus KeepRedComponent(int ImageID);
						[System.Runtime.InteropServices.DispId(15)]
            TorreZoStatus KeepGreenComponent(int ImageID);
						[System.Runtime.InteropServices.DispId(16)]
            TorreZoStatus KeepBlueComponent(int ImageID);
						[System.Runtime.InteropServices.DispId(17)]
            TorreZoStatus RemoveRedComponent(int ImageID);
						[System.Runtime.InteropServices.DispId(18)]
            TorreZoStatus RemoveGreenComponent(int ImageID);
						[System.Runtime.InteropServices.DispId(19)]
            TorreZoStatus RemoveBlueComponent(int ImageID);
						/// <summary>
						/// Factor is a float, so an int such as 2 converts implicitly, but a double
						/// variable needs an explicit cast. The three Scale members run blue,
						/// green, red, the reverse of the Keep and Remove order, and their DispIds
						/// 20 to 22 follow that order.
						/// </summary>
						[System.Runtime.InteropServices.DispId(20)]
            TorreZoStatus ScaleBlueComponent(int ImageID, float Factor);
						[System.Runtime.InteropServices.DispId(21)]
            TorreZoStatus ScaleGreenComponent(int ImageID, float Factor);
						[System.Runtime.InteropServices.DispId(22)]
            TorreZoStatus ScaleRedComponent(int ImageID, float Factor);
						/// <summary>
						/// The five SwapColorsRGBto members cover the channel orders other than RGB
						/// itself: three channels give 3! = 6 orders, minus the identity, leaving
						/// the five suffixes BRG, GBR, RBG, BGR and GRB.
						/// </summary>
						[System.Runtime.InteropServices.DispId(23)]
            TorreZoStatus SwapColorsRGBtoBRG(int ImageID);
						[System.Runtime.InteropServices.DispId(24)]
            TorreZoStatus SwapColorsRGBtoGBR(int ImageID);
						[System.Runtime.InteropServices.DispId(25)]
            TorreZoStatus SwapColorsRGBtoRBG(int ImageID);
						[System.Runtime.InteropServices.DispId(26)]
            TorreZoStatus SwapColorsRGBtoBGR(int ImageID);
						[System.Runtime.InteropServices.DispId(27)]
            TorreZoStatus SwapColorsRGBtoGRB(int ImageID);
						[System.Runtime.InteropServices.DispId(28)]
            TorreZoStatus PaletteConvertToHalftone(int ImageID);
						/// <summary>
						/// Setting, reading and testing the palette's transparent colour are three
						/// separate dispatch members, 29 to 31.
						/// </summary>
						[System.Runtime.InteropServices.DispId(29)]
            TorreZoStatus PaletteSetTransparentColor(int ImageID, System.Drawing.Color TransparentColor);
						/// <summary>
						/// Color is a struct and cannot be null, so this return value alone does
						/// not show whether a transparent entry exists; PaletteHasTransparentColor
						/// answers that question on its own.
						/// </summary>
						[System.Runtime.InteropServices.DispId(30)]
            System.Drawing.Color PaletteGetTransparentColor(int ImageID);
						[System.Runtime.InteropServices.DispId(31)]
						bool PaletteHasTransparentColor(int ImageID);
						/// <summary>
						/// Both arguments are ref, so C# callers must pass assigned variables, even
						/// an empty array and 0. The entry count travels separately from the array,
						/// so the array's Length and EntriesCount are two reported values, and both
						/// should be read back after the call.
						/// </summary>
						[System.Runtime.InteropServices.DispId(32)]
            TorreZoStatus PaletteGet(int ImageID, ref System.Drawing.Color[] ColorEntries, ref int EntriesCount);
						[System.Runtime.InteropServices.DispId(33)]
            PaletteType PaletteGetType(int ImageID);
						/// <summary>
						/// Returns a plain int count rather than a status, so a failed lookup
						/// cannot be told apart through TorreZoStatus here.
						/// </summary>
						[System.Runtime.InteropServices.DispId(34)]
						int PaletteGetColorsCount(int ImageID);
						[System.Runtime.InteropServices.DispId(35)]
            System.Drawing.Color PaletteGetEntry(int ImageID, int Entry);
						/// <summary>
						/// Both indices are int, so their order is free to swap; swapping two
						/// entries is the same whichever comes first.
						/// </summary>
						[System.Runtime.InteropServices.DispId(36)]
            TorreZoStatus PaletteSwapEntries(int ImageID, int Entrie1, int Entrie2);
						/// <summary>
						/// Takes the array by ref even though it supplies a palette; for COM that
						/// marshals it as an in/out SAFEARRAY, and in C# it requires a variable, so
						/// an inline new Color[] { ... } expression cannot be passed directly.
						/// </summary>
						[System.Runtime.InteropServices.DispId(37)]
            TorreZoStatus PaletteSet(int ImageID, ref System.Drawing.Color[] ColorEntries);
						/// <summary>
						/// These colour conversions take no ImageID and return nothing; their
						/// results come back only through the ref parameters, which C# requires to
						/// be assigned before the call, so callers initialise the outputs, for
						/// example to 0.
						/// </summary>
						[System.Runtime.InteropServices.DispId(38)]
						void ColorRGBtoCMY(int RedValue, int GreenValue, int BlueValue, ref int CyanReturn, ref int MagentaReturn, ref int YellowReturn);
						/// <summary>
						/// Adds a fourth output, BlackReturn, after the three CMY outputs, so
						/// callers switching from ColorRGBtoCMY must add one more assigned variable
						/// at the end.
						/// </summary>
						[System.Runtime.InteropServices.DispId(39)]
						void ColorRGBtoCMYK(int RedValue, int GreenValue, int BlueValue, ref int CyanReturn, ref int MagentaReturn, ref int YellowReturn, ref int BlackReturn);
						/// <summary>
						/// Here Black sits among the inputs, before the three RGB outputs, the
						/// mirror of ColorRGBtoCMYK's layout.
						/// </summary>
						[System.Runtime.InteropServices.DispId(40)]
						void ColorCMYKtoRGB(int Cyan, int Magenta, int Yellow, int Black, ref int RedReturn, ref int GreenReturn, ref int BlueReturn);
						[System.Runtime.InteropServices.DispId(41)]
						void ColorCMYtoRGB(int Cyan, int Magenta, int Yellow, ref int RedReturn, ref int GreenReturn, ref int BlueReturn);
						/// <summary>
						/// Unlike the CMY conversions this takes byte channels: constants 0 to 255
						/// convert implicitly, so ColorRGBtoHSL(200, 100, 50, ...) compiles, but
						/// 256 or any int variable needs a (byte) cast. The HSL outputs are float,
						/// so they need float variables, not int.
						/// </summary>
						[System.Runtime.InteropServices.DispId(42)]
						void ColorRGBtoHSL(byte RedValue, byte GreenValue, byte BlueValue, ref float HueReturn, ref float SaturationReturn, ref float LightnessReturn);
						/// <summary>
						/// The mirror of ColorRGBtoHSL: float inputs and ref byte outputs, so the
						/// RGB results must be received into byte variables, not int ones.
						/// </summary>
						[System.Runtime.InteropServices.DispId(43)]
						void ColorHSLtoRGB(float HueValue, float SaturationValue, float LightnessValue, ref byte RedReturn, ref byte GreenReturn, ref byte BlueReturn);
						/// <summary>
						/// Three overloads share the name and C# picks by count and type: ARGB(128,
						/// 255, 0, 0) and ARGB(255, 0, 0) use the byte forms because int constants
						/// 0 to 255 convert to byte, while ARGB(0x7FFF0000) or any single int
						/// variable picks the int form. Three or four int variables do not compile
						/// without casts. COM sees them as ARGB, ARGB_2 and ARGB_3 in this order.
						/// </summary>
						[System.Runtime.InteropServices.DispId(44)]
            System.Drawing.Color ARGB(byte Alpha, byte Red, byte Green, byte Blue);
						[System.Runtime.InteropServices.DispId(45)]
            System.Drawing.Color ARGB(byte Red, byte Green, byte Blue);
						[System.Runtime.InteropServices.DispId(46)]
            System.Drawing.Color ARGB(int iargb);
						[System.Runtime.InteropServices.DispId(47)]
            TorreZoStatus AutoDeskew(int ImageID);
						/// <summary>
						/// The second overload adds the same MaxAngleOfResearch float that
						/// GetSkewAngle takes, and an int argument converts to it implicitly.
						/// </summary>
						[System.Runtime.InteropServices.DispId(48)]
            TorreZoStatus AutoDeskew(int ImageID, float MaxAngleOfResearch);
						/// <summary>
						/// Returns a float angle rather than a TorreZoStatus, so failure cannot be
						/// reported through the status type from this member's return value.
						/// </summary>
						[System.Runtime.InteropServices.DispId(49)]
            float GetSkewAngle(int ImageID, float MaxAngleOfResearch);
						[System.Runtime.InteropServices.DispId(50)]
            TorreZoStatus CropWhiteBorders(int ImageID);
						/// <summary>
						/// The int-Confidence and float-Confidence overloads also differ in count:
						/// CropWhiteBorders(id, 90) picks this form, while CropWhiteBorders(id, 90,
						/// 2) has only the three-argument form to match, so the int 90 converts to
						/// float and lands there.
						/// </summary>
						[System.Runtime.InteropServices.DispId(51)]
            TorreZoStatus CropWhiteBorders(int ImageID, int Confidence);
						/// <summary>
						/// SkipLinesCount is only available together with a float Confidence; there
						/// is no overload taking an int confidence and a skip count.
						/// </summary>
						[System.Runtime.InteropServices.DispId(52)]
            TorreZoStatus CropWhiteBorders(int ImageID, float Confidence, int SkipLinesCount);
						[System.Runtime.InteropServices.DispId(53)]
            TorreZoStatus CropBlackBorders(int ImageID);
						/// <summary>
						/// Same overload layout as CropWhiteBorders, and the Ex variant below
						/// repeats it again, so a C# call with two int arguments always resolves to
						/// the int-Confidence form of whichever name is used.
						/// </summary>
						[System.Runtime.InteropServices.DispId(54)]
            TorreZoStatus CropBlackBorders(int ImageID, int Confidence);
						[System.Runtime.InteropServices.DispId(55)]
            TorreZoStatus CropBlackBorders(int ImageID, float Confidence, int SkipLinesCount);
						[System.Runtime.InteropServices.DispId(56)]
            TorreZoStatus CropBlackBordersEx(int ImageID);
						[System.Runtime.InteropServices.DispId(57)]
            TorreZoStatus CropBlackBordersEx(int ImageID, int Confidence);
						[System.Runtime.InteropServices.DispId(58)]
            TorreZoStatus CropBlackBordersEx(int ImageID, float Confidence, int SkipLinesCount);
						[System.Runtime.InteropServices.DispId(59)]
            TorreZoStatus CropBorders(int ImageID);
						[System.Runtime.InteropServices.DispId(60)]
            TorreZoStatus CropBorders(int ImageID, int Confidence);
						/// <summary>
						/// PixelReference appears only in the last two overloads, so choosing a
						/// ReferencePoint requires a float Confidence.
						/// </summary>
						[System.Runtime.InteropServices.DispId(61)]
            TorreZoStatus CropBorders(int ImageID, float Confidence, ReferencePoint PixelReference);
						/// <summary>
						/// The only crop member with ref Left, Top, Width and Height, so the only
						/// one that can report a rectangle back; C# requires all four to be
						/// assigned before the call. It is exported as CropBorders_4.
						/// </summary>
						[System.Runtime.InteropServices.DispId(62)]
            TorreZoStatus CropBorders(int ImageID, float Confidence, ReferencePoint PixelReference, ref int Left, ref int Top, ref int Width, ref int Height);
						/// <summary>
						/// Takes corner plus size like the clipboard and clone members: keeping x
						/// from 10 through 109 is Left 10, Width 100.
						/// </summary>
						[System.Runtime.InteropServices.DispId(63)]
            TorreZoStatus Crop(int ImageID, int Left, int Top, int Width, int Height);
						/// <summary>
						/// All four edge crops take a single int named Lines, even for the left and
						/// right edges where the count runs across columns.
						/// </summary>
						[System.Runtime.InteropServices.DispId(64)]
            TorreZoStatus CropTop(int ImageID, int Lines);
						[System.Runtime.InteropServices.DispId(65)]
            TorreZoStatus CropBottom(int ImageID, int Lines);
						[System.Runtime.InteropServices.DispId(66)]
            TorreZoStatus CropLeft(int ImageID, int Lines);
						[System.Runtime.InteropServices.DispId(67)]
            TorreZoStatus CropRight(int ImageID, int Lines);
						/// <summary>
						/// The HDC, Graphics and Hwnd forms share the same trailing rectangle and
						/// InterpolationMode, so switching target changes only the second argument.
						/// The hdc and HANDLE parameters are both IntPtr, so passing a window
						/// handle where a device context is expected compiles without complaint.
						/// </summary>
						[System.Runtime.InteropServices.DispId(68)]
            TorreZoStatus DrawTorreZoImageOnHDC(int ImageID, IntPtr hdc, int DstLeft, int DstTop, int DstWidth, int DstHeight, InterpolationMode InterpolationMode);
						[System.Runtime.InteropServices.DispId(69)]
            TorreZoStatus DrawTorreZoImageOnGraphics(int ImageID, System.Drawing.Graphics g, int DstLeft, int DstTop, int DstWidth, int DstHeight, InterpolationMode InterpolationMode);
						[System.Runtime.InteropServices.DispId(70)]
            TorreZoStatus DrawTorreZoImageOnHwnd(int ImageID, IntPtr HANDLE, int DstLeft, int DstTop, int DstWidth, int DstHeight, InterpolationMode InterpolationMode);
						/// <summary>
						/// The destination rectangle comes first, then the source; all eight are
						/// int, so transposing the groups compiles and draws the wrong area. To
						/// draw the 50x50 block at (10,10) scaled to 100x100 at (0,0), pass 0, 0,
						/// 100, 100 and then 10, 10, 50, 50.
						/// </summary>
						[System.Runtime.InteropServices.DispId(71)]
            TorreZoStatus DrawTorreZoImageRectOnHDC(int ImageID, IntPtr hdc, int DstLeft, int DstTop, int DstWidth, int DstHeight, int SrcLeft, int SrcTop, int SrcWidth, int SrcHeight, InterpolationMode InterpolationMode);
						[System.Runtime.InteropServices.DispId(72)]
            TorreZoStatus DrawTorreZoImageRectOnGraphics(int ImageID, System.Drawing.Graphics g, int DstLeft, int DstTop, int DstWidth, int DstHeight, int SrcLeft, int SrcTop, int SrcWidth, int SrcHeight, InterpolationMode InterpolationMode);
						[System.Runtime.InteropServices.DispId(73)]
            TorreZoStatus DrawTorreZoImageRectOnHwnd(int ImageID, IntPtr HANDLE, int DstLeft, int DstTop, int DstWidth, int DstHeight, int SrcLeft, int SrcTop, int SrcWidth, int SrcHeight, InterpolationMode InterpolationMode);
						/// <summary>
						/// The checksum members take and return strings with no image involved, so
						/// they can run before any image exists.
						/// </summary>
						[System.Runtime.InteropServices.DispId(74)]
            string BarCodeGetChecksumEAN13(string Code);
						[System.Runtime.InteropServices.DispId(75)]
            bool BarCodeIsValidEAN13(string Code);
						[System.Runtime.InteropServices.DispId(76)]
            string BarCodeGetChecksum25i(string Code);
						[System.Runtime.InteropServices.DispId(77)]
            string BarCodeGetChecksum39(string Code);
						/// <summary>
						/// Each BarCodeGetWidth member takes the same Code and Height, and for 25i
						/// and 39 the same AddCheckSum, as its draw counterpart, so passing
						/// identical values lets a caller size the bar code before choosing
						/// DstLeft, for example drawing at 500 minus the width to end at x = 500.
						/// </summary>
						[System.Runtime.InteropServices.DispId(78)]
            TorreZoStatus BarCodeDraw25i(int ImageID, string Code, int DstLeft, int DstTop, int Height, bool AddCheckSum, System.Drawing.Color PenColor);
						[System.Runtime.InteropServices.DispId(79)]
            int BarCodeGetWidth25i(int ImageID, string Code, int Height, bool AddCheckSum);
						[System.Runtime.InteropServices.DispId(80)]
            TorreZoStatus BarCodeDraw39(int ImageID, string Code, int DstLeft, int DstTop, int Height, bool AddCheckSum, System.Drawing.Color PenColor);
						[System.Runtime.InteropServices.DispId(81)]
            int BarCodeGetWidth39(int ImageID, string Code, int Height, bool AddCheckSum);
						/// <summary>
						/// The 128 pair has no AddCheckSum flag, unlike the 25i and 39 pairs, so
						/// code shared across symbologies cannot pass that flag uniformly.
						/// </summary>
						[System.Runtime.InteropServices.DispId(82)]
            TorreZoStatus BarCodeDraw128(int ImageID, string Code, int DstLeft, int DstTop, int Height, System.Drawing.Color PenColor);
						[System.Runtime.InteropServices.DispId(83)]
            int BarCodeGetWidth128(int ImageID, string Code, int Height);
						/// <summary>
						/// EAN13 drawing adds a float FontSize that BarCodeGetWidthEAN13 does not
						/// take, so the width member cannot reflect that argument.
						/// </summary>
						[System.Runtime.InteropServices.DispId(84)]
            TorreZoStatus BarCodeDrawEAN13(int ImageID, string Code, int DstLeft, int DstTop, int Height, float FontSize, System.Drawing.Color PenColor);
						[System.Runtime.InteropServices.DispId(85)]
						int BarCodeGetWidthEAN13(int ImageID, string Code, int Height);
						/// <summary>
						/// Transparency is an int here, while SetTransparencyColor and SwapColor
						/// take a float Threshold; SrcImage precedes DstImage and both are int, so
						/// swapping them compiles and draws the wrong image onto the other.
						/// </summary>
						[System.Runtime.InteropServices.DispId(86)]
            TorreZoStatus DrawTorreZoImageTransparency(int SrcImage, int DstImage, int Transparency, int DstLeft, int DstTop, int DstWidth, int DstHeight, InterpolationMode InterpolationMode);
						[System.Runtime.InteropServices.DispId(87)]
            TorreZoStatus DrawTorreZoImageTransparencyColor(int SrcImage, int DstImage, System.Drawing.Color TransparentColor, int DstLeft, int DstTop, int DstWidth, int DstHeight, InterpolationMode InterpolationMode);
						/// <summary>
						/// The Threshold float sits before the destination rectangle, not at the
						/// end as in SetTransparencyColor, so moving arguments between the two
						/// overloads means inserting it in the middle.
						/// </summary>
						[System.Runtime.InteropServices.DispId(88)]
            TorreZoStatus DrawTorreZoImageTransparencyColor(int SrcImage, int DstImage, System.Drawing.Color TransparentColor, float Threshold, int DstLeft, int DstTop, int DstWidth, int DstHeight, InterpolationMode InterpolationMode);
						/// <summary>
						/// The clipping outline is a Point array with no ref, so the caller's array
						/// is passed in only.
						/// </summary>
						[System.Runtime.InteropServices.DispId(89)]
            TorreZoStatus DrawTorreZoImageClipped(int SrcImage, int DstImage, System.Drawing.Point[] arPoints);
						[System.Runtime.InteropServices.DispId(90)]
            TorreZoStatus DrawTorreZoImage(int SrcImage, int DstImage, int DstLeft, int DstTop, int DstWidth, int DstHeight, InterpolationMode InterpolationMode);
						[System.Runtime.InteropServices.DispId(91)]
            TorreZoStatus DrawTorreZoImageRect(int SrcImage, int DstImage, int DstLeft, int DstTop, int DstWidth, int DstHeight, int SrcLeft, int SrcTop, int SrcWidth, int SrcHeight, InterpolationMode InterpolationMode);
						/// <summary>
						/// Op is the aliased TorreZo.Operator type; it sits between the rectangle
						/// and InterpolationMode, and the Rect variant keeps the same position
						/// after its source rectangle.
						/// </summary>
						[System.Runtime.InteropServices.DispId(92)]
            TorreZoStatus DrawTorreZoImageOP(int SrcImage, int DstImage, int DstLeft, int DstTop, int DstWidth, int DstHeight, Operators Op, InterpolationMode InterpolationMode);
						[System.Runtime.InteropServices.DispId(93)]
            TorreZoStatus DrawTorreZoImageOPRect(int SrcImage, int DstImage, int DstLeft, int DstTop, int DstWidth, int DstHeight, int SrcLeft, int SrcTop, int SrcWidth, int SrcHeight, Operators Op, InterpolationMode InterpolationMode);
						/// <summary>
						/// The six ints are three x/y pairs in order 1, 2, 3; AntiAlias comes after
						/// InterpolationMode, the reverse of where other draw members place their
						/// trailing flags.
						/// </summary>
						[System.Runtime.InteropServices.DispId(94)]
            TorreZoStatus DrawTorreZoImageSkewing(int SrcImage, int DstImage, int DstLeft1, int DstTop1, int DstLeft2, int DstTop2, int DstLeft3, int DstTop3, InterpolationMode InterpolationMode, bool AntiAlias);
						/// <summary>
						/// DrawArc and DrawPie take float angles while the rectangle is int;
						/// PenWidth comes before PenColor here, as in DrawLine, but DrawCircle and
						/// DrawEllipse put PenColor first, and since Color and int differ the
						/// compiler catches a swap.
						/// </summary>
						[System.Runtime.InteropServices.DispId(95)]
            TorreZoStatus DrawArc(int ImageID, int DstLeft, int DstTop, int Width, int Height, float StartAngle, float SweepAngle, int PenWidth, System.Drawing.Color PenColor, bool AntiAlias);
						[System.Runtime.InteropServices.DispId(96)]
            TorreZoStatus DrawBezier(int ImageID, int Left1, int Top1, int Left2, int Top2, int Left3, int Top3, int Left4, int Top4, int PenWidth, System.Drawing.Color PenColor, bool AntiAlias);
						/// <summary>
						/// Color before PenWidth, unlike DrawLine and DrawRectangle; a C# call
						/// copied from those will not compile until the two are exchanged, which
						/// keeps the mix-up from reaching run time.
						/// </summary>
						[System.Runtime.InteropServices.DispId(97)]
            TorreZoStatus DrawCircle(int ImageID, int DstLeft, int DstTop, int Diameter, System.Drawing.Color PenColor, int PenWidth, bool AntiAlias);
						[System.Runtime.InteropServices.DispId(98)]
            TorreZoStatus DrawCurve(int ImageID, System.Drawing.Point[] arPoints, int PenWidth, System.Drawing.Color PenColor, bool AntiAlias);
						/// <summary>
						/// The only curve member with a Tension float and a FillMode; DrawCurve and
						/// DrawClosedCurve take neither.
						/// </summary>
						[System.Runtime.InteropServices.DispId(99)]
            TorreZoStatus DrawFilledClosedCurve(int ImageID, System.Drawing.Point[] arPoints, System.Drawing.Color FillColor, float Tension, System.Drawing.Drawing2D.FillMode FillMD, bool AntiAlias);
						[System.Runtime.InteropServices.DispId(100)]
            TorreZoStatus DrawClosedCurve(int ImageID, System.Drawing.Point[] arPoints, int PenWidth, System.Drawing.Color PenColor, bool AntiAlias);
						[System.Runtime.InteropServices.DispId(101)]
            TorreZoStatus DrawPolygon(int ImageID, System.Drawing.Point[] arPoints, int PenWidth, System.Drawing.Color PenColor, bool AntiAlias);
						[System.Runtime.InteropServices.DispId(102)]
            TorreZoStatus DrawEllipse(int ImageID, int DstLeft, int DstTop, int Width, int Height, System.Drawing.Color PenColor, int PenWidth, bool AntiAlias);
						/// <summary>
						/// The filled members take only a fill colour and AntiAlias, no PenWidth,
						/// so outline and fill of one shape need two calls.
						/// </summary>
						[System.Runtime.InteropServices.DispId(103)]
            TorreZoStatus DrawFilledCircle(int ImageID, int DstLeft, int DstTop, int Diameter, System.Drawing.Color FillColor, bool AntiAlias);
						[System.Runtime.InteropServices.DispId(104)]
            TorreZoStatus DrawFilledPolygon(int ImageID, System.Drawing.Point[] arPoints, System.Drawing.Color FillColor, System.Drawing.Drawing2D.FillMode FillMD, bool AntiAlias);
						[System.Runtime.InteropServices.DispId(105)]
            TorreZoStatus DrawFilledEllipse(int ImageID, int DstLeft, int DstTop, int Width, int Height, System.Drawing.Color FillColor, bool AntiAlias);
						[System.Runtime.InteropServices.DispId(106)]
            TorreZoStatus DrawFilledRectangle(int ImageID, int DstLeft, int DstTop, int Width, int Height, System.Drawing.Color FillColor, bool AntiAlias);
						[System.Runtime.InteropServices.DispId(107)]
            TorreZoStatus DrawGradientCurve(int ImageID, System.Drawing.Point[] arPoints, int PenWidth, System.Drawing.Color StartColor, System.Drawing.Color EndColor, bool AntiAlias);
						[System.Runtime.InteropServices.DispId(108)]
            TorreZoStatus DrawGradientLine(int ImageID, int SrcLeft, int SrcTop, int DstLeft, int DstTop, int PenWidth, System.Drawing.Color StartColor, System.Drawing.Color EndColor, bool AntiAlias);
						/// <summary>
						/// DrawGrid is the only shape member here with no AntiAlias flag, and its
						/// two step values are ints in horizontal, vertical order.
						/// </summary>
						[System.Runtime.InteropServices.DispId(109)]
            TorreZoStatus DrawGrid(int ImageID, int DstLeft, int DstTop, int Width, int Height, int HorizontalStep, int VerticalStep, int PenWidth, System.Drawing.Color PenColor);
						[System.Runtime.InteropServices.DispId(110)]
            TorreZoStatus DrawLine(int ImageID, int SrcLeft, int SrcTop, int DstLeft, int DstTop, int PenWidth, System.Drawing.Color PenColor, bool AntiAlias);
						[System.Runtime.InteropServices.DispId(111)]
            TorreZoStatus DrawLineArrow(int ImageID, int SrcLeft, int SrcTop, int DstLeft, int DstTop, int PenWidth, System.Drawing.Color PenColor, bool AntiAlias);
						[System.Runtime.InteropServices.DispId(112)]
            TorreZoStatus DrawRoundedRectangle(int ImageID, int DstLeft, int DstTop, int Width, int Height, float Radius, int PenWidth, System.Drawing.Color PenColor, bool AntiAlias);
						[System.Runtime.InteropServices.DispId(113)]
            TorreZoStatus DrawFilledRoundedRectangle(int ImageID, int DstLeft, int DstTop, int Width, int Height, float Radius, System.Drawing.Color FillColor, bool AntiAlias);
						[System.Runtime.InteropServices.DispId(114)]
            TorreZoStatus DrawRectangle(int ImageID, int DstLeft, int DstTop, int Width, int Height, int PenWidth, System.Drawing.Color PenColor, bool AntiAlias);
						[System.Runtime.InteropServices.DispId(115)]
            TorreZoStatus DrawPie(int ImageID, int DstLeft, int DstTop, int Width, int Height, float StartAngle, float SweepAngle, int PenWidth, System.Drawing.Color PenColor, bool AntiAlias);
						[System.Runtime.InteropServices.DispId(116)]
            TorreZoStatus DrawFilledPie(int ImageID, int DstLeft, int DstTop, int Width, int Height, float StartAngle, float SweepAngle, System.Drawing.Color FillColor, bool AntiAlias);
						/// <summary>
						/// The rotated rectangles put Angle right after ImageID, before the
						/// position, unlike DrawArc and DrawPie where angles follow the rectangle.
						/// </summary>
						[System.Runtime.InteropServices.DispId(117)]
            TorreZoStatus DrawRotatedFillRectangle(int ImageID, float Angle, int DstLeft, int DstTop, int Width, int Height, System.Drawing.Color FillColor, bool AntiAlias);
						[System.Runtime.InteropServices.DispId(118)]
            TorreZoStatus DrawRotatedRectangle(int ImageID, float Angle, int DstLeft, int DstTop, int Width, int Height, int PenWidth, System.Drawing.Color PenColor, bool AntiAlias);
						/// <summary>
						/// The texture comes from a file path string rather than an image id, while
						/// DrawTextTextureFromTorreZoImage further on offers the image-id route for
						/// text.
						/// </summary>
						[System.Runtime.InteropServices.DispId(119)]
            TorreZoStatus DrawTexturedLine(int ImageID, int SrcLeft, int SrcTop, int DstLeft, int DstTop, int PenWidth, string TextureFilePath, bool AntiAlias);
						/// <summary>
						/// FontName comes near the end, after the colours, while GetTextHeight and
						/// GetTextWidth put it right after Text; Text and FontName are both
						/// strings, so carrying argument order between them compiles and swaps the
						/// text with the font name.
						/// </summary>
						[System.Runtime.InteropServices.DispId(120)]
            TorreZoStatus DrawRotatedText(int ImageID, float Angle, string Text, int DstLeft, int DstTop, float FontSize, FontStyle FontStyle, System.Drawing.Color TextColor, string FontName, bool AntiAlias);
						[System.Runtime.InteropServices.DispId(121)]
            TorreZoStatus DrawRotatedTextBackColor(int ImageID, float Angle, string Text, int DstLeft, int DstTop, float FontSize, FontStyle FontStyle, System.Drawing.Color TextColor, System.Drawing.Color BackColor, string FontName, bool AntiAlias);
						[System.Runtime.InteropServices.DispId(122)]
            TorreZoStatus DrawText(int ImageID, string Text, int DstLeft, int DstTop, float FontSize, FontStyle FontStyle, System.Drawing.Color TextColor, string FontName, bool AntiAlias);
						/// <summary>
						/// These return float measurements rather than a status, with FontName
						/// before FontSize and FontStyle, unlike the draw members.
						/// </summary>
						[System.Runtime.InteropServices.DispId(123)]
						float GetTextHeight(int ImageID, string Text, string FontName, float FontSize, FontStyle FontStyle);
						[System.Runtime.InteropServices.DispId(124)]
						float GetTextWidth(int ImageID, string Text, string FontName, float FontSize, FontStyle FontStyle);
						[System.Runtime.InteropServices.DispId(125)]
            TorreZoStatus DrawTextBackColor(int ImageID, string Text, int DstLeft, int DstTop, float FontSize, FontStyle FontStyle, System.Drawing.Color TextColor, System.Drawing.Color BackColor, string FontName, bool AntiAlias);
						/// <summary>
						/// DrawTextBox is the only text member with a full Left, Top, Width, Height
						/// box and a TextAlign, and it draws the box outline only when DrawBox is
						/// true.
						/// </summary>
						[System.Runtime.InteropServices.DispId(126)]
            TorreZoStatus DrawTextBox(int ImageID, string Text, int Left, int Top, int Width, int Height, float FontSize, TextAlign Alignment, FontStyle FontStyle, System.Drawing.Color TextColor, string FontName, bool DrawBox, bool AntiAlias);
						[System.Runtime.InteropServices.DispId(127)]
            TorreZoStatus DrawTextGradient(int ImageID, string Text, int DstLeft, int DstTop, System.Drawing.Color StartColor, System.Drawing.Color EndColor, float FontSize, FontStyle FontStyle, string FontName, bool AntiAlias);
						[System.Runtime.InteropServices.DispId(128)]
            TorreZoStatus DrawTextTextureFromFile(int ImageID, string Text, int DstLeft, int DstTop, string TextureFilePath, float FontSize, FontStyle FontStyle, string FontName, bool AntiAlias);
						/// <summary>
						/// ImageTexture is an int of the same kind as ImageID, so passing the
						/// target image's own id here compiles.
						/// </summary>
						[System.Runtime.InteropServices.DispId(129)]
            TorreZoStatus DrawTextTextureFromTorreZoImage(int ImageID, string Text, int DstLeft, int DstTop, int ImageTexture, float FontSize, FontStyle FontStyle, string FontName, bool AntiAlias);
						/// <summary>
						/// The bitonal effects take only an image id, so there is no threshold or
						/// neighbourhood size to tune; the variant is picked by member name.
						/// </summary>
						[System.Runtime.InteropServices.DispId(130)]
            TorreZoStatus FxBitonalRemoveIsolatedDots8(int ImageID);
						[System.Runtime.InteropServices.DispId(131)]
            TorreZoStatus FxBitonalRemoveIsolatedDots4(int ImageID);
						[System.Runtime.InteropServices.DispId(132)]
            TorreZoStatus FxBitonalRemoveIsolatedDots2x2(int ImageID);
						[System.Runtime.InteropServices.DispId(133)]
            TorreZoStatus FxBitonalFillHolesV(int ImageID);
						[System.Runtime.InteropServices.DispId(134)]
            TorreZoStatus FxBitonalFillHolesH(int ImageID);
						[System.Runtime.InteropServices.DispId(135)]
            TorreZoStatus FxBitonaRemoveLinesH(int ImageID);
						[System.Runtime.InteropServices.DispId(136)]
            TorreZoStatus FxBitonaRemoveLinesV(int ImageID);
						[System.Runtime.InteropServices.DispId(137)]
            TorreZoStatus FxBitonaRemoveLinesH2(int ImageID);
						[System.Runtime.InteropServices.DispId(138)]
            TorreZoStatus FxBitonaRemoveLinesV2(int ImageID);
						[System.Runtime.InteropServices.DispId(139)]
            TorreZoStatus FxBitonaRemoveLinesH3(int ImageID);
						[System.Runtime.InteropServices.DispId(140)]
            TorreZoStatus FxBitonaRemoveLinesV3(int ImageID);
						[System.Runtime.InteropServices.DispId(141)]
            TorreZoStatus FxBitonalDilate8(int ImageID);
						[System.Runtime.InteropServices.DispId(142)]
            TorreZoStatus FxBitonalDilate4(int ImageID);
						[System.Runtime.InteropServices.DispId(143)]
            TorreZoStatus FxBitonalErode8(int ImageID);
						[System.Runtime.InteropServices.DispId(144)]
            TorreZoStatus FxBitonalErode4(int ImageID);
						[System.Runtime.InteropServices.DispId(145)]
            TorreZoStatus FxBitonalDilateV(int ImageID);
						/// <summary>
						/// XStart and YStart give the seed point; FillColor is the only colour
						/// argument, so there is no separate boundary colour.
						/// </summary>
						[System.Runtime.InteropServices.DispId(146)]
            TorreZoStatus FloodFill(int ImageID, int XStart, int YStart, System.Drawing.Color FillColor);
						/// <summary>
						/// Factor is a float for both FxTwirl and FxSwirl, so int arguments convert
						/// but doubles need a cast.
						/// </summary>
						[System.Runtime.InteropServices.DispId(147)]
            TorreZoStatus FxTwirl(int ImageID, float Factor);
						[System.Runtime.InteropServices.DispId(148)]
            TorreZoStatus FxSwirl(int ImageID, float Factor);
						[System.Runtime.InteropServices.DispId(149)]
            TorreZoStatus FxMirrorRounded(int ImageID);
						/// <summary>
						/// The wave members take two ints, width then height, for both directions,
						/// so switching between horizontal and vertical needs only a name change.
						/// </summary>
						[System.Runtime.InteropServices.DispId(150)]
            TorreZoStatus FxhWaves(int ImageID, int WidthWave, int HeightWave);
						[System.Runtime.InteropServices.DispId(151)]
            TorreZoStatus FxvWaves(int ImageID, int WidthWave, int HeightWave);
						[System.Runtime.InteropServices.DispId(152)]
            TorreZoStatus FxBlur(int ImageID);
						[System.Runtime.InteropServices.DispId(153)]
            TorreZoStatus FxScanLine(int ImageID);
						[System.Runtime.InteropServices.DispId(154)]
            TorreZoStatus FxSepia(int ImageID);
						[System.Runtime.InteropServices.DispId(155)]
            TorreZoStatus FxColorize(int ImageID, float Hue, float Saturation, float Luminosity);
						[System.Runtime.InteropServices.DispId(156)]
            TorreZoStatus FxDilate(int ImageID);
						[System.Runtime.InteropServices.DispId(157)]
            TorreZoStatus FxStretchContrast(int ImageID);
						[System.Runtime.InteropServices.DispId(158)]
            TorreZoStatus FxEqualizeIntensity(int ImageID);
						[System.Runtime.InteropServices.DispId(159)]
            TorreZoStatus FxNegative(int ImageID);
						[System.Runtime.InteropServices.DispId(160)]
            TorreZoStatus FxFire(int ImageID);
						[System.Runtime.InteropServices.DispId(161)]
            TorreZoStatus FxRedEyesCorrection(int ImageID);
						/// <summary>
						/// SoftenValue is an int, the same type as ConvertBitonalToGrayScale's
						/// parameter of the same name.
						/// </summary>
						[System.Runtime.InteropServices.DispId(162)]
            TorreZoStatus FxSoften(int ImageID, int SoftenValue);
						[System.Runtime.InteropServices.DispId(163)]
            TorreZoStatus FxDespeckle(int ImageID);
						[System.Runtime.InteropServices.DispId(164)]
            TorreZoStatus FxDespeckleMore(int ImageID);
						/// <summary>
						/// Each of FxEmboss, FxEmbossMore, FxEngrave and FxEngraveMore has a plain
						/// form and a BackColor form, declared in that order, so COM sees the
						/// BackColor form as the _2 name.
						/// </summary>
						[System.Runtime.InteropServices.DispId(165)]
            TorreZoStatus FxEmboss(int ImageID);
						[System.Runtime.InteropServices.DispId(166)]
            TorreZoStatus FxEmboss(int ImageID, System.Drawing.Color BackColor);
						[System.Runtime.InteropServices.DispId(167)]
            TorreZoStatus FxEmbossMore(int ImageID);
						[System.Runtime.InteropServices.DispId(168)]
            TorreZoStatus FxEmbossMore(int ImageID, System.Drawing.Color BackColor);
						[System.Runtime.InteropServices.DispId(169)]
            TorreZoStatus FxEngrave(int ImageID);
						[System.Runtime.InteropServices.DispId(170)]
            TorreZoStatus FxEngrave(int ImageID, System.Drawing.Color BackColor);
						[System.Runtime.InteropServices.DispId(171)]
            TorreZoStatus FxEngraveMore(int ImageID);
						[System.Runtime.InteropServices.DispId(172)]
            TorreZoStatus FxEngraveMore(int ImageID, System.Drawing.Color BackColor);
						[System.Runtime.InteropServices.DispId(173)]
            TorreZoStatus FxEdgeEnhance(int ImageID);
						[System.Runtime.InteropServices.DispId(174)]
            TorreZoStatus FxConnectedContour(int ImageID);
						[System.Runtime.InteropServices.DispId(175)]
            TorreZoStatus FxAddNoise(int ImageID);
						[System.Runtime.InteropServices.DispId(176)]
            TorreZoStatus FxContour(int ImageID);
						[System.Runtime.InteropServices.DispId(177)]
            TorreZoStatus FxRelief(int ImageID);
						[System.Runtime.InteropServices.DispId(178)]
            TorreZoStatus FxErode(int ImageID);
						[System.Runtime.InteropServices.DispId(179)]
            TorreZoStatus FxSharpen(int ImageID);
						[System.Runtime.InteropServices.DispId(180)]
            TorreZoStatus FxSharpenMore(int ImageID);
						[System.Runtime.InteropServices.DispId(181)]
            TorreZoStatus FxDiffuse(int ImageID);
						[System.Runtime.InteropServices.DispId(182)]
            TorreZoStatus FxDiffuseMore(int ImageID);
						[System.Runtime.InteropServices.DispId(183)]
            TorreZoStatus FxSmooth(int ImageID);
						[System.Runtime.InteropServices.DispId(184)]
            TorreZoStatus FxAqua(int ImageID);
						[System.Runtime.InteropServices.DispId(185)]
            TorreZoStatus FxPixelize(int ImageID);
						[System.Runtime.InteropServices.DispId(186)]
            TorreZoStatus FxGrayscale(int ImageID);
						/// <summary>
						/// Mode selects the reduction; the second overload adds an int PalWeight
						/// after it, so FxBlackNWhite(id, mode, 0) resolves there.
						/// </summary>
						[System.Runtime.InteropServices.DispId(187)]
            TorreZoStatus FxBlackNWhite(int ImageID, BitonalReduction Mode);
						[System.Runtime.InteropServices.DispId(188)]
            TorreZoStatus FxBlackNWhite(int ImageID, BitonalReduction Mode, int PalWeight);
						/// <summary>
						/// Threshold is an int here but a byte in ConvertTo1Bpp, so
						/// FxBlackNWhiteT(id, 300) compiles while ConvertTo1Bpp(id, 300) does not.
						/// </summary>
						[System.Runtime.InteropServices.DispId(189)]
            TorreZoStatus FxBlackNWhiteT(int ImageID, int Threshold);
						/// <summary>
						/// FontSetUnit and FontGetUnit take no image id, so the unit is not tied to
						/// any image passed in; it is set separately from the FontSize arguments of
						/// the text members.
						/// </summary>
						[System.Runtime.InteropServices.DispId(190)]
						void FontSetUnit(UnitMode UnitMode);
						[System.Runtime.InteropServices.DispId(191)]
						UnitMode FontGetUnit();
						[System.Runtime.InteropServices.DispId(192)]
						int FontGetCount();
						/// <summary>
						/// FontNo is an index paired with FontGetCount for walking the installed
						/// font names one at a time.
						/// </summary>
						[System.Runtime.InteropServices.DispId(193)]
						string FontGetName(int FontNo);
						[System.Runtime.InteropServices.DispId(194)]
						bool FontIsStyleAvailable(string FontName, FontStyle FontStyle);
						[System.Runtime.InteropServices.DispId(195)]
						int GetWidth(int ImageID);
						[System.Runtime.InteropServices.DispId(196)]
						int GetHeight(int ImageID);
						/// <summary>
						/// Inches come back as double while GetHorizontalResolution and
						/// GetVerticalResolution return float, so arithmetic mixing them is done in
						/// double.
						/// </summary>
						[System.Runtime.InteropServices.DispId(197)]
						double GetHeightInches(int ImageID);
						[System.Runtime.InteropServices.DispId(198)]
						double GetWidthInches(int ImageID);
						[System.Runtime.InteropServices.DispId(199)]
            DocumentFormat GetImageFormat(int ImageID);
						/// <summary>
						/// Returns System.Drawing.Imaging.PixelFormat directly, the same enum that
						/// CreateNewTorreZoImage and CreateTorreZoImageFromRawBits accept.
						/// </summary>
						[System.Runtime.InteropServices.DispId(200)]
            System.Drawing.Imaging.PixelFormat GetPixelFormat(int ImageID);
						[System.Runtime.InteropServices.DispId(201)]
            ImageColorSpace GetImageColorSpace(int ImageID);
						[System.Runtime.InteropServices.DispId(202)]
						int GetBitDepth(int ImageID);
						[System.Runtime.InteropServices.DispId(203)]
						bool IsPixelFormatIndexed(int ImageID);
						[System.Runtime.InteropServices.DispId(204)]
						bool IsPixelFormatHasAlpha(int ImageID);
						[System.Runtime.InteropServices.DispId(205)]
						float GetHorizontalResolution(int ImageID);
						[System.Runtime.InteropServices.DispId(206)]
						float GetVerticalResolution(int ImageID);
						/// <summary>
						/// The setters take float resolutions to match the float getters, so a
						/// value read from GetHorizontalResolution can be passed back unchanged.
						/// </summary>
						[System.Runtime.InteropServices.DispId(207)]
            TorreZoStatus SetHorizontalResolution(int ImageID, float HorizontalResolution);
						[System.Runtime.InteropServices.DispId(208)]
            TorreZoStatus SetVerticalResolution(int ImageID, float VerticalResolution);
						[System.Runtime.InteropServices.DispId(209)]
            TorreZoStatus GifSetTransparency(int ImageID, System.Drawing.Color TransparentColor);
						/// <summary>
						/// The multi-frame creators return an int rather than a status, like the
						/// other creation members.
						/// </summary>
						[System.Runtime.InteropServices.DispId(210)]
						int GifCreateMultiFrameFromFile(string FilePath);
						[System.Runtime.InteropServices.DispId(211)]
						int GifCreateMultiFrameFromTorreZoImage(int ImageID);
						[System.Runtime.InteropServices.DispId(212)]
						int GifGetLoopCount(int ImageID);
						[System.Runtime.InteropServices.DispId(213)]
            TorreZoStatus GifSetLoopCount(int ImageID, int LoopCount);
						[System.Runtime.InteropServices.DispId(214)]
            TorreZoStatus GifSelectFrame(int ImageID, int Frame);
						/// <summary>
						/// GifGetFrameTime and GifSetFrameTime both take an explicit Frame, so they
						/// do not depend on the frame chosen by GifSelectFrame.
						/// </summary>
						[System.Runtime.InteropServices.DispId(215)]
						int GifGetFrameTime(int ImageID, int Frame);
						[System.Runtime.InteropServices.DispId(216)]
            TorreZoStatus GifSetFrameTime(int ImageID, int Frame, int FrameTime);
						[System.Runtime.InteropServices.DispId(217)]
            TorreZoStatus GifSetFrameDisposal(int ImageID, int Frame, int FrameDisposal);
						[System.Runtime.InteropServices.DispId(218)]
						int GifGetFrameCount(int ImageID);
						[System.Runtime.InteropServices.DispId(219)]
						int GifGetCurrentFrame(int ImageID);
						[System.Runtime.InteropServices.DispId(220)]
						bool GifIsMultiFrame(int ImageID);
						[System.Runtime.InteropServices.DispId(221)]
						bool GifIsEditableMultiFrame(int ImageID);
						[System.Runtime.InteropServices.DispId(222)]
            TorreZoStatus GifDeleteFrame(int ImageID, int Frame);
						/// <summary>
						/// Takes no image id, so the read-only choice is not tied to any image
						/// passed in and affects multi-frame opens made after it.
						/// </summary>
						[System.Runtime.InteropServices.DispId(223)]
						void GifOpenMultiFrameAsReadOnly(bool OpenAsReadOnly);
						[System.Runtime.InteropServices.DispId(224)]
            TorreZoStatus GifSaveMultiFrameToFile(int ImageID, string FilePath);
						[System.Runtime.InteropServices.DispId(225)]
            TorreZoStatus GifAppendFrameFromFile(int ImageID, string FilePath);
						[System.Runtime.InteropServices.DispId(226)]
            TorreZoStatus GifAppendFrameFromTorreZoImage(int ImageID, int ImageToAddID);
						[System.Runtime.InteropServices.DispId(227)]
            TorreZoStatus GifInsertFrameFromFile(int ImageID, int Position, string FilePath);
						/// <summary>
						/// Position precedes the image to add, and both are int, so swapping them
						/// compiles; the file-based insert keeps the same Position slot.
						/// </summary>
						[System.Runtime.InteropServices.DispId(228)]
            TorreZoStatus GifInsertFrameFromTorreZoImage(int ImageID, int Position, int ImageToAddID);
						[System.Runtime.InteropServices.DispId(229)]
            TorreZoStatus GifSwapFrames(int ImageID, int Frame1, int Frame2);
						/// <summary>
						/// Unlike the Create and Get members, this is the one image-id member whose
						/// name marks the release of an image.
						/// </summary>
						[System.Runtime.InteropServices.DispId(230)]
            TorreZoStatus ReleaseTorreZoImage(int ImageID);
						[System.Runtime.InteropServices.DispId(231)]
						int CreateClonedTorreZoImage(int ImageID);
						[System.Runtime.InteropServices.DispId(232)]
						int CreateClonedTorreZoImageI(int ImageID);
						[System.Runtime.InteropServices.DispId(233)]
						int CreateClonedTorreZoImage32BppARGB(int ImageID);
						[System.Runtime.InteropServices.DispId(234)]
						int CreateClonedTorreZoImage32BppPARGB(int ImageID);
						/// <summary>
						/// The area clone takes corner plus size, the same layout as Crop, so the
						/// same four values crop in place or clone a copy.
						/// </summary>
						[System.Runtime.InteropServices.DispId(235)]
						int CreateClonedTorreZoImageArea(int ImageID, int SrcLeft, int SrcTop, int Width, int Height);
						/// <summary>
						/// The byte array is ref, so C# needs an assigned variable rather than an
						/// inline expression; the ICM variants repeat the same signatures under a
						/// separate name.
						/// </summary>
						[System.Runtime.InteropServices.DispId(236)]
						int CreateTorreZoImageFromByteArray(ref byte[] arBytes);
						[System.Runtime.InteropServices.DispId(237)]
						int CreateTorreZoImageFromByteArrayICM(ref byte[] arBytes);
						[System.Runtime.InteropServices.DispId(238)]
						int CreateTorreZoImageFromClipboard();
						/// <summary>
						/// CreateTorreZoImageFromDIB, FromGdiplusImage, FromHBitmap, FromHICON and
						/// FromHwnd all take IntPtr, so handing one kind of handle to the wrong
						/// member compiles.
						/// </summary>
						[System.Runtime.InteropServices.DispId(239)]
						int CreateTorreZoImageFromDIB(IntPtr Dib);
						[System.Runtime.InteropServices.DispId(240)]
						int CreateTorreZoImageFromGdiplusImage(IntPtr GdiplusImage);
						[System.Runtime.InteropServices.DispId(241)]
						int CreateTorreZoImageFromFile(string FilePath);
						[System.Runtime.InteropServices.DispId(242)]
						int CreateTorreZoImageFromMetaFile(string FilePath);
						/// <summary>
						/// The ScaleBy overload is exported as CreateTorreZoImageFromMetaFile_2;
						/// ScaleBy is float, so an int such as 2 converts implicitly.
						/// </summary>
						[System.Runtime.InteropServices.DispId(243)]
						int CreateTorreZoImageFromMetaFile(string FilePath, float ScaleBy);
						[System.Runtime.InteropServices.DispId(244)]
						int CreateTorreZoImageFromFileICM(string FilePath);
						[System.Runtime.InteropServices.DispId(245)]
						int CreateTorreZoImageFromHBitmap(IntPtr hBitmap);
						[System.Runtime.InteropServices.DispId(246)]
						int CreateTorreZoImageFromHICON(IntPtr hicon);
						[System.Runtime.InteropServices.DispId(247)]
						int CreateTorreZoImageFromHwnd(IntPtr HANDLE);
						/// <summary>
						/// Width, Height, Stride, PixelFormat and a pointer to the bits come in the
						/// same order as the System.Drawing.Bitmap constructor taking those five
						/// values, so arguments prepared for one line up with the other.
						/// </summary>
						[System.Runtime.InteropServices.DispId(248)]
						int CreateTorreZoImageFromRawBits(int Width, int Height, int Stride, System.Drawing.Imaging.PixelFormat PixelFormat, IntPtr Bits);
						[System.Runtime.InteropServices.DispId(249)]
						int CreateTorreZoImageFromStream(System.IO.Stream Stream);
						[System.Runtime.InteropServices.DispId(250)]
						int CreateTorreZoImageFromStreamICM(System.IO.Stream Stream);
						[System.Runtime.InteropServices.DispId(251)]
						int CreateTorreZoImageFromString(string ImageData);
						[System.Runtime.InteropServices.DispId(252)]
						int CreateTorreZoImageFromStringICM(string ImageData);
						/// <summary>
						/// FTPPort is an explicit int, so there is no default port at this
						/// signature; login and password travel as plain strings.
						/// </summary>
						[System.Runtime.InteropServices.DispId(253)]
						int CreateTorreZoImageFromFTP(string Host, string Path, string Login, string Password, int FTPPort);
						[System.Runtime.InteropServices.DispId(254)]
						int CreateTorreZoImageFromHTTP(string Host, string Path, int HTTPPort);
						/// <summary>
						/// BitDepth is a short, so an int constant such as 24 converts and picks
						/// this overload, while a PixelFormat enum value picks the next; an int
						/// variable needs a (short) cast.
						/// </summary>
						[System.Runtime.InteropServices.DispId(255)]
						int CreateNewTorreZoImage(int Width, int Height, short BitDepth, System.Drawing.Color BackColor);
						[System.Runtime.InteropServices.DispId(256)]
						int CreateNewTorreZoImage(int Width, int Height, System.Drawing.Imaging.PixelFormat PixelFormat, System.Drawing.Color BackColor);
						/// <summary>
						/// The ADR template creators return int template ids, taken by the other
						/// ADR members as TemplateID; ADRCreateTemplateEmpty has no source at all
						/// and images are added afterwards through ADRAddTorreZoImageToTemplate.
						/// </summary>
						[System.Runtime.InteropServices.DispId(257)]
						int ADRCreateTemplateFromFile(string FilePath);
						[System.Runtime.InteropServices.DispId(258)]
						int ADRCreateTemplateEmpty();
						[System.Runtime.InteropServices.DispId(259)]
						int ADRCreateTemplateFromFileICM(string FilePath);
						[System.Runtime.InteropServices.DispId(260)]
						int ADRCreateTemplateFromTorreZoImage(int ImageID);
						[System.Runtime.InteropServices.DispId(261)]
            TorreZoStatus ADRAddTorreZoImageToTemplate(int TemplateID, int ImageID);
						/// <summary>
						/// Returns bool rather than TorreZoStatus, like the other ADR template and
						/// config members, so their outcome is only true or false.
						/// </summary>
						[System.Runtime.InteropServices.DispId(262)]
						bool ADRDeleteTemplate(int TemplateID);
						[System.Runtime.InteropServices.DispId(263)]
						bool ADRSetTemplateTag(int TemplateID, string TemplateTag);
						[System.Runtime.InteropServices.DispId(264)]
						bool ADRLoadTemplateConfig(string FileConfig);
						/// <summary>
						/// Takes no arguments and returns nothing, so it cannot fail visibly;
						/// unlike ADRLoadTemplateConfig and ADRSaveTemplateConfig it names no file.
						/// </summary>
						[System.Runtime.InteropServices.DispId(265)]
						void ADRStartNewTemplateConfig();
						[System.Runtime.InteropServices.DispId(266)]
						bool ADRSaveTemplateConfig(string FileConfig);
						[System.Runtime.InteropServices.DispId(267)]
						string ADRGetTemplateTag(int TemplateID);
						[System.Runtime.InteropServices.DispId(268)]
						int ADRGetTemplateImageCount(int TemplateID);
						/// <summary>
						/// ADRGetTemplateCount and ADRGetTemplateID(TemplateNo) let a caller walk
						/// the templates by position and get their ids.
						/// </summary>
						[System.Runtime.InteropServices.DispId(269)]
						int ADRGetTemplateCount();
						[System.Runtime.InteropServices.DispId(270)]
						int ADRGetTemplateID(int TemplateNo);
						[System.Runtime.InteropServices.DispId(271)]
						int ADRGetCloserTemplateForTorreZoImage(int ImageID);
						[System.Runtime.InteropServices.DispId(272)]
						int ADRGetCloserTemplateForFile(string FilePath);
						[System.Runtime.InteropServices.DispId(273)]
						int ADRGetCloserTemplateForFileICM(string FilePath);
						/// <summary>
						/// One form takes a TemplateID and one takes nothing, so the argument-free
						/// form is not tied to a template passed in.
						/// </summary>
						[System.Runtime.InteropServices.DispId(274)]
						double ADRGetLastConfidenceFromTemplate(int TemplateID);
						[System.Runtime.InteropServices.DispId(275)]
						double ADRGetLastConfidence();
						/// <summary>
						/// TIFF paging mirrors the GIF frame members: a count, a current index, a
						/// select and a multi-page test, all keyed by the same ImageID.
						/// </summary>
						[System.Runtime.InteropServices.DispId(276)]
						int TiffGetPageCount(int ImageID);
						[System.Runtime.InteropServices.DispId(277)]
						int TiffGetCurrentPage(int ImageID);
						[System.Runtime.InteropServices.DispId(278)]
            TorreZoStatus TiffSelectPage(int ImageID, int Page);
						[System.Runtime.InteropServices.DispId(279)]
						bool TiffIsMultiPage(int ImageID);
						/// <summary>
						/// Like the GIF switch, this takes no image id, so it is not tied to any
						/// image passed in.
						/// </summary>
						[System.Runtime.InteropServices.DispId(280)]
						void TiffOpenMultiPageAsReadOnly(bool OpenAsReadOnly);
						[System.Runtime.InteropServices.DispId(281)]
						int TiffCreateMultiPageFromFile(string FilePath);
						[System.Runtime.InteropServices.DispId(282)]
						int TiffCreateMultiPageFromFileICM(string FilePath);
						[System.Runtime.InteropServices.DispId(283)]
						int TiffCreateMultiPageFromTorreZoImage(int ImageID);
						[System.Runtime.InteropServices.DispId(284)]
						bool TiffIsEditableMultiPage(int ImageID);
						[System.Runtime.InteropServices.DispId(285)]
            TorreZoStatus TiffAppendPageFromFile(int ImageID, string FilePath);
						[System.Runtime.InteropServices.DispId(286)]
            TorreZoStatus TiffAppendPageFromTorreZoImage(int ImageID, int ImageToAddID);
						[System.Runtime.InteropServices.DispId(287)]
            TorreZoStatus TiffInsertPageFromFile(int ImageID, int Position, string FilePath);
						[System.Runtime.InteropServices.DispId(288)]
            TorreZoStatus TiffInsertPageFromTorreZoImage(int ImageID, int Position, int ImageToAddID);
						[System.Runtime.InteropServices.DispId(289)]
            TorreZoStatus TiffSwapPages(int ImageID, int Page1, int Page2);
						[System.Runtime.InteropServices.DispId(290)]
            TorreZoStatus TiffDeletePage(int ImageID, int Page);
						/// <summary>
						/// Compression is given on every save path, so there is no separate
						/// compression setter for the multi-page members.
						/// </summary>
						[System.Runtime.InteropServices.DispId(291)]
            TorreZoStatus TiffSaveMultiPageToFile(int ImageID, string FilePath, TiffCompression Compression);
						[System.Runtime.InteropServices.DispId(292)]
            TorreZoStatus TiffSaveAsMultiPageFile(int ImageID, string FilePath, TiffCompression Compression);
						[System.Runtime.InteropServices.DispId(293)]
            TorreZoStatus TiffAddToMultiPageFile(int ImageID, int ImageToAddID);
						[System.Runtime.InteropServices.DispId(294)]
            TorreZoStatus TiffCloseMultiPageFile(int ImageID);
						[System.Runtime.InteropServices.DispId(295)]
            TorreZoStatus TiffMerge2Files(string FilePath1, string FilePath2, string FileDest, TiffCompression Compression);
						/// <summary>
						/// The file list is a ref string array, so it must be an assigned variable;
						/// TiffMergeFileList takes the list as one string instead and
						/// TiffMerge2Files takes exactly two paths.
						/// </summary>
						[System.Runtime.InteropServices.DispId(296)]
            TorreZoStatus TiffMergeFiles(ref string[] FilePath, string FileDest, TiffCompression Compression);
						[System.Runtime.InteropServices.DispId(297)]
            TorreZoStatus TiffMergeFileList(string FilesList, string FileDest, TiffCompression Compression);
						/// <summary>
						/// All eight permissions are bool in a fixed order, so a positional swap
						/// compiles and grants the wrong right; named arguments such as CanPrint:
						/// true avoid that in C#.
						/// </summary>
						[System.Runtime.InteropServices.DispId(298)]
						PdfRight PdfCreateRights(bool CanPrint, bool CanModify, bool CanCopy, bool CanAddNotes, bool CanFillFields, bool CanCopyAccess, bool CanAssemble, bool CanprintFull);
						/// <summary>
						/// The five metadata strings Title, Author, Subject, Keywords and Creator
						/// appear in this order across the PDF members; all are strings, so a swap
						/// compiles. The bool PDFA versus string Title in third place is what
						/// separates the two overloads.
						/// </summary>
						[System.Runtime.InteropServices.DispId(299)]
            TorreZoStatus SaveAsPDF(int ImageID, string FilePath, bool PDFA, string Title, string Author, string Subject, string Keywords, string Creator);
						/// <summary>
						/// The encrypted form also takes two password strings back to back,
						/// UserPassword then OwnerPassword; swapping them compiles.
						/// </summary>
						[System.Runtime.InteropServices.DispId(300)]
            TorreZoStatus SaveAsPDF(int ImageID, string FilePath, string Title, string Author, string Subject, string Keywords, string Creator, PdfEncryption Encryption, PdfRight Rights, string UserPassword, string OwnerPassword);
						/// <summary>
						/// Returns a string, not a TorreZoStatus, so a failure cannot show up as a
						/// status code from this member's return value.
						/// </summary>
						[System.Runtime.InteropServices.DispId(301)]
						string SaveAsPDFOCR(int ImageID, string FilePath, TesseractDictionary Dictionary, string DictionaryPath, string CharWhiteList, bool PDFA, string Title, string Author, string Subject, string Keywords, string Creator);
						[System.Runtime.InteropServices.DispId(302)]
						string SaveAsPDFOCR(int ImageID, string FilePath, TesseractDictionary Dictionary, string DictionaryPath, string CharWhiteList, string Title, string Author, string Subject, string Keywords, string Creator, PdfEncryption Encryption, PdfRight Rights, string UserPassword, string OwnerPassword);
						/// <summary>
						/// The int result is of the kind PdfDrawText, PdfGetTextWidth and
						/// PdfDrawTextAlign take as FontID; Bold and Italic are two separate bools.
						/// </summary>
						[System.Runtime.InteropServices.DispId(303)]
						int PdfAddTrueTypeFont(int PdfID, string FontName, bool Bold, bool Italic);
						/// <summary>
						/// Both image adders return an int of the kind PdfDrawImage,
						/// PdfGetImageWidth and PdfGetImageHeight take as PdfImageNo.
						/// </summary>
						[System.Runtime.InteropServices.DispId(304)]
						int PdfAddImageFromFile(int PdfID, string ImagePath);
						[System.Runtime.InteropServices.DispId(305)]
						int PdfAddImageFromTorreZoImage(int PdfID, int ImageID);
						[System.Runtime.InteropServices.DispId(306)]
						void PdfSetLineDash(int PdfID, float DashOn, float DashOff);
						[System.Runtime.InteropServices.DispId(307)]
						void PdfSetLineJoin(int PdfID, PdfLineJoinStyle JoinType);
						[System.Runtime.InteropServices.DispId(308)]
						void PdfSetLineCap(int PdfID, PdfLineCapStyle CapType);
						/// <summary>
						/// PdfDrawArc uses float coordinates and a Ray rather than a bounding
						/// rectangle, and its Pie bool makes one member cover both arc and pie,
						/// unlike the separate DrawArc and DrawPie.
						/// </summary>
						[System.Runtime.InteropServices.DispId(309)]
						void PdfDrawArc(int PdfID, float DstX, float DstY, float Ray, float BorderWidth, System.Drawing.Color PenColor, float StartAngle, float EndAngle, float Ratio, bool Pie);
						[System.Runtime.InteropServices.DispId(310)]
						void PdfDrawImage(int PdfID, int PdfImageNo, float DstX, float DstY, float Width, float Height);
						[System.Runtime.InteropServices.DispId(311)]
						float PdfGetImageHeight(int PdfID, int PdfImageNo);
						[System.Runtime.InteropServices.DispId(312)]
						float PdfGetImageWidth(int PdfID, int PdfImageNo);
						/// <summary>
						/// The two filled-rectangle overloads differ by BorderWidth and BorderColor
						/// inserted before RectAngle, which stays last, so adding a border means
						/// inserting two arguments in the middle.
						/// </summary>
						[System.Runtime.InteropServices.DispId(313)]
						void PdfDrawFilledRectangle(int PdfID, float DstX, float DstY, float Width, float Height, System.Drawing.Color FillColor, float RectAngle);
						[System.Runtime.InteropServices.DispId(314)]
						void PdfDrawFilledRectangle(int PdfID, float DstX, float DstY, float Width, float Height, System.Drawing.Color FillColor, float BorderWidth, System.Drawing.Color BorderColor, float RectAngle);
						[System.Runtime.InteropServices.DispId(315)]
						void PdfDrawCircle(int PdfID, float DstX, float DstY, float Ray, float BorderWidth, System.Drawing.Color PenColor);
						[System.Runtime.InteropServices.DispId(316)]
						void PdfDrawFilledCircle(int PdfID, float DstX, float DstY, float Ray, System.Drawing.Color FillColor);
						[System.Runtime.InteropServices.DispId(317)]
						void PdfDrawFilledCircle(int PdfID, float DstX, float DstY, float Ray, System.Drawing.Color FillColor, float BorderWidth, System.Drawing.Color BorderColor);
						[System.Runtime.InteropServices.DispId(318)]
						void PdfDrawCurve(int PdfID, float DstX1, float DstY1, float DstX2, float DstY2, float DstX3, float DstY3, float BorderWidth, System.Drawing.Color PenColor);
						[System.Runtime.InteropServices.DispId(319)]
						void PdfDrawLine(int PdfID, float DstX1, float DstY1, float DstX2, float DstY2, float BorderWidth, System.Drawing.Color PenColor);
						[System.Runtime.InteropServices.DispId(320)]
						void PdfDrawRectangle(int PdfID, float DstX, float DstY, float Width, float Height, float BorderWidth, System.Drawing.Color PenColor, float RectAngle);
						[System.Runtime.InteropServices.DispId(321)]
						void PdfSetTextMode(int PdfID, PdfTextMode TextMode);
						/// <summary>
						/// Rotation is an int here while RectAngle and the arc angles are float, so
						/// a fractional text rotation cannot be passed.
						/// </summary>
						[System.Runtime.InteropServices.DispId(322)]
						void PdfDrawText(int PdfID, float DstX, float DstY, string Text, int FontID, float FontSize, System.Drawing.Color TextColor, int Rotation);
						[System.Runtime.InteropServices.DispId(323)]
						float PdfGetTextWidth(int PdfID, string Text, int FontID, float FontSize);
						[System.Runtime.InteropServices.DispId(324)]
						void PdfDrawTextAlign(int PdfID, float DstX, float DstY, string Text, int FontID, float FontSize, System.Drawing.Color TextColor, TextAlign TextAlign);
						[System.Runtime.InteropServices.DispId(325)]
						int PdfGetCurrentPage(int PdfID);
						/// <summary>
						/// Both PdfNewPage overloads return an int, and the sized one takes float
						/// Width and Height in the same units as PdfSetPageDimensions.
						/// </summary>
						[System.Runtime.InteropServices.DispId(326)]
						int PdfNewPage(int PdfID);
						[System.Runtime.InteropServices.DispId(327)]
						int PdfNewPage(int PdfID, float Width, float Height);
						/// <summary>
						/// Five overloads, exported as PdfNewPdf through PdfNewPdf_5 in this order;
						/// C# picks by whether the second argument is a string or a bool and by how
						/// many follow.
						/// </summary>
						[System.Runtime.InteropServices.DispId(328)]
						int PdfNewPdf(string FilePath);
						[System.Runtime.InteropServices.DispId(329)]
						int PdfNewPdf(string FilePath, string Title, string Author, string Subject, string Keywords, string Creator);
						[System.Runtime.InteropServices.DispId(330)]
						int PdfNewPdf(string FilePath, bool PDFA);
						[System.Runtime.InteropServices.DispId(331)]
						int PdfNewPdf(string FilePath, bool PDFA, string Title, string Author, string Subject, string Keywords, string Creator);
						[System.Runtime.InteropServices.DispId(332)]
						int PdfNewPdf(string FilePath, string Title, string Author, string Subject, string Keywords, string Creator, PdfEncryption Encryption, PdfRight Rights, string UserPassword, string OwnerPassword);
						[System.Runtime.InteropServices.DispId(333)]
						bool PdfSetMetadata(int PdfID, string XMP);
						[System.Runtime.InteropServices.DispId(334)]
            TorreZoStatus PdfCreateFromMultipageTIFF(int ImageID, string PdfFileDest, bool PDFA, string Title, string Author, string Subject, string Keywords, string Creator);
						[System.Runtime.InteropServices.DispId(335)]
            TorreZoStatus PdfCreateFromMultipageTIFF(int ImageID, string PdfFileDest, string Title, string Author, string Subject, string Keywords, string Creator, PdfEncryption Encryption, PdfRight Rights, string UserPassword, string OwnerPassword);
						[System.Runtime.InteropServices.DispId(336)]
						string PdfAddTorreZoImageToPdfOCR(int PdfID, int ImageID, TesseractDictionary Dictionary, string DictionaryPath, string CharWhiteList);
						/// <summary>
						/// PdfOCRStart returns a PdfID. PdfAddTorreZoImageToPdfOCR takes that id,
						/// and this member is its closing counterpart.
						/// </summary>
						[System.Runtime.InteropServices.DispId(337)]
            TorreZoStatus PdfOCRStop(int PdfID);
						[System.Runtime.InteropServices.DispId(338)]
						int PdfOCRStart(string FilePath, bool PDFA, string Title, string Author, string Subject, string Keywords, string Creator);
						[System.Runtime.InteropServices.DispId(339)]
						int PdfOCRStart(string FilePath, string Title, string Author, string Subject, string Keywords, string Creator, PdfEncryption Encryption, PdfRight Rights, string UserPassword, string OwnerPassword);
						[System.Runtime.InteropServices.DispId(340)]
						string PdfOCRCreateFromMultipageTIFF(int ImageID, TesseractDictionary Dictionary, string DictionaryPath, string CharWhiteList, string FilePath, bool PDFA, string Title, string Author, string Subject, string Keywords, string Creator);
						[System.Runtime.InteropServices.DispId(341)]
						string PdfOCRCreateFromMultipageTIFF(int ImageID, TesseractDictionary Dictionary, string DictionaryPath, string CharWhiteList, string FilePath, string Title, string Author, string Subject, string Keywords, string Creator, PdfEncryption Encryption, PdfRight Rights, string UserPassword, string OwnerPassword);
						[System.Runtime.InteropServices.DispId(342)]
						void PdfEndPdf(int PdfID);
						[System.Runtime.InteropServices.DispId(343)]
						void PdfSetCharSpacing(int PdfID, float CharSpacing);
						[System.Runtime.InteropServices.DispId(344)]
						void PdfSetJpegQuality(int PdfID, int Quality);
						/// <summary>
						/// Unlike the other PdfSet members this takes no PdfID, so the unit is not
						/// tied to any one document passed in.
						/// </summary>
						[System.Runtime.InteropServices.DispId(345)]
						void PdfSetMeasurementUnit(PdfMeasurementUnit UnitMode);
						[System.Runtime.InteropServices.DispId(346)]
						void PdfSetPageOrientation(int PdfID, PdfPageOrientation Orientation);
						[System.Runtime.InteropServices.DispId(347)]
						void PdfSetPageDimensions(int PdfID, float Width, float Height);
						/// <summary>
						/// A single float margin, with no per-side values.
						/// </summary>
						[System.Runtime.InteropServices.DispId(348)]
						void PdfSetPageMargins(int PdfID, float Margin);
						[System.Runtime.InteropServices.DispId(349)]
						void PdfSetTextHorizontalScaling(int PdfID, float TextHScaling);
						[System.Runtime.InteropServices.DispId(350)]
						void PdfSetWordSpacing(int PdfID, float WordSpacing);
						[System.Runtime.InteropServices.DispId(351)]
            TorreZoStatus ConvertTo1Bpp(int ImageID);
						/// <summary>
						/// Threshold is a byte, so constants 0 to 255 convert and select this
						/// overload; a larger constant or an int variable fails to compile without
						/// a cast.
						/// </summary>
						[System.Runtime.InteropServices.DispId(352)]
            TorreZoStatus ConvertTo1Bpp(int ImageID, byte Threshold);
						[System.Runtime.InteropServices.DispId(353)]
            TorreZoStatus ConvertTo1BppFast(int ImageID);
						[System.Runtime.InteropServices.DispId(354)]
            TorreZoStatus ConvertTo4Bpp16(int ImageID);
						/// <summary>
						/// The palette is ref, so it must be an assigned variable; ConvertTo4Bpp16
						/// and ConvertTo4BppQ take no palette.
						/// </summary>
						[System.Runtime.InteropServices.DispId(355)]
            TorreZoStatus ConvertTo4BppPal(int ImageID, ref System.Drawing.Color[] ColorEntries);
						[System.Runtime.InteropServices.DispId(356)]
            TorreZoStatus ConvertTo4BppQ(int ImageID);
						[System.Runtime.InteropServices.DispId(357)]
            TorreZoStatus ConvertBitonalToGrayScale(int ImageID, int SoftenValue);
						[System.Runtime.InteropServices.DispId(358)]
            TorreZoStatus ConvertTo8BppGrayScale(int ImageID);
						[System.Runtime.InteropServices.DispId(359)]
            TorreZoStatus ConvertTo8BppGrayScaleAdv(int ImageID);
						[System.Runtime.InteropServices.DispId(360)]
            TorreZoStatus ConvertTo8Bpp216(int ImageID);
						[System.Runtime.InteropServices.DispId(361)]
            TorreZoStatus ConvertTo8BppQ(int ImageID);
						/// <summary>
						/// MaxColors is an int, so ConvertTo8BppQ(id, 64) picks this overload,
						/// exported as ConvertTo8BppQ_2.
						/// </summary>
						[System.Runtime.InteropServices.DispId(362)]
            TorreZoStatus ConvertTo8BppQ(int ImageID, int MaxColors);
						[System.Runtime.InteropServices.DispId(363)]
            TorreZoStatus ConvertTo16BppRGB555(int ImageID);
						[System.Runtime.InteropServices.DispId(364)]
            TorreZoStatus ConvertTo16BppRGB565(int ImageID);
						[System.Runtime.InteropServices.DispId(365)]
            TorreZoStatus ConvertTo24BppRGB(int ImageID);
						[System.Runtime.InteropServices.DispId(366)]
            TorreZoStatus ConvertTo32BppARGB(int ImageID);
						[System.Runtime.InteropServices.DispId(367)]
            TorreZoStatus ConvertTo32BppRGB(int ImageID);
						[System.Runtime.InteropServices.DispId(368)]
            TorreZoStatus ConvertTo32BppPARGB(int ImageID);
						[System.Runtime.InteropServices.DispId(369)]
            TorreZoStatus ConvertTo48BppRGB(int ImageID);
						[System.Runtime.InteropServices.DispId(370)]
            TorreZoStatus ConvertTo64BppARGB(int ImageID);
						[System.Runtime.InteropServices.DispId(371)]
            TorreZoStatus ConvertTo64BppPARGB(int ImageID);
						/// <summary>
						/// The OCRTesseractGetChar members take only a character index and no
						/// image, so they read results kept between calls; OCRTesseractGetCharCount
						/// gives the count to iterate against.
						/// </summary>
						[System.Runtime.InteropServices.DispId(372)]
						float OCRTesseractGetCharConfidence(int CharNo);
						[System.Runtime.InteropServices.DispId(373)]
						int OCRTesseractGetCharSpaces(int CharNo);
						[System.Runtime.InteropServices.DispId(374)]
						int OCRTesseractGetCharLine(int CharNo);
						[System.Runtime.InteropServices.DispId(375)]
						int OCRTesseractGetCharCode(int CharNo);
						[System.Runtime.InteropServices.DispId(376)]
						int OCRTesseractGetCharLeft(int CharNo);
						[System.Runtime.InteropServices.DispId(377)]
						int OCRTesseractGetCharRight(int CharNo);
						[System.Runtime.InteropServices.DispId(378)]
						int OCRTesseractGetCharBottom(int CharNo);
						[System.Runtime.InteropServices.DispId(379)]
						int OCRTesseractGetCharTop(int CharNo);
						[System.Runtime.InteropServices.DispId(380)]
						int OCRTesseractGetCharCount();
						/// <summary>
						/// Returns the recognised text as a string rather than a status; the
						/// per-character getters above are the route to positions and confidences.
						/// </summary>
						[System.Runtime.InteropServices.DispId(381)]
						string OCRTesseractDoOCR(int ImageID, TesseractDictionary Dictionary, string DictionaryPath, string CharWhiteList);
						[System.Runtime.InteropServices.DispId(382)]
            System.Drawing.RotateFlipType OCRTesseractGetOrientation(int ImageID, TesseractDictionary Dictionary, string DictionaryPath);
						/// <summary>
						/// AccuracyLevel is a float, so an int converts; both overloads return
						/// System.Drawing.RotateFlipType, the same enum Rotate accepts.
						/// </summary>
						[System.Runtime.InteropServices.DispId(383)]
            System.Drawing.RotateFlipType OCRTesseractGetOrientation(int ImageID, TesseractDictionary Dictionary, string DictionaryPath, float AccuracyLevel);
						[System.Runtime.InteropServices.DispId(384)]
						void OCRTesseractClear();
						/// <summary>
						/// PassCount takes no image and returns nothing, so it is not tied to any
						/// one image passed in.
						/// </summary>
						[System.Runtime.InteropServices.DispId(385)]
						void OCRTesseractSetPassCount(int PassCount);
						[System.Runtime.InteropServices.DispId(386)]
            TorreZoStatus OCRTesseractReinit();
						/// <summary>
						/// The array is ref, so it must be an assigned variable. The 8bpp setter
						/// names its position SrcLeft and SrcTop while the other setters use
						/// DstLeft and DstTop; the position is the same, and only the names differ.
						/// </summary>
						[System.Runtime.InteropServices.DispId(387)]
            TorreZoStatus GetPixelArrayByte8bpp(int ImageID, ref byte[] arPixels, int SrcLeft, int SrcTop, int Width, int Height);
						[System.Runtime.InteropServices.DispId(388)]
            TorreZoStatus SetPixelArrayByte8bpp(int ImageID, ref byte[] arPixels, int SrcLeft, int SrcTop, int Width, int Height);
						[System.Runtime.InteropServices.DispId(389)]
            TorreZoStatus GetPixelArrayInteger(int ImageID, ref int[] arPixels, int SrcLeft, int SrcTop, int Width, int Height);
						[System.Runtime.InteropServices.DispId(390)]
            TorreZoStatus SetPixelArrayInteger(int ImageID, ref int[] arPixels, int DstLeft, int DstTop, int Width, int Height);
						[System.Runtime.InteropServices.DispId(391)]
            TorreZoStatus GetPixelArrayByte(int ImageID, ref byte[] arPixels, int SrcLeft, int SrcTop, int Width, int Height);
						[System.Runtime.InteropServices.DispId(392)]
            TorreZoStatus SetPixelArrayByte(int ImageID, ref byte[] arPixels, int DstLeft, int DstTop, int Width, int Height);
						/// <summary>
						/// Single-pixel access uses the same left-then-top order as the array
						/// members.
						/// </summary>
						[System.Runtime.InteropServices.DispId(393)]
            System.Drawing.Color PixelGetColor(int ImageID, int SrcLeft, int SrcTop);
						[System.Runtime.InteropServices.DispId(394)]
            TorreZoStatus PixelSetColor(int ImageID, int DstLeft, int DstTop, System.Drawing.Color PixelColor);
						[System.Runtime.InteropServices.DispId(395)]
						int GetStride(int ImageID);
						/// <summary>
						/// GetBits returns a raw IntPtr and GetStride an int, two separate calls
						/// that both take the same ImageID.
						/// </summary>
						[System.Runtime.InteropServices.DispId(396)]
						IntPtr GetBits(int ImageID);
						/// <summary>
						/// The Print setters and getters take no image id; only the dialog and
						/// print members take one, so whatever these set is shared by later prints
						/// rather than tied to an image.
						/// </summary>
						[System.Runtime.InteropServices.DispId(397)]
						PrinterColorMode PrintGetColorMode();
						[System.Runtime.InteropServices.DispId(398)]
						void PrintSetColorMode(PrinterColorMode ColorMode);
						[System.Runtime.InteropServices.DispId(399)]
						string PrintGetDocumentName();
						[System.Runtime.InteropServices.DispId(400)]
						void PrintSetDocumentName(string DocumentName);
						/// <summary>
						/// Returns bool, so a paper bin that cannot be set shows up only as false.
						/// </summary>
						[System.Runtime.InteropServices.DispId(401)]
						bool PrintSetPaperBin(int PaperBin);
						[System.Runtime.InteropServices.DispId(402)]
						int PrintGetPaperBin();
						/// <summary>
						/// FromPage and ToPage are both int, so their order is free to swap in a
						/// call and still compile.
						/// </summary>
						[System.Runtime.InteropServices.DispId(403)]
						void PrintSetFromToPage(int FromPage, int ToPage);
						[System.Runtime.InteropServices.DispId(404)]
						PrintQuality PrintGetQuality();
						[System.Runtime.InteropServices.DispId(405)]
						void PrintSetQuality(PrintQuality Quality);
						[System.Runtime.InteropServices.DispId(406)]
            TorreZoStatus PrintGetStat();
						/// <summary>
						/// Copies is a short, so an int constant such as 2 converts, but an int
						/// variable needs a (short) cast.
						/// </summary>
						[System.Runtime.InteropServices.DispId(407)]
						void PrintSetCopies(short Copies);
						[System.Runtime.InteropServices.DispId(408)]
						short PrintGetCopies();
						[System.Runtime.InteropServices.DispId(409)]
						void PrintSetDuplexMode(System.Drawing.Printing.Duplex DuplexMode);
						[System.Runtime.InteropServices.DispId(410)]
						System.Drawing.Printing.Duplex PrintGetDuplexMode();
						[System.Runtime.InteropServices.DispId(411)]
						void PrintSetOrientation(PrinterOrientation Orientation);
						[System.Runtime.InteropServices.DispId(412)]
						PrinterOrientation PrintGetOrientation();
						[System.Runtime.InteropServices.DispId(413)]
						string PrintGetActivePrinter();
						[System.Runtime.InteropServices.DispId(414)]
						bool PrintSetActivePrinter(string PrinterName);
						[System.Runtime.InteropServices.DispId(415)]
						int PrintGetPrintersCount();
						[System.Runtime.InteropServices.DispId(416)]
						string PrintGetPrinterName(int PrinterNo);
						[System.Runtime.InteropServices.DispId(417)]
						bool PrintDialog(int ImageID);
						/// <summary>
						/// Each dialog member has a plain form and one taking a
						/// System.Windows.Forms.IWin32Window owner, declared in that order, so COM
						/// sees the owner forms as the _2 names.
						/// </summary>
						[System.Runtime.InteropServices.DispId(418)]
						bool PrintDialog(int ImageID, System.Windows.Forms.IWin32Window owner);
						[System.Runtime.InteropServices.DispId(419)]
						bool PrintDialogFit(int ImageID);
						[System.Runtime.InteropServices.DispId(420)]
						bool PrintDialogFit(int ImageID, System.Windows.Forms.IWin32Window owner);
						/// <summary>
						/// Position and size are float here, unlike the int rectangles of the
						/// drawing members.
						/// </summary>
						[System.Runtime.InteropServices.DispId(421)]
						bool PrintDialogBySize(int ImageID, float DstLeft, float DstTop, float Width, float Height);
						[System.Runtime.InteropServices.DispId(422)]
						bool PrintDialogBySize(int ImageID, System.Windows.Forms.IWin32Window owner, float DstLeft, float DstTop, float Width, float Height);
						[System.Runtime.InteropServices.DispId(423)]
						void Print(int ImageID);
						[System.Runtime.InteropServices.DispId(424)]
						void PrintFit(int ImageID);
						[System.Runtime.InteropServices.DispId(425)]
						void PrintBySize(int ImageID, float DstLeft, float DstTop, float Width, float Height);
						[System.Runtime.InteropServices.DispId(426)]
						void PrintSetStdPaperSize(int PaperSize);
						[System.Runtime.InteropServices.DispId(427)]
						void PrintSetUserPaperSize(float PaperWidth, float PaperHeight);
						[System.Runtime.InteropServices.DispId(428)]
						float PrintGetPaperHeight();
						[System.Runtime.InteropServices.DispId(429)]
						float PrintGetPaperWidth();
						[System.Runtime.InteropServices.DispId(430)]
						PrintAlignment PrintGetAlignment();
						[System.Runtime.InteropServices.DispId(431)]
						void PrintSetAlignment(PrintAlignment Alignment);
						[System.Runtime.InteropServices.DispId(432)]
						void PrintSetAutoRotation(bool AutoRotation);
						[System.Runtime.InteropServices.DispId(433)]
						int PrintGetPaperSize();
						[System.Runtime.InteropServices.DispId(434)]
						void PrintGetMargins(ref float LeftMargin, ref float TopMargin);
						/// <summary>
						/// Rotation is System.Drawing.RotateFlipType, so any value
						/// OCRTesseractGetOrientation returns can be passed straight in.
						/// </summary>
						[System.Runtime.InteropServices.DispId(435)]
            TorreZoStatus Rotate(int ImageID, System.Drawing.RotateFlipType Rotation);
						/// <summary>
						/// The four PreserveDimensions forms and the two plain RotateAngle forms
						/// each come with and without a BackColor, so six members cover every
						/// combination of those choices.
						/// </summary>
						[System.Runtime.InteropServices.DispId(436)]
            TorreZoStatus RotateAnglePreserveDimensions(int ImageID, float Angle);
						[System.Runtime.InteropServices.DispId(437)]
            TorreZoStatus RotateAnglePreserveDimensionsBackColor(int ImageID, float Angle, System.Drawing.Color BackColor);
						[System.Runtime.InteropServices.DispId(438)]
            TorreZoStatus RotateAnglePreserveDimensionsCenter(int ImageID, float Angle);
						[System.Runtime.InteropServices.DispId(439)]
            TorreZoStatus RotateAnglePreserveDimensionsCenterBackColor(int ImageID, float Angle, System.Drawing.Color BackColor);
						[System.Runtime.InteropServices.DispId(440)]
            TorreZoStatus RotateAngle(int ImageID, float Angle);
						[System.Runtime.InteropServices.DispId(441)]
            TorreZoStatus RotateAngleBackColor(int ImageID, float Angle, System.Drawing.Color BackColor);
						/// <summary>
						/// Resize returns a status while GetResizedTorreZoImage returns an int with
						/// otherwise identical arguments, the same int kind the creation members
						/// return.
						/// </summary>
						[System.Runtime.InteropServices.DispId(442)]
            TorreZoStatus Resize(int ImageID, int NewImageWidth, int NewImageHeight, InterpolationMode InterpolationMode);
						[System.Runtime.InteropServices.DispId(443)]
						int GetResizedTorreZoImage(int ImageID, int NewImageWidth, int NewImageHeight, InterpolationMode InterpolationMode);
						/// <summary>
						/// The ratio forms take one dimension each, height or width, so only one
						/// size is given per call.
						/// </summary>
						[System.Runtime.InteropServices.DispId(444)]
            TorreZoStatus ResizeHeightRatio(int ImageID, int NewImageHeight, InterpolationMode InterpolationMode);
						[System.Runtime.InteropServices.DispId(445)]
            TorreZoStatus ResizeWidthRatio(int ImageID, int NewImageWidth, InterpolationMode InterpolationMode);
						/// <summary>
						/// ScalePercent is a float, so an int such as 50 converts implicitly.
						/// </summary>
						[System.Runtime.InteropServices.DispId(446)]
            TorreZoStatus Scale(int ImageID, float ScalePercent, InterpolationMode InterpolationMode);
						/// <summary>
						/// AddBorders takes one width for all sides; the four single-side members
						/// each take their own width or height.
						/// </summary>
						[System.Runtime.InteropServices.DispId(447)]
            TorreZoStatus AddBorders(int ImageID, int BorderWidth, System.Drawing.Color BorderColor);
						[System.Runtime.InteropServices.DispId(448)]
            TorreZoStatus AddBorderTop(int ImageID, int BorderHeight, System.Drawing.Color BorderColor);
						[System.Runtime.InteropServices.DispId(449)]
            TorreZoStatus AddBorderBottom(int ImageID, int BorderHeight, System.Drawing.Color BorderColor);
						[System.Runtime.InteropServices.DispId(450)]
            TorreZoStatus AddBorderLeft(int ImageID, int BorderWidth, System.Drawing.Color BorderColor);
						[System.Runtime.InteropServices.DispId(451)]
            TorreZoStatus AddBorderRight(int ImageID, int BorderWidth, System.Drawing.Color BorderColor);
						[System.Runtime.InteropServices.DispId(452)]
						int GetColorChannelFlagsC(int ImageID);
						[System.Runtime.InteropServices.DispId(453)]
						int GetColorChannelFlagsM(int ImageID);
						[System.Runtime.InteropServices.DispId(454)]
						int GetColorChannelFlagsY(int ImageID);
						[System.Runtime.InteropServices.DispId(455)]
						int GetColorChannelFlagsK(int ImageID);
						[System.Runtime.InteropServices.DispId(456)]
            TorreZoStatus ICCSetRGBProfile(int ImageID, string ProfilePath);
						[System.Runtime.InteropServices.DispId(457)]
            TorreZoStatus ICCExportToFile(int ImageID, string FilePath);
						[System.Runtime.InteropServices.DispId(458)]
            TorreZoStatus ICCRemove(int ImageID);
						[System.Runtime.InteropServices.DispId(459)]
            TorreZoStatus ICCAddFromFile(int ImageID, string FilePath);
						[System.Runtime.InteropServices.DispId(460)]
						bool ICCImageHasProfile(int ImageID);
						/// <summary>
						/// These two ICC members take file paths instead of an image id, so they
						/// act on files directly.
						/// </summary>
						[System.Runtime.InteropServices.DispId(461)]
            TorreZoStatus ICCRemoveProfileOfFile(string FilePath);
						[System.Runtime.InteropServices.DispId(462)]
            TorreZoStatus ICCAddProfileToFile(string ImagePath, string ProfilePath);
						/// <summary>
						/// RemapTable is a ref array of System.Drawing.Imaging.ColorMap, whose
						/// entries carry OldColor and NewColor pairs; it must be an assigned
						/// variable.
						/// </summary>
						[System.Runtime.InteropServices.DispId(463)]
            TorreZoStatus SetColorRemap(int ImageID, ref System.Drawing.Imaging.ColorMap[] RemapTable);
						/// <summary>
						/// ColorLow and ColorHigh are both Color, so reversing them compiles; the
						/// order matches System.Drawing.Imaging.ImageAttributes.SetColorKey.
						/// </summary>
						[System.Runtime.InteropServices.DispId(464)]
            TorreZoStatus SetColorKey(int ImageID, System.Drawing.Color ColorLow, System.Drawing.Color ColorHigh);
						/// <summary>
						/// Each histogram array is ref, so it must be an assigned variable, even an
						/// empty one; HistogramGetARGB takes all four in alpha, red, green, blue
						/// order.
						/// </summary>
						[System.Runtime.InteropServices.DispId(465)]
            TorreZoStatus HistogramGetRed(int ImageID, ref int[] arHistoR);
						[System.Runtime.InteropServices.DispId(466)]
            TorreZoStatus HistogramGetGreen(int ImageID, ref int[] arHistoG);
						[System.Runtime.InteropServices.DispId(467)]
            TorreZoStatus HistogramGetBlue(int ImageID, ref int[] arHistoB);
						[System.Runtime.InteropServices.DispId(468)]
            TorreZoStatus HistogramGetAlpha(int ImageID, ref int[] arHistoA);
						[System.Runtime.InteropServices.DispId(469)]
            TorreZoStatus HistogramGetARGB(int ImageID, ref int[] arHistoA, ref int[] arHistoR, ref int[] arHistoG, ref int[] arHistoB);
						[System.Runtime.InteropServices.DispId(470)]
            TorreZoStatus HistogramGet8Bpp(int ImageID, ref int[] ArHistoPal);
						[System.Runtime.InteropServices.DispId(471)]
            TorreZoStatus SaveAsBMP(int ImageID, string FilePath);
						[System.Runtime.InteropServices.DispId(472)]
            TorreZoStatus SaveAsWBMP(int ImageID, string FilePath);
						[System.Runtime.InteropServices.DispId(473)]
            TorreZoStatus SaveAsXPM(int ImageID, string FilePath);
						/// <summary>
						/// Declared with the TransparentColor form first, the opposite of the JPEG,
						/// J2K and JP2 pairs, so COM sees the two-argument SaveAsICO as
						/// SaveAsICO_2.
						/// </summary>
						[System.Runtime.InteropServices.DispId(474)]
            TorreZoStatus SaveAsICO(int ImageID, string FilePath, System.Drawing.Color TransparentColor);
						[System.Runtime.InteropServices.DispId(475)]
            TorreZoStatus SaveAsICO(int ImageID, string FilePath);
						[System.Runtime.InteropServices.DispId(476)]
            TorreZoStatus SaveAsGIF(int ImageID, string FilePath);
						[System.Runtime.InteropServices.DispId(477)]
            TorreZoStatus SaveAsPNG(int ImageID, string FilePath);
						[System.Runtime.InteropServices.DispId(478)]
            TorreZoStatus SaveAsJPEG(int ImageID, string FilePath);
						/// <summary>
						/// Quality is an int; the plain form below it carries no quality argument.
						/// </summary>
						[System.Runtime.InteropServices.DispId(479)]
            TorreZoStatus SaveAsJPEG(int ImageID, string FilePath, int Quality);
						[System.Runtime.InteropServices.DispId(480)]
            TorreZoStatus SaveAsTGA(int ImageID, string FilePath);
						[System.Runtime.InteropServices.DispId(481)]
            TorreZoStatus SaveAsPBM(int ImageID, string FilePath);
						[System.Runtime.InteropServices.DispId(482)]
            TorreZoStatus SaveAsWMF(int ImageID, string FilePath);
						[System.Runtime.InteropServices.DispId(483)]
            TorreZoStatus SaveAsEXR(int ImageID, string FilePath, ExrCompression Compression);
						[System.Runtime.InteropServices.DispId(484)]
            TorreZoStatus SaveAsJ2K(int ImageID, string FilePath);
						[System.Runtime.InteropServices.DispId(485)]
            TorreZoStatus SaveAsJ2K(int ImageID, string FilePath, int Rate);
						[System.Runtime.InteropServices.DispId(486)]
            TorreZoStatus SaveAsJP2(int ImageID, string FilePath);
						[System.Runtime.InteropServices.DispId(487)]
            TorreZoStatus SaveAsJP2(int ImageID, string FilePath, int Rate);
						/// <summary>
						/// EncoderParameter is one int whose meaning depends on ImageFormat; the
						/// same pair of arguments appears in the byte-array, stream and string
						/// savers.
						/// </summary>
						[System.Runtime.InteropServices.DispId(488)]
            TorreZoStatus SaveToFTP(int ImageID, DocumentFormat ImageFormat, int EncoderParameter, string Host, string Path, string Login, string Password, int FTPPort);
						[System.Runtime.InteropServices.DispId(489)]
            TorreZoStatus SaveToHTTP(int ImageID, DocumentFormat ImageFormat, int EncoderParameter, string Address);
						[System.Runtime.InteropServices.DispId(490)]
            TorreZoStatus SaveToHTTP(int ImageID, DocumentFormat ImageFormat, int EncoderParameter, string Address, string Login, string Password);
						[System.Runtime.InteropServices.DispId(491)]
            TorreZoStatus SaveAsTIFF(int ImageID, string FilePath, TiffCompression Compression);
						/// <summary>
						/// JpegQuality follows the compression, so it sits last and is only
						/// available with this overload.
						/// </summary>
						[System.Runtime.InteropServices.DispId(492)]
            TorreZoStatus SaveAsTIFF(int ImageID, string FilePath, TiffCompression Compression, int JpegQuality);
						/// <summary>
						/// Both arrays and the byte count are ref, so C# needs assigned variables;
						/// BytesRead comes back separately from the array.
						/// </summary>
						[System.Runtime.InteropServices.DispId(493)]
            TorreZoStatus SaveAsByteArray(int ImageID, ref byte[] arBytes, ref int BytesRead, DocumentFormat ImageFormat, int EncoderParameter);
						/// <summary>
						/// The Stream itself is ref, so the caller's variable can be given a
						/// different stream by the call.
						/// </summary>
						[System.Runtime.InteropServices.DispId(494)]
            TorreZoStatus SaveAsStream(int ImageID, ref System.IO.Stream Stream, DocumentFormat ImageFormat, int EncoderParameter);
						[System.Runtime.InteropServices.DispId(495)]
						string SaveAsString(int ImageID, DocumentFormat ImageFormat, int EncoderParameter);
						/// <summary>
						/// Native handles returned here come in pairs with release members.
						/// GetHBitmapFromTorreZoImage pairs with ReleaseHBitmap,
						/// GetHICONFromTorreZoImage with ReleaseHICON, GetDCFromTorreZoImage
						/// with ReleaseTorreZoImageDC, and GetDibFromTorreZoImage with
						/// ReleaseDib.
						/// </summary>
						[System.Runtime.InteropServices.DispId(496)]
						IntPtr GetHBitmapFromTorreZoImage(int ImageID);
						[System.Runtime.InteropServices.DispId(497)]
						IntPtr GetHICONFromTorreZoImage(int ImageID);
						[System.Runtime.InteropServices.DispId(498)]
						void ReleaseHBitmap(IntPtr Hbitmap);
						[System.Runtime.InteropServices.DispId(499)]
						void ReleaseHICON(IntPtr HICON);
						/// <summary>
						/// A DC obtained here is handed back through ReleaseTorreZoImageDC, which
						/// takes the hdc rather than the image id.
						/// </summary>
						[System.Runtime.InteropServices.DispId(500)]
						IntPtr GetDCFromTorreZoImage(int ImageID);
						/// <summary>
						/// GetGraphicsFromTorreZoImage returns a managed Graphics rather than an
						/// hdc, so it is not part of the DC pairing described above.
						/// </summary>
						[System.Runtime.InteropServices.DispId(501)]
						System.Drawing.Graphics GetGraphicsFromTorreZoImage(int ImageID);
						[System.Runtime.InteropServices.DispId(502)]
            TorreZoStatus ReleaseTorreZoImageDC(IntPtr hdc);
						[System.Runtime.InteropServices.DispId(503)]
						IntPtr GetDibFromTorreZoImage(int ImageID);
						[System.Runtime.InteropServices.DispId(504)]
						void ReleaseDib(IntPtr Dib);
						[System.Runtime.InteropServices.DispId(505)]
						IntPtr GetGdiplusImageFromTorreZoImage(int ImageID);
						/// <summary>
						/// Returns a managed System.Drawing.Bitmap, unlike
						/// GetGdiplusImageFromTorreZoImage just above, which returns an IntPtr.
						/// </summary>
						[System.Runtime.InteropServices.DispId(506)]
            System.Drawing.Bitmap GetBitmapFromTorreZoImage(int ImageID);
						/// <summary>
						/// The thumbnail members return an int like the creation members; the HQ
						/// form has an overload taking a BackColor, exported as
						/// CreateThumbnailHQ_2.
						/// </summary>
						[System.Runtime.InteropServices.DispId(507)]
						int CreateThumbnail(int ImageID, int Width, int Height);
						[System.Runtime.InteropServices.DispId(508)]
						int CreateThumbnailHQ(int ImageID, int Width, int Height);
						[System.Runtime.InteropServices.DispId(509)]
						int CreateThumbnailHQ(int ImageID, int Width, int Height, System.Drawing.Color BackColor);
						/// <summary>
						/// Takes no image id, so the preserve setting is not tied to an image
						/// passed in.
						/// </summary>
						[System.Runtime.InteropServices.DispId(510)]
						void TagsSetPreserve(bool Preserve);
						[System.Runtime.InteropServices.DispId(511)]
						int TagCount(int ImageID);
						[System.Runtime.InteropServices.DispId(512)]
						int IPTCCount(int ImageID);
						/// <summary>
						/// TagDelete works by position (TagNo) while TagSetValueBytes and
						/// TagSetValueString take a Tags id, so reading walks tags by index but
						/// writing names them by id.
						/// </summary>
						[System.Runtime.InteropServices.DispId(513)]
						TorreZoStatus TagDelete(int ImageID, int TagNo);
						[System.Runtime.InteropServices.DispId(514)]
						TorreZoStatus TagDeleteAll(int ImageID);
						/// <summary>
						/// TagGetID maps a position to a Tags value, the type the setters need, so
						/// it bridges the index-based readers and id-based writers.
						/// </summary>
						[System.Runtime.InteropServices.DispId(515)]
            Tags TagGetID(int ImageID, int TagNo);
						/// <summary>
						/// The IPTC readers take the same TagNo position as the tag readers but
						/// IPTCGetID returns a plain int rather than Tags.
						/// </summary>
						[System.Runtime.InteropServices.DispId(516)]
						int IPTCGetID(int ImageID, int TagNo);
						[System.Runtime.InteropServices.DispId(517)]
						int IPTCGetLength(int ImageID, int TagNo);
						[System.Runtime.InteropServices.DispId(518)]
						int TagGetLength(int ImageID, int TagNo);
						[System.Runtime.InteropServices.DispId(519)]
						string TagGetName(int ImageID, int TagNo);
						[System.Runtime.InteropServices.DispId(520)]
            TagType TagGetType(int ImageID, int TagNo);
						[System.Runtime.InteropServices.DispId(521)]
            TagType IPTCGetType(int ImageID, int TagNo);
						[System.Runtime.InteropServices.DispId(522)]
						string TagGetValueString(int ImageID, int TagNo);
						[System.Runtime.InteropServices.DispId(523)]
						string IPTCGetValueString(int ImageID, int TagNo);
						[System.Runtime.InteropServices.DispId(524)]
						int TagGetValueBytes(int ImageID, int TagNo, ref byte[] arTagData);
						/// <summary>
						/// Returns a string alongside the ref byte array, while TagGetValueBytes
						/// returns an int; both need an assigned array variable.
						/// </summary>
						[System.Runtime.InteropServices.DispId(525)]
						string IPTCGetValueBytes(int ImageID, int TagNo, ref byte[] arTagData);
						/// <summary>
						/// TagType is given by the caller on write, independent of what TagGetType
						/// reports for any existing entry.
						/// </summary>
						[System.Runtime.InteropServices.DispId(526)]
            TorreZoStatus TagSetValueBytes(int ImageID, Tags TagID, TagType TagType, ref byte[] arTagData);
						[System.Runtime.InteropServices.DispId(527)]
            TorreZoStatus TagSetValueString(int ImageID, Tags TagID, TagType TagType, string TagData);
						/// <summary>
						/// TwainPdfStart returns a PdfID used by TwainAddTorreZoImageToPdf and
						/// closed with TwainPdfStop. This is a separate sequence from
						/// PdfNewPdf/PdfEndPdf and PdfOCRStart/PdfOCRStop.
						/// </summary>
						[System.Runtime.InteropServices.DispId(528)]
						int TwainPdfStart(string FilePath, bool PDFA, string Title, string Author, string Subject, string Keywords, string Creator);
						[System.Runtime.InteropServices.DispId(529)]
						int TwainPdfStart(string FilePath, string Title, string Author, string Subject, string Keywords, string Creator, PdfEncryption Encryption, PdfRight Rights, string UserPassword, string OwnerPassword);
						[System.Runtime.InteropServices.DispId(530)]
            TorreZoStatus TwainAddTorreZoImageToPdf(int PdfID, int ImageID);
						[System.Runtime.InteropServices.DispId(531)]
            TorreZoStatus TwainPdfStop(int PdfID);
						/// <summary>
						/// The Twain enumeration members come as Count/No pairs: the Count member
						/// gives how many values exist and the No member takes a Number index into
						/// them.
						/// </summary>
						[System.Runtime.InteropServices.DispId(532)]
						int TwainGetAvailableBarCodeTypeCount();
						[System.Runtime.InteropServices.DispId(533)]
						TwainBarCodeType TwainGetAvailableBarCodeTypeNo(int Number);
						/// <summary>
						/// The bar code getters take only BarCodeNo, no image, so they read results
						/// kept between calls; TwainBarCodeGetCount gives the range.
						/// </summary>
						[System.Runtime.InteropServices.DispId(534)]
						int TwainBarCodeGetCount();
						[System.Runtime.InteropServices.DispId(535)]
						string TwainBarCodeGetValue(int BarCodeNo);
						[System.Runtime.InteropServices.DispId(536)]
						TwainBarCodeType TwainBarCodeGetType(int BarCodeNo);
						[System.Runtime.InteropServices.DispId(537)]
						int TwainBarCodeGetXPos(int BarCodeNo);
						[System.Runtime.InteropServices.DispId(538)]
						int TwainBarCodeGetYPos(int BarCodeNo);
						[System.Runtime.InteropServices.DispId(539)]
						int TwainBarCodeGetConfidence(int BarCodeNo);
						[System.Runtime.InteropServices.DispId(540)]
						TwainBarCodeRotation TwainBarCodeGetRotation(int BarCodeNo);
						/// <summary>
						/// TwainAcquireToTorreZoImage returns an int image id, TwainAcquireToDib an
						/// IntPtr, and TwainAcquireToFile a status; all three take a window HANDLE.
						/// </summary>
						[System.Runtime.InteropServices.DispId(541)]
						int TwainAcquireToTorreZoImage(IntPtr HANDLE);
						[System.Runtime.InteropServices.DispId(542)]
						IntPtr TwainAcquireToDib(IntPtr HANDLE);
						[System.Runtime.InteropServices.DispId(543)]
            TorreZoStatus TwainAcquireToFile(string FilePath, IntPtr HANDLE);
						/// <summary>
						/// Returns bool for whether logging started; TwainLogStop takes nothing, so
						/// only one log path is in play at a time.
						/// </summary>
						[System.Runtime.InteropServices.DispId(544)]
						bool TwainLogStart(string LogPath);
						[System.Runtime.InteropServices.DispId(545)]
						void TwainLogStop();
						[System.Runtime.InteropServices.DispId(546)]
						bool TwainCloseSource();
						[System.Runtime.InteropServices.DispId(547)]
						bool TwainCloseSourceManager(IntPtr HANDLE);
						[System.Runtime.InteropServices.DispId(548)]
						void TwainSetAutoSourceClose(bool AutoSourceClose);
						[System.Runtime.InteropServices.DispId(549)]
						bool TwainDisableSource();
						[System.Runtime.InteropServices.DispId(550)]
						bool TwainEnableDuplex(bool Duplex);
						/// <summary>
						/// The version numbers are separate ints and the four descriptive values
						/// are strings in VersionInfo, CompanyName, ProductFamily, ProductName
						/// order; swapping strings compiles.
						/// </summary>
						[System.Runtime.InteropServices.DispId(551)]
						void TwainSetApplicationInfo(int MajorNumVersion, int MinorNumVersion, TwainLanguage LanguageID, TwainCountry CountryID, string VersionInfo, string CompanyName, string ProductFamily, string ProductName);
						[System.Runtime.InteropServices.DispId(552)]
						bool TwainUserClosedSource();
						[System.Runtime.InteropServices.DispId(553)]
						bool TwainLastXferFail();
						[System.Runtime.InteropServices.DispId(554)]
						bool TwainEndAllXfers();
						[System.Runtime.InteropServices.DispId(555)]
						bool TwainEndXfer();
						[System.Runtime.InteropServices.DispId(556)]
						int TwainGetAvailableImageFileFormatCount();
						[System.Runtime.InteropServices.DispId(557)]
						TwainImageFileFormats TwainGetAvailableImageFileFormatNo(int Number);
						[System.Runtime.InteropServices.DispId(558)]
						bool TwainSetImageFileFormat(TwainImageFileFormats ImageFileFormat);
						[System.Runtime.InteropServices.DispId(559)]
						TwainImageFileFormats TwainGetImageFileFormat();
						[System.Runtime.InteropServices.DispId(560)]
						bool TwainSetCompression(TwainCompression Compression);
						[System.Runtime.InteropServices.DispId(561)]
						TwainCompression TwainGetCompression();
						[System.Runtime.InteropServices.DispId(562)]
						int TwainGetAvailableCompressionCount();
						[System.Runtime.InteropServices.DispId(563)]
						TwainCompression TwainGetAvailableCompressionNo(int Number);
						[System.Runtime.InteropServices.DispId(564)]
						int TwainGetAvailableBrightnessCount();
						[System.Runtime.InteropServices.DispId(565)]
						double TwainGetAvailableBrightnessNo(int Number);
						[System.Runtime.InteropServices.DispId(566)]
						int TwainGetAvailableContrastCount();
						[System.Runtime.InteropServices.DispId(567)]
						double TwainGetAvailableContrastNo(int Number);
						[System.Runtime.InteropServices.DispId(568)]
						int TwainGetAvailableBitDepthCount();
						[System.Runtime.InteropServices.DispId(569)]
						int TwainGetAvailableBitDepthNo(int Number);
						[System.Runtime.InteropServices.DispId(570)]
						int TwainGetAvailablePixelTypeCount();
						[System.Runtime.InteropServices.DispId(571)]
						TwainPixelType TwainGetAvailablePixelTypeNo(int Number);
						[System.Runtime.InteropServices.DispId(572)]
						int TwainGetAvailableXResolutionCount();
						[System.Runtime.InteropServices.DispId(573)]
						int TwainGetAvailableXResolutionNo(int Number);
						[System.Runtime.InteropServices.DispId(574)]
						int TwainGetAvailableYResolutionCount();
						[System.Runtime.InteropServices.DispId(575)]
						int TwainGetAvailableYResolutionNo(int Number);
						/// <summary>
						/// The capability members take a TwainCapabilities value and offer numeric
						/// and string variants; current values come back through ref parameters
						/// that must be assigned first.
						/// </summary>
						[System.Runtime.InteropServices.DispId(576)]
						int TwainGetAvailableCapValuesCount(TwainCapabilities Cap);
						[System.Runtime.InteropServices.DispId(577)]
						double TwainGetAvailableCapValueNoNumeric(TwainCapabilities Cap, int Number);
						[System.Runtime.InteropServices.DispId(578)]
						string TwainGetAvailableCapValueNoString(TwainCapabilities Cap, int Number);
						[System.Runtime.InteropServices.DispId(579)]
						bool TwainGetCapCurrentNumeric(TwainCapabilities Cap, ref double CurrentValue);
						/// <summary>
						/// Minimum, maximum and step all come back through ref doubles in that
						/// order.
						/// </summary>
						[System.Runtime.InteropServices.DispId(580)]
						bool TwainGetCapRangeNumeric(TwainCapabilities Cap, ref double nMinValue, ref double nMaxValue, ref double nStepValue);
						[System.Runtime.InteropServices.DispId(581)]
						bool TwainGetCapCurrentString(TwainCapabilities Cap, ref string CurrentValue);
						[System.Runtime.InteropServices.DispId(582)]
						bool TwainHasFeeder();
						[System.Runtime.InteropServices.DispId(583)]
						bool TwainHasFlatBed();
						[System.Runtime.InteropServices.DispId(584)]
						bool TwainIsFeederSelected();
						[System.Runtime.InteropServices.DispId(585)]
						bool TwainIsDeviceOnline();
						[System.Runtime.InteropServices.DispId(586)]
						bool TwainSelectFeeder(bool SelectFeeder);
						[System.Runtime.InteropServices.DispId(587)]
						bool TwainIsFeederLoaded();
						/// <summary>
						/// NewValue is an int while TwainGetCapCurrentNumeric reads back a double,
						/// so a fractional value read here cannot be written back without
						/// conversion.
						/// </summary>
						[System.Runtime.InteropServices.DispId(588)]
						bool TwainSetCapCurrentNumeric(TwainCapabilities Cap, TwainItemTypes ItemType, int NewValue);
						[System.Runtime.InteropServices.DispId(589)]
						bool TwainSetCapCurrentString(TwainCapabilities Cap, TwainItemTypes ItemType, string NewValue);
						[System.Runtime.InteropServices.DispId(590)]
						bool TwainResetCap(TwainCapabilities Cap);
						[System.Runtime.InteropServices.DispId(591)]
						TwainItemTypes TwainGetCapItemType(TwainCapabilities Cap);
						[System.Runtime.InteropServices.DispId(592)]
						int TwainGetBitDepth();
						[System.Runtime.InteropServices.DispId(593)]
						int TwainGetThreshold();
						[System.Runtime.InteropServices.DispId(594)]
						bool TwainSetThreshold(int Threshold);
						[System.Runtime.InteropServices.DispId(595)]
						bool TwainHasCameraPreviewUI();
						[System.Runtime.InteropServices.DispId(596)]
						int TwainGetPlanarChunky();
						[System.Runtime.InteropServices.DispId(597)]
						bool TwainSetPlanarChunky(int PlanarChunky);
						[System.Runtime.InteropServices.DispId(598)]
						TwainPixelFlavor TwainGetPixelFlavor();
						/// <summary>
						/// TwainGetState returns TwainStatus, an enum distinct from TorreZoStatus,
						/// so the two cannot be compared directly.
						/// </summary>
						[System.Runtime.InteropServices.DispId(599)]
						bool TwainSetPixelFlavor(TwainPixelFlavor PixelFlavor);
						[System.Runtime.InteropServices.DispId(600)]
						int TwainGetBrightness();
						[System.Runtime.InteropServices.DispId(601)]
						int TwainGetContrast();
						[System.Runtime.InteropServices.DispId(602)]
						TwainPixelType TwainGetPixelType();
						[System.Runtime.InteropServices.DispId(603)]
						int TwainGetResolution();
						/// <summary>
						/// The source-name members take a window HANDLE, unlike most Twain getters.
						/// </summary>
						[System.Runtime.InteropServices.DispId(604)]
						string TwainGetCurrentSourceName(IntPtr HANDLE);
						[System.Runtime.InteropServices.DispId(605)]
						string TwainGetDefaultSourceName(IntPtr HANDLE);
						[System.Runtime.InteropServices.DispId(606)]
						int TwainGetDuplexMode();
						[System.Runtime.InteropServices.DispId(607)]
						bool TwainGetHideUI();
						[System.Runtime.InteropServices.DispId(608)]
						TwainConditionCode TwainGetLastConditionCode();
						[System.Runtime.InteropServices.DispId(609)]
						TwainResultCode TwainGetLastResultCode();
						[System.Runtime.InteropServices.DispId(610)]
						TwainPaperSize TwainGetPaperSize();
						[System.Runtime.InteropServices.DispId(611)]
						int TwainGetAvailablePaperSizeCount();
						[System.Runtime.InteropServices.DispId(612)]
						TwainPaperSize TwainGetAvailablePaperSizeNo(int Number);
						[System.Runtime.InteropServices.DispId(613)]
						double TwainGetPhysicalHeight();
						[System.Runtime.InteropServices.DispId(614)]
						double TwainGetPhysicalWidth();
						/// <summary>
						/// TwainGetSourceCount and TwainGetSourceName(SourceNo) walk the available
						/// sources by position.
						/// </summary>
						[System.Runtime.InteropServices.DispId(615)]
						int TwainGetSourceCount(IntPtr HANDLE);
						[System.Runtime.InteropServices.DispId(616)]
						string TwainGetSourceName(IntPtr HANDLE, int SourceNo);
						[System.Runtime.InteropServices.DispId(617)]
						TwainStatus TwainGetState();
						[System.Runtime.InteropServices.DispId(618)]
						bool TwainIsAvailable();
						[System.Runtime.InteropServices.DispId(619)]
						bool TwainIsDuplexEnabled();
						[System.Runtime.InteropServices.DispId(620)]
						bool TwainIFileTransferModeAvailable();
						[System.Runtime.InteropServices.DispId(621)]
						bool TwainIsPixelTypeAvailable(TwainPixelType PixelType);
						/// <summary>
						/// TwainOpenSource names its source by string while TwainOpenDefaultSource
						/// takes only the handle.
						/// </summary>
						[System.Runtime.InteropServices.DispId(622)]
						bool TwainOpenDefaultSource(IntPtr HANDLE);
						[System.Runtime.InteropServices.DispId(623)]
						bool TwainOpenSource(IntPtr HANDLE, string SourceName);
						[System.Runtime.InteropServices.DispId(624)]
						bool TwainResetImageLayout();
						[System.Runtime.InteropServices.DispId(625)]
						bool TwainSelectSource(IntPtr HANDLE);
						[System.Runtime.InteropServices.DispId(626)]
						bool TwainSetAutoBrightness(bool AutoBrightness);
						[System.Runtime.InteropServices.DispId(627)]
						bool TwainSetAutoFeed(bool AutoFeed);
						[System.Runtime.InteropServices.DispId(628)]
						bool TwainSetAutomaticBorderDetection(bool AutoBorderDetect);
						[System.Runtime.InteropServices.DispId(629)]
						bool TwainIsAutoSizeAvailable();
						[System.Runtime.InteropServices.DispId(630)]
						bool TwainIsAutoSizeEnabled();
						[System.Runtime.InteropServices.DispId(631)]
						bool TwainSetAutoSize(bool AutoSize);
						[System.Runtime.InteropServices.DispId(632)]
						bool TwainIsAutomaticBorderDetectionAvailable();
						[System.Runtime.InteropServices.DispId(633)]
						bool TwainIsAutomaticBorderDetectionEnabled();
						[System.Runtime.InteropServices.DispId(634)]
						bool TwainSetBarcodeDetection(bool bBarcodeDetection);
						[System.Runtime.InteropServices.DispId(635)]
						bool TwainSetAutomaticDeskew(bool AutoDeskew);
						[System.Runtime.InteropServices.DispId(636)]
						bool TwainIsAutomaticDeskewAvailable();
						[System.Runtime.InteropServices.DispId(637)]
						bool TwainIsAutomaticDeskewEnabled();
						[System.Runtime.InteropServices.DispId(638)]
						bool TwainIsAutomaticDiscardBlankPagesAvailable();
						[System.Runtime.InteropServices.DispId(639)]
						bool TwainIsAutomaticDiscardBlankPagesEnabled();
						[System.Runtime.InteropServices.DispId(640)]
						bool TwainSetAutomaticDiscardBlankPages(bool AutoDiscard);
						[System.Runtime.InteropServices.DispId(641)]
						bool TwainSetAutomaticRotation(bool AutoRotate);
						[System.Runtime.InteropServices.DispId(642)]
						bool TwainIsAutomaticRotationAvailable();
						[System.Runtime.InteropServices.DispId(643)]
						bool TwainIsAutomaticRotationEnabled();
						[System.Runtime.InteropServices.DispId(644)]
						bool TwainIsAutoScanAvailable();
						[System.Runtime.InteropServices.DispId(645)]
						bool TwainIsAutoScanEnabled();
						[System.Runtime.InteropServices.DispId(646)]
						bool TwainIsBarcodeDetectionAvailable();
						[System.Runtime.InteropServices.DispId(647)]
						bool TwainIsBarcodeDetectionEnabled();
						[System.Runtime.InteropServices.DispId(648)]
						bool TwainIsAutoFeedAvailable();
						[System.Runtime.InteropServices.DispId(649)]
						bool TwainIsAutoFeedEnabled();
						[System.Runtime.InteropServices.DispId(650)]
						bool TwainIsAutoBrightnessAvailable();
						[System.Runtime.InteropServices.DispId(651)]
						bool TwainIsAutoBrightnessEnabled();
						[System.Runtime.InteropServices.DispId(652)]
						bool TwainSetAutoScan(bool AutoScan);
						[System.Runtime.InteropServices.DispId(653)]
						bool TwainSetBitDepth(int BitDepth);
						[System.Runtime.InteropServices.DispId(654)]
						bool TwainSetBrightness(int Brightness);
						[System.Runtime.InteropServices.DispId(655)]
						bool TwainSetContrast(int Contrast);
						[System.Runtime.InteropServices.DispId(656)]
						bool TwainSetPixelType(TwainPixelType PixelType);
						[System.Runtime.InteropServices.DispId(657)]
						bool TwainSetResolution(int Resolution);
						[System.Runtime.InteropServices.DispId(658)]
						void TwainSetDebugMode(bool DebugMode);
						[System.Runtime.InteropServices.DispId(659)]
						void TwainSetDSMPath(string DSMPath);
						[System.Runtime.InteropServices.DispId(660)]
						void TwainSetErrorMessage(bool ShowErrors);
						/// <summary>
						/// Layout is given as Left, Top, Right and Bottom doubles, two edges rather
						/// than the corner plus Width and Height used by Crop; an area from 1 to 5
						/// across is Left 1, Right 5, not Width 4. TwainGetImageLayout returns the
						/// same four through ref doubles.
						/// </summary>
						[System.Runtime.InteropServices.DispId(661)]
						bool TwainSetImageLayout(double Left, double Top, double Right, double Bottom);
						[System.Runtime.InteropServices.DispId(662)]
						bool TwainGetImageLayout(ref double Left, ref double Top, ref double Right, ref double Bottom);
						[System.Runtime.InteropServices.DispId(663)]
						void TwainSetHideUI(bool Hide);
						[System.Runtime.InteropServices.DispId(664)]
						bool TwainSetIndicators(bool ShowIndicator);
						[System.Runtime.InteropServices.DispId(665)]
						void TwainSetMultiTransfer(bool MultiTransfer);
						[System.Runtime.InteropServices.DispId(666)]
						bool TwainSetPaperSize(TwainPaperSize Size);
						/// <summary>
						/// Xfers is a plain int; TwainSetMultiTransfer is a separate void switch.
						/// </summary>
						[System.Runtime.InteropServices.DispId(667)]
						bool TwainSetXferCount(int Xfers);
						[System.Runtime.InteropServices.DispId(668)]
						bool TwainShowSetupDialogSource(IntPtr HANDLE);
						[System.Runtime.InteropServices.DispId(669)]
						bool TwainUnloadSourceManager(IntPtr HANDLE);
						[System.Runtime.InteropServices.DispId(670)]
						bool IsCMYKFile(string FilePath);
						/// <summary>
						/// All nine parameters after ImageID are ref, so each must be an assigned
						/// variable in C# and each can carry a value back; they come in three
						/// groups of three, double, int and string.
						/// </summary>
						[System.Runtime.InteropServices.DispId(671)]
            TorreZoStatus SupportFunc(int SupportID, int ImageID, ref double ParamDouble1, ref double ParamDouble2, ref double ParamDouble3, ref int ParamInteger1, ref int ParamInteger2, ref int ParamInteger3, ref string sParamString1, ref string sParamString2, ref string sParamString3);
						[System.Runtime.InteropServices.DispId(672)]
						TorreZoStatus TransformJPEG(string InputFile, string OutputFile, JPEGTransformation Transformation);
						/// <summary>
						/// ResetROI and SetROI take no image id, so the region is not tied to an
						/// image passed in; SetROI uses corner plus size like Crop.
						/// </summary>
						[System.Runtime.InteropServices.DispId(673)]
						void ResetROI();
						[System.Runtime.InteropServices.DispId(674)]
						void SetROI(int Left, int Top, int Width, int Height);
						/// <summary>
						/// Returns a double count, so very large results do not overflow an int.
						/// </summary>
						[System.Runtime.InteropServices.DispId(675)]
						double CountColor(int ImageID, System.Drawing.Color PickColor);
						[System.Runtime.InteropServices.DispId(676)]
            System.Drawing.Color GetAverageColor(int ImageID);
						[System.Runtime.InteropServices.DispId(677)]
						double GetVersion();
						/// <summary>
						/// Both take and return strings with no image, so they work without any
						/// image loaded.
						/// </summary>
						[System.Runtime.InteropServices.DispId(678)]
						string Encode64String(string StringToEncode);
						[System.Runtime.InteropServices.DispId(679)]
						string Decode64String(string StringToDecode);
						/// <summary>
						/// Both points are int pairs in left-then-top order, and the result is a
						/// double distance.
						/// </summary>
						[System.Runtime.InteropServices.DispId(680)]
						double GetDistance(int ImageID, int Left1, int Top1, int Left2, int Top2);
						[System.Runtime.InteropServices.DispId(681)]
            TorreZoStatus UploadFileToFTP(string FilePath, string Host, string Path, string Login, string Password, int FTPPort);
						/// <summary>
						/// Takes no image or address, so the size is not tied to any one transfer
						/// passed in.
						/// </summary>
						[System.Runtime.InteropServices.DispId(682)]
						void SetHttpTransfertBufferSize(int Buffersize);
						[System.Runtime.InteropServices.DispId(683)]
            TorreZoStatus ClearImage(int ImageID, System.Drawing.Color ClearColor);
						[System.Runtime.InteropServices.DispId(684)]
						void SetFtpPassiveMode(bool PassiveMode);
						/// <summary>
						/// Returns a status while the following IsGrayscale, IsBitonal and IsBlank
						/// members return bool, so those cannot report an error separately from a
						/// false answer.
						/// </summary>
						[System.Runtime.InteropServices.DispId(685)]
            TorreZoStatus ForceImageValidation(int ImageID);
						[System.Runtime.InteropServices.DispId(686)]
            TorreZoStatus GetStat();
						[System.Runtime.InteropServices.DispId(687)]
						bool IsGrayscale(int ImageID);
						[System.Runtime.InteropServices.DispId(688)]
						bool IsBitonal(int ImageID);
						/// <summary>
						/// Confidence is a float, so an int such as 90 converts implicitly.
						/// </summary>
						[System.Runtime.InteropServices.DispId(689)]
						bool IsBlank(int ImageID, float Confidence);
						[System.Runtime.InteropServices.DispId(690)]
						IntPtr GetDesktopHwnd();
						/// <summary>
						/// Each license member returns bool only; the upgrade form takes the old
						/// key first and the upgrade key second, both strings, so swapping them
						/// compiles.
						/// </summary>
						[System.Runtime.InteropServices.DispId(691)]
						bool SetLicenseNumber(string Key);
						[System.Runtime.InteropServices.DispId(692)]
						bool SetLicenseNumberUpgrade(string OldKey, string UpgradeKey);
						[System.Runtime.InteropServices.DispId(693)]
						bool SetLicenseNumberOCRTesseract(string Key);
        }
    }
}
