// Copied from src/nsoftware/async/IPWorksEDI/Imap.SubscriptionsLicenceAndMllpclientTypes.cs: the sync public namespace uses ImapExtraValues but lacked it.
using System;
using System.ComponentModel;
using System.Text;
namespace nsoftware.IPWorksEDI {
    /// <summary>
    /// License provider for Imap. It reads a saved key at runtime and looks one up otherwise.
    /// </summary>
    sealed class ImapExtraValues : LicenseProvider {
      public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
		alviVia.JaN lic = null;

        // With no context there is nowhere to read or save a key, so no license is returned.
        if (context == null) return null;

        // Only runtime mode uses a key already saved in the context.
        if (context.UsageMode == LicenseUsageMode.Runtime) {

            //Attempt to retrieve the key from the context
            string key = null;
            try {
                // A SecurityException is ignored. The key stays null and the method falls through
                // to the lookup below.
                key = context.GetSavedLicenseKey(type, null);
            }
            catch (System.Security.SecurityException) { }

            if (key != null) {
                // The key gets a trailing NUL and is encoded with the machine's default code page.
                // Non-ASCII characters therefore depend on system settings.
                lic = new alviVia.JaN(System.Text.Encoding.Default.GetBytes(key + "\0"));

                // Instance must be an Imap here. The key is also copied to its RuntimeLicense.
                Imap x = (Imap)instance;
                x.RuntimeLicense = key;
            }

            if (lic != null) return lic;
        }

        //If we don't get it, look the key up and save it in the context
        if (lic == null) {
            string key = null;
            int warning = 0;
            try {
                // Any exception from the lookup is swallowed, leaving key null so nothing is
                // saved.
                key = alviVia.Jai.o(31, type, ref warning);
            }
            catch (Exception) { }

            // Saving the key lets a later runtime request read it from the context instead of
            // looking it up again.
            if (key != null) context.SetSavedLicenseKey(type, key);
        }

		// Reached whenever no saved key was found. The license is built from null.
		return new alviVia.JaN(null);
      }
	}
}
