/*
 * Base callback contract for keyboard-interactive prompts, SSH status text, leveled logs, server
 * host-key checks and custom authentication packets; JCa, JCr, JCz and JuJ extend it. The
 * response, accept and packet arrays are ones a handler can fill.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JuP
{
void FireSSHKeyboardInteractive(string name, string instructions, string prompt, string[] response, bool echo);
void FireSSHStatus(string message);
void FireLog(int logLevel, string message, string logType);
void FireSSHServerAuthentication(byte[] hostKey, string fingerprint, string keyAlgorithm, string certSubject, string certIssuer, string status, bool[] accept);
void FireSSHCustomAuth(string[] packet);
}
}
