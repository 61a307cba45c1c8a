/*
 * Holds an ordered list of child Jwu elements and a list of JtN conditions, with yI reporting kind
 * 2. P and g append generated Jtu children named after this composite, and the seven-argument P
 * runs every condition against a segment. Id compares two composites child by child, and ye writes
 * a cde node containing the children followed by the conditions.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;

namespace alviVia
{
  internal sealed class JJr : Jwu
  {

    private Joi elements = new Joi();
    private Joi conditions = new Joi();

    public override int yI()
    {
      return 2;
    }


    /// <summary>
    /// Sums yy over all children; an empty composite gives 0.
    /// </summary>
    public override int yy()
    {
      int total = 0;

      for (int i = 0; i < elements.Count; i++) {
        Jwu element = (Jwu) elements[i];
        total = total + element.yy();
      }

      return total;
    }


    public int t()
    {
      return elements.Count;
    }


    public Jwu X(int index)
    {
      // An index past the end returns null instead of throwing.
      return (index < elements.Count) ? (Jwu) elements[index] : null;
    }


    public void w(Jwu element)
    {
      elements.Add(element);
    }


    public void g(int type, int minLength, int maxLength, bool optional)
    {
      P(type, minLength, maxLength, optional, "");
    }


    public void P(int type, int minLength, int maxLength, bool optional, string description)
    {
      Jtu element = new Jtu();

      // A child's id is this composite's M() plus a 1-based position; the third child added to
      // "C001" gets "C001.3".
      element.V(this.M() + "." + (this.t() + 1));
      element.lQ(type);
      element.lW(minLength);
      element.lA(maxLength);
      element.F(description);
      if (optional) {
        element.o(0);
      }

      this.w(element);
    }


    public void n(JtN condition)
    {
      conditions.Add(condition);
    }


    public void C(Joi value)
    {

      // Replaces the list by reference, so later n calls also add to the caller's list.
      conditions = value;
    }


    public void P(Jei segment, int position, string name, int line, int column, int offset, Jgv handler)
    {

      for (int i = 0; i < conditions.Count; i++) {
        JtN condition = (JtN) conditions[i];

        condition.S(segment, position, name, line, column, offset, handler);
      }

    }


    /// <summary>
    /// Checks the kind before the cast, so a non-composite returns false. Children must then match
    /// in count, order and kind.
    /// </summary>
    public override bool Id(Jwu other)
    {
      if (other.yI() != 2) return false;
      if (!base.Id(other)) return false;

      JJr composite = (JJr) (object) other;

      Joi mine = elements;
      Joi theirs = composite.elements;

      if (mine == null) mine = new Joi();
      if (theirs == null) theirs = new Joi();

      if (mine.Count != theirs.Count) return false;

      for (int i = 0; i < mine.Count; i++) {

        Jwu first = (Jwu) mine[i];
        Jwu second = (Jwu) theirs[i];
        if ((first.yI() != second.yI()) || (!first.Id(second))) {
          return false;
        }
      }

      return true;
    }


    public override oJ ye()
    {


      Joi attributes = new Joi();
      attributes.Add(JPi.X("name", this.M()));
      attributes.Add(JPi.P("minOccurs", this.g()));
      attributes.Add(JPi.P("maxOccurs", S()));

      oJ node = JPi.n("cde", attributes, "");

      for (int i = 0; i < this.t(); i++) {
        Jwu element = X(i);
        node.q(element.ye());
      }

      for (int i = 0; i < conditions.Count; i++) {
        JtN condition = (JtN) conditions[i];
        node.q(condition.F());
      }

      return node;
    }


    /// <summary>
    /// Copies the base state, then refills both lists with the same child and condition objects as
    /// source, so the two composites share them.
    /// </summary>
    public void IG(JJr source)
    {
      base.IG(source);

      elements.Clear();
      conditions.Clear();

      for (int i = 0; i < source.elements.Count; i++) {
        elements.Add(source.elements[i]);
      }

      for (int i = 0; i < source.conditions.Count; i++) {
        conditions.Add(source.conditions[i]);
      }

    }
  }
}
