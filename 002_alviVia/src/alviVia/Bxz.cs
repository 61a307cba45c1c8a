/*
 * Translates segments between the segment model and a nested document of named elements, and
 * passes format-specific work to an inner data object that M chooses. Writing goes through Y. Y
 * keeps three first-in-container flags and a trailer flag across calls, so each group name is
 * emitted once and the groups close at the matching trailers. WriteComposite and
 * WriteSimpleElement emit the elements. Reading goes through X, which feeds text to the exh
 * parser. The parser's open, text and close callbacks (vA, vs, vc) push and pop BLP handlers,
 * whose state machine builds a Bgd and leaves it on a handler for X to collect. Both directions
 * use the same public name fields.
 */
using System;
using System.Text;
namespace alviVia
{
	/// <summary>
	/// This class represents a set of EDI data.
	/// </summary>
	internal sealed class Bxz : BLe, eNJ
	{
			// The root of the XML data.
		BLe rootData = null;
		/// <summary>
		/// Passed to the format-0 object when M creates it. i sets it, JG forces it to true, and
		/// the constructor leaves it true.
		/// </summary>
		private bool incoming;
		/// <summary>
		/// Handed to the format-0 object in M, so S must be called before M to take effect.
		/// </summary>
		private bool useLoops;
		/// <summary>
		/// Becomes true once vc applies delimiters read from a parsed document. JZ reports it and
		/// JG clears it.
		/// </summary>
		bool delimitersApplied;
		/// <summary>
		/// Passed to element.S and component.L before each name is read through BLw.z, so it
		/// affects every name that is written.
		/// </summary>
		private bool nameOption;
		/// <summary>
		/// Rebuilds the six attribute-style names from one prefix; for example, prefix "_" makes w
		/// "_meta" and T "_delimiters". A longer prefix first goes through ewa.Bl(prefix, 0, 1).
		/// The group names yzb, o and m keep their values. BLP compares incoming element names
		/// against these same fields, so a prefix used for writing must also be set when reading.
		/// </summary>
		public void n(string prefix)
		{
			if (prefix.Length > 1) prefix = ewa.Bl(prefix, 0, 1);
			this.w = prefix + "meta";
			x = prefix + "type";
			this.v = prefix + "desc";
			yzc = prefix + "value";
			yzd = prefix + "name";
			T = prefix + "delimiters";
		}
		/// <summary>
		/// Group element for TransactionSets.
		/// Defaults to "transactionsets".
		/// </summary>
		public string yzb = "transactionsets";
	
		/// <summary>
		/// Group element for FunctionalGroups. 
		/// Defaults to "functionalgroups".
		/// </summary>
		public string o = "functionalgroups";
	
		/// <summary>
		/// Group element for Segments. 
		/// Defaults to "segments". 
		/// </summary>
		public string m = "segments";
	
		/// <summary>
		/// Element name for meta-data elements. 
		/// Defaults to "meta".
		/// </summary>
		public string w = "meta";
	
		/// <summary>
		/// Element name for the type attribute added to some elements. 
		/// Defaults to "type".
		/// </summary>
		public string x = "type";
	
		/// <summary>
		/// Element name for the description attribute added to some elements. 
		/// Defaults to "desc".
		/// </summary>
		public string v = "desc";
	
		/// <summary>
		/// Element name for the value of a data element.
		/// Defaults to "value".
		/// </summary>
		public string yzc = "value";
	
		/// <summary>
		/// Element name for the segment name attribute. 
		/// Defaults to "name".
		/// </summary>
		public string yzd = "name";
	
		/// <summary>
		/// Element name for Delimiters element.  
		/// Defaults to "delimiters".
		/// </summary>
		public string T = "delimiters";
		/// <summary>
		/// Created anew by each JG call, with this object as its callback target. X drives it.
		/// </summary>
		exh parser = null;
		/// <summary>
		/// Holds the last description passed to FireError during one X call. X clears it first.
		/// </summary>
		string lastError = "";
		/// <summary>
		/// Each flag stays true until Y writes the first child of its container. It decides whether
		/// the group name is written before that child.
		/// </summary>
		private bool startFunctionalGroups = true;
		private bool startTransactionSets = true;
		private bool startSegments = true;
		/// <summary>
		/// The order matters. i(false) runs JG, which builds the parser and forces incoming to
		/// true; i then sets it to false, and the final assignment leaves it true. The root handler
		/// is its own pool owner, so every handler pushed later rents from and returns to its pool.
		/// </summary>
		public Bxz()
		{
			InitSegmentTypes();
			this.i(false);
			delimitersApplied = false;
			incoming = true;
			nameOption = false;
			rootHandler = new BLP();
			rootHandler.j(rootHandler, this);
			currentHandler = rootHandler;
		}
		/// <summary>
		/// Clears the EDI Data
		/// </summary>
		public void i(bool incomingDocument)
		{
			// The base reset runs first, then JG rebuilds the parser. incoming is set after JG
			// because JG overwrites it with true.
			base.Jf();
			JG();
			rootData = null;
			incoming = incomingDocument;
			useLoops = true;
			nameOption = false;
		}
		public void E(bool value)
		{
			incoming = value;
		}
		public void S(bool value)
		{
			useLoops = value;
		}
		/// <summary>
		/// Only a real change is applied, and it is copied onto the wrapped object if one exists.
		/// </summary>
		public override void fe(bool value)
		{
			if (!(value == base.w()))
			{
				base.fe(value);
				if (rootData != null)
				{
					rootData.fe(value);
				}
			}
		}
		public void j(bool value)
		{
			nameOption = value;
		}
		bool includeDescriptions = true;
		private bool trailerOpen = false;
		private BLP rootHandler = null;
		BLP currentHandler = null;
		public void a(bool value)
		{
			this.includeDescriptions = value;
		}
		public bool JZ()
		{
			return delimitersApplied;
		}
		public void F(int value)
		{
			// Only the object created by M(1) takes this value. The cast relies on Jd() returning
			// 1 for it; with any other wrapped object, or none, the call does nothing.
			if (rootData != null && rootData.Jd() == 1)
			{
				Bxr root = (Bxr)rootData;
				root.n(value);
			}
		}
		/// <summary>
		/// Falls back to 1 when there is no wrapped object or it is not format 1.
		/// </summary>
		public int ps()
		{
			if (rootData != null)
			{
				if (rootData.Jd() == 1)
				{
					Bxr root = (Bxr)rootData;
					return root.R();
				}
			}
			return 1;
		}
		#region BasicData Members
		/// <summary>
		/// The format code of this wrapper itself. M maps code 6 to no wrapped object.
		/// </summary>
		public override int Jd()
		{
			return 6;
		}
		/// <summary>
		/// Sets all five delimiter slots to '\0'. This format carries its delimiters in a separate
		/// value written by WriteDelimiters.
		/// </summary>
		public override void xh(Bxa delimiters)
		{
			delimiters.S('\0');
			delimiters.B('\0');
			delimiters.w('\0');
			delimiters.o('\0');
			delimiters.a('\0');
		}
		#endregion
		#region BasicData Proxy
		/// <summary>
		/// Each proxy here forwards to the wrapped object and returns an empty string when M has
		/// not set one.
		/// </summary>
		public override string xZ(Bgd segment)
		{
			if (rootData != null)
			{
				return rootData.xZ(segment);
			}
			else
			{
				return "";
			}
		}
		public override string fs(Bgd segment)
		{
			if (rootData != null)
			{
				return rootData.fs(segment);
			}
			else
			{
				return "";
			}
		}
		public override string fc(Bgd segment)
		{
			if (rootData != null)
			{
				return rootData.fc(segment);
			}
			else
			{
				return "";
			}
		}
		public override string fb(Bgd segment)
		{
			if (rootData != null)
			{
				return rootData.fb(segment);
			}
			else
			{
				return "";
			}

		}
		/// <summary>
		/// Unlike the string proxies above, falls back to the base result rather than an empty
		/// string.
		/// </summary>
		public override string JJ()
		{
			if (rootData != null)
			{
				return rootData.JJ();
			}
			else
			{
				return base.JJ();
			}
		}
		/// <summary>
		/// Sets the value on the wrapped object and on this one, so both report the same value.
		/// </summary>
		protected internal override void fl(string value)
		{
			if (rootData != null)
			{
				rootData.fl(value);
			}
			base.fl(value);
		}
		#endregion
		#region BasicData Proxy
		public override BKC fW(string name)
		{
			if (rootData != null) return rootData.fW(name); else return null;
		}
		public override string fN(Bgd segment)
		{
			if (rootData != null) return rootData.fN(segment); else return base.fN(segment);
		}
		public override bool Jp()
		{
			return (rootData != null) ? rootData.Jp() : base.Jp();
		}
		/// <summary>
		/// May return null. BLP calls j, L and M on this result while it classifies trailer names.
		/// </summary>
		public override BLe Jh()
		{
			return rootData;
		}
		public override void fA(Bgd segment)
		{
			if (rootData != null)
			{
				rootData.fA(segment);
			}
		}
		/// <summary>
		/// The reader argument is not used. The text is parsed through X with no error slot.
		/// </summary>
		public override Bgd Il(BLB reader, string data)
		{
			return X(data, null);
		}
		#endregion
		#region EDI format strings
		public override string Jx()
		{
			return "";
		}
		#endregion
		/// <summary>
		/// The wrapped object handles the segment first, then the name is overwritten with g(), so
		/// the wrapper's name wins. The five overrides below keep the same order, each with its own
		/// name source.
		/// </summary>
		public override void fQ(Bgd segment)
		{
			if (rootData != null)
			{
				rootData.fQ(segment);
			}
			segment.n(g());
		}
		public override void fK(Bgd segment)
		{
			if (rootData != null)
			{
				rootData.fK(segment);
			}
			segment.n(this.t());
		}
		public override void QQ(BKY context, string text, Bgd segment)
		{
			if (rootData != null)
			{
				rootData.QQ(context, text, segment);
			}
			segment.n(this.L());
		}
		/// <summary>
		/// Does nothing for this format, and no base call is made.
		/// </summary>
		public override void fI(Bgd segment)
		{
		}
		public override void QW(Bgd source, Bgd target, int count)
		{
			if (rootData != null)
			{
				rootData.QW(source, target, count);
			}
			target.n(this.C());
		}
		public override void QK(Bgd source, Bgd target, int count)
		{
			if (rootData != null)
			{
				rootData.QK(source, target, count);
			}
			target.n(this.S());
		}
		public override void WG(BKY context, Bgd source, Bgd target, int count)
		{
			if (rootData != null)
			{
				rootData.WG(context, source, target, count);
			}
			target.n(this.i());
		}
		/// <summary>
		/// Fully resets both directions. The three first-in-container flags return to true and a
		/// new exh parser is built, which drops any partly parsed input. Um calls this as well.
		/// </summary>
		public override void JG()
		{
			base.JG();
			delimitersApplied = false;
			incoming = true;
			useLoops = true;
			nameOption = false;
			startFunctionalGroups = true;
			startTransactionSets = true;
			startSegments = true;
			this.includeDescriptions = true;
			parser = new exh(this, new object());
			parser.w(true);
			parser.a(false);
		}
		/// <summary>
		/// Picks the wrapped format by code: 0, 1, 3, 4, 5 and 7 each create a different object,
		/// and any other code, such as 2 or 6, sets it to null. Format 0 reads incoming and
		/// useLoops at creation, so E and S must be called first.
		/// </summary>
		public void M(int format)
		{
			if (format == 0)
			{
				rootData = new BKo(incoming);
				rootData.fe(base.w());
				BKo data = (BKo)rootData;
				data.Y(false);
				data.o(useLoops);
			}
			else if (format == 7)
			{
				rootData = new Bxv();
			}
			else if (format == 1)
			{
				rootData = new Bxr();
				rootData.fe(base.w());
			}
			else if (format == 3)
			{
				rootData = new BKf();
			}
			else if (format == 4)
			{
				rootData = new BKq();
			}
			else if (format == 5)
			{
				rootData = new BLt();
			}
			else
			{
				rootData = null;
			}
		}
		/// <summary>
		/// Feeds the whole text to the parser, which calls vA, vs and vc as elements open, receive
		/// text and close. A finished segment is left in a handler's yzk. X takes it from the
		/// handler that is current after parsing and clears the slot, so the same segment is not
		/// returned twice. errors[0], if given, receives the last FireError description, or null.
		/// The result is null when no segment is pending there.
		/// </summary>
		public Bgd X(string data, string[] errors)
		{
			Bgd result = null;
			lastError = null;
			parser.RG(data);
			if (errors != null && errors.Length > 0)
				errors[0] = this.lastError;
			if (currentHandler.yzk != null)
			{
				result = currentHandler.yzk;
				currentHandler.yzk = null;
			}
			return result;
		}
		/// <summary>
		/// Writes one segment and appends the writer's text to output. State carries over between
		/// calls, so segments must arrive in document order. Trailer-type names only close open
		/// containers. Headers write a meta entry typed with the segment name. Every other segment
		/// becomes a Segment entry followed by its elements.
		/// </summary>
		public void Y(Bgd segment, bool allElements, bool resolveCodes, System.Text.StringBuilder output,
			exL writer)
		{
			string segmentName = segment.S();
			BKC segmentInfo = segment.j();
			// When j is true, all three flags reset; when L is true, only startSegments resets. If
			// trailerOpen is set, the first writer.k() call is skipped.
			if (j(segmentName) || L(segmentName))
			{
				if (L(segmentName))
				{
					if (!trailerOpen) writer.k();
					writer.V();
					startSegments = true;
				}
				if (j(segmentName))
				{
					if (!trailerOpen) writer.k();
					writer.V();
					startFunctionalGroups = true;
					startTransactionSets = true;
					startSegments = true;
				}
				output.Append(writer.g(true));
				return;
			}
			else if (M(segmentName))
			{
				startSegments = true;
				if (!trailerOpen) writer.k();
				writer.V();
				output.Append(writer.g(true));
			}
			else
			{
				// The outermost header clears trailerOpen and writes the delimiters after its
				// type.
				if (C(segmentName))
				{
					trailerOpen = false;
					writer.D();
					writer.M();
					writer.C(this.w);
					writer.M();
					writer.j(this.x, segmentName, 2);
					WriteDelimiters(writer);
				}
				else if (Y(segmentName))
				{
					// If segments were written since the last reset, writer.k() runs first. The o
					// group name is written only before the first such header.
					// startTransactionSets is set, so the next base.w header writes yzb.
					if (!startSegments)
					{
						writer.k();
					}
					startTransactionSets = true;
					if (startFunctionalGroups)
					{
						writer.C(this.o);
						writer.H();
					}
					startFunctionalGroups = false;
					writer.M();
					writer.C(this.w);
					writer.M();
					writer.j(this.x, segmentName, 2);
				}
				else if (base.w(segmentName))
				{
					startSegments = true;
					if (startTransactionSets)
					{
						writer.C(this.yzb);
						writer.H();
					}
					startTransactionSets = false;
					writer.M();
					writer.C(this.w);
					writer.M();
					writer.j(x, segmentName, 2);
				}
				else
				{
					// A segment accepted by the wrapped format's trailer checks is written under
					// its own name with trailerOpen set. Other segments go under the shared m
					// group, which is written only before the first of them.
					if (!(IsRootTrailer(segmentName)))
					{
						if (startSegments)
						{
							writer.C(this.m);
							writer.H();
						}
						startSegments = false;
						writer.M();
						writer.j(x, "Segment", 2);
						writer.j(this.yzd, segmentName, 2);
					}
					else
					{
						trailerOpen = true;
						writer.k();
						writer.C(segmentName);
						writer.M();
						writer.j(x, "Segment", 2);
					}
					if (segmentInfo != null && this.includeDescriptions)
						WriteDescription(segmentInfo.q(), output, writer);
				}
				// Shared across all elements of this segment, so each element's name can be
				// compared with the previous element's name.
				string[] lastName = new string[1];
				// allElements chooses between segment.k() and segment.i(). The same choice is made
				// for repetition and component counts.
				int count = (allElements) ? segment.k() : segment.i();
				for (int index = 0; index < count; index++)
				{
					Bdh element = segment.q(index);
					int repeats = (allElements) ? element.BA() : element.BB();
					if (element.Bo())
					{
						// With more than one repetition, the element name is written once as a
						// group and each repetition is written with inGroup true, so the name is
						// not repeated. For example, 3 repetitions give one group and entries 0 to
						// 2.
						if (repeats > 1)
						{
							element.S(this.nameOption);
							string groupName = BLw.z(element.B());
							writer.C(groupName);
							writer.H();
							for (int repetition = 0; repetition < repeats; repetition++)
							{
								WriteComposite(output, element, repetition, lastName, allElements, resolveCodes, true, writer);
							}
							writer.k();
						}
						else
						{
							WriteComposite(output, element, -1, lastName, allElements, resolveCodes, false, writer);
						}
					}
					else
					{
						if (repeats > 1)
						{
							element.S(this.nameOption);
							string groupName = BLw.z(element.B());
							writer.C(groupName);
							writer.H();
							for (int repetition = 0; repetition < repeats; repetition++)
							{
								WriteSimpleElement(output, element, repetition, lastName, resolveCodes, true, writer);
							}
							writer.k();
						}
						else
						{
							WriteSimpleElement(output, element, -1, lastName, resolveCodes, false, writer);
						}
					}
				}
				writer.V();
				output.Append(writer.g(true));
			}
		}
		/// <summary>
		/// The last three entries are the same names BLP gives to the segments it builds when a
		/// container closes.
		/// </summary>
		private void InitSegmentTypes()
		{
			base.k = new string[] { "Interchange", "FunctionalGroup", "TransactionSet", "/TransactionSet", "/FunctionalGroup", "/Interchange" };
		}
		/// <summary>
		/// True when the wrapped format's j, L or M accepts the name. With no wrapped object,
		/// nothing counts as a root trailer.
		/// </summary>
		private bool IsRootTrailer(string segmentName)
		{
			if (rootData != null)
			{
				return (rootData.j(segmentName) || rootData.L(segmentName)) || rootData.M(segmentName);
			}
			else
			{
				return false;
			}
		}
		private void WriteDescription(string description, System.Text.StringBuilder output, exL writer)
		{
			// A null or empty description writes nothing.
			if (description == null || !(description.Length > 0)) return;
			writer.j(this.v, description, 2);
		}
		/// <summary>
		/// Writes a composite element, or one repetition of it when repetition is 0 or more (-1
		/// means not repeated), selecting the repetition with element.E first. An unnamed component
		/// takes the element name and its 1-based position; for example, the third component of "E"
		/// becomes "E.3". A component whose definition's aM() is true is written as a nested
		/// composite, and its sub-components are named the same way.
		/// </summary>
		private void WriteComposite(System.Text.StringBuilder output, Bdh element, int repetition, string[] lastName, bool allElements, bool resolveCodes, bool inGroup, exL writer)
		{
			Bxo definition = element.g();
			System.Text.StringBuilder valueText = null;
			System.Text.StringBuilder subValueText = null;
			element.S(nameOption);
			string elementName = BLw.z(element.B());
			if (!inGroup)
				writer.C(elementName);
			writer.M();
			writer.j(x, "Composite", 2);
			// The repeat "false" marker is written only when the name equals the previous
			// element's name and this is the first or only repetition. For example, of two
			// adjacent elements with the same name, the second one gets the marker.
			if (!(BLw.k(lastName[0], elementName)))
			{
				lastName[0] = elementName;
			}
			else if (repetition == -1 || repetition == 0)
			{
				writer.j("repeat", "false", 2);
			}
			if (definition != null && includeDescriptions)
			{
				WriteDescription(definition.q(), output, writer);
			}
			if (!(repetition == -1))
			{
				element.E(repetition);
			}
			int componentCount = (allElements) ? element.BV() : element.Bj();
			for (int index = 0; index < componentCount; index++)
			{
				Bdi component = element.B(index);
				component.L(nameOption);
				string componentName = BLw.z(component.X());

				if (!(componentName.Length > 0))
				{
					componentName = elementName + "." + (index + 1).ToString();
				}
				Bxo componentDefinition = component.C();
				bool isComposite = (componentDefinition != null && componentDefinition.aM());
				writer.C(componentName);
				writer.M();
				if (componentDefinition != null && includeDescriptions)
				{
					WriteDescription(componentDefinition.q(), output, writer);
				}
				if (isComposite)
				{
					writer.j(x, "Composite", 2);
				}
				if (!isComposite)
				{
					valueText = new System.Text.StringBuilder();
					valueText.Append(component.n());
					// | binds tighter than &&, so this reads as definition present and
					// (descriptions or code resolution). Either way the value is written once:
					// here, after which valueText is nulled, or after the component's children.
					if (componentDefinition != null && includeDescriptions | resolveCodes)
					{
						string codeDescription = ((BNo)componentDefinition).j(component.n());
						if (!(BLw.n(codeDescription)))
						{
							writer.j(this.yzc, valueText.ToString(), 2);
							valueText = null;
						}
					}
				}
				else
				{
					valueText = null;
					// Each sub-component gets the same naming fallback and the same write-once
					// value handling as a simple component.
					for (int subCount = (allElements) ? component.M() : component.S(), subIndex = 0; subIndex < subCount; subIndex++)
					{
						Bdi subComponent = component.M(subIndex);
						subComponent.L(nameOption);
						string subName = BLw.z(subComponent.X());
						if (!(subName.Length > 0))
						{
							subName = componentName + "." + (subIndex + 1).ToString();
						}
						BNo subDefinition = (BNo)subComponent.C();
						writer.C(subName);
						writer.M();
						if (subDefinition != null && includeDescriptions)
						{
							WriteDescription(subDefinition.q(), output, writer);
						}
						subValueText = new System.Text.StringBuilder();
						subValueText.Append(subComponent.n());
						if (subDefinition != null && includeDescriptions | resolveCodes)
						{
							string subCodeDescription = subDefinition.j(subComponent.n());
							if (!(BLw.n(subCodeDescription)))
							{
								writer.j(this.yzc, subValueText.ToString(), 2);
								subValueText = null;
							}
						}
						if (subValueText != null)
						{
							writer.j(this.yzc, subValueText.ToString(), 2);
						}
						writer.V();
					}
				}
				// Still non-null only for a simple component whose value was not written in the
				// code-description branch.
				if (valueText != null)
				{
					writer.j(this.yzc, valueText.ToString(), 2);
				}
				writer.V();
			}
			writer.V();
		}
		/// <summary>
		/// Writes a simple element, or one repetition of it, selecting the repetition before the
		/// name and value are read. Its name shares the lastName check with WriteComposite.
		/// </summary>
		private void WriteSimpleElement(System.Text.StringBuilder output, Bdh element, int repetition, string[] lastName, bool resolveCodes, bool inGroup, exL writer)
		{
			if (!(repetition == -1))
			{
				element.E(repetition);
			}
			BNo definition = (BNo)element.g();
			element.S(nameOption);
			string elementName = BLw.z(element.B());
			if (!inGroup) writer.C(elementName);
			writer.M();
			if (!(elementName.Equals(lastName[0])))
			{
				lastName[0] = elementName;
			}
			else if (repetition == -1 || repetition == 0)
			{
				writer.j("repeat", "false", 2);
			}
			if (definition != null && includeDescriptions)
			{
				WriteDescription(definition.q(), output, writer);
			}
			System.Text.StringBuilder valueText = new System.Text.StringBuilder();
			valueText.Append(element.q());
			// An empty value is written as null with mode 5 when the definition's E() is true and
			// its M() is above 0. Otherwise it is written as an empty string with mode 2.
			if (!(valueText.Length > 0))
			{
				if (definition != null && definition.E() && definition.M() > 0)
				{
					writer.j(this.yzc, null, 5);
				}
				else
				{
					writer.j(this.yzc, "", 2);
				}
				writer.V();
			}
			else
			{
				// The code lookup is skipped when the definition's aM() is true. As with
				// composites, the value is written exactly once either way.
				if (definition != null && includeDescriptions | resolveCodes && !definition.aM())
				{
					BNo codeDefinition = definition;
					string codeDescription = codeDefinition.j(element.q());
					if (!(BLw.n(codeDescription)))
					{
						writer.j(this.yzc, valueText.ToString(), 2);
						valueText = null;
					}
				}
				if (valueText != null)
				{
					writer.j(this.yzc, valueText.ToString(), 2);
				}
				writer.V();
			}
		}
		/// <summary>
		/// Open callback: pushes a child handler whose state depends on the current handler's state
		/// and the element name.
		/// </summary>
		public void vA(string name)
		{
			currentHandler = currentHandler.C(name);
		}
		/// <summary>
		/// Text callback: the literal text "null" is stored as an empty string. The text is stored
		/// on the current handler and used when that handler closes.
		/// </summary>
		public void vs(string text)
		{
			if (text.Equals("null"))
			{
				currentHandler.f = "";
			}
			else
			{
				currentHandler.f = text;
			}
		}
		/// <summary>
		/// Close callback: the handler runs its close action and returns its parent. A closed
		/// delimiters entry leaves a Bxa on its parent, which is applied here once through fy,
		/// recorded in delimitersApplied and then cleared.
		/// </summary>
		public void vc(string name)
		{
			currentHandler = currentHandler.Y();
			if (currentHandler.yzl != null)
			{
				this.fy(currentHandler.yzl);
				delimitersApplied = true;
				currentHandler.yzl = null;
			}
		}
		/// <summary>
		/// Only the description is kept, for X to report. The code is discarded.
		/// </summary>
		public void FireError(int code, string description)
		{
			lastError = description;
		}
		public void vb(string text)
		{
		}
		public void UN()
		{
		}
		/// <summary>
		/// Resets everything through JG, including building a new parser.
		/// </summary>
		public void Um()
		{
			this.JG();
		}
		/// <summary>
		/// Writes nothing when B() returns null or its L() is true. The value is g, t, a ".", the
		/// release character and the repetition character, plus the terminator when it is not '\0',
		/// giving 5 or 6 characters. The reader prefixes "UNA" and needs at least 8 characters,
		/// which 3 + 5 meets.
		/// </summary>
		private void WriteDelimiters(exL writer)
		{
			Bxa delimiters = B();
			if (!((delimiters != null) && !delimiters.L()))
			{
				return;
			}
			// The release character comes from n(), except that wrapped format codes 0 and 7 use a
			// space. A repetition character of 0 also becomes a space, so each character keeps its
			// position.
			char releaseChar = (((this.rootData.Jd() != 0) && (this.rootData.Jd() != 7)) ? delimiters.n() : ' ');
			char repetitionChar = delimiters.S();
			if (repetitionChar == 0)
			{
				repetitionChar = ' ';
			}
			String text = delimiters.g().ToString() + delimiters.t().ToString() + "." + releaseChar.ToString() + repetitionChar.ToString();
			char terminatorChar = delimiters.V();
			if (terminatorChar != 0)
			{
				text += terminatorChar.ToString();
			}
			writer.j(this.T, text, 2);
		}
	}
	/// <summary>
	/// One handler stands for each open element of the parsed document, linked by parent to the
	/// root. The state decides how C classifies children and what Y does on close. Finished
	/// handlers are reset and kept in the root's pool for reuse.
	/// </summary>
	internal sealed class BLP
	{
		/// <summary>
		/// Here it is called only on the root, which becomes its own pool owner with a new pool.
		/// Children copy poolOwner in C instead.
		/// </summary>
		public void j(BLP poolOwner, Bxz owner)
		{
			this.poolOwner = poolOwner;
			pool = new Bha();
			 this.owner = owner;
		}
		int state = 0;
		BLP parent = null;
		BLP poolOwner = null;
		Bgd segment = null;
		Bdh element = null;
		Bdi component = null;
		Bha pool = null;
		Bxz owner = null;
		/// <summary>
		/// The element name this handler was opened with.
		/// </summary>
		public string yzj = "";
		/// <summary>
		/// The text stored for this element by vs.
		/// </summary>
		public string f = "";
		/// <summary>
		/// A finished segment left here by a child. X collects it, and it also decides whether a
		/// container end needs a built end marker.
		/// </summary>
		public Bgd yzk = null;
		/// <summary>
		/// Delimiters parsed by a child delimiters entry. vc applies and clears them.
		/// </summary>
		public Bxa yzl = null;
		/// <summary>
		/// Clears per-element data but keeps the parent, owner and pool links, which C overwrites
		/// on reuse.
		/// </summary>
		private BLP Reset()
		{
			state = 0;
			segment = null;
			element = null;
			component = null;
			yzj = "";
			f = "";
			yzk = null;
			yzl = null;
			return this;
		}
		/// <summary>
		/// Takes the most recently released handler from the end of the shared pool, or returns
		/// null when the pool is empty.
		/// </summary>
		private BLP Rent()
		{
			if (poolOwner.pool.Count > 0)
			{
				int last = poolOwner.pool.Count - 1;
				BLP handler = (BLP)poolOwner.pool[last];
				poolOwner.pool.RemoveAt(last);
				return handler;
			}
			else
			{
				return null;
			}
		}
		private void Release(BLP handler)
		{
			poolOwner.pool.Add(handler.Reset());
		}
		/// <summary>
		/// Rents or creates a child, links it to this handler and picks its state from this state
		/// and the name. A name that matches nothing leaves the child in state 0, for which Y does
		/// nothing on close.
		/// </summary>
		public BLP C(string name)
		{
			BLP child = Rent();
			if (child == null)
			{
				child = new BLP();
			}
			child.yzj = name;
			child.poolOwner = poolOwner;
			child.parent = this;
			child.owner = this.owner;
			switch (state)
			{
				// The root's child is the document element.
				case 0:
					child.state = 1;
					break;
				// Document element: w opens the outermost header with a new segment, and o, yzb
				// and m open containers. A name accepted by the wrapped format's j opens a trailer
				// segment pre-named "/Interchange".
				case 1:
					if (name.Equals(owner.w))
					{
						child.state = 2;
						child.segment = new Bgd();
					}
					else if (name.Equals(owner.o))
					{
						child.state = 6;
					}
					else if (name.Equals(owner.yzb))
					{
						child.state = 11;
					}
					else if (name.Equals(owner.m))
					{
						child.state = 16;
					}
					else if (owner.Jh().j(name))
					{
						child.state = 28;
						child.segment = new Bgd();
						child.segment.n("/Interchange");
					}
					break;
				// Inside the outermost meta: x sets the segment name and T carries the delimiter
				// text. Anything else is a data element named after the document element.
				case 2:
					if (name.Equals(owner.x))
						child.state = 3;
					else if (name.Equals(owner.T))
					{
						child.state = 4;
					}
					else
					{
						child.state = 5;
						child.element = new Bdh();
						child.element.a(name);
					}
					break;
				// Inside an element: x may turn it into a composite, yzc holds its text, v is
				// ignored, and an empty name marks one repetition.
				case 10:
				case 15:
				case 5:
				case 20:
					if (name.Equals(owner.x))
						child.state = 24;
					else if (name.Equals(owner.yzc))
						child.state = 23;
					else if (name.Equals(owner.v))
					{
					}
					else if (name.Equals(""))
						child.state = 29;
					break;
				case 29:
					if (name.Equals(owner.x))
						child.state = 31;
					else if (name.Equals(owner.yzc))
						child.state = 30;
					else if (name.Equals(owner.v))
					{
					}
					break;
				// Container items have empty names, matching the unnamed entries written after o,
				// yzb and m.
				case 6:
					if (name.Length == 0)
					{
						child.state = 7;
					}
					else
					{
					}
					break;
				// Functional group item: a meta header, a nested transaction-set container, or a
				// trailer pre-named "/FunctionalGroup".
				case 7:
					if (name.Equals(owner.w))
					{
						child.state = 8;
						child.segment = new Bgd();
					}
					else if (name.Equals(owner.yzb))
					{
						child.state = 11;
					}
					else if (owner.Jh().L(name))
					{
						child.state = 28;
						child.segment = new Bgd();
						child.segment.n("/FunctionalGroup");
					}
					break;
				case 8:
					if (name.Equals(owner.x))
						child.state = 9;
					else
					{
						child.state = 10;
						child.element = new Bdh();
						child.element.a(name);
					}
					break;
				case 11:
					if (name.Length == 0)
					{
						child.state = 12;
					}
					else
					{
					}
					break;
				case 12:
					if (name.Equals(owner.w))
					{
						child.state = 13;
						child.segment = new Bgd();
					}
					else if (name.Equals(owner.m))
					{
						child.state = 16;
					}
					else if (owner.Jh().M(name))
					{
						child.state = 28;
						child.segment = new Bgd();
						child.segment.n("/TransactionSet");
					}
					break;

				case 13:
					if (name.Equals(owner.x))
						child.state = 14;
					else
					{
						child.state = 15;
						child.element = new Bdh();
						child.element.a(name);
					}
					break;

				// Both the m container and a loop body (22) start a new segment for each unnamed
				// entry.
				case 22:
				case 16:
					if (name.Length == 0)
					{
						child.state = 17;
						child.segment = new Bgd();
					}
					else
					{
					}
					break;

				// Segment content. Trailer segments (28) accept the same children. Elements here
				// are left unnamed, unlike meta elements.
				case 28:
				case 17:
					if (name.Equals(owner.x))
					{
						child.state = 18;
					}
					else if (name.Equals(owner.v))
					{
					}
					else if (name.Equals(owner.yzd))
					{
						child.state = 19;
					}
					else
					{
						child.state = 20;
						child.element = new Bdh();
					}
					break;

				// A loop, which its type child switched to state 21, turns each child into a
				// segment container.
				case 21:
					child.state = 22;
					break;

				// After a Composite type is read, every child except v becomes a component named
				// after its element.
				case 25:
					if (name.Equals(owner.v))
					{
					}
					else
					{
						child.component = new Bdi();
						child.component.w(name);
						child.state = 26;
					}
					break;

				case 26:
					if (name.Equals(owner.yzc))
						child.state = 27;
					break;
			}
			return child;
		}
		/// <summary>
		/// Runs the close action for this state, then pools this handler and returns the parent,
		/// which becomes current.
		/// </summary>
		public BLP Y()
		{
			switch (state)
			{
				case 3:
					EnterType("Interchange");
					parent.segment.n(f);
					break;
				// The text gets a "UNA" prefix and is parsed only when at least 8 characters
				// result, that is, 5 or more delimiter characters. Shorter text is ignored.
				case 4:
					{
						String delimiterText = "UNA" + f;
						if (delimiterText.Length >= 8)
						{
							Bxa delimiters = new Bxa();
							Bxr.g(delimiterText, delimiters);
							parent.yzl = delimiters;
						}
					}
					break;
				case 9:
					EnterType("FunctionalGroup");
					parent.segment.n(f);
					break;
				case 14:
					EnterType("TransactionSet");
					parent.segment.n(f);
					break;
				// A "Loop" type turns the parent from a segment into a loop container (21) and
				// drops its segment. Any other type leaves the name to come from a name child.
				case 18:
					if (f.Equals("Loop"))
					{
						parent.segment = null;
						parent.state = 21;
					}
					else
					{
						EnterType("Segment");
					}
					break;
				case 19:
					parent.segment.n(f);
					break;
				case 5:
				case 10:
				case 15:
				case 25:
				case 20:
					// An element with more than one repetition gets element.BU() before it is
					// added to the segment.
					if (element.BA() > 1)
					{
						element.BU();
					}
					parent.segment.wL(element);
					break;
				case 23:
					parent.element.k(f);
					break;
				case 27:
					parent.component.n(f);
					break;
				case 26:
					parent.element.aa(component);
					break;
				// Reading a Composite type switches the parent element to state 25, so its later
				// children are read as components.
				case 24:
					EnterType("Composite");
					parent.state = 25;
					break;
				// Does the same switch one level up for a repetition entry. The owning element
				// goes to state 32 and is added on close without the BU step.
				case 31:
					EnterType("Composite");
					parent.parent.state = 32;
					break;
				case 30:
					parent.parent.element.k(f);
					break;
				case 32:
					parent.segment.wL(element);
					break;
				case 29:
					parent.element.Bg();
					break;
				// A finished segment is left on the parent, which becomes current, so X can
				// collect it.
				case 2:
				case 8:
				case 13:
				case 17:
					parent.yzk = segment;
					break;
				// Trailer segments are left on the grandparent instead.
				case 28:
					parent.parent.yzk = segment;
					break;
				// When a container item closes with no trailer segment already pending, an end
				// marker is built. For example, a transaction set with no explicit trailer yields
				// "/TransactionSet".
				case 12:
					if (parent.yzk == null) parent.yzk = this.NewTransactionSetEnd();
					break;
				case 7:
					if (parent.yzk == null) parent.yzk = this.NewFunctionalGroupEnd();
					break;
				case 1:
					if (parent.yzk == null) parent.yzk = this.NewInterchangeEnd();
					break;
				default:
					break;
			}
			// Release resets this handler before pooling it, so its fields must not be read after
			// this point.
			Release(this);
			return parent;
		}
		private void EnterType(string typeName)
		{
		}
		private Bgd NewTransactionSetEnd()
		{
			Bgd segment = new Bgd();
			segment.n("/TransactionSet");
			return segment;
		}
		private Bgd NewFunctionalGroupEnd()
		{
			Bgd segment = new Bgd();
			segment.n("/FunctionalGroup");
			return segment;
		}
		private Bgd NewInterchangeEnd()
		{
			Bgd segment = new Bgd();
			segment.n("/Interchange");
			return segment;
		}
	}
}
