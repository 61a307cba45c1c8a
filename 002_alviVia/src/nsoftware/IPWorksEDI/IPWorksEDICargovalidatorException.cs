using System;
using System.Runtime.Serialization;
using System.Security;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  ///   <para>exception originating from the EDI component.</para>
  /// </summary>
  [Serializable]
  public class IPWorksEDICargovalidatorException : IPWorksEDIException {
    /// constructor

    public IPWorksEDICargovalidatorException(): base() {
    }


    /// constructor taking a message

    public IPWorksEDICargovalidatorException(string msg): base(msg) {
    }


    /// constructor taking message, exception

    public IPWorksEDICargovalidatorException(string msg, Exception e): base(msg,e) {
    }


    /// constructor taking SerializationInfo, StreamingContext for remoting

    protected IPWorksEDICargovalidatorException(SerializationInfo info, StreamingContext context): base(info,context) {
    }


    /// <summary>
    ///   Adds the parameter values and serializes to the specified context.
    /// </summary>
    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      // No extra fields are added, so serialization is left entirely to the base class.
      base.GetObjectData(info, context);
    }

    /// <summary>
    /// Wraps an engine error so that callers see only IPWorksEDI exception types; the base class
    /// receives the engine error.
    /// </summary>
    internal IPWorksEDICargovalidatorException(alviVia.ewr e) : base(e) {
    }
  }
}
