/*
 * Represents and parses PDF-style objects. One mutable JhL holds a boolean, number, string, name,
 * array, dictionary, stream, null or reference, chosen by its type code, and every typed accessor
 * guards its read with EnsureType. The static k reads characters from a Jhi reader and picks the
 * type from the first significant character. It recurses for dictionary entries and array items
 * and hands each finished object to objects.W. Streams keep the reader and a byte range instead of
 * their contents: q later seeks back to read them, and L applies an optional FlateDecode stage and
 * the PNG Up predictor.
 */
using System;
using System.Threading.Tasks;

namespace alviVia {
/// <summary>
/// A single class covers every object kind: which fields are meaningful depends on type, and the
/// others stay at their defaults.
/// </summary>
internal sealed class JhL{

    /// <summary>
    /// Used only by the parser k, which starts from TypeUnknown and assigns the real type once it
    /// has seen the first significant character.
    /// </summary>
    private JhL() : this(TypeUnknown) {
    }

    /// <summary>
    /// One of the Type constants below, and it is checked by EnsureType on every typed access. It
    /// changes after construction only inside k.
    /// </summary>
    private int type = 0;
    /// <summary>
    /// Identity of an indirect object ("N G obj"). A value of 0 means the object has no identity,
    /// which is what B() tests.
    /// </summary>
    private int objectNumber = 0;
    private int generation = 0;
    private bool boolValue = false;
    private double numberValue = 0;
    /// <summary>
    /// Target of a reference object ("N G R"), kept apart from objectNumber, which identifies the
    /// object itself.
    /// </summary>
    private int refNumber = 0;
    private int refGeneration = 0;
    private System.Collections.Hashtable dictionary = null;
    /// <summary>
    /// For a stream, the dictionary that preceded the stream keyword. Stream entries such as Length
    /// and Filter are looked up here.
    /// </summary>
    private JhL streamDictionary = null;
    /// <summary>
    /// Reader the stream was parsed from, kept so that q can seek back into it later.
    /// </summary>
    private Jhi input = null;
    /// <summary>
    /// Byte range of stream content in the reader. A value of -1 means not set, and both ends must
    /// be set before q or F use the range.
    /// </summary>
    private long streamStart = -1;
    private long streamEnd = -1;
    /// <summary>
    /// Cached stream bytes. When present, q returns them directly and F truncates them instead of
    /// the range.
    /// </summary>
    private byte[] streamData = null;
    private string name = null;
    private Joi array = null;
    private Jqz stringBytes = null;
    /// <summary>
    /// True for strings written as &lt;hex&gt;. This decides how ToString renders the bytes.
    /// </summary>
    private bool hexString = false;
    private Jqz textBuffer = null;

    public JhL(int objectType) {
        this.type = objectType;
        this.textBuffer = new Jqz();
        this.textBuffer.n("UTF-8");
    }

    /// <summary>
    /// Raw type code, readable for any type without a type check.
    /// </summary>
    public int Y() {
        return this.type;
    }

    public int R() {
        return this.objectNumber;
    }

    public int X() {
        return this.generation;
    }

    /// <summary>
    /// An object counts as indirect only when its object number is positive, so object number 0 is
    /// treated as no identity.
    /// </summary>
    public bool B() {
        return (this.objectNumber > 0);
    }

    public string a() {
        this.EnsureType(TypeName);
        return this.name;
    }

    public void B(string value) {
        this.EnsureType(TypeName);
        this.name = value;
    }

    /// <summary>
    /// Keys are name objects compared by their text, so a lookup walks all keys linearly instead of
    /// hashing the string. An empty key or an empty dictionary gives false.
    /// </summary>
    public bool o(string key) {
        this.EnsureType(TypeDictionary);
        if (JqY.bL(key) || this.dictionary == null || Jq.h(this.dictionary) <= 0) return false;

        System.Collections.IEnumerator it = Jq.J(this.dictionary);
        while (it.MoveNext()) {
            string entryName = ((JhL)it.Current).a();
            if (key.Equals(entryName)) return true;
        }
        return false;
    }

    /// <summary>
    /// Same linear scan as o, but returns the value stored under the matching key object, or null
    /// when nothing matches.
    /// </summary>
    public JhL V(string key) {
        this.EnsureType(TypeDictionary);
        if (JqY.bL(key) || this.dictionary == null || Jq.h(this.dictionary) <= 0) return null;

        System.Collections.IEnumerator it = Jq.J(this.dictionary);
        while (it.MoveNext()) {
            string entryName = ((JhL)it.Current).a();
            if (key.Equals(entryName)) return (JhL)Jq.O(this.dictionary, it.Current);
        }
        return null;
    }

    /// <summary>
    /// Returns the key object itself rather than its value. S relies on this to reuse an existing
    /// key, so a repeated name overwrites the old value instead of adding a second entry.
    /// </summary>
    public JhL j(string key) {
        this.EnsureType(TypeDictionary);
        if (JqY.bL(key) || this.dictionary == null || Jq.h(this.dictionary) <= 0) return null;

        System.Collections.IEnumerator it = Jq.J(this.dictionary);
        while (it.MoveNext()) {
            string entryName = ((JhL)it.Current).a();
            if (key.Equals(entryName)) return (JhL)it.Current;
        }
        return null;
    }

    /// <summary>
    /// Rejects an empty name or a null value with error 3001, and creates the table lazily on first
    /// insert.
    /// </summary>
    public void S(string key, JhL value) {
        this.EnsureType(TypeDictionary);

        if (JqY.bL(key) || null == value) {
            throw new Jqo(3001, "Name or value of dictionary entity must not be empty.");
        }

        if (null == this.dictionary) {
            this.dictionary = new System.Collections.Hashtable();
        }

        JhL keyObject = this.j(key);

        if (null == keyObject) {
            keyObject = JhL.BV(key);
        }

        Jq.l(this.dictionary, keyObject, value);
    }

    /// <summary>
    /// Only shortens and never extends. For example, with streamStart 100 and streamEnd 250, F(100)
    /// moves streamEnd to 200, while F(300) leaves it unchanged. When neither cached data nor a
    /// full range exists, nothing happens.
    /// </summary>
    public void F(long length) {
        this.EnsureType(TypeStream);

        //truncate cached stream data
        if (null != streamData) {
            if (length < streamData.Length) {
                streamData = JqY.S(streamData, 0, (int)length);
            }
        //truncate stream range
        } else if (this.streamStart >= 0 && this.streamEnd >= 0) {
            if (length < (this.streamEnd - this.streamStart)) {
                this.streamEnd = this.streamStart + length;
            }
        }
    }

    /// <summary>
    /// Stream entry lookups go through the attached dictionary. Without one, P reports false and t
    /// returns null.
    /// </summary>
    public bool P(string key) {
        this.EnsureType(TypeStream);
        return (this.streamDictionary == null) ? false : this.streamDictionary.o(key);
    }

    public JhL t(string key) {
        this.EnsureType(TypeStream);
        return (this.streamDictionary == null) ? null : this.streamDictionary.V(key);
    }

    /// <summary>
    /// Creates the stream dictionary on first write, then stores through its S, so the same key and
    /// value rules apply.
    /// </summary>
    public void i(string key, JhL value) {
        this.EnsureType(TypeStream);
        if (this.streamDictionary == null) {
            this.streamDictionary = new JhL(TypeDictionary);
        }
        this.streamDictionary.S(key, value);
    }

    /// <summary>
    /// Returns raw, still-encoded stream bytes. Cached data wins; otherwise the reader is
    /// repositioned to streamStart, which moves the shared reader's position.
    /// </summary>
    public async Task<byte[]> q(Jht resolver, Jhw objects) {
        this.EnsureType(TypeStream);
        if (null != this.streamData) return this.streamData;

        Jae buffer = new Jae();
        // Without a complete range and a reader, the result is just the empty buffer.
        if (this.streamStart >= 0 && this.streamEnd >= 0 && this.input != null) {
            try {
                this.input.j(this.streamStart);
                long remaining = this.streamEnd - this.streamStart;
                // The Length entry may be a reference. When a resolver is given, it is handed to
                // resolver.g with the object table and the result replaces it.
                JhL length = this.t("Length");
                if (null != resolver) length = (await resolver.g(length, objects));

                // The smaller of the byte range and the declared Length is read. For example, a
                // range of 150 with Length 120 reads 120 bytes.
                long declared = length.u();
                if (declared < remaining) remaining = declared;

                byte[] chunk = new byte[BufferSize];
                // Reads in chunks of up to BufferSize. It stops early if the reader returns zero
                // or fewer bytes, so a short source yields fewer bytes than requested.
                while (remaining > 0) {
                    int read = await this.input.a(chunk, 0, (int)((chunk.Length < remaining) ? chunk.Length : remaining));
                    if (read <= 0) break;
                    await buffer.Al(chunk, 0, read);
                    remaining -= read;
                }
            } catch (System.IO.IOException e) {
                throw new Jqo(e, 3001, "Get stream data error.");
            }
        }
        return buffer.i();
    }

    /// <summary>
    /// Returns decoded stream bytes. It gets raw bytes from q, optionally inflates them, and then
    /// optionally reverses a predictor.
    /// </summary>
    public async Task<byte[]> L(Jht resolver, Jhw objects) {
        this.EnsureType(TypeStream);
        Jae buffer = new Jae();
        byte[] data = (await this.q(resolver, objects));
        JaJ decoder = new JaB(data);
        data = null;

        try {
            // Decoding is attempted only when the decoder reports more than zero by Qe();
            // otherwise the buffer's contents are returned as they are.
            if (decoder.Qe() > 0) {
                JhL filter = this.t("Filter");
                if (null != resolver) filter = (await resolver.g(filter, objects));

                if (null != filter) {
                    // The only accepted filter is the name FlateDecode. Any other name, or an
                    // array of filters, throws 3001. The type test runs first, so name is read
                    // only for name objects.
                    if (filter.Y() != TypeName || !"FlateDecode".Equals(filter.name)) {
                        throw new Jqo(3001, "Do not support array filter for stream object.");
                    }
                    decoder = new Jqh(decoder);
                }

                int read = 0;
                byte[] chunk = new byte[BufferSize];
                // Drains the decoder, which is either the raw bytes or the inflating wrapper, into
                // buffer in BufferSize chunks.
                while ((read = await decoder.k(chunk, 0, chunk.Length)) > 0) {
                    await buffer.Al(chunk, 0, read);
                }

                JhL decodeParms = this.t("DecodeParms");
                if (null != resolver) decodeParms = (await resolver.g(decodeParms, objects));

                if (null != decodeParms) {
                    JhL predictor = decodeParms.V("Predictor");
                    if (null != resolver) predictor = (await resolver.g(predictor, objects));

                    // A predictor applies only when Predictor resolves to a number, and then
                    // Columns is read from the same DecodeParms dictionary. A non-numeric
                    // Predictor leaves the decoded bytes unchanged.
                    if (null != predictor && predictor.Y() == TypeNumeric) {
                        JhL columns = decodeParms.V("Columns");
                        if (null != resolver) columns = (await resolver.g(columns, objects));

                        data = JhL.ApplyPredictor(predictor.P(), columns.P(), buffer.i());
                    } else {
                        data = buffer.i();
                    }
                } else {
                    data = buffer.i();
                }
            } else {
                data = buffer.i();
            }
        } catch (System.IO.IOException e) {
            throw new Jqo(e, 3001, "Get stream data error.");
        }

        return data;
    }

    public double w() {
        this.EnsureType(TypeNumeric);
        return this.numberValue;
    }

    /// <summary>
    /// Both narrowing getters reuse w's type check and truncate toward zero with a cast, so 3.7
    /// gives 3 and -3.7 gives -3.
    /// </summary>
    public long u() {
        return (long)(this.w());
    }

    public int P() {
        return (int)(this.w());
    }

    public void q(int value) {
        this.EnsureType(TypeNumeric);
        this.numberValue = value;
    }

    public int H() {
        this.EnsureType(TypeReference);
        return this.refNumber;
    }

    public int D() {
        this.EnsureType(TypeReference);
        return this.refGeneration;
    }

    public void g(int value) {
        this.EnsureType(TypeReference);
        this.refNumber = value;
    }

    public void BA(int value) {
        this.EnsureType(TypeReference);
        this.refGeneration = value;
    }

    /// <summary>
    /// Counts 0 for an array whose list was never created, so empty and unset arrays look the same.
    /// </summary>
    public int j() {
        this.EnsureType(TypeArray);
        return (this.array != null ? this.array.Count : 0);
    }

    public JhL BB(int index) {
        this.EnsureType(TypeArray);
        // Only indexes at or beyond the count are rejected here.
        if (index >= this.j()) {
            throw new Jqo(3001, "Out of index.");
        }
        return (JhL)this.array[index];
    }

    public void Bl(JhL item) {
        this.EnsureType(TypeArray);
        if (null == this.array) {
            this.array = new Joi();
        }
        this.array.Add(item);
    }

    /// <summary>
    /// A null item removes the entry at index; any other item is passed to Joi.k with the index.
    /// </summary>
    public void B(int index, JhL item) {
        this.EnsureType(TypeArray);

        if (null == this.array) {
            this.array = new Joi();
        }

        if (null == item) {
            this.array.RemoveAt(index);
        } else {
            this.array.k(item, index);
        }
    }

    /// <summary>
    /// True when the string starts with the bytes 254 and 255. ToString treats those two bytes as a
    /// marker and decodes the remainder as UTF-16BE.
    /// </summary>
    public bool S() {
        this.EnsureType(TypeString);

        if (null == this.stringBytes || this.stringBytes.D() < 2) return false;
        int first = this.stringBytes.nn(0) & 0xFF;
        int second = this.stringBytes.nn(1) & 0xFF;

        return (first == 254 && second == 255);
    }

    /// <summary>
    /// Sets the indirect-object identity. A positive number makes B() true, which ToString and the
    /// parser check.
    /// </summary>
    public void n(int number, int gen) {
        this.objectNumber = number;
        this.generation = gen;
    }

    /// <summary>
    /// Renders a JSON-like text form for inspection. The output includes an id only for indirect
    /// objects, then a type name and a type-specific value.
    /// </summary>
    public override string ToString() {
        JaP ps = new JaP();
        ps.mQ("{");
        if (this.B()) {
            ps.mQ("\"id\": \"").mQ(this.objectNumber).mQ(" ").mQ(this.generation).mQ(" obj\", ");
        }

        ps.mQ("\"type\": \"").mQ(DescribeType(this.type)).mQ("\"");
        switch (this.type) {
            case TypeBoolean:
                ps.mQ(", \"value\": ").mQ(this.boolValue);
                break;
            case TypeNumeric:
                ps.mQ(", \"value\": ").mQ(this.numberValue);
                break;
            case TypeString:
                ps.mQ(", \"value\": ");
                if (null == this.stringBytes) {
                    ps.mQ("null");
                } else {
                    ps.mQ("\"");
                    byte[] data = this.stringBytes.H();
                    if (this.S()) {
                        // The two marker bytes are skipped. A string holding only the marker
                        // prints as empty.
                        ps.mQ((data.Length > 2) ? JqY.F(data, 2, data.Length - 2, "UTF-16BE") : "");
                    } else {
                        if (this.hexString) {
                            for (int i=0; i<data.Length; i++) {
                                ps.mQ("\\u00");
                                ps.mQ(JqY.UQ(uB.M(data, i, 1, true)));
                            }
                        } else {
                            ps.mQ(JqY.Uj(this.stringBytes.H()));
                        }
                    }
                    ps.mQ("\"");
                }
                break;
            case TypeName:
                ps.mQ(", \"value\": \"").mQ(this.name).mQ("\"");
                break;
            case TypeArray:
                ps.mQ(", \"value\": ");
                if (null == this.array) {
                    ps.mQ("null");
                } else {
                    ps.mQ("[");
                    for (int p=0; p<this.array.Count; p++) {
                        // Items and dictionary values are appended as objects, which presumably
                        // formats nested JhL through their own ToString.
                        ps.mQ(this.array[p]);
                        if (p < (this.array.Count - 1)) ps.mQ(", ");
                    }
                    ps.mQ("]");
                }
                break;
            case TypeDictionary:
                ps.mQ(", \"value\": ");
                if (null == this.dictionary) {
                    ps.mQ("null");
                } else {
                    ps.mQ("{");
                    System.Collections.IEnumerator it = Jq.J(this.dictionary);
                    // Despite its name, this flag starts false and becomes true after the first
                    // entry, so a separator precedes every entry except the first.
                    bool first = false;
                    while (it.MoveNext()) {
                        if (first) ps.mQ(", ");
                        else first = true;

                        ps.mQ("\"");
                        ps.mQ(((JhL)it.Current).name);
                        ps.mQ("\"");
                        ps.mQ(": ");
                        ps.mQ(Jq.O(this.dictionary, it.Current));
                    }
                    ps.mQ("}");
                }
                break;
            case TypeStream:
                ps.mQ(", \"dic\": ");
                if (null == this.streamDictionary) {
                    ps.mQ("null");
                } else {
                    ps.mQ(this.streamDictionary);
                }

                if (null != this.streamData) {
                    // Cached stream bytes are shown through JqY.w(8, ...). Without a cache, only
                    // the recorded start and end positions are shown.
                    ps.mQ(", \"stream\": ").mQ(JqY.UQ(JqY.w(8, this.streamData, true))).mQ("\"");
                } else {
                    if (this.streamStart >= 0) {
                        ps.mQ(", \"start\": ").mQ(this.streamStart);
                    }
                    if (this.streamEnd >= 0) {
                        ps.mQ(", \"end\": ").mQ(this.streamEnd);
                    }
                }
                break;
            case TypeNull:
                ps.mQ(", \"value\": null");
                break;
            case TypeReference:
                ps.mQ(", \"value\": \"");
                ps.mQ(this.refNumber).mQ(" ").mQ(this.refGeneration).mQ(" R\"");
                break;
            default:
                break;
        }
        ps.mQ("}");
        return ps.V();
    }

    /// <summary>
    /// Every typed getter and setter calls this first. A mismatch throws 3001 and names both the
    /// actual and the expected type.
    /// </summary>
    private void EnsureType(int expected) {
        if (this.type != expected) {
            throw new Jqo(3001, "Object type is " + DescribeType(this.type) + " not " + DescribeType(expected) + ".");
        }
    }

    /// <summary>
    /// Convenience factories that build a name, a number or a reference through the checked
    /// setters.
    /// </summary>
    public static JhL BV(string value) {
        JhL obj = new JhL(TypeName);
        obj.B(value);
        return obj;
    }

    public static JhL Bj(int value) {
        JhL obj = new JhL(TypeNumeric);
        obj.q(value);
        return obj;
    }

    public static JhL E(int number, int gen) {
        JhL obj = new JhL(TypeReference);
        obj.g(number);
        obj.BA(gen);
        return obj;
    }

    /// <summary>
    /// Recursive character-driven parser. While type is still unknown, each character can fix the
    /// type; after that, each character feeds that type's branch until complete is set. Every
    /// object it finishes, including nested keys and values, is passed to objects.W(null, obj).
    /// </summary>
    public static async Task<JhL> k(Jhi reader, Jhw objects) {
        JhL obj = new JhL();
        bool complete = false;
        int depth = 0;
        try {
            int c = reader.a();
            while (c != -1 && !complete) {
                if (obj.type == TypeUnknown) {
                    // Leading whitespace is skipped. Any other character that matches no branch
                    // below is also skipped while the type is unknown.
                    if (Jhd.Nc(c)) {
                        // whitespace before the object
                    } else if (c == 116 || c == 102) {
                        obj.type = TypeBoolean;
                        obj.boolValue = (c == 116);
                        await JhL.Expect(reader, obj.boolValue ? "rue" : "alse");
                        complete = true;
                    } else if (c == 110) {
                        obj.type = TypeNull;
                        await JhL.Expect(reader, "ull");
                        complete = true;
                    } else if (c == 43 || c == 45) {
                        reader.j(((JYr)reader).D() - 1);
                        obj.type = TypeNumeric;
                        obj.numberValue = Jhd.w(reader.H(), 0d);
                        complete = true;
                    } else if (c >= 48 && c <= 57) {
                        reader.j(((JYr)reader).D() - 1);
                        string value = reader.H();
                        long pos = ((JYr)reader).D();
                        c = reader.a();
                        if (c == 32) {
                            string second = reader.H();
                            c = reader.a();
                            if (c == 32) {
                                c = reader.a();
                                // For example, "12 0 R" gives a reference with refNumber 12 and
                                // refGeneration 0, and parsing of this object ends.
                                if (c == 82) {
                                    obj.type = TypeReference;
                                    obj.refNumber = Jhd.n(value, 0);
                                    obj.refGeneration = Jhd.n(second, 0);
                                    complete = true;
                                } else if (c == 111) {
                                    string keyword = "o" + (await reader.P(2));
                                    // For "12 0 obj", the numbers become this object's identity
                                    // and the type stays unknown, so the loop continues into the
                                    // body. The continue skips the read at the end of the loop
                                    // because c was already read.
                                    if ("obj".Equals(keyword)) {
                                        obj.objectNumber = Jhd.n(value, 0);
                                        obj.generation = Jhd.n(second, 0);
                                        c = reader.a();
                                        continue;
                                    }
                                }
                            }
                        }

                        // Any other follow-up, such as "12 ]", rewinds to just after the first
                        // token and yields the number 12. The lookahead characters are then read
                        // again by the caller.
                        if (!complete) {
                            if (((JYr)reader).D() != pos) {
                                reader.j(pos);
                            }
                            obj.type = TypeNumeric;
                            obj.numberValue = Jhd.w(value, 0d);
                            complete = true;
                        }

                    } else if (c == 60) {
                        long pos = ((JYr)reader).D();
                        c = reader.a();
                        if (c == 60) {
                            obj.type = TypeDictionary;
                            obj.dictionary = new System.Collections.Hashtable();
                        } else {
                            obj.type = TypeString;
                            obj.hexString = true;
                            obj.stringBytes = new Jqz();
                            obj.stringBytes.n("ISO-8859-1");
                            reader.j(pos);
                        }
                    } else if (c == 91) {
                        obj.type = TypeArray;
                        obj.array = new Joi();
                    } else if (c == 40) {
                        obj.type = TypeString;
                        obj.hexString = false;
                        obj.stringBytes = new Jqz();
                        obj.stringBytes.n("ISO-8859-1");
                        // Literal strings track parenthesis nesting, starting at depth 1 for the
                        // opening parenthesis.
                        depth = 1;
                    } else if (c == 47) {
                        obj.type = TypeName;
                        obj.name = "";
                    }

                } else if (obj.type == TypeDictionary) {
                    // A single > is consumed here, and the dictionary closes only when the next
                    // character is also >.
                    if (c == 62) {
                        if (reader.a() == 62) {
                            // Only an indirect object can carry a stream. The next one or two
                            // tokens after >> are checked for the stream keyword.
                            if (obj.B()) {
                                long pos = ((JYr)reader).D();
                                string sp = Jhd.NA(reader.R());
                                if (!"stream".Equals(sp)) {
                                    sp = Jhd.NA(reader.R());
                                }

                                if ("stream".Equals(sp)) {
                                    // The stream object takes over the identity, and the parsed
                                    // dictionary becomes its streamDictionary with its own
                                    // identity cleared. The stream content is not stored: only its
                                    // position in the reader is recorded.
                                    JhL stream = new JhL(TypeStream);
                                    stream.objectNumber = obj.objectNumber;
                                    stream.generation = obj.generation;
                                    obj.objectNumber = 0;
                                    obj.generation = 0;
                                    stream.streamDictionary = obj;
                                    stream.input = reader;
                                    stream.streamStart = ((JYr)reader).D();
                                    // Tokens are skipped until endstream. streamEnd is updated to
                                    // the position before each token, so it ends at the position
                                    // just before endstream. Running out of input throws 3004.
                                    while (!"endstream".Equals(sp)) {
                                        stream.streamEnd = ((JYr)reader).D();
                                        sp = reader.R();
                                        if (sp == null) {
                                            throw new Jqo(3004, "Incomplete stream object.");
                                        }
                                    }
                                    obj = stream;
                                } else {
                                    // Without stream, the reader goes back to just after >>, so
                                    // the following tokens are left for the endobj search.
                                    reader.j(pos);
                                }
                            }
                            complete = true;
                        }
                    }

                    // Any other significant character starts an entry. The reader steps back one
                    // position and two recursive calls parse the key and then the value. A key
                    // that is not a name throws 3004.
                    if (!complete && !Jhd.Nc(c)) {
                        reader.j(((JYr)reader).D() - 1);
                        JhL key = (await JhL.k(reader, objects));
                        if (key.type != TypeName) throw new Jqo(3004, "Dictionary key must be Name object.");
                        System.Collections.IDictionary map = obj.dictionary;
                        JhL value = (await JhL.k(reader, objects));
                        Jq.l(map, key, value);
                    }
                } else if (obj.type == TypeName) {
                    // Whitespace or one of the delimiters < / [ ] ( > ends a name. The reader
                    // steps back so that the caller reads the delimiter again.
                    if (Jhd.Nc(c) || c == 60 || c == 47 || c == 91 || c == 93 || c == 40 || c == 62) {
                        reader.j(((JYr)reader).D() - 1);
                        complete = true;
                    } else if (c == 35) {
                        obj.name = obj.name + JqY.UQ(Jhd.NW((await reader.P(2))));
                    } else {
                        obj.name += JqY.UQ(new byte[]{(byte)(c & 0xFF)});
                    }

                } else if (obj.type == TypeArray) {
                    // The closing ] ends the array. Any other significant character is pushed back
                    // and parsed recursively as one element.
                    if (c == 93) {
                        complete = true;
                    } else if (!Jhd.Nc(c)) {
                        reader.j(((JYr)reader).D() - 1);
                        Joi list = obj.array;
                        list.Add(await JhL.k(reader, objects));
                    }

                } else if (obj.type == TypeString) {
                    if (obj.hexString) {
                        if (!Jhd.Nc(c)) {
                            // Hex strings ignore whitespace and end at >. Digits are taken in
                            // pairs, so <4142> yields the bytes 0x41 and 0x42.
                            if (c == 62) {
                                complete = true;
                            } else {
                                byte[] bb = new byte[2];
                                bb[0] = (byte)(c & 0xFF);
                                bb[1] = reader.j();
                                Jhd.C(obj.stringBytes, (int)JqY.Ks(JqY.UQ(bb), 16));
                            }
                        }
                    } else {
                        // Nested parentheses are kept as content. In "(a(b)c)" the depth goes 1,
                        // 2, 1, 0, and only the outermost pair is dropped.
                        if (c == 40) {
                            depth += 1;
                            Jhd.C(obj.stringBytes, c);
                        } else if (c == 41) {
                            if (--depth <= 0) {
                                complete = true;
                            } else {
                                Jhd.C(obj.stringBytes, c);
                            }
                        } else if (c == 92) {
                            c = reader.a();
                            if (c == 110) {
                                Jhd.C(obj.stringBytes, 10);
                            } else if (c == 114) {
                                Jhd.C(obj.stringBytes, 13);
                            } else if (c == 116) {
                                Jhd.C(obj.stringBytes, 9);
                            } else if (c == 98) {
                                Jhd.C(obj.stringBytes, 8);
                            } else if (c == 102) {
                                Jhd.C(obj.stringBytes, 12);
                            } else if (c == 40) {
                                Jhd.C(obj.stringBytes, 40);
                            } else if (c == 41) {
                                Jhd.C(obj.stringBytes, 41);
                            } else if (c == 92) {
                                Jhd.C(obj.stringBytes, 92);
                            } else if (c == 13) {
                                if ((c = reader.a()) != 10) {
                                    Jhd.C(obj.stringBytes, c);
                                }
                            } else if (c >= 48 && c <= 55) {
                                byte[] bb = new byte[3];
                                bb[0] = (byte)(c & 0xFF);
                                bb[1] = reader.j();
                                bb[2] = reader.j();
                                Jhd.C(obj.stringBytes, (int)JqY.Ks(JqY.UQ(bb), 8));
                            } else if (c != 10) {
                                Jhd.C(obj.stringBytes, c);
                            }
                        } else {
                            Jhd.C(obj.stringBytes, c);
                        }
                    }
                }

                // The next character is read only while the object is unfinished, so the reader
                // stays just after the terminating character.
                if (!complete) c = reader.a();
            }
        } catch (Exception e) {
            throw new Jqo(e, 3004, "Cannot read object. File pointer is " + ((JYr)reader).D().ToString());
        }

        // Input ran out before the object's closing syntax was found.
        if (!complete) throw new Jqo(3004, "Incomplete object. File pointer is " + ((JYr)reader).D().ToString());

        // An indirect object, which may now be a stream, must be followed by endobj. Tokens are
        // consumed until it appears, and the end of input throws 3004.
        if (obj.B()) {
            string s = "";
            do {
                s = Jhd.NA(reader.R());
                if (null == s) throw new Jqo(3004, "Cannot find endobj keyword.");
            } while (!s.Equals("endobj"));
        }

        objects.W(null, obj);
        return obj;
    }

    /// <summary>
    /// Reads exactly as many characters as expected contains and requires an exact match. An empty
    /// expectation returns at once without reading.
    /// </summary>
    private static async Task Expect(Jhi reader, string expected) {
        if (JqY.bL(expected)) return;

        string actual = await reader.P(expected.Length);
        if (JqY.bL(actual) || !actual.Equals(expected)) {
            throw new Jqo(3004, "Unknown object. Expect string is " + expected + ". File pointer is " + ((JYr)reader).D().ToString() + ".");
        }
    }

    private static string DescribeType(int objectType) {
        switch (objectType) {
            case TypeBoolean: return "BOOLEAN";
            case TypeNumeric: return "NUMERIC";
            case TypeString: return "STRING";
            case TypeName: return "NAME";
            case TypeArray: return "ARRAY";
            case TypeDictionary: return "DICTIONARY";
            case TypeStream: return "STREAM";
            case TypeNull: return "NULL";
            // References are labelled IDENTIFIER in messages and in ToString output.
            case TypeReference: return "IDENTIFIER";
            default: break;
        }
        return "UNKNOWN";
    }

    /// <summary>
    /// Only the PNG Up predictor (12) is supported. Each row is one leading byte followed by
    /// columns data bytes. The leading byte is skipped, and each data byte is added, modulo 256, to
    /// the byte at the same position in the previous decoded row.
    /// </summary>
    private static byte[] ApplyPredictor(int predictor, int columns, byte[] data) {
        if (predictor == PredictorPngUp) {
            if (columns <= 0) {
                throw new Jqo(3005, "Invalid predictor columns " + columns.ToString() + ".");
            }
            Jae bytes = new Jae();
            if (data.Length == 0) {
                return bytes.i();
            }
            // The data must hold whole rows. Empty data returns an empty result, but a partial
            // first or later row throws 3005.
            if ((long)columns + 1 > data.Length) {
                throw new Jqo(3005, "Incomplete predictor row.");
            }
            byte[] row = new byte[columns];
            // For example, columns 2 and data [2,1,5,2,3,4] give the row [1,5] and then [1+3,5+4]
            // = [4,9]. The first row is copied because the row before it is all zeros.
            for (int i=0; i<data.Length; i+=columns+1) {
                if ((long)i + columns + 1 > data.Length) {
                    throw new Jqo(3005, "Incomplete predictor row.");
                }
                if (i > 0) {
                    for (int j=0; j<columns; j++) {
                        row[j] = (byte)(row[j] + data[i + j + 1] & 0xFF);
                    }
                } else {
                    Jq.W(data, 1, row, 0, columns);
                }
                bytes.Wr(row);
            }
            return bytes.i();
        }
        throw new Jqo(3005, "Unsupported predictor " + predictor.ToString() + ".");
    }

    private const int TypeUnknown = 0;
    private const int TypeBoolean = 1;
    private const int TypeNumeric = 2;
    private const int TypeString = 3;
    private const int TypeName = 4;
    private const int TypeArray = 5;
    private const int TypeDictionary = 6;
    private const int TypeStream = 7;
    private const int TypeNull = 8;
    private const int TypeReference = 9;
    /// <summary>
    /// Chunk size of 1 MiB, used for both raw and decoded stream reads.
    /// </summary>
    private const int BufferSize = 1048576;
    private const int PredictorPngUp = 12;
}
}
