/*
 * Builds, checks and sends OAuth 1.0 requests with the DevDefined OAuth library. Validate checks
 * an incoming message's signature against the secrets and public key held by an Accessor.
 * ReturnOauthParams and MakeOAuthRequest each build a consumer context and session from an
 * OAuthRequest's accessor, headers and form parameters. ReturnOauthParams parses the library's
 * request description into a dictionary, while MakeOAuthRequest sends the request and hands back
 * the response stream.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Web;

using DevDefined.OAuth.Consumer;
using DevDefined.OAuth.Framework;
using DevDefined.OAuth.Framework.Signing;

using SecurityProtocolType = System.Net.SecurityProtocolType;
using ServicePointManager = System.Net.ServicePointManager;
using WebException = System.Net.WebException;
using X509Certificate2 = System.Security.Cryptography.X509Certificates.X509Certificate2;

using TorsaNor.ScormContentPlayer.Logic.Logging;

using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Logic.OAuth
{

    public class OAuthUtil
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(OAuthUtil));

        public static string FormEncode(ICollection<KeyValuePairSupport<string, string>> list)
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePairSupport<string, string> parametersListPair in list)
            {
               // The ampersand goes only between pairs, so an empty list gives "". For example,
               // ("a b","1") and ("c","x&y") give "a+b=1&c=x%26y".
               if (sb.Length != 0)
                {
                    sb.Append("&");
                }
                sb.Append(HttpUtility.UrlEncode(parametersListPair.Key) + "=" + HttpUtility.UrlEncode(parametersListPair.Value));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Check that the signature on the provided message is valid, using the accessor given to determine the relevant signing information
        /// </summary>
        static public void Validate(Message msg, Logic.OAuth.Accessor accesor)
        {
            OAuthContextSigner signer = new OAuthContextSigner();
            OAuthContext context = msg.Context;
            SigningContext sctx = new SigningContext();

            // The consumer secret and token secret are the HMAC signing secrets. The token secret
            // is written onto the message's own context, so the caller's context is changed.
            sctx.ConsumerSecret = accesor.OAuthConsumer.ConsumerSecret;

            context.TokenSecret = accesor.TokenSecret;

            // Only RSA-SHA1 needs the consumer's public key, read from the ASCII bytes of its
            // certificate text. A certificate that fails to load becomes an
            // InvalidArgumentException naming the consumer key.
            if (context.SignatureMethod == "RSA-SHA1")
            {
                try
                {
                    X509Certificate2 publicKey = new X509Certificate2();

                    publicKey.Import(Encoding.ASCII.GetBytes(accesor.OAuthConsumer.PublicKey));

                    sctx.Algorithm = (System.Security.Cryptography.AsymmetricAlgorithm)publicKey.PublicKey.Key;
                }
                catch (System.Security.Cryptography.CryptographicException ex)
                {
                    throw new InvalidArgumentException("Specified oAuth consumer does not have a valid public key: " + context.ConsumerKey, ex);
                }
            }

            // Failure is reported only by exception, carrying the received signature and the
            // computed base string; returning normally means the signature matched.
            if (!signer.ValidateSignature(context, sctx))
            {
                throw new InvalidArgumentException("Invalid signature ( " + context.Signature + " ), base string was: " + sctx.SignatureBase);
            }

        }

        /// <summary>
        /// This method parses a given oauth request and returns all the OAuth parameters
        /// It basically does what the OAuth library should be doing internally
        /// </summary>
        static public IDictionary ReturnOauthParams(OAuthRequest request)
        {
            // The OAuth parameters are kept out of the Authorization header, so they appear in the
            // description body that is parsed below.
            IOAuthConsumerContext consumerContext =
                new OAuthConsumerContext
                {
                    ConsumerKey = request.Accessor.OAuthConsumer.ConsumerKey,
                    ConsumerSecret = request.Accessor.OAuthConsumer.ConsumerSecret,
                    SignatureMethod = "HMAC-SHA1" // oauth library doesn't support RSA-SHA1, but we don't need it to create the base string
                    , UseHeaderForOAuthParameters = false
                };

            IOAuthSession session = new OAuthSession(consumerContext)
                .WithHeaders(request.Headers)
                .WithFormParameters(request.Parameters);

            IConsumerRequest cr = session.Request().ForMethod(request.Method.ToUpperInvariant()).ForUrl(request.Url);

            String signatureBase = cr.GetRequestDescription().Body;

            return HttpUtil.ParseQueryString(signatureBase);
        }


        /// <summary>
        /// useAuthHeader chooses whether the OAuth parameters travel in the Authorization header or
        /// with the form parameters.
        /// </summary>
        static public HttpRequestBasicResponse MakeOAuthRequest(OAuthRequest request, bool useAuthHeader)
        {
            IOAuthConsumerContext consumerContext =
                new OAuthConsumerContext
                {
                    ConsumerKey = request.Accessor.OAuthConsumer.ConsumerKey,
                    ConsumerSecret = request.Accessor.OAuthConsumer.ConsumerSecret,
                    SignatureMethod = "HMAC-SHA1" // oauth library doesn't support RSA-SHA1, but we don't need it to create the base string
                    ,
                    UseHeaderForOAuthParameters = useAuthHeader
                };

            IOAuthSession session = new OAuthSession(consumerContext)
                .WithHeaders(request.Headers)
                .WithFormParameters(request.Parameters);

            IConsumerRequest conreq = session.Request().ForMethod(request.Method.ToUpperInvariant()).ForUrl(request.Url);

            // A body is attached as UTF-8, with a body hash only when IncludeBodyHash is set.
            // ContentTypeOverride replaces the content type only when it is non-empty.
            if (request.Body != null)
            {
                conreq = conreq.WithRawContent(request.Body, System.Text.Encoding.UTF8, request.IncludeBodyHash);

                if (!string.IsNullOrEmpty(request.ContentTypeOverride))
                {
                    conreq.Context.RawContentType = request.ContentTypeOverride;
                }
            }

            // TLS 1.1 and 1.2 are OR-ed into the process-wide setting, keeping protocols already
            // enabled, so later connections anywhere in the application domain are affected too.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            try
            {
                // The request description is built for this log line even when debug logging is
                // off.
                Logger.DebugFormat("MakeOAuthRequest url:{0} body:{1}", request.Url, conreq.GetRequestDescription().Body);
                HttpRequestBasicResponse basicResp = new HttpRequestResponse();

                System.Net.HttpWebResponse realResp = conreq.ToWebResponse();
                // The response stream is wrapped, not read, and is left open for the caller to
                // consume.
                basicResp.Body = new InputStream(realResp.GetResponseStream());
                basicResp.ContentType = realResp.ContentType;

                return basicResp;
            }
            catch (WebException ex)
            {
                // HttpWebResponse raises WebException for failed connections and non-success
                // statuses; it is rethrown as the exception HttpUtil builds with the request URI.
                throw HttpUtil.WrapWebExceptionWithDetails(ex, new Uri(request.Url));
            }
        }
    }
}
