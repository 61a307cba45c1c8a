/*
 * GISBElement wraps one BgK and exposes a name/value pair that can be both read and written. Each
 * get and set is forwarded to the wrapped object, and ewr failures are turned into
 * IPWorksEDIException. An element can be built empty, from a name and a value, or around an
 * existing BgK. GISBElementList turns a non-generic IList of BgK objects into a typed list:
 * elements are unwrapped on the way in, each stored BgK is wrapped in a new GISBElement on the way
 * out, and a readOnly flag blocks every change.
 */
using System;
using alviVia;
namespace nsoftware.IPWorksEDI
{
	using System.ComponentModel;
	using System.Runtime.Serialization.Formatters;
	using System.Security.Permissions;


	[TypeConverter(typeof(ExpandableObjectConverter))]
	#pragma warning disable 1591
	public class GISBElement : ICloneable, IDisposable, edg
	{
		#pragma warning restore 1591
		/// <summary>
		/// This object is shared with any list that stores it. Setting Name or Value through a
		/// wrapper read from GISBElementList changes the stored BgK, because the list hands out
		/// wrappers around its own objects.
		/// </summary>
		BgK obj = null;

		#pragma warning disable 1591
		public GISBElement() {
			obj = new BgK();
		}

		/// <summary>
		/// Passes name and value straight to the BgK constructor without checking them here.
		/// </summary>
		public GISBElement(string name, string value) {
			obj = new BgK(name, value);
		}
		internal GISBElement(BgK obj) {
			this.obj = obj;
		}
		internal BgK Unwrap() {
			return obj;
		}
		#pragma warning restore 1591

		/// <summary>
		///   The name of the element.
		/// </summary>
		/// <remarks>
		///   This property stores the name of the element.
		/// </remarks>

		[DefaultValue("")]
		public string Name{
			get {
				try {
					return obj.t();
				}
				catch(ewr _ex) {
					throw new IPWorksEDIException(_ex);
				}
			}
			set {
				// Setters convert an ewr into IPWorksEDIException the same way the getters do;
				// other exception types pass through unchanged.
				try {
					obj.a(value);
				}
				catch(ewr _ex) {
					throw new IPWorksEDIException(_ex);
				}
			}
		}

		/// <summary>
		///   Value to associate with the specified element name.
		/// </summary>
		/// <remarks>
		///   This property stores the value to associate with the specified element name.
		/// </remarks>

		[DefaultValue("")]
		public string Value{
			get {
				try {
					return obj.w();
				}
				catch(ewr _ex) {
					throw new IPWorksEDIException(_ex);
				}
			}
			set {
				try {
					obj.o(value);
				}
				catch(ewr _ex) {
					throw new IPWorksEDIException(_ex);
				}
			}
		}


		/// <summary>
		///   Disposes of this instance of GISBElement
		/// </summary>
		public void Dispose() {
			// obj is null after Dispose, so Name, Value and Clone then throw
			// NullReferenceException. Calling Dispose again repeats without error because the null
			// check skips the inner call.
			if (obj!= null && (object)obj is System.IDisposable){
				((System.IDisposable)(object)obj).Dispose(); 
			}
			obj = null;
		}

		/// <summary>
		///   Returns a deep copy of this instance of GISBElement
		/// </summary>
		public object Clone() {
			return new GISBElement((BgK)obj.Clone());
		}


		#pragma warning disable 1591
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps(){
			// A null or non-edg obj yields an empty array of names here and false from
			// GetShouldSerialize.
			if ((object)obj is alviVia.edg) 
				return ((alviVia.edg)(object)obj).GetDescriptiveProps();
			return new string[0];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize(){
			if ((object)obj is alviVia.edg) 
				return ((alviVia.edg)(object)obj).GetShouldSerialize();
			return false;
		}
		#pragma warning restore 1591
	}

	#pragma warning disable 1591
	public sealed class GISBElementList : ICloneable, System.Collections.Generic.IList<GISBElement>, System.Collections.IList 
	{
		private System.Collections.IList m_List = null;
		private bool readOnly = false;
		internal GISBElementList(System.Collections.IList list, bool readOnly)
		{
			m_List = list;
			this.readOnly = readOnly;
		}
		public void Add(GISBElement value)
		{
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(GISBElement value)
		{
			// Searches for the unwrapped BgK, so a wrapper read from the indexer is found even
			// though each read builds a new GISBElement.
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(GISBElement value)
		{
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, GISBElement value)
		{
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		public bool Remove(GISBElement value)
		{
 			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			bool cont = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return cont;
		}
    
		public void CopyTo(GISBElement[] array, int index)
		{
      			System.Collections.IEnumerator enumerator = GetEnumerator();
			// Copying stops when either the list or the array runs out. For example, writing a
			// four-item list into an array of length 5 from index 3 copies two items into slots 3
			// and 4 and skips the rest without an error.
			while (enumerator.MoveNext() && index < array.Length) 
				array.SetValue(WrapHelper(enumerator.Current), index++);
		}

		public System.Collections.Generic.IEnumerator<GISBElement> GetEnumerator() {
			return new GISBElementEnumerator(m_List.GetEnumerator(), new alviVia.JaK(Wrap));
		}
		public int Add(object value)
		{
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// Returns the position reported by the backing list. A null value is stored as null,
			// while a value that is neither a GISBElement nor a BgK throws InvalidCastException in
			// Unwrap.
			return m_List.Add(UnwrapHelper(value));
		}
		public bool Contains(object value)
		{
			return m_List.Contains(UnwrapHelper(value));
		}
		public int IndexOf(object value)
		{
			return m_List.IndexOf(UnwrapHelper(value));
		}
		public void Insert(int index, object value)
		{
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}
		object System.Collections.IList.this[int index] {
			get { 
				return this.WrapHelper(m_List[index]); 
			}
			set { 
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value); 
			}
		}
		public void Remove(object value)
		{
 			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}
		public void CopyTo(System.Array array, int index)
		{
      			System.Collections.IEnumerator enumerator = m_List.GetEnumerator();
			while (enumerator.MoveNext() && index < array.Length) 
				array.SetValue(WrapHelper(enumerator.Current), index++);
		}

		private static object Wrap(object o)
		{ 
			if (o is GISBElement)
				return o;
			// Builds a new wrapper on every call without caching, so two reads of the same index
			// return different GISBElement objects over one BgK.
			return new GISBElement((BgK)o);
		}
		private static object Unwrap(object o)
		{ 
			if (o is BgK)
				return o;
			return ((GISBElement)o).Unwrap();
		}

		private object WrapHelper(object o) 
		{
			return (o == null) ? null : Wrap(o);
		}
		private object UnwrapHelper(object o)
		{
			return (o == null) ? null : Unwrap(o);
		}

		public int Count {
			get { return m_List.Count; }
		}
		public bool IsSynchronized {
			get {
				return m_List.IsSynchronized;
			}
		}
		public object SyncRoot {
			get {
				return m_List.SyncRoot;
			}
		}
		/// <summary>
		/// Each element passes through GISBElement.Clone and then Add. A read-only target therefore
		/// throws at the first element, and an empty coll changes nothing.
		/// </summary>
		public void AddRange(GISBElementList coll)
		{
			foreach(GISBElement val in coll)
			{
				Add((GISBElement)val.Clone());
			}
		}
		public void Clear()
		{
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}
		public bool IsFixedSize {
			get {
				return m_List.IsFixedSize;
			}
		}
		public bool IsReadOnly {
			get {
				return readOnly;
			}
		}
		public void RemoveAt(int index)
		{
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}
		public GISBElement this[int index] {
			get { 
				return (GISBElement)WrapHelper(m_List[index]); 
			}
			set { 
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value); 
			}
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return new alviVia.Jah(m_List.GetEnumerator(), new alviVia.JaK(Wrap));
		}

		/// <summary>
		/// Builds the copy from per-element clones in a new Bha and then reuses the readOnly flag,
		/// so cloning a read-only list gives a read-only list.
		/// </summary>
		public object Clone()
		{
			alviVia.Bha list = new alviVia.Bha();
			for (int i = 0; i < Count; i++)
			{
				list.Add(UnwrapHelper(this[i].Clone()));
			}
			return new GISBElementList(list, this.readOnly);
		}
	}
	#pragma warning restore 1591
}
