/*
 * Lets callers read and edit an engine list of alviVia.JMi objects through both typed and untyped
 * list members. The constructor stores the list it is given and never copies it, so the engine
 * keeps working on the same list. Each read builds a fresh QOSSpecification over the stored object
 * through WrapHelper, each write passes through UnwrapHelper, and null stays null both ways. The
 * read-only flag is fixed at construction, and every mutating member checks it before touching the
 * list. QOSSpecificationEnumerator carries the Wrap method into enumeration.
 */
using System;
using System.Collections;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// List view over an engine list of alviVia.JMi items (QualityOfServiceElement code and value pairs), as the components hand it out: items are wrapped as
	/// QOSSpecification on the way out and unwrapped on the way in, so the engine list never holds wrappers.
	/// </summary>
	public sealed class QOSSpecificationList : ICloneable, System.Collections.Generic.IList<QOSSpecification>, IList {
		/// <summary>
		/// Held by reference, so additions and removals made here reach the engine, and the
		/// engine's own changes show here.
		/// </summary>
		private IList m_List = null;
		/// <summary>
		/// Guards only this view: the engine can still change the list, and IsReadOnly reports this
		/// flag rather than the engine list's.
		/// </summary>
		private bool readOnly = false;

		internal QOSSpecificationList(IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}

		public void Add(QOSSpecification value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); m_List.Add(UnwrapHelper(value)); }
		public bool Contains(QOSSpecification value) { return m_List.Contains(UnwrapHelper(value)); }
		public int IndexOf(QOSSpecification value) { return m_List.IndexOf(UnwrapHelper(value)); }
		public void Insert(int index, QOSSpecification value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); m_List.Insert(index, UnwrapHelper(value)); }
		/// <summary>
		/// IList.Remove returns nothing, so Contains is asked first to supply the result; removing
		/// an absent item returns false and leaves the list as it was.
		/// </summary>
		public bool Remove(QOSSpecification value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			bool found = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return found;
		}
		/// <summary>
		/// Stops at the end of the array instead of throwing: with three items, a four-slot array
		/// and index 2, only the first two items are copied, into slots 2 and 3.
		/// </summary>
		public void CopyTo(QOSSpecification[] array, int index) {
			IEnumerator enumerator = GetEnumerator();
			while (enumerator.MoveNext() && index < array.Length) array.SetValue(WrapHelper(enumerator.Current), index++);
		}
		public System.Collections.Generic.IEnumerator<QOSSpecification> GetEnumerator() {
			// Items are wrapped as they are read, so each pass yields new wrapper objects over the
			// same engine objects.
			return new QOSSpecificationEnumerator(m_List.GetEnumerator(), new alviVia.JaK(Wrap));
		}

		public int Add(object value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); return m_List.Add(UnwrapHelper(value)); }
		public bool Contains(object value) { return m_List.Contains(UnwrapHelper(value)); }
		public int IndexOf(object value) { return m_List.IndexOf(UnwrapHelper(value)); }
		public void Insert(int index, object value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); m_List.Insert(index, UnwrapHelper(value)); }
		object IList.this[int index] {
			get { return WrapHelper(m_List[index]); }
			set { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); m_List[index] = UnwrapHelper(value); }
		}
		public void Remove(object value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); m_List.Remove(UnwrapHelper(value)); }
		public void CopyTo(Array array, int index) {
			IEnumerator enumerator = m_List.GetEnumerator();
			while (enumerator.MoveNext() && index < array.Length) array.SetValue(WrapHelper(enumerator.Current), index++);
		}

		/// <summary>
		/// Returns a wrapper unchanged, so WrapHelper can safely be applied again to items the
		/// typed enumerator already wrapped; any other object must be a JMi or the cast throws
		/// InvalidCastException.
		/// </summary>
		private static object Wrap(object o) { return (o is QOSSpecification ? o : new QOSSpecification((alviVia.JMi)o)); }
		/// <summary>
		/// The mirror of Wrap: an engine object passes straight through and anything else is cast
		/// to QOSSpecification, so a value of another type throws InvalidCastException before the
		/// engine list is touched.
		/// </summary>
		private static object Unwrap(object o) { return (o is alviVia.JMi ? o : ((QOSSpecification)o).Unwrap()); }
		private object WrapHelper(object o) { return (o == null ? null : Wrap(o)); }
		private object UnwrapHelper(object o) { return (o == null ? null : Unwrap(o)); }

		public int Count { get { return m_List.Count; } }
		public bool IsSynchronized { get { return m_List.IsSynchronized; } }
		public object SyncRoot { get { return m_List.SyncRoot; } }
		public void Clear() { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); m_List.Clear(); }
		public bool IsFixedSize { get { return m_List.IsFixedSize; } }
		public bool IsReadOnly { get { return readOnly; } }
		public void RemoveAt(int index) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); m_List.RemoveAt(index); }
		public QOSSpecification this[int index] {
			// Each read creates a new wrapper, so two reads of one index give different objects
			// that share one engine object; a Code set through either shows in the other.
			get { return (QOSSpecification)WrapHelper(m_List[index]); }
			set { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); m_List[index] = UnwrapHelper(value); }
		}
		IEnumerator IEnumerable.GetEnumerator() {
			return new alviVia.Jah(m_List.GetEnumerator(), new alviVia.JaK(Wrap));
		}

		/// <summary>
		/// The copy keeps the read-only flag and holds a copy of each item.
		/// </summary>
		public object Clone() {
			alviVia.Joi list = new alviVia.Joi();
			// Each item goes through QOSSpecification.Clone, which builds a new engine object with
			// the same code and value, so editing the copy's items leaves this list's items as
			// they were.
			for (int i = 0; i < Count; i++) list.Add(((QOSSpecification)this[i].Clone()).Unwrap());
			return new QOSSpecificationList(list, readOnly);
		}
	}

	/// <summary>
	/// Typed enumerator that wraps each engine item as a QOSSpecification on access.
	/// </summary>
	public class QOSSpecificationEnumerator : System.Collections.Generic.IEnumerator<QOSSpecification> {
		private alviVia.JaK Wrap;
		private IEnumerator m_Enumerator = null;

		internal QOSSpecificationEnumerator(IEnumerator enumerator, alviVia.JaK wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}
		protected object WrapHelper(object o) { return (o == null ? null : Wrap(o)); }
		/// <summary>
		/// Wraps on every read of Current, so reading it twice gives two wrappers over the same
		/// engine object.
		/// </summary>
		public QOSSpecification Current { get { return (QOSSpecification)WrapHelper(m_Enumerator.Current); } }
		object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
		public bool MoveNext() { return m_Enumerator.MoveNext(); }
		public void Reset() { m_Enumerator.Reset(); }
		/// <summary>
		/// Only drops the reference to the engine enumerator; MoveNext, Reset or Current called
		/// afterwards throw NullReferenceException.
		/// </summary>
		public void Dispose() { m_Enumerator = null; }
	}
}
