namespace DBUtility.DatabaseProperties
{
    /// <summary>
    /// The type of authentication that the tool attempts to use when connecting to
    /// database instances and querying for metadata/performing updates.
    /// </summary>
    internal enum AuthenticationType
    {
        /// <summary>
        /// None is 0 and is therefore the default value.
        /// </summary>
        None = 0,
        SQLServer,
        Windows
    }
}
