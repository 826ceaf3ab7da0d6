using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace App.Rendering
{
    /// <summary>
    /// Buffers handed to GDI+ and to the native plug-ins, and temporary file names.
    /// </summary>
    internal static class ArrayUtils
    {
        // Arrays whose address was given out stay pinned until the lock that used it is released.
        private static readonly Dictionary<IntPtr, GCHandle> pinned = new Dictionary<IntPtr, GCHandle>();

        public static TorreZo.TorreZoStatus AllocateByteBuffer(ref byte[] buffer, int size)
        {
            try
            {
                buffer = new byte[size];
                return TorreZo.TorreZoStatus.OK;
            }
            catch (OutOfMemoryException)
            {
                return TorreZo.TorreZoStatus.OutOfMemory;
            }
        }

        public static TorreZo.TorreZoStatus AllocateArgbBuffer(ref ColorPalettes.ColorARGB[] buffer, int size)
        {
            try
            {
                buffer = new ColorPalettes.ColorARGB[size];
                return TorreZo.TorreZoStatus.OK;
            }
            catch (OutOfMemoryException)
            {
                return TorreZo.TorreZoStatus.OutOfMemory;
            }
        }

        /// <summary>A buffer of size 32-bit pixels.</summary>
        public static TorreZo.TorreZoStatus AllocatePixelBuffer(ref int[] buffer, int size)
        {
            try
            {
                buffer = new int[size];
                return TorreZo.TorreZoStatus.OK;
            }
            catch (OutOfMemoryException)
            {
                return TorreZo.TorreZoStatus.OutOfMemory;
            }
        }

        public static int GetLength(ref int[] buffer)
        {
            return buffer == null ? 0 : buffer.Length;
        }

        public static int GetLength(ref byte[] buffer)
        {
            return buffer == null ? 0 : buffer.Length;
        }

        /// <summary>The address of the first element; the array is pinned until Unpin is given that address.</summary>
        public static IntPtr GetAddress(Array array)
        {
            GCHandle handle = GCHandle.Alloc(array, GCHandleType.Pinned);
            IntPtr address = handle.AddrOfPinnedObject();
            lock (pinned)
            {
                if (pinned.ContainsKey(address))
                {
                    handle.Free();
                }
                else
                {
                    pinned.Add(address, handle);
                }
            }
            return address;
        }

        public static void Unpin(IntPtr address)
        {
            lock (pinned)
            {
                if (pinned.TryGetValue(address, out GCHandle handle))
                {
                    handle.Free();
                    pinned.Remove(address);
                }
            }
        }

        /// <summary>The file's name when the file exists, else "".</summary>
        public static string FindFile(string filePath)
        {
            return !string.IsNullOrEmpty(filePath) && File.Exists(filePath) ? Path.GetFileName(filePath) : "";
        }

        /// <summary>A path as typed: without surrounding spaces or quotes.</summary>
        public static string NormalizePath(string filePath)
        {
            return Strings.Trim(filePath).Trim('"');
        }

        public static string TrimText(string text)
        {
            return Strings.Trim(text);
        }

        /// <summary>Asks the user for a picture file; "" when cancelled.</summary>
        public static string PromptForFile(IWin32Window owner)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                return dialog.ShowDialog(owner) == DialogResult.OK ? dialog.FileName : "";
            }
        }

        /// <summary>The temporary folder, ending with a separator.</summary>
        public static string GetTempFolder()
        {
            return Path.GetTempPath();
        }

        /// <summary>The ANSI string a native call handed out; "" for none.</summary>
        public static string PtrToString(IntPtr text)
        {
            return text == IntPtr.Zero ? "" : Marshal.PtrToStringAnsi(text);
        }

        public static double Max(byte a, byte b)
        {
            return Math.Max(a, b);
        }

        public static double Min(byte a, byte b)
        {
            return Math.Min(a, b);
        }

        /// <summary>A new, empty file in the temporary folder.</summary>
        public static string GetTempFilePath()
        {
            return Path.GetTempFileName();
        }
    }
}
