/*
 * Runs the database jobs of one run against one handler and its options. ConnectToDatabaseServer
 * opens the connection and resolves DatabaseState and CurrentVersion against the RequiredVersion
 * of the upgrade processor picked for the database type. The upgrade, script, preview and
 * maintenance methods all use that one open connection, so a connect must come first and
 * DisconnectFromDatabaseServer last. UpgradeDatabase resolves the state again after its run and
 * fails unless the schema is then current. Each upgrade or check gets an environment built from
 * the options, with fallbacks to the install directory.
 */
using System;
using System.Globalization;
using System.IO;
using DBUtility.DatabaseHandler;
using DBUtility.Exception;
using DBUtility.Resources;
using DBUtility.Upgrade;
using DBUtility.Utilities;
using log4net;

namespace DBUtility
{
    /// <summary>
    /// Runs the jobs of one database: connects, resolves the schema state against the required
    /// version of the type's upgrade chain, and upgrades, scripts, previews or maintains it.
    /// </summary>
    internal class DatabaseManager
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(DatabaseManager));

        // The fact table refresh procedure (SQL Server), see Scripts/SQL Server/create_5_sprocs.sql.
        private const string RefreshFactTablesStatement = "EXEC sp_RefreshFactTables @RefreshTime";

        private readonly IDatabaseHandler _handler;
        private readonly DBUtilityOptions _options;
        private readonly UpgradeProcessor _upgradeProcessor;
        /// <summary>
        /// Null until ConnectToDatabaseServer and again after DisconnectFromDatabaseServer; every
        /// job method but IsDatabaseValid reads it without a null check.
        /// </summary>
        private DatabaseConnection _connection;

        private DatabaseManager(IDatabaseHandler pHandler, DBUtilityOptions pOptions)
        {
            _handler = pHandler;
            _options = pOptions;
            // SQLite gets its own processor, so RequiredVersion can differ by database type; it is
            // fixed here once and never changes.
            _upgradeProcessor = pHandler.DatabaseType == DatabaseType.SQLite ? new UpgradeSQLiteProcessor() : new UpgradeProcessor();
            RequiredVersion = _upgradeProcessor.RequiredVersion;
        }

        /// <summary>
        /// The handler must have been through InitializeProperties.
        /// </summary>
        public static DatabaseManager NewInstance(IDatabaseHandler pHandler, DBUtilityOptions pOptions)
        {
            return new DatabaseManager(pHandler, pOptions);
        }

        public DatabaseState DatabaseState { get; private set; }

        /// <summary>
        /// The stored version; 0.0.0.0 for a schema from before versioning; null when unknown.
        /// </summary>
        public DatabaseVersion CurrentVersion { get; private set; }

        public DatabaseVersion RequiredVersion { get; private set; }

        public void ConnectToDatabaseServer()
        {
            // Open throws a DBUtilityException of type DatabaseConnectionFailed when the provider
            // or the server fails, and then the state is not resolved.
            _connection = new DatabaseConnection(_handler);
            _connection.Open();
            ResolveDatabaseState();
        }

        public void DisconnectFromDatabaseServer()
        {
            // A second call, or a call before any connect, does nothing.
            if (_connection != null)
            {
                _connection.Close();
                _connection = null;
            }
        }

        /// <summary>
        /// Connects if not connected, resolves the state and tells whether it is current.
        /// </summary>
        public bool IsDatabaseValid()
        {
            // Remembers whether this call opened the connection, so it closes only its own; a
            // connection the caller already holds stays open and only has its state read again.
            bool connectedHere = _connection == null;
            if (connectedHere)
            {
                ConnectToDatabaseServer();
            }
            else
            {
                ResolveDatabaseState();
            }
            if (connectedHere)
            {
                DisconnectFromDatabaseServer();
            }
            return DatabaseState == DatabaseState.VersionCurrent;
        }

        private void ResolveDatabaseState()
        {
            try
            {
                // The checks go in order: a version table gives the stored version; without one,
                // an initialized table with rows marks a pre-versioning schema; otherwise the
                // schema counts as uninitialized.
                if (DatabaseVersion.VersionTableExists(_connection))
                {
                    CurrentVersion = DatabaseVersion.ReadDatabaseVersion(_connection);
                    // The version table exists but gave no version, which is reported as an empty
                    // version table.
                    if (CurrentVersion == null)
                    {
                        Logger.Error(DBUtilityStrings.NoRowsInVersionTableErrorMessage);
                        DatabaseState = DatabaseState.Error;
                        return;
                    }
                }
                else if (_connection.TableExists(_handler.InitializedTableName) && _connection.TableHasRows(_handler.InitializedTableName))
                {
                    // A schema from before the version table came in.
                    CurrentVersion = DatabaseVersion.InitialVersion;
                }
                else
                {
                    CurrentVersion = null;
                    DatabaseState = DatabaseState.Uninitialized;
                    return;
                }
            }
            catch (System.Exception ex)
            {
                // Any failure while reading leaves the version unknown and the state Error, so
                // IsDatabaseValid returns false instead of throwing.
                Logger.Error("DatabaseManager.ResolveDatabaseState(): " + ex.Message, ex);
                CurrentVersion = null;
                DatabaseState = DatabaseState.Error;
                return;
            }

            int comparison = CurrentVersion.CompareTo(RequiredVersion);
            DatabaseState = comparison < 0 ? DatabaseState.VersionOlder : comparison == 0 ? DatabaseState.VersionCurrent : DatabaseState.VersionNewer;
            Logger.Debug("DatabaseManager.ResolveDatabaseState(): " + DatabaseState + ", current " + CurrentVersion + ", required " + RequiredVersion);
        }

        public string GetDatabaseStateAsDisplayString()
        {
            string format;
            switch (DatabaseState)
            {
                case DatabaseState.Uninitialized: format = DBUtilityStrings.UpgradePreview_DatabaseState_Uninitialized; break;
                case DatabaseState.VersionOlder: format = DBUtilityStrings.UpgradePreview_DatabaseState_Older; break;
                case DatabaseState.VersionCurrent: format = DBUtilityStrings.UpgradePreview_DatabaseState_Current; break;
                case DatabaseState.VersionNewer: format = DBUtilityStrings.UpgradePreview_DatabaseState_Newer; break;
                case DatabaseState.Error: format = DBUtilityStrings.UpgradePreview_DatabaseState_Error; break;
                // A state value without a message falls back to its enum name.
                default: return DatabaseState.ToString();
            }
            // Each message gets the current version as the first argument and the required version
            // as the second; a null current version is formatted as empty text.
            return string.Format(CultureInfo.CurrentCulture, format, CurrentVersion, RequiredVersion);
        }

        public void UpgradeDatabase()
        {
            // The upgrade runs on the live connection and starts from the CurrentVersion last
            // resolved, so the state must have been resolved by a connect before this call.
            _upgradeProcessor.Upgrade(CreateUpgradeEnvironment(_connection));
            ResolveDatabaseState();
            // Any state but VersionCurrent after the run, including Error, ends the upgrade with a
            // DatabaseUpgradeFailed exception.
            if (DatabaseState != DatabaseState.VersionCurrent)
            {
                throw new DBUtilityException(DBUtilityErrorType.DatabaseUpgradeFailed,
                    string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.InvalidStateAfterUpgradeErrorMessage, DatabaseState, CurrentVersion));
            }
            Logger.Info(string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.DatabaseUpgradeSucceeded, CurrentVersion));
        }

        /// <summary>
        /// Writes the statements of the upgrade to <paramref name="pScriptLog" />; the database is read,
        /// never changed.
        /// </summary>
        public void GenerateUpgradeScript(TextWriter pScriptLog)
        {
            // The script connection shares the open database connection for reads and writes
            // statements instead of running them; closing it does not dispose the shared
            // connection.
            _upgradeProcessor.Upgrade(CreateUpgradeEnvironment(_connection.CreateScriptConnection(pScriptLog)));
        }

        /// <summary>
        /// Writes the state, versions, size, oldest transaction and the checks of each upgrade step as
        /// comments to the script log. Returns true when a check finds a missing prerequisite.
        /// </summary>
        public bool PreviewDatabaseUpgrade(DatabaseType pDatabaseType)
        {
            ScriptLog.Comment(string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.UpgradePreview_DatabaseState, GetDatabaseStateAsDisplayString()));
            ScriptLog.Comment(string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.UpgradePreview_DatabaseVersion_Current, CurrentVersion));
            ScriptLog.Comment(string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.UpgradePreview_DatabaseVersion_Required, RequiredVersion));

            Tuple<DatabaseSize, string> size = _handler.ResolveDatabaseSize(_connection);
            string sizeFormat = pDatabaseType == DatabaseType.SQLite ? DBUtilityStrings.UpgradePreviewSQLite_DatabaseSize : DBUtilityStrings.UpgradePreview_DatabaseSize;
            // The cast to object lets the size or, when it is null, the handler's text take the
            // same placeholder.
            ScriptLog.Comment(string.Format(CultureInfo.CurrentCulture, sizeFormat, (object)size.Item1 ?? size.Item2));

            Tuple<DateTime?, string> oldestTransaction = _handler.ResolveOldestTransaction(_connection);
            // When no oldest transaction date comes back, the handler's text is shown in its
            // place.
            ScriptLog.Comment(string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.UpgradePreview_OldestTransaction, (object)oldestTransaction.Item1 ?? oldestTransaction.Item2));

            // The prerequisites are those of an upgrade, so they are checked only for an older schema.
            bool hasPrerequisitesFailure = false;
            if (DatabaseState == DatabaseState.VersionOlder)
            {
                // The |= keeps both checks running and writing their results even after one fails;
                // the preview reports failure if either returns true.
                hasPrerequisitesFailure |= _handler.ValidateCurrentUser(_connection, CurrentVersion);
                hasPrerequisitesFailure |= _upgradeProcessor.VerifyStateForUpgrade(CreateUpgradeEnvironment(_connection));
                ScriptLog.Comment(string.Empty);
                ScriptLog.Comment(DBUtilityStrings.UpgradePreview_UpgradeWarning1);
                ScriptLog.Comment(DBUtilityStrings.UpgradePreview_UpgradeWarning2);
                ScriptLog.Comment(DBUtilityStrings.UpgradePreview_UpgradeWarning3);
            }
            return hasPrerequisitesFailure;
        }

        /// <summary>
        /// Runs the fact table refresh procedure of SQL Server for the given time.
        /// </summary>
        public void RefreshFactTables(DateTime pRefreshTime)
        {
            // The parameter name matches the @RefreshTime marker in the statement; the connection
            // binds the time as a parameter rather than inlining it.
            _connection.ExecuteNonQuery(RefreshFactTablesStatement, "RefreshTime", pRefreshTime);
        }

        public void PurgeARMData(int pDays)
        {
            // The purge statement is the handler's own for its database type, with the retention
            // days bound as the RetentionDays parameter.
            _connection.ExecuteNonQuery(_handler.GetTypedResource("PurgeARMData"), "RetentionDays", pDays);
        }

        public void CleanSchema()
        {
            // The SQL Server handler throws NotSupportedException here.
            _handler.CleanSchema(_connection);
        }

        /// <summary>
        /// Exports to -backupDir (else the current directory), zipped with -compress.
        /// </summary>
        public void ExportAllAWETasks()
        {
            // Compress is a plain switch, so its presence alone turns on compression.
            string path = _options.GetOption(DBUtilityOption.BackupDir) ?? Directory.GetCurrentDirectory();
            _handler.ExportAllAWETasks(_connection, path, _options.HasOption(DBUtilityOption.Compress));
        }

        private IUpgradeEnvironment CreateUpgradeEnvironment(DatabaseConnection pConnection)
        {
            // The installation directory falls back to the program's base directory, and it is in
            // turn the fallback for the app data and backup directories.
            string installDirectory = _options.GetOption(DBUtilityOption.InstallationDir) ?? AppDomain.CurrentDomain.BaseDirectory;
            // The upgraders append "\file" to the scripts directory, so it goes without a trailing separator.
            string scriptsDirectory = ScriptsDirectoryResolver.ResolveScriptsDirectory(_options, _handler).TrimEnd('/', '\\');
            var environment = new DefaultUpgradeEnvironment(pConnection, _handler, CurrentVersion, RequiredVersion,
                scriptsDirectory, installDirectory,
                _options.GetOption(DBUtilityOption.AppDataDir) ?? installDirectory,
                Path.GetTempPath(),
                _options.GetOption(DBUtilityOption.BackupDir) ?? installDirectory);
            // Logs the environment's text form so the chosen directories and versions can be
            // checked in the debug log.
            Logger.Debug("DatabaseManager: upgrade environment: " + environment);
            return environment;
        }
    }
}
