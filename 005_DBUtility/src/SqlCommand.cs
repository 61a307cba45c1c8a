namespace DBUtility
{
    /// <summary>
    /// This enumeration is used to abstract away the need to know the specific differences
    /// between a SQL Server, Oracle, or SQLite database in order to perform common tasks,
    /// such as querying a system for its schema, inserting rows into tables, etc.
    /// </summary>
    public enum SqlCommand
    {
        /// <summary>
        /// GetTypedResource resolves each member by its name, optionally with the database type as
        /// a prefix, so renaming a member breaks its lookup.
        /// </summary>
        DBExists,
        TableExists,
        CreateVersionTable,
        InsertVersion,
        UpdateVersion,
        SelectVersion,
        TableHasRows
    }
}
