using System;

namespace nsoftware.async.IPWorksEDI {
    /// <summary>
    /// The exception of the Pop component: an IPWorksEDIException that carries the engine's error code
    /// and message.
    /// </summary>
    [System.Serializable]
    public class IPWorksEDIPopException : IPWorksEDIException {
      public IPWorksEDIPopException() : base() { }
      public IPWorksEDIPopException(string msg) : base(msg) { }
      public IPWorksEDIPopException(string msg, Exception e) : base(msg, e) { }
      protected IPWorksEDIPopException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
      [System.Security.SecurityCritical]
      override public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
        base.GetObjectData(info, context);
      }
      internal IPWorksEDIPopException(alviVia.Jqo e) : base(e) { }
    }
}
