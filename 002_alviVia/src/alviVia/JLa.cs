/*
 * Encrypts and decrypts XML content for one component and exposes its settings by name. S loads
 * input into the H holder, runs an encryptor and then a writer, and in all cases hands H's content
 * to j and resets H. j may load input, parses encrypted-data elements into JLK entries, decrypts
 * them, and hands the JLM result to j. Settings such as key name, encrypted-key XPath, the RSA and
 * MGF1 hash names and OAEP parameters live in JoP holders that U can read or write by name. Im and
 * IT restore the same defaults.
 */
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using alviVia;

namespace alviVia
{
  internal sealed partial class JLa : JLS, JiM, JiP
  {
    // Events

    public override void FireError(int errorCode, string description)
    {
      // Each event is forwarded only when a target v is attached; with no target it is dropped
      // without error.
      if (this.v != null)
        this.v.FireError(errorCode, description);
    }

    public override void bh(
      string type,
      int method,
      string operation)
    {
      if (this.v == null)
        return;
      this.v.bh(type, method, operation);
    }

    public override void lQ(string statusInfo)
    {
      if (this.v == null)
        return;
      this.v.lQ(statusInfo);
    }

    /// <summary>
    /// cancel is an array, so a receiver can set its element and the caller sees the change.
    /// </summary>
    public override void bG(
      long xmlBytesProcessed,
      int percentDone,
      int operationId,
      bool[] cancel)
    {
      if (this.v == null)
        return;
      this.v.bG(xmlBytesProcessed, percentDone, operationId, cancel);
    }

    /// <summary>
    /// ll and lT(string) read and write the algorithm name in jve, which Im and IT default to
    /// "3DES".
    /// </summary>
    public override string ll()
    {
      return this.jve.F();
    }

    public override void lT(string value)
    {
      this.jve.M(value);
    }

    public override void lO(bool value)
    {
      this.jvh = value;
    }

    public override bool lN()
    {
      return this.jvh;
    }

    /// <summary>
    /// lv and lm hold the KeyName setting in jvd.
    /// </summary>
    public override void lv(string value)
    {
      this.jvd.M(value);
    }

    public override string lm()
    {
      return this.jvd.F();
    }

    /// <summary>
    /// lU writes D and the parameterless lT reads it back; D is the holder U exposes as
    /// EncryptedKeyXPath.
    /// </summary>
    public override void lU(string value)
    {
      this.D.M(value);
    }

    public override string lT()
    {
      return this.D.F();
    }

    /// <summary>
    /// k/n hold the RSA hash name (jvf), g/i the MGF1 hash name (W) and R/E the OAEP parameters
    /// (jvg); EncryptContentAsync passes all three to the encryptor.
    /// </summary>
    public void k(string value)
    {
      this.jvf.M(value);
    }

    public string n() => this.jvf.F();

    public string i() => this.W.F();

    public void g(string value)
    {
      this.W.M(value);
    }

    public string E() => this.jvg.F();

    public void R(string value)
    {
      this.jvg.M(value);
    }

    public async Task S()
    {
      ((JLB) this).t("Starting to encrypt XML.");
      this.w();
      try
      {
        // H must be filled here, because both the encryptor and the writer read H.F().
        this.u(this.H);
        this.w(0, 100, 0, 0);
        await this.EncryptContentAsync();
        await this.WriteOutputAsync();
        this.w(0, 100, 100, 0);
      }
      finally
      {
        ((JLB) this).t("Finished encrypting XML.");
        // Runs even when a stage throws, so whatever H holds at that point is still passed to j
        // before H is reset.
        this.j(this.H.F());
        this.H.H();
      }
    }

    public async Task j()
    {
      ((JLB) this).t("Starting to decrypt XML.");
      this.w();
      try
      {
        // Input is read into a fresh holder and given to JLM only when jrv is set or b is true.
        if (this.jrv != null || this.b)
        {
          JoP input = new JoP();
          this.u(input);
          ((JLM) this).g(input.F());
        }
        this.w(0, 100, 0, 0);
        await this.ParseEncryptedDataAsync();
        this.DecryptContent();
        this.w(0, 100, 100, 0);
      }
      finally
      {
        ((JLM) this).t("Finished decrypting XML.");
        // As in S, the result is passed on even after a failure and then replaced with an empty
        // string.
        this.j(((JLM) this).M());
        ((JLM) this).g("");
      }
    }

    /// <summary>
    /// Allocates any missing holder or collection and then sets the defaults: 3DES, SHA1 for both
    /// hash names, f null and jvh false, with the other holders and lists reset. IT repeats these
    /// steps synchronously, so a change here needs the same change there.
    /// </summary>
    public override async Task Im()
    {
      await base.Im();
      if (this.G == null)
        this.G = new Joe();
      if (this.jvc == null)
        this.jvc = new Joe();
      if (this.jvi == null)
        this.jvi = new Joi();
      if (this.Q == null)
        this.Q = new Joi();
      if (this.e == null)
        this.e = new Joi();
      if (this.d == null)
        this.d = new Joi();
      if (this.h == null)
        this.h = new JoJ();
      if (this.jvd == null)
        this.jvd = new JoP();
      if (this.w == null)
        this.w = new Joe();
      if (this.B == null)
        this.B = new Joe();
      if (this.D == null)
        this.D = new JoP();
      if (this.H == null)
        this.H = new JoP();
      if (this.jve == null)
        this.jve = new JoP();
      if (this.jvf == null)
        this.jvf = new JoP();
      if (this.W == null)
        this.W = new JoP();
      if (this.jvg == null)
        this.jvg = new JoP();
      this.f = null;
      this.jvh = false;
      this.jve.M("3DES");
      this.G.w();
      this.jvc.w();
      this.w.w();
      this.B.w();
      this.jvf.M("SHA1");
      this.W.M("SHA1");
      this.jvg.H();
      this.jvi.Clear();
      this.Q.Clear();
      this.e.Clear();
      this.d.Clear();
      this.h.V();
      this.jvd.H();
      this.D.H();
      this.H.H();
      this.g(2);
    }

    public override void IT()
    {
      base.IT();
      if (this.G == null)
        this.G = new Joe();
      if (this.jvc == null)
        this.jvc = new Joe();
      if (this.jvi == null)
        this.jvi = new Joi();
      if (this.Q == null)
        this.Q = new Joi();
      if (this.e == null)
        this.e = new Joi();
      if (this.d == null)
        this.d = new Joi();
      if (this.h == null)
        this.h = new JoJ();
      if (this.jvd == null)
        this.jvd = new JoP();
      if (this.w == null)
        this.w = new Joe();
      if (this.B == null)
        this.B = new Joe();
      if (this.D == null)
        this.D = new JoP();
      if (this.H == null)
        this.H = new JoP();
      if (this.jve == null)
        this.jve = new JoP();
      if (this.jvf == null)
        this.jvf = new JoP();
      if (this.W == null)
        this.W = new JoP();
      if (this.jvg == null)
        this.jvg = new JoP();
      this.f = null;
      this.jvh = false;
      this.jve.M("3DES");
      this.G.w();
      this.jvc.w();
      this.w.w();
      this.B.w();
      this.jvf.M("SHA1");
      this.W.M("SHA1");
      this.jvg.H();
      this.jvi.Clear();
      this.Q.Clear();
      this.e.Clear();
      this.d.Clear();
      this.h.V();
      this.jvd.H();
      this.D.H();
      this.H.H();
      this.g(2);
    }

    private async Task ParseEncryptedDataAsync()
    {
      JLh parser = new JLh();
      ((JLB) this).L(5);
      this.n(20);
      parser.F(((JLB) this).S());
      await parser.fv(this);
      // parser.S fills jvc and G; an input with no entry in jvc is rejected with error 609.
      await parser.S(this.jvc, this.G);
      if (this.jvc.t() == 0)
        throw new Jqo(609, "Required element \"<EncryptedData>\" is missing.");
      this.e.Clear();
      this.d.Clear();
      ((JLB) this).L(25);
      this.n(40);
      for (int index = 0; index < this.jvc.t(); index++)
      {
        JLK entry = new JLK();
        this.e.Add((object) entry);
        // Reads back the entry just added, which is the same object as entry.
        JLK current = (JLK) this.e[this.e.Count - 1];
        // Spreads 0 to 15 over the jvc entries: with 3 entries, index 1 runs from 15*1/3 = 5 to
        // 15*2/3 = 10.
        int startProgress = 15 * index / this.jvc.t();
        int endProgress = 15 * (index + 1) / this.jvc.t();
        this.fh(startProgress, 0);
        current.t(this.jvc.mQ(index), false);
        this.fh(endProgress, 0);
      }
      ((JLB) this).L(45);
      this.n(55);
      // If G is empty the loop body never runs, so there is no division by zero; jvc is already
      // known to be non-empty from the 609 check. G entries are read with flag true, jvc entries
      // with false.
      for (int index = 0; index < this.G.t(); index++)
      {
        JLK entry = new JLK();
        this.d.Add((object) entry);
        JLK current = (JLK) this.d[this.d.Count - 1];
        int startProgress = 10 * index / this.G.t();
        int endProgress = 10 * (index + 1) / this.G.t();
        this.fh(startProgress, 0);
        current.t(this.G.mQ(index), true);
        this.fh(endProgress, 0);
      }
    }

    private async Task EncryptContentAsync()
    {
      JLq encryptor = new JLq();
      this.le(5);
      this.ll(70);
      encryptor.F(((JLB) this).S());
      await encryptor.fv(this);
      // The encryptor gets H's content, the MGF1 hash from W, the RSA hash from jvf and the OAEP
      // parameters from jvg.
      encryptor.S(this.H.F());
      encryptor.j(this.W.F());
      encryptor.P(this.jvf.F());
      encryptor.M(this.jvg.F());
      // The encryptor fills B and w, which WriteOutputAsync then hands to the writer, so S must
      // run these two steps in this order.
      await encryptor.U(this, this.Q, this.h, this.J, this.B, this.w);
    }

    private async Task WriteOutputAsync()
    {
      JLo writer = new JLo();
      this.le(75);
      this.ll(95);
      this.lI(true);
      writer.F(((JLB) this).S());
      writer.M(this.H.F());
      await writer.j(this, this.B, this.w);
    }

    private void DecryptContent()
    {
      JLf decryptor = new JLf();
      ((JLB) this).L(60);
      this.n(95);
      this.lI(true);
      decryptor.F(((JLB) this).S());
      decryptor.fO(this);
      // Uses the e and d entries that ParseEncryptedDataAsync builds, so it must run after that
      // method.
      decryptor.V(this, this.e, this.d, this.h, this.f);
    }

    /// <summary>
    /// When mx() is true the named setting is returned; otherwise it is set from the element and ""
    /// is returned. Both hash names accept a plain and an OAEP-prefixed form.
    /// </summary>
    protected internal override async Task<string> U(Jqu element)
    {
      if (element.mQ("KeyName"))
      {
        if (element.mx())
          return this.lm();
        this.lv(element.mJ());
        return "";
      }
      if (element.mQ("EncryptedKeyXPath"))
      {
        if (element.mx())
          return this.D.F();
        this.D.M(element.mJ());
        return "";
      }
      if (element.mQ("RSAHashAlgorithm") || element.mQ("OAEPRSAHashAlgorithm"))
      {
        if (element.mx())
          return this.n() ?? "";
        this.k(element.mp());
        return "";
      }
      if (element.mQ("MGF1HashAlgorithm") || element.mQ("OAEPMGF1HashAlgorithm"))
      {
        if (element.mx())
          return this.i() ?? "";
        this.g(element.mp());
        return "";
      }
      if (element.mQ("OAEPParams"))
      {
        if (element.mx())
          return this.E() ?? "";
        this.R(element.mp());
        return "";
      }
      // Any name not matched here is passed to the base class.
      return await base.U(element);
    }
  }
}
