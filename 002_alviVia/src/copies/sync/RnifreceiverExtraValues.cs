// Copied from src/nsoftware/async/IPWorksEDI/Rnifreceiver.cs: the sync public namespace uses RnifreceiverExtraValues but lacked it.
// Joined to the sync licence classes, as the sync RnifsenderExtraValues is: the copy named the
// async file's invented ILicenseProvider and RuntimeLicense, which the sync tree does not have.
using System;
using System.ComponentModel;
namespace nsoftware.IPWorksEDI {
/// <summary>
///   License provider for Rnifreceiver. It reads a saved key at runtime and looks one up otherwise.
/// </summary>
sealed class RnifreceiverExtraValues : LicenseProvider {
public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
	alviVia.JaN lic = null;
	if (context == null) return null;
	if (context.UsageMode == LicenseUsageMode.Runtime) {
		string key = null;
		try {
			key = context.GetSavedLicenseKey(type, null);
		} catch (System.Security.SecurityException) {
		}
		if (key != null) {
			// The key is passed as bytes with a trailing NUL, in the system default encoding, and
			// the instance's RuntimeLicense gets it.
			lic = new alviVia.JaN(System.Text.Encoding.Default.GetBytes(key + "\0"));
			((Rnifreceiver)instance).RuntimeLicense = key;
		}
		if (lic != null) return lic;
	}
	string found = null;
	int warning = 0;
	try {
		found = alviVia.Jai.o(90, type, ref warning);
	} catch (Exception) {
	}
	if (found != null) context.SetSavedLicenseKey(type, found);
	return new alviVia.JaN(null);
}
}
}
