using System;
using System.Text;


namespace alviVia
{
	
/* A segment instance holding its ordered data elements. */
internal sealed class Bgd:BdS
{

  public void j(BKC segmentSchema) 
  { 
    schema = segmentSchema;
    segmentIndex = 0;
	if (schema != null)
	{
	  tag = schema.JO();
	}
	else
	{
      tag = null;
	}
	this.elements.Clear();
    emptyId = null;
    this.attachedObject = null;
  }

  public Bha E()
  {
	return this.elements;
  }

  public int P()
  {
	return segmentIndex;
  }

  public void w(int value) 
  { 
    segmentIndex = value; 
  }

  public BKC j() 
  { 
    return schema; 
  }

  public void L(BKC segmentSchema)
  {
	schema = segmentSchema;
    if (schema == null) return;

	// Re-initialize any segments with new schema definitions
	if (k() <= 0) return;
	// Only elements covered by the new schema are rebound; extra elements keep their old
	// definitions.
	for (int i = 0; i < k(); i++)
	{
	  if (i >= schema.n()) break;
      q(i).q(schema.u(i));
	}
  }

  public string D() 
  { 
    if (schema == null) 
    { 
      return ""; 
    } 
    BNf cfg = schema.V(); 
    // Text comes from the config only when its P() equals 2; in every other case, including a null
    // schema, the result is an empty string.
    if (cfg != null && cfg.P() == 2)
    { 
      return cfg.u(); 
    } 
    return ""; 
  }

  public string t()
  { 
	// The schema's name takes priority over the stored tag.
	if (schema != null) return schema.u();
    return S();
  }

  public string S()
  {
	return tag;
  }

  public void n(string value)
  {
	tag = value;
  }

  public string M()
  {
	return emptyId;
  }

  /* To set the segment's identifier for the current segment when the segment is empty */
  public void k(string id)
  {
	emptyId = id;
  }

  public ewr V()
  {
    return this.attachedObject; 
  }

  public void X(ewr value)
  {
    this.attachedObject = value; 
  }

  public bool H() 
  { 
    return checkDataTypes; 
  }

  public void M(bool value)
  {
	checkDataTypes = value;
  }

  /// <summary>
  ///  Return a Data Object from this segment, by ID
  /// </summary>
  public Bdh E(string id)
  {
    int i;
	for (i = 0; i < this.elements.Count; i++) 
	{
	  Bdh dob = (Bdh) this.elements[i];
	  // Matches either of the two ids held by the element; the first match wins, and null is
	  // returned when none match.
	  if (BLw.a(id, dob.B()) || BLw.a(id, dob.V()))
	  {
		return dob;
	  }
    }
    return null;
  }

  /// <summary>
  /// Returns the element at the given index.
  /// </summary>
  /// <returns>Element at the given index.</returns>
  public Bdh q(int index)
  {
	return (Bdh) this.elements[index];
  }

  public int k()
  {
	return this.elements.Count;
  }

  public int i()
  { 
	// Walks back from the end over trailing elements for which BN() is true and BB() is 0; for
	// example with 5 elements where the last two are such, this gives 3.
	int i = k();
	while (i > 0)
    {
	  Bdh tempElement = this.q(i - 1);
      if (tempElement != null && (!tempElement.BN() || tempElement.BB() > 0))
      {
        break;
      }
	  --i;
    }

	return i;
  }


  public Bdh g()
  {
	if (this.elements.Count > 0) 
	{
	  return (Bdh) (elements[(elements.Count - 1)]);
	}
	return null;
  }

  /// <summary>
  /// Check to see if an element exists in this instance of a segment.
  /// </summary>
  /// <param name="elementIndex">index of element to check</param>
  /// <returns>Whether an element exists at this position.</returns>
  public bool S(int elementIndex)
  {
	// Check index
	if (elementIndex < 0 || elementIndex >= k()) return false;
	return !BLw.n(this.q(elementIndex).q());
  }

  /// <summary>
  /// Gets the data at the indexed position in this segment.
  /// </summary>
  /// <param name="position">index of element to get</param>
  /// <returns>value at element in this instance of the segment.</returns>
  public string F(int position)
  {
	if (position < 0 || position >= k())
	{
      throw BLw.n(this.t(), position);
    }
	return q(position).q();
  }

  public void n(int index, int value)
  { 
    // The int is stored as its decimal text, in the same way as any other string value.
    this.S(index, value.ToString()); 
  }

  public void S(int index, string value)
  {
	// Writing past the end first pads the segment with schema-bound elements, so the indexes stay
	// contiguous.
	Bdh dobj = GetOrCreateElement(index);
	if (dobj == null)
	{
      throw BLw.n(this.t(), index);
	}
	if (!dobj.Bo())
	{
      dobj.k(value);
	}
	else
	{
      // Data Element is a composite.  
      // If value can be numeric, then store it.
      if (ewa.lP(value) && dobj.BN())
      {
        dobj.k(value);
      }
      else
      {
        throw BLw.M(this.t(), index);
      }
	}
  }

  public void S(int index, int componentIndex, string value)
  {
	Bdh dobj = GetOrCreateElement(index);
	if (dobj != null)
	{
      if (dobj.g() != null)
      {
        // Element has both data and a composite.  Cannot set component if data there.
        if (!dobj.Bo())
	    {
          throw BLw.L(this.t(), index);
        }
	  }
	  dobj.S(componentIndex, value);
	}
	else
	{
	  throw BLw.n(this.t(), index);
	}
  }

  public void j(int index, int componentIndex, int subComponentIndex, string value)
  {
	Bdh dobj = GetOrCreateElement(index);
	if (dobj != null)
	{
      if (dobj.g() != null)
      {
        // Element has both data and a composite.  Cannot set component if data there.
        if (!dobj.Bo())
		{
          throw BLw.L(this.t(), index);
        }
	  }
	  dobj.M(componentIndex, subComponentIndex, value);
	}
	else
	{
	  throw BLw.n(this.t(), index);
	}
  }

  /// <summary>
  ///  Gets the start position of the given element index from its parent Interchange (help with error reporting)
  /// </summary>
  /// <param name="pos">1-based index into the segment</param>
  public int z(int pos)
  {
    // Position 0 or an empty segment gives the segment's own start; a position past the end falls
    // back to the last element.
    if (pos == 0 || this.elements.Count == 0) return startPosition;
    pos--;
    if (!(this.elements.Count > pos))
    {
      return ((Bdh)this.elements[this.elements.Count - 1]).Br();
    }
    return ((Bdh)this.elements[pos]).Br();
  }

  public int wj(int pos)
  {
    if (pos == 0 || this.elements.Count == 0) return startLine;
    pos--;
    if (this.elements.Count <= pos)
    {
      // Past the end, the line value is taken as the last element's value plus the length of its
      // text, so it points just after that text.
      return ((Bdh)this.elements[this.elements.Count - 1]).Bq() + this.g().q().Length;
    }
    return ((Bdh)this.elements[pos]).Bq();
  }

  public Bxo ww(int index)
  {
	if (schema == null)
	{
      return null;
	}
	return schema.u(index);
  }

  public void wL(Bdh element) 
  { 
    // An element with no id gets one built from the segment tag and its 1-based position.
    if(BLw.n(element.B())) element.a(BLw.V(this.S(), k() + 1)); 
    this.elements.Add(element);
  }

  public void g(Bdi component, bool checkValue) 
  {  
    if(this.elements.Count > 0) 
    { 
      Bdh last = (Bdh)this.elements[this.elements.Count-1];
      // When the last element has BN() true and BV() at zero, and checkValue is set, a component
      // that passes ewa.lP is dropped instead of being added.
      if (last.BN() && last.BV() == 0 && checkValue && ewa.lP(component.n()))
      {
        return;
      } 
      last.aa(component); 
    } 
  }

  public void wd(Bdi subComponent) 
  {  
    if(this.elements.Count > 0) 
    {
      Bdh dob = (Bdh)this.elements[this.elements.Count - 1];
      BdN composite = dob.j();
      if(composite != null && composite.i() > 0)
      {
        Bdi comp = composite.o(composite.i()-1);
        comp.E(subComponent);
      } 
    } 
  }

  public void B() 
  {  
    if(this.elements.Count > 0) 
    {
      Bdh lastDataElement = (Bdh)this.elements[this.elements.Count-1];
      lastDataElement.Bg();
    } 
  }

  public void wc(Bxa delimiters) 
  {  
    if(this.elements.Count > 0) 
    {  
      Bdh dob = (Bdh)this.elements[this.elements.Count-1];
	  StringBuilder buf = new StringBuilder();
	  dob.w(delimiters, true, buf);
      dob.k(buf.ToString());
    } 
  }

  public void wn(Bxa delimiters) 
  {  
    if(this.elements.Count > 0) 
    {  
      Bdh dob = (Bdh)this.elements[this.elements.Count-1];
      BdN composite = dob.j();
      if(composite != null && composite.i() > 0)
      {
        Bdi comp = composite.o(composite.i()-1);
	    StringBuilder buf = new StringBuilder();
		comp.S(delimiters, true, buf);
        comp.n(buf.ToString());
      } 
    } 
  }

  public void X()
  {
    for (int i = 0; i < k(); i++)
    {
      this.q(i).E(0);
    }
  }

  public void wk(int index)
  {
	if (GetOrCreateElement(index) == null)
	{
      throw BLw.n(this.t(), index);
	}
  }

  public override bool xN(string a) 
  {
    for (int i = 0; i < this.elements.Count; i++) 
    {
      Bdh toCheck = (Bdh)this.elements[i];
      // Only the first element whose o() matches is tested.
      if(BLw.a(a, toCheck.o())) return !toCheck.BF();
    }
    return false;
  }

  /// <summary>
  /// Returns a string representation of the object.
  /// </summary>
  /// <returns>String representation of this object.</returns>
  public override string ToString() 
  { 
    return this.t();
  }

  public void w(Bxa delimiters, int startIndex, bool writeAll, System.Text.StringBuilder buffer)
  {
    buffer.Append(this.S());

	// How many elements to iterate through
    int l = writeAll ? this.k() : this.i();
    char termSeg;

    for (int i = startIndex; i < l; i++) 
    {
	  // The first element written is preceded by C() and the rest by t(); a zero char means that
	  // delimiter is not written.
	  if (i == startIndex && delimiters.C() != 0)
      {
        buffer.Append(delimiters.C());
      }
      else if (delimiters.t() != 0)
      {
		buffer.Append(delimiters.t());
      } 
	  Bdh dob = this.q(i);
	  if (dob != null)
	  {
		// Repeats are joined with S(), with none after the last; a count of 0 writes the element
		// once.
		int count = writeAll ? dob.BA() : dob.BB();

		// Repeating Element
		if (count > 0)
		{
          for (int j = 0; j < count; j++)
		  {
            dob.E(j);
            dob.w(delimiters, writeAll, buffer);

			// repetition Separator
            if (j < count - 1)
		    {
              buffer.Append(delimiters.S());
            } 
          } 
        }
        else
        {
          dob.w(delimiters, writeAll, buffer);
        } 
      } 
    } 
    termSeg = delimiters.V();
    if (termSeg != 0) 
    {
      buffer.Append(termSeg);
    }
  }

  public void M(BNJ rlist, bool includeTrailingDelim) 
  {
    if(schema == null || rlist == null) return;  // Cannot validate segment if schema not available

	int eCount = k();
    for (int i = 0; i < eCount; i++) 
    {
      Bdh theDataElement = this.q(i);
      // Element positions handed to validation and error reports are 1-based.
      theDataElement.B(this, i + 1, rlist);
      // The trailing-delimiter check applies only to the last element, and only when the caller
      // does not allow a trailing delimiter.
      if (!includeTrailingDelim && i + 1 == eCount) 
      {
        if (theDataElement.BF() && theDataElement.BN()) 
        {
          string tmp = "Segment has trailing delimiter.";
          rlist.I(14, tmp, this.P(), this.S(), "000", "8", "6", eCount, this.z(eCount), this.wj(eCount));
        }
      }
    }
    // Only the first undefined position is checked; if it is optional, any required elements after
    // it are not reported here.
    if (schema.n() > k()) 
    {
      Bxo missedDef = schema.u(k());

      // Fewer elements present than are defined in the Spec for this segment.  If any of these elements
      // are required, then we need to throw an error right away because we will not find these data elements
      // when checking the segment ahead.
      if (!missedDef.E()) 
      {
        string tmp = "Data Element " + missedDef.k() + " is required, but it's missing.";
        rlist.I(10, tmp, this.P(), this.S(), "000", "8", "1", k() + 1, this.z(k() + 1), this.wj(k() + 1));
      }
    }
  }

  public void t(BKC segmentSchema, BNJ rlist) 
  {
    if (segmentSchema == null || rlist == null) return;  // Cannot validate segment if schema not available

    // Validate the elements we have presented
    for (int i = 0; i < k(); i++) 
    {
      Bdh theDataElement = this.q(i);
      theDataElement.R(segmentSchema.u(i), i + 1, this, rlist);
    }
	if (segmentSchema.n() > k()) 
	{
	  Bxo missedDef = segmentSchema.u(k());

	  // Fewer elements present than are defined in the Spec for this segment.  If any of these elements
	  // are required, then we need to throw an error right away because we will not find these data elements
	  // when checking the segment ahead.
	  if (!missedDef.E()) 
	  {
	    string tmp = "Data Element " + missedDef.k() + " is required, but it's missing.";
	    rlist.I(10, tmp, this.P(), this.S(), "000", "8", "1", k() + 1, this.z(k() + 1), this.wj(k() + 1));
	  }
	}
	else if (segmentSchema.n() < k()) 
	{
	  // More elements present than are defined in Spec for this segment
	  for (int i = segmentSchema.n(); i < k(); i++) 
	  {
	    Bdh theDataElement = this.q(i);
	    string tmp = "Element " + theDataElement.B() + " is not defined in the schema, but is present.";
	    rlist.I(14, tmp, this.P(), this.S(), "000", "8", "13", i + 1, this.z(i + 1), this.wj(i + 1));
	  }
	}
  }

  public void wb(BNJ rlist) 
  {
    if(schema == null || rlist == null) return;
	schema.k(this, P(), S(), 0, startPosition, startLine, rlist);
	for (int i = 0; i < k(); i++)
	{
	  this.q(i).L(P(), S(), i + 1, rlist);
	}
  }

  public static void S(Bgd segment, BNJ results, Bde definition, int elementPosition, BdN composite) 
  {
    if(definition == null || results == null || composite == null || !definition.aM()) return;

    // When the definition is optional and its first component reports true from u(), the whole
    // composite is skipped; an optional composite with no components is never checked.
    if(definition.E()) 
    {
      if (composite.i() > 0) 
      {
        Bdi compFound = composite.o(0);
        if(compFound.u()) return;
      } 
      else 
      {
        // It has to have a composite component if it's a composite, so return
        return;
      }
    }
	for (int i = 0; i < composite.i(); i++) 
	{
	  Bdi componentFound = composite.o(i);
	  Bxo sComponent = definition.F(i);
	  if(sComponent != null) 
	  {
	    if(sComponent.aM()) 
	    {
	      // Nested composite definitions recurse, passing the component's 1-based position as the
	      // new element position.
	      S(segment, results, (Bde)sComponent, i+1, componentFound);
	    } 
	    else 
	    {
	      B(segment, results, (BNo)sComponent, componentFound.n(), elementPosition, i+1);
	    }
	  } 
	  else 
	  {
	    string tmp = "Component at " + i + " is not required, but is present.";
	    results.I(0, tmp, segment.P(), segment.S(), "000", "8", "13", elementPosition, segment.z(elementPosition), segment.wj(elementPosition));
	  }
	}
    // Only the first missing component is checked for being required, because later ones cannot be
    // present once it is absent.
    if(definition.a() > composite.i()) 
    {
      Bxo missedComp = definition.F(composite.i());
      if(!missedComp.E()) 
      {
        string tmp = "Component " + missedComp.k() + " is required, but it's missing.";
        results.I(13, tmp, segment.P(), segment.S(), "000", "8", "1", elementPosition, segment.z(elementPosition), segment.wj(elementPosition));
      }
    } 
  }

  public static void B(Bgd segment, BNJ results, BNo definition, string value, int elementPosition, int componentPosition) 
  {
    if(results == null || definition == null) return;

	// A null value passes the length check only when the field is optional; an empty value
	// likewise passes only when optional, and a maxLength of zero or less means no upper limit.
	if (!Bgd.CheckLength(value, definition.M(), definition.Js(), definition.E()))
    {
      string tmp = "Value for field " + definition.k() + " has length (" + (value == null ? 0 : value.Length).ToString() + ") outside of range [" + definition.M().ToString() + "," + definition.Js().ToString() + "].";
      // Error code "4" marks a value that is too short and "5" one that is too long, so the short
      // case is tested first.
      results.I(11, tmp, segment.P(), segment.S(), "000", "8", ((value == null || value.Length < definition.M()) ? "4" : "5"), elementPosition, segment.z(elementPosition), segment.wj(elementPosition));
    }

    if(!definition.n(value))
    {
      string tmp = "Value for field " + definition.k() + " has value (" + value + ") not included in enumeration.";
      results.I(12, tmp, segment.P(), segment.S(), "000", "8", "7", elementPosition, segment.z(elementPosition), segment.wj(elementPosition));
    }

    // Type checks run only when checkDataTypes is set and the value is non-empty; definition types
    // 3 and below get no format check.
    if(!segment.H() || value == null || value.Length <= 0 || definition.a() <= 3) return;

    switch(definition.a())
    {
	  case 4:
	  case 7:
	    {
          // A leading minus sign is skipped before checking digits, so "-12" is checked as "12".
          int position = (value[0] == '-' ? 1 : 0);
          int dec = value.IndexOf('.');
          if (dec < 0 && !BLw.H(ewa.UM(value, position)))
          {
            string tmp = "Value for field " + definition.k() + " is an invalid  decimal numeric.";
            results.I(12, tmp, segment.P(), segment.S(), "000", "8", "10", elementPosition, segment.z(elementPosition), segment.wj(elementPosition));
          }
          else if (dec >= 0 && (definition.a() == 4 || !BLw.H(ewa.Bl(value, position, dec))
            || !BLw.H(ewa.UM(value, dec+1))))
          {
            string tmp = "Value for field " + definition.k() + " is an invalid  decimal numeric.";
            results.I(12, tmp, segment.P(), segment.S(), "000", "8", "10", elementPosition, segment.z(elementPosition), segment.wj(elementPosition));
          }
	      break;
	    }
      case 5:
        {
          // Dates must be 6 characters in yyMMdd form or 8 in yyyyMMdd form; for example
          // "20240131" is checked as yyyyMMdd.
          if ((value.Length != 6 && value.Length != 8) || !BLw.i(value, (value.Length == 6) ? "yyMMdd" : "yyyyMMdd"))
          {
            string tmp = "Value for field " + definition.k() + " is an invalid date.";
            results.I(12, tmp, segment.P(), segment.S(), "000", "8", "8", elementPosition, segment.z(elementPosition), segment.wj(elementPosition));
          }
          break;
        }
      case 6:
        {
          // Times must be 4, 6, 7 or 8 digits with hours at most 23; the minutes test sits outside
          // the length check, so minutes above 59 fail on their own.
          if (!((value.Length == 4 || value.Length == 6 || value.Length == 7 || value.Length == 8) && BLw.H(value) && BLw.g(ewa.Bl(value, 0, 2)) <= 23) ||  BLw.g(ewa.Bl(value, 2, 4)) > 59)
          {
            string tmp = "Value for field " + definition.k() + " is an invalid time.";
            results.I(12, tmp, segment.P(), segment.S(), "000", "8", "9", elementPosition, segment.z(elementPosition), segment.wj(elementPosition));
          }
          break;
        }
      default:
        break;
    }
  }

  public Bgd()
  {
	schema = null; segmentIndex = 0; startPosition = 0; startLine = 0;
    this.attachedObject = null;
  }

  public Bgd(int beginPos, int beginLine)
  {
	this.schema = null;  segmentIndex = 0;
	startPosition = beginPos;
	startLine = beginLine;
    this.attachedObject = null;
  }

  private static bool CheckLength(string value, int minLength, int maxLength, bool optional) 
  {
    if(value == null) return optional;
    if (value.Length <= 0 && optional) 
    {
      return true;
    } 
    if (value.Length < minLength) 
    {
      return false;
    } 
    if (maxLength > 0 && value.Length > maxLength) 
    {
      return false;
    }
    return true;
  }

  private Bdh GetOrCreateElement(int index)
  {
	int count = this.elements.Count;
	Bdh dob = null;
	// An existing null slot is replaced in place rather than having a new element appended.
	if (index < count)
	{
	  dob = (Bdh) this.elements[index];
	}
	if (dob == null) 
	{
	  Bdh dobj = new Bdh();
      this.AssignSchema(index, dobj);

      if (index < count) 
      {
        this.elements.o(dobj, index);
      } 
      else 
      {
        if (index >= count) 
        {
          for (int i = count; i < index; i++)
          {
            Bdh dobjDummy = new Bdh();
            AssignSchema(i, dobjDummy);
	        this.elements.Add(dobjDummy);
	      }
	      this.elements.Add(dobj);
        }
      }
      dob = (Bdh) this.elements[index];
    }
    return dob;
  }

  private void AssignSchema(int index, Bdh element)
  { 
	if(schema != null) 
	{
	  Bxo def = schema.u(index);
      element.M(def); 
    }
  }
 
  private int segmentIndex;
  private string tag;
  private BKC schema;
  private string emptyId;
  private ewr attachedObject;
  private int startPosition;
  private int startLine;
  private Bha elements = new Bha();  // Ordered list of data object.
  private bool checkDataTypes = false;
}
} //alviVia
