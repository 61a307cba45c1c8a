using System;
using System.Runtime.Serialization;
using System.Security;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// The exception of the As2sender component: an IPWorksEDIException that carries the engine's error code
  /// and message.
  /// </summary>
  [Serializable]
  public class IPWorksEDIAs2senderException : IPWorksEDIException {

    public IPWorksEDIAs2senderException() : base()  {  }

    public IPWorksEDIAs2senderException(string msg) : base(msg) {  }

    public IPWorksEDIAs2senderException(string msg, Exception e) : base(msg, e) {  }

    protected IPWorksEDIAs2senderException(SerializationInfo info, StreamingContext context) : base(info, context) {  }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    internal IPWorksEDIAs2senderException(ewr e)
      : base(e) {
    }
  }
}
