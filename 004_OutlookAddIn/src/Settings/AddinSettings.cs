using System.Configuration;

namespace OutlookAddIn.Settings
{
    /// <summary>
    /// Keeps the settings in the user's configuration file; each change is saved at once.
    /// </summary>
    public sealed class AddinSettings : ApplicationSettingsBase, IAddinSettings
    {
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LogFileLocation
        {
            get { return (string)this["LogFileLocation"]; }
            set
            {
                this["LogFileLocation"] = value;
                Save();
            }
        }
    }
}
