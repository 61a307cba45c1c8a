namespace alviVia
{
    /// <summary>One message header of the sync engine: a name (j) and its value (Y); a nameless header is a bare line.</summary>
    internal sealed class etz
    {
        private readonly string name;
        private string value;

        public etz(string name, string value)
        {
            this.name = name ?? "";
            this.value = value ?? "";
        }

        /// <summary>The header's name ("" for a bare line).</summary>
        public string j()
        {
            return name;
        }

        /// <summary>The header's value.</summary>
        public string Y()
        {
            return value;
        }

        /// <summary>Replaces the value.</summary>
        public void P(string newValue)
        {
            value = newValue ?? "";
        }
    }
}
