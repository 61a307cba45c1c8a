using System;
using System.Runtime.Serialization;
using System.Security;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// The exception of the Vdatranslator component: an IPWorksEDIException that carries the engine's error code
  /// and message.
  /// </summary>
  [Serializable]
  public class IPWorksEDIVdatranslatorException : IPWorksEDIException {

    public IPWorksEDIVdatranslatorException() : base()  {  }

    public IPWorksEDIVdatranslatorException(string msg) : base(msg) {  }

    public IPWorksEDIVdatranslatorException(string msg, Exception e) : base(msg, e) {  }

    protected IPWorksEDIVdatranslatorException(SerializationInfo info, StreamingContext context) : base(info, context) {  }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    internal IPWorksEDIVdatranslatorException(ewr e)
      : base(e) {
    }
  }
}
