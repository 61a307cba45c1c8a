namespace DBUtility.DatabaseHandler
{
    using log4net;

    /// <summary>
    /// Factory class that provides an IDatabaseHandler instance based on a specified database type.
    /// </summary>
    public static class DatabaseHandlerFactory
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(DatabaseHandlerFactory));

        /// <summary>
        /// Gets an IDatabaseHandler instance based on the database type parameter.
        /// </summary>
        /// <param name="pDatabaseType">Database type.</param>
        /// <returns>An IDatabaseHandler instance matching the specified database type.</returns>
        public static IDatabaseHandler GetDatabaseHandler(DatabaseType pDatabaseType)
        {
            IDatabaseHandler databaseHandler;

            switch (pDatabaseType)
            {
                case DatabaseType.Oracle:
                    databaseHandler = new OracleDatabaseHandler();
                    break;
                case DatabaseType.SQLServer:
                    databaseHandler = new SQLServerDatabaseHandler();
                    break;
                case DatabaseType.SQLite:
                    databaseHandler = new SQLiteDatabaseHandler();
                    break;
                // An unknown type logs an error and returns null rather than throwing, so callers
                // must check for null.
                default:
                    Logger.Error($"DatabaseHandler.GetDatabaseHandler(): Unhandled database type: {pDatabaseType}");
                    databaseHandler = null;
                    break;
            }

            return databaseHandler;
        }
    }
}
