using DBUtility.Resources;
using DBUtility.Utilities;
using log4net;

namespace DBUtility.Upgrade
{
    internal class DBOSchemaUpgrader : AbstractUpgrader
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(DBOSchemaUpgrader));

        /// <summary>
        /// Because it is static readonly, it is set during type initialization. That happens before
        /// the constructor passes its text to the base class as the target version.
        /// </summary>
        private static readonly DatabaseVersion UpgradesToVersion = new DatabaseVersion("2.0.0.0");

        public static DatabaseVersion DBOUpgradesTo => UpgradesToVersion;

        public DBOSchemaUpgrader()
            : base("1.0.0.0", UpgradesToVersion.ToString(), DBUtilityStrings.UpgraderDescription_DBOSchema)
        { }
        
        public override void Upgrade(IUpgradeEnvironment pUpgradeEnvironment)
        {
            string sqlFile = pUpgradeEnvironment.ScriptsDirectory + @"\upgrade_1.0.0.0-2.0.0.0.sql";
            Logger.Info("Executing commands from " + sqlFile + ".");
            using (SQLCommandReader reader = new SQLCommandReader(sqlFile, true))
            {
                foreach (string query in reader)
                {
                    pUpgradeEnvironment.DatabaseConnection.ExecuteNonQuery(query);
                }
            }
        }

        public override bool VerifyStateForUpgrade(IUpgradeEnvironment pUpgradeEnvironment)
        {
            ScriptLog.Comment(DBUtilityStrings.UpgradePreview_PassNoChecksRequired);
            return false;
        }
    }

}
