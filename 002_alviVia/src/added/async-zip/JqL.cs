using System.Collections.Generic;
using System.Threading.Tasks;

namespace alviVia
{
	/// <summary>
	/// The output of a zip archive written to a file (a Jag): writes go to the file pointer; mA marks
	/// the current place under a name, mW goes back to a mark (remembering where it was, which mU
	/// returns to), so headers are patched once the data is written; a cuts the file at the pointer.
	/// </summary>
	internal sealed class JqL : JqK
	{
		private readonly Jag file;
		private readonly Dictionary<string, long> marks = new Dictionary<string, long>();
		private long back = -1;
		private bool close = true;

		public JqL(Jag file)
		{
			this.file = file;
		}

		/// <summary>Whether mv closes the file.</summary>
		public void mc(bool flag)
		{
			close = flag;
		}

		public void AN(byte[] buffer, int offset, int count)
		{
			file.O(buffer, offset, count);
		}

		public Task Am(byte[] buffer, int offset, int count)
		{
			return file.j(buffer, offset, count);
		}

		public void mb(int value)
		{
			file.O(new[] { (byte)value }, 0, 1);
		}

		public void mT()
		{
		}

		public Task mO()
		{
			return Task.FromResult(0);
		}

		public void mv()
		{
			if (close) file.k();
		}

		public void mA(string text)
		{
			marks[text] = file.S();
		}

		public bool mW(string text)
		{
			long position;
			if (!marks.TryGetValue(text, out position)) return false;
			back = file.S();
			file.P(position);
			return true;
		}

		public void mU()
		{
			if (back >= 0) file.P(back);
			back = -1;
		}

		/// <summary>Headers are patched in place, so no data descriptor is needed.</summary>
		public bool md()
		{
			return false;
		}

		/// <summary>Cuts the file at the file pointer.</summary>
		public void a()
		{
			file.a(file.S());
		}
	}
}
