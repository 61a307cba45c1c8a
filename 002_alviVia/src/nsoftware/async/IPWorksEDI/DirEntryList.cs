/*
 * Presents an inner non-generic list of core objects as a typed list of DirEntry wrappers. Values
 * passed in are unwrapped to their core before they reach the inner list, and values read out are
 * wrapped in a new DirEntry, so through this class the inner list receives only cores or nulls.
 * Every mutating member first checks the read-only flag fixed at construction. DirEntryEnumerator
 * applies the same wrapping lazily, as the caller steps through the inner enumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EDIInternal;
using Wrapper = alviVia.JaK;
using EnumeratorWrapper = alviVia.Jah;
using InternalList = alviVia.Joi;
using DirEntryCore = alviVia.Kv;

namespace nsoftware.@async.IPWorksEDI {
 public sealed class DirEntryList : ICloneable, IList<DirEntry>, IList {
  /// <summary>
  /// Holds cores, not wrappers, and is shared by reference with whoever passed it to the
  /// constructor.
  /// </summary>
  private IList m_List = null;
  /// <summary>
  /// Set once by the constructor and checked by every mutating member. Only this wrapper enforces
  /// it, so changes made directly to the inner list still show through.
  /// </summary>
  private bool readOnly = false;
  internal DirEntryList(IList list, bool readOnly) {
    m_List = list;
    this.readOnly = readOnly;
  }
  #region methods follow.
    public void Add(DirEntry value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Add(UnwrapHelper(value));
    }

    /// <summary>
    /// Matching runs on cores using the inner list's own comparison, so a different DirEntry
    /// wrapper around the same core still counts as contained.
    /// </summary>
    public bool Contains(DirEntry value) {
    return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(DirEntry value) {
    return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, DirEntry value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
    }

    /// <summary>
    /// Presence is tested before removal so the result reports whether anything was taken out;
    /// removing an entry that is not in the list returns false and leaves Count unchanged.
    /// </summary>
    public bool Remove(DirEntry value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    bool retval = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return retval;
    }

    /// <summary>
    /// Copies until either the list or the array runs out, without throwing. With 5 items, an array
    /// of length 3 and index 1, items 0 and 1 land in slots 1 and 2 and the rest are skipped. The
    /// enumerator already yields wrappers, and Wrap passes those through unchanged.
    /// </summary>
    public void CopyTo(DirEntry[] array, int index) {
    IEnumerator e = GetEnumerator();
    while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
    }

    public IEnumerator<DirEntry> GetEnumerator() {
    return new DirEntryEnumerator(m_List.GetEnumerator(), new Wrapper(Wrap));
    }

    public int Add(object value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    return m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(object value) {
    return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(object value) {
    return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, object value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
    }

    /// <summary>
    /// Wraps on every read, so two reads of the same index give distinct DirEntry objects that
    /// share one core.
    /// </summary>
    object IList.this[int index] {
    get {
      return WrapHelper(m_List[index]);
    }
    set {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List[index] = UnwrapHelper(value);
    }
    }

    public void Remove(object value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Remove(UnwrapHelper(value));
    }

    /// <summary>
    /// Unlike the typed overload, this reads the inner enumerator directly and wraps each core
    /// itself.
    /// </summary>
    public void CopyTo(Array array, int index) {
    IEnumerator e = m_List.GetEnumerator();
    while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
    }

  /// <summary>
  /// Returns existing wrappers as they are, so wrapping twice is harmless; any other value must be
  /// a core or the cast throws InvalidCastException.
  /// </summary>
  private static object Wrap(object o) {
    if (o is DirEntry) return o;
    else return new DirEntry((DirEntryCore)o);
  }
  /// <summary>
  /// The reverse of Wrap: cores pass through, and any other non-null value is cast to DirEntry, so
  /// a value of some other type throws InvalidCastException.
  /// </summary>
  private static object Unwrap(object o) {
      if (o is DirEntryCore) return o;
     else return ((DirEntry)o).Unwrap();
  }
  #endregion
  #region helpers
  /// <summary>
  /// Null passes through both helpers untouched, so a null slot is stored and read back as null.
  /// </summary>
  private object WrapHelper(object o) {
    return (o == null) ? null : Wrap(o);
  }
  private object UnwrapHelper(object o) {
    return (o == null) ? null : Unwrap(o);
  }
  #endregion
  #region properties follow.
    #region ICollection, IList implementations
    public int Count {
    get {
      return m_List.Count;
    }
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


    #endregion
  #endregion
  #region Extraordinary Members not to be found in a regular list.

  /// <summary>
  /// Adds a clone of each element rather than the element itself; on a read-only target the first
  /// Add throws and nothing is added.
  /// </summary>
  public void AddRange(DirEntryList coll) {
    foreach(DirEntry elem in coll) {
        Add((DirEntry)elem.Clone());
    } //foreach
  }

  public void Clear() {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only."); 
    m_List.Clear();
  }
  public bool IsFixedSize {
    get {
      return m_List.IsFixedSize;
    }
  }

  /// <summary>
  /// Reports only the constructor flag, while IsFixedSize comes from the inner list.
  /// </summary>
  public bool IsReadOnly {
      get {
      return readOnly; 
    }
  }
  
  public void RemoveAt(int index) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only."); 
    m_List.RemoveAt(index);
  }

  /// <summary>
  /// The setter stores the value's core, so later changes made through that DirEntry show up in the
  /// list item.
  /// </summary>
  public DirEntry this[int index] {
    get {
      return (DirEntry)(WrapHelper(m_List[index]));
    }
    set {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only."); 
      m_List[index] = UnwrapHelper(value);
    }
  }
  
  /// <summary>
  /// The non-generic path hands the same Wrap delegate to the general enumerator wrapper, so it
  /// yields DirEntry objects just as the typed enumerator does.
  /// </summary>
  IEnumerator IEnumerable.GetEnumerator() {
    return new EnumeratorWrapper(m_List.GetEnumerator(), new Wrapper(Wrap));
  }
  #endregion  
  #region ICloneable Members

    /// <summary>
    /// Fills a new inner list with the core of each item's clone and keeps the read-only flag, so a
    /// clone of a read-only list is read-only too.
    /// </summary>
    public object Clone() {
    InternalList lst = new InternalList();
    for (int i = 0; i < Count; i++) {
        lst.Add(UnwrapHelper((DirEntry)this[i].Clone()));
    } //for
    return new DirEntryList(lst, readOnly);
    }
    #endregion
}

/// <summary>
/// Converts each core to a DirEntry only when Current is read, using the Wrap delegate the list
/// supplies.
/// </summary>
public class DirEntryEnumerator : IEnumerator<DirEntry> {
  private Wrapper Wrap;
  private IEnumerator m_Enumerator = null;

  internal DirEntryEnumerator(IEnumerator enumerator, Wrapper wrap) {
    m_Enumerator = enumerator;
    Wrap = wrap;
  }

  protected object WrapHelper(object o) {
    return (o == null) ? null : Wrap(o);
  }
  #region IEnumerator Members

  public DirEntry Current {
    get {
      return (DirEntry)WrapHelper(m_Enumerator.Current);
    }
  }

  object IEnumerator.Current {
    get {
      return WrapHelper(m_Enumerator.Current);
    }
  }

  public bool MoveNext() {
      return m_Enumerator.MoveNext();
  }

  public void Reset() {
      m_Enumerator.Reset();
    }
  #endregion

  #region IDisposable implementation
  /// <summary>
  /// Drops the inner enumerator without disposing it; MoveNext, Reset and Current dereference that
  /// field, so none of them may be called afterwards.
  /// </summary>
  public void Dispose() {
      m_Enumerator = null;
  }
  #endregion
}
}
