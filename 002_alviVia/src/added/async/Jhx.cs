namespace alviVia
{
	/// <summary>
	/// One entry of a PDF cross-reference table: the object number, then by type 0 (free) the next
	/// free object and generation, 1 (in use) the byte offset and generation, 2 (compressed) the
	/// number of the object stream holding it and its index there.
	/// </summary>
	internal sealed class Jhx
	{
		/// <summary>The object number.</summary>
		public int I;
		/// <summary>Second field: offset, or the object stream's number for a compressed object.</summary>
		public long R;
		/// <summary>Third field: generation, or the index within the object stream.</summary>
		public int h;
		/// <summary>The entry type (0 free, 1 in use, 2 compressed).</summary>
		public int t;

		public Jhx(int objectNumber, long field2, int field3, int type)
		{
			this.I = objectNumber;
			this.R = field2;
			this.h = field3;
			this.t = type;
		}

		/// <summary>Whether the entry is free.</summary>
		public bool w()
		{
			return this.t == 0;
		}

		/// <summary>Whether the object is compressed in an object stream.</summary>
		public bool g()
		{
			return this.t == 2;
		}

		public override string ToString()
		{
			return this.I + " " + this.R + " " + this.h + " " + (this.t == 0 ? "f" : this.t == 1 ? "n" : "c");
		}
	}
}
