// Copied from src/nsoftware/IPWorksEDI/X12validatorExtraValues.cs: the async public namespace uses X12validatorExtraValues but lacked it.
using System;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {

	/// <summary>
	/// Licence provider for X12validator. At runtime, a saved key yields a licence from that key
	/// and also sets the control's RuntimeLicense. Any other call asks alviVia.M.G with 35 for a
	/// key, stores a key it finds in the context, and returns a licence made from null.
	/// </summary>
	internal sealed class X12validatorExtraValues : System.ComponentModel.LicenseProvider {

		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
			alviVia.w lic = null;
			// A null context gives a null licence, and no lookup runs.
			if (context == null) return null;
			if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				string key = null;
				try {
					key = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException ex1) {
				}
				if (key != null) {
					lic = new alviVia.w(System.Text.Encoding.Default.GetBytes(key + "\0"));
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
					key = alviVia.M.G(35, type, ref oem);
				} catch (Exception ex2) {
				}
				if (key != null)
					context.SetSavedLicenseKey(type, key);
			}
			return new alviVia.w(null);
		}
    
	}
}
