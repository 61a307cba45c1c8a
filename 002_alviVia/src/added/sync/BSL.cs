using System.Text;

namespace alviVia
{
    /// <summary>The sync engine's text builder (chars, over a StringBuilder).</summary>
    internal sealed class BSL
    {
        private readonly StringBuilder text;

        public BSL()
        {
            text = new StringBuilder();
        }

        public BSL(int capacity)
        {
            text = new StringBuilder(capacity);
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
            return text.Length;
        }

        /// <summary>Sets the number of chars: cuts the tail, or pads with '\0'.</summary>
        public void j(int length)
        {
            text.Length = length;
        }

        /// <summary>The char at index.</summary>
        internal char this[int index]
        {
            get { return text[index]; }
        }

        /// <summary>The text built.</summary>
        public string n()
        {
            return text.ToString();
        }

        public override string ToString()
        {
            return text.ToString();
        }
    }
}
