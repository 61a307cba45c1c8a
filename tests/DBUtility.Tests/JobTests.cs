/*
 * Runs the database utility's command-line jobs end to end: each test makes SQLite files through
 * the Job helpers, runs Main with an argument array through Job.Run, and checks the exit code, the
 * key=value result file, the database's contents and any script, backup or export files written.
 * The SQLite helper builds the shared argument prefix, so each test adds only its action's
 * options, and CurrentDatabase gives tests of later actions a database already at the required
 * version. The exit codes asserted are 0 for success, 1 for runtime errors such as a missing file,
 * 3 for usage errors and help, and 5 for a start version off the upgrade chain. The last test runs
 * ServerIntegration in a separate application domain, passing string arrays in and out through
 * SetData and GetData.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace DBUtility.Tests
{
    /// <summary>
    /// One test a job, each run through Main on SQLite database files made here (MONO_IOMAP=all, as
    /// the program runs).
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Order is action, type, database path, then the result file that Job.ResultFile derives
        /// from that path, with any extra options appended last; SQLite("CheckVersion", db) alone
        /// gives four arguments.
        /// </summary>
        private static string[] SQLite(string action, string database, params string[] more)
        {
            return new[] { "-action=" + action, "-type=SQLite", "-SQLiteFilePath=" + database, "-resultFile=" + Job.ResultFile(database) }.Concat(more).ToArray();
        }

        /// <summary>
        /// Callers match with Contains, so lines beyond the ones checked, and their order, do not
        /// affect the tests.
        /// </summary>
        private static string Result(string database)
        {
            return File.ReadAllText(Job.ResultFile(database));
        }

        private static string CurrentDatabase()
        {
            string database = Job.NewLegacyDatabase();
            // The upgrade is asserted here, so a later failure in the calling test cannot come
            // from a database left part-way upgraded.
            Assert.Equal(0, Job.Run(SQLite("UpgradeSchema", database)));
            return database;
        }

        [Fact]
        public void CheckVersionRecordsEachState()
        {
            string empty = Job.NewDatabase();
            string older = Job.NewLegacyDatabase();
            string current = Job.NewDatabase("CREATE TABLE SchemaVersion (Version TEXT)", "INSERT INTO SchemaVersion VALUES ('1.0.0.0')");
            string newer = Job.NewDatabase("CREATE TABLE SchemaVersion (Version TEXT)", "INSERT INTO SchemaVersion VALUES ('1.0.0.1')");

            // Expected states are 1 empty, 2 older, 3 current and 4 newer; the assertion also
            // requires HasPrerequisitesFailure=False on the very next line after DatabaseState.
            foreach (var expected in new[] { Tuple.Create(empty, 1), Tuple.Create(older, 2), Tuple.Create(current, 3), Tuple.Create(newer, 4) })
            {
                Assert.Equal(0, Job.Run(SQLite("CheckVersion", expected.Item1)));
                Assert.Contains("DatabaseState=" + expected.Item2 + Environment.NewLine + "HasPrerequisitesFailure=False", Result(expected.Item1));
            }
        }

        [Fact]
        public void UpgradeSchemaBringsTheDatabaseToTheRequiredVersion()
        {
            string database = Job.NewLegacyDatabase();

            Assert.Equal(0, Job.Run(SQLite("UpgradeSchema", database)));

            // Scalar gives the provider's raw value, a string for the version text and a long for
            // a SQLite COUNT(*), which is why the expected values are 3L and not 3.
            Assert.Equal("1.0.0.0", Job.Scalar(database, "SELECT Version FROM SchemaVersion"));
            Assert.Equal(3L, Job.Scalar(database, "SELECT COUNT(*) FROM sqlite_master WHERE name IN ('Participation', 'AdvancedWorkflow', 'Site')"));
            Assert.Contains("DatabaseState=3", Result(database));
        }

        [Fact]
        public void UpgradeSchemaReplaysPendingStatementsAndSavesTheFailedOnes()
        {
            string database = Job.NewLegacyDatabase();
            string directory = Path.GetDirectoryName(database);
            // On SQLite a line of three spaces ends a statement, and the next one starts with five spaces.
            File.WriteAllText(Path.Combine(directory, "EFT_ARM_0.0.0.0_1.sql"), "INSERT INTO Missing VALUES (1)\n   \n     INSERT INTO Site (Name) VALUES ('Replayed')\n   \n");

            // -appDataDir points the upgrade at the directory holding the pending-statements file
            // named for version 0.0.0.0.
            Assert.Equal(0, Job.Run(SQLite("UpgradeSchema", database, "-appDataDir=" + directory)));

            // The replayed INSERT adds one Site row, bringing the count to two.
            Assert.Equal(2L, Job.Scalar(database, "SELECT COUNT(*) FROM Site"));
            Assert.Equal("INSERT INTO Missing VALUES (1)\n   \n", File.ReadAllText(Directory.GetFiles(directory, "EFT_ARM_0.0.0.0_*.sql").Single()));
        }

        [Fact]
        public void UpgradeFromAVersionOffTheChainFails()
        {
            string database = Job.NewDatabase("CREATE TABLE SchemaVersion (Version TEXT)", "INSERT INTO SchemaVersion VALUES ('0.5.0.0')");

            Assert.Equal(5, Job.Run(SQLite("UpgradeSchema", database)));
            Assert.Equal("0.5.0.0", Job.Scalar(database, "SELECT Version FROM SchemaVersion"));
        }

        [Fact]
        public void UpgradeScriptWritesTheStatementsAndLeavesTheDatabaseUnchanged()
        {
            string database = Job.NewLegacyDatabase();
            string directory = Path.GetDirectoryName(database);

            // The file is found afterwards by the upgrade_*.sql glob, so the test relies on the
            // program replacing $G and does not assume the resulting name.
            Assert.Equal(0, Job.Run(SQLite("UpgradeScript", database, "-scriptFile=" + Path.Combine(directory, "upgrade_$G.sql"))));

            string script = File.ReadAllText(Directory.GetFiles(directory, "upgrade_*.sql").Single());
            Assert.Contains("INSERT INTO SchemaVersion (Version) VALUES ('0.0.0.0');", script);
            Assert.Contains("CREATE TABLE IF NOT EXISTS Participation", script);
            // The version UPDATE must be the script's final statement, followed by a line break.
            Assert.EndsWith("UPDATE SchemaVersion SET Version = '1.0.0.0';" + Environment.NewLine, script);
            // One schema object is what the legacy database has before any upgrade, so this shows
            // the script run changed nothing.
            Assert.Equal(1L, Job.Scalar(database, "SELECT COUNT(*) FROM sqlite_master"));
            Assert.Contains("DatabaseState=2", Result(database));
        }

        [Fact]
        public void UpgradePreviewWritesItsCommentsAndPrerequisites()
        {
            string database = Job.NewLegacyDatabase();
            string scriptFile = Path.Combine(Path.GetDirectoryName(database), "preview.sql");

            Assert.Equal(0, Job.Run(SQLite("UpgradePreview", database, "-scriptFile=" + scriptFile)));

            string preview = File.ReadAllText(scriptFile);
            Assert.Contains("-- Database state: older (version 0.0.0.0, required 1.0.0.0)", preview);
            Assert.Contains("-- Checking the upgrade from version 0.0.0.0 to 1.0.0.0", preview);
            Assert.Contains("-- PASS: no checks are required.", preview);
            Assert.Contains("DatabaseState=2" + Environment.NewLine + "HasPrerequisitesFailure=False", Result(database));
            // A preview, like a script run, leaves the schema at its single starting object.
            Assert.Equal(1L, Job.Scalar(database, "SELECT COUNT(*) FROM sqlite_master"));
        }

        [Fact]
        public void CleanSchemaRebuildsParticipationWithCascadeAndKeepsItsRows()
        {
            string database = CurrentDatabase();
            // Both rows point at SiteID 1, so the cascade check below can remove them by deleting
            // sites.
            Job.Sql(database, "INSERT INTO Participation (SiteID, Name) VALUES (1, 'a'), (1, 'b')");

            Assert.Equal(0, Job.Run(SQLite("CleanSchema", database)));

            string create = (string)Job.Scalar(database, "SELECT sql FROM sqlite_master WHERE name = 'Participation'");
            Assert.Contains("FOREIGN KEY (\"SiteID\") REFERENCES \"Site\" (\"ID\") ON DELETE CASCADE", create);
            Assert.Equal(2L, Job.Scalar(database, "SELECT COUNT(*) FROM Participation"));
            Assert.Equal(1L, Job.Scalar(database, "SELECT COUNT(*) FROM sqlite_master WHERE name = 'IX_Participation_SiteID'"));
            // Exactly one test.db.*.bak file must exist, so the clean-up backs up the database
            // once before rebuilding.
            Assert.Single(Directory.GetFiles(Path.GetDirectoryName(database), "test.db.*.bak"));
            Job.Sql(database, "PRAGMA foreign_keys = ON; DELETE FROM Site");
            Assert.Equal(0L, Job.Scalar(database, "SELECT COUNT(*) FROM Participation"));
        }

        [Fact]
        public void CleanSchemaThatFailsPartWayRollsBackAndReportsTheFixFailed()
        {
            string database = CurrentDatabase();
            // SQLite refuses the rename while a view names the dropped table, so the rebuild fails after its DROP.
            Job.Sql(database, "CREATE VIEW ParticipationNames AS SELECT Name FROM Participation");
            string output;

            // The action still exits 0 when a table's rebuild fails; the failure shows only in the
            // captured output.
            Assert.Equal(0, Job.Run(out output, SQLite("CleanSchema", database)));

            Assert.Contains("Table 'Participation': foreign key fix failed.", output);
            Assert.DoesNotContain("InvalidCastException", output);
            // No Participation_temp table survives, so the part-way rebuild was rolled back.
            Assert.Equal(0L, Job.Scalar(database, "SELECT COUNT(*) FROM sqlite_master WHERE name = 'Participation_temp'"));
        }

        [Fact]
        public void ExportAllAWE10WritesOneAmlPerTaskAndAZipWithCompress()
        {
            string database = CurrentDatabase();
            Job.Sql(database, "INSERT INTO AdvancedWorkflow (Name, Code) VALUES ('first', '<a>1</a>'), ('second', '<a>2</a>')");
            string plain = Job.NewDirectory();
            string zipped = Job.NewDirectory();

            Assert.Equal(0, Job.Run(SQLite("ExportAllAWE10", database, "-backupDir=" + plain)));
            // With -compress the export is written as a zip and no export directory is left, as
            // the next assertions check.
            Assert.Equal(0, Job.Run(SQLite("ExportAllAWE10", database, "-backupDir=" + zipped, "-compress")));

            string export = Directory.GetDirectories(plain, "AWE10_Backup_Main_*").Single();
            Assert.Equal("<a>2</a>", File.ReadAllText(Path.Combine(export, "second.aml")));
            // Two tasks give exactly two files, one .aml per task named after its Name and holding
            // its Code.
            Assert.Equal(2, Directory.GetFiles(export).Length);
            Assert.Empty(Directory.GetDirectories(zipped));
            using (ZipArchive zip = ZipFile.OpenRead(Directory.GetFiles(zipped, "AWE10_Backup_Main_*.zip").Single()))
            {
                Assert.Equal(new[] { "first.aml", "second.aml" }, zip.Entries.Select(e => e.Name).OrderBy(n => n));
            }
        }

        [Fact]
        public void CreateScriptWritesTheServerScriptsFromTheSixCreateScripts()
        {
            string directory = Job.NewDirectory();
            string sqlServer = Path.Combine(directory, "sqlserver.sql");
            string oracle = Path.Combine(directory, "oracle.sql");

            // CreateScript takes no database; only the type and the output file are given.
            Assert.Equal(0, Job.Run("-action=CreateScript", "-type=SQLServer", "-scriptFile=" + sqlServer));
            Assert.Equal(0, Job.Run("-action=CreateScript", "-type=Oracle", "-scriptFile=" + oracle));

            string[] sqlServerLines = File.ReadAllLines(sqlServer);
            Assert.Equal("CREATE TABLE tbl_Schema_Version (Version NVARCHAR(50) NOT NULL)", sqlServerLines[0]);
            // SQL Server statements are each followed by a GO line.
            Assert.Equal("GO", sqlServerLines[1]);
            Assert.StartsWith("CREATE VIEW vw_Traffic", sqlServerLines[sqlServerLines.Length - 2]);
            string oracleScript = File.ReadAllText(oracle);
            // Oracle statements are each followed by a "/" line, PL/SQL blocks included, and the
            // Oracle script keeps no "--" comment lines.
            Assert.Contains("INSERT INTO TBL_SCHEMA_VERSION (VERSION) VALUES ('27.0.0.0')" + Environment.NewLine + "/", oracleScript);
            Assert.Contains("END;" + Environment.NewLine + "/", oracleScript);
            Assert.DoesNotContain("--", oracleScript);
        }

        [Fact]
        public void RefreshFactTablesAndPurgeARMDataOnlyLogOnSQLite()
        {
            string database = CurrentDatabase();
            // The result file is deleted first so its absence afterwards shows these two actions
            // write none on SQLite.
            File.Delete(Job.ResultFile(database));
            string output;

            Assert.Equal(0, Job.Run(out output, SQLite("RefreshFactTables", database)));
            Assert.Contains("only available for SQL Server", output);
            Assert.Equal(0, Job.Run(out output, SQLite("PurgeARMData", database, "-retentionDays=3")));
            Assert.Contains("Purge ARM Data is only available for SQL Server", output);
            Assert.False(File.Exists(Job.ResultFile(database)));
        }

        [Fact]
        public void HelpPrintsTheUsageOfEachAction()
        {
            foreach (DBUtilityAction action in Enum.GetValues(typeof(DBUtilityAction)))
            {
                string output;
                // Help exits with 3 for every action, and None shows the placeholder <action> in
                // its usage line.
                Assert.Equal(3, Job.Run(out output, "-action=" + action, "-help"));
                Assert.Contains("Usage: mono DBUtility.exe -action=" + (action == DBUtilityAction.None ? "<action>" : action.ToString()), output);
            }
        }

        [Fact]
        public void ErrorsEndWithTheirExitCodeAndErrorFile()
        {
            string database = Job.NewLegacyDatabase();
            string directory = Path.GetDirectoryName(database);
            string errorFile = Path.Combine(directory, "error.txt");
            string existing = Path.Combine(directory, "existing.sql");
            File.WriteAllText(existing, string.Empty);

            // Without -action the run fails with 3 and writes only the message to the error file.
            Assert.Equal(3, Job.Run("-type=SQLite", "-SQLiteFilePath=" + database, "-errorFile=" + errorFile));
            Assert.Equal("The option -action is required.", File.ReadAllText(errorFile).Trim());

            Assert.Equal(3, Job.Run("-action=CheckVersion", "-type=Access", "-errorFile=" + errorFile));
            Assert.StartsWith("Invalid database type \"Access\" for -type", File.ReadAllText(errorFile));

            // A missing SQLite file is a runtime error (1), not a usage error (3).
            Assert.Equal(1, Job.Run("-action=CheckVersion", "-type=SQLite", "-SQLiteFilePath=" + database + ".missing", "-errorFile=" + errorFile));
            Assert.Contains("The following SQLite file cannot be found", File.ReadAllText(errorFile));

            // A retention that is no number stops the purge before it connects, instead of purging with 0 days.
            Assert.Equal(3, Job.Run("-action=PurgeARMData", "-type=SQLServer", "-connectionString=Server=localhost,1", "-retentionDays=30days", "-errorFile=" + errorFile));

            // An existing script file is refused with 1 before anything is run, and the schema
            // keeps its single object.
            Assert.Equal(1, Job.Run(SQLite("UpgradeScript", database, "-scriptFile=" + existing, "-errorFile=" + errorFile)));
            Assert.Equal("The script file " + existing + " already exists.", File.ReadAllText(errorFile).Trim());
            Assert.Equal(1L, Job.Scalar(database, "SELECT COUNT(*) FROM sqlite_master"));
        }

        [Fact]
        public void ServerIntegrationAnswersFromTheDatabaseAndTheChain()
        {
            string current = CurrentDatabase();
            string older = Job.NewLegacyDatabase();
            // Job.RunInProgramDomain sets "databases" in a new domain and runs
            // AskServerIntegration there; the answers are read back before the domain is unloaded,
            // and finally unloads it even when the assertion fails.
            AppDomain domain = Job.RunInProgramDomain(AskServerIntegration, "databases", new[] { current, older });
            try
            {
                Assert.Equal(new[] { "True current (version 1.0.0.0)", "False older (version 0.0.0.0, required 1.0.0.0)", "27.0.0.0" }, (string[])domain.GetData("answers"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void AskServerIntegration()
        {
            var integration = new ServerIntegration();
            // ResultString is read right after each IsDatabaseValid call, so each answer pairs a
            // call's result with its own message; the chain's required version is appended last,
            // and the array is turned into a string[] so it can be stored with SetData.
            var answers = ((string[])AppDomain.CurrentDomain.GetData("databases"))
                .Select(d => integration.IsDatabaseValid("Data Source=" + d + ";Version=3", DatabaseType.SQLite) + " " + integration.ResultString)
                .Concat(new[] { integration.ResolveRequiredDatabaseVersion() });
            AppDomain.CurrentDomain.SetData("answers", answers.ToArray());
        }
    }
}
