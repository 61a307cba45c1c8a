// Copied from src/nsoftware/IPWorksEDI/X12writer.cs: the async public namespace uses X12writerExtraValues but lacked it.
using System;
using System.ComponentModel;
using System.Security;
using System.Runtime.Serialization;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {

	/// <summary>
	/// Licence provider for X12writer. At runtime, a saved key yields a licence from that key and
	/// also sets the writer's RuntimeLicense. Any other call asks alviVia.M.G with 61 for a key,
	/// stores a key it finds in the context, and returns a licence made from null.
	/// </summary>
	internal sealed class X12writerExtraValues : System.ComponentModel.LicenseProvider {

		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
			alviVia.w lic = null;
			if (context == null) return null;
			if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				string key = null;
				try {
					// A SecurityException while reading the saved key is ignored and counts as no
					// key, so the lookup below runs instead.
					key = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException ex1) {
				}
				if (key != null) {
					lic = new alviVia.w(System.Text.Encoding.Default.GetBytes(key + "\0"));
					// An instance of any other type makes this cast throw InvalidCastException.
					X12writer c = (X12writer)instance;
					c.RuntimeLicense = key;
				}
				if (lic != null)
					return lic;
			}
			if (lic == null) {
				string key = null;
				int oem = 0;
				try {
					key = alviVia.M.G(61, type, ref oem);
				} catch (Exception ex2) {
				}
				if (key != null)
					context.SetSavedLicenseKey(type, key);
			}
			return new alviVia.w(null);
		}
    
	}
}
