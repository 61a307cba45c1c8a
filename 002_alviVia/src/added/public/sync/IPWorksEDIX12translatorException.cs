using System;
using System.Runtime.Serialization;
using System.Security;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// The exception of the X12translator component: an IPWorksEDIException that carries the engine's error code
  /// and message.
  /// </summary>
  [Serializable]
  public class IPWorksEDIX12translatorException : IPWorksEDIException {

    public IPWorksEDIX12translatorException() : base()  {  }

    public IPWorksEDIX12translatorException(string msg) : base(msg) {  }

    public IPWorksEDIX12translatorException(string msg, Exception e) : base(msg, e) {  }

    protected IPWorksEDIX12translatorException(SerializationInfo info, StreamingContext context) : base(info, context) {  }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    internal IPWorksEDIX12translatorException(ewr e)
      : base(e) {
    }
  }
}
