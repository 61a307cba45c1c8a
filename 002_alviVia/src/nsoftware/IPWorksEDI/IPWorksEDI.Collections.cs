/*
 * Holds CargoErrorList, which presents a caller-supplied list of alviVia.BwN objects as CargoError
 * objects, and its enumerator. CargoError values are unwrapped on every write, lookup and removal,
 * and stored objects are wrapped on every read, so the backing list never holds wrappers. A
 * read-only flag chosen at construction blocks each mutating member with NotSupportedException.
 * CargoErrorEnumerator performs the same wrapping for foreach through the Wrap conversion it
 * receives.
 */
using System;
using System.Collections;

namespace nsoftware.IPWorksEDI {
/// <summary>
/// Presents an internal list of alviVia.BwN items as CargoError objects, wrapping on the way out
/// and unwrapping on the way in, so only internal objects are ever stored.
/// </summary>
public sealed class CargoErrorList : ICloneable, System.Collections.Generic.IList<CargoError>, IList {
	/// <summary>
	/// Not copied; other holders of this list see every change made here.
	/// </summary>
	private IList m_List = null;

	/// <summary>
	/// Only IsReadOnly and the mutator checks read this; m_List's own read-only state is not
	/// consulted.
	/// </summary>
	private bool readOnly = false;
		internal CargoErrorList(IList list, bool readOnly) {
			m_List = list; this.readOnly = readOnly;
		}
		public void Add(CargoError value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List.Add(UnwrapHelper(value));  }
		/// <summary>
		/// Looks up the unwrapped alviVia.BwN, so any CargoError over the same internal object
		/// matches.
		/// </summary>
		public bool Contains(CargoError value) {  return m_List.Contains(UnwrapHelper(value));  }

		public int IndexOf(CargoError value) { return m_List.IndexOf(UnwrapHelper(value)); }

		public void Insert(int index, CargoError value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List.Insert(index, UnwrapHelper(value));  }

        public bool Remove(CargoError value) {
          if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
          // The prior Contains check supplies the bool result that IList.Remove does not return.
          bool found = m_List.Contains(UnwrapHelper(value));
          m_List.Remove(UnwrapHelper(value));
          return found;
        }

        /// <summary>
        /// Stops quietly when the array is full. Enumerated items are already CargoError, so
        /// WrapHelper leaves them unchanged.
        /// </summary>
        public void CopyTo(CargoError[] array, int index)
        {
          IEnumerator enumerator = GetEnumerator();
          while(enumerator.MoveNext() && index < array.Length) array.SetValue(WrapHelper(enumerator.Current), index++);
        }

        public System.Collections.Generic.IEnumerator<CargoError> GetEnumerator() {
            // Wrap becomes the conversion applied each time Current is read.
            return new CargoErrorEnumerator(m_List.GetEnumerator(), new alviVia.JaK(Wrap));
        }
			/// <summary>
			/// Returns the index reported by the underlying list.
			/// </summary>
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

			private static object Wrap(object o) { return (o is CargoError? o : new CargoError((alviVia.BwN)o));  }
			/// <summary>
			/// alviVia.BwN values pass through; other values are cast to CargoError and throw
			/// InvalidCastException if they are not one.
			/// </summary>
			private static object Unwrap(object o) { return (o is alviVia.BwN? o : ((CargoError)o).Unwrap());  }
	    /// <summary>
	    /// Null is preserved both ways, so null entries round-trip.
	    /// </summary>
	    private object WrapHelper(object o) { return (o == null ? null : Wrap(o));  }
	    private object UnwrapHelper(object o) { return (o == null ? null : Unwrap(o));  }
			public int Count { get { return m_List.Count; } }
			public bool IsSynchronized { get { return m_List.IsSynchronized;  } }
			public object SyncRoot { get { return m_List.SyncRoot; } }
		/// <summary>
		/// Adds clones, not the source items; a read-only target throws on the first Add.
		/// </summary>
		public void AddRange(CargoErrorList coll) { foreach ( CargoError o in coll) { Add((CargoError)o.Clone());  }  }

		public void Clear() { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List.Clear();  }
			public bool IsFixedSize { get { return m_List.IsFixedSize;  }  }

			public bool IsReadOnly { get { return readOnly;  }  }

		public void RemoveAt(int index) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List.RemoveAt(index); }
  		/// <summary>
  		/// Every get creates a fresh CargoError around the stored object.
  		/// </summary>
  		public CargoError this[int index] { get { return (CargoError)WrapHelper(m_List[index]); } set { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List[index] = UnwrapHelper(value); } }
    IEnumerator IEnumerable.GetEnumerator() {
        // The non-generic enumerator alviVia.Jah uses the same Wrap conversion, so it yields
        // CargoError items too.
        return new alviVia.Jah(m_List.GetEnumerator(),new alviVia.JaK(Wrap));
    }

    /// <summary>
    /// Copies each item's clone, unwrapped, into a new alviVia.Bha and keeps the read-only flag.
    /// </summary>
    public object Clone() {
      alviVia.Bha list = new alviVia.Bha();
      for(int i=0; i<Count; i++) { list.Add(UnwrapHelper(this[i].Clone())); }
      return new CargoErrorList(list, readOnly);
    }
}
/// <summary>
/// Converts elements only when Current is read.
/// </summary>
public class CargoErrorEnumerator : System.Collections.Generic.IEnumerator<CargoError> {
		private alviVia.JaK Wrap;

    private IEnumerator m_Enumerator = null;

	    internal CargoErrorEnumerator(IEnumerator enumerator, alviVia.JaK wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
	    }
	    protected object WrapHelper(object o) { return(o == null ? null : Wrap(o));  }
        public CargoError Current { get { return (CargoError)WrapHelper(m_Enumerator.Current); } }
        object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
        public bool MoveNext() { return m_Enumerator.MoveNext(); }
        public void Reset() { m_Enumerator.Reset();  }

        /// <summary>
        /// After this, every member throws NullReferenceException.
        /// </summary>
        public void Dispose() { m_Enumerator = null;}
}
}
