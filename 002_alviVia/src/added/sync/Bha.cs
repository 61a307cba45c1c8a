using System.Collections;

namespace alviVia
{
    /// <summary>
    /// The sync engine's list: an ArrayList with the engine's positional get/set/insert/remove and
    /// a settable count.
    /// </summary>
    internal class Bha : ArrayList
    {
        /// <summary>Sets the count: cuts the tail off, or pads with nulls.</summary>
        /// <summary>The number of items.</summary>
        public int B()
        {
            return Count;
        }

        public void j(int count)
        {
            if (count < Count) RemoveRange(count, Count - count);
            else while (Count < count) Add(null);
        }

        /// <summary>Replaces the item at index.</summary>
        public void o(object value, int index)
        {
            this[index] = value;
        }

        /// <summary>Inserts value at index.</summary>
        public void S(object value, int index)
        {
            Insert(index, value);
        }

        /// <summary>The item at index.</summary>
        public object k(int index)
        {
            return this[index];
        }

        /// <summary>The item at index.</summary>
        public object n(int index)
        {
            return this[index];
        }

        /// <summary>Removes the item at index.</summary>
        public void M(int index)
        {
            RemoveAt(index);
        }

        /// <summary>Appends value.</summary>
        public void X(object value)
        {
            Add(value);
        }

        /// <summary>A new list holding the same items.</summary>
        public override object Clone()
        {
            Bha copy = new Bha();
            copy.AddRange(this);
            return copy;
        }
    }
}
