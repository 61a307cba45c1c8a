/*
 * A serializable IPWorksEDIException subclass with no state of its own. Each constructor passes
 * its arguments unchanged to the base, and GetObjectData stores only what the base stores, so the
 * type serves only to be caught apart from its sibling exceptions.
 */
using System;

namespace nsoftware.async.IPWorksEDI {
    /// <summary>
    /// The exception of the Gisbreceiver component: an IPWorksEDIException that carries the engine's error code
    /// and message.
    /// </summary>
    [System.Serializable]
    public class IPWorksEDIGisbreceiverException : IPWorksEDIException {
      public IPWorksEDIGisbreceiverException() : base() { }
      public IPWorksEDIGisbreceiverException(string msg) : base(msg) { }
      public IPWorksEDIGisbreceiverException(string msg, Exception e) : base(msg, e) { }
      /// <summary>
      /// The runtime formatter calls this protected constructor to rebuild the exception from
      /// stored data.
      /// </summary>
      protected IPWorksEDIGisbreceiverException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
      [System.Security.SecurityCritical]
      override public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
        base.GetObjectData(info, context);
      }
      /// <summary>
      /// Internal constructor that wraps an alviVia.Jqo, so only code in this assembly can build
      /// one this way.
      /// </summary>
      internal IPWorksEDIGisbreceiverException(alviVia.Jqo e) : base(e) { }
    }
}
