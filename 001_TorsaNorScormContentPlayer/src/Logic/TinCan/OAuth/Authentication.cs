using TorsaNor.ScormContentPlayer.Logic.OAuth;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.OAuth
{
    /// <summary>
    /// What a request to the LRS authenticated with: the OAuth credentials (an accessor) of a
    /// signed request, or the raw Authorization header (e.g. Basic) when it was not OAuth-signed.
    /// </summary>
    public class Authentication
    {
        public string AuthorizationHeader { get; set; }

        public Accessor OAuthCredentials { get; set; }
    }
}
