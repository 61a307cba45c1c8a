/*
 * A serializable IPWorksEDIException subclass that adds no fields or logic. Every constructor
 * forwards its arguments straight to the base, and GetObjectData writes nothing beyond the base's
 * data, so a catch clause can single this type out by its type alone.
 */
using System;

namespace nsoftware.async.IPWorksEDI {
    /// <summary>
    /// The exception of the As3sender component: an IPWorksEDIException that carries the engine's error code
    /// and message.
    /// </summary>
    [System.Serializable]
    public class IPWorksEDIAs3senderException : IPWorksEDIException {
      public IPWorksEDIAs3senderException() : base() { }
      public IPWorksEDIAs3senderException(string msg) : base(msg) { }
      public IPWorksEDIAs3senderException(string msg, Exception e) : base(msg, e) { }
      protected IPWorksEDIAs3senderException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
      [System.Security.SecurityCritical]
      override public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
        base.GetObjectData(info, context);
      }
      /// <summary>
      /// Internal path from an alviVia.Jqo to this exception, which only this assembly can reach.
      /// </summary>
      internal IPWorksEDIAs3senderException(alviVia.Jqo e) : base(e) { }
    }
}
