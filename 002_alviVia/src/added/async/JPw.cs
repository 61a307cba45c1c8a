using System.Collections;

namespace alviVia {
	/// <summary>
	/// Definitions read from an Altova (MapForce) EDI configuration by CMStreamingParser and the
	/// include parsers it starts (twin of the sync BMx): the standard (0 X12, 1 EDIFACT), release
	/// and message type from the Meta element, the top-level structures of the message, the named
	/// element and composite definitions and the segment definitions of the .segment includes (by
	/// name), and the code lists of the .codelist includes (by field name). Schema turns it into a
	/// JxS.
	/// </summary>
	internal sealed class JPw : Jqr {
		private int standard;
		private string release;
		private string messageType;
		private readonly Hashtable elements = new Hashtable();
		private readonly Hashtable segments = new Hashtable();
		private readonly Hashtable codeLists = new Hashtable();
		private readonly Joi message = new Joi();

		public JPw() {
		}

		/// <summary>The standard: 0 X12, 1 EDIFACT.</summary>
		public int j() {
			return standard;
		}

		public void n(int value) {
			standard = value;
		}

		/// <summary>The release (X12 "00401", EDIFACT "D96A").</summary>
		public string w() {
			return release;
		}

		public void S(string value) {
			release = value;
		}

		/// <summary>The message type (functional id).</summary>
		public string L() {
			return messageType;
		}

		public void g(string value) {
			messageType = value;
		}

		/// <summary>The top-level structures (segments and groups) of the message, in order.</summary>
		public Joi n() {
			return message;
		}

		public void H(CMStructure value) {
			message.Add(value);
		}

		/// <summary>Adds a named element or composite definition.</summary>
		public void M(CMStructure value) {
			elements[value.GetName()] = value;
		}

		/// <summary>The element or composite definition of that name, or null.</summary>
		public CMStructure t(string name) {
			return name == null ? null : (CMStructure)elements[name];
		}

		/// <summary>Adds a segment definition.</summary>
		public void V(CMStructure value) {
			// A nested segment tag ends with no open definition (null): nothing to register.
			if (value != null) {
				segments[value.GetName()] = value;
			}
		}

		/// <summary>The segment definition of that name, or null.</summary>
		public CMStructure C(string name) {
			return name == null ? null : (CMStructure)segments[name];
		}

		/// <summary>Adds the code list of a field (read by JPM).</summary>
		public void B(string field, Joi codes) {
			codeLists[field] = codes;
		}

		/// <summary>The codes allowed for the field (type) of that name, or null.</summary>
		public Joi L(string field) {
			return field == null ? null : (Joi)codeLists[field];
		}
	}
}
