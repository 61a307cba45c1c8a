using System.Globalization;

namespace alviVia
{
    /// <summary>
    /// One configuration setting as the sync engine's TO handlers see it: "Name" asks for the
    /// current value, "Name=Value" sets it; "Name[arg]" carries an index or key in brackets.
    /// </summary>
    internal sealed class ewq
    {
        private readonly string text;
        private readonly string name;
        private readonly string argument;
        private readonly string value;
        private readonly bool query;

        public ewq(string text)
        {
            this.text = text ?? "";
            int equals = this.text.IndexOf('=');
            query = equals < 0;
            string left = query ? this.text : this.text.Substring(0, equals);
            value = query ? "" : this.text.Substring(equals + 1);
            int open = left.IndexOf('[');
            int close = open < 0 ? -1 : left.IndexOf(']', open);
            if (close > open)
            {
                argument = left.Substring(open + 1, close - open - 1).Trim();
                left = left.Substring(0, open);
            }
            else argument = "";
            name = left.Trim();
        }

        /// <summary>Whether the setting has this name (case-blind).</summary>
        public bool S(string settingName)
        {
            return ewa.UT(name, settingName);
        }

        /// <summary>Whether the current value is asked for (no '=').</summary>
        public bool Or()
        {
            return query;
        }

        /// <summary>The value set.</summary>
        public string Of()
        {
            return value;
        }

        /// <summary>The value set.</summary>
        public string OJ()
        {
            return value;
        }

        /// <summary>The value set, as a boolean ("true"/"false", or a number: non-zero is true).</summary>
        public bool Op()
        {
            string v = value.Trim();
            bool flag;
            if (bool.TryParse(v, out flag)) return flag;
            long number;
            if (long.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out number)) return number != 0;
            throw new ewr(0, "Invalid value for property: " + text);
        }

        /// <summary>The value set, as an integer.</summary>
        public int Oh()
        {
            int number;
            if (int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number)) return number;
            throw new ewr(0, "Invalid value for property: " + text);
        }

        /// <summary>The value set, as a long integer.</summary>
        public long OZ()
        {
            long number;
            if (long.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number)) return number;
            throw new ewr(0, "Invalid value for property: " + text);
        }

        /// <summary>The bracketed argument ("" when there is none).</summary>
        public string OG()
        {
            return argument;
        }

        /// <summary>The bracketed argument as an index (0 when there is none).</summary>
        public int Od()
        {
            int index;
            if (argument.Length == 0) return 0;
            if (int.TryParse(argument, NumberStyles.Integer, CultureInfo.InvariantCulture, out index)) return index;
            throw new ewr(0, "Invalid index for property: " + text);
        }

        /// <summary>The setting as written.</summary>
        public string Ox()
        {
            return text;
        }
    }
}
