using System;
using System.Collections.Generic;
using System.Globalization;
using DBUtility.Exception;
using DBUtility.Resources;
using NDesk.Options;

namespace DBUtility
{
    /// <summary>
    /// The command-line options of one run, as an <see cref="OptionSet" /> whose options are the
    /// <see cref="DBUtilityOption" /> members. Values are kept as given; an absent option reads null.
    /// </summary>
    public class DBUtilityOptions : OptionSet
    {
        /// <summary>
        /// Option prototypes in <see cref="DBUtilityOption" /> order; the first name is the one shown in
        /// messages. Names are matched without regard to case (see CommandLineParser).
        /// </summary>
        internal static readonly string[] Prototypes =
        {
            "help|h|?", "verbose|v", "log|logfile=", "ui=", "action=", "pause:", "scriptdir=",
            "server|servername=", "port=", "instance|instancename=", "database|databasename=",
            "user|username=", "password=", "authenticationtype=", "type|databasetype=",
            "application|applicationname=", "timeout|connectiontimeout=", "scriptfile=", "errorfile=",
            "optionsfile=", "resultfile=", "installerdir=", "installationdir=", "appdatadir=", "backupdir=",
            "connectionstring=", "sqlitefilepath=", "efttime=", "compress", "retentiondays="
        };

        private readonly Dictionary<DBUtilityOption, string> _values = new Dictionary<DBUtilityOption, string>();

        public DBUtilityOptions()
        {
            foreach (DBUtilityOption option in Enum.GetValues(typeof(DBUtilityOption)))
            {
                string prototype = Prototypes[(int)option];
                Add(prototype, DBUtilityStrings.ResourceManager.GetString("Option_" + option), v =>
                {
                    // A switch turned off ("-verbose-") gives null; an optional value may be absent.
                    if (v != null || prototype.EndsWith(":", StringComparison.Ordinal))
                    {
                        OnOption(option, v ?? string.Empty);
                    }
                });
            }
        }

        private void OnOption(DBUtilityOption pOption, string pValue)
        {
            if (pOption == DBUtilityOption.Action)
            {
                if (HasOption(DBUtilityOption.Action))
                {
                    throw new DBUtilityException(DBUtilityErrorType.InvalidCommandLineArguments, DBUtilityStrings.DuplicateActionErrorMessage);
                }
                DBUtilityAction action;
                if (!Enum.TryParse(pValue, true, out action) || !Enum.IsDefined(typeof(DBUtilityAction), action))
                {
                    throw new DBUtilityException(DBUtilityErrorType.InvalidCommandLineArguments,
                        string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.InvalidActionErrorMessage, pValue));
                }
            }
            SetOption(pOption, pValue);
        }

        public void SetOption(DBUtilityOption pOption, string pValue)
        {
            // "$G" in the script file name stands for a new GUID, fixed once when the option is set.
            if (pOption == DBUtilityOption.ScriptFile && pValue != null)
            {
                pValue = pValue.Replace("$G", Guid.NewGuid().ToString());
            }
            _values[pOption] = pValue;
        }

        public bool HasOption(DBUtilityOption pOption)
        {
            return _values.ContainsKey(pOption);
        }

        public string GetOption(DBUtilityOption pOption)
        {
            string value;
            return _values.TryGetValue(pOption, out value) ? value : null;
        }

        /// <summary>
        /// The action given with -action, or None when there is none.
        /// </summary>
        public DBUtilityAction GetDBUtilityAction()
        {
            DBUtilityAction action;
            return Enum.TryParse(GetOption(DBUtilityOption.Action), true, out action) ? action : DBUtilityAction.None;
        }
    }

    public static class DBUtilityOptionExtensions
    {
        /// <summary>
        /// The switch as it is typed on the command line, for messages: "-action".
        /// </summary>
        public static string GetCommandLineArgument(this DBUtilityOption pOption)
        {
            return "-" + DBUtilityOptions.Prototypes[(int)pOption].Split('|')[0].TrimEnd('=', ':');
        }
    }
}
