/*
 * A segment definition: a tag, an ordered list of elements, and a list of rules. The w/S/k and S/n
 * overloads build simple fields (Jtu) and composites (JJr) and append them in call order. M sums
 * the element sizes. k runs every rule in list order against incoming data. ec turns the segment
 * into a "seg" node whose children are the element nodes followed by the rule nodes.
 */
namespace alviVia {
  using System;

  internal sealed class JxN : Jth {
    private string tag = "";
    private Joi elements = new Joi();
    private Joi rules = new Joi();

    public JxN() {
      this.n(1);
    }

    public void P() {
      this.n(1);
      tag = "";
      elements.Clear();
      rules.Clear();
    }

    /// <summary>
    /// An empty tag falls back to S().
    /// </summary>
    public override string es() {
      return (tag.Length > 0) ? tag : (S());
    }

    public void lA(string val) {
      tag = val;
    }

    public int B() {
      return elements.Count;
    }

    /// <summary>
    /// An index at or past the end gives null rather than throwing.
    /// </summary>
    public Jwu lW(int i) {
      if (i < elements.Count) {
        return (Jwu)elements[i];
      }

      return null;
    }

    public JJr lQ(int i) {
      return (JJr)lW(i);
    }

    public void lK(Jwu element) {
      elements.Add(element);
    }
    public void w(string strTag, int iMinOccurs, int iMaxOccurs, int iUsage) {
      this.S(strTag, iMinOccurs, iMaxOccurs, iUsage, false);
    }

    public void S(string strTag, int iMinOccurs, int iMaxOccurs, int iUsage, bool f) {
      this.k(strTag, iMinOccurs, iMaxOccurs, iUsage, f, "");
    }

    public void k(string strTag, int i, int i2, int i3, bool f, string strDescr) {
      Jtu field = new Jtu();

      field.V(strTag);
      field.lQ(i);
      field.lW(i2);
      field.lA(i3);
      field.F(strDescr);

      // Passing true calls o(0) on the new field, like the bSpaceSep flag does for composites.
      if (f) {
        field.o(0);
      }

      this.lK(field);
    }

    public void S(string strTag, bool bSpaceSep) {
      this.n(strTag, bSpaceSep, "");
    }

    public void n(string strTag, bool bSpaceSep, string strDescr) {
      JJr comp = new JJr();
      comp.V(strTag);
      comp.F(strDescr);

      if (bSpaceSep) {
        comp.o(0);
      }
      this.lK(comp);
    }

    public int M() {
      int sz = 0;

      for (int i = 0; i < elements.Count; i++) {
        Jwu field = (Jwu)elements[i];
        sz += field.yy();
      }

      return sz;
    }

    public void lI(JtN __vo) {
      this.rules.Add(__vo);
    }

    /// <summary>
    /// Stores the given list itself, so any later change to vectRules also changes this segment's
    /// rules.
    /// </summary>
    public void ly(Joi vectRules) {
      this.rules = vectRules;
    }

    /// <summary>
    /// Apply each rule of this segment to the incoming data.
    /// </summary>
    public void k(Jei ediSource, int iFormat, string strMsgType, int iSection, int iIsaSegCount, int iGsSegCount, Jgv ediBase) {
      for (int i = 0; i < this.rules.Count; i++) {
        JtN rule = (JtN)rules[i];
        rule.S(ediSource, iFormat, strMsgType, iSection, iIsaSegCount, iGsSegCount, ediBase);
      }
    }

    public override oJ ec() {
      Joi props = new Joi();
      props.Add(JPi.X("tag", this.es()));
      props.Add(JPi.X("name", this.S()));
      props.Add(JPi.P("minOccurs", g()));
      props.Add(JPi.P("maxOccurs", base.M()));
      oJ node = JPi.n("seg", props, "");

      for (int i = 0; i < this.B(); i++) {
        Jwu field = this.lW(i);
        node.q(field.ye());
      }

      for (int j = 0; j < this.rules.Count; j++) {
        JtN rule = (JtN)rules[j];
        node.q(rule.F());
      }

      return node;
    }
  }
}
