/*
 * A serializable IPWorksEDIException subclass that adds no fields or logic. Every constructor
 * forwards its arguments straight to the base, and GetObjectData writes nothing beyond the base's
 * data, so a catch clause can single this type out by its type alone.
 */
using System;

namespace nsoftware.async.IPWorksEDI {
    /// <summary>
    /// The exception of the X12validator component: an IPWorksEDIException that carries the engine's error code
    /// and message.
    /// </summary>
    [System.Serializable]
    public class IPWorksEDIX12validatorException : IPWorksEDIException {
      public IPWorksEDIX12validatorException() : base() { }
      public IPWorksEDIX12validatorException(string msg) : base(msg) { }
      public IPWorksEDIX12validatorException(string msg, Exception e) : base(msg, e) { }
      /// <summary>
      /// This protected constructor is the deserialization entry point, and it defers wholly to the
      /// base.
      /// </summary>
      protected IPWorksEDIX12validatorException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
      [System.Security.SecurityCritical]
      override public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
        base.GetObjectData(info, context);
      }
      /// <summary>
      /// Internal path from an alviVia.Jqo to this exception, which only this assembly can reach.
      /// </summary>
      internal IPWorksEDIX12validatorException(alviVia.Jqo e) : base(e) { }
    }
}
