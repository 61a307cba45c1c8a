using System;
using System.Text;

namespace alviVia {
	/// <summary>
	/// Base of the EDI formats (X12, EDIFACT, TRADACOMS, HL7, XML, JSON ...). It holds the current
	/// delimiters, the version read from or written to the envelope, the qualifier flag and the six
	/// envelope tags in I: interchange header, group header, transaction header, transaction
	/// trailer, group trailer and interchange trailer. A format that has no such segment leaves its
	/// tag empty. The trailers written here hold the count in element 0 and, where the format checks
	/// control numbers (ee), the control number of the matching header in element 1.
	/// </summary>
	internal abstract class Jwz {
		protected internal string[] I = new string[] { "", "", "", "", "", "" };
		private Jwf delimiters;
		private string version = "";
		private string xmlNamespace = "";
		private bool qualifiers;

		protected Jwz() {
			delimiters = new Jwf();
			yv(delimiters);
		}

		/// <summary>The kind of format: 0 X12, 1 EDIFACT, 2 XML, 3 TRADACOMS, 4 fixed length, 5 HL7, 6 JSON, 7 NCPDP.</summary>
		public abstract int eA();

		/// <summary>Puts the default delimiters of the format into the given set.</summary>
		public abstract void yv(Jwf delimiters);

		/// <summary>Control number of an interchange header.</summary>
		public abstract string yU(JBe segment);

		/// <summary>Control number of a group header.</summary>
		public abstract string yd(JBe segment);

		/// <summary>Control number of a transaction header.</summary>
		public abstract string yG(JBe segment);

		/// <summary>Transaction (message) type named by a transaction header.</summary>
		public abstract string yr(JBe segment);

		/// <summary>Checks a header just read and takes the version from it.</summary>
		public abstract void yx(JBe segment);

		/// <summary>Definition of an envelope segment by tag, or null.</summary>
		public abstract JxN yf(string tag);

		/// <summary>Reads the first segment of a document, taking the delimiters from it.</summary>
		public abstract System.Threading.Tasks.Task<JBe> be(JdP reader, string text);

		/// <summary>Text written before the interchange header (the EDIFACT UNA), or "".</summary>
		public abstract string eK();

		public abstract void yJ(JBe segment);

		public abstract void yp(JBe segment);

		public abstract void cZ(JxS schema, string transactionType, JBe segment);

		/// <summary>Checks that a header written carries its control number.</summary>
		public abstract void yh(JBe segment);

		/// <summary>
		/// Whether the trailer must be written even when footers are not asked for. The base
		/// writes it only when asked.
		/// </summary>
		public virtual bool eA(JBe segment) {
			return false;
		}

		/// <summary>Restores the default delimiters of the format.</summary>
		public virtual void eI() {
			Jwf defaults = new Jwf();
			yv(defaults);
			delimiters = defaults;
		}

		/// <summary>Resets the format: default delimiters and no version.</summary>
		public virtual void eW() {
			Jwf defaults = new Jwf();
			yv(defaults);
			delimiters = defaults;
			version = "";
		}

		public Jwf i() {
			return delimiters;
		}

		/// <summary>Takes a copy of the given delimiters as the current ones.</summary>
		protected internal virtual void yZ(Jwf value) {
			Jwf copy = new Jwf();
			if (value != null) {
				copy.IG(value);
			}
			delimiters = copy;
		}

		public virtual string ey() {
			return version;
		}

		protected internal virtual void ec(string value) {
			version = value ?? "";
		}

		/// <summary>The namespace of the XML form (written as xmlns on the root element when not empty).</summary>
		public string E() {
			return xmlNamespace;
		}

		public void E(string value) {
			xmlNamespace = value ?? "";
		}

		/// <summary>The qualifier flag: when set, the envelope definitions carry the qualifier values.</summary>
		public bool S() {
			return qualifiers;
		}

		public virtual void es(bool value) {
			qualifiers = value;
		}

		/// <summary>The format this one wraps (XML and JSON wrap an EDI format), or null.</summary>
		public virtual Jwz el() {
			return null;
		}

		/// <summary>Control number of a trailer segment: element 1.</summary>
		public virtual string eb(JBe segment) {
			return segment.R(1);
		}

		/// <summary>Whether the control numbers of the trailers are checked against the headers.</summary>
		public virtual bool ee() {
			return true;
		}

		/// <summary>Whether repeated elements are allowed.</summary>
		public virtual bool eQ() {
			return true;
		}

		/// <summary>Whether the format has an interchange header segment.</summary>
		public virtual bool eN() {
			return true;
		}

		/// <summary>Whether the format has an interchange trailer segment.</summary>
		public virtual bool em() {
			return true;
		}

		/// <summary>Whether the format has a transaction header segment.</summary>
		public virtual bool eT() {
			return true;
		}

		/// <summary>Whether the format has a transaction trailer segment.</summary>
		public virtual bool eO() {
			return true;
		}

		/// <summary>Above 0 the segments are read by their definitions (fixed length) rather than by delimiters.</summary>
		public virtual int ev() {
			return 0;
		}

		/// <summary>Fills an interchange trailer: the count and the interchange control number.</summary>
		public virtual void ch(JBe header, JBe trailer, int count) {
			string control = yU(header);
			Begin(trailer, yf(cn()), cn());
			Fill(trailer, count, control);
		}

		/// <summary>Fills a group trailer: the count and the group control number.</summary>
		public virtual void bs(JBe header, JBe trailer, int count) {
			string control = yd(header);
			Begin(trailer, yf(z()), z());
			Fill(trailer, count, control);
		}

		/// <summary>
		/// Fills a transaction trailer: the segment count and the transaction control number. The
		/// definition is the last segment of the transaction schema when that is the trailer.
		/// </summary>
		public virtual void cr(JxS schema, JBe header, JBe trailer, int count) {
			string control = yG(header);
			JxN definition = null;
			if (schema != null && schema.Y() > 0) {
				Jth last = schema.Y(schema.Y() - 1);
				if (last.n() == 1 && M().Equals(last.es())) {
					definition = (JxN)last;
				}
			}
			Begin(trailer, definition ?? yf(M()), M());
			Fill(trailer, count, control);
		}

		private static void Begin(JBe segment, JxN definition, string tag) {
			if (definition != null) {
				segment.E(definition);
			} else {
				segment.i(tag);
			}
		}

		private void Fill(JBe trailer, int count, string control) {
			trailer.C(0, count.ToString());
			if (ee() && control != null && control.Length > 0) {
				trailer.C(1, control);
			}
		}

		/// <summary>A copy of the six envelope tags, for a format that takes over another's tags.</summary>
		public string[] n() {
			return (string[])I.Clone();
		}

		public string j() {
			return I[0];
		}

		public string a() {
			return I[1];
		}

		public string F() {
			return I[2];
		}

		public string M() {
			return I[3];
		}

		public string z() {
			return I[4];
		}

		public string cn() {
			return I[5];
		}

		/// <summary>Is the tag the interchange header?</summary>
		public bool P(string tag) {
			return Is(tag, 0);
		}

		/// <summary>Is the tag the group header?</summary>
		public bool j(string tag) {
			return Is(tag, 1);
		}

		/// <summary>Is the tag the transaction header?</summary>
		public bool D(string tag) {
			return Is(tag, 2);
		}

		/// <summary>Is the tag the transaction trailer?</summary>
		public bool t(string tag) {
			return Is(tag, 3);
		}

		/// <summary>Is the tag the group trailer?</summary>
		public bool S(string tag) {
			return Is(tag, 4);
		}

		/// <summary>Is the tag the interchange trailer?</summary>
		public bool M(string tag) {
			return Is(tag, 5);
		}

		private bool Is(string tag, int index) {
			return tag != null && I[index].Length > 0 && I[index].Equals(tag);
		}

		/// <summary>Appends count times the character.</summary>
		public static void P(int count, char c, StringBuilder output) {
			for (int n = 0; n < count; n++) {
				output.Append(c);
			}
		}

		/// <summary>
		/// Writes a simple element value: a value shorter than the minimum length of its definition
		/// is padded, numbers (type 4) with leading zeros and identifiers and text (types 1 and 3)
		/// with trailing spaces; then every delimiter in it gets the release character. A header
		/// element that declares the delimiters (fixed length and made only of them, as HL7's encoding
		/// characters in FHS, BHS and MSH) is written as it is, as the sync twin BLe.E does.
		/// </summary>
		public static void k(Jtu definition, string value, Jwf delimiters, StringBuilder output) {
			string text = value ?? "";
			if (definition != null && text.Length < definition.Y()) {
				int type = definition.o();
				if (type == 4) {
					text = text.PadLeft(definition.Y(), '0');
				} else if (type == 1 || type == 3) {
					text = text.PadRight(definition.Y(), ' ');
				}
			}
			if (definition != null && text.Length > 0 && text.Length == definition.Y() && text.Length == definition.yy() && DelimitersOnly(text, delimiters)) {
				output.Append(text);
				return;
			}
			delimiters.w(text, output);
		}

		private static bool DelimitersOnly(string text, Jwf delimiters) {
			foreach (char c in text) {
				if (!delimiters.F(c)) {
					return false;
				}
			}
			return true;
		}
	}
}
