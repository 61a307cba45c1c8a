using System;
using System.Runtime.Serialization;
using System.Security;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// The exception of the Hl7validator component: an IPWorksEDIException that carries the engine's error code
  /// and message.
  /// </summary>
  [Serializable]
  public class IPWorksEDIHl7validatorException : IPWorksEDIException {

    public IPWorksEDIHl7validatorException() : base()  {  }

    public IPWorksEDIHl7validatorException(string msg) : base(msg) {  }

    public IPWorksEDIHl7validatorException(string msg, Exception e) : base(msg, e) {  }

    protected IPWorksEDIHl7validatorException(SerializationInfo info, StreamingContext context) : base(info, context) {  }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    internal IPWorksEDIHl7validatorException(ewr e)
      : base(e) {
    }
  }
}
