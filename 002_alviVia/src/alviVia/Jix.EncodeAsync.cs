/*
 * Turns the input stream into one output message: a clear-signed text, a detached signature, or a
 * literal data packet that may then be signed, compressed and encrypted, in that order. Nd is the
 * entry point. It hands clear signing to Nq, detached signing to Dl, inline signing to o and
 * encryption to DT, which calls H for the session key packets. The packet list is rebuilt at each
 * stage, then serialized, optionally armored and written to kcb. All paths read input from kca,
 * take signing keys from kbq and recipients from tFd. Dv looks up a key by user id.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace alviVia
{
  internal sealed partial class Jix : Jia, Jii, JiN
  {
    public async Task Nd() {
      // Modes 3 and 4 sign and modes 2 and 4 encrypt, so mode 4 does both.
      bool sign = this.c == 3 || this.c == 4;
      // Clear signing wins over every other option and returns early, because Nq writes its own
      // output.
      if (sign && this.kbt) {
        this.Dk("Clear signature selected, encryption and compression will be ignored");
        await this.Nq();
        return;
      }
      Joi packets = new Joi();
      // Dl fills packets with signatures only; no literal packet is built on this path.
      if (sign && this.kbs) {
        this.Dk("Detached signature selected, encryption and compression will be ignored");
        await this.Dl(packets);
      } else {
        bool compress = Jiu.mK(this.a()) != 0;
        bool encrypt = this.c == 2 || this.c == 4;
        // Encryption is dropped without any error when the algorithm maps to 0.
        if (encrypt && Jiu.mm(this.q()) == 0) encrypt = false;
        JNL literal = new JNL();
        JoP input = new JoP();
        this.Dk("Starting to build PGPLiteralDataPacket");
        await Jix.nx(this.kca, input);
        // Empty input throws code 141 unless kdb is set.
        if (!this.kdb && !(input.L() > 0)) throw new Jqo(141, Jiu.YP(141));
        // kdf is used if it is set; otherwise it is filled from kbx first, so kdf holds the value
        // afterwards.
        if (this.kdf.L() > 0) literal.P(this.kdf.F()); else if (this.kbx.L() > 0) {
          Jiu.JJ(this.kbx.F(), this.kdf);
          literal.P(this.kdf.F());
        }
        literal.t(input.t(), input.L());
        this.DQ(literal);
        this.Dk("Finished building PGPLiteralDataPacket");
        JoP message = new JoP();
        if (sign) {
          message.M("Starting signing, signing algorithm is ");
          message.j(this.ar());
          this.Dk(message.F());
          // The list is cleared because o adds the literal itself; without this the literal would
          // appear twice.
          packets.Clear();
          await this.o(literal, packets);
          this.DN(packets);
          this.Dk("Finished signing");
        } else packets.Add(literal);
        // Compression wraps everything signed so far: the list is serialized into data and then
        // replaced by the single compressed packet.
        if (compress) {
          message.M("Starting to compress, compression algorithm is ");
          message.j(this.a());
          this.Dk(message.F());
          Jiv compressed = new Jiv();
          JoP data = new JoP();
          compressed.w(this.kcj);
          compressed.X(Jiu.mK(this.a()));
          JNh.a(packets, data);
          await compressed.X(data.t(), data.L());
          packets.Clear();
          packets.Add(compressed);
          this.DN(packets);
          this.Dk("Finished compressing data");
          compressed = null;
          data = null;
        }
        // DT replaces the list with key packets followed by one encrypted packet.
        if (encrypt) {
          message.M("Starting to encrypt, encryption algorithm is ");
          message.j(this.g());
          this.Dk(message.F());
          await this.DT(packets);
          this.DN(packets);
          this.Dk("Finished encrypting data");
        }
        literal = null;
        input = null;
        message = null;
      }
      this.Dk("Starting to write output");
      this.DN(packets);
      JoP output = new JoP();
      JNh.a(packets, output);
      packets.Clear();
      if (this.M()) {
        Jid armor = new Jid();
        this.Dx(armor);
        armor.k(this.kdc);
        // The armor gets 5 for a detached signature and 0 otherwise.
        armor.D(sign && this.kbs ? 5 : 0);
        armor.n(output.t(), output.L());
        output.H();
        armor.R(output);
        armor = null;
      }
      try {
        // Output write failures are rethrown as code 116 carrying the exception's text.
        await this.kcb.Al(output.t(), 0, output.L());
      } catch(IOException ex) {
        JoP error = new JoP();
        error.M("An I/O exception has occurred: ");
        error.j(Jqo.B(ex));
        throw new Jqo(116, error.F());
      }
      this.Dk("Finished writing output");
    }

    internal async Task Dl(Joi signatures) {
      byte hashAlgorithm = Jiu.Yc(this.ar());
      // An unsupported hash algorithm throws code 126 before any key or input is touched.
      if (!Jiu.Js(Jiu.X(), hashAlgorithm)) {
        JoP message = new JoP();
        message.M("Unsupported signing algorithm: ");
        message.j(this.ar());
        message.j(".");
        throw new Jqo(126, message.F());
      }
      Joi keys = this.kbq;
      int keyCount = 0;
      Joi hashes = new Joi();
      JoP usable = new JoP();
      // hashes and usable get one entry per key in key order, with null and 0 for keys lacking a
      // secret part, so the second loop can use the same index i.
      for (int i = 0; i < keys.Count; i++) {
        Jig key = (Jig)keys[i];
        if (key.SecretKeyExists()) {
          xe hash = Jiu.P(hashAlgorithm);
          usable.S((byte)1);
          hashes.Add(hash);
          keyCount++;
          hash = null;
        } else {
          hashes.Add(null);
          usable.S((byte)0);
        }
        key = null;
      }
      // With no secret keys this throws 120 before any input is read.
      if (keyCount == 0) throw new Jqo(120, "A signing key was not specified.");
      try {
        // The input is streamed in 131072-byte chunks, and each chunk feeds every usable hash, so
        // the whole input never has to sit in memory.
        byte[] buffer = new byte[131072];
        bool anyRead = false;
        int read;
        while ((read = await this.kca.WG(buffer)) > 0) {
          if (!anyRead) anyRead = true;
          for (int i = 0; i < hashes.Count; i++) {
            if (usable.wM(i) == 0 || hashes[i] == null) continue;
            xe hash = (xe)hashes[i];
            Jiu.o(hash, buffer, 0, read);
            hash = null;
          }
          this.lp(read);
        }
        // Same empty-input rule as Nd, checked after the stream is drained.
        if (!this.kdb && !anyRead) throw new Jqo(141, Jiu.YP(141));
        buffer = null;
      } catch(IOException ex) {
        throw new Jqo(115, "An I/O exception has occurred: " + Jqo.B(ex));
      } catch(CryptographicException ex) {
        throw new Jqo(ex);
      }
      // This loop again tests SecretKeyExists and assumes each key gives the same answer as in the
      // first loop, so that hashes[i] is non-null here.
      for (int i = 0; i < keys.Count; i++) {
        Jig key = (Jig)keys[i];
        if (key.SecretKeyExists()) {
          JKP signature = new JKP();
          key.PD(this);
          await key.S((xe)hashes[i], hashAlgorithm, signature, this.kde, this.Z);
          signatures.Add(signature);
          signature = null;
        }
        key = null;
      }
    }

    internal async Task Nq() {
      JoP input = new JoP();
      JoP text = new JoP();
      JoP buffer = new JoP();
      JNL literal = new JNL();
      await Jix.nx(this.kca, input);
      // The text is derived from the raw input through buffer; the emptiness check applies to this
      // derived text, not to the raw input.
      Jiu.D(input.t(), input.L(), buffer);
      Jiu.o(buffer, text);
      if (!this.kdb && !(text.L() > 0)) throw new Jqo(141, Jiu.YP(141));
      literal.t(text.t(), text.L());
      literal.E(116);
      Joi signatures = new Joi();
      Joi packets = new Joi();
      await this.o(literal, packets);
      // Only entries whose D() is 2 are kept; the other packets o produced are dropped from the
      // armored output.
      for (int i = 0; i < packets.Count; i++) {
        JNN packet = (JNN)packets[i];
        if (packet.D() == 2) signatures.Add(packet);
        packet = null;
      }
      Jid armor = new Jid();
      JoP header = new JoP();
      JoP output = new JoP();
      this.Dx(armor);
      armor.D(6);
      // The header is built from the original input bytes, while the signature covers the derived
      // text.
      Jiu.B(header, input.t(), 0, input.L());
      armor.i(header.F());
      armor.n(this.ar());
      buffer.H();
      JNh.a(signatures, buffer);
      armor.n(buffer.t(), buffer.L());
      armor.R(output);
      try {
        await this.kcb.Al(output.t(), 0, output.L());
      } catch(IOException ex) {
        JoP message = new JoP();
        message.M("An I/O exception has occurred: ");
        message.j(Jqo.B(ex));
        // Unlike Nd, this keeps the IOException as the inner exception of the 116 error.
        throw new Jqo(ex, 116, message.F());
      }
    }

    internal async Task o(JNL literal, Joi packets) {
      byte hashAlgorithm = Jiu.Yc(this.ar());
      if (!Jiu.Js(Jiu.X(), hashAlgorithm)) {
        JoP message = new JoP();
        message.M("Unsupported signing algorithm: ");
        message.j(this.ar());
        message.j(".");
        throw new Jqo(126, message.F());
      }
      Joi keys = this.kbq;
      int signed = 0;
      // The literal goes in first so the inner loop below has an entry reporting 11 to place the
      // new packets around.
      packets.Add(literal);
      for (int i = 0; i < keys.Count; i++) {
        Jig key = (Jig)keys[i];
        if (key.SecretKeyExists()) {
          JNi onePass = new JNi();
          await key.E(hashAlgorithm, onePass, this.kde);
          xe hash = Jiu.P(hashAlgorithm);
          try {
            // Unlike Dl, each key hashes the literal's in-memory content separately, so the hash
            // work grows with the number of keys.
            Jiu.F(hash, literal.M(), literal.t());
          } catch(CryptographicException ex) {
            throw new Jqo(ex);
          }
          JKP signature = new JKP();
          key.PD(this);
          await key.S(hash, hashAlgorithm, signature, this.kde, this.Z);
          signed++;
          // Scanning from the start, entries reporting 4 before the first entry reporting 11 get
          // NA(true). At that entry the signature is passed with index j + 1 and the one-pass
          // packet with index j, and the scan stops.
          for (int j = 0; j < packets.Count; j++) {
            JNN packet = (JNN)packets[j];
            if (packet.D() == 4) {
              JNi previous = (JNi)packet;
              previous.NA(true);
              previous = null;
            } else if (packet.D() == 11) {
              packets.j(signature, j + 1);
              packets.j(onePass, j);
              break;
            }
            packet = null;
          }
          onePass = null;
          hash = null;
          signature = null;
        }
        key = null;
      }
      // Code 120 is thrown only after all keys are tried and none had a secret part.
      if (signed == 0) throw new Jqo(120, "A signing key was not specified.");
    }

    internal async Task DT(Joi packets) {
      byte algorithm = Jiu.mm(this.g());
      // An algorithm of 0 leaves packets unchanged.
      if (algorithm == 0) return;
      if (!Jiu.Js(Jiu.i(), algorithm)) {
        JoP message = new JoP();
        message.M("Unsupported symmetric algorithm: ");
        message.j(this.g());
        message.j(".");
        throw new Jqo(125, message.F());
      }
      JoP data = new JoP();
      // The current packets become the plaintext. The list is then cleared, so it ends up holding
      // H's key packets followed by one encrypted packet.
      JNh.a(packets, data);
      packets.Clear();
      JoJ sessionKey = new JoJ();
      await this.H(packets, sessionKey);
      // Pk chooses between the two encrypted packet types; both receive the same session key,
      // algorithm and data.
      if (this.Pk) {
        Jhe encrypted = new Jhe();
        encrypted.B(sessionKey.i(), sessionKey.F(), algorithm, data.t(), data.L());
        packets.Add(encrypted);
        encrypted = null;
      } else {
        JhJ encrypted = new JhJ();
        encrypted.n(sessionKey.i(), sessionKey.F(), algorithm, data.t(), data.L());
        packets.Add(encrypted);
        encrypted = null;
      }
      data = null;
      sessionKey = null;
    }

    internal async Task H(Joi packets, JoJ sessionKey) {
      byte algorithm = Jiu.mm(this.g());
      // When Jiu.YD rejects k(), a single JhB packet is built from k() and fills sessionKey, and
      // no recipient keys are used.
      if (!Jiu.YD(this.k())) {
        JhB symmetric = new JhB();
        symmetric.w(algorithm);
        symmetric.D(this.k(), sessionKey);
        packets.Add(symmetric);
        symmetric = null;
        return;
      }
      // Jiu.YB's result is divided by 8 to get bytes, so 256 gives a key length of 32.
      int keyLength = Jiu.YB(algorithm) / 8;
      sessionKey.V();
      Jiu.H(sessionKey, keyLength);
      Joi recipients = this.tFd;
      int recipientCount = 0;
      for (int i = 0; i < recipients.Count; i++) {
        Jig recipient = (Jig)recipients[i];
        // Each recipient with a public or secret part gets its own JNo holding the same session
        // key; others are skipped, and if none qualify the method throws code 123.
        if (recipient.PublicKeyExists() || recipient.SecretKeyExists()) {
          recipientCount++;
          JNo encryptedKey = new JNo();
          encryptedKey.o(algorithm);
          encryptedKey.D(sessionKey.i(), sessionKey.F());
          await recipient.i(encryptedKey, this.kde);
          packets.Add(encryptedKey);
          encryptedKey = null;
        }
        recipient = null;
      }
      if (recipientCount == 0) throw new Jqo(123, "An encryption key was not specified.");
      recipients = null;
    }

    public async Task<Jig> Dv(string userId) {
      Joi keys = this.x;
      // The first pass returns the first key that matches userId through Pe and whose public part
      // loads as non-null.
      for (int i = 0; i < keys.Count; i++) {
        Jig key = (Jig)keys[i];
        bool found = key.Pe(userId);
        if (found) {
          JNw loaded = await key.PublicKeyPartAsync();
          found = loaded != null;
          loaded = null;
        }
        if (found) return key;
        key = null;
      }
      // The second pass runs only if the first found nothing. It is limited to keys for which
      // pattern.z("*") holds after pattern is set from RequestId, and it returns the first
      // key.M(userId) result whose public part loads; otherwise the result is null.
      JoP pattern = new JoP();
      for (int i = 0; i < keys.Count; i++) {
        Jig key = (Jig)keys[i];
        pattern.M(key.RequestId());
        if (!pattern.z("*")) continue;
        key = key.M(userId);
        bool found = key != null;
        if (found) {
          JNw loaded = await key.PublicKeyPartAsync();
          found = loaded != null;
          loaded = null;
        }
        if (found) return key;
        key = null;
      }
      return null;
    }
  }
}
