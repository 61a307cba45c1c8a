/*
 * Converts between a byte count and the size text with units B, KB, MB, GB, TB and a factor of
 * 1024. Parsing multiplies the number by 1024 once per unit step. ToString divides by 1024 until
 * the value is below 1024 or TB is reached.
 */
using System;
using System.Globalization;

namespace DBUtility
{
    /// <summary>
    /// The size of a database in bytes.
    /// </summary>
    public class DatabaseSize
    {
        private static readonly string[] Units = { "B", "KB", "MB", "GB", "TB" };

        public DatabaseSize(decimal pBytes)
        {
            Bytes = pBytes;
        }

        public decimal Bytes { get; private set; }

        /// <summary>
        /// Parses a size as sp_spaceused gives it, such as "16.00 MB" (units of 1024).
        /// </summary>
        public static DatabaseSize ParseDatabaseSize(string pSize)
        {
            string[] parts = pSize.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            decimal value = decimal.Parse(parts[0], NumberStyles.Number, CultureInfo.InvariantCulture);
            // A missing unit means bytes; an unknown unit gives -1, which is rejected below.
            // Example: "16.00 MB" gives index 2, so 16 * 1024 * 1024 = 16777216 bytes.
            int unit = parts.Length > 1 ? Array.FindIndex(Units, u => u.Equals(parts[1], StringComparison.OrdinalIgnoreCase)) : 0;
            if (parts.Length > 2 || unit < 0)
            {
                throw new FormatException("Invalid database size: \"" + pSize + "\"");
            }
            for (int i = 0; i < unit; i++)
            {
                value *= 1024;
            }
            return new DatabaseSize(value);
        }

        public override string ToString()
        {
            decimal value = Bytes;
            int unit = 0;
            // Stopping at TB keeps the index inside Units. Example: 1536 bytes becomes 1.5 at
            // index 1, shown as "1.50 KB".
            while (value >= 1024 && unit < Units.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            // Whole bytes get no decimals, so 512 shows as "512 B".
            return value.ToString(unit == 0 ? "0" : "0.00", CultureInfo.InvariantCulture) + " " + Units[unit];
        }
    }
}
