/*
 * Builds and reads RS256-signed JSON Web Tokens in the three-part header.payload.signature form.
 * Build serializes a fixed header (typ, alg and the kid given to the constructor) and the caller's
 * payload, signs the two joined parts and appends the signature. On the reading side,
 * ValidateHeaderAndGetKid checks only the header and returns its kid. ParseAndValidate verifies
 * the signature against a JsonWebKey's modulus and exponent and returns the payload claims,
 * converting chosen claims to the types the caller asks for. Parse never reads the header, so the
 * alg check happens only in ValidateHeaderAndGetKid.
 */
namespace TorsaNor.ScormContentPlayer.Logic {
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.Text;
    using Logging;
    using TorsaNor.ScormContentPlayer.Logic.Utilities;
    using TorsaNor.ScormContentPlayer.Util;
    using TorsaNor.ScormContentPlayer.Util.Exceptions;
    using TorsaNor.ScormContentPlayer.Logic.Json;
    using TorsaNor.ScormContentPlayer.Util.Encryption;
    using static TorsaNor.ScormContentPlayer.Logic.Lti.AssignmentAndGradesCommon;

    /// <summary>
    /// Encodes a JWT based on the rs-256 signing algorithm
    /// </summary>
    public class JwtRS256Token
    {
        /// <summary>
        /// Used only when a claim fails type conversion in Parse, to log the failure at debug level
        /// before it is rethrown.
        /// </summary>
        private static readonly ILogger logger = LoggingFacade.GetLogger(typeof(JwtRS256Token));

        // JWT well known claims
        private const string SIGNING_ALGORITHM = "alg";
        private const string TYPE = "typ";
        private const string KEY_ID = "kid";

        // Certain standard header claim parameters
        private const string EXPECTED_SIGNING_ALGORITHM = "RS256";
        private const string EXPECTED_TYPE = "JWT";

        // The expected KID claim in the JWT header
        private string kid; 

        /// <summary>
        /// Class for decode and validating RS-256 encoded JWTs.
        /// (Currently only decodes and validates tokens with headers and claims used in LTI 1.3)
        /// </summary>
        public JwtRS256Token(string kid)
        {
            // The stored value becomes the kid header of every token Build produces; the static
            // parsing methods never read it.
            this.kid = kid;
        }

        /// <summary>
        /// The signing input is exactly the two encoded parts joined by a period, which is also
        /// what Parse rebuilds from an incoming token, so the header and payload must not change
        /// after signing; secret is the signing key handed to PKCUtility.Sign.
        /// </summary>
        public string Build(IDictionary<String,object> payload, string secret)
	    {
            // Encode information for header
            IDictionary<String, String> header = new Dictionary<String, String>();
            header.Add(TYPE, EXPECTED_TYPE);
            header.Add(SIGNING_ALGORITHM, EXPECTED_SIGNING_ALGORITHM);
            header.Add(KEY_ID, this.kid);
            String encodedHeader = HttpUtilities.Base64UrlEncode(Encoding.UTF8.GetBytes(JsonConverterHelper.DefaultInstance.SerializeToJSON(header)));
            String encodedPayload = HttpUtilities.Base64UrlEncode(Encoding.UTF8.GetBytes(JsonConverterHelper.DefaultInstance.SerializeToJSON(payload)));
            String signString = encodedHeader + "." + encodedPayload;
            var utility = new PKCUtility(PKCAlgorithm.RSA_SHA256);
            String signature = utility.Sign(signString, secret);
            
            // Sign's output is decoded here as standard Base64 into raw bytes and then re-encoded
            // with the URL-safe alphabet, so the signature part is encoded the same way as the
            // other two.
            return encodedHeader + "." + encodedPayload + "." + HttpUtilities.Base64UrlEncode(HttpUtil.Base64DecodeToBytes(signature));
        }

        public static IDictionary<string, object> ParseAndValidate(string token, JsonWebKey jwk, IDictionary<string, Type> types)
        {
            // Always verifies the signature; the types map is passed through unchanged for claim
            // conversion.
            return Parse(token, jwk, true, types);
        }

        #region Methods to decode and verify RS-256 JWTs
        /// <summary>
        /// Returns a Dictionary representing the JWT.
        /// </summary>
        /// <param name="token">the encoded token</param>
        /// <param name="validate">whether or not the token should be verified</param>
        /// <param name="types">a map of claim and their expected type</param>
        /// <returns>a Dictionary of the body of the JWT</returns>
        protected static IDictionary<string, object> Parse(string token, JsonWebKey jwk, bool validate, IDictionary<string, Type> types)
        {
            var tokenParts = token.Split('.');
            // An empty or malformed string gives some other part count, for example "a.b" gives
            // two, and is rejected before any decoding.
            if (tokenParts.Length != 3)
            {
                throw new ArgumentException("Token must contain 3 sections separated by periods.", "token");
            }

            if (validate)
            {
                // The signed input is rebuilt from the token's own first two parts rather than
                // re-serialized, so verification sees exactly the bytes the issuer signed.
                var encodedHeaderAndBody = tokenParts[0] + "." + tokenParts[1];
                // Get the hex-encoded public key from the JWK
                var modulo = HttpUtilities.Base64UrlDecodeToBytes(jwk.N);
                // N and E come Base64Url-encoded in the JWK, while Verify takes hex strings, so
                // each is decoded to bytes and then hex-encoded.
                var n = EncryptUtils.ConvertDataToHexString(modulo);
                var exponent = HttpUtilities.Base64UrlDecodeToBytes(jwk.E);
                var e = EncryptUtils.ConvertDataToHexString(exponent);

                // Verify token
                PKCUtility utility = new PKCUtility(PKCAlgorithm.RSA_SHA256);
                // The third part is passed still Base64Url-encoded.
                bool verified = utility.Verify(encodedHeaderAndBody, tokenParts[2], n, e);

                if (!verified)
                {
                    throw new ValidationException("Could not verify signed JWT with provided public key");
                }
            }

            // Parse the body of the token (disregard the header)
            var encodedBody = tokenParts[1];
            IDictionary<String, object> associations = new Dictionary<String, object>();
            // The body is Base64Url-decoded, read as UTF-8 and deserialized to a map; each key is
            // then cast to string, so every claim name must be a string.
            var payload = JsonConverterHelper.DefaultInstance.DeserializeJSONToMap(Encoding.UTF8.GetString(HttpUtilities.Base64UrlDecodeToBytes(encodedBody)));
            foreach (object key in payload.Keys)
            {
                var claimName = (String)key;
                var claimValue = payload[key];

                // When types is null or has no entry for a claim, the raw value is kept; an entry
                // naming any type other than IList, IDictionary or GradingClaim also leaves the
                // value unchanged.
                if (types != null && types.ContainsKey(claimName))
                {
                    try
                    {
                        if (types[claimName].Equals(typeof(IList)))
                        {
                            var verifiedList = JsonConverterHelper.DefaultInstance.DeserializeJSONMapList<Object>(claimValue, typeof(Object));
                            claimValue = verifiedList;
                        }
                        else if (types[claimName].Equals(typeof(IDictionary)))
                        {
                            // Round-trips through JSON so a nested object, whatever shape the
                            // deserializer gave it, becomes a fresh map.
                            var json = JsonConverterHelper.DefaultInstance.SerializeToJSON(claimValue);
                            var verifiedMap = JsonConverterHelper.DefaultInstance.DeserializeJSONToMap(json);
                            claimValue = verifiedMap;
                        }
                        else if (types[claimName].Equals(typeof(GradingClaim)))
                        {
                            var json = JsonConverterHelper.DefaultInstance.SerializeToJSON(claimValue);
                            var gradingClaim = (GradingClaim)JsonConverterHelper.DefaultInstance.DeserializeJSON(json, typeof(GradingClaim));
                            claimValue = gradingClaim;
                        }
                    }
                    catch (Exception e)
                    {
                        String actualType = claimValue == null ? null : claimValue.GetType().ToString();
                        // Argument {3}, the runtime type, appears first; for example, a string
                        // claim named scope that is expected as IList gives "Failed to deserialize
                        // (System.String)scope of 'x' as System.Collections.IList".
                        var message = string.Format("Failed to deserialize ({3}){0} of '{1}' as {2}", claimName, claimValue, types[claimName], actualType);
                        logger.Debug(message, e);
                        throw new ArgumentException(message, e);
                    }
                }
                associations.Add(claimName, claimValue);
            }

            return associations;
        }
        #endregion

        /// <summary>
        /// Decodes only the first part and requires kid and alg, with alg equal to RS256; no
        /// signature is checked here, so the returned kid is unverified until the token passes
        /// ParseAndValidate.
        /// </summary>
        public static string ValidateHeaderAndGetKid(string token)
        {
            var tokenParts = token.Split('.');
            if (tokenParts.Length != 3)
            {
                throw new ArgumentException("Token must contain 3 sections separated by periods.", "token");
            }

            // Validate just the header
            var encodedHeader = tokenParts[0];
            IDictionary header = JsonConverterHelper.DefaultInstance.DeserializeJSONToMap(Encoding.UTF8.GetString(HttpUtilities.Base64UrlDecodeToBytes(encodedHeader)));
            if (!header.Contains(KEY_ID))
            {
                throw new ArgumentException(string.Format("JWT header was expected to contain the property '{0}', but did not.", KEY_ID));
            }
            if (!header.Contains(SIGNING_ALGORITHM))
            {
                throw new ArgumentException(string.Format("JWT header was expected to contain the property '{0}', but did not.", SIGNING_ALGORITHM));
            }
            // When the stored value is a string, Equals compares case-sensitively, so "rs256" is
            // rejected.
            if (!header[SIGNING_ALGORITHM].Equals(EXPECTED_SIGNING_ALGORITHM))
            {
                throw new ArgumentException(string.Format("JWT header was expected to contain the property 'alg' set to '{0}', but it was set to '{1}'.", EXPECTED_SIGNING_ALGORITHM, header[SIGNING_ALGORITHM]));
            }

            return header[KEY_ID].ToString();
        }
    }
}
