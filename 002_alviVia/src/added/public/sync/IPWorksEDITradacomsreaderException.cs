using System;
using System.Runtime.Serialization;
using System.Security;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// The exception of the Tradacomsreader component: an IPWorksEDIException that carries the engine's error code
  /// and message.
  /// </summary>
  [Serializable]
  public class IPWorksEDITradacomsreaderException : IPWorksEDIException {

    public IPWorksEDITradacomsreaderException() : base()  {  }

    public IPWorksEDITradacomsreaderException(string msg) : base(msg) {  }

    public IPWorksEDITradacomsreaderException(string msg, Exception e) : base(msg, e) {  }

    protected IPWorksEDITradacomsreaderException(SerializationInfo info, StreamingContext context) : base(info, context) {  }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    internal IPWorksEDITradacomsreaderException(ewr e)
      : base(e) {
    }
  }
}
