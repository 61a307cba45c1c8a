using System;
using System.Runtime.Serialization;
using System.Security;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// The exception of the Rnifreceiver component: an IPWorksEDIException that carries the engine's error code
  /// and message.
  /// </summary>
  [Serializable]
  public class IPWorksEDIRnifreceiverException : IPWorksEDIException {

    public IPWorksEDIRnifreceiverException() : base()  {  }

    public IPWorksEDIRnifreceiverException(string msg) : base(msg) {  }

    public IPWorksEDIRnifreceiverException(string msg, Exception e) : base(msg, e) {  }

    protected IPWorksEDIRnifreceiverException(SerializationInfo info, StreamingContext context) : base(info, context) {  }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    internal IPWorksEDIRnifreceiverException(ewr e)
      : base(e) {
    }
  }
}
