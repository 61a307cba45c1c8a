using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// Core of every async-family engine (twin of the sync family's ewY): the context object the
	/// component locks on (biz), the text charset (bit), the error recorded while an operation runs
	/// (biu, raised by V), the cancellation token of the running call, the configuration settings
	/// common to all engines (U), and the shared constants and helpers.
	/// </summary>
	internal class JY {
		/// <summary>No bytes.</summary>
		public static readonly byte[] bil = new byte[0];
		/// <summary>CR LF.</summary>
		public static readonly byte[] bin = { 13, 10 };
		/// <summary>LF.</summary>
		public static readonly byte[] L = { 10 };
		/// <summary>CR.</summary>
		public static readonly byte[] J = { 13 };
		/// <summary>LF.</summary>
		public static readonly byte[] y = { 10 };
		/// <summary>CR LF CR LF, the end of a header block.</summary>
		public static readonly byte[] g = { 13, 10, 13, 10 };
		/// <summary>Line end of the logs.</summary>
		public static readonly string l = "\r\n";
		/// <summary>Path separator of remote (SSH) paths.</summary>
		public static readonly string bio = "/";
		/// <summary>Whether only FIPS-approved algorithms may be used (setting UseFIPSCompliantAPI).</summary>
		public static bool biq;
		/// <summary>Whether integrated Windows (GSSAPI) authentication is available: only with the Windows security API.</summary>
		public static readonly bool bip = H();

		/// <summary>The context object of the component: the engine and its events lock on it.</summary>
		protected internal object biz;
		/// <summary>Charset of the engine's text (UTF-8 while none is set).</summary>
		protected internal Jqq bit = new Jqq(true);
		/// <summary>Error recorded while an operation runs (N), raised when it ends (V).</summary>
		protected internal Jqo biu;
		/// <summary>Whether the engine was disposed.</summary>
		protected internal bool biy;
		/// <summary>Whether the engine's own security code is used rather than the platform's (UseInternalSecurityAPI).</summary>
		protected internal bool bja = true;
		private CancellationToken token = CancellationToken.None;
		private string product = "";
		private string build = "";

		public JY(object context) {
			biz = context ?? new object();
		}

		/// <summary>
		/// Whether a runtime licence is built into this library. None is, so a component always
		/// goes on to its licence check.
		/// </summary>
		public static bool F() {
			return false;
		}

		/// <summary>Whether the Windows security API (CryptoAPI) can be used: on Windows.</summary>
		public static bool H() {
			return Environment.OSVersion.Platform == PlatformID.Win32NT;
		}

		/// <summary>Compares two texts ignoring case: 0 when equal.</summary>
		public static int f(string a, string b) {
			return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>count bytes of data from offset.</summary>
		public static byte[] i(byte[] data, int offset, int count) {
			byte[] result = new byte[count];
			Buffer.BlockCopy(data, offset, result, 0, count);
			return result;
		}

		/// <summary>Copies count bytes.</summary>
		public static void j(byte[] source, int sourceOffset, byte[] target, int targetOffset, int count) {
			Buffer.BlockCopy(source, sourceOffset, target, targetOffset, count);
		}

		/// <summary>Length of a text (0 for null).</summary>
		public int B(string text) {
			return text == null ? 0 : text.Length;
		}

		/// <summary>The context object (the component's SyncRoot).</summary>
		public object k() {
			return biz;
		}

		/// <summary>Sets the context object (the component's SyncRoot).</summary>
		public void T(object context) {
			biz = context ?? new object();
		}

		/// <summary>Releases the engine (m(true)).</summary>
		public void Dispose() {
			m(true);
		}

		/// <summary>Name of the product the engine works for.</summary>
		public void E(string name) {
			product = name ?? "";
		}

		/// <summary>Build number of the product.</summary>
		public void C(string number) {
			build = number ?? "";
		}

		/// <summary>The charset name of the engine's text (the one used: UTF-8 while none is set).</summary>
		public string j() {
			return bit.mf();
		}

		/// <summary>The charset name of the engine's text, as j().</summary>
		public string w() {
			return bit.mf();
		}

		/// <summary>Sets the charset of the engine's text.</summary>
		public void R(string charset) {
			bit.w(charset);
		}

		/// <summary>The charset of the engine's text.</summary>
		public Jqq a() {
			return bit;
		}

		/// <summary>Whether the engine's own security code is used (UseInternalSecurityAPI).</summary>
		public bool M() {
			return bja;
		}

		/// <summary>Sets whether the engine's own security code is used.</summary>
		public void S(bool value) {
			bja = value;
		}

		/// <summary>The cancellation token of the call that runs now (None between calls).</summary>
		public void n(CancellationToken value) {
			token = value;
		}

		/// <summary>Records an error of the running operation (a Jqo, or one made around it); the first one is kept.</summary>
		public virtual void N(Exception error) {
			if (biu == null && error != null) {
				biu = error as Jqo ?? new Jqo(error);
			}
		}

		/// <summary>
		/// Ends an operation: a cancelled call throws (a Jqo holding the TaskCanceledException),
		/// else an error recorded by N is raised (and cleared).
		/// </summary>
		public void V() {
			if (token.IsCancellationRequested) {
				throw new Jqo(new TaskCanceledException("The operation was cancelled."));
			}
			Jqo error = biu;
			if (error != null) {
				biu = null;
				throw error;
			}
		}

		/// <summary>Reports an error; engines override it to fire the component's Error event.</summary>
		public virtual void FireError(int code, string description) {
		}

		/// <summary>Releases the engine.</summary>
		public virtual void m(bool disposing) {
			biy = true;
		}

		/// <summary>A configuration setting "name=value" (to set) or "name" (to read).</summary>
		public async Task<string> U(string setting) {
			return await U(new Jqu(setting));
		}

		/// <summary>
		/// The settings common to all engines: CodePage (a code page number or charset name) and
		/// UseFIPSCompliantAPI. Engines handle their own first and hand the rest on (some after
		/// applying them too), so a name not known here gives "" rather than an error. A read
		/// returns the current value, a write "".
		/// </summary>
		protected internal virtual async Task<string> U(Jqu setting) {
			await Task.FromResult(0);
			if (setting.mQ("CodePage")) {
				if (setting.mx()) {
					return bit.mf();
				}
				string value = setting.mJ();
				int codePage;
				bit.w(int.TryParse(value, out codePage) ? Encoding.GetEncoding(codePage).WebName : value);
			} else if (setting.mQ("UseFIPSCompliantAPI")) {
				if (setting.mx()) {
					return biq.ToString();
				}
				biq = setting.mh();
			}
			return "";
		}
	}
}
