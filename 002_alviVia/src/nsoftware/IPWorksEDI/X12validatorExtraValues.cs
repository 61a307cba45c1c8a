/*
 * Issues licenses for X12validator. At runtime, a key saved in the context becomes both the
 * license and the instance's RuntimeLicense. Otherwise a key from Jai.o is stored back into the
 * context, and a license built from null is returned.
 */
using System;
using alviVia;

namespace nsoftware.IPWorksEDI {

	internal sealed class X12validatorExtraValues : System.ComponentModel.LicenseProvider {

		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
			JaN lic = null;
			if (context == null) return null;
			if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				string key = null;
				try {
					key = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException ex1) {
				}
				if (key != null) {
					// The key gets a trailing NUL and is encoded with the system default encoding
					// before JaN receives it.
					lic = new JaN(System.Text.Encoding.Default.GetBytes(key + "\0"));
					X12validator c = (X12validator)instance;
					c.RuntimeLicense = key;
				}
				if (lic != null)
					return lic;
			}
			if (lic == null) {
				string key = null;
				int oem = 0;
				try {
					key = Jai.o(35, type, ref oem);
				} catch (Exception ex2) {
				}
				if (key != null)
					context.SetSavedLicenseKey(type, key);
			}
			return new JaN(null);
		}
    
	}

}
