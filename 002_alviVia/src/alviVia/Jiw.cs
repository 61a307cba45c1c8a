/*
 * Encrypts and decrypts with a symmetric cipher chosen by an integer algorithm id, which gf turns
 * into a name such as "aes", "rc4", "chacha20" or "salsa20", working either on byte arrays or on
 * streams, files or in-memory data. Setters and the name-based U config handler fill shared
 * fields. ProcessStreams or ProcessStreamsAsync then opens streams, feeds each chunk through
 * Transform and ends with a final Transform call with includeData true. Transform calls InitCipher
 * once per run, as tracked by the state field. InitCipher derives, checks and passes key, IV and
 * overrides to the xe engine B. Setting a key or IV resets state, so the next Transform starts a
 * fresh cipher.
 */
using System;
using System.Threading.Tasks;

namespace alviVia
{
   internal class Jiw : JY
    {

      #region Public Properties

      /// <summary>
      /// Returns the caller-supplied IV in v when it has content, otherwise c, which holds the IV
      /// actually used by the last InitCipher, including one generated during encryption.
      /// </summary>
      public byte[] g()
      {
         if (v.L() > 0)
            return v.t();
         else
            return c.t();
      }

      public void L(byte[] iv)
      {
         // Reset first so the next Transform runs InitCipher with the new IV instead of continuing
         // the current cipher.
         ResetState();
         v.E(iv);
      }

      public void V(byte[] keyBytes)
      {
         // Same reason as the IV setter: a new key only takes effect once state returns to 0 and
         // InitCipher runs again.
         ResetState();
         key.E(keyBytes);
      }

      public int V()
      {
         return cipherMode;
      }

      public void E(int mode)
      {
         cipherMode = mode;
      }

      public int X()
      {
         return paddingMode;
      }

      public void k(int mode)
      {
         paddingMode = mode;
      }

      public int R()
      {
         // A blockSize of 0 means "use the algorithm's default", looked up from xe by
         // algorithmName; for example, if xe.Jd gives 128 for the current name, R() returns 128.
         return blockSize == 0 ? DefaultBlockSize() : blockSize;
      }

      public void X(int size)
      {
         blockSize = size;
      }

      public int q()
      {
         // Same pattern as R(): a keySize of 0 falls back to the default size xe reports for the
         // current algorithm name.
         return keySize == 0 ? n() : keySize;
      }

      public void S(int size)
      {
         keySize = size;
      }

      public virtual int n()
      {
         return xe.Jw(algorithmName);
      }

      public bool L()
      {
         // True only for encoding value 2; the ChaCha20 tag handling in gh and Transform reads
         // this to decide whether authTag already holds encoded text.
         return encryptedDataEncoding == 2;
      }

      public bool S()
      {
         return includeIV;
      }

      public void j(bool value)
      {
         includeIV = value;
      }

      public bool a()
      {
         return includeAuthTag;
      }

      public void w(bool value)
      {
         includeAuthTag = value;
      }

      public void q(int length)
      {
         authTagLength = length;
      }

      public void g(int type)
      {
         // Also sets algorithmName, but only for types 0, 1 and 2; any other value changes teaType
         // and leaves the name as it was.
         teaType = type;
         if (teaType == 0) {
            algorithmName = "xxtea";
         } else if (teaType == 1) {
            algorithmName = "xtea";
         } else if (teaType == 2) {
            algorithmName = "tea";
         }
      }

      public void o(int value)
      {
         salsa20Algorithm = value;
      }

      public int Y()
      {
         return salsa20Algorithm;
      }

      public void F(int rounds)
      {
         salsaRounds = rounds;
      }

      public void t(long counter)
      {
         initialCounter = counter;
      }

      public long i()
      {
         return initialCounter;
      }

      public void M(string algorithm)
      {
         // Stored as text and checked only at InitCipher time by CheckKeyPasswordAlgorithm, so an
         // invalid name is not rejected here.
         keyPasswordAlgorithm.M(algorithm);
      }

      #endregion

      #region Public Methods

      public virtual void a(byte[] tag)
      {
         authTag.E(tag);
      }

      public virtual byte[] t()
      {
         return authTag.t();
      }

      public void i(string hexTag)
      {
         // Cleared first so JLr.i fills authTag from the hex text alone rather than adding to an
         // earlier tag.
         authTag.H();
         JLr.i(hexTag, authTag);
      }

      public string gh()
      {
         authTagHex.H();
         // For ChaCha20 with encoding 2, Transform stores the tag already converted through JLr.E,
         // so it is copied as is instead of being converted a second time.
         if (algorithm == 11 && this.L()) {
            authTagHex.wb(authTag);
         }
         // Hex text is produced from the raw tag only when nothing was copied above and a tag
         // exists; with no tag the result is whatever authTagHex.F() gives after H().
         if (authTagHex.L() <= 0 && authTag.L() > 0) {
            JLr.E(authTag.t(), authTag.L(), authTagHex);
         }
         return authTagHex.F();
      }

      public void u(string dataStr)
      {
         // Stored as text; InitCipher later requires it to be hex and converts it into
         // authDataBytes.
         additionalAuthData.M(dataStr);
      }

      public string gg()
      {
         // When only the byte form exists, the text form is rebuilt from authDataBytes through
         // JLr.E before it is returned.
         if (additionalAuthData.L() <= 0 && authDataBytes.L() > 0) {
            JLr.E(authDataBytes.t(), authDataBytes.L(), additionalAuthData);
         }
         return additionalAuthData.F();
      }

      #endregion

      #region Encrypt and Decrypt Methods

      /// <summary>
      /// Encrypts the input data.
      /// </summary>
      public async Task gp()
      {
         // Runs a whole stream pass in encrypt direction; the input and output come from whatever
         // OpenStreams selects.
         await ProcessStreamsAsync(true);
      }

      public void gV()
      {
         ProcessStreams(true);
      }

      /// <summary>
      /// Decrypts the input data.
      /// </summary>
      public async Task gX()
      {
         await ProcessStreamsAsync(false);
      }

      public void gJ()
      {
         ProcessStreams(false);
      }

      /// <summary>
      /// Performs an encrypt operation on the given data.
      /// </summary>
      public async Task<byte[]> n(byte[] data, bool includeData)
      {
         // Runs Transform directly with the whole array, the same as the synchronous S;
         // includeData true finishes the cipher and flushes any held-back bytes.
         return Transform(true, data, data.Length, includeData);
      }

      public byte[] S(byte[] data, bool includeData)
      {
         return Transform(true, data, data.Length, includeData);
      }

      /// <summary>
      /// Performs a decrypt operation on the given data.
      /// </summary>
      public async Task<byte[]> g(byte[] data, bool includeData)
      {
         // Decrypt counterpart of n, running the same Transform call as q.
         return Transform(false, data, data.Length, includeData);
      }

      public byte[] q(byte[] data, bool includeData)
      {
         return Transform(false, data, data.Length, includeData);
      }

      /// <summary>
      /// Reset back to default property values.
      /// </summary>
      public virtual async Task gU()
      {
         // Both reset entry points delegate to gq, which clears data, closes owned streams and
         // restores defaults.
         this.gq();
      }

      public virtual void gR()
      {
         this.gq();
      }

      /// <summary>
      /// Sets the input stream.
      /// </summary>
      public async Task C(JaJ stream)
      {
         // A stream set here takes precedence over inputFile and inputData in OpenStreams and is
         // closed afterwards only if closeInputStream is true.
         inputStream = stream;
      }

      public void Ld(JaJ stream)
      {
         inputStream = stream;
      }

      /// <summary>
      /// Sets the output stream.
      /// </summary>
      public async Task LL(JaJ stream)
      {
         // A stream set here takes precedence over outputFile and the in-memory output in
         // OpenStreams; closeOutputStream decides whether it is closed.
         outputStream = stream;
      }

      public void LV(JaJ stream)
      {
         outputStream = stream;
      }

      #endregion

      #region Base methods

      /// <summary>
      /// Handles named settings: config.mQ picks the setting, config.mx() true means read and
      /// return the current value as text, otherwise the value is written from mh (bool), mZ (int),
      /// mJ (string) or Ts (long). Unmatched names go to the base class.
      /// </summary>
      protected internal override async Task<string> U(Jqu config) {
         string retVal = "";
         if (config.mQ("CloseInputStreamAfterProcessing")) {
            if (config.mx()) {
               retVal = closeInputStream.ToString() ?? "";
            } else {
               closeInputStream = config.mh();
            }
         }
         else if (config.mQ("CloseOutputStreamAfterProcessing")) {
            if (config.mx()) {
               retVal = closeOutputStream.ToString() ?? "";
            } else {
               closeOutputStream = config.mh();
            }
         }
         else if (config.mQ("BlockSize") && !IsStreamCipher()) {
            if (config.mx()) {
               retVal = R().ToString() ?? "";
            } else {
               X(config.mZ());
            }
         }
         else if (config.mQ("KeySize")) {
            if (config.mx()) {
               retVal = q().ToString() ?? "";
            } else {
               S(config.mZ());
            }
         }
         else if (config.mQ("IncludeIV") && algorithm != 6) {
            if (config.mx()) {
               retVal = S().ToString() ?? "";
            } else {
               j(config.mh());
            }
         }
         else if (config.mQ("IncludeAuthTag")) {
            if (config.mx()) {
               retVal = a().ToString() ?? "";
            } else {
               w(config.mh());
            }
         }
         else if (config.mQ("TeaRounds")) {
            if (config.mx()) {
               retVal = teaRounds.ToString() ?? "";
            } else {
               teaRounds = config.mZ();
            }
         }
         else if (config.mQ("XTEAAlgorithm")) {
            if (config.mx()) {
               retVal = xteaAlgorithm.ToString() ?? "";
            } else {
               xteaAlgorithm = config.mZ();
            }
         }
         else if (config.mQ("KeyPasswordAlgorithm")) {
            if (config.mx()) {
               retVal = keyPasswordAlgorithm.F() ?? "";
            } else {
               M(config.mJ());
            }
         }
         else if (config.mQ("UseFIPSCompliantAPI")) {
            if (config.mx()) {
               // UseFIPSCompliantAPI is delegated entirely to the base class; a read returns its
               // result, and a write discards it and returns an empty string.
               return await base.U(config);
            } else {
               await base.U(config);
            }
         }
         else if (config.mQ("CipherMode")) {
            if (config.mx()) {
               retVal = V().ToString() ?? "";
            } else {
               E(config.mZ());
            }
         }
         else if (config.mQ("KeyPasswordSalt")) {
            if (config.mx()) {
               retVal = keyPasswordSalt.F() ?? "";
            } else {
               keyPasswordSalt.M(config.mJ());
            }
         }
         else if (config.mQ("DigestPasswordIterations") || config.mQ("KeyPasswordIterations")) {
            if (config.mx()) {
               retVal = keyPasswordIterations.ToString() ?? "";
            } else {
               keyPasswordIterations = config.mZ();
            }
         }
         else if (config.mQ("AdditionalAuthData")) {
            if (config.mx()) {
               retVal = gg();
            } else {
               u(config.mJ());
            }
         }
         else if (config.mQ("AuthTag")) {
            if (config.mx()) {
               retVal = gh();
            } else {
               i(config.mJ());
            }
         }
         else if (config.mQ("AuthTagLength")) {
            if (config.mx()) {
               retVal = authTagLength.ToString() ?? "";
            } else {
               authTagLength = config.mZ();
            }
         }
         else if (config.mQ("InitialCounter")) {
            if (config.mx()) {
               retVal = i().ToString() ?? "";
            } else {
               t(config.Ts());
            }
         }
         else if (config.mQ("IVLength")) {
            if (config.mx()) {
               retVal = ivLength.ToString() ?? "";
            } else {
               ivLength = config.mZ();
            }
         }
         else if (config.mQ("ChaChaAEAD")) {
            if (config.mx()) {
               retVal = chaChaAead.ToString() ?? "";
            } else {
               chaChaAead = config.mh();
            }
         }
         else if (config.mQ("Salsa20Algorithm")) {
            if (config.mx()) {
               retVal = Y().ToString() ?? "";
            } else {
               o(config.mZ());
            }
         }
         else if (config.mQ("SalsaRounds")) {
            if (config.mx()) {
               retVal = salsaRounds.ToString() ?? "";
            } else {
               F(config.mZ());
            }
         }
         else if (config.mQ("UsePlatformAES")) {
            if (config.mx()) {
               retVal = usePlatformAes.ToString() ?? "";
            } else {
               // Enabling platform AES is rejected up front when JY.H() is false; disabling it is
               // always accepted.
               if (!JY.H() && config.mh()) {
                  throw new Jqo(702, "UsePlatformAES is not supported on this operating system.");
               }
               usePlatformAes = config.mh();
            }
         }
         else if (config.mQ("XTSDataUnitLength")) {
            if (config.mx()) {
               retVal = xtsDataUnitLength.ToString() ?? "";
            } else {
               xtsDataUnitLength = config.mZ();
            }
         }
         else if (config.mQ("XTSInitialTweak")) {
            if (config.mx()) {
               retVal = xtsInitialTweak.ToString() ?? "";
            } else {
               xtsInitialTweak = config.Ts();
            }
         }
         else if (config.mQ("EncryptedDataEncoding")) {
            if (config.mx()) {
               retVal = encryptedDataEncoding.ToString() ?? "";
            } else {
               encryptedDataEncoding = config.mZ();
            }
         }
         else
         {
            return await base.U(config);
         }

         return retVal;
      }

      protected internal virtual void gq() {
         // Clears every buffer, key, IV, password, tag and data field, closes streams this object
         // opened, and restores per-run defaults. Settings such as includeIV, blockSize, keySize,
         // ivLength and the key password algorithm are not touched here.
         ResetState();
         inputData.H();
         outputData.H();
         inputFile.H();
         outputFile.H();
         // The two working buffers are cleared with V() rather than H(), matching how Transform
         // clears them.
         outputBuffer.V();
         inputBuffer.V();
         key.H();
         v.H();
         c.H();
         lastKey.H();
         keyPassword.H();
         keyPasswordSalt.H();
         authDataBytes.H();
         authTag.H();
         additionalAuthData.H();
         authTagHex.H();
         // Closes only streams flagged as owned by the last OpenStreams; in the constructor both
         // flags are still false, so nothing is closed.
         CloseStreams();

         totalBytes = 0;
         processedBytes = 0;
         // 128 bits gives a 16-byte tag in Transform, and it is also the only length accepted for
         // ChaCha20 AEAD.
         authTagLength = 128;
         overwrite = false;
         encryptedDataEncoding = 0;

         paddingMode = 0;
         cipherMode = 0;
         initialCounter = 0;
         xteaAlgorithm = 0;
         teaRounds = 64;
         teaType = 0;
         // -1 means "choose automatically": InitCipher then uses 10 iterations, or 10000 for
         // HMAC-based password algorithms.
         keyPasswordIterations = -1;
         // With salsa20Algorithm 1, LS uses a 24-byte nonce; 0 would select 8 bytes.
         salsa20Algorithm = 1;
      }

      protected internal virtual void gf() {
         // Creates a new engine each time, so calling gf also drops any cipher configured earlier
         // on B.
         B = new xe();

         switch (algorithm) {
         case 0: algorithmName = "aes"; break;
         case 3: algorithmName = "des"; break;
         case 4: algorithmName = "idea"; break;
         case 5: algorithmName = "rc2"; break;
         case 6: algorithmName = "rc4"; break;
         case 11: algorithmName = "chacha20"; break;
         case 8: algorithmName = "3des"; break;
         case 1: algorithmName = "blowfish"; break;
         case 9: algorithmName = "twofish"; break;
         case 2: algorithmName = "cast5"; break;
         // TEA variants take their name from teaType via g; in the constructor teaType is still 0
         // here, so id 7 starts as "xxtea".
         case 7: if (teaType == 0 || teaType == 1 || teaType == 2) {
                    g(teaType);
                 } else {
                    throw new Jqo(101, "Unsupported algorithm");
                 }
            break;
         case 10: algorithmName = "Rijndael"; break;
         case 12: algorithmName = "salsa20"; break;
         default: throw new Jqo(101, "Unsupported algorithm");
         }
      }

      /// <summary>
      /// Builds a text of "Name=value," pairs that InitCipher adds to and passes to B.s as the
      /// engine's override string.
      /// </summary>
      private JoP BuildOverrides() {
         JoP overrides = new JoP();

         if (algorithm == 7) { // tea
            if (JY.biq) throw new Jqo("TEA is not supported in FIPS compliant mode.");

            if (teaType == 0) {
               // For teaType 0, a block size above 2048 bits is rejected with padding modes 0, 3
               // or 4, which MapPaddingMode turns into PKCS7, ANSIX923 and ISO10126.
               if (R() > 2048 && (X() == 0 || X() == 3 || X() == 4))
               {
                  throw new Jqo(119, "Invalid PaddingMode.");
               }
            }
            else {
               // Types 1 and 2 take the round count, and only type 1 ("xtea") also gets the XTEA
               // variant setting.
               overrides.n("TeaRounds=%d,", new object[] { teaRounds });
               if (teaType == 1) {
                  overrides.n("XTEAAlgorithm=%d,", new object[] { xteaAlgorithm });
               }
            }
         } else if (algorithm == 12) { // salsa20
            if (JY.biq) throw new Jqo("Salsa20 is not supported in FIPS compliant mode.");

            overrides.n("Salsa20Algorithm=%d,", new object[] { salsa20Algorithm });

            // Rounds are checked before they are written into the overrides; a value such as 10
            // throws here, before any key handling.
            if (salsaRounds != 8 && salsaRounds != 12 && salsaRounds != 20)
            {
               throw new Jqo(130, "The number of rounds must be 8, 12, or 20.");
            }
            overrides.n("SalsaRounds=%d,", new object[] { salsaRounds });
         } else if (algorithm == 11) { //chacha20
            // The ChaCha20 starting counter comes from the InitialCounter setting and is written
            // with %lld because it is a long.
            overrides.n("ChaChaInitialCounter=%lld,", new object[] { this.i() });
         }

         return overrides;
      }

      private void OpenStreams()
      {
         // Progress counters restart for each run so Lj reports percentages for this pass only.
         totalBytes = 0;
         processedBytes = 0;

         // The existence check runs only when output will go to outputFile, meaning no stream was
         // set and a file name exists.
         if (outputStream == null && outputFile.L() > 0 && !overwrite && JLr.i(outputFile.F()))
         {
            throw new Jqo(111, "OutputFile already exists and Overwrite is False.");
         }

         closeInput = closeOutput = false;
         bool inFile = false;
         if (inputStream == null)
         {
            // A stream created here belongs to this object and is always closed by CloseStreams; a
            // caller's stream follows closeInputStream instead.
            closeInput = true;
            if (inputFile.L() > 0)
            {
               inFile = true;
               try
               {
                  inputStream = new Jaw(inputFile.F());
               }
               catch (System.IO.FileNotFoundException e)
               {
                  throw new Jqo(305, "An I/O exception has occurred: " + Jqo.B(e));
               }
            }
            else
            {
               // With no stream and no file, the input comes from the bytes held in inputData.
               inputStream = new JaB(inputData.t());
            }
         }
         else
         {
            closeInput = closeInputStream;
         }
         try {
            if (inFile) {
               // Length from the file path when reading a file, otherwise from the stream's Qe();
               // any failure sets -1, which makes Lj report percentDone as -1.
               totalBytes = JLr.V(inputFile.F());
            }
            else {
               totalBytes = inputStream.Qe();
            }
         } catch (Exception)
         {
            totalBytes = -1;
         }

         if (outputStream == null)
         {
            closeOutput = true;
            if (outputFile.L() > 0)
            {
               try
               {
                  outputStream = new Jad(outputFile.F());
               }
               catch (System.IO.FileNotFoundException e)
               {
                  throw new Jqo(306, "An I/O exception has occurred: " + Jqo.B(e));
               }
            }
            else
            {
               // With no output stream or file, output goes to a Jae, whose content CloseStreams
               // copies into outputData.
               outputStream = new Jae();
            }
         }
         else
         {
            closeOutput = closeOutputStream;
         }
      }

      private void CloseStreams() {
         try {
            if (closeInput && inputStream != null) {
               inputStream.QN();
               inputStream = null;
            }

            if (closeOutput && outputStream != null)
            {
               // The in-memory result is captured before QN() is called on the stream, so
               // outputData holds the output of the run.
               if (outputStream is Jae) {
                  outputData.E(((Jae)outputStream).i());
               }

               outputStream.QN();
               outputStream = null;
            }
         } catch (System.IO.IOException) {
            throw new Jqo(304, "Error writing data.");
         }
      }

      /// <summary>
      /// Turns one chunk into output while keeping cipher state across calls. The first call of a
      /// run runs InitCipher; bytes that may be padding or the tag are buffered; includeData true
      /// finishes the cipher and resets state. newCnt is the number of valid bytes in the input
      /// array.
      /// </summary>
      private byte[] Transform(bool encrypt, byte[] bytes, int newCnt, bool includeData)
      {
         int cnt, theBlockSize;
         int count = 0;
         int authTagPosition = 0;
         // Tag length in bytes; the default of 128 bits gives 16.
         int authLength = authTagLength / 8;
         bool streamCipher = IsStreamCipher();
         bool useAuthTag = AeadName().Length > 0;

         outputBuffer.V();

         // A run in progress in the other direction is dropped, so switching from encrypt to
         // decrypt re-initializes the cipher instead of reusing it.
         if (((state == 2) || (state == 3)) && (state != (encrypt ? 2 : 3)))
         {
            state = 0;
         }

         // State 1 only has meaning for decryption. An encrypt call that finds it starts over, and
         // a decrypt call that finds it continues filling the IV.
         if (encrypt && state == 1)
         {
            state = 0;
         }

         theBlockSize = R() / 8;
         // For cipher mode 9, the block size used to hold back input is the XTS data unit length
         // (512 by default) instead of R()/8.
         if (V() == 9) {
            theBlockSize = xtsDataUnitLength;
         }

         // IV length in bytes for this algorithm; for example a 128-bit block gives 16, while GCM
         // always gives 12.
         cnt = LS(R());

         if (state == 0 || state == 1)
         {
            if (includeIV && !encrypt)
            {
               if (state == 0)
               {
                  // The IV is cleared only on the first decrypt call; later calls while state is 1
                  // keep adding to a partly read IV.
                  v.H();
                  state = 1;
               }

               count = 0;
               // Takes IV bytes from the front of the input; if a 16-byte IV is expected and only
               // 10 bytes arrive, all 10 are kept and the method returns early in state 1 to wait
               // for more.
               while (v.L() < cnt && count < newCnt)
               {
                  v.S(bytes[count++]);
               }
               if (v.L() < cnt)
               {
                  return JY.bil;
               }
               // The IV bytes are removed from the input so only the ciphertext after them reaches
               // the buffer.
               newCnt -= count;
               byte[] newBytes = new byte[newCnt];
               Jq.W(bytes, count, newBytes, 0, newCnt);
               bytes = newBytes;
            }

            InitCipher(encrypt);

            inputBuffer.V();
            if (includeIV & encrypt)
            {
               // When encrypting with includeIV, the IV actually used (c) is written in front of
               // the first output.
               outputBuffer.Ql(c.t(), c.L());
            }
            state = encrypt ? 2 : 3;
         }

         inputBuffer.Qy(bytes, newCnt);

         if (useAuthTag && !encrypt && includeAuthTag) {
            // For AEAD decryption the tag must stay buffered: with 100 bytes, a 16-byte tag and
            // 16-byte blocks, (100-16)/16 = 5, then (5-1)*16 = 64 bytes are processed and 36 are
            // kept.
            authTagPosition = ((inputBuffer.F() - authLength) / theBlockSize - 1) * theBlockSize;
         }
         else if (streamCipher || ((V() == 8) && (X() == 2)))
         {
            // Stream ciphers, and mode 8 with padding 2 (no padding after mapping), need nothing
            // held back, so the whole buffer is processed.
            authTagPosition = inputBuffer.F();
         }
         else
         {
            // At least one block is held back for final padding handling: 40 bytes with 16-byte
            // blocks gives (40/16-1)*16 = 16 processed and 24 kept.
            authTagPosition = (inputBuffer.F() / theBlockSize - 1) * theBlockSize;
         }

         // A result of 0 or less (for example under one full block buffered) means nothing is
         // processed yet; the bytes wait for the next call or the final one.
         if (authTagPosition > 0)
         {
            byte[] outputData;
            try
            {
               if (useAuthTag)
               {
                  if (encrypt)
                  {
                     // The last argument false marks a non-final step; AEAD uses B.Y and B.E, the
                     // other ciphers use B.P and B.S.
                     outputData = B.Y(inputBuffer.i(), 0, authTagPosition, false);
                  }
                  else
                  {
                     outputData = B.E(inputBuffer.i(), 0, authTagPosition, false);
                  }
               }
               else
               {
                  if (encrypt)
                  {
                     outputData = B.P(inputBuffer.i(), 0, authTagPosition, false);
                  }
                  else
                  {
                     outputData = B.S(inputBuffer.i(), 0, authTagPosition, false);
                  }
               }
            }
            catch (Exception e)
            {
               throw new Jqo(105, Jqo.B(e));
            }
            outputBuffer.Qy(outputData, outputData.Length);
            // Bytes just processed are dropped from the front of the input buffer, leaving only
            // the held-back part.
            inputBuffer.wd(authTagPosition);
         }

         if (includeData)
         {
            if (useAuthTag && !encrypt)
            {
               if (includeAuthTag) {
                  // With includeAuthTag, the tag must be inside the ciphertext; fewer buffered
                  // bytes than the tag length means it is missing.
                  if (inputBuffer.F() < authLength)
                  {
                     throw new Jqo(128, "No AuthTag found!");
                  }
               }
               else {
                  if (authTag.L() > 0)
                  {
                     // A separately supplied tag is appended to the buffer. For ChaCha20 with
                     // encoding 2 the stored text is converted back through JqY.Ux and JqY.Ql
                     // before being appended.
                     if (algorithm == 11 && this.L())
                     {
                        inputBuffer.g(JqY.Ql(8, JqY.Ux(authTag.F())));
                     }
                     else
                     {
                        inputBuffer.w(authTag.F());
                     }
                  }
                  else if (authTagLength > 0)
                  {
                     throw new Jqo(126, "AuthTag must be specified.");
                  }
               }
            }

            // On the final call everything left in the buffer is processed at once, including any
            // tag appended above.
            authTagPosition = inputBuffer.F();

            byte[] outputData;
            try
            {
               if (useAuthTag)
               {
                  if (encrypt)
                  {
                     outputData = B.Y(inputBuffer.i(), 0, authTagPosition, true);
                  }
                  else
                  {
                     outputData = B.E(inputBuffer.i(), 0, authTagPosition, true);
                  }
               }
               else
               {
                  if (encrypt)
                  {
                     outputData = B.P(inputBuffer.i(), 0, authTagPosition, true);
                  }
                  else
                  {
                     outputData = B.S(inputBuffer.i(), 0, authTagPosition, true);
                  }
               }
            }
            catch (Exception e)
            {
               int errCode = Jqo.o(e);
               // Engine error 2001 is reported as invalid ciphertext with code 128; any other
               // engine code is passed through with its own message.
               if (errCode == 2001) {
                  throw new Jqo(128, "Invalid cipher text.");
               }
               else {
                  throw new Jqo(errCode, Jqo.B(e));
               }
            }

            if (useAuthTag && encrypt)
            {
               authTag.H();

               byte[] tag = new byte[authLength];
               // The engine appends the tag to the ciphertext, so the last authLength bytes (16
               // with the default length) are copied into authTag.
               System.Array.Copy(outputData, outputData.Length - authLength, tag, 0, authLength);
               if (algorithm == 11 && this.L()) {
                  JLr.E(tag, authLength, authTag);
               } else {
                  authTag.E(tag);
               }
               if (!includeAuthTag) {
                  //Remove Auth Tag from end of data
                  byte[] tempBytes = new byte[outputData.Length - authLength];
                  System.Array.Copy(outputData, 0, tempBytes, 0, outputData.Length - authLength);
                  outputData = tempBytes;
               }
            }

            outputBuffer.g(outputData);

            // Finishing resets state, so the next Transform call starts over with InitCipher and a
            // new IV check.
            ResetState();
         }
         return outputBuffer.i();
      }

      private void InitCipher(bool encrypt)
      {
         // algorithmName is replaced by the AEAD name further down, so when AEAD no longer applies
         // to AES or ChaCha20 the plain name is restored first.
         if (AeadName().Length == 0 && (algorithm == 0 || algorithm == 11)) {
            algorithmName = algorithm == 0 ? "aes" : "chacha20";
         }
         // FIPS checks run before anything else so an unsupported setup fails before key
         // derivation.
         gW();
         JoP override0 = BuildOverrides();

         bool gcm = IsGcm();
         bool aead = AeadName().Length > 0;
         int useOverrides = 0;
         if (aead) {
            algorithmName = AeadName();
            if (gcm) {
               // Platform AES is requested (useOverrides 1) only for AES or AES-GCM, only when
               // usePlatformAes is set and JY.biq is false.
               if (!JY.biq && usePlatformAes) {
                  useOverrides = 1;
               }
            }
         }
         else if (algorithm == 0) {
            if (!JY.biq && usePlatformAes) {
               useOverrides = 1;
            }
         }

         // Maps the mode numbers to System.Security.Cryptography.CipherMode values: 0 to CBC, 1 to
         // ECB, 2 and 5 to OFB, 3 and 7 to CFB, 4 to CTS; 8 and 9 give 6 and 7, and 6 gives 0.
         int theCipher = MapCipherMode(cipherMode);
         if (theCipher < 0) throw new Jqo(101, "Invalid CipherMode.");

         int thePadding = MapPaddingMode(paddingMode);
         if (thePadding < 0) throw new Jqo(101, "Invalid PaddingMode.");

         // A non-default key size is only checked against xe.Gw for this algorithm; the default
         // size is not checked here.
         if (keySize > 0 && (keySize != n())) {
            if (!xe.Gw(algorithmName, keySize)) throw new Jqo(108, "Key size is not valid for this algorithm.");
         }

         if (blockSize > 0) {
            if (blockSize != DefaultBlockSize()) {
               // A non-default block size must pass xe.GM and is then sent to the engine as a
               // BlockSize override.
               if (!xe.GM(algorithmName, R())) throw new Jqo(107, "Block size is not valid for this algorithm.");

               override0.n("BlockSize=%d,", new object[]{R()});
            }

            int cnt = LS(blockSize);
            v.wv(cnt);
            c.wv(cnt);
         }

         try {
            // Key and IV lengths in bytes; for a 256-bit key and 128-bit block, keyLength is 32
            // and blockLength is 16.
            int keyLength = q() / 8;

            int blockLength = LS(R());
            // With a key password set, both key and IV are derived from it, and this replaces any
            // key and IV set directly.
            if (keyPassword.L() > 0) {
               byte[] keyArray = new byte[keyLength];
               byte[] ivArray = new byte[blockLength];

               CheckKeyPasswordAlgorithm();

               JoP m = new JoP();
               m.M(keyPasswordAlgorithm.F());
               m.Qe("-", "");
               m.Qe("_", "");
               m.o();

               int iterations = 0;
               // Iterations default to 10, or to 10000 when the processed name contains "HMAC"; an
               // explicit value is used as given.
               if (keyPasswordIterations == -1) {
                  iterations = 10;
                  if (m.wc("HMAC") >= 0) {
                     iterations = 10000;
                  }
               }
               else {
                  iterations = keyPasswordIterations;
               }

               JoP salt = new JoP();
               // The salt is used only when it has at least two characters and both of the first
               // two pass JLr.B; otherwise derivation runs with an empty salt.
               if (keyPasswordSalt.L() >= 2 && JLr.B(keyPasswordSalt.wM(0)) && JLr.B(keyPasswordSalt.wM(1))) {
                  salt.E(JqY.Ql(8, keyPasswordSalt.t()));
               }

               if (m.wc("HMAC") >= 0) {
                  // One derivation yields keyLength + blockLength bytes, which are split in order:
                  // with 32 and 16, bytes 0 to 31 become the key and 32 to 47 the IV.
                  byte[] result = xe.n(m.F(), keyPassword.t(), salt.t(), iterations, keyLength + blockLength);
                  System.Array.Copy(result, 0, keyArray, 0, keyArray.Length);
                  System.Array.Copy(result, keyArray.Length, ivArray, 0, ivArray.Length);
               }
               else {
                  if (JY.biq) {
                     throw new Jqo(4001, "PBKDF1 is not supported in FIPS approved mode");
                  }

                  // Names without HMAC go through xu with salt, algorithm name, password and
                  // iterations, filling keyArray and ivArray; this is refused in FIPS mode.
                  xu hasher = new xu();
                  if (salt.L() > 0) {
                     hasher.g(salt.t());
                  }
                  hasher.n(m.F());

                  hasher.S(keyPassword.F());
                  hasher.M(iterations, keyArray, ivArray);
               }

               v.V(ivArray, blockLength);
               key.V(keyArray, keyLength);
            }

            // For GCM encryption, the IV in c and the key are checked through c.H and lastKey.H
            // against the last GCM encryption; if both report true the call is refused.
            if (gcm && encrypt && c.H(v.t(), v.L()) && lastKey.H(key.t(), key.L())) {
               throw new Jqo(129, "Cannot reuse IV for AES GCM encryption.");
            }

            if (key.L() <= 0) {
               throw new Jqo(102, "No Key specified.");
            }

            c.wb(v);

            if (algorithm != 6 && V() != 1 && V() != 9) {
               // Except for algorithm 6, mode 1 (ECB) and mode 9, an IV is required. Decryption
               // fails without one; encryption has JLr.n fill c with blockLength bytes.
               if (c.L() <= 0) {
                  if (!encrypt) {
                     throw new Jqo(103, "IV must be specified.");
                  }

                  JLr.n(c, blockLength);
               }
            }

            if (c.L() > 0) {
               if (aead && algorithm == 11) {
                  // A ChaCha20-Poly1305 IV is accepted only when blockLength is 8 or 12, and
                  // blockLength comes from ivLength.
                  if (blockLength != 8 && blockLength != 12) {
                     throw new Jqo(123, "Specified IV is not a valid size for this algorithm.");
                  }
               }
            }

            // Modes 5 and 7 set an 8-bit feedback size on OFB/CFB; modes 2 and 3 use the full
            // block size.
            if (cipherMode == 5 || cipherMode == 7) {
               override0.n("FeedbackSize=%d,", new object[]{8});
            }
            else if (cipherMode == 2 || cipherMode == 3) {
               override0.n("FeedbackSize=%d,", new object[]{R()});
            }

            if (aead) {
               // Additional data is stored as text and must be hex; it is converted into
               // authDataBytes here on every AEAD init.
               if (additionalAuthData.L() > 0) {
                  if (!JLr.E(additionalAuthData.F())) {
                     throw new Jqo(127, "AdditionalAuthData must be hex encoded.");
                  }
                  authDataBytes.H();
                  JLr.i(additionalAuthData.F(), authDataBytes);
               }

               if (authTagLength >= 0) {
                  if (gcm) {
                     // GCM accepts tag lengths of 96 to 128 bits in steps of 8, or 0; ChaCha20
                     // accepts only 128.
                     if ((authTagLength < 96 || authTagLength > 128 || (authTagLength % 8) != 0) && authTagLength != 0) {
                        throw new Jqo(125, "Tag length is not valid.");
                     }
                  }
                  else if (algorithm == 11) {
                     if (authTagLength != 128) {
                        throw new Jqo(125, "Tag length is not valid.");
                     }
                  }
               }

               if (encrypt) {
                  if (gcm) {
                     // The GCM key is recorded for the IV reuse check of the next encryption.
                     lastKey.M(key.F());
                  }

                  B.s(algorithmName, key.t(), c.t(), false, (System.Security.Cryptography.CipherMode)theCipher, (System.Security.Cryptography.PaddingMode)thePadding, useOverrides, override0.F());
                  // After setup, B.L gets the IV, the tag length in bytes and the additional data
                  // for the AEAD computation.
                  B.L(c.t(), authTagLength / 8, authDataBytes.t());
               }
               else {
                  B.s(algorithmName, key.t(), c.t(), true, (System.Security.Cryptography.CipherMode)theCipher, (System.Security.Cryptography.PaddingMode)thePadding, useOverrides, override0.F());
                  B.L(c.t(), authTagLength / 8, authDataBytes.t());
               }
            }

            if (!aead) {
               if (IsXts()) {
                  // XTS gets its starting tweak and data unit length as overrides, which must be
                  // added before B.s receives the override string.
                  override0.n("AESXTSInitialTweak=%lld,", new object[] {xtsInitialTweak});
                  override0.n("AESXTSDataUnitLength=%d,", new object[] {xtsDataUnitLength});
               }

               if (encrypt) {
                  B.s(algorithmName, key.t(), c.t(), false, (System.Security.Cryptography.CipherMode)theCipher, (System.Security.Cryptography.PaddingMode)thePadding, useOverrides, override0.F());
               }
               else {
                  B.s(algorithmName, key.t(), c.t(), true, (System.Security.Cryptography.CipherMode)theCipher, (System.Security.Cryptography.PaddingMode)thePadding, useOverrides, override0.F());
               }
            }

         }
         catch (System.Security.Cryptography.CryptographicException e) {
            throw new Jqo(e);
         }
      }

      /// <summary>
      /// Runs a full pass: reads 262144-byte chunks and passes each through Transform without
      /// finishing, then makes one final Transform call. Encryption encodes the output with JLr.M;
      /// decryption decodes the input with JLr.n first.
      /// </summary>
      private void ProcessStreams(bool encrypt)
      {
         byte[] bytes = new byte[262144];
         byte[] tBytes;
         int cnt = 0;

         OpenStreams();

         try
         {
            do
            {
               cnt = inputStream.Wd(bytes);
               if (cnt > 0)
               {
                  if (HasEncoding()) {
                     if (encrypt) {
                        byte[] tempBytes = Transform(encrypt, bytes, cnt, false);
                        tBytes = JLr.M(encryptedDataEncoding, tempBytes, 0, tempBytes.Length);
                        outputStream.O(tBytes, 0, tBytes.Length);
                     }
                     else {
                        tBytes = JLr.n(encryptedDataEncoding, bytes, 0, cnt);
                        outputStream.Wr(Transform(encrypt, tBytes, tBytes.Length, false));
                     }
                  }
                  else
                  {
                     outputStream.Wr(Transform(encrypt, bytes, cnt, false));
                  }
               }

               // Progress is counted in raw bytes read from the input, before any decoding.
               Lj(cnt);
            } while (cnt > 0);

            // After the loop, decryption must have reached state 3 (cipher started); with no
            // input, or only part of an IV, it fails here, except for algorithm 6.
            if (cnt <= 0 && !encrypt && state != 3 && algorithm != 6)
            {
               // End of file.
               throw new Jqo(112, "Input cannot be empty.");
            }

            // The final call passes JY.bil with a count of 0, so only buffered bytes plus any
            // padding or tag are produced.
            bytes = Transform(encrypt, JY.bil, 0, true);
            if (HasEncoding() && encrypt) {
               tBytes = JLr.M(encryptedDataEncoding, bytes, 0, bytes.Length);
            }
            else {
               tBytes = bytes;
            }
            outputStream.O(tBytes, 0, tBytes.Length);
         }
         catch (System.IO.IOException e) {
            throw new Jqo(104, "An I/O exception has occurred: " + Jqo.B(e));
         }
         finally {
            // Streams are closed even on failure, and for in-memory output this is also where
            // outputData receives the result.
            CloseStreams();
         }
      }

      /// <summary>
      /// Same flow as ProcessStreams, but reads with WG and writes encoded encrypt output with Al
      /// using await; other writes go through Wr.
      /// </summary>
      private async Task ProcessStreamsAsync(bool encrypt)
      {
         byte[] bytes = new byte[262144];
         byte[] tBytes;
         int cnt = 0;

         OpenStreams();

         try
         {
            do
            {
               cnt = await inputStream.WG(bytes);
               if (cnt > 0)
               {
                  if (HasEncoding()) {
                     if (encrypt) {
                        byte[] tempBytes = Transform(encrypt, bytes, cnt, false);
                        tBytes = JLr.M(encryptedDataEncoding, tempBytes, 0, tempBytes.Length);
                        await outputStream.Al(tBytes, 0, tBytes.Length);
                     }
                     else {
                        tBytes = JLr.n(encryptedDataEncoding, bytes, 0, cnt);
                        outputStream.Wr(Transform(encrypt, tBytes, tBytes.Length, false));
                     }
                  }
                  else
                  {
                     outputStream.Wr(Transform(encrypt, bytes, cnt, false));
                  }
               }

               Lj(cnt);
            } while (cnt > 0);

            if (cnt <= 0 && !encrypt && state != 3 && algorithm != 6)
            {
               // End of file.
               throw new Jqo(112, "Input cannot be empty.");
            }

            bytes = Transform(encrypt, JY.bil, 0, true);
            if (HasEncoding() && encrypt) {
               tBytes = JLr.M(encryptedDataEncoding, bytes, 0, bytes.Length);
            }
            else {
               tBytes = bytes;
            }
            await outputStream.Al(tBytes, 0, tBytes.Length);
         }
         catch (System.IO.IOException e) {
            throw new Jqo(104, "An I/O exception has occurred: " + Jqo.B(e));
         }
         finally {
            CloseStreams();
         }
      }

      #endregion

      #region Virtual Methods

      public virtual void Lj(long bytesProcessed)
      {
         // Zero or negative counts, such as the end-of-input read, are ignored so progress is not
         // reported twice.
         if (bytesProcessed <= 0) {
            return;
         }

         processedBytes += bytesProcessed;
         int percentDone = -1;
         if (totalBytes > 0)
         {
            // For example 150 of 200 bytes gives 75; values above 100 are capped, and an unknown
            // total (0 or -1) reports -1.
            percentDone = (int)((processedBytes * 100) / totalBytes);
            if (percentDone > 100) {
               percentDone = 100;
            }
         }
         a(processedBytes, percentDone);
      }

      public override void FireError(int errCode, string desc)
      {
         // Wrapper method to provide protected events to external clients
         if (events != null) {
            // Events are raised only when the owner passed to the constructor was a JiB.
            events.v(errCode, desc);
         }
      }

      public virtual void a(long bytesProcessed, int percentDone)
      {
         // Wrapper method to provide protected events to external clients
         if (events != null) {
            events.c(bytesProcessed, percentDone);
         }
      }

      #endregion

      #region Private Methods

      private void ResetState()
      {
         state = 0;
      }

      private int MapPaddingMode(int val)
      {
         // Resets state so mapping a mode during InitCipher never leaves the caller in the middle
         // of a run.
         ResetState();
         int thePadding = -1;

         // Maps to System.Security.Cryptography.PaddingMode values: 0 to PKCS7, 1 to Zeros, 2 to
         // None, 3 to ANSIX923, 4 to ISO10126; anything else returns -1, which InitCipher rejects.
         if (val == 0) {
            thePadding = 2;
         }
         else if (val == 1) {
            thePadding = 3;
         }
         else if (val == 2) {
            thePadding = 1;
         }
         else if (val == 3) {
            thePadding = 4;
         }
         else if (val == 4) {
            thePadding = 5;
         }

         return thePadding;
      }

      private int MapCipherMode(int val)
      {
         ResetState();
         int theCipherMode = 0;

         switch (val)
         {
            case 0:
               theCipherMode = 1;
               break;

            case 1:
               theCipherMode = 2;
               break;

            case 2:
            case 5:
               theCipherMode = 3;
               break;

            case 3:
            case 7:
               theCipherMode = 4;
               break;

            case 4:
               theCipherMode = 5;
               break;

            case 6:
               break;

            case 8:
               theCipherMode = 6;
               break;

            case 9:
               theCipherMode = 7;
               break;

            default:
               throw new Jqo(101, "Invalid CipherMode.");
         }

         return theCipherMode;
      }

      private void CheckKeyPasswordAlgorithm()
      {
         JoP msg = new JoP();
         msg.M(keyPasswordAlgorithm.F());
         msg.w(); //lowercase

         // After lowercasing, a name passes if it starts with "hmac" and contains one of the
         // listed digest names, such as "hmac-sha256"; otherwise only the names z accepts for
         // sha1, md5 or md2 pass.
         if (msg.wc("hmac") == 0 && (
             msg.wc("ripemd160") >= 0 ||
             msg.wc("sha1") >= 0 ||
             msg.wc("md5") >= 0 ||
             msg.wc("sha224") >= 0 ||
             msg.wc("sha256") >= 0 ||
             msg.wc("sha384") >= 0 ||
             msg.wc("sha512") >= 0))
         {
            return;
         }
         else if (msg.z("sha1") || msg.z("md5") || msg.z("md2"))
         {
            return;
         }
         else
         {
            throw new Jqo(101, "Invalid KeyPasswordAlgorithm.");
         }
      }

      /// <summary>
      /// Returns the IV length in bytes: 12 for AES-GCM, ivLength for ChaCha20, 8 or 24 for Salsa20
      /// variants 0 or 1, and val/8 otherwise (including other Salsa20 values).
      /// </summary>
      internal int LS(int val)
      {
         if (IsGcm()) {
            return 12;
         }
         else if (algorithm == 11) {
            return ivLength;
         }
         else if (algorithm == 12) {
            if (salsa20Algorithm == 0) {
               return 8;
            }
            else if (salsa20Algorithm == 1) {
               return 24;
            }
         }

         return val / 8;
      }

      private bool IsGcm()
      {
         return (cipherMode == 6 && algorithm == 0);
      }

      private bool IsXts()
      {
         return (cipherMode == 9 && algorithm == 0);
      }

      private string AeadName()
      {
         // AEAD applies to AES only in GCM mode, and to ChaCha20 only when the ChaChaAEAD setting
         // is on; an empty string means no AEAD.
         if (IsGcm())
         {
            return "aes-gcm";
         }
         else if (algorithm == 11 && chaChaAead) {
            return "chacha20-poly1305";
         }

         return "";
      }

      private bool HasEncoding()
      {
         return encryptedDataEncoding != 0;
      }

      private bool IsStreamCipher()
      {
         return algorithm == 6 || algorithm == 11 || algorithm == 12;
      }

      private int DefaultBlockSize()
      {
         return xe.Jd(algorithmName);
      }

      internal void gW() {
         // The checks apply only when JY.biq is set; ids other than 0 and 8 are passed to JLr.R by
         // name.
         if (!JY.biq) return;

         if (algorithm != 0 && algorithm != 8) {
            JLr.R(algorithmName);
         }

         if (cipherMode == 4) {
            throw new Jqo(501, "CTS mode is not supported in FIPS compliant mode.");
         }

         if (keyPassword.L() > 0) {
            // In this mode the password algorithm is accepted only if wj matches SHA1 or one of
            // the four HMAC-SHA names; otherwise an error lists the allowed values.
            if (!keyPasswordAlgorithm.wj("HMAC-SHA1") && !keyPasswordAlgorithm.wj("HMAC-SHA256") && !keyPasswordAlgorithm.wj("HMAC-SHA384") && !keyPasswordAlgorithm.wj("HMAC-SHA512") && !keyPasswordAlgorithm.wj("SHA1")) {
               JoP errMsg = new JoP();
               errMsg.n("The KeyPasswordAlgorithm %s is not supported in FIPS compliant mode. The supported KeyPasswordAlgorithm values are: ", new object[]{keyPasswordAlgorithm.F()});
               errMsg.j("SHA1, ");
               errMsg.j("HMAC-SHA1, HMAC-SHA256, HMAC-SHA384, and HMAC-SHA512.");
               throw new Jqo(501, errMsg.F());
            }
         }
      }

      #endregion

      #region Protected data

      /// <summary>
      /// Cipher engine created by gf and configured by InitCipher; every Transform step goes
      /// through it.
      /// </summary>
      protected internal xe B;
      /// <summary>
      /// IV supplied by the caller or read from the front of ciphertext when includeIV is set on
      /// decrypt.
      /// </summary>
      protected internal JoP v = new JoP();
      /// <summary>
      /// IV actually given to the engine: copied from v in InitCipher, or generated when v is empty
      /// during encryption.
      /// </summary>
      protected internal JoP c = new JoP();

      #endregion

      #region Private data

      private int algorithm;
      private string algorithmName = "";
      private int paddingMode;
      private int cipherMode;
      /// <summary>
      /// Run state used by Transform: 0 not started, 1 still collecting a prepended IV on decrypt,
      /// 2 encrypting, 3 decrypting.
      /// </summary>
      private int state;
      private long totalBytes;
      private long processedBytes;
      private bool overwrite;
      private long initialCounter;
      private int teaRounds;
      private int xteaAlgorithm;
      private int authTagLength;
      private bool chaChaAead;
      private int salsa20Algorithm;
      private int salsaRounds;
      private int xtsDataUnitLength;
      private long xtsInitialTweak;
      private bool closeInputStream;
      private bool closeOutputStream;
      private int blockSize;
      private int keySize;
      private bool includeIV;
      private bool includeAuthTag;
      /// <summary>
      /// -1 selects the automatic iteration count in InitCipher.
      /// </summary>
      private int keyPasswordIterations;
      private bool reservedFlag;
      private bool usePlatformAes;
      /// <summary>
      /// ChaCha20 IV length in bytes, set to 12 by the constructor; InitCipher accepts only 8 or 12
      /// for ChaCha20-Poly1305.
      /// </summary>
      private int ivLength;
      private int encryptedDataEncoding;
      private JoP key = new JoP();
      private JoP inputData = new JoP();
      private JoP outputData = new JoP();
      private JoP inputFile = new JoP();
      private JoP outputFile = new JoP();
      private JoP keyPassword = new JoP();
      private JaJ inputStream = null;
      private JaJ outputStream = null;
      /// <summary>
      /// outputBuffer collects the bytes returned by one Transform call; inputBuffer keeps
      /// held-back bytes between calls of a run.
      /// </summary>
      private JoJ outputBuffer = new JoJ();
      private JoJ inputBuffer = new JoJ();
      private int teaType = 0;
      private JoP authDataBytes = new JoP();
      private JoP authTag = new JoP();
      private JoP additionalAuthData = new JoP();
      private JoP authTagHex = new JoP();
      /// <summary>
      /// Key of the last AES-GCM encryption, used with c for the IV reuse check.
      /// </summary>
      private JoP lastKey = new JoP();
      private JiB events = null;
      /// <summary>
      /// Set by OpenStreams to show which streams this run must close; CloseStreams reads them.
      /// </summary>
      private bool closeInput = false;
      private bool closeOutput = false;
      private JoP keyPasswordAlgorithm = new JoP();
      private JoP keyPasswordSalt = new JoP();

      #endregion

      #region Constructor

      public Jiw(object owner, object config, int algorithmId) : base(config)
      {
         if (owner is JiB) {
            events = (JiB)owner;
         }
         // The id is fixed at construction and chooses the algorithm name in gf and the branches
         // in the rest of the class.
         algorithm = algorithmId;
         includeIV = false;
         includeAuthTag = false;
         reservedFlag = false;
         usePlatformAes = false;
         chaChaAead = false;
         closeInputStream = true;
         closeOutputStream = true;
         blockSize = 0;
         keySize = 0;
         ivLength = 12;
         salsaRounds = 20;
         xtsDataUnitLength = 512;
         xtsInitialTweak = 0;
         // The key password algorithm is set before gq, which does not reset it, so "MD5" stays as
         // the default.
         this.M("MD5");
         // gf runs before gq so the algorithm name exists before defaults are applied; padding
         // mode 0 (PKCS7 after mapping) is then set explicitly.
         this.gf();
         this.gq();
         this.k(0);
      }

      #endregion
    }
}
