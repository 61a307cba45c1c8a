/*
 * Presents internal Nq objects as CertExtension items through a list and an enumerator that
 * convert between the two as values pass in and out. CertExtensionList keeps raw Nq items in an
 * inner IList under a fixed read-only flag, unwrapping on writes and wrapping on reads. It hands
 * its static Wrap method to each enumerator as a Jr. CertExtension forwards its read-only
 * properties to the Nq it holds and turns Jqo failures into IPWorksEDIException. It can also be
 * built from an OID, a byte array and a critical flag.
 */
using System;
using System.ComponentModel;
using alviVia;

namespace nsoftware.@async.IPWorksEDI {

	/// <summary>
	/// Same wrap-on-read, unwrap-on-write design as the cargo lists. Each read returns a fresh
	/// CertExtension around the stored Nq.
	/// </summary>
	public sealed class CertExtensionList: System.ICloneable, System.Collections.Generic.IList<CertExtension>, System.Collections.IList {
		
		private System.Collections.IList m_List = null;
		/// <summary>
		/// Fixed at construction; when true, each mutating member throws NotSupportedException and
		/// m_List is left untouched.
		/// </summary>
		private bool readOnly = false;
		
		internal CertExtensionList(System.Collections.IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}
		
		public void Add(CertExtension value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}
		
		public bool Contains(CertExtension value) {
			return m_List.Contains(UnwrapHelper(value));
		}
		
		public int IndexOf(CertExtension value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}
		
		public void Insert(int index, CertExtension value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}
		
		public bool Remove(CertExtension value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// Presence is tested before removing because IList.Remove reports nothing.
			bool removed = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return removed;
		}
		
		public void CopyTo(CertExtension[] array, int index) {
			// Example: with three items, an array of length 2 and index 1, only the first item is
			// copied, into slot 1, and no exception is raised.
			System.Collections.IEnumerator e = GetEnumerator();
			while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
		}
		
		public System.Collections.Generic.IEnumerator<CertExtension> GetEnumerator() {
			return new CertExtensionEnumerator(m_List.GetEnumerator(), new Jr(Wrap));
		}
		
		public int Add(object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			return m_List.Add(UnwrapHelper(value));
		}
		
		public bool Contains(object value) {
			return m_List.Contains(UnwrapHelper(value));
		}
		
		public int IndexOf(object value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}
		
		public void Insert(int index, object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}
		
		object System.Collections.IList.this[int index] {
			get { return WrapHelper(m_List[index]); }
			set {
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}
		
		public void Remove(object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}
		
		public void CopyTo(System.Array array, int index) {
			System.Collections.IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
		}
		
		private static object Wrap(object o) {
			// An Nq item gets a new CertExtension from the internal constructor, which just stores
			// the reference. Any other type that is not already a wrapper fails the cast.
			if (o is CertExtension) return o;
			else return new CertExtension((Nq)o);
		}
		
		private static object Unwrap(object o) {
			// An Nq passes through and a CertExtension yields its stored Nq, so m_List receives
			// raw items.
			if (o is Nq) return o;
			else return ((CertExtension)o).Unwrap();
		}
		
		private object WrapHelper(object o) { return (o != null ? Wrap(o) : null); }
			
		private object UnwrapHelper(object o) { return (o != null ? Unwrap(o) : null); }
			
		public int Count { get { return m_List.Count; } }
		
		public bool IsSynchronized { get { return m_List.IsSynchronized; } }
		
		public object SyncRoot { get { return m_List.SyncRoot; } }
		
		public void AddRange(CertExtensionList coll) {
			// Adds clones rather than the items themselves; on a read-only list the first Add
			// throws.
			foreach (CertExtension o in coll) {
				Add((CertExtension)o.Clone());
			}
		}
		
		public void Clear() {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}
		
		public bool IsFixedSize { get { return m_List.IsFixedSize; } }
		
		public bool IsReadOnly { get { return readOnly; } }
		
		public void RemoveAt(int index) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}
		
		public CertExtension this[int index] {
			get { return (CertExtension)WrapHelper(m_List[index]); }
			set {
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}
		
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return new Jz(m_List.GetEnumerator(), new Jr(Wrap));
		}
		
		public object Clone() {
			// The copy keeps the read-only flag and holds the Nq inside each item's clone. A null
			// entry makes this[i].Clone() throw NullReferenceException.
			Joi newM_List = new Joi();
			for (int i = 0; i < Count; i++) {
				newM_List.Add(UnwrapHelper(this[i].Clone()));
			}
			return new CertExtensionList(newM_List, readOnly);
		}
		

	}
	
	public class CertExtensionEnumerator: System.Collections.IEnumerator, System.Collections.Generic.IEnumerator<CertExtension> {
		
		private Jr Wrap;
		private System.Collections.IEnumerator m_Enumerator = null;
		
		internal CertExtensionEnumerator(System.Collections.IEnumerator enumerator, Jr wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}
		
		protected object WrapHelper(object o) { return (o != null ? Wrap(o) : null); }
			
		public CertExtension Current { get { return (CertExtension)WrapHelper(m_Enumerator.Current); } }
		
		object System.Collections.IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
		
		public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}
		
		public void Reset() {
			m_Enumerator.Reset();
		}
		
		/// <summary>
		/// Leaves the inner enumerator undisposed; later use of this enumerator throws
		/// NullReferenceException.
		/// </summary>
		public void Dispose() {
			m_Enumerator = null;
		}
		

	}
	
	
	[TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class CertExtension: ICloneable, IDisposable, JoB {
		
		/// <summary>
		/// Set by either constructor and cleared by Dispose. Every property getter reads it without
		/// a null check.
		/// </summary>
		private Nq obj = null;

		
		[DefaultValue(false)]
		public bool Critical {
			
			get {
				try {
					return obj.w();
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
		}
		
		[DefaultValue("")]
		public String OID {
			
			get {
				try {
					return obj.E();
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
		}
		
		/// <summary>
		/// Returns obj.X() as is; Value below reads the same source.
		/// </summary>
		public byte[] ValueB {
			
			get {
				try {
					return obj.X();
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
		}
		
		public String Value {
			
			get {
				try {
					// Builds the text by passing the same bytes as ValueB, together with obj.Kp(),
					// to Joz.Y.
					return Joz.Y(obj.X(), obj.Kp());
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
		}
		
		
		internal Nq Unwrap() {
			return obj;
		}
		
		public CertExtension(String oid, byte[] value, bool critical) {
			// The array is cloned so later writes to the caller's array do not reach the stored
			// extension. A null value is passed on as null.
			obj = new Nq(oid, (value == null) ? null : (byte[])value.Clone(), critical);
		}
		
		internal CertExtension(Nq obj) {
			this.obj = obj;
		}
		
		/// <summary>
		/// Disposes obj only if it implements IDisposable, then clears it, so a second call does
		/// nothing more.
		/// </summary>
		public void Dispose() {
           if (obj != null && obj is IDisposable) 
           {
               ((IDisposable)obj).Dispose();
           }
           obj = null;
		}
		
		public object Clone() {
			// Wraps the result of Nq's Clone cast back to Nq. A disposed instance throws
			// NullReferenceException here.
			return new CertExtension((Nq)obj.Clone());
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps()
        {
           // Delegates to obj when it implements JoB, else returns an empty array.
           // GetShouldSerialize below falls back to false in the same way.
           if (obj is JoB)
 			  return ((JoB)obj).GetDescriptiveProps();
		   return new string[0];
         }

 		[EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetShouldSerialize()
        {
           if (obj is JoB)
 			  return ((JoB)obj).GetShouldSerialize();
 		   return false;
        }
	}

	
}
