/*
 * Holds one message property as a name and a value, both starting empty. g() empties both again,
 * and q() is true only when JqY.bL holds for both fields, so it is false as soon as either one
 * fails that check.
 */
namespace alviVia
{
	using System;

	/// <include file='EDI.doc.xml' path='docs/interface[@id="UserMessage_MessageProperties_MessageProperty"]/*'/>
	internal sealed class JeM : Jqr
	{
		private String value = "";
		private String name = "";

		public JeM()
		{}
      
		/// <summary>
		/// Takes the name first and then the value, although the fields are declared value first.
		/// </summary>
		public JeM(String name, String value)
		{
			this.name = name;
			this.value = value;
		}
    
		/// <include file='EDI.doc.xml' path='docs/interface[@id="UserMessage_MessageProperties_MessageProperty"]/n/*'/>
		public String n()
		{
			return this.value;
		}
    
		/// <include file='EDI.doc.xml' path='docs/interface[@id="UserMessage_MessageProperties_MessageProperty"]/S/*'/>
		public String S()
		{
			return this.name;
		}
    
		/// <include file='EDI.doc.xml' path='docs/interface[@id="UserMessage_MessageProperties_MessageProperty"]/P/*'/>
		public void P(String value)
		{
			this.value = value;
		}
    
		/// <include file='EDI.doc.xml' path='docs/interface[@id="UserMessage_MessageProperties_MessageProperty"]/B/*'/>
		public void B(String name)
		{
			this.name = name;
		}
    
		/// <include file='EDI.doc.xml' path='docs/interface[@id="UserMessage_MessageProperties_MessageProperty"]/g/*'/>
		public void g()
		{
			this.value = "";
			this.name = "";
		}

		/// <include file='EDI.doc.xml' path='docs/property[@name="UserMessage_MessageProperties_MessageProperty"]/q/*'/>
		public bool q()
		{
			// Both checks must pass; the && skips the check on the name once the check on the
			// value is false.
			return JqY.bL(this.value) && JqY.bL(this.name);
		}
	}
}
