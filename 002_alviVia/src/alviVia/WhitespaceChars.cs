/*
 * Holds the characters Util treats as whitespace.
 */
namespace alviVia {
internal sealed class WhitespaceChars {
public static char[] Chars = new char[] { '\u0000', '\t', '\n', '\f', '\r', ' ' };
}

}
