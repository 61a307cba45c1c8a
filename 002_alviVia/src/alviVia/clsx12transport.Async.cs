/*
 * Runs an interactive shell session over a channel. NA connects, calls z.G when M() is true, and
 * opens a "shell" channel; if an end prompt or end pattern is set, it then pumps h.bT() until R()
 * returns true. Data arriving through NQ(Kf) is decoded by dataDecoder when one is set and passed
 * to Ny, which collects it in receiveBuffer and replies to up to two configured prompts. q sends a
 * command through an idle, sent and done state machine kept in the inherited R field; when the j
 * field is set it advances one step per call and reports through h, otherwise it loops until done
 * and rethrows any error.
 */
using alviVia;

namespace alviVia {
  internal sealed class JCC : JCS {
    // Private Fields
    private const int StateIdle = 0;
    private const int StateSent = 2;
    private const int StateDone = 3;

    private byte[] firstPrompt = Jqf.k;
    private byte[] firstResponse = Jqf.k;
    private byte[] secondPrompt = Jqf.k;
    private byte[] secondResponse = Jqf.k;
    private byte[] endPrompt = Jqf.k;
    private string endPattern = "";
    /// <summary>
    /// Holds received bytes so prompts and the end pattern can be matched against them; it is
    /// cleared after connecting and on NK().
    /// </summary>
    private Jqz receiveBuffer = new Jqz();
    private JCw dataDecoder = null;

    // Constructors
    public JCC(string z) : base(z) {
    }

    // Public Methods
    public void S(byte[] z) {
      firstPrompt = z;
    }

    public void C(byte[] z) {
      firstResponse = z;
    }

    public void Y(byte[] z) {
      secondPrompt = z;
    }

    public void w(byte[] z) {
      secondResponse = z;
    }

    public void M(byte[] z) {
      endPrompt = z;
    }

    public void L(string z) {
      endPattern = z;
    }

    public byte[] j() {
      return firstPrompt;
    }

    public byte[] w() {
      return firstResponse;
    }

    public byte[] L() {
      return secondPrompt;
    }

    public byte[] n() {
      return secondResponse;
    }

    public byte[] k() {
      return endPrompt;
    }

    public string X() {
      return endPattern;
    }

    public Jqz M() {
      return receiveBuffer;
    }

    public void j(JCw z) {
      dataDecoder = z;
    }

    public JCw E() {
      return dataDecoder;
    }

    /// <summary>
    /// Resets terminal settings and every prompt to its default and empties receiveBuffer before
    /// the base reset runs.
    /// </summary>
    public override void NK() {
      n(true);
      k("vt100");
      X(80);
      base.M(24);
      E(false);
      q(Jqf.k);
      firstPrompt = Jqf.k;
      firstResponse = Jqf.k;
      secondPrompt = Jqf.k;
      secondResponse = Jqf.k;
      endPrompt = Jqf.k;
      endPattern = "";
      receiveBuffer.R();
      base.NK();
    }

    public override async System.Threading.Tasks.Task NA(JCK z) {
      await BaseConnect(z);
      // Only when M() is true is z.G called, with the text of k() converted by JqY.UQ.
      if (((JCS) this).M()) {
        await z.G(this, ((JCS) this).n(), u(), B(), H(), JqY.UQ(((JCS) this).k()));
      }
      await z.R(this, "shell", null);
      // Without an end prompt or end pattern, NA returns as soon as the shell is opened, with no
      // wait for output.
      if ((endPrompt.Length != 0) || ((endPattern != null) && (endPattern.Length > 0))) {
        while (!R()) {
          await ((JCh) this).h.bT();
        }
      }
      // Clears the flag and the buffer filled while waiting, so the first q call starts from an
      // empty buffer in StateIdle.
      j(false);
      M().R();
      ((JCh) this).R = StateIdle;
    }

    public override void IG(JCh z) {
      // Arrays, the buffer and the decoder are copied by reference, so both sessions share one
      // receiveBuffer; a z that is not a JCC throws InvalidCastException.
      firstPrompt = ((JCC) z).firstPrompt;
      firstResponse = ((JCC) z).firstResponse;
      secondPrompt = ((JCC) z).secondPrompt;
      secondResponse = ((JCC) z).secondResponse;
      endPrompt = ((JCC) z).endPrompt;
      endPattern = ((JCC) z).endPattern;
      receiveBuffer = ((JCC) z).receiveBuffer;
      dataDecoder = ((JCC) z).dataDecoder;
      base.IG(z);
    }

    public override async System.Threading.Tasks.Task NQ() {
      if (((JCh) this).j) {
        await q();
      }
    }

    public async System.Threading.Tasks.Task<string> q() {
      while (true) {
        try {
          switch (((JCh) this).R) {
            case StateIdle:
              // When JqY.bL(t()) holds, nothing is sent: in blocking mode this goes straight to
              // StateDone, and with j set the state stays idle.
              if (JqY.bL(t())) {
                if (!((JCh) this).j) {
                  ((JCh) this).R = StateDone;
                }
                break;
              }
              if (((JCh) this).j) {
                this.W = ((JCh) this).h.NW();
              }
              byte[] command = JqY.Ux(t());
              await o(command, 0, command.Length);
              ((JCh) this).R = StateSent;
              break;
            case StateSent:
              if ((endPrompt.Length != 0) || ((endPattern != null) && (endPattern.Length > 0))) {
                // In blocking mode this loops until R() is true; with j set it pumps once and lets
                // a later call continue.
                do {
                  await ((JCh) this).h.bT();
                } while (!((JCh) this).j && !R());
                if (R()) {
                  ((JCh) this).R = StateDone;
                }
              } else {
                ((JCh) this).R = StateDone;
              }
              break;
          }
        } catch (System.Exception ex) {
          // Errors that are not Jqo are wrapped so that x.n() and x.S() always supply a code and
          // text.
          x = ex is Jqo ? (Jqo) ex : new Jqo(ex);
          ((JCh) this).h.X(this.W, x.n(), x.S());
          ((JCh) this).R = StateDone;
        }
        if (((JCh) this).R == StateDone) {
          if (((JCh) this).j) {
            // With no error, the report carries code 0 and empty text.
            int errorCode = x != null ? x.n() : 0;
            string errorText = x != null ? x.S() : "";
            ((JCh) this).h.n(this.W, errorCode, errorText, ((JCS) this).L());
            this.S("");
          }
          ((JCh) this).R = StateIdle;
          break;
        }
        if (((JCh) this).j) {
          break;
        }
      }
      // Only blocking callers see the stored error as an exception; with j set it was already
      // reported through h.
      if (!((JCh) this).j && x != null) {
        throw x;
      }
      return this.W;
    }

    public override async System.Threading.Tasks.Task Ny(byte[] z) {
      await BaseReceive(z);
      if ((endPrompt.Length != 0) || ((endPattern != null) && (endPattern.Length > 0))) {
        receiveBuffer.R(z);
        // Prompts are tried in order, and the end match is checked only when neither prompt is
        // found in the buffer.
        if (MatchesPrompt(receiveBuffer.H(), firstPrompt)) {
          await UC(WithTerminator(firstResponse));
        } else if (MatchesPrompt(receiveBuffer.H(), secondPrompt)) {
          await UC(WithTerminator(secondResponse));
        } else {
          j(MatchesPrompt(receiveBuffer.H(), endPrompt) || MatchesPattern(receiveBuffer.H(), endPattern));
        }
        receiveBuffer.S(z);
      }
    }

    public override async System.Threading.Tasks.Task NQ(Kf z) {
      byte[] k;
      k = z.YW();
      if (dataDecoder != null) {
        k = dataDecoder.t(k);
      }
      await Ny(k);
    }

    public override async System.Threading.Tasks.Task NK(Kf z) {
      int k;
      byte[] d;
      k = z.YD();
      // Only extended data type 1 is forwarded; any other type raises error 304 through h.X and
      // the data is dropped.
      if (k == 1) {
        d = z.YW();
        if (dataDecoder != null) {
          d = dataDecoder.t(d);
        }
        NI(d);
      } else {
        ((JCh) this).h.X(this.W, 304, "Unexpected channel extended data type: " + k + ".");
      }
    }

    public override void NI(byte[] z) {
      if (((JCh) this).h != null) {
        ((JCh) this).h.w(this.W, this, z);
      }
    }

    private byte[] WithTerminator(byte[] z) {
      string k = JqY.UQ(z);
      // Appends F() only when it is missing, compared ordinally, so a response that already ends
      // with F() is sent unchanged.
      if (!k.EndsWith(F(), System.StringComparison.Ordinal)) {
        k = k + F();
      }
      return JqY.Ux(k);
    }

    private bool MatchesPrompt(byte[] z, byte[] k) {
      // An empty prompt never matches, so an unset first or second prompt is skipped.
      if (k.Length == 0) {
        return false;
      }
      bool d = Jqz.t(z, k);
      if (!d) {
        int g = z.Length;
        // If the first test fails, trailing spaces are stripped and the test retried; for example
        // "Password:  " (11 bytes) becomes "Password:" (9 bytes). A buffer of only spaces is not
        // retried.
        while (((g > 0)) && (z[g - 1] == 32)) {
          g--;
        }
        if (((g > 0)) && (g < z.Length)) {
          byte[] d1 = new byte[g];
          System.Array.Copy(z, 0, d1, 0, g);
          d = Jqz.t(d1, k);
        }
      }
      return d;
    }

    private bool MatchesPattern(byte[] z, string k) {
      if (k != null && k.Length > 0) {
        // Each call builds a new Jqa from the pattern with option 2 and tests it against the
        // buffer converted to text.
        Jqa matcher = new Jqa(k, 2);
        return matcher.E(JqY.UQ(z));
      } else {
        return false;
      }
    }

    private System.Threading.Tasks.Task BaseConnect(JCK z) {
      return base.NA(z);
    }

    /// <summary>
    /// Lets Ny run the base receive handling before its own prompt matching.
    /// </summary>
    private System.Threading.Tasks.Task BaseReceive(byte[] z) {
      return base.Ny(z);
    }

  }
}
