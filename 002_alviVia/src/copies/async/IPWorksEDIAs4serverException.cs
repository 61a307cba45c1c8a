// Copied from src/nsoftware/IPWorksEDI/As4server.cs: the async public namespace uses IPWorksEDIAs4serverException but lacked it.
using System;
using System.ComponentModel;
using Microsoft.Win32;
using System.Security.Permissions;
using System.Threading;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {
public class IPWorksEDIAs4serverException : System.ApplicationException {
  internal IPWorksEDIAs4serverException(alviVia.Jqo ex) : base(ex.S()) {
    base.HelpLink = ex.HelpLink;
    // The core error code is used as HResult only when it is negative; otherwise the fixed default
    // HResult is used.
    if (ex != null && ex.n() < 0) base.HResult = ex.n();
    else base.HResult = -2147221504;
  }
}
}
