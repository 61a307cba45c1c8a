using System;
using System.Data.Common;
using System.Globalization;
using System.IO;
using DBUtility.DatabaseHandler;
using DBUtility.Exception;
using DBUtility.Resources;
using log4net;

namespace DBUtility
{
    /// <summary>
    /// An open connection to the database of a handler. The provider is found by the handler's
    /// invariant provider name through <see cref="DbProviderFactories" />.
    /// </summary>
    public class DatabaseConnection
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(DatabaseConnection));

        // When set, statements are written here for a script instead of being executed.
        private readonly TextWriter _scriptWriter;

        internal DatabaseConnection(IDatabaseHandler pHandler)
        {
            Handler = pHandler;
        }

        private DatabaseConnection(DatabaseConnection pConnection, TextWriter pScriptWriter)
        {
            Handler = pConnection.Handler;
            Connection = pConnection.Connection;
            _scriptWriter = pScriptWriter;
        }

        public IDatabaseHandler Handler { get; private set; }

        public DatabaseType DatabaseType { get { return Handler.DatabaseType; } }

        public DbConnection Connection { get; private set; }

        /// <summary>
        /// The script log of the connection; the upgrade sets it to null.
        /// </summary>
        public TextWriter ScriptLog { get; set; }

        internal void Open()
        {
            string providerName = Handler.DatabaseProperties.ProviderName;
            try
            {
                DbProviderFactory factory = DbProviderFactories.GetFactory(providerName);
                Connection = factory.CreateConnection();
                Connection.ConnectionString = Handler.DatabaseProperties.ConnectionString;
                Connection.Open();
            }
            catch (System.Exception ex)
            {
                throw new DBUtilityException(DBUtilityErrorType.DatabaseConnectionFailed,
                    string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.DatabaseConnectionFailedErrorMessage,
                        Handler.DatabaseProperties.DisplayableConnectionString, providerName), ex);
            }
            Logger.Debug("DatabaseConnection.Open(): Connected: " + Handler.DatabaseProperties.DisplayableConnectionString);
        }

        internal void Close()
        {
            if (Connection != null && _scriptWriter == null)
            {
                Connection.Dispose();
            }
            Connection = null;
        }

        /// <summary>
        /// A connection that reads from this one's database but writes every statement it is given
        /// to <paramref name="pScriptWriter" /> and executes none.
        /// </summary>
        internal DatabaseConnection CreateScriptConnection(TextWriter pScriptWriter)
        {
            return new DatabaseConnection(this, pScriptWriter);
        }

        public DbCommand CreateCommand()
        {
            return Connection.CreateCommand();
        }

        public bool TableExists(string pTableName)
        {
            return Convert.ToInt64(ExecuteScalar(Handler.GetTypedResource(SqlCommand.TableExists), "TableName", pTableName), CultureInfo.InvariantCulture) > 0;
        }

        /// <summary>
        /// True when the table has at least one row; for types without a TableHasRows statement, true.
        /// </summary>
        internal bool TableHasRows(string pTableName)
        {
            string statement = Handler.GetTypedResource(SqlCommand.TableHasRows);
            return statement == null
                || Convert.ToInt64(ExecuteScalar(string.Format(CultureInfo.InvariantCulture, statement, pTableName), null, null), CultureInfo.InvariantCulture) > 0;
        }

        public int ExecuteNonQuery(string pStatement)
        {
            return ExecuteNonQuery(pStatement, null, null);
        }

        /// <summary>
        /// Executes a statement with at most one named parameter (written @Name, or :Name on Oracle).
        /// On a script connection the statement is written with the value in place instead.
        /// </summary>
        internal int ExecuteNonQuery(string pStatement, string pParameterName, object pValue)
        {
            if (_scriptWriter != null)
            {
                if (pParameterName != null)
                {
                    pStatement = pStatement.Replace(ParameterMarker(pParameterName), "'" + Convert.ToString(pValue, CultureInfo.InvariantCulture).Replace("'", "''") + "'");
                }
                _scriptWriter.Write(Handler.FormatStatementForScript(pStatement));
                return 0;
            }
            using (DbCommand command = CreateCommand(pStatement, pParameterName, pValue))
            {
                Logger.Debug("DatabaseConnection.ExecuteNonQuery(): " + command.CommandText);
                return command.ExecuteNonQuery();
            }
        }

        internal object ExecuteScalar(string pStatement, string pParameterName, object pValue)
        {
            using (DbCommand command = CreateCommand(pStatement, pParameterName, pValue))
            {
                return command.ExecuteScalar();
            }
        }

        private DbCommand CreateCommand(string pStatement, string pParameterName, object pValue)
        {
            DbCommand command = CreateCommand();
            command.Connection = Connection;
            command.CommandText = Handler.FormatStatementForDatabase(pStatement);
            if (pParameterName != null)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = DatabaseType == DatabaseType.Oracle ? pParameterName : ParameterMarker(pParameterName);
                parameter.Value = pValue ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }

        private string ParameterMarker(string pParameterName)
        {
            return (DatabaseType == DatabaseType.Oracle ? ":" : "@") + pParameterName;
        }

        public override string ToString()
        {
            return DatabaseType + " " + Handler.DatabaseProperties.DisplayableConnectionString + (_scriptWriter != null ? " (script)" : string.Empty);
        }
    }
}
