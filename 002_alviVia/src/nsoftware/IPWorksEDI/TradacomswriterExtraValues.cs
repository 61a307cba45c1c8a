/*
 * License provider named by Tradacomswriter's LicenseProvider attribute, so the constructor's
 * LicenseManager.Validate call ends here. At runtime, a saved key becomes the license and is
 * pushed into the instance's RuntimeLicense. Otherwise, any key that alviVia.Jai.o returns is
 * saved to the context and a license built from null comes back.
 */
namespace nsoftware.IPWorksEDI {
	using System;
  using nsoftware.async;
  using System.ComponentModel;
  using System.Security;
  using System.Text;
  internal sealed class TradacomswriterExtraValues : LicenseProvider {
    public override System.ComponentModel.License GetLicense(LicenseContext context, System.Type type, object instance, bool allowExceptions) {
      alviVia.JaN ldr = null;
      
      if (context == null)
        return null;
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string key = null;
        try {
          key = context.GetSavedLicenseKey(type, null);
        }
        catch (SecurityException) {
        }
        if (key != null) {
          // The key gets a trailing NUL before it is converted to bytes with the default encoding.
          ldr = new alviVia.JaN(Encoding.Default.GetBytes(key + '\u0000'));
          Tradacomswriter c = (Tradacomswriter)instance;
          c.RuntimeLicense = key;
        }
        if (ldr != null) {
          return ldr;
        }
      }
      
      if (ldr == null) {
        string secureKey = null;
        int flags = 0;
        try {
          secureKey = alviVia.Jai.o(67, type,
            ref flags);
        }
        catch (Exception) {
        }
        if (secureKey != null) {
          context.SetSavedLicenseKey(type, secureKey);
        }
      }
      return new alviVia.JaN(null);
    }
  }

}
