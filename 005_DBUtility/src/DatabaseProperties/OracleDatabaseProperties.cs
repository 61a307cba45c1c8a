/*
 * Builds the connection settings for an Oracle database. After the base class reads the shared
 * options, it checks the schema name's length and requires an instance name, user name and
 * password, then assembles a descriptor-style connection string from host, port and service name.
 * When the options carry a full connection string, the base class stores it and every
 * Oracle-specific step here is skipped.
 */
namespace DBUtility.DatabaseProperties
{
    using System;
    using System.Text;
    using log4net;
    using Resources;
    using Exception;

    /// <summary>
    /// Class that encapsulates the information needed to connect to an Oracle database.
    /// </summary>
    internal class OracleDatabaseProperties : AbstractDatabaseProperties
    {
        private const string OracleProviderName = "Oracle.DataAccess.Client";
        private const int DefaultPort = 1521;

        private static readonly ILog Logger = LogManager.GetLogger(typeof(OracleDatabaseProperties));

        // The schema name for the database schema owner.
        private string _schemaName;

        /// <summary>
        /// Initializes a new instance of the OracleDatabaseProperties class.
        /// </summary>
        public OracleDatabaseProperties()
        {
            this.ProviderName = OracleProviderName;
        }

        /// <summary>
        /// Initializes the OracleDatabaseProperties instance.
        /// </summary>
        /// <param name="pOptions">Command-line options.</param>
        /// <param name="pDatabaseType">The database type.</param>
        public override void InitializeProperties(DBUtilityOptions pOptions, DatabaseType pDatabaseType)
        {
            Logger.Debug($"OracleDatabaseProperties.InitializeProperties(): BEGIN.");

            if (pOptions == null)
            {
                throw new ArgumentNullException("pOptions");
            }

            // The base call checks the server name, port and timeout, and it sets ConnectionString
            // only when a full connection string was given, which the next check relies on.
            base.InitializeProperties(pOptions, pDatabaseType);

            if (this.ConnectionString != null)
            {
                return;
            }

            this._schemaName = pOptions.GetOption(DBUtilityOption.DatabaseName);

            if ((this._schemaName != null) && (this._schemaName.Length > 30))
            {
                throw new DBUtilityException(DBUtilityErrorType.InvalidCommandLineArguments, string.Format(System.Globalization.CultureInfo.CurrentCulture, DBUtilityStrings.SchemaNameTooLongErrorMessage, DBUtilityOption.DatabaseName.GetCommandLineArgument(), 30));
            }

            // These calls replace the values the base class read as optional, so a missing or
            // empty instance name, user name or password now throws.
            this.InstanceName = GetRequiredOption(pOptions, DBUtilityOption.InstanceName);
            this.UserName = GetRequiredOption(pOptions, DBUtilityOption.UserName);
            this.Password = GetRequiredOption(pOptions, DBUtilityOption.Password);

            this.InitializeConnectionString();
        }

        // Constructs a connection string from the other properties.
        protected override string ConstructConnectionString()
        {
            Logger.Debug($"OracleDatabaseProperties.ConstructConnectionString(): BEGIN");

            var serverName = this.ServerName;
            var port = DefaultPort.ToString(System.Globalization.CultureInfo.InvariantCulture);

            // With no explicit port, a colon in the server name carries the port. An explicit Port
            // wins, and any colon in the server name then stays in the host.
            if (!this.Port.HasValue)
            {
                // If "MyServer:1521" comes through, the given ServerName is really parsed as the server name and the port.
                var splitServerName = serverName.Split(
                    new[] { ':' }, 2);
                // Splitting into at most two parts means "host:1522" gives host "host" and port
                // "1522", and "host:1:2" gives port "1:2". A name without a colon keeps the
                // default 1521.
                if (splitServerName.Length == 2)
                {
                    serverName = splitServerName[0];
                    port = splitServerName[1];
                }
            }
            else
            {
                port = this.Port.Value.ToString(System.Globalization.CultureInfo.CurrentCulture);
            }

            var connectionStringBuilder = new StringBuilder("Data Source=(DESCRIPTION=");

            connectionStringBuilder.AppendFormat(
                "(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST={0})(PORT={1})))",
                serverName,
                port);
            // The instance name becomes the descriptor's SERVICE_NAME, and the closing parentheses
            // and semicolon end the Data Source value.
            connectionStringBuilder.AppendFormat(
                "(CONNECT_DATA=(SERVICE_NAME={0})));",
                this.InstanceName);
            connectionStringBuilder.AppendFormat(
                "Persist Security Info=true;User Id={0};Password={1}",
                this.UserName,
                this.Password);

            return connectionStringBuilder.ToString();
        }
    }
}
