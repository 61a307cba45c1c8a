/*
 * Holds one key as a public part and an optional secret part, picked by partner id from a keyring
 * loaded from a path or from memory. Loading creates the keyring (ff), fills it (g or o), looks
 * the key up (JH) and copies the match into this instance (Assign), throwing 114 when nothing
 * matches. The secret part can be lazy: a key grip marks it pending, and the first g() resolves it
 * from the public key, so checks such as j() and t() may trigger that load. Operations that use
 * key material first clear both keys' caches, and they take a password chosen by storage mode.
 */
namespace alviVia {
using System;

/*
 * PGPKey implementation
 */
internal sealed partial class BPx : ede {
	/// <summary>
	/// Lazy secret-key states; LoadSecret does work only in SecretPending.
	/// </summary>
	private const int SecretNone = 0;
	private const int SecretPending = 1;
	private const int SecretLoaded = 2;
	private const int SecretMissing = 4;
	private const int SecretFailed = 8;

	private BJe publicKey;
	private BJe secretKey;
	private BJd keyring;
	private edM userId = new edM();
	private edM partnerId = new edM();
	private edM dump = new edM();
	private edM keyGrip = new edM();

	/// <summary>
	/// When set, a(edM) lets it choose the key id given to the secret key.
	/// </summary>
	private BPY keyIdProvider;
	private int secretState;

	public BPx() {
		this.publicKey = null;
		secretKey = null;
		keyring = null;
		xpk = null;
		keyIdProvider = null;
		secretState = SecretNone;
	}

	public BPx(String keyringPath) : this(keyringPath, "*") {}

	public BPx(String keyringPath, String PartnerId) {
		this.B(keyringPath, null, null, PartnerId);
	}

	public BPx(byte[] keyringData, byte[] passring, String PartnerId) {
		this.E(keyringData, keyringData == null ? 0 : keyringData.Length, passring, passring == null ? 0 : passring.Length, PartnerId);
	}

	//Note: if passring is null, reading keyring function will import everything
	public void B(String keyringPath, String passring, String keyid, String PartnerId) {
		// ff must come first, because g, o and JH throw 508 while keyring is null.
		this.partnerId.E(PartnerId);
		this.ff();
		this.g(keyringPath, passring, keyid);
		BPx found = this.JH(PartnerId);
		if (found == null) {
			throw new ewr(114, BBJ.DU(114));
		}
		this.Assign(found);
	}

	//Keyring held in memory
	public void E(byte[] keyringData, int keyringL, byte[] passring, int passringL, String PartnerId) {
		this.partnerId.E(PartnerId);
		this.ff();
		this.o(keyringData, keyringL, passring, passringL);
		BPx found = this.JH(PartnerId);
		if (found == null) {
			throw new ewr(114, BBJ.DU(114));
		}
		this.Assign(found);
	}

	//PartnerId
	public String X() {
		return this.partnerId.j();
	}

	//KeyId
	public void g(edM keyId) {
		// Writes nothing for an empty key, and t() also forces any pending secret load. The secret
		// key is preferred; its id is formatted by BBJ.i and appended with keyId.t.
		if (this.t()) return;
		edM raw = new edM();
		BJe key = this.GetKey(true);
		key.B(raw, true);
		BBJ.i(raw);
		keyId.t(raw.j(), raw.n());
	}

	//UserId
	public String w() {
		return this.userId.j();
	}

	public void L(String value) {
		userId.E(value);
	}
	
	//User Attributes
	public String n() {
		if (this.t()) return "";
		BJe key = this.GetKey(true);
		return key.o();
	}
	
	//Key Bits
	public int C() {
		if (this.t()) return 0;
		BJe key = this.GetKey(true);
		return key.i();
	}

	//HasSecret
	public bool j() {
		// Goes through g(), so this check can load a pending secret key.
		return this.g() != null;
	}

	//HasPublic
	public bool M() {
		return this.publicKey != null;
	}

	//KeyId
	public int S() {
		if (this.t()) return 0;
		// Unlike the other queries, this one prefers the public key.
		BJe key = this.GetKey(false);
		return key.g();
	}

	//Fingerprint
	public void H(edM fingerprint) {
		if (this.t()) return;
		BJe key = this.GetKey(true);
		key.H(fingerprint);
	}
	
	//Select key by PartnerId
	public void M(String id) {
		// With xpk set, the choice is handed to it; with only a keyring the key is looked up and
		// copied in; with neither, nothing changes.
		if (xpk != null) {
			xpk.n(id);
		} else if (keyring != null) {
			partnerId.E(id);
			BPx found = JH(id);
			if (found == null) {
				throw new ewr(114, BBJ.DU(114));
			}
			this.Assign(found);
		}
	}
	
	//Writer methods
	public void w(edM output) { //ExportPublicKeyBlock
		BJe key = this.GetKey(true);
		key.o(output);
	}

	public void E(edM output) { //ExportPrivateKeyBlock
		BJe key = this.GetKey(true);
		key.C(output);
	}

	public void C(edM output) { //ExportSubkeyBlock
		BJe key = this.GetKey(true);
		key.M(output);
	}

	//Reader methods
	//IsEmpty
	public bool t() {
		return this.g() == null && this.publicKey == null;
	}

	//Decrypt
	public void n(byte algorithm, BJt session, int storage) {
		// The password passed on comes from GetPassword for the given storage mode.
		this.ClearCache();
		if (!(j())) {
			throw new ewr(114, "The secret key is not available in the current key.");
		}

		this.g().t(algorithm, session, this.GetPassword(storage), storage);
	}

	public void P(eJf input, byte algorithm, BJv output, int storage, bool flag) {
		this.ClearCache();
		if (input == null) return;

		if (!(j())) {
			throw new ewr(114, "The secret key is not available in the current key.");
		}

		edM keyId = new edM();
		this.a(keyId);
		this.g().v(input, algorithm, keyId.j(), output, this.GetPassword(storage), storage, flag);
	}

	public bool S(BJv input, String id, eJf output) {
		// Returns false for missing input or output; without a public part, u() derives one from
		// the secret key.
		this.ClearCache();
		if (input == null || output == null) return false;
		if (!(this.M() || j())) {
			throw new ewr(114, "The public key is not available in the current key.");
		}
		return this.u().t(input, id, output); //need to return if sig matched
	}

	//Query subkey in keyring
	internal BPx t(String subkeyId) {	//FindSubkey
		if (keyring == null) return null;

		return JH(subkeyId);
	}

	internal void X(BJf packet) { //AddSecret
		this.ClearCache();
		if (packet == null) return;

		if (!(j())) {
			throw new ewr(114, "The secret key is not available in the current key.");
		}
		edM keyId = new edM();
		a(keyId);
		this.g().n(packet, keyId.j());
	}

	internal void B(BJf packet, int storage) { //AddPublic
		this.ClearCache();
		if (packet == null) return;

		if (!(this.M() || j())) {
			throw new ewr(114, "The public key is not available in the current key.");
		}
		this.u().w(packet, this.GetPassword(storage), storage);
	}
	
	internal void a(edM keyId) { //KeyId
		// Callers P and X confirm a secret key exists first. With a provider, arg[0] starts as the
		// user id, and whatever Qc leaves there becomes both the secret key's id and the result.
		// Without one, the user id is used directly.
		this.ClearCache();
		if (this.keyIdProvider != null) {
			keyId.E(this.w());
			String[] arg = new String[] {keyId.j()};
			edM fingerprint = new edM();
			edM id = new edM();
			H(fingerprint);
			g(id);
			this.keyIdProvider.Qc(fingerprint.j(), id.j(), arg);
			g().n(arg[0]); //set the secret keyid regardless
			keyId.E(arg[0]);
		} else {
			g().n(w()); //set the secret keyid regardless
			keyId.E(w());
		}
	}
	
	internal BJe u() {
		// When only the secret key exists, its public part is cloned once and cached in publicKey.
		if (this.publicKey == null && this.j()) {
			this.publicKey = new BJe();
			this.g().B(this.publicKey); //clone public key section
		}
		return this.publicKey;
	}

	internal void D(BJe key) {    //SetPublic
		this.publicKey = key;
	}

	internal void z(String grip) {    //set_PublicKeyGrip
		// A non-empty grip marks the secret key to be loaded on the next g(); an empty one cancels
		// that.
		keyGrip.E(grip);
		if (keyGrip.n() > 0) {
			this.secretState = SecretPending;
		} else {
			this.secretState = SecretNone;
		}
	}

	internal BJe g() {    //get_Private
		this.LoadSecret();
		return this.secretKey;
	}

	internal void Jv(BJe key) {    //SetPrivate
		this.secretKey = key;
	}

	internal void JJ(BPu tokenizer) {
		this.xpk = tokenizer;
	}

	internal void Jy(BPY provider) { //AttachKeyIdProvider
		this.keyIdProvider = provider;
	}

	//FOR KeyId, Query SK or PK
	internal bool Jf(String KeyId) {
		// Checks the secret key first, then the public key; null parts are skipped.
		if (secretKey != null && secretKey.k(KeyId))
			return true;
		else if (publicKey != null && publicKey.k(KeyId))
			return true;
		else
			return false;
	}
	//FOR KeyGrip, Query SK or PK
	internal bool Jg(String KeyGrip) {
		if (secretKey != null && secretKey.q(KeyGrip))
			return true;
		else if (publicKey != null && publicKey.q(KeyGrip))
			return true;
		else
			return false;
	}

	private BJe GetKey(bool preferSecret) {	//return private key only when it's not null
		// Throws 508 when both keys are null; the queries check t() first.
		if (preferSecret && secretKey != null) return secretKey;
		else if (publicKey != null) return publicKey;
		else if (secretKey != null) return secretKey;
		else throw new ewr(508, "No PGPKey, should not happen!");
	}
	
	private String GetPassword(int storage) {
		// Storage mode 99 uses the partner id as the password; any other mode passes "*".
		if (!(storage == 99)) {
			return "*";
		}
		return this.X();
	}

	private void Assign(BPx other) {
		// Copies the match's key references, secret state and grip, so a pending secret load still
		// happens on this instance.
		this.Jv(other.secretKey);
		this.D(other.publicKey);
		this.secretState = other.secretState;
		this.keyGrip.ag(other.keyGrip);
	}

	private void ClearCache() {
		if (publicKey != null) {
			this.publicKey.D();
		}
		if (secretKey != null) {
			secretKey.D();
		}
	}

	private void LoadSecret() {
		// Runs only while pending. It asks the public key for a path for the grip, builds the
		// secret key from it when BBJ.Dj accepts the path, and otherwise records SecretMissing. An
		// ewr is reported through xpk with code 117 when xpk is set and leaves SecretFailed, so no
		// retry follows.
		if (!(this.secretState == SecretPending)) return;
		edM path = new edM();
		try {
			this.publicKey.t(keyGrip.j(), path);
			if (BBJ.Dj(path.j())) {
				this.secretKey = new BJe();
				this.secretKey.H(this.publicKey, path.j(), keyGrip.j());
				this.secretState = SecretLoaded;
			} else {
				this.secretState = SecretMissing;
			}
		} catch (ewr ex) {
			if (this.xpk != null) {
				edM message = new edM();
				message.E("Failed to load GPG2 private key \"");
				message.M(path.j());
				message.M("\". Error: ");
				message.M(ewr.n(ex));
				xpk.FireError(117, message.j());
			}
			this.secretState = SecretFailed;
		}
	}

	internal void ff() {
		keyring = new BJd();
		keyring.P(xpk);
	}

	internal void g(String keyringPath, String passring, String keyid) {
		if (keyring == null) throw new ewr(508, "keyring is null, should not happen!");
		keyring.E(keyringPath, passring, keyid);
	}

	internal void o(byte[] keyringData, int keyringL, byte[] passring, int passringL) {
		if (keyring == null) throw new ewr(508, "keyring is null, should not happen!");
		keyring.P(keyringData, keyringL, passring, passringL);
	}

	internal BPx JH(String PartnerId) {
		if (keyring == null) throw new ewr(508, "keyring is null, should not happen!");
		return keyring.X(PartnerId);
	}

	public String q(bool IncludeSubkey, bool IncludePublic, bool IncludeSecret) {
		// Rebuilds dump on each call: a KeyId line, then the requested secret and public packet
		// dumps, with subkeys when IncludeSubkey is set.
		this.dump.k();

		this.dump.M("[KeyId: ");
		g(this.dump);
		this.dump.M("]\r\n");

		if (IncludeSecret) {
			if (secretKey != null) {
				this.dump.M(">Secret Key:\r\n");
				Bha packets = new Bha();
				BJe.o(secretKey, false, packets);
				BJx.M(this.dump, packets, IncludeSubkey);
			} else {
				this.dump.M(">No Secret Key\r\n");
			}
		}

		if (IncludePublic) {
			if (publicKey != null & IncludePublic) {
				this.dump.M(">Public Key:\r\n");
				Bha packets = new Bha();
				BJe.o(publicKey, false, packets);
				BJx.M(this.dump, packets, IncludeSubkey);
			} else {
				this.dump.M(">No Public Key\r\n");
			}
		}
		return this.dump.j();
	}

	public override string ToString() {
		// Includes subkeys and both key parts.
		return q(true, true, true);
	}
};
}
