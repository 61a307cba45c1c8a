using System;
using System.Runtime.Serialization;
using System.Security;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// The exception of the Gisbreceiver component: an IPWorksEDIException that carries the engine's error code
  /// and message.
  /// </summary>
  [Serializable]
  public class IPWorksEDIGisbreceiverException : IPWorksEDIException {

    public IPWorksEDIGisbreceiverException() : base()  {  }

    public IPWorksEDIGisbreceiverException(string msg) : base(msg) {  }

    public IPWorksEDIGisbreceiverException(string msg, Exception e) : base(msg, e) {  }

    protected IPWorksEDIGisbreceiverException(SerializationInfo info, StreamingContext context) : base(info, context) {  }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    internal IPWorksEDIGisbreceiverException(ewr e)
      : base(e) {
    }
  }
}
