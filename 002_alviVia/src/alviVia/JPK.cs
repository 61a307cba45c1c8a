/*
 * Carries what is known about one parsed message spec: the service and sender codes and a type
 * code set from the spec's file name, the top block of the structure tree, and a table that maps
 * record ids to record definitions. The parser fills it through the setters, and the spec builder
 * then reads it back.
 */
using System.Collections;

namespace alviVia
{
	sealed class JPK : Jqr
	{
		private string service;

		private string sender;

		private int type; // 0=X12, 1=EFACT

		private JPu startSegment;

		private Hashtable recordDefs;

		public string k() {
			return service;
		}

		public void k(string service) {
			this.service = service;
		}

		public string P() {
			return sender;
		}

		public void g(string sender) {
			this.sender = sender;
		}

		public int a() {
			return type;
		}

		public void R(int type) {
			this.type = type;
		}

		public JPu D() {
			return this.startSegment;
		}

		public void q(JPu startSegment) {
			this.startSegment = startSegment;
		}

		public void C(Hashtable idMappings) {
			recordDefs = idMappings;
		}

		/// <summary>
		/// Looks up segId in the table given to C and casts the result to JPC, so C must be called
		/// before any lookup.
		/// </summary>
		public JPC o(string segId) {
			return (JPC)Jq.O(recordDefs, segId);
		}
	}
}
