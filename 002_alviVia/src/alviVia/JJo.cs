/*
 * A we that passes each chunk to Wr, then counts lines, columns and bytes and throws Jqo 1003 when
 * a limit is passed. Qm clears the counters.
 */
using a;
namespace alviVia
{
	internal sealed class JJo : we
	{
		public int Y()
		{
			return this.lineCount;
		}

		public int H()
		{
			return columnCount;
		}

		public int M()
		{
			return charCount;
		}

		public override void Qm()
		{
			base.Qm();
			this.lineCount = 0;
			columnCount = 0;
			charCount = 0;
		}

		public async System.Threading.Tasks.Task Y(
			byte[] data
			) //throws Jqo
		{
			base.Wr(data);
			// The check runs after base.Wr, so a chunk that breaks a limit has already reached the
			// base.
			CheckLimits(data);
		}

		private int lineCount = 0;
		private int columnCount = 0;
		private int charCount = 0;

		private void CheckLimits(
			byte[] data
			) // throws Jqo
		{
			if (data.Length == 0)
				return;
			for (int index = 0; index < data.Length; index++)
			{
				// Each byte counts as one character, whatever the encoding.
				char ch = (char)(data[index] & 0xff);
				if (ch == '\n')
				{
					this.lineCount++;
					columnCount = 0;
				}
				else
				{
					columnCount++;
				}

				charCount++;
				// A newline sets the column to 0 and is not counted in it, so the 71st non-newline
				// byte on a line throws. The 3501st byte overall throws.
				if (columnCount > 70)
				{
					throw new Jqo(1003, "Cargo file has the maximum " + (69) + " characters per line");
				}
				if (charCount > 3500)
				{
					throw new Jqo(1003, "Cargo file has the maximum " + (3500) + " characters per message");
				}
			}
		}
	}
}
