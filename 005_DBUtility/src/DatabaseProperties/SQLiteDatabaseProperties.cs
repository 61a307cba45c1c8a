namespace DBUtility.DatabaseProperties
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.IO;

    using log4net;

    using Exception;
    using Resources;

    /// <summary>
    /// Class that encapsulates the information needed to connect to a SQLite database.
    /// </summary>
    internal class SQLiteDatabaseProperties : AbstractDatabaseProperties
    {
        private const string SQLiteProviderName = "System.Data.SQLite";

        private static readonly ILog Logger = LogManager.GetLogger(typeof(SQLiteDatabaseProperties));

        /// <summary>
        /// Initializes a new instance of the SQLiteDatabaseProperties class.
        /// </summary>
        public SQLiteDatabaseProperties()
        {
            this.ProviderName = SQLiteProviderName;
        }

        /// <summary>
        /// Gets the path to the database file.
        /// </summary>
        public string SQLiteFilePath { get; private set; }

        /// <summary>
        /// Initializes the SQLiteDatabaseProperties instance.
        /// </summary>
        /// <param name="pOptions">Command-line options.</param>
        /// <param name="pDatabaseType">The database type.</param>
        public override void InitializeProperties(DBUtilityOptions pOptions, DatabaseType pDatabaseType)
        {
            Logger.Debug($"SQLiteDatabaseProperties.InitializeProperties(): BEGIN.");

            if (pOptions == null)
            {
                throw new ArgumentNullException("pOptions");
            }

            base.InitializeProperties(pOptions, pDatabaseType);

            // Without a supplied connection string the file path option is required; with one, the
            // path is read back out of the string so the file check below can still run.
            if (this.ConnectionString == null)
            {
                this.SQLiteFilePath = GetRequiredOption(pOptions, DBUtilityOption.SQLiteFilePath);

                this.InitializeConnectionString();
            }
            else
            {
                this.SQLiteFilePath = GetSQLiteFilePathFromConnectionString(this.ConnectionString);
            }

            // Runs in both branches, so a missing database file is reported before any connection
            // attempt.
            this.VerifyDatabaseFileExists();
        }

        // Constructs a connection string from the other properties.
        protected override string ConstructConnectionString()
        {
            Logger.Debug($"SQLiteDatabaseProperties.ConstructConnectionString(): BEGIN");

            const int SQLiteVersion = 3;

            var databaseFilePath = this.SQLiteFilePath;

            // A path that already starts with four backslashes is left as is, so the prefix is
            // never doubled twice.
            if (databaseFilePath.StartsWith(@"\\") && !databaseFilePath.StartsWith(@"\\\\"))
            {
                // Deal with a UNC path, which SQLite misreads if it is only prefixed with two backslashes.
                databaseFilePath = @"\\" + databaseFilePath;
            }

            var connectionStringParts = new List<string>();

            // The path is quoted so that semicolons or spaces in it do not split the connection
            // string.
            connectionStringParts.Add($"Data Source=\"{databaseFilePath}\"");
            connectionStringParts.Add($"Version={SQLiteVersion}");

            Logger.Debug($"SQLiteDatabaseProperties.ConstructConnectionString(): {string.Join(";", connectionStringParts)}");

            return string.Join(";", connectionStringParts);
        }

        // Gets the path to the database file.
        private static string GetSQLiteFilePathFromConnectionString(string pConnectionString)
        {
            var connectionStringBuilder = new DbConnectionStringBuilder();

            connectionStringBuilder.ConnectionString = pConnectionString;

            if (connectionStringBuilder.ContainsKey("Data Source"))
            {
                // Trimmed so that a value made only of spaces is rejected as empty.
                var databaseFilePath = ((string)connectionStringBuilder["Data Source"]).Trim();

                if (string.IsNullOrEmpty(databaseFilePath))
                {
                    throw new DBUtilityException("Invalid \"Data Source\" value in SQLite connection string.");
                }

                return databaseFilePath;
            }
            else
            {
                throw new DBUtilityException("Data Source not found in SQLite connection string.");
            }
        }

        // Throws DBUtilityException if the database file specified by the SQLiteFilePath property does not exist.
        private void VerifyDatabaseFileExists()
        {
            // An empty path gets a DBUtilityException, while a path to a missing file gets
            // FileNotFoundException.
            if (string.IsNullOrEmpty(this.SQLiteFilePath))
            {
                throw new DBUtilityException("No SQLite database path found.");
            }
            else if (string.IsNullOrEmpty(this.SQLiteFilePath) || !File.Exists(this.SQLiteFilePath))
            {
                throw new FileNotFoundException($"The following SQLite file cannot be found: [{this.SQLiteFilePath}]");
            }
        }
    }
}
