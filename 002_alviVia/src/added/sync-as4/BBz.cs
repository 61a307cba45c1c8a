namespace alviVia {
	/// <summary>
	/// The log and chunk source/sink an XML processor may be given (XmlHelperBase.serializer); the
	/// sync engines never set one. Twin of the async JLN.
	/// </summary>
	internal interface BBz {
		/// <summary>Writes a log line at a level.</summary>
		void e(string message, int level);
		/// <summary>The log level.</summary>
		int j();
		/// <summary>Whether input is read from it, and whether that input has ended.</summary>
		bool c();
		bool k();
		/// <summary>Whether output is written to it, and whether it takes output now.</summary>
		bool n();
		bool b();
		/// <summary>The chunk read, and the chunk to write.</summary>
		string y();
		void y(string chunk);
		void k(string chunk);
		/// <summary>Moves a chunk (position, direction 1 in / 2 out); done[0] tells the end.</summary>
		void P(long position, int direction, bool[] done);
		void B(bool value);
		void D(bool value);
	}
}
