using System;
using System.Runtime.Serialization;
using System.Security;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// The exception of the Rnifsender component: an IPWorksEDIException that carries the engine's error code
  /// and message.
  /// </summary>
  [Serializable]
  public class IPWorksEDIRnifsenderException : IPWorksEDIException {

    public IPWorksEDIRnifsenderException() : base()  {  }

    public IPWorksEDIRnifsenderException(string msg) : base(msg) {  }

    public IPWorksEDIRnifsenderException(string msg, Exception e) : base(msg, e) {  }

    protected IPWorksEDIRnifsenderException(SerializationInfo info, StreamingContext context) : base(info, context) {  }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    internal IPWorksEDIRnifsenderException(ewr e)
      : base(e) {
    }
  }
}
