/*
 * Builds a JxS segment/loop tree from the spec file read by JPh. IO labels the spec X12 or EFACT
 * from the type code and copies service and sender, then adds the root segment. Each block turns
 * into a segment whose fields come from the record with the same tag; a block with children is
 * wrapped in a group. One names table is shared by every name this instance builds.
 */
using System;
using System.Collections;

namespace alviVia
{
	using ibe220I;
	using ibe220O;
	sealed class JPS : Jqr
	{
		public JxS IO(string part) {
			JPK ast = JPh.S(part);
			JxS edifactSpec = new JxS();
			switch (ast.a()) {
				case 1 :
					edifactSpec.Y("EFACT");
					break;
				case 0 :
					edifactSpec.Y("X12");
					break;
			}
			edifactSpec.j(ast.k());
			edifactSpec.w(ast.P());

			edifactSpec.S(edifactSpec.H() + "_" + edifactSpec.D() + "_" + edifactSpec.i());

			this.AddRootSegment(edifactSpec, ast, ast.D());
			return edifactSpec;
		}

		/// <summary>
		/// The root segment and all of its child blocks are added as siblings under the same
		/// parent; the root is not wrapped in a group. A tag with no record definition throws.
		/// </summary>
		private void AddRootSegment(Jth parent, JPK spec, JPu seg) {
			JxN xSeg = new JxN();
			xSeg.S(Jwq.w(this.names, seg.E(), false));
			xSeg.lA(seg.E());
			xSeg.g(seg.X());
			xSeg.M(seg.w());

			JPC segment = spec.o(seg.E());
			if (segment == null) {
				throw Jwq.dY("Could not find segment " + seg.E());
			}
			AddFields(xSeg, segment);

			parent.H(xSeg);

			// The final block is added after the loop with the same AddBlock call, so every block
			// is added in its order.
			Joi blocks = seg.V();
			int n = 0;
			for (; n < blocks.Count-1; ++n) {
				JPu block = (JPu)blocks[n];
				this.AddBlock(parent, spec, block);
			}

			JPu lastBlock = (JPu)blocks[n];
			this.AddBlock(parent, spec, lastBlock);
		}

		private void AddBlock(Jth parent, JPK spec, JPu block) {
			JxN xSeg = new JxN();
			xSeg.g(block.X());
			xSeg.M(block.w());
			xSeg.lA(block.E());
			xSeg.S(Jwq.w(this.names, block.E(), false));
			// A block with children becomes a group named from tag + "Loop" that takes the block's
			// occurrence range. The segment is then fixed at 1..1 inside it. For example, a block
			// with tag N1 and range 0..200 gives a 0..200 group whose first member is N1 at 1..1,
			// followed by the child blocks.
			if (block.o()) {
				Jti group = new Jti();
				group.S(Jwq.w(this.names, block.E() + "Loop", true));
				group.M(block.w());
				group.g(block.X());
				xSeg.g(1);
				xSeg.M(1);

				parent.H(group);
				// From here, the segment and its sub-blocks go into the group, not the original
				// parent.
				parent = group;
			}

			JPC segment = spec.o(block.E());
			if (segment == null) {
				throw Jwq.dY("Could not find segment " + block.E());
			}
			AddFields(xSeg, segment);

			parent.H(xSeg);

			if (block.o()) {
				Joi blocks = block.V();
				for (int i = 0; i < blocks.Count; ++i) {
					JPu subBlock = (JPu)blocks[i];
					AddBlock(parent, spec, subBlock);
				}
			}
		}

		private void AddFields(JxN seg, JPC recDef) {
			Joi fields = recDef.o();
			for (int n = 0; n < fields.Count; ++n) {
				JPN field = (JPN)fields[n];
				// Fields for which Jwq.w reports a match with "BOTSID" are left out of the
				// segment.
				if (Jwq.w("BOTSID", field.t())) continue;
				Jwu desc;
				if (field.M()) {
					desc = BuildComposite(field);
				} else {
					desc = BuildElement(field);
				}
				seg.lK(desc);
			}
		}

		private JJr BuildComposite(JPN composite) {
			JJr comp = new JJr();
			comp.V(CleanName(composite.t()));
			comp.o(ToMinOccurs(composite.w()));
			Joi elems = composite.B();
			for (int n = 0; n < elems.Count; ++n) {
				JPN elem = (JPN)elems[n];
				Jtu elemDesc = BuildElement(elem);
				// Each sub-element's cleaned name is replaced by one built from the composite's
				// name and its 1-based position.
				elemDesc.V(Jwq.M(comp.M(), n + 1));
				comp.w(elemDesc);
			}
			return comp;
		}

		private Jtu BuildElement(JPN f) {
			Jtu elem = new Jtu();
			elem.V(CleanName(f.t()));
			elem.lW(f.H());
			elem.lA(f.o());
			elem.lQ(Jwq.u(f.C()));
			elem.o(ToMinOccurs(f.w()));
			return elem;
		}

		private string CleanName(string name) {
			return name.Replace('#', '_');
		}

		/// <summary>
		/// Only the usage letter 'M' gives a minimum of 1; any other letter, such as 'C', gives 0.
		/// </summary>
		private int ToMinOccurs(char usage) {
			switch (usage) {
				case 'M': // mandatory
					return 1;
				default:
					return 0;
			}
		}

		/// <summary>
		/// One table shared by all the Jwq.w naming calls this instance makes.
		/// </summary>
		private Hashtable names = new Hashtable();
	}
}
