/*
 * A typed list over a caller-supplied non-generic IList whose items are alviVia.Bdh objects.
 * EDIElement values are unwrapped to Bdh before being stored or searched, and each stored item is
 * wrapped in a new EDIElement on every read. Iteration goes through EDIElementEnumerator with the
 * same Wrap delegate, and the readOnly flag fixed at construction stops every mutating member with
 * NotSupportedException.
 */
namespace nsoftware.IPWorksEDI {
	using System;
	using System.Runtime.Serialization.Formatters;
	using System.Security.Permissions;
	#pragma warning disable 1591
	public sealed class EDIElementList : ICloneable, System.Collections.Generic.IList<EDIElement>, System.Collections.IList 
	{
		private System.Collections.IList m_List = null;
		private bool readOnly = false;
		/// <summary>
		/// Keeps the caller's list by reference, so this view and its creator see the same
		/// contents.
		/// </summary>
		internal EDIElementList(System.Collections.IList list, bool readOnly)
		{
			m_List = list;
			this.readOnly = readOnly;
		}
		public void Add(EDIElement value)
		{
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(EDIElement value)
		{
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(EDIElement value)
		{
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, EDIElement value)
		{
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		public bool Remove(EDIElement value)
		{
 			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// Returns true only when the item was present beforehand. Removing an absent element
			// returns false and leaves the list unchanged.
			bool cont = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return cont;
		}
    
		public void CopyTo(EDIElement[] array, int index)
		{
      			System.Collections.IEnumerator enumerator = GetEnumerator();
			// The index < array.Length test ends copying once the array is full. For example,
			// three items copied into a two-slot array from index 1 place only the first item, in
			// slot 1.
			while (enumerator.MoveNext() && index < array.Length) 
				array.SetValue(WrapHelper(enumerator.Current), index++);
		}

		public System.Collections.Generic.IEnumerator<EDIElement> GetEnumerator() {
			return new EDIElementEnumerator(m_List.GetEnumerator(), new alviVia.JaK(Wrap));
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
		/// Accepts either an EDIElement or a Bdh and throws InvalidCastException for any other
		/// non-null type. Unwrap below mirrors it, so Add(object) and the object indexer accept
		/// either form.
		/// </summary>
		private static object Wrap(object o)
		{ 
			if (o is EDIElement)
				return o;
			return new EDIElement((alviVia.Bdh)o);
		}
		private static object Unwrap(object o)
		{ 
			if (o is alviVia.Bdh)
				return o;
			return ((EDIElement)o).Unwrap();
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
		/// Each element is cloned before being added. For a read-only target the first Add throws,
		/// so nothing is added.
		/// </summary>
		public void AddRange(EDIElementList coll)
		{
			foreach(EDIElement val in coll)
			{
				Add((EDIElement)val.Clone());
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
		public EDIElement this[int index] {
			get { 
				return (EDIElement)WrapHelper(m_List[index]); 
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
		/// Each element is cloned through EDIElement.Clone and stored unwrapped in a new Bha. The
		/// copy keeps the source's readOnly setting but not its backing list.
		/// </summary>
		public object Clone()
		{
			alviVia.Bha list = new alviVia.Bha();
			for (int i = 0; i < Count; i++)
			{
				list.Add(UnwrapHelper(this[i].Clone()));
			}
			return new EDIElementList(list, this.readOnly);
		}
	}
	#pragma warning restore 1591
}
