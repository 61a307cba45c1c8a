/*
 * Exposes a non-generic inner list of core objects as a typed list of GISBElement. Items are
 * stored as their cores and rebuilt as new GISBElement wrappers each time they are read, by
 * indexer, CopyTo or either enumerator. A read-only flag fixed at construction is tested before
 * each change. GISBElementEnumerator receives the list's Wrap method as a delegate and converts
 * each item only when the caller reads Current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EDIInternal;
using Wrapper = alviVia.JaK;
using EnumeratorWrapper = alviVia.Jah;
using InternalList = alviVia.Joi;
using GISBElementCore = alviVia.JBx;

namespace nsoftware.@async.IPWorksEDI {
 public sealed class GISBElementList : ICloneable, IList<GISBElement>, IList {
  /// <summary>
  /// Shared by reference with the constructor's caller and holding only cores when filled through
  /// this class.
  /// </summary>
  private IList m_List = null;
  /// <summary>
  /// Governs every mutating member, including both indexer setters, Clear, RemoveAt and AddRange
  /// through Add.
  /// </summary>
  private bool readOnly = false;
  internal GISBElementList(IList list, bool readOnly) {
    m_List = list;
    this.readOnly = readOnly;
  }
  #region methods follow.
    /// <summary>
    /// Stores the core of value, so the list and the caller's GISBElement then share state.
    /// </summary>
    public void Add(GISBElement value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(GISBElement value) {
    return m_List.Contains(UnwrapHelper(value));
    }

    /// <summary>
    /// Looks up the core, so the index is found even when the caller's wrapper is not the one a
    /// previous read returned.
    /// </summary>
    public int IndexOf(GISBElement value) {
    return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, GISBElement value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
    }

    /// <summary>
    /// Checks Contains first, because the inner Remove gives no result; for a list holding only A,
    /// removing A returns true and removing B returns false.
    /// </summary>
    public bool Remove(GISBElement value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    bool retval = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return retval;
    }

    /// <summary>
    /// Fills from index until the array ends or the items run out; for 3 items, length 10 and index
    /// 8, slots 8 and 9 receive items 0 and 1.
    /// </summary>
    public void CopyTo(GISBElement[] array, int index) {
    IEnumerator e = GetEnumerator();
    while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
    }

    public IEnumerator<GISBElement> GetEnumerator() {
    return new GISBElementEnumerator(m_List.GetEnumerator(), new Wrapper(Wrap));
    }

    /// <summary>
    /// Goes through the same read-only check and unwrapping as the typed Add.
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
    /// Builds a new GISBElement on each read; the set side rejects writes when read-only.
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
    /// Reads raw cores from the inner enumerator, so WrapHelper does the real wrapping here.
    /// </summary>
    public void CopyTo(Array array, int index) {
    IEnumerator e = m_List.GetEnumerator();
    while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
    }

  /// <summary>
  /// A GISBElement passes through as it is; anything else is treated as a core and wrapped, and a
  /// wrong type throws InvalidCastException.
  /// </summary>
  private static object Wrap(object o) {
    if (o is GISBElement) return o;
    else return new GISBElement((GISBElementCore)o);
  }
  /// <summary>
  /// Lets a core through unchanged; other non-null values must be GISBElement, or the cast throws.
  /// </summary>
  private static object Unwrap(object o) {
      if (o is GISBElementCore) return o;
     else return ((GISBElement)o).Unwrap();
  }
  #endregion
  #region helpers
  private object WrapHelper(object o) {
    return (o == null) ? null : Wrap(o);
  }
  /// <summary>
  /// Null is kept as null both ways, so null entries can be stored and read back.
  /// </summary>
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
  /// Each element is copied with Clone before Add, so the two lists end up with separate wrappers
  /// and cores rather than shared ones.
  /// </summary>
  public void AddRange(GISBElementList coll) {
    foreach(GISBElement elem in coll) {
        Add((GISBElement)elem.Clone());
    } //foreach
  }

  public void Clear() {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only."); 
    m_List.Clear();
  }
  /// <summary>
  /// Taken from the inner list, unlike IsReadOnly, which reflects only the constructor flag.
  /// </summary>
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
  
  /// <summary>
  /// Index range is enforced by the inner list.
  /// </summary>
  public void RemoveAt(int index) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only."); 
    m_List.RemoveAt(index);
  }

  /// <summary>
  /// Setting an index stores the given element's core, so later edits to that GISBElement change
  /// the stored item.
  /// </summary>
  public GISBElement this[int index] {
    get {
      return (GISBElement)(WrapHelper(m_List[index]));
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
    /// Puts the core of each item's clone into a fresh inner list and passes on the read-only flag.
    /// </summary>
    public object Clone() {
    InternalList lst = new InternalList();
    for (int i = 0; i < Count; i++) {
        lst.Add(UnwrapHelper((GISBElement)this[i].Clone()));
    } //for
    return new GISBElementList(lst, readOnly);
    }
    #endregion
}

/// <summary>
/// Turns each core into a GISBElement when Current is read, through the delegate the list passes
/// in.
/// </summary>
public class GISBElementEnumerator : IEnumerator<GISBElement> {
  private Wrapper Wrap;
  private IEnumerator m_Enumerator = null;

  internal GISBElementEnumerator(IEnumerator enumerator, Wrapper wrap) {
    m_Enumerator = enumerator;
    Wrap = wrap;
  }

  protected object WrapHelper(object o) {
    return (o == null) ? null : Wrap(o);
  }
  #region IEnumerator Members

  public GISBElement Current {
    get {
      return (GISBElement)WrapHelper(m_Enumerator.Current);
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
  /// Does not dispose the inner enumerator; after this, every member would dereference null.
  /// </summary>
  public void Dispose() {
      m_Enumerator = null;
  }
  #endregion
}
}
