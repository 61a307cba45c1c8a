using System;
using System.IO;

namespace DBUtility
{
    /// <summary>
    /// The script file of the run (-scriptFile): upgrade statements and preview comments go here.
    /// Comments before <see cref="Initialize" /> go nowhere.
    /// </summary>
    internal static class ScriptLog
    {
        private const string CommentPrefix = "-- ";

        public static TextWriter Log { get; private set; }

        /// <summary>
        /// Creates the script file; it must not exist yet.
        /// </summary>
        public static void Initialize(string pScriptFilePath)
        {
            if (Log != null)
            {
                Log.Dispose();
            }
            // Others may read the file while the run still writes to it.
            Log = new StreamWriter(new FileStream(pScriptFilePath, FileMode.CreateNew, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
        }

        /// <summary>
        /// Writes one comment line; an empty text gives an empty comment line.
        /// </summary>
        public static void Comment(string pComment)
        {
            if (Log == null)
            {
                return;
            }
            foreach (string line in (pComment ?? string.Empty).Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.None))
            {
                Log.WriteLine((CommentPrefix + line).TrimEnd());
            }
        }
    }
}
