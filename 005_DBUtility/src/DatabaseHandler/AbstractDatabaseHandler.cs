/*
 * Provides the shared base for database-specific handlers. It holds the database type, the
 * properties object and the scripts subdirectory that a subclass passes in, and it looks up SQL
 * text in the DBUtilityStrings resources, trying a type-specific key before a generic one. Before
 * a statement is scripted or executed, it substitutes the statement variables. It also queries the
 * earliest socket-connection timestamp and always answers with a tuple holding either a value or a
 * message; database errors do not propagate. Subclasses supply user validation, size lookup,
 * export and schema cleanup, and may override the table names and statement formatting.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Resources;
using System.Reflection;
using log4net;
using DBUtility.DatabaseProperties;
using DBUtility.Resources;
using DBUtility.Utilities;

namespace DBUtility.DatabaseHandler
{
    /// <summary>
    /// Base implementation of a database handler.  All database-specific handlers will extend
    /// this class to provide any additional implementations.
    /// </summary>
    /// <seealso cref="IDatabaseHandler" />
    internal abstract class AbstractDatabaseHandler : IDatabaseHandler
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(AbstractDatabaseHandler));
        /// <summary>
        /// Reads the compiled DBUtilityStrings resources in this assembly; GetTypedResource uses it
        /// to look up SQL text by key.
        /// </summary>
        private static readonly ResourceManager ResourceManager = new ResourceManager("DBUtility.Resources.DBUtilityStrings", Assembly.GetExecutingAssembly());


        #region Constructors
        /// <summary>
        /// Subclasses call this with their own type, properties object and script folder name; the
        /// values are fixed after construction apart from ScriptsSubdirectory, which subclasses may
        /// reassign.
        /// </summary>
        protected AbstractDatabaseHandler(DatabaseType pDatabaseType, IDatabaseProperties pDatabaseProperties, string pScriptsSubdirectory)
        {
            DatabaseType = pDatabaseType;
            DatabaseProperties = pDatabaseProperties;
            ScriptsSubdirectory = pScriptsSubdirectory;
        }
        #endregion

        /// <summary>
        /// Specifies the name of the <see cref="DatabaseVersion" /> storage table.
        /// </summary>
        public virtual string VersionTableName { get { return String.Empty; } }

        /// <summary>
        /// Like VersionTableName, this defaults to String.Empty until a subclass overrides it with
        /// a real table name.
        /// </summary>
        public virtual string InitializedTableName { get { return String.Empty; } }

        #region Implemented interface members

        /// <summary>
        /// ResolveOldestTransaction checks that this table exists and names it in its messages; the
        /// query text repeats the same name literally.
        /// </summary>
        private const string OldestTransactionTableName = "tbl_SocketConnections";
        
        #region IDatabaseHandler
        public DatabaseType DatabaseType { get; private set; }
        public IDatabaseProperties DatabaseProperties { get; private set; }

        public string ScriptsSubdirectory { get; protected set; }

        /// <summary>
        /// Hands the parsed command-line options to the properties object, which must happen before
        /// its connection values or UserName are relied on.
        /// </summary>
        public void InitializeProperties(DBUtilityOptions pOptions, DatabaseType pDatabaseType)
        {
            Logger.Debug("DefaultDatabaseHandler.InitializedProperties(): BEGIN.");

            DatabaseProperties.InitializeProperties(pOptions, pDatabaseType);
        }

        #region GetTypedResource

        public string GetTypedResource(SqlCommand pCommand)
        {
            return GetTypedResource(pCommand.ToString());
        }

        /// <summary>
        /// Returns the type-specific text when it exists, else the generic text, else null. For
        /// example, DatabaseType.SQLServer with SqlCommand.TableExists looks up
        /// "SQLServer_TableExists" first and then "TableExists".
        /// </summary>
        public string GetTypedResource(string pId)
        {
            // The leading empty string forces string concatenation, so the enum is rendered by
            // name, for example "SQLServer_DBExists".
            string sqlCommandKey = "" + DatabaseType + "_" + pId;

            string resourceString = ResourceManager.GetString(sqlCommandKey);
            // ResourceManager.GetString returns null for a missing key, which triggers the
            // fallback to the untyped key.
            if (resourceString == null)
            {
                sqlCommandKey = pId;
                resourceString = ResourceManager.GetString(sqlCommandKey);
            }
            Logger.Debug("DefaultDatabaseHandler.GetTypedResource(): " + sqlCommandKey + "=" + resourceString);
            return resourceString;
        }

        #endregion

        #region FormatStatementForScript
        /// <summary>
        /// The base version only resolves variables; the SQL Server handler overrides it to also
        /// append a batch separator, while FormatStatementForDatabase stays variable-only.
        /// </summary>
        public virtual string FormatStatementForScript(string pStatement)
        {
            if (String.IsNullOrEmpty(pStatement))
            {
                return pStatement;
            }

            pStatement = ResolveStatementVariables(pStatement);

            return pStatement;
        }
        #endregion

        #region FormatStatementForDatabase
        public virtual string FormatStatementForDatabase(string pStatement)
        {
            if (String.IsNullOrEmpty(pStatement))
            {
                return pStatement;
            }

            pStatement = ResolveStatementVariables(pStatement);

            return pStatement;
        }
        #endregion

        #region ResolveOldestTransaction
        /// <summary>
        /// Item1 holds the oldest Time_stamp, or Item2 holds a reason it could not be found. Only a
        /// null connection throws.
        /// </summary>
        public Tuple<DateTime?, string> ResolveOldestTransaction(DatabaseConnection pDatabaseConnection)
        {
            #region Sanity Checks
            if (pDatabaseConnection == null)
            {
                throw new ArgumentNullException("pDatabaseConnection");
            }
            #endregion

            // Checking first avoids running the query against a database that lacks the table, and
            // reports that case with its own message.
            if (!pDatabaseConnection.TableExists(OldestTransactionTableName))
            {
                return new Tuple<DateTime?, string>(null, String.Format(CultureInfo.CurrentCulture, DBUtilityStrings.OldestTransactionTableDoesNotExist, OldestTransactionTableName));
            }

            try
            {
                using (DbCommand oldestTransactionCommand = pDatabaseConnection.CreateCommand())
                {
                    oldestTransactionCommand.Connection = pDatabaseConnection.Connection;
                    oldestTransactionCommand.CommandText = "SELECT MIN(Time_stamp) FROM tbl_SocketConnections";

                    using (DbDataReader oldestTransactionReader = oldestTransactionCommand.ExecuteReader())
                    {
                        if (oldestTransactionReader.Read())
                        {
                            // MIN over an empty table still returns one row whose value is NULL,
                            // so an empty table reaches the no-data message here.
                            if (oldestTransactionReader.IsDBNull(0))
                            {
                                return new Tuple<DateTime?, string>(null, String.Format(CultureInfo.CurrentCulture, DBUtilityStrings.OldestTransactionNoData, OldestTransactionTableName));
                            }
                            return new Tuple<DateTime?, string>(oldestTransactionReader.GetDateTime(0), null);
                        }
                        return new Tuple<DateTime?, string>(null, String.Format(CultureInfo.CurrentCulture, DBUtilityStrings.OldestTransactionNoData, OldestTransactionTableName));
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any failure in creating, running or reading the command is logged with its
                // exception and turned into a message for the caller.
                string errorMessage = String.Format(CultureInfo.CurrentCulture, DBUtilityStrings.OldestTransactionUnexpectedError, OldestTransactionTableName);
                Logger.Error(errorMessage, e);
                return new Tuple<DateTime?, string>(null, errorMessage);
            }
        }
        #endregion
        #endregion
        #endregion

        #region Resolve Statement Variables
        protected string ResolveStatementVariables(string pStatement)
        {
            if (String.IsNullOrEmpty(pStatement))
            {
                return pStatement;
            }

            // Every "&SchemaName" token becomes the configured user name. For example, "SELECT *
            // FROM &SchemaName.tbl_Actions" with user name "app" becomes "SELECT * FROM
            // app.tbl_Actions".
            pStatement = pStatement.Replace("&SchemaName", DatabaseProperties.UserName);

            return pStatement;
        }
        #endregion

        #region IDatabaseHandler

        /// <summary>
        /// Given the supplied <param name="pDatabaseConnection" />, this method will generate
        /// a set of <see cref="ScriptLog.Comment" />s which assess whether the user has the proper
        /// schema/role/permissions to complete an upgrade.
        /// </summary>
        /// <param name="pDatabaseConnection"><see cref="DatabaseConnection" /> to assess user privileges against</param>
        /// <param name="pCurrentVersion"><see cref="DatabaseVersion" /> that the database is currently at</param>
        /// <returns>value representing whether any of the checks determine that the user does not have the specified privilieges</returns>
        public abstract bool ValidateCurrentUser(DatabaseConnection pDatabaseConnection, DatabaseVersion pCurrentVersion);

        #region ResolveDatabaseSize
        public abstract Tuple<DatabaseSize, string> ResolveDatabaseSize(DatabaseConnection pDatabaseConnection);
        #endregion

        public abstract void ExportAllAWETasks(DatabaseConnection pDatabaseConnection, string path, bool compress);

        public abstract void CleanSchema(DatabaseConnection pDatabaseConnection);

        #endregion
    }
}
