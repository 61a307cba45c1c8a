/*
 * Encrypts text or bytes with one of three cipher objects chosen by algorithm name and turns the
 * result into text in chunks. M(target, key, algorithm) must run first. It records the algorithm,
 * creates the IV and the cipher, and seeds the pending buffer with the IV so that the IV leads the
 * output. Each k/P/a/D call encrypts one block and sends the encoded part onward, M() or a()
 * closes the stream with a final block, and S() returns the collected text when no sink was given.
 */
using System.Threading.Tasks;

namespace alviVia {
  internal sealed class JLY : JLC {
    private AsyncXmlFilterProcessor sink;
    private JxY desCipher;
    private Jxf aesCipher;
    private Jxv defaultCipher;
    /// <summary>
    /// Encrypted bytes not yet encoded, starting with the IV.
    /// </summary>
    private JoJ pending = new JoJ();
    /// <summary>
    /// Encoded chunks kept only for the closing log line, and cleared after it is written.
    /// </summary>
    private JoP resultLog = new JoP();
    /// <summary>
    /// Encoded text collected when there is no sink.
    /// </summary>
    private JoP output = new JoP();

    public JLY() : base(null, new object()) {}

    public void M(AsyncXmlFilterProcessor target, JoJ key, string algorithm) {
      JoP iv = new JoP();

      sink = target;
      // The algorithm must be stored before GenerateIv, because Y() and H() read it to choose the
      // IV size.
      base.M.M(algorithm);

      GenerateIv(algorithm, iv);

      this.output.H();
      resultLog.H();

      if (target != null) {
        F(((JLB) target).S());
      }

      B("Starting to encrypt data.");
      B(this.ff("Algorithm: {0}.", algorithm));

      // The key size comes from the algorithm name: "AES192" gives 192, "AES256" gives 256, and
      // any other name gives 128.
      if (Y()) {
        aesCipher = new Jxf(null, new object());
        int keySize = 128;
        if (fI(base.M.F(), "AES192")) {
          keySize = 192;
        }
        if (fI(base.M.F(), "AES256")) {
          keySize = 256;
        }
        aesCipher.S(keySize);
        aesCipher.V(key.i());
        aesCipher.L(iv.t());
        if (this.H()) {
          aesCipher.w(true);
          aesCipher.q(128);
          aesCipher.E(6);
        }
      } else if (JLB.g(base.M.F(), "DES")) {
        // The FIPS check is repeated at every DES use, so encryption also stops if the mode is
        // switched on after setup.
        if (JY.biq) throw new Jqo("DES is not supported in FIPS compliant mode.");
        desCipher = new JxY(null, new object());
        desCipher.V(key.i());
        desCipher.L(iv.t());
      } else {
        defaultCipher = new Jxv(null, new object());
        defaultCipher.V(key.i());
        defaultCipher.L(iv.t());
      }

      // Copying the IV into pending makes it the first bytes encoded, ahead of any ciphertext.
      pending.Ql(iv.t(), iv.L());
    }

    public async Task k(string text) {
      await EncryptBlockAsync(JqY.Ux(text), false);
    }

    public void P(string text) {
      EncryptBlock(JqY.Ux(text), false);
    }

    public async Task a(byte[] data) {
      await EncryptBlockAsync(data, false);
    }

    public void D(byte[] data) {
      EncryptBlock(data, false);
    }

    /// <summary>
    /// Runs a whole stream through the cipher. When writeIv is set, the cipher's g() value goes to
    /// the destination before any ciphertext.
    /// </summary>
    public async Task a(JaJ input, JaJ destination, bool writeIv) {
      if (Y()) {
        if (writeIv) destination.Wr(aesCipher.g());
        await aesCipher.C(input);
        await aesCipher.LL(destination);
        await aesCipher.gp();
      } else if (JLB.g(base.M.F(), "DES")) {
        if (JY.biq) throw new Jqo("DES is not supported in FIPS compliant mode.");
        if (writeIv) destination.Wr(desCipher.g());
        await desCipher.C(input);
        await desCipher.LL(destination);
        await desCipher.gp();
      } else {
        if (writeIv) destination.Wr(defaultCipher.g());
        await defaultCipher.C(input);
        await defaultCipher.LL(destination);
        await defaultCipher.gp();
      }
    }

    public void S(JaJ input, JaJ destination, bool writeIv) {
      if (Y()) {
        if (writeIv) destination.Wr(aesCipher.g());
        aesCipher.Ld(input);
        aesCipher.LV(destination);
        aesCipher.gV();
      } else if (JLB.g(base.M.F(), "DES")) {
        if (JY.biq) throw new Jqo("DES is not supported in FIPS compliant mode.");
        if (writeIv) destination.Wr(desCipher.g());
        desCipher.Ld(input);
        desCipher.LV(destination);
        desCipher.gV();
      } else {
        if (writeIv) destination.Wr(defaultCipher.g());
        defaultCipher.Ld(input);
        defaultCipher.LV(destination);
        defaultCipher.gV();
      }
    }

    /// <summary>
    /// Finishes the stream with a final block, then writes and clears the collected result log.
    /// </summary>
    public async Task M() {
      await EncryptBlockAsync(JY.bil, true);
      B("Encrypting finished.");
      X(this.ff("Encrypt result: {0}", resultLog.F()));
      resultLog.H();
    }

    public void a() {
      EncryptBlock(JY.bil, true);
      B("Encrypting finished.");
      X(this.ff("Encrypt result: {0}", resultLog.F()));
      resultLog.H();
    }

    /// <summary>
    /// Turns the collected output into formatted text through uB and replaces the output with that
    /// text.
    /// </summary>
    public string S() {
      uB formatter = new uB(null, biz);
      formatter.L(1);
      formatter.w(this.output.t());
      formatter.E();
      formatter.V();
      this.output.E(formatter.Y());
      return this.output.F();
    }

    private async Task EncryptBlockAsync(byte[] data, bool final) {
      byte[] encrypted = null;
      if (Y()) {
        encrypted = await aesCipher.n(data, final);
      } else if (JLB.g(base.M.F(), "DES")) {
        if (JY.biq) throw new Jqo("DES is not supported in FIPS compliant mode.");
        encrypted = await desCipher.n(data, final);
      } else {
        encrypted = await defaultCipher.n(data, final);
      }
      if (encrypted.Length != 0) {
        pending.g(encrypted);
        // Only whole groups of three bytes are encoded. For example, with 10 pending bytes the
        // count is 9.
        int count = pending.F() / 3 * 3;
        JoP encoded = new JoP();
        JoJ chunk = new JoJ();
        // The final call encodes every pending byte, even if the count is not a multiple of three.
        if (final) {
          count = pending.F();
        }
        chunk.Ql(pending.i(), count);
        encoded.M(JqY.Uj(JqY.Qy(chunk.i(), false)));
        fQ(pending, count);
        AppendLog(encoded.F());

        // Chunks go to the sink when one was given, otherwise they are added to output for S().
        if (sink != null) {
          sink.Wd(0, encoded.F());
        } else {
          this.output.j(encoded.F());
        }
      }
    }

    private void EncryptBlock(byte[] data, bool final) {
      byte[] encrypted = null;
      if (Y()) {
        encrypted = aesCipher.S(data, final);
      } else if (JLB.g(base.M.F(), "DES")) {
        if (JY.biq) throw new Jqo("DES is not supported in FIPS compliant mode.");
        encrypted = desCipher.S(data, final);
      } else {
        encrypted = defaultCipher.S(data, final);
      }
      if (encrypted.Length != 0) {
        pending.g(encrypted);
        int count = pending.F() / 3 * 3;
        JoP encoded = new JoP();
        JoJ chunk = new JoJ();
        if (final) {
          count = pending.F();
        }
        chunk.Ql(pending.i(), count);
        encoded.M(JqY.Uj(JqY.Qy(chunk.i(), false)));
        fQ(pending, count);
        AppendLog(encoded.F());

        if (sink != null) {
          sink.Wd(0, encoded.F());
        } else {
          this.output.j(encoded.F());
        }
      }
    }

    private void AppendLog(string text) {
      // Chunks are logged only when base.S() exists and its lQ() returns 3.
      if (base.S() != null && base.S().lQ() == 3) {
        resultLog.j(text);
      }
    }

    private void GenerateIv(string algorithm, JoP iv) {
      int bits = 0;

      if (Y()) {
        bits = 128;
      }
      if (JLB.g(algorithm, "DES") || JLB.g(algorithm, "3DES")) {
        bits = 64;
      }
      if (this.H()) {
        bits = 96;
      }

      // Converts the bit count to bytes: 128 gives 16, 64 gives 8 and 96 gives 12. The H() case is
      // checked last and so overrides the others. If no case matches, the count stays 0.
      bits /= 8;
      iv.H();
      JLr.n(iv, bits);
    }
  }
}
