namespace App.Rendering
{
    /// <summary>
    /// The TorreZo library's licence checks. No key format is known here, so no key is accepted
    /// and none is made: nothing is ever registered, every check answers "not licensed" and the
    /// library stays in demo mode. The gated members refuse with their own status.
    /// </summary>
    internal static class LicenseChecker
    {
        private static bool registered;

        /// <summary>Starts the licence state of a new TorreZoImaging: nothing registered.</summary>
        internal static void Initialize()
        {
            registered = false;
        }

        internal static bool IsLicensed()
        {
            return registered;
        }

        internal static bool IsLicenseRegistered()
        {
            return registered;
        }

        internal static bool IsPdfPluginLicensed()
        {
            return registered;
        }

        /// <summary>The check of the free (unlicensed) edition's calls.</summary>
        internal static bool CheckFreeDll()
        {
            return registered;
        }

        internal static bool IsDemoMode()
        {
            return !registered;
        }

        /// <summary>Refuses every key: no key format is known here.</summary>
        internal static bool RegisterKey(string key)
        {
            return false;
        }

        /// <summary>Refuses every upgrade: no key format is known here.</summary>
        internal static bool RegisterUpgradeKey(string oldKey, string upgradeKey)
        {
            return false;
        }
    }
}
