// Copied from src/nsoftware/async/IPWorksEDI/nsoftware.async.IPWorksEDI.cs: the sync public namespace uses CargotranslatorSuffixes but lacked it.
namespace nsoftware.IPWorksEDI {
public enum CargotranslatorSuffixes {
  /*0*/suffixNone, /*1*/suffixCR, /*2*/suffixLF, /*3*/suffixCRLF
}
}
