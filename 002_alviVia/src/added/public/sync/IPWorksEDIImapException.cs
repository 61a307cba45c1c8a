using System;
using System.Runtime.Serialization;
using System.Security;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// The exception of the Imap component: an IPWorksEDIException that carries the engine's error code
  /// and message.
  /// </summary>
  [Serializable]
  public class IPWorksEDIImapException : IPWorksEDIException {

    public IPWorksEDIImapException() : base()  {  }

    public IPWorksEDIImapException(string msg) : base(msg) {  }

    public IPWorksEDIImapException(string msg, Exception e) : base(msg, e) {  }

    protected IPWorksEDIImapException(SerializationInfo info, StreamingContext context) : base(info, context) {  }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    internal IPWorksEDIImapException(ewr e)
      : base(e) {
    }
  }
}
