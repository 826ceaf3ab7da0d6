/*
 * Declares a settings class whose licensing goes through VintasoftLicenseProvider via the
 * LicenseProvider attribute.
 */
using System.ComponentModel;
using Vintasoft.Annotation;

namespace Vintasoft.Imaging
{
	[LicenseProvider(typeof(VintasoftLicenseProvider))]
	public class ImagingGlobalSettings
	{
		public ImagingGlobalSettings()
		{
		}

		public void Register(string user, string email, string regCode)
		{
			
		}
	}
}
