// Tests of 003 through GoogleDriveClient against the cloud stand-in (tests/run.sh sources stubs/CloudStandIn/start.sh,
// which exports the service-account file, the port and the drive's root folder id). Each test works in its own folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using GoogleDriveClient;
using Xunit;
using Client = GoogleDriveClient.GoogleDriveClient;

/// <summary>
/// A fresh instance runs each test: the constructor sets up a client on the drive's root folder and
/// Dispose releases it, while top, a root folder "/t-" plus 32 hex digits, keeps each test's files
/// apart from the others'.
/// </summary>
public class GoogleDriveClientTests : IDisposable
{
    readonly Client client = new Client();
    readonly string top = "/t-" + Guid.NewGuid().ToString( "N" ) + "/";

    static InitConfig Config( string folderId ) => new InitConfig
    {
        jsonCreds = File.ReadAllText( Environment.GetEnvironmentVariable( "GOOGLE_SERVICE_ACCOUNT_JSON" ) ),
        folderID = folderId,
        proxy = new ProxyConfig { useProxy = true, host = "127.0.0.1", port = int.Parse( Environment.GetEnvironmentVariable( "CLOUD_STANDIN_PORT" ) ) },
        timeout = new TimeoutConfig()
    };

    public GoogleDriveClientTests()
    {
        client.Init( Config( Environment.GetEnvironmentVariable( "CLOUD_STANDIN_DRIVE_ROOT" ) ) );
    }

    public void Dispose() => client.Dispose();

    /// <summary>
    /// Returns null when no entry has the name, and SingleOrDefault throws when two do; reading
    /// isFolder on a missing entry fails the test.
    /// </summary>
    ListingEntry Entry( string folder, string name ) => client.GetListing( folder ).SingleOrDefault( e => e.name == name );

    /// <summary>
    /// Each byte is i * 7 cut to eight bits (index 40 gives 280, stored as 24), so slices taken at
    /// different offsets differ.
    /// </summary>
    static byte[] Bytes( int count ) => Enumerable.Range( 0, count ).Select( i => (byte)( i * 7 ) ).ToArray();

    [Fact]
    public void InitThrowsForAFolderIdTheDriveDoesNotHold()
    {
        using( var other = new Client() )
        {
            Assert.Throws<ArgumentException>( () => other.Init( Config( "no-such-folder" ) ) );
        }
    }

    [Fact]
    public void AClientWhoseInitFailsBeforeTheCacheStillDisposes()
    {
        InitConfig config = Config( "no-such-folder" );
        config.jsonCreds = "{}";   // no client_email
        using( var other = new Client() )
        {
            // Init fails on the empty credentials, and the using block then checks that Dispose
            // still completes on the half-set-up client.
            Assert.Throws<ArgumentException>( () => other.Init( config ) );
        }
    }

    [Fact]
    public void CreateFolderMakesNestedFolders()
    {
        client.CreateFolder( top + "a/b/" );
        Assert.True( Entry( top, "a" ).isFolder );
        Assert.True( Entry( top + "a/", "b" ).isFolder );
    }

    [Fact]
    public void UploadFileStoresBytesAndUploadingAgainUpdatesTheSameFile()
    {
        client.UploadFile( Encoding.ASCII.GetBytes( "first" ), top + "f.txt" );
        // 5 * 1024 * 1024 + 1000 = 5,243,880 bytes, 1000 more than one chunk, so the second upload
        // needs two chunks.
        byte[] big = Bytes( 5 * 1024 * 1024 + 1000 );   // more than one 5 MiB chunk
        string local = Path.GetTempFileName();
        File.WriteAllBytes( local, big );
        client.UploadFile( local, top + "f.txt" );

        // Single after two uploads to the same path shows the second updated the file and added
        // none.
        ListingEntry f = client.GetListing( top ).Single();
        Assert.Equal( new object[] { "f.txt", false, (long)big.Length }, new object[] { f.name, f.isFolder, f.fileSize } );
        // modifiedTime is a Windows file time, so it is converted with FromFileTimeUtc and checked
        // within a window around now.
        Assert.InRange( DateTime.FromFileTimeUtc( f.modifiedTime ), DateTime.UtcNow.AddMinutes( -5 ), DateTime.UtcNow.AddMinutes( 1 ) );
        client.DownloadFile( top + "f.txt", local );
        Assert.Equal( big, File.ReadAllBytes( local ) );
        File.Delete( local );
    }

    // A name held twice is refused as the other lookups refuse it, and no third file is made.
    [Fact]
    public void UploadToANameHeldTwiceFailsWithoutAddingAFile()
    {
        client.UploadFile( Bytes( 1 ), top + "a.bin" );
        client.CopyFile( top + "a.bin", top + "b.bin" );
        // Copying twice to b.bin makes two files of that name, so the listing then holds a.bin and
        // two b.bin files.
        client.CopyFile( top + "a.bin", top + "b.bin" );
        Assert.Throws<InvalidOperationException>( () => client.UploadFile( Bytes( 2 ), top + "b.bin" ) );
        Assert.Throws<InvalidOperationException>( () => client.InitRangedUpload( top + "b.bin" ) );
        Assert.Equal( 3, client.GetListing( top ).Count );
    }

    // Through a proxy that drops its first connection, the lookup before the upload fails: the upload
    // fails with it instead of making a second file of the name (a client with the same client id
    // starts from the shared cache, with no request).
    [Fact]
    public void UploadFailsWhenTheLookupOfAnExistingFileFails()
    {
        client.UploadFile( Bytes( 1 ), top + "u.bin" );
        var proxy = new TcpListener( IPAddress.Loopback, 0 );
        proxy.Start();
        // The proxy closes the first connection it accepts and then forwards each later one to the
        // service port in both directions.
        Task.Run( async () =>
        {
            ( await proxy.AcceptTcpClientAsync() ).Close();
            while( true )
            {
                TcpClient a = await proxy.AcceptTcpClientAsync(), b = new TcpClient( "127.0.0.1", int.Parse( Environment.GetEnvironmentVariable( "CLOUD_STANDIN_PORT" ) ) );
                _ = a.GetStream().CopyToAsync( b.GetStream() );
                _ = b.GetStream().CopyToAsync( a.GetStream() );
            }
        } );
        InitConfig config = Config( Environment.GetEnvironmentVariable( "CLOUD_STANDIN_DRIVE_ROOT" ) );
        config.proxy.port = ( (IPEndPoint)proxy.LocalEndpoint ).Port;
        // A single retry makes the dropped first connection end the lookup with an error.
        config.timeout.retries = 1;
        using( var other = new Client() )
        {
            other.Init( config );
            Assert.ThrowsAny<Exception>( () => other.UploadFile( Bytes( 2 ), top + "u.bin" ) );
            // The second attempt goes through the forwarding connection and replaces the content
            // with three bytes.
            other.UploadFile( Bytes( 3 ), top + "u.bin" );
        }
        proxy.Stop();
        // One file of size 3 shows the failed attempt added no file and the later upload updated
        // the original.
        Assert.Equal( 3, client.GetListing( top ).Single().fileSize );
    }

    [Fact]
    public void DownloadFileToANativeWriteCallbackGivesTheBytes()
    {
        client.UploadFile( Bytes( 3000 ), top + "d.bin" );
        var received = new MemoryStream();
        // The callback copies count bytes from start in buffer, reports them as written and
        // returns true to take more.
        Client.WriteFunctionDelegate write = ( ref byte[] buffer, ulong count, ref ulong written, ulong start ) =>
        {
            received.Write( buffer, (int)start, (int)count );
            written = count;
            return true;
        };
        client.DownloadFile( top + "d.bin", Marshal.GetFunctionPointerForDelegate( write ) );
        // Only a function pointer reaches DownloadFile, so the delegate is kept alive until after
        // the call to stop the collector freeing it mid-download.
        GC.KeepAlive( write );
        Assert.Equal( Bytes( 3000 ), received.ToArray() );
    }

    [Fact]
    public void RangedUploadAndRangedDownloadRoundTrip()
    {
        byte[] data = Bytes( 100 );
        string uri = client.InitRangedUpload( top + "r/ranged.bin" );
        // Ranges are sent at byte offsets 0, 40 and 80, and the last call, flagged true, completes
        // the file.
        client.UploadFileRange( uri, 0, data.Take( 40 ).ToArray(), false );
        client.UploadFileRange( uri, 40, data.Skip( 40 ).Take( 40 ).ToArray(), false );
        client.UploadFileRange( uri, 80, data.Skip( 80 ).ToArray(), true );

        Assert.Equal( data.Skip( 30 ).Take( 20 ), client.DownloadFileRange( top + "r/ranged.bin", 30, 20 ) );
        // The size is clamped to what is left: offset 90 and 64 bytes give the last 10.
        Assert.Equal( data.Skip( 90 ), client.DownloadFileRange( top + "r/ranged.bin", 90, 64 ) );
        // A negative offset is refused.
        Assert.Throws<ArgumentException>( () => client.DownloadFileRange( top + "r/ranged.bin", -1, 10 ) );
    }

    [Fact]
    public void CopyMoveAndMoveFolderShowInBothFolders()
    {
        client.UploadFile( Bytes( 10 ), top + "src/a.bin" );
        client.CopyFile( top + "src/a.bin", top + "dst/copy.bin" );
        client.MoveFile( top + "src/a.bin", top + "dst/moved.bin" );
        client.CreateFolder( top + "src/sub/" );
        client.MoveFolder( top + "src/sub/", top + "dst/sub2/" );

        Assert.Empty( client.GetListing( top + "src/" ) );
        // The expected order puts the folder sub2 before the two files, so this assertion depends
        // on the listing's order.
        Assert.Equal( new[] { "sub2", "copy.bin", "moved.bin" }, client.GetListing( top + "dst/" ).Select( e => e.name ) );
        client.UploadFile( Bytes( 5 ), top + "dst/sub2/in.bin" );   // the cache follows the moved folder
        Assert.Equal( 5, Entry( top + "dst/sub2/", "in.bin" ).fileSize );
    }

    [Fact]
    public void FileExistsPassesForAFileAndThrowsForAMissingOne()
    {
        client.UploadFile( Bytes( 1 ), top + "e.bin" );
        // FileExists returns nothing; passing here means it did not throw.
        client.FileExists( top + "e.bin" );
        Assert.Throws<InvalidOperationException>( () => client.FileExists( top + "missing.bin" ) );
    }

    [Fact]
    public void DeleteObjectRemovesAFileAndAFolder()
    {
        client.UploadFile( Bytes( 1 ), top + "x.bin" );
        client.UploadFile( Bytes( 1 ), top + "dir/y.bin" );
        client.DeleteObject( top + "x.bin" );
        client.DeleteObject( top + "dir/" );
        Assert.Empty( client.GetListing( top ) );
        // Deleting a path that no longer exists throws ArgumentException.
        Assert.Throws<ArgumentException>( () => client.DeleteObject( top + "x.bin" ) );
    }

    [Fact]
    public void GetObjectAttributesAnswersForAFileAndAFolder()
    {
        client.UploadFile( Bytes( 42 ), top + "dir/g.bin" );
        ListingEntry file = client.GetObjectAttributes( top + "dir/g.bin" ), folder = client.GetObjectAttributes( top + "dir/" );
        Assert.Equal( new object[] { top + "dir/g.bin", "g.bin", false, 42L }, new object[] { file.fullpath, file.name, file.isFolder, file.fileSize } );
        Assert.Equal( new object[] { top + "dir/", "dir", true }, new object[] { folder.fullpath, folder.name, folder.isFolder } );
        Assert.Throws<ArgumentException>( () => client.GetObjectAttributes( top + "none.bin" ) );
        // A listing gives each entry the full path GetObjectAttributes gives it, under the root too.
        Assert.Equal( new[] { file.fullpath }, client.GetListing( top + "dir/" ).Select( e => e.fullpath ) );
        Assert.Equal( new[] { folder.fullpath, top }, new[] { Entry( top, "dir" ).fullpath, Entry( "/", top.Trim( '/' ) ).fullpath } );
    }

    // A proxy that never answers: Init fails after the caller's timeout (a client id of its own keeps the shared cache).
    [Fact]
    public void InitGivesUpAfterTheCallersTimeout()
    {
        var silent = new TcpListener( IPAddress.Loopback, 0 );
        silent.Start();
        InitConfig config = Config( Environment.GetEnvironmentVariable( "CLOUD_STANDIN_DRIVE_ROOT" ) );
        // Putting 9 in front of the client_id value gives this client an id no other client in the
        // tests uses.
        config.jsonCreds = config.jsonCreds.Replace( "\"client_id\": \"", "\"client_id\": \"9" );
        config.proxy.port = ( (IPEndPoint)silent.LocalEndpoint ).Port;
        config.timeout.timeout = 2;
        Task init = Task.Run( () => new Client().Init( config ) );
        // WaitAny returns 0 only if Init ends before the 60000 ms delay, and IsFaulted then shows
        // it ended by throwing.
        Assert.Equal( 0, Task.WaitAny( init, Task.Delay( 60000 ) ) );
        Assert.True( init.IsFaulted );
        silent.Stop();
    }

    // Names go into the list query quoted, with backslashes and quotes escaped.
    [Fact]
    public void NamesWithQuotesAndBackslashesAreFound()
    {
        // The verbatim string holds apostrophes and backslashes; uploading it twice must update
        // one file, which needs the second lookup to find the first.
        string name = @"it's a \'quoted\\ name.txt";
        client.UploadFile( Bytes( 7 ), top + name );
        client.UploadFile( Bytes( 9 ), top + name );
        // Asking for 100 bytes returns the 9 of the second upload, as the size is clamped to what
        // the file holds.
        Assert.Equal( 9, client.DownloadFileRange( top + name, 0, 100 ).Length );
        Assert.Single( client.GetListing( top ) );
    }

    // A folder path is "", "/" or "/.../"; a file path starts with '/' and does not end with it.
    [Theory]
    [InlineData( "a/" )]
    [InlineData( "/a" )]
    [InlineData( "//" )]
    public void InvalidFolderPathsAreRefused( string path )
    {
        Assert.Throws<ArgumentException>( () => client.GetListing( path ) );
        Assert.Throws<ArgumentException>( () => client.CreateFolder( path ) );
    }

    [Theory]
    [InlineData( "a.txt" )]
    [InlineData( "/" )]
    [InlineData( "/a/" )]
    public void InvalidFilePathsAreRefused( string path )
    {
        // Every listed path breaks the file rule: no leading '/', the root itself, or a trailing
        // '/'.
        Assert.Throws<ArgumentException>( () => client.FileExists( path ) );
        Assert.Throws<ArgumentException>( () => client.UploadFile( new byte[ 1 ], path ) );
    }

    [Fact]
    public void FolderPathsSplitIntoParentAndName()
    {
        client.CreateFolder( top + "p/" );
        client.MoveFolder( top + "p/", top + "q/r/" );   // parent "/.../q/", name "r"
        Assert.True( Entry( top + "q/", "r" ).isFolder );
        // A target without a trailing '/' is not a folder path and is refused.
        Assert.Throws<ArgumentException>( () => client.MoveFolder( top + "q/r/", top + "s" ) );
        Assert.True( client.GetObjectAttributes( "/" ).isFolder );   // "/" is the root itself
    }
}
