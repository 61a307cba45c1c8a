/*
 * Reads XML text from one of several sources, feeds it in chunks to the base class through M(),
 * and writes each resulting event's markup to the configured destination. j() picks the source,
 * and ReadStream, ParseFile, ParseFromSerializer or ProcessString move its characters into
 * ProcessChars. The base class's callbacks then become HandleNode calls with a numeric event code.
 * By default HandleNode passes through be(), IQ() and P(), which writes the markup to
 * outputStream, the serializer, outputFile or the outputData buffer and notifies the listener. The
 * chunk marked last runs fI(), so every source must end with a last call.
 */
using System;
using System.IO;
using System.Text;

using nsoftware.IPWorksEDI;


namespace alviVia {
    internal class XmlStreamProcessor : XmlHelperBase {

    /*
     * REDEFINED PROPERTIES
     */
    
    private int listenerId;
    /// <summary>
    /// When false, P() writes nothing but still passes the text to the listener's IK; ds() sets it
    /// to true.
    /// </summary>
    private bool writeOutput;
    /// <summary>
    /// When set, text written to outputStream or outputFile is also appended to outputData; without
    /// an output file, outputData gets the text regardless.
    /// </summary>
    private bool keepOutputData;
    /// <summary>
    /// Either this flag or a positive inputFile n() makes SaveInput copy incoming text to a file or
    /// to inputData.
    /// </summary>
    private bool saveInput;
    private bool overwrite;
    /// <summary>
    /// Counts the characters passed to M() for the current document; 0 means the next chunk is the
    /// first, which is the only time a byte order mark is stripped. CloseOutput sets it back to 0.
    /// </summary>
    private long charsProcessed;
    private edM inputFile = new edM();
    private edM altInputFile = new edM();
    private edM outputFile = new edM();
    private edM inputData = new edM();
    private edM outputData = new edM();
    /// <summary>
    /// inputStream is read by j() only when vA() reports data; outputStream, when set, takes
    /// precedence over every other destination in P().
    /// </summary>
    protected internal BSi inputStream = null;
    protected internal BSi outputStream = null;
    /// <summary>
    /// Opened lazily by the first P() write to outputFile and closed by CloseOutput.
    /// </summary>
    private BSi outputFileStream = null;
    /// <summary>
    /// Opened lazily by SaveInput and closed after the last chunk or on a write failure.
    /// </summary>
    private BSi inputCopyStream = null;

    /*
     * INTERNAL EVENTS
     */

    private BBr listener;

    /// <summary>
    /// Calls ds() for the initial state and swallows an ewr thrown by it.
    /// </summary>
    public XmlStreamProcessor(object owner, object context) : base(owner, context) {
        try {
            ds();
        }
        catch(ewr) {
        }
    }

    /*
     * INTERNAL WRITING METHODS
     */
    
    private void ReadStream(BSi stream) {
        int count = 0;
        try {
            // The stream is decoded with the encoding named by H() and read 4096 characters at a
            // time; each chunk goes to SaveInput before it is parsed.
            StreamReader reader = Bhu.IU((System.IO.Stream)stream, System.Text.Encoding.GetEncoding(H()));
            char[] buffer = new char[0x1000];
            while((count = reader.Read(buffer, 0, buffer.Length)) > 0) {
                SaveInput(new string(buffer, 0, count), false);
                this.ProcessChars(buffer, count, false);
            }
            // A final empty chunk with last set closes the input copy and makes ProcessChars run
            // fI().
            SaveInput("", true);
            this.ProcessChars(buffer, 0, true);
        }
        catch(System.IO.IOException ex) {
            // An IOException while reading becomes ewr code 305.
            throw new ewr(ex, 305, ewr.n(ex));
        }
    }

    /*
     * GETTERS & SETTERS
     */
    
    public string E() {
        return inputData.j();
    }
    public bool GetOverwrite() {
        return overwrite;
    }
    public void R(string data) {
        inputData.E(data);
    }
    public void X(int id) {
        listenerId = id;
    }
    public void B(bool keep) {
        keepOutputData = keep;
    }
    public void a(bool save) {
        saveInput = save;
    }
    public void w(BBr value) {
        listener = value;
    }

    /*
     * PUBLIC WRITING METHODS
     */
    
    public void w(string text, bool last) {
        // Push-style entry: callers feed text piece by piece and must pass last as true once to
        // finish the document.
        SaveInput(text, last);
        this.ProcessString(text, this.L(text), last);
    }

    public void j() {
        BBz activeSerializer;
        if(this.inputStream != null) {
            int available = -1;
            try {
                // An IOException from vA() leaves available at -1, so the other sources are tried
                // instead.
                available = this.inputStream.vA();
            }
            catch(System.IO.IOException) {
            }
            // inputStream is used only when it reports data; otherwise the checks below run.
            if(available > 0) {
                ReadStream(this.inputStream);
                return;
            }
        }
        activeSerializer = this.k();
        // Sources are tried in this order, and only the first one present is read: the serializer
        // when c() holds and k() doesn't, then inputFile, then altInputFile, and finally
        // inputData.
        if(activeSerializer != null && (activeSerializer.c() && !activeSerializer.k())) {
            ParseFromSerializer();
        }
        else if(this.inputFile.n() > 0) {
            this.ParseFile(this.inputFile.j());
        }
        else if(this.altInputFile.n() > 0) {
            this.ParseFile(this.altInputFile.j());
        }
        else if(this.inputData.n() > 0) {
            // inputData is parsed in one piece as the last chunk and is not passed to SaveInput.
            this.ProcessString(this.inputData.j(), this.inputData.n(), true);
        }
    }

    public override void ds() {
        base.ds();
        // saveInput, overwrite and the path buffers aren't reset here, while the listener and
        // serializer are dropped, so those two must be set again after ds().
        this.k(true);
        D(true);
        Gn(true);
        this.listenerId = -1;
        this.writeOutput = true;
        this.keepOutputData = false;
        this.charsProcessed = 0L;
        this.listener = null;
        this.serializer = null;
    }

    /*
     * INTERNAL WRITING METHODS
     */
    
    private void ProcessString(string text, int length, bool last) {
        // length may be shorter than text; only the first length characters of the array are
        // processed.
        this.ProcessChars(text.ToCharArray(), length, last);
    }

    private void ParseFile(string path) {
        int count = 0;
        System.IO.TextReader reader = null;
        try {
            // The file is opened through BSS, wrapped in BSB and read with the encoding from H(),
            // 10000 characters at a time; i() runs after each chunk.
            reader = ewz.k((BSi)(System.IO.Stream)new BSB((System.IO.Stream)new BSS(path)), H());
            char[] buffer = new char[10000];
            while((count = reader.Read(buffer, 0, buffer.Length)) > 0) {
                this.ProcessChars(buffer, count, false);
                this.i();
            }
            // Unlike ReadStream and ParseFromSerializer, this path doesn't call SaveInput; the
            // empty last chunk triggers fI().
            this.ProcessChars(buffer, 0, true);
            return;
        }
        catch(IOException ex) {
            // An IOException becomes ewr code 303; finally still closes the reader and ignores
            // close errors.
            throw new ewr(ex, 303, "Could not parse XML file: " + ewr.n(ex));
        }
        finally {
            if(reader != null) {
                try {
                    reader.Close();
                }
                catch(IOException) {
                }
            }
        }
    }

    private void ParseFromSerializer() {
        BBz source = this.k();
        if(source == null) return;
        // The array lets source.P set done[0] to stop the loop; each pass calls k("") on the
        // source first and reads the chunk back through y().
        bool[] done = new bool[2];
        done[0] = false;
        while(!done[0]) {
            source.k("");
            source.P(-1, 1, done);
            string chunk = source.y();
            this.SaveInput(chunk, false);
            this.ProcessString(chunk, this.L(chunk), false);
        }
        // After the loop, B(true) is called on the source, and an empty last chunk ends the
        // document.
        source.B(true);
        this.SaveInput("", true);
        this.ProcessString("", 0, true);
    }

    private void SaveInput(string text, bool last) {
        // inputFile takes priority over altInputFile when its n() is positive.
        if(this.saveInput || this.inputFile.n() > 0) {
            string path = this.inputFile.n() > 0 ? this.inputFile.j() : this.altInputFile.j();
            // When L(path) isn't positive, the text is appended to inputData instead of being
            // written to a file.
            if(this.L(path) > 0) {
                try {
                    // The copy file is opened once on the first chunk and kept open across calls
                    // until last is set.
                    if(this.inputCopyStream == null)
                        this.inputCopyStream = new BSC(path);
                    this.inputCopyStream.vK(ewa.Bh(text));
                    this.inputCopyStream.Uv();
                    if(last && this.inputCopyStream != null) {
                        try {
                            this.inputCopyStream.vQ();
                        }
                        catch(Exception) {
                        }
                        this.inputCopyStream = null;
                    }
                }
                catch(Exception ex) {
                    // On any write failure, the copy stream is closed (errors ignored) and cleared
                    // so a later call reopens the file, and the failure becomes ewr code 607
                    // naming the path.
                    try {
                        this.inputCopyStream.vQ();
                    }
                    catch(Exception) {
                    }
                    this.inputCopyStream = null;
                    throw new ewr(607, a("Failed to write XML to file \"{0}\": {1}.", path, ewr.n(ex)));
                }
            }
            else {
                this.inputData.M(text);
            }
        }
    }

    public override void vG (string data) {
        // Each callback below forwards to HandleNode with a fixed event code: 0 here, 4 for vx, 1
        // for Ar, 2 for Ax, 5 for vf, 3 for vJ, 6 for KQ and 7 for vp, with markup taken from
        // cn(). XmlFilterProcessor treats 1 and 2 as element start and end.
        HandleNode(0, this.cn(), data, null, null);
    }

    /// <summary>
    /// KA, vr, KW and FireError are ignored, so those events produce no output.
    /// </summary>
    public override void KA (string name, string value) {
    }

    public override void vr (string data) {
    }

    public override void vx (string data) {
        HandleNode(4, this.cn(), data, null, null);
    }

    public override void KW (string name, BSL value) {
    }

    public override void Ar (string data, string name, string extra, bool flag) {
        HandleNode(1, this.cn(), data, name, extra);
    }

    public override void Ax (string data, string name, string extra, bool flag) {
        HandleNode(2, this.cn(), data, name, extra);
    }

    public override void vf (string data) {
        HandleNode(5, this.cn(), data, null, null);
    }

    public override void vJ (string data) {
        HandleNode(3, this.cn(), data, null, null);
    }

    public override void KQ (string data, string name) {
        HandleNode(6, this.cn(), data, name, null);
    }

    public override void vp (string data) {
        HandleNode(7, this.cn(), data, null, null);
    }
    
    public override void FireError(int code, string description) {
    }

    /*
     * PRIVATE SERIALIZE/DESERIALIZE METHODS
     */
    
    protected internal virtual void HandleNode(int eventType, string markup, string data, string name, string extra) {
        // By default there is no filtering, and every event goes straight to be().
        be(eventType, markup, data, name, extra);
    }

    protected internal virtual void be(int eventType, string markup, string data, string name, string extra) {
        // Only the event code and markup are passed on; data, name and extra go no further by
        // default.
        IQ(eventType, markup);
    }

    protected internal virtual void ProcessChars(char[] chars, int count, bool last) {
        int offset = 0;
        // A U+FEFF byte order mark is skipped only at the very start of a document. A first chunk
        // of 5 characters that begins with U+FEFF gives offset 1 and count 4, so charsProcessed
        // becomes 4 and later chunks are not checked.
        if(this.charsProcessed == 0L && count > 0) {
            if(chars[0] == 65279) {
                offset++;
                count--;
            }
        }
        this.charsProcessed += count;
        // M still runs with a count of 0 for the empty last chunk before fI().
        this.M(chars, offset, count);
        if(last)
            this.fI();
    }

    protected internal virtual void IQ(int eventType, string markup) {
        this.P(markup);
    }

    protected internal virtual void fI() {
        // Closes in this order: base UZ(), the output file closed and charsProcessed reset, a
        // final empty chunk handed to the serializer with done[0] set, D(false) called on it, and
        // finally the listener notified through xb.
        base.UZ();
        this.CloseOutput();
        BBz activeSerializer = this.k();
        if(activeSerializer != null && activeSerializer.n() && activeSerializer.b()) {
            bool[] done = new bool[2];
            done[0] = true;
            activeSerializer.y("");
            activeSerializer.P(-1, 2, done);
            activeSerializer.D(false);
        }
        if(listener != null) listener.xb(this.listenerId);
    }

    protected internal void CloseOutput() {
        if(this.outputFileStream != null) {
            try {
                this.outputFileStream.vQ();
            }
            catch(Exception) {
            }
            this.outputFileStream = null;
        }
        this.charsProcessed = 0L;
    }

    protected internal void P(string text) {
        // With writeOutput off nothing is written, but the listener still gets IK.
        if(this.writeOutput) {
            if(this.outputStream != null) {
                try {
                    this.outputStream.vK(ewa.Bh(text));
                    this.outputStream.Uv();
                }
                catch(Exception ex) {
                    throw new ewr(607, this.a("Failed to write XML to output stream \"{0}\".", ewr.n(ex)));
                }
                if(this.keepOutputData) outputData.M(text);
                // outputStream wins over all other destinations, and this return skips the
                // listener's IK call at the end.
                return;
            } else {
                BBz activeSerializer = this.k();
                // The serializer receives the text when n() and b() hold, and writing then
                // continues to outputFile or outputData as well.
                if(activeSerializer != null && activeSerializer.n() && activeSerializer.b()) {
                    bool[] done = new bool[2];
                    done[0] = false;
                    activeSerializer.y(text);
                    activeSerializer.P(-1, 2, done);
                }
                if(this.outputFile.n() > 0) {
                    if(this.outputFileStream == null) {
                        // The existence check runs only before the output file is first opened, so
                        // later chunks of the same document don't repeat it. It throws ewr 111
                        // when overwrite is off and Bhq's pp() holds for the path.
                        if(!GetOverwrite() && new Bhq(outputFile.j()).pp())
                            throw new ewr(111, "OutputFile already exists and Overwrite is False.");
                    }
                    try {
                        if(this.outputFileStream == null) {
                            this.outputFileStream = new BSC(outputFile.j());
                        }
                        this.outputFileStream.vK(ewa.Bh(text));
                        this.outputFileStream.Uv();
                    }
                    catch(Exception ex) {
                        // A failed write closes the file, which also resets charsProcessed, before
                        // ewr 607 is thrown.
                        this.CloseOutput();
                        throw new ewr(607, this.a("Failed to write XML to file \"{0}\": {1}.", outputFile.j(), ewr.n(ex)));
                    }
                    if(this.keepOutputData)
                        this.outputData.M(text);
                }
                else {
                    // Without an output file, text collects in outputData whatever keepOutputData
                    // says.
                    this.outputData.M(text);
                }
            }
        }
        if(this.listener != null) this.listener.IK(listenerId, text);
    }
}
}
