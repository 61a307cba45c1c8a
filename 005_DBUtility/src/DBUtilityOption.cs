using System;
using System.Linq;
using NDesk.Options;

namespace DBUtility
{
    /// <summary>
    /// This mangles the commandline parameters of the DB Utility (which is spread throughout several
    /// namespaces/classes) into a user-friendly enumeration.  Options extend
    /// the OptionSet class of the OptionParser library.
    /// </summary>
    /// <seealso href="http://www.ndesk.org/Options" />
    public enum DBUtilityOption
    {
        // NOTE:  The order of these values is VERY IMPORTANT to DBUtilityOptions() constructor!!!!

        /// <summary>
        /// [-h|-help] Shows program-defined help information and exists.
        /// </summary>
        Help = 0,

        /// <summary>
        /// [-v|-Verbose] Dumps verbose information for the current action.
        /// </summary>
        Verbose,

        /// <summary>
        /// [-log="<logFilePath>"] Specifies the log file for all log4net output.  This option
        /// is different from -ScriptFile, which relates to DBUtility-specific statement output.
        /// </summary>
        LogFile,

        /// <summary>
        /// [-ui=(on|off)] Sets whether user-interface interactions are enabled.  Set to "on"
        /// if you're attempting manual I/O over the console.  Set to "off" in all scripted
        /// scenarios.
        /// </summary>
        UI,

        /// <summary>
        /// [-action="<actionType>"] Specifies what action the application is to take when
        /// the tool executes.
        /// </summary>
        Action,

        /// <summary>
        /// [-pause=(auto|yes|no|success)] Upon completion of all DBUtility steps, will
        /// determine whether to stop the application and require the user to press a key to
        /// continue.
        /// </summary>
        Pause,

        /// <summary>
        /// [-scriptDir="<scriptDirectory>"] Overrides a property file setting in DBUtilityProperties.xml
        /// as to what directory to search for SQL DDL script files in.
        /// </summary>
        ScriptDir,

        /// <summary>
        /// [-server="<serverName>"] Overrides a property file setting in DBUtilityProperties.xml
        /// as to the name of the server hosting the database being configured.
        /// </summary>
        ServerName,

        /// <summary>
        /// [-port="<portValue>"] Overrides a property file setting in DBUtilityProperties.xml
        /// as to the server port the database is utilizing.
        /// </summary>
        Port,

        /// <summary>
        /// [-instance="<instanceName>"] Overrides a property file setting in DBUtilityProperties.xml
        /// as to the name of the server instance containing the database being configured.
        /// </summary>
        InstanceName,

        /// <summary>
        /// [-database="<databaseName>"] Overrides a property file setting in DBUtilityProperties.xml
        /// as to the name of the database being configured.
        /// </summary>
        DatabaseName,

        /// <summary>
        /// [-user="<userName>"] Overrides a property file setting in DBUtilityProperties.xml
        /// as to the name of the user the database tool will run as.
        /// <see cref="AuthenticationType" />
        /// </summary>
        UserName,

        /// <summary>
        /// [-password="<password>"] Overrides a property file setting in DBUtilityProperties.xml
        /// as to the password for the user the database tool will run as.
        /// <see cref="AuthenticationType" />
        /// </summary>
        Password,

        /// <summary>
        /// [-type=(none|server|integrated)] Overrides a property file setting in DBUtilityProperties.xml
        /// as to the security authentication to utilize for any connection to the database being configured.
        /// </summary>
        AuthenticationType,

        /// <summary>
        /// [-database="<databaseType>"] Overrides a property file setting in DBUtilityProperties.xml
        /// as to the database type and its corresponding paradigm to utilize for any connection to the
        /// database being configured.
        /// </summary>
        DatabaseType,

        /// <summary>
        /// [-application="<applicationName>"] Overrides a property file setting in
        /// DBUtilityProperties.xml as to the application name to use for any connection made by
        /// the tool to the database.  This setting is important if a SQL Server will be auditing DML or
        /// DDL statements against objects such as tbl_Schema_Version or tbl_Instance_Version.  For the
        /// standard DBAdmin application, this should be configured to "DBAdmin".
        /// </summary>
        ApplicationName,

        /// <summary>
        /// [-timeout=<timeoutInMinutes>] For large, intricate scripts or upgrades (such as upgrades
        /// during scenarios involving data migrations), a value of five minutes can often be insufficient.
        /// This value (specified in minutes) can be used to override the connection timeout value
        /// for any connections made during the database tool's execution.
        /// </summary>
        ConnectionTimeout,

        /// <summary>
        /// [-scriptFile="<filePath>"] Specifies a file to be generated with the statements executed/scripted
        /// as part of the execution related to the action-specific command-line parameters.  The generated
        /// file can then be scrutinized prior to execution of the script (or duplicated/migrated to another
        /// instance as part of a custom procedure).
        /// Guid format can be specified where $G is substituted for the guid.
        /// </summary>
        ScriptFile,

        ErrorFile,

        OptionsFile,

        ResultFile,

        InstallerDir,
        InstallationDir,
        AppDataDir,
        BackupDir,

        ConnectionString,

        SQLiteFilePath,

        EFTTime,

        Compress,

        RetentionDays
    }
}
