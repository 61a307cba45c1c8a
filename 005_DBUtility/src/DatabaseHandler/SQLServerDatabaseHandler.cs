/*
 * Implements the SQL Server flavour of the database handler. The constructor binds the base class
 * to the SQL Server type, a SQL Server properties object and the "SQL Server" script folder.
 * Statements written to script files receive a trailing GO line, while statements sent to the
 * database keep the base formatting. Database size is read through sp_spaceused.
 * ValidateCurrentUser writes upgrade-preview comments to ScriptLog by chaining a default-schema
 * check and a db_owner membership check; both rely on small single-value queries that return null
 * or a message tuple rather than throwing. Only a null connection, or a null version in the schema
 * check, raises an exception.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Resources;
using log4net;
using DBUtility.DatabaseProperties;
using DBUtility.Resources;
using DBUtility.Upgrade;
using DBUtility.Utilities;

namespace DBUtility.DatabaseHandler
{
    /// <summary>
    /// The "partner" class to <see cref="SQLServerDatabaseProperties" />.
    /// </summary>
    /// <seealso cref="SQLServerDatabaseProperties" />
    /// <seealso cref="AbstractDatabaseHandler" />
    internal partial class SQLServerDatabaseHandler : AbstractDatabaseHandler
    {
        #region Logging
        /// <summary>
        /// This logger is separate from the base class logger, so entries from this file are
        /// attributed to SQLServerDatabaseHandler.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(typeof(SQLServerDatabaseHandler));
        #endregion

        /// <summary>
        /// This matches SQL Server's 128-character limit for identifiers.
        /// </summary>
        public const int MaxObjectNameLength = 128;
        public const int MaxHostnameLength = 255;
        /// <summary>
        /// Passed to the base class as ScriptsSubdirectory, the folder name under which SQL Server
        /// scripts are sought.
        /// </summary>
        private const string ScriptsDirectory = "SQL Server";
        /// <summary>
        /// GO is recognised by SQL Server client tools as a batch separator and is not T-SQL, so
        /// only script output gets it.
        /// </summary>
        private const string StatementDelimiter = "GO";
        /// <summary>
        /// Returned by the VersionTableName and InitializedTableName overrides in place of the base
        /// class's empty strings.
        /// </summary>
        private const string _versionTableName = "tbl_Schema_Version";
        private const string _initializedTableName = "tbl_Actions";

        /// <summary>
        /// Each instance creates its own SQLServerDatabaseProperties, which stays empty until
        /// InitializeProperties is called.
        /// </summary>
        public SQLServerDatabaseHandler()
            : base(DatabaseType.SQLServer, new SQLServerDatabaseProperties(), ScriptsDirectory)
        {
            //Nothing else to do.
        }

        public override string VersionTableName { get { return _versionTableName; } }
        public override string InitializedTableName { get { return _initializedTableName; } }

        #region Implemented interface members

        #region IDatabaseHandler

        #region FormatStatementForScript
        /// <summary>
        /// Null or empty input comes back unchanged with no separator. Otherwise the statement is
        /// resolved and followed by a newline, "GO" and a newline, so "DROP TABLE x" is written as
        /// three lines ending in GO.
        /// </summary>
        public override string FormatStatementForScript(string pStatement)
        {
            if (String.IsNullOrEmpty(pStatement))
            {
                return pStatement;
            }

            // The call is explicitly to the base class, so "&SchemaName" substitution matches what
            // FormatStatementForDatabase does.
            pStatement = base.ResolveStatementVariables(pStatement);

            var sb = new System.Text.StringBuilder();
            sb.Append(pStatement);
            sb.Append(Environment.NewLine);
            sb.Append(StatementDelimiter);
            sb.Append(Environment.NewLine);

            return sb.ToString();
        }
        #endregion

        #region ResolveDatabaseSize
        /// <summary>
        /// On success the tuple holds a parsed DatabaseSize and a null message; on any other
        /// outcome it holds null and a message.
        /// </summary>
        public override Tuple<DatabaseSize, string> ResolveDatabaseSize(DatabaseConnection pDatabaseConnection)
        {
            #region Sanity Checks
            if (pDatabaseConnection == null)
            {
                throw new ArgumentNullException("pDatabaseConnection");
            }
            #endregion

            try
            {
                using (DbCommand databaseSizeCommand = pDatabaseConnection.CreateCommand())
                {
                    databaseSizeCommand.Connection = pDatabaseConnection.Connection;
                    // With no arguments, sp_spaceused first returns a single row of database_name,
                    // database_size and unallocated space for the current database.
                    databaseSizeCommand.CommandText = "EXEC sp_spaceused";

                    using (DbDataReader databaseSizeReader = databaseSizeCommand.ExecuteReader())
                    {
                        if (databaseSizeReader.Read())
                        {
                            // Ordinal 1 is database_size, a text value such as "24.50 MB"; a NULL
                            // there is reported as no data.
                            if (databaseSizeReader.IsDBNull(1))
                            {
                                return new Tuple<DatabaseSize, string>(null, DBUtilityStrings.DatabaseSizeNoDataSQLServer);
                            }
                            // The value is cast to String because sp_spaceused returns the size as
                            // text with a unit, which DatabaseSize.ParseDatabaseSize interprets.
                            return new Tuple<DatabaseSize, string>(DatabaseSize.ParseDatabaseSize((String)databaseSizeReader[1]), null);
                        }
                        // Reached only when the procedure returns no row at all.
                        return new Tuple<DatabaseSize, string>(null, DBUtilityStrings.DatabaseSizeNoDataSQLServer);
                    }
                }
            }
            catch (System.Exception e)
            {

                // Failures are logged with the exception and reported through the tuple, so
                // callers only have to check Item1 for null.
                string errorString = DBUtilityStrings.DatabaseSizeUnexpectedError;
                Logger.Error(errorString, e);
                return new Tuple<DatabaseSize, string>(null, errorString);
            }
        }
        #endregion

        #region ValidateCurrentUser
        /// <summary>
        /// Given the supplied <param name="pDatabaseConnection" />, this method will generate
        /// a set of <see cref="ScriptLog.Comment" />s which assess whether the user has the proper
        /// schema/role/permissions to complete an upgrade.
        /// </summary>
        /// <param name="pDatabaseConnection"><see cref="DatabaseConnection" /> to assess user privileges against</param>
        /// <param name="pCurrentVersion"><see cref="DatabaseVersion" /> that the database is currently at</param>
        /// <returns>value representing whether any of the checks determine that the user does not have the specified privilieges</returns>
        public override bool ValidateCurrentUser(DatabaseConnection pDatabaseConnection, DatabaseVersion pCurrentVersion)
        {
            // Starting from false lets the OR chain below return true exactly when at least one
            // check reports a failure.
            const bool returnValue = false;

            #region Sanity Checks
            if (pDatabaseConnection == null)
            {
                throw new ArgumentNullException("pDatabaseConnection");
            }
            #endregion

            // The blank comment separates this verification block from earlier script output.
            ScriptLog.Comment(String.Empty);
            ScriptLog.Comment(DBUtilityStrings.UpgradePreview_VerifyingState);
            // The non-short-circuit | guarantees that both checks run and both write their
            // comments even when the first one fails. Operands are evaluated left to right, so the
            // schema comment precedes the privilege comment. For example, false | false | true
            // yields true.
            return returnValue | ValidateUserSchema(pDatabaseConnection, pCurrentVersion) | ValidateUserPrivileges(pDatabaseConnection);
        }
        #endregion

        #region ValidateUserSchema
        /// <summary>
        /// Returns true when the check fails, and writes exactly one ScriptLog comment unless the
        /// version gate below returns early.
        /// </summary>
        private static bool ValidateUserSchema(DatabaseConnection pDatabaseConnection, DatabaseVersion pCurrentVersion)
        {
            #region Sanity Checks
            if (pDatabaseConnection == null)
            {
                throw new ArgumentNullException("pDatabaseConnection");
            }

            if (pCurrentVersion == null)
            {
                throw new ArgumentNullException("pCurrentVersion");
            }
            #endregion

            bool validationFailed;
            string returnValue;

            #region Verify Minimum Version
            // Databases older than DBOSchemaUpgrader.DBOUpgradesTo skip this check entirely and
            // count as passing, without writing a comment.
            if (pCurrentVersion < DBOSchemaUpgrader.DBOUpgradesTo)
            {
                Logger.DebugFormat("SQLServerDatabaseHandler.ValidateUserSchema(): Database has not yet been upgraded to version {0}, skipping dbo schema check.", DBOSchemaUpgrader.DBOUpgradesTo);
                return false;
            }
            #endregion

            #region Resolve User's Default Schema
            // Item1 is the schema name; when it is null, Item2 explains why.
            Tuple<string, string> userSchemaTuple = ResolveDefaultSchemaForUser(pDatabaseConnection);

            // A missing or unreadable default schema counts as a failure, and its explanatory
            // message becomes the comment.
            if (userSchemaTuple.Item1 == null)
            {
                returnValue = userSchemaTuple.Item2;
                validationFailed = true;
            }
            else if (userSchemaTuple.Item1.Equals("dbo", StringComparison.OrdinalIgnoreCase))
            {
                // The comparison ignores case, so "DBO" also passes.
                returnValue = DBUtilityStrings.UpgradePreview_DefaultSchemaIsDBO;
                validationFailed = false;
            }
            else
            {
                //Defer to local variable for populating placeholders
                string nonDBOUsernamePlaceholder = ResolveCurrentDatabaseName(pDatabaseConnection);
                // When the name lookup returns null or an empty string, a resource placeholder
                // takes its place so the message is still complete.
                if (String.IsNullOrEmpty(nonDBOUsernamePlaceholder))
                {
                    nonDBOUsernamePlaceholder = DBUtilityStrings.UpgradePreview_DatabaseNamePlaceholder;
                }

                // ResolveCurrentUsername returns null on any query problem, which also falls back
                // to a placeholder.
                string nonDBOUserNameUsernamePlaceholder = ResolveCurrentUsername(pDatabaseConnection);
                if (String.IsNullOrEmpty(nonDBOUserNameUsernamePlaceholder))
                {
                    nonDBOUserNameUsernamePlaceholder = DBUtilityStrings.UpgradePreview_UsernamePlaceholder;
                }

                // The message receives the actual schema, the database name and the user name, in
                // that order, as its three format arguments.
                returnValue = String.Format(CultureInfo.CurrentCulture, DBUtilityStrings.UpgradePreview_DefaultSchemaIsNotDBO,
                    userSchemaTuple.Item1, nonDBOUsernamePlaceholder, nonDBOUserNameUsernamePlaceholder);
                validationFailed = true;
            }

            // Written for all three outcomes, so the preview always shows the result of the check.
            ScriptLog.Comment(returnValue);
            #endregion

            return validationFailed;
        }
        #endregion

        #region ValidateUserPrivileges
        /// <summary>
        /// Mirrors ValidateUserSchema: true means failure, and one comment is always written.
        /// </summary>
        private static bool ValidateUserPrivileges(DatabaseConnection pDatabaseConnection)
        {
            #region Sanity Checks
            if (pDatabaseConnection == null)
            {
                throw new ArgumentNullException("pDatabaseConnection");
            }
            #endregion

            bool validationFailed;
            string resultMessage;

            #region Resolve User's DB_OWNER Permission
            // Item1 is null when membership could not be determined, in which case Item2 carries
            // the reason.
            Tuple<bool?, string> isCurrentUserDBOwnerTuple = ResolveIsCurrentUserDbOwner(pDatabaseConnection);

            // An unknown membership state is treated as a failure rather than a pass.
            if (isCurrentUserDBOwnerTuple.Item1 == null)
            {
                resultMessage = isCurrentUserDBOwnerTuple.Item2;
                validationFailed = true;
            }
            else if (isCurrentUserDBOwnerTuple.Item1.Value)
            {
                resultMessage = DBUtilityStrings.UpgradePreview_IsDBOwner;
                validationFailed = false;
            }
            else
            {
                //Defer to local variable for populating placeholders
                string nonDBOUsernamePlaceholder = ResolveCurrentDatabaseName(pDatabaseConnection);
                // As in the schema check, null or empty names are replaced by placeholders before
                // formatting.
                if (String.IsNullOrEmpty(nonDBOUsernamePlaceholder))
                {
                    nonDBOUsernamePlaceholder = DBUtilityStrings.UpgradePreview_DatabaseNamePlaceholder;
                }

                string nonDBOUserNameUsernamePlaceholder = ResolveCurrentUsername(pDatabaseConnection);
                if (String.IsNullOrEmpty(nonDBOUserNameUsernamePlaceholder))
                {
                    nonDBOUserNameUsernamePlaceholder = DBUtilityStrings.UpgradePreview_UsernamePlaceholder;
                }

                // This message takes only two arguments, the database name followed by the user
                // name.
                resultMessage = String.Format(CultureInfo.CurrentCulture, DBUtilityStrings.UpgradePreview_IsNotDBOwner,
                    nonDBOUsernamePlaceholder, nonDBOUserNameUsernamePlaceholder);
                validationFailed = true;
            }

            // The comment is written after the message has been chosen, so the preview records the
            // outcome of whichever branch ran.
            ScriptLog.Comment(resultMessage);
            #endregion

            return validationFailed;
        }
        #endregion

        #region ResolveDefaultSchemaForUser
        /// <summary>
        /// Item1 is the current user's default schema, or Item2 gives a message when there is none
        /// or the query fails.
        /// </summary>
        private static Tuple<string, string> ResolveDefaultSchemaForUser(DatabaseConnection pDatabaseConnection)
        {
            #region Sanity Checks
            if (pDatabaseConnection == null)
            {
                throw new ArgumentNullException("pDatabaseConnection");
            }
            #endregion

            try
            {
                using (DbCommand defaultSchemaCommand = pDatabaseConnection.CreateCommand())
                {
                    defaultSchemaCommand.Connection = pDatabaseConnection.Connection;
                    // UPPER on both sides makes the principal-name match case-insensitive.
                    defaultSchemaCommand.CommandText = "SELECT default_schema_name FROM sys.database_principals WHERE UPPER(name) = UPPER(USER_NAME())";
                    // Other queries in this file leave CommandType at its default; this one sets
                    // Text explicitly.
                    defaultSchemaCommand.CommandType = CommandType.Text;

                    using (DbDataReader defaultSchemaReader = defaultSchemaCommand.ExecuteReader())
                    {
                        if (defaultSchemaReader.Read())
                        {
                            // A principal with no default schema returns NULL here, which is
                            // reported the same way as a missing row.
                            if (defaultSchemaReader.IsDBNull(0))
                            {
                                return new Tuple<string, string>(null, DBUtilityStrings.UpgradePreview_DefaultSchemaNoData);
                            }
                            // The value is returned as-is; the caller compares it with "dbo"
                            // case-insensitively.
                            return new Tuple<string, string>((string)defaultSchemaReader[0], null);
                        }
                        // No matching principal row is reported with the same no-data message as a
                        // NULL value.
                        return new Tuple<string, string>(null, DBUtilityStrings.UpgradePreview_DefaultSchemaNoData);
                    }
                }
            }
            catch (System.Exception e)
            {
                // Query errors are logged with the exception and returned as Item2, so
                // ValidateUserSchema can show them as a comment.
                string unexpectedError = DBUtilityStrings.UpgradePreview_DefaultSchemaUnexpectedError;
                Logger.Error(unexpectedError, e);
                return new Tuple<string, string>(null, unexpectedError);
            }
        }
        #endregion

        #region ResolveIsCurrentUserDBOwner
        /// <summary>
        /// Yields true or false for db_owner membership, or null with a message when membership is
        /// unknown.
        /// </summary>
        private static Tuple<bool?, string> ResolveIsCurrentUserDbOwner(DatabaseConnection pDatabaseConnection)
        {
            #region Sanity Checks
            if (pDatabaseConnection == null)
            {
                throw new ArgumentNullException("pDatabaseConnection");
            }
            #endregion

            try
            {
                using (DbCommand defaultSchemaCommand = pDatabaseConnection.CreateCommand())
                {
                    defaultSchemaCommand.Connection = pDatabaseConnection.Connection;
                    // IS_MEMBER returns 1 for a member, 0 for a non-member, or NULL when the role
                    // is not valid.
                    defaultSchemaCommand.CommandText = "SELECT IS_MEMBER ('db_owner')";

                    using (DbDataReader defaultSchemaReader = defaultSchemaCommand.ExecuteReader())
                    {
                        if (defaultSchemaReader.Read())
                        {
                            // A NULL result leaves membership unknown, so the no-data message is
                            // returned instead of a false result.
                            if (defaultSchemaReader.IsDBNull(0))
                            {
                                return new Tuple<bool?, string>(null, DBUtilityStrings.UpgradePreview_IsDBOwnerNoData);
                            }

                            // The result is cast to Int32 because IS_MEMBER returns int; any value
                            // other than 1 is treated as not a member.
                            if (((Int32)defaultSchemaReader[0]) == 1)
                            {
                                return new Tuple<bool?, string>(true, null);
                            }
                            return new Tuple<bool?, string>(false, null);
                        }
                        // Reached only if the SELECT yields no row.
                        return new Tuple<bool?, string>(null, DBUtilityStrings.UpgradePreview_IsDBOwnerNoData);
                    }
                }
            }
            catch (System.Exception e)
            {
                string unexpectedError = DBUtilityStrings.UpgradePreview_IsDBOwnerUnexpectedError;
                Logger.Error(unexpectedError, e);
                return new Tuple<bool?, string>(null, unexpectedError);
            }
        }
        #endregion

        #region ResolveCurrentUsername
        /// <summary>
        /// Returns the database user name for the connection, or null on any problem; callers
        /// substitute a placeholder in that case.
        /// </summary>
        private static string ResolveCurrentUsername(DatabaseConnection pDatabaseConnection)
        {
            #region Sanity Checks
            if (pDatabaseConnection == null)
            {
                throw new ArgumentNullException("pDatabaseConnection");
            }
            #endregion

            try
            {
                using (DbCommand defaultSchemaCommand = pDatabaseConnection.CreateCommand())
                {
                    defaultSchemaCommand.Connection = pDatabaseConnection.Connection;
                    // USER_NAME() with no argument gives the database-level user of the current
                    // connection, which can differ from the login name.
                    defaultSchemaCommand.CommandText = "SELECT USER_NAME()";

                    using (DbDataReader defaultSchemaReader = defaultSchemaCommand.ExecuteReader())
                    {
                        if (defaultSchemaReader.Read())
                        {
                            if (defaultSchemaReader.IsDBNull(0))
                            {
                                // Problems are only logged as warnings here, since the result is
                                // used just to fill message placeholders.
                                Logger.Warn("SQLServerDatabaseHandler.ResolveCurrentUsername(): Received NULL result for query.");
                                return null;
                            }
                            return (string)defaultSchemaReader[0];
                        }
                        // An empty result set is logged separately from a NULL value so the two
                        // cases can be told apart in the log.
                        Logger.Warn("SQLServerDatabaseHandler.ResolveCurrentUsername(): No read results for query.");
                        return null;
                    }
                }
            }
            catch (System.Exception e)
            {
                // Exceptions are swallowed after logging so that a failed name lookup cannot abort
                // the validation it supports.
                Logger.Error("SQLServerDatabaseHandler.ResolveCurrentUsername(): Experienced exception while executing query.", e);
                return null;
            }
        }
        #endregion

        #region ResolveCurrentDatabaseName
        /// <summary>
        /// Uses the same null-on-failure convention as ResolveCurrentUsername, for the current
        /// database name.
        /// </summary>
        private static string ResolveCurrentDatabaseName(DatabaseConnection pDatabaseConnection)
        {
            #region Sanity Checks
            if (pDatabaseConnection == null)
            {
                throw new ArgumentNullException("pDatabaseConnection");
            }
            #endregion

            try
            {
                using (DbCommand defaultSchemaCommand = pDatabaseConnection.CreateCommand())
                {
                    defaultSchemaCommand.Connection = pDatabaseConnection.Connection;
                    // DB_NAME() with no argument returns the name of the database the connection
                    // is currently using.
                    defaultSchemaCommand.CommandText = "SELECT DB_NAME()";

                    using (DbDataReader defaultSchemaReader = defaultSchemaCommand.ExecuteReader())
                    {
                        if (defaultSchemaReader.Read())
                        {
                            if (defaultSchemaReader.IsDBNull(0))
                            {
                                Logger.Warn("SQLServerDatabaseHandler.ResolveCurrentDatabaseName(): Received NULL result for query.");
                                return null;
                            }
                            // The string is used directly as the database-name placeholder in both
                            // validation messages.
                            return (string)defaultSchemaReader[0];
                        }
                        Logger.Warn("SQLServerDatabaseHandler.ResolveCurrentDatabaseName(): No read results for query.");
                        return null;
                    }
                }
            }
            catch (System.Exception e)
            {
                // Returning null lets the callers fall back to the placeholder text instead of
                // failing the preview.
                Logger.Error("SQLServerDatabaseHandler.ResolveCurrentDatabaseName(): Experienced exception while executing query.", e);
                return null;
            }
        }
        #endregion

        #endregion
        #endregion
    }
}
