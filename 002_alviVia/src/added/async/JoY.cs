using System.IO;

namespace alviVia
{
	/// <summary>
	/// Buffers what is written before it reaches another stream (a file, mostly), handed on to
	/// System.IO.BufferedStream; flushing or closing it pushes the rest through.
	/// </summary>
	internal sealed class JoY : JaJ
	{
		public JoY(JaJ inner) : base(new BufferedStream((Stream)inner, 8192))
		{
		}
	}
}
