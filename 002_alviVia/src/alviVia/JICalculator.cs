// Joined: this class is BNo, the name its callers use; SimpleElementDef stays as an alias.
using SimpleElementDef = alviVia.BNo;
// Joined: the SEF schema classes below stand under the names BKg and BKt call them by; the
// descriptive names stay as aliases.
using SefCodeList = alviVia.BNa;
using SefCodeConstraint = alviVia.BNv;
using SefCodeMask = alviVia.BNr;
using SefComposite = alviVia.BNz;
using SefElementEntry = alviVia.BKP;
using SefDefinition = alviVia.BKe;
using SefTextNote = alviVia.BKB;
using SefReader = alviVia.BKd;
using EntryGroup = alviVia.BKM;
using CharSetting = alviVia.BKJ;
using CharMapping = alviVia.BKw;
namespace alviVia
{
  // simple data element definition, with its lengths and enumerated codes
  internal sealed class BNo : Bxo {
    /// <summary>
    /// Created on the first AddCode call and null until then. HasCodes, IsValidCode and the count
    /// comparison in xK treat a null list and an empty list the same way.
    /// </summary>
    private Bha codes; // list keeps the order of the codes
    /// <summary>
    /// Maps a code to its description. Only non-empty descriptions are stored, so a code added
    /// without one has no entry here.
    /// </summary>
    private System.Collections.Hashtable descriptions;
    internal static char[] SeparatorChars;
    private int dataType = 0;
    private int minLength = 0;
    /// <summary>
    /// Stays at -1 until SetMaxLength or k(int) sets it. Js returns it unchanged, and Jc writes it
    /// as the maxLen item.
    /// </summary>
    private int maxLength = -1;
    public BNo() {}
    /// <summary>
    /// Returns 1. xK checks that the other object returns this same value before it casts that
    /// object to this class.
    /// </summary>
    public override int fZ() {
      return 1;
    }
    public override int Js() {
      return this.maxLength;
    }
    public void SetMaxLength(int length) {
      this.maxLength = length;
    }
    public int MinLength() {
      return minLength;
    }
    public void SetMinLength(int length) {
      minLength = length;
    }
    public int DataType() {
      return dataType;
    }
    public void SetDataType(int type) {
      dataType = type;
    }
    public void SetCodes(Bha list) {
      codes = list;
    }
    public void SetDescriptions(System.Collections.Hashtable table) {
      descriptions = table;
    }
    public void AddCode(string code) {
      // want to allow duplicates here
      if (codes == null) codes = new Bha();
      // Nothing checks for an existing entry, so calling AddCode("A") twice leaves A in the list
      // twice, and JoinCodes writes it twice.
      codes.Add(code);
    }
    public void AddCode(string code, string description) {
      // The table is created even when the description turns out to be empty, so after
      // AddCode(code, "") descriptions is non-null but may hold nothing.
      if (descriptions == null) {
        descriptions = new System.Collections.Hashtable();
      }
      AddCode(code);
      // Null or empty descriptions are not stored, but the code itself has already been added
      // above.
      if (description != null && description.Length > 0) {
        ewz.Y(descriptions, code, description);
      }
    }
    public string GetDescription(string code) {
      // Returns the empty string when there is no table or when ewz.R does not report more than
      // zero. Otherwise the ewz.g result for the code is cast to string, so this method does not
      // turn a code with no stored description into "".
      if (descriptions == null || !(ewz.R(descriptions) > 0)) {
        return "";
      } else return (string)ewz.g(descriptions, code);
    }
    public string JoinCodes(char separator) {
      // A null list gives "". An existing but empty list gives whatever n() returns from a builder
      // that has had nothing appended.
      if (codes != null) {
        BSL builder = new BSL();
        // The separator is appended after every code, including the last, so codes A and B go in
        // as A, separator, B, separator.
        for (int index = 0; index < codes.Count; index++) builder.fx((string)codes[index]).fx(separator);
        return builder.n();
      } else return "";
    }
    public bool HasCodes() {
      return codes != null && codes.Count > 0;
    }
    // return true if this code is part of the enum list for this element
    public bool IsValidCode(string code) {
      // When both E() and BLw.n(code) hold, true is returned before the code list is consulted, so
      // this branch wins even when codes are defined.
      if (E() && BLw.n(code)) return true; // allow blank codes, even for enumerated types
      else if (HasCodes()) {
        // The result is true as soon as any stored entry matches, so duplicate entries in the list
        // make no difference here.
        return codes.IndexOf(code) >= 0;
      } else return true; // no enumeration defined so assume code is valid
    }
    // value is expected to be a list of enumerated values separated by '\0'
    public void AddCodes(string value) {
      if (BLw.n(value)) {
        // nothing to add
      } else {
        // Splits on the same '\0' that Jc passes to JoinCodes when it writes the enum item. Each
        // part goes through AddCode, so duplicates are kept.
        string[] parts = BLw.D(value, '\0');
        int count = parts.Length;
        for (int index = 0; index < count; index++) {
          AddCode(parts[index]);
        }
      }
    }
    // see if obj is equal to this object
    public override bool xK(Bxo obj) {
      // Rejects any object whose fZ is not 1, the value this class returns, before base.xK and the
      // cast below run.
      if (obj.fZ() != 1) {
        return false;
      }
      else if (!base.xK(obj)) {
        return false;
      }
      else {
        SimpleElementDef other = (SimpleElementDef)(object)obj;

        // codes are compared by count only
        Bha ownCodes = codes;
        Bha otherCodes = other.codes;

        // A null list counts as zero codes, so an element with no list equals one with an empty
        // list. Codes {A, B} also equal {X, Y} when the other fields match. Descriptions are not
        // compared at all.
        return dataType == other.dataType && minLength == other.minLength && this.maxLength == other.maxLength && (ownCodes != null ? ownCodes.Count : 0) == (otherCodes != null ? otherCodes.Count : 0);
      }
    }
    /// <summary>
    /// Collects name, type, lengths, occurrence values and the joined codes in order, then passes
    /// them to BMS.QW under the tag "sde".
    /// </summary>
    public override eig Jc() {
      Bha items = new Bha();
      // The name comes from the inherited k(). The k(int) overload declared below is a different
      // member: it sets the maximum length.
      items.Add(BMS.k("name", k()));
      items.Add(BMS.g("type", DataType()));
      items.Add(BMS.g("minLen", this.MinLength()));
      items.Add(BMS.g("maxLen", Js()));
      // base.S() and base.a() reach Bxo's getters, because this class hides a() and S() with
      // DataType and HasCodes.
      items.Add(BMS.g("minOccurs", base.S()));
      items.Add(BMS.g("maxOccurs", base.a()));
      // Codes are joined with '\0', the same separator AddCodes splits on.
      items.Add(BMS.k("enum", this.JoinCodes('\0')));
      return BMS.QW("sde", items, "");
    }
    // The names BNo's callers use; a() and S() hide Bxo's occurrence getters, as
    // Jc's base.a() and base.S() show.
    public new int a() { return DataType(); }
    /// <summary>
    /// These overloads change meaning with the parameter list. a() reads the data type and a(int)
    /// sets it. S() tests for codes and S(string) adds one. M() reads the minimum length and
    /// M(string) adds '\0'-separated codes.
    /// </summary>
    public void a(int type) { SetDataType(type); }
    public new int M() { return MinLength(); }
    public void P(int length) { SetMinLength(length); }
    /// <summary>
    /// k(int) sets the maximum length; the minimum length is set through P(int).
    /// </summary>
    public void k(int length) { SetMaxLength(length); }
    public void D(Bha list) { SetCodes(list); }
    public void V(System.Collections.Hashtable table) { SetDescriptions(table); }
    public void S(string code) { AddCode(code); }
    public new bool S() { return HasCodes(); }
    public string j(string code) { return GetDescription(code); }
    public bool n(string code) { return IsValidCode(code); }
    public void M(string value) { AddCodes(value); }
  }

  /// <summary>
  /// code list read from a SEF file, with its masks
  /// </summary>
  internal sealed class BNa : ede {
    private string name;
    /// <summary>
    /// Raw codes kept in insertion order. Entries that BKS.B accepts are stored as they are here
    /// and expanded only by GetAllCodes.
    /// </summary>
    private Bha entries = new Bha();
    /// <summary>
    /// Cache for GetAllCodes. Null means it must be rebuilt, and every AddCode call resets it to
    /// null.
    /// </summary>
    private Bha expanded = null;
    private Bha masks = new Bha();
    public BNa(string listName) {
      this.name = listName;
    }
    public string Name() {return this.name;}
    /// <summary>
    /// Clearing the cache keeps GetAllCodes in step with entries. Masks that have already resolved
    /// their codes keep their own cached copy and do not see codes added later.
    /// </summary>
    public void AddCode(string code) {entries.Add(code); expanded = null;}
    // return a list of all the codes in the list, with nested sets expanded
    public Bha GetAllCodes() {
      // The list is rebuilt only when the cache is null. It is returned by reference, so a caller
      // that changes the returned list also changes the cache.
      if (this.expanded == null) {
        expanded = new Bha();
        for (int index = 0; index < entries.Count; index++) {
          string entry = (string)entries[index];
          // Entries that BKS.B accepts are handed to BKS.IT together with the result list; all
          // other entries are appended unchanged.
          if (BKS.B(entry)) {
            // this is a set, so add its members
            BKS.IT(entry, expanded);
          } else {
            expanded.Add(entry);
          }
        }
      }
      return expanded;
    }
    public void AddMask(SefCodeMask mask) {
      // A null mask is ignored. Otherwise the mask gets this list as its parent, which
      // BNr.GetCodes needs both to copy the full code list and to find its base mask.
      if (mask != null) {
        mask.SetParent(this);
        this.masks.Add(mask);
      }
    }
    public Bha Masks() {return this.masks;}
    /// <summary>
    /// Returns the first mask added with the given position, or null when none has it. A later mask
    /// with the same position is never found here.
    /// </summary>
    public SefCodeMask FindMask(int position) {
      for (int index = 0; index < masks.Count; index++) {
        SefCodeMask mask = (SefCodeMask)masks[index];
        if (mask.Position() == position) return mask;
      }
      return null;
    }
    // The names BKg and BKt call.
    public void S(string code) { AddCode(code); }
    public void C(BNr mask) { AddMask(mask); }
    public Bha E() { return Masks(); }
    public Bha i() { return GetAllCodes(); }
  }
  /// <summary>
  /// structure for an element-specific constraint of a code mask
  /// </summary>
  internal sealed class BNv : ede {
    /// <summary>
    /// BNr.MatchesConstraint compares this with Equals, but only for Kind 0.
    /// </summary>
    public string Value = "";
    public int Component = 0;
    public int Index = 0;
    public int Position = 0;
    /// <summary>
    /// Kind 0 matches on Value, Component, Index and Position. Any other value matches on Label,
    /// Index and Position.
    /// </summary>
    public int Kind = 0;
    public string Label = "";
    public BNv() {}
    // The names BKg and BKt call.
    public int i { get { return Kind; } set { Kind = value; } }
    public string h { get { return Value; } set { Value = value; } }
    public string Y { get { return Label; } set { Label = value; } }
    public int R { get { return Component; } set { Component = value; } }
    public int D { get { return Index; } set { Index = value; } }
    public int H { get { return Position; } set { Position = value; } }
  }

  internal sealed class BNr : ede { // structure to store a mask of a code list
    /// <summary>
    /// Set by BNa.AddMask. While it is null, GetCodes skips both the replace step and the base-mask
    /// step.
    /// </summary>
    private SefCodeList parent = null;
    private int position = 0; // position of this mask in the code list
    /// <summary>
    /// 0 means no base mask, because GetCodes looks one up only when this value is above zero.
    /// </summary>
    private int basePosition = 0; // mask whose codes are inherited
    /// <summary>
    /// When true, GetCodes starts from every code in the parent list and leaves inheritedCodes out.
    /// </summary>
    private bool replace = false;
    private Bha inheritedCodes = new Bha(); // added only when not replacing
    private Bha addedCodes = new Bha(); // always added
    private Bha excludedCodes = new Bha(); // removed from the result
    private Bha constraints = new Bha(); // array of SefCodeConstraint to support element-specific requirements
    private Bha resolved = null; // cache for GetCodes()
    public BNr() {}
    public int Position() {return position;}
    public void SetParent(SefCodeList list) {parent = list;}
    public void SetPosition(int value) {position = value;}
    public void SetBasePosition(int value) {basePosition = value;}
    public void SetReplace(bool value) {replace = value;}
    public void AddCode(string code, bool always) {
      if (always) addedCodes.Add(code);
      else inheritedCodes.Add(code);
    }
    public void ExcludeCode(string code) {excludedCodes.Add(code);}

    public void AddConstraint(SefCodeConstraint constraint) {constraints.Add(constraint);}
    // The names BKg and BKt call.
    public int M() { return Position(); }
    public void P(int value) { SetPosition(value); }
    public void a(int value) { SetBasePosition(value); }
    public void D(bool value) { SetReplace(value); }
    public void n(string code, bool always) { AddCode(code, always); }
    public void V(string code) { ExcludeCode(code); }
    public void S(BNv constraint) { AddConstraint(constraint); }
    public Bha a() { return GetCodes(); }
    public bool n(string value, string label, int component, int index, int position) { return MatchesConstraint(value, label, component, index, position); }
    // return a list of all the codes allowed by this mask
    public Bha GetCodes() {
      // The result is built once and then cached. Codes, exclusions or settings changed afterwards
      // are not reflected in later calls.
      if (this.resolved == null) {
        this.resolved = new Bha();
        // Parent codes come from GetAllCodes, which has already run its entries through BKS.B and
        // BKS.IT, so they are copied without a second expansion.
        if (replace && parent != null) {
          this.CopyCodes(this.resolved, parent.GetAllCodes(), false);
        }
        // now add in codes from the base mask
        if (basePosition > 0 && parent != null) {
          // The base mask is looked up by position in the same parent list. If no mask has that
          // position, this step adds nothing.
          SefCodeMask baseMask = parent.FindMask(basePosition);
          if (baseMask != null) this.CopyCodes(this.resolved, baseMask.GetCodes(), false);
        }
        // The steps run in this order: the parent's codes (when replacing), the base mask's codes,
        // the inherited codes (only when not replacing), then the added codes. With replace false,
        // a base mask giving P, inherited X and added Y, the result is P, X, Y.
        if (!replace) this.CopyCodes(resolved, inheritedCodes, true);
        this.CopyCodes(resolved, addedCodes, true);
        // Exclusions run last, so they can also remove codes that came from the parent or the base
        // mask. With parent codes A, B, C, replace true, added D and excluded B, the result is A,
        // C, D.
        this.RemoveCodes(resolved, excludedCodes);
      }
      return this.resolved;
    }
    // check an element-specific constraint against the given element
    public bool MatchesConstraint(string value, string label, int component, int index, int position) {
      // With no constraints the result is false, whatever the arguments are.
      if (this.constraints.Count == 0) return false;
      for (int k = 0; k < constraints.Count; k++) {
        SefCodeConstraint constraint = (SefCodeConstraint)constraints[k];
        // Kind 0 requires value, component, index and position all to match. Any other kind
        // compares label, index and position and ignores value and component.
        if (constraint.Kind == 0) {
          // Value defaults to "", so a constraint that never received a value matches only an
          // empty value. A null value argument never matches.
          if (constraint.Value.Equals(value) && constraint.Component == component && constraint.Index == index && constraint.Position == position) {
            return true;
          }
        } else {
          if (constraint.Label.Equals(label) && constraint.Index == index && constraint.Position == position) {
            return true;
          }
        }
      }
      return false;
    }
    // copy codes from source to target
    private void CopyCodes(Bha target, Bha source, bool expandSets) {
      // True is passed for inheritedCodes and addedCodes, whose entries may still need expanding.
      // False is passed for lists already built by GetAllCodes or by another mask's GetCodes.
      if (expandSets) {
        for (int k = 0; k < source.Count; k++) {
          string code = (string)source[k];
          // gotta look to see if this is a simple set
          if (BKS.B(code)) BKS.IT(code, target); else target.Add(code);
        }
      } else {
        // must copy codes exactly, because they are literal element values
        for (int index = 0; index < source.Count; index++) {
          string code = (string)source[index];
          target.Add(code);
        }
      }
    }
    // for each code in codes, remove its first occurrence from target.  This keeps the order of the remaining codes.
    private void RemoveCodes(Bha target, Bha codes) {
      for (int k = 0; k < codes.Count; k++) {
        string code = (string)codes[k];
        // The search restarts for each excluded code, so excluding A twice removes two copies of
        // A.
        for (int index = 0; index < target.Count; index++) {
          // Only the first match is removed for each excluded code: with target A, B, A and A
          // excluded once, the result is B, A.
          if (code.Equals(target[index])) {
            target.RemoveAt(index);
            break;
          }
        }
      }
    }
  }
  /// <summary>
  /// composite read from a SEF file
  /// </summary>
  internal sealed class BNz : ede {
    private string name = "";
    private Bha items = new Bha();
    /// <summary>
    /// Components and labels are separate lists, each kept in the order its items were added.
    /// </summary>
    private Bha components = new Bha();
    private Bha labels = new Bha();
    public BNz() {}
    public BNz(string compositeName) { this.name = compositeName;}
    public string Name() {return this.name;}
    public Bha Items() {return items;}
    public Bha Components() {return components;}
    public Bha Labels() {return this.labels;}
    public void AddComponent(BKK component) {components.Add(component);}
    public void AddLabel(string label) {this.labels.Add(label);}
    // The names BKg and BKt call.
    public Bha Y() { return Items(); }
    /// <summary>
    /// w() returns the components, while the overload w(string) adds a label.
    /// </summary>
    public Bha w() { return Components(); }
    public Bha t() { return Labels(); }
    public void X(BKK component) { AddComponent(component); }
    public void w(string label) { AddLabel(label); }
  }
  internal sealed class BKP : ede {
    private int position;
    private int function;
    /// <summary>
    /// Defaults to "0". BKe.AddElement files the entry under this key, so entries built with the
    /// no-argument constructor all share that key.
    /// </summary>
    private string key = "0";
    private string value = "";
    public BKP(){
		key="0";
		position=0;
		function=0;}
    /// <summary>
    /// The special argument is stored as function, which Function() and D() return.
    /// </summary>
    public BKP(string entryKey, string entryValue, int pos, int special) {
      key = entryKey;
      value = entryValue;
      position = pos;
      function = special;
    }
    public string Key() {return key;}
    public string Value() {return value;}
    public int Position() {return position;}
    public int Function() {return function;}
    // The names BKg and BKt call.
    public string w() { return Value(); }
    /// <summary>
    /// B() returns the position and D() returns the function value; Key and Value are reached here
    /// through Key() and w().
    /// </summary>
    public int B() { return Position(); }
    public int D() { return Function(); }
  }
  internal sealed class BKJ : ede {
    /// <summary>
    /// Held as an int even though SetCode and P take a char: SetCode('A') stores 65, and both
    /// Code() and n() then return 65.
    /// </summary>
    private int code;
    private char character;
    private int offset;
    private int count;
    private int start;
    private int end;
    private string text = "";
    public BKJ() {
      offset = 0;
      // Count starts at 1 and start and end at -1, while offset and code start at 0. Any setter
      // that is never called leaves these values in place.
      count = 1;
      start = -1;
      end = -1;
      code = 0;
      character = '\0';
    }
    public int Code() {return code;}
    public void SetCode(char value) {code = value;}
    public char Character() {return character;}
    public void SetCharacter(char value) {character = value;}
    public string Text() {return text;}
    public void SetText(string value) {text = value;}
    public int Offset() {return offset;}
    public void SetOffset(int value) {offset = value;}
    public int Start() {return start;}
    public void SetStart(int value) {start = value;}
    public int End() {return end;}
    public void SetEnd(int value) {end = value;}
    public int Count() {return count;}
    public void SetCount(int value) {count = value;}
    // The names BKg and BKt call.
    public void P(char value) { SetCode(value); }
    public int n() { return Code(); }
    public void B(char value) { SetCharacter(value); }
    public char S() { return Character(); }
    public void M(string value) { SetText(value); }
    public string g() { return Text(); }
    public void w(int value) { SetOffset(value); }
    public int q() { return Offset(); }
    public void g(int value) { SetStart(value); }
    public int a() { return Start(); }
    public void t(int value) { SetEnd(value); }
    public int E() { return End(); }
    public void L(int value) { SetCount(value); }
    public int X() { return Count(); }
  }

  // defines a SEF file as read by the SefReader class
  internal sealed class BKe : ede {
    private int standard; // 0=X, 1=UN, 3=TD
    private string version; // version number in the file, such as 304B
    private string title = "";
    private System.Collections.Hashtable sets = new System.Collections.Hashtable();
    private System.Collections.Hashtable segments = new System.Collections.Hashtable();
    private System.Collections.Hashtable composites = new System.Collections.Hashtable();
    private System.Collections.Hashtable elements = new System.Collections.Hashtable();
    private System.Collections.Hashtable codeLists = new System.Collections.Hashtable();
    private Bha notes = new Bha();
    public BKe() {standard = 0;} // default to X
    public void SetTitle(string value) {title = value;}
    public int Standard() {return standard;}
    public void SetStandard(string value) {
      // The value is upper-cased with the invariant culture, so "un" selects 1. Any value other
      // than X, UN or TD leaves the current standard unchanged, which is 0 on a new definition.
      value = value.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
      if (value.Equals("X")) {
        standard = 0;
      } else if (value.Equals("UN")) {
        standard = 1;
      } else if (value.Equals("TD")) {
        standard = 3;
      } else {// no change
      }
    }
    public string Version() {return version;}
    public void SetVersion(string value) {
      string[] parts = BLw.D(value, ' ');
      // The value is split on spaces. If the split yields no parts, version keeps its previous
      // value, which is null on a new definition.
      if (parts.Length >= 2) {
        // With standard 0, the second part goes through ewa.Bl(parts[1], 0, 2) before it is
        // appended; other standards append it whole. Because this reads standard, SetStandard has
        // to run first, as ParseHeader does.
        version = parts[0] + ((standard == 0) ? ewa.Bl(parts[1], 0, 2) : parts[1]);
      } else if (parts.Length == 1) {
        version = parts[0];
      }
    }
    public System.Collections.Hashtable Sets() {
		return this.sets;
	}
    /// <summary>
    /// Each table is keyed by the item's own name or key through ewz.Y. The getters look up with
    /// ewz.g and cast the result back to the stored type.
    /// </summary>
    public void AddSet(BKi set) {ewz.Y(sets, set.R(), set);}
    public void AddSegment(BKx segment) {ewz.Y(segments, segment.t(), segment);}
    public BKx GetSegment(string name) {return (BKx)ewz.g(segments, name);}
    public void AddComposite(SefComposite composite) {ewz.Y(composites, composite.Name(), composite);}
    public SefComposite GetComposite(string name) {return (SefComposite)ewz.g(composites, name);}
    public void AddElement(SefElementEntry element) {ewz.Y(elements, element.Key(), element);}
    public SefElementEntry GetElement(string key) {return (SefElementEntry)ewz.g(elements, key);}
    public void AddCodeList(SefCodeList list) {ewz.Y(codeLists, list.Name(), list);}
    public SefCodeList GetCodeList(string name) {return (SefCodeList)ewz.g(codeLists, name);}
    /// <summary>
    /// Notes go in a list rather than a table, so they keep their order and are not keyed.
    /// </summary>
    public void AddNote(SefTextNote note) {
		this.notes.Add(note);
	}
    // The names BKg and BKt call.
    public System.Collections.Hashtable H() { return Sets(); }
    public int F() { return Standard(); }
    public string t() { return Version(); }
    public BKx M(string name) { return GetSegment(name); }
    public BKP H(string key) { return GetElement(key); }
    public BNz w(string name) { return GetComposite(name); }
    public BNa QB(string name) { return GetCodeList(name); }
  }
  // specifically for tracking text notes from parsing SEF files
  internal sealed class BKB : ede {
    private int kind;
    private int position;
    private int sequence;
    private int elementPosition;
    private int componentPosition;
    private int subPosition;
    private int level;
    private string key = "";
    private string label = "";
    private string code = "";
    private string text = "";
    private string note = "";
    private string description = "";
    public void SetKind(int value) {kind = value;}
    public void SetKey(string value) {key = value;}
    public void SetPosition(int value) {position = value;}
    public void SetSequence(int value) {sequence = value;}
    public void SetElementPosition(int value) {elementPosition = value;}
    public void SetLabel(string value) {label = value;}
    public void SetComponentPosition(int value) {componentPosition = value;}
    public void SetSubPosition(int value) {subPosition = value;}
    public void SetCode(string value) {code = value;}
    public void SetText(string value) {text = value;}
    public void SetNote(string value) {note = value;}
    public void SetLevel(int value) {level = value;}
    public void SetDescription(string value) {description = value;}
    // The names BKg and BKt call.
    // The note's target (set, segment, composite or element) is its key; its kind tells which.
    public void k(int value) { SetKind(value); }
    /// <summary>
    /// g, a, u and n all call SetKey, so whichever alias is called last decides the key.
    /// </summary>
    public void g(string value) { SetKey(value); }
    public void a(string value) { SetKey(value); }
    public void u(string value) { SetKey(value); }
    public void n(string value) { SetKey(value); }
    public void w(string value) { SetText(value); }
    public void F(int value) { SetLevel(value); }
    public void R(int value) { SetSequence(value); }
    public void q(int value) { SetPosition(value); }
    public void C(int value) { SetElementPosition(value); }
    public void o(string value) { SetCode(value); }
    public void S(int value) { SetComponentPosition(value); }
    public void i(int value) { SetSubPosition(value); }
    /// <summary>
    /// Positions, sequence and level start at -1 and kind at 0. Setters that are never called leave
    /// these values.
    /// </summary>
    public BKB() {
      kind = 0;
      position = -1;
      sequence = -1;
      elementPosition = -1;
      componentPosition = -1;
      subPosition = -1;
      level = -1;
    }
  }
  internal sealed class BKM : BKN {
    /// <summary>
    /// Starts at 1. The constructor sets it to 1 again and also calls t(1), which comes from BKN.
    /// </summary>
    private int mode = 1;
    private Bha entries = new Bha();
    public BKM() {
      mode = 1;
      this.t(1);
    }
    public int Mode() {return mode;}
    public void SetMode(int value) {mode = value;}
    // The names BKg and BKt call.
    public int w() { return Mode(); }
    public void n(int value) { SetMode(value); }
    public Bha g() { return Entries(); }
    public void P() { PromoteFirstEntry(); }
    public Bha Entries() {return entries;}
	public void PromoteFirstEntry() {
      // Requires more than one entry; with zero or one entry nothing changes.
      if (this.entries.Count > 1) {
        object first = this.entries[0];
        // Only a first entry that is a BKL is touched. It receives i(true), and when this.S() is
        // empty, that entry's S() value is passed to w.
        if (first is BKL) {
          ((BKL)first).i(true);
          if (this.S().Length == 0) {
            this.w(((BKL)first).S());
          }
        }
      }
    }
  }
  internal sealed class BKw : ede {
    private char first;
    private char second;
    private int value1;
    private int value2;
    private int value3;
    private int value4;
    public BKw() {
      first = '\0';
      second = '\0';
      value1 = 0;
      value2 = 0;
      value3 = 0;
      this.value4 = 0;
    }
    /// <summary>
    /// Stores two characters and four integers in constructor order. The no-argument constructor
    /// sets all of them to zero.
    /// </summary>
    public BKw(char firstChar, char secondChar, int firstValue, int secondValue, int thirdValue, int fourthValue) {
      this.first = firstChar;
      this.second = secondChar;
      value1 = firstValue;
      value2 = secondValue;
      value3 = thirdValue;
      value4 = fourthValue;
    }
		public char FirstChar() {return first;}
		public char SecondChar() {return second;}
		public int FirstValue() {return value1;}
		public int SecondValue() {return value2;}
		public int ThirdValue() {return value3;}
		public int FourthValue() {return value4;}
    // The names BKt calls.
		public char pQ() {return FirstChar();}
		public char pK() {return SecondChar();}
		public int pI() {return FirstValue();}
		public int py() {return SecondValue();}
		public int pe() {return ThirdValue();}
		public int pl() {return FourthValue();}
  }
  internal sealed class BKd : ede { // used to read a SEF file and return a SefDefinition object
    /// <summary>
    /// Replaced by a new object at the start of every Parse, so one reader can read several files
    /// in turn. Because section, textKind and this field live on the instance, overlapping calls on
    /// one reader would share them.
    /// </summary>
    private SefDefinition definition; // filled with data from the SEF file
    /// <summary>
    /// The current section code from GetSection. It is -1 before the first dot line, and ParseLine
    /// has no branch for -1, so lines before any section header are dropped.
    /// </summary>
    private int section;
    /// <summary>
    /// Set only by GetSection for TEXT sections and kept across later sections. ParseLine passes it
    /// to BKg.C for text notes.
    /// </summary>
    private int textKind;
    public BKd() {section = -1; textKind = -1;}
    // The names BKt calls.
    public SefDefinition n(string path) { return ReadFile(path); }
    public SefDefinition i(BSi stream) { return ReadStream(stream); }
    // open the sef file and read into the sef object
    public SefDefinition ReadFile(string path) {
      // The reader is closed in Parse's finally block, because closeReader is true here.
      System.IO.TextReader reader = new System.IO.StreamReader((System.IO.Stream)new BSS(path));
      return Parse(reader, true);
    }
    public SefDefinition ReadStream(BSi stream) {
      System.IO.TextReader reader = new System.IO.StreamReader((System.IO.Stream)stream);
      // closeReader is false, so the caller's stream is left open and remains the caller's to
      // close.
      return Parse(reader, false);
    }
    private SefDefinition Parse(System.IO.TextReader reader, bool closeReader) {
      int lineNumber = 0;
      try {
        string line = null;
        section = -1;
        definition = new SefDefinition();
        while ((line = reader.ReadLine()) != null) {
          // Incremented before anything else, so it counts every line, including dot lines and
          // blank lines. An error on the fifth line reports 5.
          lineNumber ++;
          // A line starting with a dot switches the section and is not parsed itself. Lines that
          // are only white space are skipped.
          if (line.StartsWith(".", System.StringComparison.Ordinal)) {
            // set output for next parsing
            section = GetSection(line);
          }
          else if (line.Trim().Length > 0) {
            this.ParseLine(line, lineNumber);
          }
        }
      } catch (ewr) {
        // ewr errors are rethrown unchanged. Any other exception becomes an ewr with code 1000
        // whose message includes lineNumber.
        throw;
      } catch (System.Exception ex) {
        throw new ewr(1000, "Error while parsing SEF file at line " + lineNumber.ToString() + ": " + ewr.n(ex));
      } finally {
        // Runs on both success and failure. It closes only readers that this class opened.
        if (reader != null && closeReader) reader.Close();
      }
      return definition;
    }
    // returns a section type for the file being read:
    //   0=header (.INI)
    //   1=sets
    //   2=segments
    //   3=composites
    //   4=data elements
    //   5=codes
    //   6=text section
    //   7=anything else
    private int GetSection(string line) {
      // end is the index of the first space, or the line length when there is no space. The name
      // is taken by ewa.Bl from position 1 to end and then upper-cased, so a name SEGS gives
      // section 2.
      int end = line.IndexOf(' ');
      if (end < 0) end = line.Length;
      string name = ewa.Bl(line, 1, end).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
      if (name.Equals("INI")) {
        return 0;
      } else if (name.Equals("SETS")) {
        return 1;
      } else if (name.Equals("SEGS")) {
        return 2;
      } else if (name.Equals("COMS")) {
        return 3;
      } else if (name.Equals("ELMS")) {
        return 4;
      } else if (name.Equals("CODES")) {
        return 5;
      } else if (name.StartsWith("TEXT", System.StringComparison.Ordinal)) {
        if (name.EndsWith("SETS", System.StringComparison.Ordinal)) {
          textKind = 0;
        } else if (name.EndsWith("SEGS", System.StringComparison.Ordinal)) {
          textKind = 1;
        } else if (name.EndsWith("COMS", System.StringComparison.Ordinal)) {
          textKind = 2;
        } else if (name.EndsWith("ELMS", System.StringComparison.Ordinal)) {
          textKind = 3;
        } else {
          return 7;
        }
        return 6;
      } else return 7;
    }

    private void ParseLine(string line, int lineNumber) {
      // A BKh record is built for every line, including header lines, which ParseHeader reads from
      // the raw text instead.
      BKh record = new BKh(line, lineNumber);
      // Sections 7 and -1 have no branch here, so their lines are read and then dropped.
      if (section == 0) {
        ParseHeader(line);
      } else if (section == 1) {
        definition.AddSet(BKg.P(record));
      } else if (section == 2) {
        definition.AddSegment(BKg.F(record));
      } else if (section == 3) {
        definition.AddComposite(BKg.V(record));
      } else if (section == 4) {
        definition.AddElement(BKg.B(record));
      } else if (section == 5) {
        definition.AddCodeList(BKg.o(record));
      } else if (section == 6) {
        // Text notes also receive textKind, which the most recent TEXT header chose.
        definition.AddNote(BKg.C(record, textKind));
      }
    }

    private void ParseHeader(string line) {
      // Fields 0, 2 and 3 are read, so a header with fewer than four fields throws. Parse reports
      // that as ewr 1000 with the line count.
      string[] fields = ewa.M(line, ",", true, true);
      definition.SetTitle(fields[0].Trim());
      definition.SetStandard(fields[3].Trim()); // standard, used to interpret the version
      definition.SetVersion(fields[2].Trim());
    }
  }
}
