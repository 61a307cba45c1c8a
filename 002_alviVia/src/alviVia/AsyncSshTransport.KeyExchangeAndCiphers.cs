/*
 * Implements the key-exchange and cipher side of an SSH transport. It picks a Diffie-Hellman group
 * and hash for the negotiated method, builds the exchange hash, derives the lettered keys from the
 * shared value and that hash, and creates the outgoing (s) and incoming (meh) transforms along
 * with their MAC and compression state. JK sets the prime, generator, hash and a random exponent.
 * Jo or JB then hash the handshake values into mdi, and the first result is kept in mdj. Ef calls
 * Yc for each key letter, and n and U install the results for each direction, while UT, UL, YY and
 * B run packet bytes through those transforms after awaiting d().
 */
using System;
using System.Threading.Tasks;

namespace alviVia {
#pragma warning disable 1591
	internal abstract partial class AsyncSshTransport : AsyncTcpConnection {

	/// <summary>
	/// Hands data straight to Send with the given direction; nothing is transformed here.
	/// </summary>
	protected internal async Task M(JCt direction, byte[] data) {
            await Send(direction, data).ConfigureAwait(false);
        }

	/// <summary>
	/// Transforms count bytes of buffer in place, starting at offset. Directions mjp through mjt go
	/// through s, the transform n installs with mode 1. Directions mju through mjy go through meh,
	/// the one U installs with mode 0. Any other value leaves the buffer untouched. Because input
	/// and output are the same span, callers read the result from their own array.
	/// </summary>
	protected internal async Task B(int direction, byte[] buffer, int offset, int count) {
            await d().ConfigureAwait(false);
            switch (direction) {
                case JCt.mjp:
                    s.TransformBlock(buffer, offset, count, buffer, offset);
                    break;
                case JCt.mjq:
                    s.TransformBlock(buffer, offset, count, buffer, offset);
                    break;
                case JCt.mjr:
                    s.TransformBlock(buffer, offset, count, buffer, offset);
                    break;
                case JCt.mjs:
                    s.TransformBlock(buffer, offset, count, buffer, offset);
                    break;
                case JCt.mjt:
                    s.TransformBlock(buffer, offset, count, buffer, offset);
                    break;
                case JCt.mju:
                    meh.TransformBlock(buffer, offset, count, buffer, offset);
                    break;
                case JCt.mjv:
                    meh.TransformBlock(buffer, offset, count, buffer, offset);
                    break;
                case JCt.mjw:
                    meh.TransformBlock(buffer, offset, count, buffer, offset);
                    break;
                case JCt.mjx:
                    meh.TransformBlock(buffer, offset, count, buffer, offset);
                    break;
                case JCt.mjy:
                    meh.TransformBlock(buffer, offset, count, buffer, offset);
                    break;
            }
        }

	/// <summary>
	/// Sends the first count bytes of a framed packet as they are.
	/// </summary>
	protected internal async Task Yh(byte[] data, int count) {
            await P(data, 0, count, 1).ConfigureAwait(false);
        }

	protected internal async Task<Kf> UT(byte[] payload) {
            await d().ConfigureAwait(false);
            if (mes) {
                return new Kf(s.TransformFinalBlock(payload, 0, payload.Length));
            } else {
                byte[] packet = new byte[meu + payload.Length + 4];


                // The post-increment means this packet uses the current mey and the next one gets
                // mey + 1; n resets it to 0 only when gb is set.
                JqY.B(packet, 0, JqY.b(mey++));
                Jod.B(payload, 0, packet, 4, payload.Length);

                // The MAC is computed over the whole buffer while the payload is still plain, so
                // it covers the sequence field and the plaintext rather than the ciphertext.
                byte[] mac = meo.ComputeHash(packet);

                // The payload is copied into a separate buffer four bytes longer than itself, and
                // that buffer is what gets encrypted; the result is written back starting at
                // offset 4.
                byte[] plain = new byte[payload.Length + 4];
                Jod.B(packet, 4, plain, 0, payload.Length);
                Jod.B(s.TransformFinalBlock(plain, 0, plain.Length), 0, packet, 4, plain.Length);

                // The MAC is copied last, at offset 4 + payload.Length, so it occupies the final
                // meu bytes whatever the encryption step wrote there before.
                Jod.B(mac, 0, packet, 4 + payload.Length, meu);
                return new Kf(packet);
            }
        }

	/// <summary>
	/// Works on the buffer held in mew, which U allocates with the incoming MAC length, decrypts it
	/// with meh, and returns the bytes after the first one.
	/// </summary>
	protected internal async Task<Kf> UL(byte first) {
            await d().ConfigureAwait(false);
            byte[] received = mew;

            // mew stays null until U has run, so calling this before incoming keys are installed
            // ends in error 1026.
            if (received == null) {
                throw new Jqo(1026, "Received packet is too short.");
            }
            // The length of mdw decides how many bytes are taken from received starting at offset
            // 1.
            Jod.B(received, 1, mdw, 0, mdw.Length);
            // The payload length drops the first byte and meu trailing bytes; for example, 37
            // received bytes with meu 20 leave 16.
            byte[] payload = new byte[received.Length - meu - 1];
            // A first value of 0xFF skips byte 0; any other value runs byte 0 through the incoming
            // transform on its own before the rest.
            if (first != (byte)0xFF) {
                await B(JCt.mju, received, 0, 1).ConfigureAwait(false);
            }
            await B(JCt.mju, received, 1, received.Length - 1).ConfigureAwait(false);

            if (payload.Length > 0) Jod.B(received, 1, payload, 0, payload.Length);

            return new Kf(payload);
        }

	/// <summary>
	/// Requires packet length plus first plus one to be a whole number of incoming blocks (mei, set
	/// in U from meh). For example, with mei 16, a 30-byte packet and first 1 give 32, which
	/// passes, while first 2 gives 33 and throws 1027.
	/// </summary>
	protected internal async Task<Kf> YY(Kf packet, byte first) {
            await d().ConfigureAwait(false);

            if ((packet.Length + first + 1) % mei != 0) {
                throw new Jqo(1027, "Incoming Packet Padding is Inconsistent");
            }

            byte[] data = packet.k();
            // Same 0xFF rule as in UL: any other value decrypts byte 0 separately, then bytes 1
            // onward follow.
            if (first != (byte)0xFF) {
		await B(JCt.mju, data, 0, 1).ConfigureAwait(false);
            }

            await B(JCt.mju, data, 1, data.Length - 1).ConfigureAwait(false);

            return new Kf(data);
        }

	/// <summary>
	/// Calls the three-argument overload with true as the last argument.
	/// </summary>
	protected internal async Task<Kf> Yo(Kf payload, byte[] prefix) {
            return await Yo(payload, prefix, true).ConfigureAwait(false);
        }

	/// <summary>
	/// mdo is appended to the exchange-hash input right after mdm and mdn in both Jo and JB.
	/// </summary>
	public void UQ(byte[] value) {
            mdo = value;
        }

	public L Jn() {
            return mdb;
        }

	/// <summary>
	/// Parses the text as base 16 into the private exponent and recomputes the public value through
	/// Uv.
	/// </summary>
	public void Uj(string hex) {
            Uv(new L(hex, 16));
        }

	/// <summary>
	/// Returns mda in base 16, or an empty string while no exponent has been set.
	/// </summary>
	public string XHex() {
            if (mda != null)
                return mda.V(16);
            return "";
        }

	/// <summary>
	/// Chooses the group and exchange hash for the method in mch, then draws a random private
	/// exponent. Each fixed-group branch sets the prime mcy, generator 2 in mcz, a bit size and
	/// PFd. The group-exchange branch instead picks a prime from JCi.mmh using the requested size
	/// mde.
	/// </summary>
	public void JK() {
            int bits = 0;
            try {
                if (mch.Equals(JCi.mlt)) {
                    mcy = new L("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE65381FFFFFFFFFFFFFFFF", 16);
                    mcz = new L("2", 10);
                    bits = 1024;
                    PFd = dL.F("SHA1");
                } else if (mch.Equals(JCi.U) || mch.Equals(JCi.mlx)) {
                    mcy = new L("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF", 16);
                    mcz = new L("2", 10);
                    bits = 2048;
                    PFd = dL.F("SHA1");
                } else if (mch.Equals(JCi.A) || mch.Equals(JCi.O)) {
                    mcy = new L("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF", 16);
                    mcz = new L("2", 10);
                    bits = 2048;
                    PFd = dL.F("SHA256");
                } else if (mch.Equals(JCi.mlu) || mch.Equals(JCi.mlw)) {
                    mcy = new L("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D788719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA993B4EA988D8FDDC186FFB7DC90A6C08F4DF435C934063199FFFFFFFFFFFFFFFF", 16);
                    mcz = new L("2", 10);
                    bits = 4096;
                    PFd = dL.F("SHA512");
                } else if (mch.Equals(JCi.p)) {
                    mcy = new L("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D788719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA993B4EA988D8FDDC186FFB7DC90A6C08F4DF435C93402849236C3FAB4D27C7026C1D4DCB2602646DEC9751E763DBA37BDF8FF9406AD9E530EE5DB382F413001AEB06A53ED9027D831179727B0865A8918DA3EDBEBCF9B14ED44CE6CBACED4BB1BDB7F1447E6CC254B332051512BD7AF426FB8F401378CD2BF5983CA01C64B92ECF032EA15D1721D03F482D7CE6E74FEF6D55E702F46980C82B5A84031900B1C9E59E7C97FBEC7E8F323A97A7E36CC88BE0F1D45B7FF585AC54BD407B22B4154AACC8F6D7EBF48E1D814CC5ED20F8037E0A79715EEF29BE32806A1D58BB7C5DA76F550AA3D8A1FBFF0EB19CCB1A313D55CDA56C9EC2EF29632387FE8D76E3C0468043E8F663F4860EE12BF2D5B0B7474D6E694F91E6DBE115974A3926F12FEE5E438777CB6A932DF8CD8BEC4D073B931BA3BC832B68D9DD300741FA7BF8AFC47ED2576F6936BA424663AAB639C5AE4F5683423B4742BF1C978238F16CBE39D652DE3FDB8BEFC848AD922222E04A4037C0713EB57A81A23F0C73473FC646CEA306B4BCBC8862F8385DDFA9D4B7FA2C087E879683303ED5BDD3A062B3CF5B3A278A66D2A13F83F44F82DDF310EE074AB6A364597E899A0255DC164F31CC50846851DF9AB48195DED7EA1B1D510BD7EE74D73FAF36BC31ECFA268359046F4EB879F924009438B481C6CD7889A002ED5EE382BC9190DA6FC026E479558E4475677E9AA9E3050E2765694DFC81F56E880B96E7160C980DD98EDD3DFFFFFFFFFFFFFFFFF", 16);
                    mcz = new L("2", 10);
                    bits = 8192;
                    PFd = dL.F("SHA512");
                } else if (mch.Equals(JCi.mlv) || mch.Equals(JCi.f) || mch.Equals(JCi.mly)) {
                    // Takes the first index whose JCi.mmg entry is at least mde; mmg and mmh are
                    // read with the same index, so they must stay aligned.
                    int index = -1;
                    for (int i = 0; i < JCi.mmg.Length; i++) {
                        if (JCi.mmg[i] >= mde) {
                            index = i;
                            break;
                        }
                    }
                    // With no match, a request under 1024 takes index 0 and anything else takes
                    // the last index.
                    if (index < 0) {
                        if (mde < 1024) {
                            index = 0;
                        } else {
                            index = JCi.mmg.Length - 1;
                        }
                    }
                    // When JY.biq is set, the index steps down until the chosen size is at most
                    // 4096.
                    while (alviVia.JY.biq && JCi.mmg[index] > 4096) {
                        index--;
                    }

                    mcy = new L(JCi.mmh[index], 16);
                    mcz = new L("2", 10);

                    // Here bits comes from mcy.D() on the chosen prime rather than from mde.
                    bits = mcy.D();
                    try {
                        if (mch.Equals(JCi.f)) {
                            PFd = dL.F("SHA256");
                        } else {
                            PFd = dL.F("SHA1");
                        }
                    } catch (System.Security.Cryptography.CryptographicException groupEx) {
                        // Hash lookup failures in the group-exchange branch are reported as 1034;
                        // the outer handler turns other cryptographic errors into 1006.
                        throw new Jqo(1034, "Cannot set diffie-hellman group: " + Jqo.B(groupEx));
                    }
                }
            } catch (System.Security.Cryptography.CryptographicException ex) {
                throw new Jqo(1006, "Cannot generate X: " + Jqo.B(ex));
            }
            // The exponent is made from bits / 8 bytes from dL.rx, for example 256 bytes for a
            // 2048-bit group, so mch (and mde for group exchange) must be set before JK runs.
            Uv(new L(1, dL.rx(bits / 8)));
        }

	/// <summary>
	/// Stores the exponent in mda and passes mcz.c(mda, mcy) to x, so mcz and mcy must already be
	/// set by JK. Both Uj and JK route through here.
	/// </summary>
	public void Uv(L exponent) {
            mda = exponent;
            x(mcz.c(mda, mcy));
        }

	public void Ux(bool value) {
            mcn = value;
        }

	public bool JS() {
            return mcn;
        }

	public void UF(long value) {
            this.vFd = value;
        }

	public long JR() {
            return this.vFd;
        }

	/// <summary>
	/// Searches case-insensitively for "SSH-". For example, "xxSSH-2.0" finds it at index 2 and
	/// returns JqY.KW(value, 2). A value that starts with "SSH-" or lacks it comes back unchanged.
	/// </summary>
	private string StripBannerPrefix(string value) {
            int index = value.ToUpper(System.Globalization.CultureInfo.InvariantCulture).IndexOf("SSH-", System.StringComparison.Ordinal);
            if (index > 0)
                return JqY.KW(value, index);
            return value;
        }

	/// <summary>
	/// Builds the exchange hash into mdi. When JCi.n(mch) is true, x() must succeed. Otherwise a
	/// failing x() clears computed, and the code hashes through JP.h using the byte length mfs in
	/// place of O.
	/// </summary>
	protected internal void Jo() {
            bool altExchange = JCi.n(mch);
            bool computed = true;
            if (altExchange) {
                x();
            } else {
                try {
                    x();
                } catch {
                    computed = false;
                }

                if (!computed) {
                    L secret;
                    // t() decides which of mdb and mdc is combined with the exponent: true uses
                    // mdc, false uses mdb.
                    if (((AsyncTcpConnection)this).t()) {
                        secret = mdc.c(mda, mcy);
                        mfs = secret.V().Length;
                        // On the t() side, a result whose byte length is 7 mod 8 aborts with 1200.
                        // On the other side, JK draws a new exponent and the value is recomputed
                        // until the length is not 7 mod 8. For example, 255 bytes forces a retry
                        // while 256 does not.
                        if (mfs % 8 == 7) {
                            throw new Jqo(1200, "key length mod 8 equals 7");
                        }
                    } else {
                        secret = mdb.c(mda, mcy);
                        mfs = secret.V().Length;
                        while (mfs % 8 == 7) {
                            JK();
                            secret = mdb.c(mda, mcy);
                            mfs = secret.V().Length;
                        }
                    }
                }

            }
            // The hash input order is: both banners with any text before "SSH-" removed, then mdm,
            // mdn and mdo, then the method-specific values below.
            Kf hashInput = new Kf();
            hashInput.Ur(StripBannerPrefix(mdk));
            hashInput.Ur(StripBannerPrefix(mdl));
            hashInput.Ud(mdm);
            hashInput.Ud(mdn);
            hashInput.Ud(mdo);
            if (JCi.F(mch)) {
                // When mdh is false, mdf and mdg bracket mde; when it is true, only mde goes in.
                if (!mdh)
                    hashInput.UA(mdf);
                hashInput.UA(mde);
                if (!mdh)
                    hashInput.UA(mdg);
                hashInput.Ud(mcy.V());
                hashInput.Ud(mcz.V());
                hashInput.Ud(mdb.V());
                hashInput.Ud(mdc.V());
                if (computed) {
                    hashInput.Ud(O.V());
                } else {
                    // Without the shared value, its length mfs goes in instead, followed by one
                    // zero byte when mfs mod 8 is 1, as with 129 bytes.
                    hashInput.UA(mfs);
                    if (mfs % 8 == 1)
                        hashInput.US(0x00);
                }
            } else if (altExchange) {
                hashInput.Ud(mef);
                hashInput.Ud(mee);
                hashInput.Ud(O.V());
            } else {
                hashInput.Ud(mdb.V());
                hashInput.Ud(mdc.V());
                if (computed) {
                    hashInput.Ud(O.V());
                } else {
                    hashInput.UA(mfs);
                    if (mfs % 8 == 1)
                        hashInput.US(0x00);
                }
            }
            try {
                // The direct PFd hash runs when x() succeeded or the method is on the mef/mee
                // path. Otherwise JP.h receives mdb and mdc in an order chosen by t(), together
                // with exponent, prime, generator and the hash name.
                if (altExchange | computed) {
                    mdi = PFd.ComputeHash(hashInput.k());
                } else {
                    if (((AsyncTcpConnection)this).t()) {
                        mdi = JP.h(mdc, mdb, mda, mcy, mcz, alviVia.N.bgz, HashAlgorithmName(PFd), hashInput.k(), null);
                    } else {
                        mdi = JP.h(mdb, mdc, mda, mcy, mcz, alviVia.N.bgz, HashAlgorithmName(PFd), hashInput.k(), null);
                    }
                }
            } catch (System.Security.Cryptography.CryptographicException ex) {
                throw new Jqo(1011, "Failed to generate exchange hash: " + Jqo.B(ex));
            }
            // mdj takes only the first mdi and is never replaced here, so later exchanges keep the
            // first hash, which key derivation appends last.
            if (mdj == null) {
                mdj = mdi;
            }
        }

	/// <summary>
	/// Maps by type, covering both the platform SHA classes and LN, Lh, LS and Lq; any other type
	/// gives "UNKNOWN", which is what JP.h then receives.
	/// </summary>
	private string HashAlgorithmName (System.Security.Cryptography.HashAlgorithm algorithm) {
        if (algorithm is System.Security.Cryptography.SHA1 || algorithm is LN) return "SHA1";
        else if (algorithm is System.Security.Cryptography.SHA256 || algorithm is alviVia.Lh) return "SHA256";
        else if (algorithm is System.Security.Cryptography.SHA384 || algorithm is LS) return "SHA384";
        else if (algorithm is System.Security.Cryptography.SHA512 || algorithm is Lq) return "SHA512";
        else return "UNKNOWN";
    }

	/// <summary>
	/// When JY.biq is set, this delegates to Jo. Otherwise x() runs without a catch, so its failure
	/// propagates, and O is always hashed.
	/// </summary>
	protected internal void JB() {
            if (alviVia.JY.biq) {
                Jo();
                return;
            }
            
            x();
            Kf hashInput = new Kf();
            hashInput.Ur(StripBannerPrefix(mdk));
            hashInput.Ur(StripBannerPrefix(mdl));
            hashInput.Ud(mdm);
            hashInput.Ud(mdn);
            // For methods where JCi.g(mch) holds and mdo is unset, JY.bil takes mdo's place in the
            // hash input.
            if (JCi.g (mch) && mdo == null) {
                hashInput.Ud(alviVia.JY.bil);
            } else {
                hashInput.Ud(mdo);
            }
            if (JCi.F(mch)) {
                if (!mdh)
                    hashInput.UA(mdf);
                hashInput.UA(mde);
                if (!mdh)
                    hashInput.UA(mdg);
                hashInput.Ud(mcy.V());
                hashInput.Ud(mcz.V());
                hashInput.Ud(mdb.V());
                hashInput.Ud(mdc.V());
                hashInput.Ud(O.V());
            } else if (JCi.n(mch) || JCi.M(mch)) {
                hashInput.Ud(mef);
                hashInput.Ud(mee);
                hashInput.Ud(O.V());
            } else {
                hashInput.Ud(mdb.V());
                hashInput.Ud(mdc.V());
                hashInput.Ud(O.V());
            }
            try {
                mdi = PFd.ComputeHash(hashInput.k());
            } catch (System.Security.Cryptography.CryptographicException e) {
                throw new Jqo(1011, "Failed to generate exchange hash: " + Jqo.B(e));
            }
            if (mdj == null) {
                mdj = mdi;
            }
        }

	public byte[] Jl() {
            // mdi is built lazily on first request; Jz does the same for mdj, so whichever runs
            // first fixes both.
            if (mdi == null)
                JB();
            return mdi;
        }

	public byte[] Jz() {
            if (mdj == null)
                JB();
            return mdj;
        }

	/// <summary>
	/// Derives the six lettered values: A, C and E for mdr, and B, D and F for mdy, with lengths
	/// from JCo. E and F are sized from mdt or meb with mfg and are skipped when OO is true for
	/// that algorithm. Each Yc call goes through Jl, so mdi is computed here if it is still
	/// missing.
	/// </summary>
	protected internal void Ef() {
            T = Yc('A', JCo.X(mdr));
            mds = Yc('C', JCo.w(mdr));
            if (!OO(mdr))
                mdu = Yc('E', JCo.E(mdt, mfg));

            mea = Yc('B', JCo.X(mdy));
            mdz = Yc('D', JCo.w(mdy));
            if (!OO(mdy))
                mec = Yc('F', JCo.E(meb, mfg));
        }


	/// <summary>
	/// Used when JY.biq is set and JCi.n(mch) is false. With O set, it hashes O, mdi, the letter
	/// and mdj with PFd. With O null, JP.h gets mfs (plus a zero byte when mfs mod 8 is 1) as one
	/// input and the rest as the other.
	/// </summary>
	private byte[] DeriveKeyFips(char letter, int length) {
            bool flag = O != null;
            byte[] byteArray = null;
            Kf mbuffer = new Kf();
            try {
                byte[] outBytes = new byte[length];
                byte[] ssh2Session = Jl();
                Kf buffer = new Kf();
                if (flag) {
                    byteArray = O.V();
                    buffer.Ud(byteArray);
                } else {
                    mbuffer.UA(mfs);
                    if (mfs % 8 == 1)
                        mbuffer.US(0x00);
                }
                buffer.UU(ssh2Session);
                buffer.UC((byte)letter);
                buffer.UU(mdj);

                byte[] temp = null;
                if (flag) {
                    temp = PFd.ComputeHash(buffer.k());
                } else {
                    if (((AsyncTcpConnection)this).t()) {
                        temp = JP.h(mdc, mdb, mda, mcy, mcz, alviVia.N.bgz, HashAlgorithmName (PFd), mbuffer.k(), buffer.k());
                    } else {
                        temp = JP.h(mdb, mdc, mda, mcy, mcz, alviVia.N.bgz, HashAlgorithmName (PFd), mbuffer.k(), buffer.k());
                    }
                }

                int len = System.Math.Min(temp.Length, length);
                Jod.B(temp, 0, outBytes, 0, len);
                // Extends the output while it is short. Each round hashes the shared part, mdi and
                // all output so far, without the letter or mdj. For example, length 32 with a
                // 20-byte hash fills 20 bytes in the first round, then copies 12 of the next 20,
                // making len 40 and ending the loop.
                while (len < outBytes.Length) {
                    buffer = new Kf();
                    if (flag)
                        buffer.Ud(byteArray);
                    buffer.UU(ssh2Session);
                    buffer.C(outBytes, 0, len);
                    if (flag) {
                        temp = PFd.ComputeHash(buffer.k());
                    } else {
                        if (((AsyncTcpConnection)this).t()) {
                            temp = JP.h(mdc, mdb, mda, mcy, mcz, alviVia.N.bgz, HashAlgorithmName (PFd), mbuffer.k(), buffer.k());
                        } else {
                            temp = JP.h(mdb, mdc, mda, mcy, mcz, alviVia.N.bgz, HashAlgorithmName (PFd), mbuffer.k(), buffer.k());
                        }
                    }

                    Jod.B(temp, 0, outBytes, len, System.Math.Min(length - len, temp.Length));
                    len += temp.Length;
                }
                return outBytes;
            } catch (System.Security.Cryptography.CryptographicException ce) {
                throw new Jqo(1012, "Failed to calculate key '" + letter + "': " + Jqo.B(ce));
            }
        }

	/// <summary>
	/// Taken when JY.biq is clear or JCi.n(mch) holds, and needs O to be set; everything else goes
	/// through DeriveKeyFips. The result is always exactly length bytes, cut from the last hash
	/// round.
	/// </summary>
	public byte[] Yc(char letter, int length) {
            if (!alviVia.JY.biq || JCi.n(mch)) {
                try {
                    byte[] outBytes = new byte[length];
                    byte[] ssh2Session = Jl();
                    byte[] me = O.V();
                    Kf buffer = new Kf();
                    buffer.Ud(me);
                    buffer.UU(ssh2Session);
                    buffer.UC((byte)letter);
                    buffer.UU(mdj);

                    byte[] temp = PFd.ComputeHash(buffer.k());

                    int len = System.Math.Min(temp.Length, length);
                    System.Array.Copy(temp, 0, outBytes, 0, len);
                    while (len < outBytes.Length) {
                        buffer = new Kf();
                        buffer.Ud(me);
                        buffer.UU(ssh2Session);
                        buffer.C(outBytes, 0, len);
                        temp = PFd.ComputeHash(buffer.k());
                        System.Array.Copy(temp, 0, outBytes, len, System.Math.Min(length - len, temp.Length));
                        len += temp.Length;
                    }
                    return outBytes;
                } catch (System.Security.Cryptography.CryptographicException ce) {
                    throw new Jqo(1012, "Failed to calculate key '" + letter + "': " + Jqo.B(ce));
                }
            }
            return DeriveKeyFips(letter, length);
        }

	/// <summary>
	/// Installs outgoing state: transform s, block size meg, the MAC in meo or mep with its length
	/// meu in bytes, the etm flag mes, and compressor mfa with a 64 KiB buffer in mfb.
	/// </summary>
	protected internal void n(string cipherName, byte[] iv, byte[] key, string macName, byte[] macKey, string compression) {
            try {
                // mey restarts at 0 only when gb is set; otherwise numbering continues across a
                // new key install.
                if (gb)
                    mey = 0;
                // mdw is cleared first because the cipher factory sets it again for GCM, ChaCha20
                // and counter modes and leaves it null for CBC.
                mdw = null;
                s = n(cipherName, 1, key, iv);
                meg = dL.w(s);
                // For arcfour128 and arcfour256, the first 1536 keystream bytes are run through
                // and dropped; any exception from that step is ignored.
                if (cipherName.Equals("arcfour128") || cipherName.Equals("arcfour256")) {
                    try {
                        s.TransformBlock(new byte[1024 + 512], 0, 1024 + 512, new byte[1024 + 512], 0);
                    } catch (Exception) {
                    }
                }

                if (macName.Equals("none")) {
                    meo = null;
                    meu = 0;
                } else {
                    // When the name built from the dash-separated parts is "hmacsha2", the third
                    // part picks the width: none or "256" gives hmacsha256, while for example
                    // "512" gives hmacsha512.
                    string[] parts = JqY.Qp(macName, "-");
                    string macAlgorithm = JqY.E("", parts, 0, 2);
                    if (macAlgorithm.Equals("hmacsha2")) {
                        if (parts.Length < 3 || parts[2].Equals("256"))
                            macAlgorithm = "hmacsha256";
                        else
                            macAlgorithm = "hmacsha" + parts[2];
                    }

                    mes = parts[parts.Length - 1].Equals("etm@openssh.com");
                    switch (macAlgorithm.StartsWith("umac", System.StringComparison.Ordinal)) {
                        case true: {
                            meo = null;
                            if (alviVia.JY.biq) {
                                throw new System.Security.Cryptography.CryptographicException("UMAC algorithm is not supported in FIPS compliant mode.");
                            }
                            // UMAC widths start in bits, 64 for umac64 names and 128 otherwise;
                            // FIPS mode rejects UMAC before this point.
                            meu = (macAlgorithm.StartsWith("umac64", System.StringComparison.Ordinal)) ? 64 : 128;
                            mep = new xe();
                            mep.z(macKey, meu);
                            break;
                        }
                        default: {
                            meo = null;
                            mep = null;
                            // When di.P() is a dN, dL.G is tried first and any error is swallowed;
                            // a null result falls back to dL.q.
                            if (di.P() is dN) {
                                try {
                                    meo = dL.G(macAlgorithm, true);
                                } catch (Exception) {
                                }
                            }
                            if (meo == null)
                                meo = dL.q(macAlgorithm);
                            dL.L(meo, macKey);
                            meu = dL.E(meo);
                            break;
                        }
                    }
                    // Any "-96" in the name forces 96 bits. The division then gives bytes, for
                    // example 12 for a -96 MAC, 8 for umac64 and 16 for umac128.
                    int index = macName.IndexOf("-96", System.StringComparison.Ordinal);
                    if (index > -1) {
                        meu = 96;
                    }
                    meu /= 8;
                }

                // Only the exact string "zlib" enables compression; any other value leaves both
                // fields null.
                if (compression.Equals("zlib")) {
                    mfa = new JYg();
                    mfb = new byte[64 * 1024];
                } else {
                    mfa = null;
                    mfb = null;
                }
                mfc = false;
            } catch (System.Security.Cryptography.CryptographicException ce) {
                throw new Jqo(1006, "Error calculating encryption keyset: " + Jqo.B(ce));
            }
        }

	/// <summary>
	/// Mode 0 builds the incoming transform (called from U) and any other mode builds the outgoing
	/// one (from n). AES-GCM and ChaCha20 go to JCg, with the last flag telling them apart. Other
	/// ciphers use a platform algorithm with padding turned off.
	/// </summary>
	protected internal System.Security.Cryptography.ICryptoTransform n(string cipherName, int mode, byte[] key, byte[] iv) {
            System.Security.Cryptography.SymmetricAlgorithm algorithm = null;
            bool counterMode = false;
            byte[] transformIv = iv;

            if (cipherName.EndsWith("-gcm@openssh.com", System.StringComparison.Ordinal) && cipherName.StartsWith("aes", System.StringComparison.Ordinal)) {
                // The GCM IV is cloned into mdv for incoming and mdw for outgoing.
                if (mode == 0)
                    mdv = (byte[])iv.Clone();
                else
                    mdw = (byte[])iv.Clone();
                return new JCg(key, transformIv, 128, mode != 0, false);
            } else if (cipherName.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("chacha20-poly1305@openssh.com")) {
                if (alviVia.JY.biq) {
                    throw new alviVia.Jqo (702, "Could not create symmetric algorithm: " + cipherName + ". Not supported in FIPS mode.");
                }

                if (mode == 0) {
                    // The ChaCha20 value is built from the sequence counter masked to 32 bits: mez
                    // for incoming, mey for outgoing.
                    mdv = JqY.bM(mez & 0xFFFFFFFF);
                } else {
                    mdw = JqY.bM(mey & 0xFFFFFFFF);
                }
                return new JCg(key, transformIv, 128, mode != 0, true);
            } else {
                if (cipherName.EndsWith("-ctr", System.StringComparison.Ordinal)) {
                    // The "-ctr" suffix is removed, so "aes256-ctr" becomes "aes256". The cipher
                    // runs in ECB with no IV, and the starting counter is kept as a clone of iv in
                    // mdv or mdw.
                    cipherName = JqY.UO(cipherName, 0, cipherName.Length - 4);
                    if (di.P() is dN) {
                        try {
                            algorithm = dL.F(cipherName, 2);
                        } catch (Exception) {
                        }
                    }
                    if (algorithm == null)
                        algorithm = dL.n(cipherName);
                    dL.C(algorithm, System.Security.Cryptography.CipherMode.ECB);
                    transformIv = null;
                    counterMode = true;
                } else {
                    if (di.P() is dN) {
                        try {
                            algorithm = dL.F(cipherName, 2);
                        } catch (Exception) {
                        }
                    }
                    if (algorithm == null)
                        algorithm = dL.n(cipherName);
                    dL.C(algorithm, System.Security.Cryptography.CipherMode.CBC);
                }

                dL.Y(algorithm, System.Security.Cryptography.PaddingMode.None);
                // Counter mode encrypts in both directions, so the incoming side gets an encryptor
                // for CTR and a decryptor only for CBC.
                if (mode == 0) {
                    if (counterMode) {
                        mdv = (byte[])iv.Clone();
                        return algorithm.CreateEncryptor(key, transformIv);
                    } else {
                        mdv = null;
                        return algorithm.CreateDecryptor(key, transformIv);
                    }
                } else {
                    if (counterMode) {
                        mdw = (byte[])iv.Clone();
                    } else {
                        mdw = null;
                    }
                    return algorithm.CreateEncryptor(key, transformIv);
                }
            }
        }

	/// <summary>
	/// Incoming counterpart of n: sets transform meh, block size mei (used by YY), MAC meq or mer
	/// with length mev and flag met, buffer mew, and decompressor mfd with a 64 KiB mkl.
	/// </summary>
	protected internal void U(string cipherName, byte[] iv, byte[] key, string macName, byte[] macKey, string compression) {
            try {
                // mez restarts at 0 only when gb is set, which also affects the ChaCha20 value
                // built right after.
                if (gb)
                    mez = 0;
                mdv = null;
                meh = n(cipherName, 0, key, iv);
                mei = dL.w(meh);
                if (cipherName.Equals("arcfour128") || cipherName.Equals("arcfour256")) {
                    try {
                        meh.TransformBlock(new byte[1024 + 512], 0, 1024 + 512, new byte[1024 + 512], 0);
                    } catch (Exception) {
                    }
                }
                if (macName.Equals("none")) {
                    meq = null;
                    mev = 0;
                } else {
                    string[] parts = JqY.Qp(macName, "-");
                    string macAlgorithm = JqY.E("", parts, 0, 2);
                    if (macAlgorithm.Equals("hmacsha2")) {
                        if (parts.Length < 3 || parts[2].Equals("256"))
                            macAlgorithm = "hmacsha256";
                        else
                            macAlgorithm = "hmacsha" + parts[2];
                    }

                    met = parts[parts.Length - 1].Equals("etm@openssh.com");
                    switch (macAlgorithm.StartsWith("umac", System.StringComparison.Ordinal)) {
                        case true: {
                            meq = null;
                            if (alviVia.JY.biq) {
                                throw new System.Security.Cryptography.CryptographicException("UMAC algorithm is not supported in FIPS compliant mode.");
                            }
                            mev = (macAlgorithm.StartsWith("umac64", System.StringComparison.Ordinal)) ? 64 : 128;
                            mer = new xe();
                            mer.z(macKey, mev);
                            break;
                        }
                        default: {
                            meq = null;
                            mer = null;
                            if (di.P() is dN) {
                                try {
                                    meq = dL.G(macAlgorithm, true);
                                } catch (Exception) {
                                }
                            }
                            if (meq == null)
                                meq = dL.q(macAlgorithm);
                            dL.L(meq, macKey);
                            mev = dL.E(meq);
                            break;
                        }
                    }
                    int index = macName.IndexOf("-96", System.StringComparison.Ordinal);
                    if (index > -1) {
                        mev = 96;
                    }

                    mev /= 8;
                }

                // mew is sized to the MAC length in bytes after the division, so a "none" MAC
                // leaves it empty but not null; UL reads from this buffer.
                mew = new byte[mev];
                if (compression.Equals("zlib")) {
                    mfd = new Jfq();
                    mkl = new byte[64 * 1024];
                } else {
                    mfd = null;
                    mkl = null;
                }
                mfe = false;
            } catch (System.Security.Cryptography.CryptographicException ce) {
                throw new Jqo(1006, "Error calculating decryption keyset: " + Jqo.B(ce));
            }
        }
    }
}
