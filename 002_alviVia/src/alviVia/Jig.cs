/*
 * Wraps one selected key from a keyring and runs signing, encryption, certification, revocation
 * and passphrase operations on its public part and its secret part. Each Initialize variant resets
 * the keyring, decodes key data into it, looks up the entry for a request id and copies that
 * entry's parts, state and secret key path into this object. The secret part can be loaded lazily:
 * PG with a non-empty path marks it pending, and the first SecretKeyPart or SecretKeyPartAsync
 * call tries the load and records the outcome in secretKeyState. An optional monitor W receives
 * progress, errors and signature rows and can resolve signer keys, while an optional manager can
 * supply passphrases. Most operations come as a synchronous and an asynchronous method that follow
 * the same steps.
 */
namespace alviVia
{
    using System;

    internal sealed partial class Jig : Jqr
    {
        /// <summary>
        /// States of the lazily loaded secret part, kept in secretKeyState. PENDING means a path is
        /// set and no load was tried yet; LOADED, NO_FILE and FAILED record the outcome of that
        /// try; CHANGED follows LOADED after a passphrase change; NONE means there is no path.
        /// ApplyPassphraseAsync tests the state with a bit mask against LOADED, so these values
        /// matter as bits, not just as labels.
        /// </summary>
        private const int SECRET_KEY_NONE = 0;
        private const int SECRET_KEY_PENDING = 1;
        private const int SECRET_KEY_LOADED = 2;
        private const int SECRET_KEY_CHANGED = 3;
        private const int SECRET_KEY_NO_FILE = 4;
        private const int SECRET_KEY_FAILED = 8;
        /// <summary>
        /// When a keyIdMode argument equals this value, RequireKeyId passes the stored request id
        /// on to the key operation; every other mode passes "*".
        /// </summary>
        private const int KEY_ID_FROM_REQUEST = 99;
        /// <summary>
        /// Pattern handed to Jiu.q when signature and user id times are turned into text for the
        /// rows reported in CheckSignaturesAsync.
        /// </summary>
        private const string DATE_FORMAT = "dd-MMM-yyyy HH:mm:ss";

        /// <summary>
        /// Public part of the selected key. It may be null when only a secret part was decoded;
        /// PublicKeyPart and PublicKeyPartAsync then derive one from the secret part and store it
        /// here.
        /// </summary>
        private JNw publicKey;
        /// <summary>
        /// Secret part. It can stay null until SecretKeyCheck loads it from _secretKeyPath while
        /// the state is PENDING, so reads that need the lazy load must go through SecretKeyPart or
        /// SecretKeyPartAsync.
        /// </summary>
        private JNw secretKey;
        /// <summary>
        /// Keyring that the Initialize methods fill and LookupKey searches. It stays null after the
        /// parameterless constructor until clearKeyring runs, and LookupKey and every DecodeKeys
        /// overload throw code 508 while it is null.
        /// </summary>
        private JNx keyring;
        /// <summary>
        /// Optional passphrase source set through PD; when present, RequestPassphrase asks it for
        /// the passphrase instead of using only the stored one.
        /// </summary>
        private Jia secretKeysMgr;
        private int secretKeyState;
        /// <summary>
        /// Optional monitor set through PU. It receives progress messages, load errors and
        /// signature rows, resolves signer keys in CheckSignaturesAsync, and takes over selection
        /// in SelectKey when set.
        /// </summary>
        private JiS W;
        /// <summary>
        /// Leaves both parts, the keyring, the monitor and the manager empty, so key operations
        /// need an Initialize call or SetPublicKey and SetSecretKey first.
        /// </summary>
        public Jig() : base()
        {
            _passphrase = new JoP();
            _requestId = new JoP();
            _stringBuilder = new JoP();
            _secretKeyPath = new JoP();
            publicKey = null;
            secretKey = null;
            keyring = null;
            W = null;
            secretKeysMgr = null;
            secretKeyState = SECRET_KEY_NONE;
        }
        /// <summary>
        /// Chains to the two-argument constructor with the request id "*", so the selected key is
        /// whatever LookupKey returns for that id.
        /// </summary>
        public Jig(String filepath) : this(filepath, "*")
        {
        }
        /// <summary>
        /// Stored passphrase returned by Passphrase. RequestPassphrase applies it to the secret
        /// part when no manager is set, and ApplyPassphraseAsync hands it to a loaded secret part.
        /// </summary>
        private JoP _passphrase = new JoP();
        /// <summary>
        /// Request id of the last Initialize or keyring-based SelectKey; RequireKeyId returns it
        /// for mode KEY_ID_FROM_REQUEST.
        /// </summary>
        private JoP _requestId = new JoP();
        /// <summary>
        /// Buffer shared by both ToString overloads; each call resets it and builds the whole text
        /// in it before returning.
        /// </summary>
        private JoP _stringBuilder = new JoP();
        /// <summary>
        /// Location the secret part is loaded from. PG sets it, CopyKey copies it from the selected
        /// entry, and Pf uses it as the source when copying key files.
        /// </summary>
        private JoP _secretKeyPath = new JoP();
        /// <summary>
        /// Decodes from the given file only, passing null for the secret key path and its
        /// passphrase.
        /// </summary>
        public Jig(String filepath, String requestId)
        {
            Initialize(filepath, null, null, requestId);
        }
        /// <summary>
        /// A null array is passed on with size 0, so either side may be absent without failing at
        /// this point.
        /// </summary>
        public Jig(byte[] publicKeyData, byte[] secretKeyData, String requestId)
        {
            Initialize(publicKeyData, publicKeyData == null ? 0 : publicKeyData.Length, secretKeyData, secretKeyData == null ? 0 : secretKeyData.Length, requestId);
        }
        /// <summary>
        /// The order matters: the request id is stored first so RequireKeyId sees the new value,
        /// and clearKeyring replaces the keyring so decoding and lookup work on fresh contents.
        /// When no entry matches, code 114 is thrown; by then the request id and keyring have
        /// already changed, but the parts of this object are still the previous ones.
        /// </summary>
        public void Initialize(String publicKeyFilepath, String secretKeyFilepath, String secretKeyPassphrase, String requestId)
        {
            _requestId.M(requestId);
            clearKeyring();
            DecodeKeys(publicKeyFilepath, secretKeyFilepath, secretKeyPassphrase);
            Jig subkey = LookupKey(requestId);
            if (subkey == null)
            {
                throw new Jqo(114, Jiu.YP(114));
            }
            CopyKey(subkey);
        }
        /// <summary>
        /// Only the decoding is awaited; the lookup and copy run after it completes, with the same
        /// code 114 failure when nothing matches.
        /// </summary>
        public async System.Threading.Tasks.Task w(string publicKeyFilepath, string secretKeyFilepath, string secretKeyPassphrase, string requestId)
        {
            _requestId.M(requestId);
            clearKeyring();
            await DecodeKeysAsync(publicKeyFilepath, secretKeyFilepath, secretKeyPassphrase);
            Jig subkey = LookupKey(requestId);
            if (subkey == null)
            {
                throw new Jqo(114, Jiu.YP(114));
            }

            CopyKey(subkey);
        }

        /// <summary>
        /// Public-only variant: decodes a single buffer and selects the matching entry, throwing
        /// code 114 when none matches.
        /// </summary>
        public void n(byte[] publicKeysData, int publickKeysSize, String requestId)
        {
            _requestId.M(requestId);
            clearKeyring();
            DecodeKeys(publicKeysData, publickKeysSize);
            Jig subkey = LookupKey(requestId);
            if (subkey == null)
            {
                throw new Jqo(114, Jiu.YP(114));
            }

            CopyKey(subkey);
        }

        /// <summary>
        /// Decodes a public and a secret buffer together, then selects and copies the matching
        /// entry as the file-based variant does.
        /// </summary>
        public void Initialize(byte[] publicKeysData, int publickKeysSize, byte[] secretKeysData, int secretKeysSize, String requestId)
        {
            _requestId.M(requestId);
            clearKeyring();
            DecodeKeys(publicKeysData, publickKeysSize, secretKeysData, secretKeysSize);
            Jig subkey = LookupKey(requestId);
            if (subkey == null)
            {
                throw new Jqo(114, Jiu.YP(114));
            }

            CopyKey(subkey);
        }

        public String RequestId()
        {
            return _requestId.F();
        }
        /// <summary>
        /// Returns an empty string when neither part is present. Otherwise it reads from the secret
        /// part first and falls back to the public part; the presence check may trigger the pending
        /// secret load.
        /// </summary>
        public String UserId()
        {
            if (nullKey()) return "";
            JNw key = PublicSecretKey(true);
            return key.g();
        }
        /// <summary>
        /// Appends nothing when neither part is present; otherwise the secret part is preferred as
        /// the source.
        /// </summary>
        public void ShortKeyId(JoP sb)
        {
            if (this.nullKey()) return;
            JNw key = PublicSecretKey(true);
            key.Nc(sb);
        }
        /// <summary>
        /// The id is built in a separate buffer and processed by Jiu.u there, and only the result
        /// text and length are appended to sb, so Jiu.u never touches sb's existing contents.
        /// </summary>
        public void KeyId(JoP sb)
        {
            if (this.nullKey()) return;
            JoP tempSb = new JoP();
            JNw key = PublicSecretKey(true);
            key.Y(tempSb, true);
            Jiu.u(tempSb);
            sb.o(tempSb.F(), tempSb.L());
        }
        /// <summary>
        /// Same steps as KeyId, except that the presence check is awaited so a pending secret part
        /// is loaded asynchronously.
        /// </summary>
        public async System.Threading.Tasks.Task KeyIdAsync(JoP sb)
        {
            if (await this.nullKeyAsync()) return;
            JoP tempSb = new JoP();
            JNw key = PublicSecretKey(true);
            key.Y(tempSb, true);
            Jiu.u(tempSb);
            sb.o(tempSb.F(), tempSb.L());
        }

        public String Passphrase()
        {
            return _passphrase.F();
        }
        public void SetPassphrase(String passphrase)
        {
            _passphrase.M(passphrase);
        }
        public String Fingerprint()
        {
            // Returns an empty string without a key; otherwise reads L from the secret part when
            // present, else from the public part.
            if (this.nullKey()) return "";
            JNw key = PublicSecretKey(true);
            return key.L();
        }
        public int BitLength()
        {
            // Returns 0 without a key, so callers cannot tell an absent key from a zero length
            // reported by i.
            if (this.nullKey()) return 0;
            JNw key = PublicSecretKey(true);
            return key.i();
        }
        /// <summary>
        /// Goes through SecretKeyPart, so while the state is PENDING this check also attempts the
        /// load.
        /// </summary>
        public bool SecretKeyExists()
        {
            return SecretKeyPart() != null;
        }
        /// <summary>
        /// Reads the field directly, so a public part that PublicKeyPart has not derived yet counts
        /// as absent even when a secret part exists.
        /// </summary>
        public bool PublicKeyExists()
        {
            return this.publicKey != null;
        }
        public bool IsRevocationCertificate()
        {
            // False whenever there is no public part; otherwise whatever w() on the public part
            // reports.
            return publicKey != null && publicKey.w();
        }
        /// <summary>
        /// Unlike most readers here, prefers the public part over the secret part and returns 0
        /// when neither exists.
        /// </summary>
        public int Trust()
        {
            if (this.nullKey()) return 0;
            JNw key = PublicSecretKey(false);
            return key.C();
        }
        public void UserId(JoP sb)
        {
            if (this.nullKey()) return;
            JNw key = PublicSecretKey(true);
            key.NA(sb);
        }
        /// <summary>
        /// With a monitor set, selection is delegated to W and this object's parts and request id
        /// stay unchanged. Without a monitor but with a keyring, the Initialize lookup runs again
        /// on the current keyring without decoding anything, throwing code 114 when nothing
        /// matches. With neither, nothing happens.
        /// </summary>
        public void SelectKey(String requestId)
        {
            if (W != null)
            {
                W.w(requestId);
            }
            else if (keyring != null)
            {
                _requestId.M(requestId);
                Jig subkey = LookupKey(requestId);
                if (subkey == null)
                {
                    throw new Jqo(114, Jiu.YP(114));
                }

                CopyKey(subkey);
            }
        }
        /// <summary>
        /// This reader and the two after it skip the nullKey guard, so they throw code 508 from
        /// PublicSecretKey when neither part exists.
        /// </summary>
        public void j(JoP sb)
        {
            JNw key = PublicSecretKey(true);
            key.NW(sb);
        }
        public void i(JoP sb)
        {
            JNw key = PublicSecretKey(true);
            key.NQ(sb);
        }
        public void n(JoP sb)
        {
            JNw key = PublicSecretKey(true);
            key.NK(sb);
        }
        /// <summary>
        /// Checks the secret part through SecretKeyPart, which may attempt the pending load; true
        /// only when both parts are absent afterwards.
        /// </summary>
        public bool nullKey()
        {
            return SecretKeyPart() == null && publicKey == null;
        }
        public async System.Threading.Tasks.Task<bool> nullKeyAsync()
        {
            JNw key = await SecretKeyPartAsync();
            return key == null && publicKey == null;
        }
        /// <summary>
        /// Calls w on the secret part with the algorithm id, the key and the key id from
        /// RequireKeyId; no passphrase is requested here, unlike the signing methods below.
        /// </summary>
        public void i(byte symmetricAlgId, JNi symmetricKey, int keyIdMode)
        {
            checkStatus();
            if (!SecretKeyExists())
            {
                throw new Jqo(114, "The secret key is not available in the current key.");
            }

            SecretKeyPart().w(symmetricAlgId, symmetricKey, RequireKeyId(keyIdMode), keyIdMode);
        }
        public async System.Threading.Tasks.Task E(byte symmetricAlgId, JNi symmetricKey, int keyIdMode)
        {
            checkStatus();
            if (!SecretKeyExists())
            {
                throw new Jqo(114, "The secret key is not available in the current key.");
            }

            JNw privatekey = await SecretKeyPartAsync();
            privatekey.w(symmetricAlgId, symmetricKey, RequireKeyId(keyIdMode), keyIdMode);
        }
        public void i(xe input, byte hashAlgorithm, JKP signature, int keyIdMode, bool textMode)
        {
            checkStatus();
            if (input == null)
            {
                return;
            }

            if (!SecretKeyExists())
            {
                throw new Jqo(114, "The secret key is not available in the current key.");
            }

            JoP buffer = new JoP();
            this.RequestPassphrase(buffer);
            this.SecretKeyPart().I(input, hashAlgorithm, buffer.F(), signature, RequireKeyId(keyIdMode), keyIdMode, textMode);
        }
        /// <summary>
        /// Same steps as the synchronous method, with the passphrase request and the secret part
        /// access awaited.
        /// </summary>
        public async System.Threading.Tasks.Task S(xe input, byte hashAlgorithm, JKP signature, int keyIdMode, bool textMode)
        {
            checkStatus();
            if (input == null)
            {
                return;
            }

            if (!SecretKeyExists())
            {
                throw new Jqo(114, "The secret key is not available in the current key.");
            }

            JoP buffer = new JoP();
            await this.RequestPassphraseAsync(buffer);
            JNw privatekey = await this.SecretKeyPartAsync();
            privatekey.I(input, hashAlgorithm, buffer.F(), signature, RequireKeyId(keyIdMode), keyIdMode, textMode);
        }

        /// <summary>
        /// Returns false for a null symKey or input without looking at the key. Either part is
        /// enough because PublicKeyPart derives a public part from the secret part; the result is
        /// what H on that public part returns.
        /// </summary>
        public bool S(JKP symKey, String pswd, xe input)
        {
            checkStatus();
            if (symKey == null || input == null)
            {
                return false;
            }
            if (!PublicKeyExists() && !SecretKeyExists())
            {
                throw new Jqo(114, "The public key is not available in the current key.");
            }

            return this.PublicKeyPart().H(symKey, pswd, input);
        }

        public async System.Threading.Tasks.Task<bool> j(JKP symKey, String pswd, xe input)
        {
            checkStatus();
            if (symKey == null || input == null)
            {
                return false;
            }
            if (!this.PublicKeyExists() && !this.SecretKeyExists())
            {
                throw new Jqo(114, "The public key is not available in the current key.");
            }
            // The public part is derived from the secret part here when only the secret part
            // exists.
            JNw pub = await PublicKeyPartAsync();
            return pub.H(symKey, pswd, input);
        }
        /// <summary>
        /// Returns null without a keyring instead of throwing as LookupKey does; otherwise returns
        /// whatever LookupKey finds, which may also be null.
        /// </summary>
        internal Jig M(String requestId)
        {
            if (keyring == null)
            {
                return null;
            }

            return LookupKey(requestId);
        }
        /// <summary>
        /// Secret-part file operation: a null file is ignored, a missing secret part throws code
        /// 114, and the passphrase resolved by RequestPassphrase is passed to w with the file.
        /// </summary>
        internal void L(JNo file)
        {
            checkStatus();
            if (file == null)
            {
                return;
            }
            if (!SecretKeyExists())
            {
                throw new Jqo(114, "The secret key is not available in the current key.");
            }

            JoP buffer = new JoP();
            RequestPassphrase(buffer);
            SecretKeyPart().w(file, buffer.F());
        }
        internal async System.Threading.Tasks.Task t(JNo file)
        {
            checkStatus();
            if (file == null)
            {
                return;
            }
            if (!SecretKeyExists())
            {
                throw new Jqo(114, "The secret key is not available in the current key.");
            }

            JoP buffer = new JoP();
            await RequestPassphraseAsync(buffer);

            JNw privatekey = await SecretKeyPartAsync();
            privatekey.w(file, buffer.F());
        }
        /// <summary>
        /// Public-part file operation with a key id from RequireKeyId; either part is enough
        /// because PublicKeyPart can derive the public part.
        /// </summary>
        internal void n(JNo file, int keyIdMode)
        {
            checkStatus();
            if (file == null)
            {
                return;
            }
            if (!this.PublicKeyExists() && !SecretKeyExists())
            {
                throw new Jqo(114, "The public key is not available in the current key.");
            }

            PublicKeyPart().u(file, RequireKeyId(keyIdMode), keyIdMode);
        }

        internal async System.Threading.Tasks.Task i(JNo file, int keyIdMode)
        {
            checkStatus();
            if (file == null)
            {
                return;
            }
            if (!this.PublicKeyExists() && !SecretKeyExists())
            {
                throw new Jqo(114, "The public key is not available in the current key.");
            }
            JNw publickey = await this.PublicKeyPartAsync();
            publickey.u(file, RequireKeyId(keyIdMode), keyIdMode);
        }
        /// <summary>
        /// The passphrase is requested from the issuer, which also applies it to the issuer's
        /// secret part, and then each existing part of this key is processed by n with the issuer's
        /// secret part. When this key had only a secret part, a public part is rebuilt from the
        /// updated secret part afterwards.
        /// </summary>
        internal async System.Threading.Tasks.Task SignUserIdAsync(string userId, Jig issuer, byte certificationLevel, int keyIdMode)
        {
            checkStatus();
            if (!issuer.SecretKeyExists())
            {
                throw new Jqo(114, "The secret key is not available in the issuer key.");
            }
            JoP issuerPassphrase = new JoP();
            await issuer.RequestPassphraseAsync(issuerPassphrase);
            string keyId = RequireKeyId(keyIdMode);
            if (PublicKeyExists())
            {
                JNw pubkey = await PublicKeyPartAsync();
                JNw issuerSecret = await issuer.SecretKeyPartAsync();
                pubkey.n(issuerSecret, issuerPassphrase.F(), certificationLevel, userId, keyId, keyIdMode);
            }
            if (SecretKeyExists())
            {
                JNw prikey = await SecretKeyPartAsync();
                JNw issuerSecret = await issuer.SecretKeyPartAsync();
                prikey.n(issuerSecret, issuerPassphrase.F(), certificationLevel, userId, keyId, keyIdMode);
                if (!PublicKeyExists())
                {
                    // A new public part is filled by NI from the already updated secret part, the
                    // same way PublicKeyPart derives one.
                    SetPublicKey(new JNw());
                    JNw rebuiltSecret = await SecretKeyPartAsync();
                    JNw rebuiltPublic = await PublicKeyPartAsync();
                    rebuiltSecret.NI(rebuiltPublic);
                }
            }
        }

        /// <summary>
        /// Checks every key-level signature and every user id certification, reporting one row per
        /// item to W through P. Signers are looked up through W.g and then through the keyring.
        /// Each status is written back: 3 when no signer is found, otherwise 2 when E on this key's
        /// public part returns true and 1 when it returns false.
        /// </summary>
        internal async System.Threading.Tasks.Task CheckSignaturesAsync()
        {
            checkStatus();
            // The monitor both resolves signers and receives every row, so without it the method
            // throws code 508 before reading any signature.
            if (W == null)
            {
                throw new Jqo(508, "No UserIdSetMonitor, should not happen!");
            }
            JoP timeText = new JoP();
            JoP userId = new JoP();
            JoP keyId = new JoP();
            JoP signerUserId = new JoP();
            JoP ownUserId = new JoP();
            // Signatures and user ids come from the public part when present, otherwise from the
            // secret part.
            JNw key = this.PublicSecretKey(false);
            Joi keySignatures = key.a();
            for (int i = 0; i < keySignatures.Count; i++)
            {
                // The buffers are reused across iterations and reset with H before refilling, so a
                // row never carries names or ids from the previous signature.
                userId.H();
                keyId.H();
                signerUserId.H();
                JNM signature = (JNM)keySignatures[i];
                Jig signer = W.g(signature.Y());
                if (signer == null && this.keyring != null)
                {
                    signer = this.LookupKey(signature.Y());
                }
                // Without a signer only the key id stored in the signature is known, so the
                // reported row has empty signer user ids.
                if (signer == null)
                {
                    keyId.M(signature.Y());
                    signature.E(3);
                }
                else
                {
                    signer.UserId(userId);
                    signer.ShortKeyId(keyId);
                    signerUserId.M(signer.UserId());
                    // Signatures that already have status 2 or 4 are not verified again, but their
                    // signer names are still filled in for the row.
                    if (signature.M() != 2 && signature.M() != 4)
                    {
                        JKP signaturePacket = signature.F();
                        JNa signedData = signature.w();
                        // Either public part may be derived from its secret part by
                        // PublicKeyPartAsync at this point.
                        JNw selfKey = await PublicKeyPartAsync();
                        JNw signerKey = await signer.PublicKeyPartAsync();
                        if (selfKey.E(signerKey, signaturePacket, signedData))
                        {
                            signature.E(2);
                        }
                        else
                        {
                            signature.E(1);
                        }
                    }
                }
                timeText.H();
                Jiu.q(signature.q(), DATE_FORMAT, timeText);
                ownUserId.H();
                this.UserId(ownUserId);
                // Each row starts with this key's own user id, then the signer's key id and user
                // id, the values converted by Jiu.mQ and Jiu.mr, the signer user id, the time text
                // and the signature's fields, ending with its current status.
                W.P(ownUserId.F(), keyId.F(), userId.F(), Jiu.mQ(signature.X()), signerUserId.F(), Jiu.mr(signature.k()), timeText.F(), signature.D(), signature.M());
            }

            Joi userIds = key.o();
            for (int j = 0; j < userIds.Count; j++)
            {
                JNJ uid = (JNJ)userIds[j];
                string uidText = uid.w();
                // When uid.M() holds, an extra row is reported for the user id itself before its
                // certifications, using this key's id and user id, key.g() as signer user id and
                // the fixed values 19 and 2.
                if (uid.M())
                {
                    keyId.H();
                    await this.KeyIdAsync(keyId);
                    userId.H();
                    this.UserId(userId);
                    timeText.H();
                    Jiu.q(uid.E(), DATE_FORMAT, timeText);
                    W.P(uidText, keyId.F(), userId.F(), Jiu.mQ(uid.q()), key.g(), Jiu.mr(uid.S()), timeText.F(), 19, 2);
                }
                for (int k = 0; k < uid.F(); k++)
                {
                    signerUserId.H();
                    // Only certifications whose status H(k) is 0 are resolved and verified; the
                    // others are reported with the status they already have and an empty signer
                    // user id.
                    if (uid.H(k) == 0)
                    {
                        Jig signer = W.g(uid.Y(k));
                        if (signer == null && this.keyring != null)
                        {
                            signer = this.LookupKey(uid.Y(k));
                        }
                        if (signer == null)
                        {
                            // An unresolved signer sets status 3 on this certification and leaves
                            // signerUserId empty for its row.
                            uid.S(k, 3);
                        }
                        else
                        {
                            JKP signaturePacket = uid.L(k);
                            JNS signedData = uid.j();
                            JNw selfKey = await PublicKeyPartAsync();
                            JNw signerKey = await signer.PublicKeyPartAsync();
                            if (selfKey.E(signerKey, signaturePacket, signedData))
                            {
                                uid.S(k, 2);
                            }
                            else
                            {
                                uid.S(k, 1);
                            }
                            // The signer's user id is also recorded on the user id object through
                            // k for this certification index.
                            signerUserId.M(signer.UserId());
                            userId.H();
                            signer.UserId(userId);
                            uid.k(k, userId.F());
                        }
                    }
                    timeText.H();
                    Jiu.q(uid.ne(k), DATE_FORMAT, timeText);
                    W.P(uidText, uid.Y(k), uid.z(k), Jiu.mQ(uid.nU(k)), signerUserId.F(), Jiu.mr(uid.nA(k)), timeText.F(), uid.nn(k), uid.H(k));
                }
            }
        }

        /// <summary>
        /// Passes the passphrase and all generation arguments to B on the secret part together with
        /// the current publicKey field, which may be null. A public part is rebuilt from the secret
        /// part only when none existed.
        /// </summary>
        internal async System.Threading.Tasks.Task AddSubkeyAsync(string keyAlgorithm, string curve, int keyLength, int usage, uint expiration, byte flags)
        {
            checkStatus();
            if (!SecretKeyExists())
            {
                throw new Jqo(114, "The secret key is not available in the current key.");
            }
            JoP passphrase = new JoP();
            await RequestPassphraseAsync(passphrase);
            JNw prikey = await SecretKeyPartAsync();
            prikey.B(passphrase.F(), keyAlgorithm, curve, keyLength, usage, expiration, flags, publicKey);
            if (!PublicKeyExists())
            {
                SetPublicKey(new JNw());
                JNw rebuiltSecret = await SecretKeyPartAsync();
                JNw rebuiltPublic = await PublicKeyPartAsync();
                rebuiltSecret.NI(rebuiltPublic);
            }
        }

        /// <summary>
        /// privatekey and signingKey both come from the same secretKey field, so the secret part is
        /// given itself as signer. An existing public part is updated with the same passphrase and
        /// seconds; otherwise one is rebuilt from the updated secret part. The first progress
        /// message goes out before the secret-key check, so it appears even when code 114 follows.
        /// </summary>
        internal async System.Threading.Tasks.Task ChangeExpirationAsync(uint seconds)
        {
            JoP tsb = new JoP();
            checkStatus();
            tsb.M("Changing expiration time to \"");
            tsb.k(seconds);
            tsb.j(" sec\"");
            SignProgress(tsb.F());
            if (!SecretKeyExists())
            {
                throw new Jqo(114, "The secret key is not available in the current key.");
            }
            JoP passphrase = new JoP();
            await RequestPassphraseAsync(passphrase);
            JNw privatekey = await SecretKeyPartAsync();
            JNw signingKey = await SecretKeyPartAsync();
            privatekey.P(signingKey, passphrase.F(), seconds);
            if (PublicKeyExists())
            {
                JNw pubkey = await PublicKeyPartAsync();
                JNw prikey = await SecretKeyPartAsync();
                pubkey.P(prikey, passphrase.F(), seconds);
            }
            else
            {
                SetPublicKey(new JNw());
                JNw rebuiltSecret = await SecretKeyPartAsync();
                JNw rebuiltPublic = await PublicKeyPartAsync();
                rebuiltSecret.NI(rebuiltPublic);
            }

            SignProgress("The expiration time is changed");
        }

        /// <summary>
        /// The user id is validated with Jiu.Yv before any passphrase request, so an invalid id
        /// throws code 121 without consulting the manager.
        /// </summary>
        internal async System.Threading.Tasks.Task AddUserIdAsync(string userId, byte flags)
        {
            checkStatus();
            if (!SecretKeyExists())
            {
                throw new Jqo(114, "The secret key is not available in the current key.");
            }
            if (!Jiu.Yv(userId))
            {
                throw new Jqo(121, Jiu.YP(121));
            }
            JoP passphrase = new JoP();
            await RequestPassphraseAsync(passphrase);
            JNw prikey = await SecretKeyPartAsync();
            JNw signingKey = await SecretKeyPartAsync();
            prikey.j(signingKey, passphrase.F(), flags, userId);
            if (PublicKeyExists())
            {
                JNw pubkey = await PublicKeyPartAsync();
                JNw secret = await SecretKeyPartAsync();
                pubkey.j(secret, passphrase.F(), flags, userId);
            }
            else
            {
                SetPublicKey(new JNw());
                JNw rebuiltSecret = await SecretKeyPartAsync();
                JNw rebuiltPublic = await PublicKeyPartAsync();
                rebuiltSecret.NI(rebuiltPublic);
            }
        }

        /// <summary>
        /// The candidate revoker is identified by its short key id. NN on the secret part is asked
        /// first whether that id is already a revoker, and if so code 114 is thrown before any
        /// passphrase is requested. Otherwise both parts receive the designation through U, or a
        /// public part is rebuilt from the updated secret part.
        /// </summary>
        internal async System.Threading.Tasks.Task AddRevokerAsync(Jig testKey, bool sensitive, byte flag, int keyIdMode)
        {
            JoP buffer = new JoP();
            this.checkStatus();
            testKey.checkStatus();
            testKey.ShortKeyId(buffer);
            if (!SecretKeyExists())
            {
                throw new Jqo(114, "The secret key is not available in the current key.");
            }

            JNw prikey = await SecretKeyPartAsync();
            if (prikey.NN(buffer.F()))
            {
                throw new Jqo(114, "This key has already been designated as a revoker");
            }

            JoP passphrase = new JoP();
            String keyId = RequireKeyId(keyIdMode);
            await this.RequestPassphraseAsync(passphrase);
            JNw prikey2 = await SecretKeyPartAsync();
            JNw signingKey = await SecretKeyPartAsync();
            prikey2.U(signingKey, passphrase.F(), flag, buffer.F(), sensitive, keyId, keyIdMode);
            if (PublicKeyExists())
            {
                JNw pubkey = await PublicKeyPartAsync();
                JNw secret = await SecretKeyPartAsync();
                pubkey.U(secret, passphrase.F(), flag, buffer.F(), sensitive, keyId, keyIdMode);
            }
            else
            {
                SetPublicKey(new JNw());
                JNw rebuiltSecret = await SecretKeyPartAsync();
                JNw rebuiltPublic = await PublicKeyPartAsync();
                rebuiltSecret.NI(rebuiltPublic);
            }
        }
        /// <summary>
        /// Throws code 508 unless the certificate's public part marks it as a revocation
        /// certificate. Its public part is merged through Nm into each existing part of this key;
        /// the fields are used directly, so a pending secret part is loaded by SecretKeyExists but
        /// no public part is derived here.
        /// </summary>
        internal async System.Threading.Tasks.Task X(Jig certificate)
        {
            if (!certificate.IsRevocationCertificate() || !certificate.PublicKeyExists())
            {
                throw new Jqo(508, "Not revocation cert key, should not happen!");
            }
            if (PublicKeyExists())
            {
                JNw pubkey = publicKey;
                JNw certKey = await certificate.PublicKeyPartAsync();
                pubkey.Nm(certKey);
            }
            if (SecretKeyExists())
            {
                JNw prikey = secretKey;
                JNw certKey = await certificate.PublicKeyPartAsync();
                prikey.Nm(certKey);
            }
        }
        /// <summary>
        /// Both keys are status-checked. The issuer supplies the passphrase and its secret part,
        /// each existing part of this key is processed by l with the target, reason code, type and
        /// text, and a public part is rebuilt when only the secret part existed.
        /// </summary>
        internal async System.Threading.Tasks.Task AddRevocationSignatureAsync(Jig issuer, string target, byte reasonCode, int signatureType, string reasonText, int keyIdMode)
        {
            checkStatus();
            issuer.checkStatus();
            if (!issuer.SecretKeyExists())
            {
                throw new Jqo(114, "The secret key is not available in the current key.");
            }
            JoP issuerPassphrase = new JoP();
            await issuer.RequestPassphraseAsync(issuerPassphrase);
            string keyId = RequireKeyId(keyIdMode);
            if (PublicKeyExists())
            {
                JNw pubkey = await PublicKeyPartAsync();
                JNw issuerSecret = await issuer.SecretKeyPartAsync();
                pubkey.l(issuerSecret, issuerPassphrase.F(), target, reasonCode, signatureType, reasonText, keyId, keyIdMode);
            }
            if (SecretKeyExists())
            {
                JNw prikey = await SecretKeyPartAsync();
                JNw issuerSecret = await issuer.SecretKeyPartAsync();
                prikey.l(issuerSecret, issuerPassphrase.F(), target, reasonCode, signatureType, reasonText, keyId, keyIdMode);
                if (!PublicKeyExists())
                {
                    SetPublicKey(new JNw());
                    JNw rebuiltSecret = await SecretKeyPartAsync();
                    JNw rebuiltPublic = await PublicKeyPartAsync();
                    rebuiltSecret.NI(rebuiltPublic);
                }
            }
        }
        /// <summary>
        /// Throws code 508 unless UidFound matches the user id on either part; the public part,
        /// derived from the secret part if needed, then receives the user id and reasonString
        /// through t.
        /// </summary>
        internal async System.Threading.Tasks.Task CreateRevocationCertificateAsync(String userId, JoP reasonString)
        {
            if (!UidFound(userId))
            {
                throw new Jqo(508, "Cannot generate revocation cert, should not happen!");
            }
            JNw pub = await PublicKeyPartAsync();
            pub.t(userId, reasonString);
        }

        /// <summary>
        /// The old passphrase comes from RequestPassphraseAsync and is passed to k with the new
        /// one. A secret part loaded from its file moves from LOADED to CHANGED, which makes Pf
        /// write it from memory instead of copying the original file. The value in _passphrase is
        /// left as it was.
        /// </summary>
        internal async System.Threading.Tasks.Task ChangePassphraseAsync(string newPassphrase, bool flag)
        {
            checkStatus();
            SignProgress("Changing passphrase ");
            if (!SecretKeyExists())
            {
                throw new Jqo(114, "The secret key is not available in the current key.");
            }
            JoP oldPassphrase = new JoP();
            await RequestPassphraseAsync(oldPassphrase);
            JNw prikey = await SecretKeyPartAsync();
            prikey.k(oldPassphrase.F(), newPassphrase, flag);

            SignProgress("The passphrase is changed");
            if (secretKeyState == SECRET_KEY_LOADED)
                secretKeyState = SECRET_KEY_CHANGED;
        }
        /// <summary>
        /// With a manager, the stored passphrase is offered in a one-element array to bZ together
        /// with this key's user id and key id; whatever element 0 holds afterwards is applied to
        /// the secret part with Nl and written to the buffer. Without a manager the stored
        /// passphrase is applied and written directly. The secret part is dereferenced on both
        /// paths, so it must exist.
        /// </summary>
        internal void RequestPassphrase(JoP passphrase)
        {
            checkStatus();
            if (secretKeysMgr != null)
            {
                passphrase.M(Passphrase());
                string[] passphrases = new string[] { passphrase.F() };
                JoP userId = new JoP();
                JoP keyId = new JoP();
                UserId(userId);
                KeyId(keyId);
                secretKeysMgr.bZ(userId.F(), keyId.F(), passphrases);
                SecretKeyPart().Nl(passphrases[0]);
                passphrase.M(passphrases[0]);
            }
            else
            {
                SecretKeyPart().Nl(Passphrase());
                passphrase.M(Passphrase());
            }
        }
        /// <summary>
        /// Same flow as RequestPassphrase, with the key id and the secret part obtained
        /// asynchronously.
        /// </summary>
        internal async System.Threading.Tasks.Task RequestPassphraseAsync(JoP passphrase)
        {
            checkStatus();
            if (secretKeysMgr != null)
            {
                passphrase.M(Passphrase());
                string[] passphrases = new string[] { passphrase.F() };
                JoP userId = new JoP();
                JoP keyId = new JoP();
                UserId(userId);
                await KeyIdAsync(keyId);
                secretKeysMgr.bZ(userId.F(), keyId.F(), passphrases);
                JNw prikey = await SecretKeyPartAsync();
                prikey.Nl(passphrases[0]);
                passphrase.M(passphrases[0]);
            }
            else
            {
                JNw prikey = await SecretKeyPartAsync();
                prikey.Nl(Passphrase());
                passphrase.M(Passphrase());
            }
        }
        /// <summary>
        /// Returns false when there is no secret part or when Nl throws any exception, true
        /// otherwise; the passphrase is not stored in _passphrase.
        /// </summary>
        internal async System.Threading.Tasks.Task<bool> TrySetPassphraseAsync(string passphrase)
        {
            checkStatus();
            JNw prikey = await SecretKeyPartAsync();
            if (prikey == null)
            {
                return false;
            }
            try
            {
                JNw key = await SecretKeyPartAsync();
                key.Nl(passphrase);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// On first use with only a secret part, a public part is created, filled by NI and kept in
        /// the field, so PublicKeyExists is true afterwards. Returns null when neither part exists.
        /// </summary>
        internal JNw PublicKeyPart()
        {
            if (publicKey == null && SecretKeyExists())
            {
                publicKey = new JNw();
                SecretKeyPart().NI(publicKey);
            }

            return publicKey;
        }
        internal async System.Threading.Tasks.Task<JNw> PublicKeyPartAsync()
        {
            if (publicKey == null && SecretKeyExists())
            {
                publicKey = new JNw();
                JNw prikey = await SecretKeyPartAsync();
                prikey.NI(publicKey);
            }

            return publicKey;
        }
        internal void SetPublicKey(JNw key)
        {
            publicKey = key;
        }
        /// <summary>
        /// Any non-empty path marks the secret part as PENDING so the next SecretKeyPart call tries
        /// to load it; an empty path sets NONE, and no load is ever tried.
        /// </summary>
        internal void PG(String path)
        {
            _secretKeyPath.M(path);
            if (_secretKeyPath.L() > 0)
            {
                secretKeyState = SECRET_KEY_PENDING;
            }
            else
            {
                secretKeyState = SECRET_KEY_NONE;
            }
        }
        /// <summary>
        /// Places a secret key file for the main key and for each subkey in directory, named from
        /// Nv or S plus ".key". For PENDING, LOADED or FAILED the files are copied from
        /// _secretKeyPath, unless _secretKeyPath.z(directory) holds. For CHANGED or NONE the
        /// in-memory secret part writes itself with NO and each subkey with M. NO_FILE matches
        /// neither branch, so nothing is written.
        /// </summary>
        internal async System.Threading.Tasks.Task Pf(string directory)
        {
            JoP targetPath = new JoP();
            JoP sourcePath = new JoP();
            if (secretKeyState == SECRET_KEY_PENDING || secretKeyState == SECRET_KEY_LOADED || secretKeyState == SECRET_KEY_FAILED)
            {
                if (_secretKeyPath.z(directory))
                {
                    return;
                }
                JoP fileName = new JoP();
                // The file name comes from the public part when present, otherwise from the secret
                // part.
                JNw key = PublicSecretKey(false);
                key.Nv(fileName);
                fileName.j(".key");
                Jiu.w(directory, fileName.F(), targetPath);
                Jiu.w(_secretKeyPath.F(), fileName.F(), sourcePath);
                await Jiu.E(sourcePath.F(), targetPath.F());
                Joi subkeys = key.q();
                for (int i = 0; i < subkeys.Count; i++)
                {
                    fileName.H();
                    JNe subkey = (JNe)subkeys[i];
                    subkey.S(fileName);
                    fileName.j(".key");
                    Jiu.w(directory, fileName.F(), targetPath);
                    Jiu.w(_secretKeyPath.F(), fileName.F(), sourcePath);
                    await Jiu.E(sourcePath.F(), targetPath.F());
                }
            }
            else if (secretKeyState == SECRET_KEY_CHANGED || secretKeyState == SECRET_KEY_NONE)
            {
                // Nothing to write when no secret part was set or loaded.
                if (secretKey == null)
                {
                    return;
                }
                JoP fileName = new JoP();
                JNw key = PublicSecretKey(false);
                key.Nv(fileName);
                fileName.j(".key");
                Jiu.w(directory, fileName.F(), targetPath);
                await secretKey.NO(targetPath.F());
                // Subkeys are taken from the secret part here, while the copy branch takes them
                // from key, which prefers the public part.
                Joi subkeys = secretKey.q();
                for (int i = 0; i < subkeys.Count; i++)
                {
                    fileName.H();
                    JNe subkey = (JNe)subkeys[i];
                    subkey.S(fileName);
                    fileName.j(".key");
                    Jiu.w(directory, fileName.F(), targetPath);
                    await subkey.M(targetPath.F());
                }
            }
        }
        /// <summary>
        /// Loads a pending secret part first, then applies the stored passphrase with NU only when
        /// the state has the LOADED bit: LOADED is 2 and 2 &amp; 2 is 2, CHANGED is 3 and 3 &amp; 2
        /// is 2, while PENDING 1, NO_FILE 4 and FAILED 8 all give 0. A secret part set directly
        /// while the state is NONE is skipped.
        /// </summary>
        internal async System.Threading.Tasks.Task ApplyPassphraseAsync()
        {
            await SecretKeyCheckAsync();
            if ((secretKeyState & SECRET_KEY_LOADED) == SECRET_KEY_LOADED)
            {
                secretKey.NU(_passphrase.F());
            }
        }
        /// <summary>
        /// Every read through here runs SecretKeyCheck, which acts only while the state is PENDING
        /// and always leaves another state, so the load is tried at most once per pending path.
        /// </summary>
        internal JNw SecretKeyPart()
        {
            SecretKeyCheck();
            return secretKey;
        }
        internal async System.Threading.Tasks.Task<JNw> SecretKeyPartAsync()
        {
            await SecretKeyCheckAsync();
            return secretKey;
        }
        /// <summary>
        /// Assigns the field without changing secretKeyState.
        /// </summary>
        internal void SetSecretKey(JNw key)
        {
            secretKey = key;
        }
        internal void PU(JiS monitor)
        {
            // Setting a monitor here does not reach a keyring that already exists; clearKeyring
            // passes W only when it creates a new keyring.
            W = monitor;
        }
        internal void PD(Jia mgr)
        {
            secretKeysMgr = mgr;
        }
        /// <summary>
        /// Checks the secret part first and then the public part with Ny; the fields are read
        /// directly, so a pending secret part is not loaded.
        /// </summary>
        internal bool Pe(String uidString)
        {
            if (secretKey != null && secretKey.Ny(uidString))
            {
                return true;
            }
            else if (publicKey != null && publicKey.Ny(uidString))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same order and field access as Pe, using Ne on each part.
        /// </summary>
        internal bool UidFound(String uidString)
        {
            if (secretKey != null && secretKey.Ne(uidString))
            {
                return true;
            }
            else if (publicKey != null && publicKey.Ne(uidString))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Does nothing unless both parts exist: mode 1 calls NT on the public part with the secret
        /// part, mode 2 the reverse, and any other mode does nothing.
        /// </summary>
        internal void PS(int mode)
        {
            if (PublicKeyExists() && SecretKeyExists())
            {
                if (mode == 1)
                {
                    this.publicKey.NT(secretKey);
                }
                else if (mode == 2)
                {
                    this.secretKey.NT(this.publicKey);
                }
            }
        }
        /// <summary>
        /// With isPriFirst the secret part wins when present; otherwise the public part is
        /// preferred and the secret part is the fallback. Fields are read directly, so a pending
        /// secret part is not loaded here, and with neither part present code 508 is thrown.
        /// </summary>
        private JNw PublicSecretKey(bool isPriFirst)
        {
            if (isPriFirst && secretKey != null)
            {
                return secretKey;
            }
            else if (publicKey != null)
            {
                return publicKey;
            }
            else if (secretKey != null)
            {
                return secretKey;
            }
            else
            {
                throw new Jqo(508, "No PGPKey, should not happen!");
            }
        }
        /// <summary>
        /// For example, mode 99 returns the request id stored by Initialize, while mode 0 or any
        /// other value returns "*".
        /// </summary>
        private String RequireKeyId(int j)
        {
            if (j == KEY_ID_FROM_REQUEST)
            {
                return this.RequestId();
            }
            else
            {
                return "*";
            }
        }
        /// <summary>
        /// Assigns the found entry's part references instead of building new key objects, so both
        /// objects work on the same parts. The state is copied too, so while it is PENDING each
        /// object runs its own load into its own secretKey field.
        /// </summary>
        private void CopyKey(Jig subKey)
        {
            SetSecretKey(subKey.secretKey);
            SetPublicKey(subKey.publicKey);
            secretKeyState = subKey.secretKeyState;
            _secretKeyPath.wb(subKey._secretKeyPath);
        }
        /// <summary>
        /// Calls z() on each present part. Most operations run this before touching the key, and it
        /// does not load a pending secret part.
        /// </summary>
        private void checkStatus()
        {
            if (publicKey != null)
            {
                publicKey.z();
            }

            if (secretKey != null)
            {
                secretKey.z();
            }
        }
        /// <summary>
        /// Acts only while PENDING. The public part builds the file path from _secretKeyPath
        /// through u, so it must be set. When Jiu.YS holds for that path the secret part is read
        /// with B and the state becomes LOADED, otherwise NO_FILE. A Jqo raised here sets FAILED
        /// and is reported to W with code 117 when a monitor is set; it is not rethrown, and
        /// secretKey may already hold the new object when B throws. Other exception types propagate
        /// and leave the state PENDING.
        /// </summary>
        private void SecretKeyCheck()
        {
            if (secretKeyState != SECRET_KEY_PENDING) return;
            JoP pathname = new JoP();
            try
            {
                publicKey.u(_secretKeyPath.F(), pathname);
                if (Jiu.YS(pathname.F()))
                {
                    secretKey = new JNw();
                    secretKey.B(publicKey, pathname.F(), _secretKeyPath.F());
                    secretKeyState = SECRET_KEY_LOADED;
                }
                else
                {
                    secretKeyState = SECRET_KEY_NO_FILE;
                }
            }
            catch (Jqo e)
            {
                if (W != null)
                {
                    JoP fx = new JoP();
                    fx.M("Failed to load GPG2 private key \"");
                    fx.j(pathname.F());
                    fx.j("\". Error: ");
                    fx.j(Jqo.B(e));
                    W.FireError(117, fx.F());
                }
                secretKeyState = SECRET_KEY_FAILED;
            }
        }
        /// <summary>
        /// Same states and error report as SecretKeyCheck; only the read through L is awaited.
        /// </summary>
        private async System.Threading.Tasks.Task SecretKeyCheckAsync()
        {
            if (secretKeyState != SECRET_KEY_PENDING) return;
            JoP pathname = new JoP();
            try
            {
                publicKey.u(_secretKeyPath.F(), pathname);
                if (Jiu.YS(pathname.F()))
                {
                    secretKey = new JNw();
                    await secretKey.L(publicKey, pathname.F(), _secretKeyPath.F());
                    secretKeyState = SECRET_KEY_LOADED;
                }
                else
                {
                    secretKeyState = SECRET_KEY_NO_FILE;
                }
            }
            catch (Jqo e)
            {
                if (W != null)
                {
                    JoP fx = new JoP();
                    fx.M("Failed to load GPG2 private key \"");
                    fx.j(pathname.F());
                    fx.j("\". Error: ");
                    fx.j(Jqo.B(e));
                    W.FireError(117, fx.F());
                }
                secretKeyState = SECRET_KEY_FAILED;
            }
        }
        private void SignProgress(String message)
        {
            // Progress messages are dropped when no monitor is set.
            if (W != null) W.P(message);
        }
        /// <summary>
        /// Replaces any previous keyring, so keys decoded earlier are gone; the keyring gets the
        /// monitor as it is set at this moment.
        /// </summary>
        internal void clearKeyring()
        {
            keyring = new JNx();
            keyring.Y(W);
        }
        /// <summary>
        /// The decoding overloads only fill the keyring created by clearKeyring; selection is done
        /// afterwards by LookupKey.
        /// </summary>
        internal void DecodeKeys(String publicKeyFilepath, String secretKeyFilepath, String secretKeyPassphrase)
        {
            if (keyring == null) throw new Jqo(508, "keyring is null, should not happen!");
            keyring.n(publicKeyFilepath, secretKeyFilepath, secretKeyPassphrase);
        }
        internal async System.Threading.Tasks.Task DecodeKeysAsync(string publicKeyFilepath, string secretKeyFilepath, string secretKeyPassphrase)
        {
            if (keyring == null) throw new Jqo(508, "keyring is null, should not happen!");
            await keyring.S(publicKeyFilepath, secretKeyFilepath, secretKeyPassphrase);
        }
        internal void DecodeKeys(byte[] buf, int size)
        {
            if (keyring == null) throw new Jqo(508, "keyring is null, should not happen!");
            keyring.WZ(buf, size);
        }

        internal void DecodeKeys(byte[] data, int size, byte[] other, int size2)
        {
            if (keyring == null) throw new Jqo(508, "keyring is null, should not happen!");
            keyring.S(data, size, other, size2);
        }
        /// <summary>
        /// Returns whatever the keyring finds for the id; the Initialize methods and SelectKey
        /// treat null as code 114.
        /// </summary>
        internal Jig LookupKey(String requestId)
        {
            if (keyring == null) throw new Jqo(508, "keyring is null, should not happen!");
            return keyring.w(requestId);
        }
        /// <summary>
        /// Starts with a key id line, then for each requested side either its packet list, filled
        /// by JNw.a and formatted by JNN.t with verbose, or a "No" line, each ended with \r\n.
        /// KeyId may load a pending secret part, while the sections read the fields directly.
        /// </summary>
        public String ToString(bool verbose, bool showPublic, bool showSecret)
        {
            _stringBuilder.H();
            _stringBuilder.j("[KeyId: ");
            this.KeyId(_stringBuilder);
            _stringBuilder.j("]\r\n");
            if (showSecret)
            {
                if (secretKey != null)
                {
                    _stringBuilder.j(">Secret Key:\r\n");
                    Joi list = new Joi();
                    JNw.a(secretKey, false, list);
                    JNN.t(_stringBuilder, list, verbose);
                }
                else
                {
                    _stringBuilder.j(">No Secret Key\r\n");
                }
            }
            if (showPublic)
            {
                if (this.publicKey != null && showPublic)
                {
                    _stringBuilder.j(">Public Key:\r\n");
                    Joi list = new Joi();
                    JNw.a(this.publicKey, false, list);
                    JNN.t(_stringBuilder, list, verbose);
                }
                else
                {
                    _stringBuilder.j(">No Public Key\r\n");
                }
            }

            return _stringBuilder.F();
        }
        /// <summary>
        /// Same output as the synchronous overload, with the key id obtained through KeyIdAsync.
        /// </summary>
        public async System.Threading.Tasks.Task<string> ToStringAsync(bool verbose, bool showPublic, bool showSecret)
        {
            _stringBuilder.H();
            _stringBuilder.j("[KeyId: ");
            await this.KeyIdAsync(_stringBuilder);
            _stringBuilder.j("]\r\n");
            if (showSecret)
            {
                if (secretKey != null)
                {
                    _stringBuilder.j(">Secret Key:\r\n");
                    Joi list = new Joi();
                    JNw.a(secretKey, false, list);
                    JNN.t(_stringBuilder, list, verbose);
                }
                else
                {
                    _stringBuilder.j(">No Secret Key\r\n");
                }
            }
            if (showPublic)
            {
                if (this.publicKey != null && showPublic)
                {
                    _stringBuilder.j(">Public Key:\r\n");
                    Joi list = new Joi();
                    JNw.a(this.publicKey, false, list);
                    JNN.t(_stringBuilder, list, verbose);
                }
                else
                {
                    _stringBuilder.j(">No Public Key\r\n");
                }
            }

            return _stringBuilder.F();
        }

        public override string ToString()
        {
            // Verbose output with both the secret and the public sections.
            return ToString(true, true, true);
        }
    }
}
