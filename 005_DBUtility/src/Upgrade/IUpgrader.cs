namespace DBUtility.Upgrade
{
    /// <summary>
    /// Defines a collection of methods required to perform an upgrade or downgrade
    /// of the database.
    /// </summary>
    /// <remarks>
    /// Even trivial upgrades can result in multiple editions of the database (e.g. upgrade from
    /// 1.0 to 1.1 requires database instances running 1.0 to be first upgraded to an
    /// intermediary version such as 1.0.1).
    /// </remarks>
    internal interface IUpgrader
    {
        /// <summary>
        /// Each upgrader covers one step between two versions, so a longer path chains several
        /// upgraders together.
        /// </summary>
        DatabaseVersion UpgradesFrom { get; }
        DatabaseVersion UpgradesTo { get; }
        string Description { get; }

        /// <summary>
        /// Called before Upgrade to check that the environment allows this step.
        /// </summary>
        bool VerifyStateForUpgrade(IUpgradeEnvironment pUpgradeEnvironment);
        void Upgrade(IUpgradeEnvironment pUpgradeEnvironment);
    }
}
