/*
 * Extends aM with server-side events, most keyed by a connectionId. They cover connection
 * requests, accepting connections and files, transfer start, progress and end, responses,
 * certificates, protocol trail, readiness to send, logs and errors. Many parameters are int[],
 * bool[] or string[] arrays. The caller holds the same array references, so anything a handler
 * writes into them is visible after the call.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JgL : aM
{
/// <summary>
/// Accepting a connection lets the handler write back a status code, an accept flag, an error code
/// and a description through the array arguments.
/// </summary>
void FireAcceptConnection(string connectionId, string name, string address, int port, int[] statusCode, bool[] accept, int[] errorCode, string[] description);
/// <summary>
/// A file handler can refuse the file, pick a new name, allow overwriting, and set an error code
/// and description, all through the arrays.
/// </summary>
void FireAcceptFile(string connectionId, string name, string address, string fileName, string path, bool[] accept, string[] newName, bool[] overwrite, int[] errorCode, string[] description);
void FireConnected(string connectionId, int statusCode, string description);
/// <summary>
/// Unlike most members here, this one has no connectionId; it receives only an address, a port and
/// the accept array.
/// </summary>
void FireConnectionRequest(string address, int port, bool[] accept);
void FireDisconnected(string connectionId, int statusCode, string description);
void FireError(string connectionId, int errorCode, string description);
void FireEndTransfer(string connectionId, int direction, string fileName, string name, string address, string date, string time, int code, string reason, long size, string description, bool[] accept);
void FirePITrail(string connectionId, int direction, byte[] data, int code, string message);
void FireReadyToSend(string connectionId);
/// <summary>
/// fileName is a string[] here, so the handler can replace the name.
/// </summary>
void FireStartTransfer(string connectionId, int direction, string[] fileName, string name, string address, string date, string time);
void FireTransfer(string connectionId, int direction, string fileName, string name, string address, string date, string time, long bytesTransferred, byte[] text);
void FireCertificateReceived(string connectionId, string certEncoded, int certType);
void FireEndResponse(string connectionId, string fileName, string name, string address, string date, string time, int code, string reason, string[] values, string description, int status);
void FireLog(string connectionId, int logLevel, string message, string logType);
}
}
