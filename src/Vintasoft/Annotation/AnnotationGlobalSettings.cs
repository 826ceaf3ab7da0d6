using System.ComponentModel;

namespace Vintasoft.Annotation
{
    /// <summary>
    /// Determine license and global settings.
    /// </summary>
    [LicenseProvider(typeof(VintasoftLicenseProvider))]
    public class AnnotationGlobalSettings
    {
        #region Constructors

        #region AnnotationGlobalSettings

        /// <summary>
        /// Initializes a new instance of the <see cref="AnnotationGlobalSettings"/> class.
        /// </summary>
        public AnnotationGlobalSettings()
        {
        }
        #endregion

        #endregion



        #region Methods

        #region Register

        /// <summary>
        /// Registering license by key.
        /// </summary>
        /// <param name="user">Name of customer.</param>
        /// <param name="email">Email of customer.</param>
        /// <param name="regCode">Registration code.</param>
        public void Register(string user, string email, string regCode)
        {
        }
        #endregion

        #endregion
    }
}
