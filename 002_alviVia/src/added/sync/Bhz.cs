namespace alviVia
{
    /// <summary>
    /// Splits text into tokens at any of a set of delimiter chars; runs of delimiters separate,
    /// and with returnDelimiters each delimiter is a token of its own.
    /// </summary>
    internal sealed class Bhz
    {
        private readonly string text;
        private readonly string delimiters;
        private readonly bool returnDelimiters;
        private int position;

        public Bhz(string text, string delimiters) : this(text, delimiters, false)
        {
        }

        public Bhz(string text, string delimiters, bool returnDelimiters)
        {
            this.text = text ?? "";
            this.delimiters = delimiters ?? "";
            this.returnDelimiters = returnDelimiters;
        }

        private bool IsDelimiter(int index)
        {
            return delimiters.IndexOf(text[index]) >= 0;
        }

        private int SkipDelimiters(int index)
        {
            if (!returnDelimiters)
                while (index < text.Length && IsDelimiter(index)) index++;
            return index;
        }

        /// <summary>Whether another token follows.</summary>
        public bool i()
        {
            return SkipDelimiters(position) < text.Length;
        }

        /// <summary>The next token (null when there is none).</summary>
        public string E()
        {
            position = SkipDelimiters(position);
            if (position >= text.Length) return null;
            int start = position;
            if (returnDelimiters && IsDelimiter(position))
                position++;
            else
                while (position < text.Length && !IsDelimiter(position)) position++;
            return text.Substring(start, position - start);
        }
    }
}
