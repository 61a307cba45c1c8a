/*
 * Supplies licenses for the Pop component through the .NET LicenseProvider mechanism. At runtime,
 * a key saved in the context is wrapped in a license, given to the Pop instance and returned;
 * otherwise a key is fetched and saved into the context, and a license built without a key is
 * returned.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Security;
using LicenseSupport;
namespace nsoftware.IPWorksEDI{
  internal sealed class PopExtraValues : LicenseProvider
  {
    public override License GetLicense(LicenseContext context, Type type, object instance,
                                     bool allowExceptions){


      License license = null;
      if (context == null) return null;

      if (context.UsageMode == LicenseUsageMode.Runtime)
      {
        string savedLicenseKey = null;
        try
        {
          savedLicenseKey = context.GetSavedLicenseKey(type, null);
        }
        catch(SecurityException )
        {
        }//in case the user does not have permissions
        if (savedLicenseKey != null)
        {
          // The key gets a trailing null character before it is converted to bytes with the system
          // default encoding.
          license = new alviVia.JaN(Encoding.Default.GetBytes(savedLicenseKey + "\0"));

          // The instance must be a Pop, or this cast throws InvalidCastException.
          Pop cInstance = (Pop)instance;
          cInstance.RuntimeLicense = savedLicenseKey;
        }

        if (license != null)
          return license;
      }

      if(license == null)
      {
         string licenseKey = null;
         int platform = 0;
         try {licenseKey = alviVia.Jai.o(24, type, ref platform);}catch(Exception){}
         if (licenseKey != null) context.SetSavedLicenseKey(type, licenseKey); 
      }

      return new alviVia.JaN(null);
    }

     
  }
}
