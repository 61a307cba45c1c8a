using System;
using System.Globalization;

namespace alviVia
{
    /// <summary>
    /// The sync engine's point in time (a DateTimeOffset does the work): new ones are the current
    /// local time, one made from text keeps the text's zone. Formats are .NET format strings; an
    /// empty one gives the compact yyyyMMddHHmmssffff form (date, then time with four fraction
    /// digits) that file names and OFTP date/time fields use.
    /// </summary>
    internal sealed class edz
    {
        private const string Compact = "yyyyMMddHHmmssffff";
        private static readonly DateTimeOffset Epoch = new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero);
        private DateTimeOffset time;

        public edz()
        {
            time = DateTimeOffset.Now;
        }

        /// <summary>Milliseconds since 1970-01-01 UTC, shown in local time.</summary>
        public edz(long milliseconds)
        {
            time = Epoch.AddMilliseconds(milliseconds).ToLocalTime();
        }

        /// <summary>A DateTime of unspecified kind is taken as local time.</summary>
        public edz(DateTime value)
        {
            time = value.Kind == DateTimeKind.Utc ? new DateTimeOffset(value) : new DateTimeOffset(DateTime.SpecifyKind(value, DateTimeKind.Local));
        }

        /// <summary>The current time.</summary>
        public static edz w()
        {
            return new edz();
        }

        /// <summary>The current local time in format (compact form when empty).</summary>
        public static string o(string format)
        {
            return DateTimeOffset.Now.ToString(Format(format), CultureInfo.InvariantCulture);
        }

        /// <summary>A DateTime as it is, in format (compact form when empty).</summary>
        public static string o(DateTime value, string format)
        {
            return value.ToString(Format(format), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Milliseconds since 1970 of a date text: yyyyMMddHHmmss (further digits are fractions of
        /// a second) with an optional zone such as +01:00, MM/dd/yyyy HH:mm:ss, or any form DateTime
        /// reads. Without a zone the text is local time, or UTC when utc is set.
        /// </summary>
        public static long B(string text, bool utc)
        {
            string value = (text ?? "").Trim();
            DateTimeStyles style = utc ? DateTimeStyles.AssumeUniversal : DateTimeStyles.AssumeLocal;
            int digits = 0;
            while (digits < value.Length && char.IsDigit(value[digits])) digits++;
            DateTimeOffset result;
            if (digits >= 14)
            {
                DateTime clock = DateTime.ParseExact(value.Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                if (digits > 14)
                    clock = clock.AddTicks((long)(double.Parse("0." + value.Substring(14, digits - 14), CultureInfo.InvariantCulture) * TimeSpan.TicksPerSecond));
                string zone = value.Substring(digits).Trim();
                if (zone.Length > 0 && (zone[0] == '+' || zone[0] == '-'))
                {
                    string hhmm = zone.Substring(1).Replace(":", "");
                    TimeSpan offset = new TimeSpan(int.Parse(hhmm.Substring(0, 2), CultureInfo.InvariantCulture), hhmm.Length >= 4 ? int.Parse(hhmm.Substring(2, 2), CultureInfo.InvariantCulture) : 0, 0);
                    result = new DateTimeOffset(clock, zone[0] == '-' ? offset.Negate() : offset);
                }
                else if (zone == "Z" || utc) result = new DateTimeOffset(DateTime.SpecifyKind(clock, DateTimeKind.Utc));
                else result = new DateTimeOffset(DateTime.SpecifyKind(clock, DateTimeKind.Local));
            }
            else
            {
                DateTime parsed;
                if (DateTime.TryParseExact(value, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture, style, out parsed))
                    result = new DateTimeOffset(parsed);
                else
                    result = DateTimeOffset.Parse(value, CultureInfo.InvariantCulture, style);
            }
            return (long)(result - Epoch).TotalMilliseconds;
        }

        /// <summary>Adds seconds and returns this object.</summary>
        public edz g(int seconds)
        {
            time = time.AddSeconds(seconds);
            return this;
        }

        /// <summary>Above 0 when this time is later than other, 0 when equal, below 0 when earlier.</summary>
        public int BA(edz other)
        {
            return time.CompareTo(other.time);
        }

        /// <summary>Milliseconds since 1970-01-01 UTC.</summary>
        public long D()
        {
            return (long)(time - Epoch).TotalMilliseconds;
        }

        /// <summary>The clock time in this object's zone.</summary>
        public DateTime B()
        {
            return time.DateTime;
        }

        /// <summary>The zone as +hh:mm.</summary>
        public string i()
        {
            TimeSpan offset = time.Offset;
            return (offset < TimeSpan.Zero ? "-" : "+") + offset.Duration().Hours.ToString("00") + ":" + offset.Duration().Minutes.ToString("00");
        }

        /// <summary>Formats in this object's zone (compact form when empty).</summary>
        public string P(string format)
        {
            return time.ToString(Format(format), CultureInfo.InvariantCulture);
        }

        /// <summary>Formats in UTC (compact form when empty).</summary>
        public string t(string format)
        {
            return time.UtcDateTime.ToString(Format(format), CultureInfo.InvariantCulture);
        }

        private static string Format(string format)
        {
            return string.IsNullOrEmpty(format) ? Compact : format;
        }
    }
}
