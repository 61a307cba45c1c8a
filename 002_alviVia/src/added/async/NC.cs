using System;
using System.Globalization;

namespace alviVia {
	/// <summary>
	/// A point in time with the zone it was made in (a DateTimeOffset does the work). New ones are
	/// the current local time; one made from text keeps the text's zone. M formats in that zone,
	/// S in UTC. An empty format gives the XML date-time form (with "Z" for UTC in S).
	/// </summary>
	internal sealed class NC {
		private const string DefaultFormat = "yyyy-MM-dd'T'HH:mm:ss";
		private DateTimeOffset time;

		public NC() {
			time = DateTimeOffset.Now;
		}

		/// <summary>Milliseconds since 1970-01-01 UTC, shown in local time.</summary>
		public NC(long milliseconds) {
			time = new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero).AddMilliseconds(milliseconds).ToLocalTime();
		}

		/// <summary>A DateTime of unspecified kind is taken as local time.</summary>
		public NC(DateTime value) {
			time = value.Kind == DateTimeKind.Utc ? new DateTimeOffset(value) : new DateTimeOffset(DateTime.SpecifyKind(value, DateTimeKind.Local));
		}

		/// <summary>Text as yyyyMMddHHmmss followed by a zone such as +00:00 (local time without one).</summary>
		public NC(string text) {
			time = Parse(text, false);
		}

		/// <summary>The current time.</summary>
		public static NC g() {
			return new NC();
		}

		/// <summary>The current local time in the given format; an empty format gives yyyyMMddHHmmssfff, usable in file names.</summary>
		public static string w(string format) {
			if (format == null || format.Length == 0) {
				format = "yyyyMMddHHmmssfff";
			}
			return DateTimeOffset.Now.ToString(format, CultureInfo.InvariantCulture);
		}

		/// <summary>The current time in the form of a mail Date header (RFC 2822).</summary>
		public static string w() {
			DateTimeOffset now = DateTimeOffset.Now;
			return now.ToString("ddd, dd MMM yyyy HH:mm:ss ", CultureInfo.InvariantCulture) + Zone(now.Offset, false);
		}

		/// <summary>Formats a DateTime as it is; an empty format gives the XML date-time form.</summary>
		public static string g(DateTime value, string format) {
			return value.ToString(format == null || format.Length == 0 ? DefaultFormat : format, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Milliseconds since 1970 of a date text: MM/dd/yyyy HH:mm:ss, yyyyMMddHHmmss (further digits
		/// are ignored) with an optional zone, or any form DateTime reads. Without a zone the text is
		/// local time, or UTC when utc is set.
		/// </summary>
		public static long h(string text, bool utc) {
			return Parse(text, utc).ToUnixTimeMilliseconds();
		}

		private static DateTimeOffset Parse(string text, bool utc) {
			string value = (text ?? "").Trim();
			DateTimeStyles style = utc ? DateTimeStyles.AssumeUniversal : DateTimeStyles.AssumeLocal;
			int digits = 0;
			while (digits < value.Length && char.IsDigit(value[digits])) digits++;
			if (digits >= 14) {
				DateTime clock = DateTime.ParseExact(value.Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
				string zone = value.Substring(digits);
				if (zone.Length > 0 && (zone[0] == '+' || zone[0] == '-')) {
					TimeSpan offset = TimeSpan.Parse(zone.Substring(1).Replace(":", "").Insert(2, ":"), CultureInfo.InvariantCulture);
					return new DateTimeOffset(clock, zone[0] == '-' ? offset.Negate() : offset);
				}
				return new DateTimeOffset(DateTime.SpecifyKind(clock, utc ? DateTimeKind.Utc : DateTimeKind.Local));
			}
			DateTime parsed;
			if (DateTime.TryParseExact(value, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture, style, out parsed)) {
				return new DateTimeOffset(parsed);
			}
			return DateTimeOffset.Parse(value, CultureInfo.InvariantCulture, style);
		}

		/// <summary>Adds seconds and returns this object.</summary>
		public NC u(int seconds) {
			time = time.AddSeconds(seconds);
			return this;
		}

		/// <summary>Above 0 when this time is later than other, 0 when equal, below 0 when earlier.</summary>
		public int g(NC other) {
			return time.CompareTo(other.time);
		}

		/// <summary>Milliseconds since 1970-01-01 UTC.</summary>
		public long j() {
			return time.ToUnixTimeMilliseconds();
		}

		/// <summary>The clock time in this object's zone.</summary>
		public DateTime P() {
			return time.DateTime;
		}

		/// <summary>The zone as +hh:mm.</summary>
		public string R() {
			return Zone(time.Offset, true);
		}

		/// <summary>Formats in this object's zone.</summary>
		public string M(string format) {
			return time.ToString(format == null || format.Length == 0 ? DefaultFormat : format, CultureInfo.InvariantCulture);
		}

		/// <summary>Formats in UTC.</summary>
		public string S(string format) {
			return time.UtcDateTime.ToString(format == null || format.Length == 0 ? DefaultFormat + "'Z'" : format, CultureInfo.InvariantCulture);
		}

		private static string Zone(TimeSpan offset, bool colon) {
			string sign = offset < TimeSpan.Zero ? "-" : "+";
			TimeSpan abs = offset.Duration();
			return sign + abs.Hours.ToString("00") + (colon ? ":" : "") + abs.Minutes.ToString("00");
		}
	}
}
