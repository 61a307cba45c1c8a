namespace DBUtility.DatabaseProperties
{
    /// <summary>
    /// The interface type for all DatabaseProperties classes.
    /// </summary>
    /// <remarks>
    /// All differences between database-specific connection properties (e.g. MaxConnections)
    /// or functionality (e.g. TransactionScope for SQL Server versus ITransaction for Oracle)
    /// are resolved by the DatabaseHandler class associated with its DatabaseProperties class.
    /// </remarks>
    public interface IDatabaseProperties
    {
        string ProviderName { get; }

        string ConnectionString { get; }

        string DisplayableConnectionString { get; }

        /// <summary>
        /// Also substituted for "&amp;SchemaName" in statements by the handler.
        /// </summary>
        string UserName { get; }

        void InitializeProperties(DBUtilityOptions pOptions, DatabaseType pDatabaseType);
    }
}
