using System;
using System.ComponentModel;
using EDIInternal;

namespace nsoftware.@async.IPWorksEDI {
	/// <summary>
	/// Read-only wrapper over an engine validation result; every getter turns InternalException
	/// into IPWorksEDIException.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class ValidationErrorDetail : ICloneable, IDisposable, IDescriptive {
	private ValidationErrorDetailCore obj = null;

	internal ValidationErrorDetail(ValidationErrorDetailCore obj) { this.obj = obj; }
	internal ValidationErrorDetailCore Unwrap() { return obj; }

	[DefaultValue(0)]
	public int Column {
	get {
		try { return obj.GetColumn(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	[DefaultValue("")]
	public string ElementErrorCode {
	get {
		try { return obj.GetElementErrorCode(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	[DefaultValue(0)]
	public int ElementPosition {
	get {
		try { return obj.GetElementPosition(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	[DefaultValue(0)]
	public int ErrorCode {
	get {
		try { return obj.GetErrorCode(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	[DefaultValue(0)]
	public int Line {
	get {
		try { return obj.GetLine(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	[DefaultValue("")]
	public string Message {
	get {
		try { return obj.GetMessage(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	[DefaultValue("")]
	public string SegmentErrorCode {
	get {
		try { return obj.GetSegmentErrorCode(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	[DefaultValue(0)]
	public int SegmentNumber {
	get {
		try { return obj.GetSegmentNumber(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	[DefaultValue("")]
	public string SegmentTag {
	get {
		try { return obj.GetSegmentTag(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	[DefaultValue("")]
	public string TechnicalErrorCode {
	get {
		try { return obj.GetTechnicalErrorCode(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	#region IDisposable Members

	/// <summary>
	/// Disposes the core only when it implements IDisposable; afterwards every property, Clone and
	/// cast throws NullReferenceException because obj is null.
	/// </summary>
	public void Dispose() {
		if (obj != null && obj is IDisposable) {
			((IDisposable)obj).Dispose();
		}

		obj = null;
	}

	#endregion

	#region ICloneable Members

	/// <summary>
	/// Clones the core, so the copy never shares state with this instance.
	/// </summary>
	public object Clone() {
		return new ValidationErrorDetail((ValidationErrorDetailCore)obj.Clone());
	}

	#endregion

	[EditorBrowsable(EditorBrowsableState.Never)]
	public string[] GetDescriptiveProps() {
		if (obj is IDescriptive) {
			return ((IDescriptive) obj).GetDescriptiveProps();
		} else
			return new string[0];
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public bool GetShouldSerialize() {
		if (obj is IDescriptive) {
			return ((IDescriptive) obj).GetShouldSerialize();
		} else
			return false;
	}
        }
}
