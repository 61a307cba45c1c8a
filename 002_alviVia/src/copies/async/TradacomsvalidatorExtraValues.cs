// Copied from src/nsoftware/IPWorksEDI/TradacomsvalidatorExtraValues.cs: the async public namespace uses TradacomsvalidatorExtraValues but lacked it.
namespace nsoftware.@async.IPWorksEDI {
  using System;
  using nsoftware.async;
  using System.ComponentModel;
  using System.Security;
  using System.Text;
  internal sealed class TradacomsvalidatorExtraValues : LicenseProvider {
    public override System.ComponentModel.License GetLicense(LicenseContext context, System.Type type, object instance, bool allowExceptions) {
      alviVia.w ldr = null;
      
      // A null context returns null rather than any license object.
      if (context == null)
        return null;
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string key = null;
        // A SecurityException here is swallowed, which leaves key null and sends control to the
        // lookup below.
        try {
          key = context.GetSavedLicenseKey(type, null);
        }
        catch (SecurityException) {
        }
        if (key != null) {
          // The key is encoded with Encoding.Default and a trailing NUL character before it is
          // passed to w.
          ldr = new alviVia.w(Encoding.Default.GetBytes(key + '\u0000'));
          // The cast assumes instance is a Tradacomsvalidator; any other type throws
          // InvalidCastException.
          Tradacomsvalidator c = (Tradacomsvalidator)instance;
          c.RuntimeLicense = key;
        }
        if (ldr != null) {
          return ldr;
        }
      }
      
      // Reached in design mode or when no saved key was found; ldr is always null at this point.
      if (ldr == null) {
        string secureKey = null;
        int flags = 0;
        // Any exception from this lookup is ignored, so secureKey stays null and nothing is saved.
        try {
          secureKey = alviVia.M.G(33, type,
            ref flags);
        }
        catch (Exception) {
        }
        if (secureKey != null) {
          context.SetSavedLicenseKey(type, secureKey);
        }
      }
      // Returned whether or not a key was saved, so every non-null context that gets this far ends
      // with a w built from null.
      return new alviVia.w(null);
    }
  }
}
