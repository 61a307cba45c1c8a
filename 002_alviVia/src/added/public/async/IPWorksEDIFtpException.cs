using System;

namespace nsoftware.async.IPWorksEDI {
    /// <summary>
    /// The exception of the Ftp component: an IPWorksEDIException that carries the engine's error code
    /// and message.
    /// </summary>
    [System.Serializable]
    public class IPWorksEDIFtpException : IPWorksEDIException {
      public IPWorksEDIFtpException() : base() { }
      public IPWorksEDIFtpException(string msg) : base(msg) { }
      public IPWorksEDIFtpException(string msg, Exception e) : base(msg, e) { }
      protected IPWorksEDIFtpException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
      [System.Security.SecurityCritical]
      override public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
        base.GetObjectData(info, context);
      }
      internal IPWorksEDIFtpException(alviVia.Jqo e) : base(e) { }
    }
}
