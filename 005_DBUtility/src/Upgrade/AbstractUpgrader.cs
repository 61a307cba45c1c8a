/*
 * Base class for version-step upgraders: the constructor parses the from and to version strings
 * into DatabaseVersion objects, and subclasses supply the Upgrade and VerifyStateForUpgrade logic.
 * UpgradeProcessor keys upgraders by UpgradesFrom and follows UpgradesTo to chain the steps
 * together.
 */
namespace DBUtility.Upgrade
{
    /// <summary>
    /// This class imports all potential behaviors of an actual upgrader object.
    /// </summary>
    internal abstract class AbstractUpgrader : IUpgrader
    {
        public DatabaseVersion UpgradesFrom { get; private set; }

        public DatabaseVersion UpgradesTo { get; private set; }

        public string Description { get; private set; }

        public IUpgradeEnvironment UpgradeEnvironment { get; set; }

        protected AbstractUpgrader(string pUpgradesFrom, string pUpgradesTo, string pDescription)
        {
            this.UpgradesFrom = new DatabaseVersion(pUpgradesFrom);
            this.UpgradesTo = new DatabaseVersion(pUpgradesTo);
            this.Description = pDescription;
        }

        public override string ToString()
        {
            return string.Empty + this.UpgradesFrom?.ToString() + " -> " + this.UpgradesTo?.ToString() + " - " + this.Description;
        }

        public abstract void Upgrade(IUpgradeEnvironment pUpgradeEnvironment);

        public abstract bool VerifyStateForUpgrade(IUpgradeEnvironment pUpgradeEnvironment);
    }
}
