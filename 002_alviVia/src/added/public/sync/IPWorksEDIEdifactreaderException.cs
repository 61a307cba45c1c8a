using System;
using System.Runtime.Serialization;
using System.Security;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// The exception of the Edifactreader component: an IPWorksEDIException that carries the engine's error code
  /// and message.
  /// </summary>
  [Serializable]
  public class IPWorksEDIEdifactreaderException : IPWorksEDIException {

    public IPWorksEDIEdifactreaderException() : base()  {  }

    public IPWorksEDIEdifactreaderException(string msg) : base(msg) {  }

    public IPWorksEDIEdifactreaderException(string msg, Exception e) : base(msg, e) {  }

    protected IPWorksEDIEdifactreaderException(SerializationInfo info, StreamingContext context) : base(info, context) {  }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    internal IPWorksEDIEdifactreaderException(ewr e)
      : base(e) {
    }
  }
}
