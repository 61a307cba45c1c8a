using System;

namespace DBUtility.DatabaseHandler
{
    /// <summary>
    /// The SQLite-only maintenance jobs, which SQL Server does not support (as on Oracle).
    /// </summary>
    internal partial class SQLServerDatabaseHandler
    {
        public override void CleanSchema(DatabaseConnection pDatabaseConnection)
        {
            throw new NotSupportedException();
        }

        public override void ExportAllAWETasks(DatabaseConnection pDatabaseConnection, String path, bool compress)
        {
            throw new NotSupportedException();
        }
    }
}
