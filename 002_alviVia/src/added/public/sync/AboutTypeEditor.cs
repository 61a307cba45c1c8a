using System.Drawing.Design;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// Base of the per-component About editors (async/IPWorksEDI_AsyncEditors.cs derives one empty subclass per
  /// component). It keeps the default editor behaviour of UITypeEditor.
  /// </summary>
  public class AboutTypeEditor : UITypeEditor {
  }
}
