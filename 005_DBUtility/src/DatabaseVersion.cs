/*
 * Holds a four-part version parsed from text and orders versions part by part as numbers. Equality
 * and the operators all go through CompareTo. The static methods keep the version in the
 * database's version table. They run SQL that the connection's handler supplies as typed
 * resources, and they pass the version text as the "Version" parameter. CreateVersionTable writes
 * the first row, UpdateDatabaseVersion replaces the value, and ReadDatabaseVersion parses it back.
 */
using System;
using System.Globalization;
using System.Linq;

namespace DBUtility
{
    /// <summary>
    /// An immutable four-part schema version "a.b.c.d", ordered component by component.
    /// </summary>
    public class DatabaseVersion : IComparable<DatabaseVersion>
    {
        public static readonly DatabaseVersion InitialVersion = new DatabaseVersion("0.0.0.0");

        private readonly int[] _parts;

        /// <summary>
        /// Parses "a.b.c.d"; anything else throws <see cref="FormatException" />.
        /// </summary>
        public DatabaseVersion(string pVersion)
        {
            string[] parts = (pVersion ?? string.Empty).Trim().Split('.');
            // NumberStyles.None rejects signs, spaces and separators inside a part, and TryParse
            // fails above int.MaxValue. So "1..3.4", "1.-2.3.4" and "1.2.3" all throw. A null text
            // becomes "", which has one part and so also throws FormatException.
            if (parts.Length != 4 || parts.Any(p => !int.TryParse(p, NumberStyles.None, CultureInfo.InvariantCulture, out _)))
            {
                throw new FormatException("Invalid database version: \"" + pVersion + "\"");
            }
            _parts = parts.Select(p => int.Parse(p, CultureInfo.InvariantCulture)).ToArray();
        }

        public DatabaseVersion(DatabaseVersion pVersion)
        {
            // Cloning gives the copy its own array, so the two instances never share parts.
            _parts = (int[])pVersion._parts.Clone();
        }

        public int CompareTo(DatabaseVersion pOther)
        {
            // A null version sorts before every version.
            if (ReferenceEquals(pOther, null))
            {
                return 1;
            }
            for (int i = 0; i < _parts.Length; i++)
            {
                int result = _parts[i].CompareTo(pOther._parts[i]);
                if (result != 0)
                {
                    return result;
                }
            }
            return 0;
        }

        public override bool Equals(object pOther)
        {
            // The "as" cast turns any other type into null, and CompareTo then returns 1, so the
            // result is false.
            return CompareTo(pOther as DatabaseVersion) == 0;
        }

        public override int GetHashCode()
        {
            return _parts.Aggregate(17, (hash, part) => hash * 31 + part);
        }

        public override string ToString()
        {
            return string.Join(".", _parts.Select(p => p.ToString(CultureInfo.InvariantCulture)));
        }

        public static bool operator ==(DatabaseVersion pLeft, DatabaseVersion pRight)
        {
            // Two nulls are equal, and null against a version is not.
            return ReferenceEquals(pLeft, null) ? ReferenceEquals(pRight, null) : pLeft.Equals(pRight);
        }

        public static bool operator !=(DatabaseVersion pLeft, DatabaseVersion pRight)
        {
            return !(pLeft == pRight);
        }

        public static bool operator <(DatabaseVersion pLeft, DatabaseVersion pRight)
        {
            return pLeft.CompareTo(pRight) < 0;
        }

        public static bool operator >(DatabaseVersion pLeft, DatabaseVersion pRight)
        {
            return pLeft.CompareTo(pRight) > 0;
        }

        public static bool VersionTableExists(DatabaseConnection pConnection)
        {
            return pConnection.TableExists(pConnection.Handler.VersionTableName);
        }

        /// <summary>
        /// Creates the version table and stores <paramref name="pStartingVersion" /> in it.
        /// </summary>
        public static void CreateVersionTable(DatabaseConnection pConnection, DatabaseVersion pStartingVersion)
        {
            pConnection.ExecuteNonQuery(pConnection.Handler.GetTypedResource(SqlCommand.CreateVersionTable));
            // The insert must follow the create, because it writes the starting row into the new
            // table.
            pConnection.ExecuteNonQuery(pConnection.Handler.GetTypedResource(SqlCommand.InsertVersion), "Version", pStartingVersion.ToString());
        }

        public static void UpdateDatabaseVersion(DatabaseConnection pConnection, DatabaseVersion pVersion)
        {
            pConnection.ExecuteNonQuery(pConnection.Handler.GetTypedResource(SqlCommand.UpdateVersion), "Version", pVersion.ToString());
        }

        /// <summary>
        /// The version stored in the version table, or null when the table has no row.
        /// </summary>
        internal static DatabaseVersion ReadDatabaseVersion(DatabaseConnection pConnection)
        {
            object value = pConnection.ExecuteScalar(pConnection.Handler.GetTypedResource(SqlCommand.SelectVersion), null, null);
            // A missing row or a database NULL gives null. Stored text that is not in four-part
            // form makes the constructor throw FormatException.
            return value == null || value is DBNull ? null : new DatabaseVersion(Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }
}
