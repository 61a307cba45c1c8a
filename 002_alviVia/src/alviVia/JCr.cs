/*
 * Extends JuP with connection, directory-listing and transfer events. Each transfer event names
 * both the local and the remote file. FireTransfer also passes byte counts, percent done, the data
 * and a bool[] cancel that a handler can write into so the caller sees it.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JCr : JuP
{
void FireConnected(int statusCode, string description);
void FireConnectionStatus(string connectionEvent, int statusCode, string description);
/// <summary>
/// Each listing entry arrives as the raw entry text plus a file name, directory flag, size, time
/// and symlink flag.
/// </summary>
void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime, bool isSymlink);
void FireDisconnected(int statusCode, string description);
void FireEndTransfer(int direction, string localFile, string remoteFile);
void FireError(int errorCode, string description, string localFile, string remoteFile);
void FireStartTransfer(int direction, string localFile, string remoteFile);
void FireTransfer(int direction, string localFile, string remoteFile, long bytesTransferred, int percentDone, byte[] text, bool[] cancel);
}
}
