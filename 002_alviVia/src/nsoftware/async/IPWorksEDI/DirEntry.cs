/*
 * Wraps one core object behind six read-only properties. Each property forwards to the core and
 * rethrows the core's internal exception as IPWorksEDIException, so callers deal with a single
 * exception type. Cloning, disposal and the designer-description calls are all passed on to the
 * same core.
 */
using System;
using System.ComponentModel;
using EDIInternal;
using InternalException = alviVia.Jqo;
using IDescriptive = alviVia.JoB;
using DirEntryCore = alviVia.Kv;

namespace nsoftware.@async.IPWorksEDI {
	/// <summary>
	/// ExpandableObjectConverter lets a property grid show this object's properties as expandable
	/// child rows.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class DirEntry : ICloneable, IDisposable, IDescriptive {
	private DirEntryCore obj = null;

	public DirEntry() { this.obj = new DirEntryCore(); }
	/// <summary>
	/// Stores the given core by reference without copying it, so a list item and every wrapper made
	/// around it share one state.
	/// </summary>
	internal DirEntry(DirEntryCore obj) { this.obj = obj; }
	internal DirEntryCore Unwrap() { return obj; }

	[DefaultValue("")]
	public string Entry {
	get {
		try { return obj.B(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	[DefaultValue("")]
	public string FileName {
	get {
		try { return obj.o(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	/// <summary>
	/// DefaultValue only informs designers and serializers; the value read always comes from the
	/// core.
	/// </summary>
	[DefaultValue(0)]
	public long FileSize {
	get {
		try { return obj.F(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	[DefaultValue("")]
	public string FileTime {
	get {
		try { return obj.P(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	[DefaultValue(false)]
	public bool IsDir {
	get {
		try { return obj.V(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	[DefaultValue(false)]
	public bool IsSymlink {
	get {
		try { return obj.j(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	#region IDisposable Members

	/// <summary>
	/// Disposes the core only when it implements IDisposable, then drops the reference; every other
	/// member dereferences obj, so the object must not be used after this.
	/// </summary>
	public void Dispose() {
		if (obj != null && obj is IDisposable) {
			((IDisposable)(object)obj).Dispose();
		}

		obj = null;
	}

	#endregion

	#region ICloneable Members

	public object Clone() {
		return new DirEntry((DirEntryCore)obj.Clone());
	}

	#endregion

	[EditorBrowsable(EditorBrowsableState.Never)]
	public string[] GetDescriptiveProps() {
		// A core that lacks the description interface yields an empty array rather than null.
		if (obj is IDescriptive) {
			return ((IDescriptive)(object) obj).GetDescriptiveProps();
		} else
			return new string[0];
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public bool GetShouldSerialize() {
		if (obj is IDescriptive) {
			return ((IDescriptive)(object) obj).GetShouldSerialize();
		} else
			return false;
	}
        }
}
