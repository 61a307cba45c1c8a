/*
 * Shows an untyped IList from the engine as a list of HTTPCookie, passing every call on to that
 * same list object, so changes made through it appear in the engine's list. Members that change
 * the list call Check first; reads, searches, copies and enumeration do not. Object-typed members
 * cast incoming items to HTTPCookie, so any other type fails with InvalidCastException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// The cookies of an HTTP engine as the components hand them out: a typed view over the engine's own list,
	/// which holds the HTTPCookie items themselves.
	/// </summary>
	public sealed class HTTPCookieList : IList<HTTPCookie>, IList {
		private IList m_List;
		private bool readOnly;

		internal HTTPCookieList(IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// Throws NotSupportedException on a read-only view before the shared list is touched.
		/// </summary>
		private void Check() { if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only."); }

		public HTTPCookie this[int index] { get { return (HTTPCookie)m_List[index]; } set { Check(); m_List[index] = value; } }
		object IList.this[int index] { get { return m_List[index]; } set { Check(); m_List[index] = (HTTPCookie)value; } }
		public int Count { get { return m_List.Count; } }
		public bool IsReadOnly { get { return readOnly; } }
		public bool IsFixedSize { get { return m_List.IsFixedSize; } }
		public bool IsSynchronized { get { return m_List.IsSynchronized; } }
		public object SyncRoot { get { return m_List.SyncRoot; } }
		public void Add(HTTPCookie item) { Check(); m_List.Add(item); }
		public int Add(object item) { Check(); return m_List.Add((HTTPCookie)item); }
		public void Clear() { Check(); m_List.Clear(); }
		public bool Contains(HTTPCookie item) { return m_List.Contains(item); }
		public bool Contains(object item) { return m_List.Contains(item); }
		public int IndexOf(HTTPCookie item) { return m_List.IndexOf(item); }
		public int IndexOf(object item) { return m_List.IndexOf(item); }
		public void Insert(int index, HTTPCookie item) { Check(); m_List.Insert(index, item); }
		public void Insert(int index, object item) { Check(); m_List.Insert(index, (HTTPCookie)item); }
		/// <summary>
		/// IList.Remove returns nothing, so Contains is asked first to give the bool this method
		/// must return; an absent cookie gives false, not an error.
		/// </summary>
		public bool Remove(HTTPCookie item) { Check(); bool found = m_List.Contains(item); m_List.Remove(item); return found; }
		public void Remove(object item) { Check(); m_List.Remove(item); }
		public void RemoveAt(int index) { Check(); m_List.RemoveAt(index); }
		public void CopyTo(HTTPCookie[] array, int index) { m_List.CopyTo(array, index); }
		public void CopyTo(Array array, int index) { m_List.CopyTo(array, index); }
		/// <summary>
		/// Casts lazily: an item in the shared list that is not an HTTPCookie throws only when
		/// enumeration reaches it.
		/// </summary>
		public IEnumerator<HTTPCookie> GetEnumerator() { foreach (object item in m_List) yield return (HTTPCookie)item; }
		IEnumerator IEnumerable.GetEnumerator() { return m_List.GetEnumerator(); }
	}
}
