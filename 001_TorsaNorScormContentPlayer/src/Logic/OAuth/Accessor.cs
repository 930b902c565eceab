/*
 * Holds an OAuth consumer and its token state: access and request tokens, token secret,
 * authorization flag and user login. It converts to and from JSON through one shared converter.
 * Deserialize rejects text that mentions a consumer key but yields an empty one.
 */
using System;

using TorsaNor.ScormContentPlayer.Logic.Json;


namespace TorsaNor.ScormContentPlayer.Logic.OAuth
{
    [Serializable]
    public class Accessor : PropertyContainer
    {
        private static readonly Logic.Json.JsonConverter Converter = new Logic.Json.JsonConverter();

        private Accessor() { }
        public Accessor(Consumer consumer)
        {
            OAuthConsumer = consumer;
        }

        public String AccessToken { get; set; }
        public String RequestToken { get; set; }
        public String TokenSecret { get; set; }
        public Consumer OAuthConsumer { get; set; }
        public bool Authorized { get; set; }
        public String UserLogin { get; set; }

        public static Accessor Deserialize(string serialized)
        {
            Accessor accessor = (Accessor)Converter.DeserializeJSON(serialized, typeof(Accessor));
            // The check ignores case. If the text contains "consumerkey" anywhere but the parsed
            // consumer's key is null or empty, the key was not mapped, so this throws rather than
            // returning a half-filled accessor.
            if (String.IsNullOrEmpty(accessor.OAuthConsumer.ConsumerKey) && serialized.ToLowerInvariant().Contains("consumerkey"))
            {
                throw new InvalidOperationException("Deserialization error, no consumer key deserialized from: " + serialized);
            }
            return accessor;
        }

        public String Serialize()
        {
            return Converter.SerializeToJSON(this);
        }
    }
}
