// Copied from src/nsoftware/async/IPWorksEDI/Imap.SubscriptionsLicenceAndMllpclientTypes.cs: the sync public namespace uses IPWorksEDIMllpclientException but lacked it.
using System;
using System.ComponentModel;
using System.Text;
namespace nsoftware.IPWorksEDI {

    /// <summary>
    /// Exception type for Mllpclient errors in the sync namespace. Every constructor passes its
    /// arguments to IPWorksEDIException, including the internal one that wraps an alviVia.ewr.
    /// </summary>
    [System.Serializable]
    public class IPWorksEDIMllpclientException : IPWorksEDIException {
      public IPWorksEDIMllpclientException() : base() { }
      public IPWorksEDIMllpclientException(string msg) : base(msg) { }
      public IPWorksEDIMllpclientException(string msg, Exception e) : base(msg, e) { }
      /// <summary>
      /// Deserialization constructor that the Serializable pattern uses to rebuild the exception
      /// from SerializationInfo.
      /// </summary>
      protected IPWorksEDIMllpclientException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
      /// <summary>
      /// The type adds no fields of its own, so this only defers to the base.
      /// </summary>
      [System.Security.SecurityCritical]
      override public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
        base.GetObjectData(info, context);
      }
      internal IPWorksEDIMllpclientException(alviVia.ewr e) : base(e) { }
    }
}
