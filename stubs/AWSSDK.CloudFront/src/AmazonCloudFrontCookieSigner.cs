// Stand-in for the package AWSSDK.CloudFront (no registry here serves it): only the signed-cookie members the engine calls.
// Builds a CloudFront custom policy, signs it with RSA-SHA1 using the PEM private key of the key pair, and returns
// the three cookies CloudFront reads, with CloudFront's URL-safe base64 (+ -> -, = -> _, / -> ~).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;

namespace Amazon.CloudFront
{
    public class CookiesForCustomPolicy
    {
        public KeyValuePair<string, string> Policy { get; set; }
        public KeyValuePair<string, string> KeyPairId { get; set; }
        public KeyValuePair<string, string> Signature { get; set; }
    }

    public static class AmazonCloudFrontCookieSigner
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// activeFrom == DateTime.MinValue and an empty ipRange leave those conditions out of the policy.
        /// </summary>
        public static CookiesForCustomPolicy GetCookiesForCustomPolicy(string resourceUrlOrPath, TextReader privateKey,
            string keyPairId, DateTime expiresOn, DateTime activeFrom, string ipRange)
        {
            StringBuilder condition = new StringBuilder();
            condition.Append("\"DateLessThan\":{\"AWS:EpochTime\":").Append(EpochSeconds(expiresOn)).Append("}");
            if (activeFrom != DateTime.MinValue)
            {
                condition.Append(",\"DateGreaterThan\":{\"AWS:EpochTime\":").Append(EpochSeconds(activeFrom)).Append("}");
            }
            if (!string.IsNullOrEmpty(ipRange))
            {
                condition.Append(",\"IpAddress\":{\"AWS:SourceIp\":\"").Append(ipRange).Append("\"}");
            }
            string policy = "{\"Statement\":[{\"Resource\":\"" + resourceUrlOrPath + "\",\"Condition\":{" + condition + "}}]}";
            byte[] policyBytes = Encoding.UTF8.GetBytes(policy);

            ISigner signer = SignerUtilities.GetSigner("SHA1withRSA");
            signer.Init(true, ReadPrivateKey(privateKey));
            signer.BlockUpdate(policyBytes, 0, policyBytes.Length);
            byte[] signature = signer.GenerateSignature();

            return new CookiesForCustomPolicy
            {
                Policy = new KeyValuePair<string, string>("CloudFront-Policy", UrlSafe(policyBytes)),
                KeyPairId = new KeyValuePair<string, string>("CloudFront-Key-Pair-Id", keyPairId),
                Signature = new KeyValuePair<string, string>("CloudFront-Signature", UrlSafe(signature))
            };
        }

        private static ICipherParameters ReadPrivateKey(TextReader privateKey)
        {
            using (privateKey)
            {
                object pem = new PemReader(privateKey).ReadObject();
                AsymmetricCipherKeyPair pair = pem as AsymmetricCipherKeyPair;
                if (pair != null)
                {
                    return pair.Private;
                }
                AsymmetricKeyParameter key = pem as AsymmetricKeyParameter;
                if (key != null && key.IsPrivate)
                {
                    return key;
                }
                throw new ArgumentException("The private key is not an RSA private key in PEM format.");
            }
        }

        private static long EpochSeconds(DateTime value)
        {
            return (long)(value.ToUniversalTime() - Epoch).TotalSeconds;
        }

        private static string UrlSafe(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).Replace('+', '-').Replace('=', '_').Replace('/', '~');
        }
    }
}
