// Stand-in for the Gmail API's users.messages.send request, which this machine cannot reach. It takes the
// bearer tokens of the Google token stand-in (GoogleAuth), decodes the message's "raw" field (base64url without
// padding) and keeps the RFC 2822 text in the mail drop folder (StateDir/mail/gmail-<id>.eml).
using System;
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace CloudStandIn
{
    public static class Gmail
    {
        static readonly Regex SendPath = new Regex( "^/gmail/v1/users/([^/]+)/messages/send$" );
        static readonly Regex Base64Url = new Regex( "^[A-Za-z0-9_-]*$" );

        public static Response Handle( Request req )
        {
            Match send = SendPath.Match( req.Path );
            if( !( req.Host == "gmail.googleapis.com" || req.Host == "www.googleapis.com" ) || !send.Success )
            {
                return null;
            }
            if( req.Method != "POST" )
            {
                return GoogleAuth.Error( 405, "methodNotAllowed", "Only POST is served on " + req.Path );
            }
            if( !GoogleAuth.Authorized( req ) )
            {
                return GoogleAuth.Error( 401, "authError", "Invalid Credentials" );
            }

            string raw = (string)req.Json()[ "raw" ];
            if( string.IsNullOrEmpty( raw ) )
            {
                return GoogleAuth.Error( 400, "invalidArgument", "Recipient address required" );
            }
            // URL-safe base64 without padding: '-' and '_' stand for '+' and '/', and no '=' follows.
            if( !Base64Url.IsMatch( raw ) || raw.Length % 4 == 1 )
            {
                return GoogleAuth.Error( 400, "invalidArgument", "Invalid value for ByteString: " + raw.Substring( 0, Math.Min( 20, raw.Length ) ) );
            }
            string b64 = raw.Replace( '-', '+' ).Replace( '_', '/' );
            byte[] message = Convert.FromBase64String( b64.PadRight( ( b64.Length + 3 ) / 4 * 4, '=' ) );

            string id = DateTime.UtcNow.Ticks.ToString( "x" ) + Guid.NewGuid().ToString( "N" ).Substring( 0, 4 );
            string drop = Path.Combine( Server.StateDir, "mail" );
            Directory.CreateDirectory( drop );
            File.WriteAllBytes( Path.Combine( drop, "gmail-" + id + ".eml" ), message );
            return Response.Json( 200, new JObject { [ "id" ] = id, [ "threadId" ] = id, [ "labelIds" ] = new JArray( "SENT" ) } );
        }
    }
}
