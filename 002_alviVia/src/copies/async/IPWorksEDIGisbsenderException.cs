// Copied from src/nsoftware/IPWorksEDI/IPWorksEDIGisbsenderException.cs: the async public namespace uses IPWorksEDIGisbsenderException but lacked it.
using System;
using System.Runtime.Serialization;
using System.Security;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {
  /// <summary>
  /// Marked Serializable, so the protected (info, context) constructor has to stay for the runtime
  /// to rebuild this type when it is deserialized.
  /// </summary>
  [Serializable]
  public class IPWorksEDIGisbsenderException : IPWorksEDIException {

    public IPWorksEDIGisbsenderException() : base()  {  }

    public IPWorksEDIGisbsenderException(string msg) : base(msg) {  }

    public IPWorksEDIGisbsenderException(string msg, Exception e) : base(msg, e) {  }

    protected IPWorksEDIGisbsenderException(SerializationInfo info, StreamingContext context) : base(info, context) {  }

    /// <summary>
    /// Adds nothing to the serialized data; it only calls the base method, so this type serializes
    /// exactly as IPWorksEDIException does.
    /// </summary>
    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    /// <summary>
    /// Internal, so only code in this assembly can wrap a Jqo; the Jqo goes unchanged to the
    /// IPWorksEDIException constructor.
    /// </summary>
    internal IPWorksEDIGisbsenderException(Jqo e)
      : base(e) {
    }
  }
}
