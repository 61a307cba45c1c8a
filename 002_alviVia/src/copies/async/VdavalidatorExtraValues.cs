// Copied from src/nsoftware/IPWorksEDI/VdavalidatorExtraValues.cs: the async public namespace uses VdavalidatorExtraValues but lacked it.
namespace nsoftware.@async.IPWorksEDI {
  using System;
  using System.ComponentModel;
  using nsoftware.IPWorksEDI.ipworksedi;

  /// <summary>
  /// Supplies the licence for a Vdavalidator. At runtime it wraps a key saved in the context and
  /// gives that key to the control's RuntimeLicense. Otherwise it looks a key up through
  /// alviVia.M.G, saves it in the context, and returns a licence built from null.
  /// </summary>
  internal sealed class VdavalidatorExtraValues : LicenseProvider {

    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
      alviVia.w licenseObj = null;
      if (context == null)
        return null;

      if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        string savedKey = null;
        try {
          savedKey = context.GetSavedLicenseKey(type, null);
        } catch(System.Security.SecurityException ) { }
        if (savedKey != null) {
          // The key is passed as bytes in the system default encoding, with a trailing NUL added.
          licenseObj = new alviVia.w(System.Text.Encoding.Default.GetBytes(savedKey + "\0"));
          Vdavalidator control = (Vdavalidator)instance;
          control.RuntimeLicense = savedKey;
        }

        if (licenseObj != null)
          return licenseObj;
      }

      // Also reached in design mode or when no key was saved. An exception from the lookup is
      // swallowed and leaves key null, so nothing gets saved.
      if (licenseObj == null) {
        string key = null;
        int vstate = 0;
        try {
          key = alviVia.M.G(34, type, ref vstate);
        }
        catch (Exception ) { }
        if (key != null)
          context.SetSavedLicenseKey(type, key);
      }

      return new alviVia.w(null);
    }
  }
}
