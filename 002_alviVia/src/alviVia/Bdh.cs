/*
 * Bdh holds one field that can repeat. Each repetition has a string value in _valueList and a
 * component list (BdN) in _chld, at the same position, and _index selects the repetition that F,
 * k, j, B(i) and BV act on. The schema node (Bxo) supplies the names, decides whether the field is
 * composite (aM), and drives the validation methods, which report through BNJ.I. Bg and BU add and
 * remove repetitions, E selects one, and _mycnt is a component cursor inside the current
 * repetition.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace alviVia {
  class Bdh : BdS {
    Bxo _schemaNode;
    /// <summary>
    /// Component cursor, set by aM and reset to 0 by E.
    /// </summary>
    int _mycnt;
    /// <summary>
    /// Always at least 1; _index stays within 0.._repeatCnt-1.
    /// </summary>
    int _repeatCnt;
    int _index;
    int _normalizedLen;
    int _schemaNormalizedLen;
    bool _suppressPrint;

    string _elementName = "";
    string _altName = "";
    /// <summary>
    /// Holds one entry per repetition, at the same positions as _chld.
    /// </summary>
    IList<string> _valueList = new List<string>();
    Bha _chld = new Bha();
    /// <summary>
    /// Starts with a single repetition holding an empty value and an empty component list.
    /// </summary>
    public Bdh() {
      _schemaNode = null;
      _mycnt = 0;
      _repeatCnt = 1;
      _index = 0;
      BdN c = new BdN();
      _chld.Add(c);
      _valueList.Add("");
      _suppressPrint = false;
    }
    public Bdh(int min, int max) : this() {
      _normalizedLen = min;
      _schemaNormalizedLen = max;
    }
    public void M(Bxo S) {
      n(S, "");
    }
    /// <summary>
    /// Resets to one repetition holding v and takes the names from the new schema node, or empty
    /// names when it is null.
    /// </summary>
    public void n(Bxo S, string v) {
      _mycnt = 0;
      _repeatCnt = 1;
      _index = 0;
      _schemaNode = S;
      if (_schemaNode != null) {
        _elementName = _schemaNode.k();
        _altName = _schemaNode.g();
      }
      else {
        _elementName = "";
        _altName = "";
      }

      BdN c = new BdN();
      _valueList.Clear();
      _chld.Clear();
      _chld.Add(c);
      _valueList.Add(v);
    }
    /// <summary>
    /// Returns the alternate name only when printing is suppressed and that name is non-empty.
    /// </summary>
    public string B() {
      if (_suppressPrint && _altName.Length > 0) {
        return _altName;
      }
      else {
        return _elementName;
      }
    }
    /// <summary>
    /// Order: the schema name when suppressed, then the element name if ewa.lP rejects it, then the
    /// alternate name.
    /// </summary>
    public string o() {
      if (_suppressPrint && g() != null) {
        return g().k();
      }
      else if (!ewa.lP(_elementName)) {
        return _elementName;
      }
      else {
        return _altName;
      }
    }
    public void a(string name) {
      _elementName = name;
    }
    public string V() {
      return _altName;
    }
    public BdN j() {
      return (BdN)_chld[Bl()];
    }
    /// <summary>
    /// Passes the flag to every component of every repetition.
    /// </summary>
    public void S(bool b) {
      _suppressPrint = b;
      for (int c = 0; c < _chld.Count; c++) {
        BdN c2 = (BdN)_chld[c];
        for (int i = 0; i < c2.i(); i++) {
          c2.o(i).L(_suppressPrint);
        }
      }
    }
    public string F() {
      return _valueList[Bl()];
    }
    public void k(string v) {
      if (v == null) {
        v = "";
      }
      _valueList[Bl()] = v;
    }
    public char P() {
      String s = F();
      if (s != null && s.Length > 0) {
        return s[0];
      }
      return '\0';
    }
    public int t() {
      return BLw.g(F());
    }
    public String q() {
      return F();
    }
    /// <summary>
    /// Reads component i of the current repetition, and throws the BLw.t exception outside
    /// 0..BV()-1.
    /// </summary>
    public string g(int i) {
      if (i < 0 || i >= BV()) {
        throw BLw.t(B(), i);
      }
      return B(i).n();
    }
    /// <summary>
    /// The bound is the schema's component count (size2), not the count present, so missing
    /// components are created on write.
    /// </summary>
    public void S(int i, string c) {
      if (i < 0 || i >= this.size2()) {
        throw BLw.t(B(), i);
      }
      this.getFormattedField(i).n(c);
    }
    public void M(int i, int j, string v) {
      if (i < 0 || i >= this.size2()) {
        throw BLw.t(B(), i);
      }
      this.getFormattedField(i).C(j, v);
    }
    public Bxo g() {
      return _schemaNode;
    }
    /// <summary>
    /// For a composite schema, gives every component in each repetition its schema by position,
    /// sn.F(i).
    /// </summary>
    public void q(Bxo S) {
      _schemaNode = S;
      if (_schemaNode != null) {
        _elementName = _schemaNode.k();
        _altName = _schemaNode.g();
        if (_schemaNode.aM()) {
          Bde sn = (Bde)_schemaNode;
          for (int counter1 = _valueList.Count, c2 = 0; c2 < counter1; c2++) {
            BdN bc = (BdN)_chld[c2];
            for (int i = 0; i < bc.i(); i++) {
              bc.o(i).X(sn.F(i));
            }
          }
        }
      }
    }
    /// <summary>
    /// A single repetition reports 0.
    /// </summary>
    public int BA() {
      //return the number of repetitions
      return _repeatCnt > 1 ? _repeatCnt : 0;
    }
    /// <summary>
    /// Checks repetitions from the last one back and stops at the first non-empty one: composite
    /// with Bj()&gt;0, or simple with BF false. With 3 repetitions and the last two empty it
    /// returns 1. The old index is restored, but the component cursor ends at 0.
    /// </summary>
    public int BB() {
      //return the number of repeats that are not trailing empties.
      int min = _repeatCnt;
      int oldi = Bl();
      while (min > 0) {
        E(min - 1);
        if ((Bo() && Bj() > 0) ||
              (!Bo() && !BF())) {
          break;
        }
        min--;
      }
      E(oldi);
      return min;
    }
    public int Bl() {
      return _index;
    }
    /// <summary>
    /// Throws ewr 1022 outside 0.._repeatCnt-1.
    /// </summary>
    public void E(int i) {
      if (i < 0 || i >= _repeatCnt) {
        throw new ewr(1022, "Invalid repeat index value.");
      }
      _index = i;
      _mycnt = 0;
    }
    /// <summary>
    /// Without a schema, the current repetition counts as composite when it has components.
    /// </summary>
    public bool Bo() {
      if (_schemaNode != null) {
        return _schemaNode.aM();
      }
      else {
        return BV() > 0;
      }
    }
    public Bdi B(int i) {
      BdN x = j();
      if (x.i() <= i) {
        return null;
      }
      return x.o(i);
    }
    public int BV() {
      BdN c = j();
      return c.i();
    }
    /// <summary>
    /// Drops trailing components while u() is true and, when BN() is false, t() is also true;
    /// returns the count that is left.
    /// </summary>
    public int Bj() {
      int mx = BV();
      while (mx > 0) {
        Bdi x = B(mx - 1);
        if (!x.u() || (!BN() && !x.t())) {
          break;
        }
        mx--;
      }
      return mx;
    }
    /// <summary>
    /// True without a schema, or when the schema's E() is true.
    /// </summary>
    public bool BN() {
      return (_schemaNode == null || _schemaNode.E());
    }
    public bool BF() {
      return BLw.n(F());
    }
    public string Bc() {
      return BLw.V(Bm());
    }
    /// <summary>
    /// 0 without a schema, 9 for a composite, otherwise the simple schema's a().
    /// </summary>
    public int Bm() {
      if (_schemaNode == null) {
        return 0;
      }
      else if (Bo()) {
        return 9;
      }
      return ((BNo)_schemaNode).a();
    }
    public int Bd() {
      return _mycnt;
    }
    /// <summary>
    /// The exception reports the old cursor value, not i.
    /// </summary>
    public void aM(int i) {
      if (i < 0 || i >= BV()) {
        throw BLw.t(_elementName, _mycnt);
      }
      _mycnt = i;
    }
    public string BP() {
      if (Bo()) {
        return B(_mycnt).X();
      }
      return "";
    }
    public string BK() {
      int num = 0;
      if (Bo()) {
        num = B(_mycnt).g();
      }
      return BLw.V(num);
    }
    public string Bt() {
      if (Bo()) {
        return B(_mycnt).n();
      }
      return F();
    }
    public String BI() {
      Bxo s = currentSchemaNode();
      if (s != null) {
        return s.B();
      }
      return "";
    }
    public String Bs() {
      Bxo s = currentSchemaNode();
      if (s != null) {
        return s.q();
      }
      return "";
    }
    public String Be() {
      if (_schemaNode != null) {
        return _schemaNode.q();
      }
      return "";
    }
    public String BW() {
      if (_schemaNode != null) {
        return _schemaNode.B();
      }
      return "";
    }
    /// <summary>
    /// Returns !u() of the first component whose w() BLw.a matches against v, or false when none
    /// matches.
    /// </summary>
    public override bool xN(string v) {
      int counter1 = BV();
      for (int c = 0; c < counter1; c++) {
        Bdi cd = B(c);
        if (BLw.a(v, cd.w())) {
          return !cd.u();
        }
      }
      return false;
    }
    public int Br() {
      return _normalizedLen;
    }
    public int Bq() {
      return _schemaNormalizedLen;
    }
    /// <summary>
    /// Appends an empty repetition and makes it current.
    /// </summary>
    public void Bg() {
      BdN h = new BdN();
      _chld.Add(h);
      _valueList.Add("");
      _repeatCnt++;
      _index = _repeatCnt - 1;
    }
    /// <summary>
    /// Never removes the only repetition; the index moves back if it pointed at the removed one.
    /// </summary>
    public void BU() {
      if (_repeatCnt > 1) {
        _chld.M(_chld.Count - 1);
        _valueList.RemoveAt(_valueList.Count - 1);
        _repeatCnt--;
        if (_index >= _repeatCnt) _index--;
      }
    }
    /// <summary>
    /// A component without a schema gets the schema of its position (the current count). Under a
    /// simple schema this throws ewr 1099 instead.
    /// </summary>
    public void aa(Bdi item) {
      BdN xh = j();
      int i = xh.i();
      if (item.C() == null && _schemaNode != null) {
        if (_schemaNode.aM()) {
          item.X(((Bde)_schemaNode).F(i));
        }
        else {
          string s = "Schema says element " + B() + " is simple, but document contains composites.";
          throw new ewr(1099, s);
        }
      }
      xh.a(item);
    }
    /// <summary>
    /// A simple value is written unless it is optional and empty. Components are joined with
    /// hh.g(); tagOnly writes all of them, otherwise trailing ones are trimmed by Bj.
    /// </summary>
    public void w(Bxa hh, bool tagOnly, StringBuilder sb) {
      if (!Bo()) {
        if (!BN() || !BF()) {
          BLe.E((BNo)_schemaNode, F(), hh, sb);
        }
      }
      else {
        int max = tagOnly ? BV() : Bj();
        for (int i = 0; i < max; i++) {
          B(i).S(hh, tagOnly, sb);
          if (i < max - 1) {
            sb.Append(hh.g());
          }
        }
      }
    }
    /// <summary>
    /// Reports more repetitions than the schema allows with code 32, then validates each
    /// repetition. It leaves repetition 0 selected whatever was selected before.
    /// </summary>
    public void B(Bgd sh, int position, BNJ ee) {
      if (_schemaNode == null || ee == null) {
        return;
      }
      if (_repeatCnt > _schemaNode.a()) {
        string u = "Field " + B() + " has " + _repeatCnt.ToString() + " repetitions, but schema only allows " + _schemaNode.a().ToString() + ".";
        ee.I(32, u, sh.P(), sh.S(), "000", "8", "12", position, sh.z(position), sh.wj(position));
      }
      for (int i = 0; i < _repeatCnt; i++) {
        E(i);
        if (Bo()) {
          validateCompositeContents(sh, position, ee);
        }
        else {
          Bgd.B(sh, ee, (BNo)_schemaNode, F(), position, 0);
        }
      }
      E(0);
    }
    /// <summary>
    /// Same as B but against the supplied schema uh. The composite path uses item(), which can turn
    /// a plain value into one component.
    /// </summary>
    public void R(Bxo uh, int position, Bgd sh, BNJ ee) {
      if (uh == null || ee == null) {
        return;
      }
      if (_repeatCnt > uh.a()) {
        string u = "Field " + B() + " has " + _repeatCnt.ToString() + " repetitions, but schema only allows " + uh.a().ToString() + ".";
        ee.I(32, u, sh.P(), sh.S(), "000", "8", "12", position, sh.z(position), sh.wj(position));
      }
      for (int i = 0; i < _repeatCnt; i++) {
        E(i);
        if (uh.aM()) {
          Bgd.S(sh, ee, (Bde)uh, position, item());
        }
        else {
          Bgd.B(sh, ee, (BNo)uh, F(), position, 0);
        }
      }
      E(0);
    }
    /// <summary>
    /// Only for composites; calls the schema's v once per repetition and leaves repetition 0
    /// selected.
    /// </summary>
    public void L(int loopID, string loopName, int fieldInLoop, BNJ ee) {
      if (_schemaNode == null || ee == null || !Bo()) {
        return;
      }
      Bde ch = (Bde)_schemaNode;
      for (int i = 0; i < _repeatCnt; i++) {
        E(i);
        ch.v(this, loopID, loopName, fieldInLoop, _normalizedLen, _schemaNormalizedLen, ee);
      }
      E(0);
    }
    /// <summary>
    /// Returns component i, creating it if needed. Any missing components before it are also
    /// created, each with the schema of its position. With one present and i=3, positions 1 and 2
    /// are added, then 3.
    /// </summary>
    private Bdi getFormattedField(int i) {
      BdN xh = j();
      Bde schemaField = (Bde)_schemaNode;
      int ssize = xh.i();
      Bdi ret = null;
      if (i < ssize) {
        ret = xh.o(i);
      }
      if (ret == null) {
        ret = new Bdi();
        assignSchema(ret, schemaField, i);

        if (i < ssize) {
          xh.M(ret, i);
        }
        else if (i >= ssize) {
          // Fills the gap so that ret lands exactly at position i.
          for (int counter1 = ssize; counter1 < i; counter1++) {
            Bdi counter2 = new Bdi();
            assignSchema(counter2, schemaField, counter1);
            xh.a(counter2);
          }
          xh.a(ret);
        }
        ret = xh.o(i);
      }
      return ret;
    }
    private Bxo currentSchemaNode() {
      if (Bo()) {
        return B(_mycnt).C();
      }
      else return null;
    }
    /// <summary>
    /// Without a schema, any non-negative index passes the bound check.
    /// </summary>
    private int size2() {
      if (_schemaNode == null) {
        return 999999999;
      }
      else {
        return ((Bde)_schemaNode).a();
      }
    }
    private void assignSchema(Bdi bd, Bde s, int i) {
      if (s != null) {
        bd.j(s.F(i));
      }
    }
    //Goes through the elements and composites and validate them and their children
    private void validateCompositeContents(Bgd sh, int position, BNJ ee) {
      // Turns plain values into components before validation.
      setSchemaItem();
      if (ee == null) {
        return;
      }
      Bdi child = null;
      //if suppressing qual validation, no need to validate the composites as they are not there
      if (BN()) {
        if (BV() > 0) {
          child = B(0);
          //only validate the composite if it exists in the file.
          if (child.u()) {
            return;
          }
        }
        else {
          return;
        }
      }
      for (int i = 0; i < BV(); i++) {
        child = B(i);
        // Components are validated with 1-based positions.
        child.D(sh, i + 1, ee);
      }
      // Look for missing components
      if (_schemaNode != null) {
        Bde schComp = (Bde)_schemaNode;
        // Only the first absent component is checked; it is reported with code 13 when its schema
        // E() is false.
        if (schComp.a() > BV()) {
          Bxo sch = schComp.F(BV());
          if (!sch.E()) {
            String msg = "Component " + sch.k() + " is required, but it's missing.";
            noteloc(ee, 13, msg, sh, "1", position, _normalizedLen, _schemaNormalizedLen);
          }
        }
      }

    }
    /// <summary>
    /// Fixes the tag length "000" and element "8"; only the code, the text and the inscod vary.
    /// </summary>
    private void noteloc(BNJ ee, int code, string desc, Bgd sh, String ic, int pp, int cn, int sn) {
      ee.I(code, desc, sh.P(), sh.S(), /*Taglen*/"000", /*Elenol*/"8", /*Inscod*/ic, pp, cn, sn);
    }
    /// <summary>
    /// Exceptions from j() are ignored and give null. A repetition with a non-empty value but no
    /// components gets that value as a single component.
    /// </summary>
    private BdN item() {
      BdN x = null;
      try {
        x = j();
      } catch (System.Exception) {
      }
      if (x != null && x.i() <= 0 && !BLw.n(F())) {
        Bdi i = new Bdi();
        i.n(F());
        x.a(i);
      }
      return x;
    }
    /// <summary>
    /// For each repetition with a value but no components, creates one component carrying the value
    /// and the schema's first component, F(0).
    /// </summary>
    private void setSchemaItem() {
      if (!Bo()) {
        return;
      }

      if (Bo()) {
        Bde s = (Bde)(g());
        Bxo ch = s.F(0);
        int counter1 = _valueList.Count;
        for (int c = 0; c < counter1; c++) {
          // Adds component lists until there is one for each value.
          while (_chld.Count <= c) {
            _chld.Add(new BdN());
          }
          BdN nh = (BdN)_chld[c];
          if (nh.i() <= 0 && !BLw.n(_valueList[c])) {
            Bdi i = new Bdi();
            i.n(_valueList[c]);
            i.X(ch);
            nh.a(i);
          }
        }
      }
    }
    /// <summary>
    /// The schema node is shared, not cloned; components are cloned with Bdi.Clone, and the current
    /// repetition is restored at the end.
    /// </summary>
    public override object Clone() {
      Bdh h2 = new Bdh();
      h2._schemaNode = this._schemaNode;
      h2._elementName = this._elementName;
      h2._altName = this._altName;

      h2._normalizedLen = this._normalizedLen;
      h2._schemaNormalizedLen = this._schemaNormalizedLen;

      h2.S(this._suppressPrint);

      for (int r = 0; r < _repeatCnt; r++) {
        if (r > 0) {
          h2.Bg();
        }
        BdN rep = (BdN)_chld[r];
        // Decides composite versus simple by the schema, or without a schema by whether the
        // repetition has components.
        if (_schemaNode != null ? _schemaNode.aM() : rep.i() > 0) {
          for (int i = 0; i < rep.i(); i++) {
            h2.aa((Bdi)rep.o(i).Clone());
          }
        }
        else {
          h2.k(_valueList[r]);
        }
      }
      h2.E(this.Bl());
      return h2;
    }
  }
}
