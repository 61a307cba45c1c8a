/*
 * Wraps one core object as an editable name and value pair. Each getter and setter forwards to the
 * core and rethrows its internal exception as IPWorksEDIException. Cloning, disposal and the
 * description calls go to the same core.
 */
using System;
using System.ComponentModel;
using EDIInternal;
using InternalException = alviVia.Jqo;
using IDescriptive = alviVia.JoB;
using GISBElementCore = alviVia.JBx;

namespace nsoftware.@async.IPWorksEDI {
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class GISBElement : ICloneable, IDisposable, IDescriptive {
	private GISBElementCore obj = null;

	public GISBElement() { this.obj = new GISBElementCore(); }
	/// <summary>
	/// Both arguments go straight to the core's constructor.
	/// </summary>
	public GISBElement(string name, string value) { this.obj = new GISBElementCore(name, value); }
	/// <summary>
	/// Keeps the given core by reference, so setting Name or Value through this wrapper changes the
	/// core held by any list that contains it.
	/// </summary>
	internal GISBElement(GISBElementCore obj) { this.obj = obj; }
	internal GISBElementCore Unwrap() { return obj; }

	[DefaultValue("")]
	public string Name {
	get {
		try { return obj.g(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	// Any exception raised while the core accepts the name reaches the caller as
	// IPWorksEDIException.
	set {
		try { obj.a(value); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}

	[DefaultValue("")]
	public string Value {
	get {
		try { return obj.V(); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	set {
		try { obj.o(value); }
		catch (InternalException ex) { throw new IPWorksEDIException(ex); }
	}
	}


	#region IDisposable Members

	/// <summary>
	/// Disposes the core only if it is disposable; obj is null afterwards, so the object must not
	/// be used again.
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
		return new GISBElement((GISBElementCore)obj.Clone());
	}

	#endregion

	[EditorBrowsable(EditorBrowsableState.Never)]
	public string[] GetDescriptiveProps() {
		if (obj is IDescriptive) {
			return ((IDescriptive)(object) obj).GetDescriptiveProps();
		} else
			return new string[0];
	}

	/// <summary>
	/// Returns false when the core lacks the description interface.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public bool GetShouldSerialize() {
		if (obj is IDescriptive) {
			return ((IDescriptive)(object) obj).GetShouldSerialize();
		} else
			return false;
	}
        }
}
