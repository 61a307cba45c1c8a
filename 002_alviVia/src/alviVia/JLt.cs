/*
 * Turns the pipe into a digest: output of the last processor is converted to bytes by JqY.Up and
 * fed to the hash object instead of being appended to b, while totalLength counts those bytes.
 * When the end signal reaches the last stage, the hash is closed with an empty final block, and
 * its result, converted through JqY, is written into b with M, so i returns the digest rather than
 * the text. Stages before the last behave as in the base pipe.
 */
namespace alviVia {
  using System;

  internal sealed class JLt : JLg {
    private Jxo hash;
    private JoP digestMethod = new JoP(), lastOutput = new JoP();
    private long totalLength;
    public JLt() : base() {
      hash = new Jxo(null, new object());
      hash.P(false);
      totalLength = 0;
    }

    public override void WG(int index, string data) {
      if (index == n() - 1) {
        LogOutput(data);
        byte[] bytes = JqY.Up(data);
        totalLength += bytes.Length;
        hash.w(bytes, false);
      }

      else {
        base.WG(index, data);
      }

    }
    public override async System.Threading.Tasks.Task Wr(int index, string data) {
      if (index == n() - 1) {
        LogOutput(data);
        byte[] bytes = JqY.Up(data);
        totalLength += bytes.Length;
        await hash.t(bytes, false);
      }

      else {
        await base.Wr(index, data);
      }

    }

    public override void lA(int index) {
      if (index == n() - 1) {
        hash.w(new byte [0], true);
        b.M(JqY.Uj(JqY.F(hash.n())));
      }

      else {
        base.lA(index);
      }

    }
    public override async System.Threading.Tasks.Task lW(int index) {
      if (index == n() - 1) {
        await hash.t(new byte [0], true);
        b.M(JqY.Uj(JqY.F(hash.n())));
      }

      else {
        await base.lW(index);
      }

    }
    protected internal override void ls() {
      if (S() == null) return;
      B(ff("The digest method of the pipe is {0}.", digestMethod.F()));
      B(fO("There are {0} XML processors.", s.Count));
      for (int index = 0; index < s.Count; index++) {
        AsyncXmlFilterProcessor processor = (AsyncXmlFilterProcessor)s[index];
        B(fO("Input for processor {0}:", index));
        B(processor.H());
        processor.t("");
      }

      X("Output for the last processor:");
      X(lastOutput.F());
      B("The digest value of the pipe:");
      B(b.F());
      lastOutput.H();
    }
    private void LogOutput(string data) {
      // Last-stage output is kept for logging only when the logger's lQ() value is 3; ls prints it
      // and then clears it.
      if (S() == null || S().lQ() != 3) return;
      lastOutput.j(data);
    }
  }

}
