/*
 * Exposes internal JJt and JJY objects to callers as CargoError and CargoValue items, through list
 * and enumerator classes that convert between the two as values pass in and out. Each list keeps
 * the raw objects in an inner IList and a read-only flag. Values going in are unwrapped to the raw
 * type, and values coming out are wrapped, so writes made through these classes never store
 * wrapper objects. Enumerators take the list's static Wrap method as a Jr and apply it to each
 * element they hand out. CargoValue forwards its read-only properties to a JJY and converts Jqo
 * failures into IPWorksEDIException.
 */
using System;
using System.ComponentModel;
using alviVia;

namespace nsoftware.@async.IPWorksEDI {

	/// <summary>
	/// Reads wrap on demand, so two reads of the same index give two different CargoError objects
	/// around one inner item. Compare items with Contains or IndexOf, which unwrap first, rather
	/// than by reference.
	/// </summary>
	public sealed class CargoErrorList: System.ICloneable, System.Collections.Generic.IList<CargoError>, System.Collections.IList {
		
		/// <summary>
		/// Writes through this class store only JJt items or null, because each one goes through
		/// UnwrapHelper. Wrap also passes through any CargoError already present in the list
		/// supplied to the constructor.
		/// </summary>
		private System.Collections.IList m_List = null;
		/// <summary>
		/// Set once by the constructor. When true, every mutating member throws
		/// NotSupportedException before touching m_List, while reads still work.
		/// </summary>
		private bool readOnly = false;
		
		/// <summary>
		/// The given list is used directly and not copied, so changes made to it elsewhere show
		/// through this wrapper.
		/// </summary>
		internal CargoErrorList(System.Collections.IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}
		
		public void Add(CargoError value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// Adding null stores null, since UnwrapHelper passes it through unchanged.
			m_List.Add(UnwrapHelper(value));
		}
		
		public bool Contains(CargoError value) {
			// The comparison runs on the unwrapped item, so the result depends on how m_List
			// matches JJt values, not on the identity of the CargoError wrapper.
			return m_List.Contains(UnwrapHelper(value));
		}
		
		public int IndexOf(CargoError value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}
		
		public void Insert(int index, CargoError value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}
		
		public bool Remove(CargoError value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// Membership is checked first because IList.Remove returns nothing. The result reports
			// whether the item was present before removal, e.g. false for an item that was never
			// added.
			bool removed = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return removed;
		}
		
		public void CopyTo(CargoError[] array, int index) {
			// Copying starts at index and stops silently once the array end is reached. For
			// example, with 5 items, an array of length 4 and index 2, only the first two items
			// are copied, into slots 2 and 3, and no exception is raised.
			System.Collections.IEnumerator e = GetEnumerator();
			while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
		}
		
		public System.Collections.Generic.IEnumerator<CargoError> GetEnumerator() {
			// The enumerator receives the static Wrap method as a Jr and applies it to each raw
			// element as it is read, so items are wrapped one at a time.
			return new CargoErrorEnumerator(m_List.GetEnumerator(), new Jr(Wrap));
		}
		
		/// <summary>
		/// Returns whatever index m_List.Add reports for the unwrapped item.
		/// </summary>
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
		
		/// <summary>
		/// Explicit non-generic indexer for IList callers. It wraps and unwraps exactly like the
		/// typed indexer further down.
		/// </summary>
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
			// Same stopping rule as the typed CopyTo, but it iterates m_List directly and wraps
			// each raw item itself. The target array must accept CargoError values or SetValue
			// throws.
			System.Collections.IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
		}
		
		/// <summary>
		/// Turns a raw item into a CargoError. An item that is already a CargoError is returned as
		/// is, and anything that is neither fails the JJt cast with InvalidCastException.
		/// </summary>
		private static object Wrap(object o) {
			if (o is CargoError) return o;
			else return new CargoError((JJt)o);
		}
		
		/// <summary>
		/// Inverse of Wrap: a JJt passes through, a CargoError is replaced by what its Unwrap
		/// returns, and any other type fails the cast.
		/// </summary>
		private static object Unwrap(object o) {
			if (o is JJt) return o;
			else return ((CargoError)o).Unwrap();
		}
		
		/// <summary>
		/// Null-tolerant forms of Wrap and Unwrap, used by the members that convert items, so null
		/// entries round-trip as null instead of throwing.
		/// </summary>
		private object WrapHelper(object o) { return (o != null ? Wrap(o) : null); }
			
		private object UnwrapHelper(object o) { return (o != null ? Unwrap(o) : null); }
			
		public int Count { get { return m_List.Count; } }
		
		/// <summary>
		/// Synchronization properties come straight from m_List; this class adds no locking of its
		/// own.
		/// </summary>
		public bool IsSynchronized { get { return m_List.IsSynchronized; } }
		
		public object SyncRoot { get { return m_List.SyncRoot; } }
		
		/// <summary>
		/// Adds each item's Clone() result rather than the item itself. On a read-only list the
		/// first Add throws, so nothing is added, and an empty coll adds nothing.
		/// </summary>
		public void AddRange(CargoErrorList coll) {
			foreach (CargoError o in coll) {
				Add((CargoError)o.Clone());
			}
		}
		
		public void Clear() {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}
		
		/// <summary>
		/// Reports m_List's own flag, so a read-only wrapper over a resizable list still reports
		/// false here.
		/// </summary>
		public bool IsFixedSize { get { return m_List.IsFixedSize; } }
		
		/// <summary>
		/// Reflects only the flag given at construction, not whether m_List itself is read-only.
		/// </summary>
		public bool IsReadOnly { get { return readOnly; } }
		
		public void RemoveAt(int index) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// The index goes straight to m_List, so range checking and its exception come from
			// that list.
			m_List.RemoveAt(index);
		}
		
		public CargoError this[int index] {
			// Each read builds a fresh wrapper, and a null entry comes back as null rather than
			// failing the cast.
			get { return (CargoError)WrapHelper(m_List[index]); }
			set {
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}
		
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			// Non-generic enumeration uses Jz with the same Wrap method instead of
			// CargoErrorEnumerator.
			return new Jz(m_List.GetEnumerator(), new Jr(Wrap));
		}
		
		public object Clone() {
			// Fills a new Joi with the unwrapped result of each item's Clone, then wraps it in a
			// new list with the same read-only flag, so a read-only list clones to a read-only
			// list. A null entry makes this[i].Clone() throw NullReferenceException.
			Joi newM_List = new Joi();
			for (int i = 0; i < Count; i++) {
				newM_List.Add(UnwrapHelper(this[i].Clone()));
			}
			return new CargoErrorList(newM_List, readOnly);
		}
		

	}
	
	/// <summary>
	/// Adapts a raw IEnumerator to IEnumerator&lt;CargoError&gt; by applying the supplied Jr to
	/// each Current value.
	/// </summary>
	public class CargoErrorEnumerator: System.Collections.IEnumerator, System.Collections.Generic.IEnumerator<CargoError> {
		
		private Jr Wrap;
		private System.Collections.IEnumerator m_Enumerator = null;
		
		internal CargoErrorEnumerator(System.Collections.IEnumerator enumerator, Jr wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}
		
		protected object WrapHelper(object o) { return (o != null ? Wrap(o) : null); }
			
		/// <summary>
		/// Current wraps on every access, so reading it twice in one step gives two wrapper
		/// objects; null stays null.
		/// </summary>
		public CargoError Current { get { return (CargoError)WrapHelper(m_Enumerator.Current); } }
		
		object System.Collections.IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
		
		public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}
		
		public void Reset() {
			m_Enumerator.Reset();
		}
		
		public void Dispose() {
			// Dropping the inner enumerator makes any later MoveNext, Reset or Current throw
			// NullReferenceException. The inner enumerator itself is not disposed.
			m_Enumerator = null;
		}
		

	}
	
	
	/// <summary>
	/// ExpandableObjectConverter lets property grids show these read-only values as expandable
	/// sub-properties.
	/// </summary>
	[TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class CargoValue: ICloneable, IDisposable, JoB {
		
		/// <summary>
		/// Every property reads through this field. It is null after Dispose, and getters then
		/// throw NullReferenceException, which is not converted because only Jqo is caught.
		/// </summary>
		private JJY obj = null;

		
		[DefaultValue("0")]
		public String Description {
			
			// Pattern shared by all getters here: forward to obj and rethrow any Jqo as
			// IPWorksEDIException, so Jqo failures reach callers as the library's exception type.
			get {
				try {
					return obj.S();
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
		}
		
		[DefaultValue(0)]
		public int Level {
			
			get {
				try {
					return obj.C();
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
		}
		
		[DefaultValue(0)]
		public int Line {
			
			get {
				try {
					return obj.Y();
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
		}
		
		[DefaultValue("0")]
		public String Name {
			
			get {
				try {
					return obj.w();
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
		}
		
		[DefaultValue(0)]
		public int Offset {
			
			get {
				try {
					return obj.M();
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
		}
		
		[DefaultValue(0)]
		public int Position {
			
			get {
				try {
					return obj.L();
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
		}
		
		[DefaultValue("0")]
		public String Value {
			
			get {
				try {
					return obj.j();
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
		}
		
		
		/// <summary>
		/// Returns the inner JJY itself, not a copy; CargoValueList uses it to store items back
		/// into its raw list.
		/// </summary>
		internal JJY Unwrap() {
			return obj;
		}
		
		internal CargoValue(JJY obj) {
			this.obj = obj;
		}
		
		/// <summary>
		/// Disposes the inner object only when it implements IDisposable, then clears the field
		/// either way, so a second call does nothing further.
		/// </summary>
		public void Dispose() {
           if (obj != null && obj is IDisposable) 
           {
               ((IDisposable)(object)obj).Dispose();
           }
           obj = null;
		}
		
		public object Clone() {
			// Wraps whatever obj.F() returns in a new CargoValue. An instance that was disposed
			// throws NullReferenceException here.
			return new CargoValue(obj.F());
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps()
        {
           // Property-listing support is delegated to obj when it implements JoB; otherwise an
           // empty array is returned.
           if (obj is JoB)
 			  return ((JoB)(object)obj).GetDescriptiveProps();
		   return new string[0];
         }

 		[EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetShouldSerialize()
        {
           // Falls back to false when obj does not implement JoB, including after Dispose leaves
           // it null.
           if (obj is JoB)
 			  return ((JoB)(object)obj).GetShouldSerialize();
 		   return false;
        }
	}

	/// <summary>
	/// Same design as CargoErrorList, over raw JJY items exposed as CargoValue.
	/// </summary>
	public sealed class CargoValueList: System.ICloneable, System.Collections.Generic.IList<CargoValue>, System.Collections.IList {
		
		private System.Collections.IList m_List = null;
		private bool readOnly = false;
		
		internal CargoValueList(System.Collections.IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}
		
		public void Add(CargoValue value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}
		
		public bool Contains(CargoValue value) {
			return m_List.Contains(UnwrapHelper(value));
		}
		
		public int IndexOf(CargoValue value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}
		
		public void Insert(int index, CargoValue value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}
		
		public bool Remove(CargoValue value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			bool removed = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return removed;
		}
		
		public void CopyTo(CargoValue[] array, int index) {
			System.Collections.IEnumerator e = GetEnumerator();
			while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
		}
		
		public System.Collections.Generic.IEnumerator<CargoValue> GetEnumerator() {
			return new CargoValueEnumerator(m_List.GetEnumerator(), new Jr(Wrap));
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
			// Wraps a raw JJY. The CargoValue constructor just stores the reference, so every
			// wrapper read from one index shares the same JJY.
			if (o is CargoValue) return o;
			else return new CargoValue((JJY)o);
		}
		
		private static object Unwrap(object o) {
			if (o is JJY) return o;
			else return ((CargoValue)o).Unwrap();
		}
		
		private object WrapHelper(object o) { return (o != null ? Wrap(o) : null); }
			
		private object UnwrapHelper(object o) { return (o != null ? Unwrap(o) : null); }
			
		public int Count { get { return m_List.Count; } }
		
		public bool IsSynchronized { get { return m_List.IsSynchronized; } }
		
		public object SyncRoot { get { return m_List.SyncRoot; } }
		
		public void AddRange(CargoValueList coll) {
			foreach (CargoValue o in coll) {
				// Each added item is o.Clone(), which for CargoValue wraps the result of obj.F().
				Add((CargoValue)o.Clone());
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
		
		public CargoValue this[int index] {
			get { return (CargoValue)WrapHelper(m_List[index]); }
			set {
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}
		
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return new Jz(m_List.GetEnumerator(), new Jr(Wrap));
		}
		
		public object Clone() {
			// The copy holds the JJY returned by each clone's Unwrap and keeps the read-only flag.
			Joi newM_List = new Joi();
			for (int i = 0; i < Count; i++) {
				newM_List.Add(UnwrapHelper(this[i].Clone()));
			}
			return new CargoValueList(newM_List, readOnly);
		}
		

	}
	
	/// <summary>
	/// Same as CargoErrorEnumerator, producing CargoValue items.
	/// </summary>
	public class CargoValueEnumerator: System.Collections.IEnumerator, System.Collections.Generic.IEnumerator<CargoValue> {
		
		private Jr Wrap;
		private System.Collections.IEnumerator m_Enumerator = null;
		
		internal CargoValueEnumerator(System.Collections.IEnumerator enumerator, Jr wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}
		
		protected object WrapHelper(object o) { return (o != null ? Wrap(o) : null); }
			
		public CargoValue Current { get { return (CargoValue)WrapHelper(m_Enumerator.Current); } }
		
		object System.Collections.IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
		
		public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}
		
		public void Reset() {
			m_Enumerator.Reset();
		}
		
		public void Dispose() {
			// After this, any further use of the enumerator throws NullReferenceException.
			m_Enumerator = null;
		}
		

	}
	
	
}
