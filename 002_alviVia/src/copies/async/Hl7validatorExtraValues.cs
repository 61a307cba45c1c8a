// Copied from src/nsoftware/IPWorksEDI/Hl7validatorExtraValues.cs: the async public namespace uses Hl7validatorExtraValues but lacked it.
using System;
using System.Text;
namespace nsoftware.@async.IPWorksEDI {
  using System.ComponentModel;
  using alviVia;

internal sealed class Hl7validatorExtraValues : System.ComponentModel.LicenseProvider {
   /// <summary>
   /// At runtime, a key saved in the context becomes the returned license, built from the key's
   /// bytes plus a trailing NUL, and is copied into the component's RuntimeLicense. Otherwise, a
   /// non-null result of alviVia.M.G is saved to the context, and a license built from null is
   /// returned.
   /// </summary>
   public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {


    alviVia.w _val  = null;
    // A null context yields null, not a license object.
    if (context == null) {
      return null;
    }
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string text = null;
      // A SecurityException here is swallowed, which leaves text null and sends control to the
      // later branch.
      try {
        text = context.GetSavedLicenseKey(type, null);
      }
      catch (System.Security.SecurityException) {
      }
      if (text != null) {
        _val = new alviVia.w(Encoding.Default.GetBytes(text + "\0"));
        // A non-Hl7validator instance throws InvalidCastException here, and a null instance throws
        // NullReferenceException on the next line.
        Hl7validator c = (Hl7validator)instance;
        c.RuntimeLicense = text;
      }
      if (_val != null)
        return _val;
    }
    if (_val == null) {
      string key = null;
      int flag = 0;
      try {
        key = alviVia.M.G(32, type, ref flag);
      }
      catch (Exception) {
      }
      if (key != null)
        context.SetSavedLicenseKey (type, key);
    }

    return new alviVia.w (null);
  }
}
}
