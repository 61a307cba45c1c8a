using System;
 
 
 
 

using System.ComponentModel;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;
using System.Security.Principal;

namespace nsoftware.@async.IPWorksEDI {
internal sealed class As4serverExtraValues : LicenseProvider {

  /// <summary>
  /// At runtime a saved key, if any, yields the licence; otherwise a key may be looked up and
  /// saved, and a licence built from null is returned.
  /// </summary>
  public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
    alviVia.w license = null;

    if (context == null) return null;

    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string key = null;
      try {
        key = context.GetSavedLicenseKey(type, null);
      } catch (SecurityException e) {
        /* Running in an environment which does not allow
               discovery of the assembly Uri, or location of the
               licenses.licx file. Key will still be null,
               so handled by the check below.                    */
      }
      if (key != null) {
        // The key is passed as default-encoding bytes with a trailing zero byte appended.
        license = new alviVia.w(System.Text.Encoding.Default.GetBytes(key + "\0"));

        /* Add RuntimeLicense property to the component to allow design-time instances
         * to easily get full licenses. Ideally implemented in the component directly
         * rather than relying on the LicenseProvider. */
        As4server c = (As4server) instance;
        c.RuntimeLicense = key;
      }
      if (license != null)
        return license;
    }

    // Reached at design time, or at runtime when no key was saved.
    if (license == null) {
      string key = null;
      int validation = 0;
      try {
        key = alviVia.M.G(85, type, ref validation);
      }
      catch (Exception e) {}
      // Any lookup failure leaves key null, so nothing is saved.
      if (key != null)
        context.SetSavedLicenseKey(type, key);
    }
    // Returned even after saving a key; only a later call reads that key.
    return new alviVia.w(null);
  }

}
}
