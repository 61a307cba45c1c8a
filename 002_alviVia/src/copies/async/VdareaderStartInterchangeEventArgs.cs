// Copied from src/nsoftware/IPWorksEDI/VdareaderStartInterchangeEventArgs.cs: the async public namespace uses VdareaderStartInterchangeEventArgs but lacked it.
using System;
namespace nsoftware.@async.IPWorksEDI {

/// <summary>
/// Read-only event data for an interchange start, filled through internal fields rather than a
/// constructor.
/// </summary>
public class VdareaderStartInterchangeEventArgs : System.EventArgs {
    internal string Charset = null;

    
    /// <summary>The value of the ISA01 element in the interchange header.</summary>
    /// <remarks>
    /// The value of the ISA01 element in the interchange header. 
    ///</remarks>
    public string Tag {
      get {
        return _Tag; 
      }
    } 	
    /// <summary>
    /// Null unless set by the reader before the event is raised.
    /// </summary>
    internal string _Tag = null;
    
    /// <summary>The value of the ISA13 element in the interchange header.</summary>
    /// <remarks>
    /// The value of the ISA13 element in the interchange header. 
    ///</remarks>
    public string ControlNumber {
      get {
        return _ControlNumber; 
      }
    } 	
    internal string _ControlNumber = null;
    
    /// <summary>The entire ISA segment.</summary>
    /// <remarks>
    /// The entire ISA segment. 
    ///</remarks>
    public string FullSegment {
      get {
        return _FullSegment; 
      }
    } 	
    internal string _FullSegment = null;

}
}
