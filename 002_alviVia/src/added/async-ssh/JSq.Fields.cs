namespace alviVia {
	/// <summary>
	/// The state of the async SCP client JSq: the action running (ldh) on its exec channel (ldi, open
	/// while ldw), the listener (ldj), the remote path and file and the local file (ldk, ldl, ldm),
	/// the streams to download to and upload from (v, y; J the one being written), the file on its
	/// way (name ldp, local path f, remote folder ldq, size ldo, bytes so far ldr, data expected ldt,
	/// times l / o, modes lds and r for folders), what the server sent but was not read (ldu), and the
	/// settings (P overwrite, ldv recursive, ldx go on after an error, ldy response window, ldz keep
	/// file times); ldn marks an interrupt. ldg is the local path separator.
	/// </summary>
	internal sealed partial class JSq {
		private static readonly char ldg = System.IO.Path.DirectorySeparatorChar;
		private int ldh;
		private JCt ldi;
		private JCa ldj;
		private string ldk = "";
		private string ldl = "";
		private string ldm = "";
		private bool ldn;
		private long ldo = -1L;
		private new string f = "";
		private string ldp = "";
		private string ldq = "";
		private long ldr;
		private string lds = "0600";
		private new string r = "0700";
		private new bool P;
		private bool ldt;
		private Jqz ldu = new Jqz();
		private bool ldv;
		private bool ldw;
		private bool ldx = true;
		private int ldy = 20;
		private new int l;
		private new int o;
		private bool ldz = true;
		private new JaJ v;
		private new JaJ J;
		private new JaJ y;

		public JSq(object owner, object context) : base(owner, context) {
			if (owner is JCa) ldj = (JCa)owner;
			ResetState();
		}
	}
}
