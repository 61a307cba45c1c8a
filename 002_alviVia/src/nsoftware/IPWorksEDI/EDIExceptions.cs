/*
 * Two exception types derive from IPWorksEDIException, and each passes every constructor straight
 * to the base class. Besides the usual message and inner-exception constructors, each has the
 * serialization constructor and GetObjectData override that [Serializable] needs. Each also has an
 * internal constructor that wraps an alviVia.ewr, which Vdawriter uses in its catch blocks to turn
 * failures from its inner object into the public IPWorksEDIVdawriterException.
 */
using System;
using System.Runtime.Serialization;
using nsoftware.IPWorksEDI.ipworksedi;

namespace nsoftware.IPWorksEDI {
  #region IPWorksEDIVdawriterException

  ///<exclude/>
  [Serializable]
  public class IPWorksEDIVdawriterException : IPWorksEDIException {
    public IPWorksEDIVdawriterException() : base() { }
    public IPWorksEDIVdawriterException(string msg) : base(msg) { }
    public IPWorksEDIVdawriterException(string msg, Exception e) : base(msg, e) { }
  
    /// <summary>
    /// The runtime calls this constructor to rebuild the exception from serialized data, so it must
    /// keep this exact signature.
    /// </summary>
    protected IPWorksEDIVdawriterException(SerializationInfo info, StreamingContext context) : base(info, context) { }

    [System.Security.SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    /// <summary>
    /// Only callable inside the assembly; Vdawriter calls it from every catch that catches an
    /// alviVia.ewr.
    /// </summary>
    internal IPWorksEDIVdawriterException(alviVia.ewr e) : base(e) {
    }
  }
  #endregion
  #region IPWorksEDIX12readerException

  ///<exclude/>
  [Serializable]
  public class IPWorksEDIX12readerException : IPWorksEDIException {
    public IPWorksEDIX12readerException() : base() { }
    public IPWorksEDIX12readerException(string msg) : base(msg) { }
    public IPWorksEDIX12readerException(string msg, Exception e) : base(msg, e) { }
  
    protected IPWorksEDIX12readerException(SerializationInfo info, StreamingContext context) : base(info, context) { }

    [System.Security.SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    /// <summary>
    /// Internal wrapping constructor, following the same pattern as the Vdawriter exception above.
    /// </summary>
    internal IPWorksEDIX12readerException(alviVia.ewr e) : base(e) {
    }
  }
  #endregion
}
