/*
 * Holds everything an upgrade run needs: the database connection and handler, the starting and
 * ending versions, and the scripts, install, app-data, temp and backup directories. All of these
 * are fixed at construction except IntermediateVersion. UpgradeProcessor rewrites
 * IntermediateVersion as it walks the upgrade chain, so upgraders can see the version currently
 * being upgraded from. ToString lists every property on its own line for logging.
 */
using Chillitom;
using DBUtility.DatabaseHandler;

namespace DBUtility.Upgrade
{
    /// <summary>
    /// This is the default implementation of IUpgradeEnvironment.  It contains all mechanisms and details
    /// required by upgrade procedures to ensure their successful execution.
    /// </summary>
    internal class DefaultUpgradeEnvironment : IUpgradeEnvironment
    {
        public DatabaseConnection DatabaseConnection { get; private set; }

        public IDatabaseHandler DatabaseHandler { get; private set; }

        public DatabaseVersion StartingVersion { get; private set; }

        public DatabaseVersion EndingVersion { get; private set; }

        /// <summary>
        /// Writable because UpgradeProcessor.Upgrade and VerifyStateForUpgrade reset it to
        /// StartingVersion and then set it to each step's UpgradesTo. After a full run it equals
        /// the last version reached.
        /// </summary>
        public DatabaseVersion IntermediateVersion { get; set; }

        public string ScriptsDirectory { get; private set; }

        public string InstallDirectory { get; private set; }

        public string AppDataDirectory { get; private set; }

        public string BackupDirectory { get; private set; }

        public string TempDirectory { get; private set; }

        /// <summary>
        /// The temp directory parameter comes before the backup directory, the reverse of the
        /// property order, so callers passing positional arguments must keep this order.
        /// </summary>
        public DefaultUpgradeEnvironment(DatabaseConnection pDatabaseConnection, IDatabaseHandler pDatabaseHandler, DatabaseVersion pStartingVersion, DatabaseVersion pEndingVersion,
            string pScriptsDirectory, string pInstallDirectory, string pAppDataDirectory,
            string pTempDirectory, string pBackupDirectory)
        {
            this.DatabaseConnection = pDatabaseConnection;
            this.DatabaseHandler = pDatabaseHandler;
            this.StartingVersion = pStartingVersion;
            this.EndingVersion = pEndingVersion;
            this.ScriptsDirectory = pScriptsDirectory;
            this.InstallDirectory = pInstallDirectory;
            this.AppDataDirectory = pAppDataDirectory;
            this.TempDirectory = pTempDirectory;
            this.BackupDirectory = pBackupDirectory;
            // Built as a new DatabaseVersion from the starting version, so it begins equal to
            // StartingVersion.
            this.IntermediateVersion = new DatabaseVersion(pStartingVersion);
        }

        public override string ToString()
        {
            return new ToStringBuilder<DefaultUpgradeEnvironment>()
                .Include(e => e.DatabaseConnection)
                .Include(e => e.DatabaseHandler)
                .Include(e => e.StartingVersion)
                .Include(e => e.EndingVersion)
                .Include(e => e.IntermediateVersion)
                .Include(e => e.ScriptsDirectory)
                .Include(e => e.InstallDirectory)
                .Include(e => e.AppDataDirectory)
                .Include(e => e.TempDirectory)
                .Include(e => e.BackupDirectory)
                .MultiLine(true)
                .Compile().Stringify(this);
        }
    }

}
