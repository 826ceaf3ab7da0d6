using System;
using System.IO;
using System.Runtime.InteropServices;
using App.Rendering;
using TorreZo;
using Xunit;

namespace Imaging.Tests
{
    // Scanning through TwainNative as TorreZoImaging.TwainAcquire.cs calls it (the scanner is the stubs/gdtwain stand-in).
    public class TwainNativeTests : IDisposable
    {
        /// <summary>
        /// Capability ids passed as the first argument of LoadCapValues, LoadCapValuesRange,
        /// SetCapOneValue and GetCapItemType.
        /// </summary>
        private const int PixelType = 257, Brightness = 4353, XResolution = 4376;

        /// <summary>
        /// Every test starts with the source open. The state is checked after each step, so a
        /// failing setup shows which open went wrong.
        /// </summary>
        public TwainNativeTests()
        {
            Assert.True(TwainNative.EnsureNativeLibrary());
            // Closing first clears any session left by an earlier test, so OpenSourceManager can
            // return 1.
            TwainNative.CloseSourceManager(IntPtr.Zero);
            Assert.Equal(1, TwainNative.OpenSourceManager(IntPtr.Zero));
            Assert.Equal((int)TwainStatus.TWAIN_SM_OPEN, TwainNative.GetState());
            Assert.Equal(1, TwainNative.OpenDefaultSource(IntPtr.Zero));
            Assert.Equal((int)TwainStatus.TWAIN_SOURCE_OPEN, TwainNative.GetState());
        }

        /// <summary>
        /// Closing the manager here puts the next test's setup back at the same starting point.
        /// </summary>
        public void Dispose() => TwainNative.CloseSourceManager(IntPtr.Zero);

        [Fact]
        public void ListsSetsAndReadsBackPixelTypeAndResolution()
        {
            // The source opened by OpenDefaultSource is expected to be the first one listed.
            Assert.Equal(Marshal.PtrToStringAnsi(TwainNative.GetFirstSourceName()), Marshal.PtrToStringAnsi(TwainNative.GetCurrentSourceName()));
            int count = TwainNative.LoadCapValues(PixelType, 1);
            Assert.Contains(1.0, Values(count));
            Assert.NotEqual(0, TwainNative.SetCapOneValue(PixelType, TwainNative.GetCapItemType(PixelType), 1));
            // With 2 as the second argument only the current value is loaded, so the count is 1
            // and GetLastCapValueCurrent holds it.
            Assert.Equal(1, TwainNative.LoadCapValues(PixelType, 2));
            Assert.Equal(1.0, TwainNative.GetLastCapValueCurrent());
            Assert.Equal(1, TwainNative.GetPixelType());

            Assert.Contains(150.0, Values(TwainNative.LoadCapValues(XResolution, 1)));
            Assert.Equal((int)TwainItemTypes.TWTY_FIX32, TwainNative.GetCapItemType(XResolution));
            // The value goes through ToFix32 because the line above asserts that this capability's
            // item type is TWTY_FIX32.
            Assert.NotEqual(0, TwainNative.SetCapOneValue(XResolution, 7, TwainNative.ToFix32(150)));
            Assert.Equal(150.0, TwainNative.GetCurrentResolution());
            // A value the source doesn't list is refused and the current one stays.
            Assert.Equal(0, TwainNative.SetCapOneValue(XResolution, 7, TwainNative.ToFix32(77)));
            Assert.Equal(150.0, TwainNative.GetCurrentResolution());
        }

        [Fact]
        public void ReadsARangeCapabilityButNotAnEnumerationAsARange()
        {
            Assert.True(TwainNative.LoadCapValuesRange(Brightness) > 0);
            double min = TwainNative.GetLastMinCapValueRange(), max = TwainNative.GetLastMaxCapValueRange();
            Assert.True(min < 0 && max > 0 && TwainNative.GetLastStepCapValueRange() > 0);
            // PixelType is held as an enumeration, so loading it as a range gives 0 rather than
            // bounds.
            Assert.Equal(0, TwainNative.LoadCapValuesRange(PixelType));
        }

        [Fact]
        public void CapabilitiesCanOnlyBeSetWhileTheSourceIsOpen()
        {
            Assert.Equal(1, TwainNative.CloseSource());
            // After CloseSource, setting and reading both report 0 instead of throwing.
            Assert.Equal(0, TwainNative.SetCapOneValue(PixelType, 4, 0));
            Assert.Equal(0, TwainNative.LoadCapValues(PixelType, 2));
        }

        [Fact]
        public void AcquiresAPageInMemoryAsAPackedDib()
        {
            TwainNative.SetCurrentPixelType(1);
            TwainNative.SetCurrentResolution(100);
            TwainNative.SetTransferMode(0);
            IntPtr dib = TwainNative.AcquireNative(IntPtr.Zero);
            Assert.NotEqual(IntPtr.Zero, dib);
            Assert.NotEqual(1, TwainNative.LastTransferMode());
            Assert.Equal(0, TwainNative.LastDibIsRaw());
            // BITMAPINFOHEADER: size, width, height, planes, bit count; a letter page at 100 dpi.
            Assert.Equal(new[] { 40, 850, 1100, 8 }, new[] { Marshal.ReadInt32(dib), Marshal.ReadInt32(dib, 4), Marshal.ReadInt32(dib, 8), (int)Marshal.ReadInt16(dib, 14) });
            // 850 = 8.5 in × 100 dpi and 1100 = 11 in × 100 dpi. The DIB comes from native code
            // and is released with FreeNative.
            TwainNative.FreeNative(dib);
            // After a memory transfer the session returns to source-open, ready for another
            // acquisition.
            Assert.Equal((int)TwainStatus.TWAIN_SOURCE_OPEN, TwainNative.GetState());
        }

        [Fact]
        public void AcquiresAPageToTheTransferFile()
        {
            string path = Path.GetTempFileName();
            // At 75 dpi a letter page is 8.5 × 75 = 637.5 pixels wide, read back as 638, and 11 ×
            // 75 = 825 pixels high.
            TwainNative.SetCurrentResolution(75);
            TwainNative.SetTransferMode(1);
            TwainNative.SetFilePathTransfer(ref path);
            // In file mode nothing is handed back in memory, so XferFail is what shows whether the
            // transfer worked.
            Assert.True(TwainNative.AcquireNative(IntPtr.Zero) == IntPtr.Zero);
            Assert.Equal(1, TwainNative.LastTransferMode());
            Assert.Equal(0, TwainNative.XferFail());
            // The page is found at the transfer path with "_" appended, so that file is deleted as
            // well as the temp file.
            string written = Marshal.PtrToStringAnsi(TwainNative.GetFilePathTransfer()) + "_";
            using (var page = new System.Drawing.Bitmap(written))
                Assert.Equal(new[] { 638, 825 }, new[] { page.Width, page.Height });
            File.Delete(written);
            File.Delete(path);
        }

        /// <summary>
        /// Reads the values held by the last LoadCapValues call, by index from 0 to count − 1.
        /// </summary>
        private static double[] Values(int count)
        {
            var values = new double[count];
            for (int i = 0; i < count; i++)
                values[i] = TwainNative.GetCapValueFromIdx(i);
            return values;
        }
    }
}
