/*
 * Chains XML processors into a pipe: P appends a processor configured with its position, a
 * transform code and options, and input fed to the first one travels stage by stage through WG or
 * Wr, each handing its output to the next index. Output of the last processor accumulates in the
 * buffer b, which i reads, and lA and lW pass the end signal forward the same way. L, V and j are
 * async, sync and one-call entry points that end by logging each processor's input when a logger
 * is set. IO empties both the chain and the buffer.
 */
namespace alviVia {
  using System;

  internal class JLg : JLB, JLi {
    #region Public
    internal JLg() : base() {
      IT();
    }

    public int n() {
      return s.Count;
    }

    public void j(string transform, string value, bool optionA, bool optionB, string text) {
      P(transform, value, optionA, optionB, text, false);
    }

    public void P(string transform, string value, bool optionA, bool optionB, string text, bool optionC) {
      AsyncXmlCanonicalizer created = new AsyncXmlCanonicalizer(this, new object());
      s.Add(created);
      AsyncXmlCanonicalizer processor = (AsyncXmlCanonicalizer)s[s.Count - 1];
      processor.fe(this);
      processor.F(S());
      // The index given here equals the processor's position in s, and WG, Wr, lA and lW use it to
      // find the next stage, so processors are only appended, never inserted.
      processor.L(s.Count - 1);
      processor.fI(false);
      processor.o(value);
      processor.B(GetTransformMethod(transform));
      processor.j(optionA);
      processor.F(optionB);
      processor.V(text);
      processor.P(optionC);
      // ff(true) is set only when the new processor has a logger available through S().
      if (((JLB)processor).S() != null) {
        processor.ff(true);
      }

    }

    public override void IO() {
      s.Clear();
      b.H();
    }

    public async System.Threading.Tasks.Task L(string input, bool final) {
      if (s.Count > 0) {
        AsyncXmlFilterProcessor first = (AsyncXmlFilterProcessor)s[0];
        await first.D(input, final);
      }

      if (final) {
        ls();
      }

    }

    public void V(string input, bool final) {
      if (s.Count > 0) {
        AsyncXmlFilterProcessor first = (AsyncXmlFilterProcessor)s[0];
        first.R(input, final);
      }

      if (final) {
        ls();
      }

    }

    public async System.Threading.Tasks.Task j(string input) {
      // Clears earlier output first, unlike L and V, which keep appending to b across calls.
      b.H();
      if (s.Count > 0) {
        AsyncXmlFilterProcessor first = (AsyncXmlFilterProcessor)s[0];
        first.M(input);
        await first.C();
      }

      ls();
    }

    public virtual string i() {
      return b.F();
    }
    #endregion
    #region Protected
    public virtual void WG(int index, string data) {
      // For the last index, for example index 2 with three processors, the data goes into b
      // because there is no next stage.
      if (index < n() - 1) {
        AsyncXmlFilterProcessor next = (AsyncXmlFilterProcessor)s[index + 1];
        next.R(data, false);
      }

      else {
        b.j(data);
      }

    }
    public virtual async System.Threading.Tasks.Task Wr(int index, string data) {
      if (index < n() - 1) {
        AsyncXmlFilterProcessor next = (AsyncXmlFilterProcessor)s[index + 1];
        await next.D(data, false);
      }

      else {
        b.j(data);
      }

    }

    /// <summary>
    /// Past the last processor nothing is forwarded, since its output is already in b.
    /// </summary>
    public virtual void lA(int index) {
      if (index < n() - 1) {
        AsyncXmlFilterProcessor next = (AsyncXmlFilterProcessor)s[index + 1];
        next.R("", true);
      }

    }
    public virtual async System.Threading.Tasks.Task lW(int index) {
      if (index < n() - 1) {
        AsyncXmlFilterProcessor next = (AsyncXmlFilterProcessor)s[index + 1];
        await next.D("", true);
      }

    }
    #endregion
    #region Private
    protected internal Joi s = new Joi();
    protected internal JoP b = new JoP();
    /// <summary>
    /// Names outside the six listed raise Jqo with code 602 instead of returning the -1 default.
    /// </summary>
    private int GetTransformMethod(string transform) {
      int method = -1;
      JoP name = new JoP();
      name.M(transform);
      if (name.wj("EXC_C14N"))
        method = 2;

      else if (name.wj("EXC_C14N_COMMENTS"))
        method = 3;

      else if (name.wj("C14N"))
        method = 0;

      else if (name.wj("C14N_COMMENTS"))
        method = 1;

      else if (name.wj("C14N11"))
        method = 4;

      else if (name.wj("C14N11_COMMENTS"))
        method = 5;

      else {
        JoP message = new JoP();
        message.M("The transform method '{0}' is not supported.");
        message.Qe("{0}", transform);
        throw new Jqo(602, message.F());
      }

      return method;
    }
    /// <summary>
    /// Returns at once without a logger; otherwise, after printing each processor's H() value, it
    /// calls t("") on that processor before moving on.
    /// </summary>
    protected internal virtual void ls() {
      if (S() == null) return;
      B(fO("The pipe contains {0} XML processors.", s.Count));
      for (int index = 0; index < s.Count; index++) {
        AsyncXmlFilterProcessor processor = (AsyncXmlFilterProcessor)s[index];
        B(fO("Input for processor {0}:", index));
        B(processor.H());
        processor.t("");
      }

      B("Output for the last processor:");
      B(b.F());
    }
    #endregion
  }

}
