// Copied from src/nsoftware/IPWorksEDI/Htmlmailer.cs: the async public namespace uses IPWorksEDIHtmlmailerException but lacked it.
using System;
namespace nsoftware.@async.IPWorksEDI {
  using System.ComponentModel;
  using alviVia;
  using System.Security.Cryptography.X509Certificates;

/// <summary>
/// The protected (info, context) constructor below is what deserialization calls, so keep it while
/// the class is Serializable.
/// </summary>
[Serializable]
public class IPWorksEDIHtmlmailerException : IPWorksEDIException {

  /// <summary>
  /// With no base clause, this implicitly runs the parameterless IPWorksEDIException constructor.
  /// </summary>
  public IPWorksEDIHtmlmailerException() { }
  public IPWorksEDIHtmlmailerException(string message) : base(message) { }
  public IPWorksEDIHtmlmailerException(string message, Exception inner) : base(message, inner) { }
  protected IPWorksEDIHtmlmailerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
  /// <summary>
  /// Only forwards to the base method; this type adds no fields to the serialized form.
  /// </summary>
  [System.Security.SecurityCritical]
  public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,  System.Runtime.Serialization.StreamingContext context)
  {
    base.GetObjectData(info, context);
  }
  /// <summary>
  /// Internal, so only this assembly can wrap a Jqo; it passes the Jqo to the base constructor
  /// without change.
  /// </summary>
  internal IPWorksEDIHtmlmailerException(alviVia.Jqo e) : base(e) { }
}
}
