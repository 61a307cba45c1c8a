/*
 * Supplies licenses for Cargotranslator through the .NET LicenseProvider mechanism. At runtime a
 * saved key is read from the context, copied to the instance's RuntimeLicense and wrapped,
 * null-terminated, in the returned license. Otherwise a key is fetched and saved to the context,
 * and a license built without a key is returned.
 */
using System;
using System.ComponentModel;
using System.Text;


namespace nsoftware.@async.IPWorksEDI {
sealed class CargotranslatorExtraValues: LicenseProvider
{
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
  {
    alviVia.w License = null;

    // A null context returns no license at all, unlike the keyless license returned at the end.
    if (context == null)
    {
      return null;
    }

    // Return a runtime license if it exists.
    if (context.UsageMode == LicenseUsageMode.Runtime)
    {
      string key = null;
      // A SecurityException leaves key null, so the save path below runs instead.
      try { key = context.GetSavedLicenseKey(type, null); } catch(System.Security.SecurityException) {}
      if ((string)key != null)
      {
        License = new alviVia.w(Encoding.Default.GetBytes(key + "\x00"));
        // The cast requires instance to be a Cargotranslator.
        Cargotranslator c = (Cargotranslator)instance;
        c.RuntimeLicense = key;
      }

      if (License != null)
        return License;
    }

    // Save the runtime license to the licenses file.
    if (License == null)
    {
      string key = null;
      int type_size = 0;
      try { key = alviVia.M.G(62, type, ref type_size); } catch(Exception) {}
      // Nothing is saved when no key was obtained, including when the call above threw.
      if ((string)key != null) context.SetSavedLicenseKey(type, key);
    }
    // Return the object without a license.
    return new alviVia.w(null);
  }
}
}
