namespace alviVia
{
    /// <summary>
    /// A whole number as an object (twin of the async JYd; the archive base erg builds entry
    /// attributes with it): S parses the decimal text of one, o gives the value back.
    /// </summary>
    internal sealed class ezY
    {
        private readonly int value;

        public ezY(int value)
        {
            this.value = value;
        }

        public static int S(string text)
        {
            return int.Parse(text.Trim(), System.Globalization.CultureInfo.InvariantCulture);
        }

        public int o()
        {
            return value;
        }
    }
}
