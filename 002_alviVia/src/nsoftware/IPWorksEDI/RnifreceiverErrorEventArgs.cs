using System;
using System.ComponentModel;
using System.Resources;
using nsoftware.IPWorksEDI;
namespace nsoftware.IPWorksEDI{
  public class RnifreceiverErrorEventArgs : EventArgs {

    /// <summary>
    /// Set only inside this assembly.
    /// </summary>
    internal string Charset = null;
    /// <summary>
    ///   The numeric IPWorks EDI error code.
    /// </summary>
    /// 
    ///  <remarks>
    ///    <para>The IPWorks EDI error code is a positive non-zero number which is one of the IPWorks EDI error message for each component.</para>
    ///  </remarks>
    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }  
    /// <summary>
    /// Stays zero until set internally.
    /// </summary>
    internal int _ErrorCode = 0;
    
    /// <summary>
    ///   The IPWorks EDI error message.
    /// </summary>
    /// 
    ///  <remarks>
    ///    <para>What it says.</para>
    ///  </remarks>
    public string Description {
      get {
        return _Description;
      }
    }  
    /// <summary>
    /// Stays null until set internally.
    /// </summary>
    internal string _Description = null;
    
  }
}
