/*
 * Adapts an external byte source and sink (BPh) to System.IO.Stream through a 131072-byte read
 * buffer and a write buffer that is flushed at the same size, and wraps both in BSi. Parses,
 * writes and applies a passphrase key-derivation specifier (BBd) that salts and optionally
 * iterates a hash until enough key bits exist. BBx holds keys, hash and signature buffers and
 * key-agreement parameters, opens input and output streams, hashes or reads the input, then signs,
 * verifies or derives a shared secret through an eJf instance. BBx's t() clears per-operation
 * state before a new job, while the KDF parameter buffers and settings survive it. BBL stores one
 * key and can export it as PKCS8 text.
 */
using System;
using System.Security;

namespace alviVia {
    /// <summary>
    /// Read-side wrapper: gives BSi a BBB that pulls its bytes from the given BPh.
    /// </summary>
    internal sealed class BBe : BSi {
        public BBe(BPh b) : base(new BBB(b)) {
        }
    }

    /// <summary>
    /// Read-only stream over a BPh: bytes are copied from a pending edM into the data array, and
    /// readPos/available track what in data is still unread (data[readPos..available)).
    /// </summary>
    internal sealed class BBB : System.IO.Stream {
        int readPos;
        int available;
        private BPh source;
        private edM pending = new edM();
        private byte[] data = new byte[131072];
        internal BBB(BPh source) {
            readPos = 0;
            available = 0;
            this.source = source;
        }
        /// <summary>
        /// Returns the next byte as 0..255, refilling through w() when the buffer is used up; -1
        /// means the source gave no more bytes.
        /// </summary>
        public int j() {
            int value = -1;
            if (readPos >= available) {
                w();
                if (available == 0) return value;
            }
            // Masking with 0xFF keeps the int result 0..255, so -1 can only mean end of data.
            value = data[readPos++] & 0xFF;

            return value;
        }
        /// <summary>
        /// The first byte comes through j(), so a source with no data returns -1 here; after that
        /// the loop copies whole runs with BBJ.g and returns the count so far as soon as a refill
        /// yields nothing.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count) {
            int read = j();
            if (read == -1) return read;
            buffer[offset] = (byte)read;
            read = 1;
            count--;
            int chunk = 0;
            while (count > 0) {
                if (readPos >= available) {
                    w();
                    if (available == 0) return read;
                }
                // Takes the smaller of what is still wanted and what is buffered; e.g. count 10
                // after the first byte with 4 bytes buffered copies 4, refills, then copies the
                // remaining 6.
                chunk = (count < available - readPos ? count : available - readPos);
                // The destination index is read + offset because read already counts the bytes
                // placed at buffer[offset] onward.
                BBJ.g(data, readPos, buffer, read + offset, chunk);
                count -= chunk;
                readPos += chunk;
                read += chunk;
            }
            return read;
        }
        /// <summary>
        /// Length is reported as 0 whatever the source holds; callers cannot learn the size ahead
        /// of reading.
        /// </summary>
        public int Y() {
            return 0;
        }
        public override void Flush() {
            throw new ewr(508, "Not implemented");
        }
        public override long Seek(long offset, System.IO.SeekOrigin origin) {
            throw new ewr(508, "Not implemented");
        }
        public override void SetLength(long value) {
            throw new ewr(508, "Not implemented");
        }
        public override void Write(byte[] buffer, int offset, int count) {
            throw new ewr(508, "Not implemented");
        }

        public override bool CanRead {
            get { return true; }
        }
        public override bool CanSeek {
            get { return false; }
        }
        public override bool CanWrite {
            get { return false; }
        }
        public override long Length {
            get {
                return Y();
            }
        }
        public override long Position {
            get { return 0; }
            set { }
        }
        /// <summary>
        /// Refill: resets positions, asks the source for more only when pending is empty, and
        /// copies at most 131072 bytes into data.
        /// </summary>
        internal void w() {
            readPos = 0;
            available = 0;
            if (pending.n() < 1) {
                source.rf(pending);
            }
            // Passing the copied count to pending.ac after the copy leaves the next refill to take
            // up what pending still holds before the source is asked again.
            if (pending.n() > 0) {
                available = pending.n();
                if (available >= 131072) {
                    available = 131072;
                }
                BBJ.g(pending.Y(), 0, data, 0, available);
                pending.ac(available);
            }
        }
    }

    /// <summary>
    /// Write-side wrapper: gives BSi a BBw that hands its bytes to the given BPh.
    /// </summary>
    internal sealed class BBM : BSi {
        public BBM(BPh b) : base(new BBw(b)) {
        }
    }

    /// <summary>
    /// Write-only stream that collects bytes in pending and hands them to the sink in batches of at
    /// least 131072 bytes, or smaller on Flush and Close.
    /// </summary>
    internal sealed class BBw : System.IO.Stream {
        private BPh sink;
        private edM pending = new edM();
        internal BBw(BPh sink) {
            this.sink = sink;
        }
        public override void Write(byte[] buffer, int offset, int count) {
            // The bytes are copied out of buffer before being appended, so the caller may reuse
            // its array right after Write returns.
            pending.i(ewa.B(buffer, offset, count), count);
            if (pending.n() >= 131072) {
                Flush();
            }
        }
        /// <summary>
        /// Sends pending to the sink and clears it; with nothing pending the sink is not called.
        /// </summary>
        public override void Flush() {
            if (pending.n() > 0) {
                sink.rJ(pending);
                pending.k();
            }
        }
        /// <summary>
        /// After the final flush, the sink gets one more rJ call with an emptied pending buffer.
        /// </summary>
        public override void Close() {
            Flush();
            pending.k();
            sink.rJ(pending);
        }
        public override int Read(byte[] buffer, int offset, int count) {
            throw new ewr(508, "Not implemented");
        }
        public override long Seek(long offset, System.IO.SeekOrigin origin) {
            throw new ewr(508, "Not implemented");
        }
        public override void SetLength(long value) {
            throw new ewr(508, "Not implemented");
        }
        public override bool CanRead {
            get { return false; }
        }
        public override bool CanSeek {
            get { return false; }
        }
        public override bool CanWrite {
            get { return true; }
        }
        public override long Length {
            get { return 0; }
        }
        public override long Position {
            get { return 0; }
            set { }
        }
    }

    /// <summary>
    /// Passphrase-to-key specifier: a type byte, a hash id, an 8-byte salt and an encoded iteration
    /// count, as the ToString labels show (type 0 simple, 1 salted, 3 iterated and salted).
    /// </summary>
    internal sealed class BBd : ede {
        int s2kType;
        int hashAlgorithm;
        int encodedCount;
        private edM salt = new edM();
        private edM description = new edM();
        /// <summary>
        /// Defaults are type 3 (iterated and salted), hash 2 and encoded count 96, which
        /// IterationCount turns into 65536; the salt is emptied and then given to BBJ.F with length
        /// 8.
        /// </summary>
        public BBd() {
            s2kType = 3;
            hashAlgorithm = 2;
            encodedCount = 96;
            salt.k();
            BBJ.F(salt, 8);
        }
        /// <summary>
        /// Parses a specifier at offset and returns how many bytes it used: type 3 takes 1+1+8+1 =
        /// 11 bytes, type 1 takes 10, type 0 takes 2. Only the first byte is checked against the
        /// array length.
        /// </summary>
        public int IQ(byte[] data, int offset) {
            if (data == null || data.Length <= offset) throw new ewr(105, BBJ.DU(105));
            int length = 1;
            s2kType = data[offset++] & 0xFF;
            // After the 0xFF mask s2kType is 0..255, so this test holds and the hash byte is read
            // for every type.
            if (s2kType >= 0) {
                length++;
                hashAlgorithm = data[offset++] & 0xFF;
            }
            if (s2kType >= 1) {
                length += 8;
                salt.F(ewa.B(data, offset, 8), 8);
                offset += 8;
            }
            if (s2kType == 3) {
                length++;
                encodedCount = data[offset] & 0xFF;
            }
            return length;
        }
        /// <summary>
        /// Writes the fields in the same order and under the same type tests that IQ reads, so
        /// output from here parses back to the same values.
        /// </summary>
        public void Y(edM output) {
            output.aa((byte)(s2kType & 0xFF));
            if (s2kType >= 0) {
                output.aa((byte)(hashAlgorithm & 0xFF));
            }
            if (s2kType >= 1) {
                output.i(salt.Y(), salt.n());
            }
            if (s2kType == 3) {
                output.aa((byte)(encodedCount & 0xFF));
            }
        }
        /// <summary>
        /// Sets every field directly; unlike IQ, count is stored as given and may be 256 or more.
        /// </summary>
        public void by(int type, int hash, int count, byte[] saltBytes, int saltLength) {
            s2kType = type;
            hashAlgorithm = hash;
            encodedCount = count;
            salt.F(saltBytes, saltLength);
        }
        /// <summary>
        /// Derives keyBits of key material: the salt (types 1 and up) and passphrase form the
        /// material, and each round hashes a run of zero bytes equal to the round number followed
        /// by the material, adding its digest to the output.
        /// </summary>
        public void j(edw output, string passphrase, int keyBits) {
            edM material = new edM();
            if (s2kType >= 1) {
                material.ag(salt);
            }
            BBJ.k(material, passphrase);
            edw digest = new edw();
            int round = 0;
            // Rounds continue until digest covers keyBits; if each round added 20 bytes and
            // keyBits were 256, two rounds would run (160 bits, then 320).
            while (digest.Of() * 8 < keyBits) {
                var hash = BBJ.j(hashAlgorithm);
                // new byte[round] is all zeros, so round 0 hashes no prefix, round 1 one zero
                // byte, and so on, which keeps the rounds' digests distinct.
                byte[] prefix = new byte[round];
                BBJ.E(hash, prefix, round);
                BBJ.E(hash, material.Y(), material.n());
                if (s2kType == 3) {
                    // For type 3 the hash is fed material repeatedly until IterationCount bytes in
                    // total; with count 65536 and 20 bytes of material: 20 bytes above, 3275 full
                    // repeats, then a final 16-byte slice.
                    int remaining = IterationCount();
                    remaining -= material.n();
                    while (remaining > 0) {
                        // The last pass takes only the remaining bytes so the total fed equals the
                        // count exactly; if the count is smaller than the material, only the
                        // single full feed above happens.
                        BBJ.M(hash, material.Y(), 0, material.n() > remaining ? remaining : material.n());
                        remaining -= material.n();
                    }
                }
                BBJ.P(hash, ewo.j, 0);
                BBJ.o(hash, digest);
                round++;
            }
            byte[] ShaHash = digest.Or();
            // Keeps only the leading (keyBits + 7) / 8 bytes, e.g. 32 bytes for 256 bits, rounding
            // partial bytes up.
            output.C(ShaHash, (keyBits + 7) / 8);
        }
        /// <summary>
        /// Decodes the one-byte count: the low 4 bits plus 16 are shifted left by the high 4 bits
        /// plus 6; 96 gives 16 &lt;&lt; 12 = 65536 and 255 gives 31 &lt;&lt; 21 = 65011712. Values
        /// of 256 or more, which only by() can set, are used as they are.
        /// </summary>
        private int IterationCount() {
            if (encodedCount >= 256) {
                return encodedCount;
            } else
                return ((16 + (encodedCount & 15))) << ((encodedCount >> 4) + 6);
        }
        /// <summary>
        /// Builds a readable summary in the reused description buffer; type 2 and other types not
        /// listed return a fixed unknown message without any field values.
        /// </summary>
        public override string ToString() {
            description.k();
            description.E("Type: ");
            if (s2kType == 0) {
                description.M("Simple S2K");
            } else if (s2kType == 1) {
                description.M("Salted S2K");
            } else if (s2kType == 3) {
                description.M("Iterated and Salted S2K");
            } else {
                return "Unknown S2K!!!";
            }
            if (s2kType >= 0) {
                description.M(", Hash: ");
                description.M(BBJ.HD(hashAlgorithm));
            }
            if (s2kType >= 1) {
                description.M(", Salt: ");
                BBJ.g(salt.Y(), salt.n(), description);
            }
            if (s2kType == 3) {
                description.M(", Count: ");
                description.S(encodedCount);
                description.M(", real is: ");
                description.S(IterationCount());
            }
            return description.j();
        }
        /// <summary>
        /// Copies every field from other, including the cached description text.
        /// </summary>
        public void R(BBd other) {
            s2kType = other.s2kType;
            hashAlgorithm = other.hashAlgorithm;
            encodedCount = other.encodedCount;
            salt.ag(other.salt);
            description.ag(other.description);
        }
    }

    /// <summary>
    /// Passes 0 as the third argument to BMg.
    /// </summary>
    internal sealed class BBg : BMg {
        public BBg(System.Object p, System.Object ab) : base(p, ab, 0) {
        }
    }

    /// <summary>
    /// Passes 3 as the third argument to BMg.
    /// </summary>
    internal sealed class BBt : BMg {
        public BBt(System.Object p, System.Object ab) : base(p, ab, 3) {
        }
    }

    /// <summary>
    /// Elliptic-curve operation holder: a key, signer key and recipient key, input and output
    /// sources, the hash and signature buffers and KDF parameters, all driving one eJf instance.
    /// </summary>
    internal sealed class BBx : ewY {
        private BBL key = new BBL();
        private BBL signerKey = new BBL();
        private BBL recipientKey = new BBL();
        private eJf crypto;
        private edM hashSignature = new edM();
        private edM hashValue = new edM();
        private edM sharedSecret = new edM();
        private edM associatedData = new edM();
        private edM kdfName = new edM();
        private edM outputData = new edM();
        private edM outputFile = new edM();
        private BMM listener = null;
        private BSi inputStream = null;
        private BSi outputStream = null;
        /// <summary>
        /// ownsInput/ownsOutput record whether CloseStreams may close the current streams; they are
        /// set by OpenStreams.
        /// </summary>
        private bool ownsOutput = false;
        private edM inputFile = new edM();
        private edM inputData = new edM();
        private etP certificate = null;
        private etP signerCertificate = null;
        private bool ownsInput = false;
        private int hashAlgorithm, kdfAlgorithm;
        private bool useHex;
        private edM prependSecret = new edM();
        private edM appendSecret = new edM();
        private edM hmacKey = new edM();
        private edM tlsLabel = new edM();
        private edM tlsSeed = new edM();
        private edM keyText = new edM();
        private edM concatAlgorithmId = new edM();
        private edM concatPartyUInfo = new edM();
        private edM concatPartyVInfo = new edM();
        private edM concatSuppPubInfo = new edM();
        private edM concatSuppPrivInfo = new edM();
        private edM concatHashAlgorithm = new edM();
        private edM kdfOptionalInfo = new edM();
        private edM hmacOptionalInfo = new edM();
        private edM edDsaContext = new edM();
        private int mode, encryptionAlgorithm, macAlgorithm, encryptionKeySize;
        private int hmacKeySize;
        private int signatureFormat;
        private bool useOldEciesKeyDerivation;
        private bool useAesGcm;
        private bool aesGcmZeroIV;
        private bool overwrite;
        private bool closeInputStream;
        private bool closeOutputStream;
        private long totalBytes;
        private long processedBytes;
        private bool useCng;
        private bool preHashed;
        private bool strictKeyValidation;

        /// <summary>
        /// Only an owner that is a BMM receives error and progress callbacks; other owners are
        /// ignored. ge(false) runs before t() so the reset works on the eJf that ge may have
        /// replaced.
        /// </summary>
        public BBx(System.Object owner, System.Object config) : base(config) {
            if (owner is BMM) {
                listener = (BMM)owner;
            }
            appendSecret.k();
            prependSecret.k();
            hmacKey.k();
            tlsSeed.k();
            tlsLabel.k();
            concatAlgorithmId.k();
            concatPartyUInfo.k();
            concatPartyVInfo.k();
            concatSuppPubInfo.k();
            concatSuppPrivInfo.k();
            concatHashAlgorithm.k();
            edDsaContext.k();
            signatureFormat = 0;
            encryptionKeySize = 256;
            hmacKeySize = 0;
            closeInputStream = true;
            closeOutputStream = true;
            useOldEciesKeyDerivation = false;
            useAesGcm = false;
            aesGcmZeroIV = false;
            crypto = new eJf();
            this.ge(false);
            preHashed = false;
            strictKeyValidation = false;
            this.t();
        }

        public byte[] k() {
            return hashSignature.Y();
        }
        public void k(byte[] value) {
            hashSignature.B(value);
        }
        public byte[] P() {
            return sharedSecret.Y();
        }
        public void g(int value) {
            this.hashAlgorithm = value;
        }
        /// <summary>
        /// Replaces the input data and clears any earlier hash value, so the next hash is computed
        /// from this data.
        /// </summary>
        public void R(byte[] value) {
            hashValue.k();
            inputData.B(value);
        }
        /// <summary>
        /// Key type of the key loaded in crypto; HashName, CurveName, IsEdDsa and V all branch on
        /// it.
        /// </summary>
        public int a() {
            return crypto.Gk().uzs;
        }
        public void q(int value) {
            kdfAlgorithm = value;
        }
        public void C(string value) {
            concatHashAlgorithm.E(value);
        }
        public void o(string value) {
            SetBytes(value, hmacKey);
        }
        public string D() {
            edM text = new edM();
            BMB.B(hmacKey.Y(), hmacKey.n(), text);
            return text.j();
        }
        /// <summary>
        /// Loads a key from text: when the first two characters pass BMB.C the text is decoded with
        /// BMB.S into keyData and crypto is reset with V(); otherwise an empty JzK goes on to be
        /// loaded.
        /// </summary>
        public void S(string value) {
            edM bytes = new edM();
            JzK keyData = new JzK();
            bytes.E(value);
            if ((bytes.n() >= 2) && (BMB.C(bytes.aI(0)) && BMB.C(bytes.aI(1)))) {
                bytes.k();
                BMB.S(value, bytes);
                keyData.F(bytes.Y());
                crypto.V();
            }
            try {
                keyData.R(strictKeyValidation);
                crypto.z(keyData, useCng ? 1 : 0);
                // Private parts are stored in key only when keyData.H holds bytes; signer and
                // recipient keys receive the public part only.
                if ((keyData.H != null) && (keyData.H.Length != 0)) {
                    key.Y(keyData, true);
                }
                signerKey.Y(keyData, false);
                recipientKey.Y(keyData, false);
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new ewr(ex);
            }
        }
        /// <summary>
        /// Exports the loaded key from crypto and converts the bytes in place with BMB.B into the
        /// returned text.
        /// </summary>
        public string k(bool includePrivate, bool forKeyAgreement) {
            keyText.B(crypto.Gk().V(includePrivate, forKeyAgreement));
            BMB.B(keyText.Y(), keyText.n(), keyText);
            return keyText.j();
        }
        public void i(string value) {
            SetBytes(value, tlsSeed);
        }
        /// <summary>
        /// Key type 2 reports 521 bits; other types report the byte length from JzK.n times 8.
        /// </summary>
        public int V() {
            int n = JzK.n(a());
            return a() == 2 ? 521 : n * 8;
        }
        public void a(byte[] value) {
            concatAlgorithmId.B(value);
        }
        public void u(string value) {
            SetBytes(value, concatAlgorithmId);
        }
        public void n(byte[] value) {
            concatPartyUInfo.B(value);
        }
        public void F(string value) {
            SetBytes(value, concatPartyUInfo);
        }
        public void w(byte[] value) {
            concatPartyVInfo.B(value);
        }
        public void L(string value) {
            SetBytes(value, concatPartyVInfo);
        }
        public void gk(byte[] value) {
            concatSuppPubInfo.B(value);
        }
        public void gg(string value) {
            SetBytes(value, concatSuppPubInfo);
        }
        public void gp(byte[] value) {
            concatSuppPrivInfo.B(value);
        }
        public void gb(string value) {
            SetBytes(value, concatSuppPrivInfo);
        }
        public void gd(string value) {
            SetBytes(value, kdfOptionalInfo);
        }
        public void gR(string value) {
            SetBytes(value, hmacOptionalInfo);
        }
        /// <summary>
        /// Throws under the FIPS flag, then replaces the context with the new text.
        /// </summary>
        public void gJ(string value) {
            PV();
            edDsaContext.k();
            SetBytes(value, edDsaContext);
        }
        public void gq(bool value) {
            preHashed = value;
        }

        public bool S() {
            return preHashed;
        }

        public BBL j() {
            return key;
        }
        public void gC(BBL value) {
            key = value;
        }
        public void gm(BBL value) {
            recipientKey = value;
        }
        /// <summary>
        /// Returns early when base.D() already equals !value; otherwise passes !value to base P,
        /// and if vdr is set afterwards useCng stays as it was. A change of useCng replaces crypto,
        /// dropping whatever key the old instance held.
        /// </summary>
        public void ge(bool value) {
            if (base.D() == !value)
                return;
            P(!value);
            if (vdr) return;
            useCng = value;
            crypto = new eJf();
        }
        public void gy(bool value) {
            strictKeyValidation = value;
        }
        public bool i() {
            return strictKeyValidation;
        }
        public void go(etP value) {
            certificate = value;
        }
        public void gv(etP value) {
            signerCertificate = value;
        }
        /// <summary>
        /// Handles named settings: when setting.Or() is true the current value comes back as text,
        /// otherwise the value is stored and "" returned. Curve and KeySize are only read; TLSSeed,
        /// the Concat party and info values, KDFOptionalInfo, HMACOptionalInfo and EdDSAContext are
        /// only written. Other names go to the base class.
        /// </summary>
        internal protected override string TO(ewq setting) {
            if (setting.S("CloseInputStreamAfterProcessing")) {
                if (setting.Or()) return closeInputStream.ToString() ?? "";
                closeInputStream = setting.Op();
            } else if (setting.S("CloseOutputStreamAfterProcessing")) {
                if (setting.Or()) return closeOutputStream.ToString() ?? "";
                closeOutputStream = setting.Op();
            } else if (setting.Or() && (setting.S("Curve"))) {
                return CurveName() ?? "";
            } else if (setting.Or() && (setting.S("KeySize"))) {
                return V().ToString() ?? "";
            } else if (setting.S("PrependSecret")) {
                if (setting.Or()) return prependSecret.j() ?? "";
                prependSecret.E(setting.OJ());
            } else if (setting.S("AppendSecret")) {
                if (setting.Or()) return appendSecret.j() ?? "";
                appendSecret.E(setting.OJ());
            } else if (setting.S("TLSLabel")) {
                if (setting.Or()) return tlsLabel.j() ?? "";
                tlsLabel.E(setting.OJ());
            } else if (setting.S("HMACKey")) {
                if (setting.Or()) return D() ?? "";
                o(setting.Of());
            } else if ((setting.S("TLSSeed")) && (!setting.Or())) {
                i(setting.Of());
            } else if (setting.S("CNGECDSAKey")) {
                if (setting.Or()) return k(false, false) ?? "";
                S(setting.Of());
            } else if (setting.S("CNGECDHKey")) {
                if (setting.Or()) return k(false, true) ?? "";
                S(setting.Of());
            } else if (setting.S("UseFIPSCompliantAPI")) {
                if (setting.Or()) return base.TO(setting);
                // crypto is rebuilt only when the flag actually changes, because a new eJf drops
                // the loaded key.
                if (vdr != setting.Op()) {
                    base.TO(setting);
                    crypto = new eJf();
                }
            } else if (setting.S("ConcatAlgorithmId") && (!setting.Or())) {
                u(setting.Of());
            } else if (setting.S("ConcatPartyUInfo") && (!setting.Or())) {
                F(setting.Of());
            } else if (setting.S("ConcatPartyVInfo") && (!setting.Or())) {
                L(setting.Of());
            } else if (setting.S("ConcatSuppPubInfo") && (!setting.Or())) {
                gg(setting.Of());
            } else if (setting.S("ConcatSuppPrivInfo") && (!setting.Or())) {
                gb(setting.Of());
            } else if (setting.S("ConcatHashAlgorithm")) {
                if (setting.Or()) return concatHashAlgorithm.j();
                concatHashAlgorithm.E(setting.Of());
            } else if (setting.S("UseInternalSecurityAPI")) {
                if (setting.Or()) return vea.ToString() ?? "";
                // The internal API and CNG are opposites here: setting the internal API to true
                // calls ge(false).
                ge(!setting.Op());
            } else if (setting.S("ECDSASignatureFormat")) {
                if (setting.Or()) return signatureFormat.ToString() ?? "";
                signatureFormat = setting.Oh();
            } else if ((!setting.Or()) && (setting.S("KDFOptionalInfo"))) {
                gd(setting.Of());
            } else if ((!setting.Or()) && (setting.S("HMACOptionalInfo"))) {
                gR(setting.Of());
            } else if (setting.S("StrictKeyValidation")) {
                if (setting.Or()) return i().ToString() ?? "";
                gy(setting.Op());
            } else if (setting.S("EncryptionKeySize")) {
                if (setting.Or()) return encryptionKeySize.ToString() ?? "";
                encryptionKeySize = setting.Oh();
            } else if (setting.S("HMACKeySize")) {
                if (setting.Or()) return hmacKeySize.ToString() ?? "";
                hmacKeySize = setting.Oh();
            } else if ((!setting.Or()) && (setting.S("EdDSAContext"))) {
                gJ(setting.Of());
            } else if (setting.S("useECIESOldKeyDerivation")) {
                if (setting.Or()) return useOldEciesKeyDerivation.ToString() ?? "";
                useOldEciesKeyDerivation = setting.Op();
            } else if (setting.S("UseAESGCM")) {
                if (setting.Or()) return useAesGcm.ToString() ?? "";
                useAesGcm = setting.Op();
            } else if (setting.S("AESGCMUseAllZeroIV")) {
                if (setting.Or()) return aesGcmZeroIV.ToString() ?? "";
                aesGcmZeroIV = setting.Op();
            } else {
                return base.TO(setting);
            }
            return "";
        }
        /// <summary>
        /// Creates a new key on the given curve, loads it into a freshly reset crypto and stores it
        /// with its private part in key.
        /// </summary>
        public void gS(int curve) {
            crypto.V();
            try {
                var created = eJf.nA(curve, (useCng ? 1 : 0));
                crypto.z(created, useCng ? 1 : 0);
                key.Y(created, true);
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new ewr(ex);
            }
        }
        /// <summary>
        /// Signs with the own key: key types 3 and 4 without the pre-hashed flag sign the raw
        /// input; all others hash the input (or take HashValue) and sign that digest.
        /// </summary>
        public void n() {
            LoadKey();
            if (IsPureEdDsa()) {
                SignData();
            } else {
                ComputeHash();
                SignHash();
            }
        }
        /// <summary>
        /// Verifies with the signer key along the same two paths as signing.
        /// </summary>
        public bool M() {
            this.LoadVerifyKey(false);
            if (IsPureEdDsa()) {
                return VerifyData();
            } else {
                ComputeHash();
                return VerifyHash();
            }
        }
        /// <summary>
        /// Key agreement: loads the own key, requires a recipient key, and derives a secret through
        /// crypto. KDF 13 uses the Concat parameters; KDF 12 passes the TLS label and seed where
        /// other KDFs get the prepend and append secrets; the HMAC key goes to every non-Concat
        /// KDF.
        /// </summary>
        public void L() {
            JzK peerKey = new JzK();
            LoadKey();
            if (recipientKey.Y()) {
                throw new ewr(102, "No recipientKey specified.");
            }
            recipientKey.R(ref peerKey, false);
            byte[] secret = null;
            try {
                if (kdfAlgorithm == 13) {
                    secret = crypto.O(peerKey, concatHashAlgorithm.j(), concatAlgorithmId.Y(), concatPartyUInfo.Y(), concatPartyVInfo.Y(), concatSuppPubInfo.Y(), concatSuppPrivInfo.Y());
                } else {
                    secret = crypto.D(peerKey, kdfAlgorithm, kdfAlgorithm == 12 ? tlsLabel.Y() : prependSecret.Y(), kdfAlgorithm == 12 ? tlsSeed.Y() : appendSecret.Y(), hmacKey.Y());
                }
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new ewr(ex);
            }
            sharedSecret.B(secret);
            if (useHex) {
                BMB.B(sharedSecret.Y(), sharedSecret.n(), sharedSecret);
            }
        }
        /// <summary>
        /// Extracts a JzK from a certificate; any failure, including a key of another kind, becomes
        /// error 121.
        /// </summary>
        public static JzK gi(etP cert) {
            try {
                return (JzK)(egw.R(cert));
            } catch (System.Exception) {
                throw new ewr(121, "The specified certificate is not suitable for this operation.");
            }
        }
        /// <summary>
        /// Resets the per-operation state: all three keys, hash, signature, secret and input
        /// buffers, owned streams and the default algorithms. KDF parameter buffers, certificates
        /// and settings such as strict validation or CNG are kept.
        /// </summary>
        internal protected void t() {
            crypto.V();
            key.C();
            signerKey.C();
            recipientKey.C();
            hashValue.k();
            hashSignature.k();
            sharedSecret.k();
            inputData.k();
            inputFile.k();
            outputFile.k();
            associatedData.k();
            gq(false);
            CloseStreams();
            this.mode = 0;
            encryptionAlgorithm = 2;
            kdfName.E("KDF2");
            macAlgorithm = 2;
            kdfAlgorithm = 1;
            this.hashAlgorithm = 2;
            totalBytes = 0;
            processedBytes = 0;
            useHex = false;
            overwrite = false;
        }
        /// <summary>
        /// The certificate supplies the key only when key.Y() reports no key set, so an explicitly
        /// set key takes precedence; without either, error 102 is thrown.
        /// </summary>
        private void LoadKey() {
            bool fromCertificate = (certificate != null);
            if ((!fromCertificate) && key.w()) {
                throw new ewr(102, "No Key specified.");
            }
            JzK keyData = new JzK();
            if (fromCertificate && key.Y()) {
                keyData = gi(certificate);
            } else {
                key.R(ref keyData, true);
            }
            try {
                keyData.R(strictKeyValidation);
                crypto.z(keyData, useCng ? 1 : 0);
            } catch (System.Security.Cryptography.CryptographicException ex) { throw new ewr(ex); }
        }
        /// <summary>
        /// With useRecipient the recipient key is used; otherwise the signer certificate is used
        /// only when no signer key is set. Missing keys raise error 102.
        /// </summary>
        private void LoadVerifyKey(bool useRecipient) {
            bool fromCertificate = (signerCertificate != null);
            if (useRecipient && (recipientKey.Y())) {
                throw new ewr(102, "No RecipientKey specified.");
            }
            if ((!useRecipient) && (!fromCertificate) && signerKey.Y()) {
                throw new ewr(102, "No SignerKey specified.");
            }
            JzK keyData = new JzK();
            if (useRecipient) {
                recipientKey.R(ref keyData, false);
            } else {
                if (fromCertificate && signerKey.Y()) {
                    keyData = gi(signerCertificate);
                } else {
                    signerKey.R(ref keyData, false);
                }
            }
            try {
                keyData.R(strictKeyValidation);
                crypto.z(keyData, useCng ? 1 : 0);
            } catch (System.Security.Cryptography.CryptographicException ex) { throw new ewr(ex); }
        }
        /// <summary>
        /// With no input file, data or stream, an existing HashValue is used as given and is
        /// required; otherwise the input is hashed and HashValue overwritten.
        /// </summary>
        private void ComputeHash() {
            if (((inputFile.n() <= 0) && (inputData.n() <= 0)) && inputStream == null) {
                if (hashValue.n() <= 0) {
                    throw new ewr(113, "Input data or HashValue must be specified.");
                }
                return;
            }
            HashInput(hashValue);
            if (useHex) {
                BMB.B(hashValue.Y(), hashValue.n(), hashValue);
            }
        }
        /// <summary>
        /// Chooses input in this order: a caller stream, InputFile, then InputData in memory;
        /// output likewise uses a caller stream, OutputFile, or a memory BSN. Caller streams are
        /// closed later only if the matching close setting is true.
        /// </summary>
        private void OpenStreams() {
            totalBytes = processedBytes = 0L;
            if ((outputStream == null) && (!(outputFile.n() <= 0))) {
                // An existing output file is refused before any stream is opened unless overwrite
                // is set.
                if ((!overwrite) && BMB.w(outputFile.j())) {
                    throw new ewr(111, "OutputFile already exists and Overwrite is False.");
                }
            }
            ownsInput = ownsOutput = false;
            bool fromFile = false;
            if (inputStream == null) {
                ownsInput = true;
                if (!(inputFile.n() <= 0)) {
                    fromFile = true;
                    try {
                        inputStream = new BSS(inputFile.j());
                    }
                    catch (System.IO.FileNotFoundException ex)
                    {
                        throw new ewr(305, "An I/O exception has occurred: " + ewr.n(ex));
                    }
                } else {
                    inputStream = new BSK(inputData.Y());
                }
            } else {
                ownsInput = closeInputStream;
            }
            try {
                if (fromFile) {
                    totalBytes = BMB.S(inputFile.j());
                } else {
                    // Total size feeds progress; any failure sets -1, which makes gT report
                    // percent -1.
                    totalBytes = inputStream.vA();
                }
            }
            catch (System.Exception)
            {
                totalBytes = -1;
            }
            if (outputStream == null) {
                ownsOutput = true;
                if (!(outputFile.n() <= 0)) {
                    try {
                        outputStream = new BSC(outputFile.j());
                    }
                    catch (System.IO.FileNotFoundException ex)
                    {
                        throw new ewr(306, "An I/O exception has occurred: " + ewr.n(ex));
                    }
                } else {
                    outputStream = new BSN();
                }
            } else {
                ownsOutput = closeOutputStream;
            }
        }
        /// <summary>
        /// Closes only streams this object owns and nulls them so the next OpenStreams rebuilds
        /// them; a memory output's bytes are copied to outputData before it is closed. Caller
        /// streams not owned stay assigned.
        /// </summary>
        private void CloseStreams() {
            try {
                if (ownsInput && (inputStream != null)) {
                    inputStream.vQ();
                    inputStream = null;
                }
                if (ownsOutput && (outputStream != null)) {
                    if (outputStream is BSN) {
                        outputData.B(((BSN)outputStream).B());
                    }
                    outputStream.vQ();
                    outputStream = null;
                }
            }
            catch (System.IO.IOException)
            {
                throw new ewr(304, "Error writing data.");
            }
        }
        /// <summary>
        /// Reads input in 256 KiB chunks through a separate eJf hasher, reporting progress per
        /// chunk; a zero-byte final call with the finish flag yields the digest. Streams are closed
        /// in finally even on error.
        /// </summary>
        private void HashInput(edM result) {
            string algorithm = HashName(hashAlgorithm);
            byte[] buffer = new byte[262144];
            int read = 0;
            eJf hash = new eJf();
            OpenStreams();
            try {
                hash.R(algorithm);
                do {
                    read = inputStream.TJ(buffer);
                    if (read > 0) {
                        hash.M(buffer, 0, read, false);
                    }
                    // gT ignores the final zero-byte read, so progress only counts real data.
                    gT(read);
                } while (read > 0);
                hash.M(ewY.h, 0, 0, true);
                result.B(hash.z());
            }
            catch (System.IO.IOException ex) { throw new ewr(104, "An I/O exception has occurred: " + ewr.n(ex)); }
            catch (System.Security.Cryptography.CryptographicException ex) { throw new ewr(106, ewr.n(ex)); }
            finally {
                CloseStreams();
            }
        }
        /// <summary>
        /// The stored hash is signed; key types 3 and 4 take the EdDSA call with the pre-hashed
        /// flag and context and need FIPS and CNG both off, other keys use signatureFormat.
        /// </summary>
        private void SignHash() {
            edM digest = new edM();
            hashSignature.k();
            if (useHex) {
                BMB.S(hashValue.j(), digest);
            } else {
                digest.F(hashValue.Y(), hashValue.n());
            }
            try {
                if (IsEdDsa()) {
                    PV();
                    CheckNotCng();
                    hashSignature.B(crypto.X(digest.Y(), S(), edDsaContext.Y()));
                } else {
                    hashSignature.B(crypto.ne(digest.Y(), signatureFormat));
                }
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new ewr(ex);
            }
            if (useHex) {
                BMB.B(hashSignature.Y(), hashSignature.n(), hashSignature);
            }
        }
        /// <summary>
        /// Requires a signature; decodes both hash and signature when useHex is set, then checks
        /// them with the path matching the key type.
        /// </summary>
        private bool VerifyHash() {
            edM digest = new edM();
            edM signature = new edM();
            if (hashSignature.n() <= 0) {
                throw new ewr(124, "HashSignature must be specified.");
            }
            if (useHex) {
                BMB.S(hashValue.j(), digest);
                BMB.S(hashSignature.j(), signature);
            } else {
                digest.F(hashValue.Y(), hashValue.n());
                signature.F(hashSignature.Y(), hashSignature.n());
            }
            try {
                if (IsEdDsa()) {
                    PV();
                    CheckNotCng();
                    return crypto.w(digest.Y(), signature.Y(), S(), edDsaContext.Y());
                } else {
                    return crypto.nn(digest.Y(), signature.Y());
                }
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new ewr(ex);
            }
        }
        /// <summary>
        /// Pure mode reads the whole input into memory and signs it as one message with the
        /// pre-hashed flag false.
        /// </summary>
        private void SignData() {
            PV();
            CheckNotCng();
            hashSignature.k();
            edM message = new edM();
            OpenStreams();
            BMB.g(inputStream, message);
            try {
                hashSignature.B(crypto.X(message.Y(), false, edDsaContext.Y()));
                if (useHex) {
                    BMB.B(hashSignature.Y(), hashSignature.n(), hashSignature);
                }
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new ewr(ex);
            } finally {
                CloseStreams();
            }
        }
        /// <summary>
        /// Loads the signer key again before reading the whole input into memory; streams are
        /// closed in finally whatever the result.
        /// </summary>
        private bool VerifyData() {
            PV();
            CheckNotCng();
            edM message = new edM();
            edM signature = new edM();
            this.LoadVerifyKey(false);
            if (hashSignature.n() <= 0) {
                throw new ewr(124, "HashSignature must be specified.");
            }
            if (useHex) {
                BMB.S(hashSignature.j(), signature);
            } else {
                signature.F(hashSignature.Y(), hashSignature.n());
            }
            try {
                OpenStreams();
                BMB.g(inputStream, message);
                return crypto.w(message.Y(), signature.Y(), false, edDsaContext.Y());
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new ewr(ex);
            } finally {
                CloseStreams();
            }
        }
        /// <summary>
        /// Key type 3 with the pre-hashed flag forces SHA512 and key type 4 forces SHAKE256,
        /// regardless of hashAlgorithm; otherwise ids 0..9 map to names and other ids give "".
        /// </summary>
        private string HashName(int algorithm) {
            var keyType = a();
            if (keyType == 3 && S()) {
                return "SHA512";
            } else if (keyType == 4 && S()) {
                return "SHAKE256";
            }
            switch (algorithm) {
                case 0:
                    return "SHA1";
                case 1:
                    return "SHA224";
                case 2:
                    return "SHA256";
                case 3:
                    return "SHA384";
                case 4:
                    return "SHA512";
                case 5:
                    return "MD2";
                case 6:
                    return "MD4";
                case 7:
                    return "MD5";
                case 8:
                    return "MD5SHA1";
                case 9:
                    return "RIPEMD160";
            }
            return "";
        }
        /// <summary>
        /// Types 3 and 5 report curve25519 and types 4 and 6 curve448; the rest are named by JzK.w.
        /// </summary>
        private string CurveName() {
            int keyType = a();
            if (keyType == 3 || keyType == 5) {
                return "curve25519";
            } else if (keyType == 4 || keyType == 6) {
                return "curve448";
            }
            return JzK.w(keyType);
        }
        /// <summary>
        /// Stores the text; when its first two characters pass BMB.C it is replaced by the BMB.S
        /// decoding of the same text, as in S(string).
        /// </summary>
        private void SetBytes(string value, edM target) {
            target.E(value);
            if ((target.n() >= 2) && (BMB.C(target.aI(0)) && BMB.C(target.aI(1)))) {
                target.k();
                BMB.S(value, target);
            }
        }
        private bool IsEdDsa() {
            var keyType = a();
            return keyType == 3 || keyType == 4;
        }
        private bool IsPureEdDsa() {
            // Pure mode means key type 3 or 4 with the pre-hashed flag off; only then is the raw
            // message signed.
            return IsEdDsa() && !S();
        }
        internal void PV() {
            if (vdr) throw new ewr("FIPS does not support this algorithm.");
        }
        private void CheckNotCng() {
            if (useCng) throw new ewr(702, "Function not available in CNG.");
        }
        /// <summary>
        /// Adds to the processed count and reports a percentage capped at 100, e.g. 262144 of
        /// 1000000 bytes gives 26; with unknown total it reports -1. Non-positive counts are
        /// ignored.
        /// </summary>
        public void gT(long bytes) {
            int percent;
            if (bytes <= 0) return;
            processedBytes += bytes;
            percent = -1;
            if (totalBytes > 0) {
                // The multiplication is done in long, so byte counts far above int range do not
                // overflow here.
                percent = (int)(processedBytes * 100 / totalBytes);
                if (percent > 100) percent = 100;
            }
            a(processedBytes, percent);
        }
        public override void FireError(int code, string description) {
            if (listener != null) listener.M(code, description);
        }
        public void a(long bytes, int percent) {
            if (listener != null) listener.G(bytes, percent);
        }
    }

    /// <summary>
    /// Holds one JzK key with text and scratch buffers; BBx uses three of these for its own, signer
    /// and recipient keys.
    /// </summary>
    internal sealed class BBL : ede {
        private JzK key = new JzK();
        private edM text = new edM();
        private edM scratch = new edM();
        public BBL() { }

        public void j(int type) {
            key.uzs = type;
        }

        /// <summary>
        /// Returns "" when no key is set; otherwise the public part in PKCS8 text.
        /// </summary>
        public string S() {
            if (Y())
                return "";
            text.k();
            WriteKey(false, text);
            return text.j();
        }

        public void Y(JzK source, bool includePrivate) {
            key.g(source, includePrivate);
        }

        public void R(ref JzK target, bool includePrivate)
            {
                target.g(key, includePrivate);
            }

        /// <summary>
        /// Clears key data and buffers and sets the key type to 0.
        /// </summary>
        public void C() {
            key.X();
            text.k();
            scratch.k();
            j(0);
        }

        /// <summary>
        /// True when both key.C() and key.j() are false; BBx treats this as no key set.
        /// </summary>
        public bool Y() {
            return ((!key.C()) && (!key.j()));
        }

        public bool w() {
            return ((!key.j()));
        }
        public bool M() {
            return key.fQ();
        }
        /// <summary>
        /// Copies only the public part of the other key.
        /// </summary>
        public void Y(BBL other) {
            key.g(other.key, false);
        }

        /// <summary>
        /// key.fQ() chooses the container slot: slot v with W 4 when it holds, slot b with W 3
        /// otherwise; the container is then written as PKCS8 text.
        /// </summary>
        private void WriteKey(bool includePrivate, edM output) {
            egz container = new egz();
            if (M()) {
                container.v.g(key, includePrivate);
                container.W = 4;
            } else {
                container.b.g(key, includePrivate);
                container.W = 3;
            }
            output.E(egw.EB(container, "PKCS8"));
        }

        /// <summary>
        /// MemberwiseClone is shallow: the copy shares the same JzK and edM objects, so clearing
        /// one clears the other.
        /// </summary>
        public override object Clone() {
            return this.MemberwiseClone();
        }
    }
}
