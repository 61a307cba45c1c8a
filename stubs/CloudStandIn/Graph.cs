// Stand-in for Microsoft Entra ID (the OAuth 2.0 token endpoint on login.microsoftonline.com) and the
// Microsoft Graph sendMail request, which this machine cannot reach. Tokens are issued to any client
// (client credentials grant) and remembered; sendMail takes only those tokens and keeps each message,
// as the JSON it was posted as, in the mail drop folder (StateDir/mail/graph-*.json).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudStandIn
{
    public static class Graph
    {
        /// <summary>Issued access tokens and the tenant/client each was issued to.</summary>
        static readonly ConcurrentDictionary<string, string> Tokens = new ConcurrentDictionary<string, string>();

        static readonly Regex TokenPath = new Regex( "^/([^/]+)/oauth2/v2.0/token$" );
        static readonly Regex SendMailPath = new Regex( "^/v1.0/users/([^/]+)/(microsoft.graph.)?sendMail$" );

        public static Response Handle( Request req )
        {
            if( req.Host == "login.microsoftonline.com" )
            {
                Match token = TokenPath.Match( req.Path );
                if( req.Method == "POST" && token.Success )
                {
                    return IssueToken( token.Groups[ 1 ].Value, Request.ParseForm( req.BodyText ) );
                }
                // Instance discovery and metadata: unknown here, so MSAL uses the metadata it has built in.
                return Response.Json( 404, new JObject() );
            }
            if( req.Host == "graph.microsoft.com" )
            {
                Match send = SendMailPath.Match( req.Path );
                if( req.Method == "POST" && send.Success )
                {
                    return SendMail( req, send.Groups[ 1 ].Value );
                }
                return GraphError( 400, "BadRequest", "Resource not found for the segment '" + req.Path + "'." );
            }
            return null;
        }

        static Response IssueToken( string tenant, System.Collections.Generic.Dictionary<string, string> form )
        {
            form.TryGetValue( "grant_type", out string grant );
            form.TryGetValue( "client_id", out string client );
            form.TryGetValue( "scope", out string scope );
            // Any client that sends a client_id and a scope gets a token; no client secret,
            // certificate assertion or tenant is checked, unlike Entra ID.
            if( grant != "client_credentials" || string.IsNullOrEmpty( client ) || string.IsNullOrEmpty( scope ) )
            {
                return Response.Json( 400, new JObject
                {
                    [ "error" ] = "invalid_request",
                    [ "error_description" ] = "client_credentials with client_id and scope expected"
                } );
            }
            string accessToken = "entra-" + Guid.NewGuid().ToString( "N" );
            Tokens[ accessToken ] = tenant + "/" + client;
            return Response.Json( 200, new JObject
            {
                [ "token_type" ] = "Bearer",
                [ "expires_in" ] = 3599,
                [ "ext_expires_in" ] = 3599,
                [ "access_token" ] = accessToken
            } );
        }

        static Response SendMail( Request req, string user )
        {
            string auth = req.Header( "Authorization" ) ?? "";
            // Any token issued here is accepted whatever its tenant, client or scope, and it never
            // expires despite the expires_in it was issued with.
            if( !auth.StartsWith( "Bearer " ) || !Tokens.ContainsKey( auth.Substring( 7 ) ) )
            {
                return GraphError( 401, "InvalidAuthenticationToken", "Access token is empty or not one issued here." );
            }
            JObject body = req.Json();
            if( !( body[ "message" ] is JObject message ) )
            {
                return GraphError( 400, "ErrorInvalidRequest", "The message is missing." );
            }
            // Only a non-empty toRecipients list is checked; the addresses themselves are not
            // validated as Graph does.
            if( !( message[ "toRecipients" ] is JArray to ) || to.Count == 0 )
            {
                return GraphError( 400, "ErrorInvalidRecipients", "At least one recipient isn't valid." );
            }

            string drop = Path.Combine( Server.StateDir, "mail" );
            Directory.CreateDirectory( drop );
            body[ "user" ] = user;
            File.WriteAllText( Path.Combine( drop, "graph-" + DateTime.UtcNow.ToString( "yyyyMMddHHmmssfff" ) + "-" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) + ".json" ),
                body.ToString( Formatting.Indented ) );
            return Response.Empty( 202 );
        }

        static Response GraphError( int status, string code, string text ) =>
            Response.Json( status, new JObject { [ "error" ] = new JObject { [ "code" ] = code, [ "message" ] = text } } );
    }
}
