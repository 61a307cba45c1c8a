// Stand-in for the Google OAuth 2.0 token service (service-account sign-in), which this machine cannot reach.
// It answers the token request of a service account's signed JWT with a new bearer token, and lets the other
// Google handlers check the bearer tokens it gave out. The JWT's signature is not checked.
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;

namespace CloudStandIn
{
    public static class GoogleAuth
    {
        static readonly HashSet<string> s_tokens = new HashSet<string>();

        public static Response Handle( Request req )
        {
            if( req.Method != "POST" || req.Path != "/token" ||
                    !( req.Host == "127.0.0.1" || req.Host == "localhost" || req.Host == "oauth2.googleapis.com" ) )
            {
                return null;
            }

            var form = Request.ParseForm( req.BodyText );
            if( !form.TryGetValue( "grant_type", out string grant ) || grant != "urn:ietf:params:oauth:grant-type:jwt-bearer" )
            {
                return Response.Json( 400, new JObject { [ "error" ] = "unsupported_grant_type" } );
            }

            // The assertion is header.payload.signature; the payload must name the service account (iss).
            string[] jwt = ( form.TryGetValue( "assertion", out string a ) ? a : "" ).Split( '.' );
            JObject claims = null;
            try
            {
                string payload = jwt[ 1 ].Replace( '-', '+' ).Replace( '_', '/' );
                claims = JObject.Parse( Encoding.UTF8.GetString( Convert.FromBase64String( payload.PadRight( ( payload.Length + 3 ) / 4 * 4, '=' ) ) ) );
            }
            catch( Exception )
            {
            }
            if( jwt.Length != 3 || claims?[ "iss" ] == null )
            {
                return Response.Json( 400, new JObject { [ "error" ] = "invalid_grant", [ "error_description" ] = "Invalid JWT" } );
            }

            string token = "ya29.standin-" + Guid.NewGuid().ToString( "N" );
            lock( s_tokens )
            {
                s_tokens.Add( token );
            }
            return Response.Json( 200, new JObject { [ "access_token" ] = token, [ "expires_in" ] = 3600, [ "token_type" ] = "Bearer" } );
        }

        /// <summary>True when the request carries a bearer token that Handle gave out.</summary>
        public static bool Authorized( Request req )
        {
            string auth = req.Header( "Authorization" ) ?? "";
            lock( s_tokens )
            {
                return auth.StartsWith( "Bearer " ) && s_tokens.Contains( auth.Substring( 7 ) );
            }
        }

        /// <summary>An error in the shape Google's APIs answer with.</summary>
        public static Response Error( int code, string reason, string message )
        {
            return Response.Json( code, new JObject { [ "error" ] = new JObject {
                [ "code" ] = code, [ "message" ] = message,
                [ "errors" ] = new JArray( new JObject { [ "domain" ] = "global", [ "reason" ] = reason, [ "message" ] = message } ) } } );
        }
    }
}
