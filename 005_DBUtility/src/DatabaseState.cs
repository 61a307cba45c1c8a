/*
 * Enumerates database conditions, from unknown or uninitialized through version comparisons to
 * error.
 */
namespace DBUtility
{
    public enum DatabaseState
    {
        Unknown = 0,
        Uninitialized = 1,
        VersionOlder,
        VersionCurrent,
        VersionNewer,
        Error = 5
    }
}
