namespace alviVia {
	/// <summary>
	/// The kinds of format (Jwz.eA) by the way the lexer (Jgt) finds the end of a segment:
	/// BEGIN X12 (fixed-length ISA header first), DS EDIFACT (UNA service string), TAG XML ('>'),
	/// SEGMENT TRADACOMS (segment terminator only), ELEMENT HL7 (carriage return), SUBELEMENT JSON
	/// ('}'), COMPE the DXS format (a separator after a non-separator).
	/// </summary>
	internal static class Jwy {
		public const int BEGIN = 0;
		public const int DS = 1;
		public const int TAG = 2;
		public const int SEGMENT = 3;
		public const int ELEMENT = 5;
		public const int SUBELEMENT = 6;
		public const int COMPE = 7;
	}
}
