/*
 * Runs the base receiver engine over two mail clients. tU connects popClient with the configured
 * host and port and selects the last message, and fy loads that message into base state. fe builds
 * the reply through H and ConfigureSmtp and hands it to smtpClient. Host, port, address and
 * credential strings live in public fields, set directly, by accessor methods or by the named
 * settings in TO, and ConfigureSmtp copies the SMTP ones into smtpClient right before each send.
 * Client callbacks are forwarded to the BLx owner when there is one, and fT rebuilds both clients
 * with default values.
 */
using System;

using nsoftware.IPWorksEDI;
using nsoftware.IPWorksEDI.email;
using nsoftware.IPWorksEDI.eancom;

namespace alviVia {
  internal sealed class SyncAs1ReceiverEngine: SyncAs2ReceiverEngine, eNM, eNw, eNd
  {
    private eLL popClient = null;
    private eLY smtpClient = null;
    private BLx owner = null;

    public string xxy = ""; //From address.
    public string g = ""; //To address.
    public string p = ""; //Reply to address
    public string b = ""; //POP3 host.
    public string xxz = ""; //SMTP host.
    public string R = ""; //SMTP user.
    public string J = ""; //SMTP password.
    public int  xya= 110; //POP3 port.
    public int G = 25; //SMTP port.
    
    /// <summary>
    /// owner is kept only when md is a BLx; otherwise every forwarder below does nothing. If
    /// popClient.Of throws, smtpClient.Of is skipped as well, and the exception is ignored.
    /// </summary>
    public SyncAs1ReceiverEngine(object md, object lo) : base(new Bwt(), lo) {
      if (md is BLx)
      {
        owner = (BLx)md;
      }
      popClient = new eLL(this, lo);
      smtpClient = new eLY(this, lo);
      try {
        popClient.Of(3);
        smtpClient.Of(3);
      }
      catch (ewr) {}
      this.yao = "";
      this.bc = "";
      this.bb = "";
      this.h =  true;
    }

    /// <summary>
    /// Rebinding to a BLx owner happens before the base class sees md; a non-BLx md leaves the
    /// previous owner in place.
    /// </summary>
    public  override void xA(object md)
    {
        if (md is BLx) {
            owner = (BLx)md;
        }
        base.xA(md);
    }
    
    public  override void fy() {
      // The message loaded in popClient feeds the base engine: RM is wrapped into base.t and RB
      // goes to hi. g and p take the values Rd and RN return, the same ones q() and tw() expose,
      // which H later hands to smtpClient.
      popClient.E();
      base.t = new BSK(popClient.RM());
      this.hi(popClient.RB());
      g = popClient.Rd();
      p = popClient.RN();
    }

    public void t() {
      popClient.M();
    }

    public bool H() {
      if (!xzg.n() && !xzg.S()) {
        xzg.w();
        xzg.L();
      }
      // An empty xzf means no reply: false is returned before smtpClient is touched, so fe and xK
      // send nothing.
      if (xzf.Equals("")) {
        if (ci(SyncAs2ReceiverEngine.m)) xzg.n(".log", "No response was requested. Finished!");
        return false;
      }
      try {
        // p is passed to Ud and g to Uh, as captured by fy or set through xe and xy.
        smtpClient.Ud(p);
        smtpClient.Uh(g);
        smtpClient.Uv("Message Disposition Notification for " + this.ac());
        smtpClient.OS("*");
        smtpClient.Ux(xzh.j());
        smtpClient.Up(xzh.w());
        if (ci(SyncAs2ReceiverEngine.m)) {
          xzg.n(".log", "---BEGIN RESPONSE---\r\n");
          xzg.n(".log", "From: " + p + "\r\n");
          xzg.n(".log", "To: " + g + "\r\n");
          xzg.n(".log", "Subject: Message Disposition Notification for " + this.ac() + "\r\n");
          xzg.n(".log", "<Note: this is not the complete list of SMTP headers.>");
          xzg.n(".log", "\r\n\r\n");
          xzg.i(".log", xzh.w());
          xzg.n(".log", "\r\n---END RESPONSE---\r\n");
        }
      }
      catch (ewr e) {
        if (ci(SyncAs2ReceiverEngine.m)) xzg.n(".log", "\r\n\r\nFAILURE: " + e.P());
        if (ci(SyncAs2ReceiverEngine.T)) xzg.n(".err", "FAILURE: " + e.P());
        throw (e);
      }
      return true;
    }

    private void ConfigureSmtp() {
      // With no SMTP host set, xxy is passed as the host instead. User and password are not passed
      // at all when empty.
      if (!xxz.Equals("")) //SMTP Host.
        smtpClient.UK(xxz);
      else
        smtpClient.UK(xxy); //Still pass 
      smtpClient.Ur(G);
      if (!R.Equals("")) //SMTP User.
        smtpClient.UA(R);
      if (!J.Equals("")) //SMTP Password.
        smtpClient.Ue(J);
      // The value popClient.UI() returns through fm is copied into smtpClient before each send.
      smtpClient.Oh(this.fm());
    }
    
    public  override void fe() {
      // Any ewr from building or sending is held, so nn runs whenever ybe is set, with null on
      // success, before the error is rethrown.
      ewr e = null;
      try {
        if (this.H()) {
          this.ConfigureSmtp();
          smtpClient.vU();
        }
      } catch(ewr ex) {
          e = ex;
      }
      if (this.ybe != null) {
        nn(e);
      } 
      if (e != null) {
        throw e;
      }
      
    }
    
    public void xK( string s ) { //Parse some of the config strings during send.
      // Calling H here also sets the reply fields and may log, so s reaches smtpClient.Y only when
      // a reply was requested.
      if( H() )
        smtpClient.Y( s );
    }

    public void xI( string s ) {//Send message.
      ConfigureSmtp();
      smtpClient.C(s);
    }

    protected internal override string fl() {
      return g;
    }

    protected internal override string fN() {
      return p;
    }

    public void FireError( int code, string description ) {
      if( this.owner != null )
        owner.FireError( code, description );
    }

    public void FireConnectionStatus( string connectionEvent, int statusCode, string description ) {
      if( this.owner != null )
        owner.FireConnectionStatus( connectionEvent, statusCode, description );
    }

    /// <summary>
    /// Each named setting reads when a.Or() is true and returns the current value as text;
    /// otherwise it stores the new value and returns an empty string. Names not listed go to
    /// base.TO.
    /// </summary>
    protected internal override string TO(ewq a)
    {
        if (a.S("AcceptAnyServerCert") || a.S("AcceptAnySSLServerCert"))
        {
            // Reading returns popClient's value alone, while writing applies a.Op() to both
            // clients.
            if (a.Or())
            {
                return popClient.OE().ToString();
            }
            popClient.Un(a.Op());
            smtpClient.Un(a.Op());
        }
        else if (a.S("SMTPPort"))
        {
            if (a.Or())
            {
                return G.ToString();
            }
            // Host, port and credential settings only store fields; they reach the clients when
            // ConfigureSmtp or tU next runs, e.g. setting SMTPPort changes G for the next send.
            G = a.Oh();
        }
        else if (a.S("POPPort"))
        {
            if (a.Or())
            {
                return this.xya.ToString();
            }
            this.xya = a.Oh();
        }
        else if (a.S("SMTPServer"))
        {
            if (a.Or())
            {
                return this.xxz;
            }
            this.xxz = a.OJ();
        }
        else if (a.S("POPServer"))
        {
            if (a.Or())
            {
                return this.b;
            }
            this.b = a.OJ();
        }
        else if (a.S("SMTPUser"))
        {
            if (a.Or())
            {
                return this.R;
            }
            this.R = a.OJ();
        }
        else if (a.S("SMTPPassword"))
        {
            if (a.Or())
            {
                return this.J;
            }
            this.J = a.OJ();
        }
        else if (a.S("SMTPAuthMechanism"))
        {
            // Auth mechanism and proxy scheme go straight to smtpClient, so fT, which builds new
            // clients, discards them.
            if (a.Or())
            {
                return smtpClient.R().ToString();
            }
            smtpClient.Or(a.Oh());
        }
        else if (a.S("SMTPProxyAuthScheme"))
        {
            if (a.Or())
            {
                return smtpClient.UA().ToString();
            }
            smtpClient.Of(a.Oh());
        }
        else if (a.S("DetachedSignature"))
        {
            if (a.Or())
            {
                return this.xyq.ToString();
            }
            this.xyq = a.Op();
        }
        else if( a.S("SMTPUseIPv6") )
        {
          if( a.Or() ) {
            return smtpClient.EO().ToString();
          }
          smtpClient.ng( a.Op() );
        }
        else if( a.S("POPUseIPv6") )
        {
          if( a.Or() ) {
            return popClient.EO().ToString();
          }
          popClient.ng( a.Op() );
        }
        else
        {
            return base.TO(a);
        }
        return "";
    }
    public override void xW(string s) {//Sets some Mail configurations such as server and port.
      popClient.Oh(s);
    }

    public override string fm() {
      return popClient.UI();
    }
    public void xy( string s ) {
      g =  s;
    }
    public string o() {
      return g;
    }
    public void xe( string s ) {
      p = s;
    }
    public string C() {
      return p;
    }
    public string M() { //message string.
      return popClient.RV();
    }
    public int B() { //Message count.
      return popClient.Ri();
    }
    public string k() { //Message id at position X, where X is set using MessageIndex.
      return popClient.Rc();
    }
    public string q() { //Message sender, at row X, where X is set using MessageIndex.
      return popClient.Rd();
    }
    public string n() { //Message subject, at row X, where X is set using MessageIndex.
      return popClient.RE();
    }
    public void xl( int index ) { //MessageIndex.
      popClient.P( index );
    }
    public int i() { //Message size, at row X, where X is set using MessageIndex.
      return popClient.RQ();
    }
    public string z() { //Header.
      return popClient.RJ();
    }
    public int tv() {
      return popClient.Rx();
    }
    public string tt() { //From date.
      return popClient.Rp();
    }
    public string tx() { //Message attachment, at row X, where X is set using MessageIndex.
      return popClient.RK();
    }
    public string tw() { //Message sender email address (unlike q(), which returns the actual "From" tag.
      return popClient.RN();
    }
    public string tG() { //Message content type.
      return popClient.RR();
    }
    public void xN( string p ) {
      popClient.D(p);
    }
    public string tp() {
      return popClient.Rl();
    }
    public void xm( string s ) {
      popClient.M(s);
    }
    public string tH() { //Message recipient email list.
      return popClient.RO();
    }

    public void tU() { //Get POP3 messages.
      // With no POP host set, xxy is used as the host. After vT, a count above zero selects the
      // last message, the index equal to the count, and calls M; with zero messages nothing is
      // selected.
      if (!this.b.Equals(""))
        popClient.t(b);
      else
        popClient.t(this.xxy); //Still try by passing email address.
      popClient.H(this.xya);
      popClient.vT();
      int ccc = popClient.Ri();
      if (ccc > 0) {
        popClient.P(ccc);
        popClient.M();
      }
    }

    public override void fT() { //Reset.
      // Base state resets first. Both clients are rebuilt from vdz, so settings applied directly
      // to the old clients are lost, while owner is kept.
      base.fT();
      this.xxy = ""; //From address.
      this.g = ""; //To address.
      this.p = ""; //Reply to address
      this.b = ""; //POP3 host.
      this.xxz = ""; //SMTP host.
      this.R = ""; //SMTP user.
      this.J = ""; //SMTP password.
      this.xya = 110; //POP3 port.
      this.G = 25; //SMTP port.
      popClient = new eLL(this, this.vdz);
      smtpClient = new eLY(this, this.vdz);
      try {
        popClient.Of(3);
        smtpClient.Of(3);
      }
      catch (ewr) {}
      this.yao = "";
      this.bc = "";
      this.bb = "";
      this.h =  true;
    }
    
    public void to() { //POP3 disconnect.
      this.popClient.vZ();
    }
    public bool tJ() {
      return popClient.vJ();
    }

    public void xT( bool p ) {
      this.popClient.OW(p);
    }

    public void ts() {
      popClient.B();
    }
    public string td() {
      return this.xxy;
    }
    public void xO( string s ) {
      this.xxy = s;
    }
    public override void TN( bool p) { //Set trace flags, to tell messages that they should dump trace messages.
      base.TN( p );
      if( this.popClient != null )
        this.popClient.TN(p);
      if( this.smtpClient != null )
        this.smtpClient.TN(p);
    }
    public void FireHeader( string name, string value ) {
      if( this.owner != null )
        owner.FireHeader( name, value );
    }
    /// <summary>
    /// Message-list and expand callbacks are accepted and ignored.
    /// </summary>
    public void n( int index, string s ) {
    }

    public void FireMessageList( int index, string s, int x) {
    }

    public void FireExpand( string s ) {
    }

    public void FirePITrail( int direction, string s ) {
      if (this.owner != null) {
        owner.FirePITrail(direction, s);
      }
    }
    
    public void tr() {
      if (this.owner != null) {
        owner.FireStartTransfer();
      }
    }

    /// <summary>
    /// Only the byte count is forwarded; direction and percent are dropped, as in the FireTransfer
    /// overload below.
    /// </summary>
    public void E( int direction, long x, int percent ) {
      if( this.owner != null ) {
        owner.FireTransfer( x );
      }
    }
    
    public void FireTransfer( int direction, long x, int percent, byte[] data, bool eol ) {
      if( this.owner != null ) {
        owner.FireTransfer( x );
      }
    }
    public void tC() {
      if (this.owner != null) {
        owner.FireEndTransfer();
      }
    }

    public void FireSSLStatus( string s ) {
      if( this.owner != null )
        owner.FireSSLStatus( s );
    }

    public void FireSSLServerAuthentication( byte[] CertEncoded, string CertSubject, string CertIssuer, string Status, bool[] Accept ) { 
      if( this.owner != null )
        owner.FireSSLServerAuthentication( CertEncoded, CertSubject, CertIssuer, Status, Accept ); 
    }

    
    public void xv( etK x ) {
      if( this.popClient != null ) {
        this.popClient.UV( x );
      }
      if( this.smtpClient != null )
        this.smtpClient.UV( x );
    }

    public etK ty() {
      // popClient's value is preferred; smtpClient's is read only when popClient is null.
      if( this.popClient != null ) {
        return popClient.OM();
      }
      else if( this.smtpClient != null )
        return smtpClient.OM();
      else
        return null;
    }

    /// <summary>
    /// The certificate goes to both clients, but fO reads it back from popClient alone.
    /// </summary>
    public override void xQ( etP certificate ) {
      popClient.OJ( certificate );
      smtpClient.OJ( certificate );
    }
    public override etP fO() {
      return popClient.UW();
    }

    public etP tM() {
      return popClient.UK();
    }

    public int te() {
      return popClient.UA();
    }

    public void xU( int value ) {
      popClient.Of( value );
      smtpClient.Of( value );
    }

    protected internal override BhJ fv() {
        // Passes o() and C(), that is the current g and p, to the base R.
        return base.R(o(), C());
    }
  }
}
