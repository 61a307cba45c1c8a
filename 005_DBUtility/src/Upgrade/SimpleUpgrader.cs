/*
 * Generic upgrader for one version step that needs no special checks. It derives the script name
 * from its own from and to versions and runs each command from that file, in order, on the
 * environment's connection. Its check step always returns false.
 */
using DBUtility.Resources;
using DBUtility.Utilities;
using log4net;

namespace DBUtility.Upgrade
{
    internal class SimpleUpgrader : AbstractUpgrader
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(SimpleUpgrader));

        public SimpleUpgrader(string pUpgradesFrom, string pUpgradesTo, string pDescription)
            : base(pUpgradesFrom, pUpgradesTo, pDescription)
        { }

        public override void Upgrade(IUpgradeEnvironment pUpgradeEnvironment)
        {
            string sqlFile = pUpgradeEnvironment.ScriptsDirectory + @"\upgrade_" + UpgradesFrom?.ToString() + "-" + UpgradesTo?.ToString() + ".sql";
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
