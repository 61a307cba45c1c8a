/*
 * Static helpers that test bytes against WhitespaceChars.Chars, parse strings to numbers with a
 * fallback default, and read whole files or streams into byte arrays. ReadFileAsync opens a stream
 * on the path and passes it to ReadStreamAsync. Read failures raise error 305 and parse failures
 * raise error 3001.
 */
namespace alviVia {
using System;
using System.Globalization;
using System.Threading.Tasks;
internal sealed class Util {
private static System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;

public static bool IsWhitespace(int value) {
// Only the low byte counts, so 0x120 masks to 0x20, a space, and the result is true.
return IsWhitespace((byte)(value & 0xff));
}


public static bool IsWhitespace(byte value) {
// The byte is compared against each of the six listed characters, all below 0x21.
for (int i = 0; (i < WhitespaceChars.Chars.Length); i++) {
if (value == WhitespaceChars.Chars[i]) return true;
}

return false;
}

public static string TrimWhitespace(string value) {
if (JqY.bL(value)) return value;
return JqY.Qx(value, WhitespaceChars.Chars);
}

/// <summary>
/// The int default widens to long; unlike ParseDouble, this parse uses the current culture.
/// </summary>
public static long ParseLong(string value, int defaultValue) {
if (JqY.bL(value)) {
return defaultValue;
}
else {
long result;
if (!long.TryParse(value, out result)) {
throw new Jqo(3001, "Error parsing long value [" + value + "].");
}

return result;
}

}

public static double ParseDouble(string value, double defaultValue) {
if (JqY.bL(value)) {
return defaultValue;
}
else {
double result;
// NumberStyles.Any with the invariant culture reads "1,234.5" as 1234.5 on any machine locale.
if (!double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out result)) {
throw new Jqo(3001, "Error parsing double value [" + value + "].");
}

return result;
}

}

public static int ParseInt(string value, int defaultValue) {
if (JqY.bL(value)) {
return defaultValue;
}
else {
int result;
if (!int.TryParse(value, out result)) {
throw new Jqo(3001, "Error parsing int value [" + value + "].");
}

return result;
}

}

public static void WriteByte(Jqz buffer, int value) {
buffer.o((byte)(value & 0xff));
}

public static byte[] ToBytes(String value) {
return JqY.Ql(8, JqY.Ux(value));
}

public static async Task<byte[]> ReadFileAsync(String path) {
Jox file;
file = new Jox(path);
if (!(file.j())) return JY.bil;
Jaw stream;
stream = null;
try {
stream = new Jaw(file);
byte[] data;
data = await Util.ReadStreamAsync(stream);
return data;
}
catch (Exception) {
throw new Jqo(305, ("Could not read file (" + (file.C() + ").")));
}
finally {
// This runs even after the 305 throw, and exceptions from this cleanup call are swallowed so they
// cannot replace that error.
if (stream != null) {
try {
stream.QN();
}
catch (Exception) {
}
}
}
}

public static async Task<byte[]> ReadStreamAsync(JaJ stream) {
Jqz output;
byte[] buffer;
int count;
if (stream == null) return JY.bil;
output = new Jqz();
buffer = new Byte[65536];
count = 0;
try {
// Each read fills at most 64 KiB, and only the first count bytes are appended. The loop ends when
// a read returns zero or less.
while (((count = await stream.WG(buffer)) > 0)) {
output.k(buffer, 0, count);
}
}
catch (Exception) {
throw new Jqo(305, "Could not read file.");
}

return output.H();
}
}

}
