/*
 * Decompresses a bzip2 stream read from a BSi and hands out the output one byte at a time through
 * vW, with Af filling buffers from it. X(true), or S(), checks the "BZh" header, reads the
 * block-size digit, decodes the first block and prepares the first byte. DecodeBlock undoes the
 * Huffman, move-to-front and run coding into blockData, and SetupBlock builds the tt chain that
 * gives the original byte order. The SetupRandPart and SetupNoRandPart methods form a state
 * machine keyed by currentState that expands runs. Each block's CRC is checked in EndBlock, and
 * the combined CRC is checked when the end signature appears.
 */
#region Using directives

using System;

#endregion

namespace alviVia {
    internal sealed class erd : BSi, ezw {
        /// <summary>
        /// Index of the last byte stored in blockData for the current block; -1 before any byte is
        /// decoded.
        /// </summary>
        private int lastIndex;
        /// <summary>
        /// Read as 24 bits from each block header. Output starts at tt[origPtr], so DecodeBlock
        /// rejects a block where it exceeds lastIndex.
        /// </summary>
        private int origPtr;
        /// <summary>
        /// Digit from 1 to 9 taken from the stream; blockData and tt each hold erB.R times this
        /// many entries.
        /// </summary>
        private int blockSize100k;
        private bool blockRandomised;
        /// <summary>
        /// Bits are taken most-significant first; the low bitsLive bits of bitBuffer are the ones
        /// not yet read.
        /// </summary>
        private int bitBuffer;
        private int bitsLive;
        private int inUseCount;
        private int[] tt;
        private char[] blockData;
        private BSi input;
        private int storedBlockCrc;
        private int storedCombinedCrc;
        private int computedBlockCrc;
        private int computedCombinedCrc;
        internal int xlx;
        internal int V;
        internal int D;
        internal int xly;
        internal int xlz;
        internal int xma;
        internal int xmd;
        internal char O;
        /// <summary>
        /// Every stream fault below ends up here, so bad headers, overruns, early end of input and
        /// CRC mismatches all raise ewr 127.
        /// </summary>
        private static void ThrowCrcError() {
            throw new ewr(127,
                    "The checksum is incorrect.");
        }

        private static void CompressedStreamEof() {
            ThrowCrcError();
        }

        /// <summary>
        /// Maps the bytes marked in inUse to consecutive codes. seqToUnseq[k] is the k-th used byte
        /// in ascending order, and unseqToSeq maps back. Example: if only 'a' and 'c' are used,
        /// seqToUnseq starts {'a','c'} and inUseCount is 2.
        /// </summary>
        private void MakeMaps() {
            inUseCount = 0;
            for (int i = 0; i < 256; i++) {
                if (inUse[i]) {
                    seqToUnseq[inUseCount] = (char)i; unseqToSeq[i] =
                        (char)inUseCount; inUseCount++;
                }
            }
        }

        /// <summary>
        /// A length of -1 makes the other constructor ask the stream for it.
        /// </summary>
        public erd(BSi stream) : this(stream, -1L) {
        }

        private erM crc = new erM();
        private bool[] inUse = new bool[256];
        private char[] seqToUnseq = new char[256];
        private char[] unseqToSeq = new char[256];
        private char[] selector = new char[erB.b];
        private char[] selectorMtf = new char[erB.b];
        private int[] charCounts = new int[256];
        private int[][] limit = new
            int[erB.W][];

        private int[][] baseTable = new
            int[erB.W][];

        private int[][] perm = new
            int[erB.W][];

        private int[] minLens = new
            int[erB.W];

        private bool streamEnd = false;
        /// <summary>
        /// Until X runs, vW returns this -1 and state 1 does nothing.
        /// </summary>
        private int currentChar = -1;
        private int currentState = 1;
        /// <summary>
        /// When true, vQ closes the wrapped stream; P(false) leaves that to the caller.
        /// </summary>
        private bool ownsInput = true;
        internal int xmb = 0;
        internal int xmc = 0;
        private long totalLength = 0L;

        /// <summary>
        /// Decode tables are allocated per table here; blockData and tt wait until the size digit
        /// is read.
        /// </summary>
        public erd(BSi stream, long length) {
            for (int i = 0; i < erB.W; i++)
                limit[i] = new int[erB.D];

            for (int i = 0; i < erB.W; i++)
                baseTable[i] = new int[erB.D];

            for (int i = 0; i < erB.W; i++)
                perm[i] = new int[erB.D];

            SetInput(stream);
            // With -1 the stream's vA() supplies the length, and an IOException from it gives 0.
            if (length == -1L) {
                try {
                    totalLength = stream.vA();
                }
                catch (System.IO.IOException) {
                    totalLength = 0L;
                }
            }

            else {
                totalLength = length;
            }
        }

        /// <summary>
        /// Stops at the end of the stream and returns how many bytes were copied, so it returns 0
        /// rather than -1 when nothing is left.
        /// </summary>
        public override int Af(byte[] buffer, int offset, int count) {
            for (int index = 0; index < count; index++) {
                int value = vW();
                if (value == -1) return index;
                buffer[index + offset] = (byte)value;
            }

            return count;
        }

        /// <summary>
        /// Returns the byte prepared by the previous step, then advances the state machine one step
        /// to prepare the next byte. States 1, 2 and 5 do nothing here.
        /// </summary>
        public override int vW() {
            if (streamEnd) {
                return -1;
            }

            else {
                int result = currentChar;
                switch (currentState) {
                    case 1:
                        break;
                    case 2:
                        break;
                    case 3:
                        SetupRandPartB();
                        break;
                    case 4:
                        SetupRandPartC();
                        break;
                    case 5:
                        break;
                    case 6:
                        SetupNoRandPartB();
                        break;
                    case 7:
                        SetupNoRandPartC();
                        break;
                }

                return result;
            }
        }

        public override void vQ() {
            try {
                // input is set to null only after vQ on it returns; an IOException from closing is
                // ignored.
                if (input != null && ownsInput) {
                    input.vQ();
                    input = null;
                }
            }
            catch (System.IO.IOException) {
            }
        }

        /// <summary>
        /// Clears the bit buffer and block arrays, then requires the bytes 'B', 'Z', 'h'; anything
        /// else raises error 104.
        /// </summary>
        public void C() {
            blockData = null;
            tt = null;
            streamEnd = false;
            bitsLive = 0;
            bitBuffer = 0;
            char magic1 = ReadUChar();
            char magic2 = ReadUChar();
            char magic3 = ReadUChar();
            if (!(magic1 == 'B' && magic2 == 'Z') ||
                !(magic3 == 'h')) {
                throw new ewr(104, "The BZIP2 header is invalid.");
            }
        }

        public override int vA() {
            if (input != null) return input.vA(); else return 0;
        }

        public long j() {
            return totalLength;
        }

        public bool M() {
            try {
                {
                    // Any exception from vA() makes this return false.
                    return vA() > 0;
                }
            }
            catch (System.Exception) {
            }

            return false;
        }

        public void S() {
            X(true);
        }

        /// <summary>
        /// The steps must run in this order: the optional header, the size digit that allocates the
        /// arrays, the first block header and decode, and then SetupBlock. SetupBlock prepares the
        /// first byte, which the first vW returns. Passing false starts directly at the size digit.
        /// </summary>
        public void X(bool readHeader) {
            blockData = null;
            tt = null;
            streamEnd = false;
            bitsLive = 0;
            bitBuffer = 0;
            if (readHeader) C();
            ReadBlockSize();
            InitBlock();
            SetupBlock();
        }

        /// <summary>
        /// Bytes consumed so far: totalLength minus what the input still reports, or totalLength
        /// itself if that call throws.
        /// </summary>
        public long xW() {
            try {
                {
                    return totalLength - vA();
                }
            }
            catch (System.IO.IOException) {
            }

            return totalLength;
        }

        internal void P(bool value) {
            ownsInput = value;
        }

        private void ReadBlockSize() {
            char level = ReadUChar();
            // A byte outside '1'..'9' ends the stream quietly instead of raising an error.
            // Example: '9' is 57, so 57 - 48 gives size 9.
            if (level < '1' || level > '9') {
                CleanUp();
                streamEnd = true;
            }

            else {
                SetDecompressStructureSizes(level - 48);
                computedCombinedCrc = 0;
            }
        }

        /// <summary>
        /// Reads a six-byte signature. The end signature leads to Complete, any byte that differs
        /// from the block signature raises error 127, and otherwise the block's CRC, randomised
        /// flag and contents are read.
        /// </summary>
        private void InitBlock() {
            char magic1 = ReadUChar();
            char magic2 = ReadUChar();
            char magic3 = ReadUChar();
            char magic4 = ReadUChar();
            char magic5 = ReadUChar();
            char magic6 = ReadUChar();
            if (magic1 == 23 && magic2 == 'r' &&
                magic3 == 'E' && magic4 == '8' &&
                magic5 == 'P' && magic6 == 144) {
                Complete();
            }

            else
                if (!(magic1 == '1' && magic2 == 'A' &&
                    magic3 == 'Y' && magic4 == '&' &&
                    magic5 == 'S') || !(magic6 == 'Y')) {
                BadBlockHeader();
                streamEnd = true;
            }

            else {
                storedBlockCrc = ReadInt();
                if (ReadBits(1) == 1) {
                    blockRandomised = true;
                }

                else {
                    blockRandomised = false;
                }

                try {

                    // An IOException while decoding is reported as the checksum error 127.
                    DecodeBlock();
                }
                catch (System.IO.IOException) {
                    CompressedStreamEof();
                }

                // Called once decoding is done, before any output byte is passed to crc.E.
                crc.R();
                currentState = 1;
            }
        }

        /// <summary>
        /// Checks the CRC of the block just output, then folds it into the running value by
        /// rotating left one bit and applying XOR. Example: 0x80000001 rotates to 0x00000003 before
        /// the XOR.
        /// </summary>
        private void EndBlock() {
            computedBlockCrc = crc.i();
            if (!(storedBlockCrc == computedBlockCrc)) {
                CrcError();
            }

            computedCombinedCrc = computedCombinedCrc << 1 | (int)((uint)computedCombinedCrc >> 31);
            computedCombinedCrc ^= computedBlockCrc;
        }

        private void Complete() {
            // The stored value is compared with the running fold of every block's CRC.
            storedCombinedCrc = ReadInt();
            if (!(storedCombinedCrc == computedCombinedCrc)) {
                CrcError();
            }

            CleanUp();
            streamEnd = true;
        }

        private static void BlockOverrun() {
            ThrowCrcError();
        }

        private static void BadBlockHeader() {
            ThrowCrcError();
        }

        private static void CrcError() {
            ThrowCrcError();
        }

        private void CleanUp() {
        }

        private void SetInput(BSi stream) {
            input = stream;
            bitsLive = 0;
            bitBuffer = 0;
        }

        /// <summary>
        /// Reads whole bytes until count bits are buffered, then takes the top unread count bits.
        /// Example: bitsLive 0, count 3 and byte 0xA5 give (0xA5 &gt;&gt; 5) &amp; 7 = 5, leaving
        /// bitsLive 5. Calls here ask for at most 24 bits, which with up to 7 leftover bits still
        /// fits in the int.
        /// </summary>
        private int ReadBits(int count) {
            int result;
            while (bitsLive < count) {
                int nextByte; int value = 0; try {
                    {
                        value = input.vW();
                    }
                }
                catch (System.IO.IOException) {
                    CompressedStreamEof();
                }

                // Running out of input in the middle of a block is reported as error 127.
                if (value == -1) {
                    CompressedStreamEof();
                }

                nextByte = value;
                bitBuffer = bitBuffer << 8 | nextByte & 255;
                bitsLive += 8;
            }

            result =
                bitBuffer >> bitsLive - count &
                (1 << count) -
                1;
            bitsLive -= count;
            return
                result;
        }

        private char ReadUChar() {
            return (char)
                ReadBits(8);
        }

        /// <summary>
        /// Four bytes combined big-endian.
        /// </summary>
        private int ReadInt32() {
            int value = 0;
            value = value << 8 | ReadBits(8);
            value = value << 8 | ReadBits(8);
            value = value << 8 | ReadBits(8);
            value = value << 8 | ReadBits(8);
            return value;
        }

        private int ReadIntBits(int count) {
            return ReadBits(count);
        }

        private int ReadInt() {
            return ReadInt32();
        }

        /// <summary>
        /// Builds canonical Huffman decode tables. perm lists symbols ordered by code length, then
        /// by symbol. limitTable[len] is the largest code of that length, and baseValues[len] is
        /// subtracted from a code to index perm. Example: lengths {1,2,2} give perm {0,1,2},
        /// limit[1]=0, limit[2]=3 and base[2]=1, so code "11" (3) gives perm[2].
        /// </summary>
        private void CreateDecodeTables(int[] limitTable, int[] baseValues, int[] permTable, char[] lengths, int minLen, int maxLen, int alphaSize
            ) {
            int
                pp = 0;

            int
                length =
                    minLen;

            for (; !(length
                       > maxLen); length++) {
                int symbol;
                symbol = 0;
                for (; symbol < alphaSize; symbol++) {
                    if (lengths[symbol] == length) {
                        permTable[pp] = symbol; pp++;
                    }
                }
            }

            length = 0;
            for (; length < erB.H; length++) {
                baseValues[length] = 0;
            }

            length = 0;
            for (; length < alphaSize; length++) {
                // Counts are stored one slot up, so after the prefix sums baseValues[len] holds
                // the number of symbols shorter than len.
                baseValues[lengths[length] + 1]++;
            }

            length = 1;
            for (; length < erB.H; length++) {
                baseValues[length] +=
                    baseValues[length - 1];
            }

            length = 0;
            for (; length < erB.H; length++) {
                limitTable[length] = 0;
            }

            int
                vec = 0;

            length = minLen;
            for (; !(length > maxLen); length++) {
                vec +=
                    baseValues[length + 1] - baseValues[length];
                // vec doubles between lengths because every code of the next length extends a
                // shorter prefix by one bit.
                limitTable[length] = vec - 1;
                vec <<= 1;
            }

            length = minLen + 1;
            for (; !(length > maxLen); length++) {
                // The C# order of operations makes this ((limit[len-1] + 1) << 1) - base[len], the
                // first code of this length minus the symbols before it.
                baseValues[length] =
                    (limitTable[length - 1] +
                     1 << 1) - baseValues[length];
            }
        }

        /// <summary>
        /// Reads the used-byte map: 16 bits mark groups of 16 bytes, and each marked group has 16
        /// more bits. Then come the table count, the selectors and each table's code lengths. The
        /// alphabet is the used bytes plus two, and inUseCount + 1 marks the end of the block.
        /// </summary>
        private void ReadHuffmanTables() {
            char[][] lengths = new char[erB.W][];
            int i, bit, table, groupCount, selectorCount, alphaSize, minLen, maxLen;
            bool[] inUse16;
            int
                index = 0;

            for (; index < erB.W; index++) lengths[index] = new char[erB.D];
            inUse16 = new bool[16];
            i = 0;
            for (; i < 16; i++) {
                if (ReadBits(1) == 1) {
                    inUse16[i] = true;
                }

                else {
                    inUse16[i] = false;
                }
            }

            i = 0;
            for (; i < 256; i++) {
                inUse[i] = false;
            }

            i = 0;
            for (; i < 16; i++) {
                if (inUse16[i]) {
                    bit = 0;
                    for (; bit < 16; bit++) {
                        if ((ReadBits(1) != 1)) continue; inUse[i * 16 + bit] = true;
                    }
                }
            }

            MakeMaps();
            alphaSize = inUseCount + 2;
            groupCount = ReadBits(3);
            selectorCount = ReadBits(15);
            // The table count must be between 2 and erB.W, and the selector count between 1 and
            // erB.b.
            if (groupCount < 2 || groupCount > erB.W ||
                selectorCount < 1 || selectorCount > erB.b) {
                BadBlockHeader();
            }
            i = 0;
            for (; i < selectorCount; i++) {
                bit = 0;
                // Each selector is a run of 1 bits ended by a 0, and its value must stay below
                // groupCount.
                while (ReadBits(1) == 1) {
                    bit++;
                    if (bit >= groupCount) {
                        BadBlockHeader();
                    }
                }

                selectorMtf[i] = (char)bit;
            }

            char[] pos = new char[erB.W];
            char tmp;
            char value = '\0';
            for (; value < groupCount; value++) {
                pos[value] = value;
            }

            // Undoes the move-to-front on the selectors. Example: with pos {0,1,2}, an input of 2
            // gives selector 2 and pos {2,0,1}; a following 0 gives 2 again.
            i = 0;
            for (; i < selectorCount; i++) {
                value = selectorMtf[i];
                tmp = pos[value];
                while (value > '\0') {
                    pos[value] =
                        pos[value - 1];

                    value--;
                }

                pos[0] = tmp;
                selector[i] = tmp;
            }

            table = 0;
            for (; table < groupCount; table++) {
                // Lengths are delta-coded from a 5-bit start: "10" adds one, "11" subtracts one
                // and a 0 moves on to the next symbol. Every result must be between 1 and 20.
                int current = ReadBits(5);
                i = 0;
                for (; i < alphaSize; i++) {
                    while (ReadBits(1) ==
                           1) {
                        if (ReadBits(1) ==
                            0)
                            current++;
                        else current--;
                    }

                    if (current < 1 || current > 20) {
                        BadBlockHeader();
                    }

                    lengths[table][i] =
                        (char)current;
                }
            }

            table = 0;
            for (; table < groupCount; table++) {
                minLen = 32;
                maxLen = 0;
                i = 0;
                for (; i < alphaSize; i++) {
                    if (lengths[table][i] > maxLen) {
                        maxLen = lengths[table][i];
                    }

                    if (lengths[table][i] < minLen) {
                        minLen = lengths[table][i];
                    }
                }

                CreateDecodeTables(limit[table], baseTable[table], perm[table], lengths[table], minLen, maxLen, alphaSize);
                minLens[table] = minLen;
            }
        }

        /// <summary>
        /// Decodes one block into blockData. A new table is chosen from selector after every erB.j
        /// symbols, two symbol values encode runs of the byte at the front of the move-to-front
        /// list, and every other symbol emits a byte and moves it to the front. Decoding ends at
        /// inUseCount + 1.
        /// </summary>
        private void DecodeBlock() {
            int[] yy = new int[256];
            int i, shiftCount, nextSym;
            int limitLast = erB.R * blockSize100k;
            origPtr = ReadIntBits(24);
            ReadHuffmanTables();
            int
                eob = inUseCount + 1;

            int
                groupNo = -1;

            int
                groupPos = 0;

            // The move-to-front list yy starts as the identity and charCounts starts at zero for
            // every block.
            i = 0;
            for (; !(i > 255); i++) {
                charCounts[i] = 0;
                yy[i] = i;
            }

            lastIndex = -1;
            if (groupPos == 0) {
                groupNo++;
                groupPos = erB.j;
            }

            groupPos--;
            int
                zt = selector[groupNo];

            int
                zn = minLens[zt];

            int
                zvec = ReadBits(zn);

            int zj;
            // Grows the code one bit at a time until it no longer exceeds limit for its length,
            // reading bits inline the same way ReadBits(1) would.
            for (; zvec > limit[zt][zn]; zvec = zvec << 1 | zj) {
                zn++;
                while (bitsLive < 1) {
                    int nextByte; int value = 0; try {
                        {
                            value = input.vW();
                        }
                    }
                    catch (System.IO.IOException) {
                        CompressedStreamEof();
                    }

                    if (value == -1) {
                        CompressedStreamEof();
                    }

                    nextByte = value;
                    bitBuffer = bitBuffer << 8 | nextByte & 255;
                    bitsLive += 8;
                }

                zj = bitBuffer >> bitsLive - 1 & 1;
                bitsLive--;
            }

            nextSym = perm[zt][zvec - baseTable[zt][zn]];
            while (true) {
                if (nextSym == eob) {
                    if (origPtr > lastIndex) {
                        BadBlockHeader();
                    }
                    return;
                }

                // Run digits build the count from runLength -1 with runBit doubling: erB.i adds
                // runBit and erB.g adds twice runBit, and one is added at the end. Example: erB.i
                // alone gives 1 copy, erB.g gives 2, and erB.i, erB.i gives 3.
                if (nextSym == erB.i ||
                    nextSym == erB.g) {
                    char ch;
                    int
                        runLength = -1;

                    int
                        runBit = 1;

                    bool isRun;
                    do {
                        if (nextSym == erB.i) {
                            runLength +=
                                runBit;
                        }

                        else
                        if (nextSym == erB.g) {
                            runLength = runLength + runBit + runBit;
                        }

                        // Checking on every digit keeps a long run code from growing past the
                        // block before it is written.
                        if (runLength >= limitLast) {
                            BlockOverrun();
                        }

                        runBit <<= 1;
                        if (groupPos == 0) {
                            groupNo++;
                            groupPos = erB.j;
                        }

                        groupPos--;
                        int
                            runTable = selector[groupNo];

                        int
                            runLen = minLens[runTable];

                        int
                            runVec = ReadBits(runLen);

                        int runBitValue;
                        for (;
                             runVec > limit[runTable][runLen];
                             runVec = runVec << 1 | runBitValue) {
                            runLen++;
                            while (bitsLive < 1) {
                                int runByte = input.vW();
                                if (runByte == -1) {
                                    CompressedStreamEof();
                                }

                                bitBuffer = bitBuffer << 8 | runByte & 255;
                                bitsLive += 8;
                            }

                            runBitValue = bitBuffer >> bitsLive - 1 & 1;
                            bitsLive--;
                        }

                        nextSym = perm[runTable][runVec - baseTable[runTable][runLen]];
                        isRun = nextSym == erB.i
                             || nextSym == erB.g;
                    } while (isRun)
                             ;

                    runLength++;
                    if (lastIndex + runLength >= limitLast) {
                        BlockOverrun();
                    }

                    // A run always repeats the byte at the front of the move-to-front list, mapped
                    // back through seqToUnseq.
                    ch =
                        seqToUnseq[yy[0]];

                    charCounts[ch] +=
                        runLength;

                    BSw.S<char>(blockData, lastIndex + 1, lastIndex + 1 + runLength, ch);
                    lastIndex += runLength;
                    runLength = 0;
                    if (!(lastIndex < limitLast)) {
                        BlockOverrun();
                    }
                }

                else {
                    lastIndex++;
                    if (!(lastIndex < limitLast)) {
                        BlockOverrun();
                    }

                    // A non-run symbol k outputs the byte at list position k-1, which then goes to
                    // the front in yy[0].
                    int
                        symbol = yy[nextSym - 1];

                    charCounts[seqToUnseq[symbol]]++;
                    blockData[lastIndex] = seqToUnseq[symbol];
                    shiftCount = nextSym - 1;
                    Bhu.k(yy, 0, yy, 1, shiftCount);
                    yy[0] = symbol;
                    if (groupPos == 0) {
                        groupNo++;
                        groupPos = erB.j;
                    }

                    groupPos--;
                    int
                        table = selector[groupNo];

                    int
                        len = minLens[table];

                    int
                        vec = ReadBits(len);

                    int bitValue;
                    for (;
                         vec > limit[table][len];
                         vec = vec << 1 | bitValue) {
                        len++;
                        while (bitsLive < 1) {
                            int byteValue = input.vW();
                            if (byteValue == -1) {
                                CompressedStreamEof();
                            }

                            bitBuffer = bitBuffer << 8 | byteValue & 255;
                            bitsLive += 8;
                        }

                        bitValue = bitBuffer >> bitsLive - 1 & 1;
                        bitsLive--;
                    }

                    nextSym = perm[table][vec - baseTable[table][len]];
                }
            }
        }

        /// <summary>
        /// Counting sort over the block: cftab[c] becomes the number of bytes smaller than c, and
        /// tt[cftab[ch]++] = i records each position. Example: "bab" gives tt {1,0,2}. Output
        /// starts at tt[origPtr]. xly starts at 256, so the first real byte never equals D.
        /// </summary>
        private void SetupBlock() {
            int[] cftab = new int[257];
            cftab[0] = 0;
            xlz = 1;
            for (; !(xlz > 256); xlz++) {
                cftab[xlz] = charCounts[xlz - 1];
            }

            xlz = 1;
            for (; !(xlz > 256); xlz++) {
                cftab[xlz] +=
                    cftab[xlz - 1];
            }

            xlz = 0;
            for (; !(xlz > lastIndex); xlz++) {
                char ch = blockData[xlz];
                tt[cftab[ch]] =
                    xlz;

                cftab[ch]++;
            }

            cftab = null;
            xma = tt[origPtr];
            V = 0;
            xlx = 0;
            xly = 256;
            if (blockRandomised) {
                xmb = 0;
                xmc = 0;
                SetupRandPartA();
            }

            else {
                SetupNoRandPartA();
            }
        }

        /// <summary>
        /// Takes the next byte from the tt chain and feeds it to the CRC. When the chain is used
        /// up, it ends the block and moves straight into the next block header, so vW runs on
        /// across blocks.
        /// </summary>
        private void SetupRandPartA() {
            if (!(xlx > lastIndex)) {
                D = xly;
                xly =
                    blockData[xma];

                xma =
                    tt[xma];

                // The countdown xmb is refilled from erB.xkp, cycling through the first 512
                // entries. When the countdown reaches 1, the byte's low bit is flipped.
                if (xmb == 0) {
                    xmb = erB.xkp[
                        xmc];

                    xmc++;
                    if (xmc == 512) {
                        xmc = 0;
                    }
                }

                xmb--;
                xly ^= xmb == 1 ? 1 : 0;
                xlx++;
                currentChar = xly;
                currentState = 3;
                crc.E(xly);
            }

            else {
                EndBlock();
                InitBlock();
                SetupBlock();
            }
        }

        private void SetupNoRandPartA() {
            if (!(xlx > lastIndex)) {
                D = xly;
                xly =
                    blockData[xma];

                xma =
                    tt[xma];

                xlx++;
                currentChar = xly;
                currentState = 6;
                crc.E(xly);
            }

            else {
                EndBlock(); InitBlock(); SetupBlock();
            }
        }

        /// <summary>
        /// Expands runs. A byte that differs from the one before restarts V at 1. On the fourth
        /// equal byte in a row, the next chained byte O becomes a repeat count and PartC emits the
        /// current byte O more times. Example: four 'a' followed by a count of 2 produce six 'a'.
        /// </summary>
        private void SetupRandPartB() {
            if (!(xly == D)) {
                currentState = 2;
                V = 1;
                SetupRandPartA();
            }

            else {
                V++;
                if (!(V < 4)) {
                    O =
                        blockData[xma];

                    xma =
                        tt[xma];

                    if (xmb == 0) {
                        xmb = erB.xkp[
                            xmc];

                        xmc++;
                        if (xmc == 512) {
                            xmc = 0;
                        }
                    }

                    xmb--;
                    O =
                        (char)(O ^
                               (ushort)
                               (xmb == 1?1 : 0))
                        ;
                    xmd = 0;
                    currentState = 4;
                    SetupRandPartC();
                }

                else {
                    currentState = 2;
                    SetupRandPartA();
                }
            }
        }

        /// <summary>
        /// Each call emits the repeated byte once more and feeds it to the CRC. With a count of 0
        /// it moves straight on to the next chained byte; the xlx++ accounts for the count byte.
        /// </summary>
        private void SetupRandPartC() {
            if (xmd < O) {
                currentChar =
                    xly;

                crc.E(xly);
                xmd++;
            }

            else {
                currentState = 2;
                xlx++;
                V = 0;
                SetupRandPartA();
            }
        }

        /// <summary>
        /// Same run expansion as SetupRandPartB, but the count byte is not masked.
        /// </summary>
        private void SetupNoRandPartB() {
            if (!(xly == D)) {
                currentState = 5;
                V = 1;
                SetupNoRandPartA();
            }

            else {
                V++; if (!(V < 4)) {
                    O =
                        blockData[xma];

                    xma =
                        tt[xma];

                    currentState = 7;
                    xmd = 0;
                    SetupNoRandPartC();
                }

                else {
                    currentState = 5;
                    SetupNoRandPartA();
                }
            }
        }

        /// <summary>
        /// Same as SetupRandPartC, except that the next byte is taken without masking.
        /// </summary>
        private void SetupNoRandPartC() {
            if (xmd < O) {
                currentChar =
                    xly;

                crc.E(xly);
                xmd++;
            }

            else {
                currentState = 5;
                xlx++;
                V = 0;
                SetupNoRandPartA();
            }
        }

        private void SetDecompressStructureSizes(int newSize) {
            blockSize100k = newSize;
            // Always true here, since ReadBlockSize passes only 1 to 9; the arrays are reallocated
            // for every stream header read.
            if (newSize != 0) {
                int size = erB.R * newSize;
                blockData = new char[size];
                tt = new int[size];
            }
        }
    }
}
