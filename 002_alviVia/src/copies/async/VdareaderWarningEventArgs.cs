// Copied from src/nsoftware/IPWorksEDI/VdareaderWarningEventArgs.cs: the async public namespace uses VdareaderWarningEventArgs but lacked it.
using System;
namespace nsoftware.@async.IPWorksEDI {

/// <summary>
/// Warning details exposed as read-only properties; every field is internal, so values can only be
/// set within the assembly.
/// </summary>
public class VdareaderWarningEventArgs : System.EventArgs {
    internal string Charset = null;

    
    /// <summary>The warning code.</summary>
    /// <remarks>
    /// The warning code.
    ///</remarks>
    public int WarnCode {
      get {
        return _WarnCode; 
      }
    } 	
    /// <summary>
    /// Zero is the default, so a handler cannot tell an unset code from a code of zero.
    /// </summary>
    internal int _WarnCode = 0;
    
    /// <summary>A description of the warning.</summary>
    /// <remarks>
    /// A description of the warning.
    ///</remarks>
    public string Message {
      get {
        return _Message; 
      }
    } 	
    internal string _Message = null;
    
    /// <summary>The position in the file of the segment generating the error.</summary>
    /// <remarks>
    /// The position in the file of the segment generating the error.
    ///</remarks>
    public int SegmentNumber {
      get {
        return _SegmentNumber; 
      }
    } 	
    /// <summary>
    /// Defaults to zero when the reader supplies no segment position.
    /// </summary>
    internal int _SegmentNumber = 0;
    
    /// <summary>The tag corresponding to the segment generating the error.</summary>
    /// <remarks>
    /// The tag corresponding to the segment generating the error.
    ///</remarks>
    public string SegmentTag {
      get {
        return _SegmentTag; 
      }
    } 	
    internal string _SegmentTag = null;
    
    /// <summary>The error encountered while attempting to decode the input stream provided.</summary>
    /// <remarks>
    /// The error encountered while attempting to decode the input stream provided.
    ///</remarks>
    public string TechnicalErrorCode {
      get {
        return _TechnicalErrorCode; 
      }
    } 	
    /// <summary>
    /// The three error code strings are independent and each stays null unless assigned, so a
    /// handler should check each one.
    /// </summary>
    internal string _TechnicalErrorCode = null;
    
    /// <summary>The error encountered while attempting to decode the segment provided.</summary>
    /// <remarks>
    /// The error encountered while attempting to decode the segment provided.
    ///</remarks>
    public string SegmentErrorCode {
      get {
        return _SegmentErrorCode; 
      }
    } 	
    internal string _SegmentErrorCode = null;
    
    /// <summary>The error encountered while attempting to decode the element provided.</summary>
    /// <remarks>
    /// The error encountered while attempting to decode the element provided.
    ///</remarks>
    public string ElementErrorCode {
      get {
        return _ElementErrorCode; 
      }
    } 	
    internal string _ElementErrorCode = null;
    
    /// <summary>The position of the element causing the error.</summary>
    /// <remarks>
    /// The position of the element causing the error.
    ///</remarks>
    public int ElementPosition {
      get {
        return _ElementPosition; 
      }
    } 	
    /// <summary>
    /// Zero is also the default here, so it can mean the position was never set.
    /// </summary>
    internal int _ElementPosition = 0;

}
}
