#region Using Directives

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DBUtility.DatabaseProperties;
using DBUtility.Resources;
using DBUtility.Utilities;
using DBUtility.Exception;

#endregion Using Directives

namespace DBUtility.DatabaseHandler
{
    /// <summary>
    /// Handler that implements specific database calls for SQLite databases.
    /// </summary>
    internal class SQLiteDatabaseHandler : AbstractDatabaseHandler
    {

        #region Constants

        /// <summary>
        /// Delimiter placed at the end of each statement.
        /// </summary>
        private const string StatementDelimiter = ";";

        /// <summary>
        /// Holds onto the name used to specify what table will be used to verify version records with.
        /// </summary>
        private const string _versionTableName = "SchemaVersion";

        /// <summary>
        /// Holds onto the name used to specify what table will be used to verify initialization records with.
        /// </summary>
        private const string _initializedTableName = "Site";

        #endregion Constants

        #region Constructor

        public SQLiteDatabaseHandler() : base(DatabaseType.SQLite, new SQLiteDatabaseProperties(), String.Empty)
        {
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Retreives the <see cref="String"/> representing the table name to use to verify existing versions.
        /// </summary>
        public override string VersionTableName
        {
            get { return _versionTableName; }
        }

        /// <summary>
        /// Retreives the <see cref="String"/> representing the table name to use to verify initialization state.
        /// </summary>
        public override string InitializedTableName
        {
            get { return _initializedTableName; }
        }

        #endregion Properties

        #region Functions

        /// <summary>
        /// Appends ';' and a newline after the statement once its variables have been resolved.
        /// Null or empty input is returned unchanged.
        /// </summary>
        public override String FormatStatementForScript(string pStatement)
        {
            if (String.IsNullOrEmpty(pStatement))
                return pStatement;

            pStatement = this.ResolveStatementVariables(pStatement);

            StringBuilder statementBuilder = new StringBuilder();
            statementBuilder.Append(pStatement);
            statementBuilder.Append(StatementDelimiter);
            statementBuilder.Append(Environment.NewLine);

            return statementBuilder.ToString();
        }

        /// <summary>
        /// Size in bytes is page_size times page_count. For example, 4096 times 250 gives
        /// 1,024,000. A missing row or NULL value yields a message instead of a size.
        /// </summary>
        public override Tuple<DatabaseSize, string> ResolveDatabaseSize(DatabaseConnection pDatabaseConnection)
        {
            if (pDatabaseConnection == null)
                throw new ArgumentNullException("pDatabaseConnection");

            try
            {
                long pageSize = 1;
                long pageCount = 1;

                using (var command = pDatabaseConnection.CreateCommand())
                {
                    command.Connection = pDatabaseConnection.Connection;
                    command.CommandText = "pragma page_size";

                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            if (reader.IsDBNull(0))
                            {
                                return new Tuple<DatabaseSize, string>(null, DBUtilityStrings.DatabaseSizeNoDataSQLite);
                            }
                            else
                            {
                                pageSize = (long)reader[0];
                            }
                        }
                        else
                        {
                            return new Tuple<DatabaseSize, string>(null, DBUtilityStrings.DatabaseSizeNoDataSQLite);
                        }
                    }
                }

                using (var command = pDatabaseConnection.CreateCommand())
                {
                    command.Connection = pDatabaseConnection.Connection;
                    command.CommandText = "pragma page_count";

                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            if (reader.IsDBNull(0))
                            {
                                return new Tuple<DatabaseSize, string>(null, DBUtilityStrings.DatabaseSizeNoDataSQLite);
                            }
                            else
                            {
                                pageCount = (long)reader[0];

                                return new Tuple<DatabaseSize, string>(new DatabaseSize(pageSize * pageCount), null);
                            }
                        }
                        else
                        {
                            return new Tuple<DatabaseSize, string>(null, DBUtilityStrings.DatabaseSizeNoDataSQLite);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                string error = DBUtilityStrings.DatabaseSizeUnexpectedError;
                Logger.Error(error, ex);
                return new Tuple<DatabaseSize, string>(null, error);
            }
        }

        public override bool ValidateCurrentUser(DatabaseConnection pDatabaseConnection, DatabaseVersion pCurrentVersion)
        {
            //we are not validating the current user for now. Keep track of whether or not the sqlite-net.dll is capable of granting us this information.
            return false;
        }

        public override void CleanSchema(DatabaseConnection pDatabaseConnection)
        {
            // Fix the missing On Delete Cascade foreign key declaration
            // Note: we will have to fix all the foreign key issues one at a time in the createStatement registry
            this.FixForeignKey(pDatabaseConnection, "Participation");
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// Rebuilds one table so its foreign keys cascade on delete: copy into a temporary table
        /// with the fixed definition, drop the original, rename the copy, then recreate its
        /// indexes. Returns false when no change was made or the fix could not be confirmed.
        /// </summary>
        private bool FixForeignKey(DatabaseConnection pDatabaseConnection, string tableName) 
        {
            if (pDatabaseConnection == null)
                throw new ArgumentNullException("pDatabaseConnection");

            // The name is put directly into SQL text, so only letters, digits, '_' and '-' are
            // accepted. An empty name passes this check.
            if (!this.IsValidTableName(tableName)) 
                throw new ArgumentException("table name is not valid");


            try
            {
                // if we dont have the table, quit
                if (!pDatabaseConnection.TableExists(tableName))
                {
                    Logger.Warn(string.Format("Table '{0}' not found", tableName));
                    return false;
                }

                // get the original create statement
                string createStatement = (string)this.GetDBValue(pDatabaseConnection, string.Format("SELECT SQL FROM sqlite_master WHERE tbl_name = '{0}' AND type = 'table'", tableName));

                // fix the create statement
                if (!this.FixCreateStatement(ref createStatement))
                {
                    Logger.Info(string.Format("Table '{0}': no foreign key to fix", tableName));
                    return false;
                }

                // The backup is taken only once a change is known to be needed, and before
                // anything in the schema is touched.
                if (!this.BackupDatabaseFile()) //! Make a backup of the dataase in the same folder the original database is stored
                {
                    Logger.Error("Failed to backup SQLite database");
                    return false; // We don't want to work with this database anymore
                }

                // the temp table to use for the correction
                string tempTable = tableName + "_temp";

                // The copy-and-rename relies on tableName_temp being free, so the fix stops if
                // that table is left over from an earlier failed run.
                if (pDatabaseConnection.TableExists(tempTable))
                {
                    Logger.Warn(string.Format("Temp table '{0}' already exists", tempTable));
                    return false;
                }

                if (!this.ReplaceCreateStatementTableName(ref createStatement, tableName, tempTable))
                    return false;

                // get the indexes and the drops
                List<string> statements = this.GetDBStringList(pDatabaseConnection,
                    string.Format("SELECT SQL FROM sqlite_master WHERE tbl_name = '{0}' AND type = 'index' AND SQL NOT NULL", tableName));

                //! Disable the foreign key support while it is on, so the DROP below runs no foreign key actions
                long fkSupport = (long)this.GetDBValue(pDatabaseConnection, "PRAGMA foreign_keys;");
                if (fkSupport != 0) {
                    this.ExecuteDBTransaction(pDatabaseConnection, "PRAGMA foreign_keys = false;");
                }

                // build the old data transfer statement
                string statement = "Begin TRANSACTION;" + Environment.NewLine + Environment.NewLine
                    + createStatement + ";" + Environment.NewLine + Environment.NewLine
                    + string.Format("INSERT INTO {0} SELECT * FROM {1};", tempTable, tableName) + Environment.NewLine + Environment.NewLine
                    + string.Format("DROP TABLE {0};", tableName) + Environment.NewLine + Environment.NewLine
                    + string.Format("ALTER TABLE {0} RENAME TO {1};", tempTable, tableName) + Environment.NewLine + Environment.NewLine;

                // The indexes are recreated after the rename, so they attach to the rebuilt table
                // under their original names.
                foreach (string s in statements)
                {
                    statement += s + ";" + Environment.NewLine + Environment.NewLine;
                }
                
                statement += "COMMIT TRANSACTION;" + Environment.NewLine; // A failure is rolled back below, so the check after it finds the table unfixed

                // do transfer (drop, create tablejj

                // ! USE SPECIFIC TRANSACTION STATEMENT, THIS DOESNT WORK W/ SQLCMD EXEC AN OPEN CONNECTION !
                // --> http://www.gibraltarsoftware.com/Blog/Entry/sqlite-net_driver_oddity
                if (!this.ExecuteDBTransaction(pDatabaseConnection, statement)) // !
                    this.ExecuteDBTransaction(pDatabaseConnection, "ROLLBACK TRANSACTION;");
                
                // Re-enable the foreign key support if it was on
                if (fkSupport != 0) {
                    this.ExecuteDBTransaction(pDatabaseConnection, "PRAGMA foreign_keys = true;");
                }

                // get the new create statement and see if it fixed properly
                createStatement = (string)this.GetDBValue(pDatabaseConnection, string.Format("SELECT SQL FROM sqlite_master WHERE tbl_name = '{0}' AND type = 'table'", tableName));

                // If the stored definition still needs fixing, the rebuild did not take effect.
                if (this.FixCreateStatement(ref createStatement))
                {
                    Logger.Warn(string.Format("Table '{0}': foreign key fix failed.", tableName));
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                string error = DBUtilityStrings.DatabaseSizeUnexpectedError;
                Logger.Error(error, ex);
                return false;
            }

            return true;
        }

        private bool IsValidTableName(string tableName)
        {
            foreach (char c in tableName)
            {
                if (c >= '0' && c <= '9') // some numbers
                    continue;

                if (c >= 'A' && c <= 'Z') // some uppercase
                    continue;

                if (c >= 'a' && c <= 'z') // some lowercase
                    continue;

                if (c == '_' || c == '-')
                    continue;

                return false;
            }

            return true;
        }

        /// <summary>
        /// Do a simple query on a database connection and return the first value
        /// </summary>
        /// <param name="pDatabaseConnection">The database connection to query.</param>
        /// <param name="commandText">The query to run.</param>
        /// <returns>The first value of the first row, or a <see cref="DBErrorTypes"/> value if no row was read.</returns>
        private object GetDBValue(DatabaseConnection pDatabaseConnection, string commandText)
        {
            using (var command = pDatabaseConnection.CreateCommand())
            {
                command.Connection = pDatabaseConnection.Connection;
                command.CommandText = commandText;

                using (DbDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // HasRows is always true after a successful Read, so NoRows is never
                        // returned here. An empty result gives SQLFailed instead.
                        if (reader.HasRows)
                        {
                            return reader[0];
                        }
                        else
                        {
                            return DBErrorTypes.NoRows;
                        }
                    }
                    else
                    {
                        return DBErrorTypes.SQLFailed;
                    }
                }
            }
        }

        /// <summary>
        /// Execute a database command
        /// </summary>
        /// <param name="pDatabaseConnection">The database connection to use.</param>
        /// <param name="commandText">The command to execute.</param>
        /// <returns>True if the command ran without an exception.</returns>
        private bool ExecuteDBTransaction(DatabaseConnection pDatabaseConnection, string commandText)
        {
            try
            {
                using (var command = pDatabaseConnection.CreateCommand())
                {
                    command.Connection = pDatabaseConnection.Connection;
                    command.CommandText = commandText;

                    command.ExecuteNonQuery();
                }
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex);
                Logger.Info(commandText);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Execute a query and return a list of string as reuslts
        /// </summary>
        /// <param name="pDatabaseConnection">The database connection to query.</param>
        /// <param name="commandText">The query to run.</param>
        /// <returns>The first column of every returned row.</returns>
        private List<string> GetDBStringList(DatabaseConnection pDatabaseConnection, string commandText)
        {
            List<string> list = new List<string>();

            using (var command = pDatabaseConnection.CreateCommand())
            {
                command.Connection = pDatabaseConnection.Connection;
                command.CommandText = commandText;

                using (DbDataReader reader = command.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // GetString throws on a NULL value, so callers must filter out NULL
                            // rows in their query.
                            list.Add(reader.GetString(0));
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Adds ON DELETE CASCADE to the foreign keys of a create statement.
        /// </summary>
        /// <param name="createStatement">The create statement to fix.</param>
        /// <returns>True if the create statement was changed.</returns>
        private bool FixCreateStatement(ref string createStatement)
        {
            int fromIndex = createStatement.IndexOf('(');
            if (fromIndex == -1)
                return false;

            int untilIndex = createStatement.LastIndexOf(')');
            if (untilIndex < fromIndex)
                return false;

            List<string> constraints = new List<string>();

            // Everything up to and including the first '(' is kept as is, then each column or
            // constraint is rebuilt and appended after it.
            string newCreateStatement = createStatement.Substring(0, fromIndex + 1);
            // The body is split on every comma, so a comma inside a column definition, such as
            // DECIMAL(10,2), splits one definition into two pieces that are handled separately.
            string[] content = createStatement.Substring(fromIndex + 1, untilIndex - fromIndex - 1).Split(',');

            // Matches a column-level foreign key in the uppercased, space-collapsed text, for
            // example "COL" INTEGER CONSTRAINT "FK_X" REFERENCES "T" ("ID").
            Regex foreignRegex = new Regex("(\"[A-Z0-9_\\-]+\") [A-Z ]+ CONSTRAINT (\"[A-Z0-9_\\-]+\") REFERENCES (\"[A-Z0-9_\\-]+\" \\(\"[A-Z0-9_\\-]+\"\\))");
            bool createStateMentChanged = false;

            foreach (string stmt in content)
            {
                string stmtUpr = stmt.ToUpper();
                string stmtTxt = this.RemoveSpecialCharacters(stmtUpr);


                // A table-level FOREIGN KEY clause is kept as written, and the cascade suffix is
                // appended only when it is not already present.
                if (stmtTxt.IndexOf("FOREIGN KEY") > -1) // fix the on delete cascade
                {
                    newCreateStatement += stmt;

                    if (stmtTxt.IndexOf("ON DELETE CASCADE") == -1)
                    {
                        // Trailing whitespace and newlines are trimmed so the suffix sits directly
                        // after the clause, and that whitespace is then put back after the suffix.
                        newCreateStatement = newCreateStatement.TrimEnd() + " ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED";

                        int length = stmtUpr.Length;
                        int trimmedLength = stmtUpr.TrimEnd().Length;

                        if (length > trimmedLength)
                        {
                            // The whitespace that is put back is taken from the uppercased copy,
                            // which only contains whitespace at that point.
                            newCreateStatement += stmtUpr.Substring(trimmedLength, length - trimmedLength);
                        }

                        createStateMentChanged = true;
                    }
                }
                else if (foreignRegex.IsMatch(stmtTxt)) // Convert the column foreign key to a table foreign key
                {
                    // The index skips the opening and closing quotes of the column name and then
                    // finds CONSTRAINT, so the column definition is cut right before its inline
                    // constraint.
                    int firstName = stmtUpr.IndexOf('\"');
                    firstName = stmtUpr.IndexOf('\"', firstName + 1);
                    firstName = stmtUpr.IndexOf("CONSTRAINT", firstName + 1);

                    newCreateStatement += stmt.Substring(0, firstName).TrimEnd();

                    string fk = stmt.Substring(firstName);

                    int fkName = fk.IndexOf('\"');
                    fkName = fk.IndexOf('\"', fkName + 1);
                    int fkRef = fk.ToUpper().IndexOf("REFERENCES", fkName + 1);

                    // The local column is the first quoted name of the definition. This is a
                    // length, not an end index: it spans its two quotes, quotes included.
                    int colNameStart = stmt.IndexOf('\"');
                    int colNameEnd = stmt.IndexOf('\"',colNameStart+1) - colNameStart + 1;

                    string colName = stmt.Substring(colNameStart, colNameEnd);

                    // The table-level constraint is collected and appended after every column.
                    constraints.Add(fk.Substring(0, fkRef) + " FOREIGN KEY (" + colName + ") " + fk.Substring(fkRef) + " ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED");

                    createStateMentChanged = true;
                }
                else
                {
                    newCreateStatement += stmt;
                }
                // A comma is appended after every piece, including the last, and the final
                // trailing comma is removed once the loop has finished.
                newCreateStatement += ",";
            }

            // When nothing changed, the caller's string is left untouched. FixForeignKey relies on
            // this false result to decide that no rebuild is needed, and also to confirm that a
            // rebuild worked.
            if (!createStateMentChanged)
                return false;

            foreach (string constraint in constraints)
            {
                newCreateStatement += "\n" + constraint + ",";
            }

            // Removes the single trailing comma left by the loop or by the last constraint.
            newCreateStatement = newCreateStatement.Substring(0, newCreateStatement.Length - 1);
            
            // Adds back everything from the last ')' onward, so any text after the column list is
            // kept.
            newCreateStatement += createStatement.Substring(untilIndex, createStatement.Length - untilIndex);

            createStatement = newCreateStatement;

            return true;
        }

        private string RemoveSpecialCharacters(string text)
        {
            text = text.Replace('\n', ' ');
            text = text.Replace('\t', ' ');
            text = text.Replace('\r', ' ');

            int preLength = 0;
            // Collapses runs of spaces down to one, repeating until the length stops changing. For
            // example, four spaces become two and then one, so phrase checks like "FOREIGN KEY"
            // match no matter how the statement was spaced.
            while (preLength != text.Length)
            {
                preLength = text.Length;
                text = text.Replace("  ", " ");
            }

            text = text.Trim();
            return text;
        }

        private bool ReplaceCreateStatementTableName(ref string createStatement, string oldTableName, string newTableName)
        {
            int fromIndex = createStatement.IndexOf('(');
            // A '(' at index 0 or not found means there is no table name before the column list.
            if (fromIndex < 1)
                return false;

            // Only the part before the first '(' is searched, and the match ignores case, so a
            // column name cannot be renamed by mistake. The first occurrence is replaced, which
            // assumes the table name appears before any other text that contains it.
            fromIndex = createStatement.Substring(0, fromIndex).ToUpper().IndexOf(oldTableName.ToUpper());
            if (fromIndex == -1)
                return false;

            createStatement = createStatement.Substring(0, fromIndex) + newTableName + createStatement.Substring(fromIndex + oldTableName.Length);
            return true;
        }

        /// <summary>
        /// Make a copy of the SQLite database to the same folder the original database is located
        /// </summary>
        /// <returns>False if no free backup file name was found.</returns>
        private bool BackupDatabaseFile()
        {
            string dbpath = ((SQLiteDatabaseProperties)this.DatabaseProperties).SQLiteFilePath;
            // The backup name has second precision, so two backups made in the same second
            // collide. Such collisions get a _N suffix.
            string dateFileName = dbpath + "." + DateTime.Now.ToString("yyyyMMdd_HHmmss");

            string backupName = dateFileName + ".bak";

            if (!File.Exists(backupName))
            {
                File.Copy(dbpath, backupName);
            }
            else
            {
                int countInDate = 1;

                backupName = dateFileName + "_" + countInDate + ".bak";
                while (File.Exists(backupName))
                {
                    // Gives up after trying suffixes _1 to _101, which also ends the fix without
                    // changing any schema.
                    if (countInDate > 100)
                        return false; 

                    countInDate++;
                    backupName = dateFileName + "_" + countInDate + ".bak";
                }

                File.Copy(dbpath, backupName);
            }

            return true;
        }

        /// <summary>
        /// Exports the advanced work flow tasks in an SQLITE database to a given path.
        /// </summary>
        /// <param name="pDatabaseConnection">The database connection to an SQLITE database.</param>
        /// <param name="backupPath"> The string folder path to export the tasks to.</param>
        /// <param name="compress">Whether to compress the output into a zip file.</param>
        /// <exception cref="ArgumentNullException">If the database connection is null.</exception>
        /// <exception cref="ArgumentException">If AWE tasks does not exist in the database.</exception>
        public override void ExportAllAWETasks(DatabaseConnection pDatabaseConnection, string backupPath, bool compress)
        {
            if (pDatabaseConnection == null)
                throw new ArgumentNullException("pDatabaseConnection");

            if(!pDatabaseConnection.TableExists("AdvancedWorkflow"))
                throw new ArgumentException("The table `AdvancedWorkflow` does not exist");

            try
            {
                // Only the first Site row is used. The site name is put into both the file pattern
                // and the regex without escaping.
                string siteName = (string)GetDBValue(pDatabaseConnection, "SELECT Name FROM Site");

                bool exists;

                if (compress)
                {
                    var count = Directory.GetFiles(backupPath, String.Format(@"AWE10_Backup_{0}_*.zip",siteName)).Where(p =>
                    {
                        Regex match = new Regex(String.Format(@"AWE10_Backup_{0}_{1}.zip$", siteName, @"[0-9]{4}-[0-9]{1,2}-[0-9]{1,2}_[0-9]{2}_[0-9]{2}_[0-9]{2}"));
                        return match.Match(p).Success;
                    }).ToList().Count;
                    exists = count > 0;
                }
                else
                {
                    var count = Directory.GetDirectories(backupPath, String.Format(@"AWE10_Backup_{0}_*", siteName)).Where(p =>
                    {
                        Regex match = new Regex(String.Format(@"AWE10_Backup_{0}_{1}$", siteName, @"[0-9]{4}-[0-9]{1,2}-[0-9]{1,2}_[0-9]{2}_[0-9]{2}_[0-9]{2}"));
                        return match.Match(p).Success;
                    }).Count();

                    exists = count > 0;
                }

                // If any earlier backup for this site already exists in the folder, nothing is
                // written.
                if (exists) // We only want to export a backup if no other backups exists in the provided path. This way we don't write more than we want.
                {
                    Logger.WarnFormat("DBUtility.ExportAllAWETasks(): Another backup was found at the path: {0}, skipping backing up.", backupPath);
                    return;
                }

                // The timestamp format yyyy-MM-dd_HH_mm_ss matches the pattern used in the
                // existence checks above, so the next run will find this backup.
                string tempPath = Path.Combine(backupPath, String.Format("AWE10_Backup_{0}_{1}", siteName, DateTime.Now.ToString("yyyy-MM-dd_HH_mm_ss")));


                if (!Directory.Exists(tempPath))
                {
                    Logger.DebugFormat("DBUtility.ExportAllAWETasks(): Creating directory {0}.", tempPath);
                    Directory.CreateDirectory(tempPath);   
                }
                else
                {
                    throw new DBUtilityException(String.Format("Can not create folder {0}. It already exists.", tempPath));
                }

                using (var command = pDatabaseConnection.CreateCommand())
                {
                    command.Connection = pDatabaseConnection.Connection;
                    command.CommandText = "SELECT Name, Code FROM AdvancedWorkflow";
                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                // Each workflow is written to Name.aml. Two rows with the same
                                // name overwrite each other, and a name containing a path
                                // character changes where the file is written.
                                string filePath = Path.Combine(tempPath, String.Format("{0}.{1}",reader.GetString(0), "aml"));
                                using (StreamWriter outputFile = new StreamWriter(filePath))
                                {
                                    Logger.DebugFormat("DBUtility.ExportAllAWETasks(): Creating file {0}.", filePath);
                                    outputFile.Write(reader.GetString(1)); //"Code"
                                }
                            }
                        }
                    }
                }

                if (compress)
                {
                    string zipFile = String.Format("{0}.zip",tempPath);
                    Logger.DebugFormat("DBUtility.ExportAllAWETasks(): Creating compressed archive {0}.", zipFile);
                    // The zip is created next to the folder with the same base name, and the
                    // folder is then deleted, so only the archive is left.
                    ZipFile.CreateFromDirectory(tempPath,zipFile);
                    Directory.Delete(tempPath,true);
                }
            }
            catch (System.Exception ex)
            {
                Console.WriteLine("UHU 2 " + backupPath + " " + ex.Message);
                Logger.ErrorFormat(String.Format("DBUtility.ExportAllAWETasks(): Exception occured: {0}.", ex.Message));
            }
        }
        #endregion Private Functions

        #region Support Enums

        /// <summary>
        /// Sentinel values that GetDBValue returns in place of a column value. A caller that casts
        /// the result to string or long will throw on them.
        /// </summary>
        enum DBErrorTypes
        {
            NoRows = 0,
            SQLFailed
        }

        #endregion

        #region Fields

        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(typeof(SQLiteDatabaseHandler));

        #endregion
    }
}
