/*
 * Keeps a list of Jig keys in `keys` and fills it from a keyring folder, a single key file or byte
 * buffers, writes it back out, and merges imported keys into it. The loaders n and its async twin
 * S pick default file names, validate the locations with C, and clear the list with i() before
 * reading. They then pass the raw data to LoadKeyData, which undoes ASCII armor when needed,
 * decodes packets with JNw.E and groups them into Jig entries through AddKeys. Y saves through
 * SaveKeysToFile/EncodeKeys or SaveKeyboxKeyring, and B and w import keys through MergeKey. The
 * optional JiS in `x` receives log lines, per-key notifications and errors.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace alviVia {
   internal sealed class JNx : Jqr {
      /// <summary>
      /// Keys currently held; every loader empties it through i() before reading, and w(string)
      /// scans it in order, so the first match wins.
      /// </summary>
      private Joi keys;
      private JoP text;
      /// <summary>
      /// Passed unchanged to JNw.E in LoadKeyData; nothing in this class assigns it anything but
      /// false.
      /// </summary>
      private bool decodeOption;
      /// <summary>
      /// Optional sink set by Y(JiS); LogInfo, LogDetail and NotifyKey skip the call while it is
      /// null, and it is also handed to keybox readers and to each new Jig through PU.
      /// </summary>
      private JiS x;
      internal JNx()
         : base() {

         keys = new Joi();
         text = new JoP();
         x = null;
         decodeOption = false;

         i();
      }
      /// <summary>
      /// Loads synchronously from c, either as a folder whose public and secret files are named by
      /// j and l, or as one key file. Example: with JNg.n(c) true and Jiu.YD true for both j and l,
      /// j becomes pubring.kbx and l becomes private-keys-v1.d.
      /// </summary>
      public void n(string c, string j, string l) {
         bool isKeybox;
         JoP path;
         JoP data;
         JoP message;
         string fileName;
         // This result picks the default names and later decides whether public data is parsed as
         // a keybox and whether the separate secret file step runs.
         isKeybox = JNg.n(c);
         if (Jiu.YD(j)) {
            j = isKeybox ? "pubring.kbx" : "pubring.gpg";
         }
         if (Jiu.YD(l)) {
            l = isKeybox ? "private-keys-v1.d" : "secring.gpg";
         }
         // C throws Jqo 115 when both locations count as missing; this happens before i(), so a
         // failed check leaves the previous keys in place.
         C(c, j, l, isKeybox);
         path = new JoP();
         data = new JoP();
         message = new JoP();
         message.M("Starting to load keys from \"");
         message.j(c);
         message.j("\", secret key file name \"");
         message.j(l);
         message.j("\", public key file name \"");
         message.j(j);
         message.j("\"");
         LogInfo(message.F());
         i();
         // When Jiu.E holds for c, j and l, the paths come from Jiu.o with j and l; otherwise c
         // itself is read as the whole input.
         if (Jiu.E(c, j, l)) {
            Jiu.o(c, j, path);
            fileName = path.F();
            // The public file is read only when Jiu.YS holds and Jiu.YK does not; otherwise the
            // result is just logged, so a missing public file alone is no error.
            if (Jiu.YS(fileName) && (!Jiu.YK(fileName))) {
               message.M("Starting to load all public keys from \"");
               message.j(fileName);
               message.j("\"");
               LogInfo(message.F());
               Jiu.D(fileName, data);
               if (isKeybox) {
                  // In the keybox case the path built from l is not read here; it is handed to
                  // AddKeys, which passes it to each public key through PG.
                  Jiu.o(c, l, path);
                  JNg keybox = new JNg();
                  keybox.X(x);
                  keybox.w(data.t());
                  Joi found = keybox.g();
                  // merge is false, so every keybox packet becomes its own Jig instead of joining
                  // an existing entry.
                  AddKeys(found, false, path.F());
               } else {
                  LoadKeyData(data);
               }
            } else {
               message.M("Public keys file \"");
               message.j(fileName);
               message.j("\" not existed");
               LogInfo(message.F());
            }
            // Only non-keybox keyrings read a second file; because LoadKeyData calls AddKeys with
            // merge true, its packets attach to keys already created from the public file when the
            // user ids match through w.
            if (!isKeybox) {
               Jiu.o(c, l, path);
               fileName = path.F();
               if (Jiu.YS(fileName) && (!Jiu.YK(fileName))) {
                  message.M("Starting to load all secret keys from \"");
                  message.j(fileName);
                  message.j("\"");
                  LogInfo(message.F());
                  Jiu.D(fileName, data);
                  LoadKeyData(data);
               } else {
                  message.M("Secret keys file \"");
                  message.j(fileName);
                  message.j("\" not existed");
                  LogInfo(message.F());
               }
            }
         } else {
            Jiu.D(c, data);
            LoadKeyData(data);
         }
         // An empty result is only logged, never thrown.
         if (keys.Count <= 0) {
            LogDetail("No key found in keyring");
         }
      }
      /// <summary>
      /// Async twin of n, with the same defaults, check, logging and order; file reads go through
      /// the awaited Jiu.q instead of Jiu.D.
      /// </summary>
      public async Task S(string c, string j, string l) {
         bool isKeybox;
         JoP path;
         JoP data;
         JoP message;
         string fileName;
         JNg keybox;
         Joi found;
         isKeybox = JNg.n(c);
         if (Jiu.YD(j)) {
            j = isKeybox ? "pubring.kbx" : "pubring.gpg";
         }
         if (Jiu.YD(l)) {
            l = isKeybox ? "private-keys-v1.d" : "secring.gpg";
         }
         C(c, j, l, isKeybox);
         path = new JoP();
         data = new JoP();
         message = new JoP();
         message.M("Starting to load keys from \"");
         message.j(c);
         message.j("\", secret key file name \"");
         message.j(l);
         message.j("\", public key file name \"");
         message.j(j);
         message.j("\"");
         LogInfo(message.F());
         i();
         if (Jiu.E(c, j, l)) {
            Jiu.o(c, j, path);
            fileName = path.F();
            if (Jiu.YS(fileName) && (!Jiu.YK(fileName))) {
               message.M("Starting to load all public keys from \"");
               message.j(fileName);
               message.j("\"");
               LogInfo(message.F());
               await Jiu.q(fileName, data);
               if (isKeybox) {
                  Jiu.o(c, l, path);
                  keybox = new JNg();
                  keybox.X(x);
                  keybox.w(data.t());
                  found = keybox.g();
                  AddKeys(found, false, path.F());
               } else {
                  LoadKeyData(data);
               }
            } else {
               message.M("Public keys file \"");
               message.j(fileName);
               message.j("\" not existed");
               LogInfo(message.F());
            }
            if (!isKeybox) {
               Jiu.o(c, l, path);
               fileName = path.F();
               if (Jiu.YS(fileName) && (!Jiu.YK(fileName))) {
                  message.M("Starting to load all secret keys from \"");
                  message.j(fileName);
                  message.j("\"");
                  LogInfo(message.F());
                  await Jiu.q(fileName, data);
                  LoadKeyData(data);
               } else {
                  message.M("Secret keys file \"");
                  message.j(fileName);
                  message.j("\" not existed");
                  LogInfo(message.F());
               }
            }
         } else {
            await Jiu.q(c, data);
            LoadKeyData(data);
         }
         if (keys.Count <= 0) {
            LogDetail("No key found in keyring");
         }
      }
      /// <summary>
      /// Loads l (length m) first and c (length j) second; the order matters because the second
      /// batch merges onto keys the first batch created, and both calls share the one cleared list.
      /// </summary>
      public void S(byte[] c, int j, byte[] l, int m) {
         JoP data = new JoP();
         LogInfo("Starting to load keys from pubKeyData and secKeyData");
         i();
         data.V(l, m);
         LoadKeyData(data);
         data.V(c, j);
         LoadKeyData(data);
      }
      /// <summary>
      /// Replaces the list with the keys decoded from the first j bytes of c.
      /// </summary>
      public void WZ(byte[] c, int j) {
         JoP data = new JoP();
         LogInfo("Starting to load keys from data");
         i();
         data.V(c, j);
         LoadKeyData(data);
      }
      /// <summary>
      /// Returns the live list itself, so callers see later loads, clears and merges.
      /// </summary>
      public Joi n() {
         return keys;
      }
      public void Y(JiS c) {
         x = c;
      }
      /// <summary>
      /// Checks the locations without loading anything, and throws Jqo 115 only when both the
      /// public and secret halves are judged missing. When m is true, the secret path only has to
      /// pass Jiu.YS and skips the Jiu.YK test that the public path gets.
      /// </summary>
      public void C(string c, string j, string l, bool m) {
         JoP path;
         JoP message;
         bool publicMissing;
         bool secretMissing;
         path = new JoP();
         message = new JoP();
         publicMissing = false;
         secretMissing = false;
         message.M("Starting to check keyring file \"");
         message.j(c);
         message.j("\", secret key file name \"");
         message.j(l);
         message.j("\", public key file name \"");
         message.j(j);
         message.j("\"");
         LogInfo(message.F());
         if (Jiu.E(c, j, l)) {
            Jiu.o(c, j, path);
            if ((!Jiu.YS(path.F())) || Jiu.YK(path.F())) {
               publicMissing = true;
            }
            message.M("Public keys file \"");
            message.j(path.F());
            message.j("\" ");
            message.j(publicMissing ? "not existed" : "OK");
            LogDetail(message.F());
            Jiu.o(c, l, path);
            message.M("Secret keys file \"");
            message.j(path.F());
            if (m) {
               if (!Jiu.YS(path.F())) {
                  secretMissing = true;
               }
            } else {
               if ((!Jiu.YS(path.F())) || Jiu.YK(path.F())) {
                  secretMissing = true;
               }
            }
            message.M("Secret keys file \"");
            message.j(path.F());
            message.j("\" ");
            message.j(secretMissing ? "not existed" : "OK");
            LogDetail(message.F());
         } else {
            // For a single-file c, both halves count as missing together, so a Jiu.YS failure on c
            // always throws.
            if (!Jiu.YS(c)) {
               secretMissing = true;
               publicMissing = true;
            }
         }
         if (publicMissing & secretMissing) {
            throw new Jqo(115, "Invalid Keyring file path");
         }
      }
      /// <summary>
      /// Saves the list to c; m asks for keybox format. In a folder, public keys (kind 1) go to the
      /// j file and secret keys (kind 2) to the l file. For a single file, kind 3 writes both, and
      /// keybox format is refused with Jqo 116.
      /// </summary>
      public async Task Y(string c, string j, string l, bool m) {
         JoP message;
         JoP path;
         message = new JoP();
         message.M("Starting to save current keyring to \"");
         message.j(c);
         message.j("\"");
         if (m) {
            message.j(" in GPG2 format");
         }
         LogInfo(message.F());
         try {
            if (Jiu.E(c, j, l)) {
               if (m) {
                  await SaveKeyboxKeyring(c);
               } else {
                  path = new JoP();
                  Jiu.o(c, j, path);
                  await SaveKeysToFile(path.F(), 1);
                  Jiu.o(c, l, path);
                  await SaveKeysToFile(path.F(), 2);
               }
            } else {
               if (m) {
                  throw new Jqo(116, "Cannot save GPG2 keyring to a file.");
               }
               await SaveKeysToFile(c, 3);
            }
            LogInfo("Finished saving current keyring");
         } catch (IOException ex) {
            throw new Jqo(116, "Save keyring error: " + Jqo.B(ex));
         }
      }
      /// <summary>
      /// Imports from file c. When o is set and m is empty or m.z("*") holds, the whole source is
      /// loaded into a temporary JNx and every key is merged; otherwise one Jig reads the key named
      /// by m.
      /// </summary>
      public async Task B(string c, string j, string l, JoP m, bool o) {
         JoP message;
         JNx source;
         Joi sourceKeys;
         Jig key;
         message = new JoP();
         message.M("Starting to import key \"");
         message.j(m.F());
         message.j("\" from file \"");
         message.j(c);
         message.j("\", secret key file name \"");
         message.j(l);
         message.j("\", public key file name \"");
         message.j(j);
         message.j("\"");
         LogInfo(message.F());
         if (o && (m.L() == 0 || m.z("*"))) {
            source = new JNx();
            await source.S(c, j, l);
            sourceKeys = source.n();
            for (int index = 0; index < sourceKeys.Count; index++) {
               key = (Jig)sourceKeys[index];
               // The test is repeated on each pass because m is passed to key.UserId inside the
               // loop and then to MergeKey.
               if (m.L() == 0 || m.z("*")) {
                  m.H();
                  key.UserId(m);
               }
               await MergeKey(key, m);
            }
         } else {
            key = new Jig();
            await key.w(c, j, l, m.F());
            await MergeKey(key, m);
         }
         LogInfo("Finished key importing");
      }
      /// <summary>
      /// Buffer twin of B: the source keyring is filled by WZ from the first j bytes of c, and a
      /// single key is read with key.n.
      /// </summary>
      public async Task w(byte[] c, int j, JoP l, bool m) {
         JoP message;
         JNx source;
         Joi sourceKeys;
         Jig key;
         message = new JoP();
         message.M("Starting to import key \"");
         message.j(l.F());
         message.j("\" from data (length = ");
         message.L(j);
         message.j(")");
         LogInfo(message.F());
         if (m && (l.L() == 0 || l.z("*"))) {
            source = new JNx();
            source.WZ(c, j);
            sourceKeys = source.n();
            for (int index = 0; index < sourceKeys.Count; index++) {
               key = (Jig)sourceKeys[index];
               if ((l.L() == 0) || (l.z("*"))) {
                  l.H();
                  key.UserId(l);
               }
               await MergeKey(key, l);
            }
         } else {
            key = new Jig();
            key.n(c, j, l.F());
            await MergeKey(key, l);
         }
         LogInfo("Finished key importing");
      }
      public void i() {
         keys.Clear();
      }
      /// <summary>
      /// kind 1 writes public parts, 2 secret parts and 3 both, matching the bit tests in
      /// EncodeKeys.
      /// </summary>
      private async Task SaveKeysToFile(string fileName, int kind) {
         JoP buffer;
         JoP message;
         buffer = new JoP();
         message = new JoP();
         message.M("Starting to save all ");
         message.j(kind == 1 ? "public" : kind == 2 ? "secret" : "public and secret");
         message.j(" keys to \"");
         message.j(fileName);
         message.j("\"");
         LogInfo(message.F());
         await EncodeKeys(kind, buffer);
         await Jiu.V(fileName, buffer.t(), buffer.L());
      }
      /// <summary>
      /// kind is a bit mask: bit 1 adds public parts and bit 2 adds secret parts, so 3 emits each
      /// key's public packet before its secret packet. NotifyKey still fires for keys lacking that
      /// part; only the packet is skipped.
      /// </summary>
      private async Task EncodeKeys(int kind, JoP output) {
         Joi packets;
         JoP message;
         Jig key;
         packets = new Joi();
         message = new JoP();
         for (int index = 0; index < keys.Count; index++) {
            key = (Jig)keys[index];
            message.M("Saving key: ");
            key.UserId(message);
            LogInfo(message.F());
            if ((kind & 1) != 0) {
               NotifyKey(key, true, false);
               if (key.PublicKeyExists()) {
                  packets.Add(await key.PublicKeyPartAsync());
               }
            }
            if ((kind & 2) != 0) {
               NotifyKey(key, false, true);
               if (key.SecretKeyExists()) {
                  packets.Add(await key.SecretKeyPartAsync());
               }
            }
         }
         JNw.i(packets, output);
      }
      /// <summary>
      /// Writes every key to pubring.kbx through JNg.Y, then each key's secret part through Pf into
      /// the private-keys-v1.d path. A key that fails is reported as error 117 and the loop goes on
      /// to the next one.
      /// </summary>
      private async Task SaveKeyboxKeyring(string folder) {
         JoP message;
         JoP publicPath;
         JoP secretPath;
         string secretFolder;
         Jig key;
         message = new JoP();
         message.M("Starting to save all public and secret keys to \"");
         message.j(folder);
         message.j("\"");
         LogInfo(message.F());
         publicPath = new JoP();
         secretPath = new JoP();
         Jiu.o(folder, "pubring.kbx", publicPath);
         await JNg.Y(publicPath.F(), keys);
         Jiu.w(folder, "private-keys-v1.d", secretPath);
         secretFolder = secretPath.F();
         Jiu.YG(secretFolder);
         for (int index = 0; index < keys.Count; index++) {
            key = (Jig)keys[index];
            try {
               await key.Pf(secretFolder);
            } catch (Exception ex) {
               JoP error = new JoP();
               error.M("Cannot save private key: ");
               key.ShortKeyId(error);
               error.j(". ");
               error.j(Jqo.B(ex));
               x.FireError(117, error.F());
            }
         }
      }
      /// <summary>
      /// Null or empty data is ignored. Output goes into the current list, which the callers clear
      /// beforehand.
      /// </summary>
      private void LoadKeyData(JoP data) {
         if (data == null || data.L() <= 0) return;
         Joi packets;
         Joe errors;
         // When Jiu.YO holds on the first byte, the armored blocks are decoded one after another
         // and appended to decoded, which then replaces data through wb. The loop ends only when
         // data.L() reaches zero.
         if (Jiu.YO(data.t()[0])) {
            LogDetail("Key file is ASCII armored, starting to decode");
            Jid armor = new Jid();
            JoP decoded = new JoP();
            while (data.L() > 0) {
               armor.C(data, true);
               decoded.B(armor.q(), armor.n());
            }
            data.wb(decoded);
         }
         packets = new Joi();
         LogDetail("Starting to decode PGP keys");
         errors = new Joe();
         // Decode problems are collected in errors rather than thrown; each is reported as 117
         // only when a sink exists, and the packets that were found are still added.
         JNw.E(data.t(), data.L(), packets, decodeOption, errors);
         if (errors.t() > 0 && x != null) {
            for (int index = 0; index < errors.t(); index++) {
               x.FireError(117, errors.mQ(index));
            }
         }
         LogDetail("Starting to combine public and secret keys");
         AddKeys(packets, true, null);
      }
      /// <summary>
      /// Turns packets into Jig entries. When packet.w() holds, a new Jig is always created with no
      /// lookup. Otherwise, with merge, the packet's user id from Nc is looked up through
      /// w(string), and a miss creates a new Jig.
      /// </summary>
      private void AddKeys(Joi packets, bool merge, string keyPath) {
         if (packets == null || packets.Count <= 0) return;
         JoP userId = new JoP();
         for (int index = 0; index < packets.Count; index++) {
            JNw packet = (JNw)packets[index];
            Jig key = null;
            if (packet.w()) {
               LogDetail("Found a revocation certification");
               key = new Jig();
               keys.Add(key);
               key.SetPublicKey(packet);
               key.PU(x);
            } else {
               if (merge) {
                  userId.H();
                  packet.Nc(userId);
                  // w(string) returns keys[0] whenever its pattern.z("*") test holds, so such a
                  // packet joins the first key.
                  key = w(userId.F());
               }
               if (key == null) {
                  key = new Jig();
                  keys.Add(key);
                  key.PU(x);
               }
               // When packet.P() holds, the packet becomes the secret part; otherwise keyPath, if
               // Jiu.YD does not hold for it, is set with PG before the public part.
               if (packet.P()) {
                  key.SetSecretKey(packet);
                  NotifyKey(key, false, true);
               } else {
                  if (!Jiu.YD(keyPath)) {
                     key.PG(keyPath);
                  }
                  key.SetPublicKey(packet);
                  NotifyKey(key, true, false);
               }
            }
         }
      }
      /// <summary>
      /// Finds an existing entry by the new key's short id. With no match, a revocation certificate
      /// throws Jqo 114 and anything else is appended. With a match, a revocation goes to
      /// existing.X. Otherwise the present parts are copied and the mask (1 public, 2 secret, 3
      /// both) is passed to PS.
      /// </summary>
      private async Task MergeKey(Jig key, JoP userId) {
         JoP name = new JoP();
         key.ShortKeyId(name);
         Jig existing = w(name.F());
         if (existing == null) {
            if (key.IsRevocationCertificate()) {
               throw new Jqo(114, "Cannot find the key to revoke.");
            }
            keys.Add(key);
         } else if (key.IsRevocationCertificate()) {
            await existing.X(key);
         } else {
            int parts = 0;
            if (key.PublicKeyExists()) {
               parts |= 1;
               existing.SetPublicKey(await key.PublicKeyPartAsync());
            }
            if (key.SecretKeyExists()) {
               parts |= 2;
               existing.SetSecretKey(await key.SecretKeyPartAsync());
            }
            existing.PS(parts);
         }
      }
      /// <summary>
      /// Each logging and notify helper does nothing while no sink is set.
      /// </summary>
      private void LogInfo(string message) {
         if (x != null) x.P(message);
      }
      private void LogDetail(string message) {
         if (x != null) x.j(message);
      }
      private void NotifyKey(Jig key, bool isPublic, bool isSecret) {
         if (x != null) x.j(key, isPublic, isSecret);
      }
      /// <summary>
      /// Looks up by c: it returns null for an empty list, and a c for which Jiu.YD holds becomes
      /// "*". When pattern.z holds it returns the first key; otherwise it returns the first key
      /// where Pe or UidFound holds, or null.
      /// </summary>
      internal Jig w(string c) {
         JoP message = new JoP();
         message.M("Trying find key \"");
         message.j(c);
         message.j("\"");
         LogInfo(message.F());
         if (keys == null || keys.Count <= 0) return null;
         if (Jiu.YD(c)) c = "*";
         JoP pattern = new JoP();
         pattern.M(c);
         if (pattern.z("*")) return (Jig)keys[0];
         for (int index = 0; index < keys.Count; index++) {
            Jig key = (Jig)keys[index];
            if (key.Pe(c) || key.UidFound(c)) {
               LogDetail("Key is found");
               return key;
            }
         }
         LogDetail("Cannot find specified key");
         return null;
      }
      /// <summary>
      /// Concatenates each key's ToString in list order into the reused text buffer.
      /// </summary>
      public override string ToString() {
         text.H();
         for (int index = 0; index < keys.Count; index++) {
            Jig key = (Jig)keys[index];
            text.j(key.ToString());
         }
         return text.F();
      }
   }
}
