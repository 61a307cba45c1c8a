using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// The state of the async SSH command base JCM (a command on one session channel, mbd): the
	/// command EOL (p), the terminal (mbb use, mbc type, l / y size, mbi in pixels, mbe modes), the
	/// standard input waiting for the channel (mbg, or the file d), the streams standard output and
	/// error go to (mbh, e), the ANSI filter (a), the exit status and signal text (mbf, R), whether the
	/// channel closed (G) and whether that disconnects (B). Its subclasses run the command (H) and
	/// take its output (ne) and error output (z).
	/// </summary>
	internal abstract partial class JCM {
		protected internal string p = "\n";
		protected internal string b = "";
		protected internal JCt mbd;
		protected internal byte[] mbe = new byte[1];
		protected internal int mbf;
		protected internal new string R = "";
		protected internal new bool G;
		protected internal new int l = 80;
		protected internal int y = 24;
		protected internal bool mbi;
		protected internal new bool B = true;
		protected internal new JCw a;
		protected internal JaJ mbg;
		protected internal JaJ mbh;
		protected internal JaJ e;
		protected internal string mbc = "vt100";
		protected internal bool mbb = true;
		protected internal new string d = "";
		protected internal static new string k;
		protected internal static byte[] mba;

		protected JCM(object owner, object context) : base(owner, context) {
		}

		/// <summary>Runs a command on the channel.</summary>
		protected internal abstract Task H(string command);

		/// <summary>Output of the command arrived.</summary>
		protected internal abstract Task ne(byte[] data);

		/// <summary>Error output of the command arrived.</summary>
		protected internal abstract void z(byte[] data);
	}
}
