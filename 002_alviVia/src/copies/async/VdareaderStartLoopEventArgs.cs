// Copied from src/nsoftware/IPWorksEDI/VdareaderStartLoopEventArgs.cs: the async public namespace uses VdareaderStartLoopEventArgs but lacked it.
using System;
namespace nsoftware.@async.IPWorksEDI {

/// <summary>
/// Carries only the loop name; the charset field is internal and not exposed to handlers.
/// </summary>
public class VdareaderStartLoopEventArgs : System.EventArgs {
    internal string Charset = null;

    
    /// <summary>The name of the loop being read.</summary>
    /// <remarks>
    /// The name of the loop being read.
    ///</remarks>
    public string Name {
      get {
        return _Name; 
      }
    } 	
    /// <summary>
    /// Null unless the reader assigns a name before raising the event.
    /// </summary>
    internal string _Name = null;

}
}
