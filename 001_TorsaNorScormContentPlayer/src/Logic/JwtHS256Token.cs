/*
 * Builds and reads compact JSON Web Tokens signed with HMAC-SHA256: a header, a payload and a
 * signature, each Base64Url-encoded and joined by periods. Build serializes a fixed header (typ
 * JWT, alg HS256) and the caller's payload, signs the text 'header.payload' with the secret and
 * appends the signature. Parse splits the text and checks the header against the same fixed
 * values. It checks the signature only when asked, then decodes the payload into a dictionary and
 * converts chosen keys to requested types. The header table and the JSON converter are static, set
 * once in the static constructor and shared by all calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NodaTime;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic
{
    public class JwtHS256Token
    {
        private readonly static JsonConverter jsonConverter;
        private readonly static IDictionary<string, string> headerValues;
        private readonly static ILogger logger = LoggingFacade.GetLogger(typeof (JwtHS256Token));
        static JwtHS256Token()
        {
            // The table is filled once here and is only read afterwards, by Build when writing a
            // token and by ValidateHeader when checking one.
            headerValues = new Dictionary<string, string>();
            headerValues.Add("typ", "JWT");
            headerValues.Add("alg", "HS256");

            jsonConverter = JsonConverterHelper.DefaultInstance;
        }

        public static string Build(IDictionary<string,object> payload, Byte[] secret)
        {
            IDictionary<string, string> header = new Dictionary<string, string>();
            // The shared table is copied into a local dictionary, and only that copy is passed to
            // the serializer.
            foreach (string key in headerValues.Keys)
            {
                header.Add(key, headerValues[key]);
            }

            string headerStr = HttpUtilities.Base64UrlEncode(Encoding.UTF8.GetBytes(jsonConverter.SerializeToJSON(header)));
            string payloadStr = HttpUtilities.Base64UrlEncode(Encoding.UTF8.GetBytes(jsonConverter.SerializeToJSON(payload)));
            // The signature covers the encoded text exactly as it is sent, so Parse can recompute
            // it from the first two parts without re-encoding them.
            Byte[] signature = EncryptUtils.HmacSha256(secret, Encoding.UTF8.GetBytes(headerStr + "." + payloadStr));
            return headerStr + "." + payloadStr + "." + HttpUtilities.Base64UrlEncode(signature);
        }

        public static IDictionary<string, object> ParseAndValidate(string token, Byte[] secret)
        {
            return ParseAndValidate(token, secret, null);
        }

        public static IDictionary<string, object> ParseAndValidate(string token, Byte[] secret, IDictionary<string, Type> types)
        {
            return Parse(token, secret, true, types);
        }

        protected static IDictionary<string, object> Parse(string token, Byte[] secret, bool validate, IDictionary<string, Type> types)
        {
            // A missing or extra period fails here, e.g. 'a.b' gives two parts and 'a.b.c.d' gives
            // four.
            string[] parts = token.Split('.');
            if (parts.Length != 3)
            {
                throw new ArgumentException("Token must contain 3 sections separated by periods.", "token");
            }

            string header = parts[0];
            // The header is checked even when validate is false, so a wrong alg or typ is rejected
            // on every path.
            ValidateHeader(header);

            string payload = parts[1];
            if (validate)
            {
                // Without validation the secret is never used, which is why ApiToken can pass
                // null.
                if (secret == null)
                {
                    throw new ArgumentNullException("secret", "secret is required when validating");
                }
                Byte[] sig = HttpUtilities.Base64UrlDecodeToBytes(parts[2]);
                Byte[] signature = EncryptUtils.HmacSha256(secret, Encoding.UTF8.GetBytes(header + "." + payload));

                // The length test comes first, so the loop below never reads past the end of sig.
                if (signature.Length != sig.Length)
                {
                    throw new ArgumentException("Invalid Signature", "token");
                }
                // Every byte is compared, so the time taken does not depend on how many leading
                // bytes match.
                int diff = 0;
                for (int i = 0; i < signature.Length; i++)
                {
                    diff |= signature[i] ^ sig[i];
                }
                if (diff != 0)
                {
                    throw new ArgumentException("Invalid Signature", "token");
                }
            }

            IDictionary<string, object> decodedPayload = new Dictionary<string, object>();
            IDictionary jsonPayload = jsonConverter.DeserializeJSONToMap(Encoding.UTF8.GetString(HttpUtilities.Base64UrlDecodeToBytes(payload)));
            foreach (object key in jsonPayload.Keys){
                string keyString = (string)key;
                object value = jsonPayload[key];
                // Only keys named in types are converted; when types is null, every value stays as
                // the JSON reader returned it.
                if (types != null && types.ContainsKey(keyString))
                {
                    try
                    {
                        if (types[keyString].Equals(typeof(ZonedDateTime?)))
                        {
                            //If the type is nullable zoneddatetime we do not try the conversion as that will fail
                            value = SwaggerDateHelper.GetApiDateTime((string)value);
                        }
                        else
                        {
                            // The value is serialized back to JSON text and deserialized again as
                            // the requested type.
                            value = jsonConverter.DeserializeJSON(jsonConverter.SerializeToJSON(value), types[keyString]);
                        }

                    }
                    catch (Exception e)
                    {
                        Type valueType = value == null ? null : value.GetType();
                        // {3} is the runtime type, so a message reads like '(System.String)exp of
                        // 'abc' as System.Int64'; value still holds the unconverted input because
                        // the assignment did not complete.
                        string msg = string.Format("Failed to deserialize ({3}){0} of '{1}' as {2}",
                                                   keyString, value, types[keyString], valueType);
                        logger.Debug(msg, e);
                        throw new ArgumentException(msg, e);
                    }
                }
                // Keys come from a dictionary, so Add never meets a duplicate.
                decodedPayload.Add(keyString, value);
            }

            return decodedPayload;

        }

        private static void ValidateHeader(string encodedHeader)
        {
            IDictionary decodedHeader = jsonConverter.DeserializeJSONToMap(Encoding.UTF8.GetString(HttpUtilities.Base64UrlDecodeToBytes(encodedHeader)));
            // Each expected entry must be present with an equal value, and extra header entries
            // are allowed; a non-string value such as a number fails the Equals test.
            foreach (string key in headerValues.Keys)
            {
                if (!decodedHeader.Contains(key))
                {
                    throw new ArgumentException(String.Format("JWT header was expected to contain the property '{0}', but did not.", key));
                }
                if (!headerValues[key].Equals(decodedHeader[key]))
                {
                    throw new ArgumentException(String.Format("JWT header was expected to contain the property '{0}' set to '{1}', but it was set to '{2}'.", key, headerValues[key], decodedHeader[key]));
                }
            }
        }
    }
}
