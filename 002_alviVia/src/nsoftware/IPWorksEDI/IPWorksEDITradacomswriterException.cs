/*
 * Exception thrown by Tradacomswriter. Each constructor only forwards to the matching
 * IPWorksEDIException constructor, so the base class holds the message, the inner exception and
 * the serialized state.
 */
namespace nsoftware.IPWorksEDI {
  using System;
  using System.Runtime.Serialization;
  using System.Security;
  using nsoftware.async;

  /// <summary>
  ///   The exception that is thrown when a Tradacomswriter error occurs.
  /// </summary>
  [Serializable]
  public class IPWorksEDITradacomswriterException: IPWorksEDIException {

    public IPWorksEDITradacomswriterException() : base() { }
    public IPWorksEDITradacomswriterException(String msg) : base(msg) { }
    public IPWorksEDITradacomswriterException(String msg, Exception e) : base(msg, e) { }
    protected IPWorksEDITradacomswriterException(SerializationInfo info, StreamingContext context) : base(info, context) { }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    /// <summary>
    /// Tradacomswriter's wrappers catch the internal alviVia.ewr error and rethrow it through this
    /// constructor.
    /// </summary>
    internal IPWorksEDITradacomswriterException (alviVia.ewr ce) : base(ce) {}
  }

}
