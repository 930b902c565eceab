using System;
using System.Text;

namespace TorsaNor.ScormContentPlayer.Logic
{
    public static class HeaderAuthentication
    {
        private static readonly String basicPrefix = "basic ";
        private static readonly String bearerPrefix = "bearer ";
        private static readonly String oauth1Prefix = "oauth ";

        public static String[] ParseHeader( String authHeader )
        {
            return ParseHeader( authHeader, false );
        }

        /// <summary>
        /// As ParseHeader(authHeader, allowBearer), with the user name of a key and secret pair
        /// lowercased when lowerUsername is set. Bearer tokens are allowed unless turned off: the
        /// API's caller (ApiCallHooks) takes a single part as its token.
        /// </summary>
        public static String[] ParseHeader( String authHeader, bool allowBearer = true, bool lowerUsername = false )
        {
            String[] parts = ParseHeader( authHeader, allowBearer );
            if (lowerUsername && parts.Length == 2 && parts[0] != null)
            {
                parts[0] = parts[0].ToLowerInvariant();
            }
            return parts;
        }

        public static String[] ParseHeader( String authHeader, bool allowBearer )
        {
            if (String.IsNullOrEmpty(authHeader))
            {
                throw new ArgumentNullException("Unable to process null or missing authentication header");
            }

            // A header no longer than "basic " cannot hold any credentials for any scheme, so it
            // is rejected before matching.
            if (authHeader.Length <= basicPrefix.Length)
            {
                throw new ArgumentException("Unable to process null or missing authentication header");
            }

            // Matching uses a lowercased copy, so the scheme name is case-insensitive, while
            // substrings are cut from the original to keep credentials and tokens unchanged. The
            // prefixes are the same length in both strings because only single characters are
            // replaced.
            String authHeaderComp = authHeader.ToLowerInvariant().Replace("+", " ");

            //Basic auth has some kind of <Prefix><User>:<Password> pattern in the auth header's value, so split it up
            if (authHeaderComp.StartsWith(basicPrefix))
            {
                String authString = authHeader.Substring(basicPrefix.Length);
                String[] credentials = new String[0];
                try
                {
                    // Only the first colon separates user from password; any later colon stays
                    // part of the password.
                    credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authString)).Split(new char[]{':'}, 2);
                }
                catch ( Exception e )
                {
                    throw new ArgumentException("Malformed authentication header, error encoding auth header.", e);
                }

                if (credentials.Length != 2)
                {
                    throw new ArgumentException("Malformed authentication header, unexpected length of " + credentials.Length);
                }

                return credentials;
            }
            //Bearer auth has a single token in the value, 
            else if ( allowBearer && authHeaderComp.StartsWith( bearerPrefix ) )
            {
                String token = authHeader.Substring( bearerPrefix.Length );
                return new String[]{ token };
            }
            //Oauth 1.0 auth has several comma delimited key=value pairs to split
            else if ( authHeaderComp.StartsWith( oauth1Prefix) )
            {
                String oAuthStr = authHeader.Substring(oauth1Prefix.Length);
                // Pairs are split on commas only; keys, values and whitespace are left to the
                // caller.
                return oAuthStr.Split(new char[] {','});
            }
            else
            {
                throw new ArgumentException("Given authentication header did not start with expected 'Basic' scheme." + ( allowBearer ? " Or the 'Bearer' scheme." : "" ));
            }
        }
    }
}
