/*
 * Declares the Tradacomstranslator component's exception type; each constructor hands its
 * arguments unchanged to IPWorksEDIException, and the class adds no state of its own.
 */
using System;
using System.Runtime.Serialization;
using System.Security;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// The exception of the Tradacomstranslator component: an IPWorksEDIException that carries the engine's error code
  /// and message.
  /// </summary>
  [Serializable]
  public class IPWorksEDITradacomstranslatorException : IPWorksEDIException {

    public IPWorksEDITradacomstranslatorException() : base()  {  }

    public IPWorksEDITradacomstranslatorException(string msg) : base(msg) {  }

    public IPWorksEDITradacomstranslatorException(string msg, Exception e) : base(msg, e) {  }

    /// <summary>
    /// Deserialization constructor; with no added fields, the base class restores the whole state.
    /// </summary>
    protected IPWorksEDITradacomstranslatorException(SerializationInfo info, StreamingContext context) : base(info, context) {  }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    /// <summary>
    /// Internal, so only library code turns an engine error into this type.
    /// </summary>
    internal IPWorksEDITradacomstranslatorException(ewr e)
      : base(e) {
    }
  }
}
