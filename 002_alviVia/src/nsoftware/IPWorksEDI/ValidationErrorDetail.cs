namespace nsoftware.IPWorksEDI {
	using System;
	using System.ComponentModel;
	using System.Runtime.Serialization.Formatters;
	using System.Security.Permissions;
	using alviVia;


	// Public wrapper around an inner Bxi object; every property reads through to that object, so a
	// disposed instance has no backing state and its getters fail.
	[TypeConverter(typeof(ExpandableObjectConverter))] 
	#pragma warning disable 1591
	public class ValidationErrorDetail: ICloneable, IDisposable, edg {
		#pragma warning restore 1591
		/// <summary>
		/// Set by the constructor, cleared by Dispose; the wrapper holds no copy of any value.
		/// </summary>
		private Bxi obj = null;

		#pragma warning disable 1591
		/// <summary>
		/// The wrapper takes the given object as is, so the caller and this wrapper share it and
		/// changes through either show in both.
		/// </summary>
		internal ValidationErrorDetail(Bxi obj) {
			this.obj = obj;
		}
		/// <summary>
		/// Hands back the shared inner object, not a copy; the list classes use it to store the
		/// inner objects rather than the wrappers.
		/// </summary>
		internal Bxi Unwrap() {
			return obj;
		}
		#pragma warning restore 1591

		/// <summary>
		///   The index of the invalid character.
		/// </summary>
		/// <remarks>
		///   This property stores the index of the invalid character within the segment.
		/// </remarks>

		[DefaultValue(0)]
		public int Column{
			get {
				// Inner failures of type ewr are turned into IPWorksEDIException so callers see
				// only the public exception type; every getter below follows the same pattern.
				try {
					return obj.g();
				}
				catch(alviVia.ewr _ex) {
					throw new IPWorksEDIException(_ex);
				}
			}
		}

		/// <summary>
		///   Element error code received.
		/// </summary>

		[DefaultValue("")]
		public string ElementErrorCode{
			get {
				try {
					return obj.M();
				}
				catch(alviVia.ewr _ex) {
					throw new IPWorksEDIException(_ex);
				}
			}
		}

		/// <summary>
		///   The sequence position of the element in the segment (1-based).
		/// </summary>
		/// <remarks>
		///   This property stores the sequence position of the element within the segment.
		/// </remarks>

		[DefaultValue(0)]
		public int ElementPosition{
			get {
				try {
					return obj.t();
				}
				catch(alviVia.ewr _ex) {
					throw new IPWorksEDIException(_ex);
				}
			}
		}

		/// <summary>
		///   The error code returned by the X12 syntax checking program.
		/// </summary>
		/// <remarks>
		///   This property stores the error code returned by the X12 syntax checking program.
		/// </remarks>

		[DefaultValue(0)]
		public int ErrorCode{
			get {
				try {
					return obj.X();
				}
				catch(alviVia.ewr _ex) {
					throw new IPWorksEDIException(_ex);
				}
			}
		}

		/// <summary>
		///   The character position of the segment separator associated with this error report.
		/// </summary>
		/// <remarks>
		///   This property stores the character position associated with the segment.
		/// </remarks>

		[DefaultValue(0)]
		public int Line{
			get {
				try {
					return obj.u();
				}
				catch(alviVia.ewr _ex) {
					throw new IPWorksEDIException(_ex);
				}
			}
		}

		/// <summary>
		///   A descriptive message returned by the X12 syntax check.
		/// </summary>
		/// <remarks>
		///   This property stores a descriptive message returned by the X12 syntax checking program.
		/// </remarks>

		[DefaultValue("")]
		public string Message{
			get {
				try {
					return obj.w();
				}
				catch(alviVia.ewr _ex) {
					throw new IPWorksEDIException(_ex);
				}
			}
		}

		/// <summary>
		///   Segment error code received.
		/// </summary>

		[DefaultValue("")]
		public string SegmentErrorCode{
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
		///   The sequence position of the segment within the transaction.
		/// </summary>
		/// <remarks>
		///   This property stores the sequence position of the segment within the transaction.
		/// </remarks>

		[DefaultValue(0)]
		public int SegmentNumber{
			get {
				try {
					return obj.S();
				}
				catch(alviVia.ewr _ex) {
					throw new IPWorksEDIException(_ex);
				}
			}
		}

		/// <summary>
		///   The ID of the segment containing the error.
		/// </summary>
		/// <remarks>
		///   This property stores the ID of the segment containing the error.
		/// </remarks>

		[DefaultValue("")]
		public string SegmentTag{
			get {
				try {
					return obj.n();
				}
				catch(alviVia.ewr _ex) {
					throw new IPWorksEDIException(_ex);
				}
			}
		}

		/// <summary>
		///   Technical (X12) error code received.
		/// </summary>

		[DefaultValue("")]
		public string TechnicalErrorCode{
			get {
				try {
					return obj.C();
				}
				catch(alviVia.ewr _ex) {
					throw new IPWorksEDIException(_ex);
				}
			}
		}


		/// <summary>
		///   Disposes of this instance of ValidationErrorDetail
		/// </summary>
		public void Dispose() {
			// The cast through object allows the check to compile whatever Bxi is declared to
			// implement; an inner object that is not IDisposable is just released.
			if (obj!= null && (object)obj is System.IDisposable){
				((System.IDisposable)(object)obj).Dispose(); 
			}
			// Clearing the reference makes a second Dispose call a no-op, but any property read
			// afterwards fails.
			obj = null;
		}

		/// <summary>
		///   Returns a deep copy of this instance of ValidationErrorDetail
		/// </summary>
		public object Clone() {
			// The copy depends on Bxi.Clone; the new wrapper shares nothing with this one only if
			// that clone is deep.
			return new ValidationErrorDetail((Bxi)obj.Clone());
		}


		#pragma warning disable 1591
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps(){
			// Falls back to an empty list and to false below when the inner object does not
			// implement edg, so designers and serializers see no properties.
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
	/// List view over an untyped IList of inner objects; items are wrapped on the way out and
	/// unwrapped on the way in, so the backing list never holds wrapper instances.
	/// </summary>
	public sealed class ValidationErrorDetailList : ICloneable, System.Collections.Generic.IList<ValidationErrorDetail>, System.Collections.IList 
	{
		private System.Collections.IList m_List = null;
		/// <summary>
		/// Fixed at construction; every mutating member checks it first and throws
		/// NotSupportedException when it is set.
		/// </summary>
		private bool readOnly = false;
		internal ValidationErrorDetailList(System.Collections.IList list, bool readOnly)
		{
			m_List = list;
			this.readOnly = readOnly;
		}
		public void Add(ValidationErrorDetail value)
		{
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// Null is stored as null rather than being unwrapped.
			m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(ValidationErrorDetail value)
		{
			// Lookup compares inner objects, so two wrappers over the same inner object count as
			// the same item.
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(ValidationErrorDetail value)
		{
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, ValidationErrorDetail value)
		{
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		public bool Remove(ValidationErrorDetail value)
		{
 			// Contains and Remove each unwrap the value, and the result reports whether the item
 			// was present before removal.
 			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			bool cont = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return cont;
		}
    
		public void CopyTo(ValidationErrorDetail[] array, int index)
		{
      			// Copying stops at the end of the array instead of throwing, so a short array
      			// receives only the first items. For example, 5 items with index 3 and an array of
      			// length 6 copy 3 items.
      			System.Collections.IEnumerator enumerator = GetEnumerator();
			while (enumerator.MoveNext() && index < array.Length) 
				array.SetValue(WrapHelper(enumerator.Current), index++);
		}

		public System.Collections.Generic.IEnumerator<ValidationErrorDetail> GetEnumerator() {
			// The delegate passes each raw item through Wrap, so every read returns a new wrapper
			// over the same inner object.
			return new ValidationErrorDetailEnumerator(m_List.GetEnumerator(), new alviVia.JaK(Wrap));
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

		/// <summary>
		/// Passes existing wrappers through unchanged, so a backing list holding either form can be
		/// read.
		/// </summary>
		private static object Wrap(object o)
		{ 
			// Any item that is neither a wrapper nor a Bxi fails the cast below with
			// InvalidCastException.
			if (o is ValidationErrorDetail)
				return o;
			return new ValidationErrorDetail((Bxi)o);
		}
		private static object Unwrap(object o)
		{ 
			if (o is Bxi)
				return o;
			return ((ValidationErrorDetail)o).Unwrap();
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
		/// Adds clones, so the two lists do not share inner objects; this still throws when the
		/// target list is read-only.
		/// </summary>
		public void AddRange(ValidationErrorDetailList coll)
		{
			foreach(ValidationErrorDetail val in coll)
			{
				Add((ValidationErrorDetail)val.Clone());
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
		public ValidationErrorDetail this[int index] {
			get { 
				return (ValidationErrorDetail)WrapHelper(m_List[index]); 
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
		/// The copy keeps the read-only flag and clones each item; a null item would throw here
		/// because Clone is called on it.
		/// </summary>
		public object Clone()
		{
			alviVia.Bha list = new alviVia.Bha();
			for (int i = 0; i < Count; i++)
			{
				list.Add(UnwrapHelper(this[i].Clone()));
			}
			return new ValidationErrorDetailList(list, this.readOnly);
		}

	}

	#pragma warning restore 1591

	#pragma warning disable 1591
	/// <summary>
	/// Typed enumerator that wraps each raw item on access; Current builds a new wrapper on every
	/// read.
	/// </summary>
	public class ValidationErrorDetailEnumerator : System.Collections.Generic.IEnumerator<ValidationErrorDetail> {
		alviVia.JaK Wrap;
		private System.Collections.IEnumerator m_Enumerator = null;
		internal ValidationErrorDetailEnumerator(System.Collections.IEnumerator enumerator, alviVia.JaK wrap) 
		{
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		protected object WrapHelper(object o) 
		{
			return (o == null) ? null : Wrap(o);
		}

		public ValidationErrorDetail Current {
			get { 
				return (ValidationErrorDetail)WrapHelper(m_Enumerator.Current); 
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

		/// <summary>
		/// Only drops the reference to the inner enumerator; any later call on this enumerator
		/// throws NullReferenceException.
		/// </summary>
		public void Dispose() {
			m_Enumerator = null;
		}
	}

	#pragma warning restore 1591
}
