// Copied from src/nsoftware/async/IPWorksEDI/nsoftware.async.IPWorksEDI.cs: the sync public namespace uses As4serverReceiptReplyModes but lacked it.
namespace nsoftware.IPWorksEDI {
public enum As4serverReceiptReplyModes {
  /*0*/rrmSync, /*1*/rrmAsync, /*2*/rrmNone
}
}
