// Copied from src/nsoftware/IPWorksEDI/IPWorksEDICargotranslatorException.cs: the async public namespace uses IPWorksEDICargotranslatorException but lacked it.
using System;
using System.Runtime.Serialization;
using System.Security;
namespace nsoftware.@async.IPWorksEDI {
  /// <summary>
  ///   <para>exception originating from the EDI component.</para>
  /// </summary>
  [Serializable]
  public class IPWorksEDICargotranslatorException : IPWorksEDIException {
    /// constructor

    public IPWorksEDICargotranslatorException(): base() {
    }


    /// constructor taking a message

    public IPWorksEDICargotranslatorException(string msg): base(msg) {
    }


    /// constructor taking message, exception

    public IPWorksEDICargotranslatorException(string msg, Exception e): base(msg,e) {
    }


    /// constructor taking SerializationInfo, StreamingContext for remoting

    protected IPWorksEDICargotranslatorException(SerializationInfo info, StreamingContext context): base(info,context) {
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
    internal IPWorksEDICargotranslatorException(alviVia.Jqo e) : base(e) {
    }
  }
}
