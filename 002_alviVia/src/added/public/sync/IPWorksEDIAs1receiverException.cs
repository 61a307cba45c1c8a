using System;
using System.Runtime.Serialization;
using System.Security;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// The exception of the As1receiver component: an IPWorksEDIException that carries the engine's error code
  /// and message.
  /// </summary>
  [Serializable]
  public class IPWorksEDIAs1receiverException : IPWorksEDIException {

    public IPWorksEDIAs1receiverException() : base()  {  }

    public IPWorksEDIAs1receiverException(string msg) : base(msg) {  }

    public IPWorksEDIAs1receiverException(string msg, Exception e) : base(msg, e) {  }

    protected IPWorksEDIAs1receiverException(SerializationInfo info, StreamingContext context) : base(info, context) {  }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    internal IPWorksEDIAs1receiverException(ewr e)
      : base(e) {
    }
  }
}
