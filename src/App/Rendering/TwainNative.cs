/*
 * Declares direct P/Invoke bindings into the native library TorreZo.NET.twain.gdtwain.dll, which
 * covers scanner source selection, capability negotiation, image acquisition, raw-transfer details
 * and barcode results. It also makes sure a usable copy of that library sits next to the
 * executable. None of the extern methods holds managed logic or state. Anything that lasts between
 * calls lives inside the native library: the open source, the last loaded capability values, the
 * last transfer and the source-name enumeration. EnsureNativeLibrary probes the library's version,
 * and if the probe throws or reports less than 611, it writes the embedded copy from the resources
 * and probes again. The other bindings run no version check of their own.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TorreZo.My.Resources;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace App.Rendering
{
    /// <summary>
    /// Marked as a Visual Basic standard module, so VB callers can use its members without the
    /// class name as a prefix. Every member is static and no instance is ever needed.
    /// </summary>
    [StandardModule]
    internal sealed class TwainNative
    {
        /// <summary>
        /// The lowest value from GetVersion that counts as usable. EnsureNativeLibrary compares
        /// against the literal 611, which equals this constant, so the two must be changed
        /// together.
        /// </summary>
        public const short RequiredVersion = 611;

        /// <summary>
        /// Every binding below shares the same attribute pattern. CharSet.Ansi turns string
        /// arguments into ANSI text, and ExactSpelling stops the runtime from trying A or W
        /// suffixed names, so each EntryPoint must match the export exactly. SetLastError makes the
        /// runtime capture the Win32 last-error value after each call, which can be read with
        /// Marshal.GetLastWin32Error. The strings here use VBByRefStr: each is copied into a native
        /// buffer, and whatever the native side leaves there is copied back into the caller's
        /// variable.
        /// </summary>
        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_RegisterApp", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern void RegisterApp(int majorVersion, int minorVersion, int language, int country, [MarshalAs(UnmanagedType.VBByRefStr)] ref string versionInfo, [MarshalAs(UnmanagedType.VBByRefStr)] ref string manufacturer, [MarshalAs(UnmanagedType.VBByRefStr)] ref string productFamily, [MarshalAs(UnmanagedType.VBByRefStr)] ref string productName);

        /// <summary>
        /// Flags such as this one cross the boundary as plain 32-bit ints rather than bool, so no
        /// bool marshalling conversion is involved.
        /// </summary>
        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_SetHideUI", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern void SetHideUI(int hide);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_SetDebugMode", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern void SetDebugMode(int debugMode);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_SetShowUnknownMessages", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern void SetShowUnknownMessages(int show);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_SetShowError", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern void SetShowError(int show);

        /// <summary>
        /// The four values are passed by value as 8-byte doubles. Nothing is returned, so this call
        /// gives no managed sign of whether it succeeded.
        /// </summary>
        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_Unlock", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern void Unlock(double key1, double key2, double key3, double key4);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_SetMultiTransfer", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern void SetMultiTransfer(int multiTransfer);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_AutoSourceClose", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern void SetAutoSourceClose(int autoClose);

        /// <summary>
        /// Takes a pointer-sized handle. No SafeHandle or other managed wrapper tracks handles in
        /// this class, so releasing native memory depends entirely on callers pairing their calls
        /// correctly.
        /// </summary>
        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_FreeNative", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern void FreeNative(nint dibHandle);

        /// <summary>
        /// Parameters named windowHandle are raw HWND-sized values, such as a Form's Handle
        /// property. The int result is passed back untouched for the caller to inspect.
        /// </summary>
        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_SelectImageSource", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int SelectImageSource(nint windowHandle);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_CloseSourceManager", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int CloseSourceManager(nint windowHandle);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_UnloadSourceManager2", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int UnloadSourceManager2(nint windowHandle);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_CloseSource", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int CloseSource();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_SetIndicators", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int SetIndicators(int showIndicators);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_SetAutoFeed", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int SetAutoFeed(int autoFeed);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_SetAutoScan", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int SetAutoScan(int autoScan);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_EnableDuplex", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int EnableDuplex(int duplex);

        /// <summary>
        /// The result is a raw pointer-sized value returned without any wrapping or check. Whether
        /// it is zero has to be tested by the caller.
        /// </summary>
        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_AcquireNative", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern nint AcquireNative(nint windowHandle);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_OpenDefaultSource2", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int OpenDefaultSource(nint windowHandle);

        /// <summary>
        /// Because sourceName is marshalled by reference as VBByRefStr, the caller's string
        /// variable may hold different text after the call if the native side changes the buffer.
        /// </summary>
        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_OpenSource2", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int OpenSource(nint windowHandle, [MarshalAs(UnmanagedType.VBByRefStr)] ref string sourceName);

        /// <summary>
        /// Numeric settings such as resolution, contrast and brightness are passed and returned as
        /// doubles. The int returned by the setters is left for the caller to interpret.
        /// </summary>
        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_SetCurrentResolution", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int SetCurrentResolution(double resolution);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetCurrentResolution", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern double GetCurrentResolution();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetPhysicalWidth", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern double GetPhysicalWidth();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetPhysicalHeight", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern double GetPhysicalHeight();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetCurrentUnits", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int GetCurrentUnits();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_SetCurrentUnits", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int SetCurrentUnits(int units);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetHideUI", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int GetHideUI();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetPixelType", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int GetPixelType();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_SetCurrentPixelType", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int SetCurrentPixelType(int pixelType);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_SetBitDepth", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int SetBitDepth(int bitDepth);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetBitDepth", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int GetBitDepth();

        /// <summary>
        /// The four edges go in as separate doubles in the order left, top, right, bottom.
        /// GetImageLayout returns them in the same order.
        /// </summary>
        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_SetImageLayout", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int SetImageLayout(double left, double top, double right, double bottom);

        /// <summary>
        /// Outputs are written through four by-reference doubles, so the caller must supply
        /// variables, not values. The int result is separate from the four coordinates.
        /// </summary>
        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetImageLayout", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int GetImageLayout(ref double left, ref double top, ref double right, ref double bottom);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_SetPaperSize", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int SetPaperSize(int paperSize);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetPaperSize", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int GetPaperSize();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_State", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int GetState();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetVersion", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int GetVersion();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_SetContrast", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int SetContrast(double contrast);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetContrast", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern double GetContrast();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_SetBrightness", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int SetBrightness(double brightness);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetBrightness", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern double GetBrightness();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_SetAutoBright", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int SetAutoBright(int autoBright);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_SourceSetup", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int SourceSetup(nint windowHandle);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_NegotiateXferCount", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int NegotiateXferCount(int count);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_EndXfer", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int EndXfer();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_AbortAllPendingXfers", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int AbortAllPendingXfers();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_DisableSource", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int DisableSource();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_IsAvailable", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int IsAvailable();

        /// <summary>
        /// These take no arguments, so the enumeration position is kept inside the native library.
        /// GetFirstSourceName has to run before the GetNextSourceName calls it starts. The pointer
        /// is returned as is, and no text is read from it here.
        /// </summary>
        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetFirstSourceName", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern nint GetFirstSourceName();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetNextSourceName", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern nint GetNextSourceName();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetDefaultSourceName", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern nint GetDefaultSourceName();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetCurrentSourceName", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern nint GetCurrentSourceName();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_LoadSourceManager", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int LoadSourceManager();

        /// <summary>
        /// Takes the same kind of window handle as the other windowHandle bindings.
        /// CloseSourceManager and UnloadSourceManager2 above take one as well.
        /// </summary>
        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_OpenSourceManager", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int OpenSourceManager(nint windowHandle);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetDuplexMode", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int GetDuplexMode();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_AutomaticBorderDetection", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int AutomaticBorderDetection(int enable);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_AutomaticDeskew", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int AutomaticDeskew(int enable);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_AutomaticRotate", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int AutomaticRotate(int enable);

        /// <summary>
        /// The capability and message are plain ints. The message argument fits the TwainMSG values
        /// declared below. The N, RangeN and S variants fill a native-side list or range that later
        /// calls read without naming the capability again.
        /// </summary>
        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_LoadCapValuesN", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int LoadCapValues(int capability, int message);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_LoadCapValuesRangeN", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int LoadCapValuesRange(int capability);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_LoadCapValuesS", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int LoadCapValuesS(int capability, int message);

        /// <summary>
        /// Only an index is passed, so the value comes from whatever list the most recent
        /// LoadCapValues call loaded. The result is a double. The string counterpart,
        /// GetCapValueFromIdxS, returns a raw pointer instead.
        /// </summary>
        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetCapValueFromIdx", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern double GetCapValueFromIdx(int index);

        /// <summary>
        /// The three range getters take no arguments, so they report the bounds and step recorded
        /// by an earlier LoadCapValuesRange call.
        /// </summary>
        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetLastMaxCapValueRange", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern double GetLastMaxCapValueRange();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetLastMinCapValueRange", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern double GetLastMinCapValueRange();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetLastStepCapValueRange", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern double GetLastStepCapValueRange();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetCapValueFromIdxS", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern nint GetCapValueFromIdxS(int index);

        /// <summary>
        /// Reports the current value kept from the last capability load, as a double here and as a
        /// raw pointer in the S variant below.
        /// </summary>
        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetLastCapValueCurrent", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern double GetLastCapValueCurrent();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetLastCapValueCurrentS", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern nint GetLastCapValueCurrentS();

        /// <summary>
        /// Both codes are read with no arguments, so they describe whichever native call ran last.
        /// Calling another binding in between replaces what they report.
        /// </summary>
        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetLastConditionCode", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int GetLastConditionCode();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetLastResultCode", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int GetLastResultCode();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_ResetImageLayout", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int ResetImageLayout();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetCapItemType", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int GetCapItemType(int capability);

        /// <summary>
        /// The value travels as a 32-bit int alongside an explicit item type. The string form below
        /// takes its value by reference, so the caller's variable may be changed by the native
        /// side.
        /// </summary>
        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_SetCapOneValue", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int SetCapOneValue(int capability, int itemType, int value);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_SetCapOneValueS", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int SetCapOneValueS(int capability, int itemType, [MarshalAs(UnmanagedType.VBByRefStr)] ref string value);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_Reset", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int Reset(int capability);

        /// <summary>
        /// The conversion runs in native code and its result comes back packed into a single 32-bit
        /// int.
        /// </summary>
        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_ToFix32", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int ToFix32(double value);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_UserClosedSource", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int UserClosedSource();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_XferFail", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int XferFail();

        /// <summary>
        /// The log path is passed by reference as VBByRefStr. The int result is left to the caller,
        /// and StopLog below returns nothing.
        /// </summary>
        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_StartLog", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int StartLog([MarshalAs(UnmanagedType.VBByRefStr)] ref string logPath);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_StopLog", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern void StopLog();

        /// <summary>
        /// These getters take no arguments and describe the most recent transfer. Dimensions,
        /// stride and bits per pixel come back as ints, and the two resolutions as doubles.
        /// </summary>
        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_LastDibIsRAW", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int LastDibIsRaw();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_LastRAWHeight", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int LastRawHeight();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_LastRAWWidth", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int LastRawWidth();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_LastRAWStride", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int LastRawStride();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_LastRAWBPP", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int LastRawBpp();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_LastRAWResX", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern double LastRawResX();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_LastRAWResY", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern double LastRawResY();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_LastTransferMode", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int LastTransferMode();

        /// <summary>
        /// The path is passed by reference. GetFilePathTransfer returns a raw pointer rather than a
        /// managed string.
        /// </summary>
        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_SetFilePathTransfer", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern void SetFilePathTransfer([MarshalAs(UnmanagedType.VBByRefStr)] ref string filePath);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_GetFilePathTransfer", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern nint GetFilePathTransfer();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_SetTransferMode", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern void SetTransferMode(int transferMode);

        /// <summary>
        /// BarCodeCount gives the number of results held natively. Each per-item getter takes an
        /// index into that same native list, and BarCodeValue returns a raw pointer.
        /// </summary>
        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_BarCodeCount", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int BarCodeCount();

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_BarCodeType", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int BarCodeType(int index);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_BarCodeX", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int BarCodeX(int index);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_BarCodeY", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int BarCodeY(int index);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_BarCodeConfidence", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int BarCodeConfidence(int index);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_BarCodeRotation", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int BarCodeRotation(int index);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_BarCodeValue", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern nint BarCodeValue(int index);

        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_EnableDirectTransfer", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern void EnableDirectTransfer(int enable);

        /// <summary>
        /// The path is passed by reference like the other strings in this class, and nothing is
        /// returned.
        /// </summary>
        [DllImport("TorreZo.NET.twain.gdtwain.dll", EntryPoint = "GDTWAIN_SetDSMPath", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern void SetDsmPath([MarshalAs(UnmanagedType.VBByRefStr)] ref string dsmPath);

        /// <summary>
        /// Symbolic names for the int message argument taken by LoadCapValues and LoadCapValuesS.
        /// The values run from 1 to 8 and match the TWAIN message identifiers of the same names.
        /// </summary>
        public enum TwainMSG
        {
            MSG_GET = 1,
            MSG_GETCURRENT = 2,
            MSG_GETDEFAULT = 3,
            MSG_GETFIRST = 4,
            MSG_GETNEXT = 5,
            MSG_SET = 6,
            MSG_RESET = 7,
            MSG_QUERYSUPPORT = 8
        }

        /// <summary>
        /// Returns true only when GetVersion answers with at least 611, either on the first probe
        /// or after the embedded library has been written to the startup folder. It returns false
        /// after any failure, and a dialog explains failures that happen after the copy step.
        /// </summary>
        public static bool EnsureNativeLibrary()
        {
            bool result;
            // The first GetVersion call is the one that makes the runtime load the DLL. If the
            // file is missing or the export cannot be found, the runtime throws here instead of
            // returning.
            try
            {
                // Example: a version of 611 or higher returns true at once and skips the copy. A
                // version of 600 falls through to writing the embedded copy.
                if (GetVersion() >= 611)
                {
                    result = true;
                    return result;
                }
            }
            catch (System.Exception exceptionFromIteration)
            {
                // Setting and then clearing the VB project error swallows the exception, so a
                // missing DLL simply leads on to the copy step.
                ProjectData.SetProjectError(exceptionFromIteration);
                ProjectData.ClearProjectError();
            }
            // From here the result stays false unless the second probe succeeds.
            result = false;
            try
            {
                // FreeFile hands out an unused VB file number, which the following FileOpen,
                // FilePut and FileClose calls share.
                var fileNumber = (int)Microsoft.VisualBasic.FileSystem.FreeFile();
                // Binary mode with default access opens the file for reading and writing and
                // creates it if it is absent. StartupPath carries no trailing separator, which is
                // why the backslash is added.
                Microsoft.VisualBasic.FileSystem.FileOpen(fileNumber, Application.StartupPath + "\\TorreZo.NET.twain.gdtwain.dll", OpenMode.Binary, OpenAccess.Default, OpenShare.Default, -1);
                // Writes the embedded resource, cast to Array, at the current position. A record
                // number of -1 means no explicit position is given.
                Microsoft.VisualBasic.FileSystem.FilePut(fileNumber, (System.Array)Resources.TorreZo_NET_twain_gdtwain, -1L, false, false);
                // Closes the handle before the version probe, so the file is no longer held open
                // by this process when it is loaded.
                Microsoft.VisualBasic.FileSystem.FileClose(new int[]
				{
					fileNumber
				});
            }
            catch (System.Exception exceptionFromIteration)
            {
                // A failed write is swallowed as well. The second probe then decides the outcome
                // and shows the matching message.
                ProjectData.SetProjectError(exceptionFromIteration);
                ProjectData.ClearProjectError();
            }
            try
            {
                // If the first probe had already loaded an older library into the process, this
                // call is answered by that same loaded module, and the check fails again.
                if (GetVersion() >= 611)
                {
                    result = true;
                }
                else
                {
                    // A module that loads but reports too low a version leaves the result false
                    // and shows a modal critical dialog.
                    Microsoft.VisualBasic.Interaction.MsgBox("Bad TorreZo.NET.twain.gdtwain.dll version.", MsgBoxStyle.Critical, "Error");
                }
            }
            catch (System.Exception exceptionFromIteration)
            {
                // Reached when the library still cannot be loaded or called after the copy
                // attempt. The dialog is shown before the project error is cleared.
                ProjectData.SetProjectError(exceptionFromIteration);
                Microsoft.VisualBasic.Interaction.MsgBox("Can't found TorreZo.NET.twain.gdtwain.dll file.", MsgBoxStyle.Critical, "Error");
                ProjectData.ClearProjectError();
            }
            // The single exit for both the copy path and the second probe. It is true only if the
            // second GetVersion check passed.
            return result;
        }
    }
}
