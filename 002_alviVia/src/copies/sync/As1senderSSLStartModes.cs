// Copied from src/nsoftware/async/IPWorksEDI/nsoftware.async.IPWorksEDI.cs: the sync public namespace uses As1senderSSLStartModes but lacked it.
namespace nsoftware.IPWorksEDI {
public enum As1senderSSLStartModes {
  /*0*/sslAutomatic, /*1*/sslImplicit, /*2*/sslExplicit, /*3*/sslNone
}
}
