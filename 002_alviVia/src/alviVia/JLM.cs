/*
 * Parses XML text from one of several sources (a stream, a buffer object, an input or source file,
 * or an in-memory string) by passing it in chunks to the base class. Each parse event's tag path
 * is then written to an output stream, an output file or an in-memory string, and the listener is
 * told. E and C pick the source in a fixed priority order, and the synchronous and async paths
 * mirror each other step for step. H and R drop a leading byte-order mark on the first chunk only.
 * A final chunk finishes the parse, closes the output file and notifies the listener. charCount
 * and outputStream are shared across these calls and reset together by a().
 */
namespace alviVia
{
internal class JLM : JLB
{
private int handlerId;
private bool writeOutput;
private bool keepOutputData;
private bool echoInput;
private bool overwrite;
/// <summary>
/// Characters passed to the parser since the last a(); zero marks the first chunk of a document, so
/// the byte-order-mark check in H and R runs only then.
/// </summary>
private long charCount;
private JLi listener;
private JoP inputFile = new JoP();
private JoP sourceFile = new JoP();
private JoP outputFile = new JoP();
private JoP inputData = new JoP();
private JoP outputData = new JoP();
protected internal JaJ jrv = null;
protected internal JaJ jrw = null;
/// <summary>
/// Opened lazily by fr on the first write to outputFile and closed, then nulled, by a().
/// </summary>
private JaJ outputStream = null;
/// <summary>
/// Opened lazily by EchoInput, and closed and nulled on the final chunk or on a write failure.
/// </summary>
private JaJ echoStream = null;
public JLM(object context, object parent)
: base(context, parent)
{
// IT resets the defaults; a Jqo thrown during that reset is swallowed, so construction still
// succeeds.
try
{
IT();
}
catch (Jqo)
{
}
}
public async System.Threading.Tasks.Task X(JaJ stream)
{
jrv = stream;
}
public void w(JaJ stream)
{
jrv = stream;
}
public async System.Threading.Tasks.Task n(JaJ stream)
{
jrw = stream;
}
/// <summary>
/// Reads 4096 characters at a time in the encoding named by j(). Each chunk is echoed before it is
/// parsed, and an IOException becomes Jqo code 305.
/// </summary>
private void ParseStream(JaJ stream)
{
int count = 0;
try
{
System.IO.StreamReader reader = Jod.L((System.IO.Stream)stream
                                    , System.Text.Encoding.GetEncoding(j())
                                    );
char[] buffer = new char[4096];
while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
{
EchoInput(new string(buffer, 0, count), false);
H(buffer, count, false);
}
// The empty final calls close the echo file and make H run the end-of-document step in eh.
EchoInput("", true);
H(buffer, 0, true);
}
catch (System.IO.IOException ex)
{
throw new Jqo(ex, 305
                         , Jqo.B(ex)
                         );
}
}
private async System.Threading.Tasks.Task ParseStreamAsync(JaJ stream)
{
int count = 0;
try
{
System.IO.StreamReader reader = Jod.L((System.IO.Stream)stream
                                    , System.Text.Encoding.GetEncoding(j())
                                    );
char[] buffer = new char[4096];
while ((count = await reader.ReadAsync(buffer, 0, buffer.Length)) > 0)
{
EchoInput(new string(buffer, 0, count), false);
await R(buffer, count, false);
}
EchoInput("", true);
await R(buffer, 0, true);
}
catch (System.IO.IOException ex)
{
throw new Jqo(ex, 305
                         , Jqo.B(ex)
                         );
}
}
public string g()
{
return sourceFile.F();
}
public string L()
{
return outputFile.F();
}
public string H()
{
return inputData.F();
}
public string M()
{
return inputFile.F();
}
public bool w()
{
return overwrite;
}
public void M(string value)
{
sourceFile.M(value);
}
public void S(string value)
{
outputFile.M(value);
}
public void t(string value)
{
inputData.M(value);
}
public void u(string value)
{
outputData.M(value);
}
public void g(string value)
{
inputFile.M(value);
}
public void L(int value)
{
handlerId = value;
}
public void fI(bool value)
{
keepOutputData = value;
}
public void ff(bool value)
{
echoInput = value;
}
public void fe(
JLi value)
{
listener = value;
}
public void R(
string data, bool final)
{
EchoInput(data, final);
// The count passed is B(data), not data.Length, so the parser sees as many characters as B
// reports.
ParseChars(data, ((JY)this).B(data), final);
}
public async System.Threading.Tasks.Task D(string data, bool final)
{
EchoInput(data, final);
await ParseCharsAsync(data, ((JY)this).B(data), final);
}
public void E()
{
JLN buffer;
// A stream is used only if Qe() reports more than zero bytes available. If Qe throws an
// IOException, available stays -1 and the code falls through to the other sources.
if (jrv != null)
{
int available = -1;
try
{
available = jrv.Qe();
}
catch (System.IO.IOException)
{
}
if (available > 0)
{
ParseStream(jrv);
return;
}
}
// After the stream, the sources are tried in this order: a ready buffer (lc true, lA false), then
// inputFile, sourceFile and inputData. If none is set, nothing is parsed.
buffer = S();
if (buffer != null && buffer.lc() && !buffer.lA())
{
ParseBuffer();
}
else if (inputFile.L() > 0)
{
ParseFile(inputFile.F());
}
else if (sourceFile.L() > 0)
{
ParseFile(sourceFile.F());
}
else if (inputData.L() > 0)
{
ParseChars(inputData.F(),
           inputData.L(), true
           );
}
}
public async System.Threading.Tasks.Task C()
{
JLN buffer;
if (jrv != null)
{
int available = -1;
try
{
available = jrv.Qe();
}
catch (System.IO.IOException)
{
}
if (available > 0)
{
await ParseStreamAsync(jrv);
return;
}
}
buffer = S();
if (buffer != null && buffer.lc() && !buffer.lA())
{
await ParseBufferAsync();
}
else if (inputFile.L() > 0)
{
await ParseFileAsync(inputFile.F());
}
else if (sourceFile.L() > 0)
{
await ParseFileAsync(sourceFile.F());
}
else if (inputData.L() > 0)
{
await ParseCharsAsync(inputData.F(),
           inputData.L(), true
           );
}
}
public async System.Threading.Tasks.Task fv(JLM other)
{
// Copies only the input settings (stream, input file, source file, input data); output targets,
// flags and the listener are left as they are.
await X(other.jrv);
g(other.M());
M(other.g());
t(other.H());
}
public void fO(JLM other)
{
this.w(other.jrv);
g(other.M());
this.M(other.g());
this.t(other.H());
}
public override async System.Threading.Tasks.Task Im()
{
await base.Im();
this.F(true);
V(true);
this.ia(true);
// handlerId -1 is the id the listener receives until L(int) sets another; writeOutput is turned on
// again here.
handlerId = -1;
writeOutput = true;
keepOutputData = false;
charCount = 0L;
listener = null;
base.E = null;
}
public override void IT()
{
base.IT();
this.F(true);
V(true);
this.ia(true);
handlerId = -1;
writeOutput = true;
keepOutputData = false;
charCount = 0L;
listener = null;
base.E = null;
}
private void ParseChars(string data, int count
, bool final
)
{
H(data.ToCharArray(), count, final);
}
private async System.Threading.Tasks.Task ParseCharsAsync(string data, int count
, bool final
)
{
await R(data.ToCharArray(), count, final);
}
private void ParseFile(string path
)
{
int count = 0;
System.IO.TextReader reader = null;
try
{
// Reads 10000 characters at a time, calls V() after each chunk, and wraps an IOException as Jqo
// code 303. The reader is closed in finally, and any IOException from Close is ignored.
reader = Jq.d((JaJ)(System.IO.Stream)new Jof((System.IO.Stream)new Jaw(path)), j());
char[] buffer = new char[10000];
while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
{
H(buffer, count, false);
V();
}
H(buffer, 0, true);
}
catch (System.IO.IOException ex)
{
throw new Jqo(ex, 303, "Could not parse XML file: " + Jqo.B(ex));
}
finally
{
if (reader != null)
{
try
{
reader.Close();
}
catch (System.IO.IOException)
{
}
}
}
}
private async System.Threading.Tasks.Task ParseFileAsync(string path)
{
int count = 0;
System.IO.TextReader reader = null;
try
{
reader = Jq.d((JaJ)(System.IO.Stream)new Jof((System.IO.Stream)new Jaw(path)), j());
char[] buffer = new char[10000];
while ((count = await reader.ReadAsync(buffer, 0, buffer.Length)) > 0)
{
await R(buffer, count, false);
V();
}
await R(buffer, 0, true);
}
catch (System.IO.IOException ex)
{
throw new Jqo(ex, 303, "Could not parse XML file: " + Jqo.B(ex));
}
finally
{
if (reader != null)
{
try
{
reader.Close();
}
catch (System.IO.IOException)
{
}
}
}
}
private async System.Threading.Tasks.Task ParseBufferAsync()
{
JLN buffer = S();
if (buffer == null)
return;
bool[] state = new bool[2];
state[0] = false;
// The loop ends only when bJ sets state[0] to true, because the array is passed to it. Each pass
// clears the buffer with lN(""), fetches the next text with le() and parses it as a non-final
// chunk.
while (!state[0])
{
buffer.lN("");
buffer.bJ(-1, 1, state);
string data = buffer.le();
EchoInput(data, false);
await ParseCharsAsync(data, ((JY)this).B(data), false);
}
// After the loop, an empty final chunk completes the document.
buffer.lK(true);
EchoInput("", true);
await ParseCharsAsync("", 0, true);
}
private void ParseBuffer()
{
JLN buffer = S();
if (buffer == null)
return;
bool[] state = new bool[2];
state[0] = false;
while (!state[0])
{
buffer.lN("");
buffer.bJ(-1, 1, state);
string data = buffer.le();
EchoInput(data, false);
this.ParseChars(data, ((JY)this).B(data), false);
}
buffer.lK(true);
EchoInput("", true);
this.ParseChars("", 0, true);
}
private void EchoInput(string data, bool final
)
{
// Echo runs when echoInput is set or inputFile is non-empty. The path used is inputFile if set,
// otherwise sourceFile. If that path is empty, the text is appended to inputData instead.
if (echoInput || inputFile.L() > 0)
{
string path = inputFile.L() > 0 ? inputFile.F() : sourceFile.F();
if (((JY)this).B(path) > 0)
{
try
{
if (echoStream == null)
{
echoStream = new Jad(path);
}
echoStream.Wr(JqY.Up(data));
echoStream.QT();
// On the final chunk the echo file is closed, so the next document opens a new one.
if (final && echoStream != null)
{
try
{
echoStream.QN();
}
catch (System.Exception)
{
}
echoStream = null;
}
}
catch (System.Exception ex)
{
// On any write failure the file is closed and nulled before Jqo 607 is thrown, so a later call
// starts with a new stream.
try
{
echoStream.QN();
}
catch (System.Exception)
{
}
echoStream = null;
throw new Jqo(607
, g("Failed to write XML to file \"{0}\": {1}."
  , path, Jqo.B(ex)
  )
);
}
}
else
{
inputData.j(data);
}
}
}
public override void IA(string textdata)
{
// Each event override sends its own numeric code and the current tag path from Ih() to Z: text is
// 0, start 1, end 2, 3, attribute 4, 5, 6 and 7.
Z(0
         , Ih()
         , textdata, null, null
         );
}
public override void cO(string name, string value)
{
}
public override void IW(string data)
{
}
public override void IQ(string attributedata)
{
Z(4
         , Ih()
         , attributedata, null, null
         );
}
public override void cv(string name, JaP value)
{
}
public override void p(string
    tagname, string prefix, string
                           localName, bool
                                      isEmpty)
{
Z(1
         , Ih()
         , tagname, prefix, localName
         );
}
public override void h(string
    tagname, string prefix, string
                           localName, bool
                                      isEmpty)
{
Z(2
         , Ih()
         , tagname, prefix, localName
         );
}
public override async System.Threading.Tasks.Task Z(string
    tagname, string prefix, string
                           localName, bool
                                      isEmpty)
{
Z(2
         , Ih()
         , tagname, prefix, localName
         );
}
public override void IK(string
    tagname)
{
Z(5
         , Ih()
         , tagname, null, null
         );
}
public override void II(string
    tagname)
{
Z(3
         , Ih()
         , tagname, null, null
         );
}
public override void cU(string
    tagname, string argName)
{
Z(6
         , Ih()
         , tagname, argName, null
         );
}
public override void Iy(string
    tagname)
{
Z(7
         , Ih()
         , tagname, null, null
         );
}
public override void FireError(int
    code, string description
)
{
}
protected internal virtual void Z(int
                                  eventType, string tagpath, string
                                                           tagname, string prefix, string
                                                                                   localName)
{
this.cs(eventType, tagpath, tagname, prefix, localName);
}
protected internal virtual void cs(int
                                      eventType, string tagpath, string
                                                               tagname, string prefix, string
                                                                                       localName)
{
// The chain Z, cs, Wd ends in fr(tagpath), so the event's tag path is what gets written out; the
// type, tagname, prefix and localName are dropped here.
this.Wd(eventType, tagpath);
}
protected internal virtual void H(char[] buffer, int count
      , bool final
      )
{
int offset = 0;
if (charCount == 0 && count > 0)
{
if (((char)0xfeff) == buffer[0])
{
offset++;
count--;
}
}
charCount += count;
try
{
B(buffer, offset, count);
if (final)
{
this.eh();
}
}
catch (System.Exception)
{
// On any parser error the output and echo files are closed and charCount is reset before the
// exception is rethrown.
a();
CloseEcho();
throw;
}
}
protected internal virtual async System.Threading.Tasks.Task R(char[] buffer, int count
      , bool final
      )
{
int offset = 0;
if (charCount == 0 && count > 0)
{
if (((char)0xfeff) == buffer[0])
{
offset++;
count--;
}
}
charCount += count;
try
{
await X(buffer, offset, count);
if (final)
{
await this.eZ();
}
}
catch (System.Exception)
{
a();
CloseEcho();
throw;
}
}
protected internal virtual void Wd(int
                                      eventType, string tagpath)
{
this.fr(tagpath);
}
protected internal virtual void eh()
{
base.IN();
// a() closes the output file and sets charCount to 0, so the next document's first chunk gets the
// byte-order-mark check again.
a();
JLN buffer = S();
if (buffer != null && buffer.lb() && buffer.lW())
{
// When the buffer takes output (lb and lW true), an empty final push with state[0] true is sent,
// then lI(false).
bool[] state = new bool[2];
state[0] = true;
buffer.lm("");
buffer.bJ(-1, 2, state);
buffer.lI(false);
}
if (listener != null) listener.lA(handlerId);
}
protected internal virtual async System.Threading.Tasks.Task eZ()
{
await base.Il();
a();
JLN buffer = S();
if (buffer != null && buffer.lb() && buffer.lW())
{
bool[] state = new bool[2];
state[0] = true;
buffer.lm("");
buffer.bJ(-1, 2, state);
buffer.lI(false);
}
if (listener != null) listener.lA(handlerId);
}
protected internal void a()
{
if (outputStream != null)
{
try
{
outputStream.QN();
}
catch (System.Exception)
{
}
outputStream = null;
}
charCount = 0;
}
private void CloseEcho()
{
if (echoStream != null)
{
try
{
echoStream.QN();
}
catch (System.Exception)
{
}
echoStream = null;
}
}
protected internal void fr(string data)
{
// When writeOutput is false, data is only passed to the listener.
if (writeOutput)
{
// The output stream jrw takes precedence; after writing it returns early, so the buffer, the
// output file and the listener's WG call are all skipped.
if (jrw != null)
{
try
{
jrw.Wr(JqY.Up(data));
jrw.QT();
}
catch (System.Exception ex)
{
throw new Jqo(607
 , this.ff("Failed to write XML to output stream \"{0}\"."
   , Jqo.B(ex)
   )
 );
}
// With a stream or file target, outputData collects text only if keepOutputData is set. With
// neither target, it always collects it.
if (keepOutputData) outputData.j(data);
return;
}
JLN buffer = S();
if (buffer != null && buffer.lb() && buffer.lW())
{
bool[] state = new bool[2];
state[0] = false;
buffer.lm(data);
buffer.bJ(-1, 2, state);
}
if (outputFile.L() > 0)
{
// The overwrite check runs only before the first write, while outputStream is null. An existing
// file with overwrite off raises Jqo 111.
if (outputStream == null && !this.w() && new Jox(outputFile.F()).j())
{
throw new Jqo(111
 , "OutputFile already exists and Overwrite is False."
 );
}
try
{
if (outputStream == null)
{
outputStream = new Jad(outputFile.F());
}
outputStream.Wr(JqY.Up(data));
outputStream.QT();
}
catch (System.Exception ex)
{
// On a write failure a() closes and nulls the file, so a retry reopens it, and Jqo 607 names the
// path.
a();
throw new Jqo(607
 , g("Failed to write XML to file \"{0}\": {1}."
   , outputFile.F(), Jqo.B(ex)
   )
 );
}
if (keepOutputData)
{
outputData.j(data);
}
}
else
{
outputData.j(data);
}
}
if (listener != null)
{
listener.WG(handlerId, data);
}
}
}
}
