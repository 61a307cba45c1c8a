/*
 * Lists the actions the utility can perform, with None as the zero default.
 */
namespace DBUtility
{
    public enum DBUtilityAction
    {
        None = 0,
        CheckVersion,
        UpgradeSchema,
        UpgradeScript,
        CreateScript,
        UpgradePreview,
        RefreshFactTables,
        CleanSchema,
        ExportAllAWE10,
        PurgeARMData,
    }
}
