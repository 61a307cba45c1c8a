/*
 * Turns delimited text into segment objects and describes the header and trailer segments of three
 * delimiter-based formats. BKu is a per-character state machine: callers set its delimiters and an
 * optional segment schema, feed text through P, then call pW, after which M returns the last
 * completed segment and any owner has been notified. BKf, BKq and BKo each hold their own segment
 * schemas, which are BKC objects built from simple BNo and composite Bde element definitions. BKf
 * and BKo also each keep a private BKu to parse their first header. BKY roots a tree of schemas
 * that can be searched by slash path, and BKS expands ranges written as two equal-length bounds
 * joined by a colon.
 */
using System;
using System.Collections;
using alviVia;

namespace alviVia
{
  #pragma warning disable 1066
  #pragma warning disable 1591

  internal sealed class BKS : ede
  {
    /// <summary>
    /// True only when a colon appears after the first character; a leading colon at index 0, or no
    /// colon at all, gives false.
    /// </summary>
    public static bool B(System.String value)
    {
      return value.IndexOf(':') > 0;
    }

    /// <summary>
    /// Raises chars[index] by one code point unless it has already reached limit, and reports
    /// whether it moved; IT drives all of its counting loops with this.
    /// </summary>
    public static bool j(char[] chars, int index, char limit)
    {
      if (chars[index] >= limit)
        return false;
      chars[index] = (char)(chars[index] + 1);
      return true;
    }

    /// <summary>
    /// Top of the character's class: an ASCII upper-case letter maps to 'Z', lower-case to 'z' and
    /// a digit to '9'. Any other character comes back unchanged, so as a limit it stops j from
    /// incrementing it at all.
    /// </summary>
    public static char Y(char c)
    {
      int code = c;
      if (code >= 65 && code <= 90)
        return 'Z';
      else if (code >= 97 && code <= 122)
        return 'z';
      else if (code >= 48 && code <= 57)
        return '9';
      return c;
    }

    /// <summary>
    /// Bottom of the character's class, the counterpart of Y: 'A', 'a' or '0', else the character
    /// itself. IT uses it to restart positions after a more significant one is incremented.
    /// </summary>
    public static char D(char c)
    {
      int code = c;
      if (code >= 65 && code <= 90)
        return 'A';
      else if (code >= 97 && code <= 122)
        return 'a';
      else if (code >= 48 && code <= 57)
        return '0';
      return c;
    }

    /// <summary>
    /// Appends every string from the first bound to the last bound, counting like an odometer where
    /// each position runs within its own class. The last bound caps a position once every position
    /// to its left already matches it. For bounds A1 and A3 it adds A1; position 1 is then capped
    /// at '3' because 'A' matches, giving A2 and A3; position 0 is capped at 'A' and adds nothing.
    /// </summary>
    public static void IT(System.String range, Bha result)
    {
      int separator = range.IndexOf(':');
      System.String first = ewa.Bl(range, 0, separator);
      System.String last = ewa.UM(range, separator + 1);
      // Bounds of different lengths yield no entries at all, not even the first bound.
      if (first.Length != last.Length)
        return;

      char[] firstChars = first.ToCharArray();
      char[] lastChars = last.ToCharArray();
      // current is a working copy mutated in place; each emitted string is a new string built from
      // it.
      char[] current = new char[firstChars.Length];
      {
        int i;
        for (i = 0; i < current.Length; i++)
        {
          current[i] = firstChars[i];
        }
      }

      result.Add(first);
      for (int position = current.Length - 1; position >= 0; position--)
      {
        // A position normally counts up to its class maximum. When it is the first position, or
        // the one before it already equals the last bound, the last bound's character becomes the
        // cap, which keeps the count from passing the end of the range.
        char limit = Y(current[position]);
        if ((position > 0 && current[position - 1] == lastChars[position - 1]) || position == 0)
          limit = lastChars[position];
        while (j(current, position, limit))
        {
          // After a carry into this position, every position to its right restarts at its class
          // minimum.
          for (int next = position + 1; next < current.Length; next++)
          {
            current[next] = D(current[next]);
          }

          result.Add(new System.String(current));
          // Exhausts each less significant position from the right before the outer loop carries
          // again, adding one string per step and resetting the positions to its right afterwards.
          for (int inner = current.Length - 1; inner > position; inner--)
          {
            char innerLimit = Y(current[inner]);
            if ((inner > 0 && current[inner - 1] == lastChars[inner - 1]) || inner == 0)
              innerLimit = lastChars[inner];
            while (j(current, inner, innerLimit))
            {
              result.Add(new System.String(current));
            }

            for (int reset = inner; reset < current.Length; reset++)
            {
              current[reset] = D(current[reset]);
            }
          }
        }
      }
    }

    public BKS()
    {

    }

  }

  /// <summary>
  /// Schema for one segment: an ordered list of element definitions plus validation rules, with an
  /// optional tag that overrides the base name when the identifier is reported.
  /// </summary>
  internal sealed class BKC : BNf
  {
    private System.String tag = "";

    private Bha elements = new Bha();
    private Bha rules = new Bha();

    public BKC()
    {
      // Marks the node with BKa.O, the kind BKY.g checks before casting a found node to BKC.
      S(BKa.O);
    }

    /// <summary>
    /// Returns the schema to its freshly constructed state; BKq and BKo call this before redefining
    /// segments so a rebuild does not append to the old definitions.
    /// </summary>
    public void F()
    {
      S(BKa.O);
      tag = "";
      this.elements.Clear();
      rules.Clear();
    }

    public override System.String JO()
    {
      // Falls back to the base name from u() when no tag has been set.
      return tag.Length > 0 ? tag : this.u();
    }

    public void P(System.String value)
    {
      tag = value;
    }

    public int n()
    {
      return this.elements.Count;
    }

    public Bxo u(int index)
    {
      // An index at or past the end returns null instead of throwing; a negative index still
      // reaches the list indexer.
      if (index < this.elements.Count)
        return (Bxo)this.elements[index];
      return null;
    }

    public Bde n(int index)
    {
      // Caller must know the element is a composite, as BKf does right after adding one with E.
      return (Bde)(object)this.u(index);
    }

    public void o(Bxo element)
    {
      this.elements.Add(element);
    }

    public void Wr(System.String name, int type, int minLength, int maxLength)
    {
      j(name, type, minLength, maxLength, false);
    }

    public void j(System.String name, int type, int minLength, int maxLength, bool optional)
    {
      S(name, type, minLength, maxLength, optional, "");
    }

    /// <summary>
    /// Builds a simple element definition and calls w(0) on it when optional. The shorter overloads
    /// pass non-optional and an empty description.
    /// </summary>
    public void S(System.String name, int type, int minLength, int maxLength, bool optional, System.String description)
    {
      BNo element = new BNo();
      element.H(name);
      element.a(type);
      element.P(minLength);
      element.k(maxLength);
      element.C(description);
      if (optional)
      {
        element.w(0);
      }

      o(element);
    }

    public void E(System.String name, bool optional)
    {
      P(name, optional, "");
    }

    /// <summary>
    /// Composite counterpart of S; its components are added afterwards through the Bde that
    /// n(index) returns.
    /// </summary>
    public void P(System.String name, bool optional, System.String description)
    {
      Bde composite = new Bde();
      composite.H(name);
      composite.C(description);
      if (optional)
      {
        composite.w(0);
      }

      o(composite);
    }

    /// <summary>
    /// Sum of every element's Js(), the value BKo's length check reads as an element's maximum, so
    /// this is the total maximum width.
    /// </summary>
    public int M()
    {
      int total = 0;
      for (int i = 0; i < this.elements.Count; i++)
      {
        Bxo element = (Bxo)this.elements[i];
        total += element.Js();
      }

      return total;
    }

    public void X(BNC rule)
    {
      rules.Add(rule);
    }

    /// <summary>
    /// Keeps the given list itself, so later X calls add to the caller's list.
    /// </summary>
    public void g(Bha value)
    {
      rules = value;
    }

    /// <summary>
    /// Runs every rule in insertion order with the same arguments, all writing into the one result
    /// object.
    /// </summary>
    public void k(BdS data, int index, System.String value, int line, int column, int count, BNJ result)
    {
      for (int i = 0; i < rules.Count; i++)
      {
        BNC rule = (BNC)rules[i];
        rule.t(data, index, value, line, column, count, result);
      }
    }

    /// <summary>
    /// Serialises the schema as a seg node with tag, name and occurrence attributes; element nodes
    /// come first and rule nodes after them.
    /// </summary>
    public override eig Jv()
    {
      Bha attributes = new Bha();
      attributes.Add(BMS.k("tag", JO()));
      attributes.Add(BMS.k("name", this.u()));
      attributes.Add(BMS.g("minOccurs", base.n()));
      attributes.Add(BMS.g("maxOccurs", this.o()));
      eig node = BMS.QW("seg", attributes, "");
      for (int i = 0; i < this.n(); i++)
      {
        Bxo element = this.u(i);
        node.q(element.Jc());
      }

      for (int i = 0; i < rules.Count; i++)
      {
        BNC rule = (BNC)rules[i];
        node.q(rule.B());
      }

      return node;
    }
  }

  /// <summary>
  /// Character-at-a-time segment parser. state 0 collects the tag, 1 an element value, 2 a
  /// component and 3 a sub-component. buffer holds the text read since the last boundary, and each
  /// finished segment is stored as last and reported to owner when one is set.
  /// </summary>
  internal class BKu : ede
  {
    private int state;

    private Bgd current;
    private Bgd last;
    /// <summary>
    /// Set by the delimiter that delimiters.n() returns; the next character is then appended
    /// literally, whatever it is.
    /// </summary>
    private bool escaped;

    private BKC schema;
    private Biu owner;
    private System.Text.StringBuilder buffer = new System.Text.StringBuilder();
    private Bxa delimiters = new Bxa();

    /// <summary>
    /// B() resets parsing state only, so owner and last are cleared here explicitly.
    /// </summary>
    public BKu()
    {
      B();
      this.state = 0;
      escaped = false;
      current = null;
      last = null;
      schema = null;
      this.owner = null;
    }

    /// <summary>
    /// Attaches an owner for tag and segment notifications and clears last, so M does not report a
    /// segment from earlier use.
    /// </summary>
    public void R(Biu value)
    {
      B();
      this.owner = value;
      current = null;
      last = null;
      schema = null;
    }

    /// <summary>
    /// Copies the given delimiters into this parser's own set through TU rather than keeping the
    /// caller's object.
    /// </summary>
    public void D(Bxa value)
    {
      delimiters.TU(value);
    }

    public virtual void fT(BKC value)
    {
      schema = value;
    }

    public Bgd M()
    {
      return last;
    }

    /// <summary>
    /// Drops any half-built segment and the schema but keeps owner, delimiters and last, so M still
    /// returns the previous result.
    /// </summary>
    public void w()
    {
      SetState(0);
      current = null;
      schema = null;
    }

    public void B()
    {
      this.w();
    }

    /// <summary>
    /// Emits a segment still open at the end of input, for text with no final terminator. A value
    /// still in buffer is not added to it first.
    /// </summary>
    public virtual void pW()
    {
      if (current != null)
      {
        E(current);
        this.w();
      }
    }

    public void P(BLB location, System.String text)
    {
      for (int i = 0; i < text.Length; i++)
      {
        B(location, text[i]);
      }
    }

    /// <summary>
    /// Feeds one character. Escape handling comes first, then the state handler, then element
    /// bookkeeping on current, then the terminator check, so a terminator is tested only after the
    /// handler has acted on it.
    /// </summary>
    public void B(BLB location, char c)
    {
      // Kept to detect the tag-to-element transition made by the handler below.
      int previousState = this.state;

      if (escaped)
      {
        buffer.Append(c);
        escaped = false;
      }
      else if (c == delimiters.n())
      {
        escaped = true;
      }
      else
      {
        switch (this.state)
        {
          case 0:
            IN(location, c);
            break;
          case 1:
            fU(c);
            break;
          case 2:
            ParseComponent(c);
            break;
          case 3:
            ParseSubComponent(c);
            break;
        }

        // When the tag has just ended, or c is delimiters.t() or delimiters.C(), a new empty
        // element is appended at this location for the following value. A delimiters.S() character
        // instead calls current.B().
        if (current != null)
        {
          if (previousState == 0 && this.state == 1)
          {
            current.wL(new Bdh(location.W, location.E));
          }
          else if (c == delimiters.t() || c == delimiters.C())
          {
            current.wL(new Bdh(location.W, location.E));
          }
          else if (c == delimiters.S())
          {
            current.B();
          }
        }

        // On a terminator, a plain element still being read is completed first; then the segment
        // is emitted and the parser returns to state 0.
        if (fO(c))
        {
          if (current != null)
          {
            if (this.state == 1 && buffer.Length > 0)
            {
              H(c);
            }

            E(current);
          }

          this.w();
        }
      }
    }

    /// <summary>
    /// Alternative input path: characters are buffered until '&gt;' and the whole text is handed to
    /// the given parser. A returned segment is emitted. A null segment with a non-empty message
    /// raises code 1099; a null one without a message is dropped.
    /// </summary>
    public void Y(BLB location, char c, BLM parser)
    {
      buffer.Append(c);
      if (c == '>')
      {
        System.String[] error = new System.String[1];
        Bgd segment = parser.S(buffer.ToString(), error);
        BLw.X(buffer, 0);
        if (segment != null)
        {
          current = segment;
          E(current);
          this.w();
        }
        else if (error[0] != null &&
          error[0].Length > 0)
        {
          throw new ewr(1099, error[0]);
        }
      }
    }

    /// <summary>
    /// Same as Y, except the text ends at '}' and Bxz.X does the parsing.
    /// </summary>
    public void H(BLB location, char c, Bxz parser)
    {
      buffer.Append(c);
      if (c == '}')
      {
        System.String[] error = new System.String[1];
        Bgd segment = parser.X(buffer.ToString(), error);
        BLw.X(buffer, 0);
        if (segment != null)
        {
          current = segment;
          E(current);
          this.w();
        }
        else if (error[0] != null &&
          error[0].Length > 0)
        {
          throw new ewr(1099, error[0]);
        }
      }
    }

    protected internal virtual bool fO(char c)
    {
      return delimiters.E(c);
    }

    protected internal virtual bool fv(char c)
    {
      return delimiters.R(c);
    }

    /// <summary>
    /// State 0: characters for which BLw.Y holds, other than the C delimiter, are skipped, and a
    /// delimiters.R character ends the tag. CR or LF before any tag text is ignored, so line breaks
    /// between segments do not join the next tag.
    /// </summary>
    protected internal virtual void IN(BLB location, char c)
    {
      if (BLw.Y(c) && c != delimiters.C())
      {
      }
      else if (this.fv(c))
      {
        Im(location, true);
      }
      else
      {
        if (buffer.Length == 0 && (c == '\r' || c == '\n'))
          return;

        buffer.Append(c);
      }
    }

    /// <summary>
    /// Starts a segment from the buffered tag, stepping the column back by the tag's length and,
    /// with afterSeparator, over the separator too. For example, position 4 and tag ISA give column
    /// 0, or 1 without the separator.
    /// </summary>
    protected internal virtual void Im(BLB location, bool afterSeparator)
    {
      int column = location.E - buffer.Length - 1;
      if (!afterSeparator)
        column++;

      current = new Bgd(location.W, column);
      current.n(buffer.ToString());
      // The owner hears the tag before the schema is applied and before any element is read.
      C(current.S());

      if (schema != null)
      {
        current.L(schema);
      }

      SetState(1);
    }

    /// <summary>
    /// State 1: a delimiters.i or delimiters.R character ends the current element; anything else is
    /// element text.
    /// </summary>
    protected internal virtual void fU(char c)
    {
      if (delimiters.i(c) || delimiters.R(c))
      {
        H(c);
      }
      else
      {
        buffer.Append(c);
      }
    }

    /// <summary>
    /// Completes the last element. It is composite when c is a delimiters.i character or its schema
    /// definition's aM() says so. A composite passes the buffer to ParseComponent as its first
    /// component; otherwise the buffer becomes the element's value.
    /// </summary>
    protected internal void H(char c)
    {
      System.Boolean composite = false;
      Bxo definition = current.ww(current.k() - 1);
      if (delimiters.i(c))
      {
        composite = true;
      }
      else if (definition != null)
      {
        composite = definition.aM();
      }

      Bdh element = current.g();
      element.q(definition);
      if (composite)
      {
        // Assigned directly instead of through SetState, so the buffer survives to become the
        // first component.
        this.state = 2;
        ParseComponent(c);
      }
      else
      {
        element.k(buffer.ToString());
        SetState(1);
      }
    }

    protected internal int D()
    {
      return buffer.Length;
    }

    protected internal System.String k()
    {
      return buffer.ToString();
    }

    protected internal int i()
    {
      return this.state;
    }

    protected internal BKC n()
    {
      return schema;
    }

    /// <summary>
    /// Asks the owner to resolve a schema for the current tag under the given standard, then
    /// applies whatever schema this parser holds. current must be set whenever an owner is present.
    /// </summary>
    protected internal void i(BLe standard)
    {
      if (this.owner != null)
      {
        this.owner.FireResolveSchema(standard, current.S());
        if (schema != null)
        {
          current.L(schema);
        }
      }
    }

    /// <summary>
    /// State 2: on any delimiters.u character the buffer becomes a new component of the last
    /// element. A C character moves on to sub-component parsing. An R character finishes the
    /// element through wc and returns to state 1, and any other character stays in state 2.
    /// </summary>
    private void ParseComponent(char c)
    {
      if (delimiters.u(c))
      {
        Bdi component = new Bdi();
        component.n(buffer.ToString());
        current.g(component, delimiters.R(c));
        if (delimiters.C(c))
        {
          // The buffer is not cleared yet, so ParseSubComponent stores the same text as the first
          // sub-component and the component itself is left empty.
          component.n("");
          ParseSubComponent(c);
        }
        else if (delimiters.R(c))
        {
          current.wc(delimiters);
          SetState(1);
        }
        else
        {
          SetState(2);
        }
      }
      else
      {
        buffer.Append(c);
      }
    }

    /// <summary>
    /// State 3: each delimiter closes a sub-component. A k character also closes the enclosing
    /// component, going to state 1 through wc when it is an R character too, or to state 2 through
    /// wn otherwise. Other delimiters stay in state 3.
    /// </summary>
    private void ParseSubComponent(char c)
    {
      if (delimiters.u(c))
      {
        Bdi component = new Bdi();
        component.n(buffer.ToString());
        current.wd(component);
        if (delimiters.k(c))
        {
          if (delimiters.R(c))
          {
            current.wc(delimiters);
            SetState(1);
          }
          else
          {
            current.wn(delimiters);
            SetState(2);
          }
        }
        else
        {
          SetState(3);
        }
      }
      else
      {
        buffer.Append(c);
      }
    }

    /// <summary>
    /// Every state change except the one in H also cancels a pending escape and empties the buffer.
    /// </summary>
    private void SetState(int value)
    {
      this.state = value;
      escaped = false;
      BLw.X(buffer, 0);
    }

    /// <summary>
    /// Remembers the segment for M and notifies the owner with xp and then xf, in that order.
    /// </summary>
    protected internal void E(Bgd segment)
    {
      last = segment;
      if (this.owner != null)
      {
        this.owner.xp(segment);
        this.owner.xf(segment);
      }
    }

    protected internal void C(System.String tag)
    {
      if (this.owner != null)
      {
        this.owner.xJ(tag);
      }
    }
  }

  internal sealed class BKf : BLe
  {
    /// <summary>
    /// Created with no owner, so parsing the header notifies nobody.
    /// </summary>
    private BKu parser = new BKu();

    private BKC stxSchema = new BKC();
    private BKC batSchema = new BKC();
    private BKC eobSchema = new BKC();
    private BKC endSchema = new BKC();

    public BKf()
    {
      this.parser.R(null);
      // Tag slots follow the same order as BKo's ISA, GS, ST, SE, GE, IEA list. MHD and MTR get no
      // schema here, so fW returns null for them.
      k = new System.String[] { "STX", "BAT", "MHD", "MTR", "EOB", "END" };
      this.DefineSegment("STX", stxSchema);
      this.DefineSegment("BAT", batSchema);
      this.DefineSegment("EOB", eobSchema);
      this.DefineSegment("END", endSchema);
    }

    public override void Jf()
    {
      base.Jf();

      this.parser.R(null);
    }

    public override int Jd()
    {
      return 3;
    }

    public override void JG()
    {
      base.JG();

      this.parser.B();
    }

    /// <summary>
    /// Default delimiters: S gets '+' and B the apostrophe, the setters BKo.Il uses for element
    /// separator and terminator; w gets ':', a gets '?', Y gets '=', and o is cleared to 0.
    /// </summary>
    public override void xh(Bxa delimiters)
    {
      delimiters.S((char)0x2B);
      delimiters.B((char)0x27);
      delimiters.w((char)0x3A);
      delimiters.o((char)0x0);
      delimiters.a((char)0x3F);
      delimiters.Y((char)0x3D);
    }

    public override System.String xZ(Bgd segment)
    {
      return "";
    }

    public override System.String fs(Bgd segment)
    {
      return "";
    }

    public override System.String fc(Bgd segment)
    {
      return segment.F(0);
    }

    /// <summary>
    /// Reads element 1: its first component when it has components, otherwise its whole value.
    /// </summary>
    public override System.String fb(Bgd segment)
    {
      Bdh element = segment.q(1);
      if (element.BV() > 0)
      {
        return element.B(0).n();
      }

      return element.q();
    }

    /// <summary>
    /// For MHD, the second component of element 1 goes to fl, the call BKo uses to store the
    /// version that JJ later reads back. Fewer than two components leaves the stored value as it
    /// was.
    /// </summary>
    public override void fA(Bgd segment)
    {
      System.String tag = segment.S();
      if ("MHD".Equals(tag))
      {
        Bdh element = segment.q(1);
        if (element.BV() >= 2)
        {
          fl(element.B(1).n());
        }
      }
    }

    public override System.String Jx()
    {
      return "";
    }

    public override Bgd Il(BLB location, System.String text)
    {
      return this.ParseHeader(location, text);
    }

    public override BKC fW(System.String tag)
    {
      if ("STX".Equals(tag))
      {
        return stxSchema;
      }
      else if ("BAT".Equals(tag))
      {
        return batSchema;
      }
      else if ("EOB".Equals(tag))
      {
        return eobSchema;
      }
      else if ("END".Equals(tag))
      {
        return endSchema;
      }

      return null;
    }

    public override System.String fN(Bgd segment)
    {
      return "";
    }
    
    public override System.Boolean Jp()
    {
      return false;
    }

    public override void fQ(Bgd segment)
    {
      segment.j(fW("STX"));
    }

    public override void fK(Bgd segment)
    {
      segment.j(fW("BAT"));
    }

    /// <summary>
    /// With a schema, the segment gets that schema's first child schema from P(0); without one,
    /// only the tag MHD is set.
    /// </summary>
    public override void QQ(BKY schema, System.String messageType, Bgd segment)
    {
      if (schema != null)
      {
        segment.j(schema.P(0));
      }
      else
      {
        segment.n("MHD");
      }
    }

    public override void fI(Bgd segment)
    {

    }

    /// <summary>
    /// The text must begin with STX or code 1099 is raised. The parser is reset, given the base
    /// delimiters and the STX schema, fed the text and flushed, and its last segment is returned.
    /// </summary>
    private Bgd ParseHeader(BLB location, System.String text)
    {
      if (!text.StartsWith("STX", System.StringComparison.Ordinal))
      {
        throw new ewr(1099,
          "Could not locate STX segment. Make sure the Encoding set matches the document encoding.");
      }

      Bxa delimiters = B();
      this.parser.w();
      this.parser.D(delimiters);
      this.parser.fT(fW("STX"));
      this.parser.P(location, text);
      this.parser.pW();
      return this.parser.M();
    }

    /// <summary>
    /// Gives the schema its tag, then its element layout. STX gets four composites of two
    /// components each, filled through the Bde from n(i), plus four simple elements. BAT and EOB
    /// get no elements and END gets one.
    /// </summary>
    private void DefineSegment(System.String tag, BKC schema)
    {
      schema.j(tag);
      schema.P(tag);
      if ("STX".Equals(tag))
      {
        schema.E("STX1", false);
        Bde composite = schema.n(0);
        composite.k(1, 0, -1, false);
        composite.k(3, 1, 1, false);
        schema.E("STX2", false);
        composite = schema.n(1);
        composite.k(3, 0, -1, true);
        composite.k(3, 0, -1, true);
        schema.E("STX3", false);
        composite = schema.n(2);
        composite.k(3, 0, -1, false);
        composite.k(3, 0, -1, true);
        schema.E("STX4", false);
        composite = schema.n(3);
        composite.k(5, 6, 6, false);
        composite.k(6, 6, 6, true);
        schema.j("STX5",
          3, 0, -1, false);
        schema.j("STX6",
          3, 0, -1, true);
        schema.j("STX7",
          3, 0, -1, true);
        schema.j("STX8",
          3, 1, 1, true);
      }
      else if (BLw.k(tag, "BAT"))
      {
        return;
      }
      else if (BLw.k(tag, "EOB"))
      {
        return;
      }
      else if (BLw.k(tag, "END"))
      {
        schema.Wr("END1",
          4, 1, 5);
      }
    }
  }

  /// <summary>
  /// Root of a schema tree for one document type, holding spec name, version and document type,
  /// with lookup of segment schemas by path.
  /// </summary>
  internal sealed class BKY : BNf
  {
    private System.String specName = "";
    private System.String version = "";
    private System.String docType = "";
    public BKY()
    {
      S(0);
    }

    /// <summary>
    /// Version and document type joined by a hyphen: version V and type T give V-T; with both empty
    /// the result is just a hyphen.
    /// </summary>
    public System.String M()
    {
      return version + "-" + docType;
    }

    public System.String w()
    {
      return docType;
    }

    public void F(System.String value)
    {
      docType = value;
    }

    public System.String B()
    {
      return specName;
    }

    public void n(System.String value)
    {
      specName = value;
    }

    public System.String D()
    {
      return version;
    }

    public void M(System.String value)
    {
      version = value;
    }

    /// <summary>
    /// Returns the segment schema at a slash path, or null when the path is not found or ends at a
    /// node whose kind is not BKa.O.
    /// </summary>
    public BKC g(System.String path)
    {
      BNf node = FindByPath(this, path);
      if (node != null && node.P() == BKa.O)
      {
        return (BKC)(object)node;
      }

      return null;
    }

    /// <summary>
    /// Wraps the serialised tree in a new eix document after calling Gl(true) on it.
    /// </summary>
    public eix k()
    {
      eix document = new eix(null, new System.Object());
      document.Gl(true);
      document.B(this.Jv());

      return document;
    }

    public override eig Jv()
    {
      Bha attributes = new Bha();
      attributes.Add(BMS.k("name", this.u()));
      attributes.Add(BMS.k("docType", w()));
      attributes.Add(BMS.k("specName", B()));
      attributes.Add(BMS.k("version", D()));

      eig node = BMS.QW("ts", attributes, "");

      // Children are added through q after the ts attributes are written.
      this.q(node);

      return node;
    }

    private static System.String StripLeadingSlash(System.String path)
    {
      if (path.StartsWith("/", System.StringComparison.Ordinal))
        return ewa.UM(path, 1);
      return path;
    }

    /// <summary>
    /// Walks one path step per call. A single leading slash is dropped, and the text before the
    /// next slash at position 1 or later names the child. A child is matched first by u() and, only
    /// if none matches, by JO(). For /A/B it finds child A and then searches A for B; any missing
    /// step gives null.
    /// </summary>
    private static BNf FindByPath(BNf parent, System.String path)
    {
      path = StripLeadingSlash(path);
      System.String name = path;
      int slash = path.IndexOf((char)0x2F);
      if (slash > 0)
      {
        name = ewa.Bl(name, 0, slash);
        path = ewa.UM(path, slash + 1);
      }
      else
      {
        path = null;
      }

      BNf child = null;
      for (int i = 0; i < parent.E(); i++)
      {
        child = parent.D(i);
        if (name.Equals(child.u()))
        {
          break;
        }

        child = null;
      }

      if (child == null)
      {
        for (int i = 0; i < parent.E(); i++)
        {
          child = parent.D(i);
          if (name.Equals(child.JO()))
          {
            break;
          }

          child = null;
        }
      }

      if (child == null)
      {
        return null;
      }
      else if (path == null)
      {
        return child;
      }

      return FindByPath(child, path);
    }
  }

  /// <summary>
  /// Description of a format with IXS, TXS, TXE and IXE control segments and no delimiters, where
  /// segment bodies are read as fixed-width text.
  /// </summary>
  internal sealed class BKq : BLe
  {
    private BKC ixsSchema = new BKC();
    private BKC txsSchema = new BKC();
    private BKC txeSchema = new BKC();
    private BKC ixeSchema = new BKC();

    public BKq()
    {
      InitTags();
      InitSchemas();
    }

    public override void Jf()
    {
      base.Jf();
    }

    public override int Jd()
    {
      return 4;
    }

    public override void xh(Bxa delimiters)
    {
      // All five delimiter slots are set to 0, so no character acts as a separator.
      delimiters.S((char)0x0);
      delimiters.B((char)0x0);
      delimiters.w((char)0x0);
      delimiters.o((char)0x0);
      delimiters.a((char)0x0);
    }

    public override System.String xZ(Bgd segment)
    {
      return "";
    }

    public override System.String fs(Bgd segment)
    {
      return "";
    }

    public override System.String fc(Bgd segment)
    {
      return segment.F(2);
    }

    public override System.String fN(Bgd segment)
    {
      return "";
    }

    public override System.String fb(Bgd segment)
    {
      return segment.q(0).q();
    }

    /// <summary>
    /// TXS passes element 1 to fl and TXE passes an empty value. For other segments except IXS, a
    /// single-element segment whose schema has several elements is split into one field per schema
    /// element, each of that element's Js() width. With widths 3 and 5 and text ABCDEFG, the first
    /// field is ABC and the second is DEFG padded with one space; fields after the text runs out
    /// become all spaces.
    /// </summary>
    public override void fA(Bgd segment)
    {
      if ("TXS".Equals(segment.S()))
      {
        fl(segment.q(1).q());
      }
      else if (BLw.k(segment.S(), "TXE"))
      {
        fl("");
      }
      else
      {
        if ("IXS".Equals(segment.S()) ||
          "TXE".Equals(segment.S()))
        {
          return;
        }

        BKC schema = segment.j();
        if (schema != null &&
          segment.k() == 1 &&
          schema.n() > 1)
        {
          Bdh element = segment.q(0);
          System.String remaining = element.F();
          for (int i = 0; i < schema.n(); i++)
          {
            BNo definition = (BNo)(object)schema.u(i);
            // Missing elements are appended one at a time as the loop reaches them, so
            // segment.q(i) always exists.
            if (segment.k() == i)
            {
              segment.wL(new Bdh());
            }

            element = segment.q(i);
            System.String value = remaining;
            if (value.Length > definition.Js())
            {
              value = ewa.Bl(value, 0, definition.Js());
              remaining = ewa.UM(remaining, definition.Js());
            }
            else
            {
              System.Text.StringBuilder padded =
                new System.Text.StringBuilder(value);
              BLe.a(definition.Js() - value.Length,
                ' ',
                padded);
              value = padded.ToString();
              remaining = "";
            }

            element.k(value);
          }
        }
      }
    }

    public override System.Boolean Jr()
    {
      return false;
    }

    public override System.Boolean JZ()
    {
      return false;
    }

    public override System.Boolean ps()
    {
      return false;
    }

    public override System.Boolean pc()
    {
      return false;
    }

    public override System.Boolean pb()
    {
      return false;
    }

    public override System.Boolean Jp()
    {
      return false;
    }

    public override int pA()
    {
      return 3;
    }

    public override Bgd Il(BLB location, System.String text)
    {
      return null;
    }

    public override BKC fW(System.String tag)
    {
      if ("IXS".Equals(tag))
      {
        return ixsSchema;
      }
      else if ("TXS".Equals(tag))
      {
        return this.txsSchema;
      }
      else if ("TXE".Equals(tag))
      {
        return this.txeSchema;
      }
      else if ("IXE".Equals(tag))
      {
        return ixeSchema;
      }

      return null;
    }

    public override System.String Jx()
    {
      return "";
    }

    public override void fQ(Bgd segment)
    {
      segment.j(ixsSchema);
    }

    public override void fK(Bgd segment)
    {

    }

    /// <summary>
    /// For a one-element segment, leading CR/LF are skipped, and ewa.Bl between offsets start+3 and
    /// start+5 goes to fl when the text is long enough. The slice between start+28 and start+33
    /// becomes the version only when the text reaches start+33; shorter text leaves it empty.
    /// Elements 0 to 2 then become message type, JJ() and that version. Other segments just get the
    /// TXS schema.
    /// </summary>
    public override void QQ(BKY schema, System.String messageType, Bgd segment)
    {
      if (segment.k() == 1)
      {
        Bdh element = segment.q(0);
        System.String version = "";
        System.String text = element.F();
        int start = 0;
        while (start < text.Length &&
          (text[start] == '\r' || text[start] == '\n'))
          start++;
        if (start >= 0 && text.Length >= start + 3 + 2)
        {
          version = ewa.Bl(text, start + 3, start + 3 + 2);
          fl(version);
          if (text.Length >= start + 33)
          {
            version = ewa.Bl(text, start + 28, start + 28 + 5);
          }
          else
          {
            version = "";
          }
        }

        segment.S(0, messageType);
        segment.S(1, this.JJ());
        segment.S(2, version);
      }
      else
      {
        segment.j(this.txsSchema);
      }

      this.txsSchema.E(schema);
    }

    public override void WG(BKY schema, Bgd header, Bgd segment, int count)
    {
      segment.j(this.txeSchema);
    }

    public override void QW(Bgd header, Bgd segment, int count)
    {
      segment.j(ixeSchema);
    }

    public override void fI(Bgd segment)
    {

    }

    private void InitTags()
    {
      // Slots 1 and 4, which hold GS and GE in BKo's list, are empty.
      k = new System.String[] { "IXS", "", "TXS", "TXE", "", "IXE" };
    }
    private void InitSchemas()
    {
      ixsSchema.F();
      this.txsSchema.F();
      this.txeSchema.F();
      ixeSchema.F();
      DefineSegment("IXS", ixsSchema);
      DefineSegment("TXS", this.txsSchema);
      DefineSegment("TXE", this.txeSchema);
      DefineSegment("IXE", ixeSchema);
    }

    /// <summary>
    /// TXS gets three optional fixed-length elements of 3, 2 and 5 characters; TXE gets two unnamed
    /// required ones; IXS and IXE get none.
    /// </summary>
    private void DefineSegment(System.String tag, BKC schema)
    {
      schema.j(tag);
      schema.P(tag);
      if ("TXS".Equals(tag))
      {
        schema.S("Type",
          4, 3, 3, true, "Message Type");
        schema.S("Version",
          4, 2, 2, true, "Version Number");
        schema.S("CtrlNum",
          4, 5, 5, true, "Control Number");
      }
      else if ("TXE".Equals(tag))
      {
        schema.S("",
          4, 1, 10, false, "Number of Included Segments");
        schema.S("",
            4, 1, 5, false, "Number of Included Functional Groups");
      }
    }
  }

  /// <summary>
  /// Description of the format with ISA, GS, ST, SE, GE and IEA envelopes: '*', '~', '&gt;' and '^'
  /// as default delimiters, header parsing that reads the real delimiters from ISA, and ISA field
  /// validation.
  /// </summary>
  internal sealed class BKo : BLe
  {
    private System.Boolean useRepetitionSeparator;
    private System.Boolean validateLengths;
    /// <summary>
    /// When true, the ISA length check tests only the maximum.
    /// </summary>
    private System.Boolean ignoreMinLength = false;
    /// <summary>
    /// When false, a space given as component separator in ISA16 is replaced with 0.
    /// </summary>
    private System.Boolean allowSpaceSeparator;
    /// <summary>
    /// Chooses 6 instead of 8 as the minimum length of GS04.
    /// </summary>
    private System.Boolean shortGroupDate;

    private BKu parser = new BKu();

    private BKC isaSchema = new BKC();
    private BKC gsSchema = new BKC();
    private BKC geSchema = new BKC();
    private BKC ieaSchema = new BKC();

    public BKo()
    {
      useRepetitionSeparator = false;
      validateLengths = true;
      this.ignoreMinLength = false;
      allowSpaceSeparator = true;
      this.shortGroupDate = false;
      this.InitTags();

      this.InitSchemas();
    }

    public BKo(System.Boolean value)
    {
      useRepetitionSeparator = value;
      validateLengths = true;
      this.ignoreMinLength = false;
      allowSpaceSeparator = true;
      this.shortGroupDate = false;
      this.InitTags();

      this.InitSchemas();
    }

    public void u(System.Boolean value)
    {
      useRepetitionSeparator = value;
    }

    public void Y(System.Boolean value)
    {
      validateLengths = value;
    }

    public void D(System.Boolean value)
    {
      this.ignoreMinLength = value;
    }

    public void o(System.Boolean value)
    {
      allowSpaceSeparator = value;
    }

    /// <summary>
    /// Schemas are rebuilt only on an actual change, because AddElement consults w() while defining
    /// each element.
    /// </summary>
    public override void fe(System.Boolean value)
    {
      if (value != this.w())
      {
        base.fe(value);

        this.InitSchemas();
      }
    }

    /// <summary>
    /// Adjusts GS04's minimum in place, at index 3 of the GS schema, instead of rebuilding every
    /// schema.
    /// </summary>
    public void a(System.Boolean value)
    {
      if (value != this.shortGroupDate)
      {
        this.shortGroupDate = value;
        ((BNo)(object)gsSchema.u(3)).P(this.shortGroupDate ? 6 : 8);
      }
    }

    public override int Jd()
    {
      return 0;
    }

    public override void xh(Bxa delimiters)
    {
      delimiters.S((char)0x2A);
      delimiters.B((char)0x7E);
      delimiters.w((char)0x3E);
      delimiters.o((char)0x5E);
      delimiters.a((char)0x0);
    }

    /// <summary>
    /// Resets the parser and three options; validateLengths and shortGroupDate keep their values.
    /// </summary>
    public override void JG()
    {
      base.JG();

      parser.B();

      useRepetitionSeparator = false;
      this.ignoreMinLength = false;
      allowSpaceSeparator = true;
    }

    public override System.String xZ(Bgd segment)
    {
      // ISA13, counting elements from index 0.
      return segment.F(12);
    }

    public override System.String fs(Bgd segment)
    {
      return segment.F(5);
    }

    public override System.String fc(Bgd segment)
    {
      return segment.F(1);
    }

    public override System.String fb(Bgd segment)
    {
      return segment.F(0);
    }

    /// <summary>
    /// GS needs at least eight elements so GS08 can go to fl. ISA needs 16; with validateLengths,
    /// every defined element must fit its range, so a 14-character ISA06 fails against [15,15] with
    /// 1099 unless ignoreMinLength is set. ISA09 and ISA10 must be 6 and 4 characters passing BLw.H
    /// and BLw.i, or 1103 and 1104 are raised.
    /// </summary>
    public override void fA(Bgd segment)
    {
      if ("GS".Equals(segment.S()))
      {
        if (segment.k() <= 7)
        {
          throw new ewr(1101,
            "Invalid segment: Missing elements in GS. Cannot parse version value.");
        }
        fl(segment.q(7).F());
      }
      else if ("ISA".Equals(segment.S()))
      {
        if (segment.k() < 16)
        {
          throw new ewr(1102,
            "Invalid segment: Missing elements in ISA or ISA too short.");
        }

        if (validateLengths)
        {
          for (int i = 0; i < segment.k(); i++)
          {
            Bdh element = segment.q(i);
            BNo definition = (BNo)(object)element.g();
            if (definition != null)
            {
              System.String text =
                element.F();
              if (text.Length > definition.Js() ||
                (!this.ignoreMinLength && text.Length < definition.M()))
              {
                System.String message =
                  "Value for field " +
                  definition.k() +
                  " has length (" + text.Length.ToString() +
                  ") outside of range [" +
                  definition.M().ToString() +
                  "," +
                  definition.Js().ToString() +
                  "].";
                throw new ewr(1099, message);
              }
            }
          }
        }

        Bdh field = segment.q(8);
        System.String value = field.F();
        if (value.Length != 6 || !BLw.H(value) || !BLw.i(value, BJs.
          zIw))
        {
          throw new ewr(1103,
            "ISA09 contains invalid date.");
        }

        field = segment.q(9);
        value = field.F();
        if (value.Length != 4 || !BLw.H(value) || !BLw.i(value, "HHmm"
          ))
        {
          throw new ewr(1104,
            "ISA10 contains invalid time.");
        }
      }
    }

    /// <summary>
    /// False when BLw.n judges the stored version empty; otherwise true when BLw.g turns it into
    /// 402 or more.
    /// </summary>
    public override System.Boolean Jr()
    {
      System.String text = this.JJ();
      if (BLw.n(text))
        return false;

      System.Int32 version = BLw.g(text);
      return version >= 402;
    }

    /// <summary>
    /// The text must start with ISA or code 1003 is raised. The character at index 3 is the element
    /// separator and the last character is the terminator, with CR or LF mapped to 0. Component and
    /// repetition separators start cleared, so the header is not split on them.
    /// </summary>
    public override Bgd Il(BLB location, System.String text)
    {
      if (!text.StartsWith("ISA", System.StringComparison.Ordinal))
      {
        throw new ewr(1003,
         "Did not find ISA segment");
      }

      System.Char elementSeparator = text[3];
      Bxa delimiters = new Bxa();
      System.Char terminator = text[text.Length - 1];
      if (terminator == '\r' || terminator == '\n')
        terminator = (System.Char)0x0;

      delimiters.TU(B());
      delimiters.S(elementSeparator);
      delimiters.B(terminator);
      delimiters.w((System.Char)0x0);
      delimiters.o((System.Char)0x0);

      BKC schema = fW("ISA");
      parser.w();
      parser.D(delimiters);
      parser.fT(schema);
      parser.P(location, text);
      parser.pW();

      Bgd header = parser.M();
      // With all 16 elements, ISA16's first character becomes the component separator and ISA12 is
      // stored through fl. The version falls back to 401 when BLw.g throws. Only at 404 or above,
      // with useRepetitionSeparator on, does ISA11 supply the repetition separator, and only when
      // it is not U. The final set goes to fy.
      if (header.k() >= 16)
      {
        Bdh element = header.q(header.k() - 1);
        System.String value = element.F();
        System.Char componentSeparator =
          value.Length > 0 ? value[0] : (System.Char)0x0;
        if (!allowSpaceSeparator && componentSeparator == (System.Char)0x20)
          componentSeparator = (System.Char)0x0;
        delimiters.w(componentSeparator);
        element = header.q(11);
        fl(element.F());
        System.Int32 version = 401;
        try
        {
          version = BLw.g(this.JJ());
        }
        catch (System.Exception)
        {
        }

        if (version >= 404 && useRepetitionSeparator)
        {
          element = header.q(10);
          if (element.P() != 'U')
          {
            delimiters.o(element.P());
          }
        }

        fy(delimiters);
      }
      else
      {
        // A short header is still returned, with its tag forced to ISA.
        header.n("ISA");
      }

      return header;
    }

    public override BKC fW(System.String tag)
    {
      if ("ISA".Equals(tag))
      {
        return isaSchema;
      }
      else if ("GS".Equals(tag))
      {
        return gsSchema;
      }
      else if ("GE".Equals(tag))
      {
        return geSchema;
      }
      else if ("IEA".Equals(tag))
      {
        return ieaSchema;
      }

      return null;
    }

    public override System.String Jx()
    {
      return "";
    }

    public override void fQ(Bgd segment)
    {
      // Sets ISA16 (index 15) from the base delimiter set's g() and ISA11 (index 10) to U, the
      // value Il treats as no repetition separator.
      segment.j(fW("ISA"));
      segment.S(15, B().g().ToString() ?? "");
      segment.S(10,
        "U");
    }

    public override void fK(Bgd segment)
    {
      segment.j(fW("GS"));
      segment.S(7, this.JJ());
    }

    public override void QQ(BKY schema, System.String messageType, Bgd segment)
    {
      if (schema != null)
      {
        segment.j(schema.P(0));
      }
      else
      {
        segment.n("ST");
      }

      segment.S(0, messageType);
    }

    /// <summary>
    /// The control-number element checked depends on the tag: index 12 when C holds, 5 for Y and 1
    /// for w, matching xZ, fs and fc. When S(index) returns false, the error built by BLw.w is
    /// thrown.
    /// </summary>
    public override void fI(Bgd segment)
    {
      if (C(segment.S()))
      {
        if (!segment.S(12))
        {
          throw BLw.w(segment.t(), "Control Number");
        }
      }
      else if (Y(segment.S()))
      {
        if (!segment.S(5))
        {
          throw BLw.w(segment.t(), "Control Number");
        }
      }
      else if (this.w(segment.S()))
      {
        if (!segment.S(1))
        {
          throw BLw.w(segment.t(), "Control Number");
        }
      }
    }

    /// <summary>
    /// Element types and length ranges per tag; GS04's minimum follows shortGroupDate as it stands
    /// when the schema is built.
    /// </summary>
    private void DefineSegment(System.String tag, BKC schema)
    {
      schema.j(tag);
      schema.P(tag);
      if (BLw.k(tag, "ISA"))
      {
        AddElement(schema, "ISA01",
          1, 2, 2, false, "Authorization Information Qualifier");
        AddElement(schema, "ISA02",
          3, 10, 10, false, "Authorization Information");
        AddElement(schema, "ISA03",
          1, 2, 2, false, "Security Information Qualifer");
        AddElement(schema, "ISA04",
          3, 10, 10, false, "Security Information");

        AddElement(schema, "ISA05",
          1, 2, 2, false, "Interchange ID Qualifier");
        AddElement(schema, "ISA06",
          1, 15, 15, false, "Interchange Sender ID");
        AddElement(schema, "ISA07",
          1, 2, 2, false, "Interchange ID Qualifier");
        AddElement(schema, "ISA08",
          1, 15, 15, false, "Interchange Receiver ID");
        AddElement(schema, "ISA09",
          5, 6, 6, false, "Interchange Date");
        AddElement(schema, "ISA10",
          6, 4, 4, false, "Interchange Time");

        AddElement(schema, "ISA11",
          1, 1, 1, false, "Interchange Control Standards Identifier");
        AddElement(schema, "ISA12",
          1, 5, 5, false, "Interchange Control Version Number Code");
        AddElement(schema, "ISA13",
          4, 9, 9, false, "Inter Control Number");
        AddElement(schema, "ISA14",
          1, 1, 1, false, "Acknowlegment Requested Code");
        AddElement(schema, "ISA15",
          1, 1, 1, false, "Interchange Usage Indicator Code");
        AddElement(schema, "ISA16",
          1, 1, 1, false, "Component Element Separator");
      }
      else if (BLw.k(tag, "GS"))
      {
        AddElement(schema, "GS01",
          1, 2, 2, false, "Functional Identifier Code");
        AddElement(schema, "GS02",
          1, 2, 15, false, "Application Sender's Code");
        AddElement(schema, "GS03",
          1, 2, 15, false, "Application Receiver's Code");
        AddElement(schema, "GS04",
          5, this.shortGroupDate ? 6 : 8, 8, false, "Date");
        AddElement(schema, "GS05",
          6, 4, 8, false, "Time");
        AddElement(schema, "GS06",
          4, 1, 9, false, "Group Control Number");
        AddElement(schema, "GS07",
          1, 1, 2, false, "Responsible Agency Code");
        AddElement(schema, "GS08",
          1, 1, 12, false, "Version / Release / Industry Identifier Code");
      }
      else if (BLw.k(tag, "GE"))
      {
        AddElement(schema, "GE01",
          4, 1, 6, false, "Number of Transaction Sets Included");
        AddElement(schema, "GE02",
          4, 1, 9, false,
          "Group Control Number");
      }
      else if (BLw.k(tag, "IEA"))
      {
        AddElement(schema, "IEA01",
          4, 1, 5, false, "Number of Included Functional Groups");
        AddElement(schema, "IEA02",
          4, 9, 9, false, "Interchange Control Number");
      }
    }

    /// <summary>
    /// When w() is true, the new definition and its description are also passed to BLJ.E.
    /// </summary>
    private void AddElement(BKC schema, System.String name, System.Int32 type, System.Int32 minLength, System.Int32 maxLength, System.Boolean optional, System.String description)
    {
      schema.S(name, type, minLength, maxLength, optional, description);
      if (this.w())
      {
        BLJ.E(0, (BNo)(object)schema.u(schema.n() - 1), description);
      }
    }

    private void InitTags()
    {
      k = new System.String[] { "ISA", "GS", "ST", "SE", "GE", "IEA" };
    }

    /// <summary>
    /// Clears and then redefines all four schemas, so it can run again after a setting changes.
    /// </summary>
    private void InitSchemas()
    {
      isaSchema.F();
      gsSchema.F();
      geSchema.F();
      ieaSchema.F();
      DefineSegment("ISA",
    isaSchema);
      DefineSegment("GS", gsSchema);
      DefineSegment("GE", geSchema);
      DefineSegment("IEA", ieaSchema);
    }
  }

  /// <summary>
  /// Static, writable integer constants; O marks a segment schema node, set by BKC and checked by
  /// BKY.g.
  /// </summary>
  internal class BKa
  {
    public BKa()
    { }

    public static System.Int32 O = 1;
    public static System.Int32 x = 2;
    public static System.Int32 G = 3;

    public static System.Int32 S = 1;
    public static System.Int32 p = 2;
  }

  /// <summary>
  /// Field-only types follow, with no behaviour in this document.
  /// </summary>
  internal class BKv : BKa
  {
    public int v;

    public System.String zcb;

    public BKv()
    { }
  }

  internal sealed class BKr : BKv
  {
    public int I;
    public int U;

    public BKr()
    { }
  }

  /// <summary>
  /// Holds a BKv, a list created empty and a BKr, both references starting null.
  /// </summary>
  internal sealed class BKz
  {
    public BKv v = null;
    public System.Collections.ArrayList P =
      new System.Collections.ArrayList();
    public BKr zcc = null;

    public BKz()
    { }
  }

  /// <summary>
  /// Extends BKv with further BKv and BKr references, all starting null, and two lists created
  /// empty.
  /// </summary>
  internal sealed class BhP : BKv
  {
    public BKv W = null;
    public System.Collections.ArrayList s =
      new System.Collections.ArrayList();
    public BKr k = null;
    public BKv E = null;
    public BKv O = null;
    public BKv y = null;
    public System.Collections.ArrayList c =
      new System.Collections.ArrayList();

    public BhP()
    { }
  }

  /// <summary>
  /// Field bag of strings, flags, two BKz, two BhP, a BKv, two lists created empty and a byte array
  /// that starts null.
  /// </summary>
  internal sealed class BhJ
  {
    public System.String E;
    public System.String r;

    public System.String X;
    public System.String d;

    public System.String f;
    public System.String Q;

    public System.String y;
    public System.String w;
    public bool v;
    public bool J;

    public bool zcd;
    public bool zce;

    public System.String T;
    public System.String zcf;

    public System.String N;
    public System.String V;

    public System.String b;
    public System.Boolean g;
    public System.Boolean L;

    public System.Boolean U;
    public bool zcg;

    public BKz M;
    public BKz G;

    public BhP I;
    public BhP zcj;

    public BKv P;
    public System.Boolean H;
    public System.Boolean O;

    public System.Collections.ArrayList zch =
      new System.Collections.ArrayList();
    public System.Collections.ArrayList zci =
      new System.Collections.ArrayList();
    public System.Byte[] k = null;

    public BhJ()
    { }
  }
}
