/*
 * Reads and writes PGP ASCII armor. The in-memory pair parses a whole armored string into headers,
 * clear text, data and hash, or builds one from them, with a CRC-24 line. The streaming side works
 * on BSi streams. F(BSi, bool) reads up to the body, the byte readers then pull body bytes through
 * FillBuffer and NextLine, while w, the byte writers, FlushBuffer and rr emit header, clear text,
 * data, checksum and END line in that order. Both sides step ParseLine's parseState through 0
 * (before BEGIN), 1 (headers), 2 (clear text), 3 (data), 4 (after the checksum) and 5 (done), and
 * blockType 99 marks a stream passed through without armor.
 */
namespace alviVia {
using System;
using System.IO;

/*
 * PGP armor parser and writer
 */
internal sealed class BPt : ede, BPS, BPC {
	/// <summary>
	/// Capacity of both buffer and lineBuffer, and so the most body bytes one FillBuffer call hands
	/// out; anything beyond that waits in pending.
	/// </summary>
	private const int BufferSize = 1572864; //1.5Mb buffer
	/// <summary>
	/// Seed for every CRC-24 run, both the one-pass checksum and the running streaming crc.
	/// </summary>
	private const int Crc24Init = 0xB704CE;

	/// <summary>
	/// Index into GetBlockName (0 to 6), or 99 for a stream read or written without armor.
	/// </summary>
	private int blockType;
	private int parseState;
	private int lineLength;
	/// <summary>
	/// Stays true until the first clear-text line is parsed, so no separator goes before it; once
	/// false it also tells the tail state that clear text was seen.
	/// </summary>
	private bool firstLine;
	private bool checkHeaderLength;
	private edd headerNames = new edd();
	private edd headerValues = new edd();
	private edM data = new edM();
	private edM hash = new edM();
	private edM clearText = new edM();
	private int readPos;
	/// <summary>
	/// Also used by the writer as the count of raw bytes waiting to be encoded.
	/// </summary>
	private int bufLen;
	private byte[] buffer = new byte[BufferSize]; //1.5Mb buffer
	private int linePos;
	/// <summary>
	/// When reading, lineBuffer holds raw source bytes; when writing, it holds clear-text bytes not
	/// yet flushed.
	/// </summary>
	private int lineLen;
	private byte[] lineBuffer = new byte[BufferSize]; //1.5Mb read buffer
	/// <summary>
	/// Shared overflow. When reading it holds decoded bytes that did not fit in buffer. When
	/// writing it holds an unfinished clear-text line, or encoded text shorter than a full line.
	/// </summary>
	private edM pending = new edM();
	/// <summary>
	/// Running CRC-24, chained across fills or flushes and masked to 24 bits only in EncodeCrc.
	/// </summary>
	private int crc;
	private BSi source;
	private BSi sink;
	private BPK progress;

	public BPt() {
		// Reset clears all headers, so the Version header is added after it, and only when ewa.lP
		// rejects the value from BBJ.t().
		this.Reset();

		String version = BBJ.t();
		if (!ewa.lP(version)) {
			headerNames.Tr("Version");
			headerValues.Tr(version);
		}
		readPos = 0;
		bufLen = 0;
		linePos = 0;
		lineLen = 0;
		crc = 0;
		source = null;
		sink = null;
		progress = null;
	}

	public int B() { //HeaderCount
		return headerNames.S();
	}

	public void P(int count) { //set_HeaderCount
		// Resizes names and values together so they stay index-aligned.
		headerNames.Tx(count);
		headerValues.Tx(count);
	}

	public String u(int index) { //Headers
		return headerNames.Td(index);
	}

	public void B(int index, String value) { //set_Headers
		headerNames.B(index, value);
	}

	public String n(int index) { //Values
		return headerValues.Td(index);
	}

	public void o(int index, String value) { //set_Values
		headerValues.B(index, value);
	}

	public int o() { //MessageBlockType
		return blockType;
	}

	public void o(int type) { //set_MessageBlockType
		blockType = type;
	}

	public void X(bool enable) { //EnableHeaderLengthChecking
		checkHeaderLength = enable;
	}

	public String V() { //ClearText
		return this.clearText.j();
	}
	public void g(String value) { //set_ClearText
		this.clearText.E(value);
	}

	public String j() { //Hash
		return hash.j();
	}

	public void a(String value) { //set_Hash
		hash.E(value);
	}

	public byte[] F() { //Data
		return this.data.Y();
	}

	public int P() { //DataLength
		return this.data.n();
	}

	public void V(byte[] value, int length) { //set_Data
		this.data.F(value, length);
	}

	public int xp() {
		return 0;
	}

	//Parse armored text
	public void j(edM input, bool keepRest) {
		// Splits the text at each "\n" and feeds the lines to ParseLine. Body bytes go to
		// clearText in state 2 and to data in state 3, and state 4 triggers the checksum check.
		// For "A\nB" (length 3): the first pass takes 0..1 and sets end to 2, the next IndexOf
		// finds nothing so end becomes 3, and end then reaches 4, which ends the loop.
		if (input.n() <= 0) {
			throw new ewr(101, BBJ.DU(101));
		}
		this.Reset();
		edM line = new edM();
		edM decoded = new edM();
		int end = 0;
		int start = 0;
		String text = input.j();
		bool more;
		do {
			start = end;
			end = text.IndexOf("\n", start, System.StringComparison.Ordinal);
			end = end < 0 ? input.n() : end;
			line.E(ewa.Bl(text, start, end));
			BBJ.DF(line);
			decoded.k();
			this.ParseLine(line, decoded);
			switch (parseState) {
				case 2:
					this.clearText.i(decoded.Y(), decoded.n());
					break;
				case 3:
					this.data.i(decoded.Y(), decoded.n());
					break;
				case 4:
					edM checksum = new edM();
					// data is transformed in place by S() before its CRC is taken. The result is
					// compared with the 4 characters ParseLine kept after "=", and a mismatch
					// throws 103.
					this.data.S();
					ComputeChecksum(this.data, checksum);
					if (!checksum.aW(decoded.j())) {
						throw new ewr(103, BBJ.DU(103));
					}
					break;
			}
			// Steps over the newline; end can reach input.n()+1, which stops the loop after the
			// last line.
			end++;
			more = end <= input.n() && !(parseState == 5);
		} while (more);
		// Stopping before the END line is an error, except that with keepRest a text that never
		// left state 0 (no BEGIN line) is accepted.
		if (parseState != 5 && (!keepRest || parseState != 0)) {
			throw new ewr(101, BBJ.DU(101));
		}
		if (keepRest) {
			// end is one past the last newline examined, passed to ac as FlushBuffer does to drop
			// already-written bytes from pending.
			input.ac(end);
		}
	}

	//Write armored text
	public void q(edM output) {
		// A signed message (type 6) first writes its clear text, each line dash-escaped and
		// terminated by FixDashLine. It then goes on as a type 5 signature block. data goes to
		// output.z, followed by "=", its checksum and the END line.
		edM checksum = new edM();
		int type = this.blockType;
		if (type == 6) {
			this.MakeHeaderBlock(type, output, true);
			int end = 0;
			int start = 0;
			do {
				start = end;
				end = this.clearText.k("\n", start);
				end = end < 0 ? this.clearText.n() : end;
				edM line = new edM();
				line.V(this.clearText.ay(start), end - start);
				FixDashLine(line);
				output.M(line.j());
				end++;
			} while (!(end > this.clearText.n()));
			type = 5;
		}
		this.MakeHeaderBlock(type, output, false);
		output.z(this.data.Y(), this.data.n());
		// Makes sure the checksum line starts on a new line.
		if (!(output.aI(output.n() - 1) == '\n')) {
			output.M(ewo.y);
		}
		output.M("=");
		ComputeChecksum(this.data, checksum);
		output.M(checksum.j());
		output.M(ewo.y);
		output.M("-----END ");
		output.M(GetBlockName(type));
		output.M("-----");
		output.M(ewo.y);
	}

	public int V(String name) { //FindHeaderIndex
		// Comparison is exact and case-sensitive, and the first match wins; -1 when BBJ.Dm(name)
		// holds or nothing matches.
		if (BBJ.Dm(name)) return -1;

		for (int index = 0; index < this.B(); index++) {
			if (name.Equals(this.u(index))) {
				return index;
			}
		}
		return -1;
	}

	public void E(BPK handler) { //set_OnProgress
		progress = handler;
	}

	//Reader methods
	public void F(BSi input, bool allowEmpty) {
		// Peeks one byte. If the stream is empty or BBJ.DH rejects that byte, the stream becomes
		// pass-through (blockType 99) with the byte kept in buffer. Otherwise the byte seeds the
		// first line, and lines are parsed until the headers end, leaving the source at the first
		// body line.
		this.Reset();
		this.source = input;
		// Reset zeroes crc, so the running checksum is seeded after it.
		this.crc = Crc24Init;
		byte[] first = new byte[1];
		edM line, decoded;
		try {
			int count = this.source.Af(first, 0, 1);
			// An empty stream throws 141 unless allowEmpty is set, in which case it becomes an
			// empty pass-through stream.
			if (!allowEmpty && count < 1) {
				throw new ewr(141, BBJ.DU(141));
			}
			this.FireProgress(count);
			if (count < 1 || !BBJ.DH(first[0])) {
				if (count > 0) this.buffer[this.bufLen++] = first[0];
				this.blockType = 99;
				return;
			}
		}
		catch (IOException ex) {
			throw new ewr(115, "An I/O exception has occurred: " + ewr.n(ex));
		}

		line = new edM();
		line.F(first, 1);
		decoded = new edM();
		while (true) {
			int length = 0;
			length = this.NextLine(line);
			// The source ended before the body began.
			if (length < 0) {
				throw new ewr(101, BBJ.DU(101));
			}
			this.ParseLine(line, decoded);
			line.k();
			decoded.k();
			if ((parseState == 2 || parseState == 3) || parseState == 4) {
				return;
			}
		}
	}

	public int Ic(byte[] dest, int count) { //ReadBytes
		return j(dest, count, false);
	}

	public int j(byte[] dest, int count, bool inClearText) {  //ReadBytes
		// The first byte comes through F(bool), so a refill happens or -1 is returned at once.
		// Whole chunks are then copied from buffer with refills in between, and a short count
		// comes back when the source runs out. Example: with 2 bytes left and count 5, F takes
		// one, the loop copies the other, refills and copies 3 more, and 5 is returned.
		int read = F(inClearText);
		if (read == -1) {
			return read;
		}
		dest[0] = (byte)read;
		read = 1;
		count--;
		int chunk = 0;
		while (count > 0) {
			if (!(readPos < bufLen)) {
				FillBuffer(inClearText);
				if (bufLen == 0) return read;
			}
			chunk = count < bufLen - readPos ? count : bufLen - readPos;
			BBJ.g(buffer, readPos, dest, read, chunk);
			count -= chunk;
			readPos += chunk;
			read += chunk;
		}
		return read;
	}

	public int xh() { //ReadByte
		return F(false);
	}

	public int F(bool inClearText) {
		// Returns the next byte as 0 to 255, or -1 when a refill yields nothing.
		int value = -1;

		if (!(readPos < bufLen)) {
			FillBuffer(inClearText);
			if (bufLen == 0) return value;
		}
		value = buffer[readPos++] & 255;
		return value;
	}

	//Writer methods
	public void w(BSi output) { //StartSink
		// The writer reuses the reader's buffers, so every cursor is cleared and crc reseeded; a
		// pass-through stream gets no header.
		sink = output;
		pending.k();
		readPos = 0;
		bufLen = 0;
		linePos = 0;
		lineLen = 0;
		crc = Crc24Init;
		if (blockType == 99) return;

		// A signed message starts in the clear-text state, and its header carries only the Hash
		// line.
		parseState = blockType == 6 ? 2 : 3;
		edM header = new edM();
		this.MakeHeaderBlock(blockType, header, blockType == 6);
		this.WriteOut(header.Y(), 0, header.n());
	}

	public void rr(bool final) { //EndSink
		if (blockType == 99) return;

		// Order matters. FlushBuffer encodes what is left in buffer; for a signed message with no
		// data yet, it also ends the clear text and writes the signature header. Then the short
		// last line in pending, the checksum and the END line follow, and the END line names the
		// signature block for a signed message.
		this.FlushBuffer(false);
		if (pending.n() > 0) {
			pending.M(ewo.y);
			this.WriteOut(pending.Y(), 0, pending.n());
			pending.k();
		}
		edM tail = new edM();
		edM checksum = new edM();
		tail.M("=");
		EncodeCrc(crc, checksum);
		tail.M(checksum.j());
		tail.M(ewo.y);
		tail.M("-----END ");
		tail.M(GetBlockName(blockType == 6 ? 5 : blockType));
		tail.M("-----");
		tail.M(ewo.y);
		this.WriteOut(tail.Y(), 0, tail.n());
		parseState = 5;
	}

	public void Ib(byte[] src, int count) { //WriteBytes
		Y(src, count, false);
	}

	public void Y(byte[] src, int count, bool inClearText) {
		// Pass-through mode writes straight to the sink. Otherwise bytes go to lineBuffer for
		// clear text or to buffer for data, with a flush whenever that buffer is full. Clear text
		// must come before data, since the first data flush ends the clear-text part.
		if (blockType == 99) {
			this.WriteOut(src, 0, count);
		} else {
			int offset = 0;
			while (count > 0) {
				if (!((inClearText ? this.lineLen : bufLen) < BufferSize)) {
					FlushBuffer(inClearText);
				}
				int chunk = BBJ.g(count, BufferSize - (inClearText ? this.lineLen : bufLen));
				BBJ.g(src, offset, inClearText ? this.lineBuffer : buffer, inClearText ? this.lineLen : bufLen, chunk);
				if (inClearText) {
					this.lineLen += chunk;
				} else {
					bufLen += chunk;
				}
				offset += chunk;
				count -= chunk;
			}
		}
	}

	public void rx(int value) { //WriteByte
		P(value, false);
	}

	public void P(int value, bool inClearText) {
		// Same routing as Y, one byte at a time; only the low 8 bits of value are kept.
		if (blockType == 99) {
			this.WriteOutByte(value);
		} else {
			if (!((inClearText ? this.lineLen : bufLen) < BufferSize)) {
				FlushBuffer(inClearText);
			}
			if (inClearText) {
				this.lineBuffer[this.lineLen++] = (byte)value;
			} else {
				buffer[bufLen++] = (byte)value;
			}
		}
	}

	public void xZ() { //Flush
		// buffer is encoded here only when full, so data can stay unwritten until rr.
		if (!(bufLen < BufferSize)) {
			FlushBuffer(false);
		}

		try {
			this.sink.Uv();
		}
		catch (IOException ex) {
			edM message = new edM();
			message.E("An I/O exception has occurred: ");
			message.M(ewr.n(ex));
			throw new ewr(ex, 116, message.j());
		}
	}

	private void Reset() {
		this.headerNames.C();
		this.headerValues.C();
		this.data.k();
		this.hash.k();
		this.clearText.k();
		this.blockType = 0;
		this.parseState = 0;
		this.lineLength = 64;
		this.firstLine = true;
		this.checkHeaderLength = true;
		this.pending.k();
		this.readPos = 0;
		this.bufLen = 0;
		this.linePos = 0;
		this.lineLen = 0;
		this.crc = 0;
	}

	/// <summary>
	/// Refills buffer for the reader. Pass-through mode reads at most 101 bytes. Armored mode first
	/// moves leftover bytes from pending, then parses lines until END, a full buffer, or a change
	/// of body kind; bytes past the free room go to pending. For data, the bytes are then run
	/// through S() and added to crc, and a checksum seen in this fill is compared.
	/// </summary>
	private void FillBuffer(bool inClearText) {
		this.readPos = 0;
		this.bufLen = 0;
		edM line, decoded, checksum;
		if (blockType == 99) {
			try {
				this.bufLen = source.Af(buffer, 0, 101);
				if (this.bufLen < 0) this.bufLen = 0;
				this.FireProgress(this.bufLen);
			}
			catch (IOException ex) {
				throw new ewr(115, "An I/O exception has occurred: " + ewr.n(ex));
			}
		} else {
			if (source == null) {
				throw new ewr(101, BBJ.DU(101));
			}
			//first flush extra buffered data if it exists
			if (!(this.pending.n() < BufferSize)) {
				BBJ.g(this.pending.Y(), 0, this.buffer, this.bufLen, BufferSize);
				this.bufLen += BufferSize;
				this.pending.ac(this.bufLen);
			} else if (this.pending.n() > 0) {
				BBJ.g(this.pending.Y(), 0, this.buffer, this.bufLen, this.pending.n());
				this.bufLen += this.pending.n();
				this.pending.k();
			}
			line = new edM();
			decoded = new edM();
			checksum = new edM();
			while (!(parseState == 5 || this.bufLen >= BufferSize)) {
				// A clear-text request stops once data begins, and a data request gets nothing
				// while clear text is unread, so each call returns one kind of bytes.
				if ((parseState == 3 || parseState == 2) && !(parseState == (inClearText ? 2 : 3))) {
					break;
				}
				line.k();
				decoded.k();
				int length = 0;
				length = this.NextLine(line);
				if (length < 0) {
					// Running out of lines is accepted only after the END line.
					if (!(parseState == 5)) {
						throw new ewr(101, BBJ.DU(101));
					}
					break;
				}
				ParseLine(line, decoded);
				if (parseState == 3 || parseState == 2) {
					// Example: with 10 bytes of room and a 25-byte decoded line, 10 bytes are
					// copied now and the last 15 go to pending.
					int room = BufferSize - this.bufLen;
					if (decoded.n() > room) {
						this.pending.F(decoded.aO(room), decoded.n() - room);
					} else {
						room = decoded.n();
					}

					BBJ.g(decoded.Y(), 0, this.buffer, this.bufLen, room);
					this.bufLen += room;
				} else if (parseState == 4) {
					checksum.ag(decoded);
				}
			}

			// The reader's crc is taken after S(), the writer's in FlushBuffer before ewa.n; both
			// chain from Crc24Init across calls.
			if (!inClearText && this.bufLen > 0) {
				edM plain = new edM();
				plain.F(this.buffer, this.bufLen);
				plain.S();
				this.crc = Crc24(plain, this.crc);
				BBJ.g(plain.Y(), 0, this.buffer, 0, plain.n());
				this.bufLen = plain.n();
			}
			if (checksum.n() > 0) {  //to compare CRC
				edM computed = new edM();
				EncodeCrc(this.crc, computed);
				if (!(checksum.aW(computed.j()))) {
					throw new ewr(103, BBJ.DU(103));
				}
			}
		}
	}

	//Parse one line by accumulation
	//NOTE: ignores zero length line that doesn't end by \n
	private int NextLine(edM line) {
		// Moves bytes from lineBuffer into line up to and including the next byte 10, reading up
		// to BufferSize more bytes from source whenever lineBuffer runs out. Returns the length
		// after BBJ.DF. At end of stream a non-empty partial line is returned without DF, and -1
		// means nothing was left.
		int length = -1;

		while (true) {
			while (linePos < lineLen) {
				line.aa(lineBuffer[linePos]);
				if (lineBuffer[linePos] == 10) break;
				linePos++;
			}

			if (linePos < lineLen) {
				linePos++;
				BBJ.DF(line);
				length = line.n();
				break;
			} else {
				linePos = 0;
				lineLen = BufferSize;
				try {
					lineLen = source.Af(lineBuffer, 0, lineLen);
					FireProgress(lineLen);
				}
				catch (IOException ex) {
					throw new ewr(115, "An I/O exception has occurred: " + ewr.n(ex));
				}
				if (!(lineLen > 0)) { //end of stream, will need to end the line and return whatever in the buffer
					if (line.n() > 0) {  //accept this line
						length = line.n();
					}
					break;
				}
			}
		}
		return length;
	}

	/// <summary>
	/// Advances the armor state machine by one line and appends any body bytes to output.
	/// </summary>
	private void ParseLine(edM line, edM output) {
		if (!(this.parseState == 2)) {
			line.u();
		} //need to leave the spacing for multiple spaces for cleartext

		switch (this.parseState) {
			case 0:
				if (line.n() > 0) {
					// Blank lines before BEGIN are skipped; any other text throws 101.
					if (!line.aS("-----BEGIN ")) throw new ewr(101, BBJ.DU(101));
					line.aN(BBJ.Db("-----BEGIN "));
					this.blockType = 0;
					for (; this.blockType < 7; this.blockType++) {
						// Names match as prefixes, and "PGP MESSAGE" is also a prefix of the part
						// name, so type 0 is passed over there. "PGP MESSAGE, PART 1/2" contains
						// "/" and becomes type 3; without "/", type 4.
						if (line.aS(GetBlockName(this.blockType)) && !(this.blockType == 0 && line.aS(GetBlockName(3)))) {
							if (this.blockType == 3 || this.blockType == 4) {
								this.blockType = line.ak("/") > 0 ? 3 : 4;
							}
							break;
						}
					}
					if (!(this.blockType < 7)) throw new ewr(102, BBJ.DU(102));
					this.parseState = 1; //BLOCK_HEADER
				}
				break;
			case 1:
				if (!(line.n() > 0)) {
					// The blank line ends the headers; a signed message continues with clear text,
					// every other type with data.
					this.parseState = this.blockType == 6 ? 2 : 3;
				} else {
					int separator = line.ak(": ");
					if (separator < 0) throw new ewr(101, BBJ.DU(101));
					edM name = new edM();
					edM value = new edM();
					name.V(line.j(), separator);
					value.E(line.ay(separator + 2));
					// A signed message allows only Hash headers, and repeated Hash values are
					// joined with commas.
					if (this.blockType == 6) {
						if (!name.aW("Hash")) throw new ewr(104, BBJ.DU(104));
						if (this.hash.n() > 0) this.hash.M(",");
						this.hash.M(value.j());
					} else {
						int index = this.V(name.j());
						if (!(index < 0)) { //merging the headers case, combine them
							// Values are concatenated without a separator and kept at the existing
							// index; a new name is appended at the end.
							edM merged = new edM();
							merged.E(n(index));
							merged.M(value.j());
							value.E(merged.j());
						} else {
							index = this.B();
							this.P(index + 1);
						}
						this.B(index, name.j());
						this.o(index, value.j());
					}
				}
				break;
			case 2:		//WHOLE_PART
				if (!(this.blockType == 6)) throw new ewr(101, BBJ.DU(101));
				// Clear text ends at a BEGIN line, which must open the signature block; its
				// headers are read next.
				if (line.aS("-----BEGIN ")) {
					line.aN(BBJ.Db("-----BEGIN "));
					if (!line.aS(GetBlockName(5))) throw new ewr(104, BBJ.DU(104));
					this.blockType = 5;
					parseState = 1; //start BLOCK_HEADER again
				} else {
					if (line.aS("- ")) { //dash-escaped line, remove the escape
						line.aN(BBJ.Db("- "));
					}
					if (firstLine) { //first line, don't append \n
						firstLine = false;
					} else {
						output.M(ewo.y);
					}
					output.i(line.Y(), line.n());
				}
				break;
			case 3:		//NORMAL_PART
				// A line of "=" plus exactly 4 characters is the checksum and passes on only those
				// 4. Other data lines are joined without separators.
				if (line.aS("=") && line.n() == 5) { //CRC
					output.i(line.aO(1), 4);
					parseState = 4; //wait for the END block
				} else { //append data
					output.i(line.Y(), line.n());
				}
				break;
			case 4:		//TAIL_PART
				if (line.n() > 0) {
					if (!line.aS("-----END ")) throw new ewr(101, BBJ.DU(101));
					line.aN(BBJ.Db("-----END "));
					if (!line.aS(GetBlockName(this.blockType))) throw new ewr(101, BBJ.DU(101));
					this.parseState = 5;
					// The type reverts to 6 when the signature block ends, since firstLine is
					// false only after clear text was read.
					if (!this.firstLine) this.blockType = 6;
				}
				break;
		}
	}

	/// <summary>
	/// Writes the BEGIN line, then only Hash (signed header) or every header, then a blank line.
	/// With checking on, long values are split: for "Comment" (7) and 100 characters, 7+2+100
	/// exceeds 64, so 55 characters go on one line; the other 45 fit (54 ≤ 64), and the name
	/// repeats on each line.
	/// </summary>
	private void MakeHeaderBlock(int type, edM output, bool signedHeader) {
		output.M("-----BEGIN ");
		output.M(GetBlockName(type));
		output.M("-----");
		output.M(ewo.y);
		if (signedHeader) {
			if (this.hash.n() > 0) {
				output.M("Hash");
				output.M(": ");
				output.M(this.hash.j());
				if (!(output.aI(output.n() - 1) == '\n')) {
					output.M(ewo.y);
				}
			}
		} else {
			for (int index = 0; index < this.B(); index++) {
				edM name = new edM();
				edM value = new edM();
				name.E(this.u(index));
				value.E(this.n(index));
				while (this.checkHeaderLength && value.n() + name.n() + BBJ.Db(": ") > this.lineLength) {
					output.M(name.j());
					output.M(": ");
					output.t(value.j(), this.lineLength - name.n() - BBJ.Db(": "));
					if (!(output.aI(output.n() - 1) == '\n')) {
						output.M(ewo.y);
					}
					value.aN(this.lineLength - name.n() - BBJ.Db(": "));
				}
				output.M(name.j());
				output.M(": ");
				output.M(value.j());
				if (!(output.aI(output.n() - 1) == '\n')) {
					output.M(ewo.y);
				}
			}
		}
		output.M(ewo.y);
	}

	private void WriteOut(byte[] bytes, int offset, int count) {
		try {
			this.sink.WQ(bytes, offset, count);
		} catch (IOException ex) {
			edM message = new edM();
			message.E("An I/O exception has occurred: ");
			message.M(ewr.n(ex));
			throw new ewr(ex, 116, message.j());
		}
	}

	private void WriteOutByte(int value) {
		try {
			this.sink.vK(value);
		} catch (IOException ex) {
			edM message = new edM();
			message.E("An I/O exception has occurred: ");
			message.M(ewr.n(ex));
			throw new ewr(ex, 116, message.j());
		}
	}

	/// <summary>
	/// Cuts clear-text bytes at each byte 10, joins them to any unfinished line in pending, then
	/// dash-escapes and writes them. A trailing partial line stays in pending while clear text
	/// continues; otherwise it is written, or a bare ewo.ved, so pending is empty before encoded
	/// text is added.
	/// </summary>
	private void FlushBuffer(bool inClearText) {
		//whatever in the buffer, send it out
		if (lineLen > 0) {
			edM line = new edM();
			line.ag(this.pending);
			this.pending.k();
			int index = 0;
			while (index < lineLen) {
				line.aa(lineBuffer[index]);
				if (lineBuffer[index] == 10) { //need to write out the line break
					FixDashLine(line);
					this.WriteOut(line.Y(), 0, line.n());
					line.k();
				}
				index++;
			}
			lineLen = 0;
			if (line.n() > 0) { //still data after \n
				if (inClearText) {
					this.pending.ag(line);
				} else {
					FixDashLine(line);
					this.WriteOut(line.Y(), 0, line.n());
				}
			} else if (!inClearText) {
				this.WriteOut(ewo.ved, 0, 2);
			}

		}

		// The first data flush of a signed message closes the clear text by writing the signature
		// header block.
		if (!inClearText && parseState == 2) {
			edM header = new edM();
			this.MakeHeaderBlock(5, header, false);
			this.WriteOut(header.Y(), 0, header.n());
			parseState = 3;
		}

		if (bufLen > 0) {
			// Raw bytes are added to crc and encoded by ewa.n onto pending, which goes out in
			// lineLength pieces, each followed by ewo.ved; the rest stays. Example: 150 characters
			// with lineLength 64 give two lines and leave 22.
			this.crc = Crc24(this.buffer, bufLen, this.crc);
			this.pending.a(ewa.n(this.buffer, 0, bufLen, false));
			bufLen = 0;
			int offset = 0;
			int remaining = this.pending.n();
			byte[] bytes = this.pending.Y();
			while (!(remaining < this.lineLength)) {
				WriteOut(bytes, offset, this.lineLength);
				WriteOut(ewo.ved, 0, 2);
				offset += this.lineLength;
				remaining -= this.lineLength;
			}
			this.pending.ac(offset);
		}
	}

	private void FixDashLine(edM line) {
		// Prefixes "- " to a line starting with "-" (ParseLine strips it on read), then ends it
		// with ewo.y.
		BBJ.DF(line);
		if (line.aS("-")) {
			edM escaped = new edM();
			escaped.E("- ");
			escaped.M(line.j());
			line.E(escaped.j());
		}
		line.M(ewo.y);
	}

	private void FireProgress(long count) {
		if (this.progress != null) {
			this.progress.rp(count);
		}
	}

	private static String GetBlockName(int type) {
		// Types without a name, such as 99, give an empty string.
		switch (type) {
			case 0:
				return "PGP MESSAGE";
			case 1:
				return "PGP PUBLIC KEY BLOCK";
			case 2:
				return "PGP PRIVATE KEY BLOCK";
			case 3:
			case 4:
				return "PGP MESSAGE, PART ";
			case 5:
				return "PGP SIGNATURE";
			case 6:
				return "PGP SIGNED MESSAGE";
		}
		return "";
	}

	private static int Crc24(edM bytes, int crc) {
		return Crc24(bytes.Y(), bytes.n(), crc);
	}

	private static int Crc24(byte[] bytes, int length, int crc) {
		// Table-driven update through BBJ.W. Bits above 24 stay in result until EncodeCrc masks
		// them, since & 255 limits each index to bits 16 to 23.
		int result = crc;
		if (!(length > 0)) return result;

		int index = 0;
		while (index < length) {
			result = (result << 8) ^ BBJ.W[((result >> 16) ^ bytes[index++]) & 255];
		}
		return result;
	}

	private static void EncodeCrc(int crc, edM output) {
		// Keeps the low 24 bits, writes them as 3 bytes with BBJ.H, clears output and passes those
		// 3 bytes to output.z.
		crc &= 16777215;
		edM raw = new edM();
		BBJ.H(raw, crc, 3);
		output.k();
		output.z(raw.Y(), 3);
	}
	
	private static void ComputeChecksum(edM bytes, edM output) {
		// One pass from Crc24Init over a whole buffer, used by the in-memory parse and write.
		EncodeCrc(Crc24(bytes, Crc24Init), output);
	}

};
}
