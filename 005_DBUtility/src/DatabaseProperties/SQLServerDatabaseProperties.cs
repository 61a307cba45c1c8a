/*
 * Builds the connection settings for a SQL Server database. After the base class reads the shared
 * options, it limits the database and application names to 128 characters, requires and parses an
 * authentication type, and requires a user name for SQL Server authentication. It then assembles
 * the connection string with SqlConnectionStringBuilder from the server, optional instance and
 * port, database, credentials or integrated security, timeout and application name. A full
 * connection string in the options makes the base class store it as is, and every later check here
 * is skipped.
 */
namespace DBUtility.DatabaseProperties
{
    using System;
    using System.Data.SqlClient;

    using log4net;

    using Exception;
    using Resources;

    /// <summary>
    /// Class that encapsulates the information needed to connect to a SQL Server database.
    /// </summary>
    internal class SQLServerDatabaseProperties : AbstractDatabaseProperties
    {
        private const string SQLServerProviderName = "System.Data.SqlClient";

        private static readonly ILog Logger = LogManager.GetLogger(typeof(SQLServerDatabaseProperties));

        // Name of the database.
        private string _databaseName;

        // Name of the application.
        private string _applicationName;

        // The authentication type.
        private AuthenticationType _authenticationType;

        /// <summary>
        /// Initializes a new instance of the SQLServerDatabaseProperties class.
        /// </summary>
        public SQLServerDatabaseProperties()
        {
            this.ProviderName = SQLServerProviderName;
        }

        /// <summary>
        /// Initializes the SQLServerDatabaseProperties instance.
        /// </summary>
        /// <param name="pOptions">Command-line options.</param>
        /// <param name="pDatabaseType">The database type.</param>
        public override void InitializeProperties(DBUtilityOptions pOptions, DatabaseType pDatabaseType)
        {
            Logger.Debug($"SQLServerDatabaseProperties.InitializeProperties(): BEGIN.");

            if (pOptions == null)
            {
                throw new ArgumentNullException("pOptions");
            }

            base.InitializeProperties(pOptions, pDatabaseType);

            // A full connection string was supplied, so the names, authentication type and user
            // name are neither checked nor used.
            if (this.ConnectionString != null)
            {
                return;
            }

            this._databaseName = pOptions.GetOption(DBUtilityOption.DatabaseName);

            if ((this._databaseName != null) && (this._databaseName.Length > 128))
            {
                throw new DBUtilityException(DBUtilityErrorType.InvalidCommandLineArguments, string.Format(System.Globalization.CultureInfo.CurrentCulture, DBUtilityStrings.DatabaseNameTooLongErrorMessage, DBUtilityOption.DatabaseName.GetCommandLineArgument(), 128));
            }

            this._applicationName = pOptions.GetOption(DBUtilityOption.ApplicationName);

            if ((this._applicationName != null) && (this._applicationName.Length > 128))
            {
                throw new DBUtilityException(DBUtilityErrorType.InvalidCommandLineArguments, string.Format(System.Globalization.CultureInfo.CurrentCulture, DBUtilityStrings.ApplicationNameTooLongErrorMessage, DBUtilityOption.ApplicationName.GetCommandLineArgument(), 128));
            }

            // Parsing ignores case, so "windows" and "Windows" both give
            // AuthenticationType.Windows. Text that is not an enum member ends up as a
            // DBUtilityException about the authentication type, with the parse error kept as its
            // inner exception.
            var authenticationTypeValue = GetRequiredOption(pOptions, DBUtilityOption.AuthenticationType);

            try
            {
                this._authenticationType = (AuthenticationType)Enum.Parse(typeof(AuthenticationType), authenticationTypeValue, true);
            }
            catch (System.Exception e)
            {
                throw new DBUtilityException(
                    DBUtilityErrorType.InvalidCommandLineArguments,
                    string.Format(System.Globalization.CultureInfo.CurrentCulture, DBUtilityStrings.InvalidAuthenticationTypeErrorMessage, DBUtilityOption.AuthenticationType.GetCommandLineArgument(), authenticationTypeValue),
                    e);
            }

            // Only the user name is enforced for SQL Server authentication. The password may stay
            // null and is then left out of the connection string.
            if ((AuthenticationType.SQLServer.Equals(this._authenticationType)) && (this.UserName == null))
            {
                throw new DBUtilityException(DBUtilityErrorType.InvalidCommandLineArguments, string.Format(System.Globalization.CultureInfo.CurrentCulture, DBUtilityStrings.MissingRequiredOptionErrorMessage, DBUtilityOption.UserName.GetCommandLineArgument()));

            }

            this.InitializeConnectionString();
        }

        // Constructs a connection string from the other properties.
        protected override string ConstructConnectionString()
        {
            Logger.Debug($"SQLServerDatabaseProperties.ConstructConnectionString(): BEGIN");

            var sqlServerConnectionStringBuilder = new SqlConnectionStringBuilder();
            var server = this.ServerName;

            // Server name, instance and port combine as server\instance,port. For example,
            // ServerName "db01", InstanceName "SQLEXPRESS" and Port 1433 give
            // "db01\SQLEXPRESS,1433", and without an instance the result is "db01,1433".
            if (this.InstanceName != null)
            {
                server = server + "\\" + this.InstanceName;
            }

            if (this.Port.HasValue)
            {
                server = server + "," + this.Port.ToString();
            }

            // The builder accepts keyword synonyms such as "server", "UID", "PWD" and "Timeout"
            // and writes its own standard keyword names when producing ConnectionString.
            sqlServerConnectionStringBuilder["server"] = server;

            if (this._databaseName != null)
            {
                sqlServerConnectionStringBuilder["database"] = this._databaseName;
            }

            if (AuthenticationType.Windows.Equals(this._authenticationType))
            {
                sqlServerConnectionStringBuilder["Integrated Security"] = true;
            }
            else
            {
                sqlServerConnectionStringBuilder["Integrated Security"] = false;
                sqlServerConnectionStringBuilder["UID"] = this.UserName;

                if (this.Password != null)
                {
                    sqlServerConnectionStringBuilder["PWD"] = this.Password;
                }
            }

            // The timeout is the base class default of 30 seconds unless the options gave a value
            // from 0 to 3600.
            sqlServerConnectionStringBuilder["Timeout"] = this.ConnectionTimeoutSeconds;

            if (this._applicationName != null)
            {
                sqlServerConnectionStringBuilder["Application Name"] = this._applicationName;
            }

            return sqlServerConnectionStringBuilder.ConnectionString;
        }
    }
}
