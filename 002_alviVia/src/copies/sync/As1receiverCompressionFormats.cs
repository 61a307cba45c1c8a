// Copied from src/nsoftware/async/IPWorksEDI/nsoftware.async.IPWorksEDI.cs: the sync public namespace uses As1receiverCompressionFormats but lacked it.
namespace nsoftware.IPWorksEDI {
/// <summary>
/// These lists repeat the codes of the same-named lists in the other namespace; both must keep the
/// same numbers for a value to mean the same thing.
/// </summary>
public enum As1receiverCompressionFormats {
  /*0*/cfNone, /*1*/cfZLIB
}
}
