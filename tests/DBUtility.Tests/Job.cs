using System;
using System.Data.Common;
using System.IO;

namespace DBUtility.Tests
{
    /// <summary>
    /// Runs DBUtility.exe's Main in a new AppDomain with the program's own configuration file, as
    /// `mono DBUtility.exe` does, and makes SQLite database files through Mono's provider.
    /// </summary>
    internal static class Job
    {
        /// <summary>
        /// DBUtility.exe and its .config are expected beside the test assembly.
        /// </summary>
        public static readonly string Directory = Path.GetDirectoryName(typeof(Job).Assembly.Location);
        private static readonly string Exe = Path.Combine(Directory, "DBUtility.exe");

        public static int Run(out string output, params string[] args)
        {
            // Each run gets its own domain, so the program's static fields and configuration start
            // fresh and nothing carries over between runs.
            AppDomain domain = NewDomain();
            try
            {
                // This runs inside the new domain, so only that domain's Console is redirected.
                // The writer is kept there with SetData for PublishConsole.
                domain.DoCallBack(CaptureConsole);
                int exitCode = domain.ExecuteAssembly(Exe, args);
                domain.DoCallBack(PublishConsole);
                // The text is taken out as a string before the domain is unloaded in finally. If
                // Main throws, the exception propagates and no output is read.
                output = (string)domain.GetData("output");
                return exitCode;
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public static int Run(params string[] args)
        {
            string output;
            return Run(out output, args);
        }

        /// <summary>Runs a static method in a domain set up like the program's; it talks through SetData/GetData.</summary>
        public static AppDomain RunInProgramDomain(CrossAppDomainDelegate pCallback, string pKey, object pValue)
        {
            // The caller owns the returned domain and must unload it.
            AppDomain domain = NewDomain();
            domain.SetData(pKey, pValue);
            domain.DoCallBack(pCallback);
            return domain;
        }

        private static AppDomain NewDomain()
        {
            // Pointing ConfigurationFile at DBUtility.exe.config makes the program read its own
            // settings instead of the test host's.
            return AppDomain.CreateDomain("DBUtility", null, new AppDomainSetup { ApplicationBase = Directory, ConfigurationFile = Exe + ".config" });
        }

        private static void CaptureConsole()
        {
            var writer = new StringWriter();
            Console.SetOut(writer);
            AppDomain.CurrentDomain.SetData("writer", writer);
        }

        private static void PublishConsole()
        {
            AppDomain.CurrentDomain.SetData("output", AppDomain.CurrentDomain.GetData("writer").ToString());
        }

        public static string NewDirectory()
        {
            // A fresh GUID folder per call keeps each test's database, result file and scripts
            // apart.
            string path = Path.Combine(Path.GetTempPath(), "dbutility-tests", Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>A new database file in a new directory, holding the given statements.</summary>
        public static string NewDatabase(params string[] statements)
        {
            string path = Path.Combine(NewDirectory(), "test.db");
            // An empty file is a valid empty SQLite database, so NewDatabase() with no statements
            // still gives a file that exists.
            File.WriteAllBytes(path, new byte[0]);
            Sql(path, statements);
            return path;
        }

        // A database from before versioning: a site, and no version table.
        public static string NewLegacyDatabase()
        {
            return NewDatabase("CREATE TABLE Site (ID INTEGER PRIMARY KEY, Name TEXT NOT NULL)", "INSERT INTO Site (Name) VALUES ('Main')");
        }

        public static void Sql(string database, params string[] statements)
        {
            using (DbConnection connection = Open(database))
            {
                foreach (string statement in statements)
                {
                    using (DbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = statement;
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        public static object Scalar(string database, string query)
        {
            using (DbConnection connection = Open(database))
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = query;
                return command.ExecuteScalar();
            }
        }

        private static DbConnection Open(string database)
        {
            // Mono's machine.config registers its SQLite provider under this name.
            DbConnection connection = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateConnection();
            connection.ConnectionString = "Data Source=" + database;
            connection.Open();
            return connection;
        }

        public static string ResultFile(string database)
        {
            // The result file sits beside the database, so each database has its own.
            return Path.Combine(Path.GetDirectoryName(database), "result.properties");
        }
    }
}
