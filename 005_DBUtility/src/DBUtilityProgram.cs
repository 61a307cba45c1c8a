using System.Runtime.CompilerServices;
using log4net;
using log4net.Repository.Hierarchy;

[assembly: InternalsVisibleTo("DBUtility.Tests")]

namespace DBUtility
{
    /// <summary>
    /// Entry point. The exit code is the <see cref="Exception.DBUtilityErrorType" /> value of the run.
    /// </summary>
    internal static class DBUtilityProgram
    {
        public static int Main(string[] pArgs)
        {
            // The appenders DBUtility adds print nothing until the repository counts as configured.
            ((Hierarchy)LogManager.GetRepository()).Configured = true;
            return (int)new DBUtility().Process(pArgs);
        }
    }
}
