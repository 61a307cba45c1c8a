/*
 * Turns input read from kca into encoded output written to kcb, and forwards status callbacks to
 * the listener s. Ng drives the encode path, chosen by c, kbt and kbs. A clear signature goes
 * through NU. A detached signature goes through Ds. Otherwise a literal packet is optionally
 * signed (a), compressed, and encrypted (DE, g), each stage wrapping the list the previous stage
 * left. The remaining methods log at verbosity levels set by kcf, turn byte counts into throttled
 * progress events using kcn, kcm, kcp and kco, and forward events to s, doing nothing when s is
 * null.
 */
using System.IO;
using System.Runtime;

namespace alviVia {
  internal sealed partial class Jix : Jia, Jii, JiN {

    /// <summary>
    /// c selects the operation: 3 and 4 set sign, 2 and 4 set encrypt, so 4 does both. A clear
    /// signature returns early because NU writes its own output to kcb.
    /// </summary>
    private void Ng() {
      bool sign = ((c == 3) || (c == 4));
      if (sign && kbt) {
        Dk("Clear signature selected, encryption and compression will be ignored");
        NU();
        return;
      }

      Joi list1 = new Joi();
      JoP bytes1;

      if (sign && kbs) {
        Dk("Detached signature selected, encryption and compression will be ignored");
        Ds(list1);
      }
      else {
        // Besides depending on c, encrypt is also dropped when Jiu.mm(q()) yields 0.
        bool compress = ((Jiu.mK(a()) != 0));
        bool encrypt = ((c == 2) || (c == 4));
        if (encrypt && (Jiu.mm(this.q()) == 0)) encrypt = false;

        JNL bip = new JNL();
        JoP bytes2 = new JoP();
        Dk("Starting to build PGPLiteralDataPacket");
        // The whole input is buffered in memory first. Empty input is an error (141) unless kdb is
        // set.
        z(kca, bytes2);
        if (!kdb && (bytes2.L() <= 0)) throw new Jqo(141, Jiu.YP(141));
        // kdf takes priority. When kdf is empty, it is filled from kbx by Jiu.JJ and then read
        // back. When both are empty, P is never called.
        if (kdf.L() > 0)
          bip.P(kdf.F());
        else if (kbx.L() > 0) {
          Jiu.JJ(kbx.F(), kdf);
          bip.P(kdf.F());
        }

        bip.t(bytes2.t(), bytes2.L());
        DQ(bip);
        Dk("Finished building PGPLiteralDataPacket");
        JoP stringBuffer = new JoP();

        // The stages run in a fixed order (sign, then compress, then encrypt), so each later stage
        // wraps everything list1 holds at that point.
        if (sign) {
          stringBuffer.M("Starting signing, signing algorithm is ");
          stringBuffer.j(this.ar());
          Dk(stringBuffer.F());
          list1.Clear();
          a(bip, list1);
          DN(list1);
          Dk("Finished signing");
        }
        else {
          list1.Add(bip);
        }

        if (compress) {
          stringBuffer.M("Starting to compress, compression algorithm is ");
          stringBuffer.j(a());
          Dk(stringBuffer.F());
          // list1 is serialized into bytes3 and handed to bib, then list1 is reduced to the single
          // bib packet.
          Jiv bib = new Jiv();
          JoP bytes3 = new JoP();
          bib.w(kcj);
          bib.X(Jiu.mK((a())));
          JNh.a(list1, bytes3);
          bib.R(bytes3.t(), bytes3.L());
          list1.Clear();
          list1.Add(bib);
          DN(list1);

          Dk("Finished compressing data");
        }

        if (encrypt) {
          stringBuffer.M("Starting to encrypt, encryption algorithm is ");
          stringBuffer.j(g());
          Dk(stringBuffer.F());
          // DE serializes list1 and leaves it holding its own packets instead.
          DE(list1);
          DN(list1);
          Dk("Finished encrypting data");
        }
      }
      Dk("Starting to write output");
      DN(list1);
      bytes1 = new JoP();
      JNh.a(list1, bytes1);
      list1.Clear();

      // When M() is true, the serialized bytes are re-encoded through a Jid carrying the kbr
      // headers from Dx. D receives 5 for a detached signature and 0 otherwise. bytes1 is emptied
      // with H before R gets it, so the write below sends what R leaves in bytes1.
      if (this.M()) {
        Jid bin = new Jid();
        Dx(bin);
        bin.k(kdc);
        bin.D(sign && kbs ? 5 : 0);
        bin.n(bytes1.t(), bytes1.L());
        bytes1.H();
        bin.R(bytes1);
      }

      try {
        // Only IOException is converted here, to code 116. Other exceptions propagate unchanged.
        kcb.O(bytes1.t(), 0, bytes1.L());
      }
      catch (IOException ioException) {
        JoP stringBuffer2 = new JoP();
        stringBuffer2.M("An I/O exception has occurred: ");
        stringBuffer2.j(Jqo.B(ioException));
        throw new Jqo(116, stringBuffer2.F());
      }

      Dk("Finished writing output");
    }

    /// <summary>
    /// Copies each kbr entry into bii as an n()/i() pair, skipping names for which bii.V is not
    /// negative, so a duplicate keeps its first value. A new pair goes at index g(): with 2 entries
    /// it lands at index 2 and M raises the count to 3.
    /// </summary>
    private void Dx(Jid bii) {
      for (int i = 0; i < kbr.Count; i++) {
        string str = null;
        string str2 = null;
        hw bim = (hw)(kbr[i]);
        str = bim.n();
        str2 = bim.i();

        if (bii.V(str) < 0) {
          int l = bii.g();
          bii.M(l + 1);
          bii.X(l, str);
          bii.w(l, str2);
        }
      }
    }

    /// <summary>
    /// Produces detached signatures by streaming the input once. The stream feeds one xe object per
    /// kbq entry that has a secret key, and each such entry then adds one JKP to list.
    /// </summary>
    private void Ds(Joi list) {
      byte b = Jiu.Yc(this.ar());
      if (!Jiu.Js(Jiu.X(), b)) {
        JoP stringBuffer = new JoP();
        stringBuffer.M("Unsupported signing algorithm: ");
        stringBuffer.j(this.ar());
        stringBuffer.j(".");
        throw new Jqo(126, stringBuffer.F());
      }

      Joi list2 = kbq;
      int num = 0;
      Joi list3 = new Joi();
      JoP bytes = new JoP();

      for (int i = 0; i < list2.Count; i++) {
        Jig bis = (Jig)(list2[i]);

        // A null in list3 and a 0 in bytes keep every position aligned with kbq, because the
        // second loop casts list3[i] by the same index.
        if (bis.SecretKeyExists()) {
          xe privateKey = Jiu.P(b);
          bytes.S(1);
          list3.Add(privateKey);
          num++;
        }
        else {
          list3.Add(null);
          bytes.S(0);
        }
      }

      // Fails with 120 before any input is read when no kbq entry has a secret key.
      if (num == 0) throw new Jqo(120, "A signing key was not specified.");

      try {
        // Input is read in 131072-byte (128 KiB) chunks until Wd returns 0 or less.
        byte[] array = new byte[131072];
        bool hasData = false;
        int num2 = 0;

        while ((num2 = kca.Wd(array)) > 0) {
          if (!hasData) hasData = true;

          for (int j = 0; j < list3.Count; j++) {
            if ((bytes.wM(j) != 0) && (list3[j] != null)) {
              xe privateKey = (xe)(list3[j]);
              Jiu.o(privateKey, array, 0, num2);
            }
          }

          // lp can throw code 301 when Pf is set. That exception is neither IOException nor
          // CryptographicException, so it propagates unwrapped and stops signing mid-stream.
          lp(num2);
        }

        if (!kdb && !hasData) throw new Jqo(141, Jiu.YP(141));
      }
      catch (IOException ioException) {
        throw new Jqo(115, "An I/O exception has occurred: " + Jqo.B(ioException));
      }
      catch (System.Security.Cryptography.CryptographicException securityException) {
        throw new Jqo(securityException);
      }

      for (int i = 0; i < list2.Count; i++) {
        Jig bis = (Jig)(list2[i]);

        if (bis.SecretKeyExists()) {
          JKP bix = new JKP();
          bis.PD(this);
          bis.i((xe)(list3[i]), b, bix, kde, Z);
          list.Add(bix);
        }
      }
    }

    /// <summary>
    /// Clear-signs the input. The whole input is transformed by Jiu.D and then Jiu.o into the
    /// literal packet content. Signature packets come from a, and the armor receives text made by
    /// Jiu.B from the original untransformed bytes.
    /// </summary>
    private void NU() {
      JoP bytes = new JoP();
      JoP stringBuffer = new JoP();
      JoP stringBuffer2 = new JoP();
      JNL literalPacket = new JNL();
      z(kca, bytes);

      Jiu.D(bytes.t(), bytes.L(), stringBuffer2);
      Jiu.o(stringBuffer2, stringBuffer);
      // The emptiness check applies to the transformed text, not the raw input.
      if (!kdb && (stringBuffer.L() <= 0)) throw new Jqo(141, Jiu.YP(141));
      literalPacket.t(stringBuffer.t(), stringBuffer.L());
      literalPacket.E(116);
      Joi list2 = new Joi();
      Joi list3 = new Joi();
      a(literalPacket, list3);

      for (int i = 0; i < list3.Count; i++) {
        JNN packet = (JNN)(list3[i]);
        // Only packets whose D() is 2 are kept. The literal packet added by a is dropped, because
        // the text is carried in the armor instead.
        if (packet.D() == 2) list2.Add(packet);
      }

      Jid armor = new Jid();
      JoP bytes2 = new JoP();
      JoP stringBuffer3 = new JoP();
      Dx(armor);
      armor.D(6);
      Jiu.B(bytes2, bytes.t(), 0, bytes.L());
      armor.i(bytes2.F());
      armor.n((this.ar()));
      // stringBuffer2 is reused, so H empties it before the kept packets are serialized into it.
      stringBuffer2.H();
      JNh.a(list2, stringBuffer2);
      armor.n(stringBuffer2.t(), stringBuffer2.L());
      armor.R(stringBuffer3);

      try {
        kcb.O(stringBuffer3.t(), 0, stringBuffer3.L());
      }
      catch (IOException ioException) {
        JoP stringBuffer4 = new JoP();
        stringBuffer4.M("An I/O exception has occurred: ");
        stringBuffer4.j(Jqo.B(ioException));
        throw new Jqo(ioException, 116, stringBuffer4.F());
      }
    }

    /// <summary>
    /// Puts packet first in list, then handles each kbq entry with a secret key. For each one it
    /// builds a JNi, feeds a new xe object with packet.M() and packet.t() through Jiu.F, and
    /// derives a JKP from that object.
    /// </summary>
    private void a(JNL packet, Joi list) {
      byte b = Jiu.Yc(this.ar());
      if (!Jiu.Js(Jiu.X(), b)) {
        JoP stringBuffer = new JoP();
        stringBuffer.M("Unsupported signing algorithm: ");
        stringBuffer.j(this.ar());
        stringBuffer.j(".");
        throw new Jqo(126, stringBuffer.F());
      }

      Joi list2 = kbq;
      int num = 0;
      list.Add(packet);

      for (int i = 0; i < list2.Count; i++) {
        Jig bis = (Jig)(list2[i]);

        if (bis.SecretKeyExists()) {
          JNi sIGPacket = new JNi();
          bis.i(b, sIGPacket, kde);
          xe privateKey = Jiu.P(b);

          try {
            Jiu.F(privateKey, packet.M(), packet.t());
          }
          catch (System.Security.Cryptography.CryptographicException securityException) {
            throw new Jqo(securityException);
          }

          JKP bix = new JKP();
          bis.PD(this);
          bis.i(privateKey, b, bix, kde, Z);
          num++;

          // Packets before the first D()==11 packet whose D() is 4 get NA(true). At the D()==11
          // packet, list.j receives bix for position j+1 and then sIGPacket for position j, and
          // the scan breaks, so each key changes the list once.
          for (int j = 0; j < list.Count; j++) {
            JNN listPacket = (JNN)(list[j]);

            if (listPacket.D() == 4) {
              JNi iGPacket = (JNi)listPacket;
              iGPacket.NA(true);
            }
            else if (listPacket.D() == 11) {
              list.j(bix, j + 1);
              list.j(sIGPacket, j);
              break;
            }
          }
        }
      }

      // Error 120 when no key signed. All packets from earlier keys are still in list at that
      // point.
      if (num == 0) throw new Jqo(120, "A signing key was not specified.");
    }

    /// <summary>
    /// Does nothing when Jiu.mm(g()) is 0. Otherwise it serializes and clears list, lets g add its
    /// key packets and fill packetBody, and appends one packet built from packetBody and the
    /// serialized bytes. Pk chooses which packet type is built.
    /// </summary>
    private void DE(Joi list) {
      byte b = Jiu.mm(g());

      if (b != 0) {
        if (!Jiu.Js(Jiu.i(), b)) {
          JoP stringBuffer = new JoP();
          stringBuffer.M("Unsupported symmetric algorithm: ");
          stringBuffer.j(g());
          stringBuffer.j(".");
          throw new Jqo(125, stringBuffer.F());
        }

        JoP bytes = new JoP();
        JNh.a(list, bytes);
        list.Clear();
        JoJ packetBody = new JoJ();
        g(list, packetBody);

        if (Pk) {
          Jhe sKESKPacket = new Jhe();
          sKESKPacket.B(packetBody.i(), packetBody.F(), b, bytes.t(), bytes.L());
          list.Add(sKESKPacket);
        }
        else {
          JhJ pKESKPacket = new JhJ();
          pKESKPacket.n(packetBody.i(), packetBody.F(), b, bytes.t(), bytes.L());
          list.Add(pKESKPacket);
        }
      }
    }

    /// <summary>
    /// When Jiu.YD(k()) is false, a single JhB derived from k() fills packetBody. Otherwise
    /// packetBody is refilled by Jiu.H with YB(b)/8 bytes (128 gives 16), and one JNo per tFd entry
    /// with any key part is added. Error 123 is raised if there are none.
    /// </summary>
    private void g(Joi list, JoJ packetBody) {
      byte b = Jiu.mm(g());

      if (!Jiu.YD(k())) {
        JhB jhb = new JhB();
        jhb.w(b);
        jhb.D(k(), packetBody);
        list.Add(jhb);
      }
      else {
        int num = Jiu.YB(b) / 8;
        packetBody.V();
        Jiu.H(packetBody, num);
        Joi list2 = this.tFd;
        int num2 = 0;

        for (int i = 0; i < list2.Count; i++) {
          Jig bis = (Jig)(list2[i]);

          if (bis.PublicKeyExists() || bis.SecretKeyExists()) {
            num2++;
            JNo pKEPacket = new JNo();
            pKEPacket.o(b);
            pKEPacket.D(packetBody.i(), packetBody.F());
            bis.n(pKEPacket, kde);
            list.Add(pKEPacket);
          }
        }

        if (num2 == 0) throw new Jqo(123, "An encryption key was not specified.");
      }
    }

    /// <summary>
    /// The first pass wants an exact Pe match that has a public key part. The second pass only
    /// tries entries whose RequestId text satisfies z("*"), asking each for M(str). Returns null
    /// when nothing matches.
    /// </summary>
    private Jig DC(string str) {
      Joi list = x;
      for (int i = 0; i < list.Count; i++) {
        Jig bis = (Jig)(list[i]);
        if (bis.Pe(str) && (bis.PublicKeyPart() != null)) return bis;
      }

      JoP stringBuffer = new JoP();
      for (int i = 0; i < list.Count; i++) {
        Jig bis = (Jig)(list[i]);
        stringBuffer.M(bis.RequestId());
        if (!stringBuffer.z("*")) continue;

        bis = bis.M(str);
        if (bis != null && bis.PublicKeyPart() != null) return bis;
      }

      return null;
    }

  	/// <summary>
  	/// Same two-pass search over kbq requiring a secret key. flag false skips the second pass.
  	/// </summary>
  	private Jig V(string str, bool flag) {
      Joi list = kbq;
      for (int i = 0; i < list.Count; i++) {
        Jig bis = (Jig)(list[i]);
        if (bis.Pe(str) && bis.SecretKeyExists()) return bis;
      }

      if (!flag) return null;
      JoP stringBuffer = new JoP();
      for (int i = 0; i < list.Count; i++) {
        Jig bis = (Jig)(list[i]);
        stringBuffer.M(bis.RequestId());
        if (!stringBuffer.z("*")) continue;

        bis = bis.M(str);
        if (bis != null && bis.SecretKeyExists()) return bis;
      }

      return null;
    }

    /// <summary>
    /// An empty kcl means the default name. Dp clears kcl when given that same default, so the
    /// default is never stored, and Nf still returns it.
    /// </summary>
    private string Nf() {
      if (kcl.L() == 0) {
        return "pubring.kbx";
      }
      else
        return kcl.F();
    }

    private void Dp(string f) {
      if (JY.f("pubring.kbx", f) == 0) {
        kcl.H();
      }
      else {
        kcl.M(f);
      }
    }

    /// <summary>
    /// Dk, Da and DO log only when kcf is at least 1, 2 and 3 respectively. DN and DQ print more
    /// detail at level 3.
    /// </summary>
    private void Dk(string message) {
      if (kcf >= 1) this.HD(message);
    }

    private void Da(string message) {
      if (kcf >= 2) this.HD(message);
    }

    private void DO(string message) {
      if (kcf >= 3) this.HD(message);
    }

    private void DN(Joi list) {
      if (kcf >= 2) {
        JoP stringBuffer = new JoP();
        JNN.t(stringBuffer, list, (kcf >= 3));
        this.HD(stringBuffer.F());
      }
    }

    private void DQ(JNN packet) {
      if (kcf >= 2) {
        this.HD((kcf >= 3) ? (packet.ToString()) : (packet.z()));
      }
    }

    /// <summary>
    /// Adds num to kcn and returns the percent of kcm, capped at 100, or -1 when kcm is not
    /// positive. For example, kcn=150 and kcm=200 give 75. Dz(0) reads the percent without
    /// advancing.
    /// </summary>
    private int Dz(long num) {
      kcn += num;
      int currentProgress = -1;

      if (kcm > 0L) {
        currentProgress = (int)(kcn * 100L / kcm);
        if (currentProgress > 100)
          currentProgress = 100;
      }

      return currentProgress;
    }

    /// <summary>
    /// The codes 5 and 7 demand encryption when kcg is set, and 6 and 7 demand a signature when y
    /// is set. kch becomes true only through nP with status 0.
    /// </summary>
    private void HR(int percentDone) {
      if ((percentDone == 5) || (percentDone == 7)) {
        if (kcg && !kci) throw new Jqo(143, "The message is not encrypted.");
      }

      if ((percentDone == 6) || (percentDone == 7)) {
        if (y && !kch) throw new Jqo(142, "The message is not signed.");
      }
    }

    public override void bZ(string statusMessage, string author, string[] subjects) {
      S(statusMessage, author, subjects);
    }

    /// <summary>
    /// Does nothing once X is set. The stop flag returned by the listener is saved into X, then d
    /// is handed to output through wb and emptied with H.
    /// </summary>
    public void lf(JoP output) {
      if (X) return;
      if (!kcz) throw new Jqo(508, "ReadFromProgressEvent is false, should not happen");

      bool[] stop = new bool[]{X};
      int currentProgress = Dz(0L);
      a(kcn, currentProgress, 1, stop);
      X = stop[0];

      output.wb(d);
      d.H();
    }

    public void lJ(JoP input) {
      if (!kda) throw new Jqo(508, "WriteToProgressEvent is false, should not happen");

      kbw.Qy(input.t(), input.L());
      // Empty input sets stop[0], which makes F fire regardless of the kco threshold. kbw.V runs
      // only when F fired.
      bool[] stop = new bool[]{input.L() <= 0};
      int currentProgress = Dz(0L);

      if (F(kbw.F(), kcn, currentProgress, 2, stop)) {
        kbw.V();
      }
    }

    /// <summary>
    /// Drains reader in 128 KiB chunks into bip, mapping IOException to code 115.
    /// </summary>
    private static void z(JaJ reader, JoP bip) {
      int i = 0;
      byte[] array = new byte[131072];
      try {
        while ((i = reader.Wd(array)) > 0)
          bip.B(array, i);
      }
      catch (IOException ioException) {
        throw new Jqo(115, "An I/O exception has occurred: " + Jqo.B(ioException));
      }
    }

    /// <summary>
    /// The raw keyId is logged, but the listener receives it after Jiu.u has transformed it. nn and
    /// B follow the same pattern.
    /// </summary>
    public void S(string keyPacketHexString, string keyId, string[] userIDs) {
      JoP userId = new JoP();
      JoP stringBuffer2 = new JoP();
      stringBuffer2.M("Trying passphrase for key(");
      stringBuffer2.j(keyPacketHexString);
      stringBuffer2.j(", id=");
      stringBuffer2.j(keyId);
      stringBuffer2.j(")");
      Da(stringBuffer2.F());

      userId.M(keyId);
      Jiu.u(userId);
      Y(keyPacketHexString, userId.F(), userIDs);
    }

    public void nn(string keyId, string algorithm) {
      JoP userId = new JoP();
      JoP stringBuffer = new JoP();
      stringBuffer.M("Found recipient info. Key id is \"");
      stringBuffer.j(keyId);
      stringBuffer.j("\", public key algorithm is \"");
      stringBuffer.j(algorithm);
      stringBuffer.j("\"");
      Da(stringBuffer.F());
      
      userId.M(keyId);
      Jiu.u(userId);
      nY(userId.F(), algorithm);
    }

    public void B(string keyId, string signingAlgorithm, string algorithm) {
      JoP userId = new JoP();
      JoP stringBuffer = new JoP();
      stringBuffer.M("Found signature info. Key id is \"");
      stringBuffer.j(keyId);
      stringBuffer.j("\", signing algorithm is \"");
      stringBuffer.j(signingAlgorithm);
      stringBuffer.j("\", public key algorithm is \"");
      stringBuffer.j(algorithm);
      stringBuffer.j("\"");
      Da(stringBuffer.F());

      userId.M(keyId);
      Jiu.u(userId);
      R(userId.F(), signingAlgorithm, algorithm);
    }

    public void nP(string keyId, int sigStatus) {
      JoP userId = new JoP();
      JoP stringBuffer = new JoP();
      stringBuffer.M("The signature of key(id=");
      stringBuffer.j(keyId);
      stringBuffer.j(") ");

      // Statuses other than 0, 1 and 2 leave the message without a suffix but are still forwarded.
      switch (sigStatus) {
        case 0: {
          stringBuffer.j("verification succeeded");
          kch = true;
          break;
        }
        case 1: {
          stringBuffer.j("verification failed");
          break;
        }
        case 2: {
          stringBuffer.j("required key could not be found");
          break;
        }
      }

      Da(stringBuffer.F());

      userId.M(keyId);
      Jiu.u(userId);
      nQ(userId.F(), sigStatus);
    }

    public void nS(int id, string text) {
      JoP stringBuffer = new JoP();
      stringBuffer.M("Error[");
      stringBuffer.L(id);
      stringBuffer.j("]: ");
      stringBuffer.j(text);
      Dk(stringBuffer.F());

      this.FireError(id, text);
    }

    /// <summary>
    /// Throttles progress events. kcp accumulates until it reaches kco, progress hits 100, or
    /// stop[0] is set; then the event fires and kcp resets. With kco=65536 and 30000-byte chunks,
    /// the third chunk (kcp=90000) fires.
    /// </summary>
    private bool F(long num, long num2, int currentProgress, int progressType, bool[] stop) {
      kcp += num;

      if (kcp < kco && currentProgress < 100 && !stop[0])
        return false;

      a(num2, currentProgress, progressType, stop);
      kcp = 0L;
      return true;
    }

    /// <summary>
    /// Non-positive counts are ignored. Pf is cleared before code 301 is thrown, so a later call is
    /// not interrupted again.
    /// </summary>
    public void lp(long num) {
      if (num <= 0L) return;

      bool[] zArray = new bool[1];
      int currentProgress = Dz(num);

      F(num, kcn, currentProgress, 0, zArray);

      if (Pf) {
        Pf = false;
        throw new Jqo(301, "Interrupted");
      }

      this.t();
    }


    /// <summary>
    /// Each forwarder below does nothing when s is null.
    /// </summary>
    public override void FireError(int id, string text) {
      if (s != null) {
        s.FireError(id, text);
      }
    }

    public void Y(string keyPacketHexString, string keyId, string[] userIDs) {
      if (s != null) {
        s.cJ(keyPacketHexString, keyId, userIDs);
      }
    }

    public void nY(string keyId, string algorithm) {
      if (s != null) {
        s.bI(keyId, algorithm);
      }
    }

    public void R(string keyId, string signingAlgorithm, string algorithm) {
      if (s != null) {
        s.cp(keyId, signingAlgorithm, algorithm);
      }
    }

    public void nQ(string keyId, int sigStatus) {
      if (s != null) {
        s.by(keyId, sigStatus);
      }
    }

    public void HD(string stringMessage) {
      if (s != null) {
        s.yO(stringMessage);
      }
    }

    public void a(long bytesProcessed, int percentDone, int direction, bool[] stop) {
      if (s != null) {
        s.cG(bytesProcessed, percentDone, direction, stop);
      }
    }

    private System.Threading.Tasks.Task<string> HH(Jqu uVar) => base.U(uVar);

  }
}
