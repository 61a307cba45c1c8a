/*
 * Exposes a caller-supplied list of alviVia.Bwv objects as CargoValue objects. Writes, lookups and
 * removals first unwrap the CargoValue to its internal object. Reads, CopyTo and enumeration wrap
 * each stored object in a CargoValue. As a result the backing list holds only internal objects. A
 * read-only flag set at construction makes each mutating member throw NotSupportedException before
 * the list is touched.
 */
using System;
using System.Collections;

namespace nsoftware.IPWorksEDI {
/// <summary>
/// Presents an internal list of alviVia.Bwv items as CargoValue objects, storing only internal
/// objects and creating wrappers on every read.
/// </summary>
public sealed class CargoValueList : ICloneable, System.Collections.Generic.IList<CargoValue>, IList {
	/// <summary>
	/// The reference is kept, not copied, so changes made here are seen by every other holder of
	/// the same list.
	/// </summary>
	private IList m_List = null;

	/// <summary>
	/// IsReadOnly reports this flag, not the read-only state of m_List.
	/// </summary>
	private bool readOnly = false;
		internal CargoValueList(IList list, bool readOnly) {
			m_List = list; this.readOnly = readOnly;
		}
		public void Add(CargoValue value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List.Add(UnwrapHelper(value));  }
		/// <summary>
		/// Matches on the internal object, so another CargoValue wrapping the same alviVia.Bwv is
		/// found.
		/// </summary>
		public bool Contains(CargoValue value) {  return m_List.Contains(UnwrapHelper(value));  }

		public int IndexOf(CargoValue value) { return m_List.IndexOf(UnwrapHelper(value)); }

		public void Insert(int index, CargoValue value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List.Insert(index, UnwrapHelper(value));  }

        public bool Remove(CargoValue value) {
          if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
          // IList.Remove returns nothing, so Contains is checked first to report whether a match
          // existed.
          bool found = m_List.Contains(UnwrapHelper(value));
          m_List.Remove(UnwrapHelper(value));
          return found;
        }

        /// <summary>
        /// Stops without error once the array is full. Items from the enumerator are already
        /// CargoValue, so WrapHelper passes them through unchanged.
        /// </summary>
        public void CopyTo(CargoValue[] array, int index)
        {
          IEnumerator enumerator = GetEnumerator();
          while(enumerator.MoveNext() && index < array.Length) array.SetValue(WrapHelper(enumerator.Current), index++);
        }

        public System.Collections.Generic.IEnumerator<CargoValue> GetEnumerator() {
            // Wrap is handed over as the per-item conversion, applied each time Current is read.
            return new CargoValueEnumerator(m_List.GetEnumerator(), new alviVia.JaK(Wrap));
        }
			public int Add(object value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  return m_List.Add(UnwrapHelper(value));  }
				public bool Contains(object value) { return m_List.Contains(UnwrapHelper(value));  }

				public int IndexOf(object value) { return m_List.IndexOf(UnwrapHelper(value));  }

				public void Insert(int index, object value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List.Insert(index, UnwrapHelper(value));  }

				object IList.this[int index] {
					get { return WrapHelper(m_List[index]); }
					set { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List[index] = UnwrapHelper(value); }
				}
				public void Remove(object value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List.Remove(UnwrapHelper(value));  }

		public void CopyTo(Array array, int index)
		{
			IEnumerator enumerator = m_List.GetEnumerator();
			while(enumerator.MoveNext() && index < array.Length) array.SetValue(WrapHelper(enumerator.Current), index++);
		}

			/// <summary>
			/// Items already wrapped pass through unchanged; any other type fails the cast to
			/// alviVia.Bwv.
			/// </summary>
			private static object Wrap(object o) { return (o is CargoValue? o : new CargoValue((alviVia.Bwv)o));  }
			/// <summary>
			/// Internal objects pass through unchanged; anything else must be a CargoValue or the
			/// cast throws InvalidCastException.
			/// </summary>
			private static object Unwrap(object o) { return (o is alviVia.Bwv? o : ((CargoValue)o).Unwrap());  }
	    /// <summary>
	    /// Null maps to null in both directions, so null entries can be stored and read back.
	    /// </summary>
	    private object WrapHelper(object o) { return (o == null ? null : Wrap(o));  }
	    private object UnwrapHelper(object o) { return (o == null ? null : Unwrap(o));  }
			public int Count { get { return m_List.Count; } }
			public bool IsSynchronized { get { return m_List.IsSynchronized;  } }
			public object SyncRoot { get { return m_List.SyncRoot; } }
		/// <summary>
		/// Adds a clone of each source item rather than the item itself; on a read-only list the
		/// first Add throws.
		/// </summary>
		public void AddRange(CargoValueList coll) { foreach ( CargoValue o in coll) { Add((CargoValue)o.Clone());  }  }

		public void Clear() { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List.Clear();  }
			public bool IsFixedSize { get { return m_List.IsFixedSize;  }  }

			public bool IsReadOnly { get { return readOnly;  }  }

		public void RemoveAt(int index) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List.RemoveAt(index); }
  		/// <summary>
  		/// Each get wraps afresh, so two reads of one index give different CargoValue instances
  		/// over the same internal object.
  		/// </summary>
  		public CargoValue this[int index] { get { return (CargoValue)WrapHelper(m_List[index]); } set { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List[index] = UnwrapHelper(value); } }
    IEnumerator IEnumerable.GetEnumerator() {
        // The non-generic path uses alviVia.Jah with the same Wrap conversion, so it also yields
        // CargoValue items.
        return new alviVia.Jah(m_List.GetEnumerator(),new alviVia.JaK(Wrap));
    }

    /// <summary>
    /// Clones each item through its wrapper, stores the unwrapped clones in a new alviVia.Bha and
    /// keeps the read-only flag.
    /// </summary>
    public object Clone() {
      alviVia.Bha list = new alviVia.Bha();
      for(int i=0; i<Count; i++) { list.Add(UnwrapHelper(this[i].Clone())); }
      return new CargoValueList(list, readOnly);
    }
}
/// <summary>
/// Converts each element only when Current is read, not when MoveNext advances.
/// </summary>
public class CargoValueEnumerator : System.Collections.Generic.IEnumerator<CargoValue> {
		private alviVia.JaK Wrap;

    private IEnumerator m_Enumerator = null;

	    internal CargoValueEnumerator(IEnumerator enumerator, alviVia.JaK wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
	    }
	    protected object WrapHelper(object o) { return(o == null ? null : Wrap(o));  }
        public CargoValue Current { get { return (CargoValue)WrapHelper(m_Enumerator.Current); } }
        object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
        public bool MoveNext() { return m_Enumerator.MoveNext(); }
        public void Reset() { m_Enumerator.Reset();  }

        /// <summary>
        /// After this, MoveNext, Reset and Current throw NullReferenceException.
        /// </summary>
        public void Dispose() { m_Enumerator = null;}
}
}
