/*
 * Exposes a Google Drive folder as a store addressed by slash paths that are relative to a
 * configured root folder. Each public call resolves its paths to Drive File objects and then
 * issues Drive v3 requests to list, download, upload, copy, move or delete. Init must run first:
 * it builds the DriveService with a service-account credential, a proxy-aware HTTP handler and
 * timeouts, then fills the folder cache and resolves the root. Folder paths end in '/' and file
 * paths do not. Folders are found by walking the cache, while files are queried from Drive by
 * parent and name. Public methods lock the instance, and folder lists and tokens sit in static
 * dictionaries keyed by client_id, shared under a reader-writer lock.
 */
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Download;
using Google.Apis.Drive.v3;
using Google.Apis.Drive.v3.Data;
using Google.Apis.Http;
using Google.Apis.Upload;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using File = Google.Apis.Drive.v3.Data.File;

namespace GoogleDriveClient
{
    /// <summary>
    /// Wraps one DriveService and one root folder; every public method except Init and Dispose
    /// needs Init to have succeeded, since they dereference m_service and m_root.
    /// </summary>
    public class GoogleDriveClient : IDisposable
    {
        /// <summary>
        /// Signature of the native write callback that DownloadFile marshals from a function
        /// pointer; it receives the buffer, the count of valid bytes, a counter to report bytes
        /// written, and a start offset.
        /// </summary>
        public delegate bool WriteFunctionDelegate( ref byte[] ptrBuffer, ulong numberOfBytesToWrite, ref ulong pNumberOfBytesWritten, ulong start );

        /// <summary>
        /// The service must exist before the cache is initialised, because the cache reads the
        /// credential from the service's HTTP client initializer and lists folders through it. The
        /// root is then looked up by id in the cache, so config.folderID must name a non-trashed
        /// folder that the credential can see; otherwise Init throws.
        /// </summary>
        public void Init(InitConfig config)
        {
            lock( this )
            {
                m_service = new DriveService( new Google.Apis.Services.BaseClientService.Initializer() {
                                              HttpClientInitializer = makeHttpClientInitializer( config ),
                                              ApplicationName = ApplicationName,
                                              HttpClientFactory = new ProxySupportedHttpClientFactory( config.proxy ),
                                              DefaultExponentialBackOffPolicy = Google.Apis.Http.ExponentialBackOffPolicy.RecommendedOrDefault } );

                m_cache.Init( config, m_service );

                m_root = m_cache.GetFolderById( config.folderID );
                if ( m_root == null )
                {
                    throw new ArgumentException( "can't get access to the folder" );
                }
            }
        }

        ~GoogleDriveClient() { Dispose( false ); }
        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }
        /// <summary>
        /// On both the explicit and the finalizer path the current auth token is handed to the
        /// shared cache, so a later client built from the same credentials can start with it.
        /// </summary>
        protected virtual void Dispose( bool disposing )
        {
            if ( disposing && m_service != null )
            {
                m_service.Dispose();
                m_service = null;
            }

            m_cache.CacheAuthToken();
        }

        /// <summary>
        /// Lists both files and subfolders of one folder, folders first and then by name, as list
        /// orders them. extraAttrs is set because makeEntry reads Size, MimeType and ModifiedTime,
        /// which the short field set does not fetch.
        /// </summary>
        public List<ListingEntry> GetListing( string path )
        {
            File dir;

            lock( this )
            {
                dir = getFolder( path );
                if ( dir == null )
                {
                    throw new InvalidOperationException("failed to get folder");
                }

                var files = list( dir, new ListReqParams {
                                        extraAttrs = true
                                       } );

                return files.ConvertAll( x =>
                {
                    ListingEntry f = makeEntry( x );
                    // Builds each entry's full path from the requested folder path. For example,
                    // "/docs/" with a folder "img" gives "/docs/img/", and the root path "" or "/"
                    // with a file "a.txt" gives "/a.txt".
                    f.fullpath = ( isRootPath( path ) ? "/" : path ) + x.Name + ( f.isFolder ? "/" : "" );

                    return f;
                } );
            }
        }

        /// <summary>
        /// Downloads the whole file into memory and then passes it to a native callback in a single
        /// call, with start offset 0.
        /// </summary>
        public void DownloadFile( string from, /*WriteFunctionDelegate*/IntPtr writeFunction )
        {
            lock( this )
            {
                File file = getFile( from );

                using ( var stream = new MemoryStream() )
                {
                    FilesResource.GetRequest getRequest = m_service.Files.Get( file.Id );
                    getRequest.SupportsAllDrives = true;
                    IDownloadProgress progress = getRequest.DownloadWithStatus( stream );
                    if ( progress.Status != Google.Apis.Download.DownloadStatus.Completed )
                    {
                        throw new InvalidOperationException( $"failed to download file: {progress.Exception.Message}" );
                    }

                    ulong pNumberOfBytesWritten = 0;
                    // GetBuffer returns the stream's whole backing array, which can be longer than
                    // the data; only BytesDownloaded bytes of it are valid, and that is the count
                    // passed to the callback.
                    byte[] ptrBuffer = stream.GetBuffer();

                    WriteFunctionDelegate writeFunc = (WriteFunctionDelegate)
                            Marshal.GetDelegateForFunctionPointer( writeFunction, typeof( WriteFunctionDelegate ) );

                    writeFunc( ref ptrBuffer, (ulong)progress.BytesDownloaded, ref pNumberOfBytesWritten, 0);
                }
            }
        }

        /// <summary>
        /// Streams the Drive file straight into a local file. File.Create truncates or creates the
        /// target before the download starts, so a failed download still leaves that local file
        /// behind.
        /// </summary>
        public void DownloadFile( string from, string to )
        {
            lock( this )
            {
                File file = getFile( from );

                using ( FileStream stream = System.IO.File.Create( to ) )
                {
                    FilesResource.GetRequest getRequest = m_service.Files.Get( file.Id );
                    getRequest.SupportsAllDrives = true;
                    IDownloadProgress progress = getRequest.DownloadWithStatus( stream );
                    if ( progress.Status != Google.Apis.Download.DownloadStatus.Completed )
                    {
                        throw new InvalidOperationException( $"failed to download file: {progress.Exception.Message}" );
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the caller's buffer in a stream and uploads it through the same create-or-update
        /// path as a local file.
        /// </summary>
        public void UploadFile( byte[] fromBuffer, string to)
        {
            lock( this )
            {
                using ( var stream = new MemoryStream( fromBuffer ) )
                {
                    this.UploadStream( stream, to );
                }
            }
        }

        public void UploadFile( string from, string to)
        {
            lock( this )
            {
                using ( FileStream stream = System.IO.File.OpenRead( from ) )
                {
                    this.UploadStream( stream, to );
                }
            }
        }

        /// <summary>
        /// Called only from the locked UploadFile overloads. The target folder chain is created as
        /// needed. A file that already exists under the same name is overwritten in place through
        /// an update, and otherwise a new file is created. Only a new file is given the folder as
        /// its parent, so an update leaves the existing file where it is.
        /// </summary>
        private void UploadStream(Stream stream, string to)
        {
            if( !parseFilePath(to, out string folderTo, out string nameTo) )
            {
                throw new ArgumentException( "cannot parse file path parts" );
            }

            File folder = createFolderPath( folderTo );
            if( folder == null )
            {
                throw new InvalidOperationException( "failed to create file folder" );
            }

            // The MIME type comes from the name's extension via getMIMEType, and the same value
            // goes both into the metadata and into the media part of the request.
            string mimeType = getMIMEType( nameTo );
            var requestBody = new File
            {
                Name = nameTo,
                MimeType = mimeType,
                Parents = new List<string>()
            };

            // Only a name not found in the folder makes a new file: a failed lookup fails the upload, and
            // so does a name held more than once, as in getFile.
            List<File> found = list( folder, new ListReqParams { onlyFiles = true, name = nameTo } );
            File toExists = found.Count == 0 ? null : found.Count == 1 ? found[ 0 ] : throw new InvalidOperationException( "failed to get file" );
            if( toExists == null && !string.IsNullOrEmpty( folder.Id ) )
            {
                requestBody.Parents.Add( folder.Id );
            }

            ResumableUpload<File, File> request;
            if( toExists != null )
            {
                FilesResource.UpdateMediaUpload updateRequest = m_service.Files.Update( requestBody, toExists.Id, stream, mimeType );
                updateRequest.SupportsAllDrives = true;
                request = updateRequest;
            }
            else
            {
                FilesResource.CreateMediaUpload createRequest = m_service.Files.Create( requestBody, stream, mimeType );
                createRequest.SupportsAllDrives = true;
                request = createRequest;
            }

            // Chunks are 5 MiB (5,242,880 bytes), a multiple of the 256 KiB unit that resumable
            // uploads work in. A 12 MiB stream therefore goes up in three requests of 5, 5 and 2
            // MiB.
            request.ChunkSize = 5 * 1024 * 1024;

            IUploadProgress progress = request.Upload();
            while ( progress.Status != UploadStatus.Completed )
            {
                // A result that carries an exception turns into an InvalidOperationException with
                // that exception's message.
                if ( progress.Exception != null )
                {
                    throw new InvalidOperationException( $"failed to upload file: {progress.Exception.Message}" );
                }
                System.Threading.Thread.Sleep( 100 );
            }
        }

        /// <summary>
        /// The source must resolve to exactly one file. The destination is split into folder and
        /// name, and copyObject creates any missing destination folders before the copy.
        /// </summary>
        public void CopyFile( string from, string to )
        {
            lock( this )
            {
                File file = getFile( from );

                if( !parseFilePath( to, out string folderTo, out string nameTo ) )
                {
                    throw new ArgumentException( "cannot parse file path parts" );
                }

                var copyMeta = copyObject( file, folderTo, nameTo );
                if( copyMeta == null )
                {
                    throw new InvalidOperationException( "copy object request failed" );
                }
            }
        }

        /// <summary>
        /// The move can rename and re-parent the file in one update. The destination folder chain
        /// is created if missing.
        /// </summary>
        public void MoveFile( string from, string to )
        {
            lock( this )
            {
                File file = getFile( from );

                if( !parseFilePath( to, out string folderTo, out string nameTo ) )
                {
                    throw new ArgumentException( "cannot parse file path parts" );
                }

                var moveMeta = moveObject( file, folderTo, nameTo );
                if( moveMeta == null )
                {
                    throw new InvalidOperationException( "move object request failed" );
                }
            }
        }

        /// <summary>
        /// Moves or renames a folder. The destination must end in '/' so that parseFolderPath
        /// accepts it. The updated folder metadata replaces the cached entry with the same id, so
        /// later path walks see the new name and parent. Subfolders keep their cached parent id,
        /// which does not change.
        /// </summary>
        public void MoveFolder( string from, string to )
        {
            lock( this )
            {
                File folder = getFolder( from );

                if( !parseFolderPath( to, out string folderTo, out string nameTo ) )
                {
                    throw new ArgumentException( "cannot parse folder path parts" );
                }

                File move = moveObject( folder, folderTo, nameTo );
                if( move == null )
                {
                    throw new InvalidOperationException( "move object request failed" );
                }

                m_cache.UpdateFolder( move );
            }
        }

        /// <summary>
        /// Reports existence by returning normally. A missing or duplicated file name surfaces as
        /// the exception that getFile throws.
        /// </summary>
        public void FileExists( string path )
        {
            lock( this )
            {
                File file = getFile( path );
                if( file == null )
                {
                    throw new ArgumentException( "file isn't exists" );
                }
            }
        }

        /// <summary>
        /// Creates every missing folder along the path, reusing folders that are already in the
        /// cache, and returns quietly when the whole path exists.
        /// </summary>
        public void CreateFolder( string path )
        {
            lock( this )
            {
                File folder = createFolderPath( path );
                if( folder == null )
                {
                    throw new InvalidOperationException( "failed to create folder" );
                }
            }
        }

        /// <summary>
        /// Tries the path first as a file and then as a folder. Because a file path must not end in
        /// '/' and a folder path must, a given path can match only one of the two forms.
        /// </summary>
        public void DeleteObject(string path)
        {
            lock( this )
            {
                File file = getFileNoThrow( path );
                if( file != null )
                {
                    if( deleteObject( file ) )
                    {
                        return;
                    }
                    else
                    {
                        throw new InvalidOperationException( "delete file request failed" );
                    }
                }

                File folder = getFolderNoThrow( path );
                if( folder != null )
                {
                    if( deleteObject( folder ) )
                    {
                        // The deleted folder is dropped from the shared cache, so later lookups by
                        // that path return null instead of a stale entry.
                        m_cache.RemoveFolder( folder );
                        return;
                    }
                    else
                    {
                        throw new InvalidOperationException( "delete folder request failed" );
                    }
                }

                throw new ArgumentException( "requested path isn't exists" );
            }
        }

        /// <summary>
        /// Prepares a resumable upload whose bytes arrive later in pieces. It resolves or creates
        /// the target folder, chooses update or create the same way UploadStream does, and returns
        /// the session URI that UploadFileRange must be given.
        /// </summary>
        public string InitRangedUpload( string path )
        {
            lock( this )
            {
                if( !parseFilePath( path, out string folderTo, out string nameTo ) )
                {
                    throw new ArgumentException( "cannot parse file path parts" );
                }

                File folder = createFolderPath( folderTo );
                if( folder == null )
                {
                    throw new InvalidOperationException( "failed to create file folder" );
                }

                string mimeType = getMIMEType( nameTo );
                var requestBody = new File
                {
                    Name = nameTo,
                    MimeType = mimeType,
                    Parents = new List<string>()
                };

                // Only a name not found in the folder makes a new file: a failed lookup fails the upload, and
                // so does a name held more than once, as in getFile.
                List<File> found = list( folder, new ListReqParams { onlyFiles = true, name = nameTo } );
                File toExists = found.Count == 0 ? null : found.Count == 1 ? found[ 0 ] : throw new InvalidOperationException( "failed to get file" );
                if( toExists == null && !string.IsNullOrEmpty( folder.Id ) )
                {
                    requestBody.Parents.Add( folder.Id );
                }

                using ( var stream = new System.IO.Compression.GZipStream( new MemoryStream(), System.IO.Compression.CompressionMode.Decompress ) )
                {
                    ResumableUpload<File, File> request = null;
                    if( toExists != null )
                    {
                        FilesResource.UpdateMediaUpload updateRequest = m_service.Files.Update( requestBody
                                , toExists.Id
                                , stream
                                , mimeType );
                        updateRequest.SupportsAllDrives = true;
                        request = updateRequest;
                    }
                    else
                    {
                        FilesResource.CreateMediaUpload createRequest = m_service.Files.Create( requestBody
                                , stream
                                , mimeType );
                        createRequest.SupportsAllDrives = true;
                        request = createRequest;
                    }

                    request.ChunkSize = 5 * 1024 * 1024;

                    // This only opens a resumable session and returns its URI. The stream stays
                    // empty and cannot seek, so no payload length is announced. The caller then
                    // sends the bytes through UploadFileRange, using this
                    // URI and its own offsets.
                    Uri uploadUri = request.InitiateSessionAsync().Result;

                    return uploadUri.ToString();
                }
            }
        }

        /// <summary>
        /// Sends one piece of a resumable upload directly over the service's authorised HttpClient.
        /// Pieces must come in order with contiguous offsets. A 200 status accepts the final piece
        /// and 308 (Resume Incomplete) accepts an intermediate one; any other status throws.
        /// </summary>
        public void UploadFileRange( string uploadUri, long offset, byte[] data, bool lastRange )
        {
            lock( this )
            {
                ByteArrayContent content = new ByteArrayContent( data )
                {
                    Headers =
                    {
                        ContentType = new MediaTypeHeaderValue( "application/json"),
                        ContentRange = makeContentRangeHeader( offset, data, lastRange )
                    }
                };

                // PutAsync(...).Result blocks the caller while still holding the instance lock.
                HttpResponseMessage response = m_service.HttpClient.PutAsync( uploadUri, content ).Result;
                if( HttpStatusCode.OK != response.StatusCode &&
                        ResumeIncompleteCode != (int)response.StatusCode )
                {
                    throw new InvalidOperationException( "upload request failed. Code: " + response.StatusCode );
                }
            }
        }

        /// <summary>
        /// Returns up to chunkSize bytes of a file starting at offset. The file is fetched with
        /// extraAttrs because its Size is needed to clip the range at the end of the file.
        /// </summary>
        public byte[] DownloadFileRange( string path, long offset, int chunkSize )
        {
            lock( this )
            {
                if( offset < 0 )
                {
                    throw new ArgumentException( "invalid offset value" );
                }
                if( chunkSize < 0 )
                {
                    throw new ArgumentException( "invalid chunkSize value" );
                }

                File file = getFile( path, true );
                FilesResource.GetRequest request = m_service.Files.Get( file.Id );
                request.SupportsAllDrives = true;

                // Clips the chunk to what is left. For example, a 100-byte file read at offset 90
                // with chunkSize 32 gives 10 bytes, so the request asks for bytes 90-99, an
                // inclusive range.
                int progressChunk = (int)Math.Min( file.Size.Value - offset, chunkSize );
                using ( var stream = new MemoryStream( progressChunk ) )
                {
                    IDownloadProgress progress = request.DownloadRange( stream, new RangeHeaderValue( offset, offset + progressChunk - 1) );
                    while( progress.Status != Google.Apis.Download.DownloadStatus.Completed )
                    {
                        if( progress.Exception != null )
                        {
                            throw progress.Exception;
                        }
                        System.Threading.Thread.Sleep( 100 );
                    }

                    return stream.ToArray();
                }
            }
        }

        /// <summary>
        /// Describes a path as a file or as a folder. Files are fetched with extraAttrs for
        /// makeEntry. Folders come from the cache, whose field set already includes mimeType and
        /// modifiedTime. The returned fullpath is the path exactly as given.
        /// </summary>
        public ListingEntry GetObjectAttributes( string path )
        {
            lock( this )
            {
                File file = getFileNoThrow( path, true );
                if( file != null )
                {
                    var f = makeEntry( file );
                    f.fullpath = path;
                    return f;
                }

                File folder = getFolderNoThrow( path );
                if( folder != null )
                {
                    ListingEntry f = makeEntry( folder );
                    f.fullpath = path;

                    return f;
                }

                throw new ArgumentException( "path isn't exists" );
            }
        }

        /// <summary>
        /// Holds the per-credential state that is shared by every client in the process: the last
        /// auth token and the flat list of all visible non-trashed folders. Both are keyed by the
        /// client_id read from the credential JSON.
        /// </summary>
        private class ClientCache
        {
            /// <summary>
            /// Runs under an upgradeable read lock, so the nested write locks in initFoldersTree
            /// and cacheAuthToken can upgrade without another thread changing the dictionaries in
            /// between. A cached token is put on the credential first, so the folder listing reuses
            /// it. The folder tree is rebuilt only when asked to, or when this client_id has no
            /// entry yet.
            /// </summary>
            public void Init( InitConfig config, DriveService service )
            {
                clientKey = parseClientKey( config.jsonCreds );
                m_service = service;

                using( new UpgradeableReadLock( s_cacheLock ) )
                {
                    TokenResponse cachedToken;
                    if( s_cacheTokens.TryGetValue( clientKey, out cachedToken ) )
                    {
                        serviceCreds().Token = cachedToken;
                    }

                    if( config.resetFoldersCache || !s_cacheFolders.ContainsKey( clientKey ) )
                    {
                        initFoldersTree();
                    }

                    // This is a reference comparison. If the listing made the credential fetch or
                    // refresh a token, the new object differs from the cached one (or from null)
                    // and is stored. If nothing changed, no write lock is taken.
                    if( cachedToken != serviceCreds().Token )
                    {
                        cacheAuthToken();
                    }
                }
            }

            /// <summary>
            /// clientKey is set at the start of Init, so a client whose Init never ran skips
            /// saving.
            /// </summary>
            public void CacheAuthToken()
            {
                if( clientKey == null )
                {
                    return;  // Init never completed, nothing to save
                }

                using( new UpgradeableReadLock( s_cacheLock ) )
                {
                    TokenResponse cachedToken;
                    if( s_cacheTokens.TryGetValue( clientKey, out cachedToken ) &&
                            cachedToken == serviceCreds().Token )
                    {
                        return;  // nothing new to save
                    }

                    cacheAuthToken();
                }
            }

            /// <summary>
            /// Returns null when the id is not among the cached folders. Init relies on that null
            /// to reject an inaccessible root.
            /// </summary>
            public File GetFolderById( string folderId )
            {
                using( new ReadLock( s_cacheLock ) )
                {
                    return s_cacheFolders[ clientKey ].Find( f => f.Id == folderId );
                }
            }

            /// <summary>
            /// Finds a child folder by exact name and parent id. If several folders share a name
            /// under the same parent, the first one in the list wins; after a tree rebuild that is
            /// the first by Drive's name order.
            /// </summary>
            public File GetFolderByName( File parent, string name )
            {
                using( new ReadLock( s_cacheLock ) )
                {
                    return s_cacheFolders[ clientKey ].Find( f => f.Name == name &&
                            f.Parents != null && f.Parents.Contains( parent.Id ) );
                }
            }

            /// <summary>
            /// Appends a newly created folder so that later path walks find it without listing
            /// Drive again.
            /// </summary>
            public void AddFolder( File folder )
            {
                using( new WriteLock( s_cacheLock ) )
                {
                    s_cacheFolders[ clientKey ].Add( folder );
                }
            }

            /// <summary>
            /// Replaces the entry with the same id. An id that is not cached leaves the list
            /// unchanged.
            /// </summary>
            public void UpdateFolder( File folder )
            {
                using( new WriteLock( s_cacheLock ) )
                {
                    int idx = s_cacheFolders[ clientKey ].FindIndex( f => f.Id == folder.Id );
                    if( idx != -1 )
                    {
                        s_cacheFolders[ clientKey ][ idx ] = folder;
                    }
                }
            }

            /// <summary>
            /// Removal works on the object itself. Folders reach here from getFolder, which returns
            /// the cached objects, so the entry being removed is the one held in the list.
            /// </summary>
            public void RemoveFolder( File folder )
            {
                using( new WriteLock( s_cacheLock ) )
                {
                    s_cacheFolders[ clientKey ].Remove( folder );
                }
            }

            /// <summary>
            /// The client_id becomes the cache key, so clients created from the same credential
            /// JSON share tokens and folders.
            /// </summary>
            private string parseClientKey( string jsonCreds )
            {
                string cid = (string)JObject.Parse( jsonCreds ).SelectToken( "client_id" );
                if( cid == null )
                {
                    throw new ArgumentException( "clientId should not be empty" );
                }

                return cid;
            }

            /// <summary>
            /// Called while the caller holds the upgradeable read lock, which ReaderWriterLockSlim
            /// lets the same thread upgrade to this write lock.
            /// </summary>
            private void cacheAuthToken()
            {
                using( new WriteLock( s_cacheLock ) )
                {
                    s_cacheTokens[ clientKey ] = serviceCreds().Token;
                }
            }

            /// <summary>
            /// Reaches the credential through the initializer that makeHttpClientInitializer
            /// installed on the service, which is why that cast holds.
            /// </summary>
            private Google.Apis.Auth.OAuth2.ServiceAccountCredential serviceCreds()
            {
                return ((GoogleHttpClientInitializer)m_service.HttpClientInitializer).serviceCreds;
            }

            /// <summary>
            /// Lists every non-trashed folder in all drives the credential can see, 1000 per page,
            /// following nextPageToken until it is empty. The list for this key is reset first, so
            /// a rebuild replaces the old entries instead of adding to them. The write lock is held
            /// throughout, so readers never see a half-filled list.
            /// </summary>
            private void initFoldersTree()
            {
                using( new WriteLock( s_cacheLock ) )
                {
                    FilesResource.ListRequest request = m_service.Files.List();

                    request.Corpora = "allDrives";
                    request.IncludeItemsFromAllDrives = true;
                    request.SupportsAllDrives = true;
                    // The field set includes parents, mimeType and modifiedTime, because
                    // GetFolderByName matches on parents and makeEntry reads the other two for
                    // cached folders.
                    request.Fields = "nextPageToken, files(id, name, parents, mimeType, modifiedTime)";
                    request.OrderBy = "name";
                    request.PageSize = 1000;
                    request.Q = $"mimeType = '{FolderMimeType}' and trashed=false";

                    if( s_cacheFolders.ContainsKey( clientKey ) )
                    {
                        s_cacheFolders[ clientKey ] = new List<File>();
                    }
                    else
                    {
                        s_cacheFolders.Add( clientKey, new List<File>() );
                    }

                    do
                    {
                        var files = request.Execute();
                        s_cacheFolders[ clientKey ].AddRange( files.Files );

                        request.PageToken = files.NextPageToken;
                    } while( !string.IsNullOrEmpty( request.PageToken ) );
                }
            }

            /// <summary>
            /// Disposable wrappers that enter a lock mode on construction and leave it on Dispose,
            /// so each `using` block releases its lock even when an exception is thrown.
            /// </summary>
            private class WriteLock : IDisposable
            {
                private ReaderWriterLockSlim _rwlock;

                public WriteLock( ReaderWriterLockSlim rwlock )
                {
                    _rwlock = rwlock;
                    _rwlock.EnterWriteLock();
                }

                public void Dispose() => _rwlock.ExitWriteLock();
            }

            private class ReadLock : IDisposable
            {
                private ReaderWriterLockSlim _rwlock;

                public ReadLock( ReaderWriterLockSlim rwlock )
                {
                    _rwlock = rwlock;
                    _rwlock.EnterReadLock();
                }

                public void Dispose() => _rwlock.ExitReadLock();
            }

            private class UpgradeableReadLock : IDisposable
            {
                private ReaderWriterLockSlim _rwlock;

                public UpgradeableReadLock( ReaderWriterLockSlim rwlock )
                {
                    _rwlock = rwlock;
                    _rwlock.EnterUpgradeableReadLock();
                }

                public void Dispose() => _rwlock.ExitUpgradeableReadLock();
            }

            /// <summary>
            /// A static lock, because the two dictionaries below are static and are shared by every
            /// ClientCache instance.
            /// </summary>
            private static ReaderWriterLockSlim s_cacheLock = new ReaderWriterLockSlim();

            private static Dictionary<string, TokenResponse> s_cacheTokens = new Dictionary<string, TokenResponse>();
            private static Dictionary<string, List<File>> s_cacheFolders = new Dictionary<string, List<File>>();

            private string clientKey;
            private DriveService m_service;
        }

        private class ProxySupportedHttpClientFactory : HttpClientFactory
        {
            private readonly ProxyConfig proxy;

            public ProxySupportedHttpClientFactory( ProxyConfig proxy )
            {
                this.proxy = proxy;
            }

            protected override HttpMessageHandler CreateHandler( CreateHttpClientArgs args )
            {
                return new HttpClientHandler
                {
                    UseProxy = proxy.useProxy,
                    Proxy = proxy.useProxy ? new WebProxy( $"http://{proxy.host}:{proxy.port}", true ) : null,
                    Credentials = !string.IsNullOrEmpty( proxy.username ) ?
                            new NetworkCredential( proxy.username, proxy.password ) : null,
                    UseCookies = false
                };
            }
        }

        /// <summary>
        /// Hooks the service-account credential into each HTTP client the service creates, so
        /// requests carry its token, and applies the configured timeout in seconds and the retry
        /// count.
        /// </summary>
        private class GoogleHttpClientInitializer : Google.Apis.Http.IConfigurableHttpClientInitializer
        {
            public Google.Apis.Auth.OAuth2.ServiceAccountCredential serviceCreds;
            private readonly TimeoutConfig config;

            public GoogleHttpClientInitializer( Google.Apis.Auth.OAuth2.ServiceAccountCredential serviceCreds,
                                                TimeoutConfig config )
            {
                this.serviceCreds = serviceCreds;
                this.config = config;
            }

            public void Initialize( Google.Apis.Http.ConfigurableHttpClient httpClient )
            {
                serviceCreds.Initialize( httpClient );
                httpClient.Timeout = TimeSpan.FromSeconds( config.timeout );
                httpClient.MessageHandler.NumTries = config.retries;
            }
        }

        static readonly string[] Scopes = new string[] { DriveService.Scope.Drive };
        static readonly string ApplicationName = "EFT GDrive PoC";
        /// <summary>
        /// HTTP 308, the status a resumable upload session returns for a piece accepted short of
        /// the final one.
        /// </summary>
        static readonly int ResumeIncompleteCode = 308;
        static readonly string FolderMimeType = "application/vnd.google-apps.folder";

        /// <summary>
        /// Each client has its own ClientCache object, but that object's data lives in the static
        /// dictionaries shared by all clients.
        /// </summary>
        private ClientCache m_cache = new ClientCache();
        private DriveService m_service;
        /// <summary>
        /// The configured folder that every path is relative to; "/" and "" both resolve to it.
        /// </summary>
        private File m_root;

        /// <summary>
        /// Options for list: onlyFiles excludes folders, extraAttrs asks for size, mimeType and
        /// modifiedTime, and a non-empty name restricts results to that exact name.
        /// </summary>
        private class ListReqParams
        {
            public bool onlyFiles;
            public bool extraAttrs;
            public string name;
        }
        /// <summary>
        /// Lists the non-trashed children of one folder across all drives, folders first and then
        /// by name. It pages through results 1000 at a time and gathers them into a single list.
        /// Each page is a blocking Execute call.
        /// </summary>
        private List<File> list( File parentFolder, ListReqParams reqParams )
        {
            FilesResource.ListRequest request = m_service.Files.List();

            request.Corpora = "allDrives";
            request.IncludeItemsFromAllDrives = true;
            request.SupportsAllDrives = true;
            request.Fields = !reqParams.extraAttrs ? "nextPageToken, files(id, name, parents)" :
                    "nextPageToken, files(id, name, parents, size, mimeType, modifiedTime)";
            request.OrderBy = "folder,name";
            request.PageSize = 1000;
            request.Q = makeListQuery( parentFolder.Id, reqParams );

            List<File> items = new List<File>();
            do
            {
                var files = request.Execute();
                items.AddRange( files.Files );

                request.PageToken = files.NextPageToken;
            } while( !string.IsNullOrEmpty( request.PageToken ) );

            return items;
        }

        /// <summary>
        /// Builds a service-account credential from the JSON key with the full Drive scope. It acts
        /// as the user named by the same JSON's client_email, and throws if that field is missing.
        /// </summary>
        private Google.Apis.Auth.OAuth2.ServiceAccountCredential makeCredential( string jsonCreds )
        {
            string serviceEmailId = (string)JObject.Parse( jsonCreds ).SelectToken( "client_email" );
            if( serviceEmailId == null )
            {
                throw new ArgumentException( "client_email should not be empty" );
            }

            //  "Service account" authentication. [declare App as consent]
            return Google.Apis.Auth.OAuth2.CredentialFactory.FromJson<Google.Apis.Auth.OAuth2.ServiceAccountCredential>( jsonCreds )
                    .ToGoogleCredential()
                    .CreateScoped( Scopes )
                    .CreateWithUser( serviceEmailId )
                    .UnderlyingCredential as Google.Apis.Auth.OAuth2.ServiceAccountCredential;
        }

        private GoogleHttpClientInitializer makeHttpClientInitializer( InitConfig config )
        {
            return new GoogleHttpClientInitializer( makeCredential( config.jsonCreds ), config.timeout );
        }

        private bool isRootPath( string path )
        {
            return string.IsNullOrEmpty( path ) || "/" == path;
        }

        /// <summary>
        /// Walks the path one segment at a time through the cached folders, starting at the root.
        /// For example, "/a/b/" looks up "a" under the root and then "b" under "a". It returns null
        /// as soon as a segment is missing and throws only on a malformed path.
        /// </summary>
        private File getFolder( string path )
        {
            if( !verifyFolderPath( path ) )
            {
                throw new ArgumentException( "folder path isn't valid" );
            }

            if( isRootPath( path ) )
            {
                return m_root;
            }

            File folder = m_root;
            string[] folders = splitPath( path );
            for( int i = 0; i < folders.Length; ++i )
            {
                folder = m_cache.GetFolderByName( folder, folders[ i ] );
                if( folder == null )
                {
                    break;
                }
            }

            return folder;
        }

        /// <summary>
        /// Accepts the root, or a path of three or more characters that starts and ends with '/'.
        /// For example, "/a/" passes, while "/a" and "//" fail.
        /// </summary>
        private bool verifyFolderPath(string path)
        {
            return isRootPath(path) || ( 2 < path.Length && '/' == path[0] && '/' == path[path.Length - 1] );
        }

        /// <summary>
        /// Like getFolder, but it creates each missing segment under the current folder.
        /// createFolder adds every new folder to the cache, so the next segment, and later calls,
        /// can find it.
        /// </summary>
        private File createFolderPath( string path )
        {
            if( !verifyFolderPath( path ) )
            {
                throw new ArgumentException( "folder path isn't valid" );
            }

            if( isRootPath( path ) )
            {
                return m_root;
            }

            File curFolder = m_root;
            string[] folders = splitPath( path );
            for( int i = 0; i < folders.Length; ++i )
            {
                File folder = m_cache.GetFolderByName( curFolder, folders[ i ] );
                if( folder == null )
                {
                    folder = createFolder( curFolder, folders[ i ] );
                    if( folder == null )
                    {
                        throw new InvalidOperationException( "failed to create folder" );
                    }
                }

                curFolder = folder;
            }

            return curFolder;
        }

        /// <summary>
        /// Strips the leading and trailing slashes and splits on '/'. For example, "/a/b/" gives
        /// ["a", "b"].
        /// </summary>
        private string[] splitPath( string path )
        {
            string workPath = path;
            workPath = workPath.TrimEnd( '/' );
            workPath = workPath.TrimStart( '/' );

            return workPath.Split( '/' );
        }

        /// <summary>
        /// Creates one folder and asks for the same fields the cache tree uses, so the cached entry
        /// looks like the ones from initFoldersTree.
        /// </summary>
        private File createFolder( File parent, string name )
        {
            var newFolder = new File
            {
                Name = name,
                MimeType = FolderMimeType,
                Parents = new List<string>() { parent.Id }
            };

            FilesResource.CreateRequest request = m_service.Files.Create( newFolder );

            request.SupportsAllDrives = true;
            request.Fields = "id, name, parents, mimeType, modifiedTime";

            File folder = request.Execute();
            if( folder != null )
            {
                m_cache.AddFolder( folder );
            }

            return folder;
        }

        /// <summary>
        /// Resolves a file path in three steps: it checks the path shape, resolves the parent
        /// folder from the cache, and then queries Drive for an exact name match. Pass extraAttrs
        /// when the result goes to makeEntry or when Size is read.
        /// </summary>
        private File getFile( string path, bool extraAttrs = false )
        {
            if( !verifyFilePath( path ) )
            {
                throw new ArgumentException( "file path isn't valid" );
            }

            string name = string.Empty;
            string parentPath = string.Empty;
            if( !parseFilePath( path, out parentPath, out name ) )
            {
                throw new ArgumentException( "cannot parse file path parts" );
            }

            File parentFolder = getFolder( parentPath );
            if( parentFolder == null )
            {
                throw new InvalidOperationException( "failed to get folder" );
            }

            return getFile( parentFolder, name, extraAttrs );
        }

        /// <summary>
        /// Builds the Drive query. For example, parent P and name O'Brien.txt with onlyFiles give
        /// "'P' in parents and trashed=false and mimeType != '…folder' and name = 'O\'Brien.txt'".
        /// Backslashes are escaped before quotes so that the backslashes added for quotes are not
        /// doubled.
        /// </summary>
        private string makeListQuery( string parentId, ListReqParams reqParams )
        {
            var query = $"'{parentId}' in parents and trashed=false";
            if( reqParams.onlyFiles )
            {
                query += $" and mimeType != '{FolderMimeType}'";
            }

            if( !string.IsNullOrEmpty( reqParams.name ) )
            {
                string escapedName = reqParams.name.Replace( "\\", "\\\\" ).Replace( "'", "\\'" );
                query += $" and name = '{escapedName}'";
            }

            return query;
        }

        /// <summary>
        /// Throws for both zero and several matches, so a name held twice in one folder cannot be
        /// read through a path.
        /// </summary>
        private File getFile( File parent, string name, bool extraAttrs )
        {
            ListReqParams reqParams = new ListReqParams {
                                          onlyFiles = true,
                                          extraAttrs = extraAttrs,
                                          name = name
                                       };

            var files = list( parent, reqParams );
            if( files.Count == 1 )
            {
                return files[0];
            }

            throw new InvalidOperationException( "failed to get file" );
        }

        /// <summary>
        /// A file path must have at least two characters, start with '/', and not end with '/'. For
        /// example, "/x" passes and "/x/" fails.
        /// </summary>
        private bool verifyFilePath( string path )
        {
            return 1 < path.Length && '/' == path[ 0 ] && '/' != path[ path.Length - 1 ];
        }

        /// <summary>
        /// Turns every failure of getFile into null, whether a bad shape, a missing parent, no
        /// match, duplicates or a request error. DeleteObject and GetObjectAttributes can then try
        /// the folder form next.
        /// </summary>
        private File getFileNoThrow( string path, bool extraAttrs = false )
        {
            try
            {
                return getFile( path, extraAttrs );
            }
            catch( Exception )
            {
                return null;
            }
        }

        private File getFolderNoThrow( string path )
        {
            try
            {
                return getFolder( path );
            }
            catch( Exception )
            {
                return null;
            }
        }

        /// <summary>
        /// Size is read only for non-folders and needs the extended field set, while ModifiedTime
        /// must be present for every item. The time is converted to a Windows file time, which
        /// counts 100-nanosecond ticks since 1601 UTC.
        /// </summary>
        private ListingEntry makeEntry( File item )
        {
            bool isFolder = isFolderMimeType( item.MimeType );
            return new ListingEntry()
            {
                name = item.Name,
                fullpath = "",  // don't provide
                isFolder = isFolder,
                fileSize = isFolder ? 0 : item.Size.Value,
                modifiedTime = item.ModifiedTimeDateTimeOffset.Value.UtcDateTime.ToFileTimeUtc(), // FileTime
            };
        }

        private bool isFolderMimeType(string mimeType)
        {
            return mimeType == FolderMimeType;
        }

        /// <summary>
        /// Success is taken to mean that Execute returned a non-null response.
        /// </summary>
        private bool deleteObject( File file )
        {
            FilesResource.DeleteRequest request = m_service.Files.Delete( file.Id );
            request.SupportsAllDrives = true;
            return null != request.Execute();
        }

        /// <summary>
        /// Splits at the last '/', keeping the slash on the parent. For example, "/docs/report.txt"
        /// gives "/docs/" and "report.txt". It fails when there is no '/' or when the '/' is the
        /// last character.
        /// </summary>
        private bool parseFilePath( string path, out string parent, out string name )
        {
            parent = string.Empty;
            name = string.Empty;
            int idx = path.LastIndexOf( '/' );
            if( -1 == idx || path.Length - 1 <= idx )
            {
                return false;
            }

            parent = path.Substring( 0, idx + 1 );
            int length = path.Length - ( idx + 1 );
            name = path.Substring( idx + 1, length );

            return true;
        }

        /// <summary>
        /// Requires a trailing '/'. For example, "/a/b/c/" gives name "c" and parent "/a/b/", and
        /// "/a/" gives name "a" and parent "/".
        /// </summary>
        private bool parseFolderPath( string path, out string parent, out string name )
        {
            parent = string.Empty;
            name = string.Empty;

            int idx = path.LastIndexOf( '/' );
            if( -1 == idx || path.Length - 1 != idx )
            {
                return false;
            }

            string[] folders = splitPath( path );
            if( folders.Length == 0 )
            {
                return false;
            }

            if( folders.Length == 1 )
            {
                name = folders[ 0 ];
                parent = "/";
            }
            else
            {
                name = folders[ folders.Length - 1 ];
                Array.Resize( ref folders, folders.Length - 1 );
                parent = "/" + string.Join( "/", folders ) + "/";
            }

            return true;
        }

        /// <summary>
        /// Looks up the lower-cased file extension under HKEY_CLASSES_ROOT in the Windows registry
        /// and uses its "Content Type" value. It falls back to "application/unknown" when the key
        /// or the value is absent.
        /// </summary>
        private string getMIMEType( string filename )
        {
            string mimetype = Path.GetExtension( filename ).ToLower();
            Microsoft.Win32.RegistryKey reg = Microsoft.Win32.Registry.ClassesRoot.
                                              OpenSubKey( mimetype );

            if( reg != null )
            {
                object contentType = reg.GetValue( "Content Type" );

                if( contentType != null )
                {
                    return contentType.ToString();
                }
            }

            return "application/unknown";
        }

        /// <summary>
        /// The total length appears only on the last piece; earlier pieces leave it unknown.
        /// </summary>
        private ContentRangeHeaderValue makeContentRangeHeader( long offset, byte[] data, bool lastRange )
        {
            return lastRange ? new ContentRangeHeaderValue( offset, offset + data.Length - 1, offset + data.Length ) :
                    new ContentRangeHeaderValue( offset, offset + data.Length - 1 );
        }

        /// <summary>
        /// Creates the destination folder chain, then copies the file with the new name and a
        /// single parent.
        /// </summary>
        private File copyObject( File from, string folderTo, string nameTo )
        {
            File folder = createFolderPath( folderTo );

            var copyMeta = new File { Name = nameTo, Parents = new List<string>() { folder.Id } };
            FilesResource.CopyRequest request = m_service.Files.Copy( copyMeta, from.Id );

            request.SupportsAllDrives = true;
            request.Fields = "id, name, parents, mimeType, modifiedTime";

            return request.Execute();
        }

        /// <summary>
        /// Renames the object and moves it in one update: it adds the destination folder as a
        /// parent and removes all current parents. The parents of `from` must therefore be
        /// populated, which both list and the cached folder fields ensure.
        /// </summary>
        private File moveObject( File from, string folderTo, string nameTo )
        {
            File folder = createFolderPath( folderTo );

            var moveMeta = new File { Name = nameTo };
            FilesResource.UpdateRequest request = m_service.Files.Update( moveMeta, from.Id );

            request.SupportsAllDrives = true;
            request.AddParents = folder.Id;
            request.RemoveParents = string.Join( ",", from.Parents );
            request.Fields = "id, name, parents, mimeType, modifiedTime";

            return request.Execute();
        }
    }
}
