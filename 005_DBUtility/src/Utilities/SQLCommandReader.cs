using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DBUtility.Utilities
{
    /// <summary>
    /// The statements of a SQL file. A file with delimiter lines, "GO" (SQL Server) or "/" (Oracle),
    /// is split only at those lines, so procedure bodies stay whole; any other file (SQLite) is split
    /// after each line ending in ";", which is dropped.
    /// </summary>
    internal class SQLCommandReader : IEnumerable<string>, IDisposable
    {
        private readonly List<string> _statements = new List<string>();

        /// <param name="pSqlFilePath">The file to read.</param>
        /// <param name="pSkipComments">Whether lines that are "--" comments are left out.</param>
        public SQLCommandReader(string pSqlFilePath, bool pSkipComments)
        {
            string[] lines = File.ReadAllLines(pSqlFilePath);
            bool hasDelimiterLines = lines.Any(IsDelimiterLine);
            var statement = new StringBuilder();
            foreach (string line in lines)
            {
                if (pSkipComments && line.TrimStart().StartsWith("--", StringComparison.Ordinal))
                {
                    continue;
                }
                if (hasDelimiterLines ? IsDelimiterLine(line) : line.TrimEnd().EndsWith(";", StringComparison.Ordinal))
                {
                    if (!hasDelimiterLines)
                    {
                        statement.AppendLine(line.TrimEnd().TrimEnd(';'));
                    }
                    Add(statement);
                    continue;
                }
                statement.AppendLine(line);
            }
            Add(statement);
        }

        private static bool IsDelimiterLine(string pLine)
        {
            string trimmed = pLine.Trim();
            return trimmed == "/" || trimmed.Equals("GO", StringComparison.OrdinalIgnoreCase);
        }

        private void Add(StringBuilder pStatement)
        {
            string text = pStatement.ToString().Trim();
            if (text.Length > 0)
            {
                _statements.Add(text);
            }
            pStatement.Clear();
        }

        public IEnumerator<string> GetEnumerator()
        {
            return _statements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
        }
    }
}
