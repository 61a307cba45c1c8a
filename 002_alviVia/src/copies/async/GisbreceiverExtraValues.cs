// Copied from src/nsoftware/IPWorksEDI/gisbreceiver.cs: the async public namespace uses GisbreceiverExtraValues but lacked it.
using System;
using System.ComponentModel;
using System.Threading;
using System.Text;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {

  /// <summary>
  /// Referenced by the LicenseProvider attribute on Gisbreceiver and called from
  /// LicenseManager.Validate.
  /// </summary>
  internal sealed class GisbreceiverExtraValues : LicenseProvider {
    
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      alviVia.w lic = null;
      // A null context yields a null license, which the license manager treats as no license.
      if (context == null) return null;
      
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string cachedKey = null;

        try {
          // Environments that deny access to the saved key raise SecurityException. That case is
          // treated as having no saved key.
          cachedKey = context.GetSavedLicenseKey(type, null);
        } catch (System.Security.SecurityException) { }

        if (cachedKey != null) {
          // License validation must be case sensitive. Make sure that is preserved.
          lic = new alviVia.w(System.Text.Encoding.Default.GetBytes(cachedKey + '\0'));

          // And store the RTK that we came up with.
          Gisbreceiver c = (Gisbreceiver)instance;
          // The saved key is copied onto the instance so that later RuntimeLicense reads return it
          // without a new lookup. This cast requires the instance to be a Gisbreceiver.
          c.RuntimeLicense = cachedKey;

        }
        // The runtime path returns as soon as a saved key is found.
        if (lic != null) return lic;
      }

      if (lic == null) {
        string key = null;
        int index = 0;
        try {
          key = alviVia.M.G(98, type, ref index);
        } catch (Exception) { }
        // Without a saved key, one is looked up and saved into the context so that later runtime
        // validations can find it.
        if (key != null) context.SetSavedLicenseKey(type, key);
      }
      // This path always returns a non-null license object, whether or not a key was found.
      return new alviVia.w(null);
    }
  }
}
