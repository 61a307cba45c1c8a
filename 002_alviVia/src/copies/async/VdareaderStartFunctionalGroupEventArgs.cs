// Copied from src/nsoftware/IPWorksEDI/VdareaderStartFunctionalGroupEventArgs.cs: the async public namespace uses VdareaderStartFunctionalGroupEventArgs but lacked it.
using System;
namespace nsoftware.@async.IPWorksEDI {

/// <summary>
/// Read-only event data for a functional group start; the public properties have no setters, so
/// only code inside the assembly can fill the internal backing fields.
/// </summary>
public class VdareaderStartFunctionalGroupEventArgs : System.EventArgs {
    internal string Charset = null;

    
    /// <summary>The value of the GS01 element in the functional group header.</summary>
    /// <remarks>
    /// The value of the GS01 element in the functional group header.
    ///</remarks>
    public string Tag {
      get {
        return _Tag; 
      }
    } 	
    /// <summary>
    /// Stays null until the reader assigns it, so a handler may see null here.
    /// </summary>
    internal string _Tag = null;
    
    /// <summary>The value of the GS06 element in the functional group header.</summary>
    /// <remarks>
    /// The value of the GS06 element in the functional group header.
    ///</remarks>
    public string ControlNumber {
      get {
        return _ControlNumber; 
      }
    } 	
    internal string _ControlNumber = null;
    
    /// <summary>The entire GS segment.</summary>
    /// <remarks>
    /// The entire GS segment.
    ///</remarks>
    public string FullSegment {
      get {
        return _FullSegment; 
      }
    } 	
    internal string _FullSegment = null;

}
}
