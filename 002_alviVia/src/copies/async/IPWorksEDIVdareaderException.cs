// Copied from src/nsoftware/IPWorksEDI/IPWorksEDIVdareaderException.cs: the async public namespace uses IPWorksEDIVdareaderException but lacked it.
namespace nsoftware.@async.IPWorksEDI {
  using System;
  using System.Runtime.Serialization;
  using System.Security;
  using nsoftware.async;

  /// <summary>
  ///   The exception that is thrown when a Vdareader error occurs.
  /// </summary>
  [Serializable]
  public class IPWorksEDIVdareaderException: IPWorksEDIException {

    /// <summary>
    /// Pass-through constructors, plus the deserialization constructor required by [Serializable].
    /// </summary>
    public IPWorksEDIVdareaderException() : base() { }
    public IPWorksEDIVdareaderException(String msg) : base(msg) { }
    public IPWorksEDIVdareaderException(String msg, Exception e) : base(msg, e) { }
    protected IPWorksEDIVdareaderException(SerializationInfo info, StreamingContext context) : base(info, context) { }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    /// <summary>
    /// Wraps an exception thrown by the inner reader component.
    /// </summary>
    internal IPWorksEDIVdareaderException (alviVia.Jqo ce) : base(ce) {}
  }
}
