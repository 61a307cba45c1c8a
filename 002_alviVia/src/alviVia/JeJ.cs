/*
 * Holds one error entry as plain fields with paired getters and setters, and formats it as text.
 * The defaults are category "Communication", domain "ebms", severity 0 and enabled true, with
 * empty strings for the rest. The constructors fill only the code, severity, origin and short
 * description. Some getter and setter pairs share a letter but touch different fields: D() reads
 * the description while D(string) writes the origin, and t() reads the short description while
 * t(string) writes the domain, which k() reads back.
 */
namespace alviVia
{
	using System;

	/// <include file='EDI.doc.xml' path='docs/interface[@id="MessageHandlingHeader_ErrorList_Error"]/*'/>
	internal sealed class JeJ : Jqr
	{
		private String errorCode = "";
		private String description = "";
		private String shortDescription = "";
		private String origin = "";
		private String category = "Communication";
		private String domain = "ebms";
		private String refToMessage = "";
		private int severity = 0;
		private bool enabled = true;

		public JeJ()
		{}

		/// <summary>
		/// Chains with an empty origin and an empty short description, so only the code and
		/// severity differ from the field defaults.
		/// </summary>
		public JeJ(String errorCode, int severity)
			: this(errorCode, severity, "", "")
		{ }

		public JeJ(String errorCode, int severity, String origin, String shortDescription)
		{
			this.errorCode = errorCode;
			this.severity = severity;
			this.origin = origin;
			this.shortDescription = shortDescription;
		}

		/// <include file='EDI.doc.xml' path='docs/interface[@id="MessageHandlingHeader_ErrorList_Error"]/B/*'/>
		public String B()
		{
			return this.category;
		}

		/// <include file='EDI.doc.xml' path='docs/interface[@id="MessageHandlingHeader_ErrorList_Error"]/E/*'/>
		public void E(String value)
		{
			this.category = value;
		}

		/// <include file='EDI.doc.xml' path='docs/interface[@id="MessageHandlingHeader_ErrorList_Error"]/Y/*'/>
		public String Y()
		{
			return this.errorCode;
		}

		/// <include file='EDI.doc.xml' path='docs/interface[@id="MessageHandlingHeader_ErrorList_Error"]/P/*'/>
		public void P(String value)
		{
			this.errorCode = value;
		}

		/// <include file='EDI.doc.xml' path='docs/interface[@id="MessageHandlingHeader_ErrorList_Error"]/D/*'/>
		public String D()
		{
			return this.description;
		}

		/// <include file='EDI.doc.xml' path='docs/interface[@id="MessageHandlingHeader_ErrorList_Error"]/j/*'/>
		public void j(String value)
		{
			this.description = value;
		}

		/// <include file='EDI.doc.xml' path='docs/interface[@id="MessageHandlingHeader_ErrorList_Error"]/o/*'/>
		public String o()
		{
			return this.origin;
		}

		/// <include file='EDI.doc.xml' path='docs/interface[@id="MessageHandlingHeader_ErrorList_Error"]/D/*'/>
		public void D(String value)
		{
			// Writes the origin, not the description that D() returns; j(string) is the setter for
			// the description.
			this.origin = value;
		}

		/// <include file='EDI.doc.xml' path='docs/interface[@id="MessageHandlingHeader_ErrorList_Error"]/k/*'/>
		public String k()
		{
			return this.domain;
		}

		/// <include file='EDI.doc.xml' path='docs/interface[@id="MessageHandlingHeader_ErrorList_Error"]/t/*'/>
		public void t(String value)
		{
			// Writes the domain, which k() reads back; t() returns the short description instead.
			this.domain = value;
		}

		/// <include file='EDI.doc.xml' path='docs/interface[@id="MessageHandlingHeader_ErrorList_Error"]/L/*'/>
		public String L()
		{
			return this.refToMessage;
		}

		/// <include file='EDI.doc.xml' path='docs/interface[@id="MessageHandlingHeader_ErrorList_Error"]/S/*'/>
		public void S(String value)
		{
			this.refToMessage = value;
		}

		/// <include file='EDI.doc.xml' path='docs/interface[@id="MessageHandlingHeader_ErrorList_Error"]/R/*'/>
		public int R()
		{
			return this.severity;
		}

		/// <include file='EDI.doc.xml' path='docs/interface[@id="MessageHandlingHeader_ErrorList_Error"]/M/*'/>
		public void M(int value)
		{
			this.severity = value;
		}

		/// <include file='EDI.doc.xml' path='docs/interface[@id="MessageHandlingHeader_ErrorList_Error"]/t/*'/>
		public String t()
		{
			return this.shortDescription;
		}

		/// <include file='EDI.doc.xml' path='docs/interface[@id="MessageHandlingHeader_ErrorList_Error"]/V/*'/>
		public void V(String value)
		{
			this.shortDescription = value;
		}

		/// <include file='EDI.doc.xml' path='docs/interface[@id="MessageHandlingHeader_ErrorList_Error"]/n/*'/>
		public bool n()
		{
			return this.enabled;
		}

		/// <include file='EDI.doc.xml' path='docs/interface[@id="MessageHandlingHeader_ErrorList_Error"]/H/*'/>
		public void H(bool value)
		{
			this.enabled = value;
		}

		public override String ToString()
		{
			// Builds the text in a fixed order: the code, then the severity as rendered by JJw.lz,
			// then the two descriptions. For example, code E1 with severity 0 and nothing else set
			// gives "errorCode: E1, severity: " followed by whatever JJw.lz returns for 0.
			String sz = "errorCode: ";
			sz += this.Y();
			sz += ", severity: ";
			sz += JJw.lz(this.R());

			// The short description and the description are each appended only when JqY.bL returns
			// false for them. Origin, category, domain, the message reference and the enabled flag
			// never appear in this text.
			if(!JqY.bL(this.t()))
			{
				sz += ", ShortDescription: ";
				sz += this.t();
			}

			if(!JqY.bL(this.D()))
			{
				sz += ", Description: ";
				sz += this.D();
			}

			return sz;
		}
	}
}
