/*
 * Converts an engine JSON Web Key set into the plugin's schema type by copying each key's
 * algorithm, exponent, key id, key type, modulus and use fields into a new object, keeping the key
 * order.
 */
using System.Collections.Generic;
using TorsaNor.Engine.Plugins.Lti13Plugin.Models;
using TorsaNor.ScormContentPlayer.Logic.Utilities;

namespace TorsaNor.Engine.Plugins.ContentConnector.Lti13.src.Conversion {
    public class JwkRS256ConversionHelper {
        public static JsonWebKeySetSchema ToPluginSchema(JsonWebKeySet src) {
            JsonWebKeySetSchema ret = new JsonWebKeySetSchema();
            ret.Keys = new List<JsonWebKeySetSchemaKeys>();
            // A null set, null key list or empty list yields a schema with an empty, non-null Keys
            // list.
            if (src != null && src.Keys != null && src.Keys.Count > 0) {
                foreach (JsonWebKey incomingKey in src.Keys) {
                    ret.Keys.Add(ToPluginSchema(incomingKey));
                }
            }
            return ret;
        }

        public static JsonWebKeySetSchemaKeys ToPluginSchema(JsonWebKey src) {
            JsonWebKeySetSchemaKeys key = new JsonWebKeySetSchemaKeys();
            key.Alg = src.Alg;
            key.E = src.E;
            key.Kid = src.Kid;
            key.Kty = src.Kty;
            key.N = src.N;
            key.Use = src.Use;
            return key;
        }
    }
}
