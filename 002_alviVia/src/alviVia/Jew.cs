/*
 * Wraps ue and exposes its content, stream and loading members under this class's own names, with
 * each method passing straight to a base member.
 */
namespace alviVia
{
	using System;
	using System.Threading.Tasks;

	/// <summary>
	///  A simplified message class.
	/// </summary>
	internal sealed class Jew : ue
	{
		/// <summary>
		/// Skips the setup of content type, boundary and subtype that the other constructors do.
		/// </summary>
		public Jew(bool chunked, Cr wErrReport)
			: base (chunked, wErrReport)
		{
		}
		
		public Jew()
			: this("", "", "")
		{
		}

		public Jew(string pContentType)
			: this(pContentType, "", "")
		{
		}

		public Jew(string pContentType, string pBoundary)
			: this (pContentType, pBoundary, "")
		{

		}

		public Jew(string pContentType, string pBoundary, string pSubType)
		{
			KO(pContentType);
			// An empty boundary leaves the base value alone, while the subtype below is passed on
			// even when it is empty.
			if (pBoundary.Length > 0)
			{
				this.w(pBoundary);
			}
			this.q(pSubType);
		}

		public byte[] E()
		{
			return base.E();
		}

		public JaJ H()
		{
			return HD();
		}
		
		public JaJ t()
		{
			return Hp();
		}
		
		public void Y(byte[] content)
		{
			z(content);
		}
		
		public void S(byte[] content, int start, int length)
		{
			this.w(content, start, length);
		}

		public void S(JaJ stream)
		{
			Ft(stream);
		}

		public async Task X(JaJ stream)
		{
			await FH(stream);
		}
	}
}
