// Copied from src/nsoftware/IPWorksEDI/EDIExceptions.cs: the async public namespace uses IPWorksEDIVdawriterException but lacked it.
using System;
using System.Runtime.Serialization;
using nsoftware.IPWorksEDI.ipworksedi;
namespace nsoftware.@async.IPWorksEDI {

  ///<exclude/>
  [Serializable]
  public class IPWorksEDIVdawriterException : IPWorksEDIException {
    /// <summary>
    /// Each public constructor only forwards its arguments to the matching IPWorksEDIException
    /// constructor.
    /// </summary>
    public IPWorksEDIVdawriterException() : base() { }
    public IPWorksEDIVdawriterException(string msg) : base(msg) { }
    public IPWorksEDIVdawriterException(string msg, Exception e) : base(msg, e) { }
  
    protected IPWorksEDIVdawriterException(SerializationInfo info, StreamingContext context) : base(info, context) { }

    /// <summary>
    /// Stores nothing beyond what the base method writes, so serialization matches
    /// IPWorksEDIException.
    /// </summary>
    [System.Security.SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    /// <summary>
    /// Internal, so only this assembly can convert a Jqo into this type; the base constructor
    /// receives it as is.
    /// </summary>
    internal IPWorksEDIVdawriterException(alviVia.Jqo e) : base(e) {
    }
  }
}
