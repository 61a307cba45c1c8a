/*
 * Runs the EDIFACT reader JeN and the X12 reader JBJ over inline interchanges and records, in
 * order, the events each one raises to a Jda owner. Each test builds a reader on its own Events,
 * passes the text to j and awaits Bm. Bc is awaited only where the end of input matters: it passes
 * for a complete interchange and throws 1015 for one cut off before its trailer. The X12 tests
 * also query the reader with paths after the read, and compare the count Bj gives for part of the
 * document and for the whole of it under P(3).
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// The async EDI readers (src/added/async: the format base Jwz and what it brought
	/// into the build): interchanges parsed through the first commit's reader engines, with the
	/// events a reader component hands on, the document tree and the end-of-input check.
	/// </summary>
	public class AsyncEdiTests {
		/// <summary>
		/// Each event becomes one short string, so a test can compare the whole sequence or pick
		/// out single entries. Only the fields the tests check are kept.
		/// </summary>
		private sealed class Events : Jda {
			public readonly List<string> Seen = new List<string>();
			public void FireError(int code, string description) { Seen.Add("Error " + code); }
			public void FireWarning(int code, string message, int segment, string tag, string technical, string segmentCode, string elementCode, int position) { Seen.Add("Warning " + code); }
			public void FireResolveSchema(string code, string version) { Seen.Add("ResolveSchema " + code + " " + version); }
			public void FireStartInterchange(string tag, string number, string segment) { Seen.Add("StartInterchange " + tag + " " + number); }
			public void FireStartFunctionalGroup(string tag, string number, string segment) { Seen.Add("StartGroup " + tag + " " + number); }
			public void FireStartTransaction(string tag, string number, string code, string segment) { Seen.Add("StartTransaction " + tag + " " + number + " " + code); }
			public void FireStartLoop(string name) { Seen.Add("StartLoop " + name); }
			public void FireEndLoop() { Seen.Add("EndLoop"); }
			public void FireEndTransaction(string tag, string number, int count, string segment) { Seen.Add("EndTransaction " + tag + " " + number + " " + count); }
			public void FireEndFunctionalGroup(string tag, string number, int count, string segment) { Seen.Add("EndGroup " + tag + " " + number + " " + count); }
			public void FireEndInterchange(string tag, string number, string segment) { Seen.Add("EndInterchange " + tag + " " + number); }
			public void FireSegment(string tag, string name, string loop, string segment) { Seen.Add("Segment " + tag); }
		}

		[Fact]
		public async Task EdifactInterchangeIsReadIntoItsEnvelopeEvents() {
			Events events = new Events();
			JeN reader = new JeN(events, new object());
			// The text starts with a UNA service string advice, and no schema is loaded
			// beforehand.
			reader.j("UNA:+.? 'UNB+UNOA:1+SENDER+RECEIVER+200101:1200+1'UNH+1+ORDERS:D:96A:UN'BGM+220+123'UNT+3+1'UNZ+1+1'");
			await reader.Bm();
			await reader.Bc();
			// The schema request comes before StartTransaction and carries the version D96A,
			// joined from the D and 96A parts of the UNH line. Error 1005 follows it and the read
			// goes on. UNT reports 3 segments.
			Assert.Equal(new[] {
				"StartInterchange UNB 1", "ResolveSchema ORDERS D96A", "Error 1005",
				"StartTransaction UNH 1 ORDERS", "Segment BGM", "EndTransaction UNT 1 3", "EndInterchange UNZ 1"
			}, events.Seen);
		}

		[Fact]
		public async Task X12InterchangeIsReadIntoGroupsAndATree() {
			Events events = new Events();
			JBJ reader = new JBJ(events, new object());
			// The ISA fields keep their fixed widths, the > sits in the component separator
			// position, and ~ ends each segment.
			reader.j("ISA*00*          *00*          *ZZ*SENDER         *ZZ*RECEIVER       *200101*1200*U*00401*000000001*0*P*>~"
				+ "GS*PO*SENDER*RECEIVER*20200101*1200*1*X*004010~ST*850*0001~BEG*00*SA*123**20200101~SE*3*0001~GE*1*1~IEA*1*000000001~");
			await reader.Bm();
			Assert.Contains("StartGroup GS 1", events.Seen);
			Assert.Contains("StartTransaction ST 0001 850", events.Seen);
			Assert.Contains("EndTransaction SE 0001 3", events.Seen);
			Assert.Contains("EndGroup GE 1 1", events.Seen);
			// Only the last event is pinned to a position. The others are checked with Contains,
			// so the test does not depend on where schema and error events fall.
			Assert.Equal("EndInterchange IEA 000000001", events.Seen[events.Seen.Count - 1]);
			// The paths are answered from what Bm read: BEG sits under the first ST, and there is
			// no second ST.
			Assert.True(await reader.V("/ISA/GS/ST/BEG"));
			Assert.False(await reader.V("/ISA/GS/ST[2]"));
		}

		[Fact]
		public async Task SegmentTypesWithoutATreeNameTheEnvelopeSegments() {
			string document = "ISA*00*          *00*          *ZZ*SENDER         *ZZ*RECEIVER       *200101*1200*U*00401*000000001*0*P*>~"
				+ "GS*PO*SENDER*RECEIVER*20200101*1200*1*X*004010~ST*850*0001~BEG*00*SA*123**20200101~SE*3*0001~GE*1*1~IEA*1*000000001~";
			JBJ reader = new JBJ(new Events(), new object());
			// With P(3), the text before the first ST, which holds only ISA and GS, gives 5 from
			// Bj. The full interchange read afterwards on the same reader gives 11.
			reader.P(3);
			reader.j(document.Substring(0, document.IndexOf("ST*", StringComparison.Ordinal)));
			await reader.Bm();
			Assert.Equal(5, reader.Bj());
			reader.j(document);
			await reader.Bm();
			Assert.Equal(11, reader.Bj());
		}

		[Fact]
		public async Task InputEndingInsideAnInterchangeIsRejected() {
			JeN reader = new JeN(new Events(), new object());
			// There is no UNA and no UNZ trailer here. Bm accepts the text, and only Bc, the
			// end-of-input check, throws 1015.
			reader.j("UNB+UNOA:1+SENDER+RECEIVER+200101:1200+1'UNH+1+ORDERS:D:96A:UN'BGM+220+123'UNT+3+1'");
			await reader.Bm();
			Jqo error = await Assert.ThrowsAsync<Jqo>(() => reader.Bc());
			Assert.Equal(1015, error.n());
		}
	}
}
