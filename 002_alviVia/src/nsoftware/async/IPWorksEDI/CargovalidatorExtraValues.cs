/*
 * Provides licenses for Cargovalidator through the .NET LicenseProvider mechanism. At runtime, a
 * saved key becomes the returned alviVia.w and is also copied to the instance's RuntimeLicense.
 * Otherwise any key from alviVia.M.G is saved into the context, and an alviVia.w built from null
 * is returned.
 */
using nsoftware.IPWorksEDI;

using System;
using System.Data;
using System.ComponentModel;

namespace nsoftware.@async.IPWorksEDI {
internal sealed class CargovalidatorExtraValues : LicenseProvider {
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
  {
    alviVia.w license = null;

    if (context == null) return null;

    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string key = null;
      try {
        key = context.GetSavedLicenseKey(type, null);
      }
      catch (System.Security.SecurityException) {}

      if (key != null) {
        // The key is null-terminated and then encoded with the system default code page; instance
        // must be a Cargovalidator for the cast below.
        license = new alviVia.w(System.Text.Encoding.Default.GetBytes(key + ('\0'))) ;
        Cargovalidator c = ((Cargovalidator)instance);
        c.RuntimeLicense = key;
      }
      if (license != null) return license;
    }

    if (license == null) {
      string key = null;
      int rt = 0;
      try {
        key = alviVia.M.G(35, type, ref rt);
      }
      catch (Exception) {}

      if (key != null)
        context.SetSavedLicenseKey(type, key);
    }

    return new alviVia.w(null);
  } /* GetLicense */
} /* CargovalidatorExtraValues */
}
