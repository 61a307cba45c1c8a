/*
 * Static helpers for an OpenPGP layer: process-wide algorithm preference lists and compliance
 * switches, factories and wrappers around xe for hashes, symmetric ciphers and signatures,
 * code-to-name and name-to-code tables for algorithms, curves, packets and subpackets, and file,
 * path and line-ending utilities. The preference lists, version text and the restrictToFIPS and
 * useFIPSProvider switches are static fields shared by every caller. restrictToFIPS, together with
 * JY.biq, decides which codes P, v and L accept. Numeric codes form one scheme across methods: a
 * name parsed by YZ, mm, Yc, mv or mK yields the code that mQ, mW, mr, mY or mS names, and mO, YB
 * and Ye give sizes for those codes. Failures surface as Jqo with a numeric code, and YP turns
 * several of those codes into message text.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace alviVia {
  internal sealed class Jiu {

    /// <summary>
    /// Separator that C appends when sb.ww matches neither a backslash nor a slash; read once from
    /// Jox.fp() in the static constructor.
    /// </summary>
    private static char DefaultDirSep;
    /// <summary>
    /// Compiled once in the static constructor; Yv tests user IDs against it.
    /// </summary>
    private static Jqa UserIdPattern;
    /// <summary>
    /// Read only by v, where it adds flag 1 for the AES codes 7 to 9; set through X(bool) and read
    /// through R().
    /// </summary>
    private static bool useFIPSProvider;
    /// <summary>
    /// Holds the text returned by E(); Y(string) replaces it.
    /// </summary>
    private static JoP versionInfo;
    /// <summary>
    /// Empty until H() first fills it from i(); t() returns its L() only after H() has run.
    /// </summary>
    private static JoP preferredSymmetric;
    /// <summary>
    /// Empty until C() first fills it from X(); w() calls C() before reading its L().
    /// </summary>
    private static JoP preferredHash;
    /// <summary>
    /// Empty until n() fills it from JNP.Y; Y() calls n() before reading its L().
    /// </summary>
    private static JoP preferredCompression;
    /// <summary>
    /// When true, P, v and L refuse codes outside their allowed lists, just as when JY.biq is set;
    /// set with S(bool), read with S().
    /// </summary>
    private static bool restrictToFIPS;
    /// <summary>
    /// u compares an input's L() with kjr * 2, which is 8 with the default of 4.
    /// </summary>
    public static int kjr;
    /// <summary>
    /// Public table of 256 ints, filled by the static constructor.
    /// </summary>
    public static int[] x;

    /// <summary>
    /// Runs once before Jiu is first used, so every helper starts with both switches off, empty
    /// preference lists and kjr at 4.
    /// </summary>
    static Jiu() {
      DefaultDirSep = Jox.fp();
      UserIdPattern = new Jqa("^([^\\(\\)<>]{1,})(\\s+\\([^\\(\\)]+\\))?(\\s+<[^<>@]+@[^<>@]+>)?$");
      useFIPSProvider = false;
      versionInfo = new JoP();
      preferredSymmetric = new JoP();
      preferredHash = new JoP();
      preferredCompression = new JoP();
      restrictToFIPS = false;
      kjr = 4;
      x = new int[] {
        0, 8801531, 9098509, 825846, 9692897, 1419802, 1651692, 10452759, 10584377, 2608578, 2839604, 11344079, 3303384, 11807523, 12104405, 4128302,
        12930697, 4391538, 5217156, 13227903, 5679208, 13690003, 14450021, 5910942, 6606768, 14844747, 15604413, 6837830, 16197969, 7431594, 8256604, 16494759,
        840169, 9084178, 8783076, 18463, 10434312, 1670131, 1434117, 9678590, 11358416, 2825259, 2590173, 10602790, 4109873, 12122826, 11821884, 3289031,
        13213536, 5231515, 4409965, 12912278, 5929345, 14431610, 13675660, 5693559, 6823513, 15618722, 14863188, 6588335, 16513208, 8238147, 7417269, 16212302,
        1680338, 10481449, 9664223, 1391140, 9061683, 788936, 36926, 8838341, 12067563, 4091408, 3340262, 11844381, 2868234, 11372785, 10555655, 2579964,
        14478683, 5939616, 5650518, 13661357, 5180346, 13190977, 12967607, 4428364, 8219746, 16457881, 16234863, 7468436, 15633027, 6866552, 6578062, 14816117,
        1405499, 9649856, 10463030, 1698765, 8819930, 55329, 803287, 9047340, 11858690, 3325945, 4072975, 12086004, 2561507, 10574104, 11387118, 2853909,
        13647026, 5664841, 5958079, 14460228, 4446803, 12949160, 13176670, 5194661, 7454091, 16249200, 16476294, 8201341, 14834538, 6559633, 6852199, 15647388,
        3360676, 11864927, 12161705, 4185682, 10527045, 2551230, 2782280, 11286707, 9619101, 1346150, 1577872, 10379115, 73852, 8875143, 9172337, 899466,
        16124205, 7357910, 8182816, 16421083, 6680524, 14918455, 15678145, 6911546, 5736468, 13747439, 14507289, 5968354, 12873461, 4334094, 5159928, 13170435,
        4167245, 12180150, 11879232, 3346363, 11301036, 2767959, 2532769, 10545498, 10360692, 1596303, 1360505, 9604738, 913813, 9157998, 8856728, 92259,
        16439492, 8164415, 7343561, 16138546, 6897189, 15692510, 14936872, 6662099, 5986813, 14488838, 13733104, 5750795, 13156124, 5174247, 4352529, 12855018,
        2810998, 11315341, 10498427, 2522496, 12124823, 4148844, 3397530, 11901793, 9135439, 862644, 110658, 8912057, 1606574, 10407765, 9590435, 1317464,
        15706879, 6940164, 6651890, 14889737, 8145950, 16384229, 16161043, 7394792, 5123014, 13133629, 12910283, 4370992, 14535975, 5997020, 5707818, 13718737,
        2504095, 10516836, 11329682, 2796649, 11916158, 3383173, 4130419, 12143240, 8893606, 129117, 876971, 9121104, 1331783, 9576124, 10389322, 1625009,
        14908182, 6633453, 6925851, 15721184, 7380471, 16175372, 16402682, 8127489, 4389423, 12891860, 13119266, 5137369, 13704398, 5722165, 6015427, 14517560
      };
      // Seeds the text that E() returns until Y(string) replaces it.
      versionInfo.M("IPWorks OpenPGP 2022");
    }

    public static string E() {
      return versionInfo.F();
    }

    public static void Y(string value) {
      versionInfo.M(value);
    }

    /// <summary>
    /// Fills the list with i() only while its L() is 0. The JY.biq check runs on every call, so a
    /// list filled before JY.biq was set still gets V(JNP.Q, 4) applied later whenever wd(JNP.f)
    /// holds.
    /// </summary>
    public static byte[] H() {
      if (preferredSymmetric.L()==0)
        preferredSymmetric.E(i());
      if (JY.biq && preferredSymmetric.wd(JNP.f)) {
        preferredSymmetric.V(JNP.Q, 4);
      }
      return preferredSymmetric.t();
    }

    /// <summary>
    /// Calls H() first so the reported count reflects the lazily filled list rather than the empty
    /// initial one.
    /// </summary>
    public static int t() {
      H();
      return preferredSymmetric.L();
    }

    /// <summary>
    /// Default symmetric list: JNP.Q when JY.biq is set, otherwise JNP.f. mm returns its first
    /// element for an empty cipher name.
    /// </summary>
    public static byte[] i() {
      return JY.biq ? JNP.Q : JNP.f;
    }

    /// <summary>
    /// Same lazy pattern as H(): fill from X() while L() is 0, then, under JY.biq, apply V(JNP.u,
    /// 4) whenever wd(JNP.W) holds.
    /// </summary>
    public static byte[] C() {
      if (preferredHash.L()==0)
        preferredHash.E(X());
      if (JY.biq && preferredHash.wd(JNP.W)) {
        preferredHash.V(JNP.u, 4);
      }
      return preferredHash.t();
    }

    public static int w() {
      C();
      return preferredHash.L();
    }

    /// <summary>
    /// Default hash list: JNP.u when JY.biq is set, otherwise JNP.W. Yc returns its first element
    /// for an empty hash name.
    /// </summary>
    public static byte[] X() {
      return JY.biq ? JNP.u : JNP.W;
    }

    /// <summary>
    /// Unlike H() and C(), an empty list is filled with V(JNP.Y, 4) and there is no JY.biq
    /// adjustment.
    /// </summary>
    public static byte[] n() {
      if (preferredCompression.L()==0) {
        preferredCompression.V(JNP.Y, 4);
      }
      return preferredCompression.t();
    }

    public static int Y() {
      n();
      return preferredCompression.L();
    }

    public static bool S() {
      return restrictToFIPS;
    }

    public static void S(bool value) {
      restrictToFIPS = value;
    }

    public static bool R() {
      return useFIPSProvider;
    }

    public static void X(bool value) {
      useFIPSProvider = value;
    }

    /// <summary>
    /// Compares Input.L() with kjr * 2. With kjr at 4 the limit is 8, so an input whose L() is 11
    /// gets Input.wp(3), and one at 8 or less is left alone.
    /// </summary>
    public static void u(JoP Input) {
      int maxHistorySize=kjr * 2;
      if (Input.L() > maxHistorySize) {
        Input.wp(Input.L() - maxHistorySize);
      }
    }

    /// <summary>
    /// Scales by 86400, the seconds in a day; e.g. 30 gives 2592000. The product is formed in int
    /// before the cast to uint, so it stays in range only for inputs up to 24855.
    /// </summary>
    public static uint D(int sessionKeyLifetime) {
      return (uint)(sessionKeyLifetime * 86400);
    }

    /// <summary>
    /// Forwards to o with start 0 and the argument named StartIndex as the end; e.g. StartIndex 10
    /// leads to Algorithm.x(Data, 0, 10, false).
    /// </summary>
    public static void F(xe Algorithm, byte[] Data, int StartIndex) {
      o(Algorithm, Data, 0, StartIndex);
    }

    /// <summary>
    /// Does nothing for a null algorithm, null data, or an empty or reversed range. Otherwise it
    /// turns the bounds into an offset and a length; e.g. 4 and 10 become offset 4, length 6, with
    /// the final flag false.
    /// </summary>
    public static void o(xe Algorithm, byte[] Data, int StartIndex, int EndIndex) {
      if (Algorithm==null || Data==null)
        return;
      if (EndIndex <= StartIndex)
        return;
      Algorithm.x(Data, StartIndex, EndIndex-StartIndex, false);
    }

    /// <summary>
    /// Uses the same call with the final flag true. Null data becomes JY.bil with length 0, so x is
    /// still called once for null input; only a null algorithm skips the call.
    /// </summary>
    public static void t(xe Algorithm, byte[] Data, int EndIndex) {
      if (Algorithm==null)
        return;
      if (Data==null) {
        Data = JY.bil;
        EndIndex = 0;
      }
      Algorithm.x(Data, 0, EndIndex, true);
    }

    /// <summary>
    /// Hands Algorithm.P() to the output, as M does for a JoJ.
    /// </summary>
    public static void L(xe Algorithm, JoP Output) {
      Output.w(Algorithm.P());
    }

    public static void M(xe Algorithm, JoJ Output) {
      Output.g(Algorithm.P());
    }

    /// <summary>
    /// Creates a hash object for a code. Under restrictToFIPS or JY.biq only 2, 8, 9, 10 and 11
    /// pass, which mr names SHA1, SHA256, SHA384, SHA512 and SHA224; e.g. code 1 throws Jqo 126
    /// with "MD5 is not a FIPS compliant algorithm."
    /// </summary>
    public static xe P(int algorithm) {
      if ((restrictToFIPS || JY.biq) &&
          algorithm!=2 &&
          algorithm!=8 &&
          algorithm!=9 &&
          algorithm!=10 &&
          algorithm!=11) {
        JoP fipsErrorCreating=new JoP();
        fipsErrorCreating.M(mr(algorithm));
        fipsErrorCreating.j(" is not a FIPS compliant algorithm.");
        throw new Jqo(126, fipsErrorCreating.F());
      }

      try {
        xe result = new xe();
        // xe.M gets the mr name and 1 when JY.biq is set, else 0. A CryptographicException from it
        // is wrapped in Jqo; other exceptions pass through unchanged.
        result.M(mr(algorithm), JY.biq ? 1 : 0);
        return result;
      } catch (System.Security.Cryptography.CryptographicException e) {
        throw new Jqo(e);
      }
    }

    /// <summary>
    /// Wraps every exception from Algorithm.z() in Jqo, not only CryptographicException.
    /// </summary>
    public static xe B(xe Algorithm) {
      try {
        return Algorithm.z();
      }
      catch (System.Exception e) {
        throw new Jqo(e);
      }
    }

    /// <summary>
    /// Verifies an r, s signature against hashResult using the key type given by the runtime type
    /// of publicKeyParams. r and s are first concatenated as given, and the RSA branch uses that
    /// buffer directly; the DSA and ECDSA branches rebuild it with fixed-width fields. Size
    /// mismatches throw Jqo 120, gY keys throw Jqo 134, a CryptographicException during
    /// verification yields false, and an unrecognized parameter object yields false.
    /// </summary>
    public static bool a(object publicKeyParams, byte[] r, int r_len, byte[] s, int s_len, byte[] hashResult, int hashSize, string cipher) {
      JoP signature=new JoP();
      signature.B(r, r_len);
      signature.B(s, s_len);

      if (publicKeyParams is gY) {
        throw new Jqo(134, "Could not create asymmetric algorithm: \"ElGamal\" signature not supported.");
      }

      else if(publicKeyParams is System.Security.Cryptography.DSAParameters) {
        System.Security.Cryptography.DSAParameters publicParams=(System.Security.Cryptography.DSAParameters)publicKeyParams;
        // Q.Length in bytes sets the minimum hash size. A Q of 32 bytes with a 20-byte hash throws
        // and reports 256 bits. A Q of 20 bytes with a 32-byte hash sets hashSize to 20 and passes
        // the hash through JqY.S(hashResult, 0, 20).
        if (publicParams.Q.Length > hashSize) {
          throw new Jqo(120, "Incorrect hash size for DSA.  Requires a " + (publicParams.Q.Length * 8).ToString() + " bit or larger hash.");
        }
        else if (publicParams.Q.Length < hashSize) {
          hashSize = publicParams.Q.Length;
          hashResult = JqY.S(hashResult, 0, hashSize);
        }
        // After signature.H(), each loop adds '\0' while the field length plus signature.L() is
        // short of its target, so r ends at hashSize and s ends at hashSize * 2; e.g. with
        // hashSize 20 and a 19-byte r, one '\0' goes before r.
        signature.H();
        while (r_len+signature.L() < hashSize) signature.q('\0');
        signature.B(r, r_len);
        while (s_len+signature.L() < hashSize*2) signature.q('\0');
        signature.B(s, s_len);

        try {
          xe alg=new xe();
          alg.S(publicParams);
          bool retVal=false;
          retVal=alg.D(signature.t(), hashResult, cipher);
          return retVal;
        } catch (System.Security.Cryptography.CryptographicException) {
          return false;
        }

      }

      else if(publicKeyParams is dv) {
        dv publicParams=(dv)publicKeyParams;
        // Ye returns bits for the curve index, and dividing by 8 gives bytes, so curve 0 (256)
        // needs at least 32 bytes of hash. Indices other than 0, 1, 2, 3 and 10 make Ye throw Jqo
        // 144 before this check.
        int publicKeySize=Ye(publicParams.I) / 8;
        if (publicKeySize > hashSize) {
          throw new Jqo(120, "Incorrect hash size for ECDSA.  Requires a " + (publicKeySize * 8).ToString() + " bit or larger hash.");
        }

        signature.H();
        // Field width here comes from publicParams.C() instead of hashSize, and the hash itself is
        // passed at full length.
        int coordLength=publicParams.C();
        while (r_len+signature.L() < coordLength) signature.q('\0');
        signature.B(r, r_len);
        while (s_len+signature.L() < coordLength*2) signature.q('\0');
        signature.B(s, s_len);

        try {
          xe alg=new xe();
          alg.Y(publicParams);
          bool retVal=false;
          // nA() selects alg.u or alg.V; both take the hash first and the signature second.
          if (publicParams.nA()) {
            retVal = alg.u(hashResult, signature.t());
          } else {
            retVal = alg.V(hashResult, signature.t());
          }
          return retVal;
        } catch (System.Security.Cryptography.CryptographicException) {
          return false;
        }
      }

      else if(publicKeyParams is System.Security.Cryptography.RSAParameters) {
        // Uses the r-then-s buffer built at the top, with no padding.
        System.Security.Cryptography.RSAParameters publicParams=(System.Security.Cryptography.RSAParameters)publicKeyParams;
        try {
          xe alg=new xe();
          alg.M(publicParams);
          bool retVal=false;
          retVal=alg.i(signature.t(), hashResult, cipher);
          return retVal;
        } catch (System.Security.Cryptography.CryptographicException) {
          return false;
        }
      }
      else {
        return false;
      }
    }

    /// <summary>
    /// Signs hashResult with the key type given by the runtime type of privateKeyParams and appends
    /// the result to signature through w. Unlike a, an unrecognized key type throws Jqo 134 instead
    /// of returning false, and CryptographicException is not caught here.
    /// </summary>
    public static void S(object privateKeyParams, byte[] hashResult, int hashSize, string cipher, JoP signature) {
      if (privateKeyParams is gY) {
        throw new Jqo(134, "Could not create asymmetric algorithm: \"ElGamal\" signature not supported.");
      }

      else if(privateKeyParams is System.Security.Cryptography.DSAParameters) {
        System.Security.Cryptography.DSAParameters privateParams=(System.Security.Cryptography.DSAParameters)privateKeyParams;
        // Same Q.Length rule as in a: a hash shorter than Q throws Jqo 120, and a longer one is
        // cut to Q.Length through JqY.S before signing.
        if (privateParams.Q.Length > hashSize) {
          JoP err=new JoP();
          err.M("Incorrect hash size for DSA.  Requires a ");
          err.L(privateParams.Q.Length * 8);
          err.j(" bit or larger hash.");
          throw new Jqo(120, err.F());
        }
        else if (privateParams.Q.Length < hashSize) {
          hashResult = JqY.S(hashResult, 0, privateParams.Q.Length);
          hashSize = privateParams.Q.Length;
        }
        xe alg=new xe();
        alg.S(privateParams);
        signature.w(alg.f(hashResult, cipher));
      }

      else if(privateKeyParams is dv) {
        dv privateParams=(dv)privateKeyParams;
        // keySize is Ye's bit count divided by 8. The hash is cut to keySize only when nA() is
        // false, so a 64-byte hash on curve 0 stays 64 bytes on the nA() path but becomes 32 bytes
        // otherwise.
        int keySize=Ye(privateParams.I) / 8;
        if (keySize > hashSize) {
          JoP err=new JoP();
          err.n("Incorrect hash size for ECDSA.  Requires a %d bit or larger hash.", new object[]{keySize * 8});
          throw new Jqo(120, err.F());
        } else if(!privateParams.nA() && keySize < hashSize) {
          hashResult=JqY.S(hashResult, 0, keySize);
          hashSize=keySize;
        }

        xe alg=new xe();
        alg.Y(privateParams);
        // nA() selects alg.o or alg.q, matching the u and V choice made in verification.
        if (privateParams.nA()) {
          signature.w(alg.o(hashResult));
        } else {
          signature.w(alg.q(hashResult));
        }
      }

      else if(privateKeyParams is System.Security.Cryptography.RSAParameters) {
        System.Security.Cryptography.RSAParameters privateParams=(System.Security.Cryptography.RSAParameters)privateKeyParams;
        xe alg=new xe();
        alg.M(privateParams);
        signature.w(alg.n(hashResult, cipher));

      }
      else {
        throw new Jqo(134, "Unsupported asymmetric algorithm.");
      }
    }

    /// <summary>
    /// Picks a hash code for a key algorithm name. Only DSA (17), ECDSA (19) and EdDSA (22) can
    /// replace defaultHash; every other algorithm returns it unchanged.
    /// </summary>
    public static byte H(string keyAlgorithmName, int minHashSize, byte defaultHash) {
      byte useAlgorithm=1;
      try {
        // An unknown name makes YZ throw, which is swallowed, and useAlgorithm stays 1. An empty
        // name also yields 1 from YZ, so both reach the default branch.
        useAlgorithm = YZ(keyAlgorithmName);
      }
      catch (Jqo) {}

      switch (useAlgorithm) {
      case 17:
      case 19:
      case 22: {
        // Tries defaultHash first, then 2, 11, 8, 9 and 10 in rising mO size (160, 224, 256, 384,
        // 512). With minHashSize 256 and default 2, this returns 8. If none is large enough,
        // defaultHash is returned anyway, and a defaultHash that mO does not know throws Jqo 126.
        if (mO(defaultHash) >= minHashSize) {
          return defaultHash;
        } else if (mO(2) >= minHashSize) {
          return 2;
        } else if (mO(11) >= minHashSize) {
          return 11;
        } else if (mO(8) >= minHashSize) {
          return 8;
        } else if (mO(9) >= minHashSize) {
          return 9;
        } else if (mO(10) >= minHashSize) {
          return 10;
        } else  return defaultHash;
      }

      default: {
        return defaultHash;
      }
      }
    }

    /// <summary>
    /// Creates a symmetric cipher object for a code with the given key, IV, direction, mode and
    /// padding. Under restrictToFIPS or JY.biq only 7, 8, 9 and 2 pass; others throw Jqo 125 named
    /// through mW, e.g. 10 gives "Twofish is not a FIPS compliant algorithm."
    /// </summary>
    public static xe v(int algorithm, byte[] key, byte[] iv, bool encrypt, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) {
      if ((restrictToFIPS || JY.biq) &&
          algorithm!=7 &&
          algorithm!=8 &&
          algorithm!=9 &&
          algorithm!=2) {
        JoP fipsErrorComputing=new JoP();
        fipsErrorComputing.M(mW(algorithm));
        fipsErrorComputing.j(" is not a FIPS compliant algorithm.");
        throw new Jqo(125, fipsErrorComputing.F());
      }

      try {
        xe result = new xe();
        int Flags = 0;
        // Flag 1 applies only to the AES codes and only when useFIPSProvider is on; TripleDES (2)
        // gets flag 0 even then.
        if (useFIPSProvider &&
            (algorithm==7 ||
             algorithm==8 ||
             algorithm==9)) {
          Flags = 1; // FIPS
        }
        // mG gives the same name for 7, 8 and 9, so the name alone does not tell these codes
        // apart. A CryptographicException is wrapped in Jqo.
        result.s(mG(algorithm), key, iv, encrypt, mode, padding, Flags, "");
        return result;
      } catch (System.Security.Cryptography.CryptographicException e) {
        throw new Jqo(e);
      }
    }

    /// <summary>
    /// Passes the mG name to xe.Jd, so codes 7, 8 and 9 give the same result.
    /// </summary>
    public static int a(int algorithm) {
      return xe.Jd(mG(algorithm));
    }

    /// <summary>
    /// Creates key parameters for a public-key code. RSA codes 1 to 3 (YN) use xe.L(keylength), 17
    /// uses xe.C(keylength), 16 uses a gu from dL.t("ElGamal") with KeySize set, and 18, 19 and 22
    /// pass only curveIndex to xe.a. Any other code, including 255, throws Jqo 109.
    /// </summary>
    public static object L(int algorithm, int keylength, int curveIndex) {
      object algoParams=null;
      if (YN(algorithm)) {
        algoParams=xe.L(keylength);
      }

      else if (algorithm == 17) {
        algoParams=xe.C(keylength);
      }

      else if (algorithm == 16) {
        // Of the branches here, only ElGamal is checked against restrictToFIPS and JY.biq; it
        // throws Jqo 109 before the provider is created.
        if (restrictToFIPS || JY.biq) {
          throw new Jqo(109, "ElGamal is not a FIPS compliant algorithm.");
        }
        gu elGamalProvider=(gu)dL.t("ElGamal");
        elGamalProvider.KeySize = keylength;
        algoParams=elGamalProvider.Qy(true);
      }

      else if (algorithm == 18 || algorithm == 19 || algorithm == 22) {

        algoParams=xe.a(curveIndex);
      }
      else {
        JoP unknownPublicKeyAlgoError=new JoP();
        unknownPublicKeyAlgoError.M("Unsupported public key algorithm: ");
        unknownPublicKeyAlgoError.L(algorithm);
        unknownPublicKeyAlgoError.j(".");
        throw new Jqo(109, unknownPublicKeyAlgoError.F());
      }

      return algoParams;
    }

    public static byte[] t(L r) {
      return dL.rG(r);
    }

    /// <summary>
    /// Appends xe.JP(valueLen) to a JoJ; R does the same for a JoP.
    /// </summary>
    public static void H(JoJ Output, int valueLen) {
      Output.g(xe.JP(valueLen));
    }

    public static void R(JoP Output, int valueLen) {
      Output.w(xe.JP(valueLen));
    }

    /// <summary>
    /// Removes the 0x40 prefix byte, so a 33-byte point gives 32 bytes. Any other first byte throws
    /// Jqo 109, and an empty array fails at point[0] with IndexOutOfRangeException.
    /// </summary>
    public static byte[] L(byte[] point) {
      if (point[0] != 0x40) {
        throw new Jqo(109, "Unsupported EdDSA point format.");
      }
      return JqY.S(point, 1, point.Length - 1);
    }

    /// <summary>
    /// Inverse of L(byte[]): prepends 0x40, so a 32-byte key becomes a 33-byte point.
    /// </summary>
    public static byte[] F(byte[] rawKey) {
      byte[] point = new byte[rawKey.Length + 1];
      point[0] = 0x40;
      Array.Copy(rawKey, 0, point, 1, rawKey.Length);
      return point;
    }

    /// <summary>
    /// Converts the value from NC.g() to seconds through SecondsFromTime.
    /// </summary>
    public static long q() {
      return SecondsFromTime(NC.g());
    }

    /// <summary>
    /// Adds each byte as an unsigned value and keeps the sum mod 65536; e.g. 0xFF and 0x02 sum to
    /// 257. Null data or length 0 gives a zero sum.
    /// </summary>
    public static void g(byte[] data, int length, JoP output) {
      int checksum = 0;
      for (int x = 0; data!=null && x < length; x++) {
        checksum = checksum + (data[x] & 0xFF);
        checksum = checksum % 65536;
      }
      // Writes the high byte first, then the low byte, so 257 becomes 0x01, 0x01.
      output.S((byte)((checksum & 0xFF00) >> 8));
      output.S((byte)(checksum & 0x00FF));
    }

    /// <summary>
    /// Tests the user ID against the pattern compiled in the static constructor.
    /// </summary>
    public static bool Yv(string userId) {
      return UserIdPattern.E(userId);
    }

    /// <summary>
    /// Both conversions go through Jog. This one feeds q(long, string, JoP), and SecondsFromTime
    /// feeds q().
    /// </summary>
    private static NC TimeFromSeconds(long secondsSince1970) {
      return new NC(new DateTime(Jog.i(secondsSince1970)));
    }

    private static long SecondsFromTime(NC d) {
      return Jog.n(d.P().Ticks);
    }

    /// <summary>
    /// Null counts as length 0.
    /// </summary>
    public static int YJ(byte[] data) {
      return data==null ? 0 : data.Length;
    }

    /// <summary>
    /// True when the high bit 0x80 is clear; e.g. 0x7F gives true and 0x99 gives false.
    /// </summary>
    public static bool YO(byte header) {
      return ((header & 0x80) == 0);
    }

    /// <summary>
    /// Follows the OpenPGP header layout. With bit 6 set, the tag is the low six bits, so 0xC2
    /// gives 2. Otherwise it is bits 2 to 5, so 0x99 gives (0x99 &amp; 0x3C) &gt;&gt; 2 = 6.
    /// </summary>
    public static int Yr(byte tag) {

      bool newTag = Jx(tag, 6);
      if (newTag) {
        return tag & 0x3F;
      }
      else {
        return (tag & 0x3C) >> 2;
      }
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="Jiu.IsAbsoluteFileSpec"]/*'/>
    public static bool E(string dir, string x, string y) {
      // True for an empty dir or for one YK accepts.
      if (YD(dir)) return true;
      else return YK(dir);
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="Jiu.BuildFileName"]/*'/>
    public static void o(string dir, string misc, JoP full) {
      // Has three outcomes. An empty dir gives misc alone. A dir that YK accepts gives misc alone
      // when YQ(misc) holds, otherwise dir and misc joined through w. Any other dir is written
      // alone, and misc is not used.
      if (YD(dir)) {
        full.M(misc);
      } else if (YK(dir)) {
        if (YQ(misc)) {
          full.M(misc);
        } else {
          w(dir, misc, full);
        }
      } else {
        full.M(dir);
      }
    }

    /// <summary>
    /// Empty input gives false. Otherwise it returns true when wL matches a backslash or a slash,
    /// or when wn(':') is 1.
    /// </summary>
    public static bool YQ(string dirorfile) {
      JoP dir=new JoP();
      dir.M(dirorfile);
      if (dir.L() == 0) return false;
      else if (dir.wL("\\") || dir.wL("/")) return true;
      else if (dir.wn(':')==1) return true;
      return false;
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="Jiu.IsShortFilename"]/*'/>
    public static bool YK(string name) {
      return (new Jox(name).fh());
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="Jiu.IsDirSpec"]/*'/>
    public static bool YS(string directory) {
      return (new Jox(directory).j());
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="Jiu.DeleteTemporaryFile"]/*'/>
    public static void YW(string path) {
      // The existence check makes a missing file a no-op; File.Delete errors such as a file in use
      // still propagate.
      if (System.IO.File.Exists(path)) {
        System.IO.File.Delete(path);
      }
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="Jiu.AddDirSep"]/*'/>
    public static void C(string dir, JoP sb) {
      // An empty dir returns early, so a separator never appears on its own. Otherwise
      // DefaultDirSep is added only when ww matches neither separator, so an existing trailing one
      // is not doubled.
      sb.M(dir);
      if (sb.L() == 0) return;
      if (!sb.ww("\\") && !sb.ww("/")) {
        sb.q(DefaultDirSep);
      }
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="Jiu.BuildFileName"]/*'/>
    public static void w(string dir, string filename, JoP sb) {
      // Calls sb.H() first, then C(dir, sb), then j(filename), in that order.
      sb.H();
      C(dir, sb);
      sb.j(filename);
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="Jiu.GetFileAsBytes"]/*'/>
    public static void D(string filename, JoP data) {
      // Reads 4096-byte chunks until Wd returns 0 or less, and passes each count to data.B so that
      // only filled bytes are taken. IOException becomes Jqo 115 with Jqo.B's text, while other
      // exceptions pass through. The finally block calls QN on an opened stream and ignores an
      // IOException from it, so a close failure never replaces the read error.
      int count = 0;
      byte[] inputBuffer = new byte[4096];
      Jaw s = null;
      try {
        s = new Jaw(filename);
        while ((count = s.Wd(inputBuffer)) > 0) {
          data.B(inputBuffer, count);
        }
      } catch (IOException ex) {
        throw new Jqo(115, "Read key file error: " + Jqo.B(ex));
      } finally {
        if (s != null) {
          try {
            s.QN();
          } catch (IOException) {}
        }
      }
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="Jiu.GetFileAsBytesAsync"]/*'/>
    public static async Task q(string filename, JoP data) {
      // Same chunked loop and error handling as D(string, JoP), with the read awaited through WG.
      int count=0;
      byte[] inputBuffer=new byte[4096];
      Jaw s=null;
      try {
        s = new Jaw(filename);
        while ((count=(await s.WG(inputBuffer))) > 0) {
          data.B(inputBuffer, count);
        }
      } catch (IOException ex) {
        throw new Jqo(115, "Read key file error: " + Jqo.B(ex));
      } finally {
        if (s != null) {
          try {
            s.QN();
          } catch (IOException) {}
        }
      }
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="Jiu.PutFileFromBytesAsync"]/*'/>
    public static async Task V(string filename, byte[] data, int length) {
      // Writes the first length bytes of data. No IOException from opening or writing is
      // translated here; only an IOException from QN in the finally block is ignored.
      Jad s=null;
      try {
        s = new Jad(filename);
        await s.Al(data, 0, length);
      } finally {
        if (s != null) {
          try {
            s.QN();
          } catch (IOException) {}
        }
      }
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="Jiu.CopyBinaryFileAsync"]/*'/>
    public static async Task E(string source, string dest) {
      // Reads the whole source into memory before opening the destination, so the copy holds the
      // complete file in one buffer.
      JoP buf=new JoP();
      await q(source, buf);
      await V(dest, buf.t(), buf.L());
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="Jiu.CreateMissingDirFromPath"]/*'/>
    public static void YG(string path) {
      // Acts only when Jox(path).j() is false, creating the directory named by fv().
      // CreateDirectory is a no-op for an existing directory. Any failure from fv, GetFullPath or
      // CreateDirectory becomes Jqo 116 naming the path.
      bool isDir=(new Jox(path)).j();
      if (!isDir) {
        try {
          string parentDir=(new Jox(path)).fv();
          System.IO.Directory.CreateDirectory(System.IO.Path.GetFullPath(parentDir));
        } catch (System.Exception) {
          throw new Jqo(116, "Cannot create directory " + path);
        }
      }
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="Jiu.GetFileLength"]/*'/>
    public static int YX(string filename) {
      // Returns the length of the string itself, 0 for null or empty; no file is opened.
      if (YD(filename)) return 0;
      else return filename.Length;
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="Jiu.TrimString"]/*'/>
    public static void Yu(JoP data) {
      // The first loop tests wL and calls wp(1); the second tests ww and calls F(0, L()-1). Each
      // loop repeats until its test fails, so runs of mixed \r and \n are consumed while inner
      // line breaks stay.
      while(data.wL("\r") || data.wL("\n")) {
        data.wp(1);
      }
      while(data.ww("\r") || data.ww("\n")){
        data.F(0, data.L()-1);
      }
    }

    /// <summary>
    /// Turns each bare LF into CRLF and copies every other byte unchanged, each byte cast to char;
    /// e.g. "a\nb\r\nc" becomes "a\r\nb\r\nc".
    /// </summary>
    public static void D(byte[] Data, int Len, JoP Output) {
      char ch = (char)0;
      int i = 0;
      while (i < Len) {
        ch = (char)Data[i];
        if (ch == '\n') {
          // At index 0 there is no previous byte to inspect, so a leading LF always gets a CR.
          if (i == 0) {
            Output.q('\r');
          } else if (Data[i - 1] != '\r') {
            Output.q('\r');
          }
        }
        Output.q(ch);
        i++;
      }
    }

    public static void o(JoP Input, JoP Output) {
      // Processes the whole buffer in cleartext mode with no carried line, so the last
      // unterminated line is trimmed and written.
      j(Input.t(), Input.L(), true, Output, null);
    }

    /// <summary>
    /// Removes spaces and tabs at the end of every line and keeps each CR and LF. In cleartext mode
    /// the final unterminated line is trimmed and written. Otherwise it is stored in partialLine
    /// and put in front of the next call's data, so whitespace split across buffers is judged only
    /// once its line is complete.
    /// </summary>
    public static void j(byte[] Data, int Len, bool isCleartextData, JoP Output, JoP partialLine) {
      char ch = (char)0;
      int lineStart=0;
      int tmpLineEnd=0;
      byte[] temp=null;
      // Puts the carried tail in front of the new data; e.g. a carried "ab " and new data " \r\n"
      // become "ab  \r\n" with Len 6.
      if (partialLine != null && partialLine.L() > 0) {
        temp = new byte[Len];
        Array.Copy(Data, 0, temp, 0, Len);
        Len += partialLine.L();
        Data = new byte[Len];
        Array.Copy(partialLine.t(), 0, Data, 0, partialLine.L());
        Array.Copy(temp, 0, Data, partialLine.L(), temp.Length);
      }

      // tmpLineEnd holds the index after the last byte that is neither space nor tab. It is not
      // reset at a break, so a line of only blanks leaves it at or below lineStart and writes
      // nothing but the break.
      for (int i = 0; i < Len; i++) {
        ch = (char)Data[i];
        if (ch == '\r' || ch == '\n') {
          // For "ab  \r\n": at the CR (i = 4), tmpLineEnd is 2, so "ab" and then the CR go out; at
          // the LF, tmpLineEnd 2 is below lineStart 5, so only the LF goes out.
          if (tmpLineEnd > lineStart) {
            temp = new byte[tmpLineEnd - lineStart];
            Array.Copy(Data, lineStart, temp, 0, temp.Length);
            Output.w(temp);
          }
          Output.q(ch);
          lineStart = i + 1;
        } else if (ch != ' ' && ch != '\t') {
          tmpLineEnd = i+1;
        }
      }
      // Handles the bytes after the last CR or LF, if any remain.
      if (lineStart < Len) {
        temp = new byte[Len - lineStart];
        Array.Copy(Data, lineStart, temp, 0, temp.Length);
        if (isCleartextData) {
          // Scans back over trailing spaces and tabs; a tail of only blanks writes zero bytes.
          int i = temp.Length - 1;
          while (i >= 0 && (temp[i] == ' ' || temp[i] == '\t')) i--;
          Output.B(temp, i + 1);
        }
        else if (partialLine != null) {
          // Stored for the next call, where the prepend step at the top picks it up.
          partialLine.E(temp);
        }
      }
      else if (partialLine != null) {
        // The input ended on a line break, so nothing is carried, and partialLine is reset with
        // H().
        partialLine.H();
      }
    }

    public static bool YD(string filename) {
      // Null-or-empty test shared by the parsers and the path helpers.
      return (filename==null || filename.Length == 0);
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="Jiu.PrefixErrorString"]/*'/>
    public static string n(int e, string extraMessage) {
      // Codes without a message give an empty prefix, so the result then starts with a space.
      return YP(e) + " " + extraMessage;
    }

    public static string YP(int ErrorCode) {
      // Codes thrown in this class that have no case, such as 109, 115, 116, 125, 126, 134 and
      // 144, give an empty string.
      switch (ErrorCode) {
      case 105: {
        return "Cannot decode PGP Packet.";
      }
      case 106: {
        return "Cannot encode PGP Packet.";
      }
      case 107: {
        return "Unknown PGP Packet tag.";
      }
      case 112: {
        return "Feature not supported.";
      }
      case 113: {
        return "Secret data was not encrypted.";
      }
      case 101: {
        return "Cannot decode ASCII Armor data.";
      }
      case 102: {
        return "Unknown ASCII Armor data type.";
      }
      case 103: {
        return "Checksum failed.";
      }
      case 104: {
        return "Unknown ASCII Armor header.";
      }
      case 114: {
        return "Cannot find the key.";
      }
      case 121: {
        return "Invalid UserId.";
      }
      case 122: {
        return "Invalid passphrase.";
      }
      case 123: {
        return "Data encryption failed.";
      }
      case 120: {
        return "Cannot create signature.";
      }
      case 128: {
        return "Invalid key usage.";
      }
      case 129: {
        return "Component is busy.";
      }
      case 111: {
        return "Internal error.";
      }
      case 131: {
        return "Data is not compressed.";
      }
      case 141: {
        return "No input data.";
      }
      case 130: {
        return "Cannot decrypt data.";
      }
      case 147: {
        return "Cannot decode kbx keyring.";
      }
      default: {
        return "";
      }
      }
    }

    public static void k(JoP Output, long data, int valueLen) {
      // Allocates exactly valueLen bytes, lets JqY.xO fill them from data, then appends them.
      byte[] value = new byte[valueLen];
      JqY.xO(data, value, 0, valueLen);
      Output.w(value);
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="JI.PositiveFromByteArray"]/*' />
    public static int n(byte[] Data, int index, int widthInBytes) {
      return JqY.L(Data, index, widthInBytes);
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="JI.BytesToString"]/*' />
    public static void B(JoP Output, byte[] Val, int start, int len) {
      Output.j(JqY.UY(Val, start, len));
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="JI.StringToBytes"]/*' />
    public static void Jb(JoP Output, string Val) {
      Output.w(JqY.Up(Val));
    }

    public static void JJ(string fpath, JoP Output) {
      // Path.GetFileName keeps the part after the last directory separator, so "keys/a.asc" gives
      // "a.asc", and a path ending in a separator gives an empty string.
      Output.M(System.IO.Path.GetFileName(fpath));
    }

    public static bool Jx(byte ch, int bit) {
      // Tests one bit by position; e.g. Jx(0xC2, 6) is true because 0x40 is set.
      return (ch & (1 << bit)) != 0;
    }

    public static void Y(byte[] src, int src_offset, byte[] dest, int dest_offset, int len) {
      Jq.W(src, src_offset, dest, dest_offset, len);
    }

    public static int JU(int n1, int n2) {
      // Returns the smaller of the two values; ties return n2.
      return n1 < n2 ? n1 : n2;
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="JI.getKeySize"]/*' />
    public static int YB(int sklCipherCode) {
      // Key size in bits for each symmetric code as named by mW; e.g. 2 (TripleDES) gives 192 and
      // 10 (Twofish) gives 256. Code 0 and unknown codes give 0.
      switch (sklCipherCode) {
      case 0: {
        return 0;
      }
      case 1: {
        return 128;
      }
      case 2: {
        return 192;
      }
      case 3: {
        return 128;
      }
      case 4: {
        return 128;
      }
      case 7: {
        return 128;
      }
      case 8: {
        return 192;
      }
      case 9: {
        return 256;
      }
      case 10: {
        return 256;
      }
      default: {
        return 0;
      }
      }
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="JI.Contains"]/*' />
    public static bool Js(byte[] List, byte Value) {
      // A null or empty list gives false; otherwise a linear scan stops at the first match.
      if (List == null || List.Length == 0)
        return false;

      for (int i = 0; i < List.Length; i++) {
        if (List[i] == Value) return true;
      }
      return false;
    }

    public static bool Ya(char theChar) {
      // Covers ASCII only, so letters outside a-z and A-Z, such as 'é', return false.
      if (theChar >= 'a' && theChar <= 'z') return true;
      else if (theChar >= 'A' && theChar <= 'Z') return true;
      else if (theChar >= '0' && theChar <= '9') return true;
      else return false;
    }

    public static int Yh(byte[] oid) {
      // Compares oid with nine JNP constants in turn and returns the index of the first match, or
      // -1 when none match. The numbering is the one mv, mY and Yt use.
      if (JqY.Qr(JNP.D, oid)) {
        return 0;
      } else if (JqY.Qr(JNP.K, oid)) {
        return 1;
      } else if (JqY.Qr(JNP.o, oid)) {
        return 2;
      } else if (JqY.Qr(JNP.r, oid)) {
        return 3;
      } else if (JqY.Qr(JNP.a, oid)) {
        return 5;
      } else if (JqY.Qr(JNP.I, oid)) {
        return 10;
      } else if (JqY.Qr(JNP.M, oid)) {
        return 14;
      } else if (JqY.Qr(JNP.V, oid)) {
        return 16;
      } else if (JqY.Qr(JNP.l, oid)) {
        return 17;
      }
      return -1;
    }

    /// <summary>
    /// Maps a curve index to its OID, the reverse of Yh. An unknown index throws.
    /// </summary>
    public static byte[] Yt(int curveIndex) {
      if (curveIndex == 0) {
        return JNP.D;
      } else if (curveIndex == 1) {
        return JNP.K;
      } else if (curveIndex == 2) {
        return JNP.o;
      } else if (curveIndex == 3) {
        return JNP.r;
      } else if (curveIndex == 5) {
        return JNP.a;
      } else if (curveIndex == 10) {
        return JNP.I;
      } else if (curveIndex == 14) {
        return JNP.M;
      } else if (curveIndex == 16) {
        return JNP.V;
      } else if (curveIndex == 17) {
        return JNP.l;
      } else {
        throw new Jqo(144, "Unknown ecc algorithm: " + curveIndex + ".");
      }
    }

    public static int Ye(int curveIndex) {
      // Gives bit sizes only for indices 0, 1, 2, 3 and 10. Any other index, such as 5, 14, 16 or
      // 17, throws Jqo 144, which a and S hit before comparing hash sizes.
      if (curveIndex == 0) return 256;
      else if (curveIndex == 1) return 384;
      else if (curveIndex == 2) return 512;
      else if (curveIndex == 3) return 256;
      else if (curveIndex == 10) return 256;
      else throw new Jqo(144, "Unknown algorithm: " + curveIndex + ".");
    }

    public static string YI(int signatureType) {
      // Text for OpenPGP signature type values; an unknown value returns a fixed string instead of
      // throwing.
      switch (signatureType) {
        case 0: {
          return "Signature of a binary document";
        }
        case 1: {
          return "Signature of a canonical text document";
        }
        case 2: {
          return "Standalone signature";
        }
        case 16: {
          return "Generic certification of a User ID and Public-Key packet";
        }
        case 17: {
          return "Persona certification of a User ID and Public-Key packet";
        }
        case 18: {
          return "Casual certification of a User ID and Public-Key packet";
        }
        case 19: {
          return "Positive certification of a User ID and Public-Key packet";
        }
        case 24: {
          return "Subkey Binding Signature";
        }
        case 25: {
          return "Primary Key Binding Signature";
        }
        case 31: {
          return "Signature directly on a key";
        }
        case 32: {
          return "Key revocation signature";
        }
        case 40: {
          return "Subkey revocation signature";
        }
        case 48: {
          return "Certification revocation signature";
        }
        case 64: {
          return "Timestamp signature";
        }
        case 80: {
          return "Third-Party Confirmation signature";
        }
        default: {
          return "Unsupported Signature Type!!!";
        }
      }
    }

    public static string YL(int packetTag) {
      // Text for OpenPGP packet tags, the values Yr extracts from a header byte; unknown tags
      // return a fixed string.
      switch (packetTag) {
        case 1: {
          return "Public-Key Encrypted Session Key Packet";
        }
        case 2: {
          return "Signature Packet";
        }
        case 3: {
          return "Symmetric-Key Encrypted Session Key Packet";
        }
        case 4: {
          return "One-Pass Signature Packet";
        }
        case 5: {
          return "Secret-Key Packet";
        }
        case 6: {
          return "Public-Key Packet";
        }
        case 7: {
          return "Secret-Subkey Packet";
        }
        case 8: {
          return "Compressed Data Packet";
        }
        case 9: {
          return "Symmetrically Encrypted Data Packet";
        }
        case 10: {
          return "Marker Packet (Obsolete Literal Packet)";
        }
        case 11: {
          return "Literal Data Packet";
        }
        case 12: {
          return "Trust Packet";
        }
        case 13: {
          return "User ID Packet";
        }
        case 14: {
          return "Public-Subkey Packet";
        }
        case 17: {
          return "User Attribute Packet";
        }
        case 18: {
          return "Symmetrically Encrypted Integrity Protected Data Packet";
        }
        case 19: {
          return "Modification Detection Code Packet";
        }
        default: {
          return "UNKNOWN Packet!!!";
        }
      }
    }

    public static string YF(int subpacketType) {
      // Text for signature subpacket types; unknown types return a fixed string.
      switch (subpacketType) {
        case 2: {
          return "Signature Creation Time";
        }
        case 3: {
          return "Signature Expiration Time";
        }
        case 4: {
          return "Exportable Certification";
        }
        case 5: {
          return "Trust Signature";
        }
        case 6: {
          return "Regular Expression";
        }
        case 7: {
          return "Revocable";
        }
        case 9: {
          return "Key Expiration Time";
        }
        case 10: {
          return "Placeholder for backward compatibility";
        }
        case 11: {
          return "Preferred Symmetric Algorithms";
        }
        case 12: {
          return "Revocation Key";
        }
        case 16: {
          return "Issuer";
        }
        case 20: {
          return "Notation Data";
        }
        case 21: {
          return "Preferred Hash Algorithms";
        }
        case 22: {
          return "Preferred Compression Algorithms";
        }
        case 23: {
          return "Key Server Preferences";
        }
        case 24: {
          return "Preferred Key Server";
        }
        case 25: {
          return "Primary User ID";
        }
        case 26: {
          return "Policy URI";
        }
        case 27: {
          return "Key Flags";
        }
        case 28: {
          return "Signer's User ID";
        }
        case 29: {
          return "Reason for Revocation";
        }
        case 30: {
          return "Features";
        }
        case 31: {
          return "Signature Target";
        }
        case 32: {
          return "Embedded Signature";
        }
        case 33: {
          return "Issuer Fingerprint";
        }
        default: {
          return "UNKNOWN Subpacket!!!";
        }
      }
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="JI.getHashFromName"]/*' />
    public static byte Yc(string hashName) {
      // An empty name gives X()[0], the first default hash. Otherwise z compares temp, after
      // temp.o(), with upper-case names, and the results are the codes mr names; e.g. "SHA256"
      // gives 8. An unknown name throws Jqo 126.
      if (YD(hashName)) return X()[0];
      JoP temp=new JoP();
      temp.M(hashName);
      temp.o();
      if (temp.z("MD5"))
          return 1;
      else if (temp.z("SHA1"))
          return 2;
      else if (temp.z("RIPEMD160"))
          return 3;
      else if (temp.z("SHA256"))
          return 8;
      else if (temp.z("SHA384"))
          return 9;
      else if (temp.z("SHA512"))
          return 10;
      else if (temp.z("SHA224"))
          return 11;
      else {
        throw new Jqo(126, "Unknown hash: " + hashName + ".");
      }
    }

    public static bool YN(int publicAlgoCode) {
      // True only for 1, 2 and 3, the RSA codes mQ names; 255 (RSA-Legacy) is not included.
      switch (publicAlgoCode) {
      case 1:
      case 2:
      case 3: {
        return true;
      }
      default: {
        return false;
      }
      }
    }

    public static byte YZ(string publicKeyAlgoName) {
      // An empty name gives 1. Matching runs after temp.o() against upper-case names, including
      // the spaced forms "RSA ENCRYPT-ONLY" and "RSA SIGN-ONLY". An unknown name throws Jqo 109,
      // which H(string, int, byte) catches.
      if (YD(publicKeyAlgoName)) return 1;
      JoP temp=new JoP();
      temp.M(publicKeyAlgoName);
      temp.o();
      if (temp.z("RSA"))
           return 1;
      else if (temp.z("RSA-LEGACY"))
           return 255;
      else if (temp.z("RSA ENCRYPT-ONLY"))
           return 2;
      else if (temp.z("RSA SIGN-ONLY"))
           return 3;
      else if (temp.z("ELGAMAL"))
           return 16;
      else if (temp.z("DSA"))
           return 17;
      else if (temp.z("ECDH"))
           return 18;
      else if (temp.z("ECDSA"))
           return 19;
      else if (temp.z("EDDSA"))
           return 22;
      else {
        throw new Jqo(109, "Unknown public-key algorithm: " + publicKeyAlgoName + ".");
      }
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="JI.overrideAlgos"]/*' />
    public static byte X(byte Akb, string Alg, int usage) {
      // In usage, 0x02 counts as sign, 0x20 as authenticate, and 0x04 or 0x08 as encrypt.
      bool sign = (usage & 0x02) != 0;
      bool authenticate = (usage & 0x20) != 0;
      bool encrypt = ((usage & 0x0C) != 0 ||
                      (usage & 0x04) != 0 ||
                      (usage & 0x08) != 0   );

      // Without a name, the code comes from Akb and usage. Sign-or-auth combined with encrypt
      // forces 1, and RSA codes stay 1. DSA (17) stays 17 for signing, otherwise becomes 1 under
      // JY.biq or 16 without it. ECDSA and EdDSA become 18 when encrypting. Any other Akb reaches
      // YZ with the empty name, gets 1 and passes n.
      if(YD(Alg)) {
        if((sign || authenticate) && encrypt) return 1;
        if (YN(Akb)) {
          return 1;
        }
        if (Akb == 17) {
          if (authenticate || sign) {
            return 17;
          }
          if (JY.biq) {
            return 1;
          }
          return 16;
        }
        if(Akb == 19 || Akb == 22) {
          if(encrypt) {
            return 18;
          }
          return Akb;
        }
      }
      // A named algorithm is parsed by YZ, which throws Jqo 109 for unknown names, then checked by
      // n with flags 0; e.g. "DSA" with usage 0x04 fails because 17 cannot encrypt, and Jqo 144 is
      // thrown.
      byte defaultCipher=YZ(Alg);
      if(!n(defaultCipher, 0, encrypt, sign || authenticate)) {
        JoP err=new JoP();
        err.M("Provided subkey options are incompatible: Usage - 0x%02X, Algorithm - %s", new object[]{usage, Alg});
        throw new Jqo(144, err.F());
      }
      return defaultCipher;
    }

    public static bool n(int Akb, int flags, bool encrypt, bool signOrAuth) {
      // When flags is above 0, the flag bits alone decide: encryption needs 0x04 or 0x08, and
      // signing or authentication needs 0x02.
      if(flags>0) {
        if(encrypt && ((flags & 0x04)==0) && ((flags & 0x08)==0)) {
          return false;
        }
        else if(signOrAuth && ((flags & 0x02)==0)) {
          return false;
        }
      }
      else {
        // With flags 0 the code decides: 17, 3, 19 and 22 cannot encrypt, and 16, 2 and 18 cannot
        // sign or authenticate. Everything else, including 1 and 255, passes.
        if(encrypt && (Akb==17 || Akb==3 ||
            Akb==19 || Akb==22)) {
          return false;
        }
        else if(signOrAuth && (Akb==16 ||
            Akb==2 || Akb==18)) {
          return false;
        }
      }

      return true;
    }

    public static bool JL(int Akb, int curveIndex) {
      // Allowed curve indices per algorithm: 19 takes 0, 1, 2 and 10; 22 takes 3 and 4; 18 takes
      // 5, 6, 0, 1, 2 and 10. Any other algorithm code is false for every curve.
      if (Akb == 19) {
        if (curveIndex==0 ||
            curveIndex==1 ||
            curveIndex==2 ||
            curveIndex==10) {
          return true;
        }
      }
      else if (Akb == 22) {
        if (curveIndex==3 || curveIndex==4) {
          return true;
        }
      }
      else if (Akb == 18) {
        if(curveIndex==5 ||
           curveIndex==6 ||
           curveIndex==0 ||
           curveIndex==1 ||
           curveIndex==2 ||
           curveIndex==10) {
          return true;
        }
      }

      return false;
    }

    public static int t(byte Akb, string keyCurve, string Alg, string Crv) {
      // Resolves a curve index in priority order: an explicit Crv first, then a named Alg, then
      // the key's Akb. E.g. Crv "secp384r1" with Alg "ECDSA" gives 1, Crv "ed25519" with Alg
      // "ECDSA" throws Jqo 144, and no Crv with Alg "EdDSA" gives 3.
      int curveIndex=-1;
      // A Crv given without Alg skips the JL check, so any name mv knows is accepted.
      if (!YD(Crv)) {
        curveIndex=mv(Crv);
        if (!YD(Alg) && !JL(YZ(Alg), curveIndex)) {
          curveIndex=-1;
        }
      } else if (!YD(Alg)) {
        // ECDH takes keyCurve or defaults to 0. Any named algorithm other than 19, 22 and 18
        // leaves curveIndex at -1 and ends in the Jqo 144 throw below.
        byte Alg1 = YZ(Alg);
        if (Alg1 == 19) {
          return 0;
        }
        if (Alg1 == 22) {
          return 3;
        }
        if (Alg1 == 18) {
          if (YD(keyCurve)) return 0;
          curveIndex=mv(keyCurve);
        }
      } else {
        // With neither Crv nor Alg, ECDSA keys default to 0 and EdDSA keys to 5; other keys get 0
        // without keyCurve being read.
        if (Akb == 19) {
          if (YD(keyCurve)) return 0;
          curveIndex=mv(keyCurve);
        } else if (Akb == 22) {
          if (YD(keyCurve)) return 5;
          curveIndex=mv(keyCurve);
        } else {
          return  0; // Algorithm doesn't have to be ECC and preferred curve not specified
        }
      }
      // Reached with -1 after an unknown curve name or a JL mismatch.
      if (curveIndex == -1) {
        JoP err=new JoP();
        err.M("Provided subkey options are incompatible: Algorithm - %s, Curve - %s", new object[]{Alg, Crv});
        throw new Jqo(144, err.F());
      }
      return curveIndex;
    }

    public static int mv(string curveName) {
      // After temp.w(), z compares with lower-case names using the index scheme of mY, Yh and Yt.
      // Unknown names return -1 instead of throwing, so t can report them.
      JoP temp=new JoP();
      temp.M(curveName);
      temp.w();
      if (temp.z("secp256r1"))
        return 0;
      else if (temp.z("secp384r1"))
        return 1;
      else if (temp.z("secp521r1"))
        return 2;
      else if (temp.z("ed25519"))
        return 3;
      else if (temp.z("curve25519"))
        return 5;
      else if (temp.z("secp256k1"))
        return 10;
      else if (temp.z("brainpoolp256r1"))
        return 14;
      else if (temp.z("brainpoolp384r1"))
        return 16;
      else if (temp.z("brainpoolp512r1"))
        return 17;
      else
        return -1;
    }

    public static string mY(int curveIndex) {
      // Display names for curve indices; unknown indices give an empty string.
      switch (curveIndex) {
        case 0:
          return "secp256r1";
        case 1:
          return "secp384r1";
        case 2:
          return "secp521r1";
        case 3:
          return "Ed25519";
        case 5:
          return "Curve25519";
        case 10:
          return "secp256k1";
        case 14:
          return "BrainpoolP256r1";
        case 16:
          return "BrainpoolP384r1";
        case 17:
          return "BrainpoolP512r1";
        default:
          return "";
      }
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="JI.getCipherFromName"]/*' />
    public static byte mm(string symmetricCipherName) {
      // An empty name gives i()[0], the first default cipher. "3DES" and "CAST" are accepted as
      // aliases for 2 and 3, and an unknown name throws Jqo 109.
      if (YD(symmetricCipherName)) return i()[0];
      JoP temp=new JoP();
      temp.M(symmetricCipherName);
      temp.o();
      if (temp.z("PLAINTEXT"))
        return 0;
      else if (temp.z("IDEA"))
        return 1;
      else if (temp.z("TRIPLEDES") || temp.z("3DES"))
        return 2;
      else if (temp.z("CAST5") || temp.z("CAST"))
        return 3;
      else if (temp.z("BLOWFISH"))
        return 4;
      else if (temp.z("AES128"))
        return 7;
      else if (temp.z("AES192"))
        return 8;
      else if (temp.z("AES256"))
        return 9;
      else if (temp.z("TWOFISH"))
        return 10;
      else {
        throw new Jqo(109, "Unknown symmetric algorithm: " + symmetricCipherName + ".");
      }
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="JI.appendHTime"]/*' />
    public static void q(long timeValue, string msg, JoP output) {
      // Converts timeValue through TimeFromSeconds and appends the text NC.g builds from it and
      // msg.
      output.j(NC.g(TimeFromSeconds(timeValue).P(), msg));
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="JI.appendKeyID"]/*' />
    public static void i(byte[] keyID, int offset, JoP output) {
      // Appends UQ's text for the value JqY.w builds from 8 and keyID.
      output.j(JqY.UQ(JqY.w(8, keyID, true)));
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="JI.rawKeyIDToByteArray"]/*' />
    public static void JM(string keyID, JoP result) {
      // Parses keyID through JqY.Ux, sizes the result through JqY.Ql with 8, and appends it.
      result.w(JqY.Ql(8, JqY.Ux(keyID)));
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="JI.getLiteralFormatName"]/*' />
    public static string mJ(int Format) {
      // 98, 116, 117 and 108 are the ASCII codes of 'b', 't', 'u' and 'l'; any other value gives a
      // fixed unsupported string.
      switch (Format) {
        case 98: {
            return "Binary";
        }
        case 116: {
            return "Text";
        }
        case 117: {
          return "UTF8";
        }
        case 108: {
          return "Local";
        }
        default: {
          return "Unsupported Literal Format!!!";
        }
      }
    }

    public static int mO(int algorithm) {
      // Digest size in bits for each hash code; H(string, int, byte) compares these with
      // minHashSize. Unknown codes, 0 included, throw Jqo 126, and the message reads "Unknown
      // hash: Unsupported Hash Algorithm!!!." because mr has no name for them.
      switch (algorithm) {
        case 1: {
          return 128;
        }
        case 2: {
          return 160;
        }
        case 3: {
          return 160;
        }
        case 8: {
          return 256;
        }
        case 9: {
          return 384;
        }
        case 10: {
          return 512;
        }
        case 11: {
          return 224;
        }
        default: {
          throw new Jqo(126, "Unknown hash: " + mr(algorithm) + ".");
        }
      }
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="JI.getHashName"]/*' />
    public static string mr(int hashCode) {
      // P uses these strings both for its error text and as the name it passes to xe.M.
      switch (hashCode) {
        case 1: {
          return "MD5";
        }
        case 2: {
          return "SHA1";
        }
        case 3: {
          return "RIPEMD160";
        }
        case 8: {
          return "SHA256";
        }
        case 9: {
          return "SHA384";
        }
        case 10: {
          return "SHA512";
        }
        case 11: {
          return "SHA224";
        }
        default: {
          return "Unsupported Hash Algorithm!!!";
        }
      }
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="JI.getPublicKeyAlgorithmName"]/*' />
    public static string mQ(int algorithm) {
      // Display names for the codes YZ parses, including 255.
      switch (algorithm) {
        case 1: {
          return "RSA";
        }
        case 2: {
          return "RSA Encrypt-Only";
        }
        case 3: {
          return "RSA Sign-Only";
        }
        case 16: {
          return "ElGamal";
        }
        case 17: {
          return "DSA";
        }
        case 18: {
          return "ECDH";
        }
        case 19: {
          return "ECDSA";
        }
        case 22: {
          return "EdDSA";
        }
        case 255: {
          return "RSA-Legacy";
        }
        default: {
          return "Unsupported public-key Algorithm!!!";
        }
      }
    }

    public static byte mK(string CP) {
      // An empty name gives JNP.Y[0]. "NONE" and "UNCOMPRESSED" both map to 0, and an unknown name
      // throws Jqo 109.
      if (YD(CP)) return JNP.Y[0];
      JoP temp=new JoP();
      temp.M(CP);
      temp.o();
      if (temp.z("NONE") || temp.z("UNCOMPRESSED")) {
        return 0;
      } else if (temp.z("ZIP")) {
        return 1;
      } else if (temp.z("ZLIB")) {
        return 2;
      } else if (temp.z("BZIP2")) {
        return 3;
      } else {
        throw new Jqo(109, "Unknown compression algorithm: " + CP + ".");
      }
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="JI.getCompressionAlgorithmName"]/*' />
    public static string mS(int algorithm) {
      // Display names for the compression codes mK returns.
      switch (algorithm) {
        case 0: {
          return "Uncompressed";
        }
        case 1: {
          return "ZIP";
        }
        case 2: {
          return "ZLIB";
        }
        case 3: {
          return "BZip2";
        }
        default: {
          return "UNKNOWN Compression Algorithm!!!";
        }
      }
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="JI.getSymmetricAlgorithmName"]/*' />
    public static string mW(int algorithm) {
      // Display names for symmetric codes; v also uses them in its error text.
      switch (algorithm) {
        case 0: {
          return "Plaintext";
        }
        case 1: {
          return "IDEA";
        }
        case 2: {
          return "TripleDES";
        }
        case 3: {
          return "CAST5";
        }
        case 4: {
          return "Blowfish";
        }
        case 7: {
          return "AES128";
        }
        case 8: {
          return "AES192";
        }
        case 9: {
          return "AES256";
        }
        case 10: {
          return "Twofish";
        }
        default: {
          return "UNKNOWN Symmetric-Key Algorithm!!!";
        }
      }
    }

    /// <include file="igsdk_javadocs.xml" path='docs/doc[@for="JI.getCipherName"]/*' />
    public static string mG(int Cipher) {
      // Provider names for v and a(int). Codes 7, 8 and 9 all map to "AES", and 0, which mW names,
      // falls to the unknown text here.
      switch (Cipher) {
      case 1: {
          return "IDEA";
      }
      case 2: {
          return "TripleDES";
      }
      case 3: {
          return "CAST5";
      }
      case 4: {
          return "Blowfish";
      }
      case 7:
      case 8:
      case 9: {
          return "AES";
      }
      case 10: {
          return "Twofish";
      }
      default: {
          return "UNKNOWN Symmetric-Key Algorithm!!!";
        }
      }
    }
  }
}
