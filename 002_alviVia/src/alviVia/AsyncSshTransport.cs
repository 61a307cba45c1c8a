/*
 * Holds the shared state and helpers for an asynchronous SSH transport built on
 * AsyncTcpConnection, and leaves packet I/O, negotiation and channel handling abstract for derived
 * classes to supply. Comma-separated algorithm lists are stored as arrays, normalised through JCi
 * on every set and on most gets. The remote version string is accepted only if it matches one of
 * the patterns in mfx. Host-key signatures are checked in i and produced in n, and both use g to
 * turn a No certificate into RSA or DSA parameters or into the object that Na builds.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections;
using System.Net.Sockets;
using System.Net.Security;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
namespace alviVia {
internal abstract partial class AsyncSshTransport : AsyncTcpConnection {
	/// <summary>
	/// Derived classes implement these members; the shown code only declares them and never calls
	/// them.
	/// </summary>
	public abstract void x(L value);
	public abstract void f(L value);
	public abstract void x(byte[] data);
	public abstract void f(byte[] data);
	public abstract void J(string text);
	public abstract void p(string text);
	public abstract string f();
	public abstract void h(byte[] data);
	public abstract void Z(byte[] data);
	public abstract void x();
	protected internal abstract Task J();
	protected internal abstract void p();
	protected internal abstract string b(string[] preferred, string[] offered);
	protected internal abstract Task cA(JCt channel);
	protected internal abstract Task Q(JCt channel, Kf packet);
	protected internal abstract void K(string name, string value, byte[] data, bool[] result);
	protected internal abstract Task cb(JCt channel);
	protected internal abstract void Q(JCt channel, string name, Kf packet, bool[] result);
	protected internal abstract void Q(JCt channel, string name, Kf packet);
	protected internal abstract void cK(string text);
	/// <summary>
	/// Splits patterns on commas and tests value against each part with JoM.n in order, returning
	/// true at the first match. A list whose parts all fail to match returns false.
	/// </summary>
	public static bool Y(string value, string patterns) {
		string[] parts = JqY.F(patterns, ",", true);
		for (int index = 0; index < parts.Length; index++) {
			if (JoM.n(value, parts[index])) return true;
		}
		return false;
	}
	/// <summary>
	/// The three semaphores below each start with one free slot out of a maximum of one, so each
	/// lets only one holder in at a time.
	/// </summary>
	private Joi mce = new Joi();
	protected internal bool mcf = true;
	protected internal string mcg = null;
	protected internal string mch = "";
	protected internal string mkm = "";
	protected internal Hashtable mci = new Hashtable();
	protected internal int mcj = 0;
	/// <summary>
	/// Returned by Jt; mcl below is returned by JG. Nothing shown here changes either value.
	/// </summary>
	private int mck = 1048576;
	private int mcl = 32768;
	protected internal int mcm = 0;
	protected internal bool mcn = false;
	protected internal bool mco = false;
	private long vFd = 1073741824;
	private long c = 0;
	private bool mcp = false;
	private bool mcq = true;
	private bool mcr = true;
	private string[] mcs = JCi.mlz;
	private string[] mct = JCi.mme;
	private string[] mcu = JCi.mmb;
	private string[] mcv = JCi.mmd;
	private string[] mcw = JCi.mmc;
	private No mcx = null;
	protected internal L mcy = null;
	protected internal L mcz = null;
	protected internal L mda = null;
	protected internal L O = null;
	protected internal L mdb = null;
	protected internal L mdc = null;
	protected internal L mdd = null;
	protected internal int mde = 2048;
	protected internal int mdf = 1024;
	protected internal int mdg = 8192;
	protected internal bool mdh = false;
	protected internal System.Security.Cryptography.HashAlgorithm PFd = null;
	protected internal byte[] mdi = null;
	protected internal byte[] mdj = null;
	protected internal string mdk = "";
	protected internal string mdl = "";
	protected internal byte[] mdm = null;
	protected internal byte[] mdn = null;
	protected internal byte[] mdo = null;
	private bool mdp = false;
	private bool y = false;
    protected internal bool mdq = false;
	protected internal string mdr = null;
	protected internal byte[] mds = null;
	protected internal byte[] T = null;
	protected internal string mdt = null;
	protected internal byte[] mdu = null;
	protected internal byte[] mdv = null;
	protected internal byte[] mdw = null;
	public string mdx = null;
	protected internal string mdy = null;
	protected internal byte[] mdz = null;
	protected internal byte[] mea = null;
	protected internal string meb = null;
	protected internal byte[] mec = null;
	protected internal dv med = null;
	protected internal byte[] mee = JY.bil;
	protected internal byte[] mef = JY.bil;
	public string mkg = null;
	private System.Security.Cryptography.ICryptoTransform s = null;
	private int meg = 0;
	private System.Security.Cryptography.ICryptoTransform meh = null;
	private int mei = 0;
	private byte[] mej = new byte[65536];
	private int mek = 0;
	private int mel = 0;
	private int mem = 0;
	private int men = 0;
	private System.Security.Cryptography.KeyedHashAlgorithm meo = null;
	private xe mep = null;
	private System.Security.Cryptography.KeyedHashAlgorithm meq = null;
	private xe mer = null;
	private bool mes = false;
	private bool met = false;
	private int meu = 0;
	private int mev = 0;
	private byte[] mew = JY.bil;
	private int mex = 0;
	private int mey = 0;
	private int mez = 0;
	private JYg mfa = null;
	private byte[] mfb = JY.bil;
	private bool mfc = false;
	private Jfq mfd = null;
	private byte[] mkl = JY.bil;
	private bool mfe = false;
	private bool mff = false;
	private bool mfg = false;
	protected internal bool mfh = false;
	protected internal bool mfi = false;
	private bool mfj = true;
	private bool mfk = false;
	private int mfl = 0;
	/// <summary>
	/// mfm is returned by t() and mfq by JC(). Nothing shown here reassigns them.
	/// </summary>
	private int mfm = 5;
	protected internal long mfn = 0;
	protected internal int mfo = 0;
	private bool mfp = false;
	private int mfq = 1024;
	private int mfr = 0;
	private int mfs = 0;
	private bool mft = true;
	private bool gk = false;
    private int mfu = 1;
    private int wj = 1;
    private bool ggFd = false;
    private Jqz mfv = new Jqz();
    private Jqz mfw = new Jqz();
    /// <summary>
    /// Uw uses these comma-separated patterns to decide which remote version strings it accepts.
    /// </summary>
    private string mfx = "*SSH-1.99-*,*SSH-2.0-*";
    protected internal string mfy = "";
    protected internal string[] mfz = JCi.mmf;
	protected internal bool gp = false;
	protected internal bool gb = false;
	protected internal bool gd = true;
	protected internal bool gR = true;
	private Joi mga = new Joi();
	private bool gJ = false;
	private SemaphoreSlim mgb = new SemaphoreSlim(1, 1);
	private SemaphoreSlim mgc = new SemaphoreSlim(1, 1);
	private SemaphoreSlim mgd = new SemaphoreSlim(1, 1);
/// <summary>
/// The base class is set up first, then Jor.B and the virtual hook r run. Because C# dispatches
/// virtual calls from a constructor to the most derived override, a derived r runs before the
/// derived constructor body has run.
/// </summary>
public AsyncSshTransport(object owner, System.Net.Sockets.Socket socket, object state) : base(owner, socket, state) {
    Jor.B(E());
    this.r();
}
public int H() {
	return mfl;
}
public int t() {
	return mfm;
}
public string mki() {
	return AI();
}
public int C() {
	return tV();
}
public override int cG() {
	return mfu;
}
public bool w() {
	return gk;
}
/// <summary>
/// These getters join their arrays with commas. X returns mcw as stored, while the other getters
/// pass their arrays through a JCi method first.
/// </summary>
public string X() {
	return JqY.QJ(",", o());
}
public string n() {
	return JqY.QJ(",", B());
}
public string Y() {
	return JqY.QJ(",", z());
}
public string S() {
	return JqY.QJ(",", Jf());
}
public string R() {
	return JqY.QJ(",", JJ());
}
public string q() {
	return JqY.QJ(",", JE());
}
public string[] o() {
	return mcw;
}
public string[] B() {
	return JCi.t(mcu);
}
public string[] z() {
	return JCi.k(mcs);
}
public string[] Jf() {
	return JCi.D(mcv);
}
public string[] JJ() {
	return JCi.V(mct);
}
public string[] JE() {
	return JCi.C(mfz);
}
public No JU() {
	return mcx;
}
public string Jv() {
	return mcg;
}
public Hashtable JH() {
	return mci;
}
public int JG() {
	return mcl;
}
public int Jt() {
	return mck;
}
public bool Ji() {
	return mcr;
}
public int JC() {
	return mfq;
}
public int Jp() {
	return mfr;
}
public void S(string value) {
	by(value);
}
public void C(int value) {
	Dz(value);
}
public override void cl(int value) {
	mfu = value;
}
public void Y(bool value) {
	mft = value;
}
/// <summary>
/// Each string setter splits its comma-separated input and passes the array to the matching array
/// setter. That setter normalises it through JCi before storing.
/// </summary>
public void w(string value) {
	UU(JqY.F(value, ",", true));
}
public void M(string value) {
	Ub(JqY.F(value, ",", true));
}
public void L(string value) {
	UO(JqY.F(value, ",", true));
}
public void j(string value) {
	US(JqY.F(value, ",", true));
}
public void F(string value) {
	UC(JqY.F(value, ",", true));
}
public void UI(string value) {
	UY(JqY.F(value, ",", true));
}
public void UU(string[] values) {
	mcw = JCi.a(values);
}
public void Ub(string[] values) {
	mcu = JCi.t(values);
}
public void UO(string[] values) {
	mcs = JCi.k(values);
}
public void US(string[] values) {
	mcv = JCi.D(values);
}
public void UC(string[] values) {
	mct = JCi.V(values);
}
public void UY(string[] values) {
	mfz = JCi.C(values);
}
/// <summary>
/// A null certificate is accepted and clears mcx. A non-null one whose Yb() is false is rejected
/// with error 223, so a stored certificate always passes that check.
/// </summary>
public void UN(No certificate) {
	if (certificate != null && !certificate.Yb()) {
		throw new Jqo(223, "SSHCert must have a private key.");
	}
	mcx = certificate;
}
/// <summary>
/// If no pattern in mfx matches, error 1002 is thrown and mcg keeps its previous value. Otherwise
/// the string is stored and Jv returns it.
/// </summary>
public void Uw(string versionString) {
	if (!Y(versionString, mfx)) {
		string message = "Unrecognized remote SSH version string format: " + versionString;
		throw new Jqo(1002, message);
	}
	mcg = versionString;
}
public static Kf Ud(byte messageType) {
	return JCN.S(messageType);
}
protected internal virtual void r() {
}
protected internal virtual bool NA() {
	return mcm == 4;
}
/// <summary>
/// Verifies signatureBlob over data with the certificate's public key, getting the key from g with
/// publicOnly true. When mff is set the blob is used as the raw signature. Otherwise an algorithm
/// name and the signature bytes are read from it, and a mismatch with a non-empty expected
/// algorithm throws 1010.
/// </summary>
protected internal bool i(No certificate, string algorithm, byte[] signatureBlob, byte[] data) {
	Kf reader = new Kf(signatureBlob);
	byte[] signature = null;
	if (mff == true) {
		signature = signatureBlob;
	} else {
		string foundAlgorithm = reader.Yo();
		if (algorithm.Length > 0 && !algorithm.Equals(foundAlgorithm)) {
			string message = "Cannot verify signature: found public key algorithm \"" + foundAlgorithm + "\" while parsing signature blob; expected \"" + algorithm + "\".";
			throw new Jqo(1010, message);
		}
		signature = reader.YW();
	}
	object key = g(certificate, true);
	string hashName = "SHA1";
	if (algorithm.Equals("rsa-sha2-256")) {
		hashName = "SHA256";
	} else if (algorithm.Equals("rsa-sha2-512")) {
		hashName = "SHA512";
	}
	if (key is dv) {
		dv ecKey = (dv) key;
		if (ecKey.I == 0) {
			hashName = "SHA256";
		} else if (ecKey.I == 1) {
			hashName = "SHA384";
		} else if (ecKey.I == 2) {
			hashName = "SHA512";
		}
		// When nA() is true the hash name becomes null. Otherwise the signature is read as two
		// values, each passed through dv.X with ecKey.C(), and the two results are joined before
		// being handed to dL.p.
		if (ecKey.nA() == true) {
			hashName = null;
		} else {
			Kf signatureReader = new Kf(signature);
			Jqz buffer = new Jqz();
			buffer.R(dv.X(signatureReader.YW(), ecKey.C()));
			buffer.R(dv.X(signatureReader.YW(), ecKey.C()));
			signature = buffer.H();
		}

	}
	return dL.p(key, signature, data, hashName);
}
/// <summary>
/// Drops one leading zero byte, if present, from the bytes of an L value. For example {0x00, 0xC3,
/// 0x5A} becomes {0xC3, 0x5A}. Only the first byte is checked, and a null input gives null.
/// </summary>
private static byte[] UM(L value) {
	if (value == null) {
		return null;
	} else {
		byte[] bytes = value.V();
		if (bytes[0] == 0) {
			bytes = JqY.S(bytes, 1, bytes.Length - 1);
		}
		return bytes;
	}
}
/// <summary>
/// Builds a key object from the certificate according to oY(): 1 gives RSAParameters, 3 and 4 give
/// whatever Na.a and Na.Y return, and any other value gives DSAParameters. With publicOnly false, a
/// private key is required: if oL() throws or yields null, the method returns null instead of
/// falling back to the public key.
/// </summary>
public static object g(No certificate, bool publicOnly) {
	if (certificate.oY() == 1) {
		Bi privateKey = null;
		if (publicOnly == false) {
			try {
				privateKey = (Bi)certificate.oL();
			} catch (Exception) {
			}
			if (privateKey == null) return null;
		}
		BL publicKey = (BL)certificate.oj();
		if (privateKey == null && publicKey == null) {
			return null;
        }
        else
        {
                System.Security.Cryptography.RSAParameters parameters = new System.Security.Cryptography.RSAParameters();
            if (publicKey != null) {
                parameters.Modulus = UM(publicKey.cx());
                parameters.Exponent = UM(publicKey.cf());
            }
            // Private-key values are written after public ones, so the private key's modulus
            // replaces the public modulus. The exponent and the CRT values are filled in only when
            // the private key is a BN.
            if (privateKey != null) {
                parameters.Modulus = UM(privateKey.cx());
                parameters.D = UM(privateKey.cJ());
                if (privateKey is BN) {
                    BN fullKey = (BN)privateKey;
                    parameters.Exponent = UM(fullKey.cp());
                    parameters.P = UM(fullKey.ch());
                    parameters.Q = UM(fullKey.cZ());
                    parameters.DP = UM(fullKey.bs());
                    parameters.DQ = UM(fullKey.bc());
                    parameters.InverseQ = UM(fullKey.bb());
                }
            }
            return parameters;
        }
    }
    else if (certificate.oY() == 3)
    {
        MP privateKey = null;
        if (publicOnly == false) {
            try {
                privateKey = (MP)certificate.oL();
            } catch (Exception) {
            }
            if (privateKey == null) return null;

        }
        Bz publicKey = (Bz)certificate.oj();
        if (privateKey == null && publicKey == null) {
            return null;
        } else return Na.a(privateKey, publicKey);

    }
    else if (certificate.oY() == 4)
    {
        KS privateKey = null;
        if (publicOnly == false) {
            try {
                privateKey = (KS)certificate.oL();
            } catch (Exception) {
            }
            if (privateKey == null) return null;
        }
        Kh publicKey = (Kh)certificate.oj();
        if (privateKey == null && publicKey == null) {
            return null;
        } else return Na.Y(privateKey, publicKey);
    }
    else
    {
        BY privateKey = null;
        if (publicOnly == false)
        {
            try
            {
                privateKey = (BY)certificate.oL();
            } catch (Exception) {
            }
            if (privateKey == null) return null;
        }
            Bq publicKey = (Bq)certificate.oj();
            if (privateKey == null && publicKey == null)
            {
                return null;
            } else {
                    System.Security.Cryptography.DSAParameters parameters = new System.Security.Cryptography.DSAParameters();
                // The domain values P, G and Q come from the public key when there is one. The
                // private key's domain is used only when the public key is null.
                Bu domain = null;
                if (publicKey != null)
                {
                    parameters.Y = UM(publicKey.by());
                    domain = publicKey.bK();
                }
                if (privateKey != null) {
                    parameters.X = UM(privateKey.bI());
                    if (publicKey == null) {
                        domain = privateKey.bK();
                    }
                }
                if (domain != null) {
                    parameters.P = UM(domain.bA());
                    parameters.G = UM(domain.bQ());
                    parameters.Q = UM(domain.bW());
                }
                return parameters;
            }
    }
}
/// <summary>
/// Signs data with mcx and writes the key type and the signature into packet. g is tried first for
/// the private key, then for public-only parameters. That fallback lets the platform key handle
/// branches below sign when only the public half can be exported.
/// </summary>
protected internal void n(Kf packet, byte[] data, string algorithm) {
	try {
		byte[] signature = null;
		object key = null;
		string hashName = "SHA1";
		key = g(mcx, false);
		if (key == null) {
			key = g(mcx, true);
		}
		if (key is dv) {
			dv ecKey = (dv) key;
			if (ecKey.I == 0) {
				hashName = "SHA256";
			} else if (ecKey.I == 1) {
				hashName = "SHA384";
			} else if (ecKey.I == 2) {
				hashName = "SHA512";
			} else if (ecKey.nA() == true) {
				hashName = null;
			}
		}
		// The RSA certificate algorithm names are reduced to their plain forms. The rsa-sha2
		// variants also select SHA256 or SHA512, while the ssh-rsa form keeps SHA1.
		if (algorithm.Equals("ssh-rsa-cert-v01@openssh.com")) {
			algorithm = "ssh-rsa";
		} else if (algorithm.Equals("rsa-sha2-256-cert-v01@openssh.com") || algorithm.Equals("rsa-sha2-256")) {
			hashName = "SHA256";
			algorithm = "rsa-sha2-256";
		} else if (algorithm.Equals("rsa-sha2-512-cert-v01@openssh.com") || algorithm.Equals("rsa-sha2-512")) {
			hashName = "SHA512";
			algorithm = "rsa-sha2-512";
		}
        // RSA parameters without D mean no private exponent is available in managed form. Signing
        // then goes through the handle from mcx.ok() when JY.H() is true, and otherwise fails with
        // 1013.
        if (key is System.Security.Cryptography.RSAParameters && (((System.Security.Cryptography.RSAParameters)key).D == null || ((System.Security.Cryptography.RSAParameters)key).D.Length == 0)) {
			if (JY.H() == true && mcx.ok() != IntPtr.Zero) {
				nint handle = mcx.ok();
				xe hasher = new xe();
				hasher.P(hashName);
				hasher.w(data, true);
				xe signer = new xe();
				signer.B(handle);
				signature = signer.f(hasher.P(), hashName, false, hashName, -1);
			} else {
				throw new Jqo(1013, "Unable to sign data (No private keys)");
			}
		} else if (key is dv == true && !((dv)key).t()) {
			if (JY.H() == true && mcx.ok() != IntPtr.Zero && ((dv) key).nA() == false) {
				nint handle = mcx.ok();
				xe hasher = new xe();
				hasher.P(hashName);
				hasher.w(data, true);
				xe signer = new xe();
				signer.u(handle);
				signature = signer.R(hasher.P(), 0);
			} else {
				throw new Jqo(1013, "Unable to sign data (No private keys)");
			}
		} else {
			signature = dL.p(key, data, hashName);
		}
		// For a dv key that is not nA(), the signature is split into two equal halves, and each
		// half goes through dL.rp and is written separately. For example, 64 bytes become two
		// 32-byte values. The packet built from them replaces the raw signature.
		if (key is dv && !((dv)key).nA()) {
			Kf writer = new Kf();
			int half = signature.Length / 2;
			writer.Ud(dL.rp(JqY.S(signature, 0, half)));
			writer.Ud(dL.rp(JqY.S(signature, half, half)));
			signature = writer.k();
		}
		string keyType = "";
		if (key is System.Security.Cryptography.RSAParameters) {
			if (!JqY.bL(algorithm)) {
				keyType = algorithm;
			} else {
				keyType = "ssh-rsa";
			}
		} else if (key is dv == true) {
			dv ecKey = (dv) key;
			if (ecKey.I == 0) {
				keyType = "ecdsa-sha2-nistp256";
			} else if (ecKey.I == 1) {
				keyType = "ecdsa-sha2-nistp384";
			} else if (ecKey.I == 2) {
				keyType = "ecdsa-sha2-nistp521";
			} else if (ecKey.I == 3) {
				keyType = "ssh-ed25519";
			} else if (ecKey.I == 4) {
				keyType = "ssh-ed448";
			}
		} else {
			if (!JqY.bL(algorithm)) {
				keyType = algorithm;
			} else {
				keyType = "ssh-dss";
			}
		}
		// The extra 8 matches two 4-byte length fields, one for each value written next. For
		// example, ssh-rsa (7 characters) with a 256-byte signature gives 7 + 256 + 8 = 271.
		packet.UA(keyType.Length + signature.Length + 8);
		packet.Ur(keyType);
		packet.Ud(signature);
	} catch (CryptographicException ex) {
		string message = "Cannot sign data: " + Jqo.B(ex);
		throw new Jqo(1013, message);
	}
}
}
}
