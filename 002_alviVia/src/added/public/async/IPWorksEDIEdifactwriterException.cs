/*
 * A serializable subclass of IPWorksEDIException with no state of its own. The constructors hand
 * their arguments unchanged to the base, and GetObjectData adds nothing to the serialized data, so
 * the type exists to be caught separately from its siblings.
 */
using System;

namespace nsoftware.async.IPWorksEDI {
    /// <summary>
    /// The exception of the Edifactwriter component: an IPWorksEDIException that carries the engine's error code
    /// and message.
    /// </summary>
    [System.Serializable]
    public class IPWorksEDIEdifactwriterException : IPWorksEDIException {
      public IPWorksEDIEdifactwriterException() : base() { }
      public IPWorksEDIEdifactwriterException(string msg) : base(msg) { }
      public IPWorksEDIEdifactwriterException(string msg, Exception e) : base(msg, e) { }
      /// <summary>
      /// The runtime formatter uses this protected constructor when it deserializes the exception.
      /// </summary>
      protected IPWorksEDIEdifactwriterException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
      [System.Security.SecurityCritical]
      override public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
        base.GetObjectData(info, context);
      }
      /// <summary>
      /// Internal constructor that wraps an alviVia.Jqo, so only this assembly can raise the
      /// exception this way.
      /// </summary>
      internal IPWorksEDIEdifactwriterException(alviVia.Jqo e) : base(e) { }
    }
}
