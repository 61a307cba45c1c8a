// Example of 003: a client for a remote folder tree calls each public method once, against the cloud stand-in.
// Source stubs/CloudStandIn/start.sh first; it exports the service-account file, the port and the root folder id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using GoogleDriveClient;
using Client = GoogleDriveClient.GoogleDriveClient;

static class Program
{
    static void Main()
    {
        var config = new InitConfig
        {
            jsonCreds = File.ReadAllText( Environment.GetEnvironmentVariable( "GOOGLE_SERVICE_ACCOUNT_JSON" ) ),
            folderID = Environment.GetEnvironmentVariable( "CLOUD_STANDIN_DRIVE_ROOT" ),
            proxy = new ProxyConfig { useProxy = true, host = "127.0.0.1", port = int.Parse( Environment.GetEnvironmentVariable( "CLOUD_STANDIN_PORT" ) ) },
            timeout = new TimeoutConfig()
        };
        // The UTC timestamp gives each run its own top folder. In these calls, folder paths end in
        // "/" and file paths do not.
        string top = "/example-" + DateTime.UtcNow.ToString( "yyyyMMdd-HHmmss" ) + "/";
        // GetTempFileName creates an empty file. It serves as the upload source and the download
        // target, and it is deleted at the end.
        string local = Path.GetTempFileName();

        using( var client = new Client() )
        {
            client.Init( config );
            Console.WriteLine( "Init: root folder " + config.folderID );

            client.CreateFolder( top + "docs/" );
            client.UploadFile( Encoding.UTF8.GetBytes( "hello from a buffer" ), top + "docs/a.txt" );
            File.WriteAllText( local, "hello from a file" );
            client.UploadFile( local, top + "b.txt" );
            Print( "GetListing " + top, client.GetListing( top ) );

            client.DownloadFile( top + "b.txt", local );
            Console.WriteLine( "DownloadFile to a file: " + File.ReadAllText( local ) );

            var received = new MemoryStream();
            // The callback appends "count" bytes of each chunk to "received" and reports them as
            // written. The "start" argument is not used here.
            Client.WriteFunctionDelegate write = ( ref byte[] buffer, ulong count, ref ulong written, ulong start ) =>
            {
                received.Write( buffer, 0, (int)count );
                written = count;
                return true;
            };
            // The native pointer stays valid only while the delegate is alive. GC.KeepAlive keeps
            // the delegate reachable until the download has returned.
            client.DownloadFile( top + "docs/a.txt", Marshal.GetFunctionPointerForDelegate( write ) );
            GC.KeepAlive( write );
            Console.WriteLine( "DownloadFile to a write callback: " + Encoding.UTF8.GetString( received.ToArray() ) );

            string uploadUri = client.InitRangedUpload( top + "ranged.bin" );
            // The second range starts at offset 10, the length of the first range, and is marked
            // final. The file then holds the 16 bytes "0123456789abcdef".
            client.UploadFileRange( uploadUri, 0, Encoding.ASCII.GetBytes( "0123456789" ), false );
            client.UploadFileRange( uploadUri, 10, Encoding.ASCII.GetBytes( "abcdef" ), true );
            Console.WriteLine( "DownloadFileRange(8, 4): " + Encoding.ASCII.GetString( client.DownloadFileRange( top + "ranged.bin", 8, 4 ) ) );

            client.CopyFile( top + "docs/a.txt", top + "copies/a-copy.txt" );
            client.MoveFile( top + "b.txt", top + "docs/b-moved.txt" );
            // "copies/", which holds the copy made above, is moved as a whole into "docs/".
            client.MoveFolder( top + "copies/", top + "docs/copies-moved/" );
            client.FileExists( top + "docs/b-moved.txt" );
            Console.WriteLine( "FileExists: " + top + "docs/b-moved.txt" );
            // One file and one folder go into a single list, so Print shows the attributes of
            // both.
            Print( "GetObjectAttributes", new List<ListingEntry> { client.GetObjectAttributes( top + "docs/b-moved.txt" ),
                                                                   client.GetObjectAttributes( top + "docs/copies-moved/" ) } );
            Print( "GetListing " + top + "docs/", client.GetListing( top + "docs/" ) );

            // After these deletes, b-moved.txt is the only entry the earlier steps left in
            // "docs/".
            client.DeleteObject( top + "docs/a.txt" );
            client.DeleteObject( top + "docs/copies-moved/" );
            Print( "after DeleteObject, GetListing " + top + "docs/", client.GetListing( top + "docs/" ) );
        }
        // Only the local file is removed; the remote top folder and its remaining contents stay.
        File.Delete( local );
    }

    static void Print( string title, List<ListingEntry> entries )
    {
        Console.WriteLine( title + ":" );
        foreach( ListingEntry e in entries )
        {
            // modifiedTime is read as a Windows file time in UTC, and "u" prints it in sortable
            // form.
            Console.WriteLine( $"  {e.fullpath} | {e.name} | {( e.isFolder ? "folder" : "file" )} | {e.fileSize} bytes | " +
                               DateTime.FromFileTimeUtc( e.modifiedTime ).ToString( "u" ) );
        }
    }
}
