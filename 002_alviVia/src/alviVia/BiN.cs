/*
 * Takes input one character at a time through D() and splits it into segments by the rules of the
 * active format BLe. Each segment goes through AddSegment, which classifies it as an interchange,
 * group or transaction header or trailer or as a body segment, fires the matching handler
 * callback, tracks counters and control numbers, and generates missing headers and trailers. A BNq
 * schema position is advanced for each segment to attach a segment schema and to report misplaced
 * segments to the BNJ error handler. The format must be set with L() before input is fed, and ci()
 * resets parsing state between inputs. In state 0 characters build a segment in segmentBuffer; in
 * state 1 they go to the element parser.
 */
using System;
using System.Text;
using ver220016Libibe;
using ver220016Libces;
using ver220016Libaef;

namespace alviVia
{
	internal sealed class BiN : Biu
	{
		/// <summary>
		/// 0 while Y() assembles a segment in segmentBuffer, 1 once characters go to elementParser;
		/// an interchange trailer sets it back to 0.
		/// </summary>
		private int state;
		private int segmentCount;
		private bool headerParsed;
		private bool inInterchange;
		private bool inTransaction;
		/// <summary>
		/// Control numbers taken from the headers and compared with the trailers in
		/// CheckControlNumber; all three are cleared at an interchange trailer.
		/// </summary>
		private string interchangeControlNumber;
		private string groupControlNumber;
		private string transactionControlNumber;
		private string segmentTerminator;
		private bool validateTrailers;
		private bool strictValidation;
		private bool useSegmentTerminator;
		private bool validateElements;
		private BLe format;
		private BKY schema;
		private BNq schemaPosition;
		private BNJ errorHandler;
		private int validationMode;
		private BLB position;
		private StringBuilder segmentBuffer = new StringBuilder();
		private StringBuilder rawSegment = new StringBuilder();
		/// <summary>
		/// Index 0 counts segments in the current transaction, 1 transactions in the current group,
		/// and 2 groups in the current interchange.
		/// </summary>
		private int[] counters = new int[3];
		private BKu elementParser = new BKu();
		private Biu handler = null;
		/// <summary>
		/// A reused scratch segment for resolving a schema from a tag name alone, in
		/// FireResolveSchema and xJ.
		/// </summary>
		private Bgd lookupSegment = new Bgd();

		public BiN(Biu @base)
		{
			handler = @base;
			// The default element parser is bound to this instance; L() replaces it once the
			// format is known.
			elementParser.R(this);
			format = null;
			errorHandler = null;
			schema = null;
			state = 0;
			segmentCount = 0;
			position = new BLB();
			headerParsed = false;
			inInterchange = false;
			inTransaction = false;
			validateTrailers = false;
			strictValidation = false;
			useSegmentTerminator = false;
			segmentTerminator = "";
			validateElements = true;
			schemaPosition = null;
			this.ResetCounter(0);
			this.ResetCounter(1);
			this.ResetCounter(2);
		}

		public string n()
		{
			return interchangeControlNumber;
		}

		public string i()
		{
			return transactionControlNumber;
		}

		public bool E()
		{
			return headerParsed;
		}

		public void g(bool value)
		{
			headerParsed = value;
		}

		public void L(BLe value)
		{
			format = value;
			// IsGenerating reads the new format, so format must be assigned before the parser is
			// chosen: a generating format gets a BLd bound to it, any other a plain BKu, and the
			// old parser's state is dropped.
			if (this.IsGenerating())
			{
				elementParser = new BLd(format);
			}
			else
			{
				elementParser = new BKu();
			}
			elementParser.R(this);
		}

		public void H(BKY value)
		{
			schema = value;
		}

		public void M(BNJ value)
		{
			errorHandler = value;
		}

		public bool S()
		{
			return validateTrailers;
		}

		public void w(bool value)
		{
			validateTrailers = value;
		}

		public bool j()
		{
			return strictValidation;
		}

		public void E(bool value)
		{
			strictValidation = value;
		}

		public bool a()
		{
			return useSegmentTerminator;
		}

		public void C(bool value)
		{
			useSegmentTerminator = value;
		}

		public string F()
		{
			return segmentTerminator;
		}

		public void t(string value)
		{
			segmentTerminator = value;
		}

		public bool M()
		{
			return validateElements;
		}

		public void X(bool value)
		{
			validateElements = value;
		}

		public string z()
		{
			if (rawSegment.Length > 0)
			{
				return rawSegment.ToString();
			}
			else
			{
				return "";
			}
		}

		public int cn()
		{
			return validationMode;
		}

		public void a(int value)
		{
			validationMode = value;
		}

		public void ci()
		{
			// Keeps handler, format, errorHandler, validateTrailers and validateElements, and sets
			// validationMode to 1. A new instance starts at 0, under which every cn() != 0 check
			// is skipped.
			schema = null;
			state = 0;
			segmentCount = 0;
			position = new BLB();
			headerParsed = false;
			inInterchange = false;
			inTransaction = false;
			strictValidation = false;
			useSegmentTerminator = false;
			segmentTerminator = "";
			schemaPosition = null;
			validationMode = 1;
			elementParser.B();
			BLw.X(segmentBuffer, 0);
			BLw.X(rawSegment, 0);
			this.ResetCounter(0);
			this.ResetCounter(1);
			this.ResetCounter(2);
			interchangeControlNumber = "";
			groupControlNumber = "";
			transactionControlNumber = "";
		}

		public void cE()
		{
			// Unless the format reports JZ(), an interchange header is generated before any input
			// and parsing starts directly in state 1.
			if (state == 0 && !format.JZ())
			{
				this.AddInterchangeHeader();
				state = 1;
			}
		}

		public void cS()
		{
			// The element parser is flushed first so its last segment is added. Generating the
			// interchange trailer goes through AddSegment, which closes an open transaction first.
			elementParser.pW();
			if (inInterchange && !format.ps())
			{
				this.AddInterchangeTrailer();
			}
			else if (inTransaction && !format.pb())
			{
				this.AddTransactionTrailer();
			}
		}

		public void D(char c)
		{
			// '\n' moves to the next line and resets the column, '\r' changes neither, and any
			// other character advances the column.
			if (c == '\n')
			{
				position.W++;
				position.E = 0;
			}
			else if (c != '\n' && c != '\r')
			{
				position.E++;
			}
			rawSegment.Append(c);
			bool complete = false;
			// In state 0 the character goes to Y() until a segment is complete. In state 1 the
			// element parser variant is picked by format kind Jd() 2 or 6, with the format cast to
			// the matching type.
			switch (state)
			{
				case 0:
					complete = this.Y(position, c);
					if (complete)
					{
						state = 1;
					}
					break;
				case 1:
					if (format.Jd() == 2)
					{
						elementParser.Y(position, c, (BLM)format);
					}
					else if (format.Jd() == 6)
					{
						elementParser.H(position, c, (Bxz)format);
					}
					else
					{
						elementParser.B(position, c);
					}
					break;
			}
		}

		public bool Y(BLB pos, char c)
		{
			// Leading whitespace and a byte order mark are skipped while nothing is buffered, so
			// they never start a segment.
			if (segmentBuffer.Length == 0 && (char.IsWhiteSpace(c) || c == '\ufeff'))
			{
				return false;
			}
			segmentBuffer.Append(c);
			if (format.Jd() == 0)
			{
				// Format kind 0: a buffer of 106 characters is flushed as a complete segment even
				// without a terminator.
				if (segmentBuffer.Length >= 106)
				{
					this.FlushSegment(pos);
					BLw.X(segmentBuffer, 0);
					return true;
				}
				bool check1 = false;
				if (this.a())
				{
					switch (c)
					{
						case '\r':
						case '\n':
							check1 = true;
							break;
						default:
							check1 = segmentTerminator.Length > 0 && c == segmentTerminator[0];
							break;
					}
				}
				if (check1)
				{
					if (format.Jd() == 0)
					{
						((BKo)format).D(true);
					}
					// When the ending character is the terminator it stays in the text; a CR or LF
					// is trimmed off, so "ABC\n" becomes "ABC".
					BLw.X(segmentBuffer, segmentBuffer.Length - ((segmentTerminator.Length > 0 && c == segmentTerminator[0]) ? 0 : 1));
					this.FlushSegment(pos);
					BLw.X(segmentBuffer, 0);
					return true;
				}
			}
			else if (format.Jd() == 7)
			{
				// Format kind 7 ends a segment at the delimiter's V() character or at a line
				// break, and that character stays in the text passed to Il.
				if (c == format.B().V() || c == '\r' || c == '\n')
				{
					this.FlushSegment(pos);
					BLw.X(segmentBuffer, 0);
					return true;
				}
			}
			else if (format.Jd() == 1)
			{
				if (headerParsed)
				{
					Bxa delimiter = format.B();
					if (delimiter.E(c))
					{
						Bgd s1 = format.Il(pos, segmentBuffer.ToString());
						this.AddSegment(s1);
						elementParser.D(format.B());
						BLw.X(segmentBuffer, 0);
						return true;
					}
				}
				else
				{
					// Format kind 1: before headerParsed, the first 9 characters are checked for a
					// leading UNA. If present they go to Il and are discarded; otherwise they stay
					// and begin the first segment. headerParsed is set in both cases.
					if (segmentBuffer.Length == 9)
					{
						if (segmentBuffer.ToString().IndexOf("UNA", System.StringComparison.Ordinal) == 0)
						{
							format.Il(pos, segmentBuffer.ToString());
							BLw.X(segmentBuffer, 0);
						}
						headerParsed = true;
					}
					return false;
				}
			}
			else if (format.Jd() == 3)
			{
				char prev = segmentBuffer.Length <= 1 ? '\0' : segmentBuffer[segmentBuffer.Length - 2];
				Bxa delimiter = format.B();
				// Format kind 3: the terminator only ends a segment when it is not the first
				// buffered character and delimiter.L rejects the character before it.
				if (delimiter.E(c) && prev != 0 && !delimiter.L(prev))
				{
					Bgd s1 = format.Il(pos, segmentBuffer.ToString());
					this.AddSegment(s1);
					elementParser.D(format.B());
					BLw.X(segmentBuffer, 0);
					return true;
				}
				else
				{
					return false;
				}
			}
			else if (format.Jd() == 5)
			{
				if (c == '\r')
				{
					Bgd s1 = format.Il(pos, segmentBuffer.ToString());
					// Format kind 5 ends at '\r'. An interchange header is generated first when
					// none is open and this segment is not one, and w() is called on the element
					// parser after it gets the delimiters.
					if (!inInterchange && !format.C(s1.S()))
					{
						this.AddInterchangeHeader();
					}
					this.AddSegment(s1);
					elementParser.D(format.B());
					elementParser.w();
					BLw.X(segmentBuffer, 0);
					return true;
				}
			}
			else if (format.Jd() == 2)
			{
				if (c == '>')
				{
					Bgd s1 = format.Il(pos, segmentBuffer.ToString());
					// The buffer is cleared even when Il returns null, in which case nothing is
					// added and false is returned.
					BLw.X(segmentBuffer, 0);
					if (s1 != null)
					{
						BLM loop = (BLM)format;
						// headerParsed copies the format's own flag after each segment of this
						// kind; kind 6 below does the same.
						this.g(loop.n());
						this.AddSegment(s1);
						return true;
					}
				}
			}
			else if (format.Jd() == 6)
			{
				if (c == '}')
				{
					Bgd s1 = format.Il(pos, segmentBuffer.ToString());
					BLw.X(segmentBuffer, 0);
					if (s1 != null)
					{
						Bxz loop = (Bxz)format;
						this.g(loop.JZ());
						this.AddSegment(s1);
						return true;
					}
				}
			}
			return false;
		}

		private void FlushSegment(BLB pos)
		{
			// format.B() is read after Il and AddSegment, so the element parser gets the
			// delimiters as they stand after this segment was processed.
			Bgd s1 = format.Il(pos, segmentBuffer.ToString());
			this.AddSegment(s1);
			elementParser.D(format.B());
		}

		/// <summary>
		/// Resolve Schema.
		/// </summary>
		private void ResolveSchema(Bgd s)
		{
			// schema is cleared before the callback, so unless the handler sets it again through
			// H(), FireResolveSchema leaves schemaPosition null.
			schema = null;
			string tmpKey = format.fb(s);
			this.FireResolveSchema(format, tmpKey);
		}

		/// <summary>
		/// Resolve the schema of a segment from the current schema position.
		/// </summary>
		private void ResolveSegmentSchema(Bgd s)
		{
			if (schemaPosition == null)
			{
				return;
			}
			BNq loopPosition = null;
			// Each miss on i(s) runs this loop. If a() holds and M() <= 0 or S() < M(), a search
			// from z() advances with ww() and, on a match, ends the outer loop. Otherwise, with
			// validation on and P() false, k() reports against the position, and ww() advances it.
			// When it cannot advance, JT() fires if g() or P() holds and the position climbs to
			// wd(); reaching null reports the segment as unexpected.
			while (!schemaPosition.i(s))
			{
				if (schemaPosition.a() && (schemaPosition.M() <= 0 || schemaPosition.S() < schemaPosition.M()))
				{
					loopPosition = schemaPosition.z();
					while (!loopPosition.i(s))
					{
						if (!loopPosition.ww())
						{
							loopPosition = null;
							break;
						}
					}
					if (loopPosition != null)
					{
						break;
					}
				}
				if (!schemaPosition.P() && this.cn() != 0)
				{
					schemaPosition.k(errorHandler, segmentCount + 1, s);
				}
				if (!schemaPosition.ww())
				{
					if (schemaPosition.g() || schemaPosition.P())
					{
						this.JT();
					}
					schemaPosition = schemaPosition.wd();
					if (schemaPosition == null)
					{
						this.ReportUnexpectedSegment(s);
						return;
					}
				}
			}
			// After a match, the position keeps descending through C() or a() levels. Each is
			// announced with xx, marked with k() and checked, then left for z() or the loop
			// position found above.
			while (schemaPosition.C() || schemaPosition.a())
			{
				this.xx(schemaPosition.C() ? schemaPosition.n() : schemaPosition.V());
				schemaPosition.k();
				if (this.cn() != 0)
				{
					schemaPosition.E(errorHandler, segmentCount + 1, schemaPosition.j(), s.z(0), s.wj(0));
				}
				if (loopPosition == null)
				{
					schemaPosition = schemaPosition.z();
				}
				else
				{
					schemaPosition = loopPosition;
					loopPosition = null;
				}
			}
			BKC newSchema = schemaPosition.B();
			int count = s.P();
			// The segment number is set to segmentCount + 1 only while t() validates, so its
			// errors carry the number this segment will get; the previous number is then restored.
			s.w(segmentCount + 1);
			if (!this.IsGenerating() && this.cn() != 0)
			{
				s.t(newSchema, errorHandler);
			}
			s.L(newSchema);
			s.w(count);
			schemaPosition.k();
		}

		/// <summary>
		/// Add segment.
		/// </summary>
		private void AddSegment(Bgd s)
		{
			if (s == null)
			{
				return;
			}
			string tag;
			// The number is assigned before the format processes the segment, so every segment,
			// including generated ones, gets the next consecutive number.
			int number = segmentCount + 1;
			segmentCount = number;
			s.w(number);
			try
			{
				if (s.j() == null)
				{
					// A segment without a schema gets the format's by-tag schema before fA runs.
					s.L(format.fW(s.S()));
				}
				format.fA(s);
			}
			catch (ewr ex)
			{
				// Codes 1101, 1103 and 1104 are reported and processing continues; without an
				// errorHandler they are rethrown. Code 1102 is reported, fires xO, and is still
				// rethrown like any other code.
				if (ex.E() == 1101 && errorHandler != null)
				{
					errorHandler.I(10, ewr.n(ex), s.P(), s.S(), "024", "8", "1", s.k() + 1, s.z(s.k() + 1), s.wj(s.k() + 1));
				}
				else if (ex.E() == 1103 && errorHandler != null)
				{
					errorHandler.I(12, ewr.n(ex), s.P(), s.S(), "014", "8", "8", s.k() + 1, s.z(s.k() + 1), s.wj(s.k() + 1));
				}
				else if (ex.E() == 1104 && errorHandler != null)
				{
					errorHandler.I(12, ewr.n(ex), s.P(), s.S(), "015", "8", "9", s.k() + 1, s.z(s.k() + 1), s.wj(s.k() + 1));
				}
				else
				{
					if (ex.E() == 1102)
					{
						try
						{
							if (errorHandler != null)
							{
								errorHandler.I(10, ewr.n(ex), s.P(), s.S(), "022", "8", "1", s.k() + 1, s.z(s.k() + 1), s.wj(s.k() + 1));
							}
							this.xO(s);
						}
						catch (System.Exception)
						{
						}
					}
					throw ex;
				}
			}
			tag = s.S();
			// The tests run in a fixed order and the first match wins: interchange header,
			// interchange trailer, group header, group trailer, transaction header, transaction
			// trailer, then body segments.
			if (format.C(tag))
			{
				// A new interchange header first generates a trailer for a still-open interchange,
				// unless ps() is true.
				if (inInterchange && !format.ps())
				{
					this.AddInterchangeTrailer();
				}
				inInterchange = true;
				this.xO(s);
				this.ResetCounter(2);
				this.ResetCounter(1);
				interchangeControlNumber = format.xZ(s);
			}
			else if (format.j(tag))
			{
				if (inTransaction && !format.pb())
				{
					this.AddTransactionTrailer();
				}
				inInterchange = false;
				this.xv(s);
				if (this.cn() != 0)
				{
					// The interchange trailer's count is compared with counter 2, or with counter
					// 1 when no group was counted.
					this.CheckSegmentCount(3, s, 2);
					this.CheckControlNumber(4, s, interchangeControlNumber);
				}
				interchangeControlNumber = "";
				groupControlNumber = "";
				transactionControlNumber = "";
				// With state back at 0, the next interchange header is assembled by Y() again.
				state = 0;
			}
			else if (format.Y(tag))
			{
				this.xU(s);
				this.ResetCounter(1);
				this.IncrementCounter(2);
				groupControlNumber = "";
				try
				{
					groupControlNumber = format.fs(s);
				}
				catch (ewr ex)
				{
					// A 1011 failure is reported and leaves the group control number empty, so the
					// group trailer check compares against an empty string.
					if (ex.E() == 1011 && errorHandler != null)
					{
						errorHandler.I(10, ewr.n(ex), s.P(), s.S(), "024", "8", "1", s.k() + 1, s.z(s.k() + 1), s.wj(s.k() + 1));
					}
					else
					{
						throw ex;
					}
				}
			}
			else if (format.L(tag))
			{
				if (inTransaction && !format.pb())
				{
					this.AddTransactionTrailer();
				}
				this.xd(s);
				if (this.cn() != 0)
				{
					this.CheckSegmentCount(2, s, 1);
					this.CheckControlNumber(5, s, groupControlNumber);
				}
			}
			else if (format.w(tag))
			{
				if (inTransaction && !format.pb())
				{
					this.AddTransactionTrailer();
				}
				inTransaction = true;
				// TXS keeps a schema that is already set; any other header, or TXS with no schema,
				// clears the schema and resolves it again through the handler.
				if (!tag.Equals("TXS") || schema == null)
				{
					this.ResolveSchema(s);
				}
				if (schemaPosition != null && s.j() == null)
				{ // TagSet might set the schema already
					s.L(schemaPosition.B());
					schemaPosition.w();
				}
				this.xG(s);
				this.ResetCounter(0);
				this.IncrementCounter(1);
				// Jh() is used instead of the format when present. With pc() the header counts
				// toward counter 0 and with pb() the trailer does, so header, three body segments
				// and trailer give 5.
				BLe lv = format.Jh() != null ? format.Jh() : format;
				if (lv.pc())
				{
					this.IncrementCounter(0);
				}
				transactionControlNumber = format.fc(s);
			}
			else if (format.M(tag))
			{
				// Before the trailer is handled, every open g() or P() level is closed with JT()
				// while climbing to the parent.
				while (schemaPosition != null && (schemaPosition.g() || schemaPosition.P()))
				{
					this.JT();
					schemaPosition = schemaPosition.wd();
				}
				inTransaction = false;
				if (tag.Equals("TXE")) // TagSet
				{
					// A TXE trailer drops the schema, so the next TXS resolves a fresh one.
					schema = null;
				}
				this.xr(s);
				if (format.pb())
				{
					this.IncrementCounter(0);
				}
				if (this.cn() != 0)
				{
					this.CheckSegmentCount(1, s, 0);
					this.CheckControlNumber(6, s, transactionControlNumber);
				}
			}
			else
			{
				// A body segment outside a transaction, unless pc() holds, makes a transaction
				// header generated from rawSegment and the tag. Adding that header resolves the
				// schema, and then this segment's schema is resolved and fA runs again.
				if (!inTransaction && !format.pc())
				{
					Bgd implicitTagset = new Bgd(position.W, position.E);
					implicitTagset.S(0, rawSegment.ToString());
					format.QQ(null, s.S(), implicitTagset);
					implicitTagset.n(format.L());
					this.AddSegment(implicitTagset);
					if (schemaPosition != null && s.j() == null)
					{
						this.ResolveSegmentSchema(s);
						format.fA(s);
					}
				}
				// Body segments count toward counter 0 before the handler sees them through Jr.
				this.IncrementCounter(0);
				this.Jr(s);
				if (schemaPosition != null && this.cn() != 0)
				{
					if (this.IsGenerating() && s.j() != null)
					{
						s.t(s.j(), errorHandler);
					}
					schemaPosition.E(errorHandler, s.P(), s.S(), s.z(0), s.wj(0));
				}
				// When pb() is false and the schema has more than 2 entries, a body segment whose
				// tag matches JO() of the last entry, with P() of 1 and E() of 0 or less, closes
				// the transaction with a generated trailer.
				if (inTransaction && !format.pb() && schema != null && schema.E() > 2)
				{
					BNf lastSegment = schema.D(schema.E() - 1);
					if (lastSegment.P() == 1 && lastSegment.E() <= 0 && BLw.k(lastSegment.JO(), tag))
					{
						this.AddTransactionTrailer();
					}
				}
			}
			if (this.cn() != 0)
			{
				// Per-segment validation is skipped for a TXE segment whose k() is 0.
				if (!(s.S().Equals("TXE") && s.k() == 0))
				{
					s.M(strictValidation);
					s.M(errorHandler, validateElements);
					if (validateTrailers)
					{
						s.wb(errorHandler);
					}
				}
			}
			// rawSegment is cleared last, so a generated implicit header above is built from the
			// raw text of the segment that triggered it.
			BLw.X(rawSegment, 0);
		}

		/// <summary>
		/// Increment context specific segment counter.
		/// </summary>
		private void IncrementCounter(int i)
		{
			counters[i] = counters[i] + 1;
		}

		/// <summary>
		/// Reset context specific segment counter.
		/// </summary>
		private void ResetCounter(int i)
		{
			counters[i] = 0;
		}

		private int GetCounter(int i)
		{
			return counters[i];
		}

		private void CheckSegmentCount(int eventSource, Bgd s, int key)
		{
			// Segments whose k() is 0 or less are not checked. With key 2 and no group counted,
			// counter 1 is used; a stated count of 2 against a counted 1 reports error code 000.
			if (s.k() <= 0)
			{
				return;
			}
			Bdh tn = s.q(0);
			int countInSegment = tn.t();
			int countedSegments = this.GetCounter(key);
			if (key == 2 && this.GetCounter(2) == 0)
			{
				countedSegments = this.GetCounter(1);
			}
			if (countInSegment != countedSegments)
			{
				string msg = tn.B() + " has an invalid total count number. Actual count was " + this.GetCounter(key).ToString();
				this.ReportError(eventSource, s, msg, "000", "8", "7");
			}
		}

		private void CheckControlNumber(int eventSource, Bgd s, string controlNumber)
		{
			BLe lv = format.Jh() != null ? format.Jh() : format;
			// Skipped unless Jp() holds on the format, or on Jh() when that is set. A failure
			// reading the trailer leaves the stated number empty, which then differs from any
			// non-empty expected one.
			if (!lv.Jp())
			{
				return;
			}
			string controlNumberInSegment = "";
			Bdh es = null;
			try
			{
				controlNumberInSegment = format.fN(s);
				es = s.q(1);
			}
			catch (System.Exception)
			{
			}
			if (!controlNumber.Equals(controlNumberInSegment))
			{
				string msg = (es == null ? s.t() : es.B()) + " has an invalid control number. Expected value was: " + controlNumber;
				// Interchange trailers (source 4) use code 001; all others use 000.
				this.ReportError(eventSource, s, msg, eventSource == 4 ? "001" : "000", "8", "7");
			}
		}

		private void ReportError(int eventSource, Bgd s, string description, string errorCode, string eventType, string severity)
		{
			if (errorHandler != null)
			{
				// Errors raised here always point at element index 0.
				errorHandler.I(eventSource, description, s.P(), s.S(), errorCode, eventType, severity, 0, s.z(0), s.wj(0));
			}
		}

		private bool IsGenerating()
		{
			// A null format counts as not generating.
			return format != null && format.pA() > 0;
		}

		/// <summary>
		/// Add a generated transaction set trailer.
		/// </summary>
		private void AddTransactionTrailer()
		{
			Bgd trailer = new Bgd(position.W, position.E);
			// The trailer is built at the current input position with counter 0 as its count and
			// then goes through AddSegment like parsed input, so its counts and control number are
			// checked too.
			format.WG(null, trailer, trailer, this.GetCounter(0));
			trailer.n(format.i());
			this.AddSegment(trailer);
		}

		/// <summary>
		/// Add a generated interchange header.
		/// </summary>
		private void AddInterchangeHeader()
		{
			Bgd header = new Bgd(position.W, position.E);
			format.fQ(header);
			header.n(format.g());
			this.AddSegment(header);
		}

		/// <summary>
		/// Add a generated interchange trailer.
		/// </summary>
		private void AddInterchangeTrailer()
		{
			Bgd trailer = new Bgd(position.W, position.E);
			// Uses the group count, or the transaction count when no group was counted, the same
			// rule CheckSegmentCount applies for key 2.
			format.QW(trailer, trailer, this.GetCounter(2) == 0 ? this.GetCounter(1) : this.GetCounter(2));
			trailer.n(format.C());
			this.AddSegment(trailer);
		}

		private void ReportUnexpectedSegment(Bgd s)
		{
			// When 4 segments have been added, the message begins "The 5th segment with tag"; the
			// suffix is "th" for every number.
			string tmpMsg = "The " + (segmentCount + 1).ToString() + "th segment with tag " + s.S();
			if (schema != null)
			{
				bool match = false;
				// Searches the whole schema from its start to tell a misplaced segment from one
				// the schema lacks: C() or a() levels are entered with z(), otherwise the search
				// advances with ww() and climbs with wd().
				BNq begin = new BNq(null, schema, 0);
				while (begin != null && !(match = begin.i(s)))
				{
					if (begin.C() || begin.a())
					{
						begin = begin.z();
					}
					else
					{
						while (begin != null && !begin.ww())
						{
							begin = begin.wd();
						}
					}
				}
				if (match)
				{
					tmpMsg = tmpMsg + " is not in a valid position in the specified schema (" + schema.D() + " " + schema.w() + "). This may indicate that the input file contains segments that are out of order.";
				}
				else
				{
					tmpMsg = tmpMsg + " is not defined in the specified schema (" + schema.D() + " " + schema.w() + ").";
				}
			}
			else
			{
				tmpMsg += " is not defined in the specified schema.";
			}
			// The error is attached to the segment with X rather than thrown.
			s.X(new ewr(1004, tmpMsg));
		}

		/// <summary>
		/// Each handler callback from here on is forwarded only when a handler is set.
		/// </summary>
		public void xO(Bgd s)
		{
			if (handler != null)
			{
				handler.xO(s);
			}
		}

		public void xv(Bgd s)
		{
			if (handler != null)
			{
				handler.xv(s);
			}
		}

		public void xU(Bgd s)
		{
			if (handler != null)
			{
				handler.xU(s);
			}
		}

		public void xd(Bgd s)
		{
			if (handler != null)
			{
				handler.xd(s);
			}
		}

		public void xG(Bgd s)
		{
			if (handler != null)
			{
				handler.xG(s);
			}
		}

		public void xr(Bgd s)
		{
			if (handler != null)
			{
				handler.xr(s);
			}
		}

		public void xx(string segName)
		{
			if (handler != null)
			{
				handler.xx(segName);
			}
		}

		public void JT()
		{
			if (handler != null)
			{
				handler.JT();
			}
		}

		/// <summary>
		/// Jr forwards to the handler's xf, not to a handler Jr.
		/// </summary>
		public void Jr(Bgd s)
		{
			if (handler != null)
			{
				handler.xf(s);
			}
		}

		public void xf(Bgd s)
		{
			// A segment passed to xf is processed exactly like one built from input.
			this.AddSegment(s);
		}

		public void FireResolveSchema(BLe sender, string tmpKey)
		{
			if (handler != null)
			{
				handler.FireResolveSchema(sender, tmpKey);
			}
			// The handler runs first and may set schema through H(), and schemaPosition is then
			// rebuilt from whatever schema is current. Outside a transaction, unless pc() holds,
			// the schema for tmpKey is resolved through lookupSegment and handed to the element
			// parser.
			schemaPosition = null;
			if (schema != null)
			{
				schemaPosition = new BNq(null, schema, 0);
				if (!inTransaction && !format.pc())
				{
					lookupSegment.j(null);
					lookupSegment.n(tmpKey);
					this.ResolveSegmentSchema(lookupSegment);
					elementParser.fT(lookupSegment.j());
				}
			}
		}

		public void xJ(string tag)
		{
			// For format kind 5 with FHS, BHS or MSH, the tag followed by d.t() goes back into
			// segmentBuffer and state returns to 0, so Y() reassembles the whole segment itself.
			if (format.Jd() == 5 && (BLw.k(tag, "FHS") || BLw.k(tag, "BHS") || BLw.k(tag, "MSH")))
			{
				Bxa d = format.B();
				BLw.X(rawSegment, 0);
				BLw.X(segmentBuffer, 0);
				segmentBuffer.Append(tag);
				segmentBuffer.Append(d.t());
				state = 0;
			}
			else
			{
				// The element parser gets the format's schema for the tag. Failing that, a schema
				// resolved by tag name is used when generating with a schema position, and
				// otherwise null.
				BKC cdd = format.fW(tag);
				if (cdd != null)
				{
					elementParser.fT(cdd);
				}
				else if (schemaPosition != null && format.pA() > 0)
				{ // with Generate, when out of tag set context, resolve by tag name
					lookupSegment.j(null);
					lookupSegment.n(tag);
					this.ResolveSegmentSchema(lookupSegment);
					elementParser.fT(lookupSegment.j());
				}
				else
				{
					elementParser.fT(null);
				}
			}
		}

		public void xp(Bgd s)
		{
			// Only a segment without a schema is resolved, so a schema already set is kept.
			if (s.j() == null)
			{
				this.ResolveSegmentSchema(s);
			}
		}
	}
}
