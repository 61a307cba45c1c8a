/*
 * Fills one options object from the command line. If that names an options file, it reads the
 * file's lines, trimmed, with blank and "#" lines skipped, into a second object. It then copies
 * over only the options the command line left unset. Both passes lower-case option names before
 * parsing. A parse error, an unknown argument or an IOException while reading the file becomes an
 * InvalidCommandLineArguments exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DBUtility.Exception;
using DBUtility.Resources;
using NDesk.Options;

namespace DBUtility.Utilities
{
    /// <summary>
    /// Turns the command line, and the -optionsFile it names, into <see cref="DBUtilityOptions" />.
    /// Any error is an InvalidCommandLineArguments <see cref="DBUtilityException" />.
    /// </summary>
    internal class CommandLineParser
    {
        public CommandLineParser()
        {
            DBUtilityOptions = new DBUtilityOptions();
        }

        public DBUtilityOptions DBUtilityOptions { get; private set; }

        public DBUtilityOptions Parse(string[] pArgs)
        {
            // The command line is parsed first, so its values win, and the file's path comes from
            // it.
            Parse(DBUtilityOptions, pArgs);

            // The options file holds one argument a line ("-server=name"); the command line overrides it.
            if (DBUtilityOptions.HasOption(DBUtilityOption.OptionsFile))
            {
                string optionsFile = DBUtilityOptions.GetOption(DBUtilityOption.OptionsFile);
                var fileOptions = new DBUtilityOptions();
                try
                {
                    // Example: "  -server=db1 " is passed as "-server=db1", and "# note" is
                    // dropped. An -optionsFile line in the file is never followed, because the
                    // command line already set that option.
                    Parse(fileOptions, File.ReadAllLines(optionsFile).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#", StringComparison.Ordinal)));
                }
                catch (IOException ex)
                {
                    throw new DBUtilityException(DBUtilityErrorType.InvalidCommandLineArguments,
                        string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.FailedToLoadPropertiesErrorMessage, optionsFile), ex);
                }
                // Example: the file has "-server=a" and the command line "-server=b"; the result
                // keeps "b".
                foreach (DBUtilityOption option in Enum.GetValues(typeof(DBUtilityOption)))
                {
                    if (fileOptions.HasOption(option) && !DBUtilityOptions.HasOption(option))
                    {
                        DBUtilityOptions.SetOption(option, fileOptions.GetOption(option));
                    }
                }
            }
            return DBUtilityOptions;
        }

        private static void Parse(DBUtilityOptions pOptions, IEnumerable<string> pArgs)
        {
            List<string> unknown;
            try
            {
                // Arguments the options object does not handle come back as a list.
                unknown = pOptions.Parse(pArgs.Select(NormalizeOptionName));
            }
            catch (OptionException ex)
            {
                throw new DBUtilityException(DBUtilityErrorType.InvalidCommandLineArguments,
                    string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.CommandLineParseErrorMessage, ex.Message), ex);
            }
            // Only the first unknown argument is reported.
            if (unknown.Count > 0)
            {
                throw new DBUtilityException(DBUtilityErrorType.InvalidCommandLineArguments,
                    string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.InvalidOptionErrorMessage, unknown[0]));
            }
        }

        // Option names are matched in lower case, so "-SQLiteFilePath" and "-sqlitefilepath" are one.
        private static string NormalizeOptionName(string pArg)
        {
            if (pArg == null || !pArg.StartsWith("-", StringComparison.Ordinal))
            {
                return pArg;
            }
            // Only the name before the first "=" or ":" is lower-cased; the value keeps its case.
            // Example: "-Server=MyHost" becomes "-server=MyHost", and "-ScriptDir:C:\X" becomes
            // "-scriptdir:C:\X".
            int end = pArg.IndexOfAny(new[] { '=', ':' });
            return end < 0 ? pArg.ToLowerInvariant() : pArg.Substring(0, end).ToLowerInvariant() + pArg.Substring(end);
        }
    }
}
