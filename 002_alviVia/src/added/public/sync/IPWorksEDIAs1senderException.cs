using System;
using System.Runtime.Serialization;
using System.Security;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// The exception of the As1sender component: an IPWorksEDIException that carries the engine's error code
  /// and message.
  /// </summary>
  [Serializable]
  public class IPWorksEDIAs1senderException : IPWorksEDIException {

    public IPWorksEDIAs1senderException() : base()  {  }

    public IPWorksEDIAs1senderException(string msg) : base(msg) {  }

    public IPWorksEDIAs1senderException(string msg, Exception e) : base(msg, e) {  }

    protected IPWorksEDIAs1senderException(SerializationInfo info, StreamingContext context) : base(info, context) {  }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    internal IPWorksEDIAs1senderException(ewr e)
      : base(e) {
    }
  }
}
