using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Globalization;
using Localization;

namespace Vintasoft.Annotation
{
    /// <summary>
    /// Provides a instance of the <see cref="License"/>.
    /// This class cannot be inherited.
    /// </summary>
    public sealed partial class VintasoftLicenseProvider : LicenseProvider
	{
        #region LicenseRecord structure


        /// <summary>
        /// Internal license record.
        /// </summary>
        [Serializable]
        internal struct LicenseRecord
        {
            internal String FirstValue;

            internal String SecondValue;

            internal String ThirdValue;

            internal String FourthValue;
        }

        #endregion



        #region ProviderLicense internal class

        /// <summary>
        /// License granted by the provider.
        /// </summary>
        internal sealed partial class ProviderLicense : License
        {

            #region Fields

            /// <summary>
            /// LicenseKey.
            /// </summary>
            private string licKey;
            /// <summary>
            /// Path of the licensed assembly.
            /// </summary>
            internal string licenseInternal;

            #endregion

            #region Constructors

            /// <summary>
            /// Initialize a new instance of the <see cref="ProviderLicense">ProviderLicense</see> class for the
            /// given <see cref="T:System.Type"/> and license key.
            /// </summary>
            /// <param name="type">The <see cref="T:System.Type"/> to request a license for.</param>
            /// <param name="licKey">The license key to use.</param>
            /// <param name="licenseInternal">Path of the licensed assembly.</param>
            internal ProviderLicense(Type type, string licKey, string licenseInternal)
            {
                // The type argument is not stored.
                this.licKey = licKey;
                this.licenseInternal = licenseInternal;
            }
            #endregion

            #region Properties

            /// <summary>
            /// Gets the license key granted to this component.
            /// </summary>
            public override string LicenseKey
            {
                get
                {
                    return licKey;
                }
            }

            #endregion

            #region Methods

            /// <summary>
            /// Disposes this class.
            /// </summary>
            public override void Dispose()
            {
                // A null key is what GetLicense treats as a license without a key.
                licKey = null;                
            }

            #endregion
        }
        #endregion


        #region Fields

        /// <summary>
        /// Cached license.
        /// </summary>
        private ProviderLicense license;

        
        /// <summary>
        /// Trial mode.
        /// </summary>
        private bool isTrial = true;

        #endregion


        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="VintasoftLicenseProvider"/> class.
        /// </summary>
        public VintasoftLicenseProvider()
            : base()
        {
        }

        #endregion


        #region Destructor

        /// <summary>
        /// Finalizes an instance of the <see cref="VintasoftLicenseProvider" /> class.
        /// </summary>
        ~VintasoftLicenseProvider()
        {
            license = null;
        }

        #endregion 


        #region Methods

        /// <summary>
        /// Gets a license for the instance of the component.
        /// </summary>
        /// <param name="context">A <see cref="T:System.ComponentModel.LicenseContext"/> that specifies where you can use the licensed component.</param>
        /// <param name="type">A <see cref="T:System.Type"/> representing the component requesting the license.</param>
        /// <param name="instance">An <see cref="T:System.Object"/> that requested the license.</param>
        /// <param name="allowExceptions">A value indicating whether a <see cref="T:System.ComponentModel.LicenseException"/> should be thrown when the component cannot be granted a license.</param>
        public override License GetLicense(LicenseContext context, Type type,
            object instance, bool allowExceptions)
        {
            if (context != null)
            {
                if (license != null)
                {
                    // A cached license without a key gets another try with the saved key. The
                    // cached path is kept.
                    if (license.LicenseKey == null)
                    {
                        string key = context.GetSavedLicenseKey(typeof(AnnotationViewer), null);
                        if (key != null)
                        {
                            // Retrieve locked components in design time
                            license = new ProviderLicense(type, key, license.licenseInternal);
                        }
                    }
                    if (license.LicenseKey != null)
                    {
                        // The trial check runs only at runtime and only while isTrial is still
                        // set.
                        if (context.UsageMode == LicenseUsageMode.Runtime && isTrial)
                        {
                            // Only the first 7 characters of the path are compared. A path shorter
                            // than 7 characters throws here.
                            string licensePath = license.licenseInternal.Substring(0, 7).ToLower(CultureInfo.InvariantCulture);
                            if (licensePath != StringTable.ReadText1())
                            {
                                if (licensePath != StringTable.ReadText2())
                                {
                                    TrialDlg trialDlg = new TrialDlg();
                                    trialDlg.ShowDialog();
                                }
                            }
                            // The flag is cleared after the first check, so this provider shows
                            // the dialog at most once.
                            isTrial = false;
                        }
                        // A cached license that has a key is returned as is, without reaching the
                        // SetSavedLicenseKey and type check further down.
                        return license;
                    }
                }
                string key2 = null;
                string path = null;
                bool iflocalLicense = true;
                // A saved key is looked up only at runtime. At design time key2 stays null and the
                // path lookup below runs.
                if (context.UsageMode == LicenseUsageMode.Runtime)
                    key2 = context.GetSavedLicenseKey(typeof(AnnotationViewer), null);

                if (key2 == null || key2.Length <= 0)
                {
                    if (context != null)
                    {
                        ITypeResolutionService tr = (ITypeResolutionService)
                            context.GetService(typeof(ITypeResolutionService));
                        if (tr != null)
                        {
                            // In a designer, the type resolution service gives the path of the
                            // component assembly.
                            path = tr.GetPathOfAssembly(type.Assembly.GetName());
                        }
                    }
                    if (path == null)
                    {
                        path = Assembly.GetExecutingAssembly().CodeBase;
                        if (path == null)
                        {
                            path = type.Module.FullyQualifiedName;
                        }
                    }
                    if (path == StringTable.ReadText3())
                        path = null;
                    else
                    {
                        // The first 7 characters decide how the path is handled. As above, a path
                        // shorter than 7 characters throws.
                        string str = path.Substring(0, 7).ToLower(CultureInfo.InvariantCulture);
                        if (str == StringTable.ReadText1() || str == StringTable.ReadText2())
                        {
                            iflocalLicense = true;
                            string lic = Path.ChangeExtension(path, StringTable.ReadText4());
                            Uri uri = new Uri(lic);
                            WebRequest.Create(uri);
                        }
                        else if (str == StringTable.ReadText5())
                        {
                            // The first 8 characters are removed from the path.
                            path = path.Substring(8);
                        }
                    }
                }
                // The check is skipped for AnnotationGlobalSettings.
                if (isTrial && context.UsageMode == LicenseUsageMode.Runtime && type != typeof(AnnotationGlobalSettings))
                {
                    if (iflocalLicense == false)
                    {
                        TrialDlg trialDlg = new TrialDlg();
                        trialDlg.ShowDialog();
                    }
                    isTrial = false;
                }

                // The new license is cached even when key2 is null; a later call then retries the
                // saved key.
                license = new ProviderLicense(type, key2, path);
            }
            if (license.LicenseKey != null)
            {
                context.SetSavedLicenseKey(typeof(AnnotationViewer), license.LicenseKey);
            }
            // Only AnnotationGlobalSettings receives the license; every other type gets null.
            if (type == typeof(AnnotationGlobalSettings))
                return license;
            else
                return null;
        }

		#endregion
	}
}
