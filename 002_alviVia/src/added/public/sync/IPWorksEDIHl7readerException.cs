using System;
using System.Runtime.Serialization;
using System.Security;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// The exception of the Hl7reader component: an IPWorksEDIException that carries the engine's error code
  /// and message.
  /// </summary>
  [Serializable]
  public class IPWorksEDIHl7readerException : IPWorksEDIException {

    public IPWorksEDIHl7readerException() : base()  {  }

    public IPWorksEDIHl7readerException(string msg) : base(msg) {  }

    public IPWorksEDIHl7readerException(string msg, Exception e) : base(msg, e) {  }

    protected IPWorksEDIHl7readerException(SerializationInfo info, StreamingContext context) : base(info, context) {  }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    internal IPWorksEDIHl7readerException(ewr e)
      : base(e) {
    }
  }
}
