/*
 * Translates a document between EDI and XML or JSON, and also produces an XML schema and a sample
 * XML document from the loaded transaction set definitions. A translation run (ic) checks the
 * format pair, resets the parser and writer, picks reader and writer kinds for the current
 * standard and feeds characters from a stream, file or text to the parser. The segment and loop
 * handlers (yc, yb, yA, yW, yQ, yK, yI, yp, yy) take segments and loop names, keep openState,
 * loopStack and currentSegment up to date, raise the matching events and drive the writer. Written
 * bytes arrive in FireOutput and go either to the output stream or into outputData. Renaming rules
 * in the parallel lists renameFrom and renameTo change EDI element names both in translated output
 * and in generated schemas.
 */
namespace alviVia {
	using System;
	using System.IO;
	using System.Text;
	using System.Threading.Tasks;

	internal class JBM : Jed, Jdz, JgK {

		// Internal document kinds
		private const int DocEdi = 0;
		/// <summary>
		/// Internal values for inputFormat and outputFormat; when hyq is set, the public getters
		/// a() and k() report other numbers, so these must not be compared with values from
		/// callers.
		/// </summary>
		private const int DocXml = 1;
		private const int DocJson = 2;

		// EDI standards
		private const int StandardEdifact = 0;
		/// <summary>
		/// Only these two standards are named; standards 2, 3, 4 and 5 are also handled, but only
		/// as plain numbers in GetDelimiters and ConfigureTranslation.
		/// </summary>
		private const int StandardX12 = 1;

		// Open envelope flags
		private const int OpenInterchange = 1;
		/// <summary>
		/// Bit flags OR'ed into openState, so several levels can be open at once; for example an
		/// open interchange holding an open group gives 3.
		/// </summary>
		private const int OpenGroup = 2;
		/// <summary>
		/// Set by yc, yA and yQ and cleared by yb, yW and yK; CheckComplete rejects the document if
		/// any of these bits are still set after parsing.
		/// </summary>
		private const int OpenTransaction = 4;

		/// <summary>
		/// Checked by CreateOutputStream before it creates a file that already exists.
		/// </summary>
		private bool overwrite;
		private int inputFormat;
		private int outputFormat;
		private bool includeFooters;
		/// <summary>
		/// Applies only to a stream set through ad; a stream that ic opens itself from outputFile
		/// is always closed.
		/// </summary>
		private bool closeStreamAfterTranslate;
		private bool crossFieldValidation;
		private bool fieldDatatypeValidation;
		private bool expandQualifierValues;
		/// <summary>
		/// Stored raw and clamped on every read by j(), so a stale index left after rules change
		/// cannot go out of range.
		/// </summary>
		private int renamingRuleIndex;
		private int standard;
		private int schemaFormat;
		/// <summary>
		/// Bitmask of OpenInterchange, OpenGroup and OpenTransaction; cleared by PrepareAsync
		/// before every run.
		/// </summary>
		private int openState;
		/// <summary>
		/// Passed to the parser in ConfigureTranslation; an empty string is its reset value.
		/// </summary>
		private string isaDelimiter;
		/// <summary>
		/// True once any delimiter setting has been made through U; E drops it again whenever the
		/// standard changes.
		/// </summary>
		private bool customDelimiters;
		private bool useSchemaId;
		private bool preserveWhitespace;
		private bool allowShortIsa;
		private bool alwaysOutputFunctionalGroup;
		private bool outputDelimitersAttr;
		private bool includeMeta;
		private bool includeNullAttr;
		/// <summary>
		/// Set during ic, ap and aJ so that CheckBusy rejects a second overlapping call.
		/// </summary>
		private bool busy;
		private Jgt parser;
		private JBg writer;
		/// <summary>
		/// The segment most recently passed to a handler; GetFieldValue reads from it.
		/// </summary>
		private JBe currentSegment;
		/// <summary>
		/// May be null when the owner passed to the constructor is not a Jdv; every Fire method
		/// then does nothing.
		/// </summary>
		private Jdv events;
		/// <summary>
		/// Selects the public numbering for the format getters and setters and enables the
		/// equal-format check in ic; the constructor sets it to true.
		/// </summary>
		protected internal bool hyq;
		private string inputData = "";
		private string inputFile = "";
		/// <summary>
		/// Collects output as text when no output stream is set; FireOutput appends to it.
		/// </summary>
		private JoP outputData = new JoP();
		private string outputFile = "";
		/// <summary>
		/// Null means no custom delimiters are held, and GetDelimiters builds the standard's
		/// defaults on demand.
		/// </summary>
		private Jwf delimiters = null;
		/// <summary>
		/// In-memory rule text used by ar and aJ when they get no file name, and read or set
		/// through the RenamingRulesData setting.
		/// </summary>
		private string renamingRulesData = "";
		private string encoding = "ASCII";
		private string outputEncoding = "";
		/// <summary>
		/// Passed to the XML reader in Ir together with gsMetaXml and txMetaXml; only iV and ym
		/// clear these three.
		/// </summary>
		private string ixMetaXml = "";
		private string gsMetaXml = "";
		private string txMetaXml = "";
		private string xmlNamespace = "http://www.nsoftware.com";
		/// <summary>
		/// Names of the loops currently open, from outermost to innermost; yI pushes and yp pops,
		/// and BuildLoopPath joins them.
		/// </summary>
		private Joi loopStack = new Joi();
		/// <summary>
		/// renameFrom and renameTo are parallel lists: entry i of one belongs with entry i of the
		/// other, so they must always be added to and cleared together.
		/// </summary>
		private Joi renameFrom = new Joi();
		private Joi renameTo = new Joi();
		/// <summary>
		/// Simple types collected while a schema is built; they are written at its very end.
		/// </summary>
		private Joi simpleTypes = new Joi();
		/// <summary>
		/// Type names already defined in the current schema, so each element or composite type is
		/// declared only once.
		/// </summary>
		private Joi declaredTypes = new Joi();
		/// <summary>
		/// Text of the element and composite type definitions, appended to the schema after the
		/// transaction set types.
		/// </summary>
		private JoP typeDefinitions = new JoP();
		/// <summary>
		/// When set, this stream has priority over inputFile and inputData as the input for ic.
		/// </summary>
		private JaJ inputStream = null;
		private JaJ outputStream = null;

		/// <summary>
		/// Parser and writer must exist before ResetState runs, since it resets both of them;
		/// ResetState then sets standard to X12 and the formats to EDI in and XML out.
		/// </summary>
		public JBM(Object obj, Object jintObj) : base(jintObj) {
			this.events = obj as Jdv;
			this.parser = new Jgt(this);
			this.parser.q(this);
			this.writer = new JBg(this, new Object());
			this.currentSegment = null;
			this.closeStreamAfterTranslate = true;
			this.crossFieldValidation = false;
			this.fieldDatatypeValidation = false;
			this.includeFooters = true;
			this.encoding = "ASCII";
			this.xmlNamespace = "http://www.nsoftware.com";
			this.hyq = true;
			this.outputDelimitersAttr = true;
			this.includeMeta = true;
			this.includeNullAttr = true;
			this.expandQualifierValues = false;
			ResetDelimiters();
			this.ResetState();
		}

		// Initialize all instance fields
		private void ResetState() {
			// Does not touch encoding, the validation flags, includeFooters,
			// closeStreamAfterTranslate, the meta XML, the namespace or renamingRulesData, so
			// these keep their values across a reset.
			this.overwrite = false;
			this.inputFormat = DocEdi;
			this.outputFormat = DocXml;
			this.inputData = "";
			this.inputFile = "";
			this.outputData.H();
			this.outputFile = "";
			this.inputStream = null;
			this.outputStream = null;
			this.renamingRuleIndex = -1;
			this.standard = StandardX12;
			this.schemaFormat = 3;
			this.openState = 0;
			this.customDelimiters = false;
			this.useSchemaId = false;
			this.preserveWhitespace = false;
			this.allowShortIsa = false;
			this.isaDelimiter = "";
			this.alwaysOutputFunctionalGroup = false;
			this.busy = false;
			this.currentSegment = null;
			this.loopStack.Clear();
			this.renameFrom.Clear();
			this.renameTo.Clear();
			this.declaredTypes.Clear();
			this.parser.u();
			this.writer.wd();
			this.simpleTypes.Clear();
			this.typeDefinitions.H();
		}

		/// <summary>
		/// Same steps as ResetState except that the writer is reset through the awaited z() instead
		/// of wd().
		/// </summary>
		private async Task ResetStateAsync() {
			this.overwrite = false;
			this.inputFormat = DocEdi;
			this.outputFormat = DocXml;
			this.inputData = "";
			this.inputFile = "";
			this.outputData.H();
			this.outputFile = "";
			this.inputStream = null;
			this.outputStream = null;
			this.renamingRuleIndex = -1;
			this.standard = StandardX12;
			this.schemaFormat = 3;
			this.openState = 0;
			this.customDelimiters = false;
			this.useSchemaId = false;
			this.preserveWhitespace = false;
			this.allowShortIsa = false;
			this.isaDelimiter = "";
			this.alwaysOutputFunctionalGroup = false;
			this.busy = false;
			this.currentSegment = null;
			this.loopStack.Clear();
			this.renameFrom.Clear();
			this.renameTo.Clear();
			this.declaredTypes.Clear();
			this.parser.u();
			await this.writer.z();
			this.simpleTypes.Clear();
			this.typeDefinitions.H();
		}

		/// <summary> The input document text. </summary>
		public string B() { return this.inputData; }
		public void M(string ab) {
			this.inputData = ab;
		}

		/// <summary> The input document file. </summary>
		public string V() { return this.inputFile; }
		public void a(string ab) {
			this.inputFile = ab;
		}

		/// <summary> The output document text. </summary>
		public string F() { return this.outputData.F(); }
		/// <summary>
		/// Replaces the contents of outputData; FireOutput appends to them later.
		/// </summary>
		public void S(string ab) {
			this.outputData.M(ab);
		}

		/// <summary> The output document file. </summary>
		public string H() { return this.outputFile; }
		public void k(string ab) {
			this.outputFile = ab;
		}

		/// <summary> The character encoding of the input document. </summary>
		public string D() { return this.encoding; }
		public void g(string ab) {
			this.encoding = ab;
		}

		/// <summary> The character encoding of the output document. </summary>
		public string M() { return this.outputEncoding; }
		public void q(string ab) {
			this.outputEncoding = ab;
		}

		/// <summary> The EDI standard in use. </summary>
		public int S() { return this.standard; }
		/// <summary>
		/// A change of standard drops custom delimiters and forces defaults for the new standard;
		/// setting the same value keeps them.
		/// </summary>
		public void E(int ab) {
			if (!(this.standard == ab)) {
				this.standard = ab;
				this.ResetDelimiters();
			}
		}

		/// <summary> The input document format. </summary>
		public int a() {
			// Public numbering: 0 means XML, 1 means JSON, and EDI is reported as 2 plus the
			// standard for standards 0 to 4. For example, EDI with X12 (standard 1) gives 3.
			if (this.hyq) {
				if (this.inputFormat == DocXml) {
					return 0;
				}
				else if (this.inputFormat == DocJson) {
					return 1;
				}
				else {
					if (this.inputFormat == DocEdi) {
						if (this.standard == 0) return 2;
						if (this.standard == 1) return 3;
						if (this.standard == 2) return 4;
						if (this.standard == 3) return 5;
						if (this.standard == 4) return 6;
					}
					// An EDI input with a standard outside 0 to 4, such as 5, is reported as 3.
					return 3;
				}
			}
			else {
				return this.inputFormat;
			}
		}
		/// <summary>
		/// Reverse of a(): 2 to 6 choose EDI and call E with the value minus 2, so setting 3
		/// selects X12 and may drop custom delimiters. 0 selects XML and every other value,
		/// including 1, selects JSON.
		/// </summary>
		public void B(int ab) {
			if (this.hyq) {
				if (ab == 2) {
					this.E(0);
					this.inputFormat = DocEdi;
				}
				else if (ab == 3) {
					this.E(1);
					this.inputFormat = DocEdi;
				}
				else if (ab == 4) {
					this.E(2);
					this.inputFormat = DocEdi;
				}
				else if (ab == 5) {
					this.E(3);
					this.inputFormat = DocEdi;
				}
				else if (ab == 6) {
					this.E(4);
					this.inputFormat = DocEdi;
				}
				else if (ab == 0) {
					this.inputFormat = DocXml;
				}
				else {
					this.inputFormat = DocJson;
				}
			}
			else {
				// Without hyq the value is stored as is, which means it is read in the internal
				// numbering.
				this.inputFormat = ab;
			}
		}

		/// <summary> The output document format. </summary>
		public int k() {
			// Same mapping as a(), except that an EDI output with a standard outside 0 to 4 is
			// reported as 0 rather than 3.
			if (this.hyq) {
				if (this.outputFormat == DocXml) {
					return 0;
				}
				else if (this.outputFormat == DocJson) {
					return 1;
				}
				else {
					if (this.outputFormat == DocEdi) {
						if (this.standard == 0) return 2;
						if (this.standard == 1) return 3;
						if (this.standard == 2) return 4;
						if (this.standard == 3) return 5;
						if (this.standard == 4) return 6;
					}
					return 0;
				}
			}
			else {
				return this.outputFormat;
			}
		}
		/// <summary>
		/// Mirrors B(int); the standard is shared, so choosing an EDI output format also changes
		/// the standard used for the input.
		/// </summary>
		public void aM(int ab) {
			if (this.hyq) {
				if (ab == 2) {
					this.E(0);
					this.outputFormat = DocEdi;
				}
				else if (ab == 3) {
					this.E(1);
					this.outputFormat = DocEdi;
				}
				else if (ab == 4) {
					this.E(2);
					this.outputFormat = DocEdi;
				}
				else if (ab == 5) {
					this.E(3);
					this.outputFormat = DocEdi;
				}
				else if (ab == 6) {
					this.E(4);
					this.outputFormat = DocEdi;
				}
				else if (ab == 0) {
					this.outputFormat = DocXml;
				}
				else {
					this.outputFormat = DocJson;
				}
			}
			else {
				this.outputFormat = ab;
			}
		}

		/// <summary> The number of renaming rules. </summary>
		public int w() {
			return this.renameFrom.Count;
		}

		/// <summary> The index of the selected renaming rule. </summary>
		public int j() {
			// Clamps the stored index into range and saves it. With 3 rules, a stored 5 becomes 2
			// and a stored -1 becomes 0; with no rules the result is -1.
			if (this.w() == 0) {
				this.renamingRuleIndex = -1;
			}
			else if (!(this.renamingRuleIndex < this.w())) {
				this.renamingRuleIndex = this.w() - 1;
			}
			else if (this.renamingRuleIndex < 0) {
				this.renamingRuleIndex = 0;
			}
			return this.renamingRuleIndex;
		}
		public void aa(int ab) {
			this.renamingRuleIndex = ab;
		}

		/// <summary> The selected renaming rule as a pair of identifiers. </summary>
		public string u() {
			// Returns the selected rule joined as "from:to", or "" when no rules exist.
			if (this.w() == 0) return "";
			int ab = this.j();
			return (string) this.renameFrom[ab] + ":" + (string) this.renameTo[ab];
		}
		public void aN(string ab) {
			// Returns without change when there are no rules or Jwq.j(ab) holds; when the text has
			// no usable parts, the selected rule is also left alone.
			if (this.w() == 0 || Jwq.j(ab)) return;
			int am = this.j();
			string[] an = new string[1];
			string[] @as = new string[1];
			if (this.TryParseRule(ab, an, @as)) {
				// Both lists get the same index, which keeps them parallel.
				this.renameFrom.k(an[0], am);
				this.renameTo.k(@as[0], am);
			}
		}

		/// <summary> Whether an existing output file is overwritten. </summary>
		public bool z() { return this.overwrite; }
		public void aW(bool ab) {
			this.overwrite = ab;
		}

		/// <summary> Whether the schema id is used as the element name. </summary>
		public bool it() {
			return this.useSchemaId;
		}
		public void aT(bool ab) {
			this.useSchemaId = ab;
		}

		/// <summary>
		/// Maps a reader kind to a standard: 0 selects X12, 1 EDIFACT, and 3, 4 and 5 select
		/// standards 2, 3 and 4. The kinds 2, 6 and 7 keep the current standard, so calls from
		/// ConfigureTranslation for XML or JSON input do not change it.
		/// </summary>
		public override void Ir(int ab) {
			int am = this.standard;
			switch(ab) {
				case 0: {
					am = StandardX12;
					break;
				}
				case 1: {
					am = StandardEdifact;
					break;
				}
				case 3: {
					am = 2;
					break;
				}
				case 4: {
					am = 3;
					break;
				}
				case 5: {
					am = 4;
					break;
				}
			}
			// E drops custom delimiters only if the standard actually changes.
			this.E(am);
			base.Ir(ab);
			Jwz an = this.X();
			// Only a TAG kind reader gets the meta XML, the base k() value and the whitespace
			// setting.
			if (an.eA() == Jwy.TAG) {
				JdJ bc = (JdJ) an;
				bc.L(this.ixMetaXml); bc.i(this.gsMetaXml); bc.S(this.txMetaXml); bc.w(base.k());
				bc.t(this.preserveWhitespace);
			}
			// Custom delimiters go to the reader before it is handed to the parser, so parsing
			// uses them.
			if (customDelimiters) {
				an.yZ(this.GetDelimiters());
			}
			this.parser.g(an);
		}

		public int ii() {
			return this.schemaFormat;
		}
		/// <summary>
		/// Pushed to the writer at once; ConfigureTranslation pushes it again before each run.
		/// </summary>
		public void ax(int ab) {
			this.schemaFormat = ab;
			this.writer.D(ab);
		}

		/// <summary> Whether qualifier values are expanded in the output. </summary>
		public bool iB() {
			return this.expandQualifierValues;
		}
		public void aS(bool ab) {
			this.expandQualifierValues = ab;
		}

		/// <summary> Translates the input document into the output document. </summary>
		public async Task ic() {
			// Rejects a second call while a translation, schema write or rule save is running.
			this.CheckBusy();
			if ((inputFormat == DocXml && outputFormat == DocJson) ||
					(inputFormat == DocJson && outputFormat == DocXml)) {
				throw new Jqo(1105, "Translation between JSON and XML is not supported.");
			}
			// Only with hyq set; otherwise EDI to EDI passes this check. XML to JSON and the
			// reverse are rejected either way.
			if (this.hyq && this.inputFormat == this.outputFormat) {
				throw new Jqo(1105, "InputFormat and OutputFormat must be different.");
			}
			// PrepareAsync resets busy to false, which is why busy is set only after it and
			// ConfigureTranslation.
			await this.PrepareAsync();
			this.ConfigureTranslation();
			this.outputData.H();
			this.busy = true;
			// Stream closing starts from the setting but is forced on below for a file that ic
			// opens itself.
			bool ab = this.closeStreamAfterTranslate;
			try {
				if (this.outputStream == null && !Jwq.j(this.outputFile)) {
					ab = true;
					this.outputStream = this.CreateOutputStream(this.outputFile);
				}
				// Input precedence is stream, then file, then text, so a set stream hides
				// inputFile and inputData.
				if (this.inputStream != null) {
					await this.ParseStreamAsync(this.inputStream);
				}
				else if (!(Jwq.j(this.inputFile))) {
					await this.ParseFileAsync(this.inputFile);
				}
				else {
					await this.ParseTextAsync(this.inputData);
				}
				// Runs only after parsing has finished without error, and turns leftover text or
				// open envelopes into errors.
				this.CheckComplete();
			}
			finally {
				this.busy = false;
				// The stream field is cleared only after a successful close; an IOException during
				// close is swallowed, so it cannot hide an error from the try block.
				if (ab && this.outputStream != null) {
					try {
						this.outputStream.QN();
						this.outputStream = null;
					}
					catch (IOException) {}
				}
			}
		}

		/// <summary> Writes an XML schema for the loaded transaction sets to a file. </summary>
		public async Task ap(string ab) {
			// Output is created before any preparation, so a file name problem or an overwrite
			// refusal is reported before other work.
			this.CheckBusy();
			this.busy = true;
			JaJ am = null;
			try {
				am = this.CreateOutputStream(ab);
				await this.PrepareAsync();
				this.ConfigureTranslation();
				JtK an = this.g();
				Joi @as = an.a();
				// Error 1005 when no transaction set definitions are loaded.
				if (@as.Count == 0) {
					throw new Jqo(1005, "No schema.");
				}
				System.Text.StringBuilder ba = new System.Text.StringBuilder();
				this.BuildSchema(ba, @as);
				try {
					// The whole schema is built in memory first and converted with JqY.Ux; any
					// failure to write it is wrapped as error 304.
					am.Wr(JqY.Ux(ba.ToString()));
					await am.t();
				}
				catch (Exception bb) {
					throw new Jqo(304, "Failed to write bytes to output stream (" + Jqo.B(bb) + ").");
				}
			}
			finally {
				this.busy = false;
				if (am != null) {
					try {
						am.QN();
						am = null;
					}
					catch (IOException) {
					}
				}
			}
		}

		/// <summary>
		/// Async reset: clears the meta XML and restores the constructor's namespace, which
		/// ResetState itself leaves alone.
		/// </summary>
		public virtual async Task ym() {
			this.ixMetaXml = "";
			this.gsMetaXml = "";
			this.txMetaXml = "";
			this.xmlNamespace = "http://www.nsoftware.com";
			await this.ResetStateAsync();
		}

		/// <summary>
		/// Synchronous twin of ym.
		/// </summary>
		public virtual void iV() {
			this.ixMetaXml = "";
			this.gsMetaXml = "";
			this.txMetaXml = "";
			this.xmlNamespace = "http://www.nsoftware.com";
			this.ResetState();
		}

		/// <summary> Adds a renaming rule given as "from:to". </summary>
		public async Task ak(string ab) {
			string[] am = new string[1];
			string[] an = new string[1];
			if (this.TryParseRule(ab, am, an)) {
				this.renameFrom.Add(am[0]);
				this.renameTo.Add(an[0]);
			}
		}

		/// <summary>
		/// The writer gets the base j() value and loads the same data, so reader and writer work
		/// from the same definitions.
		/// </summary>
		public override async Task If(string ab) {
			await base.If(ab);
			this.writer.Y(base.j());
			await this.writer.If(ab);
		}

		public override void Ix(JtK ab) {
			base.Ix(ab);
			this.writer.Ix(ab);
		}

		/// <summary> Loads renaming rules from a file, or from the stored rules data when no file is given. </summary>
		public async Task ar(string ab) {
			// Existing rules are dropped first, so loading replaces rules rather than merging with
			// them.
			this.renameFrom.Clear();
			this.renameTo.Clear();
			int am = 0, an = 0;
			JaJ @as = null;
			try {
				byte[] ba = new byte[0];
				// The stored rule text is used only when Jwq.j(ab) holds and that text is not
				// empty.
				if (Jwq.j(ab) && this.renamingRulesData.Length > 0) {
					ba = JqY.Up(this.renamingRulesData);
				}
				else {
					@as = new Jaw(ab);
					ba = new byte[@as.Qe()];
					await @as.k(ba, 0, ba.Length);
				}
				while (an < ba.Length) {
					// Lines end at CR or LF; the length test skips the empty piece between CR and
					// LF. For example "A:B\r\nC:D" gives the rules A:B and C:D.
					if (ba[an] == 0xD || ba[an] == 0xA) {
						if (an - am > 0) {
							string bb = JqY.UY(ba, am, an - am);
							await this.ak(bb);
						}
						an++;
						am = an;
					}
					else {
						an++;
					}
				}
				// Picks up a final line that has no line ending.
				if (an - am > 0) {
					string bc = JqY.UY(ba, am, an - am);
					await this.ak(bc);
				}
				ba = null;
			}
			catch (Exception bd) {
				throw new Jqo(305, "Failed to read renaming rules (" + Jqo.B(bd) + ").");
			}
			finally {
				if (@as != null) {
					try {
						@as.QN();
						@as = null;
					}
					catch (IOException) {
					}
				}
			}
		}

		/// <summary> Saves renaming rules to a file, or to the stored rules data when no file is given. </summary>
		public async Task aJ(string ab) {
			// When Jwq.j(ab) holds, the rules go to an in-memory Jae whose bytes are stored in
			// renamingRulesData in the finally block.
			this.CheckBusy();
			this.busy = true;
			JaJ am = null;
			try {
				if (Jwq.j(ab)) {
					am = new Jae();
				}
				else {
					am = this.CreateOutputStream(ab);
				}
			}
			catch (Exception an) {
				this.busy = false;
				if (am != null) {
					try {
						am.QN();
						am = null;
					}
					catch (IOException) {
					}
				}
				throw new Jqo(an);
			}
			try {
				try {
					int @as = this.renameFrom.Count;
					for (int ba = 0; ba < @as; ba++) {
						string bb = (string) this.renameFrom[ba];
						string bc = (string) this.renameTo[ba];
						// Each rule is written as "from:to" plus CR LF, which ar reads back
						// unchanged.
						am.Wr(JqY.Up(bb + ":" + bc + "\r\n"));
						await am.t();
					}
				}
				catch (Exception bd) {
					throw new Jqo(304, "Failed to save renaming rules (" + Jqo.B(bd) + ").");
				}
			}
			finally {
				this.busy = false;
				// Runs even when writing failed, so renamingRulesData then holds whatever was
				// written before the failure.
				if (Jwq.j(ab)) {
					this.renamingRulesData = JqY.Uv(((Jae) am).i());
				}
				if (am != null) {
					try {
						am.QN();
						am = null;
					}
					catch (IOException) {
					}
				}
			}
		}

		/// <summary>
		/// Kept until ResetState; ic prefers it over inputFile and inputData.
		/// </summary>
		public async Task ag(JaJ ab) {
			this.inputStream = ab;
		}

		/// <summary>
		/// ic clears this field after closing the stream, so a new stream has to be set for each
		/// translation when closing is on.
		/// </summary>
		public async Task ad(JaJ ab) {
			this.outputStream = ab;
		}

		/// <summary>
		/// After the base load, the writer is synced with the base j() value and the g()
		/// definitions so both sides match.
		/// </summary>
		public override async Task IJ(JaJ ab) {
			await base.IJ(ab);
			this.writer.Y(base.j());
			this.writer.Ix(this.g());
		}

		public override void Ip(JaJ ab) {
			base.Ip(ab);
			this.writer.Y(base.j());
			this.writer.Ix(this.g());
		}

		public async Task<string> iF() {
			// Always throws error 702.
			throw new Jqo(702, "This functionality is not yet implemented.");
		}

		/// <summary>
		/// Handles named settings: when mx() holds the current value is returned, otherwise the
		/// value is stored and "" is returned. Unknown names go to the base class.
		/// </summary>
		protected internal override async Task<string> U(Jqu ab) {
			if (ab.mQ("Encoding")) {
				if (ab.mx()) return this.D();
				this.g(ab.mJ());
			}
			if (ab.mQ("OutputEncoding")) {
				if (ab.mx()) return this.M();
				this.q(ab.mJ());
			}
			else if (ab.mQ("CrossFieldValidationEnabled")) {
				if (ab.mx()) return this.crossFieldValidation.ToString();
				this.crossFieldValidation = ab.mh();
			}
			else if (ab.mQ("FieldDatatypeValidationEnabled")) {
				if (ab.mx()) return this.fieldDatatypeValidation.ToString();
				this.fieldDatatypeValidation = ab.mh();
			}
			else if (ab.mQ("RenamingRulesData")) {
				if (ab.mx()) return this.renamingRulesData;
				this.renamingRulesData = ab.mJ();
			}
			else if (ab.mQ("CloseStreamAfterTranslate")) {
				if (ab.mx()) return this.closeStreamAfterTranslate.ToString();
				this.closeStreamAfterTranslate = ab.mh();
			}
			else if (ab.mQ("ComponentType")) {
				if (ab.mx()) return this.S().ToString();
				this.E(ab.mZ());
			}
			else if (ab.mQ("IXMetaXML")) {
				if (ab.mx()) return this.ixMetaXml;
				this.ixMetaXml = ab.mJ();
			}
			else if (ab.mQ("GSMetaXML")) {
				if (ab.mx()) return this.gsMetaXml;
				this.gsMetaXml = ab.mJ();
			}
			else if (ab.mQ("TXMetaXML")) {
				if (ab.mx()) return this.txMetaXml;
				this.txMetaXml = ab.mJ();
			}
			else if (ab.mQ("XsdLoopIdentifier") || ab.mQ("XsdRootElement") || ab.mQ("SchemaDictionaryFile") || ab.mQ("UseXMLComments")) {
				await this.writer.U(ab);
				return await base.U(ab);
			}
			else if (ab.mQ("IncludeFooters")) {
				if (ab.mx()) return this.includeFooters.ToString();
				this.includeFooters = ab.mh();
			}
			else if (ab.mQ("AllowShortISA")) {
				if (ab.mx()) return this.allowShortIsa.ToString();
				this.allowShortIsa = ab.mh();
			}
			else if (ab.mQ("ISADelimiter")) {
				if (ab.mx()) return this.isaDelimiter ?? "";
				this.isaDelimiter = ab.mJ();
			}
			else if (ab.mQ("AllowTrailingSeparator")) {
				if (ab.mx()) return this.parser.X().ToString();
				this.parser.a(ab.mh());
			}
			else if (ab.mx() && ab.mQ("EDIStandardVersion")) {
				return this.E();
			}
			else if (ab.mQ("ElementDelimiter")) {
				// Each delimiter setter starts from the current delimiters, or the standard's
				// defaults when none are held, changes one value and keeps the result as custom; a
				// later standard change drops them.
				if (ab.mx()) return this.GetDelimiters().M().ToString();
				this.delimiters = this.GetDelimiters();
				this.delimiters.a(this.o(ab));
				this.customDelimiters = true;
			}
			else if (ab.mQ("SegmentDelimiter")) {
				if (ab.mx()) return this.GetDelimiters().L().ToString();
				this.delimiters = this.GetDelimiters();
				this.delimiters.w(this.u(ab, true));
				this.customDelimiters = true;
			}
			else if (ab.mQ("ComponentDelimiter")) {
				if (ab.mx()) return this.GetDelimiters().Y().ToString();
				this.delimiters = this.GetDelimiters();
				this.delimiters.X(this.o(ab));
				this.customDelimiters = true;
			}
			else if (ab.mQ("ReleaseChar")) {
				if (ab.mx()) return this.GetDelimiters().S().ToString();
				this.delimiters = this.GetDelimiters();
				this.delimiters.Y(this.o(ab));
				this.customDelimiters = true;
			}
			else if (ab.mQ("RepetitionChar")) {
				if (ab.mx()) return this.GetDelimiters().C().ToString();
				this.delimiters = this.GetDelimiters();
				this.delimiters.R(this.u(ab, true));
				this.customDelimiters = true;
			}
			else if (ab.mQ("ExpandQualifierValues")) {
				if (ab.mx()) return this.iB().ToString();
				// Also passed to the writer at once, not only at the next run.
				this.aS(ab.mh());
				this.writer.E(this.iB());
			}
			else if (ab.mQ("IncludeUNA") || ab.mQ("IncludeEmptyElements")) {
				return await this.writer.U(ab);
			}
			else if (ab.mQ("Namespace")) {
				if (ab.mx()) return this.xmlNamespace;
				this.xmlNamespace = ab.mJ();
			}
			else if (ab.mQ("UseSchemaId")) {
				if (ab.mx()) return this.useSchemaId.ToString();
				this.useSchemaId = ab.mh();
			}
			else if (ab.mQ("PreserveWhitespace")) {
				if (ab.mx()) return this.preserveWhitespace.ToString();
				this.preserveWhitespace = ab.mh();
			}
			else if (ab.mQ("GenerateXMLEDI") && ab.mx()) {
				return this.GenerateXmlEdi();
			}
			else if (ab.mQ("GenerateXMLEDIIncludeMeta")) {
				if (ab.mx()) return this.includeMeta.ToString();
				this.includeMeta = ab.mh();
			}
			else if (ab.mQ("GenerateXMLEDIIncludeNullAttr")) {
				if (ab.mx()) return this.includeNullAttr.ToString();
				this.includeNullAttr = ab.mh();
			}
			else if (ab.mQ("GetFieldValue") && ab.mx()) {
				return this.GetFieldValue(ab.mr());
			}
			else if (ab.mQ("AlwaysOutputFunctionalGroup")) {
				if (ab.mx()) return this.alwaysOutputFunctionalGroup.ToString();
				this.alwaysOutputFunctionalGroup = ab.mh();
			}
			else if (ab.mQ("OutputDelimitersAttrInXML")) {
				if (ab.mx()) return this.outputDelimitersAttr.ToString();
				this.outputDelimitersAttr = ab.mh();
			}
			else if (ab.mQ("LastIXControlNumber")) {
				// Returns "" when the parser has no value.
				if (ab.mx()) return this.parser.Y() ?? "";
			}
			else if (ab.mQ("LastTransactionControlNumber")) {
				if (ab.mx()) return this.parser.H() ?? "";
			}
			else {
				return await base.U(ab);
			}
			return "";
		}

		// Tries to parse the input as name-value pair
		private bool TryParseRule(string ab, string[] am, string[] an) {
			// Splits at the first colon using an ordinal search. Text with no colon gives two
			// empty parts and false, while ":X" or "X:" is accepted because one side is not empty.
			int @as = ab.IndexOf(":", System.StringComparison.Ordinal);
			if (@as >= 0) {
				am[0] = JqY.UO(ab, 0, @as);
				an[0] = JqY.KW(ab, @as + 1);
			}
			else {
				am[0] = ""; an[0] = "";
			}
			return am[0].Length > 0 || an[0].Length > 0;
		}

		/// <summary>
		/// Called by the constructor and by E whenever the standard changes.
		/// </summary>
		private void ResetDelimiters() {
			this.customDelimiters = false;
			this.delimiters = null;
		}

		/// <summary>
		/// With nothing custom held, builds a fresh default set on every call and does not cache
		/// it; the setters in U store it, so later changes build on it. Standard 5 gets an
		/// unconfigured Jwf.
		/// </summary>
		private Jwf GetDelimiters() {
			if (this.delimiters == null) {
				Jwf am = new Jwf();
				if (standard == 0) {
					Jwo edifact = new Jwo();
					edifact.yv(am);
				}
				else if (standard == 1) {
					Jxu x12 = new Jxu();
					x12.yv(am);
				}
				else if (standard == 2) {
					Jxh bd = new Jxh();
					bd.yv(am);
				}
				else if (standard == 3) {
					JxC bf = new JxC();
					bf.yv(am);
				}
				else if (standard == 4) {
					JdM bh = new JdM();
					bh.yv(am);
				}
				return am;
			}
			else return this.delimiters;
		}

		// Reads the count from the first element of a trailer segment
		private int GetControlCount(JBe ab) {
			// Returns 0 for a segment with no elements; otherwise the first element's value is
			// turned into a number by Jwq.w.
			if (!(ab.a() > 0)) return 0;
			JeL am = ab.Y(0);
			return Jwq.w(am.i());
		}

		/// <summary>
		/// The error is raised before any state is touched.
		/// </summary>
		private void CheckBusy() {
			if (this.busy) {
				throw new Jqo (1100, "Component is busy.");
			}
		}

		private async Task ParseTextAsync(string ab) {
			// The parser is started with j(), given one character at a time and finished with a();
			// the same order is needed for streams and files.
			await this.parser.j();
			for (int am = 0; am < ab.Length; am++) {
				await this.parser.F(ab[am]);
			}
			await this.parser.a();
		}

		private async Task ParseStreamAsync(JaJ ab) {
			StreamReader am = null;
			try {
				// The stream is decoded with the encoding named in encoding; Encoding.GetEncoding
				// throws for an unknown name, and that error is not wrapped here. The reader is
				// not disposed, so the caller's stream stays open.
				am = new StreamReader((Stream) ab, Encoding.GetEncoding(this.encoding));
				char[] an = new char[10000];
				int @as = 0;
				await this.parser.j();
				while ((@as = await am.ReadAsync(an, 0, an.Length)) > 0) {
					for (int ba = 0; ba < @as; ba++) {
						await this.parser.F(an[ba]);
					}
					// Called after each chunk of up to 10000 characters; ParseFileAsync has no
					// such call.
					await this.cT(0);
				}
				await this.parser.a();
				an = null;
			}
			catch (IOException bb) {
				// Only I/O errors are turned into error 303; other errors pass through unchanged.
				throw new Jqo(bb, 303, Jqo.B(bb));
			}
		}

		private async Task ParseFileAsync(string ab) {
			TextReader am = null;
			try {
				try {
					// The reader is closed in the finally block even when parsing fails.
					am = Jq.d(new Jaw(ab), this.encoding);
					char[] an = new char[10000];
					int @as = 0;
					await this.parser.j();
					while ((@as = await am.ReadAsync(an, 0, an.Length)) > 0) {
						for (int ba = 0; ba < @as; ba++) {
							await this.parser.F(an[ba]);
						}
					}
					await this.parser.a();
					an = null;
				}
				catch (IOException bb) {
					throw new Jqo(bb, 303, "Could not parse EDI file: " + Jqo.B(bb));
				}
			}
			finally {
				if (am != null) {
					try {
						am.Close();
						am = null;
					}
					catch (IOException) {
					}
				}
			}
		}

		private void CheckComplete() {
			// Text still held by the parser after the last character means a segment was never
			// ended.
			string ab = this.parser.L().Trim();
			if (ab.Length > 0) {
				throw new Jqo(1014, "Invalid input: Document contains incomplete segments.");
			}
			// Checked from the innermost level outward, so with openState 3 (interchange and group
			// open) the message names the functional group.
			if ((this.openState & OpenTransaction) != 0) {
				throw new Jqo(1015, "Invalid input: Document contains an open transaction set.");
			}
			if ((this.openState & OpenGroup) != 0) {
				throw new Jqo(1015, "Invalid input: Document contains an open functional group.");
			}
			if ((this.openState & OpenInterchange) != 0) {
				throw new Jqo(1015, "Invalid input: Document contains an open interchange.");
			}
		}

		private void ConfigureTranslation() {
			// The output encoding falls back to the input encoding when it is empty.
			this.writer.t(this.outputEncoding.Length > 0 ? this.M() : this.D());
			this.writer.w(base.V());
			this.writer.u(base.H());
			// For each standard, EDI input uses a reader kind for that standard (X12 0, EDIFACT 1,
			// then 3, 4, 5 and 7 for standards 2, 3, 4 and 5), while XML input uses kind 2 and
			// JSON kind 6. XML and JSON writers (2 and 6) are given the standard's kind, and for
			// XML also the namespace and delimiter attribute setting.
			if (this.standard == StandardEdifact) {
				if (this.inputFormat == DocEdi) {
					this.Ir(1);
					if (this.outputFormat == DocJson) {
						this.writer.Ir(6);
						Jwa bc = (Jwa) this.writer.X();
						bc.R(1);
					}
					else if (this.outputFormat == DocXml) {
						this.writer.Ir(2);
						JdJ be = (JdJ) this.writer.X();
						be.q(1);
						be.E(xmlNamespace);
						be.Y(outputDelimitersAttr);
					}
				}
				else if (this.inputFormat == DocXml) {
					this.Ir(2);
					this.writer.Ir(1);
				}
				else if (this.inputFormat == DocJson) {
					this.Ir(6);
					Jwa bi = (Jwa) this.X();
					bi.R(1);
					this.writer.Ir(1);
				}
			}
			else if (this.standard == StandardX12) {
				if (this.inputFormat == DocEdi) {
					this.Ir(0);
					if (this.outputFormat == DocJson) {
						this.writer.Ir(6);
						Jwa br = (Jwa) this.writer.X();
						br.R(0);
					}
					else if (this.outputFormat == DocXml) {
						this.writer.Ir(2);
						JdJ bt = (JdJ) this.writer.X();
						bt.q(0);
						bt.E(xmlNamespace);
						bt.Y(outputDelimitersAttr);
					}
				}
				else if (this.inputFormat == DocXml) {
					this.Ir(2);
					this.writer.Ir(0);
				}
				else if (this.inputFormat == DocJson) {
					this.Ir(6);
					Jwa by = (Jwa) this.X();
					by.R(0);
					this.writer.Ir(0);
				}
			}
			else if (this.standard == 5) {
				if (this.inputFormat == DocEdi) {
					this.Ir(7);
					if (this.outputFormat == DocJson) {
						this.writer.Ir(6);
						Jwa ce = (Jwa) this.writer.X();
						ce.R(7);
					}
					else if (this.outputFormat == DocXml) {
						this.writer.Ir(2);
						JdJ cg = (JdJ) this.writer.X();
						cg.q(7);
						cg.E(xmlNamespace);
						cg.Y(outputDelimitersAttr);
					}
				}
				else if (this.inputFormat == DocXml) {
					this.Ir(2);
					this.writer.Ir(7);
				}
				else if (this.inputFormat == DocJson) {
					this.Ir(6);
					Jwa cj = (Jwa) this.X();
					cj.R(7);
					this.writer.Ir(7);
				}
			}
			else if (this.standard == 2) {
				if (this.inputFormat == DocEdi) {
					this.Ir(3);
					if (this.outputFormat == DocJson) {
						this.writer.Ir(6);
						Jwa co = (Jwa) this.writer.X();
						co.R(3);
					}
					else if (this.outputFormat == DocXml) {
						this.writer.Ir(2);
						JdJ cq = (JdJ) this.writer.X();
						cq.q(3);
						cq.E(xmlNamespace);
						cq.Y(outputDelimitersAttr);
					}
				}
				else if (this.inputFormat == DocXml) {
					this.Ir(2);
					this.writer.Ir(3);
				}
				else if (this.inputFormat == DocJson) {
					this.Ir(6);
					Jwa cs = (Jwa) this.X();
					cs.R(3);
					this.writer.Ir(3);
				}
			}
			else if (this.standard == 3) {
				if (this.inputFormat == DocEdi) {
					this.Ir(4);
					if (this.outputFormat == DocJson) {
						this.writer.Ir(6);
						Jwa cu = (Jwa) this.writer.X();
						cu.R(4);
					}
					else if (this.outputFormat == DocXml) {
						this.writer.Ir(2);
						JdJ cz = (JdJ) this.writer.X();
						cz.q(4);
						cz.E(xmlNamespace);
						cz.Y(outputDelimitersAttr);
					}
				}
				else if (this.inputFormat == DocXml) {
					this.Ir(2);
					this.writer.Ir(4);
					// Only for standards 3 and 4 is the XML reader also given the standard's kind
					// through q.
					JdJ dc = (JdJ) this.X();
					dc.q(4);
				}
				else if (this.inputFormat == DocJson) {
					this.Ir(6);
					Jwa dd = (Jwa) this.X();
					dd.R(4);
					this.writer.Ir(4);
				}
			}
			else if (this.standard == 4) {
				if (this.inputFormat == DocEdi) {
					this.Ir(5);
					if (this.outputFormat == DocJson) {
						this.writer.Ir(6);
						Jwa de = (Jwa) this.writer.X();
						de.R(5);
					}
					else if (this.outputFormat == DocXml) {
						this.writer.Ir(2);
						JdJ df = (JdJ) this.writer.X();
						df.q(5);
						df.E(xmlNamespace);
						df.Y(outputDelimitersAttr);
					}
				}
				else if (this.inputFormat == DocXml) {
					this.Ir(2);
					this.writer.Ir(5);
					JdJ dk = (JdJ) this.X();
					dk.q(5);
				}
				else if (this.inputFormat == DocJson) {
					this.Ir(6);
					Jwa dm = (Jwa) this.X();
					dm.R(5);
					this.writer.Ir(5);
				}
			}
			// Custom delimiters go to the writer as well, so EDI output uses them.
			if (customDelimiters) {
				this.writer.D(delimiters);
			}
			this.writer.D(this.schemaFormat);
			this.writer.z(this.useSchemaId);
			this.writer.vv(true);
			this.writer.R(0);
			this.parser.u(base.D());
			this.parser.S(this.allowShortIsa);
			this.parser.i(this.isaDelimiter);
			this.parser.C(this.crossFieldValidation);
			this.parser.o(this.fieldDatatypeValidation);
		}

		private async Task PrepareAsync() {
			// Parser, writer, openState and loopStack are cleared before every run, so nothing
			// from an earlier or failed run carries over.
			this.parser.u();
			await this.writer.z();
			this.writer.a(base.M());
			this.writer.H(base.i());
			this.busy = false;
			this.openState = 0;
			this.loopStack.Clear();
		}

		// Applies the renaming rules to an EDI element name
		private string RenameElement(string ab) {
			// Renaming applies only to EDI input and uses exact string equality; the first
			// matching rule wins, and names with no match come back unchanged.
			if (inputFormat == DocEdi) {
				for (int an = renameFrom.Count, @as = 0; @as < an; @as++) {
					if (ab.Equals(renameFrom[@as])) return (string) renameTo[@as];
				}
			}
			return ab;
		}

		// Builds the path of a name inside the open loops
		private string BuildLoopPath(string ab) {
			// Joins the open loops before the name; for example loops "1000A" and "2000" with the
			// name "NM1" give "1000A/2000/NM1".
			int am = this.loopStack.Count;
			if (am == 0) {
				return ab;
			}
			string an = "";
			for (int ba = 0; ba < am; ba++) {
				an = an + (string) this.loopStack[ba] + "/";
			}
			an += ab;
			return an;
		}

		/// <summary>
		/// Error 1000 when Jwq.j(ab) holds, and error 304 when the file exists without overwrite or
		/// the stream cannot be created.
		/// </summary>
		private JaJ CreateOutputStream(string ab) {
			if (Jwq.j(ab)) {
				throw new Jqo(1000, "The file name cannot be empty.");
			}
			if (!overwrite && Jwq.dr(ab)) {
				throw new Jqo(304, "File exists and overwrite is set to false.");
			}
			JaJ am = null;
			try {
				am = new Jad(ab);
			}
			catch (Exception) {
				throw new Jqo(304, "Failed to create output stream for the file '" + ab + "'.");
			}
			return am;
		}

		private async Task WriteInterchangeStartAsync(JBe ab) {
			Jwz am = this.writer.X();
			// Only when the parser's M() and the writer's B() both hold: the reader's delimiters
			// are copied to the writer unless custom delimiters were configured.
			if (this.parser.M() && this.writer.B()) {
				this.writer.M(true);
				if (!customDelimiters) {
					Jwz @as = this.X();
					am.yZ(@as.i());
				}
			}
			await this.writer.vl("");
			// Header elements are written only when the writer format's eN() holds.
			if (am.eN()) {
				this.WriteElements(ab);
			}
		}

		private async Task EndInterchangeAsync(JBe ab) {
			if (this.parser.M()) {
				this.parser.k(false);
			}
			Jwz @as = this.X();
			Jwz ba = (@as.el() != null ? @as.el() : @as);
			// The trailer is written as a footer segment when the reader's em() holds with footers
			// on and EDI input, or when the reader's el() format, or the reader itself if el() is
			// null, accepts the segment through eA.
			if ((@as.em() && this.includeFooters && this.inputFormat == DocEdi) || ba.eA(ab)) {
				this.WriteSegment(ab, true);
			}
			await this.writer.wx();
			this.writer.P(false);
		}

		private async Task StartGroupAsync(JBe ab) {
			await this.writer.wg();
			this.WriteElements(ab);
		}

		private async Task EndGroupAsync(JBe ab) {
			Jwz @as = this.X();
			Jwz ba = (@as.el() != null ? @as.el() : @as);
			// Same rule as for the interchange trailer, without the em() condition.
			if ((this.includeFooters && this.inputFormat == DocEdi) || ba.eA(ab)) {
				this.WriteSegment(ab, true);
			}
			await this.writer.wU();
		}

		private async Task StartTransactionAsync(JBe ab) {
			Jwz am = this.X();
			Jwz @as = this.writer.X();
			// The transaction name comes from the reader, and the reader's ey() value is passed on
			// to the writer format before the start is written.
			string ba = am.yr(ab);
			@as.ec(am.ey());
			await this.writer.vO(ba);
			if (@as.eT()) {
				this.WriteElements(ab);
			}
		}

		private async Task EndTransactionAsync(JBe ab) {
			Jwz am = this.X();
			// The transaction trailer has no eA alternative; it is written only with em-style
			// eO(), footers on and EDI input.
			if (am.eO() && this.includeFooters && this.inputFormat == DocEdi) {
				this.WriteSegment(ab, true);
			}
			await this.writer.wj();
		}

		private async Task WriteLoopStartAsync(string ab) {
			await this.writer.vS(ab);
		}

		private async Task EndLoopAsync() {
			await this.writer.wf();
		}

		private void WriteSegment(JBe ab) {
			this.WriteSegment(ab, false);
		}

		/// <summary>
		/// The flag marks the segment as a footer for the writer.
		/// </summary>
		private void WriteSegment(JBe ab, bool am) {
			// Throws the object from ab.t() when ab.H() is null and t() is not.
			if (ab.H() == null && ab.t() != null) {
				throw ab.t();
			}
			string an = this.RenameElement(ab.w());
			// A renamed name for which this.B returns 0 drops the whole segment, elements
			// included.
			if (an != null && this.B(an) == 0) return;
			if (inputFormat == DocEdi) {
				string bc = this.BuildLoopPath(ab.w());
				// For EDI input the path keeps the original loop-qualified name; when a rule
				// changed the name, the writer gets both the new and the original name.
				if (f(an, ab.w()) == 0) {
					this.writer.Y(bc, null, null, am);
				}
				else {
					this.writer.Y(bc, an, ab.w(), am);
				}
			}
			else {
				string be = this.BuildLoopPath(an);
				this.writer.Y(be, null, null, am);
			}
			this.WriteElements(ab);
			this.writer.wP();
		}

		private void WriteElements(JBe ab) {
			// Any failure while writing one element stops the rest of the segment's elements and
			// is passed on to the caller.
			try {
				int am = ab.a();
				int an = 0;
				while (an < am) {
					JeL @as = ab.Y(an);
					string ba = this.RenameElement(@as.k());
					// Elements whose renamed name is null are still written; only a name for which
					// this.B returns 0 is skipped.
					if (ba == null || this.B(ba) != 0) {
						this.writer.M(@as, ba);
					}
					an++;
				}
			}
			catch (Exception) {
				throw;
			}
		}

		private void BuildSchema(System.Text.StringBuilder ab, Joi am) {
			// X12 takes its interchange and group header definitions from ISA and GS; every other
			// standard uses UNB and UNG.
			bool an = this.standard == StandardX12;
			// Caches are cleared so each schema defines its own types and none is left out as
			// already declared.
			this.declaredTypes.Clear();
			this.typeDefinitions.H();
			this.simpleTypes.Clear();
			ab.Append("<?xml version=\"1.0\"?>\r\n<xs:schema attributeFormDefault=\"unqualified\" \r\n  elementFormDefault=\"qualified\"\r\n  xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"\r\n  targetNamespace=\"" + xmlNamespace + "\"\r\n  xmlns=\"" + xmlNamespace + "\">\r\n");
			ab.Append("  <xs:element name=\"Interchange\">\r\n    <xs:complexType>\r\n      <xs:sequence>\r\n        <xs:element name=\"Meta\">\r\n          <xs:complexType>\r\n            <xs:sequence>\r\n");
			string @as = "              ";
			JxN ba, bb;
			Jwz bc;
			if (an) {
				Jxu be = new Jxu();
				be.es(this.iB());
				be.B(base.H());
				ba = be.yf("ISA");
				bb = be.yf("GS");
			}
			else {
				Jwo bf = new Jwo();
				bf.es(this.iB());
				ba = bf.yf("UNB");
				bb = bf.yf("UNG");
			}
			for (int bg = 0; bg < ba.B(); bg++) {
				Jwu bh = ba.lW(bg);
				if (bh.yI() == 1) {
					this.WriteElementSchema(ab, @as, (Jtu) bh, null);
				}
				else if (bh.yI() == 2) {
					this.WriteCompositeSchema(ab, @as, (JJr) bh, null);
				}
			}
			ab.Append("            </xs:sequence>\r\n          </xs:complexType>\r\n        </xs:element>\r\n        <xs:choice>\r\n          <xs:element name=\"FunctionalGroup\" type=\"functionalgroup\" minOccurs=\"0\" maxOccurs =\"unbounded\"></xs:element>\r\n          <xs:element name=\"TransactionSet\" type=\"transactionset\" minOccurs=\"0\" maxOccurs =\"unbounded\"></xs:element>\r\n        </xs:choice>\r\n");
			bc = this.writer.X();
			// With EDI input, the trailer definitions come from the writer format's el(), which
			// may be null.
			if (this.inputFormat == DocEdi) {
				JdJ bm = (JdJ) bc;
				bc = bm.el();
			}
			if (bc != null) {
				JxN bo = bc.yf(bc.cn());
				// Trailer segments go into the schema only when footers are included.
				if (bo != null && this.includeFooters) {
					@as = "        ";
					bo.g(0);
					bo.M(1);
					this.WriteSegmentSchema(ab, @as, bo);
				}
			}
			ab.Append("      </xs:sequence> \r\n      <xs:attribute name=\"Delimiters\" type=\"xs:string\"/>\r\n    </xs:complexType>\r\n  </xs:element>\r\n  <xs:complexType name=\"functionalgroup\">\r\n    <xs:sequence>\r\n      <xs:element name=\"Meta\">\r\n        <xs:complexType>\r\n          <xs:sequence>\r\n");
			@as = "            ";
			for (int bq = 0; bq < bb.B(); bq++) {
				Jwu br = bb.lW(bq);
				if (br.yI() == 1) {
					this.WriteElementSchema(ab, @as, (Jtu) br, null);
				}
				else if (br.yI() == 2) {
					this.WriteCompositeSchema(ab, @as, (JJr) br, null);
				}
			}
			ab.Append("          </xs:sequence>\r\n        </xs:complexType>\r\n      </xs:element>\r\n      <xs:element name=\"TransactionSet\" type=\"transactionset\" minOccurs=\"0\" maxOccurs =\"unbounded\"></xs:element>\r\n");
			if (bc != null) {
				JxN by = bc.yf(bc.z());
				if (by != null && this.includeFooters) {
					@as = "      ";
					by.g(0);
					by.M(1);
					this.WriteSegmentSchema(ab, @as, by);
				}
			}
			ab.Append("    </xs:sequence>\r\n  </xs:complexType>\r\n");
			@as = "  ";
			// Type definitions collected while the segments were written are appended after the
			// transaction set types, followed by the simple types.
			this.WriteTransactionSetTypes(ab, @as, am);
			ab.Append(typeDefinitions.F());
			for (int cb = 0; cb < simpleTypes.Count; cb++) {
				JBB cc = (JBB) (simpleTypes[cb]);
				cc.w(ab, @as);
			}
			ab.Append("</xs:schema>");
		}

		private void WriteTransactionSetTypes(System.Text.StringBuilder ab, string am, Joi an) {
			Joi @as = new Joi();
			ab.Append(am + "<xs:complexType name=\"transactionset\">\r\n");
			// Several transaction sets become a choice; one or none becomes a sequence.
			if (an.Count > 1) {
				ab.Append(am + "  <xs:choice>\r\n");
			}
			else {
				ab.Append(am + "  <xs:sequence>\r\n");
			}
			for (int ba = 0; ba < an.Count; ba++) {
				String bb = JdJ.Je((JxS) an[ba]);
				// Each set is declared under its JdJ.Je name with type name plus "-Type"; for
				// example a name X has type "X-Type".
				string bc = bb + "-Type";
				ab.Append(am + "    <xs:element name=\"" + bb + "\" type=\"" + bc + "\"/>\r\n");
				@as.Add(bc);
			}
			if (an.Count > 1) {
				ab.Append(am + "  </xs:choice>\r\n");
			}
			else {
				ab.Append(am + "  </xs:sequence>\r\n");
			}
			ab.Append(am + "</xs:complexType>\r\n");
			for (int bc = 0; bc < an.Count; bc++) {
				this.WriteTransactionSetType(ab, am, (JxS) an[bc], (string) @as[bc]);
			}
		}

		private void WriteTransactionSetType(System.Text.StringBuilder ab, string am, JxS an, string @as) {
			ab.Append(am + "<xs:complexType name=\"" + @as + "\">\r\n");
			ab.Append(am + "  <xs:sequence>\r\n");
			ab.Append(am + "    <xs:element name=\"Meta\" minOccurs=\"1\" maxOccurs=\"1\">\r\n");
			ab.Append(am + "      <xs:complexType>\r\n");
			ab.Append(am + "        <xs:sequence>\r\n");
			string ba = am + "          ";
			// Member 0 is the header segment and fills Meta; the loop below starts at member 1.
			JxN bb = (JxN) an.Y(0);
			Jwz bc;
			int bd;
			for (int bk = 0; bk < bb.B(); bk++) {
				Jwu bl = bb.lW(bk);
				if (bl.yI() == 1) {
					this.WriteElementSchema(ab, ba, (Jtu) bl, null);
				}
				else if (bl.yI() == 2) {
					this.WriteCompositeSchema(ab, ba, (JJr) bl, null);
				}
			}
			ab.Append(am + "        </xs:sequence>\r\n");
			ab.Append(am + "      </xs:complexType>\r\n");
			ab.Append(am + "    </xs:element>\r\n");
			ba = am + "    ";
			bc = writer.X();
			if (inputFormat == DocEdi) {
				JdJ bj = (JdJ) bc;
				bc = bj.el();
			}
			bd = an.Y();
			// With footers excluded, the last member is left out when its name equals the writer
			// format's M() value.
			if (!this.includeFooters && bc != null && bc.M().Equals(an.Y(bd - 1).es())) bd--;
			for (int be = 1; be < bd; be++) {
				Jth bf = an.Y(be);
				// Kind 2 is a loop and kind 1 a segment; members of other kinds are not written.
				if (bf.n() == 2) {
					this.WriteLoopSchema(ab, ba, (Jti) bf);
				}
				else if (bf.n() == 1) {
					this.WriteSegmentSchema(ab, ba, (JxN) bf);
				}
			}
			ab.Append(am + "  </xs:sequence>\r\n");
			ab.Append(am + "  <xs:attribute name=\"type\" type=\"xs:string\" fixed=\"TransactionSet\"/>\r\n");
			ab.Append(am + "</xs:complexType>\r\n");
		}

		private void WriteLoopSchema(System.Text.StringBuilder ab, string am, Jti an) {
			// Loops for which V() holds are left out along with all their contents.
			if (an.V()) return;
			ab.Append(am + "<xs:element name=\"" + an.S() + "\" minOccurs=\"" + an.g() + "\" maxOccurs=\"" + LoopMaxOccurs(an) + "\">\r\n");
			ab.Append(am + "  <xs:complexType>\r\n");
			ab.Append(am + "    <xs:sequence>\r\n");
			string @as = am + "      ";
			for (int ba = 0; ba < an.Y(); ba++) {
				Jth bb = an.Y(ba);
				if (bb.n() == 2) {
					this.WriteLoopSchema(ab, @as, (Jti) bb);
				}
				else if (bb.n() == 1) {
					this.WriteSegmentSchema(ab, @as, (JxN) bb);
				}
			}
			ab.Append(am + "    </xs:sequence>\r\n");
			ab.Append(am + "    <xs:attribute name=\"type\" type=\"xs:string\" fixed=\"Loop\"/>\r\n");
			ab.Append(am + "  </xs:complexType>\r\n");
			ab.Append(am + "</xs:element>\r\n");
		}

		private string LoopMaxOccurs(Jth ab) {
			// -1 means no upper limit; any other value is written as it is, so 5 gives "5".
			if (ab.M() == -1) {
				return "unbounded";
			}
			else {
				return ab.M() + "";
			}
		}

		private string ElementMaxOccurs(Jwu ab) {
			if (ab.S() == -1) {
				return "unbounded";
			}
			else {
				return ab.S() + "";
			}
		}

		private string NillableAttr(Jtu ab) {
			// Nillable only when C() holds and Y() is above 0.
			if (ab.C() && ab.Y() > 0) {
				return "nillable=\"true\"";
			}
			else return "";
		}

		private void WriteSegmentSchema(System.Text.StringBuilder ab, string am, JxN an) {
			if (an.V()) return;
			string @as = this.RenameElement(an.es());
			// Segments for which this.B returns 0 after renaming are left out, just as in
			// WriteSegment.
			if (@as != null && this.B(@as) == 0) return;
			ab.Append(am + "<xs:element name=\"" + @as + "\" minOccurs=\"" + an.g() + "\" maxOccurs=\"" + LoopMaxOccurs(an) + "\">\r\n");
			ab.Append(am + "  <xs:complexType>\r\n");
			ab.Append(am + "    <xs:sequence>\r\n");
			String ba = am + "      ";
			System.Text.StringBuilder bb = new System.Text.StringBuilder();
			System.Collections.ArrayList bc = new System.Collections.ArrayList();
			string[] bd = new string[1];
			// Each element is rendered into its own builder so a repeated name can be dropped.
			// Empty names add their index to the list and repeated names add nothing, so with
			// elements A, B, A the list holds 2 of 3 and the sequence is wrapped in an unbounded
			// choice.
			for (int be = 0; be < an.B(); be++) {
				Jwu bf = an.lW(be);
				System.Text.StringBuilder bg = new System.Text.StringBuilder();
				if (bf.yI() == 1) {
					this.WriteElementSchema(bg, ba, (Jtu) bf, bd);
				}
				else if (bf.yI() == 2) {
					this.WriteCompositeSchema(bg, ba, (JJr) bf, bd);
				}
				if (bd[0] == null || bd[0].Length == 0) {
					bc.Add(be);
				}
				else if (bc.IndexOf(bd[0]) < 0) {
					bb.Append(bg);
					bc.Add(bd[0]);
				}
			}
			if (bc.Count < an.B()) {
				ab.Append(am + "      <xs:choice maxOccurs=\"unbounded\">\r\n");
			}
			ab.Append(bb);
			if (bc.Count < an.B()) {
				ab.Append(am + "      </xs:choice>\r\n");
			}
			ab.Append(am + "    </xs:sequence>\r\n");
			ab.Append(am + "    <xs:attribute name=\"type\" type=\"xs:string\" fixed=\"Segment\" use=\"required\"/>\r\n");
			// When a rule renamed the segment, the original name is kept as a fixed SegmentName
			// attribute.
			if (f(@as, an.es()) != 0) {
				ab.Append(am + "    <xs:attribute name=\"SegmentName\" type=\"xs:string\" fixed=\"" + an.es() + "\" use=\"required\"/>\r\n");
			}
			ab.Append(am + "    <xs:attribute name=\"desc\" type=\"xs:string\"/>\r\n");
			ab.Append(am + "  </xs:complexType>\r\n");
			ab.Append(am + "</xs:element>\r\n");
		}

		private void WriteElementSchema(System.Text.StringBuilder ab, string am, Jtu an, string[] @as) {
			// The schema id is used as the name when useSchemaId is on and this.B gives a positive
			// value for it; otherwise M() is used. The result is renamed and passed through Jwq.C.
			string ba = Jwq.C(this.RenameElement((this.useSchemaId && this.B(an.t()) > 0) ? an.t() : an.M()));
			// The name is reported back so callers can find repeats.
			if (@as != null && @as.Length > 0) @as[0] = ba;
			if (ba.Length > 0) {
				ab.Append(am + "<xs:element name=\"" + ba + "\" type=\"" + ba + "\" minOccurs=\"" + an.g() + "\" maxOccurs=\"" + ElementMaxOccurs(an) + "\" " + NillableAttr(an) + "/>\r\n");
				if (declaredTypes.IndexOf(ba) < 0) {
					string bb;
					// With qualifier expansion on and V() set, the type holds Code and Value
					// children; otherwise it extends the simple type with a desc attribute.
					if (this.iB() && an.V())
						bb = "  <xs:complexType name=\"" + ba + "\" mixed=\"true\">\r\n    <xs:sequence>\r\n      <xs:element name=\"Code\" type=\"" + GetSimpleTypeName(an) + "\" minOccurs=\"0\" maxOccurs=\"1\" />\r\n      <xs:element name=\"Value\" type=\"xs:string\" minOccurs=\"0\" maxOccurs=\"1\" />\r\n    </xs:sequence>\r\n    <xs:attribute name=\"desc\" type=\"xs:string\"/>\r\n  </xs:complexType>\r\n";
					else
						bb = "  <xs:complexType name=\"" + ba + "\">\r\n    <xs:simpleContent>\r\n      <xs:extension base=\"" + GetSimpleTypeName(an) + "\">\r\n        <xs:attribute name=\"desc\" type=\"xs:string\"/>\r\n      </xs:extension>\r\n    </xs:simpleContent>\r\n  </xs:complexType>\r\n";
					this.declaredTypes.Add(ba);
					this.typeDefinitions.j(bb);
				}
			}
		}

		private void WriteCompositeSchema(System.Text.StringBuilder ab, string am, JJr an, string[] @as) {
			// Chooses the name the same way as WriteElementSchema.
			string ba = Jwq.C(RenameElement((this.useSchemaId && this.B(((Jwu) an).t()) > 0) ? ((Jwu) an).t() : an.M()));
			if (@as != null && @as.Length > 0) @as[0] = ba;
			if (ba.Length > 0) {
				ab.Append(am + "<xs:element name=\"" + ba + "\" type=\"" + ba + "\" minOccurs=\"" + an.g() + "\" maxOccurs=\"" + ElementMaxOccurs(an) + "\" />\r\n");
				if (this.declaredTypes.IndexOf(ba) < 0) {
					System.Text.StringBuilder bb = new System.Text.StringBuilder();
					System.Collections.ArrayList bc = new System.Collections.ArrayList();
					string[] bd = new string[1];
					// Children are rendered with a fixed indent, and repeats are dropped with the
					// same list rule as WriteSegmentSchema. Nested types are added to
					// typeDefinitions before this one, so they come first in the output.
					for (int be = 0; be < an.t(); be++) {
						Jwu bf = an.X(be);
						System.Text.StringBuilder bg = new System.Text.StringBuilder();
						if (bf.H()) {
							this.WriteCompositeSchema(bg, "      ", (JJr) bf, bd);
						}
						else {
							this.WriteElementSchema(bg, "      ", (Jtu) bf, bd);
						}
						if (bd[0] == null || bd[0].Length == 0) {
							bc.Add(be);
						}
						else if (bc.IndexOf(bd[0]) < 0) {
							bb.Append(bg);
							bc.Add(bd[0]);
						}
					}
					this.typeDefinitions.j("  <xs:complexType name=\"");
					this.typeDefinitions.j(ba);
					this.typeDefinitions.j("\">\r\n");
					this.typeDefinitions.j("    <xs:sequence>\r\n");
					if (bc.Count < an.t()) {
						this.typeDefinitions.j("      <xs:choice maxOccurs=\"unbounded\">\r\n");
					}
					this.typeDefinitions.j(bb.ToString());
					if (bc.Count < an.t()) {
						this.typeDefinitions.j("      </xs:choice>\r\n");
					}
					this.typeDefinitions.j("    </xs:sequence>\r\n");
					this.typeDefinitions.j("    <xs:attribute name=\"");
					this.typeDefinitions.j("type");
					this.typeDefinitions.j("\" type=\"xs:string\" fixed=\"");
					this.typeDefinitions.j("Composite");
					this.typeDefinitions.j("\"/>\r\n");
					this.typeDefinitions.j("    <xs:attribute name=\"");
					this.typeDefinitions.j("desc");
					this.typeDefinitions.j("\" type=\"xs:string\"/>\r\n");
					this.typeDefinitions.j("  </xs:complexType>\r\n");
					this.declaredTypes.Add(ba);
				}
			}
		}

		private string GetSimpleTypeName(Jtu ab) {
			// Built from the element's Y() and yy() values; when yZ() holds, xs:string is used and
			// nothing is recorded.
			JBB am = new JBB(ab.Y(), ab.yy());
			if (!am.yZ()) {
				for (int @as = 0; @as < this.simpleTypes.Count; @as++) {
					// An equal type already recorded is reused, so elements with the same values
					// share one simple type.
					if (am.S((JBB) this.simpleTypes[@as])) {
						return am.es();
					}
				}
				this.simpleTypes.Add(am);
				return am.es();
			}
			else {
				return "xs:string";
			}
		}

		// Builds a sample XML document for the last loaded transaction set
		private string GenerateXmlEdi() {
			JtK ab = this.g();
			Joi am = ab.a();
			if (am.Count == 0) {
				throw new Jqo(1005, "No schema.");
			}
			// Only the last loaded transaction set is used.
			JxS an = (JxS) am[am.Count - 1];
			Jwz @as = this.X();
			// Sets qualifier expansion on the reader itself, so the change stays after this call.
			@as.es(this.expandQualifierValues);
			JxN ba = @as.yf(@as.j());
			JxN bb = @as.yf(@as.a());
			System.Text.StringBuilder bc = new System.Text.StringBuilder();
			string bd = "  ";
			string be = "\r\n";
			bc.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			bc.Append(be);
			bc.Append("<Interchange Delimiters=\"Delimiters1\" xmlns=\"" + xmlNamespace + "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
			bc.Append(be);
			// Interchange Meta is written only when includeMeta and the reader's eN() both hold.
			if (includeMeta && @as.eN()) {
				bc.Append(bd);
				bc.Append("<Meta>");
				bc.Append(be);
				this.WriteSampleSegment(bc, bd + bd, bd, be, ba, true);
				bc.Append(bd);
				bc.Append("</Meta>");
				bc.Append(be);
			}
			// The FunctionalGroup wrapper appears only with alwaysOutputFunctionalGroup, and its
			// Meta also needs includeMeta.
			if (alwaysOutputFunctionalGroup) {
				bc.Append(bd);
				bc.Append("<FunctionalGroup>");
				bc.Append(be);
				if (includeMeta) {
					bc.Append(bd + bd);
					bc.Append("<Meta>");
					bc.Append(be);
					this.WriteSampleSegment(bc, bd + bd + bd, bd, be, bb, true);
					bc.Append(bd + bd);
					bc.Append("</Meta>");
					bc.Append(be);
				}
			}
			bc.Append(bd + bd);
			bc.Append("<TransactionSet>");
			bc.Append(be);
			this.WriteSampleTransactionSet(bc, bd + bd + bd, bd, be, an);
			bc.Append(bd + bd);
			bc.Append("</TransactionSet>");
			bc.Append(be);
			if (alwaysOutputFunctionalGroup) {
				bc.Append(bd);
				bc.Append("</FunctionalGroup>");
				bc.Append(be);
			}
			bc.Append("</Interchange>");
			return bc.ToString();
		}

		// Returns a value of the current segment addressed as "element,repetition,component,subcomponent"
		private string GetFieldValue(string ab) {
			JBe am = this.currentSegment;
			// Returns null when no segment has been seen or it has no elements.
			if (am == null || am.a() <= 0) return null;
			// Between one and four comma-separated parts are accepted; for example "2,0,1" reads
			// component 1 of repetition 0 of element 2.
			string[] @as = JqY.F(ab, ",", true);
			if (@as.Length == 0 || @as.Length > 4) return null;
			int ba = JqY.US(@as[0]);
			if (ba < 0 || ba >= am.a()) return null;
			JeL bb = am.Y(ba);
			if (@as.Length == 1) return bb.i();
			ba = JqY.US(@as[1]);
			// Repetition 0 is always accepted; any other repetition must be below bb.u().
			if (ba < 0 || ba > 0 && ba >= bb.u()) return null;
			// The repetition is passed to bb.t before the element value or its components are
			// read.
			bb.t(ba);
			if (@as.Length == 2) return bb.i();
			ba = JqY.US(@as[2]);
			if (ba < 0 || ba >= bb.L()) return null;
			Jeg bc = bb.o(ba);
			if (@as.Length == 3)
				return bc.a();
			ba = JqY.US(@as[3]);
			if (ba < 0 || ba >= bc.S()) return null;
			return bc.M(ba);
		}

		private void WriteSampleTransactionSet(System.Text.StringBuilder ab, string am, string an, string @as, JxS ba) {
			ab.Append(am);
			ab.Append("<" + JdJ.Je(ba) + " " + TypeAttr("TransactionSet") + ">");
			ab.Append(@as);
			JxN bb = (JxN) ba.Y(0);
			ab.Append(am + an);
			ab.Append("<Meta>");
			ab.Append(@as);
			this.WriteSampleSegment(ab, am + an + an, an, @as, bb, true);
			ab.Append(am + an);
			ab.Append("</Meta>");
			ab.Append(@as);
			for (int bc = 1; bc < ba.Y(); bc++) {
				Jth bd = ba.Y(bc);
				// A kind 3 member with children is replaced by its first child, so the sample
				// shows only the first option.
				if (bd.n() == 3 && bd.Y() > 0) {
					bd = bd.Y(0);
				}
				if (bd.n() == 2) {
					this.WriteSampleLoop(ab, am + an, an, @as, (Jti) bd);
				}
				else if (bd.n() == 1) {
					this.WriteSampleSegment(ab, am + an, an, @as, (JxN) bd, false);
				}
			}
			ab.Append(am);
			ab.Append("</" + JdJ.Je(ba) + ">");
			ab.Append(@as);
		}

		private void WriteSampleLoop(System.Text.StringBuilder ab, string am, string an, string @as, Jti ba) {
			// Loops for which V() holds are left out, as in the schema.
			if (ba.V()) return;
			ab.Append(am);
			ab.Append("<" + ba.S() + " " + TypeAttr("Loop") + ">");
			ab.Append(@as);
			for (int bb = 0; bb < ba.Y(); bb++) {
				Jth bc = ba.Y(bb);
				if (bc.n() == 3 && bc.Y() > 0) {
					bc = bc.Y(0);
				}
				if (bc.n() == 2) {
					this.WriteSampleLoop(ab, am + an, an, @as, (Jti) bc);
				}
				else if (bc.n() == 1) {
					this.WriteSampleSegment(ab, am + an, an, @as, (JxN) bc, false);
				}
			}
			ab.Append(am);
			ab.Append("</" + ba.S() + ">");
			ab.Append(@as);
		}

		private void WriteSampleSegment(System.Text.StringBuilder ab, string am, string an, string @as,
			JxN ba, bool bb) {
			// Skips segments that the reader's t() marks when footers are excluded.
			if (!includeFooters && X().t(ba.S())) return;
			// Meta segments (flag true) get no wrapper element and their elements use the given
			// indent; other segments are wrapped and indented one step further.
			String bc = bb ? am : (am + an);
			if (!bb) {
				ab.Append(am);
				ab.Append("<" + ba.es() + " " + TypeAttr("Segment") + ">");
				ab.Append(@as);
			}
			for (int bf = 0; bf < ba.B(); bf++) {
				Jwu bg = ba.lW(bf);
				if (bg.yI() == 1) {
					this.WriteSampleElement(ab, bc, an, @as, (Jtu) bg);
				}
				else if (bg.yI() == 2) {
					this.WriteSampleComposite(ab, bc, an, @as, (JJr) bg);
				}
			}
			if (!bb) {
				ab.Append(am);
				ab.Append("</" + ba.es() + ">");
				ab.Append(@as);
			}
		}

		private void WriteSampleElement(System.Text.StringBuilder ab, string am, string an, string @as, Jtu ba) {
			String bb = Jwq.C(RenameElement(useSchemaId && this.B(ba.t()) > 0 ? ba.t() : ba.M()));
			if (bb.Length == 0) return;
			string bc = this.SampleValue(ba);
			// xsi:nil="false" is added only when null attributes are on, the element is nillable
			// and the sample value is not empty.
			bool bd = includeNullAttr && this.NillableAttr(ba).Length > 0;
			if (bc.Length > 0) {
				ab.Append(am);
				// desc="" is added only when the base k() value is 0.
				ab.Append("<" + bb + (base.k() == 0 ? " desc=\"\"" : "") + (bd ? " xsi:nil=\"false\"" : "") + ">");
				ab.Append(bc);
				ab.Append("</" + bb + ">");
			}
			else {
				ab.Append(am);
				ab.Append("<" + bb + (base.k() == 0 ? " desc=\"\"" : "") + "/>");
			}
			ab.Append(@as);
		}

		private void WriteSampleComposite(System.Text.StringBuilder ab, string am, string an, string @as,
			JJr ba) {
			string bb = Jwq.C(RenameElement(useSchemaId && this.B(((Jwu) ba).t()) > 0 ? ((Jwu) ba).t() : ba.M()));
			if (bb.Length == 0) return;
			ab.Append(am);
			ab.Append("<" + bb + " " + TypeAttr("Composite") + (base.k() == 0 ? " desc=\"\"" : "") + ">");
			ab.Append(@as);
			for (int bc = 0; bc < ba.t(); bc++) {
				Jwu be = ba.X(bc);
				if (be.H()) {
					this.WriteSampleComposite(ab, am + an, an, @as, (JJr) be);
				}
				else {
					this.WriteSampleElement(ab, am + an, an, @as, (Jtu) be);
				}
			}
			ab.Append(am);
			ab.Append("</" + bb + ">");
			ab.Append(@as);
		}

		private static string TypeAttr(string ab) {
			return "type=\"" + ab + "\"";
		}

		private string SampleValue(Jtu ab) {
			System.Text.StringBuilder am = new System.Text.StringBuilder();
			// Y() lowercase x characters followed by uppercase X characters up to yy(); for
			// example Y() 2 and yy() 5 give "xxXXX".
			for (int an = 0; an < ab.Y(); an++) am.Append("x");
			// A gap of 128 or more is shortened; Y() 1 and yy() 1000 give "x" plus sixteen X
			// characters and "....(999)".
			if (ab.yy() - ab.Y() < 128) {
				for (int bb = ab.Y(); bb < ab.yy(); bb++) am.Append("X");
			}
			else {
				am.Append("XXXXXXXXXXXXXXXX....(").Append((ab.yy() - ab.Y())).Append(")");
			}
			// With expansion on and V() set, the value is wrapped as a Code with an empty Value,
			// matching the schema's mixed type.
			if (expandQualifierValues && ab.V()) {
				return "<Code>" + am.ToString() + "</Code><Value/>";
			}
			else {
				return am.ToString();
			}
		}

		public async Task yc(JBe ab) {
			// The interchange bit is set before any output, so a failure later in the document
			// still leaves it open for CheckComplete.
			this.currentSegment = ab;
			this.openState |= OpenInterchange;
			Jwz am = this.writer.X();
			Jwz @as = this.X();
			// When either the reader or the writer is of kind DS, its Y() value is handed across
			// to the other side, depending on whether that side is TAG or SUBELEMENT.
			if (@as.eA() == Jwy.DS) {
				Jwo ba = (Jwo) @as;
				if (am.eA() == Jwy.TAG) {
					JdJ bb = (JdJ) am;
					bb.C(ba.Y()); bb = null;
				}
				else if (am.eA() == Jwy.SUBELEMENT) {
					Jwa bc = (Jwa) am;
					bc.Y(ba.Y()); bc = null;
				}
				ba = null;
			}
			else if (am.eA() == Jwy.DS) {
				Jwo bd = (Jwo) am;
				if (@as.eA() == Jwy.TAG) {
					JdJ be = (JdJ) @as;
					bd.S(be.w()); be = null;
				}
				else if (@as.eA() == Jwy.SUBELEMENT) {
					Jwa bg = (Jwa) @as;
					bd.S(bg.P()); bg = null;
				}
				bd = null;
			}
			string bf = @as.yU(ab);
			this.E(ab.E(), bf, this.parser.L());
			await this.WriteInterchangeStartAsync(ab);
		}

		public async Task yb(JBe ab) {
			Jwz am = this.X();
			// A functional group opened by yQ because of alwaysOutputFunctionalGroup is closed
			// here first, with an empty value and count 0.
			if (this.alwaysOutputFunctionalGroup && (this.openState & OpenGroup) != 0) {
				this.openState &= ~OpenGroup;
				this.C(am.z(), "", 0, "");
				await this.writer.vq(false);
			}
			this.currentSegment = ab;
			this.openState &= ~OpenInterchange;
			string @as = "";
			// When eb fails, a warning is raised through c and the end event goes on with an empty
			// value instead of stopping the run.
			try {
				@as = am.eb(ab);
			}
			catch (Jqo) {
				this.c(10, "IX End Control Number is missing.", ab.L(), ab.E(), "000", "8", "1", ab.a() + 1, ab.q(ab.a() + 1), ab.o(ab.a() + 1));
			}
			this.L(ab.E(), @as, this.parser.L());
			await this.EndInterchangeAsync(ab);
		}

		public async Task yA(JBe ab) {
			this.currentSegment = ab;
			this.openState |= OpenGroup;
			Jwz am = this.X();
			string @as = am.yd(ab);
			this.B(ab.E(), @as, this.parser.L());
			await this.StartGroupAsync(ab);
		}

		public async Task yW(JBe ab) {
			this.currentSegment = ab;
			this.openState &= ~OpenGroup;
			Jwz am = this.X();
			string @as = "";
			try {
				@as = am.eb(ab);
			}
			catch (Jqo) {
				this.c(10, "GS End Control Number is missing.", ab.L(), ab.E(), "000", "8", "1", ab.a() + 1, ab.q(ab.a() + 1), ab.o(ab.a() + 1));
			}
			// The count comes from the trailer's first element through GetControlCount.
			this.C(ab.E(), @as, this.GetControlCount(ab), this.parser.L());
			await this.EndGroupAsync(ab);
		}

		public async Task yQ(JBe ab) {
			Jwz am = this.X();
			// With alwaysOutputFunctionalGroup and no group open, a group is opened so every
			// transaction sits inside one; yb closes it.
			if (this.alwaysOutputFunctionalGroup && (this.openState & OpenGroup) == 0) {
				this.openState |= OpenGroup;
				this.B(am.a(), "", "");
				await this.writer.vq(true);
			}
			this.currentSegment = ab;
			this.openState |= OpenTransaction;
			// For UNH the writer value is first cleared, so nothing carries over from an earlier
			// transaction; it is set again only when element 1 has at least four components, from
			// component 3.
			if ("UNH".Equals(ab.E())) {
				this.writer.X("");
				if (ab.a() >= 2) {
					JeL ba = ab.Y(1);
					if (ba.L() >= 4) {
						Jeg bb = ba.o(3);
						this.writer.X(bb.a());
						bb = null;
					}
					ba = null;
				}
			}
			string @as = am.yG(ab);
			string bc = am.yr(ab);
			this.V(ab.E(), @as, bc, this.parser.L());
			await this.StartTransactionAsync(ab);
		}

		public async Task yK(JBe ab) {
			this.currentSegment = ab;
			this.openState &= ~OpenTransaction;
			Jwz am = this.X();
			string @as = "";
			try {
				@as = am.eb(ab);
			}
			catch (Jqo) {
				this.c(10, "TX End Control Number is missing.", ab.L(), ab.E(), "000", "8", "1", ab.a() + 1, ab.q(ab.a() + 1), ab.o(ab.a() + 1));
			}
			this.o(ab.E(), @as, this.GetControlCount(ab), this.parser.L());
			await this.EndTransactionAsync(ab);
		}

		public async Task yI(string ab) {
			// The event and writer output happen before the name is pushed, so loopStack does not
			// yet include this loop at that point.
			this.NJ(ab);
			await this.WriteLoopStartAsync(ab);
			this.loopStack.Add(ab);
		}

		public async Task yp() {
			this.iy();
			await this.EndLoopAsync();
			// Removes the innermost loop last, after the event and the writer's end.
			this.loopStack.RemoveAt(this.loopStack.Count - 1);
		}

		public async Task yy(JBe ab) {
			this.currentSegment = ab;
			// currentSegment is set before the event so GetFieldValue sees this segment from
			// inside a handler.
			this.H(ab.E(), ab.w(), ab.M(), this.parser.L());
			this.WriteSegment(ab);
		}

		public async Task ye(string ab) {
		}

		public async Task yl(JBe ab) {
		}

		public async Task FireResolveSchema(Jwz ab, string am) {
			// When the set is not found, the ResolveSchema event is raised with the E() value and
			// the lookup is tried once more; the result, possibly still null, goes to the parser.
			JxS @as = base.S(am);
			if (@as == null) {
				// not loaded yet, let the user supply it
				FireResolveSchema(am, E());
				@as = base.S(am);
			}
			parser.R(@as);
		}

		public void FireOutput(byte[] ab) {
			// Goes to the output stream when one is set, and wraps any write failure as error
			// 1000; otherwise the bytes are turned into text with the writer's V() value and
			// appended to outputData.
			if (outputStream != null) {
				try {
					outputStream.Wr(ab);
				}
				catch (System.Exception) {
					throw new Jqo (1000, "Failed to write output data to output stream.");
				}
			}
			else outputData.j(JqY.Ke(ab, this.writer.V()));
		}

		/// <summary>
		/// Events are dropped without notice when events is null, as in every forwarder below.
		/// </summary>
		public override void FireError(int ab, string am) {
			if (events != null) {
				events.FireError(ab, am);
			}
		}

		public virtual void FireResolveSchema(string ab, string am) {
			if (events != null) {
				events.FireResolveSchema(ab, am);
			}
		}

		/// <summary>
		/// Only the first eight values are forwarded; be and bf are not passed on.
		/// </summary>
		public override void b(int ab, string am, int an, string @as, string ba, string bb, string bc, int bd, int be, int bf) {
			if (events != null) {
				events.FireWarning(ab, am, an, @as, ba, bb, bc, bd);
			}
		}

		/// <summary>
		/// Fills the fifth argument with "000", the same value the "missing control number"
		/// warnings pass.
		/// </summary>
		public virtual void FireWarning(int ab, string am, int an, string @as, string ba, string bb, int bc) {
			if (events != null) {
				events.FireWarning(ab, am, an, @as, "000", ba, bb, bc);
			}
		}

		public virtual void E(string ab, string am, string an) {
			if (events != null) {
				events.FireStartInterchange(ab, am, an);
			}
		}

		public virtual void B(string ab, string am, string an) {
			if (events != null) {
				events.FireStartFunctionalGroup(ab, am, an);
			}
		}

		public virtual void V(string ab, string am, string an, string @as) {
			if (events != null) {
				events.FireStartTransaction(ab, am, an, @as);
			}
		}

		public virtual void NJ(string ab) {
			if (events != null) {
				events.FireStartLoop(ab);
			}
		}

		public virtual void iy() {
			if (events != null) {
				events.FireEndLoop();
			}
		}

		public virtual void o(string ab, string am, int an, string @as) {
			if (events != null) {
				events.FireEndTransaction(ab, am, an, @as);
			}
		}

		public virtual void C(string ab, string am, int an, string @as) {
			if (events != null) {
				events.FireEndFunctionalGroup(ab, am, an, @as);
			}
		}

		public virtual void L(string ab, string am, string an) {
			if (events != null) {
				events.FireEndInterchange(ab, am, an);
			}
		}

		public virtual void H(string ab, string am, string an, string @as) {
			if (events != null) {
				events.FireSegment(ab, am, an, @as);
			}
		}
	}
}
