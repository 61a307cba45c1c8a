/*
 * Holds the configuration and per-message state of an ebMS-style messaging component. Most members
 * are getter/setter pairs over private fields. Some setters turn short algorithm names into XML
 * Encryption URIs and pass them to the JwP helper in hjt. The constructor links JeC (hjg) to JwP.
 * vE applies a numbered profile by calling setters in a fixed order, BG checks the certificates
 * profile 3 needs, and Km puts the fields back to their defaults. la turns internal error codes
 * into ebMS error entries in hiy, and lJ fires those entries and raises them. lE, Be and BJ move
 * stored attachment files when the folder name derived from placeholders changes.
 */
using System;

namespace alviVia
{
  using alviVia;
  internal abstract partial class JJw : hi, Jeu, Jgh
  {
    #region Constructor
    /// <summary>
    /// componentName is kept in v. hjt is built with the context and then given hjg through gx, so
    /// hjg must exist before hjt is wired. Profile number hxl starts at 0, which applies no profile
    /// settings.
    /// </summary>
    public JJw(string componentName, object owner, object context) : base(owner, context)
    {
      this.v = componentName;
      this.hjg = new JeC(this);
      this.hjt = new JwP(this, context);
      this.hjt.gx(this.hjg);
      this.pu("1.1");
      this.py("IPWorks EDI " + componentName + " Component - www.nsoftware.com");  
      // Km restores hxl, y and hij to these same values. It does not touch hkg.
      this.hxl = 0;
      this.y = "eb3";
      this.hij = "soapenv";
      this.hkg = false;
    }
    #endregion
    #region Properties

    /// <summary>
    /// hkb starts at 4 from its field initializer. Km does not reset it.
    /// </summary>
    public int M() 
    {
      return hkb;
    }

    public void n(int value)
    {
      this.hkb = value;
    }

    public string w() 
    {
      return hiq;
    }

    public void S(string value)
    {
      hiq = value;
    }

    public string B() 
    {
      return hir;
    }

    public void g(string value)
    {
      hir = value;
    }

    public string D() 
    {
      return his;
    }

    public void q(string value)
    {
      his = value;
    }

    public string k() 
    {
      return hit;
    }

    public void a(string value)
    {
      hit = value;
    }

    public string i() 
    {
      return hiu;
    }

    public void E(string value)
    {
      hiu = value;
    }

    public string n() 
    {
      return this.tv;
    }

    public void X(string value)
    {
      this.tv = value;
    }

    public int R()
    {
      // Reports how many entries hka holds. H and S use this count as their bounds.
      return this.hka.Count;
    }

    public void t(int count)
    {
      this.hka.n(count);
    }

    public string H(int index)
    {
      // An index out of range gives an empty string instead of throwing. For example, with two
      // entries both H(2) and H(-1) return "".
      return (index >= 0 && index < this.hka.Count) ? (string)this.hka[index]: "";
    }

    public void S(int index, string value)
    {
      // A write outside 0..Count-1 is silently ignored, so t must first size hka before S(index,
      // value) has any effect.
      if (index >= 0 && index < this.hka.Count)
      {
        this.hka.k(value, index);
      }
    }

    public void D(bool value)
    {
      hjz = value;
    }

    public bool V()
    {
      return hjz;
    }

    public bool u()
    {
      return hjx;
    }

    public void M(bool value)
    {
      hjx = value;
    }

    public bool z()
    {
      return hjw;
    }     

    public void P(bool value)
    {
      hjw = value;
    }      

    public bool GM() 
    {
      return hjv;
    }

    public void z(bool value) 
    {
      hjv = value;
    }  

    public int GG() 
    {
      return F;
    }

    public void vb(int value) 
    {
     F = value;  
    }

    public int Gw() 
    {
      return hju;
    }

    public void vv(int value) 
    {
     hju = value;  
    }

    public string GB() 
    {
      return te;
    }

    public void vl(string value) 
    {
      // The value is always stored in te, which defaults to "all". It is forwarded to hjt through
      // ga only when wx(), which returns hjt, is not null.
      te = value;
      if(this.wx() != null)
        hjt.ga(value);
    }      

    public string GD() 
    {
      // This value is not cached in a field. Each call reads it from hjg.cn().
      return hjg.cn();
    }

    public void vO(string value) 
    {
      this.hic = value;
    }          

    public string Gk() 
    {
      return hic;
    }  

    public void vn(string value) 
    {
      this.ty = value;
    }

    public string Gy() 
    {
      return this.ty;
    }  

    public int Gi() 
    {
      return A;
    }

    public void vS(int value) 
    {
      A = value;  
    }

    public string GO() 
    {
      return hie;
    }

    public void vI(string value) 
    {
      hie = value;  
    }

    public void vK(string value) 
    {
     hih = value;  
    }

    public string Ge() 
    {
      return hih;
    }

    public string GJ() 
    {
      return s;
    }

    public void vW(string value) 
    {
     s = value;  
    }

    public void vg(string value) 
    {
     this.d = value;  
    }

    public string GQ() 
    {
     return this.d;  
    }
    
    public Joi Gn() 
    {
      return this.hjd;
    }      

    public No GT() 
    {
      return this.hjc; 
    }

    public void vy(No value) 
    {
      hjc = value;
    }      

    public string Gf() 
    {
      return this.tp; 
    }

    public void vr(string value) 
    {
      this.tp = value;
      // The raw text is stored first and then parsed with oB. If the ebMS UserMessage MessageId
      // path exists, its text is copied into tH through vU, so Gh then returns that id. If the
      // path is absent, tH keeps its previous value.
      oB xml = new oB(null, ((JY)this).k()); 
      xml.ik(true);
      xml.iQ(this.tp); 
      if(xml.iz("/Envelope/Header/Messaging/UserMessage/MessageInfo/MessageId"))
      {
        xml.Bi("/Envelope/Header/Messaging/UserMessage/MessageInfo/MessageId");
        vU(xml.yf());
      }

    }      

    public string Gh() 
    {
      return this.tH;
    }

    public void vU(string value) 
    {
      tH = value;
    }      

    public int Gs() 
    {
      return this.hik;
    }

    public void vf(int value) 
    {
      this.hik = value;
    }  

    public Jee Gp() 
    {
      return this.hxw;
    }

    public void vq(Jee value) 
    {
      this.hxw = value;
    }      

    public Jee GR() 
    {
      return this.hiv;
    }

    public void vJ(Jee value) 
    {
      this.hiv = value;
    }    

    public No Gl() 
    {
      return this.c;
    }

    public void vc(No value) 
    {
      this.c = value;
    }      
     
    public string GV() 
    {
      return this.tC;
    }

    public void va(string value) 
    {
      this.tC = value;  
    }

    public void vE(int value) 
    {
      // Only 0 to 3 are accepted. Any other value throws error 1219 before hxl changes.
      if(value != 0x00 && value != 0x01 && value != 0x02 && value != 0x03)
      {
        throw new Jqo(1219, "Invalid profile value: " + value);
      }

      // Profile 0 only records the number. Settings applied earlier by profile 1, 2 or 3 stay as
      // they are, because nothing here undoes them.
      this.hxl = value;      

      if(value == 1)
      {
        // Profile 1 sets A to 1, enables hjr, selects AES128GCM for hie, sets hii, and uses SHA256
        // in all four digest and signature slots (tM, hih, J, s).
        this.vS(1);
        lI(true);
        this.vI("AES128GCM");
        this.hii = true;  
        this.ll("SHA256");
        this.vK("SHA256");
        this.lg("SHA256");
        this.vW("SHA256");
      }

      if(value == 2)
      {
        // Profile 2 repeats profile 1 except for hii. It also calls OI and OK with true and sets
        // hju and F to 1.
        this.vS(1);
        this.lI(true);
        this.vI("AES128GCM");
        this.OI(true);
        this.OK(true);
        this.ll("SHA256");
        this.vK("SHA256");
        this.lg("SHA256");
        this.vW("SHA256");
        this.vv(1);
        this.vb(1);
      } 

      if(value == 3) //bdew
      {
        this.vS(1);
        this.lI(true);
        this.OI(true);
        this.vI("AES128GCM");
        this.OK(true);
        // ll uses a short name, so it is normalised through hjt and stored uppercased. The three
        // RSA and SHA256 digest slots set by the other profiles are left as they were.
        this.ll("ECDSA-SHA256");
        this.vv(0);
        this.vb(3);
        this.lW(true);
        // The empty string matches none of ly's aliases, so G, the key transport setting, becomes
        // "".
        this.ly("");
        // Key agreement, key derivation and the digest for derivation are set to their full URIs
        // here. BG later requires matching certificates whenever hxl is 3.
        this.lr("http://www.w3.org/2009/xmlenc11#ECDH-ES");       
        this.lU("http://www.w3.org/2009/xmlenc11#ConcatKDF");
        this.lf("http://www.w3.org/2001/04/xmlenc#sha256"); 
      }
    }

    public int Gu() 
    {
      return hxl;
    }

    public Joi GA() 
    {
      return this.hix;
    }

    public Joi Gx() 
    {
      return this.hiy;
    }

    public string Gc() 
    {
      return hil;
    }

    public void vX(string value) 
    {
      this.hil = value;
      this.hin = true;
    }

    public string Gz() 
    {
      return this.him;
    }

    public void vt(string value) 
    {
      this.him = value;
    }

    public Joi wM() 
    {
      return this.hiw;
    } 


    public JeM wG() 
    {
      return this.hja;
    }

    public JeM ww() 
    {
      return this.hiz;
    }

    public void vH(JeM value) 
    {
      this.hiz = value;
    }

    public string wB() 
    {
      return this.ts;
    }

    public void vD(string value) 
    {
      this.ts = value;
    }

    public string wD() 
    {
      return this.td;
    }

    public void vM(string value) 
    {
      this.td = value;
    }

    public string wk() 
    {
      return this.tr;
    }

    public void vP(string value) 
    {
      this.tr = value;
    }

    public string wy() 
    {
      return this.tU;
    }

    public void vz(string value) 
    {
      this.tU = value;
    }

    public string wi() 
    {
      return this.tJ;
    }    

    public void lb(string value) 
    {
      this.tJ = value;
    }

    public string wO() 
    {
      return this.to;
    }    

    public void lv(string value)
    {
      this.to = value;
    }

    public string we() 
    {
      return this.tM;
    }    

    public void ll(string value)
    {     
      bool isName = !value.StartsWith("http://", StringComparison.Ordinal);      
      hjt.pq(value);
      // The stored name always comes back from hjt.Eq() after pq, not from the raw input. A URI
      // input is therefore kept exactly as the helper reports it.
      string name = hjt.Eq(); 
      
      if(isName)
      {       
        // KW gets the index just past the first '#'. With no '#', IndexOf returns -1 and the index
        // is 0. The uppercase test and the 4 passed below use the length of the "RSA-" prefix. For
        // example, a helper result "RSA-SHA256" ends up as "SHA256".
        name = JqY.KW(name, name.IndexOf("#", StringComparison.Ordinal) + 1);      
        name = name.ToUpper(System.Globalization.CultureInfo.InvariantCulture);   
        
        if(name.StartsWith("RSA-", StringComparison.Ordinal))
        {
         name = JqY.KW(name, 4);
        }
      }  

      this.tM = name;
    }

    public void lO(No value) 
    {
      this.h = value;
    }

    public No wJ() 
    {
      return this.h;
    }

    public byte[] wQ() 
    {
      return this.hjj;
    }

    public void ln(byte[] value)
    {
      // hji is cleared first, so an empty array leaves it null. A null input is replaced by JY.bil
      // before the length test. Only a non-empty array is wrapped in a new JaB.
      this.hji = null; 
      if(value == null)
      {
        value = JY.bil; 
      }
      if(value.Length > 0)
      {
        this.hji = new JaB(value);
      }
    }
    
    public string wn()
    {
      return Ya.j(this.hjk); 
    }
    
    public void lS(string value) 
    {
      Ya.S(this.hjk, value); 
    }      

    public int wT() 
    {
      return this.hjq;
    }

    public bool wf() 
    {
      return this.hjr;
    }

    public void lI(bool value) 
    {
      this.hjr = value;
    }       

    public bool wh() 
    {
      return this.hjs;
    }

    public void lK(bool value) 
    {
      this.hjs = value;
    }      

    public bool ws() 
    {
      return this.hjy;
    }

    public void lW(bool value) 
    {
      this.hjy = value;
    }            

    public string wp() 
    {
       return this.J;
    }

    public void lg(string value)
    {
      this.J = value;
    }      

    public string wR() 
    {
       return this.G;
    }

    public void ly(string value)
    {
      // Known short names are mapped to XML Encryption key transport or key wrap URIs, compared
      // through JqY.KQ. Any other value, including a full URI or "", is stored unchanged in G.
      if(JqY.KQ(value, "RSA-v1.5")) 
      {
        value = "http://www.w3.org/2001/04/xmlenc#rsa-1_5";
      }
      else if(JqY.KQ(value, "RSA-OAEP"))
      {
        value = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
      }
      else if(JqY.KQ(value, "RSA-OAEP-XMLENC11"))
      {
        value = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
      }
      else if(JqY.KQ(value, "kw-aes128"))
      {
        value = "http://www.w3.org/2001/04/xmlenc#kw-aes128";
      }
      else if(JqY.KQ(value, "kw-aes256"))
      {
        value = "http://www.w3.org/2001/04/xmlenc#kw-aes256";
      }
      else if(JqY.KQ(value, "kw-aes192"))
      {
        value = "http://www.w3.org/2001/04/xmlenc#kw-aes192";
      }

      this.G = value;
    }

    public string wl() 
    {
       return this.p;
    }    

    public void lr(string value)
    {      
        // Known aliases become key agreement URIs. Then the helper receives the value through gC,
        // and p stores what hjt.k() reports, not the input itself.
        if(JqY.KQ(value, "ECDH-ES")) 
        {
            value = "http://www.w3.org/2009/xmlenc11#ECDH-ES";
        }
        else if(JqY.KQ(value, "DH"))
        {
            value = "http://www.w3.org/2001/04/xmlenc#dh";
        } 
        else if(JqY.KQ(value, "DH-ES"))
        {
            value = "http://www.w3.org/2009/xmlenc11#dh-es";
        } 
      
      hjt.gC(value);
      this.p = hjt.k();
    }

    public string wV() 
    {
       return this.hif;
    }

    public void lU(string value)
    {
      // Unlike lr, the mapped value is stored as given after forwarding it to hjt.gm.
      if(JqY.KQ(value, "ConcatKDF")) 
      {
        value = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
      }
      else if(JqY.KQ(value, "pbkdf2"))
      {
        value = "http://www.w3.org/2009/xmlenc11#pbkdf2";
      }
      
      hjt.gm(value);
      this.hif = value;
    }

    public string wu() 
    {
       return this.hig;
    }    

    public void lf(string value)
    {
      // A name that is not a URI is resolved by looking it up with JLB into a JoP, whose F()
      // supplies the value that gets forwarded and stored.
      if(!value.StartsWith("http://", StringComparison.Ordinal))
      {
        JoP algorithm = new JoP();
        JLB lookup = new JLB(null, new object());
        lookup.j(value, algorithm);
        value = algorithm.F(); 
      }
      
      hjt.ge(value);
      this.hig = value;
    }

    public JeC wA()
    {
      return this.hjg;
    }

    public JwP wx()
    {
      return this.hjt; 
    }
    #endregion  

    #region Methods

    #region Public Methods
    
    #region Do Methods

    [System.Runtime.CompilerServices.AsyncStateMachine(typeof(JJw.gWW))]
    public override System.Threading.Tasks.Task U()
    {
      // This method and the other Task-returning methods below work the same way. Each builds its
      // state machine type, stores this instance and the arguments in it, sets its state to -1,
      // starts it and returns its task. The work itself runs in the named type (gWW here).
      var stateMachine = new gWW();
      stateMachine.v = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
      stateMachine.hkk = this;
      stateMachine.n = -1;
      stateMachine.v.Start(ref stateMachine);
      return stateMachine.v.Task;
    }

    [System.Runtime.CompilerServices.AsyncStateMachine(typeof(JJw.gWi))]
    public System.Threading.Tasks.Task C(string first, string second)
    {
      var stateMachine = new gWi();
      stateMachine.hkl = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
      stateMachine.a = this;
      stateMachine.v = first;
      stateMachine.t = second;
      stateMachine.f = -1;
      stateMachine.hkl.Start(ref stateMachine);
      return stateMachine.hkl.Task;
    }

    [System.Runtime.CompilerServices.AsyncStateMachine(typeof(gWt))]
    public System.Threading.Tasks.Task t(string first, string second, string third)
    {
      var stateMachine = new gWt();
      stateMachine.v = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
      stateMachine.a = this;
      stateMachine.hkm = first;
      stateMachine.t = second;
      stateMachine.x = third;
      stateMachine.G = -1;
      stateMachine.v.Start(ref stateMachine);
      return stateMachine.v.Task;
    }
    #endregion

    #endregion

    #region Protected Methods

    #region Do Methods

    [System.Runtime.CompilerServices.AsyncStateMachine(typeof(JJw.gWm))]
    protected internal System.Threading.Tasks.Task lq(JeM data)
    {
      var stateMachine = new gWm();
      stateMachine.k = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
      stateMachine.b = this;
      stateMachine.I = data;
      stateMachine.a = -1;
      stateMachine.k.Start(ref stateMachine);
      return stateMachine.k.Task;
    }

    [System.Runtime.CompilerServices.AsyncStateMachine(typeof(gWZ))]
    protected internal override System.Threading.Tasks.Task<string> U(Jqu input)
    {
      var stateMachine = new gWZ();
      stateMachine.k = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<string>.Create();
      stateMachine.s = this;
      stateMachine.hkw = input;
      stateMachine.Y = -1;
      stateMachine.k.Start(ref stateMachine);
      return stateMachine.k.Task;
    }


    /// <summary>
    /// Logs the message at level 0 and throws 1220. la maps 1220 to the ebMS DecompressionFailure
    /// error EBMS:0303.
    /// </summary>
    private void wc() 
    {      
      string message = "Bad GZIP format.";
      j(0, message);
      throw new Jqo(1220, message);
    }

    [System.Runtime.CompilerServices.AsyncStateMachine(typeof(JJw.gih))]
    protected internal virtual System.Threading.Tasks.Task wz()
    {
      var stateMachine = new gih();
      stateMachine.s = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
      stateMachine.hkz = this;
      stateMachine.k = -1;
      stateMachine.s.Start(ref stateMachine);
      return stateMachine.s.Task;
    }

    /// <summary>
    /// Clears the state of one received message: four strings, the error list hiy, both JeM buffers
    /// and hje. Km repeats the same resets as part of its full reset.
    /// </summary>
    protected internal virtual void yW()
    {      
      this.tt = "";
      this.tx = "";
      this.tw = "";
      this.tG = "";
      this.hiy.Clear();
      this.hiz.g();
      this.hja.g();
      this.hje = false;
    }     

    protected internal void lJ(string messageId)
    {
      // Gx() returns hiy, so this block runs only when at least one error was recorded.
      if(this.Gx() != null && this.hiy.Count > 0) //there are receive errors. 
      {
        string errsString = "";
        for(int i=0; i<this.hiy.Count; i++)
        {
          JeJ ee = (JeJ)this.hiy[i];
          string eeStr = ee.ToString();
          // Every error is fired and logged, even when it is not collected into the exception
          // below.
          this.FireError(1213, eeStr);
          j(0, "Receive error: " + eeStr);

          // An error is collected when JqY.bL(messageId) holds, when its L() equals messageId, or
          // when it is the only error. For example, with messageId "A" and errors referring to A,
          // B and A, all three are fired, but only the two A lines go into the exception.
          if((JqY.bL(messageId) || messageId.Equals(ee.L())) || hiy.Count == 1)
          { 
            // With hjs set, errors whose R() is 0 are reported through FireError but are not
            // collected, so they alone never cause the throw.
            if(this.hjs  && ee.R() == 0)
            {
              continue;
            }

            if(!JqY.bL(errsString))
            {
              errsString += "\r\n";
            }
            errsString += eeStr; 
          }
        }

        if(!JqY.bL(errsString))
        {
          // The collected errors are joined with CRLF. An exception 1213 is raised only if at
          // least one error was collected.
          throw new Jqo(1213, errsString); 
        }
      }  
    }  

    protected internal override void Km()
    {
      // The base reset runs first, then this class's fields. Fields not assigned below keep their
      // values, such as hkb, hka, hjc, c, h, hjd, te, hjz, tM, p, hif and hig.
      base.Km();   
      
      this.NFd = 0;     
      this.hji = null;
      this.hjj = JY.bil;
      this.hil = "";
      this.e = "";
      this.hin = false;
      this.f = "";
      this.him = "";
      this.hxw.M();
      this.hiv.M();
      this.tU = "";
      this.to = "";
      this.tJ = "";
      this.ts = "";
      this.td = "";
      this.tr = "";
      this.tC = "";
      this.hiw.Clear();
      this.hix.Clear();
      this.hio = "";
      this.hip = "";
      this.hiq = "";         
      this.hir = "";
      this.his = "";
      this.hit = "";
      this.hiu = "";
      this.tv = "";

      this.tt = "";
      this.tx = "";
      this.tw = "";
      this.tG = "";     
      this.tf = "";      
      this.hxl = 0;         
      this.hiy.Clear();
      this.hiz.g();
      this.hja.g();
      // The helper's own state is reset through Et. hjt itself is kept, not replaced.
      this.hjt.Et(); 
      this.hik = 0;     
      this.A = 0;
      // These four assignments restore the defaults from the field initializers. They also
      // overwrite anything vE applied, since hxl drops back to 0.
      this.hie = "AES128GCM";
      this.G = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
      this.hih = "SHA256";
      this.J = "SHA256";
      this.s = "SHA256";
      this.tp = "";
      this.tH = ""; 
      this.ty = "";
      this.hic = "";    
      this.x = "";
      this.hid = true;
      this.hii = false;
      this.mFd = false;
      this.hjf = true;
      this.hjh = 1;
      this.Q = false;
      this.hjn = false;
      this.tB = "";
      this.hjo = 0;
      this.tk = "";
      this.hjp = true;
      this.tq = "";
      this.hjq = 0;
      this.hjr = true;
      this.hjs = false; 
      this.y = "eb3";
      this.hij = "soapenv";
      this.F = 0;
      this.hju = 0;
      this.hjv = true;
      this.hjw = true;
      this.hjx = true;
      this.hjy = true;
      this.hkj.Clear();
    }

    private void BM() 
    {
      // Only profile 3 performs the certificate checks in BG. The other profiles skip them.
      if(this.hxl == 3) //bdew 
      {
        this.BG();
      }
    }

    private void BG()
    {
      // The No from GT() (hjc) wins, and Gl() (c) is used only when hjc is null.
      No cert = this.GT() != null ? this.GT() : this.Gl();
      if(cert == null)
      {
        throw new Jqo(1239, "The BDEW profile requires a signing cert.");
      }

      if(cert.oY() != 3)
      {
        throw new Jqo(1238, "The BDEW profile requires an ECDSA signing cert.");
      }

      // The key is obtained through Na.j and cast to dv. Its H() value must equal the identifier
      // that the error text names as BrainpoolP256r1.
      dv pk = (dv)Na.j(cert);
      if(!JqY.KQ("1.3.36.3.3.2.8.1.1.7", pk.H()))
      {
        throw new Jqo(1238, "The BDEW profile requires an ECDSA signing cert of curve BrainpoolP256r1.");
      }

      // Only the first entry of hjd is checked, even when more are present. la maps 1239 and 1240
      // to PolicyNoncompliance and 1238 to FailedDecryption.
      if(this.Gn() == null || this.hjd.Count == 0)
      {
        throw new Jqo(1240, "The BDEW profile requires an encryption cert.");
      }
       
      No enc = (No)(this.hjd[0]);
      if(enc.oY() != 3)
      {
        throw new Jqo(1238, "The BDEW profile requires an ECDSA encryption cert.");
      }

      dv epk = (dv)Na.j(enc);
      if(!JqY.KQ("1.3.36.3.3.2.8.1.1.7", epk.H()))
      {
        throw new Jqo(1238, "The BDEW profile requires an ECDSA encryption cert of curve BrainpoolP256r1.");
      }
    }
    #endregion

    #region Miscellaneous Methods

    [System.Runtime.CompilerServices.AsyncStateMachine(typeof(JJw.gig))]
    protected internal System.Threading.Tasks.Task<JwP> a(string first, string second, string third, bool firstFlag, bool secondFlag)
    {
      var stateMachine = new gig();
      stateMachine.hlm = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<JwP>.Create();
      stateMachine.A = this;
      stateMachine.I = first;
      stateMachine.U = second;
      stateMachine.b = third;
      stateMachine.O = firstFlag;
      stateMachine.x = secondFlag;
      stateMachine.s = -1;
      stateMachine.hlm.Start(ref stateMachine);
      return stateMachine.hlm.Task;
    }

    [System.Runtime.CompilerServices.AsyncStateMachine(typeof(JJw.gip))]
    protected internal System.Threading.Tasks.Task Bw()
    {
      var stateMachine = new gip();  
      stateMachine.Y = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
      stateMachine.B = this;
      stateMachine.h = -1;
      stateMachine.Y.Start(ref stateMachine);
      return stateMachine.Y.Task;
    }

    [System.Runtime.CompilerServices.AsyncStateMachine(typeof(JJw.giV))]    
    private System.Threading.Tasks.Task BB()
    {
      var stateMachine = new giV();
      stateMachine.A = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
      stateMachine.v = this;
      stateMachine.Y = -1;
      stateMachine.A.Start(ref stateMachine);
      return stateMachine.A.Task;
    }

    [System.Runtime.CompilerServices.AsyncStateMachine(typeof(JJw.giX))]
    protected internal System.Threading.Tasks.Task BD()
    {
      var stateMachine = new giX();
      stateMachine.v = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
      stateMachine.l = this;
      stateMachine.M = -1;
      stateMachine.v.Start(ref stateMachine);
      return stateMachine.v.Task;
    }

    protected internal void Bk()
    {
      // If hjg.j() is false, cE and C(true) run and GB() and cG() are pushed into hjt. Otherwise E
      // is called a second time, and the push happens only when hkh is set. hkh is false by
      // default and is never set in the code shown.
      hjg.E(); 
      if(!hjg.j()) 
      {
        hjg.cE();
        hjg.C(true);
        hjt.ga(this.GB());
        hjt.pi(this.cG());
      }
      else 
      {
        hjg.E();
        if(this.hkh) 
        {
          hjg.C(true);
          hjt.ga(this.GB());
          hjt.pi(this.cG());
        }
      }            
    }
    
    [System.Runtime.CompilerServices.AsyncStateMachine(typeof(JJw.giJ))]
    private System.Threading.Tasks.Task Y(oB xml, oJ element)
    {
      var stateMachine = new giJ();
      stateMachine.e = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
      stateMachine.s = this;
      stateMachine.v = xml;
      stateMachine.a = element;
      stateMachine.t = -1;
      stateMachine.e.Start(ref stateMachine);
      return stateMachine.e.Task;
    }

    private void w(oB xml, oJ element)
    {      
      // The mpc attribute goes into ty. Each direct child is then matched by name. A later
      // duplicate overwrites an earlier one, unmatched children are ignored, and fields whose
      // element is missing keep their previous values.
      this.ty = JMa.V(element, "mpc"); 
      for(int i = 0; i < element.fJ(); i++) 
      {
        oJ child = element.Bl(i);
        if(child.F("RefToMessageId"))
        {
          hiq = child.fT();
        }
        else if(child.F("ConversationId"))
        {
          hir = child.fT(); 
        }  
        else if(child.F("AgreementRef")) 
        {
          his = child.fT();
        }  
        else if(child.F("Service")) 
        {
          hit = child.fT();
          // The Service element gives both its text (hit) and its type attribute (hiu).
          hiu = JMa.V(child, "type");
        }  
        else if(child.F("Action"))
        {
          this.tv = child.fT();
        }
      }    
    }

     protected internal virtual JeM cW(oB xml, oJ element, int signalIndex, int receiptIndex)
     {
        // Every call replaces hja with a fresh JeM, so receipt content from an earlier call is
        // dropped.
        this.hja = new JeM();
        if(z())
        {
           // When z() (hjw) is true, the receipt is taken from the helper's document through JMa.n
           // with exclusive canonicalization and an XPath built from 1-based indices. For example,
           // signalIndex 1 and receiptIndex 2 select SignalMessage[1]/Receipt[2].
           hja.P(JMa.n(hjt.ES(), "/Envelope/Header/Messaging/SignalMessage[" + signalIndex.ToString() + "]/Receipt[" + receiptIndex.ToString() + "]", "http://www.w3.org/2001/10/xml-exc-c14n#", "")); 
        }
        else 
        {
           // Otherwise the raw slice of xml between element.k() and element.P() is used.
           hja.P(xml.D(element.k(), element.P()));
        }
        return hja;
     }          

    private JeJ lc(oJ element) 
    {
      JeJ je = new JeJ(); 
      je.t(this.k(element, "origin", false));
      je.E(this.k(element, "category", false));
      // errorCode and severity are passed true as the third argument to k, unlike the other
      // attributes. Severity is then converted through lP. Description and ErrorDetail are read as
      // child elements through M.
      je.P(this.k(element, "errorCode", true));
      je.M(lP(this.k(element, "severity", true)));
      je.S(this.k(element, "refToMessageInError", false));
      je.j(this.M(element, "Description", false));
      je.D(this.M(element, "ErrorDetail", false));
      je.V(this.k(element, "shortDescription", false));
      return je;
    } 

    private void la(int errorCode)
    {
      string errCd = "";
      string code = ""; 
      string category = "";
      string refMessageId = "";
      string origin = "Communication";
      // Severity is always 1 and code always empty. Only the ebMS code, category, origin and
      // reference id change with the case.
      int severity = 1;
      switch(errorCode) 
      {
        case 1225:
        case 1201:
        case 1226: 
        case 1231:
        case 1232:
        {
          errCd = "EBMS:0009";
          category = "InvalidHeader";
          origin = "Unpackaging";
          // Most cases point the error at Gc() (hil), the current message id. Only 1242 refers to
          // BR() instead.
          refMessageId = this.Gc();
          break;   
        }      
        case 1242: 
        {
          errCd = "EBMS:0101";
          category = "FailedAuthentication";
          origin = "Processing";
          refMessageId = this.BR();
          break;
        }
        case 1230:
        case 1227:
        case 1229:  
        {
          errCd = "EBMS:0101";
          category = "FailedAuthentication";
          origin = "Processing";
          refMessageId = this.Gc();
          break; 
        }
        case 1238         :  
        case 1236        :  
        {
          errCd = "EBMS:0102";
          category = "FailedDecryption";
          origin = "Processing";
          refMessageId = this.Gc();
          break;  
        }        
        case 1220: 
        {
          errCd = "EBMS:0303";
          category = "DecompressionFailure";
          origin = "Communication";
          refMessageId = this.Gc();
          break;  
        }
        case 1239:
        case 1240:
        {
          errCd = "EBMS:0103";
          category = "PolicyNoncompliance";
          origin = "Processing";
          refMessageId = this.Gc();
          break;
        }  
        case 1214:
        {
          errCd = "EBMS:0302";
          category = "InvalidReceipt";
          origin = "Communication";
          refMessageId = this.Gc();
          break;
        }  
        case 1204: 
        {
          errCd = "EBMS:0011";
          category = "ExternalPayloadError";
          origin = "Content";
          refMessageId = this.Gc();
          break;
        }
        default:
        {
          // Any code not listed becomes EBMS:0004 "Other" with origin Content. For example,
          // la(1220) yields EBMS:0303 DecompressionFailure with origin Communication, and la(9999)
          // yields EBMS:0004.
          errCd = "EBMS:0004";
          category = "Other";         
          origin = "Content";
          refMessageId = this.Gc();  
          break;  
        }
      }//switch end

      // The arguments go in the order errCd, severity, code, category. The entry is appended to
      // hiy, where lJ later fires and raises it.
      JeJ je = new JeJ(errCd, severity, code, category);
      je.S(refMessageId);
      je.E(origin);
      this.hiy.Add(je); 
    }

    [System.Runtime.CompilerServices.AsyncStateMachine(typeof(JJw.giU))]
    private System.Threading.Tasks.Task M(og message, JeJ error)
    {
      var stateMachine = new giU();
      stateMachine.M = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
      stateMachine.I = this;
      stateMachine.Y = message;
      stateMachine.j = error;
      stateMachine.W = -1;
      stateMachine.M.Start(ref stateMachine);
      return stateMachine.M.Task;
    }

    [System.Runtime.CompilerServices.AsyncStateMachine(typeof(giR))]
    private System.Threading.Tasks.Task M(og message, string first, string second, string third, string fourth, bool flag)
    {
      var stateMachine = new giR(); 
      stateMachine.hnb = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
      stateMachine.e = this;
      stateMachine.M = message;
      stateMachine.hnc = first;
      stateMachine.P = second;
      stateMachine.G = third;
      stateMachine.f = fourth;
      stateMachine.j = flag;
      stateMachine.d = -1;
      stateMachine.hnb.Start(ref stateMachine);
      return stateMachine.hnb.Task;
    }

    [System.Runtime.CompilerServices.AsyncStateMachine(typeof(JJw.giq))]    
    private System.Threading.Tasks.Task w(og message, JwP security, string value)
    {
      var stateMachine = new giq();
      stateMachine.Y = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
      stateMachine.hnf = this;
      stateMachine.hne = message;
      stateMachine.s = security;
      stateMachine.j = value;
      stateMachine.M = -1;
      stateMachine.Y.Start(ref stateMachine);
      return stateMachine.Y.Task;
    }

    [System.Runtime.CompilerServices.AsyncStateMachine(typeof(JJw.gif))]
    private System.Threading.Tasks.Task H(string first, string second, string third)
    {
      var stateMachine = new gif();
      stateMachine.R = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
      stateMachine.M = this;
      stateMachine.W = first;
      stateMachine.E = second;
      stateMachine.O = third;
      stateMachine.h = -1;
      stateMachine.R.Start(ref stateMachine);
      return stateMachine.R.Task;
    }

    [System.Runtime.CompilerServices.AsyncStateMachine(typeof(JJw.gin))]
    private System.Threading.Tasks.Task<int> o(bool flag, string first, string second)
    {
      var stateMachine = new gin();
      stateMachine.v = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<int>.Create();
      stateMachine.Y = this;
      stateMachine.hnz = flag;
      stateMachine.a = first;
      stateMachine.o = second;
      stateMachine.hny = -1;
      stateMachine.v.Start(ref stateMachine);
      return stateMachine.v.Task;
    }

    private string By()
    { 
      // By and Bi build the same form of value: JMa.n(), an "@", then BV().
      return JMa.n() + "@" + BV();
    }  

    private string Bi()
    {
      return JMa.n() + "@" + BV();  
    }        

    private string BO()
    {
      return JMa.i();
    }

    private void lE(string messageId) 
    {      
      // Nothing happens if the id equals the current hil or wA() (hjg) is null.
      if(messageId.Equals(hil) || this.wA() == null)
      {
        return;
      }
      else 
      {
        // hil is updated before the placeholder and hin checks, so the new id is kept even when no
        // folder move follows.
        hil = messageId; 
        string httpPostPart_partXml = hjg.z().ToLower(System.Globalization.CultureInfo.InvariantCulture);
        string httpPostHeader_val = this.GD().ToLower(System.Globalization.CultureInfo.InvariantCulture);   
        // The "%messageid%" test is case-insensitive because both texts are lowercased with the
        // invariant culture. Without the placeholder in hjg.z() or GD(), the folder name cannot
        // depend on the id, so there is nothing to move.
        if(!httpPostPart_partXml.Contains("%messageid%") && !httpPostHeader_val.Contains("%messageid%"))
        {
          return; 
        }
        // hin is set only by vX, so an id set explicitly through vX suppresses the move.
        if(this.hin)
        {
          return;
        }
        Be();
      }   
    }

    private void Be()
    {
      // The source folder name and the old Bs() value are taken before hjg is refreshed through E
      // and cE. Taking them afterwards would already give the new names.
      string messageId = this.Bh();
      string oldFolder = Bs();
      this.hjg.E();
      hjg.cE();
      if(!oldFolder.Equals(Bs()))
      {
        Jox newFolder = new Jox(Bs());
        string newName = newFolder.C();
        Jox inStorageAtts = new Jox(messageId);
        Jox[] files = inStorageAtts.fb();
        for(int i=0; i<files.Length; i++)
        {
          string itemName = files[i].C();          
          // The extension starts at the first '.'. For example, "a.b.xml" keeps ".b.xml", so with
          // a new name "m2" the target is "m2.b.xml" in the Bh() folder.
          string itemExt = JqY.KW(itemName, itemName.IndexOf('.'));
          Jox fileAtt = new Jox(this.Bh(), newName + itemExt);
          // A file whose target name equals its current name is skipped. When fileAtt.j() holds,
          // fileAtt.M() runs first before Jq.h moves the file across.
          if(fileAtt.C().Equals(itemName))
          {
            continue;
          }
          
          if(fileAtt.j())
          {
            fileAtt.M();
          }
          Jq.h(files[i], fileAtt);
        }
        // The old source is handled with M() only when Bh() now differs from the folder captured
        // at the start.
        if(!this.Bh().Equals(messageId))
        {
          inStorageAtts.M();
        }
      }
    }  

    private void BJ()
    {
       string httpPostPart_partXml = hjg.z().ToLower(System.Globalization.CultureInfo.InvariantCulture);
       string httpPostHeader_val = this.GD().ToLower(System.Globalization.CultureInfo.InvariantCulture);
       // This is the same gate as lE but for the "%as4from%" placeholder. It does not check hin.
       if(!httpPostPart_partXml.Contains("%as4from%") && !httpPostHeader_val.Contains("%as4from%"))
       {
        return;
       }
       Be();
    }
    #endregion
    #endregion

    #endregion

    #region Fields

    private string v = "";
    private string hic = "";
    private string x = "";
    private int A = 0;    
    private bool hid = true;
    /// <summary>
    /// hie to s hold the encryption, key transport and digest defaults. Km reassigns all of them
    /// except p, hif and hig.
    /// </summary>
    private string hie = "AES128GCM";
    private string G = "http://www.w3.org/2009/xmlenc11#rsa-oaep";    
    private string p = "";
    private string hif = "http://www.w3.org/2009/xmlenc11#ConcatKDF"; 
    private string hig = "http://www.w3.org/2001/04/xmlenc#sha256";
    private string hih = "SHA256";
    private string J = "SHA256";
    private string s = "SHA256";
    private string d = "";
    private bool hii = false;
    private bool mFd = false;
    private string r = "nsoftware";
    private string hij = "soapenv";
    private string y = "eb3";

    #region Protected Variables
    protected internal int hik = 0;
    /// <summary>
    /// hxl is the profile number from vE, always 0 to 3. BM reads it.
    /// </summary>
    protected internal int hxl = 0;
    /// <summary>
    /// hil is the current message id, returned by Gc and used by la for error references. hin
    /// records that it was set through vX.
    /// </summary>
    protected internal string hil = "";
    protected internal string e = ""; 
    protected internal string f = "";
    protected internal string him = "";
    protected internal bool hin = false;
    protected internal string hio = "";
    protected internal string hip = "";
    protected internal string hiq = "";         
    protected internal string hir = "";
    protected internal string his = "";
    protected internal string hit = "";
    protected internal string hiu = "";
    protected internal string tv = "";
    protected internal string tt = "";
    protected internal string tx = "";
    protected internal string tw = "";
    protected internal string tG = "";
    protected internal string tp = "";
    protected internal string tH = "";
    protected internal Jee hxw = new Jee(true);
    protected internal Jee hiv = new Jee(false);
    protected internal string tU = "";
    protected internal string to = "";
    protected internal string tJ = "";
    protected internal string ts = "";
    protected internal string td = "";
    protected internal string tr = "";    
    protected internal string tC = "";
    protected internal string ty = "";
    protected internal Joi hiw = new Joi();
    protected internal Joi hix = new Joi();
    /// <summary>
    /// hiy collects the ebMS error entries from la. lJ reports them, and yW and Km clear them.
    /// </summary>
    protected internal Joi hiy = new Joi();

    protected internal JeM hiz = new JeM();
    protected internal JeM hja = new JeM();
    protected internal bool hjb = false;
    private No hjc = null;
    private string tM = "SHA256";
    private No c = null;
    private No h = null;
    private Joi hjd = new Joi();    
    private bool hje = false;
    private bool hjf = true;
    /// <summary>
    /// te is forwarded to hjt by vl and by Bk.
    /// </summary>
    private string te = "all";
    protected internal JeC hjg = null;
    private int hjh = 1;
    protected internal JaJ hji = null; 
    private byte[] hjj = JY.bil;
    protected internal Joi hjk = new Joi();
    protected internal bool hjl = true; 
    protected internal bool TFd = false;   
    protected internal bool hjm = false;
    protected internal string tf = "";
    
    #endregion

    private bool Q = false;
    private bool hjn = false;
    private string tB = "";
    private int hjo = 0;
    private string tk = "";
    private bool hjp = true;
    private string tq = "";
    private int hjq = 0;
    private bool hjr = true;
    private bool hjs = false;
    #region Internal Variables
    protected internal int NFd = 0;
    /// <summary>
    /// hjt is the JwP helper that the algorithm setters forward their values to. It is created once
    /// in the constructor.
    /// </summary>
    protected internal JwP hjt = null;        
    protected internal Jqo I = null; 
    #endregion
    private int F = 0;
    private int hju = 0;
    private bool hjv = true;
    private bool hjw = true;
    private bool hjx = true;
    private bool hjy = true;
    private bool hjz = true;
    private Joi hka = new Joi();
    private int hkb = 4;
    private Joi hkc = new Joi();
    private bool hkd = false;
    private int hke = 0;  
    private bool hkf = false;
    private bool hkg = false;
    private bool hkh = false;
    private bool hki = false;
    private bool Z = true;
    private Joi hkj = new Joi();  
    #endregion
  }
}
