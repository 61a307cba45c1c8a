/*
 * Implements the Oracle-specific handler operations. It supplies the version and initialization
 * table names and formats script statements with a "/" line after each one. It measures schema
 * size from user_segments and returns either a size or a message. It also checks the session's
 * privileges against the required privilege groups and writes the outcome to the script log.
 * Schema cleaning and task export throw NotSupportedException, and current-user validation always
 * returns false.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Text;
using DBUtility.DatabaseProperties;
using DBUtility.Resources;
using DBUtility.Utilities;

namespace DBUtility.DatabaseHandler
{
    /// <summary>
    /// Handler that implements specific database calls for Oracle databases.
    /// </summary>
    internal class OracleDatabaseHandler : AbstractDatabaseHandler
    {
        #region Constants

        /// <summary>
        /// The maximum Oracle object name length.
        /// </summary>
        public const int MaxObjectNameLength = 30;

        /// <summary>
        /// The name of the directory where the Oracle scripts files are stored.
        /// </summary>
        private const string ScriptsDirectory = "Oracle";

        /// <summary>
        /// Delimiter placed at the end of each statement.
        /// </summary>
        private const string StatementDelimiter = "/";

        /// <summary>
        /// Holds onto the name used to specify what table will be used to verify version records with.
        /// </summary>
        private const string _versionTableName = "TBL_SCHEMA_VERSION";

        /// <summary>
        /// Holds onto the name used to specify what table will be used to verify initialization records with.
        /// </summary>
        private const string _initializedTableName = "TBL_ACTIONS";

        #endregion

        #region Constructor

        /// <summary>
        /// Passes Oracle as the type, a new set of Oracle properties and the "Oracle" scripts
        /// directory to the base handler.
        /// </summary>
        public OracleDatabaseHandler()
            : base(DatabaseType.Oracle, new OracleDatabaseProperties(), ScriptsDirectory)
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Retreives the <see cref="string"/> representing the table name to use to verify existing versions.
        /// </summary>
        public override string VersionTableName
        {
            get { return _versionTableName; }
        }

        /// <summary>
        /// Retreives the <see cref="string"/> representing the table name to use to verify initialization state.
        /// </summary>
        public override string InitializedTableName 
        {
            get { return _initializedTableName; }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Returns true when validation failed or could not be performed, and false when every
        /// group passed or nothing was required. Each inner list is a group of alternatives: a
        /// group passes if any one member is among the session privileges, and every non-empty
        /// group must pass. For example, [[CREATE TABLE],[CREATE VIEW, CREATE ANY VIEW]] against a
        /// session holding CREATE TABLE and CREATE ANY VIEW passes both groups and returns false.
        /// </summary>
        public static bool ValidateUserPrivileges(DatabaseConnection pDatabaseConnection,
            List<List<string>> pRequiredPrivileges)
        {
            if (pDatabaseConnection == null)
                throw new ArgumentNullException("pDatabaseConnection");

            // A null requirement list counts as nothing to check, so it reports success (false)
            // after logging a note.
            if (pRequiredPrivileges == null)
            {
                Logger.Debug("OracleDatabaseHandler.ValidateUserPrivileges(): pRequiredPrivileges is empty, returning.");
                ScriptLog.Comment(DBUtilityStrings.UpgradePreview_NoPrivilegesRequired);
                return false;
            }

            //GetUserPrivileges will return a list of string data of the effective privileges the current user possesses.
            List<string> currentPrivileges = GetUserPrivileges(pDatabaseConnection);

            //If we are unable to resolve the current privileges, we need to log a warning that we are unable to verify privileges.
            if (currentPrivileges == null)
            { 
                Logger.Error("OracleDatabaseHandler.ValidateUserPrivileges(): Failed to obtain any current privileges, unable to verify required privileges.");
                ScriptLog.Comment(DBUtilityStrings.UpgradePreview_FailedToObtainCurrentPrivileges);

                // Being unable to verify is reported the same way as a failed check, so callers
                // treat it as invalid.
                return true;
            }
            else
            {
                bool failedValidation = false;

                foreach (List<string> pPrivilegeGroup in pRequiredPrivileges)
                {
                    // Null or empty groups are skipped and count neither as passed nor failed.
                    if (pPrivilegeGroup == null || pPrivilegeGroup.Count == 0)
                    {
                        Logger.Error("OracleDatabaseHandler.ValidateUserPrivileges(): Encountered a null or empty List in the pRequiredPrivileges list.");
                        continue;
                    }

                    bool passedPrivilegesTest = false;

                    // Accumulates the group's members, separated by the resource separator, for
                    // the failure message. It stops growing at the first match, but a failing
                    // group never matches, so the message always lists every member.
                    string safe = "";

                    foreach (string pPrivilege in pPrivilegeGroup)
                    {
                        if (safe.Length > 0)
                            safe += DBUtilityStrings.UpgradePreview_PrivilegeMatchListSeparator;

                        safe += pPrivilege.ToUpperInvariant();

                        // Only the required name is uppercased; the session privilege strings are
                        // compared exactly as read, so matching relies on them already being
                        // uppercase.
                        if (currentPrivileges.Contains(pPrivilege.ToUpperInvariant()))
                        {
                            passedPrivilegesTest = true;
                            break;
                        }
                    }

                    if (!passedPrivilegesTest)
                    {
                        failedValidation = true;

                        string message = DBUtilityStrings.UpgradePreview_PrivilegeMatchFailedSingular;
                        
                        // The singular or plural wording depends on the size of the group, not on
                        // how many members were checked.
                        if (pPrivilegeGroup.Count > 1)
                        {
                            message = DBUtilityStrings.UpgradePreview_PrivilegeMatchFailedPlural;
                        }

                        // Validation continues after a failure so that every failing group is
                        // logged before the summary.
                        ScriptLog.Comment(String.Format(CultureInfo.CurrentCulture, message, safe));
                    }
                }

                if (failedValidation)
                {
                    // The summary names the user from the connection's handler properties, wrapped
                    // in blank comment lines.
                    string error = String.Format(CultureInfo.CurrentCulture, DBUtilityStrings.UpgradePreview_PrivilegesInvalid,
                        pDatabaseConnection.Handler.DatabaseProperties.UserName);

                    ScriptLog.Comment(String.Empty);
                    ScriptLog.Comment(error);
                    ScriptLog.Comment(String.Empty);
                }
                else
                {
                    ScriptLog.Comment(DBUtilityStrings.UpgradePreview_PrivilegesValid);
                }

                return failedValidation;
            }
        }

        /// <summary>
        /// Null or empty input is returned as is, with no delimiter. Otherwise the base handler
        /// resolves variables first, and the result ends with a line holding only "/". For example,
        /// "DROP TABLE T" becomes "DROP TABLE T", a newline, "/" and a newline.
        /// </summary>
        public override String FormatStatementForScript(string pStatement)
        {
            if (String.IsNullOrEmpty(pStatement))
                return pStatement;

            pStatement = this.ResolveStatementVariables(pStatement);

            StringBuilder statementBuilder = new StringBuilder();
            statementBuilder.Append(pStatement);
            statementBuilder.Append(Environment.NewLine);
            statementBuilder.Append(StatementDelimiter);
            statementBuilder.Append(Environment.NewLine);

            return statementBuilder.ToString();
        }

        /// <summary>
        /// The tuple carries either a size with a null message or a null size with a message, never
        /// both.
        /// </summary>
        public override Tuple<DatabaseSize, string> ResolveDatabaseSize(DatabaseConnection pDatabaseConnection)
        {
            if (pDatabaseConnection == null)
                throw new ArgumentNullException("pDatabaseConnection");

            try
            {
                using (var command = pDatabaseConnection.CreateCommand())
                {
                    command.Connection = pDatabaseConnection.Connection;
                    // Sums the bytes of all segments owned by the connected user. SUM over no rows
                    // yields NULL, which is reported as the no-data message.
                    command.CommandText = "select sum(bytes) from user_segments";

                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            if (reader.IsDBNull(0))
                            {
                                return new Tuple<DatabaseSize, string>(null, 
                                    DBUtilityStrings.DatabaseSizeNoDataOracle);
                            }
                            else
                            {
                                // The sum is read as a decimal, matching Oracle's NUMBER result
                                // type.
                                return new Tuple<DatabaseSize, string>(new DatabaseSize(reader.GetDecimal(0)), null);
                            }
                        }
                        else
                        {
                            return new Tuple<DatabaseSize, string>(null, 
                                DBUtilityStrings.DatabaseSizeNoDataOracle);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure in the command or reader ends up here; the exception is logged and
                // the caller receives only the generic message.
                string error = DBUtilityStrings.DatabaseSizeUnexpectedError;
                Logger.Error(error, ex);
                return new Tuple<DatabaseSize, string>(null, error);
            }
        }
        public override bool ValidateCurrentUser(DatabaseConnection pDatabaseConnection, DatabaseVersion pCurrentVersion)
        {
            // Performs no check and always returns false.
            return false;
        }

        /// <summary>
        /// Query the Oracle system tables to get any applicable user privilege data.
        /// </summary>
        /// <param name="pDatabaseConnection">The database client to use.</param>
        /// <returns>Returns a List of string constants of the privileges of the current session. The list holds only what was read before any query failure.</returns>
        private static List<string> GetUserPrivileges(DatabaseConnection pDatabaseConnection)
        {
            if (pDatabaseConnection == null)
                throw new ArgumentNullException("pDatabaseConnection");

            // The list is created before the query, so a query failure returns whatever rows were
            // read so far, possibly none, rather than null.
            List<string> returnedPrivileges = new List<string>();

            try
            {
                using (var command = pDatabaseConnection.CreateCommand())
                {
                    command.Connection = pDatabaseConnection.Connection;
                    command.CommandText = "SELECT * FROM SESSION_PRIVS";
                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // NULL privilege rows are skipped, so they never reach the comparison
                            // in ValidateUserPrivileges.
                            if (reader.IsDBNull(0))
                            {
                                Logger.Debug("OracleDatabaseHandler.GetUserPrivileges(): Encountered a NULL result for user privilege query. Skipping...");
                                continue;
                            }

                            // Casts the first column to a string; a value of any other type
                            // throws, which is caught below.
                            string returnedPrivilege = (string)reader[0];
                            Logger.DebugFormat("OracleDatabaseHandler.GetUserPrivileges(): Resolved user privilege: {0}", returnedPrivilege);

                            returnedPrivileges.Add(returnedPrivilege);
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                // The exception is logged and swallowed, so callers cannot tell a failed query
                // from a session with no privileges.
                Logger.Error("OracleDatabaseHandler.GetUserPrivileges(): Experienced exception while executing query.", exception);
            }

            return returnedPrivileges;
        }

        public override void CleanSchema(DatabaseConnection pDatabaseConnection)
        {
            // Schema cleaning is not provided for Oracle; callers must not invoke it for this
            // database type.
            throw new NotSupportedException();
        }

        public override void ExportAllAWETasks(DatabaseConnection pDatabaseConnection, String path, bool compress)
        {
            // Task export is not provided for Oracle.
            throw new NotSupportedException();
        }

        #endregion

        #region Fields

        /// <summary>
        /// A single static logger shared by all instances and by the static privilege methods.
        /// </summary>
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(typeof (OracleDatabaseHandler));
        
        #endregion
    }
}
