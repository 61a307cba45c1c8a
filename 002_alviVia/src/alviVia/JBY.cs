/*
 * Runs both directions of one MLLP connection, framing outgoing messages and parsing incoming
 * bytes with a four-state machine. eb wraps the payload in the owner's start and end bytes and,
 * when component.g() is true, waits for a commit reply. N passes each received chunk to
 * ProcessReceivedData, which looks for a start byte, recognises four-byte ACK/NAK frames, copies
 * the body to a stream, file or buffer, and checks the trailing byte. The receive side sets
 * ackReceived and nakReceived, and the wait loop in eb reads them. eA and W close any open output
 * file and return the parser to its idle state.
 */
namespace alviVia {
    internal sealed class JBY : Ku {
        private string outputFile = "";
        private JaJ outputStream = null;
        private JoJ outputData = new JoJ();
        private AsyncMllpServerEngine component = null;
        private JaJ outputFileStream = null;
        /// <summary>
        /// A value of -1 means no deadline is set. u arms it, and it is cleared once a chunk leaves
        /// the parser in state 0.
        /// </summary>
        private long timeoutDeadline = -1L;
        /// <summary>
        /// Holds -1 until the first start byte arrives, then restarts at 0 for each message and
        /// counts only body bytes.
        /// </summary>
        private long bytesReceived = -1L;
        /// <summary>
        /// 0 = waiting for a start byte, 1 = start seen and checking for ACK/NAK, 2 = copying the
        /// body, 3 = end byte seen and expecting the trailing byte.
        /// </summary>
        private int receiveState = 0;
        private string inputFile = "";
        private JaJ inputStream = null;
        private byte[] inputData = JY.bil;
        private bool ackReceived = false;
        private bool nakReceived = false;
        /// <summary>
        /// Holds the bytes of a possible ACK/NAK frame while fewer than four have arrived, so a
        /// frame split across reads is still recognised.
        /// </summary>
        private JoJ pendingAck = new JoJ();

        internal JBY(AsyncMllpServerEngine owner, System.Net.Sockets.Socket socket, object userState, string connectionId) : base(owner, socket, userState, connectionId) {
            component = owner;
        }

        public async System.Threading.Tasks.Task eb() {
            if (!Ay()) throw new Jqo(1117, "Action impossible while not connected.");
            // The flags and the partial frame are cleared before sending, so a reply left over
            // from an earlier exchange cannot end the wait below.
            ackReceived = nakReceived = false;
            pendingAck.V();
            component.Y(V(), "Beginning outgoing data transfer.");
            // The frame is the start byte, then the payload, then the end byte and the trailing
            // byte. The payload comes from the stream if one is set, otherwise from the named
            // file, otherwise from inputData.
            await Ja(new byte[] {component.j()});
            if (ey() != null) {
                component.w(V(), "Sending data from the input stream.");
                await Jw(ey());
            } else if (eI().Length > 0) {
                component.w(V(), "Sending data from the input file \"" + eI() + "\".");
                await JJ(eI());
            } else {
                component.w(V(), "Sending data from InputData (" + inputData.Length + " bytes).");
                await Ja(ee());
            }

            await Ja(new byte[] {component.M(), component.R()});

            if (component.g()) {
                component.Y(V(), "MLLP version 2 protocol in use; must wait for a commit acknowledgement.");
                // The flags change only when ProcessReceivedData sees an ACK or NAK frame.
                // Connection state is checked on every pass, so a dropped link ends the wait with
                // error 1120 instead of looping.
                while (!ackReceived && !nakReceived) {
                    if (!Ay()) {
                        throw new Jqo(1120, "Connection dropped by remote host.");
                    }
                    await bT();
                }
                component.Y(V(), ackReceived ? "Received a positive commit acknowledgement (ACK)." : "Received a negative commit acknowledgement (NAK).");
                // A NAK makes the whole send fail with error 670, even though every byte was
                // written.
                if (nakReceived) throw new Jqo(670, "Negative commit acknowledgement (NAK) received from client.");
            }

            component.Y(V(), "Sent data successfully.");
        }

        public override async System.Threading.Tasks.Task N(byte[] data, bool eol) {
            // The base handler runs first. Errors from parsing are then passed to the exception
            // overload of N instead of escaping this method.
            await BaseOnDataIn(data, eol);
            try {
                // When the owner sets a timeout, every received chunk pushes the deadline forward
                // by that many seconds.
                if (component.P() > 0)
                    u(component.P());
                await ProcessReceivedData(data);
            }
            catch (System.Exception ee) {
                N(ee);
            }
        }

        private async System.Threading.Tasks.Task ProcessReceivedData(byte[] data) {
            component.w(V(), "Receiving " + data.Length + " bytes of data.");
            for (int pos = 0; pos < data.Length;) {
                switch (receiveState) {
                    case 0:
                        // When no start byte is found, IndexOf returns -1. The bytes before it are
                        // reported as warning 671 and dropped. If the chunk has no start byte at
                        // all, the method returns and stays in state 0.
                        int start = IndexOf(data, component.j(), pos);
                        if (start != pos) {
                            byte[] ignored = JqY.S(data, pos, ((start < 0) ? data.Length : start) - pos);
                            component.P(V(), 671, "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + JqY.Uh(ignored) + ").");
                            component.Y(V(), "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + JqY.Uh(ignored) + ").");
                            if (start < 0)
                                return;
                        }
                        component.w(V(), "Received a start block character.");
                        bytesReceived = 0L;
                        outputData.V();
                        // pos is set to the start byte itself, not past it, so the four-byte check
                        // in state 1 includes the start byte.
                        pos = start;
                        receiveState = 1;
                        break;
                    case 1:
                        // Example: pendingAck already holds 2 bytes and 1 new byte remains after
                        // pos, giving 3. That is fewer than 4, so the byte is buffered and parsing
                        // waits for the next chunk.
                        if ((pendingAck.F() + data.Length - pos) < 4) {
                            pendingAck.g(JqY.S(data, pos, data.Length - pos));
                            pos = data.Length;
                            break;
                        }
                        if (pendingAck.F() > 0) {
                            pendingAck.g(JqY.S(data, pos, data.Length - pos));
                            // The buffered bytes and the rest of the chunk are joined and parsed
                            // as one array from index 0, so header reads the joined frame.
                            data = pendingAck.i();
                            pendingAck.V();
                            pos = 0;
                        }
                        byte[] header = JqY.S(data, pos, 4);
                        if (JqY.Qr(header, BuildAck())) {
                            ackReceived = true;
                            receiveState = 0;
                            component.S(V(), true);
                            pos += 4;
                            break;
                        }
                        if (JqY.Qr(header, BuildNak())) {
                            nakReceived = true;
                            receiveState = 0;
                            component.S(V(), false);
                            pos += 4;
                            break;
                        }
                        // Not an ACK or NAK, so a message starts here. The output file is opened
                        // only when no output stream is set and a file name is given.
                        component.B(V());
                        if (eQ() == null && eW().Length > 0)
                            outputFileStream = new Jad(eW());
                        // Skips the start byte so the body copy begins at the first payload byte.
                        pos++;
                        receiveState = 2;
                        break;
                    case 2:
                        int end = IndexOf(data, component.M(), pos);
                        // Without an end byte, the rest of the chunk is body and the state stays
                        // 2. Example: 10 bytes with the end byte at index 6 and pos 1 give count
                        // 5, and the next pos is 7.
                        int count = (end < 0) ? (data.Length - pos) : (end - pos);
                        byte[] chunk = JqY.S(data, pos, count);
                        bytesReceived = bytesReceived + count;
                        component.w(V(), "Received " + count + " bytes of data.");
                        component.E(V(), bytesReceived, chunk);
                        WriteReceivedData(chunk, (end >= 0));
                        if (end >= 0) {
                            component.w(V(), "Received an end block character.");
                            receiveState = 3;
                        }
                        pos = (end >= 0) ? (end + 1) : data.Length;
                        break;
                    case 3:
                        // The flag is a one-element array so the handler called through
                        // component.C can change the decision before the reply is chosen.
                        bool[] accept = {
                            true,
                        };
                        // A wrong trailing byte is not consumed. pos stays on it, so state 0 scans
                        // it again as the next chunk's input.
                        if (data[pos] != component.R()) {
                            component.P(V(), 671, "An EOL character was not received immediately after the end block character.");
                            component.Y(V(), "An EOL character was not received immediately after the end block character.");
                            accept = new bool[] { false };
                        }
                        else {
                            component.w(V(), "Received an EOL character.");
                            pos++;
                        }
                        // The message is finished whether or not the trailing byte was right. An
                        // ACK or NAK is sent only when component.g() is true.
                        component.X(V());
                        if (component.g()) {
                            component.C(V(), accept);
                            if (accept[0]) {
                                component.Y(V(), "MLLP version 2 protocol in use; sending positive commit acknowledgement (ACK).");
                                await bQ(BuildAck());
                            }
                            else {
                                component.Y(V(), "MLLP version 2 protocol in use; sending negative commit acknowledgement (NAK).");
                                await bQ(BuildNak());
                            }
                        }
                        component.Y(V(), "Received data successfully.");
                        receiveState = 0;
                        break;
                }
            }
            // Clearing the deadline only between messages means a part-received message is still
            // subject to the timeout.
            if (receiveState == 0)
                timeoutDeadline = -1L;
        }

        /// <summary>
        /// Returns the parser to idle and drops any partial frame. Errors from closing the output
        /// file are swallowed, and the field is always set to null.
        /// </summary>
        public void eA() {
            pendingAck.V();
            timeoutDeadline = -1L;
            bytesReceived = -1L;
            receiveState = 0;
            if (outputFileStream != null) {
                try {
                    outputFileStream.QN();
                }
                catch (System.Exception) {
                }
                finally {
                    outputFileStream = null;
                }
            }
        }

        public override async System.Threading.Tasks.Task W(int code, string description) {
            await BaseOnDisconnected(code, description);
            // The file is closed, with warning 672, only if the link drops in the middle of a
            // message. The parser state itself is left unchanged here.
            if (receiveState != 0) {
                if (outputFileStream != null) {
                    component.P(V(), 672, "A network interruption forced the closure of the file stream.");
                    try {
                        outputFileStream.QN();
                    }
                    catch (System.Exception) {
                    }
                    finally {
                        outputFileStream = null;
                    }
                }

            }

        }

        public string eW() {
            return outputFile;
        }

        public void R(string value) {
            outputFile = value;
        }

        public JaJ eQ() {
            return outputStream;
        }

        public void X(JaJ value) {
            outputStream = value;
        }

        /// <summary>
        /// Returns the body bytes collected in outputData, which is used only when neither an
        /// output stream nor an output file is active.
        /// </summary>
        public byte[] eK() {
            return outputData.i();
        }

        public string eI() {
            return inputFile;
        }

        public void B(string value) {
            inputFile = value;
        }

        public JaJ ey() {
            return inputStream;
        }

        public void a(JaJ value) {
            inputStream = value;
        }

        public byte[] ee() {
            return inputData;
        }

        public void k(byte[] value, int offset, int length) {
            // Stores the result of JqY.S for the given offset and length, while w below stores the
            // caller's array itself.
            inputData = JqY.S(value, offset, length);
        }

        public void w(byte[] value) {
            inputData = value;
        }

        public long el() {
            return timeoutDeadline;
        }

        public void u(long seconds) {
            // Sets the deadline to seconds × 1000 added to Jod.S(). For example, 30 gives Jod.S()
            // + 30000.
            timeoutDeadline = Jod.S() + (seconds * 1000);
        }

        /// <summary>
        /// The output stream takes priority over the file, and the file over outputData.
        /// </summary>
        private void WriteReceivedData(byte[] chunk, bool isLast) {
            if (eQ() != null) {
                component.Y(V(), "Writing received data to the output stream.");
                eQ().Wr(chunk);
            }
            else if (outputFileStream != null) {
                try {
                    component.Y(V(), "Writing received data to the output file \"" + eW() + "\").");
                    outputFileStream.Wr(chunk);
                }
                catch (System.Exception ee) {
                    try {
                        try {
                            outputFileStream.QN();
                        }
                        catch (System.Exception) {
                        }
                    }
                    finally {
                        outputFileStream = null;
                    }

                    throw ee;
                }
                finally {
                    // The file is closed after the chunk that ends the message, so each message
                    // opens and closes its own file.
                    if (isLast && outputFileStream != null) {
                        try {
                            outputFileStream.QN();
                        }
                        catch (System.Exception) {
                        }
                        finally {
                            outputFileStream = null;
                        }
                    }

                }
            }
            else {
                component.Y(V(), "Writing received data to OutputData.");
                outputData.g(chunk);
            }

        }

        /// <summary>
        /// Returns -1 for a null or empty buffer, or a start index past the end. Otherwise it
        /// returns the first match at or after startIndex.
        /// </summary>
        private int IndexOf(byte[] buffer, byte value, int startIndex) {
            if ((buffer != null) && (buffer.Length != 0) && (startIndex < buffer.Length)) {
                for (int i = startIndex; i < buffer.Length; i++) {
                    if (buffer[i] == value)
                        return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// An ACK and a NAK are both four bytes: the start byte, one code byte (n() for ACK, V()
        /// for NAK), then the end byte and the trailing byte. State 1 compares against these exact
        /// arrays.
        /// </summary>
        private byte[] BuildAck() {
            return new byte[] { component.j(), component.n(), component.M(), component.R() };
        }

        private byte[] BuildNak() {
            return new byte[] { component.j(), component.V(), component.M(), component.R() };
        }

        private System.Threading.Tasks.Task BaseOnDataIn(byte[] data, bool eol) { return base.N(data, eol); }
        private System.Threading.Tasks.Task BaseOnDisconnected(int code, string description) { return base.W(code, description); }
    }
}
