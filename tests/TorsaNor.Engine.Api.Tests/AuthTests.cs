/*
 * Checks how the API answers requests whose Basic credentials are missing or wrong, sending each
 * through ApiHost.Send with no body. A v1 ping must get 401 with a bare Basic challenge when no
 * credentials are sent.
 */
using Xunit;

namespace TorsaNor.Engine.Api.Tests
{
    /// <summary>v1 checks Basic credentials in the modules' Before filter; v2 in ApiCallHooks.Before.</summary>
    public class AuthTests
    {
        [ApiFact("TorsaNor.Engine.api.module.PingModule")]
        public void V1WithoutCredentialsIsUnauthorizedWithABasicChallenge()
        {
            var reply = ApiHost.Send("GET", "/api/v1/default/ping");

            Assert.Equal(401, reply.Status);
            Assert.Equal("Basic", reply.Headers["WWW-Authenticate"]);
        }

        [ApiFact("TorsaNor.Engine.api.module.PingModule")]
        public void V1WithWrongCredentialsIsForbidden()
        {
            var reply = ApiHost.Send("GET", "/api/v1/default/ping", authorization: ApiHost.Basic("nobody", "wrong"));

            // Credentials that are sent but unknown give 403, not another 401 challenge.
            Assert.Equal(403, reply.Status);
        }

        [ApiFact("TorsaNor.Engine.api.v2.Modules.CourseModule")]
        public void V2WithoutCredentialsIsUnauthorized()
        {
            var reply = ApiHost.Send("GET", "/api/v2/courses");

            Assert.Equal(401, reply.Status);
        }
    }
}
