using System;
using System.Runtime.Serialization;
using System.Security;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// The exception of the X12validator component: an IPWorksEDIException that carries the engine's error code
  /// and message.
  /// </summary>
  [Serializable]
  public class IPWorksEDIX12validatorException : IPWorksEDIException {

    public IPWorksEDIX12validatorException() : base()  {  }

    public IPWorksEDIX12validatorException(string msg) : base(msg) {  }

    public IPWorksEDIX12validatorException(string msg, Exception e) : base(msg, e) {  }

    protected IPWorksEDIX12validatorException(SerializationInfo info, StreamingContext context) : base(info, context) {  }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    internal IPWorksEDIX12validatorException(ewr e)
      : base(e) {
    }
  }
}
