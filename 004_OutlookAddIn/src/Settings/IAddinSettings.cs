namespace OutlookAddIn.Settings
{
    /// <summary>
    /// The add-in's settings, kept across runs.
    /// </summary>
    public interface IAddinSettings
    {
        /// <summary>
        /// The folder of the log file; empty for the default, never null.
        /// </summary>
        string LogFileLocation { get; set; }
    }
}
