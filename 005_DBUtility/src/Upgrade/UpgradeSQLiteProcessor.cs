using DBUtility.Exception;
using DBUtility.Resources;

namespace DBUtility.Upgrade
{
    internal class UpgradeSQLiteProcessor : UpgradeProcessor
    {
        protected override void InitializeUpgraders()
        {
            AddUpgrader(new SimpleUpgrader("0.0.0.0", "1.0.0.0", "Upgrade from 0.0.0.0 to 1.0.0.0"));
        }

        protected override void ValidateUpgradePaths()
        {
            ValidateUpgradePath(new DatabaseVersion("1.0.0.0"));
            foreach (DatabaseVersion key in _upgraders.Keys)
            {
                ValidateUpgradePath(key);
            }

            Logger.Debug("UpgradeSQLiteProcessor.ValidateUpgradePaths(): Validated all upgrade paths.");
        }
    }

}
