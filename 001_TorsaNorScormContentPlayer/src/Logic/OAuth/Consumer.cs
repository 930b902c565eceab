using System;

namespace TorsaNor.ScormContentPlayer.Logic.OAuth
{
    /// <summary>
    /// An OAuth 1.0 consumer: its callback, service provider, key and secret (or RSA public key
    /// certificate), and whether the consumer is known to this engine.
    /// </summary>
    [Serializable]
    public class Consumer : PropertyContainer
    {
        private Consumer() { }

        public Consumer(String callbackUrl, ServiceProvider serviceProvider, bool known, String consumerKey, String consumerSecret, String publicKey)
            : this(callbackUrl, serviceProvider, known, consumerKey, consumerSecret, publicKey, null)
        {
        }

        public Consumer(String callbackUrl, ServiceProvider serviceProvider, bool known, String consumerKey, String consumerSecret, String publicKey, String name)
        {
            CallbackUrl = callbackUrl;
            ServiceProvider = serviceProvider;
            Known = known;
            ConsumerKey = consumerKey;
            ConsumerSecret = consumerSecret;
            PublicKey = publicKey;
            Name = name;
        }

        public String CallbackUrl { get; set; }
        public ServiceProvider ServiceProvider { get; set; }
        public bool Known { get; set; }
        public String ConsumerKey { get; set; }
        public String ConsumerSecret { get; set; }
        public String PublicKey { get; set; }
        public String Name { get; set; }
    }
}
