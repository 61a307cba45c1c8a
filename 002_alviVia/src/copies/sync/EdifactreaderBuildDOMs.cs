// Copied from src/nsoftware/async/IPWorksEDI/nsoftware.async.IPWorksEDI.cs: the sync public namespace uses EdifactreaderBuildDOMs but lacked it.
namespace nsoftware.IPWorksEDI {
public enum EdifactreaderBuildDOMs {
  /*0*/bdEntireDocument, /*1*/bdInterchange, /*2*/bdTransaction, /*3*/bdNone
}
}
