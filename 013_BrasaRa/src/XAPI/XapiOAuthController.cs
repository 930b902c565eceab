/*
 * Issues OAuth2 tokens at xapi/token, from GET query values or POST form fields. The credentials
 * are tried for the Xapi service first and, if that throws, for LinkedInLearning.
 */
using System;
using System.Web;
using System.Web.Http;
using Microsoft.Web.Http;
using BrasaRa.DataObjects.OAuth2;

namespace BrasaRa.XAPI
{
  [ApiVersion("1.0")]
  public class XapiOAuthController : ApiController
  {
    [HttpGet]
    [Route("xapi/token")]
    public TokenData Token(Guid client_id, Guid client_secret)
    {
      try
      {
        return OAuth2.Token(client_id, client_secret, ServiceTypes.Xapi);
      }
      catch
      {
        // Any exception from the first attempt falls through to this one, not only a credential
        // mismatch; an exception here propagates.
        return OAuth2.Token(client_id, client_secret, ServiceTypes.LinkedInLearning);
      }
    }

    [HttpPost]
    [Route("xapi/token")]
    public TokenData Token()
    {

      var httpBody = HttpContext.Current.Request.Form;
      // Guid.Parse throws on a missing or malformed field.
      var client_id = Guid.Parse(httpBody["client_id"]);
      var client_secret = Guid.Parse(httpBody["client_secret"]);
      return Token(client_id, client_secret);
    }
  }
}
