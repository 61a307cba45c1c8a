// Copied from src/nsoftware/IPWorksEDI/Hl7writer.cs: the async public namespace uses Hl7writerExtraValues but lacked it.
using System;
using System.Text;
namespace nsoftware.@async.IPWorksEDI {
  using System.ComponentModel;
  using System.IO;
  using alviVia;
  using System.Security.Cryptography.X509Certificates;

internal sealed class Hl7writerExtraValues : System.ComponentModel.LicenseProvider {
   /// <summary>
   /// In design mode the saved-key lookup is skipped entirely. At runtime, a saved key is turned
   /// into the license, with a NUL appended to its bytes, and is stored in the writer's
   /// RuntimeLicense. Without one, control falls through, and the method returns a license built
   /// from null.
   /// </summary>
   public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {


    alviVia.w _val  = null;
    if (context == null) {
      return null;
    }
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string text = null;
      try {
        text = context.GetSavedLicenseKey(type, null);
      }
      catch (System.Security.SecurityException) {
      }
      if (text != null) {
        _val = new alviVia.w(Encoding.Default.GetBytes(text + "\0"));
        // The cast needs an Hl7writer instance. A null instance fails when RuntimeLicense is
        // assigned on the next line.
        Hl7writer c = (Hl7writer)instance;
        c.RuntimeLicense = text;
      }
      if (_val != null)
        return _val;
    }
    if (_val == null) {
      string key = null;
      int flag = 0;
      // Any exception from alviVia.M.G is ignored, so key stays null and nothing is saved to the
      // context.
      try {
        key = alviVia.M.G(73, type, ref flag);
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
