// Stand-in for the Google and Microsoft cloud services (Google OAuth token, Google Drive v3, Gmail API,
// Microsoft Entra ID token, Microsoft Graph), which this machine cannot reach. This file is its core: an
// HTTP proxy on 127.0.0.1 that answers "CONNECT host:443" by terminating TLS with the certificate made by
// start.sh, serves plain HTTP requests too, and hands every request to the route handlers in Dispatch.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace CloudStandIn
{
    public class Request
    {
        public string Method, Host, Path;
        public Dictionary<string, string> Query = new Dictionary<string, string>();
        public Dictionary<string, string> Headers = new Dictionary<string, string>( StringComparer.OrdinalIgnoreCase );
        public byte[] Body = new byte[0];

        public string Header( string name ) => Headers.TryGetValue( name, out string v ) ? v : null;
        public string Param( string name ) => Query.TryGetValue( name, out string v ) ? v : null;
        public string BodyText => Encoding.UTF8.GetString( Body );
        public JObject Json() => Body.Length == 0 ? new JObject() : JObject.Parse( BodyText );

        /// <summary>Parses "a=1&b=2" (a query string or a form body) into decoded pairs.</summary>
        public static Dictionary<string, string> ParseForm( string text )
        {
            var pairs = new Dictionary<string, string>();
            foreach( string part in text.Split( new[] { '&' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                int eq = part.IndexOf( '=' );
                string key = eq < 0 ? part : part.Substring( 0, eq );
                string value = eq < 0 ? "" : part.Substring( eq + 1 );
                pairs[ Uri.UnescapeDataString( key.Replace( '+', ' ' ) ) ] = Uri.UnescapeDataString( value.Replace( '+', ' ' ) );
            }
            return pairs;
        }
    }

    public class Response
    {
        public int Status = 200;
        public string ContentType;
        public byte[] Body = new byte[0];
        public Dictionary<string, string> Headers = new Dictionary<string, string>();

        public static Response Json( int status, JToken json ) =>
            new Response { Status = status, ContentType = "application/json; charset=UTF-8", Body = Encoding.UTF8.GetBytes( json.ToString() ) };
        public static Response Empty( int status ) => new Response { Status = status };
    }

    public static class Server
    {
        /// <summary>Folder of this run (certificate, log, what the services keep).</summary>
        public static string StateDir;

        public static void Main( string[] args )
        {
            int port = int.Parse( Environment.GetEnvironmentVariable( "CLOUD_STANDIN_PORT" ) ?? "18443" );
            StateDir = Environment.GetEnvironmentVariable( "CLOUD_STANDIN_DIR" ) ?? Directory.GetCurrentDirectory();
            var cert = new X509Certificate2( Path.Combine( StateDir, "cert.pfx" ), "standin" );

            var listener = new TcpListener( IPAddress.Loopback, port );
            listener.Start();
            Console.WriteLine( "listening on 127.0.0.1:" + port );
            while( true )
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread( () => Serve( client, cert ) ) { IsBackground = true }.Start();
            }
        }

        // Tries the route handlers in turn; a handler returns null for a request that is not its own.
        static Response Dispatch( Request req )
        {
            // A request that no handler claims gets a 404 whose "error" member is a plain string
            // naming the method, host and path. The Drive, Gmail and Graph APIs instead send an
            // error object with a code and a message.
            return GoogleAuth.Handle( req )
                ?? GoogleDrive.Handle( req )
                ?? Gmail.Handle( req )
                ?? Graph.Handle( req )
                ?? Response.Json( 404, new JObject { [ "error" ] = "no route for " + req.Method + " " + req.Host + req.Path } );
        }

        static void Serve( TcpClient client, X509Certificate2 cert )
        {
            using( client )
            {
                try
                {
                    Stream stream = client.GetStream();
                    string tunnelHost = null;
                    string[] head = ReadHead( stream );
                    if( head != null && head[ 0 ].StartsWith( "CONNECT " ) )
                    {
                        tunnelHost = head[ 0 ].Split( ' ' )[ 1 ].Split( ':' )[ 0 ];
                        Console.WriteLine( head[ 0 ] );
                        WriteAscii( stream, "HTTP/1.1 200 Connection established\r\n\r\n" );
                        var ssl = new SslStream( stream );
                        // Offers only TLS 1.2 and asks for no client certificate, unlike the real
                        // Google and Microsoft endpoints, which also negotiate TLS 1.3.
                        ssl.AuthenticateAsServer( cert, false, SslProtocols.Tls12, false );
                        stream = ssl;
                        head = ReadHead( stream );
                    }

                    while( head != null )
                    {
                        Request req = ReadRequest( head, stream, tunnelHost );
                        Response res;
                        try
                        {
                            res = Dispatch( req );
                        }
                        catch( Exception e )
                        {
                            // A handler that throws yields a 500 with the exception message as a
                            // plain "error" string, unlike the Drive, Gmail and Graph APIs, whose
                            // "error" member is an object with a code and a message.
                            res = Response.Json( 500, new JObject { [ "error" ] = e.Message } );
                        }
                        Console.WriteLine( $"{req.Method} {req.Host}{req.Path} -> {res.Status}" );
                        WriteResponse( stream, res );
                        if( string.Equals( req.Header( "Connection" ), "close", StringComparison.OrdinalIgnoreCase ) )
                        {
                            break;
                        }
                        head = ReadHead( stream );
                    }
                }
                catch( Exception e )
                {
                    // the client closed the connection, refused the certificate or sent what is not HTTP
                    Console.WriteLine( "connection ended: " + e.Message );
                }
            }
        }

        /// <summary>Reads the request line and headers byte by byte, so no byte after them is consumed.</summary>
        static string[] ReadHead( Stream stream )
        {
            var bytes = new List<byte>();
            while( bytes.Count < 4 || bytes[ bytes.Count - 1 ] != '\n' || bytes[ bytes.Count - 3 ] != '\n' )
            {
                int b = stream.ReadByte();
                if( b < 0 )
                {
                    return null;
                }
                bytes.Add( (byte)b );
            }
            string text = Encoding.ASCII.GetString( bytes.ToArray() ).TrimEnd( '\r', '\n' );
            return text.Split( new[] { "\r\n" }, StringSplitOptions.None );
        }

        static Request ReadRequest( string[] head, Stream stream, string tunnelHost )
        {
            string[] line = head[ 0 ].Split( ' ' );
            var req = new Request { Method = line[ 0 ] };
            for( int i = 1; i < head.Length; ++i )
            {
                int colon = head[ i ].IndexOf( ':' );
                string name = head[ i ].Substring( 0, colon ).Trim(), value = head[ i ].Substring( colon + 1 ).Trim();
                req.Headers[ name ] = req.Headers.ContainsKey( name ) ? req.Headers[ name ] + ", " + value : value;
            }

            // The target is "/path?query" inside a tunnel or to this server, "http://host:port/path?query" through the proxy.
            string target = line[ 1 ];
            string host = tunnelHost ?? req.Header( "Host" );
            if( target.StartsWith( "http://" ) || target.StartsWith( "https://" ) )
            {
                var uri = new Uri( target );
                host = uri.Host;
                target = uri.PathAndQuery;
            }
            req.Host = ( host ?? "" ).Split( ':' )[ 0 ].ToLowerInvariant();
            int q = target.IndexOf( '?' );
            req.Path = Uri.UnescapeDataString( q < 0 ? target : target.Substring( 0, q ) );
            if( q >= 0 )
            {
                req.Query = Request.ParseForm( target.Substring( q + 1 ) );
            }

            if( string.Equals( req.Header( "Expect" ), "100-continue", StringComparison.OrdinalIgnoreCase ) )
            {
                WriteAscii( stream, "HTTP/1.1 100 Continue\r\n\r\n" );
            }
            if( string.Equals( req.Header( "Transfer-Encoding" ), "chunked", StringComparison.OrdinalIgnoreCase ) )
            {
                var body = new MemoryStream();
                int size;
                while( ( size = Convert.ToInt32( ReadLine( stream ).Split( ';' )[ 0 ].Trim(), 16 ) ) > 0 )
                {
                    body.Write( ReadExactly( stream, size ), 0, size );
                    ReadLine( stream );
                }
                while( ReadLine( stream ) != "" ) { }   // trailers
                req.Body = body.ToArray();
            }
            else if( req.Header( "Content-Length" ) != null )
            {
                req.Body = ReadExactly( stream, int.Parse( req.Header( "Content-Length" ) ) );
            }
            if( string.Equals( req.Header( "Content-Encoding" ), "gzip", StringComparison.OrdinalIgnoreCase ) )
            {
                var plain = new MemoryStream();
                new GZipStream( new MemoryStream( req.Body ), CompressionMode.Decompress ).CopyTo( plain );
                req.Body = plain.ToArray();
            }
            return req;
        }

        static string ReadLine( Stream stream )
        {
            var sb = new StringBuilder();
            int b;
            while( ( b = stream.ReadByte() ) >= 0 && b != '\n' )
            {
                if( b != '\r' ) sb.Append( (char)b );
            }
            return sb.ToString();
        }

        static byte[] ReadExactly( Stream stream, int count )
        {
            var buffer = new byte[ count ];
            for( int done = 0, n; done < count; done += n )
            {
                if( ( n = stream.Read( buffer, done, count - done ) ) <= 0 )
                {
                    throw new IOException( "connection closed in a request body" );
                }
            }
            return buffer;
        }

        static void WriteResponse( Stream stream, Response res )
        {
            var head = new StringBuilder( $"HTTP/1.1 {res.Status} {Reason( res.Status )}\r\n" );
            if( res.ContentType != null )
            {
                head.Append( "Content-Type: " + res.ContentType + "\r\n" );
            }
            foreach( var h in res.Headers )
            {
                head.Append( h.Key + ": " + h.Value + "\r\n" );
            }
            // Every response is sent whole, with a Content-Length, and never chunked or
            // compressed, whatever the request's Accept-Encoding. Google's servers gzip responses
            // for clients that accept it.
            head.Append( "Content-Length: " + res.Body.Length + "\r\n\r\n" );
            WriteAscii( stream, head.ToString() );
            stream.Write( res.Body, 0, res.Body.Length );
            stream.Flush();
        }

        static void WriteAscii( Stream stream, string text )
        {
            byte[] bytes = Encoding.ASCII.GetBytes( text );
            stream.Write( bytes, 0, bytes.Length );
            stream.Flush();
        }

        static string Reason( int status )
        {
            switch( status )
            {
                case 200: return "OK";
                case 202: return "Accepted";
                case 204: return "No Content";
                case 206: return "Partial Content";
                case 308: return "Resume Incomplete";
                case 400: return "Bad Request";
                case 401: return "Unauthorized";
                case 403: return "Forbidden";
                case 404: return "Not Found";
                case 416: return "Requested Range Not Satisfiable";
                // Unlisted statuses get "OK" below 400 and "Error" from 400 up instead of their
                // standard reason phrase. For example, 201 goes out as "201 OK" and 500 as "500
                // Error".
                default: return status < 400 ? "OK" : "Error";
            }
        }
    }
}
