/*
 * Exposes one core object as ten read-only properties, each forwarding to the core and converting
 * its internal exception to IPWorksEDIException. There is no public constructor, so instances are
 * built only by code that can reach the internal constructor with an existing core. Clone, Dispose
 * and the description hooks are delegated to that same core.
 */
using System;
using System.ComponentModel;
using EDIInternal;
using InternalException = alviVia.Jqo;
using IDescriptive = alviVia.JoB;

namespace nsoftware.@async.IPWorksEDI {
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class ValidationErrorDetail : ICloneable, IDisposable, IDescriptive {
	/// <summary>
	/// The single source of every property value; it becomes null after Dispose.
	/// </summary>
	private alviVia.Jwg obj = null;

	/// <summary>
	/// Takes the core by reference without copying it, so this wrapper reflects that core's state.
	/// </summary>
	internal ValidationErrorDetail(alviVia.Jwg obj) { this.obj = obj; }
	internal alviVia.Jwg Unwrap() { return obj; }

	/// <summary>
	/// The zero and empty-string defaults are designer metadata only; the value read always comes
	/// from the core.
	/// </summary>
	[DefaultValue(0)]
	public int Column {
	get {
		try { return obj.g(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	[DefaultValue("")]
	public string ElementErrorCode {
	get {
		try { return obj.S(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	[DefaultValue(0)]
	public int ElementPosition {
	get {
		try { return obj.w(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	[DefaultValue(0)]
	public int ErrorCode {
	get {
		try { return obj.L(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	[DefaultValue(0)]
	public int Line {
	get {
		try { return obj.q(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	/// <summary>
	/// An exception raised while reading from the core reaches the caller as IPWorksEDIException,
	/// never as the internal type.
	/// </summary>
	[DefaultValue("")]
	public string Message {
	get {
		try { return obj.V(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	[DefaultValue("")]
	public string SegmentErrorCode {
	get {
		try { return obj.X(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	[DefaultValue(0)]
	public int SegmentNumber {
	get {
		try { return obj.j(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	[DefaultValue("")]
	public string SegmentTag {
	get {
		try { return obj.E(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	[DefaultValue("")]
	public string TechnicalErrorCode {
	get {
		try { return obj.k(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	#region IDisposable Members

	/// <summary>
	/// Disposes the core only when it implements IDisposable; afterwards every property would
	/// dereference null, so the object must not be used again.
	/// </summary>
	public void Dispose() {
		if (obj != null && obj is IDisposable) {
			((IDisposable)(object)obj).Dispose();
		}

		obj = null;
	}

	#endregion

	#region ICloneable Members

	/// <summary>
	/// Wraps whatever the core's Clone returns in a new ValidationErrorDetail.
	/// </summary>
	public object Clone() {
		return new ValidationErrorDetail((alviVia.Jwg)obj.Clone());
	}

	#endregion

	[EditorBrowsable(EditorBrowsableState.Never)]
	public string[] GetDescriptiveProps() {
		// Returns an empty array, not null, for a core without the description interface.
		if (obj is IDescriptive) {
			return ((IDescriptive)(object) obj).GetDescriptiveProps();
		} else
			return new string[0];
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public bool GetShouldSerialize() {
		// Without the description interface on the core, the answer is false.
		if (obj is IDescriptive) {
			return ((IDescriptive)(object) obj).GetShouldSerialize();
		} else
			return false;
	}
        }
}
