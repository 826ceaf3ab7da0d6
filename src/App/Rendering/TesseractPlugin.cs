using System;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic.CompilerServices;

namespace App.Rendering
{
    /// <summary>
    /// The OCR plug-in's entry points and records. Results come back as a global memory block of
    /// TESSERACTOCRPLUG_CHAR records that the callers copy out byte for byte, so the record layout
    /// is the plug-in's.
    /// </summary>
    [StandardModule]
    internal sealed class TesseractPlugin
    {
        /// <summary>
        /// One recognised character: its code, the blanks before it, its line (from 1), its box in
        /// the picture's pixels and its confidence from 0 (none) to 255 (certain).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct TESSERACTOCRPLUG_CHAR
        {
            public int char_code;
            public int blanks;
            public int Line;
            public int LeftPos;
            public int RightPos;
            public int Top;
            public int Bottom;
            public int confidence;
        }

        public struct ARRAY_TESSERACTOCRPLUG_CHAR
        {
        }

        /// <summary>
        /// Starts the engine for a language code ("eng", ...) and a data folder (empty for the
        /// engine's own). Returns 1 when it is ready; the same language and folder keep the engine.
        /// </summary>
        [DllImport("TorreZo.NET.ocr.tesseractocrplug.dll", EntryPoint = "TESSERACTOCRPLUG_Init", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int Init(string dataPath, string language);

        /// <summary>
        /// Recognises an area of a 32-bit BGRA picture. On success (1) results holds the records'
        /// global memory block, or zero when nothing was found, and count their number.
        /// </summary>
        [DllImport("TorreZo.NET.ocr.tesseractocrplug.dll", EntryPoint = "TESSERACTOCRPLUG_Recognize", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int Recognize(IntPtr pixels, int width, int height, int stride, int dpi, int left, int top, int areaWidth, int areaHeight, string whiteList, int passes, ref IntPtr results, ref int count);

        [DllImport("TorreZo.NET.ocr.tesseractocrplug.dll", EntryPoint = "TESSERACTOCRPLUG_FreeResults", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern void FreeResults(IntPtr results);

        /// <summary>
        /// Forgets the last picture and what the engine learned from it.
        /// </summary>
        [DllImport("TorreZo.NET.ocr.tesseractocrplug.dll", EntryPoint = "TESSERACTOCRPLUG_Clear", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern void Clear();

        [DllImport("TorreZo.NET.ocr.tesseractocrplug.dll", EntryPoint = "TESSERACTOCRPLUG_End", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern void End();
    }
}
