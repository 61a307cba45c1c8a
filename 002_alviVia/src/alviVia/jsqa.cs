/*
 * Private wrappers let JSq's overrides call the base class's reset, setting-lookup and connect
 * methods.
 */
using System.Timers;

namespace alviVia
{
internal sealed partial class JSq : AsyncSshClient

{
   #region Methods

   private System.Threading.Tasks.Task BaseReset() => base.U(); 

   private System.Threading.Tasks.Task<string> BaseConfig( Jqu setting) => base.U( setting); 

   private System.Threading.Tasks.Task BaseConnect() => base.d(); 

   #endregion

}

}
