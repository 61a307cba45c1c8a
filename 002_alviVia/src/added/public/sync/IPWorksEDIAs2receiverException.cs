using System;
using System.Runtime.Serialization;
using System.Security;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// The exception of the As2receiver component: an IPWorksEDIException that carries the engine's error code
  /// and message.
  /// </summary>
  [Serializable]
  public class IPWorksEDIAs2receiverException : IPWorksEDIException {

    public IPWorksEDIAs2receiverException() : base()  {  }

    public IPWorksEDIAs2receiverException(string msg) : base(msg) {  }

    public IPWorksEDIAs2receiverException(string msg, Exception e) : base(msg, e) {  }

    protected IPWorksEDIAs2receiverException(SerializationInfo info, StreamingContext context) : base(info, context) {  }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    internal IPWorksEDIAs2receiverException(ewr e)
      : base(e) {
    }
  }
}
