using System;
using System.Runtime.Serialization;
using System.Security;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// The exception of the Vdavalidator component: an IPWorksEDIException that carries the engine's error code
  /// and message.
  /// </summary>
  [Serializable]
  public class IPWorksEDIVdavalidatorException : IPWorksEDIException {

    public IPWorksEDIVdavalidatorException() : base()  {  }

    public IPWorksEDIVdavalidatorException(string msg) : base(msg) {  }

    public IPWorksEDIVdavalidatorException(string msg, Exception e) : base(msg, e) {  }

    protected IPWorksEDIVdavalidatorException(SerializationInfo info, StreamingContext context) : base(info, context) {  }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    internal IPWorksEDIVdavalidatorException(ewr e)
      : base(e) {
    }

    // Vdavalidator re-throws a public error under its own type: same code and message, the original inside.
    internal IPWorksEDIVdavalidatorException(IPWorksEDIException e)
      : base(e, e.Code, e.Message) {
    }
  }
}
