/*
 * Drives a console database maintenance tool. Process runs SubprocessWrapper, which turns the
 * outcome of Subprocess into a DBUtilityErrorType exit status, and then pauses if asked.
 * Subprocess sets up console logging, parses the arguments, applies the verbose, pause, log file
 * and error file options, and hands the parsed options to HandleAction, which calls one handler
 * per action. Most handlers resolve a database handler from the database type option, build a
 * DatabaseManager, connect, act, disconnect and write the state to an optional result file.
 * Failures travel as exceptions to HandleException, which logs them, copies them to the error file
 * and, for argument errors, prints action-specific usage text; the help flag, current action and
 * error file name are fields because Subprocess sets them and HandleException reads them
 * afterwards.
 */
using System;
using System.IO;
using System.Reflection;
using System.Resources;

using DBUtility.Exception;
using DBUtility.Resources;
using DBUtility.DatabaseHandler;
using DBUtility.Upgrade;
using DBUtility.Utilities;

using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using System.Threading;
using System.Globalization;
using Kajabity.Tools.Java;

namespace DBUtility
{
    /// <summary>
    /// The fields below hold one run's state, and the guards keep a second call to the logging
    /// initializers from adding another appender. The action handlers are static and receive
    /// everything they need through DBUtilityOptions.
    /// </summary>
    class DBUtility
    {
        private const string AppenderName = "dbutility-file-appender";
        /// <summary>
        /// Console output carries only the message and a newline, while file lines add an ISO 8601
        /// timestamp and a level left-aligned in five columns.
        /// </summary>
        private const string ConsoleLayoutPattern = "%m%n";
        private const string FileLayoutPatern = "%d{ISO8601} %-5p %m%n"; // 2008-09-03 20:01:47,813
        /// <summary>
        /// These are the rolling limits for the log file: it rolls over on reaching 10MB, and at
        /// most ten rolled-over files are kept beside it.
        /// </summary>
        private const int DefaultMaxBackupIndex = 10;
        private const string DefaultMaxFileSize = "10MB";
        private static readonly ILog Logger = LogManager.GetLogger(typeof (DBUtility));

        /// <summary>
        /// Set in Subprocess. When true, HandleException skips the error message and the error file
        /// and shows only the usage text.
        /// </summary>
        private bool _helpOptionSpecified = false;
        private bool _pauseOptionSpecified = false;
        /// <summary>
        /// Chooses which usage resource DisplayUsage prints. If Subprocess throws before assigning
        /// it, the field's default enum value is used.
        /// </summary>
        private DBUtilityAction _currentAction;
        /// <summary>
        /// These guards ensure each appender is added to the root logger at most once.
        /// </summary>
        private bool _fileLoggingInitialized = false;
        private bool _consoleLoggingInitialized = false;
        /// <summary>
        /// Null means no error file was requested, and WriteLastError then writes nothing.
        /// </summary>
        private string _errorFilename = null;
        /// <summary>
        /// Kept so that EnableVerboseLogging can lower this appender's threshold after it has been
        /// added to the root.
        /// </summary>
        private ConsoleAppender _consoleAppender;

        /// <summary>
        /// The pause comes after SubprocessWrapper has handled any failure, so the console stays
        /// open to show the error. The flag is only set once the arguments have parsed, so a parse
        /// failure never pauses.
        /// </summary>
        public DBUtilityErrorType Process(string[] pArgs)
        {
            var exitStatus = SubprocessWrapper(pArgs);

            if (_pauseOptionSpecified)
            {
                Pause();
            }
            return exitStatus;
        }

        /// <summary>
        /// A DBUtilityException reports its own error type. Any other exception is wrapped as
        /// GeneralError with the original as the inner exception, so that HandleException can print
        /// its message as the submessage.
        /// </summary>
        public DBUtilityErrorType SubprocessWrapper(string[] pArgs)
        {
            try
            {
                Subprocess(pArgs);
                return DBUtilityErrorType.Success;
            }
            catch (DBUtilityException ex)
            {
                HandleException(ex);
                return ex.ErrorType;
            }
            catch (System.Exception ex)
            {
                HandleException(new DBUtilityException(DBUtilityErrorType.GeneralError, DBUtilityStrings.UnhandledExceptionErrorMessage, ex));
                return DBUtilityErrorType.GeneralError;
            }
        }


        /// <summary>
        /// Maps the parsed action to its handler. A missing action arrives as None and becomes an
        /// InvalidCommandLineArguments error, so the usage text is shown; an action with no case
        /// here is a GeneralError instead. The ExportAllAWE10 action is served by
        /// HandleExportAllAWM10.
        /// </summary>
        private static void HandleAction(DBUtilityOptions pOptions)
        {
            Logger.Debug("DBUtility.HandleAction(): Handling action: " + pOptions.GetDBUtilityAction().ToString());
            var action = pOptions.GetDBUtilityAction();
            switch (action)
            {
                case DBUtilityAction.CheckVersion:
                    HandleActionCheckVersion(pOptions);
                    break;
                case DBUtilityAction.UpgradeSchema:
                    HandleActionUpgradeSchema(pOptions);
                    break;
                case DBUtilityAction.CreateScript:
                    HandleActionCreateScript(pOptions);
                    break;
                case DBUtilityAction.UpgradeScript:
                    HandleActionUpgradeScript(pOptions);
                    break;
                case DBUtilityAction.UpgradePreview:
                    HandleActionUpgradePreview(pOptions);
                    break;
                case DBUtilityAction.RefreshFactTables:
                    HandleActionRefreshFactTables(pOptions);
                    break;
                case DBUtilityAction.CleanSchema:
                    HandleCleanSchema(pOptions);
                    break;
                case DBUtilityAction.ExportAllAWE10:
                    HandleExportAllAWM10(pOptions);
                    break;
                case DBUtilityAction.PurgeARMData:
                    HandlePurgeARMData(pOptions);
                    break;
                case DBUtilityAction.None:
                    throw new DBUtilityException(DBUtilityErrorType.InvalidCommandLineArguments,
                        string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.MissingRequiredOptionErrorMessage,
                            DBUtilityOption.Action.GetCommandLineArgument()));
                default:
                    throw new DBUtilityException(DBUtilityErrorType.GeneralError, "Unhandled Action: " + pOptions.GetDBUtilityAction().ToString());
            }
        }


        /// <summary>
        /// Reads the version state without an explicit connect or a ProcessDatabaseState check, and
        /// the bool from IsDatabaseValid is discarded. The state written by RecordDatabaseState is
        /// therefore this action's only report of the database version.
        /// </summary>
        private static void HandleActionCheckVersion(DBUtilityOptions pOptions)
        {
            Logger.Info(DBUtilityStrings.CheckingVersionMessage);
            IDatabaseHandler databaseHandler = ResolveDatabaseHandler(pOptions);
            databaseHandler.InitializeProperties(pOptions, databaseHandler.DatabaseType);
            DatabaseManager databaseManager = DatabaseManager.NewInstance(databaseHandler, pOptions);

            databaseManager.IsDatabaseValid();

            RecordDatabaseState(pOptions, databaseManager.DatabaseState, false); 
        }


        /// <summary>
        /// Applies an upgrade only to a database reported as VersionOlder; a current database is
        /// logged and recorded without changes. ProcessDatabaseState throws for Error,
        /// Uninitialized and VersionNewer, and that exception leaves before the disconnect and
        /// before any result file is written.
        /// </summary>
        private static void HandleActionUpgradeSchema(DBUtilityOptions pOptions)
        {
            Logger.Info(DBUtilityStrings.UpgradingSchemaMessage);

            IDatabaseHandler databaseHandler = ResolveDatabaseHandler(pOptions);
            databaseHandler.InitializeProperties(pOptions, databaseHandler.DatabaseType);
            DatabaseManager databaseManager = DatabaseManager.NewInstance(databaseHandler, pOptions);

            databaseManager.ConnectToDatabaseServer();
            ProcessDatabaseState(databaseManager);
            if (DatabaseState.VersionOlder.Equals(databaseManager.DatabaseState))
            {
                databaseManager.UpgradeDatabase();
            }
            databaseManager.DisconnectFromDatabaseServer();
            RecordDatabaseState(pOptions, databaseManager.DatabaseState, false);
        }   


        /// <summary>
        /// Writes a full creation script to a new file without connecting to any database; the
        /// handler is used only to find the script directory and to drive ScriptCreationExecutor.
        /// SQLite is rejected before the script file option is even checked.
        /// </summary>
        private static void HandleActionCreateScript(DBUtilityOptions pOptions)
        {
            Logger.Info(DBUtilityStrings.GenerateCreateScriptMessage);

            CheckRequiredOption(pOptions, DBUtilityOption.DatabaseType);

            DatabaseType databaseType = ResolveDatabaseType(pOptions);
            if (DatabaseType.SQLite == databaseType)
            {
                throw new DBUtilityException(DBUtilityErrorType.GeneralError, DBUtilityStrings.SQLiteUnsupported);
            }

            CheckRequiredOption(pOptions, DBUtilityOption.ScriptFile);
            string scriptFilePath = pOptions.GetOption(DBUtilityOption.ScriptFile);

            IDatabaseHandler databaseHandler = ResolveDatabaseHandler(pOptions);
            string createDatabaseScriptsDirectory = ScriptsDirectoryResolver.ResolveScriptsDirectory(pOptions, databaseHandler);
       
            // Refusing an existing file also means the cleanup in the catch below deletes only a
            // file this run started.
            if (File.Exists(scriptFilePath))
            {
                throw new DBUtilityException(DBUtilityErrorType.GeneralError,
                    string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.ScriptFileAlreadyExistsErrorMessage, scriptFilePath));
            }
            // Order matters: a foreign key can only reference a key that already exists, so tables
            // and primary keys are created before foreign keys, with indexes, procedures and views
            // after them.
            string[] createScriptFilenames = new string[] {
                "create_1_tables.sql",
                "create_2_primary_keys.sql",
                "create_3_foreign_keys.sql",
                "create_4_indexes.sql",
                "create_5_sprocs.sql",
                "create_6_views.sql"
            };

            // The using block sits inside the try, so the executor is disposed before the catch
            // runs. The partially written script is then removed and the original exception
            // rethrown unchanged for SubprocessWrapper to map.
            try
            {
                using (ScriptCreationExecutor scriptCreationExecutor = new ScriptCreationExecutor(scriptFilePath, databaseHandler))
                {

                    foreach (string createScriptFilename in createScriptFilenames)
                    {
                        // The directory string is joined by plain concatenation, so each file is
                        // looked up inside that directory only if ResolveScriptsDirectory returns
                        // a path ending in a separator.
                        scriptCreationExecutor.ExecuteSqlFile(createDatabaseScriptsDirectory + createScriptFilename);
                    }
                }
                
            }
            catch (System.Exception)
            {
                if (File.Exists(scriptFilePath))
                {
                    File.Delete(scriptFilePath);
                }
                throw;
            }
        }

        /// <summary>
        /// Stops actions on states they must not continue from: Error, Uninitialized and
        /// VersionNewer throw DatabaseInErrorState. VersionOlder is logged as a warning and
        /// VersionCurrent as information, leaving callers to decide what to do with those two. Any
        /// other state is a GeneralError.
        /// </summary>
        private static void ProcessDatabaseState(DatabaseManager pDatabaseManager)
        {
            switch (pDatabaseManager.DatabaseState)
            {
                case DatabaseState.Error:
                    throw new DBUtilityException(DBUtilityErrorType.DatabaseInErrorState, DBUtilityStrings.InErrorStateMessage);
                case DatabaseState.Uninitialized:
                    throw new DBUtilityException(DBUtilityErrorType.DatabaseInErrorState, DBUtilityStrings.InUninitializedStateMessage);
                case DatabaseState.VersionOlder:
                    string olderMessage = string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.InOlderStateMessage,
                        pDatabaseManager.CurrentVersion, pDatabaseManager.RequiredVersion);
                    Logger.Warn(olderMessage);
                    break;
                case DatabaseState.VersionCurrent:
                    string currentMessage = string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.InCurrentStateMessage, pDatabaseManager.CurrentVersion);
                    Logger.Info(currentMessage);
                    break;
                case DatabaseState.VersionNewer:
                    throw new DBUtilityException(DBUtilityErrorType.DatabaseInErrorState,
                        string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.InNewerStateMessage,
                            pDatabaseManager.CurrentVersion, pDatabaseManager.RequiredVersion));
                default:
                    throw new DBUtilityException(DBUtilityErrorType.GeneralError, "Unhandled DatabaseState: " + pDatabaseManager.DatabaseState.ToString());
            }
        }


        /// <summary>
        /// Follows the same path as the schema upgrade, but writes the upgrade statements to a new
        /// script file through ScriptLog instead of applying them. Only a VersionOlder database
        /// produces statements, and ScriptLog is initialized before the database type is resolved.
        /// </summary>
        private static void HandleActionUpgradeScript(DBUtilityOptions pOptions)
        {
            Logger.Info(DBUtilityStrings.GenerateUpgradeScriptMessage);

            CheckRequiredOption(pOptions, DBUtilityOption.ScriptFile);
            string scriptFilePath = pOptions.GetOption(DBUtilityOption.ScriptFile);

            if (File.Exists(scriptFilePath))
            {
                throw new DBUtilityException(DBUtilityErrorType.GeneralError,
                    string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.ScriptFileAlreadyExistsErrorMessage, scriptFilePath));
            }
            ScriptLog.Initialize(scriptFilePath);           
            IDatabaseHandler databaseHandler = ResolveDatabaseHandler(pOptions);
            databaseHandler.InitializeProperties(pOptions, databaseHandler.DatabaseType);
            DatabaseManager databaseManager = DatabaseManager.NewInstance(databaseHandler, pOptions);

            databaseManager.ConnectToDatabaseServer();
            ProcessDatabaseState(databaseManager);
            if (DatabaseState.VersionOlder.Equals(databaseManager.DatabaseState))
            {
                databaseManager.GenerateUpgradeScript(ScriptLog.Log);
            }
            databaseManager.DisconnectFromDatabaseServer();
            RecordDatabaseState(pOptions, databaseManager.DatabaseState, false);
        }
  

        /// <summary>
        /// Previews an upgrade without calling ProcessDatabaseState, so it proceeds for any
        /// database state, and records whether PreviewDatabaseUpgrade reported a prerequisites
        /// failure. The type is parsed first, so an invalid type is reported ahead of a missing
        /// script file.
        /// </summary>
        private static void HandleActionUpgradePreview(DBUtilityOptions pOptions)
        {
            Logger.Info(DBUtilityStrings.UpgradePreviewMessage);

            DatabaseType databaseType = ResolveDatabaseType(pOptions);

            CheckRequiredOption(pOptions, DBUtilityOption.ScriptFile);

            string scriptFilePath = pOptions.GetOption(DBUtilityOption.ScriptFile);

            if (File.Exists(scriptFilePath))
            {
                throw new DBUtilityException(DBUtilityErrorType.GeneralError,
                    string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.ScriptFileAlreadyExistsErrorMessage, scriptFilePath));
            }
            ScriptLog.Initialize(scriptFilePath);

            IDatabaseHandler databaseHandler = ResolveDatabaseHandler(pOptions);
            databaseHandler.InitializeProperties(pOptions, databaseHandler.DatabaseType);
            DatabaseManager databaseManager = DatabaseManager.NewInstance(databaseHandler, pOptions);

            // connect to database
            databaseManager.ConnectToDatabaseServer();

            bool hasPrerequisitesFailure = databaseManager.PreviewDatabaseUpgrade(databaseType);

            // disconnect from database
            databaseManager.DisconnectFromDatabaseServer();

            // Record connection state and Prerequisites failure to resultFile
            RecordDatabaseState(pOptions, databaseManager.DatabaseState, hasPrerequisitesFailure);
        }

        /// <summary>
        /// Runs only for SQL Server; other types log a message and return with no result file and a
        /// Success exit status. The refresh time comes from EFTTime in the exact form
        /// yyyy-MM-ddTHH:mm:ss.fff, or is the current time when that option is absent or does not
        /// match.
        /// </summary>
        private static void HandleActionRefreshFactTables(DBUtilityOptions pOptions)
        {
            Logger.Info(DBUtilityStrings.RefreshFACTTableMessage);

            IDatabaseHandler databaseHandler = ResolveDatabaseHandler(pOptions);

            if (DatabaseType.SQLServer != databaseHandler.DatabaseType)
            {
                Logger.Info("Refresh Fact Tables is only available for SQL Server.");
                return;
            }

            DateTime refreshTime;
            if (!DateTime.TryParseExact(pOptions.GetOption(DBUtilityOption.EFTTime), "yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.CurrentCulture, DateTimeStyles.None, out refreshTime))
                refreshTime = DateTime.Now;

            // Milliseconds is the millisecond component (0 to 999), not the total, so smallWait
            // always falls between 119001 and 120000. Example: 10:15:30.250 gives 119750; the
            // thread sleeps that long and refreshTime becomes 10:17:30.000, about two minutes
            // later on a whole second.
            TimeSpan timeOfDay = refreshTime - refreshTime.Date;
            int smallWait = (120000 - timeOfDay.Milliseconds);

            if (smallWait > 0)
                Thread.Sleep(smallWait);

            refreshTime = refreshTime.AddMilliseconds(smallWait);

            // Waits while files matching EFT_ARM_*.sql remain in the parent of the working
            // directory, polling every 5 seconds up to 120 times (ten minutes). Each wait also
            // moves refreshTime forward 5 seconds, so it keeps pace with the sleep.
            var agent = System.IO.Directory.GetFiles("..", "EFT_ARM_*.sql");
            int attempts=0;
            while (agent.Length != 0 && attempts < 120)
            {
                Thread.Sleep(5000);
                refreshTime=refreshTime.AddMilliseconds(5000);
                agent = System.IO.Directory.GetFiles("..", "EFT_ARM_*.sql");
                attempts++;
            }

            // If the files never disappear, nothing is refreshed. With no exception raised, the
            // run still exits with Success and writes no result file.
            if (agent.Length != 0)
            {
                Logger.Error("EFT audit logging has failed.");
                return;
            }

            databaseHandler.InitializeProperties(pOptions, databaseHandler.DatabaseType);
            DatabaseManager databaseManager = DatabaseManager.NewInstance(databaseHandler, pOptions);

            // connect to database
            databaseManager.ConnectToDatabaseServer();
            ProcessDatabaseState(databaseManager);

            // A VersionOlder database passes ProcessDatabaseState but is not refreshed; its state
            // is still recorded.
            if (DatabaseState.VersionCurrent.Equals(databaseManager.DatabaseState))
            {
                databaseManager.RefreshFactTables(refreshTime);
            }

            // disconnect from database
            databaseManager.DisconnectFromDatabaseServer();

            // Record connection state and Prerequisites failure to resultFile
            RecordDatabaseState(pOptions, databaseManager.DatabaseState, false);
        }

        /// <summary>
        /// Uses the same gating as the fact table refresh: SQL Server only, and the purge runs only
        /// on a VersionCurrent database, with the parsed RetentionDays count passed to
        /// PurgeARMData.
        /// </summary>
        private static void HandlePurgeARMData(DBUtilityOptions pOptions)
        {
            Logger.Info(DBUtilityStrings.PurgeARMDataMessage);

            IDatabaseHandler databaseHandler = ResolveDatabaseHandler(pOptions);

            if (DatabaseType.SQLServer != databaseHandler.DatabaseType)
            {
                Logger.Info("Purge ARM Data is only available for SQL Server.");
                return;
            }

            int noOfDays = 0;
            try
            {
                // A non-numeric RetentionDays ends in InvalidCommandLineArguments; a missing option
                // or an out-of-range number raises an exception other than FormatException and
                // ends in GeneralError.
                noOfDays = int.Parse(pOptions.GetOption(DBUtilityOption.RetentionDays));
            }
            catch(FormatException ex) { throw new DBUtilityException(DBUtilityErrorType.InvalidCommandLineArguments, ex.Message, ex); }

          
            databaseHandler.InitializeProperties(pOptions, databaseHandler.DatabaseType);
            DatabaseManager databaseManager = DatabaseManager.NewInstance(databaseHandler, pOptions);

            // connect to database
            databaseManager.ConnectToDatabaseServer();
            ProcessDatabaseState(databaseManager);

            if (DatabaseState.VersionCurrent.Equals(databaseManager.DatabaseState))
            {
                databaseManager.PurgeARMData(noOfDays);
            }

            // disconnect from database
            databaseManager.DisconnectFromDatabaseServer();

            // Record connection state and Prerequisites failure to resultFile
            RecordDatabaseState(pOptions, databaseManager.DatabaseState, false);
        }

        /// <summary>
        /// Runs for SQLite only. It skips ProcessDatabaseState, so CleanSchema runs whatever
        /// version state the database reports.
        /// </summary>
        private static void HandleCleanSchema(DBUtilityOptions pOptions)
        {
            Logger.Info(DBUtilityStrings.CleanSchemaMessage);

            IDatabaseHandler databaseHandler = ResolveDatabaseHandler(pOptions);

            if (DatabaseType.SQLite != databaseHandler.DatabaseType)
            {
                Logger.Info("Clean Schema is only available for SQLite.");
                return;
            }

            databaseHandler.InitializeProperties(pOptions, databaseHandler.DatabaseType);
            DatabaseManager databaseManager = DatabaseManager.NewInstance(databaseHandler, pOptions);

            // connect to database
            databaseManager.ConnectToDatabaseServer();

            databaseManager.CleanSchema();
          

            // disconnect from database
            databaseManager.DisconnectFromDatabaseServer();

            // Record connection state and Prerequisites failure to resultFile
            RecordDatabaseState(pOptions, databaseManager.DatabaseState, false);
        }

        /// <summary>
        /// Runs for SQLite only. Every exception is caught, logged and printed to the console, so a
        /// failed export still returns Success, writes no error file, and skips the disconnect and
        /// the result file.
        /// </summary>
        private static void HandleExportAllAWM10(DBUtilityOptions pOptions)
        {
            Logger.Info(DBUtilityStrings.ExportAllAWE10Message);

            IDatabaseHandler databaseHandler = ResolveDatabaseHandler(pOptions);

            if (DatabaseType.SQLite != databaseHandler.DatabaseType)
            {
                Logger.Info("Exporting of the AW10 Tasks is only available for SQLite.");
                return;
            }
            try
            {
                databaseHandler.InitializeProperties(pOptions, databaseHandler.DatabaseType);
                DatabaseManager databaseManager = DatabaseManager.NewInstance(databaseHandler, pOptions);

                // connect to database
                databaseManager.ConnectToDatabaseServer();

                databaseManager.ExportAllAWETasks();

                // disconnect from database
                databaseManager.DisconnectFromDatabaseServer();

                // Record connection state and Prerequisites failure to resultFile
                RecordDatabaseState(pOptions, databaseManager.DatabaseState, false);
            }
            catch (System.Exception ex) 
            {
                Logger.ErrorFormat("Error occured {0}", ex.Message);
                Console.WriteLine(ex.ToString());
            }
        }


        /// <summary>
        /// Writes the state as Java-style properties: DatabaseState is the enum's integer value in
        /// invariant culture, and HasPrerequisitesFailure is True or False. Without a ResultFile
        /// option, nothing is written.
        /// </summary>
        private static void RecordDatabaseState(DBUtilityOptions pOptions, DatabaseState pDatabaseState, bool pHasPrerequisitesFailure)
        {
            if (!pOptions.HasOption(DBUtilityOption.ResultFile))
            {
                Logger.Debug("DBUtility.RecordDatabaseState(): No result file specified on command line, database state will not be recorded.");
                return;
            }
            string resultFilename = pOptions.GetOption(DBUtilityOption.ResultFile);

            // A previous result file is replaced here; a run that stops before recording its state
            // leaves the previous file in place.
            if (File.Exists(resultFilename))
            {
                Logger.Debug("DBUtility.RecordDatabaseState(): Deleting existing result file: " + resultFilename);
                File.Delete(resultFilename);
            }
            JavaProperties properties = new JavaProperties();
            properties.SetProperty("DatabaseState", ((int)pDatabaseState).ToString(CultureInfo.InvariantCulture));
            properties.SetProperty("HasPrerequisitesFailure", pHasPrerequisitesFailure.ToString());
            using (FileStream fileStream = new FileStream(resultFilename, FileMode.Create))
            {
                properties.Store(fileStream, null);
            }
            Logger.Debug("DBUtility.RecordDatabaseState(): Recorded database state to result file: " + resultFilename);
        }


        /// <summary>
        /// Throws InvalidCommandLineArguments, which makes HandleException print the usage text
        /// after the message.
        /// </summary>
        private static void CheckRequiredOption(DBUtilityOptions pOptions, DBUtilityOption pOption)
        {
            if (!pOptions.HasOption(pOption))
            {
                throw new DBUtilityException(DBUtilityErrorType.InvalidCommandLineArguments,
                    string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.MissingRequiredOptionErrorMessage, pOption.GetCommandLineArgument()));
            }
        }


        /// <summary>
        /// Parses the option case-insensitively, so sqlserver and SQLSERVER both give SQLServer;
        /// Enum.Parse also accepts a numeric string. Any parse failure becomes
        /// InvalidCommandLineArguments, carrying the rejected text and the original exception.
        /// </summary>
        private static DatabaseType ResolveDatabaseType(DBUtilityOptions pOptions)
        {
            CheckRequiredOption(pOptions, DBUtilityOption.DatabaseType);
            DatabaseType databaseType;
            string databaseTypeString = pOptions.GetOption(DBUtilityOption.DatabaseType);
            try
            {
                databaseType = (DatabaseType)Enum.Parse(typeof(DatabaseType), databaseTypeString, true);
            }
            catch (System.Exception ex)
            {
                throw new DBUtilityException(DBUtilityErrorType.InvalidCommandLineArguments,
                    string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.InvalidTypeErrorMessage,
                        databaseTypeString, DBUtilityOption.DatabaseType.GetCommandLineArgument()), ex);
            }
            Logger.Debug("DBUtility.ResolveDatabaseType(): Resolved database type: " + databaseType.ToString());
            return databaseType;
        }


        /// <summary>
        /// Each call parses the option again, so a handler that calls both ResolveDatabaseType and
        /// this method parses it twice with the same result.
        /// </summary>
        private static IDatabaseHandler ResolveDatabaseHandler(DBUtilityOptions pOptions)
        {
            DatabaseType databaseType = ResolveDatabaseType(pOptions);
            return DatabaseHandlerFactory.GetDatabaseHandler(databaseType);
        }

        private static void Pause()
        {
            Console.WriteLine(DBUtilityStrings.ConsolePausePrompt);
            // The intercept flag keeps the pressed key from being echoed.
            Console.ReadKey(true);
        }

        /// <summary>
        /// The order of steps matters. Console logging comes first so parse failures are logged.
        /// The pause flag is read before the help check so help output still pauses. The error file
        /// is set before any action can fail. _currentAction is set before the help and no-argument
        /// checks so DisplayUsage can show that action's usage.
        /// </summary>
        private void Subprocess(string[] pArgs)
        {
            InitializeConsoleLog();

            CommandLineParser commandLineParser = new CommandLineParser();
            commandLineParser.Parse(pArgs);

            var options = commandLineParser.DBUtilityOptions;

            if (options.HasOption(DBUtilityOption.Verbose))
            {
                EnableVerboseLogging();
            }
            _pauseOptionSpecified = options.HasOption(DBUtilityOption.Pause);

            if (options.HasOption(DBUtilityOption.LogFile))
            {
                InitializeLogging(options.GetOption(DBUtilityOption.LogFile));
            }

            if (options.HasOption(DBUtilityOption.ErrorFile))
            {
                _errorFilename = options.GetOption(DBUtilityOption.ErrorFile);
                Logger.Debug("DBUtility.Subprocess(): Error file: " + _errorFilename);
            }

            // The SQLite file path is only logged here.
            if ( options.HasOption(DBUtilityOption.SQLiteFilePath))
            {
                string sqliteDBFile = options.GetOption(DBUtilityOption.SQLiteFilePath);               
                Logger.Debug("DBUtility.Subprocess(): SQLite file: " + sqliteDBFile);
            }

          


            Logger.Debug("DBUtility.Subprocess(): Current action option: " + options.GetOption(DBUtilityOption.Action));
            _currentAction = options.GetDBUtilityAction();
            Logger.Debug("DBUtility.Subprocess(): Resolved action: " + _currentAction.ToString());

            _helpOptionSpecified = options.HasOption(DBUtilityOption.Help);
            // Help is raised as an InvalidCommandLineArguments exception, which sends it down the
            // usage path in HandleException; the stored help flag then suppresses the error
            // message and the error file. An empty argument list takes the same path after
            // parsing.
            if ((pArgs.Length == 0) || _helpOptionSpecified)
            {
                throw new DBUtilityException(DBUtilityErrorType.InvalidCommandLineArguments, DBUtilityStrings.NoArgumentsErrorMessage);
            }

            CheckRequiredOption(options, DBUtilityOption.Action);

            HandleAction(options);
        }


        /// <summary>
        /// Builds one message from the exception and, if present, its direct inner exception only,
        /// using the ExceptionSubmessageLogFormat resource; the full exception goes to the debug
        /// log. Argument errors end with the usage text, and all other errors end with an error log
        /// entry and the error file.
        /// </summary>
        private void HandleException(DBUtilityException pException)
        {
            string exceptionMessage = pException.Message;
            string exceptionSubmessage = null;
            if (pException.InnerException != null)
            {
                exceptionSubmessage = pException.InnerException.Message;
            }

            string fullExceptionMessage = exceptionMessage;
            if (exceptionSubmessage != null)
            {
                fullExceptionMessage = string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.ExceptionSubmessageLogFormat,
                    exceptionMessage, exceptionSubmessage);
            }

            Logger.Debug(fullExceptionMessage, pException);

            if (DBUtilityErrorType.InvalidCommandLineArguments.Equals(pException.ErrorType))
            {
                if (!_helpOptionSpecified)
                {
                    Console.WriteLine();
                    Logger.Error(fullExceptionMessage);
                    WriteLastError(fullExceptionMessage);
                }
                Console.WriteLine();
                DisplayUsage();
                Console.WriteLine();
                return;
            }

            Console.WriteLine();
            Logger.Error(fullExceptionMessage);
            WriteLastError(fullExceptionMessage);
        }


        /// <summary>
        /// Replaces any previous error file with the latest message. If the old file cannot be
        /// deleted, the error is logged and nothing is written.
        /// </summary>
        private void WriteLastError(string pError)
        {
            if (_errorFilename == null)
            {
                Logger.Debug("DBUtility.WriteLastError(): Error file is not set, skipping error file write.");
                return;
            }
            FileInfo errorFileInfo = new FileInfo(_errorFilename);
            if (errorFileInfo.Exists)
            {
                Logger.Debug("DBUtility.WriteLastError(): Removing existing error file \"" + errorFileInfo.FullName + "\"");
                try
                {
                    errorFileInfo.Delete();
                }
                catch (System.Exception ex)
                {
                    Logger.Error("Failed to delete existing error file \"" + errorFileInfo.FullName + "\"", ex);
                    return;
                }
            }
            using (StreamWriter streamWriter = new StreamWriter(_errorFilename))
            {
                try
                {
                    streamWriter.WriteLine(pError);
                }
                catch (IOException ex)
                {
                    Logger.Error("Failed to write error \"" + pError + "\" to error file \"" + errorFileInfo.FullName + "\"", ex);
                }
            }
        }


        /// <summary>
        /// Looks up Usage_ plus the action name in the DBUtilityStrings resources and prints it as
        /// a format string, with the executable's file name as {0} and its assembly version as {1}.
        /// With no matching resource, only an error is logged.
        /// </summary>
        private void DisplayUsage()
        {
            Assembly thisExe = Assembly.GetExecutingAssembly();
            ResourceManager resourceManager = new ResourceManager("DBUtility.Resources.DBUtilityStrings", thisExe);
            // Case is ignored, so RefreshFactTables finds its usage stored as Usage_RefreshFACTTables.
            resourceManager.IgnoreCase = true;
            string usageKey = string.Format(CultureInfo.InvariantCulture, "Usage_{0}", _currentAction.ToString());
            string usageString = resourceManager.GetString(usageKey);
            if (usageString == null)
            {
                Logger.Error("Failed to locate usage resource for key: " + usageKey);
                return;
            }
            Version version = thisExe.GetName().Version;
            string filename = Path.GetFileName(thisExe.Location);
            Console.Write(usageString, filename, version);
        }


        /// <summary>
        /// Only the console threshold changes; the root level is already ALL from
        /// InitializeConsoleLog, which Subprocess runs before this.
        /// </summary>
        private void EnableVerboseLogging()
        {
            Logger.Debug("Enabling verbose logging.");
            if (_consoleAppender == null)
            {
                Logger.Error("EnableVerboseLogging: Called before console appender initialized.");
                return;
            }
            Hierarchy hierarchy = (Hierarchy)LogManager.GetRepository();
            _consoleAppender.Threshold = hierarchy.LevelMap["ALL"];
        }


        private void InitializeConsoleLog()
        {
            if (_consoleLoggingInitialized)
            {
                Logger.Debug("DBUtility.InitializeConsoleLog(): Console logging is already initialized...");
                return;
            }
            _consoleLoggingInitialized = true;

            // The root accepts every level so that filtering happens in each appender: the console
            // shows INFO and above until verbose mode, while the file appender keeps everything.
            Hierarchy hierarchy = (Hierarchy)LogManager.GetRepository();
            Logger root = hierarchy.Root;
            root.Level = hierarchy.LevelMap["ALL"];

            this._consoleAppender = new ConsoleAppender
            {
                Layout = new PatternLayout(ConsoleLayoutPattern),
                Threshold = hierarchy.LevelMap["INFO"],
            };
            root.AddAppender(_consoleAppender);
        }


        /// <summary>
        /// Adds a rolling log file that appends to an existing file and keeps every level. A null
        /// path or a second call adds nothing.
        /// </summary>
        private void InitializeLogging(string pLogFile)
        {
            if (pLogFile == null)
            {
                Logger.Error("pLogFile == null");
                return;
            }
            if (_fileLoggingInitialized)
            {
                Logger.Debug("File logging has already been initialized...");
                return;
            }
            _fileLoggingInitialized = true;

            Hierarchy hierarchy = (Hierarchy)LogManager.GetRepository();
            Logger root = hierarchy.Root;

            RollingFileAppender rollingFileAppender = new RollingFileAppender
            {
                Name = AppenderName,
                Layout = new PatternLayout(FileLayoutPatern),
                Threshold = hierarchy.LevelMap["ALL"],
                AppendToFile = true,
                File = pLogFile,
                MaxSizeRollBackups = DefaultMaxBackupIndex,
                MaximumFileSize = DefaultMaxFileSize
            };
            // An appender built in code needs ActivateOptions before it is added, so that it opens
            // the file with these settings.
            rollingFileAppender.ActivateOptions();

            root.AddAppender(rollingFileAppender);
        }
    }
}
