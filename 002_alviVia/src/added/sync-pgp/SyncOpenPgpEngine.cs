using System;

namespace alviVia
{
    /// <summary>
    /// The sync OpenPGP engine (twin of the async Jix, with the members its caller SyncGisbPgpEngine uses): it
    /// encrypts (nO), signs (nJ; detached with H(true)), signs and encrypts (nx) the input data (q)
    /// for the keys it is given (BPx: nn the own secret keys, nA the recipients, nU further keys
    /// that verify), and decrypts (nf) or verifies (nt; a detached signature set by the
    /// DetachedSignatureData setting) it; nS is the result. R asks for ASCII armour, F for text
    /// mode, i / w / M name the compression, cipher and hash (empty: the defaults). The messages
    /// are built from the first commit's packet classes: literal data (BJg), compressed data
    /// (BPq), one-pass signature (BJt) and signature (BJv), session keys (BJf, sealed and opened
    /// by the keys) and integrity-protected encrypted data (Bez, or the older Ber when read); BPt
    /// writes and reads the armour. What the engine finds is reported to its owner (BPN): the
    /// recipient key of a session key (IA), the signer of a signature (QA), a signature's status
    /// (IW: 0 good, 1 bad, 2 no key) and log lines (rh).
    /// </summary>
    internal sealed class SyncOpenPgpEngine : ewY
    {
        private readonly BPN owner;
        private readonly Bha signers = new Bha();
        private readonly Bha verifiers = new Bha();
        private readonly Bha recipients = new Bha();
        private byte[] input = ewY.h;
        private byte[] output = ewY.h;
        private byte[] detachedSignature;
        private bool armor;
        private bool detached;
        private bool flag;
        private bool textMode;
        private bool autoSelectDsaHash;
        private string compression = "";
        private string encryption = "";
        private string hash = "";
        private int logLevel;

        public SyncOpenPgpEngine(object owner, object context) : base(context)
        {
            this.owner = owner as BPN;
            nM();
        }

        /// <summary>Resets the engine: no keys, no data, the default settings.</summary>
        public void nM()
        {
            signers.Clear();
            verifiers.Clear();
            recipients.Clear();
            input = ewY.h;
            output = ewY.h;
            detachedSignature = null;
            armor = false;
            detached = false;
            flag = false;
            textMode = false;
            autoSelectDsaHash = false;
            compression = "";
            encryption = "";
            hash = "";
        }

        public Bha nn() { return signers; }

        public Bha nU() { return verifiers; }

        public Bha nA() { return recipients; }

        public void q(byte[] data) { input = data ?? ewY.h; }

        public byte[] nS() { return output; }

        public void Y(int level) { logLevel = level; }

        public void R(bool value) { armor = value; }

        public void H(bool value) { detached = value; }

        public void L(bool value) { flag = value; }

        public void F(bool value) { textMode = value; }

        public void i(string name) { compression = name ?? ""; }

        public void w(string name) { encryption = name ?? ""; }

        public void M(string name) { hash = name ?? ""; }

        protected internal override string TO(ewq setting)
        {
            if (setting.S("DetachedSignatureData"))
            {
                if (setting.Or()) return detachedSignature == null ? "" : ewa.Bt(detachedSignature);
                detachedSignature = ewa.Bs(setting.OJ());
                return "";
            }
            if (setting.S("AutoSelectDSASignatureHashAlgorithm") || setting.S("EnsureValidDSASignatureHashAlgorithm"))
            {
                if (setting.Or()) return autoSelectDsaHash.ToString();
                autoSelectDsaHash = setting.Op();
                return "";
            }
            if (setting.S("LogLevel"))
            {
                if (setting.Or()) return logLevel.ToString();
                logLevel = setting.Oh();
                return "";
            }
            return base.TO(setting);
        }

        // ----- operations -----

        /// <summary>Encrypts the input for the recipients.</summary>
        public void nO()
        {
            Finish(Encrypt(Compress(Literal())), 0);
        }

        /// <summary>Signs the input: a detached signature with H(true), else a signed message.</summary>
        public void nJ()
        {
            byte hashAlgorithm = HashAlgorithm();
            if (detached)
            {
                Bha packets = new Bha();
                packets.Add(Sign(hashAlgorithm));
                Finish(Serialize(packets), 5);
                return;
            }
            Finish(Serialize(SignedMessage(hashAlgorithm)), 0);
        }

        /// <summary>Signs the input, then encrypts the signed message for the recipients.</summary>
        public void nx()
        {
            Finish(Encrypt(Compress(Serialize(SignedMessage(HashAlgorithm())))), 0);
        }

        /// <summary>
        /// Decrypts the input with the own secret keys; a signed message inside is verified with
        /// the keys that verify, and a bad signature throws.
        /// </summary>
        public void nf()
        {
            Bha packets = Packets(input);
            byte[] sessionKey = null;
            int algorithm = 0;
            ewr failure = null;
            for (int index = 0; index < packets.Count && sessionKey == null; index++)
            {
                BJf packet = packets[index] as BJf;
                if (packet == null) continue;
                string keyId = Hex(packet.GetKeyId(), 8);
                Log("Found recipient info. Key id is \"" + keyId + "\", public key algorithm is \"" + BBJ.HH(packet.GetPublicKeyAlgorithm()) + "\"");
                if (owner != null) owner.IA(keyId, BBJ.HH(packet.GetPublicKeyAlgorithm()));
                for (int k = 0; k < signers.Count && sessionKey == null; k++)
                {
                    try
                    {
                        ((BPx)signers[k]).X(packet);
                        sessionKey = packet.GetSessionKey();
                        algorithm = packet.GetSymmetricAlgorithm();
                    }
                    catch (ewr ex)
                    {
                        failure = ex;
                    }
                }
            }
            BJx encrypted = null;
            for (int index = 0; index < packets.Count && encrypted == null; index++)
            {
                int tag = ((BJx)packets[index]).S();
                if (tag == 18 || tag == 9) encrypted = (BJx)packets[index];
            }
            if (encrypted == null) throw new ewr(130, "The data is not encrypted.");
            if (sessionKey == null) throw failure ?? new ewr(114, "Cannot find a secret key to decrypt the data.");
            edM plain = new edM();
            if (encrypted is Bez)
            {
                ((Bez)encrypted).X(sessionKey, sessionKey.Length, algorithm, plain);
                ((Bez)encrypted).V();
            }
            else
            {
                ((Ber)encrypted).M(sessionKey, sessionKey.Length, algorithm, plain);
            }
            output = Open(Packets(plain.Y()));
        }

        /// <summary>
        /// Verifies the input: against the detached signature set by DetachedSignatureData, or,
        /// without one, as a signed message (whose data becomes the output). A signature that is
        /// not good throws.
        /// </summary>
        public void nt()
        {
            if (detachedSignature != null && detachedSignature.Length > 0)
            {
                Bha packets = Packets(detachedSignature);
                int checkedCount = 0;
                for (int index = 0; index < packets.Count; index++)
                {
                    BJv signature = packets[index] as BJv;
                    if (signature == null) continue;
                    eJf digest = BBJ.j(signature.q());
                    BBJ.E(digest, input, input.Length);
                    Check(signature, digest);
                    checkedCount++;
                }
                if (checkedCount == 0) throw new ewr(121, "Unable to find PGP signature.");
                output = input;
                return;
            }
            output = Open(Packets(input));
        }

        // ----- building -----

        private byte HashAlgorithm()
        {
            return BBJ.Dk(hash);
        }

        private BJg LiteralPacket()
        {
            BJg literal = new BJg();
            literal.k(textMode ? 116 : 98);
            literal.g("");
            literal.k(input, input.Length);
            return literal;
        }

        private byte[] Literal()
        {
            Bha packets = new Bha();
            packets.Add(LiteralPacket());
            return Serialize(packets);
        }

        private byte[] Compress(byte[] data)
        {
            byte algorithm = BBJ.Hi(compression);
            if (algorithm == 0) return data;
            BPq packet = new BPq();
            packet.xc(algorithm);
            packet.w(data, data.Length);
            Bha packets = new Bha();
            packets.Add(packet);
            return Serialize(packets);
        }

        private BJv Sign(byte hashAlgorithm)
        {
            if (signers.Count == 0) throw new ewr(120, "No signing key specified.");
            BJv signature = new BJv();
            eJf digest = BBJ.j(hashAlgorithm);
            BBJ.E(digest, input, input.Length);
            ((BPx)signers[0]).P(digest, hashAlgorithm, signature, 0, textMode);
            return signature;
        }

        private Bha SignedMessage(byte hashAlgorithm)
        {
            if (signers.Count == 0) throw new ewr(120, "No signing key specified.");
            BJt onePass = new BJt();
            onePass.B(textMode ? 1 : 0);
            ((BPx)signers[0]).n(hashAlgorithm, onePass, 0);
            Bha packets = new Bha();
            packets.Add(onePass);
            packets.Add(LiteralPacket());
            packets.Add(Sign(hashAlgorithm));
            return packets;
        }

        private byte[] Encrypt(byte[] data)
        {
            if (recipients.Count == 0) throw new ewr(123, "No recipient key specified.");
            byte algorithm = BBJ.DQ(encryption);
            edM sessionKey = new edM();
            BBJ.F(sessionKey, BBJ.Dx(algorithm) / 8);
            Bha packets = new Bha();
            for (int index = 0; index < recipients.Count; index++)
            {
                BJf packet = new BJf();
                packet.SetSymmetricAlgorithm(algorithm);
                packet.SetSessionKey(sessionKey.Y(), sessionKey.n());
                ((BPx)recipients[index]).B(packet, 0);
                packets.Add(packet);
            }
            Bez encrypted = new Bez();
            encrypted.t(sessionKey.Y(), sessionKey.n(), algorithm, data, data.Length);
            packets.Add(encrypted);
            return Serialize(packets);
        }

        private static byte[] Serialize(Bha packets)
        {
            edM data = new edM();
            BJC.F(packets, data);
            return data.Y();
        }

        private void Finish(byte[] data, int armorType)
        {
            if (!armor)
            {
                output = data;
                return;
            }
            BPt armour = new BPt();
            armour.o(armorType);
            armour.V(data, data.Length);
            edM text = new edM();
            armour.q(text);
            output = text.Y();
        }

        // ----- reading -----

        private static Bha Packets(byte[] data)
        {
            edM bytes = new edM();
            bytes.F(data, data.Length);
            if (bytes.n() > 0 && BBJ.DH(bytes.Y()[0]))
            {
                BPt armour = new BPt();
                armour.j(bytes, false);
                bytes.k();
                bytes.F(armour.F(), armour.P());
            }
            Bha packets = new Bha();
            BJC.S(packets, bytes.Y(), bytes.n());
            return packets;
        }

        /// <summary>The data of a (compressed, signed) message, its signatures checked.</summary>
        private byte[] Open(Bha packets)
        {
            byte[] data = null;
            Bha signatures = new Bha();
            for (int index = 0; index < packets.Count; index++)
            {
                BJx packet = (BJx)packets[index];
                if (packet is BPq)
                {
                    edM plain = new edM();
                    ((BPq)packet).xA(plain);
                    return Open(Packets(plain.Y()));
                }
                if (packet is BJg) data = ((BJg)packet).w();
                else if (packet is BJv) signatures.Add(packet);
            }
            if (data == null) throw new ewr(131, "The message holds no literal data.");
            for (int index = 0; index < signatures.Count; index++)
            {
                BJv signature = (BJv)signatures[index];
                eJf digest = BBJ.j(signature.q());
                BBJ.E(digest, data, data.Length);
                Check(signature, digest);
            }
            return data;
        }

        /// <summary>Checks signature (its data already in digest) with the key that made it; throws when it is not good.</summary>
        private void Check(BJv signature, eJf digest)
        {
            string keyId = Hex(signature.L(), 8);
            Log("Found signature info. Key id is \"" + keyId + "\", signing algorithm is \"" + BBJ.HD(signature.q()) + "\"");
            if (owner != null) owner.QA(keyId, BBJ.HD(signature.q()), BBJ.HH(signature.R()));
            BPx key = VerifyingKey(keyId);
            if (key == null)
            {
                Status(keyId, 2);
                throw new ewr(121, "The key of signature " + keyId + " could not be found.");
            }
            if (!key.S(signature, keyId, digest))
            {
                Status(keyId, 1);
                throw new ewr(121, "The signature of key " + keyId + " could not be verified.");
            }
            Status(keyId, 0);
        }

        private BPx VerifyingKey(string keyId)
        {
            Bha[] lists = { verifiers, recipients, signers };
            foreach (Bha list in lists)
                for (int index = 0; index < list.Count; index++)
                {
                    BPx key = (BPx)list[index];
                    if (key.t()) continue;
                    if (key.Jf(keyId)) return key;
                }
            return null;
        }

        private void Status(string keyId, int status)
        {
            Log("The signature of key(id=" + keyId + ") " + (status == 0 ? "verification succeeded" : status == 1 ? "verification failed" : "required key could not be found"));
            if (owner != null) owner.IW(keyId, status);
        }

        private void Log(string message)
        {
            if (logLevel >= 1 && owner != null) owner.rh(message);
        }

        private static string Hex(byte[] data, int length)
        {
            if (data == null || data.Length < length) return "";
            edM hex = new edM();
            BBJ.g(data, length, hex);
            return hex.j();
        }
    }
}
