/*
 * Two read-only stream wrappers over JaJ. Jhf passes its bytes through unchanged while feeding a
 * prefix block and then every byte of its inner stream into a digest. When the inner stream
 * reports its end, Jhf stores the resulting MIC once and, if n gave it an endpoint, writes an
 * AsyncMDNVerificationData block carrying that MIC there. JhY serves its source in 4096-byte
 * chunks, can rewrite bare LF bytes to CRLF as it fills, and lets Nc push bytes back in front of
 * the unread data. In each class the sync and async read paths share the same buffer and position
 * fields.
 */
using System;

namespace alviVia {

    /// <summary>
    /// Serves the prefix bytes first and then the inner stream's chunks from one buffer, digesting
    /// each chunk as it is loaded rather than as it is read out. R, i and P return nothing useful
    /// until a refill has hit the end of the inner stream.
    /// </summary>
    internal sealed class Jhf : JaJ {

        /// <summary>
        /// Index of the next byte to hand out from buffer; valid data runs from readPos up to
        /// bufferLen.
        /// </summary>
        int readPos;

        int cryptoMode = 0;		//the digest algorithm id

        /// <summary>
        /// Can be 0 or negative after the inner stream ends, and every read path checks for that
        /// instead of for zero only.
        /// </summary>
        int bufferLen = 0;

        /// <summary>
        /// Guards Finish and FinishAsync so the MIC is taken and the endpoint written at most once,
        /// even when reads continue past the end.
        /// </summary>
        bool closed = false; //flag to see if we have finished the digest.

        byte[] buffer = new byte[65536]; //our internal one-size-fits-all buffer.

        byte[] mic = null;	//output mic

        string endpoint = ""; 		//target for the async MDN verification data

        string mdnOptions = "";		//signed MDN options

        string fileName = "";		//name passed along with the target

        string customData = "";		//custom data from caller

        JaJ inner = null;	//internal ("input") stream

        ox digest = null;	//internal digest object

        /// <summary>
        /// Digest setup must come before the prefix is digested, otherwise the prefix bytes would
        /// be missing from the MIC.
        /// </summary>
        public Jhf(JaJ input, string initialData, int digestAlgId) {

            inner = input;		//the input stream
            cryptoMode = digestAlgId;	//the digest algorithm id

            this.InitDigest();

            // An empty prefix is left as is: nothing is digested, bufferLen stays 0, and the first
            // read goes straight to the inner stream.
            if (initialData.Length > 0) {

                // make sure the initial data ends with a blank line

                if (!initialData.EndsWith("\r\n\r\n", StringComparison.Ordinal))
                {
                    // Only one CRLF is added when the text already ends in one, so "X\r\n" becomes
                    // "X\r\n\r\n" and "X" becomes "X\r\n\r\n".
                    if (initialData.EndsWith("\r\n", StringComparison.Ordinal))
                    {
                        initialData += "\r\n";
                    }
                    else
                    {
                        initialData += "\r\n\r\n";
                    }
                }
            }

            // The prefix is digested and served exactly as encoded here, so the MIC covers these
            // bytes followed by the inner stream's bytes.
            byte[] cachebytes = JqY.Ux(initialData);

            //lets put the default input data in the buffer
            UpdateDigest(cachebytes);
            //move it over
            System.Array.Copy(cachebytes, 0, buffer, 0, cachebytes.Length);
            bufferLen = cachebytes.Length;
        }

        /// <summary>
        /// Must be called before the inner stream's end is read, because Finish reads these fields
        /// only at that moment. An empty ep turns off the endpoint write.
        /// </summary>
        public void n(string ep, string ep_opts, string fname, string cust) {
            endpoint = ep;
            mdnOptions = ep_opts;
            fileName = fname;
            customData = cust;
        }

        /// <summary>
        /// Null until the end of input has been read, or always null when the algorithm id matched
        /// no digest.
        /// </summary>
        public byte[] R() {
            return mic;
        }

        /// <summary>
        /// Same gate as R: null passes straight through, and only a computed MIC goes through
        /// JqY.Qy.
        /// </summary>
        public byte[] i() {
            return (mic == null ? null : JqY.Qy(mic, false));
        }

        /// <summary>
        /// Returns the next byte as 0 to 255, or -1 once the inner stream is exhausted. Hitting the
        /// end here can trigger Finish and its endpoint write.
        /// </summary>
        public override int Ql() {

            if (readPos >= bufferLen) {
                FillBuffer();	//if all data was consumed, refill it, otherwise cache stays
            }

            if ((bufferLen > 0)) {
                return buffer[readPos++] & 0xff;
            }

            return -1;
        }

        public override int Wd(byte[] b) {  	//read with full buffer

            return this.T(b, 0, b.Length);
        }

        public override async System.Threading.Tasks.Task<int> WG(byte[] b) { //read with full buffer

            return await this.k(b, 0, b.Length);
        }

        /// <summary>
        /// Returns -1 only when no byte at all is left. Otherwise it returns between 1 and count
        /// bytes, stopping short when the input runs out in the middle of the request.
        /// </summary>
        public override int T(byte[] b, int offset, int count) {

            // Taking the first byte through Ql lets end-of-input be reported as -1 before anything
            // is written into b.
            int readbyte = this.Ql();	//one byte to make sure there's data

            if (readbyte == -1) {
                return -1;
            }

            b[offset] = (byte)readbyte;

            int bytesread = 1;
            while (bytesread < count) {
                if (readPos >= bufferLen) {
                    FillBuffer(); //if all data was consumed, refill it, otherwise cache stays
                }
                if ((bufferLen <= 0)) {
                    break;	//when we run out of data, break so we can pass what we have
                }
                // Takes the smaller of what the caller still needs and what is left in buffer. For
                // example, count 10 with 1 byte already read and 4 buffered copies 4 and loops for
                // more.
                int tocopy = Math.Min(count - bytesread, bufferLen - readPos);

                Jq.W(buffer, readPos, b, offset + bytesread, tocopy);
                bytesread += tocopy;
                readPos += tocopy;
            }

            return bytesread;
        }

        /// <summary>
        /// Same steps as T, but the first byte is fetched with the synchronous Ql and later refills
        /// use FillBufferAsync.
        /// </summary>
        public override async System.Threading.Tasks.Task<int> l(byte[] b, int offset, int count, System.Threading.CancellationToken token) {

            int readbyte = this.Ql();	//one byte to make sure there's data

            if (readbyte == -1) { return -1; }

            b[offset] = (byte)readbyte;

            int bytesread = 1;
            while (bytesread < count) {
                if (readPos >= bufferLen) {
                    await FillBufferAsync(); //if all data was consumed, refill it, otherwise cache stays
                }
                if ((bufferLen <= 0)) { break; }    //when we run out of data, break so we can pass what we have
                int tocopy = Math.Min(count - bytesread, bufferLen - readPos);

                Jq.W(buffer, readPos, b, offset + bytesread, tocopy);
                bytesread += tocopy;
                readPos += tocopy;
            }

            return bytesread;
        }

        /// <summary>
        /// Reports only the inner stream's figure and leaves out bytes still held in buffer.
        /// </summary>
        public override int Qe() {
            return inner.Qe();
        }

        public override void QN() {
            inner.QN();
        }

        /// <summary>
        /// Every chunk is digested once, when it is loaded, so the MIC does not depend on how
        /// callers split their reads.
        /// </summary>
        void FillBuffer() {

            bufferLen = inner.T(buffer, 0, buffer.Length);
            readPos = 0;

            //at the end of the input, finish the digest
            if ((bufferLen <= 0)) {
                Finish();
            }
            else {
                UpdateDigest(buffer, 0, bufferLen);
            }

        }

        /// <summary>
        /// Mirrors FillBuffer, using the inner stream's async read and FinishAsync.
        /// </summary>
        async System.Threading.Tasks.Task FillBufferAsync() {

            bufferLen = await inner.k(buffer, 0, buffer.Length);
            readPos = 0;

            //at the end of the input, finish the digest
            if ((bufferLen <= 0)) {
                await this.FinishAsync();
            }
            else {
                this.UpdateDigest(buffer, 0, bufferLen);
            }
        }

        /// <summary>
        /// Ids map as 1 sha1, 2 md5 (skipped when JY.biq is set), 3 sha-224, 4 sha-256, 5 sha-384,
        /// 6 sha-512. Any other id leaves digest null, so no MIC is made and P returns "".
        /// </summary>
        void InitDigest() {

            try {

                if ((cryptoMode == 2 && !JY.biq)) {
                    digest = new ox("md5");
                }
                if ((cryptoMode == 1))
                {
                    digest = new ox("sha1");
                }
                if ((cryptoMode == 4)) {
                    digest = new ox("sha-256");
                }
                if ((cryptoMode == 5))
                {
                    digest = new ox("sha-384");
                }
                if ((cryptoMode == 6)) {
                    digest = new ox("sha-512");
                }
                if ((cryptoMode == 3)) {
                    digest = new ox("sha-224");
                }
                if ((digest != null)) {
                    digest.j();
                }
            }
            catch (Exception ex) {
                // Any failure while creating or starting the digest is rethrown as a Jqo with code
                // 10220.
                throw new Jqo(10220, "Unknown crypto error: " + Jqo.B(ex));
            }
        }

        void UpdateDigest(byte[] array) {
            if (digest != null){
                digest.Y(array);
            }
        }

        void UpdateDigest(byte[] array, int offset, int count) {
            if (digest != null) {
                digest.cK(array, offset, count);
            }
        }

        /// <summary>
        /// closed is set before the endpoint write, so a failed write is not tried again on later
        /// reads.
        /// </summary>
        void Finish() {
            if (!closed) {
                closed = true;
                if ((digest != null)) {
                     mic = digest.w();
                }
                // The block text is P's output (MIC, algorithm name and a trailing CRLF) plus the
                // MDN options, with CustomData added only when JqY.bL rejects customData.
                if (!(endpoint.Equals(""))) {

                    JaP cd = new JaP();
                    cd.mQ("<AsyncMDNVerificationData>\n");
                    cd.mQ("<OriginalContentMIC>" + P() + "</OriginalContentMIC>\n");
                    cd.mQ("<OriginalMDNOptions>" + mdnOptions + "</OriginalMDNOptions>\n");
                    if (!JqY.bL(customData)) {
                        cd.mQ("<CustomData>" + customData + "</CustomData>\n");
                    }
                    cd.mQ("</AsyncMDNVerificationData>\n");

                    Jox ot = new Jox(endpoint, fileName);
                    byte[] check = JqY.Ux(cd.V());

                    Jad oh = null;
                    try {
                        oh = new Jad(ot);
                        oh.O(check, 0, check.Length);
                    }
                    catch (System.IO.IOException ex) {
                        throw new Jqo(ex, 10614, Jqo.B(ex));
                    }
                    finally {
                        //close and dispose
                        try {
                            if ((oh != null)) {
                                oh.QN();
                            }
                        }
                        catch (System.IO.IOException) {
                            //eat it
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Async twin of Finish with the same once-only guard. Only the write is awaited, and
        /// closing stays synchronous.
        /// </summary>
        async System.Threading.Tasks.Task FinishAsync() {

            if (!closed) {
                closed = true;
                if ((digest != null)) {
                    mic = digest.w();
                }
                if (!(endpoint.Equals(""))) {

                    JaP cd = new JaP();
                    cd.mQ("<AsyncMDNVerificationData>\n");
                    cd.mQ("<OriginalContentMIC>" + P() + "</OriginalContentMIC>\n");
                    cd.mQ("<OriginalMDNOptions>" + mdnOptions + "</OriginalMDNOptions>\n");
                    if (!(JqY.bL(customData))) {
                        cd.mQ("<CustomData>" + customData + "</CustomData>\n");
                    }
                    cd.mQ("</AsyncMDNVerificationData>\n");

                    Jox ot = new Jox(endpoint, fileName);
                    byte[] check = JqY.Ux(cd.V());

                    Jad oh = null;
                    try {
                        {
                            oh = new Jad(ot);
                            await oh.Al(check, 0, check.Length);
                        }
                    }
                    catch (System.IO.IOException ex) {
                        throw new Jqo(ex, 10614, Jqo.B(ex));
                    }
                    finally {
                        //close and dispose
                        try {
                            if ((oh != null)) {
                                oh.QN();
                            }
                        }
                        catch (System.IO.IOException) {
                            //eat it
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives "" when no MIC exists. Otherwise it gives the JqY.UQ text of i(), then ", " and
        /// the algorithm name, then CRLF.
        /// </summary>
        public string P() {
            string ans = "";
            if (mic != null) {

                ans += JqY.UQ(this.i());

                if ((cryptoMode == 2)) { ans += ", md5" + "\r\n"; }

                else if ((cryptoMode == 1)) { ans += ", sha1" + "\r\n"; }

                else if ((cryptoMode == 4)) { ans += ", sha-256" + "\r\n"; }

                else if ((cryptoMode == 5)) { ans += ", sha-384" + "\r\n"; }

                else if ((cryptoMode == 6)) { ans += ", sha-512" + "\r\n"; }

                else if ((cryptoMode == 3)) { ans += ", sha-224" + "\r\n"; }
            }
            return ans;
        }
    }

    /// <summary>
    /// Plain mode passes source bytes through unchanged. In convert mode each refill is rewritten
    /// before it is served.
    /// </summary>
    internal sealed class JhY : JaJ {

        byte[] buffer = new byte[4096];
        int position = 0;
        int length = 0;
        JaJ source = null;
        /// <summary>
        /// Set only through the two-argument constructor, and checked on every refill.
        /// </summary>
        bool convertLineEnds = false;

        public JhY(JaJ source) {
            this.source = source;
        }
        //optionally converts bare LF line endings to CRLF.
        public JhY(JaJ source, bool usess) : this(source) {
            convertLineEnds = usess;
        }

        /// <summary>
        /// Unread buffered bytes plus the source's count, never below 0. For example, 10 buffered,
        /// 0 consumed and a source figure of 5 gives 15.
        /// </summary>
        public override int Qe() {
            int avail = length - position + source.Qe();
            return (avail > 0 ? avail : 0);
        }

        /// <summary>
        /// Returns -1 only when the source is exhausted before any byte was copied; otherwise it
        /// returns the number copied, which is less than count when the source ends.
        /// </summary>
        public override int T(byte[] b, int offset, int count) {
            int totallyread = 0;
            while (totallyread < count) {
                if (position >= length) {
                    Fill();
                    // A refill that loads nothing means end of input, because Fill maps a negative
                    // read count to 0.
                    if ((length == 0)) { return (totallyread == 0 ? -1 : totallyread); }
                }
                int amtToRead = (count - totallyread);
                if ((length - position) < amtToRead) { amtToRead = length - position; }
                Array.Copy(buffer, position, b, offset, amtToRead);
                position += amtToRead;
                offset += amtToRead;
                totallyread += amtToRead;
            }
            return totallyread;
        }

        public override async System.Threading.Tasks.Task<int> l(byte[] b, int offset, int count, System.Threading.CancellationToken token) {
            int totallyread = 0;
            while (totallyread < count) {
                if (position >= length) {
                    await this.FillAsync();
                    if ((length == 0)) { return (totallyread == 0 ? -1 : totallyread); }
                }
                int amtToRead = (count - totallyread);
                if ((length - position) < amtToRead) { amtToRead = length - position; }
                Array.Copy(buffer, position, b, offset, amtToRead);
                position += amtToRead;
                offset += amtToRead;
                totallyread += amtToRead;
            }
            return totallyread;
        }

        public override int Wd(byte[] b) {
            return T(b, 0, b.Length);
        }

        public override async System.Threading.Tasks.Task<int> WG(byte[] b) {
            return await this.k(b, 0, b.Length);
        }

        /// <summary>
        /// Unlike T, running out of data here throws IOException instead of returning -1.
        /// </summary>
        public override int Ql() {

            if (position >= length) {
                this.Fill();
                if ((length == 0)) throw new System.IO.IOException("No more data.");
            }
            return (buffer[position++] & 0xff);

        }

        public override void QN() {
            this.source.QN();
        }

        /// <summary>
        /// Puts pa ahead of the unread bytes, so the next reads return pa first. For example, 3
        /// bytes pushed back with 10 unread gives length 13 in a 4096-byte array; a longer total
        /// gets an array of exactly that size.
        /// </summary>
        public void Nc(byte[] pa) {
            int len = pa.Length + (length - position);
            byte[] hold = new byte[len > 4096 ? len : 4096];
            Array.Copy(pa, 0, hold, 0, pa.Length);
            Array.Copy(buffer, position, hold, pa.Length, length - position);

            buffer = hold;
            position = 0;
            length = len;
        }

        /// <summary>
        /// Refills only once everything buffered has been consumed, because position and length are
        /// reset to 0 and the old contents are overwritten.
        /// </summary>
        void Fill() {
            if (convertLineEnds == true) {
                position = length = 0;

                // Reading 4095 leaves one slot free for the extra byte fetched below.
                length = source.T(buffer, position, 4095);  //leave room for one more byte
                if (length < 0) { length = 0; }

                if (length > 0) {

                    // If the chunk ends in CR, the next byte is pulled into this chunk. That keeps
                    // a CRLF pair from being split across refills, which would make its LF look
                    // bare at the start of the next chunk.
                    if (buffer[length - 1] == 13) {  //if the data ends with a CR, read one more byte

                        if (source.T(buffer, length, 1) == 1) {
                            length++;
                        }
                    }

                    Jqz cache = new Jqz(length);

                    int start = 0;
                    for (int i = 0; i < length; i++) {	//replace bare LF with CRLF
                        // An LF counts as bare when it starts the chunk or follows anything but
                        // CR. The text before it goes to the cache, then CRLF, so "a\nb" (3 bytes)
                        // becomes "a\r\nb" (4 bytes).
                        if ((buffer[i] == 10 && (i == 0 || (i > 0 && buffer[i - 1] != 13)))) {
                            cache.k(buffer, start, i);
                            cache.C("\r\n");
                            start = i + 1;
                        }
                    }

                    //if there's anything left over
                    if (start < length) {
                        cache.k(buffer, start, length);
                    }

                    // Converted output that still fits is copied back into the current array.
                    // Larger output replaces the array, so buffer can grow past 4096 bytes.
                    if ((cache.D() <= 4096)) {
                        System.Array.Copy(cache.H(), 0, buffer, 0, cache.D());
                    }
                    else {
                        buffer = cache.H();
                    }

                    length = cache.D();
                }
            }
            else {
                position = length = 0;
                // Plain mode fills the whole array with no rewriting.
                length = source.T(buffer, position, 4096);

                if (length < 0) { length = 0; }
            }
        }

        /// <summary>
        /// Async twin of Fill, with the same CR lookahead and LF rewriting, driven by the source's
        /// async read.
        /// </summary>
        async System.Threading.Tasks.Task FillAsync() {
            position = length = 0;
            if (convertLineEnds == true) {

                length = await source.k(buffer, position, 4095);  //leave room for one more byte
                if (length < 0) { length = 0; }

                if (length > 0) {

                    if (buffer[length - 1] == 13) {  //if the data ends with a CR, read one more byte

                        int read = await source.k(buffer, length, 1);
                        if (read == 1) {
                            length++;
                        }
                    }

                    Jqz cache = new Jqz(length);

                    int start = 0;
                    for (int i = 0; i < length; i++) {	//replace bare LF with CRLF
                        if ((buffer[i] == 10 && (i == 0 || (i > 0 && buffer[i - 1] != 13)))) {
                            cache.k(buffer, start, i);
                            cache.C("\r\n");
                            start = i + 1;
                        }
                    }

                    //if there's anything left over
                    if (start < length) {
                        cache.k(buffer, start, length);
                    }

                    if ((cache.D() <= 4096)) {
                        System.Array.Copy(cache.H(), 0, buffer, 0, cache.D());
                    }
                    else {
                        buffer = cache.H();
                    }

                    length = cache.D();
                }
            }
            else {
                length = await source.k(buffer, position, 4096);

                if (length < 0) { length = 0; }
            }
        }
    }
}
