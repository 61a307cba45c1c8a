/*
 * Defines four cooperating pieces: a base for schema items that carries occurrence bounds and
 * names, a set of delimiter characters that classifies input characters and escapes values, an
 * envelope handler for a DXS/DXE envelope that wraps ST/SE groups, and a static helper class for
 * strings, numbers, files and error construction. The envelope handler reads a DXS header line and
 * takes its element separator and segment terminator from that text. It parses the header with its
 * own parser, pulls a version from the third element, and hands the resulting delimiters on
 * through yZ. Validation and control-number checks raise Jqo errors that the helper class builds.
 */
using System;
using System.Collections;
using System.Text;
using System.Threading.Tasks;
namespace alviVia {
/// <summary>
/// Base for schema items; both occurrence counts default to 1, and subclasses supply the codes
/// returned by yI and yy.
/// </summary>
internal abstract class Jwu : Jqr {
  private int minCount;
  private int maxCount;
  private string name = "";
  private string label = "";
  private string description = "";
  public Jwu() {
    minCount = 1;
    maxCount = 1;
  }
  /// <summary>
  /// Restores the same defaults the constructor sets; subclasses can override to reset their own
  /// state too.
  /// </summary>
  public virtual void n() {
    minCount = 1;
    maxCount = 1;
    description = "";
    name = "";
    label = "";
  }
  public int S() {
    return maxCount;
  }
  public void B(int value) {
    maxCount = value;
  }
  public int g() {
    return minCount;
  }
  public void o(int value) {
    minCount = value;
  }
  public String M() {
    return name;
  }
  public void V(String value) {
    name = value;
  }
  public String t() {
    return label;
  }
  public void j(String value) {
    label = value;
  }
  public String V() {
    return description;
  }
  public void F(String value) {
    description = value;
  }
  /// <summary>
  /// True when the minimum count is zero or negative, meaning zero occurrences are allowed.
  /// </summary>
  public bool C() {
    return g() <= 0;
  }
  /// <summary>
  /// Falls back to the name when the label is null or empty, e.g. label "" and name "DXS01" gives
  /// "DXS01".
  /// </summary>
  public String L() {
    if (label != null && label.Length > 0) {
      return label;
    }
    return name;
  }
  /// <summary>
  /// Equals is called on name, label and description, so those must be non-null here; V, j and F
  /// can store null, and other must not be null.
  /// </summary>
  public virtual bool Id(Jwu other) {
    return name.Equals(other.name) && label.Equals(other.label)
     && minCount == other.minCount && maxCount == other.maxCount && description.Equals(other.description);
  }
  public abstract int yI();
  public bool H() {
    return yI() == 2;
  }
  public abstract int yy();
  public virtual oJ ye() {
    return null;
  }
  /// <summary>
  /// Copies base state first, then all five fields of this class.
  /// </summary>
  public virtual void IG(Jwu other) {
    base.IG(other);
    name = other.name;
    label = other.label;
    description = other.description;
    minCount = other.g();
    maxCount = other.S();
  }
} // Jwu
} // alviVia

namespace alviVia {
/// <summary>
/// Holds seven delimiter characters, where '\0' means the delimiter is unset, as it is right after
/// construction.
/// </summary>
internal sealed class Jwf : Jqr {
  private char segmentTerminator;
  private char elementSeparator;
  private char componentSeparator;
  private char secondarySeparator;
  private char repetitionSeparator;
  private char releaseCharacter;
  private char alternateSeparator;
  public Jwf() {
    segmentTerminator = '\0';
    elementSeparator = '\0';
    componentSeparator = '\0';
    secondarySeparator = '\0';
    repetitionSeparator = '\0';
    releaseCharacter = '\0';
    alternateSeparator = '\0';
  }
  public char S() {
    return releaseCharacter;
  }
  public void Y(char value) {
    releaseCharacter = value;
  }
  public char C() {
    return repetitionSeparator;
  }
  public void R(char value) {
    repetitionSeparator = value;
  }
  public char Y() {
    return componentSeparator;
  }
  public void X(char value) {
    componentSeparator = value;
  }
  public char w() {
    return secondarySeparator;
  }
  public void B(char value) {
    secondarySeparator = value;
  }
  public char M() {
    return elementSeparator;
  }
  public void a(char value) {
    elementSeparator = value;
  }
  public char L() {
    return segmentTerminator;
  }
  public void w(char value) {
    segmentTerminator = value;
  }
  public char j() {
    // An unset alternate separator falls back to the element separator, so callers of j() always
    // get a usable separator once the element separator is set.
    if (alternateSeparator == '\0') {
      return M();
    }
    return alternateSeparator;
  }
  public void u(char value) {
    alternateSeparator = value;
  }
  /// <summary>
  /// Matches the segment terminator (including CR/LF when no terminator is set), the element
  /// separator, the repetition separator or the alternate separator.
  /// </summary>
  public bool P(char value) {
    return j(value) || value == M() || value == C() || value == j();
  }
  public bool F() {
    return segmentTerminator == '\0' && elementSeparator == '\0' && componentSeparator == '\0'
     && secondarySeparator == '\0' && repetitionSeparator == '\0' && releaseCharacter == '\0' && alternateSeparator == '\0';
  }
  /// <summary>
  /// The checks nest: D accepts everything H does plus the secondary separator, and H accepts
  /// everything P does plus the component separator.
  /// </summary>
  public bool H(char value) {
    return o(value) || P(value);
  }
  public bool D(char value) {
    return k(value) || H(value);
  }
  public bool j(char value) {
    // With no terminator set, both '\r' and '\n' end a segment.
    return value == L() || (L() == '\0' && (value == '\r' || value == '\n'));
  }
  public bool S(char value) {
    return value == S();
  }
  public bool o(char value) {
    return value == Y();
  }
  public bool k(char value) {
    return value == w();
  }
  /// <summary>
  /// Covers all seven roles, including the release character itself, so a release character inside
  /// a value is also escaped.
  /// </summary>
  public bool F(char value) {
    return value == L() || value == M() || value == C() || value == S()
     || value == Y() || value == w() || value == j();
  }
  /// <summary>
  /// Copies text into output and puts the release character before each delimiter; e.g. with '*' as
  /// element separator and '?' as release, "A*B" becomes "A?*B" and "A?B" becomes "A??B". Null text
  /// appends nothing.
  /// </summary>
  public void w( String text, StringBuilder output) {
    if (text == null) {
      return;
    }
    int length = text.Length;
    for (int i = 0; i < length; i++) {
      char ch = text[i];
      if (F(ch)) {
        // Characters before the offending delimiter have already been appended to output when this
        // throws.
        if (S() == '\0') {
          String message = "A delimiter is present in the document ("
           + ch + "), but no release character has been set, or this standard does not support it." +
           " If the standard allows for a release character, define it, or remove the delimiter ("
           + ch + ") from the values to translate this document." ;
          throw new Jqo(1099, message);
        } else {
          output.Append(S());
        }
      }
      output.Append(ch);
    }
  }
  public void IG(Jwf other) {
    base.IG(other);
    segmentTerminator = other.segmentTerminator;
    elementSeparator = other.elementSeparator;
    componentSeparator = other.componentSeparator;
    secondarySeparator = other.secondarySeparator;
    repetitionSeparator = other.repetitionSeparator;
    releaseCharacter = other.releaseCharacter;
    alternateSeparator = other.alternateSeparator;
  }
} // Jwf
} // alviVia

namespace alviVia {
internal sealed class JwY : Jwz {
  
  private JxK headerParser = new JxK();
  private JxN headerSegment = new JxN();
  private JxN trailerSegment = new JxN();
  public JwY(): base() {
    j();
    this.w();
  }
  public override int eA() {
    return Jwy.COMPE;
  }
  /// <summary>
  /// Sets the defaults '*', '~', '&gt;' and '^'. There is no release character, so escaping a value
  /// that holds one of these delimiters throws error 1099.
  /// </summary>
  public override void yv(Jwf delimiters) {
    delimiters.a('*');
    delimiters.w('~');
    delimiters.X('>');
    delimiters.R('^');
    delimiters.Y('\0');
  }
  /// <summary>
  /// Also resets the private header parser so a new header starts from a clean state.
  /// </summary>
  public override void eW() {
    base.eW();
    headerParser.X();
  }
  public override String yU(JBe segment) {
    return segment.R(3);
  }
  public override String yd(JBe segment) {
    return "";
  }
  public override String yG(JBe segment) {
    return segment.R(1);
  }
  public override String yr(JBe segment) {
    return segment.R(0);
  }
  public override void yx(JBe segment) {
    // Only DXS segments are validated; all other tags pass unchecked.
    if ("DXS".Equals(segment.E())) {
      if (segment.a() < 6) {
        throw new Jqo(1102, "Invalid segment: Missing elements in DXS or DXS too short.");
      }
      // Only the maximum length is enforced, even though the message prints the full range;
      // elements without a Jtu definition are skipped.
      for (int index = 0; index < segment.a(); index++) {
        JeL element = segment.Y(index);
        Jtu definition = (Jtu) element.a();
        if (definition != null) {
          String value = element.C();
          if (value.Length > definition.yy()) {
            String message = "Value for field " + definition.M()
             + " has length (" + value.Length + ") "
             + "outside of range [" + definition.Y() + "," + definition.yy() + "].";
            throw new Jqo(1099, message);
          }
        }
      }
      // Indexes are zero-based: index 1 is DXS02 and index 5 is DXS06.
      String code = segment.Y(1).C();
      if (!code.Equals("DX")) {
        throw new Jqo(1106, "DXS02 should be 'DX'.");
      }
      code = segment.Y(5).C();
      if (!code.Equals("P") && !code.Equals("T")) {
        throw new Jqo(1107, "DXS06 should be 'P' or 'T'.");
      }
    }
  }
  public override bool eQ() {
    // A null or empty version gives false. Otherwise the version is parsed as an integer, e.g.
    // "00401" gives 401 (false) and "00402" gives 402 (true); a non-numeric version throws
    // FormatException.
    string version = ey();
    if (Jwq.j(version)) {
      return false;
    }
    int number = Jwq.w(version);
    return number >= 402;
  }
  public override async System.Threading.Tasks.Task<JBe> be(JdP reader, String header) {
    // The header must start with "DXS" and have at least four characters. The character right
    // after the tag is the element separator and the last character is the terminator, e.g.
    // "DXS*...~" gives '*' and '~'.
    if (!header.StartsWith("DXS", System.StringComparison.Ordinal)) {
      throw new Jqo(1003,"Did not find DXS segment");
    }
    char elementSeparator = header[3];
    Jwf delimiters = new Jwf();
    char segmentTerminator = header[header.Length - 1];
    // Starts from the current delimiters and then overrides them. Component and repetition
    // separators are cleared, so the header is split on the element separator only.
    delimiters.IG(i());
    delimiters.a(elementSeparator);
    delimiters.w(segmentTerminator);
    delimiters.X('\0');
    delimiters.R('\0');
    JxN definition = yf("DXS");
    // Call order matters: reset, set delimiters, set the definition, feed the text, parse, then
    // read the parsed segment.
    headerParser.R();
    headerParser.o(delimiters);
    headerParser.eW(definition);
    await headerParser.Y(reader, header);
    await headerParser.eU();
    JBe segment = headerParser.Y();
    if (segment.a() >= 2) {
      String version = segment.Y(2).C();
      // Only a version ending in "UCS" is rewritten and stored, e.g. "004010UCS" becomes "004010"
      // and then "00401"; at most one trailing zero is removed.
      if (version.EndsWith("UCS", System.StringComparison.Ordinal)) {
        version = version.Substring(0, version.Length - 3);
        if (version.EndsWith("0", System.StringComparison.Ordinal)) {
          version = version.Substring(0, version.Length - 1);
        }
        ec(version);
      }
    }
    // The delimiters passed on keep '\0' for the component and repetition separators, as set
    // above.
    yZ(delimiters);
    return segment;
  }
  public override JxN yf(String tag) {
    // Returns the shared definition objects built in the constructor; any other tag gives null.
    if ("DXS".Equals(tag)) {
      return headerSegment;
    } else if ("DXE".Equals(tag)) {
      return trailerSegment;
    }
    return null;
  }
  public override String eK() {
    return "";
  }
  public override void yJ(JBe segment) {
    segment.E(yf("DXS"));
  }
  public override void yp(JBe segment) {
  }
  /// <summary>
  /// After the base class fills the trailer, the values at index 0 and index 1 are swapped.
  /// </summary>
  public override void ch(JBe header, JBe trailer, int count) {
    base.ch(header, trailer, count);
    String first = trailer.R(0);
    trailer.C(0, trailer.R(1));
    trailer.C(1, first);
  }
  /// <summary>
  /// The tag comes from the schema's first z entry, or "ST" when there is no schema; the control
  /// number always goes to index 0.
  /// </summary>
  public override void cZ(JxS schema, String controlNumber, JBe segment) {
    if (schema != null) {
      segment.E(schema.z(0));
    } else {
      segment.i("ST");
    }
    segment.C(0, controlNumber);
  }
  /// <summary>
  /// Tags matched by P need a value at index 3, and tags matched by D need a value at index 1; any
  /// other tag is not checked.
  /// </summary>
  public override void yh(JBe segment) {
    if (P(segment.E())) {
      if (!segment.S(3)) {
        throw Jwq.S(segment.w(), "Control Number");
      }
    } else if (D(segment.E())) {
      if (!segment.S(1)) {
        throw Jwq.S(segment.w(), "Control Number");
      }
    }
  }
  /// <summary>
  /// Both S and lA receive the tag. The type codes follow Jwq.u and Jwq.H: 3 is AN, 1 is ID, 4 is N
  /// and 0 is None. A tag other than DXS or DXE gets no fields.
  /// </summary>
  private void P(String tag, JxN definition) {
    definition.S(tag);
    definition.lA(tag);
    if (Jwq.w(tag, "DXS")) {
      v(definition, "DXS01", 3, 1, 10, false, "Communications ID");
      v(definition, "DXS02", 1, 2, 2, false, "Functional Identifier Code");
      v(definition, "DXS03", 3, 1, 12, false,
       "Version/Release/Industry Identifier Code");
      v(definition, "DXS04", 0, 1, 5, false, "Transmission Control Number");
      v(definition, "DXS05", 3, 1, 10, true, "Communications ID");
      v(definition, "DXS06", 1, 1, 1, true, "Test Indicator");
    } else if (Jwq.w(tag, "DXE")) {
      v(definition, "DXE01", 4, 1, 5, false, "Transmission Control Number");
      v(definition, "DXE02", 4, 1, 6, false, "Number of Transaction Sets Included");
    }
  }
  /// <summary>
  /// Arguments are passed to k in the same order: name, type, minimum length, maximum length,
  /// optional flag, description.
  /// </summary>
  private void v(JxN definition, String name, int type, int minLength, int maxLength,
   bool optional, String description) {
    definition.k(name, type, minLength, maxLength, optional, description);
  }
  private void j() {
    // The two roles given empty strings have no segment in this envelope.
    I = new String[] {
     // Envelope start segment.
     "DXS",
     // Envelope specific control segments that terminate elements that
     // are indented.
     "",
     // Functional Group or Transaction Set start segment.
     "ST",
     // Functional Group or Transaction Set end segment.
     "SE",
     // Envelope specific control segments that do not terminate indented
     // elements.
     "",
     // Envelope end segment.
     "DXE"
    };
  }
  /// <summary>
  /// Clears both definitions before filling them, so each field is added only once.
  /// </summary>
  private void w() {
    headerSegment.P();
    trailerSegment.P();
    P("DXS", headerSegment);
    P("DXE", trailerSegment);
  }
} // JwY
} // alviVia

namespace alviVia {
/// <summary>
/// Static helpers shared by the envelope code: string tests, numeric conversion, type codes, name
/// generation, file writing and Jqo error construction.
/// </summary>
internal sealed class Jwq {
  private static System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
  public static bool j(String value) {
    return value == null || !(value.Length > 0);
  }
  /// <summary>
  /// Null-safe ordinal equality: two nulls are equal, and null never equals a non-null string.
  /// </summary>
  public static bool w(String first, String second) {
    if (first == null) {
      return second == null;
    } else {
      return first.Equals(second);
    }
  }
  public static bool g( String first, String second) {
    return X(first, second, null);
  }
  public static bool P( String first, String second) {
    return X(first, second, invariantCulture);
  }
  /// <summary>
  /// Strings of different lengths are rejected before any culture rules apply. A null culture
  /// delegates to JqY.KQ; otherwise the comparison ignores case under the given culture.
  /// </summary>
  public static bool X( String first, String second, System.Globalization.CultureInfo culture) {
    if (first == null || second == null) {
      return first == second;
    } else if (first.Length != second.Length) {
      return false;
    } else if (culture == null) {
      return JqY.KQ(first, second);
    }
    return culture.CompareInfo.Compare(first, second, System.Globalization.CompareOptions.IgnoreCase) == 0;
  }
  public static String Y( String value) {
    if (value != null) {
      return value.ToLower(invariantCulture);
    }
    return null;
  }
  public static int w(String value) {
    // Convert.ToInt32 returns 0 for null and throws FormatException for non-numeric text, e.g.
    // "00402" gives 402.
    return System.Convert.ToInt32(value);
  }
  public static String t(int value) {
    return value.ToString();
  }
  public static int u(String type) {
    // Matching ignores case, and any name starting with N (such as N0 or N2) maps to 4. Unknown
    // names map to 0.
    type = type.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
    if (type.Equals("DT")) {
      return 5;
    } else if (type.Equals("TM")) {
      return 6;
    } else if (type.Equals("R")) {
      return 7;
    } else if (type.Equals("ID")) {
      return 1;
    } else if (type.Equals("AN")) {
      return 3;
    } else if (type.Equals("A")) {
      return 2;
    } else if (type.Equals("B")) {
      return 8;
    } else if (type.StartsWith("N", System.StringComparison.Ordinal)) {
      return 4;
    } else {
      return 0;
    }
  }
  /// <summary>
  /// Reverse of u, plus 9 for "Composite"; e.g. u("n2") gives 4 and H(4) gives "N", so the digits
  /// after N are not kept.
  /// </summary>
  public static String H(int type) {
    switch (type) {
      case 2: {
        return "A";
      }
      case 3: {
        return "AN";
      }
      case 1: {
        return "ID";
      }
      case 4: {
        return "N";
      }
      case 7: {
        return "R";
      }
      case 5: {
        return "DT";
      }
      case 6: {
        return "TM";
      }
      case 8: {
        return "B";
      }
      case 0: {
        return "None";
      }
      case 9: {
        return "Composite";
      }
      default: {
        return "";
      }
    }
  }
  /// <summary>
  /// Lowercases the input first, so "SHA256" and its OID both give "sha-256". Null or empty input
  /// gives "", and any unlisted name throws 1099.
  /// </summary>
  public static String i( String algorithm) {
    String result = null;
    if (algorithm == null) {
      algorithm = "";
    }
    algorithm = Y(algorithm);
    if (algorithm.Equals("")) {
      result = "";
    } else if (algorithm.Equals("sha1") || algorithm.Equals("sha-1") ||
     algorithm.Equals("1.3.14.3.2.26")) {
      result = "sha1";
    } else if (algorithm.Equals("md5") || algorithm.Equals("1.2.840.113549.2.5")) {
      result = "md5";
    } else if (algorithm.Equals("sha-256") || algorithm.Equals("sha256") ||
     algorithm.Equals("2.16.840.1.101.3.4.2.1")) {
      result = "sha-256";
    } else if (algorithm.Equals("sha-384") || algorithm.Equals("sha384") ||
     algorithm.Equals("2.16.840.1.101.3.4.2.2")) {
      result = "sha-384";
    } else if (algorithm.Equals("sha-512") || algorithm.Equals("sha512") ||
     algorithm.Equals("2.16.840.1.101.3.4.2.3")) {
      result = "sha-512";
    } else if (algorithm.Equals("sha-224") || algorithm.Equals("sha224") ||
     algorithm.Equals("2.16.840.1.101.3.4.2.4")) {
      result = "sha-224";
    } else {
      throw new Jqo(1099, "Unsupported hash algorithm.");
    }
    return result;
  }
  /// <summary>
  /// Empty text gives an empty array. Leading or doubled separators give empty parts, but a
  /// trailing separator adds none, e.g. "a**b*" gives ["a","","b"]. Null text throws.
  /// </summary>
  public static String[] j( String text, char separator) {
    String[] empty = new String[] {
    };
    int length = text.Length;
    if (length <= 0) {
      return empty;
    }
    ArrayList parts = new ArrayList();
    int start = 0;
    for (int p = 0; p < length; p++) {
      char ch = text[p];
      if (ch == separator) {
        parts.Add(text.Substring(start, p - (start)));
        start = p + 1;
      }
    }
    if (start < length) {
      parts.Add(text.Substring(start, length - (start)));
    }
    return((String[]) parts.ToArray(typeof(String)));
  }
  /// <summary>
  /// Pads one-digit numbers to two digits, e.g. ("DXS",1) gives "DXS01"; two or more digits are
  /// kept as they are.
  /// </summary>
  public static String M(String prefix, int number) {
    String digits = t(number);
    if (digits.Length == 1) {
      digits = "0" + digits;
    }
    return prefix + digits;
  }
  public static bool k(char ch) {
    return ch >= '0' && ch <= '9';
  }
  /// <summary>
  /// An empty string counts as all digits and returns true.
  /// </summary>
  public static bool P(String value) {
    for (int i = 0; i < value.Length; i++) {
      if (!k(value[i])) {
        return false;
      }
    }
    return true;
  }
  public static bool n(char ch) {
    return Char.IsWhiteSpace(ch);
  }
  /// <summary>
  /// Generates unique names per key. With alwaysNumber the results are key1, key2 and so on.
  /// Without it, the first call returns the key and stores 2, and later calls return key_2, key_3
  /// and so on.
  /// </summary>
  public static String w( System.Collections.Hashtable counts,  String key, bool alwaysNumber) {
    int count = 0;
    String result = key;
    Object stored = Jq.O(counts, key);
    if (stored != null) {
      count = ((int) stored);
    }
    if (alwaysNumber) {
      count++;
      result = (key + count);
    } else {
      if (count != 0) {
        result = key + ("_" + count);
      } else {
        count = 1;
      }
      count++;
    }
    stored = count;
    Jq.l(counts, key, stored);
    return result;
  }
  public static String n(int value, char padding, int width) {
    return C(value + "", padding, width);
  }
  /// <summary>
  /// Left-pads to width, e.g. ("7",'0',3) gives "007"; values at least width long are returned
  /// unchanged.
  /// </summary>
  public static String C(System.String value, char padding, int width) {
    int length = value.Length;
    if (length >= width) {
      return value;
    }
    String prefix = "";
    for (int i = 0; i < width - length; i++) {
      prefix += padding;
    }
    return (prefix + value);
  }
  /// <summary>
  /// ("DXS",5) gives "DXS05".
  /// </summary>
  public static String R(System.String prefix, int number) {
    return (prefix + (n(number, '0', 2)));
  }
  public static String C( String value) {
    return n(value, '_');
  }
  /// <summary>
  /// Turns text into an identifier. The prefix is added unless the first character is a letter or
  /// '_', and later characters other than letters, digits, '-', '_' or '.' become '_'. The first
  /// character itself is kept, e.g. "#a b" gives "_#a_b".
  /// </summary>
  public static String n( String value, char prefix) {
    if (j(value)) {
      return "";
    }
    StringBuilder builder = new StringBuilder();
    char ch = value[0];
    if (ch != '_' && !dw(ch)) {
      builder.Append(prefix);
    }
    builder.Append(ch);
    int length = value.Length;
    for (int p = 1; p < length; p++) {
      ch = value[p];
      if (dw(ch) || ds(ch) || ch == '-' || ch == '_' || ch == '.') {
        builder.Append(ch);
      } else {
        builder.Append('_');
      }
    }
    return builder.ToString();
  }
  public static bool V( String value, String format) {
    try {
      // A null provider means the current culture is used; any parse failure gives false.
      DateTime.ParseExact(value, format, null);
      return true;
    } catch (Exception) {
      return false;
    }
  }
  public static Jqo dj( String tag) {
    return new Jqo(1004, "The segment with tag " + tag
     + " is not defined in the specified schema.");
  }
  public static Jqo dd( String message) {
    return new Jqo(1010, message);
  }
  public static Jqo C( String tag, int position) {
    return new Jqo(1011, "Segment " + tag + " does not have "
     + "an element at position " + position);
  }
  public static Jqo a( String tag, int position) {
    return new Jqo(1020, "Element at position " + position
     + " in segment " + tag + " is a composite structure.");
  }
  public static Jqo B( String tag, int position) {
    return new Jqo(1020, "Element at position " + position
     + " in segment " + tag + " is not a composite structure.");
  }
  public static Jqo k( String element, int position) {
    return new Jqo(1011, "Element " + element + " does not have "
     + "a component at position " + position);
  }
  public static Jqo S( String tag, String field) {
    return new Jqo(1011, "Segment " + tag + " does not have "
     + "a value for field " + field);
  }
  public static Jqo dY( String message) {
    return new Jqo(1044, message);
  }
  public static bool dr( String path) {
    return new Jox(path).j();
  }
  public static bool dw(char ch) {
    return Char.IsLetter(ch);
  }
  public static bool ds(char ch) {
    return Char.IsDigit(ch);
  }
  /// <summary>
  /// Always throws instead of returning: IOException becomes error 1000, and anything else becomes
  /// 1099, with the original error attached.
  /// </summary>
  public static Jqo dt(Exception error) {
    if (error is System.IO.IOException) {
      throw new Jqo(error, 1000, error.Message);
    } else {
      throw new Jqo(error, 1099, error.Message);
    }
  }
  /// <summary>
  /// Writes the optional prefix, then either copies source in 4096-byte chunks or writes data. Any
  /// failure becomes error 1000. Both source and output are closed in the finally block, even on
  /// success, and IOExceptions raised while closing are ignored.
  /// </summary>
  public static async System.Threading.Tasks.Task n(byte[] prefix, bool writePrefix, JaJ source,
  byte[] data, String path) {
    Jad output = null;
    Jox file = null;
    try {
      file = new Jox(path);
      output = new Jad(file);
      if (writePrefix) {
        output.Wr(prefix);
      }
      if (source != null) {
        byte[] buffer = new byte[4096];
        int read;
        while ((read = await source.k(buffer, 0, buffer.Length)) > 0) {
          await output.Al(buffer, 0, read);
        }
      } else {
        output.Wr(data);
      }
    } catch (Exception error) {
      throw new Jqo(1000, Jqo.B(error));
    } finally {
      try {
        if (source != null) {
          source.QN();
        }
      } catch (System.IO.IOException) {}
      try {
        if (output != null) {
          output.QN();
        }
      } catch (System.IO.IOException) {}
    }
  }
  /// <summary>
  /// Writes the headers followed by Jqf.R, skipping both when JqY.bL reports the headers blank. It
  /// then writes the Content-Length line, Jqf.njj and the body. body must be non-null, because its
  /// Length is read unconditionally.
  /// </summary>
  public static void j( String headers, byte[] body, String path) {
    JaJ output = null;
    try {
      output = new Jad(path);
      if (!JqY.bL(headers)) {
        output.Wr(JqY.Ux(headers));
        output.Wr(Jqf.R);
      }
      output.Wr(JqY.Ux("Content-Length: " + body.Length));
      output.Wr(Jqf.njj);
      if (body.Length != 0) {
        output.Wr(body);
      }
    } catch (System.IO.FileNotFoundException notFound) {
      throw new Jqo(notFound);
    } catch (System.IO.IOException ioError) {
      throw new Jqo(ioError);
    } finally {
      if (output != null) {
        try {
          output.QN();
        } catch (System.IO.IOException) {
        }
      }
    }
  }
  /// <summary>
  /// Truncates the builder, or pads it with '\0' characters when length is greater than the current
  /// length.
  /// </summary>
  public static void z(StringBuilder builder, int length) {
    builder.Length = length;
  }
} // Jwq
} // alviVia
