using System;
using System.Runtime.Serialization;
using System.Security;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// The exception of the Ftp component: an IPWorksEDIException that carries the engine's error code
  /// and message.
  /// </summary>
  [Serializable]
  public class IPWorksEDIFtpException : IPWorksEDIException {

    public IPWorksEDIFtpException() : base()  {  }

    public IPWorksEDIFtpException(string msg) : base(msg) {  }

    public IPWorksEDIFtpException(string msg, Exception e) : base(msg, e) {  }

    protected IPWorksEDIFtpException(SerializationInfo info, StreamingContext context) : base(info, context) {  }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    internal IPWorksEDIFtpException(ewr e)
      : base(e) {
    }
  }
}
