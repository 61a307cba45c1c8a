/*
 * Works out the handler's scripts directory from the options, checks that it exists, and logs it.
 * It returns the path with exactly one trailing separator, so a file name can be appended
 * directly. Any error while building the path, including one from the handler, becomes a
 * GeneralError.
 */
using System;
using System.Globalization;
using System.IO;
using DBUtility.DatabaseHandler;
using DBUtility.Exception;
using DBUtility.Resources;
using log4net;

namespace DBUtility.Utilities
{
    internal static class ScriptsDirectoryResolver
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(ScriptsDirectoryResolver));

        private const string DefaultScriptsDirectoryName = "Scripts";

        /// <summary>
        /// The directory of the handler's scripts, ending in a separator: the handler's subdirectory of
        /// -scriptDir, else of "Scripts" in -installationDir or in the program's directory.
        /// </summary>
        public static string ResolveScriptsDirectory(DBUtilityOptions pOptions, IDatabaseHandler pHandler)
        {
            string scriptsDirectory;
            try
            {
                // Example: with no -scriptDir and -installationDir "C:\App", the root is
                // "C:\App\Scripts", and the handler's subdirectory is added below.
                string root = pOptions.GetOption(DBUtilityOption.ScriptDir)
                    ?? Path.Combine(pOptions.GetOption(DBUtilityOption.InstallationDir) ?? AppDomain.CurrentDomain.BaseDirectory, DefaultScriptsDirectoryName);
                scriptsDirectory = Path.GetFullPath(Path.Combine(root, pHandler.ScriptsSubdirectory));
            }
            catch (System.Exception ex)
            {
                throw new DBUtilityException(DBUtilityErrorType.GeneralError, DBUtilityStrings.UnableToResolveScriptsDirErrorMessage, ex);
            }

            if (!Directory.Exists(scriptsDirectory))
            {
                throw new DBUtilityException(DBUtilityErrorType.GeneralError,
                    string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.InvalidScriptsDirErrorMessage, scriptsDirectory));
            }
            Logger.Info(string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.UsingScriptsDirectoryMessage, scriptsDirectory));
            // TrimEnd and then one appended separator give the same result for "...\Sub" and
            // "...\Sub\".
            return scriptsDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        }
    }
}
