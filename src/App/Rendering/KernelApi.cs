using System;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace App.Rendering
{
    /// <summary>
    /// Module of native declarations and one text helper. Many string parameters use VBByRefStr, so
    /// they cross as ANSI byte buffers that the callee can write into. Any string meant as an
    /// output buffer must be sized before the call.
    /// </summary>
    [StandardModule]
    internal sealed class KernelApi
    {
        /// <summary>
        /// Code page zero is the system ANSI code page. RoundTripUtf8 also passes this constant
        /// where a flags value or a zero length is wanted, so changing it would change those
        /// arguments too.
        /// </summary>
        private const int CpAcp = 0;

        /// <summary>
        /// The standard UTF-8 code page identifier for the Win32 conversion calls.
        /// </summary>
        private const int CpUtf8 = 65001;

        [DllImport("kernel32", EntryPoint = "MultiByteToWideChar", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int MultiByteToWideChar(int codePage, int flags, [MarshalAs(UnmanagedType.VBByRefStr)] ref string multiByteStr, int multiByteCount, [MarshalAs(UnmanagedType.VBByRefStr)] ref string wideCharStr, int wideCharCount);
        /// <summary>
        /// Its buffers cross as ANSI byte strings. A length of zero for the output asks only for
        /// the required size.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "WideCharToMultiByte", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int WideCharToMultiByte(int codePage, int flags, [MarshalAs(UnmanagedType.VBByRefStr)] ref string wideCharStr, int wideCharCount, [MarshalAs(UnmanagedType.VBByRefStr)] ref string multiByteStr, int multiByteCount, [MarshalAs(UnmanagedType.VBByRefStr)] ref string defaultChar, int usedDefaultChar);
        /// <summary>
        /// The RtlMoveMemory overloads differ only in how source and destination are marshalled.
        /// The byte count is never checked here, so the caller must keep it within both blocks.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "RtlMoveMemory", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern void RtlMoveMemory(IntPtr destination, ref byte source, int length);
        [DllImport("kernel32", EntryPoint = "RtlMoveMemory", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern void RtlMoveMemory(ref int destination, ref byte source, int length);
        [DllImport("kernel32", EntryPoint = "RtlMoveMemory", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern void RtlMoveMemory(IntPtr destination, [MarshalAs(UnmanagedType.VBByRefStr)] ref string source, int length);
        [DllImport("kernel32", EntryPoint = "RtlMoveMemory", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern void RtlMoveMemory(IntPtr destination, IntPtr source, int length);
        /// <summary>
        /// The structure is passed by reference because the call writes results back into it, such
        /// as the process handle.
        /// </summary>
        [DllImport("Shell32", EntryPoint = "ShellExecuteEx", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool ShellExecuteEx(ref ColorPalettes.SHELLEXECUTEINFO executeInfo);
        [DllImport("gdi32", EntryPoint = "CreateDCA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int CreateDCA([MarshalAs(UnmanagedType.VBByRefStr)] ref string driver, [MarshalAs(UnmanagedType.VBByRefStr)] ref string device, [MarshalAs(UnmanagedType.VBByRefStr)] ref string output, ref int initData);
        [DllImport("kernel32", EntryPoint = "FreeLibrary", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int FreeLibrary(IntPtr module);
        [DllImport("user32", EntryPoint = "GetActiveWindow", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GetActiveWindow();
        [DllImport("user32", EntryPoint = "GetDesktopWindow", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GetDesktopWindow();
        [DllImport("kernel32", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GetProcAddress(IntPtr module, [MarshalAs(UnmanagedType.VBByRefStr)] ref string procName);
        [DllImport("kernel32", EntryPoint = "GetTickCount", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GetTickCount();
        [DllImport("user32", EntryPoint = "GetWindowDC", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GetWindowDC(IntPtr hwnd);
        [DllImport("user32", EntryPoint = "GetWindowRect", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GetWindowRect(IntPtr hwnd, ref ColorPalettes.RECT rect);
        [DllImport("kernel32", EntryPoint = "GlobalAlloc", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GlobalAlloc(int flags, int bytes);
        [DllImport("kernel32", EntryPoint = "GlobalFree", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GlobalFree(IntPtr hMem);
        [DllImport("kernel32", EntryPoint = "GlobalLock", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GlobalLock(IntPtr hMem);
        [DllImport("kernel32", EntryPoint = "GlobalSize", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GlobalSize(IntPtr hMem);
        [DllImport("kernel32", EntryPoint = "GlobalUnlock", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GlobalUnlock(IntPtr hMem);
        [DllImport("kernel32", EntryPoint = "lstrcpyA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int lstrcpyA([MarshalAs(UnmanagedType.VBByRefStr)] ref string destination, IntPtr source);
        /// <summary>
        /// Declared with automatic character set and no exact spelling, so the runtime picks the
        /// matching A or W export. The library name is passed as a VBByRefStr buffer.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr LoadLibrary([MarshalAs(UnmanagedType.VBByRefStr)] ref string fileName);
        [DllImport("kernel32", EntryPoint = "lstrlenA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int lstrlenA(IntPtr text);
        [DllImport("user32", EntryPoint = "ReleaseDC", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);

        /// <summary>
        /// Converts text from the ANSI code page to UTF-8 through UTF-16. Each character of the
        /// result holds one UTF-8 byte as it comes back through ANSI marshalling, not a decoded
        /// character. Empty input returns an empty string and makes no native calls.
        /// </summary>
        public static string RoundTripUtf8(string a)
        {
            string result;
            if (Strings.Len(a) > 0)
            {
                var sourceLength = System.Text.Encoding.Default.GetByteCount(a);
                string noBuffer = null;
                // First pass. With a null output buffer and a zero length, the call only returns
                // how many UTF-16 units are needed.
                var wideLength = KernelApi.MultiByteToWideChar(KernelApi.CpAcp, KernelApi.CpAcp, ref a, sourceLength, ref noBuffer, KernelApi.CpAcp);
                // Each UTF-16 unit takes two bytes in the ANSI-marshalled buffer, so the buffer is
                // twice the unit count. For "abc", wideLength is 3 and the buffer holds 6
                // characters.
                string wideBuffer = Strings.Space(wideLength * 2);
                // Second pass fills wideBuffer. The length passed is in UTF-16 units, not bytes,
                // which matches the doubled buffer.
                KernelApi.MultiByteToWideChar(KernelApi.CpAcp, KernelApi.CpAcp, ref a, sourceLength, ref wideBuffer, wideLength);
                noBuffer = null;
                string noDefault = null;
                // Size query for the UTF-8 output. A null buffer, a zero length and a null default
                // character return only the byte count needed.
                string utf8Buffer = Strings.Space(KernelApi.WideCharToMultiByte(KernelApi.CpUtf8, KernelApi.CpAcp, ref wideBuffer, wideLength, ref noBuffer, KernelApi.CpAcp, ref noDefault, KernelApi.CpAcp));
                noDefault = null;
                // Fills the UTF-8 bytes into a buffer exactly as long as the size query returned,
                // so nothing is left over at the end.
                KernelApi.WideCharToMultiByte(KernelApi.CpUtf8, KernelApi.CpAcp, ref wideBuffer, wideLength, ref utf8Buffer, Strings.Len(utf8Buffer), ref noDefault, KernelApi.CpAcp);
                result = utf8Buffer;
            }
            else
                result = "";
            return result;
        }
    }
}
