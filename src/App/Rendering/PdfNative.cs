/*
 * Wraps a native PDF plug-in DLL so the application can check that the DLL is present, measure
 * pages and rasterize them into images. The plug-in keeps a current document and a current page,
 * so most helpers first compare GetNativePDF with the wanted handle, switch with SetNativePDF, and
 * then call SelectPage before reading sizes or rendering. GetPageSizeInches is the common step:
 * the pixel conversions, the scale computations and RenderPageToBitmap all take page inches from
 * it and multiply or divide by a pixels-per-inch value. EnsureNativeLibrary should run before any
 * other binding is used, because it can write the DLL out when loading fails.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TorreZo;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace App.Rendering
{
    /// <summary>
    /// Marked as a Visual Basic module, so every member is static and no instance is ever made.
    /// </summary>
    [StandardModule]
    internal sealed class PdfNative
    {
        /// <summary>
        /// Private flag whose value is set here but not read by any method in this class.
        /// </summary>
        private const NativeFlag NativeMode = NativeFlag.Enabled;
        /// <summary>
        /// Passed to the plug-in by ApplyLicense through a by-reference string.
        /// </summary>
        public const string LicenseKey = "YOUR-TORREZO-LICENSE-KEY";
        /// <summary>
        /// Screen pixels per inch. ConvertHeightToPixels, ConvertWidthToPixels, ComputeHeightScale
        /// and ComputeWidthScale use the literal 96 rather than this constant.
        /// </summary>
        public const int DefaultDpi = 96;

        public const int RenderLimit = 10000;


        /// <summary>
        /// Every binding below uses ANSI strings and SetLastError. VBByRefStr passes the string by
        /// reference, so any text the native side writes back is copied into the .NET string after
        /// the call.
        /// </summary>
        [DllImport("TorreZo.NET.pdf.gdpdfplug.dll", EntryPoint = "GDPDFPLUG_SetLicenseNumber", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int SetLicenseNumber([MarshalAs(UnmanagedType.VBByRefStr)] ref string p0);

        [DllImport("TorreZo.NET.pdf.gdpdfplug.dll", EntryPoint = "GDPDFPLUG_LoadFromFile", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int LoadFromFile([MarshalAs(UnmanagedType.VBByRefStr)] ref string filePath);

        [DllImport("TorreZo.NET.pdf.gdpdfplug.dll", EntryPoint = "GDPDFPLUG_Close", ExactSpelling = true, CharSet = CharSet.Ansi,
         SetLastError = true)]
        public static extern int Close(int document);

        [DllImport("TorreZo.NET.pdf.gdpdfplug.dll", EntryPoint = "GDPDFPLUG_HasEncryption", ExactSpelling = true, CharSet = CharSet.Ansi,
         SetLastError = true)]
        public static extern int HasEncryption();

        [DllImport("TorreZo.NET.pdf.gdpdfplug.dll", EntryPoint = "GDPDFPLUG_Unencrypt", ExactSpelling = true, CharSet = CharSet.Ansi,
         SetLastError = true)]
        public static extern int Unencrypt();

        [DllImport("TorreZo.NET.pdf.gdpdfplug.dll", EntryPoint = "GDPDFPLUG_SetPassword", ExactSpelling = true, CharSet = CharSet.Ansi,
         SetLastError = true)]
        public static extern int SetPassword([MarshalAs(UnmanagedType.VBByRefStr)] ref string password);

        [DllImport("TorreZo.NET.pdf.gdpdfplug.dll", EntryPoint = "GDPDFPLUG_PageCount", ExactSpelling = true, CharSet = CharSet.Ansi,
         SetLastError = true)]
        public static extern int PageCount();

        /// <summary>
        /// Makes the given handle the current document. Calls without a document argument, such as
        /// PageCount, PageWidth and GetText, act on it.
        /// </summary>
        [DllImport("TorreZo.NET.pdf.gdpdfplug.dll", EntryPoint = "GDPDFPLUG_SetNativePDF", ExactSpelling = true, CharSet = CharSet.Ansi,
         SetLastError = true)]
        public static extern int SetNativePDF(int document);

        [DllImport("TorreZo.NET.pdf.gdpdfplug.dll", EntryPoint = "GDPDFPLUG_GetNativePDF", ExactSpelling = true, CharSet = CharSet.Ansi,
         SetLastError = true)]
        public static extern int GetNativePDF();

        /// <summary>
        /// Picks the current page of the current document. PageWidth, PageHeight and PageRotation
        /// then report on that page.
        /// </summary>
        [DllImport("TorreZo.NET.pdf.gdpdfplug.dll", EntryPoint = "GDPDFPLUG_SelectPage", ExactSpelling = true, CharSet = CharSet.Ansi,
         SetLastError = true)]
        public static extern int SelectPage(int page);

        [DllImport("TorreZo.NET.pdf.gdpdfplug.dll", EntryPoint = "GDPDFPLUG_Rasterize", ExactSpelling = true, CharSet = CharSet.Ansi,
         SetLastError = true)]
        public static extern int Rasterize(int p0, int p1, ref IntPtr p2, int p3, int p4, double p5, bool p6);

        /// <summary>
        /// Draws the page straight into the pixel buffer at the image pointer. RenderPageToBitmap
        /// treats a return of 1 as success.
        /// </summary>
        [DllImport("TorreZo.NET.pdf.gdpdfplug.dll", EntryPoint = "GDPDFPLUG_RasterizeEX", ExactSpelling = true, CharSet = CharSet.Ansi,
         SetLastError = true)]
        public static extern int RasterizeEX(int resolution, int pageIndex, IntPtr image, double rotation, bool reverseOrder);

        [DllImport("TorreZo.NET.pdf.gdpdfplug.dll", EntryPoint = "GDPDFPLUG_PageHeight", ExactSpelling = true, CharSet = CharSet.Ansi,
         SetLastError = true)]
        public static extern double PageHeight();

        [DllImport("TorreZo.NET.pdf.gdpdfplug.dll", EntryPoint = "GDPDFPLUG_PageWidth", ExactSpelling = true, CharSet = CharSet.Ansi,
         SetLastError = true)]
        public static extern double PageWidth();

        [DllImport("TorreZo.NET.pdf.gdpdfplug.dll", EntryPoint = "GDPDFPLUG_PageRotation", ExactSpelling = true, CharSet = CharSet.Ansi,
         SetLastError = true)]
        public static extern int PageRotation();

        /// <summary>
        /// These return raw native pointers, so callers must marshal them into .NET strings
        /// themselves.
        /// </summary>
        [DllImport("TorreZo.NET.pdf.gdpdfplug.dll", EntryPoint = "GDPDFPLUG_GetDescription", ExactSpelling = true, CharSet = CharSet.Ansi,
         SetLastError = true)]
        public static extern IntPtr GetDescription(int index);

        [DllImport("TorreZo.NET.pdf.gdpdfplug.dll", EntryPoint = "GDPDFPLUG_GetMetadata", ExactSpelling = true, CharSet = CharSet.Ansi,
         SetLastError = true)]
        public static extern IntPtr GetMetadata();

        [DllImport("TorreZo.NET.pdf.gdpdfplug.dll", EntryPoint = "GDPDFPLUG_GetText", ExactSpelling = true, CharSet = CharSet.Ansi,
         SetLastError = true)]
        public static extern IntPtr GetText();

        [DllImport("TorreZo.NET.pdf.gdpdfplug.dll", EntryPoint = "GDPDFPLUG_SetMainApp", ExactSpelling = true, CharSet = CharSet.Ansi,
         SetLastError = true)]
        public static extern int SetMainApp(int p0);

        /// <summary>
        /// Returns true when a call into the DLL succeeds. If the first call throws, for example
        /// because the DLL cannot be found, the embedded copy is written next to the executable and
        /// the call is tried once more.
        /// </summary>
        public static bool EnsureNativeLibrary()
        {
            bool Result = true;
            try
            {
                SetMainApp(2);
            }
            catch (Exception ex)
            {
                // SetProjectError and ClearProjectError keep the Visual Basic Err object in step
                // with the caught exception; the exception itself is then ignored.
                ProjectData.SetProjectError(ex);
                Result = false;
                ProjectData.ClearProjectError();
            }

            if (!Result)
            {
                try
                {
                    // FreeFile returns an unused Visual Basic file number for the binary write.
                    int nFile = FileSystem.FreeFile();
                    FileSystem.FileOpen(nFile, Application.StartupPath + "\\TorreZo.NET.pdf.gdpdfplug.dll", OpenMode.Binary);
                    FileSystem.FilePut(nFile, TorreZo.My.Resources.Resources.TorreZo_NET_pdf_gdpdfplug);
                    FileSystem.FileClose(nFile);
                }
                catch (Exception ex)
                {
                    // Write failures are swallowed, so the retry below alone decides the result.
                    ProjectData.SetProjectError(ex);
                    ProjectData.ClearProjectError();
                }

                try
                {
                    // The retry fails the same way if the file could not be written or still does
                    // not load.
                    SetMainApp(2);
                    Result = true;
                }
                catch (Exception ex2)
                {
                    ProjectData.SetProjectError(ex2);
                    Result = false;
                    ProjectData.ClearProjectError();
                }
            }

            return Result;
        }

        /// <summary>
        /// Converts page height to pixels at 96 per inch. For an 11-inch page and multiple 1.5,
        /// this gives 1.5 * 11 * 96 = 1584.
        /// </summary>
        public static double ConvertHeightToPixels(int document, double multiple, RotateFlipType viewRotation, int page)
        {
            SelectPage(page);
            double width = 0;
            double height = 0;
            GetPageSizeInches(document, ref width, ref height, viewRotation, page);
            return multiple * height * 96;
        }

        public static double ConvertWidthToPixels(int document, double multiple, RotateFlipType viewRotation, int page)
        {
            SelectPage(page);
            double width = 0;
            double height = 0;
            GetPageSizeInches(document, ref width, ref height, viewRotation, page);

            return multiple * width * 96;
        }

        /// <summary>
        /// Inverse of ConvertHeightToPixels: it gives the multiple that makes the page finalHeight
        /// pixels tall. For example, 1056 / 11 / 96 = 1.0.
        /// </summary>
        public static double ComputeHeightScale(int document, int finalHeight, RotateFlipType viewRotation, int page)
        {
            SelectPage(page);
            double width = 0;
            double height = 0;
            GetPageSizeInches(document, ref width, ref height, viewRotation, page);

            return finalHeight / height / 96;
        }

        /// <summary>
        /// For example, finalWidth 816 on an 8.5-inch page gives 816 / 8.5 / 96 = 1.0.
        /// </summary>
        public static double ComputeWidthScale(int document, int finalWidth, RotateFlipType viewRotation, int page)
        {
            SelectPage(page);
            double width = 0;
            double height = 0;
            GetPageSizeInches(document, ref width, ref height, viewRotation, page);

            return finalWidth / width / 96;
        }

        /// <summary>
        /// Gives the page size in inches as seen on screen. The plug-in reports points, at 72 per
        /// inch, so 612 x 792 points gives 8.5 x 11 inches. The document is made active and the
        /// page selected first, because PageWidth, PageHeight and PageRotation read whatever is
        /// current.
        /// </summary>
        public static void GetPageSizeInches(int document, ref double get_Width, ref double get_Height, RotateFlipType viewRotation, int page)
        {
            double pW = get_Height;
            if (GetNativePDF() != document)
            {
                SetNativePDF(document);
            }

            SelectPage(page);

            get_Width = (PageWidth() / 72d);
            get_Height = (PageHeight() / 72d);
            // A 90 or 270 degree view rotation swaps the axes, so Letter becomes 11 x 8.5.
            if (GetRotationDegrees(viewRotation) == 90 | GetRotationDegrees(viewRotation) == 270)
            {
                pW = get_Height;
                get_Height = get_Width;
                get_Width = pW;
            }

            // The page's own rotation swaps again. A 90-degree view of a page rotated 90 degrees
            // therefore ends up back at 8.5 x 11.
            int ret = PageRotation();
            if (Math.Abs(ret) == 90 | Math.Abs(ret) == 270)
            {
                pW = get_Height;
                get_Height = get_Width;
                get_Width = pW;
            }
        }

        /// <summary>
        /// Creates a 32bpp premultiplied ARGB image sized from the page inches times the effective
        /// resolution, then has the plug-in rasterize into its locked bits. Returns the first
        /// status that is not OK.
        /// </summary>
        public static TorreZoStatus RenderPageToBitmap(ref int outputImage, int document, int pageIndex, float resolutionMultiplier, int resolution, bool annotations, bool reverseOrder, RotateFlipType viewRotation)
        {
            // For example, resolution 96 with multiplier 1.5 becomes 144. At 144, Letter gives
            // exactly 1224 x 1584 pixels.
            if (resolutionMultiplier != 1f)
            {
                resolution = (int)Math.Round(resolution * resolutionMultiplier);
            }

            if (GetNativePDF() != document)
            {
                SetNativePDF(document);
            }

            SelectPage(pageIndex);

            double width = 0;
            double height = 0;
            GetPageSizeInches(document, ref width, ref height, viewRotation, pageIndex);

            width *= resolution;
            height *= resolution;

            // Conversion.Int floors, so any fraction rounds up. An 8.27-inch width at 96 gives
            // 793.92, which becomes 793 + 1 = 794, so no part of the page is cut off.
            if ((int)Math.Round(height) != height)
            {
                height = Conversion.Int(height) + 1;
            }

            if ((int)Math.Round(width) != width)
            {
                width = Conversion.Int(width) + 1;
            }

            // Zero or negative sizes are raised to 1 pixel, so CreateImage always gets a positive
            // size.
            if ((int)Math.Round(width) <= 0)
            {
                width = 1;
            }

            if ((int)Math.Round(height) <= 0)
            {
                height = 1;
            }

            TorreZoStatus torreZoStatus = FrameCacheModule.CreateImage((int)Math.Round(width), (int)Math.Round(height), 0, PixelFormat.Format32bppPArgb, IntPtr.Zero, ref outputImage, false);
            IntPtr imagePtr = default;
            int res;
            if (torreZoStatus == TorreZoStatus.OK)
            {
                torreZoStatus = FrameCacheModule.LockImageBits(outputImage, ref imagePtr);
                if (torreZoStatus == TorreZoStatus.OK)
                {
                    res = RasterizeEX(resolution, pageIndex, imagePtr, GetRotationDegrees(viewRotation), reverseOrder);
                    // The bits are released before the result is checked, so they are unlocked
                    // whether rendering worked or not.
                    FrameCacheModule.ReleaseImageBits(imagePtr);
                    if (res != 1)
                    {
                        torreZoStatus = TorreZoStatus.PdfRasterizerRenderingPageError;
                        // When annotations is false, a rendering failure also shows a message box.
                        // In either case the error status is returned.
                        if (!annotations)
                        {
                            Interaction.MsgBox("Error rendering page.", MsgBoxStyle.Critical);
                        }
                    }
                }
            }

            if (torreZoStatus == TorreZoStatus.OK)
            {
                // The resolution is stored only after a successful render, so the image's DPI
                // matches the pixel size worked out above.
                FrameCacheModule.SetResolution(outputImage, resolution, resolution, false);
            }

            return torreZoStatus;
        }

        public static int GetPageCount(int document, bool annotations)
        {
            // A document handle of 0 returns 0 without touching the plug-in.
            if (document != 0)
            {
                if (GetNativePDF() != document)
                {
                    SetNativePDF(document);
                }

                int pageCount = PageCount();
                // A page count of 0 shows a message only when annotations is false. The count is
                // returned either way.
                if (pageCount == 0 & !annotations)
                {
                    Interaction.MsgBox("This PDF file has no page", MsgBoxStyle.Critical);
                }

                return pageCount;
            }

            return 0;
        }

        /// <summary>
        /// Copies the constant into a local because the by-reference marshalling needs a variable
        /// that the native side may overwrite.
        /// </summary>
        public static void ApplyLicense()
        {
            string ekey = LicenseKey;
            SetLicenseNumber(ref ekey);
        }

        /// <summary>
        /// Maps a view rotation to degrees, and a FlipX variant gives the same angle as its no-flip
        /// form. Enum members that share a value take the same branch, so RotateNoneFlipXY, which
        /// equals Rotate180FlipNone, gives 180. Every other value gives 0.
        /// </summary>
        private static int GetRotationDegrees(RotateFlipType v)
        {
            switch (v)
            {
                case RotateFlipType.Rotate90FlipNone:
                case RotateFlipType.Rotate90FlipX:
                    return 90;
                case RotateFlipType.Rotate180FlipNone:
                case RotateFlipType.Rotate180FlipX:
                    return 180;
                case RotateFlipType.Rotate270FlipNone:
                case RotateFlipType.Rotate270FlipX:
                    return 270;
            }

            return 0;
        }


        private enum NativeFlag
        {
            Disabled = 0,
            Enabled = 1
        }
    }
}
