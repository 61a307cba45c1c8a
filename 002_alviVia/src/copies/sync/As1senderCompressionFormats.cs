// Copied from src/nsoftware/async/IPWorksEDI/nsoftware.async.IPWorksEDI.cs: the sync public namespace uses As1senderCompressionFormats but lacked it.
namespace nsoftware.IPWorksEDI {
public enum As1senderCompressionFormats {
  /*0*/cfNone, /*1*/cfZLIB
}
}
