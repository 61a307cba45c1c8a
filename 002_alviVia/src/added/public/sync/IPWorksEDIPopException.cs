using System;
using System.Runtime.Serialization;
using System.Security;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// The exception of the Pop component: an IPWorksEDIException that carries the engine's error code
  /// and message.
  /// </summary>
  [Serializable]
  public class IPWorksEDIPopException : IPWorksEDIException {

    public IPWorksEDIPopException() : base()  {  }

    public IPWorksEDIPopException(string msg) : base(msg) {  }

    public IPWorksEDIPopException(string msg, Exception e) : base(msg, e) {  }

    protected IPWorksEDIPopException(SerializationInfo info, StreamingContext context) : base(info, context) {  }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    internal IPWorksEDIPopException(ewr e)
      : base(e) {
    }
  }
}
