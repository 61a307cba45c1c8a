using System;
using DBUtility.DatabaseProperties;
using DBUtility.Utilities;

namespace DBUtility.DatabaseHandler
{
    /// <summary>
    /// The interface type for all DatabaseHandler classes.
    /// </summary>
    /// <remarks>
    /// All direct interactions between the database upgrade or upgrade script generation tool
    /// and the database itself should occur through this object.  It serves to abstract away the
    /// differences between the target databases.
    /// </remarks>
    public interface IDatabaseHandler
    {
        /// <summary>
        /// Implementations are expected to keep the database-specific differences behind this
        /// interface.
        /// </summary>
        DatabaseType DatabaseType { get; }
        IDatabaseProperties DatabaseProperties { get; }
        string ScriptsSubdirectory { get; }
        string VersionTableName { get; }
        string InitializedTableName { get; }

        void InitializeProperties(DBUtilityOptions pOptions, DatabaseType pDatabaseType);
        string GetTypedResource(SqlCommand pCommand);
        string GetTypedResource(String pId);
        /// <summary>
        /// Output is meant for script files; the SQL Server handler appends a batch separator here.
        /// </summary>
        string FormatStatementForScript(string pStatement);
        string FormatStatementForDatabase(string pStatement);
        /// <summary>
        /// Methods that return a Tuple give either a value or a message, with the other element
        /// null.
        /// </summary>
        Tuple<DatabaseSize, string> ResolveDatabaseSize(DatabaseConnection pDatabaseConnection);
        Tuple<DateTime?, string> ResolveOldestTransaction(DatabaseConnection pDatabaseConnection);
        /// <summary>
        /// Returns true when any check finds the user lacks the required setup.
        /// </summary>
        bool ValidateCurrentUser(DatabaseConnection pDatabaseConnection, DatabaseVersion pCurrentVersion);

        void CleanSchema(DatabaseConnection pDatabaseConnection);
        void ExportAllAWETasks(DatabaseConnection pDatabaseConnection, String path, bool compress);
    }
}
