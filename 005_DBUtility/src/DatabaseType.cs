namespace DBUtility
{
    /// <summary>
    /// Encapsulates the database types that this tool and its base framework support.
    /// </summary>
    public enum DatabaseType
    {
        /// <summary>
        /// None is 0 and therefore the default for an uninitialized field.
        /// </summary>
        None = 0,
        SQLServer,
        Oracle,
        SQLite
    }
}
