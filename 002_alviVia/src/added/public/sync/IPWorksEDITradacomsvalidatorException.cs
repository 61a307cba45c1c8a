/*
 * Declares the Tradacomsvalidator component's exception type, a thin subclass of
 * IPWorksEDIException whose constructors all forward straight to the base.
 */
using System;
using System.Runtime.Serialization;
using System.Security;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// The exception of the Tradacomsvalidator component: an IPWorksEDIException that carries the engine's error code
  /// and message.
  /// </summary>
  [Serializable]
  public class IPWorksEDITradacomsvalidatorException : IPWorksEDIException {

    public IPWorksEDITradacomsvalidatorException() : base()  {  }

    public IPWorksEDITradacomsvalidatorException(string msg) : base(msg) {  }

    public IPWorksEDITradacomsvalidatorException(string msg, Exception e) : base(msg, e) {  }

    protected IPWorksEDITradacomsvalidatorException(SerializationInfo info, StreamingContext context) : base(info, context) {  }

    /// <summary>
    /// Overrides only to forward, since the class has no fields of its own to add to the serialized
    /// data.
    /// </summary>
    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    /// <summary>
    /// Internal, so only library code converts engine errors into this type.
    /// </summary>
    internal IPWorksEDITradacomsvalidatorException(ewr e)
      : base(e) {
    }
  }
}
