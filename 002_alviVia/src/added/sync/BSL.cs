namespace alviVia
{
    /// <summary>
    /// The sync engine's text builder under its obfuscated member names: it hands every call on to
    /// the engine's StringBuffer (StringBuffer.cs), which is the same builder under descriptive names.
    /// </summary>
    internal sealed class BSL
    {
        private readonly StringBuffer text;

        public BSL()
        {
            text = new StringBuffer();
        }

        public BSL(int capacity)
        {
            text = new StringBuffer(capacity);
        }

        /// <summary>Appends text.</summary>
        public BSL fx(string value)
        {
            text.Append(value);
            return this;
        }

        /// <summary>Appends a char.</summary>
        public BSL fx(char value)
        {
            text.Append(value);
            return this;
        }

        /// <summary>Appends a value's text.</summary>
        public BSL fx(object value)
        {
            text.Append(value);
            return this;
        }

        /// <summary>Appends count chars of chars from offset.</summary>
        public void QI(char[] chars, int offset, int count)
        {
            text.Append(chars, offset, count);
        }

        /// <summary>The number of chars.</summary>
        public int X()
        {
            return text.GetLength();
        }

        /// <summary>Sets the number of chars: cuts the tail, or pads with '\0'.</summary>
        public void j(int length)
        {
            text.SetLength(length);
        }

        /// <summary>The char at index.</summary>
        internal char this[int index]
        {
            get { return text.CharAt(index); }
        }

        /// <summary>The text built.</summary>
        public string n()
        {
            return text.AsString();
        }

        public override string ToString()
        {
            return text.AsString();
        }
    }
}
