/*
 * Extends ae with single-connection events for transfer start, progress and end, responses,
 * received certificates, file acceptance, protocol trail, logs and errors. Array parameters let
 * handlers write values back. Examples are a replacement file name at transfer start, and accept
 * and overwrite decisions for incoming files.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Jgx : ae
{
void FireEndResponse(string fileName, string name, string address, string date, string time, int code, string reason, string[] values, string description, int status);
void FireError(int errorCode, string description);
/// <summary>
/// The end-of-transfer event carries the date, time, result code, reason and size, plus a bool[]
/// accept for the handler's answer.
/// </summary>
void FireEndTransfer(int direction, string fileName, string name, string address, string date, string time, int code, string reason, long size, string description, bool[] accept);
void FireStartTransfer(int direction, string[] fileName, string name, string address, string date, string time);
void FireCertificateReceived(string certEncoded, int certType);
void FireTransfer(int direction, string fileName, string name, string address, string date, string time, long bytesTransferred, byte[] text);
void FireAcceptFile(string name, string address, string fileName, string path, bool[] accept, string[] newName, bool[] overwrite, int[] errorCode, string[] description);
void FirePITrail(int direction, byte[] data, int code, string message);
void FireLog(int logLevel, string message, string logType);
}
}
