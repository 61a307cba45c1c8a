/*
 * Performs FTP logon and connection steps for an async session. LogonAsync sends USER, waits for a
 * usable reply and branches on it, then sends PASS, an optional second USER/PASS pair when y is 1,
 * and ACCT, finally setting K. The other methods pass operation numbers to hy.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using nsoftware.IPWorksEDI;
using nsoftware.IPWorksEDI.Ediftp;
using System.Security.Principal;

#pragma warning disable 0168
#pragma warning disable 0219
#pragma warning disable 0114
#pragma warning disable 1591
namespace alviVia {
  internal sealed partial class AsyncFtpSession:Sz {

  private async Task LogonAsync() {
    if(this.dlm.Length>0) {
      await this.G("USER",this.dlm,false,false);
      // Loops while epb is empty, and also, when dlk is set, while its first character is not a
      // digit.
      do {
        await this.Kd();
        await this.JQ(false);
        this.FirePITrail(1,this.epb);
      } while(this.epb.Length==0||(this.dlk==true && !Char.IsDigit(this.epb[0])));
      if(this.epb.StartsWith("220-",System.StringComparison.Ordinal)) {
        string userName=this.dln;
        // With dln empty, the name comes from dlm up to its first "@", or all of dlm if there is
        // none.
        if(userName.Length==0) {
          int atIndex=this.dlm.IndexOf("@",System.StringComparison.Ordinal);
          if(atIndex>-1) {
            userName=JqY.UO(this.dlm,0,atIndex);
          } else{userName=this.dlm;}
        };
        await this.G("USER",userName,false,true);
      } else{
        // A hyphen after a three-digit code marks a multi-line FTP reply.
        if(this.epb[3]=='-') {
          await this.hp(false);
        } else{
          this.dlt=true;
          await this.P(true,true);
        }
      };
    };
    // PASS is sent when p is set or the reply is 331, even if p is empty.
    if(this.p.Length>0 || this.epb.StartsWith("331",System.StringComparison.Ordinal)) {
      await this.w("PASS",this.p);
    };
    if(this.y==1 && this.dln.Length>0) {
      await this.G("USER",this.dln,false,true);
      if(this.dlo.Length>0) {
        await this.w("PASS",this.dlo);
      };
    };
    if(this.dlp.Length>0) {
      await this.w("ACCT",this.dlp);
    };
    this.K=true;
  }

  private async Task OpenAsync(bool connectOnly) {
    // A connect-only open does nothing if Ay() already returns true.
    if(connectOnly) {
      if(!this.Ay()) {
        this.FirePITrail(2,"Connecting to FTP server at " + this.AI() + ":" + this.tV() + ".");
        this.be(true);
        await this.OW();
      };
    } else{
      await this.hM(connectOnly);
      await this.Y.d(false,false);
    };
  }

  private async Task RunOperationWithArgumentAsync(string argument=null) {
    // A null argument is stored as an empty string before operation 17 runs.
    this.v=argument!=null?argument:"";
    await this.hy(17);
  }

  internal async Task EW() {
    await this.hy(0);
  }

  private async Task RunOperationAsync(int operation) {
    await this.hy(operation);
  }
}}
