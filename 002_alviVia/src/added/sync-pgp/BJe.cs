using System;

namespace alviVia
{
    /// <summary>
    /// OpenPGP transferable key of the sync engine (public or secret; twin of the async JNw): the
    /// primary key packet (BJY, or BJo for a secret key), its direct-key and revocation signatures
    /// (BJJ), its user ids (BPr), user attributes (BJP) and subkeys (BPz), as a keyring holds them.
    /// A lone revocation certificate is held with no key packet. BPx keeps one for the public and
    /// one for the secret part of a key; BJd and BJM read keyrings of them (t). The packet classes
    /// do the OpenPGP work: BJv signs and verifies, BJo unlocks the secret values, BJf seals and
    /// opens session keys.
    /// </summary>
    internal sealed class BJe : ede
    {
        private BJY key;
        private Bha keySignatures = new Bha();
        private Bha userIds = new Bha();
        private Bha attributes = new Bha();
        private Bha subkeys = new Bha();
        private bool revocationCertificate;
        private int trust;
        private string fingerprint;

        public BJe()
        {
        }

        // ----- keyrings -----

        /// <summary>
        /// Decodes the binary packets of a keyring into keys, appended to keys. A packet that cannot
        /// be placed, or a packet stream that breaks off, is reported in warnings and the keys read
        /// so far are kept. With verify set every self-signature is checked, and a key whose check
        /// fails is reported and left out.
        /// </summary>
        public static void t(byte[] data, int length, Bha keys, bool verify, edd warnings)
        {
            Bha packets = new Bha();
            try
            {
                BJC.S(packets, data, length);
            }
            catch (ewr ex)
            {
                warnings.Tr("Cannot decode key packets: " + ewr.n(ex));
            }
            BJe current = null;
            BPr userId = null;
            BJP attribute = null;
            BPz subkey = null;
            for (int i = 0; i < packets.Count; i++)
            {
                BJx packet = (BJx)packets[i];
                int tag = packet.S();
                if (tag == 5 || tag == 6)
                {
                    current = new BJe();
                    current.key = (BJY)packet;
                    keys.Add(current);
                    userId = null;
                    attribute = null;
                    subkey = null;
                    continue;
                }
                if (current == null || current.revocationCertificate)
                {
                    // Only a revocation signature may stand without its key: a revocation certificate.
                    BJv signature = packet as BJv;
                    if (signature != null && signature.g() == 32)
                    {
                        current = new BJe();
                        current.revocationCertificate = true;
                        BJJ revocation = new BJJ();
                        revocation.R(null, signature);
                        current.keySignatures.Add(revocation);
                        keys.Add(current);
                    }
                    else if (tag != 12)
                    {
                        warnings.Tr("Unexpected packet before a key packet: " + BBJ.Dv(tag));
                    }
                    continue;
                }
                switch (tag)
                {
                    case 7:
                    case 14:
                        subkey = new BPz();
                        subkey.w((BJY)packet);
                        current.subkeys.Add(subkey);
                        userId = null;
                        attribute = null;
                        break;
                    case 13:
                        userId = new BPr();
                        userId.n((BJi)packet);
                        current.userIds.Add(userId);
                        attribute = null;
                        subkey = null;
                        break;
                    case 17:
                        attribute = new BJP();
                        attribute.E((BJh)packet);
                        current.attributes.Add(attribute);
                        userId = null;
                        subkey = null;
                        break;
                    case 12:
                        // A trust packet right after the key packet carries the owner trust in its first byte.
                        if (userId == null && attribute == null && subkey == null && packet.i() > 0)
                            current.trust = packet.n()[0];
                        break;
                    case 2:
                        current.Place((BJv)packet, userId, attribute, subkey);
                        break;
                    default:
                        warnings.Tr("Unexpected packet in a key: " + BBJ.Dv(tag));
                        break;
                }
            }
            if (!verify) return;
            for (int i = keys.Count - 1; i >= 0; i--)
            {
                try
                {
                    ((BJe)keys[i]).Verify();
                }
                catch (ewr ex)
                {
                    warnings.Tr(ewr.n(ex));
                    keys.RemoveAt(i);
                }
            }
        }

        /// <summary>A signature goes to the subkey, user attribute or user id it follows, else to the key.</summary>
        private void Place(BJv signature, BPr userId, BJP attribute, BPz subkey)
        {
            if (subkey != null)
            {
                // The first binding signature (type 24) binds the subkey; the others stay beside it.
                if (signature.g() == 24 && !Bound(subkey)) subkey.g(signature);
                else subkey.P(signature);
            }
            else if (userId != null)
            {
                int type = signature.g();
                if (type >= 16 && type <= 19 && IsOwn(signature)) userId.n(signature, 1);
                else userId.i(signature, 0);
            }
            else if (attribute != null)
            {
                attribute.P(signature);
            }
            else
            {
                BJJ item = new BJJ();
                item.R(key, signature);
                keySignatures.Add(item);
            }
        }

        private static bool Bound(BPz subkey)
        {
            Bha list = new Bha();
            subkey.j(list);
            return list.Count > 0 && ((BJv)list[0]).g() == 24;
        }

        private bool IsOwn(BJv signature)
        {
            edM id = new edM();
            key.w(id);
            return signature.L().Length == 8 && id.a(signature.L(), 8);
        }

        /// <summary>
        /// The packets of a key, in keyring order, appended to packets; publicOnly turns the secret
        /// key packets into their public forms.
        /// </summary>
        public static void o(BJe source, bool publicOnly, Bha packets)
        {
            if (source.key != null) packets.Add(publicOnly ? PublicPacket(source.key) : source.key);
            for (int k = 0; k < source.keySignatures.Count; k++) packets.Add(((BJJ)source.keySignatures[k]).Y());
            for (int k = 0; k < source.userIds.Count; k++)
            {
                BPr userId = (BPr)source.userIds[k];
                packets.Add(userId.B());
                userId.F(packets);
            }
            for (int k = 0; k < source.attributes.Count; k++)
            {
                BJP attribute = (BJP)source.attributes[k];
                packets.Add(attribute.Y());
                attribute.j(packets);
            }
            for (int k = 0; k < source.subkeys.Count; k++)
            {
                BPz subkey = (BPz)source.subkeys[k];
                if (publicOnly)
                {
                    BPz copy = new BPz();
                    subkey.E(copy, true);
                    subkey = copy;
                }
                packets.Add(subkey.E());
                subkey.j(packets);
            }
        }

        private static BJY PublicPacket(BJY source)
        {
            int tag = ((BJx)source).S();
            BJY copy = tag == 7 || tag == 14 ? new BJq() : new BJY();
            copy.Y(source);
            return copy;
        }

        /// <summary>Gives target the public part of this key (the secret values are left out).</summary>
        public void B(BJe target)
        {
            target.key = key == null ? null : PublicPacket(key);
            target.revocationCertificate = revocationCertificate;
            target.trust = trust;
            target.fingerprint = null;
            target.keySignatures.Clear();
            target.userIds.Clear();
            target.attributes.Clear();
            target.subkeys.Clear();
            for (int k = 0; k < keySignatures.Count; k++)
            {
                BJJ copy = new BJJ();
                copy.R(target.key, ((BJJ)keySignatures[k]).Y());
                target.keySignatures.Add(copy);
            }
            for (int k = 0; k < userIds.Count; k++) target.userIds.Add(((BPr)userIds[k]).Clone());
            for (int k = 0; k < attributes.Count; k++) target.attributes.Add(((BJP)attributes[k]).Clone());
            for (int k = 0; k < subkeys.Count; k++)
            {
                BPz copy = new BPz();
                ((BPz)subkeys[k]).E(copy, true);
                target.subkeys.Add(copy);
            }
        }

        // ----- what the key is -----

        /// <summary>True for a revocation certificate (a revocation signature without its key).</summary>
        public bool F()
        {
            return revocationCertificate;
        }

        /// <summary>True for a secret key.</summary>
        public bool S()
        {
            return key != null && ((BJx)key).S() == 5;
        }

        /// <summary>Forgets the texts worked out from the key (its fingerprint), as before each job.</summary>
        public void D()
        {
            fingerprint = null;
        }

        private string Fingerprint()
        {
            if (fingerprint == null)
            {
                edM print = new edM();
                edM hex = new edM();
                key.S(print);
                BBJ.g(print.Y(), print.n(), hex);
                fingerprint = hex.j();
            }
            return fingerprint;
        }

        /// <summary>Appends the fingerprint in hex (a revocation certificate: the issuer key id).</summary>
        public void w(edM output)
        {
            if (key == null)
            {
                B(output, true);
                return;
            }
            output.M(Fingerprint());
        }

        /// <summary>Appends the fingerprint in hex.</summary>
        public void H(edM output)
        {
            if (key != null) output.M(Fingerprint());
        }

        /// <summary>Appends the key id in hex: 16 digits, or the last 8 when longForm is false.</summary>
        public void B(edM output, bool longForm)
        {
            edM id = new edM();
            if (key != null) key.w(id);
            else if (keySignatures.Count > 0) id.a(((BJJ)keySignatures[0]).Y().L());
            if (id.n() < 8) return;
            edM hex = new edM();
            BBJ.g(id.Y(), id.n(), hex);
            output.M(longForm ? hex.j() : hex.j().Substring(8));
        }

        /// <summary>Size of the key in bits.</summary>
        public int i()
        {
            if (key == null) return 0;
            switch (key.w())
            {
                case 1:
                case 2:
                case 3:
                    return new Org.BouncyCastle.Math.BigInteger(1, key.M()).BitLength;
                case 16:
                case 17:
                    return new Org.BouncyCastle.Math.BigInteger(1, key.US()).BitLength;
                default:
                    JzK ec = key.bL() as JzK;
                    return ec == null ? 0 : ec.S() * 8;
            }
        }

        /// <summary>The owner trust read with the key (0 when the keyring held none).</summary>
        public int g()
        {
            return trust;
        }

        /// <summary>The primary user id (the first one), or "".</summary>
        public string o()
        {
            return userIds.Count > 0 ? ((BPr)userIds[0]).o() : "";
        }

        /// <summary>Preferred symmetric algorithms of the primary user id.</summary>
        public void o(edM output)
        {
            if (userIds.Count > 0) ((BPr)userIds[0]).i(output); else output.a(BBJ.V());
        }

        /// <summary>Preferred hash algorithms of the primary user id.</summary>
        public void C(edM output)
        {
            if (userIds.Count > 0) ((BPr)userIds[0]).E(output); else output.a(BBJ.D());
        }

        /// <summary>Preferred compression algorithms of the primary user id.</summary>
        public void M(edM output)
        {
            if (userIds.Count > 0) ((BPr)userIds[0]).S(output); else output.i(BPv.j, 4);
        }

        /// <summary>
        /// True when pattern names the key: part of a user id (any case), or the key id, short key
        /// id or fingerprint of the key or of a subkey (hex, "0x" optional).
        /// </summary>
        public bool k(string pattern)
        {
            if (BBJ.Dm(pattern)) return false;
            for (int n = 0; n < userIds.Count; n++)
                if (((BPr)userIds[n]).o().IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0) return true;
            string hex = pattern.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? pattern.Substring(2) : pattern;
            if (hex.Length < 8) return false;
            if (key != null && IdMatches(key, hex)) return true;
            for (int n = 0; n < subkeys.Count; n++)
                if (IdMatches(((BPz)subkeys[n]).E(), hex)) return true;
            return false;
        }

        /// <summary>True when value is one of the user ids exactly, or the keygrip of the key or a subkey.</summary>
        public bool q(string value)
        {
            if (BBJ.Dm(value)) return false;
            for (int n = 0; n < userIds.Count; n++)
                if (string.Equals(((BPr)userIds[n]).o(), value, StringComparison.Ordinal)) return true;
            if (key == null) return false;
            if (Grip(key).Equals(value, StringComparison.OrdinalIgnoreCase)) return true;
            for (int n = 0; n < subkeys.Count; n++)
                if (Grip(((BPz)subkeys[n]).E()).Equals(value, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        private static string Grip(BJY packet)
        {
            edM grip = new edM();
            BJw.Y(packet.bL(), grip);
            return grip.j();
        }

        private static bool IdMatches(BJY packet, string hex)
        {
            edM print = new edM();
            edM text = new edM();
            packet.S(print);
            BBJ.g(print.Y(), print.n(), text);
            return text.j().EndsWith(hex, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Checks the self-signatures of the user ids, the subkey bindings and the key's own
        /// revocation signatures; a bad one throws 119. Each is checked once.
        /// </summary>
        private void Verify()
        {
            if (key == null) return;
            for (int n = 0; n < userIds.Count; n++) ((BPr)userIds[n]).M(key);
            for (int n = 0; n < subkeys.Count; n++) ((BPz)subkeys[n]).M(key);
            for (int n = 0; n < keySignatures.Count; n++) ((BJJ)keySignatures[n]).Y(key);
        }

        // ----- keys for a job -----

        /// <summary>
        /// The key packet for signing (encrypt false) or encrypting: the subkey keyId names, else the
        /// primary key when its flags allow the job (signing prefers it), else the first usable
        /// subkey that is not revoked.
        /// </summary>
        private BJY Pick(string keyId, bool encrypt)
        {
            if (key == null) throw new ewr(114, BBJ.DU(114));
            string hex = BBJ.Dm(keyId) || keyId == "*" ? null : (keyId.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? keyId.Substring(2) : keyId);
            for (int n = 0; hex != null && hex.Length >= 8 && n < subkeys.Count; n++)
            {
                BPz subkey = (BPz)subkeys[n];
                if (IdMatches(subkey.E(), hex) && BBJ.B(subkey.S(), subkey.j(), encrypt, !encrypt)) return subkey.E();
            }
            int flags = userIds.Count > 0 ? ((BPr)userIds[0]).j() : 0;
            bool primary = BBJ.B(key.w(), flags, encrypt, !encrypt);
            if (primary && !encrypt) return key;
            for (int n = 0; n < subkeys.Count; n++)
            {
                BPz subkey = (BPz)subkeys[n];
                if (subkey.H()) continue;
                if (BBJ.B(subkey.S(), subkey.j(), encrypt, !encrypt)) return subkey.E();
            }
            if (primary) return key;
            throw new ewr(encrypt ? 123 : 120, encrypt ? "The key has no encryption key." : "The key has no signing key.");
        }

        private static BJo Secret(BJY packet)
        {
            BJo secret = packet as BJo;
            if (secret == null) throw new ewr(114, "The secret key is not available in the current key.");
            return secret;
        }

        /// <summary>
        /// Unlocks the secret key with passphrase (a wrong one throws 122), and the secret subkeys
        /// that the same passphrase opens.
        /// </summary>
        public void n(string passphrase)
        {
            BJo primary = Secret(key);
            if (!primary.fI()) primary.n(passphrase);
            for (int k = 0; k < subkeys.Count; k++)
            {
                BJo secret = ((BPz)subkeys[k]).E() as BJo;
                if (secret == null || secret.fI()) continue;
                try
                {
                    secret.n(passphrase);
                }
                catch (ewr)
                {
                    // A subkey under another passphrase stays locked until it is used.
                }
            }
        }

        /// <summary>Fills the one-pass signature packet that goes before data this key signs.</summary>
        public void t(byte hashAlgorithm, BJt onePass, string keyId, int keyIdMode)
        {
            BJY signing = Pick(keyId, false);
            edM id = new edM();
            signing.w(id);
            onePass.V(hashAlgorithm);
            onePass.o(signing.w());
            onePass.M(id.Y(), id.n());
        }

        /// <summary>
        /// Signs the data fed into hash into signature (type 1 for text, 0 for binary) with the
        /// signing key, unlocked by passphrase.
        /// </summary>
        public void v(eJf hash, byte hashAlgorithm, string passphrase, BJv signature, string keyId, int keyIdMode, bool textMode)
        {
            BJo signing = Secret(Pick(keyId, false));
            int type = textMode ? 1 : 0;
            signature.S(type);
            signature.g(((BJY)signing).w());
            signature.M(hashAlgorithm);
            signature.t(type);
            signature.t(signing, passphrase, false, hash);
        }

        /// <summary>Whether signature, by the key or the subkey keyId names, is good for the data fed into hash.</summary>
        public bool t(BJv signature, string keyId, eJf hash)
        {
            BJY signer = key;
            for (int k = 0; !BBJ.Dm(keyId) && k < subkeys.Count; k++)
            {
                BPz subkey = (BPz)subkeys[k];
                if (IdMatches(subkey.E(), keyId)) signer = subkey.E();
            }
            if (signer == null) return false;
            return signature.B(signer, hash);
        }

        /// <summary>
        /// Seals the session key that packet holds for the encryption key: the key id, the
        /// algorithm and the encrypted values go into the packet.
        /// </summary>
        public void w(BJf packet, string keyId, int keyIdMode)
        {
            BJY recipient = Pick(keyId, true);
            edM id = new edM();
            recipient.w(id);
            edM print = new edM();
            recipient.S(print);
            edM kdf = new edM();
            kdf.i(recipient.GetKdfParameters(), recipient.GetKdfParametersLength());
            packet.SetKeyId(id.Y(), 8);
            packet.SetPublicKeyAlgorithm(recipient.w());
            packet.EncryptSessionKey(recipient.bL(), print, kdf);
        }

        /// <summary>
        /// Opens the session key of packet with the secret key or subkey its key id names (all
        /// encryption keys are tried for a zero key id), unlocked by passphrase.
        /// </summary>
        public void n(BJf packet, string passphrase)
        {
            byte[] id = packet.GetKeyId();
            bool anyKey = true;
            for (int k = 0; k < id.Length; k++) if (id[k] != 0) anyKey = false;
            ewr failure = null;
            for (int k = -1; k < subkeys.Count; k++)
            {
                BJY candidate = k < 0 ? key : ((BPz)subkeys[k]).E();
                if (!(candidate is BJo) || candidate.w() != packet.GetPublicKeyAlgorithm()) continue;
                edM candidateId = new edM();
                candidate.w(candidateId);
                if (!anyKey && !candidateId.a(id, 8)) continue;
                try
                {
                    edM print = new edM();
                    candidate.S(print);
                    edM kdf = new edM();
                    kdf.i(candidate.GetKdfParameters(), candidate.GetKdfParametersLength());
                    packet.DecryptSessionKey(((BJo)candidate).o(passphrase), print, kdf);
                    return;
                }
                catch (ewr ex)
                {
                    failure = ex;
                }
            }
            throw failure ?? new ewr(114, "The secret key is not available in the current key.");
        }

        // ----- secret key files (GnuPG 2) -----

        /// <summary>The path of the key's secret file in the folder dir (its keygrip plus ".key").</summary>
        public void t(string dir, edM output)
        {
            output.k();
            key.M(dir, output);
        }

        /// <summary>
        /// Builds this secret key from publicKey and the key file at path (private-keys-v1.d); each
        /// subkey whose file is in dir comes in as a secret subkey, the others stay public.
        /// </summary>
        public void H(BJe publicKey, string path, string dir)
        {
            publicKey.B(this);
            subkeys.Clear();
            BJo primary = new BJo();
            primary.Y(publicKey.key);
            primary.S(path);
            key = primary;
            fingerprint = null;
            for (int k = 0; k < keySignatures.Count; k++)
            {
                BJJ item = new BJJ();
                item.R(key, ((BJJ)keySignatures[k]).Y());
                keySignatures[k] = item;
            }
            for (int k = 0; k < publicKey.subkeys.Count; k++)
            {
                BPz source = (BPz)publicKey.subkeys[k];
                edM file = new edM();
                source.L(dir, file);
                BPz subkey = new BPz();
                if (BBJ.Dj(file.j()))
                {
                    BJa secret = new BJa();
                    secret.Y(source.E());
                    secret.S(file.j());
                    subkey.w(secret);
                    subkey.g(SubkeyBinding(source));
                }
                else
                {
                    source.E(subkey, true);
                }
                subkeys.Add(subkey);
            }
        }

        private static BJv SubkeyBinding(BPz subkey)
        {
            Bha list = new Bha();
            subkey.j(list);
            return list.Count > 0 ? (BJv)list[0] : new BJv();
        }
    }
}
