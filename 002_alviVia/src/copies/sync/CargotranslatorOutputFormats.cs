// Copied from src/nsoftware/async/IPWorksEDI/nsoftware.async.IPWorksEDI.cs: the sync public namespace uses CargotranslatorOutputFormats but lacked it.
namespace nsoftware.IPWorksEDI {
public enum CargotranslatorOutputFormats {
  /*0*/eofXML, /*1*/eofJSON, /*2*/eofCargo
}
}
