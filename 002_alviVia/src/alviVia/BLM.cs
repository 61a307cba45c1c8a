/*
 * Converts between an in-memory segment tree (Bgd blocks holding Bdh field lists of Bdi items) and
 * an XML form, in both directions. Writing goes through t, which opens an envelope, Meta or
 * segment element and then walks the fields through composite and child; all text is escaped by Y.
 * Reading goes through S, which hands the string to a reused eix parser whose start and end
 * callbacks (AU, Ad) drive a three-state machine and leave the result in outBlock. Header-specific
 * work is delegated to an inner EDIComp object picked by Bo from the interchange header tag, and
 * most overrides forward to it when it is set. The counters and the rootSeg/grpSeg/setSeg holders
 * persist between S calls, so pieces must arrive in document order; B or JG clears that state.
 */
using System;
using System.Text;
using alviVia;

namespace alviVia {

	/// <summary>
	/// Acts as its own XML parse handler (AU and Ad are the callbacks used; the rest are empty) and
	/// as a wrapper around a second BLe held in EDIComp.
	/// </summary>
	internal sealed class BLM : BLe, eNx {

		/// <summary>
		/// StateEnvelope handles Interchange, FunctionalGroup, Meta and trailer elements;
		/// StateTransactionSet is entered after a set's meta and accepts segment start tags;
		/// StateSegment swallows nested elements of one segment until its end tag.
		/// </summary>
		private const int StateEnvelope = 0;
		private const int StateTransactionSet = 1;
		private const int StateSegment = 2;

		// private fields
		private BLe EDIComp;
		/// <summary>
		/// segmentCount counts body segments of the open set, setCount counts sets since the last
		/// group or interchange header, and groupCount counts groups since the interchange header;
		/// each is reset when its enclosing header is read.
		/// </summary>
		private int segmentCount;
		private int setCount;
		private int groupCount;
		/// <summary>
		/// Headers built by ReadInterchange, CheckFGMeta and CheckSetMeta; they are passed to the
		/// inner object when the matching end element builds its trailer.
		/// </summary>
		private Bgd rootSeg;
		private Bgd grpSeg;
		private Bgd setSeg;
		/// <summary>
		/// A parsed trailer segment held until TakeSegment consumes it, so its values can feed the
		/// trailer that Ad builds.
		/// </summary>
		private Bgd trailerSeg;
		/// <summary>
		/// True only after an Interchange element carried a Delimiters attribute of at least five
		/// characters.
		/// </summary>
		private bool hasDelimiters;
		private bool xmlOut;
		private bool checkISA;
		/// <summary>
		/// 1 writes descriptions as XML comments, 0 writes them as desc attributes, and any other
		/// value writes neither.
		/// </summary>
		private int commentMode;
		private bool prefixNamespace;
		private bool validating;
		/// <summary>
		/// Result of the current S call; later assignments during one parse replace earlier ones.
		/// </summary>
		private Bgd outBlock;
		/// <summary>
		/// Set by AU on a bad type attribute; makes S return null.
		/// </summary>
		private string errMsg;
		private bool delimAttrib;
		/// <summary>
		/// Tag of a transaction-set wrapper element that t opened and has not closed yet; empty
		/// when none is open.
		/// </summary>
		private string groupName = "";
		/// <summary>
		/// Optional meta XML strings; when not empty they are parsed at the matching start element
		/// instead of waiting for an inline Meta element.
		/// </summary>
		private string interchangeMeta = "";
		private string groupMeta = "";
		private string transactionMeta = "";
		/// <summary>
		/// Created on first use by ParseXML and reused, so its settings are fixed at creation.
		/// </summary>
		private eix parser = null;
		private int state = StateEnvelope;
		/// <summary>
		/// Depth of nested start tags inside the current segment, matched against end tags in Ad.
		/// </summary>
		private int skipDepth = 0;

		/// <summary>
		/// B runs JG, which resets everything, and then sets xmlOut to false; this constructor then
		/// sets xmlOut back to true.
		/// </summary>
		public BLM() {
			InitSegNames();
			B(false);
			segmentCount = 0;
			setCount = 0;
			groupCount = 0;
			hasDelimiters = false;
			xmlOut = true;
			checkISA = true;
			commentMode = 0;
			prefixNamespace = false;
			validating = false;
			delimAttrib = true;
		}

		/// <summary>
		/// Same as the default constructor, except that xmlOut follows ts.
		/// </summary>
		public BLM(bool ts) {
			InitSegNames();
			B(ts);
			segmentCount = 0;
			setCount = 0;
			groupCount = 0;
			hasDelimiters = false;
			xmlOut = ts;
			checkISA = true;
			commentMode = 0;
			prefixNamespace = false;
			validating = false;
			delimAttrib = true;
		}

		/// <summary>
		/// Full reset. JG sets xmlOut to true first, and the assignment below then overrides it
		/// with ts. Unlike JG, this also drops the inner object and the pending header and trailer
		/// blocks.
		/// </summary>
		public void B(bool ts) {
			base.Jf();
			JG();

			EDIComp = null;
			rootSeg = null;
			grpSeg = null;
			setSeg = null;
			trailerSeg = null;
			xmlOut = ts;
			checkISA = true;
			commentMode = 0;
			prefixNamespace = false;
			validating = false;
			outBlock = null;
			errMsg = null;
			parser = null;
			state = StateEnvelope;
			skipDepth = 0;
		}

		public void o(bool ts) { xmlOut = ts; }

		public void V(bool cISA) { checkISA = cISA; }

		/// <summary>
		/// Skips work when the value already equals w(); otherwise it updates the base and the
		/// inner object so both stay in step.
		/// </summary>
		public override void fe(bool value) {
			if (value != this.w()) {
				base.fe(value);
				if (EDIComp != null)
					EDIComp.fe(value);
			}
		}

		public void j(int mode) { commentMode = mode; }

		public void F(bool val) { prefixNamespace = val; }

		public void P(bool val) { validating = val; }

		public void t(string xml) { interchangeMeta = xml; }

		public void q(string xml) { groupMeta = xml; }

		public void g(string xml) { transactionMeta = xml; }

		public bool n() { return hasDelimiters; }

		/// <summary>
		/// BA, P and BB act only when the inner object reports Jd() == 1, which is the Bxr that
		/// Bo(1) creates; P falls back to 1.
		/// </summary>
		public void BA(int version) {
			if (EDIComp != null && EDIComp.Jd() == 1) {
				Bxr edifact = (Bxr)EDIComp;
				edifact.n(version);
			}
		}

		public int P() {
			if (EDIComp != null && EDIComp.Jd() == 1) {
				Bxr edifact = (Bxr)EDIComp;
				return edifact.R();
			}
			else
				return 1;
		}

		public void BB(string value) {
			if (EDIComp != null && EDIComp.Jd() == 1) {
				Bxr edifact = (Bxr)EDIComp;
				edifact.j(value);
			}
		}

		public void Bl(bool val) { delimAttrib = val; }

		/// <summary>
		/// 2 is not among the kinds that Bo accepts.
		/// </summary>
		override public int Jd() {
			return 2;
		}

		/// <summary>
		/// Clears all five delimiter slots of eset to '\0'.
		/// </summary>
		public override void xh(Bxa eset) {
			eset.S('\0');
			eset.B('\0');
			eset.w('\0');
			eset.o('\0');
			eset.a('\0');
		}

		/// <summary>
		/// The next four overrides forward to the inner object and return an empty string when no
		/// inner object is set.
		/// </summary>
		public override string xZ(Bgd inBlock) {
			if (EDIComp != null) {
				return EDIComp.xZ(inBlock);
			} else
				return "";
		}

		public override string fs(Bgd inBlock) {
			if (EDIComp != null) {
				return EDIComp.fs(inBlock);
			} else
				return "";
		}

		public override string fc(Bgd inBlock) {
			if (EDIComp != null) {
				return EDIComp.fc(inBlock);
			} else
				return "";
		}

		public override string fb(Bgd inBlock) {
			if (EDIComp != null) {
				return EDIComp.fb(inBlock);
			} else
				return "";
		}

		public override string JJ() {
            if (EDIComp != null)
            {
                return EDIComp.JJ();
            }
            else
            {
                return base.JJ();
            }
        }

		/// <summary>
		/// The inner object sees the string first, then the base.
		/// </summary>
		override protected internal void fl(string s) {
			if (EDIComp != null) {
				EDIComp.fl(s);
			}
			base.fl(s);
		}

		override public BKC fW(string sTag) {
			if (EDIComp != null)
				return EDIComp.fW(sTag);
			else
				return null;
		}

		override public string fN(Bgd srcSeg) {
			if (EDIComp != null)
				return EDIComp.fN(srcSeg);
			else
				return base.fN(srcSeg);
		}

		override public bool Jp() {
			return EDIComp != null ? EDIComp.Jp() : base.Jp();
		}

		override public BLe Jh() {
			return EDIComp;
		}

		public override void fA(Bgd blk) {
			if (EDIComp != null) {
				EDIComp.fA(blk);
			}
		}

		/// <summary>
		/// Ignores doc and passes no error array, so a parse that sets errMsg only shows up as a
		/// null result.
		/// </summary>
		override public Bgd Il(BLB doc, string s) {
			return S(s, null);
		}

		public override string Jx() {
			return "";
		}

		/// <summary>
		/// The inner object fills blk first; this class then calls blk.n with its own g(), so that
		/// call comes last.
		/// </summary>
		public override void fQ(Bgd blk) {
			if (EDIComp != null) {
				EDIComp.fQ(blk);
			}
			blk.n(g());
		}

		public override void fK(Bgd blk) {
			if (EDIComp != null) {
				EDIComp.fK(blk);
			}
			blk.n(this.t());
		}

		public override void QQ(BKY node, string name, Bgd blk) {
			if (EDIComp != null) {
				EDIComp.QQ(node, name, blk);
			}
			blk.n(this.L());
		}

		public override void fI(Bgd blk) {
		}

		/// <summary>
		/// QW, QK and WG fill a trailer: the inner object gets the header, the trailer and the
		/// count, then the trailer gets this class's own value through doc.n.
		/// </summary>
		public override void QW(Bgd seg, Bgd doc, int count) {
			if (EDIComp != null) {
				EDIComp.QW(seg, doc, count);
			}
			doc.n(this.C());
		}

		public override void QK(Bgd seg, Bgd doc, int count) {
			if (EDIComp != null) {
				EDIComp.QK(seg, doc, count);
			}
			doc.n(base.S());
		}

		public override void WG(BKY node, Bgd seg, Bgd doc, int count) {
			if (EDIComp != null) {
				EDIComp.WG(node, seg, doc, count);
			}
			doc.n(this.i());
		}

		/// <summary>
		/// Clears counters, meta strings and parse state, but keeps EDIComp and the header holders;
		/// B clears those as well.
		/// </summary>
		public override void JG() {
			base.JG();
			groupName = "";
			interchangeMeta = "";
			transactionMeta = "";
			groupMeta = "";
			segmentCount = 0;
			setCount = 0;
			groupCount = 0;
			hasDelimiters = false;
			xmlOut = true;
			checkISA = true;
			commentMode = 0;
			prefixNamespace = false;
			validating = false;
			outBlock = null;
			errMsg = null;
			parser = null;
			state = StateEnvelope;
			skipDepth = 0;
		}

		/// <summary>
		/// Replaces the inner object. Only kinds 0 and 1 get the fe(w()) setting, and kind 0 also
		/// takes the current xmlOut and checkISA, so o and V must be called before Bo to affect it.
		/// An unknown kind, such as -1, leaves no inner object.
		/// </summary>
		public void Bo(int kind) {
			if (kind == 0) {
				EDIComp = new BKo(xmlOut);
				EDIComp.fe(this.w());
				BKo te = (BKo)EDIComp;
				te.Y(false);
				te.o(checkISA);
			}
			else if (kind == 7) {
				EDIComp = new Bxv();
			}
			else if (kind == 1) {
				EDIComp = new Bxr();
				EDIComp.fe(this.w());
			}
			else if (kind == 3) {
				EDIComp = new BKf();
			}
			else if (kind == 4) {
				EDIComp = new BKq();
			}
			else if (kind == 5) {
				EDIComp = new BLt();
			}
			else {
				EDIComp = null;
			}
		}

		/// <summary>
		/// Exceptions thrown from the callbacks (ewr 1014) are not caught here. On a type error,
		/// the message goes into err[0] only when an array of length at least one is given.
		/// </summary>
		public Bgd S(string s, string[] err) {
			outBlock = null;
			errMsg = null;

			ParseXML(s);
			if (errMsg != null) {
				if ((err != null) && (err.Length > 0)) {
					err[0] = errMsg;
				}

				return null;
			}

			return outBlock;
		}

		/// <summary>
		/// Writes one block as XML into sb; name is appended after tags as a separator. Envelope
		/// elements that take the Meta branches are left open, because only Meta is closed at the
		/// end.
		/// </summary>
		public void t(Bgd blk, string name, bool byPos, bool dataValues, System.Text.StringBuilder sb) {
			bool isMeta = false;
			string iName = blk.S();
			string tmpName = iName;

			// These names get only a bare open tag, with no fields and no close tag.
			if (j(iName) || this.L(iName)) {
				sb.Append('<');
				sb.Append(iName);
				sb.Append('>');
			}
			else if (this.M(iName)) {
				// Closes the transaction-set wrapper left open by the w(iName) branch before
				// opening the next element.
				if (groupName.Length > 0) {
					sb.Append("</");
					sb.Append(groupName);
					sb.Append('>');
					sb.Append(name);
				}
				groupName = "";
				sb.Append('<');
				sb.Append(iName);
				sb.Append('>');
			}
			else {
				if (C(iName)) {
					sb.Append('<');
					sb.Append(iName);
					CreateOpenningTag(sb);
					if (!BLw.n(this.M())) {
						sb.Append(" xmlns=\"");
						sb.Append(this.M());
						sb.Append("\"");
					}
					sb.Append(" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");

					// When the inner object's JZ() is false, only the root open tag is written,
					// with no Meta or fields.
					if ((EDIComp != null) && (!EDIComp.JZ())) {
						return;
					}
					sb.Append(name);

					// Add Meta element
					sb.Append('<');
					sb.Append("Meta");
					sb.Append('>');
					sb.Append(name);
					isMeta = true;
				}
				else if (this.Y(iName)) {
					sb.Append('<');
					sb.Append(iName);
					sb.Append('>');
					sb.Append(name);

					sb.Append('<');
					sb.Append("Meta");
					sb.Append('>');
					sb.Append(name);
					isMeta = true;
				}
				else if (this.w(iName)) {
					sb.Append('<');
					sb.Append(iName);
					sb.Append('>');
					sb.Append(name);

					// The wrapper tag comes from the schema chain through FormTAG and is
					// "TX-NoSchema" when no entry has P() == 0; the next M(iName) element closes
					// it.
					groupName = FormTAG(blk.j());
					if (groupName.Length > 0) {
						sb.Append('<');
						sb.Append(groupName);
						sb.Append(" ");
						sb.Append("type");
						sb.Append("=\"");
						sb.Append("TransactionSet");
						sb.Append("\">");
						sb.Append(name);
					}

					sb.Append('<');
					sb.Append("Meta");
					sb.Append('>');
					sb.Append(name);
					isMeta = true;
				}
				else {  // including segment-envelope-body
					BKC ref1 = blk.j();
					if ((ref1 != null) && (commentMode == 1)) {
						CreateComment(ref1.q(), name, sb);
					}

					// If the tag differs from iName and there is no SegmentName, iName is passed
					// to blk.k so the block keeps it.
					tmpName = BLw.j(iName, 'S');
					if (BLw.n(blk.M()) && (!tmpName.Equals(iName))) {
						blk.k(iName);
					}

					// format segment element
					sb.Append('<');
					sb.Append(tmpName);
					sb.Append(" ");
					sb.Append("type");
					sb.Append("=\"");
					sb.Append("Segment");
					sb.Append("\"");

					if (!BLw.n(blk.M())) {
						sb.Append(" ");
						sb.Append("SegmentName");
						sb.Append("=\"");
						sb.Append(blk.M());
						sb.Append("\"");
					}

					if ((ref1 != null) && (commentMode == 0)) {
						CreateCoDesc(ref1.q(), sb);
					}
					sb.Append('>');
					sb.Append(name);
				}

				// Print out the element, composite and child tags below
				string[] rp = new string[1];

				// byPos picks the k()/BA() counts, otherwise i()/BB().
				int num = byPos ? blk.k() : blk.i();
				for (int pos1 = 0; pos1 < num; pos1++) {
					Bdh blkList = blk.q(pos1);
					int numSeg = byPos ? blkList.BA() : blkList.BB();
					// A count of zero still writes one entry with index -1, so an empty field
					// keeps its element.
					if (blkList.Bo()) {
						if (numSeg > 0) {
							for (int pos2 = 0; pos2 < numSeg; pos2++) {
								composite(sb, blkList, pos2, name, rp, byPos, dataValues);
							}
						}
						else
							composite(sb, blkList, -1, name, rp, byPos, dataValues);
					}
					else {
						if (numSeg > 0) {
							for (int pos2 = 0; pos2 < numSeg; pos2++) {
								child(sb, blkList, pos2, name, rp, dataValues);
							}
						}
						else
							child(sb, blkList, -1, name, rp, dataValues);
					}
				}

				// print end tag
				if (isMeta) {
					sb.Append("</");
					sb.Append("Meta");
					sb.Append('>');
				}
				else {
					sb.Append("</");
					sb.Append(tmpName);
					sb.Append('>');
				}
			}
		}

		/// <summary>
		/// Always clears trailerSeg, so a held trailer is used at most once. If none is held, or
		/// BLw.k rejects its name, a new block named segName is returned instead.
		/// </summary>
		private Bgd TakeSegment(string segName) {
			Bgd tmpb = trailerSeg;
			trailerSeg = null;
			if ((tmpb == null) || (!BLw.k(tmpb.S(), segName))) {
				tmpb = new Bgd();
				tmpb.n(segName);
			}
			return tmpb;
		}

		/// <summary>
		/// Default envelope names; ReadInterchange replaces them with the inner object's P() once
		/// the header kind is known.
		/// </summary>
		private void InitSegNames() {
			base.k = new string[] { "Interchange", "FunctionalGroup", "TransactionSet", "/TransactionSet", "/FunctionalGroup", "/Interchange" };
		}

		/// <summary>
		/// Null or empty text writes nothing; otherwise the text is escaped by Y and followed by
		/// name.
		/// </summary>
		private void CreateComment(string ref1, string name, System.Text.StringBuilder sb) {
			if ((ref1 == null) || (ref1.Length <= 0))
				return; // do nothing
			sb.Append("<!--");
			Y(ref1, sb);
			sb.Append("-->");
			sb.Append(name);
		}

		/// <summary>
		/// s4 arrives already escaped from the callers' buffers; only name is escaped here. With
		/// isData, s4 "01" and name "Yes" give
		/// &lt;Code&gt;01&lt;/Code&gt;&lt;Value&gt;Yes&lt;/Value&gt;, and empty parts give
		/// &lt;Code/&gt; or &lt;Value/&gt;. Without isData, s4 is written as is.
		/// </summary>
		private void CreateTAG(string s4, string name, bool isData, System.Text.StringBuilder sb) {
			if (commentMode == 1) {
				CreateComment(name, "", sb);
			}
			if (isData) {
				if ((s4 == null) || (s4.Length == 0)) {
					sb.Append("<");
					sb.Append("Code");
					sb.Append("/>");
				}
				else {
					sb.Append("<");
					sb.Append("Code");
					sb.Append(">");
					sb.Append(s4);
					sb.Append("</");
					sb.Append("Code");
					sb.Append(">");
				}
				if ((name == null) || (name.Length == 0)) {
					sb.Append("<");
					sb.Append("Value");
					sb.Append("/>");
				}
				else {
					sb.Append("<");
					sb.Append("Value");
					sb.Append(">");
					Y(name, sb);
					sb.Append("</");
					sb.Append("Value");
					sb.Append(">");
				}
			}
			else {
				sb.Append(s4);
			}
		}

		/// <summary>
		/// Null or empty desc writes no attribute.
		/// </summary>
		private void CreateCoDesc(string desc, System.Text.StringBuilder sb) {
			if ((desc == null) || (desc.Length <= 0))
				return; // do nothing
			sb.Append(" ");
			sb.Append("desc");
			sb.Append("=\"");
			Y(desc, sb);
			sb.Append("\"");
		}

		/// <summary>
		/// Builds a block from a parsed element; the reverse of t, composite and child.
		/// </summary>
		private Bgd SetBlock(eig tree) {
			Bgd blk = new Bgd();
			blk.n(FormTAG(tree.S()));	// remove namespace

			// A SegmentName attribute, when present, is passed to blk.n after the tag.
			string segn = tree.P("SegmentName");
			if (!BLw.n(segn))
				blk.n(segn);

			// Read element, composite and child elements
			Bdh blkList = null;
			string prevname = "";
			bool prevComp = false;
			bool isNew = true;
			for (eig subnode = tree.ff(); subnode != null; subnode = subnode.fe()) {
				Bdh blkL = null;
				string nodename = FormTAG(subnode.S());
				// A child counts as composite when its type is "Composite", or when it has
				// children other than exactly a Code, Value pair. So
				// <E><Code>01</Code><Value>Yes</Value></E> is simple and takes its value from
				// Code.
				bool comp = (BLw.a(subnode.P("type"), "Composite")) || ((subnode.fO() > 0) && !((subnode.fO() == 2) && ("Code".Equals(subnode.w(0).S())) && ("Value".Equals(subnode.w(1).S()))));
				bool nrep = BLw.a(subnode.P("repeat"), "false");
				isNew = true;

				// Adjacent children with the same tag and the same composite flag are added to one
				// list through Bg(); a repeat="false" attribute, written by composite or child,
				// forces a new list instead.
				if ((nrep == false) && (blkList != null) && prevname.Equals(nodename) && (prevComp == comp)) {
					blkL = blkList;
					blkL.Bg();
					isNew = false;
				}
				else {
					blkL = new Bdh();
					blkL.a(nodename);
					blkList = blkL;
					prevname = nodename;
					prevComp = comp;
				}

				if (comp) {
					for (int i = 0; i < subnode.fO(); i++) {
						eig subnode2 = subnode.w(i);
						Bdi blkItem = new Bdi();

						blkItem.w(FormTAG(subnode2.S()));

						bool comp2 = (BLw.a(subnode2.P("type"), "Composite")) || ((subnode2.fO() > 0) && !((subnode2.fO() == 2) && ("Code".Equals(subnode2.w(0).S())) && ("Value".Equals(subnode2.w(1).S()))));

						if (comp2) {
							for (int j = 0; j < subnode2.fO(); j++) {
								eig subnode3 = subnode2.w(j);
								Bdi childItem = new Bdi();

								childItem.w(FormTAG(subnode3.S()));
								childItem.n(subnode3.fr());

								blkItem.E(childItem);
							}
						}
						else if (!(subnode2.fO() > 0))
							blkItem.n(subnode2.fr());
						else
							blkItem.n(subnode2.w(0).fr());

						blkL.aa(blkItem);
					} // for
				}
				else {
					// For a simple field with a Code/Value pair, the first child (Code) holds the
					// value.
					if (!(subnode.fO() > 0))
						blkL.k(subnode.fr());
					else
						blkL.k(subnode.w(0).fr());
				}

				// A merged child already belongs to the previous list, so only new lists are
				// added.
				if (isNew)
					blk.wL(blkL);
			} // for

			return blk;
		}

		/// <summary>
		/// Writes one repetition of a composite field; num is -1 when the list has no repetitions
		/// and is otherwise passed to list.E before the counts are read.
		/// </summary>
		private void composite(System.Text.StringBuilder stb, Bdh list, int num, string name, string[] roldp, bool nodeByPos, bool dataValues) {
			Bxo ref1 = list.g();

			list.S(prefixNamespace);
			System.Text.StringBuilder tmpbuffer, tmpbuffer2;
			string cName = BLw.z(list.B());

			if ((ref1 != null) && (commentMode == 1)) {
				CreateComment(ref1.q(), name, stb);
			}

			stb.Append("<");
			stb.Append(cName);
			stb.Append(" ");
			stb.Append("type");
			stb.Append("=\"");
			stb.Append("Composite");
			stb.Append("\"");

			// The first entry of a list whose tag equals the previous list's tag gets
			// repeat="false", so SetBlock keeps the two lists apart.
			if (!BLw.k(roldp[0], cName)) {
				roldp[0] = cName;
			}
			else if ((num == -1) || (num == 0)) {
				stb.Append(" ");
				stb.Append("repeat");
				stb.Append("=\"");
				stb.Append("false");
				stb.Append("\"");
			}

			if ((ref1 != null) && (commentMode == 0)) {
				CreateCoDesc(ref1.q(), stb);
			}
			stb.Append(">");
			stb.Append(name);

			// get element data and insert close tag
			if (num != -1) {
				list.E(num);
			}
			int numClst = nodeByPos ? list.BV() : list.Bj();

			for (int pos1 = 0; pos1 < numClst; pos1++) {	// print out the element tag
				Bdi cList = list.B(pos1);
				cList.L(prefixNamespace);
				string tagName = BLw.z(cList.X());

				// Unnamed items are numbered from one, so the third item of "C001" becomes
				// "C001.3".
				if (!(tagName.Length > 0))
					tagName = cName + "." + (pos1 + 1).ToString();

				Bxo ref2 = cList.C();
				bool isComposite = (ref2 != null) && (ref2.aM());
				if ((ref2 != null) && (commentMode == 1)) {
					CreateComment(ref2.q(), name, stb);
				}

				stb.Append("<");
				stb.Append(tagName);

				if ((ref2 != null) && (commentMode == 0)) {
					CreateCoDesc(ref2.q(), stb);
				}
				if (isComposite) {
					stb.Append(" ");
					stb.Append("type");
					stb.Append("=\"");
					stb.Append("Composite");
					stb.Append("\"");
				}
				stb.Append(">");
				tmpbuffer = new System.Text.StringBuilder();

				// The escaped value is written as plain text unless CreateTAG takes over;
				// tmpbuffer is then nulled so the text is not written twice.
				if (!isComposite) {
					Y(cList.n(), tmpbuffer);
					if ((ref2 != null) && ((commentMode == 1) || dataValues)) {
						string sTmp = ((BNo)ref2).j(cList.n());
						if (((BNo)ref2).S()) {
							CreateTAG(tmpbuffer.ToString(), sTmp, dataValues, stb);
							tmpbuffer = null;
						}
					}
				}
				else {
					// Nested items, numbered the same way, for example "C001.3.2".
					int numCLst = nodeByPos ? cList.M() : cList.S();
					if (numCLst > 0)
						stb.Append(name);
					for (int pos2 = 0; pos2 < numCLst; pos2++) {	// message level
						Bdi clst = cList.M(pos2);
						clst.L(prefixNamespace);
						string tagName1 = BLw.z(clst.X());
						if (!(tagName1.Length > 0))
							tagName1 = tagName + "." + (pos2 + 1).ToString();

						BNo ref3 = (BNo)clst.C();
						if ((ref3 != null) && (commentMode == 1)) {
							CreateComment(ref3.q(), name, stb);
						}
						stb.Append("<");
						stb.Append(tagName1);

						if ((ref3 != null) && (commentMode == 0)) {
							CreateCoDesc(ref3.q(), stb);
						}
						stb.Append(">");

						tmpbuffer2 = new System.Text.StringBuilder();
						Y(clst.n(), tmpbuffer2);
						if ((ref3 != null) && ((commentMode == 1) || dataValues)) {
							string sTmp = ref3.j(clst.n());
							if (ref3.S()) {
								CreateTAG(tmpbuffer2.ToString(), sTmp, dataValues, stb);
								tmpbuffer2 = null;
							}
						}
						if (tmpbuffer2 != null)
							stb.Append(tmpbuffer2.ToString());

						stb.Append("</");
						stb.Append(tagName1);
						stb.Append(">");
						stb.Append(name);
					}
				}
				if (tmpbuffer != null)
					stb.Append(tmpbuffer.ToString());

				stb.Append("</");
				stb.Append(tagName);
				stb.Append(">");
				stb.Append(name);
			}

			stb.Append("</");
			stb.Append(cName);
			stb.Append(">");
			stb.Append(name);
		}

		/// <summary>
		/// Writes one repetition of a simple field, using the same repeat="false" rule as
		/// composite.
		/// </summary>
		private void child(System.Text.StringBuilder stb, Bdh list, int num, string name, string[] roldp, bool dataValues) {
			if (num != -1) {
				list.E(num);
			}
			BNo ref1 = (BNo)list.g();
			if ((ref1 != null) && (commentMode == 1)) {
				CreateComment(ref1.q(), name, stb);
			}
			list.S(prefixNamespace);
			string cName = BLw.z(list.B());

			stb.Append("<");
			stb.Append(cName);

			if (!cName.Equals(roldp[0])) {
				roldp[0] = cName;
			}
			else if ((num == -1) || (num == 0)) {
				stb.Append(" ");
				stb.Append("repeat");
				stb.Append("=\"");
				stb.Append("false");
				stb.Append("\"");
			}

			if ((ref1 != null) && (commentMode == 0)) {
				CreateCoDesc(ref1.q(), stb);
			}
			System.Text.StringBuilder tmpbuffer2 = new System.Text.StringBuilder();
			Y(list.q(), tmpbuffer2);
			// Empty value: a data-value field with S() true gets an empty Code/Value pair;
			// otherwise the tag self-closes, with xsi:nil="true" when E() is true and M() is
			// positive.
			if (!(tmpbuffer2.Length > 0)) {
				if (dataValues && (ref1 != null) && ref1.S()) {
					stb.Append(">");
					CreateTAG("", "", dataValues, stb);
					stb.Append("</");
					stb.Append(cName);
					stb.Append(">");
				}
				else {
					stb.Append(((ref1 != null) && ref1.E() && (ref1.M() > 0)) ? " xsi:nil=\"true\"/>" : "/>");
				}
			}
			else {
				stb.Append(">");

				// Composite references (aM() true) skip the Code/Value form here.
				if ((ref1 != null) && ((commentMode == 1) || dataValues) && !ref1.aM()) {
					BNo na = ref1;
					string sTmp = na.j(list.q());
					if (na.S()) {
						CreateTAG(tmpbuffer2.ToString(), sTmp, dataValues, stb);
						tmpbuffer2 = null;
					}
				}
				if (tmpbuffer2 != null)
					stb.Append(tmpbuffer2.ToString());

				stb.Append("</");
				stb.Append(cName);
				stb.Append(">");
			}
			stb.Append(name);
		}

		/// <summary>
		/// Writes nothing when delimAttrib is off, when B() is null, or when its L() is true.
		/// </summary>
		private void CreateOpenningTag(System.Text.StringBuilder stb) {
			if (!delimAttrib)
				return;
			Bxa DL = B();
			if ((DL != null) && (DL.L() == false)) {
				// Inner kinds reporting Jd() 0 or 7 write a space in this position; a zero sub
				// character also becomes a space, so the positions stay fixed.
				char CC = ((EDIComp.Jd() == 0) || (EDIComp.Jd() == 7)) ? ' ' : DL.n();
				char sub = DL.S();
				if (sub == 0)
					sub = ' ';
				// The result always has five characters, or six when V() is nonzero, which meets
				// the five-character minimum that AU checks when reading it back.
				string del = DL.g().ToString() + DL.t().ToString() + "." + CC.ToString() + sub.ToString();
				char rep = DL.V();
				if (rep != 0)
					del += rep.ToString();

				stb.Append(" ");
				stb.Append("Delimiters");
				stb.Append("=\"");
				Y(del, stb);
				stb.Append("\"");
			}
		}

		/// <summary>
		/// Walks the chain through V() to the first entry whose P() is 0.
		/// </summary>
		private string FormTAG(BNf list) {
			for (; list != null; list = list.V()) {
				if (list.P() == 0)
					return Bm((BKY)list);
			}
			return "TX-NoSchema";
		}

		/// <summary>
		/// Only a colon after the first character counts as a prefix separator; with idx &gt; 0 the
		/// tail after it is taken through ewa.UM.
		/// </summary>
		private string FormTAG(string inName) {
			int idx = inName.IndexOf(':');
			if (idx > 0)
				return ewa.UM(inName, idx + 1);
			else
				return inName;
		}

		/// <summary>
		/// Escapes &lt;, &gt;, &amp;, quotes and characters 0x00 to 0x1F, copying unchanged runs as
		/// slices; "a&lt;b" becomes "a&amp;lt;b". If nothing needed escaping, the whole string is
		/// appended at once. A null s throws.
		/// </summary>
		public static void Y(string s, System.Text.StringBuilder sb) {
			int last = 0;
			int i = 0;
			int len = s.Length;

			for (i = 0; i < len; i++) {
				char c = s[i];
				if (c == '<') {
					if (i > last)
						sb.Append(ewa.Bl(s, last, i));
					sb.Append("&lt;");
					last = i + 1;
				}
				else if (c == '>') {
					if (i > last)
						sb.Append(ewa.Bl(s, last, i));
					sb.Append("&gt;");
					last = i + 1;
				}
				else if (c == '&') {
					if (i > last)
						sb.Append(ewa.Bl(s, last, i));
					sb.Append("&amp;");
					last = i + 1;
				}
				else if (c == '\'') {
					if (i > last)
						sb.Append(ewa.Bl(s, last, i));
					sb.Append("&apos;");
					last = i + 1;
				}
				else if (c == '"') {
					if (i > last)
						sb.Append(ewa.Bl(s, last, i));
					sb.Append("&quot;");
					last = i + 1;
				}
				else if (((c >= 0) && (c <= 0x1F))) {
					if (i > last)
						sb.Append(ewa.Bl(s, last, i));
					sb.Append("&#x" + ewa.Bx(c) + ";");
					last = i + 1;
				}
			}
			if (last == 0) {
				sb.Append(s);
			}
			else if (i > last)
				sb.Append(ewa.Bl(s, last, i));
		}

		public static string Bm(BKY msg) {
			return "TX-" + msg.M();
		}

		// ------------------------------  XML  Parsing --------------------------------

		private void ParseXML(string xmlInput) {
			if (parser == null) {
				parser = new eix(this, new System.Object());
				parser.Gl(true); // processNamespaces
				parser.GV(false); // processWhitespace
				parser.D(validating);
				parser.Gn(false);
			}

			parser.vd(xmlInput);
		}

		/// <summary>
		/// Start-element callback. Nested starts inside a segment only raise skipDepth.
		/// </summary>
		public void AU(string namespaceUri, string name, string qName, bool isEmpty) {
			if (state == StateSegment) {
				skipDepth++;
				return;
			}

			switch (state) {
				case StateEnvelope: {
						name = FormTAG(name);
						if (name.Equals("Interchange")) {
							hasDelimiters = false;

							string del = parser.Gw("Delimiters");
							// A Delimiters attribute of at least 8 - 3 = 5 characters is prefixed
							// with "UNA", read into B() by Bxr.g and applied through fy.
							if (del.Length >= 8 - "UNA".Length) {	// read delimiters
								Bxa dl = B();
								Bxr.g("UNA" + del, dl);
								fy(dl);
								hasDelimiters = true;
							}

							// With an inner object whose JZ() is false, the interchange is read
							// without a meta tree; otherwise interchangeMeta is used when set. If
							// neither applies, an inline Meta element handled in Ad supplies the
							// header.
							bool isWrap2 = ((EDIComp != null) && (!EDIComp.JZ()));
							if (isWrap2 || (interchangeMeta.Length > 0)) {
								eig inTree2 = null;
								if (!isWrap2)
									inTree2 = ParseDocument(interchangeMeta, validating);

								ReadInterchange(inTree2, isWrap2);
								if (inTree2 != null)
									inTree2.fh();
							}
						}
						else if ((groupMeta.Length > 0) && (name.Equals("FunctionalGroup"))) {
							eig prevnodeh = ParseDocument(groupMeta, validating);

							CheckFGMeta(prevnodeh);
							prevnodeh.fh();
						}
						else if ((transactionMeta.Length > 0) && BLw.a(parser.Gw("type"), "TransactionSet")) {	// transaction level
							eig prevnodeh = ParseDocument(transactionMeta, validating);

							CheckSetMeta(prevnodeh, parser.hj());
							prevnodeh.fh();
							state = StateTransactionSet;
						}
						// Envelope handling ends here; only StateTransactionSet falls through to
						// the type check.
						return;
					}
				case StateTransactionSet: {
						break;
					}
				default: {
						return;
					}
			}

			string type = parser.Gw("type");
			// The raw name, without prefix stripping, is tested here; loop wrappers leave the
			// state unchanged, so their child segments are still picked up.
			if ((type.Length == 0) && name.Contains("Loop")) {
				type = "Loop";
			}
			if (BLw.a(type, "Loop"))
				return;

			// A missing type that is not a loop is treated as a segment; any other type records
			// errMsg and keeps the state.
			if ((type.Length > 0) && !BLw.a(type, "Segment")) {
				errMsg = "Invalid type value (" + type + "), it must be TransactionSet, Loop, or Segment.";
			}
			else {
				state = StateSegment;
				skipDepth = 0;
			}
		}

		/// <summary>
		/// End-element callback. The post-decrement leaves skipDepth at -1 when the segment itself
		/// closes; AU resets it to 0 on the next segment.
		/// </summary>
		public void Ad(string namespaceUri, string name, string qName, bool isEmpty) {
			if (state == StateSegment && skipDepth-- > 0)
				return;

			Bgd newdoc;

			switch (state) {
				case StateEnvelope: {
						name = FormTAG(name);
						// The Meta element's parent decides what it holds: an interchange, group
						// or set header, or else a plain segment.
						if (BLw.a(name, "Meta")) {
							eig parent = parser.hj().fv();
							if (parent != null) {
								string metaRoot = FormTAG(parent.S());
								if (metaRoot.Equals("Interchange")) {
									ReadInterchange(parser.hj(), (EDIComp != null) && !EDIComp.JZ());
								}
								else if (metaRoot.Equals("FunctionalGroup")) {
									CheckFGMeta(parser.hj());
								}
								else if (BLw.a(parent.P("type"), "TransactionSet")) {
									CheckSetMeta(parser.hj(), parent);
									state = StateTransactionSet;
								}
								else {
									outBlock = SetBlock(parser.hj());
								}
							}
							else {
								outBlock = SetBlock(parser.hj());
							}
							parser.GB(true);
						}
						else if (BLw.a(parser.hj().P("type"), "Segment")) {
							newdoc = SetBlock(parser.hj());
							if (name.Equals(base.S()) || name.Equals(this.C())) {
								trailerSeg = newdoc;
							}
							else if ((EDIComp != null) && (EDIComp.Jd() == 0) && name.Equals("TA1")) {
								outBlock = newdoc;
							}
							else
								throw new ewr(1014, "Invalid input: Document contains incomplete segments.");
						}
						else if (name.Equals("TransactionSet")) {
							parser.GB(true);	// PopPath();
						}
						else if (name.Equals("FunctionalGroup")) {
							outBlock = TakeSegment(base.S());
							EDIComp.QK(grpSeg, outBlock, setCount);

							parser.GB(true);
							grpSeg = null;
						}
						else if (name.Equals("Interchange")) {
							outBlock = TakeSegment(this.C());
							// The interchange trailer is counted by groups, or by sets when no
							// group was read.
							EDIComp.QW(rootSeg, outBlock, groupCount == 0 ? setCount : groupCount);

							parser.GB(true);
							rootSeg = null;
						}
						break;
					}
				case StateTransactionSet: {
						if (BLw.a(parser.hj().P("type"), "TransactionSet")) {
							outBlock = TakeSegment(this.i());
							// Passes the body segment count plus 2, so three body segments give 5.
							EDIComp.WG(null, setSeg, outBlock, segmentCount + 2);

							state = StateEnvelope;
							setSeg = null;
						}
						parser.GB(true);	// PopPath();

						break;
					}
				case StateSegment: {
						newdoc = SetBlock(parser.hj());
						string newName = newdoc.S();
						// Trailer names are held for TakeSegment and are not counted.
						if (newName.Equals(this.i()) || newName.Equals(base.S()) || newName.Equals(this.C())) {
							trailerSeg = newdoc;
						}
						else {
							outBlock = newdoc;
							segmentCount++;
						}
						state = StateTransactionSet;
						parser.GB(true);

						break;
					}
			}
		}

		/// <summary>
		/// The remaining callbacks do nothing; values are read from the parser.hj() trees in Ad
		/// instead.
		/// </summary>
		public void Oe(string data) {
		}

		public void OT(string data) {
		}

		public void Ol(string data) {
		}

		public void FireError(int code, string message) {
		}

		public void QG(string message, string[] args) {
		}

		public void ON(string data) {
		}

		public void OO(string data) {
		}

		public void Om(string data) {
		}

		public void Qr(string name, string value) {
		}

		public void Qd(string name, string value) {
		}

		/// <summary>
		/// Picks the inner kind from the first header tag and builds rootSeg. Each unwrapped
		/// interchange creates a new inner object through Bo.
		/// </summary>
		private void ReadInterchange(eig meta, bool isWrapped) {
			if (!isWrapped && (meta != null)) {
				string headerTag = "";
				eig firstChild = meta.w(0);
				if (firstChild == null) {
					// A header without child elements is accepted only under inner kind 5, which
					// takes "FHS" as its tag.
					if ((EDIComp != null) && (EDIComp.Jd() == 5))
						headerTag = "FHS";
					else
						throw new ewr(1014, "Invalid input: Document contains incomplete segments.");
				}
				else {
					headerTag = FormTAG(firstChild.S());
				}

				if (headerTag.StartsWith("ISA", StringComparison.Ordinal)) {
					Bo(0);
					base.k = EDIComp.P();
					// Delimiters read from the attribute are copied, with slot a cleared, before
					// they are applied.
					if (hasDelimiters) {
						Bxa dl = new Bxa();
						dl.TU(B());
						dl.a('\0');
						fy(dl);
					}
				}
				else if (headerTag.StartsWith("DXS", StringComparison.Ordinal)) {
					Bo(7);
					base.k = EDIComp.P();
					if (hasDelimiters) {
						Bxa dl = new Bxa();
						dl.TU(B());
						dl.a('\0');
						fy(dl);
					}
				}
				else if (headerTag.StartsWith("UNB", StringComparison.Ordinal)) {
					Bo(1);
					base.k = EDIComp.P();
				}
				else if (headerTag.StartsWith("STX", StringComparison.Ordinal)) {
					Bo(3);
					base.k = EDIComp.P();
				}
				else if (headerTag.StartsWith("FHS", StringComparison.Ordinal)) {
					Bo(5);
					base.k = EDIComp.P();
				}
				else {
					Bo(-1);
				}

				// Unknown tags, or a tag that does not match the inner object's g(), leave no
				// header and no counters reset.
				if ((EDIComp == null) || !headerTag.StartsWith(EDIComp.g(), StringComparison.Ordinal))
					return;
			}
			else if (isWrapped) {
				base.k = EDIComp.P();
			}
			else {
				return;
			}

			// When wrapped, there is no meta tree, so the header starts as an empty block.
			rootSeg = (meta == null) ? new Bgd() : SetBlock(meta);
			rootSeg.n(EDIComp.g());
			trailerSeg = null;

			// For Bxr, the second item of the first composite field sets the version, unless
			// ewa.lP rejects it.
			if (EDIComp is Bxr) {
				Bdh firstField = rootSeg.q(0);
				if ((firstField != null) && firstField.Bo()) {
					string version = firstField.B(1).n();
					if (!ewa.lP(version)) {
						((Bxr)EDIComp).n(BLw.g(version));
					}
				}
			}

			segmentCount = setCount = groupCount = 0;
			outBlock = rootSeg;
		}

		/// <summary>
		/// A group needs an interchange header first; if the tag does not start with the inner
		/// object's t(), the meta is ignored without an error.
		/// </summary>
		private void CheckFGMeta(eig meta) {
			if (rootSeg == null) {
				throw new ewr(1014, "Invalid input: Document contains incomplete segments.");
			}
			if (meta != null) {
				eig firstChild = meta.w(0);
				if (firstChild == null) {
					throw new ewr(1014, "Invalid input: Document contains incomplete segments.");
				}
				string headerTag = FormTAG(firstChild.S());
				if ((EDIComp != null) && headerTag.StartsWith(EDIComp.t(), StringComparison.Ordinal)) {
					grpSeg = SetBlock(meta);
					grpSeg.n(EDIComp.t());
					trailerSeg = null;
					groupCount++;
					setCount = segmentCount = 0;
					outBlock = grpSeg;
				}
			}
		}

		private void CheckSetMeta(eig meta, eig node) {
			if (rootSeg == null) {
				throw new ewr(1014, "Invalid input: Document contains incomplete segments.");
			}
			// With no group header accepted, a set nested under any FunctionalGroup element is
			// rejected.
			if ((grpSeg == null) && (node != null)) {
				do {
					if ("FunctionalGroup".Equals(FormTAG(node.S()))) {
						throw new ewr(1014, "Invalid input: Document contains incomplete segments.");
					}
					node = node.fv();
				} while (node != null);
			}
			if ((EDIComp != null) && (meta != null)) {
				setSeg = SetBlock(meta);
				setSeg.n(EDIComp.L());
				trailerSeg = null;
				setCount++;
				segmentCount = 0;
				outBlock = setSeg;
			}
		}

		/// <summary>
		/// Uses a separate reader with no handler; callers release the returned tree through fh()
		/// after use.
		/// </summary>
		private static eig ParseDocument(string xml, bool validate) {
			eix reader = new eix(null, new System.Object());
			reader.Gl(true);
			reader.GV(false);
			reader.D(validate);
			reader.vd(xml);
			return reader.Gc("/[1]");
		}
	}
}
