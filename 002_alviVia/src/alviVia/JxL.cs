/*
 * A tokenizer that walks one string with a cursor and reports errors with a line number and the
 * cursor column. E reads the next token: it skips whitespace, then collects characters until
 * whitespace or a delimiter, meaning any character u accepts. A delimiter met first is returned
 * alone as a one-character token. t peeks at the next token, and Y and S read other kinds of runs.
 * The checks that fail throw through a, and so stop parsing.
 */
namespace alviVia {
  internal sealed class JxL : Jqr {
    private int position;
    private int line;
    private string text = "";

    public JxL() {
      this.position = 0;
      this.line = 0;
    }

    public JxL(string str) {
      this.text = str;
      this.position = 0;
      this.line = 0;
    }

    public JxL(string str, int i) {
      this.text = str;
      this.position = 0;
      this.line = i;
    }

    public string E() {
      string deflt = "";

      if (this.C()) {
        return "";
      }
      this.i();

      while (true) {
        if (this.C()) {
          break;
        }

        // A delimiter ends the token without being consumed, so the next call returns it. If
        // nothing has been collected yet, it becomes the whole token instead.
        char ch = text[position];
        if (u(ch)) {
          if (deflt.Length == 0) {
            position++;
            deflt += ch;
          }
          break;
        }

        // Stop as soon as I hit whitespace.
        if (X(ch)) {
          break;
        }

        deflt += ch;
        position++;
      }
      return deflt;
    }

    public char H() {
      if (C()) {
        return '\0';
      }

      return text[position];
    }

    /// <summary>
    /// Runs E and then restores the cursor, so the same token is read again by the next E.
    /// </summary>
    public string t() {
      int _sSaveState = position;
      string deflt = E();

      position = _sSaveState;
      return deflt;
    }

    /// <summary>
    /// The stop character is consumed but left out of the result. At end of text, whatever has been
    /// collected is returned.
    /// </summary>
    public string Y(char cStopChar) {
      string deflt = "";

      if (C()) {
        return "";
      }

      while (true) {
        if (C()) {
          break;
        }

        char ch = text[position++];
        if (ch == cStopChar) {
          break;
        }

        deflt += ch;
      }

      return deflt;
    }

    /// <summary>
    /// Jumps iCount characters ahead, then collects characters while Jwq.ds accepts them.
    /// </summary>
    public string S(int iCount) {
      string str = "";
      if (C())
        return "";

      this.position = this.position + iCount;
      while (true) {
        if (C())
          break;

        char ch = text[this.position++];
        if (!Jwq.ds(ch)) {
          // Steps back so the rejected character stays unread.
          this.position--;
          break;
        }

        str = str + ch;
      }

      return str;
    }

    public void i() {
      while (true) {
        if (C())
          return;
        if (!this.X(text[position]))
          break;

        this.position++;
      }
    }

    public bool C() {
      return position >= text.Length;
    }

    public bool X(char ch) {
      return Jwq.n(ch);
    }

    public bool u(char ch) {
      // A delimiter is any character that neither Jwq.dw nor Jwq.ds accepts.
      return Jwq.dw(ch) || Jwq.ds(ch) ? false : true;
    }

    public bool F(string strVal, string strExp) {

      if (Jwq.j(strVal)) {
        return false;
      }

      return JqY.KQ(strVal, strExp);
    }

    /// <summary>
    /// True only for a single character that is a delimiter.
    /// </summary>
    public bool D(string strVal) {

      if (Jwq.j(strVal)) {
        return false;
      }

      if (strVal.Length > 1) {
        return false;
      }

      return u(strVal[0]);
    }

    /// <summary>
    /// True for any value of two or more characters, or for a single character that is not a
    /// delimiter.
    /// </summary>
    public bool P(string strVal) {
      if (Jwq.j(strVal)) {
        return false;
      }

      if (strVal.Length > 1) {
        return true;
      }

      return !u(strVal[0]);
    }

    public void t(string valueFound, string expected) {
      if (Jwq.j(valueFound)) {
        B(expected);
      }
    }

    public void H(string valueFound, string expected) {
      if (Jwq.j(valueFound)) {
        B(expected);
      }
      // Reached only with a non-empty value, because B throws first for an empty one.
      if (!JqY.KQ(valueFound, expected)) {
        L(expected, valueFound);
      }
    }

    public void L(string expected, string found) {
      a("Expected '" + expected + "' but found '" + found + "'.");
    }

    public void B(string expected) {
      a("Premature end of line/file while parsing " + expected);
    }

    /// <summary>
    /// The reported column is the cursor offset within the text at the moment of failure.
    /// </summary>
    public void a(string msg) {
      throw Jwq.dY(msg + " Line " + line + ", Column " + position + ".");
    }
  }
}
