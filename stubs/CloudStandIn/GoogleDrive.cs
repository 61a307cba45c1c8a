// Stand-in for the Google Drive v3 API (www.googleapis.com/drive/v3 and /upload/drive/v3), which this machine
// cannot reach. It keeps a drive tree in memory (ids, names, parents, MIME types, sizes, modified times,
// content) and answers the requests GoogleDriveClient sends from it: files list (q, fields, orderBy, pageSize,
// pageToken), create, resumable upload for create and update, copy, update (name, addParents, removeParents),
// delete, get and media download whole or by Range. It holds one root folder whose id is CLOUD_STANDIN_DRIVE_ROOT.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace CloudStandIn
{
    /// <summary>
    /// Keeps the whole drive and every upload session in static memory behind one lock, so they are
    /// all lost when the process ends, unlike Drive, which stores them.
    /// </summary>
    public static class GoogleDrive
    {
        const string FolderMimeType = "application/vnd.google-apps.folder";

        class Item
        {
            public string Id, Name, MimeType;
            public List<string> Parents = new List<string>();
            public DateTime Modified = DateTime.UtcNow;
            public byte[] Content = new byte[0];
            public bool IsFolder => MimeType == FolderMimeType;
        }

        class UploadSession
        {
            public Item Target;            // null when the upload creates a file
            public JObject Metadata;
            public string MimeType, Query;
            public MemoryStream Data = new MemoryStream();
        }

        static readonly Dictionary<string, Item> s_items = new Dictionary<string, Item>();
        static readonly Dictionary<string, UploadSession> s_uploads = new Dictionary<string, UploadSession>();
        static readonly string s_rootId = Environment.GetEnvironmentVariable( "CLOUD_STANDIN_DRIVE_ROOT" ) ?? "standin-drive-root";

        static GoogleDrive()
        {
            s_items[ s_rootId ] = new Item { Id = s_rootId, Name = "Stand-in Drive", MimeType = FolderMimeType };
        }

        public static Response Handle( Request req )
        {
            bool upload = req.Path.StartsWith( "/upload/drive/v3/files" );
            if( req.Host != "www.googleapis.com" || !( upload || req.Path.StartsWith( "/drive/v3/files" ) ) )
            {
                return null;
            }
            if( !GoogleAuth.Authorized( req ) )
            {
                return GoogleAuth.Error( 401, "authError", "Invalid Credentials" );
            }

            string[] parts = req.Path.Substring( upload ? 22 : 15 ).Split( new[] { '/' }, StringSplitOptions.RemoveEmptyEntries );
            lock( s_items )
            {
                try
                {
                    Item item = null;
                    // Ids are looked up only as stored, so the alias root that Drive accepts for
                    // the top folder is not found here unless CLOUD_STANDIN_DRIVE_ROOT is set to
                    // that word.
                    if( parts.Length > 0 && !s_items.TryGetValue( parts[ 0 ], out item ) )
                    {
                        return NotFound( parts[ 0 ] );
                    }
                    if( upload )
                    {
                        return req.Param( "upload_id" ) == null ? StartUpload( req, item ) : PutUpload( req );
                    }
                    if( item == null )
                    {
                        return req.Method == "GET" ? List( req ) : req.Method == "POST" ? Create( req ) : null;
                    }
                    if( parts.Length == 2 && parts[ 1 ] == "copy" && req.Method == "POST" )
                    {
                        return Copy( req, item );
                    }
                    switch( parts.Length == 1 ? req.Method : null )
                    {
                        case "GET": return Get( req, item );
                        case "PATCH": return Update( req, item );
                        case "DELETE": Delete( item ); return Response.Empty( 204 );
                        default: return null;
                    }
                }
                catch( FormatException e )
                {
                    return GoogleAuth.Error( 400, "invalid", e.Message );
                }
                catch( KeyNotFoundException e )
                {
                    return GoogleAuth.Error( 404, "notFound", e.Message );
                }
            }
        }

        static Response NotFound( string id ) => GoogleAuth.Error( 404, "notFound", "File not found: " + id + "." );

        static Response List( Request req )
        {
            Func<Item, bool> match = req.Param( "q" ) == null ? ( x => true ) : ParseQuery( req.Param( "q" ) );
            IEnumerable<Item> found = s_items.Values.Where( match );

            // orderBy is a comma list of keys, each may end in " desc".
            IOrderedEnumerable<Item> sorted = found.OrderBy( x => 0 );
            foreach( string key in ( req.Param( "orderBy" ) ?? "" ).Split( new[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                string[] k = key.Trim().Split( ' ' );
                bool desc = k.Length > 1 && k[ 1 ] == "desc";
                Func<Item, object> by;
                // Only folder, name and modifiedTime are accepted as orderBy keys; the other keys
                // Drive takes, such as createdTime or name_natural, give a 400 here.
                switch( k[ 0 ] )
                {
                    case "folder": by = x => x.IsFolder ? 0 : 1; break;
                    case "name": by = x => x.Name; break;
                    case "modifiedTime": by = x => x.Modified; break;
                    default: throw new FormatException( "Invalid orderBy: " + key );
                }
                sorted = desc ? sorted.ThenByDescending( by ) : sorted.ThenBy( by );
            }

            int pageSize = Math.Min( int.Parse( req.Param( "pageSize" ) ?? "100" ), 1000 );
            // The page token is the plain offset of the next item in the sorted list, where Drive
            // hands out opaque tokens.
            int start = int.Parse( req.Param( "pageToken" ) ?? "0" );
            List<Item> all = sorted.ToList();
            HashSet<string> fields = FileFields( req, true );
            var result = new JObject { [ "kind" ] = "drive#fileList",
                [ "files" ] = new JArray( all.Skip( start ).Take( pageSize ).Select( x => ToJson( x, fields ) ) ) };
            if( start + pageSize < all.Count )
            {
                result[ "nextPageToken" ] = ( start + pageSize ).ToString();
            }
            return Response.Json( 200, result );
        }

        /// <summary>Parses the query terms GoogleDriveClient uses, joined by "and": 'id' in parents,
        /// name/mimeType = or != 'text', trashed = false. Strings take \' and \\ escapes.</summary>
        static Func<Item, bool> ParseQuery( string q )
        {
            var tokens = new List<string>();   // a string literal keeps its leading quote to tell it from a word
            for( int i = 0; i < q.Length; )
            {
                char c = q[ i ];
                if( c == ' ' ) { ++i; }
                else if( c == '\'' )
                {
                    var s = new System.Text.StringBuilder( "'" );
                    for( ++i; i < q.Length && q[ i ] != '\''; ++i )
                    {
                        if( q[ i ] == '\\' && i + 1 < q.Length ) ++i;
                        s.Append( q[ i ] );
                    }
                    if( i++ >= q.Length ) throw new FormatException( "Invalid Value: unclosed string in q" );
                    tokens.Add( s.ToString() );
                }
                else
                {
                    // a word such as name, in, and, false; or an operator = or !=
                    int from = i;
                    bool op = c == '=' || c == '!';
                    while( i < q.Length && q[ i ] != ' ' && q[ i ] != '\'' && ( q[ i ] == '=' || q[ i ] == '!' ) == op ) ++i;
                    tokens.Add( q.Substring( from, i - from ) );
                }
            }

            var terms = new List<Func<Item, bool>>();
            for( int i = 0; ; i += 4 )
            {
                if( i + 2 >= tokens.Count ) throw new FormatException( "Invalid Value: q" );
                string a = tokens[ i ], op = tokens[ i + 1 ], b = tokens[ i + 2 ];
                // Only these term shapes joined by and are understood; Drive's contains, or, not,
                // parentheses and other fields give a 400 here.
                if( a.StartsWith( "'" ) && op == "in" && b == "parents" )
                {
                    string id = a.Substring( 1 );
                    terms.Add( x => x.Parents.Contains( id ) );
                }
                else if( ( op == "=" || op == "!=" ) && ( a == "name" || a == "mimeType" || a == "trashed" ) )
                {
                    string value = b.StartsWith( "'" ) ? b.Substring( 1 ) : b;
                    bool equal = op == "=";
                    // Nothing is ever trashed here, so trashed is compared as the fixed text
                    // false: trashed = false matches every item and trashed != false none, where
                    // Drive keeps a real trash state.
                    terms.Add( x => ( ( a == "name" ? x.Name : a == "mimeType" ? x.MimeType : "false" ) == value ) == equal );
                }
                else throw new FormatException( "Invalid Value: q term " + a + " " + op + " " + b );

                if( i + 3 == tokens.Count ) break;
                if( tokens[ i + 3 ] != "and" ) throw new FormatException( "Invalid Value: q joins terms with " + tokens[ i + 3 ] );
            }
            return x => terms.All( t => t( x ) );
        }

        /// <summary>The file fields asked for: "files(a, b)" in a list, "a, b" otherwise.</summary>
        static HashSet<string> FileFields( Request req, bool list )
        {
            string f = req.Param( "fields" );
            int i = f == null ? -1 : list ? f.IndexOf( "files(" ) : 0;
            if( i < 0 )
            {
                return new HashSet<string> { "kind", "id", "name", "mimeType" };
            }
            if( list )
            {
                f = f.Substring( i + 6, f.IndexOf( ')', i ) - i - 6 );
            }
            return new HashSet<string>( f.Split( ',' ).Select( s => s.Trim() ) );
        }

        static JObject ToJson( Item x, HashSet<string> fields )
        {
            var all = new Dictionary<string, JToken> {
                [ "kind" ] = "drive#file", [ "id" ] = x.Id, [ "name" ] = x.Name, [ "mimeType" ] = x.MimeType,
                [ "parents" ] = x.Parents.Count > 0 ? new JArray( x.Parents ) : null,
                [ "size" ] = x.IsFolder ? null : x.Content.Length.ToString(),
                [ "modifiedTime" ] = x.Modified.ToString( "yyyy-MM-dd'T'HH:mm:ss.fff'Z'" ), [ "trashed" ] = false };
            var json = new JObject();
            foreach( var f in all )
            {
                if( f.Value != null && ( fields.Contains( f.Key ) || fields.Contains( "*" ) ) )
                {
                    json[ f.Key ] = f.Value;
                }
            }
            return json;
        }

        /// <summary>Sets the name, MIME type and parents given in request metadata.</summary>
        static Item Apply( Item x, JObject meta )
        {
            x.Name = (string)meta[ "name" ] ?? x.Name;
            x.MimeType = (string)meta[ "mimeType" ] ?? x.MimeType;
            if( meta[ "parents" ] is JArray parents && parents.Count > 0 )
            {
                x.Parents = parents.Select( p => Folder( (string)p ).Id ).ToList();
            }
            x.Modified = DateTime.UtcNow;
            return x;
        }

        static Item Folder( string id )
        {
            if( !s_items.TryGetValue( id ?? "", out Item f ) || !f.IsFolder )
            {
                throw new KeyNotFoundException( "File not found: " + id + "." );
            }
            return f;
        }

        static Item Add( Item x )
        {
            x.Id = "1" + Guid.NewGuid().ToString( "N" );
            if( x.Parents.Count == 0 )
            {
                x.Parents.Add( s_rootId );
            }
            s_items[ x.Id ] = x;
            return x;
        }

        static Response Create( Request req )
        {
            Item x = Add( Apply( new Item { Name = "Untitled", MimeType = "application/octet-stream" }, req.Json() ) );
            return Response.Json( 200, ToJson( x, FileFields( req, false ) ) );
        }

        static Response Copy( Request req, Item from )
        {
            if( from.IsFolder )
            {
                return GoogleAuth.Error( 403, "fileNotCopyable", "Folders cannot be copied." );
            }
            var x = new Item { Name = from.Name, MimeType = from.MimeType, Parents = from.Parents.ToList(), Content = from.Content };
            Add( Apply( x, req.Json() ) );
            return Response.Json( 200, ToJson( x, FileFields( req, false ) ) );
        }

        static Response Update( Request req, Item x )
        {
            JObject meta = req.Json();
            // Parents in the body are dropped silently, where Drive's update rejects a parents
            // field and asks for addParents and removeParents instead.
            meta.Remove( "parents" );   // parents change only through addParents and removeParents
            var add = ( req.Param( "addParents" ) ?? "" ).Split( new[] { ',' }, StringSplitOptions.RemoveEmptyEntries ).Select( p => Folder( p ).Id ).ToList();
            foreach( string p in ( req.Param( "removeParents" ) ?? "" ).Split( ',' ) )
            {
                x.Parents.Remove( p );
            }
            x.Parents.AddRange( add.Where( p => !x.Parents.Contains( p ) ) );
            Apply( x, meta );
            return Response.Json( 200, ToJson( x, FileFields( req, false ) ) );
        }

        /// <summary>Deletes the item and, for a folder, every item left without a parent.</summary>
        static void Delete( Item x )
        {
            s_items.Remove( x.Id );
            foreach( Item child in s_items.Values.Where( c => c.Parents.Remove( x.Id ) && c.Parents.Count == 0 ).ToList() )
            {
                Delete( child );
            }
        }

        static Response Get( Request req, Item x )
        {
            if( req.Param( "alt" ) != "media" )
            {
                return Response.Json( 200, ToJson( x, FileFields( req, false ) ) );
            }
            if( x.IsFolder )
            {
                return GoogleAuth.Error( 403, "fileNotDownloadable", "Only files with binary content can be downloaded." );
            }

            long size = x.Content.Length, from = 0, to = size - 1;
            string range = req.Header( "Range" );
            if( range != null )
            {
                // "bytes=a-b", "bytes=a-" or "bytes=-n"
                string[] r = range.Replace( "bytes=", "" ).Split( '-' );
                from = r[ 0 ] == "" ? Math.Max( 0, size - long.Parse( r[ 1 ] ) ) : long.Parse( r[ 0 ] );
                to = r[ 0 ] == "" || r[ 1 ] == "" ? size - 1 : Math.Min( long.Parse( r[ 1 ] ), size - 1 );
                if( from >= size || from > to )
                {
                    var bad = GoogleAuth.Error( 416, "requestedRangeNotSatisfiable", "Request range not satisfiable" );
                    bad.Headers[ "Content-Range" ] = "bytes */" + size;
                    return bad;
                }
            }
            var res = new Response { Status = range == null ? 200 : 206, ContentType = x.MimeType,
                                     Body = x.Content.Skip( (int)from ).Take( (int)( to - from + 1 ) ).ToArray() };
            if( range != null )
            {
                res.Headers[ "Content-Range" ] = $"bytes {from}-{to}/{size}";
            }
            return res;
        }

        /// <summary>Opens a resumable upload session (POST creates a file, PATCH .../{id} updates one) and
        /// answers its URI in Location.</summary>
        static Response StartUpload( Request req, Item target )
        {
            // Only resumable uploads are served, where Drive also takes uploadType media and
            // multipart.
            if( req.Param( "uploadType" ) != "resumable" || req.Method != ( target == null ? "POST" : "PATCH" ) )
            {
                return GoogleAuth.Error( 400, "invalid", "Only resumable uploads are served." );
            }
            string id = Guid.NewGuid().ToString( "N" );
            s_uploads[ id ] = new UploadSession { Target = target, Metadata = req.Json(),
                MimeType = req.Header( "X-Upload-Content-Type" ), Query = string.Join( "&", req.Query.Select( p => p.Key + "=" + Uri.EscapeDataString( p.Value ) ) ) };
            var res = Response.Empty( 200 );
            res.Headers[ "Location" ] = $"https://www.googleapis.com{req.Path}?{s_uploads[ id ].Query}&upload_id={id}";
            return res;
        }

        /// <summary>Takes one chunk, "Content-Range: bytes a-b/total" (total "*" while unknown, "bytes */total"
        /// with no bytes). 308 with the Range held so far while incomplete, the file when all bytes are in.</summary>
        static Response PutUpload( Request req )
        {
            if( req.Method != "PUT" || !s_uploads.TryGetValue( req.Param( "upload_id" ), out UploadSession s ) )
            {
                return GoogleAuth.Error( 404, "notFound", "No upload session " + req.Param( "upload_id" ) );
            }

            long total = -1;
            string range = req.Header( "Content-Range" );
            if( range == null )
            {
                total = req.Body.Length;   // the whole content in one request
            }
            else
            {
                string[] r = range.Replace( "bytes ", "" ).Split( '/' );
                total = r[ 1 ] == "*" ? -1 : long.Parse( r[ 1 ] );
                if( r[ 0 ] != "*" )
                {
                    long from = long.Parse( r[ 0 ].Split( '-' )[ 0 ] );
                    if( from > s.Data.Length )
                    {
                        return GoogleAuth.Error( 400, "invalid", $"Upload range starts at {from}, {s.Data.Length} bytes held." );
                    }
                    s.Data.SetLength( from );
                    s.Data.Position = from;
                    s.Data.Write( req.Body, 0, req.Body.Length );
                }
            }

            if( total < 0 || s.Data.Length < total )
            {
                var more = Response.Empty( 308 );
                if( s.Data.Length > 0 )
                {
                    more.Headers[ "Range" ] = "bytes=0-" + ( s.Data.Length - 1 );
                }
                return more;
            }

            s_uploads.Remove( req.Param( "upload_id" ) );
            Item x = s.Target ?? new Item { Name = "Untitled", MimeType = s.MimeType ?? "application/octet-stream" };
            if( s.Target != null )
            {
                s.Metadata.Remove( "parents" );   // an update keeps the file where it is
            }
            Apply( x, s.Metadata ).Content = s.Data.ToArray();
            if( s.Target == null )
            {
                Add( x );
            }
            var done = new Request { Query = Request.ParseForm( s.Query ) };
            return Response.Json( 200, ToJson( x, FileFields( done, false ) ) );
        }
    }
}
