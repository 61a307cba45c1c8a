/*
 * Exposes a caller-supplied list of alviVia.egM objects as CertExtension objects. Incoming
 * CertExtension values are unwrapped to their internal objects before reaching the backing IList.
 * Outgoing items from indexers, CopyTo and both enumerators are wrapped on each read. Every
 * mutator checks the read-only flag first and throws NotSupportedException, leaving the list
 * unchanged. CertExtensionEnumerator applies the same wrapping during foreach.
 */
using System;
using System.Collections;

namespace nsoftware.IPWorksEDI {
/// <summary>
/// Presents an internal list of alviVia.egM items as CertExtension objects; items are unwrapped on
/// the way in and wrapped on every read.
/// </summary>
public sealed class CertExtensionList : ICloneable, System.Collections.Generic.IList<CertExtension>, IList {
	/// <summary>
	/// Shared by reference with the caller, so edits through this list change that list too.
	/// </summary>
	private IList m_List = null;

	/// <summary>
	/// Fixed at construction and reported by IsReadOnly, independent of whether m_List itself is
	/// read-only.
	/// </summary>
	private bool readOnly = false;
		internal CertExtensionList(IList list, bool readOnly) {
			m_List = list; this.readOnly = readOnly;
		}
		public void Add(CertExtension value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List.Add(UnwrapHelper(value));  }
		/// <summary>
		/// Comparison runs on the unwrapped alviVia.egM, so the wrapper instance passed in does not
		/// matter.
		/// </summary>
		public bool Contains(CertExtension value) {  return m_List.Contains(UnwrapHelper(value));  }

		public int IndexOf(CertExtension value) { return m_List.IndexOf(UnwrapHelper(value)); }

		public void Insert(int index, CertExtension value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List.Insert(index, UnwrapHelper(value));  }

        public bool Remove(CertExtension value) {
          if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
          // Contains is checked first because IList.Remove gives no result; the return value tells
          // whether anything matched.
          bool found = m_List.Contains(UnwrapHelper(value));
          m_List.Remove(UnwrapHelper(value));
          return found;
        }

        /// <summary>
        /// Copying ends silently when the array's end is reached. The enumerator already yields
        /// CertExtension, which WrapHelper returns as is.
        /// </summary>
        public void CopyTo(CertExtension[] array, int index)
        {
          IEnumerator enumerator = GetEnumerator();
          while(enumerator.MoveNext() && index < array.Length) array.SetValue(WrapHelper(enumerator.Current), index++);
        }

        public System.Collections.Generic.IEnumerator<CertExtension> GetEnumerator() {
            // Passes Wrap as the conversion the enumerator applies to each element on read.
            return new CertExtensionEnumerator(m_List.GetEnumerator(), new alviVia.JaK(Wrap));
        }
			/// <summary>
			/// Returns whatever index the underlying list reports for the new item.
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

			private static object Wrap(object o) { return (o is CertExtension? o : new CertExtension((alviVia.egM)o));  }
			/// <summary>
			/// An alviVia.egM is stored as is; any other non-null value is cast to CertExtension
			/// and throws if it is not one.
			/// </summary>
			private static object Unwrap(object o) { return (o is alviVia.egM? o : ((CertExtension)o).Unwrap());  }
	    /// <summary>
	    /// Null passes through in both directions, so a null slot reads back as null.
	    /// </summary>
	    private object WrapHelper(object o) { return (o == null ? null : Wrap(o));  }
	    private object UnwrapHelper(object o) { return (o == null ? null : Unwrap(o));  }
			public int Count { get { return m_List.Count; } }
			public bool IsSynchronized { get { return m_List.IsSynchronized;  } }
			public object SyncRoot { get { return m_List.SyncRoot; } }
		/// <summary>
		/// Each source item is cloned before being added; on a read-only target the first Add
		/// throws.
		/// </summary>
		public void AddRange(CertExtensionList coll) { foreach ( CertExtension o in coll) { Add((CertExtension)o.Clone());  }  }

		public void Clear() { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List.Clear();  }
			public bool IsFixedSize { get { return m_List.IsFixedSize;  }  }

			public bool IsReadOnly { get { return readOnly;  }  }

		public void RemoveAt(int index) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List.RemoveAt(index); }
  		/// <summary>
  		/// The getter builds a new CertExtension on every access around the same stored object.
  		/// </summary>
  		public CertExtension this[int index] { get { return (CertExtension)WrapHelper(m_List[index]); } set { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List[index] = UnwrapHelper(value); } }
    IEnumerator IEnumerable.GetEnumerator() {
        // Non-generic enumeration goes through alviVia.Jah with the same Wrap conversion.
        return new alviVia.Jah(m_List.GetEnumerator(),new alviVia.JaK(Wrap));
    }

    /// <summary>
    /// Builds a new alviVia.Bha from unwrapped clones of every item and copies the read-only flag
    /// to the result.
    /// </summary>
    public object Clone() {
      alviVia.Bha list = new alviVia.Bha();
      for(int i=0; i<Count; i++) { list.Add(UnwrapHelper(this[i].Clone())); }
      return new CertExtensionList(list, readOnly);
    }
}
/// <summary>
/// Wraps each element lazily, when Current is read.
/// </summary>
public class CertExtensionEnumerator : System.Collections.Generic.IEnumerator<CertExtension> {
		private alviVia.JaK Wrap;

    private IEnumerator m_Enumerator = null;

	    internal CertExtensionEnumerator(IEnumerator enumerator, alviVia.JaK wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
	    }
	    protected object WrapHelper(object o) { return(o == null ? null : Wrap(o));  }
        public CertExtension Current { get { return (CertExtension)WrapHelper(m_Enumerator.Current); } }
        object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
        public bool MoveNext() { return m_Enumerator.MoveNext(); }
        public void Reset() { m_Enumerator.Reset();  }

        /// <summary>
        /// Only clears the reference; any later call throws NullReferenceException.
        /// </summary>
        public void Dispose() { m_Enumerator = null;}
}
}
