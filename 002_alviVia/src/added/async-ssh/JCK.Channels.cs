using System.Collections;

namespace alviVia {
	/// <summary>
	/// The state of the async multi-channel SSH client JCK: the channel type it works with (mmj: 0
	/// shell, 1 exec, 2 SCP, 3 SFTP) and its four standing channels (mmk shell, h exec, mml SCP, mmm
	/// SFTP; channel numbers 0 to 3), the events' listener (mmo), the running asynchronous
	/// operations by id (e), the SFTP listing (f) and the names it ignores (G), the attributes to
	/// set or read (mmn), the last check result (V), the id counter (a), and whether SCP (mmi) or
	/// SFTP (L) was interrupted.
	/// </summary>
	internal sealed partial class JCK {
		private bool mmi;
		private int mmj;
		private JCC mmk;
		private new JCu h;
		private JCY mml;
		private JSr mmm;
		private JCe mmn;
		private JuJ mmo;
		private Hashtable e = new Hashtable();
		private Joi f = new Joi();
		private new string[] G = new string[0];
		private new int a;
		private new bool V;
		private new bool L;

		public JCK(object owner, object context) : base(owner, context) {
			mmo = owner as JuJ;
			mmk = new JCC("0");
			h = new JCu("1");
			mml = new JCY("2");
			mmm = new JSr("3");
			mmk.t(0, Jt(), JG());
			h.t(1, Jt(), JG());
			mml.t(2, Jt(), JG());
			mmm.t(3, Jt(), JG());
		}
	}
}
