// Copied from src/nsoftware/async/IPWorksEDI/nsoftware.async.IPWorksEDI.cs: the sync public namespace uses CargotranslatorInputFormats but lacked it.
namespace nsoftware.IPWorksEDI {
/// <summary>
/// The native format here takes 2, the same code as the EDIFACT translator lists.
/// </summary>
public enum CargotranslatorInputFormats {
  /*0*/eifXML, /*1*/eifJSON, /*2*/eifCargo
}
}
