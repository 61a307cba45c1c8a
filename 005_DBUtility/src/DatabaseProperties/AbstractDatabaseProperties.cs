namespace DBUtility.DatabaseProperties
{
    using System;

    using log4net;

    using Exception;
    using Resources;

    /// <summary>
    /// Class that encapsulates the information needed to connect to a database.
    /// </summary>
    public abstract class AbstractDatabaseProperties : IDatabaseProperties
    {
        // The minimum value for the "Connection Timeout" connection string parameter value.
        private const long MinInitialConnectTimeoutSeconds = 0L;

        // The maximum value for the "Connection Timeout" connection string parameter value.
        private const long MaxInitialConnectTimeoutSeconds = 3600L;

        // The default value for the "Connection Timeout" connection string parameter value.
        private const long DefaultInitialConnectTimeoutSeconds = 30L;

        private static readonly ILog Logger = LogManager.GetLogger(typeof(AbstractDatabaseProperties));

        /// <summary>
        /// Name of the database provider.
        /// </summary>
        public string ProviderName { get; protected set; }

        /// <summary>
        /// Username associated with the database user account.
        /// </summary>
        public string UserName { get; protected set; }

        /// <summary>
        /// Password associated with the database user account.
        /// </summary>
        public string Password { get; protected set; }

        /// <summary>
        /// Name of the machine on which the database server is running.
        /// </summary>
        public string ServerName { get; private set; }
        
        /// <summary>
        /// The port number on which the database server is listening; null indicates to use the default port.
        /// </summary>
        public int? Port { get; private set; }

        /// <summary>
        /// The instance name of the database.
        /// </summary>
        public string InstanceName { get; protected set; }
        
        /// <summary>
        /// The connection string to be used.
        /// </summary>
        public string ConnectionString { get; private set; }

        /// <summary>
        /// The timeout period in seconds for establishing the initial connection with the end SQL instance before terminating the
        /// attempt and generating an error.
        /// </summary>
        public long ConnectionTimeoutSeconds { get; private set; }

        /// <summary>
        /// The connection string with credentials masked - useful for log output.
        /// </summary>
        public string DisplayableConnectionString
        {
            get
            {
                // Callers such as InitializeConnectionString may read this before any connection
                // string exists, so a null string yields null instead of throwing.
                if (this.ConnectionString == null)
                {
                    return null;
                }

                // Replace rejects an empty search string, so with no password set any password
                // key within the string is masked instead.
                if (string.IsNullOrEmpty(this.Password))
                {
                    return MaskConnectionStringPassword(this.ConnectionString);
                }

                // Every occurrence of the password text is masked, including any place where it
                // happens to match part of another value such as the user name.
                return this.ConnectionString.Replace(this.Password, "********");
            }
        }

        /// <summary>
        /// Initializes a new instance of the AbstractDatabaseProperties class.
        /// </summary>
        protected AbstractDatabaseProperties()
        {
            // Applies when the timeout option is not given, so subclasses that build a connection
            // string always have a value within 0 to 3600.
            this.ConnectionTimeoutSeconds = DefaultInitialConnectTimeoutSeconds;
        }

        /// <summary>
        /// Initializes the properties for the database being used.
        /// </summary>
        /// <param name="pOptions">Database connection parameters.</param>
        /// <param name="pDatabaseType">The database type.</param>
        public virtual void InitializeProperties(DBUtilityOptions pOptions, DatabaseType pDatabaseType)
        {
            Logger.Debug($"AbstractDatabaseProperties.InitializeProperties(): BEGIN.");

            if (pOptions == null)
            {
                throw new ArgumentNullException("pOptions");
            }

            // A full connection string takes precedence: server, port, credentials and timeout are
            // left unset, and subclasses test ConnectionString for null to skip their own checks.
            if (pOptions.HasOption(DBUtilityOption.ConnectionString))
            {
                this.ConnectionString = pOptions.GetOption(DBUtilityOption.ConnectionString);

                Logger.Debug($"AbstractDatabaseProperties.InitializeProperties(): A full connection string has been specified, skipping verification of specific connection arguments.");

                return;
            }

            // SQLite needs only a file path, so the server name is required for every other
            // database type.
            if (pDatabaseType != DatabaseType.SQLite)
            {
                this.ServerName = GetRequiredOption(pOptions, DBUtilityOption.ServerName);
            }

            var portString = pOptions.GetOption(DBUtilityOption.Port);

            if (!String.IsNullOrEmpty(portString))
            {
                try
                {
                    // Parsing and the range check share one try block, so both an unparsable value
                    // and an out-of-range value end up in the catch and are reported with the same
                    // message.
                    this.Port = Int32.Parse(portString, System.Globalization.CultureInfo.CurrentCulture);

                    // Both 0 and 65535 are accepted as port numbers.
                    if ((this.Port < 0) || (this.Port > 65535))
                    {
                        throw new DBUtilityException(DBUtilityErrorType.InvalidCommandLineArguments, string.Format(System.Globalization.CultureInfo.CurrentCulture, DBUtilityStrings.InvalidPortErrorMessage, portString, DBUtilityOption.Port.GetCommandLineArgument()));
                    }
                }
                catch (System.Exception e)
                {
                    throw new DBUtilityException(DBUtilityErrorType.InvalidCommandLineArguments, string.Format(System.Globalization.CultureInfo.CurrentCulture, DBUtilityStrings.InvalidPortErrorMessage, portString, DBUtilityOption.Port.GetCommandLineArgument()), e);
                }
            }

            // These three are optional at this level; subclasses that need them call
            // GetRequiredOption again and overwrite them.
            this.InstanceName = pOptions.GetOption(DBUtilityOption.InstanceName);
            this.UserName = pOptions.GetOption(DBUtilityOption.UserName);
            this.Password = pOptions.GetOption(DBUtilityOption.Password);

            var connectionTimeoutSecondsString = pOptions.GetOption(DBUtilityOption.ConnectionTimeout);
            if (!string.IsNullOrEmpty(connectionTimeoutSecondsString))
            {
                try
                {
                    // int.Parse caps the input at Int32 range, and a value like "4000" parses but
                    // fails the 0 to 3600 check.
                    this.ConnectionTimeoutSeconds = int.Parse(connectionTimeoutSecondsString, System.Globalization.CultureInfo.CurrentCulture);
                    if ((this.ConnectionTimeoutSeconds < 0L) || (this.ConnectionTimeoutSeconds > MaxInitialConnectTimeoutSeconds))
                    {
                        throw new DBUtilityException(DBUtilityErrorType.InvalidCommandLineArguments, string.Format(System.Globalization.CultureInfo.CurrentCulture, DBUtilityStrings.InvalidConnectionTimeoutErrorMessage, connectionTimeoutSecondsString, DBUtilityOption.ConnectionTimeout.GetCommandLineArgument(), MinInitialConnectTimeoutSeconds, MaxInitialConnectTimeoutSeconds));
                    }
                }
                catch (System.Exception e)
                {
                    // The same message covers parse failures, overflow and out-of-range values,
                    // and the original exception is kept as the inner exception.
                    throw new DBUtilityException(
                        DBUtilityErrorType.InvalidCommandLineArguments,
                        string.Format(System.Globalization.CultureInfo.CurrentCulture, DBUtilityStrings.InvalidConnectionTimeoutErrorMessage, connectionTimeoutSecondsString, DBUtilityOption.ConnectionTimeout.GetCommandLineArgument(), MinInitialConnectTimeoutSeconds, MaxInitialConnectTimeoutSeconds),
                        e);
                }
            }
        }

        /// <summary>
        /// Gets the option value for the specified option, throws an exception if the option value is null or if the option value
        /// is an empty string.
        /// </summary>
        /// <param name="pOptions">Command line option representation.</param>
        /// <param name="pOption">Command line option.</param>
        /// <returns>The option value.</returns>
        protected static string GetRequiredOption(DBUtilityOptions pOptions, DBUtilityOption pOption)
        {
            // A null or empty option value throws, so callers can use the returned string without
            // checking it.
            if (pOptions == null)
            {
                throw new ArgumentNullException("pOptions");
            }

            var value = pOptions.GetOption(pOption);

            if (string.IsNullOrEmpty(value))
            {
                throw new DBUtilityException(DBUtilityErrorType.InvalidCommandLineArguments, string.Format(System.Globalization.CultureInfo.CurrentCulture, DBUtilityStrings.MissingRequiredOptionErrorMessage, pOption.GetCommandLineArgument()));
            }

            return value;
        }

        // Sets the ConnectionString property to a constructed connection string based on the other properties if the
        // ConnectionString property is not already set to a non-null value.
        protected void InitializeConnectionString()
        {
            // A connection string supplied on the command line is kept and never rebuilt.
            if (this.ConnectionString == null)
            {
                this.ConnectionString = this.ConstructConnectionString();
                Logger.Debug($"AbstractDatabaseProperties.InitializeConnectionString(): Constructed connection string: {this.DisplayableConnectionString}");
            }
            else
            {
                Logger.Debug($"AbstractDatabaseProperties.InitializeConnectionString(): Connection string has already been constructed: {this.DisplayableConnectionString}");
            }
        }

        // Constructs a connection string based on the other properties.
        protected abstract string ConstructConnectionString();

        // Masks any password value held in the given connection string for display.
        private static string MaskConnectionStringPassword(string pConnectionString)
        {
            var builder = new System.Data.Common.DbConnectionStringBuilder();
            try
            {
                builder.ConnectionString = pConnectionString;
            }
            catch (ArgumentException)
            {
                return "********";
            }

            if (!builder.ContainsKey("Password") && !builder.ContainsKey("Pwd"))
            {
                return pConnectionString;
            }

            foreach (var key in new[] { "Password", "Pwd" })
            {
                if (builder.ContainsKey(key))
                {
                    builder[key] = "********";
                }
            }

            return builder.ConnectionString;
        }
    }
}
