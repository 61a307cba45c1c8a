using System;
using System.Globalization;

namespace alviVia {
	/// <summary>
	/// One configuration setting of the async engine, parsed from "Name", "Name[index]",
	/// "Name=value" or "Name[index]=value". Without '=' it asks for the current value (mx);
	/// with it, it sets the value, read as text, number or boolean.
	/// </summary>
	internal sealed class Jqu {
		private readonly string name;
		private readonly string index;
		private readonly string value;

		public Jqu(string setting) {
			setting = setting ?? "";
			int equals = setting.IndexOf('=');
			string left = equals < 0 ? setting : setting.Substring(0, equals);
			value = equals < 0 ? null : setting.Substring(equals + 1);
			int open = left.IndexOf('[');
			int close = open < 0 ? -1 : left.IndexOf(']', open + 1);
			if (open >= 0 && close > open) {
				index = left.Substring(open + 1, close - open - 1).Trim();
				left = left.Substring(0, open);
			} else {
				index = "";
			}
			name = left.Trim();
		}

		/// <summary>The setting has this name (case ignored).</summary>
		public bool mQ(string settingName) {
			return string.Equals(name, settingName, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>The setting's name.</summary>
		public string mf() {
			return name;
		}

		/// <summary>The setting is a read: no value is given.</summary>
		public bool mx() {
			return value == null;
		}

		/// <summary>The index between brackets as given ("" when none).</summary>
		public string mr() {
			return index;
		}

		/// <summary>The index between brackets as a number (-1 when none).</summary>
		public int mG() {
			int number;
			return int.TryParse(index, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number : -1;
		}

		/// <summary>The value as given ("" for a read).</summary>
		public string mJ() {
			return value ?? "";
		}

		/// <summary>The value without the white space around it ("" for a read).</summary>
		public string mp() {
			return mJ().Trim();
		}

		/// <summary>The value as a boolean: "true", "yes", "on" or a non-zero number.</summary>
		public bool mh() {
			string text = mp();
			if (text.Equals("true", StringComparison.OrdinalIgnoreCase) || text.Equals("yes", StringComparison.OrdinalIgnoreCase)
				|| text.Equals("on", StringComparison.OrdinalIgnoreCase)) return true;
			long number;
			return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) && number != 0;
		}

		/// <summary>The value as a number (decimal, or hex after "0x").</summary>
		public int mZ() {
			return (int)Ts();
		}

		/// <summary>The value as a long number (decimal, or hex after "0x").</summary>
		public long Ts() {
			string text = mp();
			try {
				if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) return Convert.ToInt64(text.Substring(2), 16);
				return long.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
			} catch (FormatException) {
				throw new Jqo(0, "Invalid value for property: " + name);
			} catch (OverflowException) {
				throw new Jqo(0, "Invalid value for property: " + name);
			}
		}
	}
}
