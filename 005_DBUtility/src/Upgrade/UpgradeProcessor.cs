/*
 * Drives database upgrades along a chain of upgraders, each keyed by the version it starts from.
 * The constructor registers the upgraders and sets RequiredVersion to the highest target among
 * them. It then checks that the initial version and every registered start version lead step by
 * step to RequiredVersion, throwing InvalidOperationException otherwise. Upgrade replays pending
 * SQL files from the app-data directory, confirms a path exists, ensures a version table, then
 * runs each step and records its new version. VerifyStateForUpgrade walks the same chain without
 * changing the database.
 */
using DBUtility.Exception;
using DBUtility.Resources;
using log4net;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace DBUtility.Upgrade
{
    /// <summary>
    /// This class is responsible for executing upgrades.
    /// </summary>
    internal class UpgradeProcessor
    {
        protected static readonly ILog Logger = LogManager.GetLogger(typeof(UpgradeProcessor));

        /// <summary>
        /// Maps each upgrader's UpgradesFrom version to that upgrader. AddUpgrader keeps the keys
        /// unique, so any version has at most one next step.
        /// </summary>
        protected readonly Dictionary<DatabaseVersion, IUpgrader> _upgraders = new Dictionary<DatabaseVersion, IUpgrader>();

        /// <summary>
        /// A database based on this version is valid.
        /// </summary>
        public DatabaseVersion RequiredVersion { get; private set; }

        /// <summary>
        /// The order matters: RequiredVersion is computed from the upgraders that
        /// InitializeUpgraders registered, and path validation compares against RequiredVersion.
        /// These virtual calls run in the base constructor, before any subclass constructor body.
        /// </summary>
        public UpgradeProcessor()
        {
            InitializeUpgraders();
            CalculateRequiredVersion();
            ValidateUpgradePaths();
        }

        /// <summary>
        /// This function will process files whose name match the pattern: EFT_ARM_[db_verion]_*.sql from appDataDirectory and deletes them once processed.
        /// It will continue to process others files, and also creates a new file if some sql statements fail to be executed, for manual processing.
        /// </summary>
        /// <param name="appDataDirectory">Directory where to look SQL files.</param>
        /// <param name="version">Current database version.</param>
        private void ProcessSQLFiles(DatabaseConnection conn, string appDataDirectory, DatabaseVersion version)
        {
            string[] files = null;
            try
            {
                // Only files for the given version match the pattern, for example
                // EFT_ARM_<version>_retry.sql. Files for other versions are left untouched.
                string pattern = string.Format("EFT_ARM_{0}_*.sql", version);
                files = Directory.GetFiles(appDataDirectory, pattern);
            }
            catch (IOException iox)
            {
                // Only IOException, which includes a missing directory, is handled here. In that
                // case no files are replayed and the upgrade goes on.
                Logger.Warn("UpgradeProcessor.ProcessSQLFiles(): Failed to open folder: '" + appDataDirectory + "': " + iox.ToString());
                return;
            }

            DatabaseConnection localConn = conn;
            localConn.ScriptLog = null; /* Disable script log creation during upgrade */

            string cmd = "";
            string sep = "";
            // cmd is the prefix a new statement starts with, and sep is the line that ends one.
            // SQL Server uses EXEC and GO; Oracle uses CALL and a slash.
            switch (localConn.DatabaseType)
            {
                case DatabaseType.SQLServer:
                    cmd = "EXEC ";
                    sep = "GO";
                    break;
                case DatabaseType.Oracle:
                    cmd = "CALL ";
                    sep = "/";
                    break;
                default:
                    cmd = "     ";
                    sep = "   ";
                    break;
            }

            StringBuilder undone = new StringBuilder();
            foreach (string sqlfile in files)
            {
                if (sqlfile.Length > 0)
                {
                    Logger.Info("UpgradeProcessor.ProcessSQLFiles(): process file: '" + sqlfile + "'");
                    List<string> queries = new List<string>();
                    StringBuilder cmdQuery = new StringBuilder();
                    try
                    {
                        foreach (string line in File.ReadLines(sqlfile))
                        {
                            // Only a line equal to sep, with no surrounding spaces, closes the
                            // current statement. Lines after the last separator line are therefore
                            // never added to queries.
                            if (line == sep)
                            {
                                queries.Add(cmdQuery.ToString());
                                cmdQuery.Clear();
                            }
                            else
                            {
                                // A statement whose first line lacks the cmd prefix is treated as
                                // a continuation: the previous query is pulled back and extended.
                                // For example, on SQL Server the lines "EXEC a", "GO", "SELECT 1",
                                // "GO" yield one query holding "EXEC a" and "SELECT 1" on two
                                // lines.
                                if (cmdQuery.Length == 0 && !line.StartsWith(cmd) && queries.Count > 0)
                                {
                                    cmdQuery.Append(queries[queries.Count - 1]); // This allows continous copy/paste of sql statements
                                    queries.RemoveAt(queries.Count - 1);
                                }

                                cmdQuery.AppendLine(line);
                            }
                        }
                    }
                    catch (IOException iox)
                    {
                        // An unreadable file is skipped and left on disk, because the delete below
                        // is not reached.
                        Logger.Warn("UpgradeProcessor.ProcessSQLFiles(): Failed to open file: '" + sqlfile + "': " + iox.ToString());
                        continue;
                    }

                    foreach (string query in queries)
                    {
                        // Each statement runs on its own. A DbException is logged, and the
                        // statement is saved into undone with its separator instead of stopping
                        // the remaining statements.
                        try
                        {
                            localConn.ExecuteNonQuery(query);
                        }
                        catch (System.Data.Common.DbException dbx)
                        {
                            Logger.Warn("UpgradeProcessor.ProcessSQLFiles(): process sql failed: " + dbx.ToString());
                            undone.Append(query);
                            undone.AppendLine(sep);
                        }
                    }

                    try
                    {
                        // The file is removed even if some of its statements failed; those
                        // statements survive only in the undone file written below.
                        File.Delete(sqlfile);
                    }
                    catch (System.IO.IOException iox)
                    {
                        Logger.Debug("UpgradeProcessor.ProcessSQLFiles(): Failed to delete file '" + sqlfile + "': " + iox.ToString());
                    }
                }
            }

            if (undone.Length > 0)
            {
                DateTime dt = DateTime.Now;
                // The retry file name matches the EFT_ARM_<version>_*.sql pattern, so the failed
                // statements are picked up the next time this runs for the same version. The
                // millisecond timestamp keeps the names distinct.
                string fn = string.Format(@"{0}\EFT_ARM_{1}_{2}.sql", appDataDirectory, version, dt.ToString("yyyy_MM_dd_HH_mm_ss_fff"));
                try
                {
                    File.WriteAllText(fn, undone.ToString());
                }
                catch (System.IO.IOException iox)
                {
                    // A write failure is only logged, and Upgrade continues either way.
                    Logger.Debug("UpgradeProcessor.ProcessSQLFiles(): store failed queries to file '" + fn + "': " + iox.ToString());
                }
            }
        }


        /// <summary>
        /// This function will apply upgrade of the database.  It will raise DBUtilityException upon failure.
        /// </summary>
        /// <param name="pUpgradeEnvironment">Provide instance of the upgrade environment to use.</param>
        public void Upgrade(IUpgradeEnvironment pUpgradeEnvironment)
        {
            // Without a connection the method returns silently: no pending files are replayed and
            // the stored version is not touched.
            if (pUpgradeEnvironment.DatabaseConnection == null)
            {
                Logger.Debug("Database Connection is missing");
                return;
            }

            // Pending app-data SQL files are replayed for the starting version before the version
            // chain is checked.
            ProcessSQLFiles(pUpgradeEnvironment.DatabaseConnection, pUpgradeEnvironment.AppDataDirectory, pUpgradeEnvironment.StartingVersion);

            Logger.Debug("UpgradeProcessor.Upgrade(): Upgrading from version: " + pUpgradeEnvironment.StartingVersion?.ToString() + " to version: " + pUpgradeEnvironment.EndingVersion?.ToString());

            if (!HasUpgradePath(pUpgradeEnvironment.StartingVersion))
            {
                throw new DBUtilityException(DBUtilityErrorType.DatabaseUpgradeFailed, string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.NoUpgradePathErrorMessage, pUpgradeEnvironment.StartingVersion, RequiredVersion));
            }

            try
            {
                // A missing version table is created holding the starting version, so each step
                // below can update it. Any failure here is wrapped as DatabaseUpgradeFailed.
                if (!DatabaseVersion.VersionTableExists(pUpgradeEnvironment.DatabaseConnection))
                {
                    DatabaseVersion.CreateVersionTable(pUpgradeEnvironment.DatabaseConnection, pUpgradeEnvironment.StartingVersion);
                }
            }
            catch (System.Exception ex)
            {
                throw new DBUtilityException(DBUtilityErrorType.DatabaseUpgradeFailed, string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.FailedToUpdateVersionErrorMessage, pUpgradeEnvironment.StartingVersion), ex);
            }

            pUpgradeEnvironment.IntermediateVersion = pUpgradeEnvironment.StartingVersion;
            // Runs until the intermediate version reaches or passes EndingVersion. If
            // EndingVersion is not above StartingVersion, no step runs.
            while (pUpgradeEnvironment.IntermediateVersion.CompareTo(pUpgradeEnvironment.EndingVersion) < 0)
            {
                DatabaseVersion currentVersion = pUpgradeEnvironment.IntermediateVersion;
                IUpgrader upgrader = GetUpgrader(currentVersion);
                if (upgrader == null)
                {
                    throw new DBUtilityException(DBUtilityErrorType.DatabaseUpgradeFailed, string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.MissingUpgraderErrorMessage, currentVersion));
                }

                DatabaseVersion newVersion = upgrader.UpgradesTo;
                string message = string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.ExecutingUpgraderMessage, currentVersion, newVersion, upgrader.Description);
                Logger.Info(message);
                // If the upgrader throws, IntermediateVersion and the version table still hold the
                // version of the last completed step.
                upgrader.Upgrade(pUpgradeEnvironment);
                pUpgradeEnvironment.IntermediateVersion = newVersion;

                try
                {
                    // The stored version is updated after every step, so an interruption later in
                    // the loop leaves the table at the last step that was applied.
                    DatabaseVersion.UpdateDatabaseVersion(pUpgradeEnvironment.DatabaseConnection, newVersion);
                }
                catch (System.Exception e)
                {
                    throw new DBUtilityException(DBUtilityErrorType.DatabaseUpgradeFailed, string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.FailedToUpdateVersionErrorMessage, newVersion), e);
                }
            }
        }

        /// <summary>
        /// Walks the same chain as Upgrade, writing a blank line and a step heading to ScriptLog
        /// before each upgrader's check. It ORs the results, so it returns true if any step reports
        /// true. It changes no database state but leaves IntermediateVersion at the last version
        /// reached. It does not call HasUpgradePath, so a gap shows up as the missing-upgrader
        /// exception.
        /// </summary>
        public bool VerifyStateForUpgrade(IUpgradeEnvironment pUpgradeEnvironment)
        {
            Logger.Debug("UpgradeProcessor.VerifyStateForUpgrade(): Verifying state for upgrade from version: " + pUpgradeEnvironment.StartingVersion?.ToString() + " to version: " + pUpgradeEnvironment.EndingVersion?.ToString());

            pUpgradeEnvironment.IntermediateVersion = pUpgradeEnvironment.StartingVersion;
            bool hasAdditionalPrivs = false;
            while (pUpgradeEnvironment.IntermediateVersion.CompareTo(pUpgradeEnvironment.EndingVersion) < 0)
            {
                DatabaseVersion currentVersion = pUpgradeEnvironment.IntermediateVersion;
                IUpgrader upgrader = GetUpgrader(currentVersion);
                if (upgrader == null)
                {
                    throw new DBUtilityException(DBUtilityErrorType.DatabaseUpgradeFailed, string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.MissingUpgraderErrorMessage, currentVersion));
                }

                DatabaseVersion newVersion = upgrader.UpgradesTo;
                string message = string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.VerifyingStateUpgraderMessage, currentVersion, newVersion, upgrader.Description);
                ScriptLog.Comment(string.Empty);
                ScriptLog.Comment(message);
                hasAdditionalPrivs |= upgrader.VerifyStateForUpgrade(pUpgradeEnvironment);
                pUpgradeEnvironment.IntermediateVersion = newVersion;
            }

            return hasAdditionalPrivs;
        }

        protected virtual void InitializeUpgraders()
        {
            AddUpgrader(new UnicodeMigrationUpgrader());
            AddUpgrader(new DBOSchemaUpgrader());
            AddUpgrader(new SimpleUpgrader("2.0.0.0", "3.0.0.0", DBUtilityStrings.UpgraderDescription_InsertTblGroupsSP));
            AddUpgrader(new SimpleUpgrader("3.0.0.0", "4.0.0.0", DBUtilityStrings.UpgraderDescription_DropResultCodes));
            AddUpgrader(new SimpleUpgrader("4.0.0.0", "5.0.0.0", DBUtilityStrings.UpgraderDescription_FixAbortedTransfers));
            AddUpgrader(new SimpleUpgrader("5.0.0.0", "6.0.0.0", DBUtilityStrings.UpgraderDescription_FixFinishedTransfers));
            AddUpgrader(new SimpleUpgrader("6.0.0.0", "7.0.0.0", DBUtilityStrings.UpgraderDescription_ReFixFinishedTransfers));
            AddUpgrader(new SimpleUpgrader("7.0.0.0", "7.1.0.0", DBUtilityStrings.UpgraderDescription_FixMDNOnOracle));
            AddUpgrader(new SimpleUpgrader("7.1.0.0", "8.0.0.0", DBUtilityStrings.UpgraderDescription_AddMissingOracleIndexes));
            AddUpgrader(new SimpleUpgrader("8.0.0.0", "9.0.0.0", DBUtilityStrings.UpgraderDescription_AddNodeName));
            AddUpgrader(new SimpleUpgrader("9.0.0.0", "9.1.0.0", DBUtilityStrings.UpgraderDescription_FixUpgradeEventAction));
            AddUpgrader(new SimpleUpgrader("9.1.0.0", "9.2.0.0", DBUtilityStrings.UpgraderDescription_UpdateEventActionDescr));
            AddUpgrader(new SimpleUpgrader("9.2.0.0", "10.0.0.0", DBUtilityStrings.UpgraderDescription_WorkspacesAuditing));
            AddUpgrader(new SimpleUpgrader("10.0.0.0", "11.0.0.0", DBUtilityStrings.UpgraderDescription_OutlookAddInAuditing));
            AddUpgrader(new SimpleUpgrader("11.0.0.0", "11.1.0.0", DBUtilityStrings.UpgraderDescription_ExpandEventNameColumn));
            AddUpgrader(new SimpleUpgrader("11.1.0.0", "12.0.0.0", DBUtilityStrings.UpgraderDescription_InsertTblEventRuleTransfers));
            AddUpgrader(new SimpleUpgrader("12.0.0.0", "12.1.0.0", DBUtilityStrings.UpgraderDescription_FixOutlookProcedureForOracle));
            AddUpgrader(new SimpleUpgrader("12.1.0.0", "13.0.0.0", DBUtilityStrings.UpgraderDescription_AllowWorkspacePathBeNull));
            AddUpgrader(new SimpleUpgrader("13.0.0.0", "14.0.0.0", DBUtilityStrings.UpgraderDescription_FixPurgeScript));
            AddUpgrader(new SimpleUpgrader("14.0.0.0", "15.0.0.0", DBUtilityStrings.UpgraderDescription_AddActionGUID));
            AddUpgrader(new SimpleUpgrader("15.0.0.0", "16.0.0.0", DBUtilityStrings.UpgraderDescription_OptimizeAS2MessageSearch));
            AddUpgrader(new SimpleUpgrader("16.0.0.0", "17.0.0.0", DBUtilityStrings.UpgraderDescription_AddSPForAS2));
            AddUpgrader(new SimpleUpgrader("17.0.0.0", "18.0.0.0", DBUtilityStrings.UpgraderDescription_AddGDPRAudit));
            AddUpgrader(new SimpleUpgrader("18.0.0.0", "19.0.0.0", DBUtilityStrings.UpgraderDescription_AddSyncToExecuteBatchSP));
            AddUpgrader(new SimpleUpgrader("19.0.0.0", "20.0.0.0", DBUtilityStrings.UpgraderDescription_UpdateTraffic1SP));
            AddUpgrader(new SimpleUpgrader("20.0.0.0", "21.0.0.0", DBUtilityStrings.UpgraderDescription_UpdateFactTableRefresh));
            AddUpgrader(new SimpleUpgrader("21.0.0.0", "22.0.0.0", DBUtilityStrings.UpgraderDescription_AddWorkspaceActionIndex));
            AddUpgrader(new SimpleUpgrader("22.0.0.0", "23.0.0.0", DBUtilityStrings.UpgraderDescription_AddEventRulesColumns));
            AddUpgrader(new SimpleUpgrader("23.0.0.0", "24.0.0.0", DBUtilityStrings.UpgraderDescription_AddPurgeStoredProcedure));
            AddUpgrader(new SimpleUpgrader("24.0.0.0", "25.0.0.0", DBUtilityStrings.UpgraderDescription_AddActionToClientOper));
            AddUpgrader(new SimpleUpgrader("25.0.0.0", "26.0.0.0", DBUtilityStrings.UpgraderDescription_AddFingerprintToAuthentication));
            AddUpgrader(new SimpleUpgrader("26.0.0.0", "27.0.0.0", DBUtilityStrings.UpgraderDescription_AddDestinationForCloud));
        }

        /// <summary>
        /// A second upgrader with the same from version throws InvalidOperationException. Since
        /// this runs from the constructor, construction fails.
        /// </summary>
        protected void AddUpgrader(IUpgrader pUpgrader)
        {
            if (_upgraders.ContainsKey(pUpgrader.UpgradesFrom))
            {
                throw new System.InvalidOperationException("Encountered upgrade handler with duplicate From value: " + pUpgrader);
            }

            Logger.Debug("UpgradeProcessor.AddUpgrader(): Adding upgrade handler: " + pUpgrader);
            _upgraders.Add(pUpgrader.UpgradesFrom, pUpgrader);
        }

        protected virtual void ValidateUpgradePaths()
        {
            // The initial version, as well as every registered start version, must reach
            // RequiredVersion.
            ValidateUpgradePath(DatabaseVersion.InitialVersion);
            foreach (DatabaseVersion key in _upgraders.Keys)
            {
                ValidateUpgradePath(key);
            }

            Logger.Debug("UpgradeProcessor.ValidateUpgradePaths(): Validated all upgrade paths.");
        }

        protected void ValidateUpgradePath(DatabaseVersion pDatabaseVersion)
        {
            DatabaseVersion currentVersion = new DatabaseVersion(pDatabaseVersion);
            while (!currentVersion.Equals(RequiredVersion))
            {
                IUpgrader upgrader = GetUpgrader(currentVersion);
                if (upgrader == null)
                {
                    throw new System.InvalidOperationException("Detected an invalid upgrade path. Failed to locate an upgrade handler capable of upgrading from version: " + currentVersion);
                }

                currentVersion = upgrader.UpgradesTo;
            }
        }

        private bool HasUpgradePath(DatabaseVersion pStartingVersion)
        {
            DatabaseVersion current = pStartingVersion;
            // Unlike ValidateUpgradePath, this stops quietly where no upgrader exists and then
            // compares that end point with RequiredVersion.
            while (_upgraders.ContainsKey(current))
            {
                current = _upgraders[current].UpgradesTo;
            }

            return (current.CompareTo(RequiredVersion) == 0);
        }

        private IUpgrader GetUpgrader(DatabaseVersion pDatabaseVersion)
        {
            Logger.Debug("UpgradeProcessor.GetUpgrader(): Retrieving upgrade handler for version: " + pDatabaseVersion);
            IUpgrader upgrader = null;
            // Returns null for a version with no registered upgrader; the callers turn that into
            // an exception.
            if (_upgraders.ContainsKey(pDatabaseVersion))
            {
                upgrader = _upgraders[pDatabaseVersion];
            }

            Logger.Debug("UpgradeProcessor.GetUpgrader(): Retrieved upgrader: " + upgrader);
            return upgrader;
        }

        private void CalculateRequiredVersion()
        {
            // Picks the entry whose UpgradesTo is largest, using DatabaseVersion's > operator.
            // Aggregate throws InvalidOperationException on an empty dictionary, so at least one
            // upgrader must be registered.
            RequiredVersion = _upgraders.Aggregate((l, r) => l.Value.UpgradesTo > r.Value.UpgradesTo ? l : r)
                                        .Value.UpgradesTo;

            Logger.Debug("UpgradeProcessor.CalculateRequiredVersion(): Required database version: " + RequiredVersion?.ToString());
        }
    }

}
