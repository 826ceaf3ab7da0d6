using System;
using System.IO;
using System.Runtime.InteropServices;

namespace App.Rendering
{
    /// <summary>
    /// P/Invoke declarations for the FreeImage library (Debian's libfreeimage3; TorreZo.dll.config
    /// maps FreeImage.dll to it). It writes the formats GDI+ has no encoder for (ICO, J2K, JP2,
    /// EXR, PBM, TGA, WBMP, XPM, greyscale JPEG) and pages multi-page files.
    /// </summary>
    internal static class FreeImageApi
    {
        private const string Library = "FreeImage.dll";

        /// <summary>FreeImage's format numbers. FreeImage has no JBIG plug-in, so FIF_JBIG is FIF_UNKNOWN and its saves fail.</summary>
        public enum FREE_IMAGE_FORMAT
        {
            FIF_UNKNOWN = -1,
            FIF_JBIG = -1,
            FIF_BMP = 0,
            FIF_ICO = 1,
            FIF_JPEG = 2,
            FIF_PBM = 7,
            FIF_PNG = 13,
            FIF_TARGA = 17,
            FIF_TIFF = 18,
            FIF_WBMP = 19,
            FIF_XPM = 23,
            FIF_GIF = 25,
            FIF_EXR = 29,
            FIF_J2K = 30,
            FIF_JP2 = 31,
        }

        private static int availability;
        private static int jpegQuality;

        [DllImport(Library, EntryPoint = "FreeImage_GetVersion")]
        private static extern IntPtr FreeImage_GetVersion();

        [DllImport(Library, EntryPoint = "FreeImage_Save", CharSet = CharSet.Ansi)]
        private static extern int FreeImage_Save(FREE_IMAGE_FORMAT fif, IntPtr dib, string filename, int flags);

        [DllImport(Library, EntryPoint = "FreeImage_Load", CharSet = CharSet.Ansi)]
        public static extern IntPtr Load(FREE_IMAGE_FORMAT fif, string filename, int flags);

        [DllImport(Library, EntryPoint = "FreeImage_GetFileType", CharSet = CharSet.Ansi)]
        public static extern FREE_IMAGE_FORMAT GetFileType([MarshalAs(UnmanagedType.VBByRefStr)] ref string filename, int size);

        [DllImport(Library, EntryPoint = "FreeImage_GetICCProfile")]
        private static extern IntPtr FreeImage_GetICCProfile(IntPtr dib);

        [DllImport(Library, EntryPoint = "FreeImage_CreateICCProfile")]
        private static extern IntPtr FreeImage_CreateICCProfile(IntPtr dib, byte[] data, int size);

        /// <summary>Removes the ICC profile of a bitmap.</summary>
        [DllImport(Library, EntryPoint = "FreeImage_DestroyICCProfile")]
        public static extern void DestroyIccProfile(IntPtr dib);

        [DllImport(Library, EntryPoint = "FreeImage_Unload")]
        public static extern void Unload(IntPtr dib);

        [DllImport(Library, EntryPoint = "FreeImage_Allocate")]
        public static extern IntPtr Allocate(int width, int height, int bpp, uint redMask, uint greenMask, uint blueMask);

        [DllImport(Library, EntryPoint = "FreeImage_ConvertToRGBF")]
        public static extern IntPtr ConvertToRgbf(IntPtr dib);

        [DllImport(Library, EntryPoint = "FreeImage_ConvertTo32Bits")]
        public static extern IntPtr ConvertTo32Bits(IntPtr dib);

        [DllImport(Library, EntryPoint = "FreeImage_GetWidth")]
        public static extern int GetWidth(IntPtr dib);

        [DllImport(Library, EntryPoint = "FreeImage_GetHeight")]
        public static extern int GetHeight(IntPtr dib);

        [DllImport(Library, EntryPoint = "FreeImage_GetBPP")]
        public static extern int GetBPP(IntPtr dib);

        [DllImport(Library, EntryPoint = "FreeImage_GetScanLine")]
        public static extern IntPtr GetScanLine(IntPtr dib, int scanline);

        [DllImport(Library, EntryPoint = "FreeImage_GetPalette")]
        public static extern IntPtr GetPalette(IntPtr dib);

        [DllImport(Library, EntryPoint = "FreeImage_SetDotsPerMeterX")]
        public static extern void SetDotsPerMeterX(IntPtr dib, uint res);

        [DllImport(Library, EntryPoint = "FreeImage_SetDotsPerMeterY")]
        public static extern void SetDotsPerMeterY(IntPtr dib, uint res);

        [DllImport(Library, EntryPoint = "FreeImage_GetPageCount")]
        public static extern int GetPageCount(IntPtr multiBitmap);

        /// <summary>Hands out one page of a multi-page bitmap; give it back with UnlockPage.</summary>
        [DllImport(Library, EntryPoint = "FreeImage_LockPage")]
        public static extern IntPtr LockPage(IntPtr multiBitmap, int page);

        [DllImport(Library, EntryPoint = "FreeImage_UnlockPage")]
        public static extern void UnlockPage(IntPtr multiBitmap, IntPtr page, int changed);

        [DllImport(Library, EntryPoint = "FreeImage_OpenMultiBitmap", CharSet = CharSet.Ansi)]
        public static extern IntPtr OpenMultiBitmap(FREE_IMAGE_FORMAT fif, string filename, int createNew, int readOnly, int keepCacheInMemory, int flags);

        [DllImport(Library, EntryPoint = "FreeImage_AppendPage")]
        public static extern void AppendPage(IntPtr multiBitmap, IntPtr dib);

        [DllImport(Library, EntryPoint = "FreeImage_CloseMultiBitmap")]
        private static extern int FreeImage_CloseMultiBitmap(IntPtr multiBitmap, int flags);

        [DllImport(Library, EntryPoint = "FreeImage_CreateTag")]
        private static extern IntPtr FreeImage_CreateTag();

        [DllImport(Library, EntryPoint = "FreeImage_DeleteTag")]
        private static extern void FreeImage_DeleteTag(IntPtr tag);

        [DllImport(Library, EntryPoint = "FreeImage_SetTagKey", CharSet = CharSet.Ansi)]
        private static extern int FreeImage_SetTagKey(IntPtr tag, string key);

        [DllImport(Library, EntryPoint = "FreeImage_SetTagType")]
        private static extern int FreeImage_SetTagType(IntPtr tag, int type);

        [DllImport(Library, EntryPoint = "FreeImage_SetTagCount")]
        private static extern int FreeImage_SetTagCount(IntPtr tag, int count);

        [DllImport(Library, EntryPoint = "FreeImage_SetTagLength")]
        private static extern int FreeImage_SetTagLength(IntPtr tag, int length);

        [DllImport(Library, EntryPoint = "FreeImage_SetTagValue")]
        private static extern int FreeImage_SetTagValue(IntPtr tag, byte[] value);

        [DllImport(Library, EntryPoint = "FreeImage_SetMetadata", CharSet = CharSet.Ansi)]
        private static extern int FreeImage_SetMetadata(int model, IntPtr dib, string key, IntPtr tag);

        /// <summary>Writes the file of a multi-page bitmap, saving its pages with flags.</summary>
        public static bool CloseMultiBitmap(IntPtr multiBitmap, int flags)
        {
            return FreeImage_CloseMultiBitmap(multiBitmap, flags) != 0;
        }

        /// <summary>Sets one animation value of a page (FIMD_ANIMATION, e.g. "FrameTime" in ms, "Loop"), of FreeImage data type type.</summary>
        public static void SetAnimationValue(IntPtr dib, string key, int type, byte[] value)
        {
            IntPtr tag = FreeImage_CreateTag();
            FreeImage_SetTagKey(tag, key);
            FreeImage_SetTagType(tag, type);
            FreeImage_SetTagCount(tag, 1);
            FreeImage_SetTagLength(tag, value.Length);
            FreeImage_SetTagValue(tag, value);
            FreeImage_SetMetadata(9, dib, key, tag);
            FreeImage_DeleteTag(tag);
        }

        /// <summary>True when the FreeImage library can be loaded; asked once.</summary>
        public static bool IsAvailable()
        {
            if (availability == 0)
            {
                try
                {
                    availability = FreeImage_GetVersion() != IntPtr.Zero ? 1 : -1;
                }
                catch (Exception)
                {
                    availability = -1;
                }
            }
            return availability == 1;
        }

        /// <summary>Loads a file of format (a FREE_IMAGE_FORMAT) with default flags.</summary>
        public static IntPtr LoadBitmap(ref int format, string filePath, ref bool reserved, bool reserved2)
        {
            return Load((FREE_IMAGE_FORMAT)format, filePath, 0);
        }

        /// <summary>The size in bytes of the bitmap's ICC profile (0: none).</summary>
        public static int GetIccProfileSize(IntPtr dib)
        {
            // FIICCPROFILE: a 16-bit flags word, then the 32-bit size.
            IntPtr profile = FreeImage_GetICCProfile(dib);
            return profile == IntPtr.Zero ? 0 : Marshal.ReadInt32(profile, 4);
        }

        /// <summary>Attaches the ICC profile held in a file to the bitmap; 1 when done.</summary>
        public static int CreateIccProfileFromFile(IntPtr dib, ref string profilePath)
        {
            if (!File.Exists(profilePath))
            {
                return 0;
            }
            byte[] data = File.ReadAllBytes(profilePath);
            return FreeImage_CreateICCProfile(dib, data, data.Length) != IntPtr.Zero ? 1 : 0;
        }

        /// <summary>The quality a JPEG save uses when its flags give none.</summary>
        public static void SetJpegQuality(int quality)
        {
            jpegQuality = quality;
        }

        public static bool Save(FREE_IMAGE_FORMAT format, IntPtr dib, string filePath, int flags)
        {
            if (format == FREE_IMAGE_FORMAT.FIF_JPEG && flags == 0)
            {
                flags = jpegQuality;
            }
            return format != FREE_IMAGE_FORMAT.FIF_UNKNOWN && FreeImage_Save(format, dib, filePath, flags) != 0;
        }
    }
}
