// Copied from src/nsoftware/IPWorksEDI/Hl7writer.cs: the async public namespace uses IPWorksEDIHl7writerException but lacked it.
using System;
using System.Text;
namespace nsoftware.@async.IPWorksEDI {
  using System.ComponentModel;
  using System.IO;
  using alviVia;
  using System.Security.Cryptography.X509Certificates;
/// <summary>
/// Serializable; the runtime needs the protected (info, context) constructor below to rebuild this
/// type when it is deserialized.
/// </summary>
[Serializable]
public class IPWorksEDIHl7writerException : IPWorksEDIException {

  /// <summary>
  /// Has no base clause, so it implicitly calls the parameterless IPWorksEDIException constructor.
  /// </summary>
  public IPWorksEDIHl7writerException() { }
  public IPWorksEDIHl7writerException(string message) : base(message) { }
  public IPWorksEDIHl7writerException(string message, Exception inner) : base(message, inner) { }
  protected IPWorksEDIHl7writerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
  /// <summary>
  /// The override stores nothing of its own; all serialized state comes from the base call.
  /// </summary>
  [System.Security.SecurityCritical]
  public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,  System.Runtime.Serialization.StreamingContext context)
  {
    base.GetObjectData(info, context);
  }
  /// <summary>
  /// Internal, so only this assembly turns a Jqo into this public type; the Jqo is handed unchanged
  /// to the base constructor.
  /// </summary>
  internal IPWorksEDIHl7writerException(alviVia.Jqo e) : base(e) { }
}
}
