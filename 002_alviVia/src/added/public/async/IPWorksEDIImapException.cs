using System;

namespace nsoftware.async.IPWorksEDI {
    /// <summary>
    /// The exception of the Imap component: an IPWorksEDIException that carries the engine's error code
    /// and message.
    /// </summary>
    [System.Serializable]
    public class IPWorksEDIImapException : IPWorksEDIException {
      public IPWorksEDIImapException() : base() { }
      public IPWorksEDIImapException(string msg) : base(msg) { }
      public IPWorksEDIImapException(string msg, Exception e) : base(msg, e) { }
      protected IPWorksEDIImapException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
      [System.Security.SecurityCritical]
      override public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
        base.GetObjectData(info, context);
      }
      internal IPWorksEDIImapException(alviVia.Jqo e) : base(e) { }
    }
}
