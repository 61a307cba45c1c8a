/*
 * Adapts a non-generic inner list that stores core objects into an IList of EDIElement. Every
 * incoming value is reduced to its core through UnwrapHelper and every outgoing one is rebuilt as
 * an EDIElement through WrapHelper, so wrapper identity is never stored. A read-only flag given at
 * construction blocks each mutating call with NotSupportedException. EDIElementEnumerator and the
 * general enumerator wrapper both receive the same Wrap method as a delegate, so both enumeration
 * paths produce EDIElement objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EDIInternal;
using Wrapper = alviVia.JaK;
using EnumeratorWrapper = alviVia.Jah;
using InternalList = alviVia.Joi;
using EDIElementCore = alviVia.JeL;

namespace nsoftware.@async.IPWorksEDI {
public sealed class EDIElementList : ICloneable, IList<EDIElement>, IList {
  /// <summary>
  /// The inner list keeps cores only; this class never copies it, so it stays shared with its
  /// creator.
  /// </summary>
  private IList m_List = null;
  private bool readOnly = false;
  internal EDIElementList(IList list, bool readOnly) {
    m_List = list;
    this.readOnly = readOnly;
  }
  #region methods follow.
    /// <summary>
    /// The list keeps the element's core, not the EDIElement passed in, so later edits through that
    /// EDIElement show up in the stored item.
    /// </summary>
    public void Add(EDIElement value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(EDIElement value) {
    return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(EDIElement value) {
    return m_List.IndexOf(UnwrapHelper(value));
    }

    /// <summary>
    /// Index checks are left to the inner list's Insert.
    /// </summary>
    public void Insert(int index, EDIElement value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
    }

    /// <summary>
    /// Returns true only if the core was present before removal, because the inner Remove reports
    /// nothing.
    /// </summary>
    public bool Remove(EDIElement value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    bool retval = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return retval;
    }

    /// <summary>
    /// Stops silently when the array is full: 4 items copied from index 2 into an array of length 4
    /// fill slots 2 and 3 and drop items 2 and 3. Re-wrapping the enumerator's EDIElement values
    /// costs nothing, because Wrap returns wrappers unchanged.
    /// </summary>
    public void CopyTo(EDIElement[] array, int index) {
    IEnumerator e = GetEnumerator();
    while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
    }

    public IEnumerator<EDIElement> GetEnumerator() {
    return new EDIElementEnumerator(m_List.GetEnumerator(), new Wrapper(Wrap));
    }

    /// <summary>
    /// Passes the inner list's returned position straight back to the caller.
    /// </summary>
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
    /// A fresh EDIElement is created on each get, so reference comparisons between two reads of the
    /// same slot fail even though both share one core.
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

    /// <summary>
    /// Unlike the typed Remove, this overload gives no result.
    /// </summary>
    public void Remove(object value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Remove(UnwrapHelper(value));
    }

    public void CopyTo(Array array, int index) {
    IEnumerator e = m_List.GetEnumerator();
    while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
    }

  /// <summary>
  /// Wraps a core in a new EDIElement, but passes an EDIElement through as it is; any other type
  /// fails the cast.
  /// </summary>
  private static object Wrap(object o) {
    if (o is EDIElement) return o;
    else return new EDIElement((EDIElementCore)o);
  }
  /// <summary>
  /// Unwraps an EDIElement to its core and lets a core through; values of any other type throw
  /// InvalidCastException on the cast.
  /// </summary>
  private static object Unwrap(object o) {
      if (o is EDIElementCore) return o;
     else return ((EDIElement)o).Unwrap();
  }
  #endregion
  #region helpers
  /// <summary>
  /// Guards Wrap and Unwrap against null so nulls travel both ways without a cast.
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
  /// Each source element is cloned first, so the new items do not hold the source's core objects; a
  /// read-only target throws on the first element.
  /// </summary>
  public void AddRange(EDIElementList coll) {
    foreach(EDIElement elem in coll) {
        Add((EDIElement)elem.Clone());
    } //foreach
  }

  /// <summary>
  /// Clearing is refused on a read-only list, even when it is already empty.
  /// </summary>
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
  /// Comes from the constructor flag alone; the inner list's own read-only state is not consulted.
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
  /// Reading wraps the stored core; writing stores the core of the given EDIElement, or null.
  /// </summary>
  public EDIElement this[int index] {
    get {
      return (EDIElement)(WrapHelper(m_List[index]));
    }
    set {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only."); 
      m_List[index] = UnwrapHelper(value);
    }
  }
  
  IEnumerator IEnumerable.GetEnumerator() {
    return new EnumeratorWrapper(m_List.GetEnumerator(), new Wrapper(Wrap));
  }
  #endregion  
  #region ICloneable Members

    /// <summary>
    /// Builds an independent inner list of cores taken from each item's clone, then carries the
    /// read-only flag over to the copy.
    /// </summary>
    public object Clone() {
    InternalList lst = new InternalList();
    for (int i = 0; i < Count; i++) {
        lst.Add(UnwrapHelper((EDIElement)this[i].Clone()));
    } //for
    return new EDIElementList(lst, readOnly);
    }
    #endregion
}

/// <summary>
/// Applies the list's Wrap delegate to each item as Current is read, so cores turn into EDIElement
/// objects one at a time.
/// </summary>
public class EDIElementEnumerator : IEnumerator<EDIElement> {
  private Wrapper Wrap;
  private IEnumerator m_Enumerator = null;

  internal EDIElementEnumerator(IEnumerator enumerator, Wrapper wrap) {
    m_Enumerator = enumerator;
    Wrap = wrap;
  }

  /// <summary>
  /// Null items are returned as null instead of being passed to the delegate.
  /// </summary>
  protected object WrapHelper(object o) {
    return (o == null) ? null : Wrap(o);
  }
  #region IEnumerator Members

  public EDIElement Current {
    get {
      return (EDIElement)WrapHelper(m_Enumerator.Current);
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
  /// Releases only the reference; the object cannot be moved or reset after this.
  /// </summary>
  public void Dispose() {
      m_Enumerator = null;
  }
  #endregion
}
}
