using System;
using System.Collections;

namespace alviVia
{
	/// <summary>
	/// Defines class for schema info about element structures in their raw atomic or elemental data structures.
	/// </summary>
	internal sealed class Jtu:Jwu {
		private Joi enumValues=null;
		private Hashtable attributes=null;
	

		/// <summary>
		/// Constructor.
		/// </summary>
		public Jtu() { 
		
		}
		/// <summary>
		/// Returns the type of this structure object.
		/// </summary>
		/// <returns>The integer identifier for this structure type</returns>
		public override int yI() {
			return 1;
		}
		private int dataType=0;
		private int minLength=0;
		/// <summary>
		/// Minus one marks the maximum length as not set.
		/// </summary>
		private int maxLength=-1;
		/// <summary>
		/// Gets the maximum length of the atomic data. 
		/// </summary>
		/// <returns>The max length</returns>
		public override int yy() {
			return maxLength;
		}		
		/// <summary>
		/// Sets the maximum length of the atomic data. 
		/// </summary>
		/// <param name="length">The max length</param>
		public void lA(int length) {
			maxLength=length;
		}
		/// <summary>
		/// Gets the minimum length of the atomic data. 
		/// </summary>
		/// <returns>The min length</returns>
		public int Y() {
			return minLength;
		}
		/// <summary>
		/// Sets the minimum length of the atomic data. 
		/// </summary>
		/// <param name="length">The min length</param>
		public void lW(int length) {
			minLength=length;
		}
		/// <summary>
		/// Gets the integer constant denoting the data type of the element.
		/// </summary>
		/// <returns>The type</returns>
		public int o() {
			return dataType;
		}
		/// <summary>
		/// Sets the integer constant denoting the data type of the element. 
		/// </summary>
		/// <param name="type">The type</param>
		public void lQ(int type) {
			dataType=type;
		}

		/// <summary>
		/// Sets the list of permitted values for this element structure definition.
		/// </summary>
		/// <param name="values">List of strings</param> 
		public void lK(Joi values) {
			enumValues=values;
		}
		/// <summary>
		/// Sets the attributes that belong to this element. The attributes are name-value combinations describing some metadata 
		/// about this particular element.
		/// </summary>
		/// <param name="table">The attribute hash table</param> 
		public void lI(Hashtable table) {
			this.attributes=table;
		}
		/// <summary>
		/// Adds a value to the enumerated list (list of permitted values) for this element structure/definition.
		/// </summary>
		/// <param name="value">The value</param> 
		public void ly(string value) {
			if(enumValues==null)
				enumValues=new Joi();
			enumValues.Add(value);
		}
		/// <summary>
		/// Adds a permitted value together with an attribute value stored under it.
		/// </summary>
		/// <param name="name">The name of the attribute</param>
		/// <param name="value">The value of the attribute</param>
		public void E(string name,string value) {
			// The table is created even when no attribute value is stored, so the attribute lookup
			// can later find it empty.
			if(this.attributes==null) {
				attributes=new Hashtable();
			}			
	
			ly(name);
			// The value is always added to the permitted list; an attribute is stored only when
			// the value is not null or empty.
			if(value!=null && value.Length>0) {				
				Jq.l(this.attributes,name,value);
			}				
		}
		/// <summary>
		/// Gets the value of an attribute with given name.
		/// </summary>
		/// <param name="name">The name of the attribute</param>
		/// <returns>The value of the attribute if an attribute with given name is found, an empty string otherwise</returns>
		public string le(string name) {
			// An empty or missing table yields an empty string; otherwise a name not present
			// yields whatever the table lookup returns for a missing key.
			if(attributes==null || !(Jq.h(attributes)>0)) {
				return "";
			} else
				return (string)Jq.O(attributes,name);
		}
		/// <summary>
		/// Converts and joins the string list of permitted values into a delimtied string.
		/// </summary>
		/// <param name="delimiter">The delimiter character</param>
		/// <returns>The delimited string</returns>
		public string ll(char delimiter) {
			if(enumValues!=null) {
				JaP builder=new JaP();
				for(int index=0;index<enumValues.Count;index++) {
					// Every value is followed by the delimiter, so the result ends with one; for
					// values "A" and "B" with ',' the result is "A,B,".
					builder.mQ((string)enumValues[index]).mQ(delimiter);
				}
				return builder.V();
			} else {
				return "";
			}
		}

		/// <summary>
		/// Tests whether this element structure is defined to have an enumerated list of permitted values.
		/// </summary>
		/// <returns>True if this is a enumerated element, false otherwise</returns>
		public bool V() {
			return (enumValues!=null && enumValues.Count>0);
		}

		/// <summary>
		/// Tests whether a particular value is permitted for this element.
		/// </summary>
		/// <param name="value">The value</param>
		/// <returns>True if the value is a valid according to the constraint delared on this element, false if not</returns>
		public bool lN(string value) {
			// An empty value passes when the condition checked by the base accessor holds, before
			// the enumerated list is consulted.
			if(C() && Jwq.j(value))return true;
			if(V()) {
				return enumValues.IndexOf(value)>=0;
			} else {
				// Without an enumerated list every value is allowed.
				return true;
			}
		}
		/// <summary>
		/// Sets a delimiter delimited list values for the permitted values for this element.
		/// </summary>
		/// <param name="list">The list delimited with the null character</param>
		public void lm(string list) {
			if(Jwq.j(list))return;
			// Values are split on the null character, matching the delimiter used when the list is
			// written out.
			string[] values=Jwq.j(list,'\0');
			int length=values.Length;
			for(int index=0;index<length;index++) {
				this.ly(values[index]);
			}
		}
		/// <summary>
		/// Tests whether this element definition is equal to the given element definition.
		/// </summary>
		/// <param name="other">The definition of an element to test against</param>
		/// <returns>True if the element is exactly the same as this element, false if it if different</returns>
		public override bool Id(Jwu other) {
			if(other.yI()!=1)return false;
			if(!base.Id(other))return false;
			Jtu element=(Jtu)other;
			Joi ownValues=enumValues;
			Joi otherValues=element.enumValues;
			// Only the counts of permitted values are compared, not the values themselves.
			return 
				(dataType==element.dataType) &&
				minLength==element.minLength &&
				maxLength==element.maxLength &&
				((ownValues!=null ? ownValues.Count : 0) ==(otherValues!=null ? otherValues.Count : 0));
		}

		/// <summary>
		/// Returns a representation of the schema stucture object in the internal SDE format used by this component.
		/// </summary>
		/// <returns>An XML structure encapsulated in an SdeElement</returns>
		public override oJ ye() {			
			Joi properties=new Joi();
			
			properties.Add(JPi.X("name",this.M()));
			properties.Add(JPi.P("type",this.o()));
			properties.Add(JPi.P("minLen",this.Y()));
			properties.Add(JPi.P("maxLen",this.yy()));
			properties.Add(JPi.P("minOccurs",g()));
			properties.Add(JPi.P("maxOccurs",S()));
			// The enumerated list is written null-delimited so it can be read back by the
			// list-setting method.
			properties.Add(JPi.X("enum",ll('\0')));

			return JPi.n("sde",properties,"");
		}
	}
}
