/*
 * Turns an XML-style spec document into a JxS tree. Each of the three public entry points runs an
 * oB parser, either on a file path (asynchronously) or on a stream (synchronously or
 * asynchronously), and then hands the root element left in gjp to BuildSpec. BuildSpec and
 * ParseLoop recurse through ParseNode. Segments and composites hold their element descriptors, and
 * relVal children become relation rules. Every value comes from a named attribute through
 * GetAttribute.
 */
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace alviVia
{
	using ibe220I;
	using ibe220O;
	sealed class JPL : Jqr
	{
		public async Task<JxS> X(string specFile) {
			oB fileParser = new oB(null, new object());
			await fileParser.iN(specFile);
			return BuildSpec(fileParser.gjp);
		}

		public JxS w(JaJ stream) {
			oB fileParser = new oB(null, new object());
			fileParser.iM(stream);
			return BuildSpec(fileParser.gjp);
		}

		public async Task<JxS> n(JaJ stream) {
			oB fileParser = new oB(null, new object());
			await fileParser.iD(stream);
			return BuildSpec(fileParser.gjp);
		}

		/// <summary>
		/// Copies four header attributes onto the spec, then walks the root's children in document
		/// order through the z/fk sibling links.
		/// </summary>
		private JxS BuildSpec(oJ edifactSpecElem) {
			JxS spec = new JxS();

			spec.S(GetAttribute(edifactSpecElem, "name"));
			spec.j(GetAttribute(edifactSpecElem, "docType"));
			spec.Y(GetAttribute(edifactSpecElem, "specName"));
			spec.w(GetAttribute(edifactSpecElem, "version"));

			// ParseNode returns null for any tag other than seg or loop, and that null is still
			// passed to H.
			for (oJ t = edifactSpecElem.z(); t != null; t = t.fk()) {
				spec.H(ParseNode(t));
			}
			return spec;
		}

		private Jth ParseNode(oJ elem) {
			string tag = elem.L();
			if ("seg".Equals(tag)) {
				return this.ParseSegment(elem);
			} else if ("loop".Equals(tag)) {
				return this.ParseLoop(elem);
			} else {
				return null;
			}
		}

		private Jth ParseSegment(oJ segElem) {
			JxN seg = new JxN();
			seg.S(GetAttribute(segElem, "name"));
			seg.lA(GetAttribute(segElem, "tag"));
			seg.g(GetIntAttribute(segElem, "minOccurs"));
			seg.M(GetIntAttribute(segElem, "maxOccurs"));

			// relVal children become relation rules; every other child goes through ParseElement,
			// which gives null for tags other than sde and cde.
			for (oJ t = segElem.z(); t != null; t = t.fk()) {
				if ("relVal".Equals(t.L())) {
					seg.lI(ParseRelation(t));
				} else {
					seg.lK(this.ParseElement(t));
				}
			}
			return seg;
		}

		private JtN ParseRelation(oJ elem) {
			JtN rVal = new JtN();
			rVal.n(GetIntAttribute(elem, "valType"));
			string qual = GetAttribute(elem, "qualifier");
			// An absent or empty qualifier is skipped, so only the subjects are added.
			if (qual != null && qual.Length > 0) rVal.j(qual);

			string subjs = GetAttribute(elem, "subjects");
			// The subjects list is split on commas, and each token is added in order; for example
			// "a,b" adds a, then b.
			Jow tok = new Jow(subjs, ",");
			while (tok.j()) rVal.j(tok.F());

			return rVal;
		}

		private Jwu ParseElement(oJ elem) {
			string tag = elem.L();
			if ("sde".Equals(tag)) {
				return this.ParseSimpleElement(elem);
			} else if ("cde".Equals(tag)) {
				return ParseComposite(elem);
			} else {
				return null;
			}
		}

		private Jtu ParseSimpleElement(oJ elem) {
			Jtu desc = new Jtu();
			desc.V(GetAttribute(elem, "name"));
			desc.lQ(GetIntAttribute(elem, "type"));
			desc.o(GetIntAttribute(elem, "minOccurs"));
			desc.B(GetIntAttribute(elem, "maxOccurs"));
			desc.lW(GetIntAttribute(elem, "minLen"));
			desc.lA(GetIntAttribute(elem, "maxLen"));
			desc.lm(GetAttribute(elem, "enum"));
			return desc;
		}

		private JJr ParseComposite(oJ elem) {
			JJr comp = new JJr();
			comp.V(GetAttribute(elem, "name"));
			comp.o(GetIntAttribute(elem, "minOccurs"));
			comp.B(GetIntAttribute(elem, "maxOccurs"));

			// Inside a composite, every child that is not relVal is read as a simple element,
			// whatever its tag.
			for (oJ t = elem.z(); t != null; t = t.fk()) {
				if ("relVal".Equals(t.L())) {
					comp.n(ParseRelation(t));
				} else {
					comp.w(this.ParseSimpleElement(t));
				}
			}
			return comp;
		}

		private Jth ParseLoop(oJ loopElem) {
			Jti group = new Jti();
			group.S(GetAttribute(loopElem, "name"));
			group.g(GetIntAttribute(loopElem, "minOccurs"));
			group.M(GetIntAttribute(loopElem, "maxOccurs"));

			for (oJ t = loopElem.z(); t != null; t = t.fk()) {
				group.H(ParseNode(t));
			}
			return group;
		}

		/// <summary>
		/// Scans the element's attribute list in order and returns the value of the first attribute
		/// whose name matches exactly, or null when none matches.
		/// </summary>
		private string GetAttribute(oJ elem, string attrName) {
			Joi attrs = elem.gir;
			for (int n = 0; n < attrs.Count; ++n) {
				qv attr = (qv)attrs[n];
				if (attr.j().Equals(attrName)) {
					return attr.n();
				}
			}
			return null;
		}

		private int GetIntAttribute(oJ elem, string attrName) {
			// A missing attribute passes null to Jwq.w.
			return Jwq.w(GetAttribute(elem, attrName));
		}
	}
}
