/*
 * Reads and writes OpenPGP-style ASCII-armored blocks: BEGIN and END lines, armor headers, an
 * encoded body, a checksum line, and clear-signed text followed by a signature block. It works
 * either on a whole text at once (C parses, R builds) or as a stream. A streaming read starts with
 * j or M, then pulls bytes with z, n and their async twins. A streaming write starts with GG or
 * Gw, takes bytes through S and t, and ends with ld or lG. Parsing is one state machine in
 * ProcessLine whose state field runs 0 (await BEGIN), 1 (headers), 2 (signed text), 3 (body), 4
 * (checksum seen) and 5 (END read). Reading moves bytes from inputBuffer through ReadLine into
 * dataBuffer via FillBuffer; writing gathers bytes in dataBuffer (or clear text in inputBuffer)
 * until Flush encodes them. The running checksum is kept in crc, and every synchronous path has an
 * async twin with the same steps.
 */
using System;
using System.Threading.Tasks;
namespace alviVia {
    internal sealed class Jid : Jqr, JiK, Jih {
        /// <summary>
        /// Capacity of both dataBuffer and inputBuffer. FillBuffer stops decoding once dataLength
        /// reaches it, and the write paths flush a buffer as soon as it is full.
        /// </summary>
        private const int BufferSize = 1572864;
        /// <summary>
        /// Start value for the running checksum. The streaming start calls and ComputeChecksum use
        /// it, while Reset leaves crc at 0, so the start calls must set it after Reset.
        /// </summary>
        private const int CrcInit = 11994318;
        /// <summary>
        /// armorType value for pass-through input. j and M set it when the first byte is missing or
        /// fails Jiu.YO. FillBuffer then copies input as is, the writers send bytes straight to
        /// output, and GG and ld write no armor.
        /// </summary>
        private const int RawData = 99;
        /// <summary>
        /// Number of bytes FillBuffer asks from input per call when in pass-through mode.
        /// </summary>
        private const int RawReadSize = 101;

        /// <summary>
        /// Either an index for GetArmorName (0..6) or RawData. ProcessLine changes it from 6 to 5
        /// while reading a signature block and back to 6 at its END.
        /// </summary>
        private int armorType;
        /// <summary>
        /// Parse or write stage, using the numbers described for ProcessLine. On writing, 2 means
        /// the clear text is still open and Flush must write the signature BEGIN before any body
        /// bytes.
        /// </summary>
        private int state;
        /// <summary>
        /// Width of encoded body lines on writing and the limit used for header wrapping. Reset
        /// sets it to 64.
        /// </summary>
        private int lineLength;
        /// <summary>
        /// Stays true until the first line of signed text has been read. It decides whether a line
        /// break separates lines, and at END whether the block was a clear-signed message.
        /// </summary>
        private bool firstLine;
        private bool wrapHeaders;
        /// <summary>
        /// Read cursor into dataBuffer; bytes from readPos up to dataLength are still to be handed
        /// out by z and n.
        /// </summary>
        private int readPos;
        /// <summary>
        /// Number of valid bytes in dataBuffer. When reading, these are decoded bytes to hand out;
        /// when writing, they are bytes waiting for Flush to encode.
        /// </summary>
        private int dataLength;
        /// <summary>
        /// Cursor into inputBuffer for ReadLine. ReadLine keeps it across calls so bytes after one
        /// line are used by the next call.
        /// </summary>
        private int inputPos;
        /// <summary>
        /// When reading, the number of bytes last read into inputBuffer. When writing, the number
        /// of clear-text bytes waiting there for Flush.
        /// </summary>
        private int inputLength;
        /// <summary>
        /// Running checksum over the body bytes, carried across FillBuffer calls on reading and
        /// Flush calls on writing.
        /// </summary>
        private int crc;
        private JaJ input;
        private JaJ output;
        private Jii progress;
        private Joe headerNames = new Joe();
        private Joe headerValues = new Joe();
        private JoP messageData = new JoP();
        private JoP hashHeader = new JoP();
        private JoP signedText = new JoP();
        private byte[] dataBuffer = new byte[BufferSize];
        /// <summary>
        /// Shared carry-over buffer. On reading it holds decoded bytes that did not fit dataBuffer.
        /// On writing it holds an unfinished clear-text line or encoded characters short of a full
        /// lineLength line.
        /// </summary>
        private JoP pending = new JoP();
        private byte[] inputBuffer = new byte[BufferSize];

        /// <summary>
        /// Reset runs first so that it does not touch the Version header added below. The header is
        /// only added when JqY.bL rejects the string from Jiu.E. Unlike Reset, this constructor
        /// also clears input, output and progress.
        /// </summary>
        public Jid() {
            Reset();
            string version = Jiu.E();
            if (!JqY.bL(version)) {
                headerNames.mI("Version");
                headerValues.mI(version);
            }
            readPos = 0;
            dataLength = 0;
            inputPos = 0;
            inputLength = 0;
            crc = 0;
            input = null;
            output = null;
            progress = null;
        }

        //Public methods

        public int g() {
            return headerNames.t();
        }

        /// <summary>
        /// Applies the same count to both header lists so a name and its value always sit at the
        /// same index. ProcessLine calls it with the current count plus one to append a header.
        /// </summary>
        public void M(int count) {
            headerNames.my(count);
            headerValues.my(count);
        }

        public string w(int index) {
            return headerNames.mQ(index);
        }

        public void X(int index, string s) {
            headerNames.Qy(index, s);
        }

        public string B(int index) {
            return headerValues.mQ(index);
        }

        public void w(int index, string s) {
            headerValues.Qy(index, s);
        }

        public int V() {
            return armorType;
        }

        public void D(int type) {
            armorType = type;
        }

        /// <summary>
        /// Only WriteArmorHeader reads this flag, to decide whether long header values are split
        /// over several lines. Reset turns it back on.
        /// </summary>
        public void k(bool wrap) {
            wrapHeaders = wrap;
        }

        public string X() {
            return signedText.F();
        }

        /// <summary>
        /// Sets the clear text that R writes when armorType is 6; C fills the same field when it
        /// parses a clear-signed message.
        /// </summary>
        public void i(string s) {
            signedText.M(s);
        }

        public string R() {
            return hashHeader.F();
        }

        /// <summary>
        /// Sets the value written after "Hash: " for clear-signed output. When parsing, ProcessLine
        /// joins several Hash headers here with commas.
        /// </summary>
        public void n(string s) {
            hashHeader.M(s);
        }

        public byte[] q() {
            return messageData.t();
        }

        public int n() {
            return messageData.L();
        }

        /// <summary>
        /// Sets the body that R appends between the headers and the checksum line; C collects the
        /// parsed body lines here.
        /// </summary>
        public void n(byte[] data, int length) {
            messageData.V(data, length);
        }

        public int lO() {
            return 0;
        }

        /// <summary>
        /// Parses a complete armored text by splitting it at "\n", feeding each line to
        /// ProcessLine, and routing that line's result by the state it leaves behind. With partial
        /// set, the input may hold no block at all, and text.wp is given the position just past the
        /// last line used.
        /// </summary>
        public void C(JoP text, bool partial) {
            // Empty input is rejected before Reset runs, so the fields from an earlier parse stay
            // as they were.
            if (!(text.L() > 0)) throw new Jqo(101, Jiu.YP(101));
            Reset();
            JoP current = new JoP();
            JoP line = new JoP();

            int lastPos = 0;
            int crIndex = 0;
            string content = text.F();

            do {
                lastPos = crIndex;
                // Ordinal search for the next line break, starting at lastPos.
                crIndex = content.IndexOf("\n", lastPos, System.StringComparison.Ordinal);
                // A last line without a line break ends at text.L(). For example, with "ab\ncd"
                // the first pass takes positions 0..2 ("ab"), the second pass finds no break and
                // takes 3..5 ("cd"), and crIndex then becomes 6, which ends the loop.
                crIndex = crIndex < 0 ? text.L() : crIndex;
                current.M(JqY.UO(content, lastPos, crIndex));
                Jiu.Yu(current);

                line.H();
                ProcessLine(current, line);

                // The state after ProcessLine identifies what the line was. State 2 lines are
                // clear text, state 3 lines are body, and the line that moved the state to 4
                // produced the four checksum characters.
                switch (state) {
                    case 2:
                        signedText.B(line.t(), line.L());
                        break;
                    case 3:
                        messageData.B(line.t(), line.L());
                        break;
                    case 4:
                        // The checksum over messageData is computed from scratch starting at
                        // CrcInit, after messageData.k() has run, and is compared with the four
                        // characters from the "=" line. A mismatch raises 103.
                        JoP computedCheck = new JoP();
                        messageData.k();
                        ComputeChecksum(messageData, computedCheck);
                        if (!computedCheck.z(line.F())) throw new Jqo(103, Jiu.YP(103));
                        break;
                }
                // Skips the line break. The loop also ends as soon as END has been read (state 5),
                // so any text after the block is left unparsed.
                crIndex += 1;
            } while (crIndex <= text.L() && !(state == 5));

            // A complete parse must reach END. Only a partial parse may stop in state 0, meaning
            // no BEGIN line was found.
            if (state != 5 && (!partial || state != 0)) throw new Jqo(101, Jiu.YP(101));
            
            if (partial) text.wp(crIndex);
        }

        /// <summary>
        /// Builds a whole armored text from the stored fields. For a clear-signed message (type 6)
        /// it first writes the signed text, and then the rest follows as a type 5 signature block.
        /// armorType itself is not changed, because a local copy of the type is used.
        /// </summary>
        public void R(JoP result) {
            JoP checksum = new JoP();

            int type = armorType;
            if (type == 6) {
                // The armored text is in clear text
                // Write BEGIN PGP SIGNED MESSAGE
                WriteArmorHeader(type, result, true);

                // Write text
                // Replace leading dashes with DASH SPACE
                int lastPos = 0;
                int crIndex = 0;

                do {
                    lastPos = crIndex;
                    // Splits signedText at line breaks in the same way C splits its input, so a
                    // last line without a break is still written.
                    crIndex = signedText.QG("\n", lastPos);
                    crIndex = crIndex < 0 ? signedText.L() : crIndex;

                    JoP line = new JoP();
                    line.t(signedText.wT(lastPos), crIndex - lastPos);
                    // EscapeLine puts "- " in front of lines that start with a dash and adds the
                    // line ending. This keeps a text line from being read back as a BEGIN or END
                    // line.
                    EscapeLine(line);
                    result.j(line.F());

                    crIndex += 1;
                } while (!(crIndex > signedText.L()));

                // Signature should be in data
                type = 5;
            }

            // Write armor headers
            WriteArmorHeader(type, result, false);

            // Write data
            result.Qo(messageData.t(), messageData.L());
            // Makes sure the "=" checksum line starts on its own line even when messageData does
            // not end with a line break.
            if (!(result.wM(result.L() - 1) == '\n')) result.j(Jqf.O);

            // Write checksum
            result.j("=");

            // The checksum is computed over messageData as stored, starting at CrcInit.
            ComputeChecksum(messageData, checksum);

            result.j(checksum.F());
            result.j(Jqf.O);

            // Write footer
            result.j("-----END ");
            result.j(GetArmorName(type));
            result.j("-----");
            result.j(Jqf.O);
        }

        /// <summary>
        /// Linear search with ordinal string equality; the first matching name wins. It returns -1
        /// when the name is not found or when Jiu.YD accepts the name. ProcessLine uses it to merge
        /// repeated headers.
        /// </summary>
        public int V(string name) {
            if (Jiu.YD(name)) return -1;
            for (int i = 0; i < g(); i++) {
                if (name.Equals(w(i))) return i;
            }
            return -1;
        }

        /// <summary>
        /// Listener that ReportProgress calls with each byte count read from input; Reset leaves it
        /// in place.
        /// </summary>
        public void u(Jii listener) {
            progress = listener;
        }

        /// <summary>
        /// Starts a streaming read. It must come before z, n, lv or Wf, because it sets input and
        /// reads up to the end of the headers. crc is set after Reset because Reset zeroes it.
        /// </summary>
        public void j(JaJ source, bool allowEmpty) {
            Reset();
            input = source;
            crc = CrcInit;

            // Input that does not start with ASCII is passed through as raw data
            byte[] first = new byte[1];
            JoP asciiData, data;
            int read;
            try {
                read = input.T(first, 0, 1);
                // An input with no bytes is accepted only with allowEmpty; in that case it becomes
                // pass-through with an empty buffer, so the first read returns -1.
                if (!allowEmpty && read < 1) throw new Jqo(141, Jiu.YP(141));
                ReportProgress(read);
                if (read < 1 || !Jiu.YO((byte)(first[0] & 255))) {
                    // The single byte already taken is kept as dataBuffer[0] with dataLength 1 and
                    // readPos 0, so the first z call returns it before FillBuffer reads any more.
                    if (read > 0) dataBuffer[dataLength++] = (byte)(first[0] & 255);
                    armorType = RawData;
                    return;
                }
            } catch (System.IO.IOException e) {
                throw new Jqo(115, "An I/O exception has occurred: " + Jqo.B(e));
            }

            // Detect Armor start
            asciiData = new JoP();
            // The first byte seeds the line buffer, so ReadLine appends the rest of the first line
            // to it and nothing read so far is lost.
            asciiData.V(first, 1); 
            data = new JoP();
            while (true) {
                int length = 0;
                length = ReadLine(asciiData);
                // Running out of input before the headers end is reported as error 101.
                if (length < 0) throw new Jqo(101, Jiu.YP(101));
                ProcessLine(asciiData, data);
                asciiData.H();
                data.H();
                // The line that ends the headers (or the BEGIN of a signature) yields no data, so
                // clearing data on each pass drops nothing. Body lines are decoded later by
                // FillBuffer.
                if (state == 2 || state == 3 || state == 4) break;
            }
        }

        /// <summary>
        /// Async twin of j with the same steps, awaiting input.k in place of input.T and
        /// ReadLineAsync in place of ReadLine.
        /// </summary>
        public async Task M(JaJ source, bool allowEmpty) {
            Reset();
            input = source;
            crc = CrcInit;

            // Input that does not start with ASCII is passed through as raw data
            byte[] first = new byte[1];
            JoP asciiData, data;
            int read;
            try {
                read = await input.k(first, 0, 1);
                if (!allowEmpty && read < 1) throw new Jqo(141, Jiu.YP(141));
                ReportProgress(read);

                if (read < 1 || !Jiu.YO((byte)(first[0] & 255))) {
                    if (read > 0) dataBuffer[dataLength++] = (byte)(first[0] & 255);
                    armorType = RawData;
                    return;
                }
            } catch (System.IO.IOException e) {
                throw new Jqo(115, "An I/O exception has occurred: " + Jqo.B(e));
            }

            // Detect Armor start
            asciiData = new JoP();
            asciiData.V(first, 1);
            data = new JoP();

            while (true) {
                int length = 0;
                length = await ReadLineAsync(asciiData);
                if (length < 0) throw new Jqo(101, Jiu.YP(101));
                ProcessLine(asciiData, data);
                asciiData.H();
                data.H();
                if (state == 2 || state == 3 || state == 4) break;
            }
        }

        public int Wf(byte[] buffer, int count) {
            return n(buffer, count, false);
        }

        public async Task<int> WJ(byte[] buffer, int count) {
            return await P(buffer, count, false);
        }

        /// <summary>
        /// Fills buffer from index 0 with up to count bytes. When the first byte comes back as -1
        /// it returns -1; otherwise it returns the number of bytes stored. For example, with count
        /// 10 and 5 bytes buffered: z takes one byte, 4 more are copied (total 5), and the loop
        /// refills; if the refill is empty it returns 5.
        /// </summary>
        public int n(byte[] buffer, int count, bool readText) {
            int total = z(readText);
            if (total == -1) return total;

            // The first byte is always consumed and stored at index 0, so the copy loop starts at
            // index 1 with one fewer byte left to fetch.
            buffer[0] = (byte)total;
            total = 1;
            count -= 1;

            int len = 0;

            while (count > 0) {
                if (readPos >= dataLength) {
                    FillBuffer(readText);
                    // An empty refill means the input has no more data for this stage, so a short
                    // count is returned rather than -1.
                    if (dataLength == 0) break;
                }

                // Takes whichever is smaller: what the caller still wants or what is left unread
                // in dataBuffer.
                len = count < dataLength - readPos ? count : dataLength - readPos;
                Jiu.Y(dataBuffer, readPos, buffer, total, len);
                count -= len;
                readPos += len;
                total += len;
            }
            return total;
        }

        /// <summary>
        /// Async twin of n, awaiting GM and FillBufferAsync.
        /// </summary>
        public async Task<int> P(byte[] buffer, int count, bool readText) {
            int total = await GM(readText);
            if (total == -1) return total;

            buffer[0] = (byte)total;
            total = 1;
            count -= 1;

            int len = 0;

            while (count > 0) {
                if (readPos >= dataLength) {
                    await FillBufferAsync(readText);
                    if (dataLength == 0) break;
                }

                len = count < dataLength - readPos ? count : dataLength - readPos;
                Jiu.Y(dataBuffer, readPos, buffer, total, len);
                count -= len;
                readPos += len;
                total += len;
            }
            return total;
        }

        public int lv() {
            return z(false);
        }

        public async Task<int> lU() {
            return await GM(false);
        }

        /// <summary>
        /// Returns the next byte as 0..255, refilling first when dataBuffer is used up, or -1 when
        /// the refill produced nothing. readText true reads the clear text of a signed message, and
        /// false reads decoded body bytes.
        /// </summary>
        public int z(bool readText) {
            int result = -1;

            if (readPos >= dataLength) {
                FillBuffer(readText);
                if (dataLength == 0) return result;
            }

            result = dataBuffer[readPos++] & 255;

            return result;
        }

        /// <summary>
        /// Async twin of z.
        /// </summary>
        public async Task<int> GM(bool readText) {
            int result = -1;

            if (readPos >= dataLength) {
                await FillBufferAsync(readText);
                if (dataLength == 0) return result;
            }

            result = dataBuffer[readPos++] & 255;

            return result;
        }

        /// <summary>
        /// Starts a streaming write. It does not call Reset, so the headers, armorType, hash header
        /// and line settings set beforehand are used. In pass-through mode nothing is written here.
        /// </summary>
        public void GG(JaJ destination) {
            output = destination;
            pending.H();
            readPos = 0;
            dataLength = 0;
            inputPos = 0;
            inputLength = 0;
            crc = CrcInit;
            if (armorType == RawData) return;

            // Write BEGIN
            state = armorType == 6 ? 2 : 3;
            JoP header = new JoP();
            // For type 6, only the Hash header is written, because that is the header block of the
            // clear-signed part.
            WriteArmorHeader(armorType, header, armorType == 6);
            WriteOutput(header.t(), 0, header.L());
        }
        
        /// <summary>
        /// Async twin of GG.
        /// </summary>
        public async Task Gw(JaJ destination) {
            output = destination;
            pending.H();
            readPos = 0;
            dataLength = 0;
            inputPos = 0;
            inputLength = 0;
            crc = CrcInit;
            if (armorType == RawData) return;

            // Write BEGIN
            state = armorType == 6 ? 2 : 3;
            JoP header = new JoP();
            WriteArmorHeader(armorType, header, armorType == 6);
            await WriteOutputAsync(header.t(), 0, header.L());
        }

        /// <summary>
        /// Ends a streaming write. Flush(false) closes any open clear text and encodes whole lines,
        /// and the characters left in pending become the last short body line. The "=" checksum
        /// line and the END line follow. For a clear-signed message, the END names the signature
        /// (type 5) because the encoded body is the signature.
        /// </summary>
        public void ld(bool last) {
            if (armorType == RawData) return;
            // Write buffered data
            Flush(false);

            // Write the last partial line
            if (pending.L() > 0) {
                pending.j(Jqf.O);
                WriteOutput(pending.t(), 0, pending.L());
                pending.H();
            }

            // Write checksum
            JoP pgpBase64Check = new JoP();
            JoP checksum = new JoP();

            pgpBase64Check.j("=");
            // EncodeChecksum keeps only the low 24 bits of crc.
            EncodeChecksum(crc, checksum);

            pgpBase64Check.j(checksum.F());
            pgpBase64Check.j(Jqf.O);

            // Write Armor Tail (Armor Bottom)
            pgpBase64Check.j("-----END ");
            pgpBase64Check.j(GetArmorName(armorType == 6 ? 5 : armorType));
            pgpBase64Check.j("-----");
            pgpBase64Check.j(Jqf.O);

            WriteOutput(pgpBase64Check.t(), 0, pgpBase64Check.L());

            // State 5 marks the block as closed.
            state = 5;
        }

        /// <summary>
        /// Async twin of ld(bool).
        /// </summary>
        public async Task lG(bool last) {
            if (armorType == RawData) return;
            // Write buffered data
            await FlushAsync(false);

            // Write the last partial line
            if (pending.L() > 0) {
                pending.j(Jqf.O);
                await WriteOutputAsync(pending.t(), 0, pending.L());
                pending.H();
            }

            // Write checksum
            JoP pgpBase64Check = new JoP();
            JoP checksum = new JoP();

            pgpBase64Check.j("=");
            EncodeChecksum(crc, checksum);

            pgpBase64Check.j(checksum.F());
            pgpBase64Check.j(Jqf.O);

            // Write Armor Tail (Armor Bottom)
            pgpBase64Check.j("-----END ");
            pgpBase64Check.j(GetArmorName(armorType == 6 ? 5 : armorType));
            pgpBase64Check.j("-----");
            pgpBase64Check.j(Jqf.O);

            await WriteOutputAsync(pgpBase64Check.t(), 0, pgpBase64Check.L());

            state = 5;
        }
        
        public void Wp(byte[] buffer, int count) {
            S(buffer, count, false);
        }

        public async Task Wh(byte[] buffer, int count) {
            await Y(buffer, count, false);
        }

        /// <summary>
        /// Buffers bytes for Flush: clear text goes to inputBuffer when text is true, and body
        /// bytes go to dataBuffer otherwise. A full buffer is flushed before more is copied, so a
        /// large count goes out in several passes. In pass-through mode the bytes go straight to
        /// output.
        /// </summary>
        public void S(byte[] buffer, int count, bool text) {
            if (armorType == RawData) {
                WriteOutput(buffer, 0, count);
                return;
            }

            int pos = 0;
            while (count > 0) {
                if ((text ? inputLength : dataLength) >= BufferSize) {
                    Flush(text);
                }

                // Jiu.JU works out the size of this pass from the bytes still to copy and the room
                // left in the chosen buffer.
                int len = Jiu.JU(count, BufferSize - (text ? inputLength : dataLength));
                Jiu.Y(buffer, pos, text ? inputBuffer : dataBuffer, text ? inputLength : dataLength, len);
                if (text) { inputLength += len; } else { dataLength += len; }
                pos += len;
                count -= len;
            }
        }

        /// <summary>
        /// Async twin of S(byte[], int, bool).
        /// </summary>
        public async Task Y(byte[] buffer, int count, bool text) {
            if (armorType == RawData) {
                await WriteOutputAsync(buffer, 0, count);
                return;
            }

            int pos = 0;
            while (count > 0) {
                if ((text ? inputLength : dataLength) >= BufferSize) {
                    await FlushAsync(text);
                }

                int len = Jiu.JU(count, BufferSize - (text ? inputLength : dataLength));
                Jiu.Y(buffer, pos, text ? inputBuffer : dataBuffer, text ? inputLength : dataLength, len);
                if (text) { inputLength += len; } else { dataLength += len; }
                pos += len;
                count -= len;
            }
        }

        public void lr(int value) {
            S(value, false);
        }

        public async Task lx(int value) {
            await t(value, false);
        }

        /// <summary>
        /// Single-byte form of S. A full buffer is flushed before the store, so the write index
        /// never passes BufferSize.
        /// </summary>
        public void S(int value, bool text) {
            if (armorType == RawData) {
                WriteOutputByte(value);
                return;
            }

            if ((text ? inputLength : dataLength) >= BufferSize) {
                Flush(text);
            }

            if (text) {
                inputBuffer[inputLength++] = (byte)value;
            } else {
                dataBuffer[dataLength++] = (byte)value;
            }
        }

        /// <summary>
        /// Async twin of S(int, bool); in pass-through mode it uses the same synchronous
        /// WriteOutputByte.
        /// </summary>
        public async Task t(int value, bool text) {
            if (armorType == RawData) {
                WriteOutputByte(value);
                return;
            }

            if ((text ? inputLength : dataLength) >= BufferSize) {
                await FlushAsync(text);
            }

            if (text) {
                inputBuffer[inputLength++] = (byte)value;
            } else {
                dataBuffer[dataLength++] = (byte)value;
            }
        }

        /// <summary>
        /// Flushes only when dataBuffer is full, so a partly filled buffer stays until the next
        /// write or ld(bool), and then output.QT() is called. I/O failures are rethrown as error
        /// 116 with the original exception attached.
        /// </summary>
        public void ld() {
            if (dataLength >= BufferSize) Flush(false);
            try {
                output.QT();
            } catch (System.IO.IOException e) {
                JoP pgpBase64Check = new JoP();
                pgpBase64Check.M("An I/O exception has occurred: ");
                pgpBase64Check.j(Jqo.B(e));
                throw new Jqo(e, 116, pgpBase64Check.F());
            }
        }

        /// <summary>
        /// Async twin of ld().
        /// </summary>
        public async Task lG() {
            if (dataLength >= BufferSize) await FlushAsync(false);
            try {
                await output.t();
            } catch (System.IO.IOException e) {
                JoP pgpBase64Check = new JoP();
                pgpBase64Check.M("An I/O exception has occurred: ");
                pgpBase64Check.j(Jqo.B(e));
                throw new Jqo(e, 116, pgpBase64Check.F());
            }
        }

        //Private methods

        private void Reset() {
            headerNames.w();
            headerValues.w();
            messageData.H();
            hashHeader.H();
            signedText.H();
            armorType = 0;
            state = 0;
            lineLength = 64;
            firstLine = true;
            wrapHeaders = true;
            pending.H();
            readPos = 0;
            dataLength = 0;
            inputPos = 0;
            inputLength = 0;
            crc = 0;
        }

        /// <summary>
        /// Refills dataBuffer from the start. In pass-through mode it reads input directly. In
        /// armored mode it first takes bytes carried over in pending, then reads and decodes lines
        /// until END, a full buffer, or a change of stage.
        /// </summary>
        private void FillBuffer(bool readText) {
            readPos = 0;
            dataLength = 0;

            if (armorType == RawData) {
                try {
                    dataLength = input.T(dataBuffer, 0, RawReadSize);
                    // A negative count from input is treated as end of data, so z and n see an
                    // empty buffer and return.
                    if (dataLength < 0) dataLength = 0;
                    ReportProgress(dataLength);
                } catch (System.IO.IOException e) {
                    throw new Jqo(115, "An I/O exception has occurred: " + Jqo.B(e));
                }
            } else {
                if (input == null) throw new Jqo(101, Jiu.YP(101));

                // Move data left over from the previous call into the buffer first
                if (pending.L() >= BufferSize) {
                    Jiu.Y(pending.t(), 0, dataBuffer, dataLength, BufferSize);
                    dataLength = dataLength + BufferSize;
                    pending.wp(dataLength);
                } else if (pending.L() > 0) {
                    Jiu.Y(pending.t(), 0, dataBuffer, dataLength, pending.L());
                    dataLength = dataLength + pending.L();
                    pending.H();
                }

                JoP line = new JoP();
                JoP decoded = new JoP();
                JoP footer = new JoP();
                while (state != 5 && dataLength < BufferSize) {
                    // Each call serves one stage only: readText wants the signed text (state 2)
                    // and otherwise the body (state 3). A read of text stops when the signature
                    // body starts. States 0, 1 and 4 are read through, so the signature headers
                    // are consumed on the way.
                    if ((state == 3 || state == 2) && !(state == (readText ? 2 : 3))) break;

                    line.H();
                    decoded.H();
                    int length = 0;
                    length = ReadLine(line);
                    // An end of input met inside this loop raises 101, because the loop condition
                    // already stops once state reaches 5.
                    if (length < 0) {
                        if (!(state == 5)) throw new Jqo(101, Jiu.YP(101));
                        break;
                    }
                    ProcessLine(line, decoded);

                    // Decoded bytes are appended to dataBuffer, and any excess is set aside in
                    // pending. For example, with 10 bytes of room and 25 decoded, 10 are copied
                    // and the other 15 go to pending.
                    if (state == 3 || state == 2) {
                        int length1 = BufferSize - dataLength;
                        if (decoded.L() > length1) {
                            pending.V(decoded.wI(length1), decoded.L() - length1);
                        } else {
                            length1 = decoded.L();
                        }
                        Jiu.Y(decoded.t(), 0, dataBuffer, dataLength, length1);
                        dataLength += length1;
                    } else if (state == 4) {
                        // The checksum characters from the "=" line are collected here and
                        // compared after the body in this buffer has been counted into crc.
                        footer.wb(decoded);
                    }
                }

                // Body characters go through computedCheck.k(), crc is updated over the result,
                // and the result replaces the buffer contents, so z and n hand out those bytes.
                // Signed text (readText) skips this step and is not counted in the checksum.
                if (!readText && dataLength > 0) {
                    JoP computedCheck = new JoP();
                    computedCheck.V(dataBuffer, dataLength);
                    computedCheck.k();
                    crc = ComputeCrc(computedCheck, crc);

                    Jiu.Y(computedCheck.t(), 0, dataBuffer, 0, computedCheck.L());
                    dataLength = computedCheck.L();
                }

                // The running crc, masked and encoded, must equal the characters from the "="
                // line, or error 103 is raised.
                if (footer.L() > 0) {
                    // Check Checksum
                    JoP computedCheck = new JoP();
                    EncodeChecksum(crc, computedCheck);
                    if (!footer.z(computedCheck.F())) throw new Jqo(103, Jiu.YP(103));
                }
            }
        }

        /// <summary>
        /// Async twin of FillBuffer, awaiting input.k and ReadLineAsync.
        /// </summary>
        private async Task FillBufferAsync(bool readText) {
            readPos = 0;
            dataLength = 0;

            if (armorType == RawData) {
                try {
                    dataLength = await input.k(dataBuffer, 0, RawReadSize);
                    if (dataLength < 0) dataLength = 0;
                    ReportProgress(dataLength);
                } catch (System.IO.IOException e) {
                    throw new Jqo(115, "An I/O exception has occurred: " + Jqo.B(e));
                }
            } else {
                if (input == null) throw new Jqo(101, Jiu.YP(101));

                // Move data left over from the previous call into the buffer first
                if (pending.L() >= BufferSize) {
                    Jiu.Y(pending.t(), 0, dataBuffer, dataLength, BufferSize);
                    dataLength = dataLength + BufferSize;
                    pending.wp(dataLength);
                } else if (pending.L() > 0) {
                    Jiu.Y(pending.t(), 0, dataBuffer, dataLength, pending.L());
                    dataLength = dataLength + pending.L();
                    pending.H();
                }

                JoP line = new JoP();
                JoP decoded = new JoP();
                JoP footer = new JoP();
                while (state != 5 && dataLength < BufferSize) {
                    if ((state == 3 || state == 2) && !(state == (readText ? 2 : 3))) break;

                    line.H();
                    decoded.H();
                    int length = 0;
                    length = await ReadLineAsync(line);
                    if (length < 0) {
                        if (!(state == 5)) throw new Jqo(101, Jiu.YP(101));
                        break;
                    }
                    ProcessLine(line, decoded);

                    if (state == 3 || state == 2) {
                        int length1 = BufferSize - dataLength;
                        if (decoded.L() > length1) {
                            pending.V(decoded.wI(length1), decoded.L() - length1);
                        } else {
                            length1 = decoded.L();
                        }
                        Jiu.Y(decoded.t(), 0, dataBuffer, dataLength, length1);
                        dataLength += length1;
                    } else if (state == 4) {
                        footer.wb(decoded);
                    }
                }

                if (!readText && dataLength > 0) {
                    JoP computedCheck = new JoP();
                    computedCheck.V(dataBuffer, dataLength);
                    computedCheck.k();
                    crc = ComputeCrc(computedCheck, crc);

                    Jiu.Y(computedCheck.t(), 0, dataBuffer, 0, computedCheck.L());
                    dataLength = computedCheck.L();
                }

                if (footer.L() > 0) {
                    // Check Checksum
                    JoP computedCheck = new JoP();
                    EncodeChecksum(crc, computedCheck);
                    if (!footer.z(computedCheck.F())) throw new Jqo(103, Jiu.YP(103));
                }
            }
        }

        /// <summary>
        /// Appends bytes to line up to and including the next byte 10, refilling inputBuffer as
        /// needed, and then applies Jiu.Yu. It returns line.L() for a finished line, the length
        /// gathered so far when input ends mid-line, or -1 when input ended with nothing gathered.
        /// </summary>
        private int ReadLine(JoP line) {
            int length = -1;
            while (true) {
                while (inputPos < inputLength) {
                    line.S(inputBuffer[inputPos]);
                    if (inputBuffer[inputPos] == 10) break;
                    inputPos++;
                }

                // The scan stopped on byte 10 rather than at the end of the buffer, so the line is
                // complete.
                if (inputPos < inputLength) {
                    //got the eol, advance past it
                    inputPos += 1;
                    Jiu.Yu(line);
                    length = line.L();
                    break;
                }
                inputPos = 0;
                // Requests up to a full buffer. A result of zero or less is treated as end of
                // input below.
                inputLength = BufferSize;
                try {
                    inputLength = input.T(inputBuffer, 0, inputLength);
                    // Each chunk size is reported, including a final zero-length read.
                    ReportProgress(inputLength);
                } catch (System.IO.IOException e) {
                    throw new Jqo(115, "An I/O exception has occurred: " + Jqo.B(e));
                }
                if (!(inputLength > 0)) {
                    if (line.L() > 0) length = line.L();
                    break;
                }
            }
            return length;
        }

        /// <summary>
        /// Async twin of ReadLine, awaiting input.k.
        /// </summary>
        private async Task<int> ReadLineAsync(JoP line) {
            int length = -1;

            while (true) {
                while (inputPos < inputLength) {
                    line.S(inputBuffer[inputPos]);
                    if (inputBuffer[inputPos] == 10) break;
                    inputPos++;
                }

                if (inputPos < inputLength) {
                    //got the eol, advance past it
                    inputPos += 1;
                    Jiu.Yu(line);
                    length = line.L();
                    break;
                }
                inputPos = 0;
                inputLength = BufferSize;
                try {
                    inputLength = await input.k(inputBuffer, 0, inputLength);
                    ReportProgress(inputLength);
                } catch (System.IO.IOException e) {
                    throw new Jqo(115, "An I/O exception has occurred: " + Jqo.B(e));
                }
                if (!(inputLength > 0)) {
                    if (line.L() > 0) length = line.L();
                    break;
                }
            }

            return length;
        }

        /// <summary>
        /// Advances the state machine by one line and appends whatever the line yields to result.
        /// line.E() is applied in every state except 2, so signed text is taken exactly as read.
        /// </summary>
        private void ProcessLine(JoP line, JoP result) {
            if (!(state == 2)) line.E();

            switch (state) {
                case 0:
                    // Waiting for start. Expecting "-----BEGIN "
                    if (line.L() > 0) {
                        // check for start
                        if (!line.wL("-----BEGIN ")) throw new Jqo(101, Jiu.YP(101));
                        // Blank lines before BEGIN are skipped; any other line before BEGIN raises
                        // 101.
                        line.F(Jiu.YX("-----BEGIN "));
                        armorType = 0;
                        // Types are tried in order 0..6, so the first name the line starts with
                        // wins. "PGP MESSAGE" (0) is a prefix of "PGP MESSAGE, PART " (3/4), so a
                        // part header is passed over for type 0.
                        while (armorType < 7) {
                            if (line.wL(GetArmorName(armorType)) && !(armorType == 0 && line.wL(GetArmorName(3)))) {
                                if (armorType == 3 || armorType == 4) {
                                    // The name "PGP MESSAGE, PART " serves both part types: a
                                    // header containing "/" (such as "PART 1/2") becomes type 3,
                                    // and one without it becomes type 4.
                                    armorType = (line.wc("/") > 0) ? 3 : 4;
                                }
                                break;
                            }
                            armorType += 1;
                        }

                        // A BEGIN line that matches none of the seven names raises 102.
                        if (!(armorType < 7)) throw new Jqo(102, Jiu.YP(102));

                        state = 1;
                    }
                    break;
                case 1:
                    // Read headers
                    if (!(line.L() > 0)) {
                        // end of headers. a clear-signed message continues with its text, otherwise the data follows
                        state = (armorType == 6) ? 2 : 3;
                    } else {
                        // read header name value and store
                        int crIndex = line.wc(": ");
                        // Each header must contain ": ". The name is what comes before it and the
                        // value is what follows the two separator characters.
                        if (crIndex < 0) throw new Jqo(101, Jiu.YP(101));

                        JoP headerName = new JoP();
                        headerName.t(line.F(), crIndex);
                        JoP headerValue = new JoP();
                        headerValue.M(line.wT(crIndex + 2));

                        if (armorType == 6) {
                            // The header block of a clear-signed message may hold only Hash
                            // headers (otherwise error 104). Several of them are joined with
                            // commas, so "SHA1" and "SHA256" become "SHA1,SHA256".
                            if (!headerName.z("Hash")) throw new Jqo(104, Jiu.YP(104));

                            if (hashHeader.L() > 0) hashHeader.j(",");
                            hashHeader.j(headerValue.F());
                        } else {
                            int index = V(headerName.F());
                            // A repeated name gets its new value appended straight after the old
                            // one, with no separator, so "Comment: a" then "Comment: b" leave
                            // "ab".
                            if (index >= 0) {
                                // Repeated header. Append the value.
                                JoP combined = new JoP();
                                combined.M(B(index));
                                combined.j(headerValue.F());
                                headerValue.M(combined.F());
                            } else {
                                // A new name is appended at the end by growing both lists by one.
                                index = g();
                                M(index + 1);
                            }
                            X(index, headerName.F());
                            w(index, headerValue.F());
                        }
                    }
                    break;
                case 2:// Read signed text
                    // Only a clear-signed message can be in this state; anything else raises 101.
                    if (!(armorType == 6)) throw new Jqo(101, Jiu.YP(101));
                    // check if we reached signature block
                    if (line.wL("-----BEGIN ")) {
                        line.F(Jiu.YX("-----BEGIN "));
                        // The only block allowed after signed text is the signature (otherwise
                        // error 104). Switching to type 5 and state 1 makes its headers and body
                        // parse like any other block.
                        if (!line.wL(GetArmorName(5))) throw new Jqo(104, Jiu.YP(104));
                        armorType = 5;
                        state = 1;
                    } else {
                        // Removes the "- " that EscapeLine adds when writing, so lines that began
                        // with a dash get their original text back.
                        if (line.wL("- ")) {
                            line.F(Jiu.YX("- "));
                        }

                        // The line break goes before every line except the first, so the collected
                        // text has no trailing line break.
                        if (firstLine) {
                            firstLine = false;
                        } else {
                            // end previous line
                            result.j(Jqf.O);
                        }

                        result.B(line.t(), line.L());
                    }
                    break;
                case 3:// Read message
                    // check for checksum line
                    if (line.wL("=") && line.L() == 5) {
                        result.B(line.wI(1), 4);
                        state = 4;
                    } else {
                        result.B(line.t(), line.L());
                    }
                    break;
                case 4:// Read checksum
                    if (line.L() > 0) {
                        // check for end
                        if (!line.wL("-----END ")) throw new Jqo(101, Jiu.YP(101));
                        line.F(Jiu.YX("-----END "));
                        if (!line.wL(GetArmorName(armorType))) throw new Jqo(101, Jiu.YP(101));
                        state = 5;
                        // firstLine is false only if signed text was read, so the finished block
                        // reports type 6 rather than the type 5 of its signature part.
                        if (!firstLine) {
                            armorType = 6;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes the BEGIN line, then either the Hash header (clearSigned) or every stored header,
        /// then the blank line that ends the header block.
        /// </summary>
        private void WriteArmorHeader(int type, JoP result, bool clearSigned) {
            // Write BEGIN
            result.j("-----BEGIN ");
            result.j(GetArmorName(type));
            result.j("-----");
            result.j(Jqf.O);
            // Write Armor Headers
            if (clearSigned) {
                if (hashHeader.L() > 0) {
                    result.j("Hash");
                    result.j(": ");
                    result.j(hashHeader.F());
                    if (!(result.wM(result.L() - 1) == '\n')) result.j(Jqf.O);
                }
            } else {
                // Write headers
                for (int i = 0; i < g(); ++i) {
                    JoP name = new JoP();
                    JoP value = new JoP();

                    name.M(w(i));
                    value.M(B(i));

                    // With wrapping on, a value too long for one line is written in pieces: each
                    // line repeats the name and carries as many value characters as fit in
                    // lineLength after the name and Jiu.YX(": "), and those characters are then
                    // cut from the front of value.
                    while (wrapHeaders && value.L() + name.L() + Jiu.YX(": ") > lineLength) {
                        result.j(name.F());
                        result.j(": ");
                        result.o(value.F(), lineLength - name.L() - Jiu.YX(": "));
                        if (!(result.wM(result.L() - 1) == '\n')) result.j(Jqf.O);
                        value.F(lineLength - name.L() - Jiu.YX(": "));
                    }

                    result.j(name.F());
                    result.j(": ");
                    result.j(value.F());
                    if (!(result.wM(result.L() - 1) == '\n')) result.j(Jqf.O);
                }
            }
            // The blank line that ProcessLine uses to detect the end of the headers.
            result.j(Jqf.O);
        }

        /// <summary>
        /// I/O failures while writing are rethrown as error 116 with the original exception
        /// attached; WriteOutputAsync and WriteOutputByte do the same.
        /// </summary>
        private void WriteOutput(byte[] buffer, int offset, int length) {
            try {
                output.O(buffer, offset, length);
            } catch (System.IO.IOException e) {
                JoP pgpBase64Check = new JoP();
                pgpBase64Check.M("An I/O exception has occurred: ");
                pgpBase64Check.j(Jqo.B(e));
                throw new Jqo(e, 116, pgpBase64Check.F());
            }
        }

        private async Task WriteOutputAsync(byte[] buffer, int offset, int length) {
            try {
                await output.Al(buffer, offset, length);
            } catch (System.IO.IOException e) {
                JoP pgpBase64Check = new JoP();
                pgpBase64Check.M("An I/O exception has occurred: ");
                pgpBase64Check.j(Jqo.B(e));
                throw new Jqo(e, 116, pgpBase64Check.F());
            }
        }

        private void WriteOutputByte(int value) {
            try {
                output.Wr(value);
            } catch (System.IO.IOException e) {
                JoP pgpBase64Check = new JoP();
                pgpBase64Check.M("An I/O exception has occurred: ");
                pgpBase64Check.j(Jqo.B(e));
                throw new Jqo(e, 116, pgpBase64Check.F());
            }
        }

        /// <summary>
        /// Writes out what the write calls have buffered. Clear text goes out one escaped line at a
        /// time, the signature BEGIN is written once the clear text is closed, and body bytes are
        /// encoded and written in full lineLength lines. With text true, an unfinished clear-text
        /// line stays in pending for the next call.
        /// </summary>
        private void Flush(bool text) {
            if (inputLength > 0) {
                // Write clear text, escaping lines that start with a dash
                JoP data = new JoP();
                // A partial line left by an earlier text flush goes first, so a line split across
                // write calls is escaped as one line.
                data.wb(pending); pending.H();

                int i = 0;
                while (i < inputLength) {
                    data.S(inputBuffer[i]);
                    if (inputBuffer[i] == 10) {
                        EscapeLine(data);
                        WriteOutput(data.t(), 0, data.L());
                        data.H();
                    }
                    i++;
                }
                inputLength = 0;
                // With text false the clear text is being closed, so a trailing piece without a
                // line break is still written as a full escaped line. If there is no such piece,
                // only the line break from Jqf.R is written.
                if (data.L() > 0) {
                    if (text) {
                        pending.wb(data);
                    } else {
                        EscapeLine(data);
                        WriteOutput(data.t(), 0, data.L());
                    }
                } else if (!text) {
                    // Output new line
                    WriteOutput(Jqf.R, 0, 2);
                }
            }

            // This runs once per message, because state then becomes 3: the signature BEGIN line
            // and the general headers go between the clear text and the encoded signature.
            if (!text && state == 2) {
                JoP header = new JoP();
                WriteArmorHeader(5, header, false);
                WriteOutput(header.t(), 0, header.L());
                state = 3;
            }

            //Write Binary
            if (dataLength > 0) {
                // The checksum covers the raw bytes before encoding, and it carries on across
                // calls through crc.
                crc = UpdateCrc(dataBuffer, dataLength, crc);
                pending.w(JqY.S(dataBuffer, 0, dataLength, false));

                dataLength = 0;

                int pos = 0;
                int remaining = pending.L();
                byte[] encoded = pending.t();
                // Only full lines are written, each followed by Jqf.R. For example, with
                // lineLength 64 and 150 characters in pending, two lines go out and
                // pending.wp(128) is called for the 22 that remain.
                while (remaining >= lineLength) {
                    WriteOutput(encoded, pos, lineLength);
                    WriteOutput(Jqf.R, 0, 2);
                    pos += lineLength;
                    remaining -= lineLength;
                }

                pending.wp(pos);
            }
        }

        /// <summary>
        /// Async twin of Flush.
        /// </summary>
        private async Task FlushAsync(bool text) {
            if (inputLength > 0) {
                // Write clear text, escaping lines that start with a dash
                JoP data = new JoP();
                data.wb(pending); pending.H();

                int i = 0;
                while (i < inputLength) {
                    data.S(inputBuffer[i]);
                    if (inputBuffer[i] == 10) {
                        EscapeLine(data);
                        await WriteOutputAsync(data.t(), 0, data.L());
                        data.H();
                    }
                    i++;
                }
                inputLength = 0;
                if (data.L() > 0) {
                    if (text) {
                        pending.wb(data);
                    } else {
                        EscapeLine(data);
                        await WriteOutputAsync(data.t(), 0, data.L());
                    }
                } else if (!text) {
                    // Output new line
                    await WriteOutputAsync(Jqf.R, 0, 2);
                }
            }

            if (!text && state == 2) {
                JoP header = new JoP();
                WriteArmorHeader(5, header, false);
                await WriteOutputAsync(header.t(), 0, header.L());
                state = 3;
            }

            //Write Binary
            if (dataLength > 0) {
                crc = UpdateCrc(dataBuffer, dataLength, crc);
                pending.w(JqY.S(dataBuffer, 0, dataLength, false));

                dataLength = 0;

                int pos = 0;
                int remaining = pending.L();
                byte[] encoded = pending.t();
                while (remaining >= lineLength) {
                    await WriteOutputAsync(encoded, pos, lineLength);
                    await WriteOutputAsync(Jqf.R, 0, 2);
                    pos += lineLength;
                    remaining -= lineLength;
                }

                pending.wp(pos);
            }
        }

        /// <summary>
        /// Jiu.Yu is applied first, then "- " is put in front of a line that starts with a dash,
        /// and finally the line ending Jqf.O is added. ProcessLine removes the "- " prefix when
        /// reading.
        /// </summary>
        private void EscapeLine(JoP line) {
            Jiu.Yu(line);
            if (line.wL("-")) {
                JoP escaped = new JoP();
                escaped.M("- ");
                escaped.j(line.F());
                line.M(escaped.F());
            }
            line.j(Jqf.O);
        }

        /// <summary>
        /// Does nothing when no listener has been set through u.
        /// </summary>
        private void ReportProgress(long value) {
            if (progress != null) {
                progress.lp(value);
            }
        }

        /// <summary>
        /// Types 3 and 4 share one name, and ProcessLine tells them apart by a "/" in the BEGIN
        /// line. Any number outside 0..6, RawData included, gives an empty name.
        /// </summary>
        private static string GetArmorName(int type) {
            switch (type) {
                case 0: return "PGP MESSAGE";
                case 1: return "PGP PUBLIC KEY BLOCK";
                case 2: return "PGP PRIVATE KEY BLOCK";
                case 3:
                case 4: return "PGP MESSAGE, PART ";
                case 5: return "PGP SIGNATURE";
                case 6: return "PGP SIGNED MESSAGE";
                default: return "";
            }
        }

        private static int ComputeCrc(JoP data, int start) {
            return UpdateCrc(data.t(), data.L(), start);
        }

        /// <summary>
        /// Table-driven update over the first length bytes of data. Each step shifts the running
        /// value left by 8 and XORs in the Jiu.x entry chosen by bits 16..23 of the value XOR the
        /// next byte. Bits above 24 are left in place here and cut off in EncodeChecksum. A length
        /// of zero or less returns start unchanged.
        /// </summary>
        private static int UpdateCrc(byte[] data, int length, int start) {
            int checksum = start;
            if (!(length > 0)) return checksum;
            int i = 0;
            while (i < length) {
                checksum = (checksum << 8) ^ Jiu.x[((checksum >> 16) ^ data[i++]) & 255];
            }
            return checksum;
        }

        /// <summary>
        /// Only the low 24 bits are kept, so the high bits UpdateCrc leaves behind do not matter.
        /// result is cleared first, so it ends up holding only what is taken from encoded.
        /// </summary>
        private static void EncodeChecksum(int checksum, JoP result) {
            checksum &= 16777215;
            JoP encoded = new JoP();
            Jiu.k(encoded, checksum, 3);
            result.H();
            result.Qo(encoded.t(), 3);
        }
        
        /// <summary>
        /// One-shot checksum of a whole buffer starting from CrcInit, used by C and R. The
        /// streaming paths instead build the same kind of value up chunk by chunk in crc.
        /// </summary>
        private static void ComputeChecksum(JoP data, JoP result) {
            EncodeChecksum(ComputeCrc(data, CrcInit), result);
        }
    }
}
