using System;
using System.Runtime.Serialization;
using System.Security;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// The exception of the As2profilemgr component: an IPWorksEDIException that carries the engine's error code
  /// and message.
  /// </summary>
  [Serializable]
  public class IPWorksEDIAs2profilemgrException : IPWorksEDIException {

    public IPWorksEDIAs2profilemgrException() : base()  {  }

    public IPWorksEDIAs2profilemgrException(string msg) : base(msg) {  }

    public IPWorksEDIAs2profilemgrException(string msg, Exception e) : base(msg, e) {  }

    protected IPWorksEDIAs2profilemgrException(SerializationInfo info, StreamingContext context) : base(info, context) {  }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    internal IPWorksEDIAs2profilemgrException(ewr e)
      : base(e) {
    }
  }
}
