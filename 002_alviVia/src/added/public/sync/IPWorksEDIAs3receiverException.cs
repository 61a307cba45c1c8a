using System;
using System.Runtime.Serialization;
using System.Security;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// The exception of the As3receiver component: an IPWorksEDIException that carries the engine's error code
  /// and message.
  /// </summary>
  [Serializable]
  public class IPWorksEDIAs3receiverException : IPWorksEDIException {

    public IPWorksEDIAs3receiverException() : base()  {  }

    public IPWorksEDIAs3receiverException(string msg) : base(msg) {  }

    public IPWorksEDIAs3receiverException(string msg, Exception e) : base(msg, e) {  }

    protected IPWorksEDIAs3receiverException(SerializationInfo info, StreamingContext context) : base(info, context) {  }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    internal IPWorksEDIAs3receiverException(ewr e)
      : base(e) {
    }
  }
}
