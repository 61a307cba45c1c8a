/*
 * Bda is a tree node with a parent link and a doubly linked list of siblings. Subclasses supply
 * the children (JK first, JI last, JQ count), the two names (Jy, Je), a type code (Jl) and a field
 * holder (Jm). S resolves a path one step at a time: "." is this node, ".." is the parent, and a
 * name may carry a predicate [n], [@field=value], [last()-k] or [name=value]. L builds the
 * reverse: a "/name[k]" path from the root down to this node.
 */
using System;

namespace alviVia {
  class Bda : ede {
    public Bda j() {
      return parentInternal;
    }
    public void E(Bda p) {
      parentInternal = p;
    }
    public virtual int JQ() {
      return 0;
    }
    public virtual Bda JK() {
      return null;
    }
    public virtual Bda JI() {
      return null;
    }
    public virtual String Jy() {
      return "";
    }
    public virtual String Je() {
      return "";
    }
    public virtual int Jl() {
      return 0;
    }
    public Bda w() {
      return nextSiblingInternal;
    }
    /// <summary>
    /// Also sets n's back link to this, so both directions stay consistent; the old next sibling's
    /// back link is left as it was.
    /// </summary>
    public void P(Bda n) {
      nextSiblingInternal = n;
      if (n != null) {
        n.prevSiblingInternal = this;
      }
    }
    /// <summary>
    /// Mirror of P: sets the previous sibling and points that sibling's forward link back at this
    /// node.
    /// </summary>
    public void j(Bda p) {
      prevSiblingInternal = p;
      if (p != null) {
        p.nextSiblingInternal = this;
      }
    }
    public virtual void xm(Bda child) {
    }
    public virtual void Ie(Bda child, int i) {
    }
    public virtual Bgd JN() {
      return null;
    }
    public virtual Bgd Jm() {
      return null;
    }
    /// <summary>
    /// True only when Jm gives a field holder, that holder has a field called name, and ewa.UT
    /// matches val against the field's current value F().
    /// </summary>
    public bool M(string name, string val) {
      Bgd fg = Jm();
      if (fg == null)
        return false;

      Bdh ec = fg.E(name);
      if (ec == null)
        return false;

      return ewa.UT(val, ec.F());
    }
    /// <summary>
    /// Like M, except a null val accepts any field that exists.
    /// </summary>
    public bool a(string name, string val) {
      Bgd fg = Jm();
      if (fg == null)
        return false;

      Bdh ec = fg.E(name);
      if (ec == null)
        return false;

      return (val == null || ewa.UT(val, ec.F()));
    }
    /// <summary>
    /// A null or empty step, or "*", matches any node; otherwise the step is compared with Jy first
    /// and then with Je.
    /// </summary>
    public virtual bool xT(string s) {
      if ((s == null || s.Length == 0) || s.Equals("*")) {
        return true;
      }
      else if (ewa.UT(s, Jy())) {
        return true;
      }
      else return ewa.UT(s, Je());
    }

    /// <summary>
    /// tok.E() gives the current step text. With chk true, the step is tested against this node and
    /// the result is this node. With chk false, a matching child is searched for. When tok.B() is
    /// true, resolution continues from the node found, with chk false.
    /// </summary>
    public Bda S(edx tok, bool chk) {
      Bda node = null;
      string t = tok.E();
      if (t.Equals(".")) {
        node = this;
      }
      else if (t.Equals("..")) {
        node = parentInternal;
      }
      else {
        int i = 0;
        int j = 0;
        string aa = "";
        // Splits a step such as N1[2] into the trimmed name before "[" and the trimmed predicate
        // text up to "]".
        if ((i = t.IndexOf("[", StringComparison.Ordinal)) > -1) {
          j = t.IndexOf("]", i, StringComparison.Ordinal);
          aa = ewa.Bl(t, i + 1, j).Trim();
          t = ewa.Bl(t, 0, i).Trim();
        }
        // In check mode, a non-empty name that this node does not match ends resolution with null.
        if (t.Length > 0 & chk && !xT(t)) { // not a match, something could be wrong
          return null;
        }
        // Predicates apply only when there are children; with no children a search finds nothing.
        if (aa.Length > 0 && JK() != null) {
          if (isNumeric(aa)) {
            // integer value - find the item in the list
            i = parseNumber(aa);
            // The index is 1-based and is bounded by the total child count, not by the count of
            // children with this name.
            if (i < 1 || i > JQ()) {
              return null;
            }
            // Counts down over children that match the name, so [2] stops at the second match;
            // with too few matches the loop ends with node null.
            if (!chk) {
              // not checking - find the matching
              node = JK();
              while (node != null) {
                if (node.xT(t)) {
                  i--;
                }
                if (i == 0) {
                  break;
                }
                node = node.w();
              }

            }
            else if (i != 1) {
              // In check mode this node stands for a single instance, so only [1] passes.
              return null;
            }
          }
          else if (aa.StartsWith("@", StringComparison.Ordinal)) {
            // find the field - @field OR @field="value"
            string mm = "";
            string vv = "";
            // Needs at least one character between "@" and "=". For @ID="5": mm is ID, i moves
            // past the opening quote and j moves before the closing quote, so vv is 5.
            if ((i = aa.IndexOf("=", 1, StringComparison.Ordinal)) > 1) {
              mm = ewa.Bl(aa, 1, i).Trim();
              i++;
              j = aa.Length - 1;
              if (aa[j] == '"' || aa[j] == '\'') {
                // Leading characters are skipped only while they equal the closing quote
                // character.
                while (i < j && aa[i] == aa[j]) {
                  i++;
                }
              }
              if (aa[j] == '"' || aa[j] == '\'') {
                char q = aa[j];
                while (j >= i && aa[j] == q) {
                  j--;
                }
              }
              vv = ewa.Bl(aa, i, j + 1).Trim();

            }
            else {
              // With no "=", vv stays empty, so M is asked to match the field against an empty
              // string.
              mm = ewa.UM(aa,1).Trim();
            }
            if (!chk) {
              // find the element - if there is a match do not
              // return these attrs, we just need to get to
              // the children to return the appropriate value
              node = JK();
              while (node != null) {
                if (node.xT(t) &&
                          node.M(mm, vv)) {
                  break;
                }
                node = node.w();
              }
            }
            else if (!this.M(mm, vv)) {
              return null;
            }
          }
          else if (aa.StartsWith("last()", StringComparison.Ordinal)) {

            // j is the number of matching children to skip from the end. last() takes the last
            // match and last()-1 the one before it. A non-numeric offset gives null.
            j = 0;
            if ((i = aa.IndexOf("-", StringComparison.Ordinal)) > -1) {
              string k = ewa.UM(aa, i + 1).Trim();
              if (isNumeric(k)) {
                j = parseNumber(k);
              }
              else {
                return null;
              }
            }
            // Walks backward from the last child over the previous-sibling links.
            node = JI();
            while (node != null) {
              if (node.xT(t)) {
                if (j == 0) {
                  break;
                }
                j--;
              }
              node = node.prevSiblingInternal;
            }
          }
          else {
            // will only return civalues that match this value
            // find the civalue - [ci=value] OR [value]
            string mm = "";
            string vv = "";
            // Needs a field name before "="; quote stripping works as in the @ branch.
            if ((i = aa.IndexOf("=", StringComparison.Ordinal)) > 0) {
              mm = ewa.Bl(aa, 0, i).Trim();
              i++;
              j = aa.Length - 1;
              if (aa[j] == '"' || aa[j] == '\'') {
                while (i < j && aa[i] == aa[j]) {
                  i++;
                }
              }
              if (aa[j] == '"' || aa[j] == '\'') {
                char q = aa[j];
                while (j >= i && aa[j] == q) {
                  j--;
                }
              }
              vv = ewa.Bl(aa, i, j + 1).Trim();
            }
            else {
              // A bare [name] asks a() to match the field against an empty string.
              mm = aa.Trim();
              vv = "";
            }
            if (!chk) {
              // find the element - if there is a match do not
              // return these attrs, we just need to get to
              // the children to return the appropriate value
              node = JK();
              while (node != null) {
                if (node.xT(t) &&
                          node.a(mm, vv)) {
                  break;
                }
                node = node.w();
              }
            }
            else if (!a(mm, vv)) {
              return null;
            }
          }
        }
        else if (!chk) {
          // With no predicate, takes the first child that matches the name.
          node = JK();
          while (node != null) {
            if (node.xT(t)) {
              break;
            }
            node = node.w();
          }
        }
      }
      // Check mode always yields this node once its tests pass.
      if (chk) {
        node = this;
      }
      // A null node ends resolution, even when steps remain.
      if (tok.B() && node != null) {
        return node.S(tok, false);
      }
      return node;
    }
    //used to create the fully qualified path
    public virtual string L() {
      // Recursion ends at a node with no parent, which contributes "".
      if (parentInternal != null) {
        return parentInternal.D(this);
      }
      return "";
    }

    /// <summary>
    /// Builds the parent's path plus "/Jy[k]", where k counts children with C's name up to and
    /// including C. If the first and third children are both N1, the third gives "/N1[2]". If C is
    /// not a child, only the parent path is returned.
    /// </summary>
    protected internal string D(Bda C) {
      string s = this.L();
      int c = 0;
      string t = C.Jy();
      Bda counter1 = this.JK();
      while (counter1 != null) {
        if (ewa.UT(t, counter1.Jy())) {
          c++;
        }
        if (counter1 == C) {
          return s + "/" + t + "[" + c + "]";
        }
        counter1 = counter1.w();
      }
      return s;
    }
    /// <summary>
    /// An empty string counts as numeric; for "last()-" this gives an offset of 0.
    /// </summary>
    private static bool isNumeric(string s) {
      for (int counter1 = s.Length, p = 0; p < counter1; p++) {
        if (!char.IsDigit(s[p])) {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Reads ASCII digits left to right, e.g. "12" gives 1*10+2=12.
    /// </summary>
    private static int parseNumber(string s) {
      int n = 0;
      for (int counter1 = s.Length, p = 0; p < counter1; p++) {
        n = (n * 10 + (s[p] - '0'));
      }
      return n;
    }

    /// <summary>
    /// The three links are kept in step by E, P and j, and by the child methods of subclasses.
    /// </summary>
    private Bda parentInternal = null;

    private Bda nextSiblingInternal = null;

    private Bda prevSiblingInternal = null;
  }
}
