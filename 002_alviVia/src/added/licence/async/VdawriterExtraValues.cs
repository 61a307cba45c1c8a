using System;
using System.ComponentModel;

namespace nsoftware.@async.IPWorksEDI {
	/// <summary>
	/// Supplies the license for Vdawriter, as the declared providers of this tree do (As4serverExtraValues): at runtime a
	/// saved key is wrapped and copied onto the instance, otherwise a key is looked up and saved in the
	/// context. Either way a license object is returned; the component's RTKCheck decides.
	/// </summary>
	internal sealed class VdawriterExtraValues : LicenseProvider {

		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			alviVia.w lic = null;
			if (context == null) return null;
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string key = null;
				try {
					key = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException) {
				}
				if (key != null) {
					// The key is passed as bytes with a trailing NUL, in the system default encoding.
					lic = new alviVia.w(System.Text.Encoding.Default.GetBytes(key + "\0"));
					// The instance's RuntimeLicense gets the key. The declared providers cast the instance to
					// the component; this file reaches it through the licensed type (typeof(Vdawriter)), so that it
					// compiles before the component does.
					type.GetProperty("RuntimeLicense").SetValue(instance, key, null);
				}
				if (lic != null)
					return lic;
			}
			if (lic == null) {
				string key = null;
				int n = 0;
				try {
					key = alviVia.M.G(70, type, ref n);
				} catch (Exception) {
				}
				if (key != null)
					context.SetSavedLicenseKey(type, key);
			}
			return new alviVia.w(null);
		}
	}
}
