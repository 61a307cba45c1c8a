using System;
using System.Collections;
using System.Globalization;


namespace alviVia
{
	/// <summary>
	/// Defines the main EDI schema definitions structure for all transaction sets of the schema.
	/// </summary>
	internal sealed class Jtr:Jqr  {
		private int schemaType;
		private string version;
		private string name="";

		private Hashtable segments=new Hashtable();
		private Hashtable enumeratedElements=new Hashtable();
		private Hashtable composites=new Hashtable();
		private Hashtable simpleElements=new Hashtable();
		private Hashtable elementReferences=new Hashtable();
		private Joi usages=new Joi();

		/// <summary>
		/// Constructor
		/// </summary>
		public Jtr() {			
			schemaType=0;		
		}
		/// <summary>
		/// Sets the name of the EDI schema being parsed.
		/// </summary>
		/// <param name="value">The name of the schema</param>
		public void t(string value) {
			name=value;
		}
		/// <summary>
		/// Gets the type of the EDI schema (ANSI X12 or UN/EDIFACT)
		/// </summary>
		/// <returns>The schema type</returns>
		public int j() {
			return schemaType;
		}
		/// <summary>
		/// Sets the type of the EDI schema (ANSI X12 or UN/EDIFACT)
		/// </summary>
		/// <param name="type">The type of the schema. Valid values 
		/// are "X" for ANSI X12, 'UN' for UN/EDIFACT, and "TD" for several other literal format schema types.</param>
		public void i(string type) {
			// Comparison is case-insensitive; an unknown type leaves the previous schema type
			// unchanged.
			type=type.ToUpper(CultureInfo.InvariantCulture);
			if(type.Equals("X")) {
				schemaType=0;
			} else if(type.Equals("UN")) {
				schemaType=1;
			} else if(type.Equals("TD")) {
				schemaType=3;
			} else {
			}
		}
		/// <summary>
		/// Gets the version of the schema.
		/// </summary>
		/// <returns>The vesion. e.g. '4010', '003040', etc</returns>
		public string Y() {
			return version;
		}
		/// <summary>
		/// Sets the version ofthe schema.
		/// </summary>
		/// <param name="value">the version e.g. '4010'</param>
		public void B(string value) {	
			string[] parts=Jwq.j(value,' ');	
			if(parts.Length>=2) {
				// For X12 schemas only the first two characters of the second part are kept; other
				// types keep the whole part. The schema type must be set first for this to apply.
				version=parts[0]+(schemaType==0?JqY.UO(parts[1],0,2):parts[1]);
			}
			else if (parts.Length==1)
      {
				version=parts[0];
      }
    }
		/// <summary>
		/// Gets the table of registered segment type definitions.
		/// </summary>
		/// <returns>The segment table</returns>
		public Hashtable w() {
			return segments;
		}
		/// <summary>
		/// Stores and registers a segment type definition.
		/// </summary>
		/// <param name="segment">The segment type</param>
		public void V(Jxg segment) {			
			// Definitions are keyed by their ID through the shared table helper, so duplicate IDs
			// are handled by that helper.
			Jq.l(segments,segment.w(),segment);
		}
		/// <summary>
		/// Stores and registers an enumerated element type definition.
		/// </summary>
		/// <param name="element">The enumerated element type</param>
		public void F(Jxw element) {			
			Jq.l(enumeratedElements,element.n(),element);
		}
		/// <summary>
		/// Returns a reference to an enumerated element type definition.
		/// </summary>
		/// <param name="id">The ID of the 'enumerated-element-type'</param>
		/// <returns>The enumerated type</returns>
		public Jxw H(string id) {
			return (Jxw)Jq.O(enumeratedElements,id);
		}
		/// <summary>
		/// Stores and registers an composite type definition.
		/// </summary>
		/// <param name="composite">The composite</param>
		public void D(Jto composite) {
			Jq.l(composites,composite.u(),composite);
		}
		/// <summary>
		/// Returns a reference to an composite structures definition.
		/// </summary>
		/// <param name="id">The ID of the composite structure.</param>
		/// <returns>The composite structure</returns>
		public Jto M(string id) { 
			return (Jto)Jq.O(composites,id);
		}
		/// <summary>
		/// Stores and registers a simple element type definition
		/// </summary>
		/// <param name="element">the simple element type</param>
		public void S(Jta element) {
			Jq.l(simpleElements,element.t(),element);
		}
		/// <summary>
		/// Returns a reference to a simle element type definition.
		/// </summary>
		/// <param name="id">The ID of the 'simple-element-type'</param>
		/// <returns>The simple element reference</returns>
		public Jta a(string id) {
			return (Jta)Jq.O(simpleElements,id);
		}
		/// <summary>
		/// Stores and registers an element-reference objects.
		/// </summary>
		/// <param name="reference">The element reference object</param>
		public void k(Jtf reference) {
			Jq.l(elementReferences,reference.R(),reference);
		}
		/// <summary>
		/// Returns a reference to an element-reference object of the given type id.
		/// </summary>
		/// <param name="id">The ID of the 'element-reference'</param>
		/// <returns>The 'element reference'</returns>
		public Jtf w(string id) {
			return (Jtf)Jq.O(elementReferences,id);
		}

		/// <summary>
		/// Registers the given element usage information.
		/// </summary>
		/// <param name="usage">The element usage definition</param>
		public void j(Jtz usage) {
			usages.Add(usage);
		}

	}
}
