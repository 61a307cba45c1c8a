using System;

namespace nsoftware.async.IPWorksEDI {
    /// <summary>
    /// The exception of the Smtp component: an IPWorksEDIException that carries the engine's error code
    /// and message.
    /// </summary>
    [System.Serializable]
    public class IPWorksEDISmtpException : IPWorksEDIException {
      public IPWorksEDISmtpException() : base() { }
      public IPWorksEDISmtpException(string msg) : base(msg) { }
      public IPWorksEDISmtpException(string msg, Exception e) : base(msg, e) { }
      protected IPWorksEDISmtpException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
      [System.Security.SecurityCritical]
      override public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
        base.GetObjectData(info, context);
      }
      internal IPWorksEDISmtpException(alviVia.Jqo e) : base(e) { }
    }
}
