/*
 * Turns a public RSA key string into JSON Web Key form and assembles the key set published for
 * checking RS256 tokens. JsonWebKeyFromString reads the key through PKCUtility, Base64Url-encodes
 * its exponent and modulus, and derives the kid from a SHA-256 thumbprint. GetJsonWebKeySet puts
 * the current key first and adds the previous key only until its expiry has passed. The
 * ToApiSchema overloads copy the result field by field into the API model types.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Utilities{
    using System;
    using TorsaNor.ScormContentPlayer.Logic.Utilities;
    using NodaTime;
    using TorsaNor.ScormContentPlayer.Util;
    using TorsaNor.Engine.api.util;
    using TorsaNor.ScormContentPlayer.Util.Encryption;
    using TorsaNor.Engine.api.v2.Models;
    using System.Text;
    using System.Collections.Generic;
    using System.Security.Cryptography;
    

    /// <summary>
    /// Helper class to translate the public key used for RS-256 JWT encryption into a JWKs object to expose through the JWT endpoint on the engine
    /// </summary>
    public class JwkRS256Key
    {
        public static JsonWebKey JsonWebKeyFromString(string keyToRead)
        {
            var jwk = new JsonWebKey();

            var RsaKeyParameters = PKCUtility.readPublicKey(keyToRead);
            string Exponent = PKCUtility.BigIntegerToBase64UrlEncodedString(RsaKeyParameters.Exponent);
            string Modulus = PKCUtility.BigIntegerToBase64UrlEncodedString(RsaKeyParameters.Modulus);

            // Use Strings above to construct a thumbprint as specified in section 3 of RFC7638
            var thumbprintAlphabetical = String.Format("{{\"e\":\"{0}\",\"kty\":\"{1}\",\"n\":\"{2}\"}}", Exponent, "RSA", Modulus);
            var shaChk = SHA256.Create();
            shaChk.ComputeHash(Encoding.ASCII.GetBytes(thumbprintAlphabetical));

            jwk.Alg = "RS256";
            jwk.E = Exponent;
            // The kid is the Base64Url form of SHA-256 over the thumbprint's UTF-8 bytes.
            jwk.Kid = HttpUtilities.Base64UrlEncode(shaChk.ComputeHash(Encoding.UTF8.GetBytes(thumbprintAlphabetical)));
            jwk.Kty = "RSA";
            jwk.N = Modulus;
            jwk.Use = "sig";

            return jwk;
        }

        public static JsonWebKeySet GetJsonWebKeySet(string PublicKey, string OldPublicKey, ZonedDateTime? OldKeyExpiry)
        {
            var jwks = new JsonWebKeySet();
            jwks.Keys = new List<JsonWebKey>();
            jwks.Keys.Add(JsonWebKeyFromString(PublicKey));

            // OldPublicKey is read only when an expiry is given; with no expiry the old key is
            // never published.
            if (OldKeyExpiry.HasValue)
            {
                var now = DateTime.UtcNow;
                var nowNode = SwaggerDateHelper.GetApiDateTimeFromLocal(now);
                // Both times are reduced to Unix milliseconds through ToInstant, so the time zone
                // attached to OldKeyExpiry does not affect the comparison.
                var nowMilli = nowNode.Value.ToInstant().ToUnixTimeMilliseconds();
                var oldKeyExpiryMilli = OldKeyExpiry.Value.ToInstant().ToUnixTimeMilliseconds();

                // If current time is less than the expiry date for the old key, add it to the JSON web keys returned
                if (nowMilli <= oldKeyExpiryMilli)
                {
                    // Equal milliseconds still count as unexpired, so the old key is included up
                    // to and including its expiry instant.
                    jwks.Keys.Add(JsonWebKeyFromString(OldPublicKey));
                }
            }

            return jwks;
        }

        public static JsonWebKeySetSchema ToApiSchema(JsonWebKeySet src)
        {
            var apiSchema = new JsonWebKeySetSchema();
            apiSchema.Keys = new List<JsonWebKeySetSchemaKeys>();
            // A null set, or a null or empty key list, yields a schema whose Keys is an empty list
            // rather than null.
            if (src != null && src.Keys != null && src.Keys.Count > 0)
            {
                foreach (var jwk in src.Keys)
                {
                    apiSchema.Keys.Add(ToApiSchema(jwk));
                }
            }

            return apiSchema;
        }

        public static JsonWebKeySetSchemaKeys ToApiSchema(JsonWebKey src)
        {
            // src must not be null; each property is copied as it is, nulls included.
            var apiSchema = new JsonWebKeySetSchemaKeys();
            apiSchema.Alg = src.Alg;
            apiSchema.E = src.E;
            apiSchema.Kid = src.Kid;
            apiSchema.Kty = src.Kty;
            apiSchema.N = src.N;
            apiSchema.Use = src.Use;

            return apiSchema;
        }
        
    }

    /// <summary>
    /// Keys are kept in publishing order, and GetJsonWebKeySet always puts the current key at index
    /// 0.
    /// </summary>
    public class JsonWebKeySet
    {
        public System.Collections.Generic.List<JsonWebKey> Keys { get; set; }
    }

    public class JsonWebKey
    { 
        public string Alg { get; set; }
        /// <summary>
        /// E and N hold the Base64Url-encoded exponent and modulus, which JwtRS256Token.Parse
        /// decodes back to bytes before verifying.
        /// </summary>
        public string E { get; set; }
        public string Kid { get; set; }
        public string Kty { get; set; }
        public string N { get; set; }
        public string Use { get; set; }
    }
}
