using System;
using System.Collections.Generic;

namespace alviVia
{
    /// <summary>
    /// A growable list of the sync engine for strings and ints (XML canonicalisation, PGP key
    /// notes, header names): add (Tr / TG / P with a tag), read (Td / Tf / TJ), replace (B), find
    /// (Tp), resize (Tx) and clear (C). Each item may carry a tag object beside its value.
    /// </summary>
    internal sealed class edd
    {
        private readonly List<object> items = new List<object>();
        private readonly List<object> tags = new List<object>();

        /// <summary>Empties the list.</summary>
        public void C()
        {
            items.Clear();
            tags.Clear();
        }

        /// <summary>The number of items.</summary>
        public int S()
        {
            return items.Count;
        }

        /// <summary>Adds a string.</summary>
        public void Tr(string value)
        {
            P(value, null);
        }

        /// <summary>Adds an int.</summary>
        public void TG(int value)
        {
            items.Add(value);
            tags.Add(null);
        }

        /// <summary>Adds a string with a tag object.</summary>
        public void P(string value, object tag)
        {
            items.Add(value);
            tags.Add(tag);
        }

        /// <summary>Item index as a string.</summary>
        public string Td(int index)
        {
            object item = items[index];
            return item == null ? null : item as string ?? Convert.ToString(item, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Item index as an int.</summary>
        public int Tf(int index)
        {
            object item = items[index];
            return item is int ? (int)item : int.Parse((string)item, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>The tag of item index (null when it has none).</summary>
        public object TJ(int index)
        {
            return tags[index];
        }

        /// <summary>Replaces item index with a string.</summary>
        public void B(int index, string value)
        {
            items[index] = value;
        }

        /// <summary>The index of the first item equal to value (-1 when there is none).</summary>
        public int Tp(string value)
        {
            for (int i = 0; i < items.Count; i++)
                if (string.Equals(items[i] as string, value, StringComparison.Ordinal)) return i;
            return -1;
        }

        /// <summary>Sets the number of items: cuts the tail off, or pads with empty strings.</summary>
        public void Tx(int count)
        {
            if (count < items.Count)
            {
                items.RemoveRange(count, items.Count - count);
                tags.RemoveRange(count, tags.Count - count);
            }
            while (items.Count < count) P("", null);
        }
    }
}
