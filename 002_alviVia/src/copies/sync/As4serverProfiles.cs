// Copied from src/nsoftware/async/IPWorksEDI/nsoftware.async.IPWorksEDI.cs: the sync public namespace uses As4serverProfiles but lacked it.
namespace nsoftware.IPWorksEDI {
public enum As4serverProfiles {
  /*0*/ebpfStandard, /*1*/ebpfENTSOG, /*2*/ebpfEDelivery, /*3*/ebpfBDEW
}
}
