using DBUtility.DatabaseHandler;

namespace DBUtility.Upgrade
{
    /// <summary>
    /// Captures the scenario under which an upgrade can occur (e.g. ending version, starting version,
    /// database connection, scripts directory, etc).
    /// </summary>
    public interface IUpgradeEnvironment
    {
        /// <summary>
        /// Gathers everything an upgrader needs to run a single step.
        /// </summary>
        DatabaseConnection DatabaseConnection { get; }
        IDatabaseHandler DatabaseHandler { get; }
        DatabaseVersion StartingVersion { get; }
        DatabaseVersion EndingVersion { get; }
        /// <summary>
        /// This is the only settable member, because it changes as intermediate upgrade steps
        /// advance.
        /// </summary>
        DatabaseVersion IntermediateVersion { get; set; }
        string ScriptsDirectory { get; }
        string InstallDirectory { get; }
        string AppDataDirectory { get; }
        string TempDirectory { get; }
        string BackupDirectory { get; }
    }
}
