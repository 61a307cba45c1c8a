/*
 * Gives a Pop component its license through .NET component licensing: at runtime a key saved in
 * the context builds the license and is copied onto the component, otherwise a key is requested
 * and saved, and a license built from null is returned.
 */
using System;
using System.Security;
using System.ComponentModel;
using System.Text;

using nsoftware.async.IPWorksEDI;

namespace nsoftware.async.IPWorksEDI {
	internal sealed class PopExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			alviVia.w license = null;
			if (context == null) {
				return null;
			}
			if (context.UsageMode == LicenseUsageMode.Runtime)
			{
				String licenseKey = null;
				// A SecurityException here is swallowed, so a denied read acts like a missing key.
				try {
					licenseKey = context.GetSavedLicenseKey(type, null);
				}
				catch (SecurityException) {}
				if (licenseKey != null) {
					// The appended "\0" ends the key before it becomes default-encoding bytes.
					license = new alviVia.w(System.Text.Encoding.Default.GetBytes(licenseKey+"\0"));
					// The cast throws InvalidCastException if instance is not a Pop.
					Pop c = (Pop)instance;
					c.RuntimeLicense = licenseKey;
				}
				if (license != null) return license;
			}
			if (license == null) {
				String key = null;
				int available = 0;
				try {
					key = alviVia.M.G(24, type, ref available);
				}
				catch(Exception) {}
				if (key != null)
					context.SetSavedLicenseKey(type, key);
			}
			// This is reached when no saved key was used, whether or not a new key was stored.
			return new alviVia.w(null);
		}
	}
}
