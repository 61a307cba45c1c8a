/*
 * Manages one log. cE() expands markers in the configured directory and file name, creates the
 * directory and picks an unused base name. After that, each write appends bytes to the base name
 * plus an extension and also passes them to the owning Jeu through bc, keyed by the upper-cased
 * extension. Without a base name, file writes are skipped but the owner is still notified.
 * Failures raise Jqo 701 unless ignoreErrors is set.
 */
using System;
using System.Resources;
using System.IO;
using System.Globalization;
using Synovel_.System;

namespace alviVia{
internal sealed class JeC : JSC {
private static Object syncRoot = new Object();
/// <summary>
/// Shared by all instances, so n(ext) can add a counter when the timestamp text repeats.
/// </summary>
private static string lastTimestamp = "";
private static int timestampCounter = 0;
private string logBaseName = "";
private string resolvedLogDirectory = "";
private string logDirectory = "";
private bool logAppend = false;
private String logFileName = "%Timestamp%";
private bool markLogFile = false;
private Jeu owner = null;
private bool ignoreErrors = false;
public static string n(){
return NC.w("");
}
public static string i(){
return NC.w("");
}
public static string w(string timeStampFormat){
if(timeStampFormat == null
|| timeStampFormat.Trim().Length == 0){
return i();
}
return NC.w(timeStampFormat);
}
public JeC(Jeu cbase){
owner = cbase;
}
public void E(){
this.logBaseName = "";
}
public bool S(){
return !this.logBaseName.Equals("");
}
public bool j(){
return logDirectory.Length == 0;
}
public bool a(){
return ignoreErrors;
}
public void g(bool newIgnoreErrors){
ignoreErrors = newIgnoreErrors;
}
public string F(){
return this.logBaseName;
}
/// <summary>
/// Returns the expanded directory once cE() has set a base name, and the configured one before
/// that.
/// </summary>
public string M(){
if(S()){
return resolvedLogDirectory;
}
else{
return logDirectory;
}
}
public void P(string value){
resolvedLogDirectory = value;
}
public string z(){
return logDirectory;
}
public void j(string value){
logDirectory = value;
}
public string cn(){
return logFileName;
}
public void M(string value){
logFileName = value;
}
public bool ci(){
return markLogFile;
}
public void R(bool value){
markLogFile = value;
}
public void M(string name, string text){
if(text == null
|| text.Length == 0) return;
byte[] buf = JqY.Ux(text);
this.WriteLogFile(name, buf, 0, buf.Length);
// Fired with safe set, so JY.bin byte pairs at either end are stripped from the owner's copy only,
// while the file gets every byte.
FireLogEvent(name, buf, 0, buf.Length, true);
}
public void w(string name, byte[] data){
this.n(name, data, 0, data.Length);
}
public void n(string name, byte[] data, int offset, int size){
if((data == null || offset >= data.Length)
|| size <= 0) return;
// Clamps to the bytes after offset: 10 bytes with offset 4 and size 100 give 6.
size = System.Math.Min(data.Length - offset, size);
if(size <= 0) return;
this.WriteLogFile(name, data, offset, size);
FireLogEvent(name, data, offset, size, false);
}
public void cE(){
resolvedLogDirectory = ExpandMarkers(owner, logDirectory);
string filePath = resolvedLogDirectory;
String fName;
Jox dirF;
String errMsg;
try {
filePath = new Jox(filePath).fv();
// Appends the Jox.fp() separator when it is missing, so the expanded file name can be concatenated
// directly.
if(!filePath.EndsWith(Jox.fp().ToString(),
StringComparison.Ordinal)){
filePath += Jox.fp().ToString();
}
dirF = new Jox(filePath);
dirF.fd();
}
catch(System.Exception e){
if(ignoreErrors) return;
errMsg = "Cannot create log directory \"" + filePath + "\": "
+ Jqo.B(e);
throw new Jqo(701, errMsg);
}
fName = logFileName;
if(fName == null
|| !(fName.Length > 0)) fName = "%Timestamp%";
fName = filePath + ExpandMarkers(owner, fName);
Jox testFile = new Jox(fName + ".log");
try {
// If the plain name fails the Jox checks, name-2 through name-2000 are tried in order and the
// first that passes is kept.
if(testFile.j()
|| !testFile.fe()){
int x = 2;
bool ok = false;
while(x <= 2000){
testFile = new Jox(fName + "-" + x + ".log");
if(!testFile.j()
&& testFile.fe()){
ok = true;
break;
}
++x;
}
if(!ok){
if(ignoreErrors) return;
errMsg = "Cannot create log file in directory \"" + filePath
+ "\": access denied or too many duplicate logs detected.";
throw new Jqo(701, errMsg);
}
fName = fName + "-" + x;
}
}
catch(System.Exception e){
if(ignoreErrors) return;
errMsg = "Cannot create log file in directory \"" + filePath + "\": "
+ Jqo.B(e);
throw new Jqo(701, errMsg);
}
// Set only on success; this is what enables WriteLogFile and makes S() true.
this.logBaseName = fName;
if(markLogFile){
try {
new Jox(this.logBaseName + ".log").M();
}
catch(System.Exception){
}
}
}
/// <summary>
/// Without a base name, builds a temp-directory name; three calls within one timestamp T give T, T1
/// and T2.
/// </summary>
public string n(string ext){
if(!this.logBaseName.Equals("")){
return this.logBaseName + ext;
}
String name = n();
String retVal = "";
if(name.Equals(lastTimestamp)){
timestampCounter++;
retVal = name + timestampCounter;
}
else {
lastTimestamp = name;
timestampCounter = 0;
retVal = name;
}
return Path.Combine(Path.GetTempPath(), retVal + ext);
}
/// <summary>
/// Replaces %Timestamp%, %Date% and %date:FORMAT% markers. Other markers go to the owner's bs, and
/// when it returns false the marker text is kept.
/// </summary>
private string ExpandMarkers(Jeu cbase, string fName){
if(fName == null
|| !(fName.Length > 1)) return fName;
JaP varM = new JaP();
JaP marker = new JaP();
bool inMarker = false;
char[] chars = fName.ToCharArray();
foreach(char c in chars){
if(inMarker){
if(c == '%'){
inMarker = false;
String mark = marker.V();
marker.Y(0);
if(JqY.KQ(mark, "Timestamp")){
varM.mQ(n());
}
else if(JqY.KQ(mark, "Date")){
varM.mQ(NC.w("yyyy-MM-dd"));
}
else if(mark.ToLower(CultureInfo.InvariantCulture)
.StartsWith("date:", StringComparison.Ordinal)){
String dateFormat = JqY.KW(mark, 5);
varM.mQ(NC.w(dateFormat));
}
else if(!cbase.bs(varM, mark)){
varM.mQ("%" + mark);
inMarker = true;
}
}
else {
marker.mQ(c);
}
}
else {
if(c == '%'){
inMarker = true;
}
else {
varM.mQ(c);
}
}
}
if(inMarker) varM.mQ('%');
if(marker.B() > 0){
varM.mQ(marker.V());
}
return varM.V();
}
/// <summary>
/// Event key: .log gives LOG and dat gives DAT; ext must not be empty.
/// </summary>
private string ExtensionKey(string ext){
if(ext[0] == '.'){
return JqY.KW(ext, 1).ToUpper(CultureInfo.InvariantCulture);
}
return ext.ToUpper(CultureInfo.InvariantCulture);
}
private void WriteLogFile(string ext, byte[] data, int offset, int size){
if(this.logBaseName.Length == 0) return;
Jad iF = null;
try {
iF = new Jad(this.logBaseName + ext, true);
iF.O(data, offset, size);
}
catch(System.Exception e){
if(ignoreErrors) return;
String errMsg = "Unable to write log file " + this.logBaseName
+ ": " + Jqo.B(e);
throw new Jqo(701, errMsg);
}
finally {
if(iF != null){
try {
iF.QN();
}
catch(System.Exception){
}
}
}
}
private void FireLogEvent(string ext, byte[] data, int offset, int size, bool safe){
if(owner != null){
if(safe){
// Strips a pair from the front, or else from the end, until neither end matches or fewer than two
// bytes remain.
while(size >= 2){
if(data[offset] == JY.bin[0]
&& data[offset + 1] == JY.bin[1]){
offset += 2;
size -= 2;
}
else if(data[offset + size - 2] == JY.bin[0]
&& data[offset + size - 1] == JY.bin[1]){
size -= 2;
}
else{
break;
}
}
if(size <= 0) return;
}
if(offset == 0
&& size == data.Length){
owner.bc(ExtensionKey(ext), data);
}
else{
byte[] newData = new byte[size];
Array.Copy(data, offset, newData, 0, size);
owner.bc(ExtensionKey(ext), newData);
}
}
}
public void cy(string ext, byte[] data, int offset, int size){
// ext .in writes base.dat.in and fires key DAT.IN.
this.n(".dat" + ext, data, offset, size);
}
public void ce(string ext, byte[] data, int offset, int size){
this.n(ext, data, offset, size);
}
public bool yT(){
return logAppend;
}
public void C(bool newLogAppend){
logAppend = newLogAppend;
}
public int yO(){
return 0;
}
public void cv(int cat, string did, string msg){
}
}
}
