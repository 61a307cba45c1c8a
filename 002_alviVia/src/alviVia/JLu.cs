using System;
using System.Threading.Tasks;

namespace alviVia {
// Implementation of decryption of encrypted data.
internal sealed class JLu : JLC {

private AsyncXmlFilterProcessor M;
private JxY P;
private Jxf x;
private Jxv W;
private int jts;
private int J;
private JoJ jtt = new JoJ();
private JoJ d = new JoJ();
private JoP jtu = new JoP();
private Jqz I = new Jqz();

// Public methods.

public JLu() : base(null, new object()) {}

/// <summary>
/// Resets the IV buffer, the output and the state J, so one instance can be reused for a new
/// decryption.
/// </summary>
public void L(AsyncXmlFilterProcessor value, JoJ cv, string alg) {
	M = value;

	I.R();

	if (value != null) {
		F(((JLB) value).S());
	};

	base.M.M(alg);
	d.V();
	this.jtu.H();

	B("Starting to decrypt data.");
	B(this.ff("Algorithm: {0}.", alg));

	J = 0;
	if (this.Y()) {
		x = new Jxf(null, new object());
		int kl = 128;
		if (this.fI(base.M.F(), "AES192")) kl = 192;
		if (this.fI(base.M.F(), "AES256")) kl = 256;
		x.k(4);
		x.S(kl);
		x.V(cv.i());
		// IV length: 16 bytes for AES, 12 for GCM, 8 for the DES and Jxv branches.
		jts = 16;

		if (H()) {
			jts = 12;
			x.w(true);
			x.q(128);
			x.E(6);
		}
	} else if (JLB.g(base.M.F(), "DES")) {
		if (JY.biq) throw new Jqo("DES is not supported in FIPS compliant mode.");
		P = new JxY(null, new object());
		P.k(4);
		P.V(cv.i());
		jts = 8;	
	} else {
		W = new Jxv(null, new object());
		W.k(4);
		W.V(cv.i());
		jts = 8;
	}
}

/// <summary>
/// The chunk is decoded into bytes, buffered in jtt and pushed through o without finishing the
/// cipher.
/// </summary>
public async override Task Ic(string value) {
	uB mj = new uB(null, biz);
	mj.w(JqY.Ux(value));
	mj.L(1);
	await mj.B();
	jtt.g(mj.w());
	await o(false);
}

public override void Ib(string value) {
	uB mj = new uB(null, biz);
	mj.w(JqY.Ux(value));
	mj.L(1);
	mj.E();
	jtt.g(mj.w());
	B(false);
}

/// <summary>
/// Reads exactly jts IV bytes from iv, throwing if fewer arrive, then decrypts the rest of iv into
/// i.
/// </summary>
public async Task n(JaJ iv, JaJ i) {
	byte[] ID = new byte[jts];
	int x = await iv.WG(ID);
	if (x != ID.Length) throw new Jqo("Cannot read IV");

	if (Y()) {
		this.x.L(ID);
		await this.x.C(iv);
		await this.x.LL(i);
		await this.x.gX();
	} else if (JLB.g(base.M.F(), "DES")) {
		if (JY.biq) throw new Jqo("DES is not supported in FIPS compliant mode.");
		P.L(ID);
		await P.C(iv);
		await P.LL(i);
		await P.gX();
	} else {
		W.L(ID);
		await W.C(iv);
		await W.LL(i);
		await W.gX();
	}
}

public void S(JaJ iv, JaJ i) {
    byte[] ID = new byte[jts];
    int x = iv.Wd(ID);
    if (x != ID.Length) throw new Jqo("Cannot read IV");
	if (Y()) {
		this.x.L(ID);
		this.x.Ld(iv);
		this.x.LV(i);
		this.x.gJ();
	} else if (JLB.g(base.M.F(), "DES")) {
		if (JY.biq) throw new Jqo("DES is not supported in FIPS compliant mode.");
		P.L(ID);
		P.Ld(iv);
		P.LV(i);
		P.gJ();
	} else {
		W.L(ID);
		W.Ld(iv);
		W.LV(i);
		W.gJ();
	}
}

public async override Task Il() {
	await this.o(true);

	this.B("Decrypting finished.");

	X(this.ff("Decrypt result: {0}", this.jtu.F()));
}

public override void IN() {
	B(true);

	B("Decrypting finished.");

	X(this.ff("Decrypt result: {0}", this.jtu.F()));
}

public byte[] k() {
	return I.H();
}

// Private methods.

// Straight implementation of decryption functions
private void B(bool B) {
	int C = jtt.F();
	JoJ F = new JoJ();
	F.Ql(jtt.i(), C);
	fQ(jtt, C);
	switch (J) {
		case 0 :
			// Takes only what the IV still lacks. With jts 16, 10 IV bytes held and 20 new bytes,
			// D is 6: the IV completes and the remaining 14 bytes are decrypted at once. With 3
			// new bytes the state stays 0 and nothing is decrypted.
			int D = F.F() > jts - d.F() ? jts - d.F() : F.F();
			if (D > 0) {
				d.Qy(F.i(), D);
				fQ(F, D);
			};
			if (d.F() == jts) {
				V(d.i());
				J = 1;
				goto case 1;
			};
			break;
		case 1 :
			g(F.i(), B);
			break;
	};
}

private async Task o(bool B) {
	int C = jtt.F();
	JoJ F = new JoJ();
	F.Ql(jtt.i(), C);
	fQ(jtt, C);
	switch (J) {
		case 0 :
			int D = F.F() > jts - d.F() ? jts - d.F() : F.F();
			if (D > 0) {
				d.Qy(F.i(), D);
				fQ(F, D);
			};
			if (d.F() == jts) {
				V(d.i());
				J = 1;
				goto case 1;
			};
			break;
		case 1 :
			await q(F.i(), B);
			break;
	};
}

private void V(byte[] v) {
	if (Y()) {
		x.L(v);
	} else if (JLB.g(base.M.F(), "DES")) {
		if (JY.biq) throw new Jqo("DES is not supported in FIPS compliant mode.");
		P.L(v);
	} else {
		W.L(v);
	}
}

private void g(byte[] v, bool B) {
	byte[] N = null;
	if (Y()) {
		N = this.x.q(v, B);
	} else if (JLB.g(base.M.F(), "DES")) {
		if (JY.biq) throw new Jqo("DES is not supported in FIPS compliant mode.");
		N = this.P.q(v, B);
	} else {
		N = W.q(v, B);
	}
	// Empty cipher output produces no log entry and no write.
	if (N.Length != 0) {
		j(N);
		if (M != null)
			M.Wd(0, JqY.UQ(N));
		else I.R(N);
	}
}

private async Task q(byte[] v, bool B) {
	byte[] N = null;
	if (Y()) {
		N = await x.g(v, B);
	} else if (JLB.g(base.M.F(), "DES")) {
		if (JY.biq) throw new Jqo("DES is not supported in FIPS compliant mode.");
		N = await P.g(v, B);
	} else {
		N = await W.g(v, B);
	}
	if (N.Length != 0) {
		j(N);
		if (M != null)
			M.Wd(0, JqY.UQ(N));
		else I.R(N);
	}
}

private void j(byte[] bytes) {
	// Output is logged into jtu only when S().lQ() equals 3.
	if (this.S() != null && this.S().lQ() == 3) {
		this.jtu.j(JqY.UQ(bytes));
	}
}
}
}
