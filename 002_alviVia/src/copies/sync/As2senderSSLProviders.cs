// Copied from src/nsoftware/async/IPWorksEDI/nsoftware.async.IPWorksEDI.cs: the sync public namespace uses As2senderSSLProviders but lacked it.
namespace nsoftware.IPWorksEDI {
public enum As2senderSSLProviders {
  /*0*/sslpAutomatic, /*1*/sslpPlatform, /*2*/sslpInternal
}
}
