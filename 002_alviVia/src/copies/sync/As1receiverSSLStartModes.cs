// Copied from src/nsoftware/async/IPWorksEDI/nsoftware.async.IPWorksEDI.cs: the sync public namespace uses As1receiverSSLStartModes but lacked it.
namespace nsoftware.IPWorksEDI {
public enum As1receiverSSLStartModes {
  /*0*/sslAutomatic, /*1*/sslImplicit, /*2*/sslExplicit, /*3*/sslNone
}
}
