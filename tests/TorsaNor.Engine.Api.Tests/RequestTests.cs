using Xunit;

namespace TorsaNor.Engine.Api.Tests
{
    public class RequestTests
    {
        /// <summary>The project's OverrideBodyDeserializer refuses unknown members; ErrorHandler answers 400.</summary>
        [ApiFact("TorsaNor.Engine.api.v2.Modules.ContentConnectorsModule")]
        public void BodyWithAnUnknownMemberIsABadRequest()
        {
            // No authorization is sent. The refusal comes from the body's unknown member alone.
            var reply = ApiHost.Send("POST", "/api/v2/contentConnectors", "{\"noSuchMember\": 1}", "application/json");

            Assert.Equal(400, reply.Status);
            // The error body names the member, so the refusal can be traced to it.
            Assert.Contains("noSuchMember", reply.Body);
        }

        [ApiFact("TorsaNor.Engine.api.module.PingModule")]
        public void UnknownApiPathIsNotFound()
        {
            var reply = ApiHost.Send("GET", "/api/v2/noSuchResource");

            Assert.Equal(404, reply.Status);
        }
    }
}
