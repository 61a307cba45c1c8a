/*
 * Provides Cargoreader licenses through the .NET LicenseProvider mechanism. At runtime a saved key
 * is wrapped into a license and copied onto the component. Otherwise a key is fetched and saved
 * into the context for later requests.
 */
namespace nsoftware.@async.IPWorksEDI {
  #region CargoreaderExtraValues
  internal sealed class CargoreaderExtraValues : System.ComponentModel.LicenseProvider {
    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions) {
      alviVia.w license = null;

      // A null context yields null rather than a license object.
      if (context == null) return null;

      if ((context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)) {
        string key = null;
        try {
          // A SecurityException here is ignored, leaving key null so the fallback below runs.
          key = context.GetSavedLicenseKey(type, (System.Reflection.Assembly)null);
        }
        catch (System.Security.SecurityException) {
        }
        if (key != null) {
          license = new alviVia.w(System.Text.Encoding.Default.GetBytes(key + "\0"));
          // Assumes instance is a Cargoreader; any other type makes this cast throw.
          Cargoreader component = (Cargoreader)instance;
          component.RuntimeLicense = key;
        }
        if (license != null) {
          return license;
        }
      }
      if (license == null) {
        string key = null;
        int res = 0;
        try {
          key = alviVia.M.G(60, type, ref res);
        } catch (System.Exception) { }
        // Saving the key lets later runtime requests take the saved-key path above.
        if (key != null) context.SetSavedLicenseKey(type, key);
      }

      return new alviVia.w(null);
    }
  }
  #endregion
}
