/*
 * Provides static helpers for an OpenPGP implementation. It holds process-wide settings: a name
 * string, a FIPS flag, an AES provider flag, and symmetric, hash and compression preference lists
 * that are filled in on their first read. It maps numeric algorithm, curve, packet, subpacket and
 * error ids to and from names. Hash, cipher and signature objects are built through eJf after FIPS
 * checks, so fipsMode or ewY.vdr must be set before those factories run for the restriction to
 * take effect. Other helpers build file paths, read key files, normalize line endings and trailing
 * whitespace, and compute a two-byte additive checksum.
 */
using System;

namespace alviVia {
#pragma warning disable CS1591
	/// <summary>
	/// Every member except the empty instance constructor is static, so any setting changed here is
	/// shared by all callers in the process.
	/// </summary>
	internal sealed class BBJ {
		/// <summary>
		/// Set once from Bhq.hU() in the static constructor. t(directory, path) appends it when a
		/// directory does not already end in a slash or backslash.
		/// </summary>
		private static char directorySeparator;
		/// <summary>
		/// The pattern needs a name of one or more characters with no parentheses or angle
		/// brackets. An optional parenthesized comment may follow, then an optional angle-bracketed
		/// part with exactly one '@' between non-empty sides.
		/// </summary>
		private static edP userIdPattern;
		/// <summary>
		/// Read by the cipher factory j(int, byte[], ...), which passes providerFlag 1 only when
		/// this is true and the algorithm is 7, 8 or 9.
		/// </summary>
		private static bool useAesProvider;
		private static edM productName;
		/// <summary>
		/// These three lists start empty and are only seeded when i(), F() or M() first finds them
		/// empty. Values added through other paths before that first read stop the defaults from
		/// being used.
		/// </summary>
		private static edM symmetricPreferences;
		private static edM hashPreferences;
		private static edM compressionPreferences;
		/// <summary>
		/// When true, both factories named j accept only their listed algorithm ids, exactly as
		/// when ewY.vdr is set.
		/// </summary>
		private static bool fipsMode;
		/// <summary>
		/// Sets the key-id limit in i(edM): at most 2*xth entries are kept, which is 8 with the
		/// initial value 4.
		/// </summary>
		public static int xth;
		public static int[] W;
		/// <summary>
		/// Runs once before first use. Every field is assigned here before the default name is
		/// stored, so t() never sees an unset productName.
		/// </summary>
		static BBJ() {
			directorySeparator = Bhq.hU();
			userIdPattern = new edP("^([^\\(\\)<>]{1,})(\\s+\\([^\\(\\)]+\\))?(\\s+<[^<>@]+@[^<>@]+>)?$");
			useAesProvider = false;
			productName = new edM();
			symmetricPreferences = new edM();
			hashPreferences = new edM();
			compressionPreferences = new edM();
			fipsMode = false;
			xth = 4;
			W = new int[]{
				0, 8801531, 9098509, 825846, 9692897, 1419802, 1651692, 10452759,
				10584377, 2608578, 2839604, 11344079, 3303384, 11807523, 12104405, 4128302,
				12930697, 4391538, 5217156, 13227903, 5679208, 13690003, 14450021, 5910942,
				6606768, 14844747, 15604413, 6837830, 16197969, 7431594, 8256604, 16494759,
				840169, 9084178, 8783076, 18463, 10434312, 1670131, 1434117, 9678590,
				11358416, 2825259, 2590173, 10602790, 4109873, 12122826, 11821884, 3289031,
				13213536, 5231515, 4409965, 12912278, 5929345, 14431610, 13675660, 5693559,
				6823513, 15618722, 14863188, 6588335, 16513208, 8238147, 7417269, 16212302,
				1680338, 10481449, 9664223, 1391140, 9061683, 788936, 36926, 8838341,
				12067563, 4091408, 3340262, 11844381, 2868234, 11372785, 10555655, 2579964,
				14478683, 5939616, 5650518, 13661357, 5180346, 13190977, 12967607, 4428364,
				8219746, 16457881, 16234863, 7468436, 15633027, 6866552, 6578062, 14816117,
				1405499, 9649856, 10463030, 1698765, 8819930, 55329, 803287, 9047340,
				11858690, 3325945, 4072975, 12086004, 2561507, 10574104, 11387118, 2853909,
				13647026, 5664841, 5958079, 14460228, 4446803, 12949160, 13176670, 5194661,
				7454091, 16249200, 16476294, 8201341, 14834538, 6559633, 6852199, 15647388,
				3360676, 11864927, 12161705, 4185682, 10527045, 2551230, 2782280, 11286707,
				9619101, 1346150, 1577872, 10379115, 73852, 8875143, 9172337, 899466,
				16124205, 7357910, 8182816, 16421083, 6680524, 14918455, 15678145, 6911546,
				5736468, 13747439, 14507289, 5968354, 12873461, 4334094, 5159928, 13170435,
				4167245, 12180150, 11879232, 3346363, 11301036, 2767959, 2532769, 10545498,
				10360692, 1596303, 1360505, 9604738, 913813, 9157998, 8856728, 92259,
				16439492, 8164415, 7343561, 16138546, 6897189, 15692510, 14936872, 6662099,
				5986813, 14488838, 13733104, 5750795, 13156124, 5174247, 4352529, 12855018,
				2810998, 11315341, 10498427, 2522496, 12124823, 4148844, 3397530, 11901793,
				9135439, 862644, 110658, 8912057, 1606574, 10407765, 9590435, 1317464,
				15706879, 6940164, 6651890, 14889737, 8145950, 16384229, 16161043, 7394792,
				5123014, 13133629, 12910283, 4370992, 14535975, 5997020, 5707818, 13718737,
				2504095, 10516836, 11329682, 2796649, 11916158, 3383173, 4130419, 12143240,
				8893606, 129117, 876971, 9121104, 1331783, 9576124, 10389322, 1625009,
				14908182, 6633453, 6925851, 15721184, 7380471, 16175372, 16402682, 8127489,
				4389423, 12891860, 13119266, 5137369, 13704398, 5722165, 6015427, 14517560
			};
			productName.E("IPWorks OpenPGP 2022");
		}
		public static string t() {
			return productName.j();
		}
		public static void R(string name){
			productName.E(name);
		}
		/// <summary>
		/// Fills the list lazily: if n() is not positive, B receives the default from V(). The
		/// ewY.vdr check then runs on every call, not only the first. If ap reports BPv.g, F is
		/// called with BPv.W and 4, so the result depends on ewY.vdr at call time.
		/// </summary>
		public static byte[] i() {
			if (!(symmetricPreferences.n() > 0)) {
				symmetricPreferences.B(V());
			}
			if(ewY.vdr && symmetricPreferences.ap(BPv.g)) {
				symmetricPreferences.F(BPv.W, 4);
			}
			return symmetricPreferences.Y();
		}
		/// <summary>
		/// Calls i() first so the count includes any default seeded on first use instead of
		/// reporting zero.
		/// </summary>
		public static int B() {
			i();
			return symmetricPreferences.n();
		}
		/// <summary>
		/// Default symmetric list chosen by ewY.vdr. DQ returns its first element for a null or
		/// empty name.
		/// </summary>
		public static byte[] V() {
			return ewY.vdr ? BPv.W : BPv.g;
		}
		/// <summary>
		/// Same lazy pattern as i(): seeds from D() when empty, then when ewY.vdr is set and ap
		/// finds BPv.R, calls F with BPv.D and 4.
		/// </summary>
		public static byte[] F() {
			if (!(hashPreferences.n() > 0 )) {
				hashPreferences.B(D());
			}
			if(ewY.vdr && hashPreferences.ap(BPv.R)) {
				hashPreferences.F(BPv.D, 4);
			}
			return hashPreferences.Y();
		}
		/// <summary>
		/// Calls F() first so an unseeded list is counted after seeding.
		/// </summary>
		public static int H() {
			F();
			return hashPreferences.n();
		}
		/// <summary>
		/// Dk returns the first element of this array when given an empty hash name.
		/// </summary>
		public static byte[] D() {
			return ewY.vdr ? BPv.D : BPv.R;
		}
		/// <summary>
		/// Unlike the symmetric and hash lists, the compression default is BPv.j whatever ewY.vdr
		/// is. Hi uses BPv.j[0] for an empty name.
		/// </summary>
		public static byte[] M() {
			if (!(compressionPreferences.n() > 0 )) {
				compressionPreferences.F(BPv.j, 4);
			}
			return compressionPreferences.Y();
		}
		/// <summary>
		/// Calls M() first so the count reflects the seeded default.
		/// </summary>
		public static int S() {
			M();
			return compressionPreferences.n();
		}
		public static bool a() {
			return fipsMode;
		}
		public static void D(bool enabled) {
			fipsMode = enabled;
		}
		public static bool k() {
			return useAesProvider;
		}
		public static void H(bool enabled) {
			useAesProvider = enabled;
		}
		/// <summary>
		/// Trims keyId to its last 2*xth entries when longer, assuming ac drops from the front.
		/// With xth 4 and n() of 16, ac receives 8. Values of 8 or fewer are left unchanged.
		/// </summary>
		public static void i(edM keyId) {
			int maxLength = 2*xth;
			if (keyId.n() > maxLength) {
				keyId.ac(keyId.n()-maxLength);
			}
		}
		/// <summary>
		/// Converts days to seconds. The product is computed in int before the cast, so up to 24855
		/// days fits. 24856 days gives 2,147,558,400, which exceeds int.MaxValue and wraps in an
		/// unchecked context. Negative days become large unsigned values.
		/// </summary>
		public static uint g(int days) {
			return (uint)(days * 86400);
		}
		/// <summary>
		/// Feeds the first length bytes, delegating to M with start 0 and end length.
		/// </summary>
		public static void E(eJf hash, byte[] data, int length){
			M(hash, data, 0, length);
		}
		/// <summary>
		/// end is exclusive, and hash.M receives the count end-start with false as its last
		/// argument. A null hash, null data, or end not greater than start is ignored silently. For
		/// example, start 3 and end 3 adds nothing.
		/// </summary>
		public static void M(eJf hash, byte[] data, int start, int end){
			if(!(hash!=null&& data!=null)||!(end>start))return ;
			hash.M(data, start, end-start, false);
		}
		/// <summary>
		/// The same call as M but with true as the last argument. Null data is replaced by ewY.h
		/// with length 0, so the final call still happens whenever hash is not null.
		/// </summary>
		public static void P(eJf hash, byte[] data, int length){
			if(hash==null)return ;
			if(data==null){
				data=ewY.h;
				length=0;
			}
			hash.M(data, 0, length, true);
		}
		public static void Y(eJf hash, edM output){
			output.a(hash.z());
		}
		public static void o(eJf hash, edw output){
			output.o(hash.z());
		}
		/// <summary>
		/// Creates a hash object for an algorithm id. Under fipsMode or ewY.vdr only ids 2, 8, 9,
		/// 10 and 11 pass (HD: SHA1, SHA256, SHA384, SHA512, SHA224). For example, id 1 throws ewr
		/// 126 "MD5 is not a FIPS compliant algorithm."
		/// </summary>
		public static eJf j(int algorithm){
			if (fipsMode||ewY.vdr){
				if (!(algorithm==2||algorithm==8||algorithm==9||algorithm==10||algorithm==11))
				{
					edM message=new edM();
					message.E(HD(algorithm));
					message.M(" is not a FIPS compliant algorithm.");
					throw new ewr(126, message.j());
				}
			}
			try{
				eJf hash=new eJf();
				// Passes the HD name, with 1 when ewY.vdr is set and 0 otherwise. Any
				// CryptographicException from setup is rethrown as ewr so callers handle a single
				// exception type.
				hash.n(HD(algorithm), ewY.vdr ? 1 : 0);
				return hash;
			}
			catch(System.Security.Cryptography.CryptographicException ex){
				throw new ewr(ex);
			}
		}
		/// <summary>
		/// Any exception from GM, not only cryptographic ones, is rethrown wrapped in ewr.
		/// </summary>
		public static eJf F(eJf hash){
			try{
				return hash.GM();
			}
			catch(System.Exception ex){
				throw new ewr(ex);
			}
		}
		/// <summary>
		/// Verifies r and s against a digest, choosing the branch by the runtime type of key. r and
		/// s are first concatenated unpadded. The DSA and EC branches clear and rebuild this with
		/// fixed widths, while RSA uses the plain concatenation. ElGamal throws 134 and unknown key
		/// types return false.
		/// </summary>
		public static bool X(object key, byte[] rBytes, int rLength, byte[] sBytes, int sLength, byte[] digest, int digestLength, string hashName){
			edM signature=new edM();
			signature.i(rBytes, rLength);
			signature.i(sBytes, sLength);
			if(key is ePx) { 
				throw new ewr(134, "Could not create asymmetric algorithm: \"ElGamal\" signature not supported.");
			}
			if(key is System.Security.Cryptography.DSAParameters) { 
				System.Security.Cryptography.DSAParameters dsaKey=((System.Security.Cryptography.DSAParameters)key);
				// The digest must be at least as long as Q in bytes. With Q of 32 bytes, a 20-byte
				// SHA1 digest throws 120 "Requires a 256 bit or larger hash."
				if (dsaKey.Q.Length>digestLength) {
					throw new ewr(120, "Incorrect hash size for DSA.  Requires a " + (dsaKey.Q.Length*8).ToString() + " bit or larger hash.");
				}
				// A longer digest is cut to its leftmost Q-length bytes. With Q of 20 bytes and a
				// 32-byte SHA256 digest, the first 20 bytes are kept and digestLength becomes 20.
				if (dsaKey.Q.Length<digestLength) {
					digestLength=dsaKey.Q.Length;
					digest=ewa.B(digest, 0, digestLength);
				}
				// Rebuilds the signature with r left-padded with zero characters to digestLength
				// (by now the Q length), then s padded so the total reaches twice that. With width
				// 20 and a 19-byte r, one zero is added before r.
				signature.k();
				while (rLength+signature.n()<digestLength) signature.aM('\0');
				signature.i(rBytes, rLength);
				while (sLength+signature.n()<digestLength*2) signature.aM('\0');
				signature.i(sBytes, sLength);
				try {
					eJf verifier=new eJf();
					verifier.u(dsaKey);
					bool valid=false;
					valid = verifier.o(signature.Y(), digest, hashName);
					
					return valid;
				}
				catch(System.Security.Cryptography.CryptographicException){
					return (false);
				}
			}
			else if(key is JzK) { 
				JzK ecKey=((JzK)key);
				// The required digest size comes from the curve id. DT throws 144 for curves other
				// than 0, 1, 2, 3 and 10, so verification with other curves fails before any
				// padding.
				int hashBytes = DT(ecKey.uzs)/8;
				if (hashBytes>digestLength) {
					throw new ewr(120, "Incorrect hash size for ECDSA.  Requires a " + (hashBytes*8).ToString() + " bit or larger hash.");
				}
				signature.k();
				// Here r and s are padded to the width reported by ecKey.S(), not to the digest
				// length as in the DSA branch.
				int componentSize = ecKey.S();
				while (rLength+signature.n()<componentSize) signature.aM('\0');
				signature.i(rBytes, rLength);
				while (sLength+signature.n()<componentSize*2) signature.aM('\0');
				signature.i(sBytes, sLength);
				try {
					eJf verifier=new eJf();
					verifier.H(ecKey);
					bool valid=false;
					// fv() selects between nU and nn. The signing method n uses the same flag to
					// choose o or k and to skip digest truncation.
					if (ecKey.fv()) {
 						valid = verifier.nU(digest, signature.Y());
					}
					else {
 						valid = verifier.nn(digest, signature.Y());
					}
					
					return valid;
				}
				catch(System.Security.Cryptography.CryptographicException){
					return (false);
				}
			}
			else if(key is System.Security.Cryptography.RSAParameters) { 
				// RSA gets the unpadded r||s concatenation built at the top of the method.
				System.Security.Cryptography.RSAParameters rsaKey=((System.Security.Cryptography.RSAParameters)key);
				try {
					eJf verifier=new eJf();
					verifier.t(rsaKey);
					bool valid=false;
					valid = verifier.u(signature.Y(), digest, hashName);
					
					return valid;
				}
				catch(System.Security.Cryptography.CryptographicException){
					return (false);
				}
			}
			else {
				return (false);
			}
		}
		/// <summary>
		/// Signs a digest with the key's algorithm and appends the result to signature through a.
		/// Unlike X, an unrecognized key type throws 134 instead of returning false.
		/// </summary>
		public static void n(object key, byte[] digest, int digestLength, string hashName, edM signature){
			if(key is ePx) { 
				throw new ewr(134, "Could not create asymmetric algorithm: \"ElGamal\" signature not supported.");
			}
			if(key is System.Security.Cryptography.DSAParameters) { 
				System.Security.Cryptography.DSAParameters dsaKey=((System.Security.Cryptography.DSAParameters)key);
				if (dsaKey.Q.Length>digestLength) {
					edM message=new edM();
					message.E("Incorrect hash size for DSA.  Requires a ");
					message.S(dsaKey.Q.Length*8);
					message.M(" bit or larger hash.");
					throw new ewr(120, message.j());
				}
				// Truncates exactly as verification does, so a signature made here is checked
				// against the same leading bytes.
				if (dsaKey.Q.Length<digestLength) {
					digest=ewa.B(digest, 0, dsaKey.Q.Length);
					digestLength=dsaKey.Q.Length;
				}
				eJf signer=new eJf();
				signer.u(dsaKey);
				signature.a(signer.H(digest, hashName));
			}
			else if(key is JzK) { 
				JzK ecKey=((JzK)key);
				int hashBytes=DT(ecKey.uzs)/8;
				if (hashBytes>digestLength) {
					edM message=new edM();
					// The message is built with a %d placeholder filled from hashBytes*8. Curve 0
					// yields "Requires a 256 bit or larger hash."
					message.B("Incorrect hash size for ECDSA.  Requires a %d bit or larger hash.", new object[]{hashBytes*8});
					throw new ewr(120, message.j());
				}
				// Truncation applies only when fv() is false. For example, curve 0 (DT 256, so 32
				// bytes) with a 64-byte digest signs only the first 32 bytes, while an fv() key
				// gets the full digest.
				if (!ecKey.fv()&&hashBytes<digestLength) {
					digest=ewa.B(digest, 0, hashBytes);
					digestLength=hashBytes;
				}
				eJf signer=new eJf();
				signer.H(ecKey);
				if (ecKey.fv()) {
					signature.a(signer.o(digest));
				}
				else {
					signature.a(signer.k(digest));
				}
			}
			else if(key is System.Security.Cryptography.RSAParameters) { 
				System.Security.Cryptography.RSAParameters rsaKey=((System.Security.Cryptography.RSAParameters)key);
				eJf signer=new eJf();
				signer.t(rsaKey);
				signature.a(signer.L(digest, hashName));
			}
			else {
				throw new ewr(134, "Unsupported asymmetric algorithm.");
			}
		}
		/// <summary>
		/// Picks a hash id whose HR width is at least minimumBits, but only for key algorithms 19,
		/// 17 and 22 (ECDSA, DSA, EdDSA). If DO throws, algorithm stays 1 and defaultHash is
		/// returned unchanged.
		/// </summary>
		public static byte j(string keyAlgorithm, int minimumBits, byte defaultHash){
			byte algorithm=(byte)1;
			try {
				algorithm = DO(keyAlgorithm);
			}
			catch(ewr){}
			if (algorithm==19||algorithm==17||algorithm==22) {
				// Tries the default first, then 2, 11, 8, 9, 10 in rising width (160, 224, 256,
				// 384, 512). With default 2 and minimumBits 256 this returns 8. If none is wide
				// enough, the default is returned. HR throws 126 if defaultHash is not a known
				// hash id.
				if (HR(defaultHash)>=minimumBits) return defaultHash;
				if (HR((byte)2)>=minimumBits) return (byte)(2);
				if (HR((byte)11)>=minimumBits) return (byte)(11);
				if (HR((byte)8)>=minimumBits) return (byte)(8);
				if (HR((byte)9)>=minimumBits) return (byte)(9);
				if (HR((byte)10)>=minimumBits) return (byte)(10);
				return defaultHash;
			}
			else {
				return defaultHash;
			}
		}
		/// <summary>
		/// Creates a cipher object. Under fipsMode or ewY.vdr only ids 7, 8, 9 and 2 are accepted,
		/// and any other id throws ewr 125 naming the algorithm through HW.
		/// </summary>
		public static eJf j(int algorithm, byte[] key, byte[] iv, bool forEncryption, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding){
			if (fipsMode||ewY.vdr){
				if (!(algorithm==7||algorithm==8||algorithm==9||algorithm==2))
				{
					edM message=new edM();
					message.E(HW(algorithm));
					message.M(" is not a FIPS compliant algorithm.");
					throw new ewr(125, message.j());
				}
			}
			try{
				eJf cipher=new eJf();
				int providerFlag = 0;
				if (useAesProvider && (algorithm==7||algorithm==8||algorithm==9)) {
					providerFlag = 1;
				}
				// Passes the Hj name, which is "AES" for all of 7, 8 and 9. CryptographicException
				// is rethrown as ewr.
				cipher.R(Hj(algorithm), key, iv, forEncryption, mode, padding, providerFlag, "");
				return cipher;
			}
			catch(System.Security.Cryptography.CryptographicException ex){
				throw new ewr(ex);
			}
		}
		/// <summary>
		/// Looks up by the Hj name, so ids 7, 8 and 9 give the same answer, and unknown ids pass
		/// the fallback string to RL.
		/// </summary>
		public static int E(int algorithm){
			return eJf.RL(Hj(algorithm));
		}
		public static byte[] C(JaY key){
			return JzP.cj(key);
		}
		public static void V(edw output, int length){
			output.o(eJf.X(length));
		}
		public static void F(edM output, int length){
			output.a(eJf.X(length));
		}
		/// <summary>
		/// Requires the first byte to be 64 (0x40) and returns the remaining bytes; any other first
		/// byte throws 109. An empty array fails on point[0] before that check. a() is the inverse,
		/// so k(a(p)) has the same bytes as p.
		/// </summary>
		public static byte[] k(byte[] point){
			if (!(point[0]==64)) {
				throw new ewr(109, "Unsupported EdDSA point format.");
			}
			return ewa.B(point, 1, point.Length-1);
		}
		public static byte[] a(byte[] point){
			byte[] prefixed=new byte[point.Length+1];
			prefixed[0]=64;
			Bhu.k(point, 0, prefixed, 1, point.Length);
			return prefixed;
		}
		/// <summary>
		/// Current time converted through ToTimestamp, the same scale that ToDateTime reads back.
		/// </summary>
		public static long w(){
			return ToTimestamp(edz.w());
		}
		/// <summary>
		/// Sums bytes modulo 65536 and appends the sum high byte first. For example, bytes 0xFF,
		/// 0x02 sum to 257, giving 0x01, 0x01. Null data gives two zero bytes, and length must not
		/// exceed data.Length.
		/// </summary>
		public static void D(byte[] data, int length, edM output){
			int sum = 0;
			for (int i=0; data!=null&&i < length; i++)
			{
				sum = sum + (data[i] & 0xff);
				sum = sum % 0x10000;
			}
			
			output.aa((byte)((sum&0xff00)>>8));
			output.aa((byte)(sum&0xff));
		}
		private static edz ToDateTime(long timestamp){
			return new edz(new System.DateTime(Bhf.i(timestamp)));
		}
		private static long ToTimestamp(edz time){
			return Bhf.n(time.B().Ticks);
		}
		/// <summary>
		/// Null is treated as length 0 so callers need no separate null check.
		/// </summary>
		public static int DD (byte[] data) {
			return data == null ? 0 : data.Length;
		}
		public static bool DH(byte value){
			return (value&0x80)==0;
		}
		/// <summary>
		/// Reads the id from a tag byte by the format bit (bit 6). 0xC2 has bit 6 set and gives
		/// 0xC2 &amp; 0x3F = 2. 0x88 has it clear and gives (0x88 &amp; 0x3C) &gt;&gt; 2 = 2.
		/// </summary>
		public static int Di(byte tag){
			bool newFormat=w(tag, 6);
			if(newFormat){
				return tag&0x3f;
			}
			else {
				return (tag&0x3c)>>2;
			}
		}
		/// <summary>
		/// Only directory affects the result: true when it is null or empty, otherwise whatever DW
		/// reports for it.
		/// </summary>
		public static bool t(string directory, string fileName, string extra){
			if(Dm(directory))return true;
			return DW(directory);
		}
		/// <summary>
		/// Resolves a path. With no directory, fileName is used as is. When DW accepts the
		/// directory, an absolute fileName (per Dg) is kept and a relative one is joined through M.
		/// Otherwise the directory string itself is written.
		/// </summary>
		public static void S(string directory, string fileName, edM path){
			if(Dm(directory)){
				path.E(fileName);
			}
			else if(DW(directory)){
				if(Dg(fileName)){
					path.E(fileName);
				}
				else {
					M(directory, fileName, path);
				}
			}
			else {
				path.E(directory);
			}
		}
		/// <summary>
		/// Treats a path as absolute when it starts with a slash or backslash, or when ar(':')
		/// returns 1. Null or empty input is never absolute.
		/// </summary>
		public static bool Dg(string path){
			edM buffer=new edM();
			buffer.E(path);
			if(buffer.n()==0)return false;
			if(buffer.aS("\\")||buffer.aS("/"))return true;
			if(buffer.ar(':')==1)return true;
			return false;
		}
		public static bool DW(string path){
			return new Bhq(path).hl();
		}
		public static bool Dj(string path){
			return new Bhq(path).pp();
		}
		public static void Dy(string path){
			// Checks existence first, so a missing file is ignored rather than attempted.
			if(System.IO.File.Exists(path)){
				System.IO.File.Delete(path);
			}
		}
		/// <summary>
		/// Appends directorySeparator only when the directory is non-empty and does not already end
		/// in '\' or '/'. "keys" gets a separator added, "keys/" is left as is, and an empty
		/// directory adds nothing.
		/// </summary>
		public static void t(string directory, edM path){
			path.E(directory);
			if(path.n()==0)return ;
			if(!path.ax("\\")&&!path.ax("/")){
				path.aM(BBJ.directorySeparator);
			}
		}
		/// <summary>
		/// path.k() runs before writing the directory, so whatever path held earlier does not
		/// prefix the joined result.
		/// </summary>
		public static void M(string directory, string fileName, edM path){
			path.k();
			t(directory, path);
			path.M(fileName);
		}
		/// <summary>
		/// Reads the file in 4096-byte chunks until TJ returns 0 or less, appending each chunk.
		/// Read failures become ewr 115, and a failure in vQ during cleanup is swallowed so it
		/// cannot replace the original exception.
		/// </summary>
		public static void R(string fileName, edM output){
			int count=0;
			byte[] buffer=new byte[4096];
			BSS stream=null;
			try{
				stream=new BSS(fileName);
				while((count=stream.TJ(buffer)) > 0 ){
					output.i(buffer, count);
				}

			}
			catch(System.IO.IOException ex){
				throw new ewr(115, "Read key file error: " + ewr.n(ex));
			}
			finally{
				if(stream!=null){
					try{
						stream.vQ();
					}
					catch(System.IO.IOException){
					}
				}
			}
		}
		public static int Db(string value){
			if(Dm(value))return 0;
			return value.Length;
		}
		/// <summary>
		/// Strips CR and LF only at both ends, keeping inner line breaks. "\r\nabc\n" becomes
		/// "abc".
		/// </summary>
		public static void DF(edM text){
			while(text.aS("\r")||text.aS("\n")){
				text.ac(1);
			}
			while(text.ax("\r")||text.ax("\n")){
				text.S(0, text.n()-1);
			}
		}
		/// <summary>
		/// Writes each byte as a character, inserting CR before any LF not already preceded by CR
		/// within this buffer. "a\nb\r\n" becomes "a\r\nb\r\n". A CR ending an earlier call is not
		/// seen, so an LF at index 0 always gets a CR.
		/// </summary>
		public static void V(byte[] data, int length, edM output){
			char ch;
			for (int i=0; i < length; i++)
			{
				ch = (char)(data[i]);
				if (ch=='\n') {
					if (i==0) {
						output.aM('\r');
					}
					else {
						if (!(data[i-1]==13))
						{
							output.aM('\r');
						}
					}
				}
				output.aM( ch);
			}
		}
		/// <summary>
		/// Processes the whole input as the final chunk, so its trailing partial line is trimmed
		/// and written.
		/// </summary>
		public static void L(edM input, edM output){
			S(input.Y(), input.n(), true, output, null);
		}
		/// <summary>
		/// Removes spaces and tabs before each CR or LF while streaming. Leftover bytes from the
		/// previous call in remainder are prepended before scanning.
		/// </summary>
		public static void S(byte[] data, int length, bool last, edM output, edM remainder){
			char ch;
			int lineStart=0;
			int contentEnd=0;
			byte[] chunk=null;
			if(remainder!=null&&remainder.n()>0){
				chunk=new byte[length];
				Bhu.k(data, 0, chunk, 0, length);
				length=length+remainder.n();
				data=new byte[length];
				Bhu.k(remainder.Y(), 0, data, 0, remainder.n());
				Bhu.k(chunk, 0, data, remainder.n(), chunk.Length);
			}
			for (int i=0; i < length; i++)
			{
				ch=(char)(data[i]);
				if(ch=='\r'||ch=='\n'){
					// contentEnd is not reset per line. After a break it is at most the break's
					// index, which is below the new lineStart, so a whitespace-only line writes
					// nothing before its break.
					if(contentEnd>lineStart){
						chunk=new byte[contentEnd-lineStart];
						Bhu.k(data, lineStart, chunk, 0, chunk.Length);
						output.a(chunk);
					}
					output.aM( ch);
					lineStart=i+1;
				}
				else if(ch!=' '&&ch!='\t'){
					contentEnd=i+1;
				}
			}
			// A final line without a break is trimmed and written when last is true. Otherwise it
			// is kept whole, whitespace included, in remainder, because more text may follow. For
			// example, "ab  \ncd " with last false writes "ab\n" and keeps "cd ". Without a
			// remainder, that tail is not written.
			if(lineStart<length){
				chunk=new byte[length-lineStart];
				Bhu.k(data, lineStart, chunk, 0, chunk.Length);
				if(last){
					int end;
					end=chunk.Length-1;
					while(end >= 0 && (chunk[end]==32 || chunk[end]==9))end--;
					output.i(chunk, end+1);
				}
				else {
					if(remainder!=null){
						remainder.B(chunk);
					}
				}
			}
			else {
				// Input ending exactly on a break leaves nothing pending, so remainder is cleared.
				if(remainder!=null){
					remainder.k();
				}
			}
		}
		public static bool Dm(string value){
			return value==null||!(value.Length>0);
		}
		/// <summary>
		/// An unknown code makes DU return "", so the result then starts with a space before
		/// detail.
		/// </summary>
		public static string j(int code, string detail){
			return DU(code)+" "+detail;
		}
		public static string DU(int code){
			switch(code){
				case 105:
					return ("Cannot decode PGP Packet.");
				case 106:
					return ("Cannot encode PGP Packet.");
				case 107:
					return ("Unknown PGP Packet tag.");
				case 112:
					return ("Feature not supported.");
				case 113:
					return ("Secret data was not encrypted.");
				case 101:
					return ("Cannot decode ASCII Armor data.");
				case 102:
					return ("Unknown ASCII Armor data type.");
				case 103:
					return ("Checksum failed.");
				case 104:
					return ("Unknown ASCII Armor header.");
				case 114:
					return ("Cannot find the key.");
				case 121:
					return ("Invalid UserId.");
				case 122:
					return ("Invalid passphrase.");
				case 123:
					return ("Data encryption failed.");
				case 120:
					return ("Cannot create signature.");
				case 128:
					return ("Invalid key usage.");
				case 129:
					return ("Component is busy.");
				case 111:
					return ("Internal error.");
				case 131:
					return ("Data is not compressed.");
				case 141:
					return ("No input data.");
				case 130:
					return ("Cannot decrypt data.");
				case 147:
					return ("Cannot decode kbx keyring.");
			}
			return "";
		}
		/// <summary>
		/// Writes value as exactly size bytes through ewa.cn, appended as one block.
		/// </summary>
		public static void H(edM output, long value, int size){
			byte[] bytes=new byte[size];
			ewa.cn(value, bytes, 0, size);
			output.a(bytes);
		}
		public static int k(byte[] data, int offset, int length){
			return ewa.P(data, offset, length);
		}
		public static void w(edM output, byte[] data, int offset, int length){
			output.M(ewa.Bj(data, offset, length));
		}
		public static void k(edM output, string text){
			output.a(ewa.Bh(text));
		}
		public static void E(string path, edM output){
			output.E(System.IO.Path.GetFileName(path));
		}
		/// <summary>
		/// Bit 0 is the least significant. w(0x40, 6) is true, which is how Di tests the format
		/// bit.
		/// </summary>
		public static bool w(byte value, int bit){
			return(value&(1<<bit)) != 0;
		}
		public static void g(byte[] source, int sourceOffset, byte[] destination, int destinationOffset, int length){
			ewz.X(source, sourceOffset, destination, destinationOffset, length);
		}
		public static int g(int first, int second){
			return first < second ? first : second;
		}
		/// <summary>
		/// Returns the bit size for a symmetric id: 128 for IDEA, CAST5, Blowfish and AES128, 192
		/// for TripleDES and AES192, 256 for AES256 and Twofish. Plaintext and unknown ids give 0.
		/// </summary>
		public static int Dx(int algorithm){
			switch(algorithm){
				case 0:
					return 0;
				case 1:
					return 128;
				case 2:
					return 192;
				case 3:
					return 128;
				case 4:
					return 128;
				case 7:
					return 128;
				case 8:
					return 192;
				case 9:
					return 256;
				case 10:
					return 256;
				default:
					return 0;
			}
		}
		/// <summary>
		/// Null or empty arrays return false without scanning.
		/// </summary>
		public static bool n(byte[] values, byte value){
			if(values==null||values.Length==0)return (false);
			for (int i=0; i < values.Length; i++)
			{
				if(values[i]==value)return (true);
			}
			return (false);
		}
		/// <summary>
		/// Only ASCII letters and digits count; accented letters and other Unicode letters do not.
		/// </summary>
		public static bool Ds(char ch){
			if(ch >= 'a' && ch <= 'z')return true;
			if(ch >= 'A' && ch <= 'Z')return true;
			if(ch >= '0' && ch <= '9')return true;
			return false;
		}
		/// <summary>
		/// Maps a curve OID to the ids used by DE, DN and DT. Branches are tested in order and the
		/// first match wins. An unknown OID returns -1 rather than throwing.
		/// </summary>
		public static int Dl(byte[] oid){
			if(ewa.US(BPv.y, oid)){
				return 0;
			}
			else if (ewa.US(BPv.b, oid)){
				return 1;
			}
			else if (ewa.US(BPv.F, oid)){
				return 2;
			}
			else if (ewa.US(BPv.U, oid)){
				return 3;
			}
			else if (ewa.US(BPv.x, oid)){
				return 5;
			}
			else if (ewa.US(BPv.m, oid)){
				return 10;
			}
			else if (ewa.US(BPv.s, oid)){
				return 14;
			}
			else if (ewa.US(BPv.l, oid)){
				return 16;
			}
			else if (ewa.US(BPv.E, oid)){
				return 17;
			}
			else {
				return -1;
			}
		}
		/// <summary>
		/// Inverse of Dl for ids 0, 1, 2, 3, 5, 10, 14, 16 and 17. Any other id throws 144.
		/// </summary>
		public static byte[] DE(int curve){
			if(curve==0){
				return BPv.y;
			}
			else if (curve==1){
				return BPv.b;
			}
			else if (curve==2){
				return BPv.F;
			}
			else if (curve==3){
				return BPv.U;
			}
			else if (curve==5){
				return BPv.x;
			}
			else if (curve==10){
				return BPv.m;
			}
			else if (curve==14){
				return BPv.s;
			}
			else if (curve==16){
				return BPv.l;
			}
			else if (curve==17){
				return BPv.E;
			}
			else
				throw new ewr(144, "Unknown ecc algorithm: "+curve.ToString()+".");
		}
		/// <summary>
		/// Gives the hash size in bits only for curves 0, 1, 2, 3 and 10. Curve 2 (secp521r1)
		/// yields 512, so 64-byte digests are required. Curves 5, 14, 16 and 17 throw 144, which
		/// stops signing and verification in n and X.
		/// </summary>
		public static int DT(int curve){
			if(curve==0)return 256;
			else if (curve==1)return 384;
			else if (curve==2)return 512;
			else if (curve==3)return 256;
			else if (curve==10)return 256;
			else
				throw new ewr(144, "Unknown algorithm: "+curve.ToString()+".");
		}
		/// <summary>
		/// Names a signature type, with a fixed fallback string for ids not listed.
		/// </summary>
		public static string DC(int type){
			switch(type){
				case 0:
					return ("Signature of a binary document");
				case 1:
					return ("Signature of a canonical text document");
				case 2:
					return ("Standalone signature");
				case 16:
					return ("Generic certification of a User ID and Public-Key packet");
				case 17:
					return ("Persona certification of a User ID and Public-Key packet");
				case 18:
					return ("Casual certification of a User ID and Public-Key packet");
				case 19:
					return ("Positive certification of a User ID and Public-Key packet");
				case 24:
					return ("Subkey Binding Signature");
				case 25:
					return ("Primary Key Binding Signature");
				case 31:
					return ("Signature directly on a key");
				case 32:
					return ("Key revocation signature");
				case 40:
					return ("Subkey revocation signature");
				case 48:
					return ("Certification revocation signature");
				case 64:
					return ("Timestamp signature");
				case 80:
					return ("Third-Party Confirmation signature");
			}
			return "Unsupported Signature Type!!!";
		}
		/// <summary>
		/// Names a packet tag such as those returned by Di. Unlisted tags get the fallback text.
		/// </summary>
		public static string Dv(int tag){
			switch(tag){
				case 1:
					return ("Public-Key Encrypted Session Key Packet");
				case 2:
					return ("Signature Packet");
				case 3:
					return ("Symmetric-Key Encrypted Session Key Packet");
				case 4:
					return ("One-Pass Signature Packet");
				case 5:
					return ("Secret-Key Packet");
				case 6:
					return ("Public-Key Packet");
				case 7:
					return ("Secret-Subkey Packet");
				case 8:
					return ("Compressed Data Packet");
				case 9:
					return ("Symmetrically Encrypted Data Packet");
				case 10:
					return ("Marker Packet (Obsolete Literal Packet)");
				case 11:
					return ("Literal Data Packet");
				case 12:
					return ("Trust Packet");
				case 13:
					return ("User ID Packet");
				case 14:
					return ("Public-Subkey Packet");
				case 17:
					return ("User Attribute Packet");
				case 18:
					return ("Symmetrically Encrypted Integrity Protected Data Packet");
				case 19:
					return ("Modification Detection Code Packet");
			}
			return "UNKNOWN Packet!!!";
		}
		/// <summary>
		/// Names a subpacket type, with a fallback for unlisted ids.
		/// </summary>
		public static string Dp(int type){
			switch(type){
				case 2:
					return ("Signature Creation Time");
				case 3:
					return ("Signature Expiration Time");
				case 4:
					return ("Exportable Certification");
				case 5:
					return ("Trust Signature");
				case 6:
					return ("Regular Expression");
				case 7:
					return ("Revocable");
				case 9:
					return ("Key Expiration Time");
				case 10:
					return ("Placeholder for backward compatibility");
				case 11:
					return ("Preferred Symmetric Algorithms");
				case 12:
					return ("Revocation Key");
				case 16:
					return ("Issuer");
				case 20:
					return ("Notation Data");
				case 21:
					return ("Preferred Hash Algorithms");
				case 22:
					return ("Preferred Compression Algorithms");
				case 23:
					return ("Key Server Preferences");
				case 24:
					return ("Preferred Key Server");
				case 25:
					return ("Primary User ID");
				case 26:
					return ("Policy URI");
				case 27:
					return ("Key Flags");
				case 28:
					return ("Signer's User ID");
				case 29:
					return ("Reason for Revocation");
				case 30:
					return ("Features");
				case 31:
					return ("Signature Target");
				case 32:
					return ("Embedded Signature");
				case 33:
					return ("Issuer Fingerprint");
			}
			return "UNKNOWN Subpacket!!!";
		}
		/// <summary>
		/// Null or empty names return the first default hash from D(). Otherwise, after P(), the
		/// name is matched with aW against the listed names, and unmatched names throw 126.
		/// </summary>
		public static byte Dk(string name){
			if(Dm(name))return D()[0];
			edM buffer=new edM();
			buffer.E(name);
			buffer.P();
			if(buffer.aW("MD5")){
				return 1;
			}
			else if(buffer.aW("SHA1")){
				return 2;
			}
			else if(buffer.aW("RIPEMD160")){
				return 3;
			}
			else if(buffer.aW("SHA256")){
				return 8;
			}
			else if(buffer.aW("SHA384")){
				return 9;
			}
			else if(buffer.aW("SHA512")){
				return 10;
			}
			else if(buffer.aW("SHA224")){
				return 11;
			}
			else {
				throw new ewr(126, "Unknown hash: "+name+".");
			}
		}
		/// <summary>
		/// True only for ids 1, 2 and 3, the three RSA entries in HH; RSA-Legacy (255) is not
		/// included.
		/// </summary>
		public static bool Da(int algorithm){
			return algorithm==1 || algorithm==2 || algorithm==3;
		}
		/// <summary>
		/// Null or empty names default to 1 (RSA). Unmatched names throw 109, which j(string, int,
		/// byte) catches to keep its default.
		/// </summary>
		public static byte DO(string name){
			if(Dm(name))return 1;
			edM buffer=new edM();
			buffer.E(name);
			buffer.P();
			if(buffer.aW("RSA")){
				return 1;
			}
			else if (buffer.aW("RSA-LEGACY")){
				return 255;
			}
			else if (buffer.aW("RSA ENCRYPT-ONLY")){
				return 2;
			}
			else if (buffer.aW("RSA SIGN-ONLY")){
				return 3;
			}
			else if (buffer.aW("ELGAMAL")){
				return 16;
			}
			else if (buffer.aW("DSA")){
				return 17;
			}
			else if (buffer.aW("ECDH")){
				return 18;
			}
			else if (buffer.aW("ECDSA")){
				return 19;
			}
			else if (buffer.aW("EDDSA")){
				return 22;
			}
			else {
				throw new ewr(109, "Unknown public-key algorithm: "+name+".");
			}
		}
		/// <summary>
		/// When keyFlags is set, encryption needs bit 4 or 8 and signing needs bit 2. For example,
		/// keyFlags 0x0C with forSigning returns false. Without flags, the algorithm decides: 17,
		/// 3, 19 and 22 cannot encrypt, and 16, 2 and 18 cannot sign. With neither purpose
		/// requested the result is true.
		/// </summary>
		public static bool B(int algorithm, int keyFlags, bool forEncryption, bool forSigning){
			if(keyFlags>0){
				if(forEncryption&&(keyFlags&4)==0&&(keyFlags&8)==0)return false;
				if(forSigning&&(keyFlags&2)==0)return false;
			}
			else {
				if(forEncryption&&(algorithm==17||algorithm==3||algorithm==19||algorithm==22))return false;
				if(forSigning&&(algorithm==16||algorithm==2||algorithm==18))return false;
			}
			return true;
		}
		/// <summary>
		/// Unknown ids return "" instead of throwing, unlike DE and DT.
		/// </summary>
		public static string DN(int curve){
			if(curve==0){
				return "secp256r1";
			}
			else if (curve==1){
				return "secp384r1";
			}
			else if (curve==2){
				return "secp521r1";
			}
			else if (curve==3){
				return "Ed25519";
			}
			else if (curve==5){
				return "Curve25519";
			}
			else if (curve==10){
				return "secp256k1";
			}
			else if (curve==14){
				return "BrainpoolP256r1";
			}
			else if (curve==16){
				return "BrainpoolP384r1";
			}
			else if (curve==17){
				return "BrainpoolP512r1";
			}
			else
				return "";
		}
		/// <summary>
		/// Null or empty names return V()[0], the first default symmetric id. "3DES" and "CAST" are
		/// accepted as aliases, and unmatched names throw 109.
		/// </summary>
		public static byte DQ(string name){
			if(Dm(name))return V()[0];
			edM buffer=new edM();
			buffer.E(name);
			buffer.P();
			if(buffer.aW("PLAINTEXT")){
				return 0;
			}
			else if(buffer.aW("IDEA")){
				return 1;
			}
			else if(buffer.aW("TRIPLEDES")||buffer.aW("3DES")){
				return 2;
			}
			else if(buffer.aW("CAST5")||buffer.aW("CAST")){
				return 3;
			}
			else if(buffer.aW("BLOWFISH")){
				return 4;
			}
			else if(buffer.aW("AES128")){
				return 7;
			}
			else if(buffer.aW("AES192")){
				return 8;
			}
			else if(buffer.aW("AES256")){
				return 9;
			}
			else if(buffer.aW("TWOFISH")){
				return 10;
			}
			else {
				throw new ewr(109, "Unknown symmetric algorithm: "+name+".");
			}
		}
		/// <summary>
		/// Converts the stored timestamp back through ToDateTime and formats it with edz.o.
		/// </summary>
		public static void i(long timestamp, string format, edM output){
			output.M(edz.o(ToDateTime(timestamp).B(), format));
		}
		public static void g(byte[] data, int length, edM output){
			output.M(ewa.Br(ewa.j(8, data, true)));
		}
		public static void M(string text, edM output){
			output.a(ewa.w(8, ewa.BU(text)));
		}
		/// <summary>
		/// Names a literal data format code, with a fallback string for others.
		/// </summary>
		public static string Dz(int format){
			switch(format){
				case 98:
					return ("Binary");
				case 116:
					return ("Text");
				case 117:
					return ("UTF8");
				case 108:
					return ("Local");
			}
			return "Unsupported Literal Format!!!";
		}
		/// <summary>
		/// Returns the digest width in bits for each known hash id. Unknown ids throw 126, and
		/// since HD has no name for them, the message contains its fallback text.
		/// </summary>
		public static int HR(int algorithm){
			switch(algorithm){
				case 1:
					return 128;
				case 2:
					return 160;
				case 3:
					return 160;
				case 8:
					return 256;
				case 9:
					return 384;
				case 10:
					return 512;
				case 11:
					return 224;
			}
			throw new ewr(126, "Unknown hash: "+HD(algorithm)+".");
		}
		public static string HD(int algorithm){
			switch(algorithm){
				case 1:
					return ("MD5");
				case 2:
					return ("SHA1");
				case 3:
					return ("RIPEMD160");
				case 8:
					return ("SHA256");
				case 9:
					return ("SHA384");
				case 10:
					return ("SHA512");
				case 11:
					return ("SHA224");
			}
			return "Unsupported Hash Algorithm!!!";
		}
		public static string HH(int algorithm){
			switch(algorithm){
				case 1:
					return ("RSA");
				case 2:
					return ("RSA Encrypt-Only");
				case 3:
					return ("RSA Sign-Only");
				case 16:
					return ("ElGamal");
				case 17:
					return ("DSA");
				case 18:
					return ("ECDH");
				case 19:
					return ("ECDSA");
				case 22:
					return ("EdDSA");
				case 255:
					return ("RSA-Legacy");
			}
			return "Unsupported public-key Algorithm!!!";
		}
		/// <summary>
		/// Null or empty names return BPv.j[0], the compression default. "NONE" and "UNCOMPRESSED"
		/// both give 0, and unmatched names throw 109.
		/// </summary>
		public static byte Hi(string name){
			if (Dm(name)) return BPv.j[0];
			edM buffer=new edM();
			buffer.E(name);
			buffer.P();
			if (buffer.aW("NONE")||buffer.aW("UNCOMPRESSED")) {
				return 0;
			}
			else if (buffer.aW("ZIP")) {
				return 1;
			}
			else if (buffer.aW("ZLIB")) {
				return 2;
			}
			else if (buffer.aW("BZIP2")) {
				return 3;
			}
			else {
				throw new ewr(109, "Unknown compression algorithm: " + name + ".");
			}
		}
		public static string Hg(int algorithm){
			switch(algorithm){
				case 0:
					return ("Uncompressed");
				case 1:
					return ("ZIP");
				case 2:
					return ("ZLIB");
				case 3:
					return ("BZip2");
			}
			return "UNKNOWN Compression Algorithm!!!";
		}
		public static string HW(int algorithm){
			switch(algorithm){
				case 0:
					return ("Plaintext");
				case 1:
					return ("IDEA");
				case 2:
					return ("TripleDES");
				case 3:
					return ("CAST5");
				case 4:
					return ("Blowfish");
				case 7:
					return ("AES128");
				case 8:
					return ("AES192");
				case 9:
					return ("AES256");
				case 10:
					return ("Twofish");
			}
			return "UNKNOWN Symmetric-Key Algorithm!!!";
		}
		/// <summary>
		/// Unlike HW, this has no entry for 0 and maps 7, 8 and 9 all to "AES". The factory and E
		/// pass this name to eJf.
		/// </summary>
		public static string Hj(int algorithm){
			switch(algorithm){
				case 1:
					return ("IDEA");
				case 2:
					return ("TripleDES");
				case 3:
					return ("CAST5");
				case 4:
					return ("Blowfish");
				case 7:
					return ("AES");
				case 8:
					return ("AES");
				case 9:
					return ("AES");
				case 10:
					return ("Twofish");
			}
			return "UNKNOWN Symmetric-Key Algorithm!!!";
		}
		public BBJ() {
		}

#pragma warning restore CS1591
	}
}
