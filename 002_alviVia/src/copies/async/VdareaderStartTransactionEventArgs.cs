// Copied from src/nsoftware/IPWorksEDI/VdareaderStartTransactionEventArgs.cs: the async public namespace uses VdareaderStartTransactionEventArgs but lacked it.
using System;
namespace nsoftware.@async.IPWorksEDI {

/// <summary>
/// Read-only event data for a transaction start; Tag and Code are documented with the same example
/// element, so they may hold the same value.
/// </summary>
public class VdareaderStartTransactionEventArgs : System.EventArgs {
    internal string Charset = null;

    
    /// <summary>The value of the transaction header tag element (e.g., ST01 for ANSIX12).</summary>
    /// <remarks>
    /// The value of the transaction header tag element (e.g., ST01 for ANSIX12).
    ///</remarks>
    public string Tag {
      get {
        return _Tag; 
      }
    } 	
    /// <summary>
    /// Like the other string fields, this defaults to null when not assigned.
    /// </summary>
    internal string _Tag = null;
    
    /// <summary>The value of the transaction header control number element (e.g., ST02 for ANSIX12).</summary>
    /// <remarks>
    /// The value of the transaction header control number element (e.g., ST02 for ANSIX12).
    ///</remarks>
    public string ControlNumber {
      get {
        return _ControlNumber; 
      }
    } 	
    internal string _ControlNumber = null;
    
    /// <summary>The value of the transaction header code element (e.g., ST01 for ANSIX12).</summary>
    /// <remarks>
    /// The value of the transaction header code element (e.g., ST01 for ANSIX12).
    ///</remarks>
    public string Code {
      get {
        return _Code; 
      }
    } 	
    /// <summary>
    /// Kept in its own field, separate from the tag, even where both describe the same header
    /// element.
    /// </summary>
    internal string _Code = null;
    
    /// <summary>The entire ST segment (e.g., ST for ANSIX12).</summary>
    /// <remarks>
    /// The entire ST segment (e.g., ST for ANSIX12).
    ///</remarks>
    public string FullSegment {
      get {
        return _FullSegment; 
      }
    } 	
    internal string _FullSegment = null;

}
}
