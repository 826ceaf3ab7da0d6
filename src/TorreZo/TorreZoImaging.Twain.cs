using System;
using App.Rendering;

namespace TorreZo
{
    // TWAIN members of _TorreZoImaging: each calls the TwainNative import it names, or the
    // capability helpers of TorreZoImaging.TwainAcquire.cs with the capability's code.
    public partial class TorreZoImaging
    {
        public bool TwainGetImageLayout(ref double Left, ref double Top, ref double Right, ref double Bottom)
        {
            // Every member checks EnsureNativeLibrary first and short-circuits. A native return of
            // 1 is success, and any other value gives false. When the library cannot be loaded,
            // the ref values are left as passed.
            return TwainNative.EnsureNativeLibrary() && TwainNative.GetImageLayout(ref Left, ref Top, ref Right, ref Bottom) == 1;
        }

        public TwainResultCode TwainGetLastResultCode()
        {
            // Gives (TwainResultCode)(-1) without calling the import when the library cannot be
            // loaded.
            return TwainNative.EnsureNativeLibrary() ? (TwainResultCode)TwainNative.GetLastResultCode() : (TwainResultCode)(-1);
        }

        public TwainPaperSize TwainGetPaperSize()
        {
            // This is also -1 when the library cannot be loaded.
            return TwainNative.EnsureNativeLibrary() ? (TwainPaperSize)TwainNative.GetPaperSize() : (TwainPaperSize)(-1);
        }

        public double TwainGetPhysicalHeight()
        {
            // Gives 0 when the library cannot be loaded, which cannot be told apart from a
            // reported size of 0.
            return TwainNative.EnsureNativeLibrary() ? TwainNative.GetPhysicalHeight() : 0;
        }

        public double TwainGetPhysicalWidth()
        {
            return TwainNative.EnsureNativeLibrary() ? TwainNative.GetPhysicalWidth() : 0;
        }

        public TwainStatus TwainGetState()
        {
            // Gives state 0 when the library cannot be loaded.
            return TwainNative.EnsureNativeLibrary() ? (TwainStatus)TwainNative.GetState() : (TwainStatus)0;
        }

        public bool TwainIsAvailable()
        {
            return TwainNative.EnsureNativeLibrary() && TwainNative.IsAvailable() == 1;
        }

        public bool TwainOpenDefaultSource(IntPtr HANDLE)
        {
            return TwainNative.EnsureNativeLibrary() && TwainNative.OpenDefaultSource(HANDLE) == 1;
        }

        public bool TwainOpenSource(IntPtr HANDLE, string SourceName)
        {
            // SourceName is passed by ref because the import takes it that way. Only the local
            // parameter can change, never the caller's string.
            return TwainNative.EnsureNativeLibrary() && TwainNative.OpenSource(HANDLE, ref SourceName) == 1;
        }

        public bool TwainResetImageLayout()
        {
            return TwainNative.EnsureNativeLibrary() && TwainNative.ResetImageLayout() == 1;
        }

        public bool TwainSetAutoFeed(bool AutoFeed)
        {
            // Booleans go to the imports as 1 or 0.
            return TwainNative.EnsureNativeLibrary() && TwainNative.SetAutoFeed(AutoFeed ? 1 : 0) == 1;
        }

        public bool TwainSetAutoScan(bool AutoScan)
        {
            return TwainNative.EnsureNativeLibrary() && TwainNative.SetAutoScan(AutoScan ? 1 : 0) == 1;
        }

        public bool TwainSetBitDepth(int BitDepth)
        {
            return TwainNative.EnsureNativeLibrary() && TwainNative.SetBitDepth(BitDepth) == 1;
        }

        public bool TwainSetBrightness(int Brightness)
        {
            return TwainNative.EnsureNativeLibrary() && TwainNative.SetBrightness(Brightness) == 1;
        }

        public bool TwainSetContrast(int Contrast)
        {
            return TwainNative.EnsureNativeLibrary() && TwainNative.SetContrast(Contrast) == 1;
        }

        public void TwainSetDebugMode(bool DebugMode)
        {
            // The import's result is not returned. Nothing happens when the library cannot be
            // loaded.
            if (TwainNative.EnsureNativeLibrary())
            {
                TwainNative.SetDebugMode(DebugMode ? 1 : 0);
            }
        }

        public void TwainSetHideUI(bool Hide)
        {
            if (TwainNative.EnsureNativeLibrary())
            {
                TwainNative.SetHideUI(Hide ? 1 : 0);
            }
        }

        public bool TwainSetImageLayout(double Left, double Top, double Right, double Bottom)
        {
            return TwainNative.EnsureNativeLibrary() && TwainNative.SetImageLayout(Left, Top, Right, Bottom) == 1;
        }

        public bool TwainSetIndicators(bool ShowIndicator)
        {
            return TwainNative.EnsureNativeLibrary() && TwainNative.SetIndicators(ShowIndicator ? 1 : 0) == 1;
        }

        public void TwainSetMultiTransfer(bool MultiTransfer)
        {
            if (TwainNative.EnsureNativeLibrary())
            {
                TwainNative.SetMultiTransfer(MultiTransfer ? 1 : 0);
            }
        }

        public bool TwainSetPaperSize(TwainPaperSize Size)
        {
            return TwainNative.EnsureNativeLibrary() && TwainNative.SetPaperSize((int)Size) == 1;
        }

        public int TwainBarCodeGetCount()
        {
            // This is also 0 when the library cannot be loaded.
            return TwainNative.EnsureNativeLibrary() ? TwainNative.BarCodeCount() : 0;
        }

        public bool TwainSelectSource(IntPtr HANDLE)
        {
            return TwainNative.EnsureNativeLibrary() && TwainNative.SelectImageSource(HANDLE) == 1;
        }

        public bool TwainSetAutoBrightness(bool AutoBrightness)
        {
            return TwainNative.EnsureNativeLibrary() && TwainNative.SetAutoBright(AutoBrightness ? 1 : 0) == 1;
        }

        public bool TwainSetAutomaticBorderDetection(bool AutoBorderDetect)
        {
            return TwainNative.EnsureNativeLibrary() && TwainNative.AutomaticBorderDetection(AutoBorderDetect ? 1 : 0) == 1;
        }

        public bool TwainSetAutomaticDeskew(bool AutoDeskew)
        {
            return TwainNative.EnsureNativeLibrary() && TwainNative.AutomaticDeskew(AutoDeskew ? 1 : 0) == 1;
        }

        public bool TwainSetAutomaticRotation(bool AutoRotate)
        {
            return TwainNative.EnsureNativeLibrary() && TwainNative.AutomaticRotate(AutoRotate ? 1 : 0) == 1;
        }

        public bool TwainSetPixelType(TwainPixelType PixelType)
        {
            return TwainNative.EnsureNativeLibrary() && TwainNative.SetCurrentPixelType((int)PixelType) == 1;
        }

        public bool TwainSetResolution(int Resolution)
        {
            return TwainNative.EnsureNativeLibrary() && TwainNative.SetCurrentResolution(Resolution) == 1;
        }

        public void TwainSetDSMPath(string DSMPath)
        {
            if (TwainNative.EnsureNativeLibrary())
            {
                TwainNative.SetDsmPath(ref DSMPath);
            }
        }

        public void TwainSetErrorMessage(bool ShowErrors)
        {
            if (TwainNative.EnsureNativeLibrary())
            {
                TwainNative.SetShowError(ShowErrors ? 1 : 0);
            }
        }

        public bool TwainSetXferCount(int Xfers)
        {
            return TwainNative.EnsureNativeLibrary() && TwainNative.NegotiateXferCount(Xfers) == 1;
        }

        public bool TwainShowSetupDialogSource(IntPtr HANDLE)
        {
            return TwainNative.EnsureNativeLibrary() && TwainNative.SourceSetup(HANDLE) == 1;
        }

        public bool TwainUnloadSourceManager(IntPtr HANDLE)
        {
            return TwainNative.EnsureNativeLibrary() && TwainNative.UnloadSourceManager2(HANDLE) == 1;
        }

        /// <summary>
        /// Counts sources by walking the name list to its end. Returns 0 when the library cannot be
        /// loaded.
        /// </summary>
        public int TwainGetSourceCount(IntPtr HANDLE)
        {
            int count = 0;
            if (TwainNative.EnsureNativeLibrary())
            {
                // Opens the source manager only when the state is below TWAIN_SM_OPEN, so a
                // manager that is already open is not opened again. It is left open on return.
                if (TwainGetState() < TwainStatus.TWAIN_SM_OPEN)
                {
                    TwainNative.OpenSourceManager(HANDLE);
                }
                // The list ends with an empty name.
                for (string name = ArrayUtils.PtrToString(TwainNative.GetFirstSourceName()); !string.IsNullOrEmpty(name); name = ArrayUtils.PtrToString(TwainNative.GetNextSourceName()))
                {
                    count++;
                }
            }
            return count;
        }

        public string TwainGetSourceName(IntPtr HANDLE, int SourceNo)
        {
            // SourceNo counts from 1, in the order the source manager lists the sources.
            string result = "";
            // A SourceNo of 0 or less, or a library that cannot be loaded, gives an empty string
            // without touching the source manager.
            if (TwainNative.EnsureNativeLibrary() && SourceNo > 0)
            {
                if (TwainGetState() < TwainStatus.TWAIN_SM_OPEN)
                {
                    TwainNative.OpenSourceManager(HANDLE);
                }
                result = ArrayUtils.PtrToString(TwainNative.GetFirstSourceName());
                // Stops at an empty name, so a SourceNo past the last source returns an empty
                // string. SourceNo 3 reads the first name and then two next names.
                for (int i = 1; i < SourceNo && !string.IsNullOrEmpty(result); i++)
                {
                    result = ArrayUtils.PtrToString(TwainNative.GetNextSourceName());
                }
            }
            return result;
        }

        public bool TwainIsAutoBrightnessAvailable()
        {
            return TwainIsCapAvailable(TwainCapabilities.ICAP_AUTOBRIGHT);
        }

        public bool TwainIsAutoBrightnessEnabled()
        {
            return TwainIsCapEnabled(TwainCapabilities.ICAP_AUTOBRIGHT);
        }

        public bool TwainIsAutoFeedAvailable()
        {
            return TwainIsCapAvailable(TwainCapabilities.CAP_AUTOFEED);
        }

        public bool TwainIsAutoFeedEnabled()
        {
            return TwainIsCapEnabled(TwainCapabilities.CAP_AUTOFEED);
        }

        public bool TwainIsAutoScanAvailable()
        {
            return TwainIsCapAvailable(TwainCapabilities.CAP_AUTOSCAN);
        }

        public bool TwainIsAutoScanEnabled()
        {
            return TwainIsCapEnabled(TwainCapabilities.CAP_AUTOSCAN);
        }

        public bool TwainIsAutoSizeAvailable()
        {
            return TwainIsCapAvailable(TwainCapabilities.ICAP_AUTOSIZE);
        }

        public bool TwainIsAutoSizeEnabled()
        {
            return TwainIsCapEnabled(TwainCapabilities.ICAP_AUTOSIZE);
        }

        public bool TwainIsAutomaticBorderDetectionAvailable()
        {
            return TwainIsCapAvailable(TwainCapabilities.ICAP_AUTOMATICBORDERDETECTION);
        }

        public bool TwainIsAutomaticBorderDetectionEnabled()
        {
            return TwainIsCapEnabled(TwainCapabilities.ICAP_AUTOMATICBORDERDETECTION);
        }

        public bool TwainIsAutomaticDeskewAvailable()
        {
            return TwainIsCapAvailable(TwainCapabilities.ICAP_AUTOMATICDESKEW);
        }

        public bool TwainIsAutomaticDeskewEnabled()
        {
            return TwainIsCapEnabled(TwainCapabilities.ICAP_AUTOMATICDESKEW);
        }

        public bool TwainIsAutomaticDiscardBlankPagesAvailable()
        {
            return TwainIsCapAvailable(TwainCapabilities.ICAP_AUTODISCARDBLANKPAGES);
        }

        public bool TwainIsAutomaticDiscardBlankPagesEnabled()
        {
            // TWBP_DISABLE (-2) is off; TWBP_AUTO (-1) and a byte count are on.
            double value = 0;
            return TwainGetCapCurrentNumeric(TwainCapabilities.ICAP_AUTODISCARDBLANKPAGES, ref value) && value != -2.0;
        }

        public bool TwainIsAutomaticRotationAvailable()
        {
            return TwainIsCapAvailable(TwainCapabilities.ICAP_AUTOMATICROTATE);
        }

        public bool TwainIsAutomaticRotationEnabled()
        {
            return TwainIsCapEnabled(TwainCapabilities.ICAP_AUTOMATICROTATE);
        }

        public bool TwainIsBarcodeDetectionAvailable()
        {
            return TwainIsCapAvailable(TwainCapabilities.ICAP_BARCODEDETECTIONENABLED);
        }

        public bool TwainIsBarcodeDetectionEnabled()
        {
            return TwainIsCapEnabled(TwainCapabilities.ICAP_BARCODEDETECTIONENABLED);
        }

        public bool TwainIsDuplexEnabled()
        {
            return TwainIsCapEnabled(TwainCapabilities.CAP_DUPLEXENABLED);
        }

        /// <summary>
        /// The item type is read from the source first, so the value is written in the type the
        /// source uses for this capability.
        /// </summary>
        public bool TwainSetAutoSize(bool AutoSize)
        {
            // TWAS_AUTO (1) or TWAS_NONE (0).
            return TwainSetCapCurrentNumeric(TwainCapabilities.ICAP_AUTOSIZE, TwainGetCapItemType(TwainCapabilities.ICAP_AUTOSIZE), AutoSize ? 1 : 0);
        }

        public bool TwainSetBarcodeDetection(bool bBarcodeDetection)
        {
            return TwainSetCapCurrentNumeric(TwainCapabilities.ICAP_BARCODEDETECTIONENABLED, TwainGetCapItemType(TwainCapabilities.ICAP_BARCODEDETECTIONENABLED), bBarcodeDetection ? 1 : 0);
        }

        public bool TwainSetAutomaticDiscardBlankPages(bool AutoDiscard)
        {
            // TWBP_AUTO (-1) or TWBP_DISABLE (-2).
            return TwainSetCapCurrentNumeric(TwainCapabilities.ICAP_AUTODISCARDBLANKPAGES, TwainGetCapItemType(TwainCapabilities.ICAP_AUTODISCARDBLANKPAGES), AutoDiscard ? -1 : -2);
        }

        public int TwainGetAvailableBarCodeTypeCount()
        {
            return TwainGetAvailableCapValuesCount(TwainCapabilities.ICAP_SUPPORTEDBARCODETYPES);
        }

        public TwainBarCodeType TwainGetAvailableBarCodeTypeNo(int Number)
        {
            // Values come back as doubles and are rounded before the cast, so 2.9999 gives 3.
            // Number counts from 1, as in TwainIsCapValueAvailable.
            return (TwainBarCodeType)(int)Math.Round(TwainGetAvailableCapValueNoNumeric(TwainCapabilities.ICAP_SUPPORTEDBARCODETYPES, Number));
        }

        public int TwainGetAvailablePaperSizeCount()
        {
            return TwainGetAvailableCapValuesCount(TwainCapabilities.ICAP_SUPPORTEDSIZES);
        }

        public TwainPaperSize TwainGetAvailablePaperSizeNo(int Number)
        {
            // Rounded the same way as the bar code types. Number counts from 1.
            return (TwainPaperSize)(int)Math.Round(TwainGetAvailableCapValueNoNumeric(TwainCapabilities.ICAP_SUPPORTEDSIZES, Number));
        }

        public bool TwainIFileTransferModeAvailable()
        {
            // TWSX_FILE (1) among the transfer mechanisms the source offers.
            return TwainIsCapValueAvailable(TwainCapabilities.ICAP_XFERMECH, 1);
        }

        public bool TwainIsPixelTypeAvailable(TwainPixelType PixelType)
        {
            return TwainIsCapValueAvailable(TwainCapabilities.ICAP_PIXELTYPE, (int)PixelType);
        }

        private bool TwainIsCapAvailable(TwainCapabilities cap)
        {
            // A capability counts as available when the source offers at least one value for it.
            return TwainGetAvailableCapValuesCount(cap) > 0;
        }

        private bool TwainIsCapEnabled(TwainCapabilities cap)
        {
            double value = 0;
            // Any non-zero current value counts as enabled. A failed read counts as disabled.
            return TwainGetCapCurrentNumeric(cap, ref value) && value != 0.0;
        }

        /// <summary>
        /// Scans the offered values 1..count and compares each one, rounded to the nearest integer,
        /// with the given value. A count of 0 gives false.
        /// </summary>
        private bool TwainIsCapValueAvailable(TwainCapabilities cap, int value)
        {
            int count = TwainGetAvailableCapValuesCount(cap);
            for (int i = 1; i <= count; i++)
            {
                if ((int)Math.Round(TwainGetAvailableCapValueNoNumeric(cap, i)) == value)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
