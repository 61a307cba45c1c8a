/*
 * Presents a non-generic inner list of core objects as a typed list of ValidationErrorDetail.
 * ValidationErrorDetail has only an internal constructor, so wrappers for stored cores are made
 * here by Wrap, once per read, and cores are recovered by Unwrap before each insert, lookup or
 * removal. A read-only flag given at construction is checked before each change. Typed enumeration
 * goes through ValidationErrorDetailEnumerator and untyped enumeration through the general
 * enumerator wrapper; both share the Wrap delegate, so items look the same either way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EDIInternal;
using Wrapper = alviVia.JaK;
using EnumeratorWrapper = alviVia.Jah;
using InternalList = alviVia.Joi;
using ValidationErrorDetailCore = alviVia.Jwg;

namespace nsoftware.@async.IPWorksEDI {
 public sealed class ValidationErrorDetailList : ICloneable, IList<ValidationErrorDetail>, IList {
  /// <summary>
  /// Holds cores rather than wrappers and is referenced, not copied, from the constructor's
  /// argument.
  /// </summary>
  private IList m_List = null;
  /// <summary>
  /// Only this class reads the flag, so code holding the inner list directly can still change it.
  /// </summary>
  private bool readOnly = false;
  internal ValidationErrorDetailList(IList list, bool readOnly) {
    m_List = list;
    this.readOnly = readOnly;
  }
  #region methods follow.
    /// <summary>
    /// The core of value is what gets stored; passing null stores null.
    /// </summary>
    public void Add(ValidationErrorDetail value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Add(UnwrapHelper(value));
    }

    /// <summary>
    /// Compares cores through the inner list, so a fresh wrapper from an earlier indexer read is
    /// still found.
    /// </summary>
    public bool Contains(ValidationErrorDetail value) {
    return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(ValidationErrorDetail value) {
    return m_List.IndexOf(UnwrapHelper(value));
    }

    /// <summary>
    /// The inner list decides whether index is in range.
    /// </summary>
    public void Insert(int index, ValidationErrorDetail value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
    }

    /// <summary>
    /// The result comes from a Contains check made before removal; removing an absent detail
    /// returns false and changes nothing.
    /// </summary>
    public bool Remove(ValidationErrorDetail value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    bool retval = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return retval;
    }

    /// <summary>
    /// Stops without error when the array fills: 6 items into an array of length 4 starting at
    /// index 0 copy items 0 to 3 and skip items 4 and 5.
    /// </summary>
    public void CopyTo(ValidationErrorDetail[] array, int index) {
    IEnumerator e = GetEnumerator();
    while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
    }

    public IEnumerator<ValidationErrorDetail> GetEnumerator() {
    return new ValidationErrorDetailEnumerator(m_List.GetEnumerator(), new Wrapper(Wrap));
    }

    /// <summary>
    /// Returns the index the inner list reports for the newly added core.
    /// </summary>
    public int Add(object value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    return m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(object value) {
    return m_List.Contains(UnwrapHelper(value));
    }

    /// <summary>
    /// Unwrapping first lets a wrapper and its bare core find the same position.
    /// </summary>
    public int IndexOf(object value) {
    return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, object value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
    }

    /// <summary>
    /// Creates a new wrapper on each read; the setter obeys the read-only flag like the typed
    /// indexer.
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
    /// Gives no result, unlike the typed Remove, and still rejects the call on a read-only list.
    /// </summary>
    public void Remove(object value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Remove(UnwrapHelper(value));
    }

    /// <summary>
    /// Iterates the inner list directly and wraps each core before storing it in the array.
    /// </summary>
    public void CopyTo(Array array, int index) {
    IEnumerator e = m_List.GetEnumerator();
    while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
    }

  /// <summary>
  /// Passes a ValidationErrorDetail back unchanged, so the already wrapped values in the typed
  /// CopyTo are not wrapped twice; any other value is cast to the core type.
  /// </summary>
  private static object Wrap(object o) {
    if (o is ValidationErrorDetail) return o;
    else return new ValidationErrorDetail((ValidationErrorDetailCore)o);
  }
  /// <summary>
  /// Accepts a core as it is and unwraps a ValidationErrorDetail; any other value throws
  /// InvalidCastException at the cast.
  /// </summary>
  private static object Unwrap(object o) {
      if (o is ValidationErrorDetailCore) return o;
     else return ((ValidationErrorDetail)o).Unwrap();
  }
  #endregion
  #region helpers
  /// <summary>
  /// Both helpers skip null, so null stays null on the way in and out.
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
    /// <summary>
    /// Counts the inner list directly; wrappers are never stored, so no extra bookkeeping exists.
    /// </summary>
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
  /// Adds a clone of each source element rather than sharing it; a read-only target throws
  /// NotSupportedException at the first element.
  /// </summary>
  public void AddRange(ValidationErrorDetailList coll) {
    foreach(ValidationErrorDetail elem in coll) {
        Add((ValidationErrorDetail)elem.Clone());
    } //foreach
  }

  /// <summary>
  /// Empties the inner list itself, so any other holder of that list sees it cleared.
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
  /// Reflects the constructor flag only, while IsFixedSize and IsSynchronized come from the inner
  /// list.
  /// </summary>
  public bool IsReadOnly {
      get {
      return readOnly; 
    }
  }
  
  /// <summary>
  /// Out-of-range indexes are reported by the inner list.
  /// </summary>
  public void RemoveAt(int index) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only."); 
    m_List.RemoveAt(index);
  }

  /// <summary>
  /// The getter returns a new wrapper over the stored core; the setter stores the core of the given
  /// detail, or null.
  /// </summary>
  public ValidationErrorDetail this[int index] {
    get {
      return (ValidationErrorDetail)(WrapHelper(m_List[index]));
    }
    set {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only."); 
      m_List[index] = UnwrapHelper(value);
    }
  }
  
  /// <summary>
  /// Returns the general enumerator wrapper fed with the same Wrap delegate the typed enumerator
  /// uses.
  /// </summary>
  IEnumerator IEnumerable.GetEnumerator() {
    return new EnumeratorWrapper(m_List.GetEnumerator(), new Wrapper(Wrap));
  }
  #endregion  
  #region ICloneable Members

    /// <summary>
    /// Creates a separate inner list filled with the cores of cloned items, then gives the copy the
    /// same read-only flag.
    /// </summary>
    public object Clone() {
    InternalList lst = new InternalList();
    for (int i = 0; i < Count; i++) {
        lst.Add(UnwrapHelper((ValidationErrorDetail)this[i].Clone()));
    } //for
    return new ValidationErrorDetailList(lst, readOnly);
    }
    #endregion
}

/// <summary>
/// Produces ValidationErrorDetail values from an inner enumerator of cores by applying the list's
/// Wrap delegate at each read of Current.
/// </summary>
public class ValidationErrorDetailEnumerator : IEnumerator<ValidationErrorDetail> {
  private Wrapper Wrap;
  private IEnumerator m_Enumerator = null;

  internal ValidationErrorDetailEnumerator(IEnumerator enumerator, Wrapper wrap) {
    m_Enumerator = enumerator;
    Wrap = wrap;
  }

  /// <summary>
  /// Avoids calling the delegate for a null item and returns null instead.
  /// </summary>
  protected object WrapHelper(object o) {
    return (o == null) ? null : Wrap(o);
  }
  #region IEnumerator Members

  public ValidationErrorDetail Current {
    get {
      return (ValidationErrorDetail)WrapHelper(m_Enumerator.Current);
    }
  }

  object IEnumerator.Current {
    get {
      return WrapHelper(m_Enumerator.Current);
    }
  }

  /// <summary>
  /// Moving and resetting go straight to the inner enumerator, so its rules on changes made during
  /// enumeration apply here too.
  /// </summary>
  public bool MoveNext() {
      return m_Enumerator.MoveNext();
  }

  public void Reset() {
      m_Enumerator.Reset();
    }
  #endregion

  #region IDisposable implementation
  /// <summary>
  /// Sets the inner enumerator to null without disposing it, so this object must not be used after
  /// Dispose.
  /// </summary>
  public void Dispose() {
      m_Enumerator = null;
  }
  #endregion
}
}
