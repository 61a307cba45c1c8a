/*
 * Appends the statements of one or more SQL files to a newly created script file, in the order the
 * files are passed. Each file is split by SQLCommandReader with "--" comment lines dropped. Each
 * statement is passed through the handler's FormatStatementForScript before it is written. Dispose
 * closes the writer, which flushes what it has buffered.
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
    /// <summary>
    /// Writes the statements of SQL files, formatted for a script of the handler's type, into one new
    /// script file.
    /// </summary>
    internal class ScriptCreationExecutor : IDisposable
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(ScriptCreationExecutor));

        private readonly IDatabaseHandler _handler;
        private readonly StreamWriter _writer;

        public ScriptCreationExecutor(string pScriptFilePath, IDatabaseHandler pHandler)
        {
            _handler = pHandler;
            // CreateNew throws IOException if the script file already exists, so an earlier script
            // is never overwritten.
            _writer = new StreamWriter(new FileStream(pScriptFilePath, FileMode.CreateNew, FileAccess.Write));
        }

        public void ExecuteSqlFile(string pSqlFilePath)
        {
            Logger.Info(string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.ExecutingSQLFromFileMessage, pSqlFilePath));
            // A missing file is reported as a GeneralError before any reading starts.
            if (!File.Exists(pSqlFilePath))
            {
                throw new DBUtilityException(DBUtilityErrorType.GeneralError,
                    string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.FileNotFoundErrorMessage, pSqlFilePath));
            }
            try
            {
                using (SQLCommandReader reader = new SQLCommandReader(pSqlFilePath, true))
                {
                    foreach (string statement in reader)
                    {
                        // Write adds no line break, so the handler's formatting alone separates
                        // statements in the script.
                        _writer.Write(_handler.FormatStatementForScript(statement));
                    }
                }
            }
            catch (IOException ex)
            {
                // Only IOException is wrapped; other exceptions pass up unchanged.
                throw new DBUtilityException(DBUtilityErrorType.GeneralError,
                    string.Format(CultureInfo.CurrentCulture, DBUtilityStrings.UnableToReadFileErrorMessage, pSqlFilePath), ex);
            }
        }

        public void Dispose()
        {
            _writer.Dispose();
        }
    }
}
