using DBUtility.DatabaseHandler;
using DBUtility.Resources;
using DBUtility.Utilities;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBUtility.Upgrade
{
    internal class UnicodeMigrationUpgrader : AbstractUpgrader
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(UnicodeMigrationUpgrader));

        /// <summary>
        /// Script names are relative to ScriptsDirectory. Adding a name here adds that script to
        /// this step, run after the names listed before it.
        /// </summary>
        private static readonly string[] SqlFiles =
        {
            "upgrade_0.0.0.0-1.0.0.0.sql"
        };

        public UnicodeMigrationUpgrader()
            : base("0.0.0.0", "1.0.0.0", DBUtilityStrings.UnicodeMigrationUpgraderDescription)
        { }

        public override void Upgrade(IUpgradeEnvironment pUpgradeEnvironment)
        {
            foreach (string file in SqlFiles)
            {
                string sqlFile = pUpgradeEnvironment.ScriptsDirectory + @"\" + file;
                Logger.Info("Executing commands from " + sqlFile + ".");
                using (SQLCommandReader reader = new SQLCommandReader(sqlFile, true))
                {
                    foreach (string query in reader)
                    {
                        pUpgradeEnvironment.DatabaseConnection.ExecuteNonQuery(query);
                    }
                }
            }
        }

        public override bool VerifyStateForUpgrade(IUpgradeEnvironment pUpgradeEnvironment)
        {
            // Any database type other than SQL Server falls through to the Oracle privilege check
            // below.
            if (pUpgradeEnvironment.DatabaseConnection.DatabaseType.Equals(DatabaseType.SQLServer))
            {
                ScriptLog.Comment(DBUtilityStrings.UpgradePreview_PassNoChecksRequired);
                Logger.Debug("UnicodeMigrationUpgrader.VerifyStateForUpgrade(): Database type is SQL Server, no additional checks are required.");
                return false;
            }

            // Starts false and is OR-ed with a single result, so the method returns exactly what
            // ValidateUserPrivileges returns for these privileges.
            bool hasAdditionalPrivs = false;
            List<List<string>> privileges = new List<List<string>>
            {
                new List<string> { "CREATE SESSION" },
                new List<string> { "CREATE VIEW" }
            };
            hasAdditionalPrivs |= OracleDatabaseHandler.ValidateUserPrivileges(pUpgradeEnvironment.DatabaseConnection, privileges);

            return hasAdditionalPrivs;
        }
    }
}
