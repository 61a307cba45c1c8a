namespace DBUtility.Exception
{
    /// <summary>
    /// The numeric value of each member is used as the process exit code, and installer scripts
    /// depend on these numbers, so existing members must keep their positions.
    /// </summary>
    public enum DBUtilityErrorType
    {
        // NOTE:  The order of these values is VERY IMPORTANT.  DBUtility's main() method
        //   uses the OrdinalValue as its return code - however, NSIS scripts currently expect
        //   these value ordering: http://en.wikipedia.org/wiki/Return_value
        Success = 0,
        GeneralError,
        DatabaseInErrorState,
        InvalidCommandLineArguments,
        DatabaseConnectionFailed,
        DatabaseUpgradeFailed
    }
}
