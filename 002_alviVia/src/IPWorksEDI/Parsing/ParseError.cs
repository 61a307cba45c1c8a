/*
 * Holds one parse error's line, column, offset and message, exposed through public fields and
 * getters, with a bracketed text form and a copy method.
 */
namespace IPWorksEDI.Parsing
{
	internal sealed class ParseError
	{
		public int Line;

		public int Column;

		public int Offset;

		public string Message;

		public ParseError(int line, int column, int offset, string message)
		{
			Line = line;
			Column = column;
			Offset = offset;
			Message = message;
		}

		public string GetMessage()
		{
			return Message;
		}

		public int GetLine()
		{
			return Line;
		}

		public int GetColumn()
		{
			return Column;
		}

		public int GetOffset()
		{
			return Offset;
		}

		public override string ToString()
		{
			return "[ERROR] (" + Line + ", " + Column + ") " + Message;
		}

		public ParseError Clone()
		{
			return new ParseError(Line, Column, Offset, Message);
		}
	}
}
