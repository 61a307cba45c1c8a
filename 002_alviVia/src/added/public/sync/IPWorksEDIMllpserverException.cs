using System;
using System.Runtime.Serialization;
using System.Security;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// The exception of the Mllpserver component: an IPWorksEDIException that carries the engine's error code
  /// and message.
  /// </summary>
  [Serializable]
  public class IPWorksEDIMllpserverException : IPWorksEDIException {

    public IPWorksEDIMllpserverException() : base()  {  }

    public IPWorksEDIMllpserverException(string msg) : base(msg) {  }

    public IPWorksEDIMllpserverException(string msg, Exception e) : base(msg, e) {  }

    protected IPWorksEDIMllpserverException(SerializationInfo info, StreamingContext context) : base(info, context) {  }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    internal IPWorksEDIMllpserverException(ewr e)
      : base(e) {
    }
  }
}
