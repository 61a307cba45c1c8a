/*
 * Presents directory-listing entries to callers as read-only DirEntry objects. Each DirEntry holds
 * one etg instance, forwards every property read to it and rethrows ewr failures as
 * IPWorksEDIException. DirEntryList adapts a non-generic IList of etg objects into a typed list:
 * values are unwrapped to etg on the way in and wrapped in a new DirEntry on the way out, so the
 * backing list stores only etg objects. DirEntryEnumerator does the same per-element wrapping
 * while iterating, and a readOnly flag fixed at construction blocks every mutating list call.
 */
namespace nsoftware.IPWorksEDI {
	using System;
	using System.ComponentModel;
	using System.Runtime.Serialization.Formatters;
	using System.Security.Permissions;
	using alviVia;


	[TypeConverter(typeof(ExpandableObjectConverter))] 
	#pragma warning disable 1591
	public class DirEntry: ICloneable, IDisposable, edg {
		#pragma warning restore 1591
		/// <summary>
		/// Every property reads from this single object. It becomes null after Dispose, after which
		/// any property or Clone call throws NullReferenceException instead of IPWorksEDIException,
		/// because only ewr is caught.
		/// </summary>
		private etg obj = null;

		#pragma warning disable 1591
		public DirEntry() {
			obj = new etg();
		}
		internal DirEntry(etg obj) {
			this.obj = obj;
		}
		/// <summary>
		/// Returns the same etg this wrapper holds, which lets DirEntryList store and search the
		/// inner objects rather than the wrappers.
		/// </summary>
		internal etg Unwrap() {
			return obj;
		}
		#pragma warning restore 1591

		/// <summary>
		///   The string representation of the entry, as returned by the FTP site.
		/// </summary>
		/// <remarks>
		///   The string representation of the entry, as returned by the FTP site.
		/// </remarks>

		[DefaultValue("")]
		public string Entry{
			get {
				// Every getter has this shape: read from the wrapped object and convert an ewr
				// into IPWorksEDIException, while other exception types pass through unchanged.
				try {
					return obj.B();
				}
				catch(alviVia.ewr _ex) {
					throw new IPWorksEDIException(_ex);
				}
			}
		}

		/// <summary>
		///   The name of the file (or directory) represented by this entry.
		/// </summary>
		/// <remarks>
		///   The name of the file (or directory) represented by this entry.
		/// </remarks>

		[DefaultValue("")]
		public string FileName{
			get {
				try {
					return obj.o();
				}
				catch(alviVia.ewr _ex) {
					throw new IPWorksEDIException(_ex);
				}
			}
		}

		/// <summary>
		///   The size in bytes of the file represented by this entry.
		/// </summary>
		/// <remarks>
		///   The size in bytes of the file represented by this entry.
		/// </remarks>

		[DefaultValue(0)]
		public long FileSize{
			get {
				try {
					return obj.F();
				}
				catch(alviVia.ewr _ex) {
					throw new IPWorksEDIException(_ex);
				}
			}
		}

		/// <summary>
		///   The date/time of the file (or directory) represented by this entry.
		/// </summary>
		/// <remarks>
		///   The date/time of the file (or directory) represented by this entry.
		/// </remarks>

		[DefaultValue("")]
		public string FileTime{
			get {
				try {
					return obj.P();
				}
				catch(alviVia.ewr _ex) {
					throw new IPWorksEDIException(_ex);
				}
			}
		}

		/// <summary>
		///   Whether the entry represents a directory (True) or a file (False).
		/// </summary>
		/// <remarks>
		///   Whether the entry represents a directory (True) or a file (False).
		/// </remarks>

		[DefaultValue(false)]
		public bool IsDir{
			get {
				try {
					return obj.V();
				}
				catch(alviVia.ewr _ex) {
					throw new IPWorksEDIException(_ex);
				}
			}
		}

		/// <summary>
		///   Whether the entry is a symbolic link.
		/// </summary>
		/// <remarks>
		///   Whether the entry is a symbolic link.
		/// </remarks>

		[DefaultValue(false)]
		public bool IsSymlink{
			get {
				try {
					return obj.j();
				}
				catch(alviVia.ewr _ex) {
					throw new IPWorksEDIException(_ex);
				}
			}
		}


		/// <summary>
		///   Disposes of this instance of DirEntry
		/// </summary>
		public void Dispose() {
			// The is-check lets disposal work whether or not etg implements IDisposable. A second
			// Dispose finds obj null and skips the inner call.
			if (obj!= null && (object)obj is System.IDisposable){
				((System.IDisposable)(object)obj).Dispose(); 
			}
			obj = null;
		}

		/// <summary>
		///   Returns a deep copy of this instance of DirEntry
		/// </summary>
		public object Clone() {
			return new DirEntry((etg)obj.Clone());
		}


		#pragma warning disable 1591
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps(){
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
	/// <summary>
	/// A typed view over a caller-supplied list of etg objects. The constructor keeps that list by
	/// reference, so changes made through either the view or the original list appear in both.
	/// </summary>
	public sealed class DirEntryList : ICloneable, System.Collections.Generic.IList<DirEntry>, System.Collections.IList 
	{
		private System.Collections.IList m_List = null;
		private bool readOnly = false;
		internal DirEntryList(System.Collections.IList list, bool readOnly)
		{
			m_List = list;
			this.readOnly = readOnly;
		}
		public void Add(DirEntry value)
		{
			// Each mutating member checks readOnly first and throws NotSupportedException before
			// touching m_List. Contains, IndexOf and the getters stay available on a read-only
			// list.
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(DirEntry value)
		{
			// Compares the unwrapped inner objects, so a DirEntry just produced by the indexer
			// still matches its stored item even though it is a different wrapper instance.
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(DirEntry value)
		{
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, DirEntry value)
		{
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		public bool Remove(DirEntry value)
		{
 			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// Presence is tested before removal because the non-generic Remove returns nothing.
			// The result tells the caller whether an item was actually there.
			bool cont = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return cont;
		}
    
		public void CopyTo(DirEntry[] array, int index)
		{
      			// Copies from index until either the list or the array runs out, and does not
      			// throw when the array is too short. For example, a five-item list copied into a
      			// four-slot array at index 2 fills slots 2 and 3 and drops the rest. The
      			// enumerator already yields DirEntry objects, which Wrap returns unchanged.
      			System.Collections.IEnumerator enumerator = GetEnumerator();
			while (enumerator.MoveNext() && index < array.Length) 
				array.SetValue(WrapHelper(enumerator.Current), index++);
		}

		public System.Collections.Generic.IEnumerator<DirEntry> GetEnumerator() {
			return new DirEntryEnumerator(m_List.GetEnumerator(), new alviVia.JaK(Wrap));
		}
		public int Add(object value)
		{
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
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
			if (o is DirEntry)
				return o;
			return new DirEntry((etg)o);
		}
		/// <summary>
		/// The mirror of Wrap: a raw etg passes through and a DirEntry yields its inner object, so
		/// callers may pass either form. Any other non-null type, such as a string given to
		/// Add(object), throws InvalidCastException at the cast.
		/// </summary>
		private static object Unwrap(object o)
		{ 
			if (o is etg)
				return o;
			return ((DirEntry)o).Unwrap();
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
		/// Each source entry goes through Clone and then Add. A read-only target therefore throws
		/// at the first item, and an empty source adds nothing.
		/// </summary>
		public void AddRange(DirEntryList coll)
		{
			foreach(DirEntry val in coll)
			{
				Add((DirEntry)val.Clone());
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
		public DirEntry this[int index] {
			get { 
				return (DirEntry)WrapHelper(m_List[index]); 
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
		/// Fills a new backing list with the unwrapped clone of each element and carries over
		/// readOnly, so cloning a read-only list gives a read-only list.
		/// </summary>
		public object Clone()
		{
			alviVia.Bha list = new alviVia.Bha();
			for (int i = 0; i < Count; i++)
			{
				list.Add(UnwrapHelper(this[i].Clone()));
			}
			return new DirEntryList(list, this.readOnly);
		}

	}

	#pragma warning restore 1591

	#pragma warning disable 1591
	/// <summary>
	/// Forwards iteration to the inner enumerator and wraps each non-null element through the
	/// supplied delegate on every read of Current. After Dispose drops the inner enumerator,
	/// MoveNext, Reset or Current throw NullReferenceException.
	/// </summary>
	public class DirEntryEnumerator : System.Collections.Generic.IEnumerator<DirEntry> {
		alviVia.JaK Wrap;
		private System.Collections.IEnumerator m_Enumerator = null;
		internal DirEntryEnumerator(System.Collections.IEnumerator enumerator, alviVia.JaK wrap) 
		{
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		protected object WrapHelper(object o) 
		{
			return (o == null) ? null : Wrap(o);
		}

		public DirEntry Current {
			get { 
				return (DirEntry)WrapHelper(m_Enumerator.Current); 
			}
		}
                
		object System.Collections.IEnumerator.Current {
			get { 
				return WrapHelper(m_Enumerator.Current); 
			}
		}

		public bool MoveNext()
		{
			return m_Enumerator.MoveNext();
		}

		public void Reset()
		{
			m_Enumerator.Reset();
		}

		public void Dispose() {
			m_Enumerator = null;
		}
	}

	#pragma warning restore 1591
}
