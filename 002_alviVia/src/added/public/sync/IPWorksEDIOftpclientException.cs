using System;
using System.Runtime.Serialization;
using System.Security;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// The exception of the Oftpclient component: an IPWorksEDIException that carries the engine's error code
  /// and message.
  /// </summary>
  [Serializable]
  public class IPWorksEDIOftpclientException : IPWorksEDIException {

    public IPWorksEDIOftpclientException() : base()  {  }

    public IPWorksEDIOftpclientException(string msg) : base(msg) {  }

    public IPWorksEDIOftpclientException(string msg, Exception e) : base(msg, e) {  }

    protected IPWorksEDIOftpclientException(SerializationInfo info, StreamingContext context) : base(info, context) {  }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    internal IPWorksEDIOftpclientException(ewr e)
      : base(e) {
    }
  }
}
