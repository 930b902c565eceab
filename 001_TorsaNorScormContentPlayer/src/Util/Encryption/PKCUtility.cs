using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Microsoft.IdentityModel.Tokens;
using Org.BouncyCastle.Crypto.Parameters;
using TorsaNor.ScormContentPlayer.Logic;
using Org.BouncyCastle.X509;

namespace TorsaNor.ScormContentPlayer.Util.Encryption {
    /// <summary> A class for dealing with encryption and decryption.  </summary>
    public class PKCUtility {

        /// <summary>
        /// Lazily built map from each supported algorithm to its BouncyCastle signer name; an
        /// algorithm missing here throws KeyNotFoundException at sign or verify time.
        /// </summary>
        private static IDictionary<PKCAlgorithm, string> algorithmStrings;
        private static IDictionary<PKCAlgorithm, string> AlgorithmStrings {
            get {
                // The null check is not locked, so two threads may each build a map; both hold the
                // same entries, so either result is usable.
                if (algorithmStrings == null) {
                    algorithmStrings = new Dictionary<PKCAlgorithm, string>();
                    algorithmStrings[PKCAlgorithm.RSA_SHA256] = "SHA256withRSA";
                    algorithmStrings[PKCAlgorithm.RSA_SHA384] = "SHA384withRSA";
                    algorithmStrings[PKCAlgorithm.RSA_SHA512] = "SHA512withRSA";
                }
                return algorithmStrings;
            }
        }

        private PKCAlgorithm algorithm;
        public PKCAlgorithm Algorithm
        {
            get { return algorithm; }
        }

        /// <summary> Create a utility that uses the given signature algorithm. </summary>
	    public PKCUtility(PKCAlgorithm algorithm) {
            // The algorithm is fixed for the life of the instance; Sign and Verify both use it.
            this.algorithm = algorithm;
        }

        /// <summary> Create an RSA key out of the given string modulus/exponent </summary>
        /// <param name="modulusHexString"> the string modulus to create the key with </param>
        /// <param name="exponentHexString"> the string exponent to create the key with </param>
        /// <param name="isPrivateKey"> true if the modulus and exponent are a private key, false otherwise </param>
        /// <returns> an RSA key generated from the given modulus/exponent </returns>
        private RsaKeyParameters MakeKey(string modulusHexString, string exponentHexString, bool isPrivateKey)
        {
            // Both strings are parsed as base 16, so "010001" gives exponent 65537; a non-hex
            // character throws a FormatException.
            BigInteger modulus = new BigInteger(modulusHexString, 16);
            BigInteger exponent = new BigInteger(exponentHexString, 16);
            return new RsaKeyParameters(isPrivateKey, modulus, exponent);
        }

        /// <summary> Create a signature for a string using a private key using the configured alg. </summary>
        /// <param name="data"> string data that needs to have a signature generated for it. </param>
        /// <param name="privateKeyPem">
        ///        a PEM encoded private key pair.
        /// </param>
        /// <returns> a base64 encoded signature for the string </returns>
        public string Sign(string data, string privateKeyPem)
        {
            // The PEM must hold a key pair; a PEM with only a public key or a bare private key
            // makes the cast below throw InvalidCastException.
            PemReader pemReader = new PemReader(new StringReader(privateKeyPem));
            AsymmetricCipherKeyPair keys = (AsymmetricCipherKeyPair)pemReader.ReadObject();
            return Sign(data, keys.Private);
        }

        /// <summary> Create a signature for a string using a private key using the configured alg. </summary>
        /// <param name="data"> string data that needs to have a signature generated for it. </param>
        /// <param name="privateModulusHexString">
        ///        the string modulus for the private key to generate the signature
        ///        with
        /// </param>
        /// <param name="privateExponentHexString">
        ///        the string exponent for the private key to generate the signature
        ///        with
        /// </param>
        /// <returns> a base64 encoded signature for the string </returns>
        public string Sign(string data, string privateModulusHexString, string privateExponentHexString)
        {
            // The modulus and private exponent alone form the key, so signing uses plain modular
            // exponentiation without CRT parameters.
            RsaKeyParameters privateKey = MakeKey(privateModulusHexString, privateExponentHexString, true);
            return Sign(data, privateKey);
        }

        /// <summary> Sign the data using the configured algorithm </summary>
        /// <param name="data"> the string data to sign </param>
        /// <param name="key"> the private key to use in the signing </param>
        /// <returns> a base64 encoded signature of the data when used with the configured algorithm </returns>
        private string Sign(string data, ICipherParameters key)
        {
            // A new signer per call keeps instances free of shared signer state.
            ISigner sign = SignerUtilities.GetSigner(AlgorithmStrings[algorithm]);
            sign.Init(true, key);
            // assume that data is UTF8 encoded.
            byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(data);
            // The signature covers the UTF-8 bytes, so a verifier must encode the same text as
            // UTF-8 to match.
            sign.BlockUpdate(dataBytes, 0, dataBytes.Length);
            byte[] signatureBytes = sign.GenerateSignature();
            // Output is standard base64 with '+', '/' and padding, while Verify decodes base64url;
            // a signature from here must be converted before it is passed to Verify.
            string signatureString = Convert.ToBase64String(signatureBytes);
            return signatureString;
        }

        /// <summary> Check to verify that the given base64url encoded signature is correct when signing the
        /// data, using the configured algorithm, with the key derived from the given modulus/public exp.
        /// </summary>
        /// <param name="data">
        ///        a string that is presumed to match the signature with the private
        ///        key.
        /// </param>
        /// <param name="expectedSignature">
        ///        a string that is the base64url encoded signature of the string
        ///        data
        /// </param>
        /// <param name="publicModulusHexString">
        ///        a string that is the hex encoded modulus of the public key for the
        ///        private key the signature was created with.
        /// </param>
        /// <param name="publicExponentHexString">
        ///        a string that is the hex encoded exponent of the public key for the
        ///        private key the signature was created with.
        /// </param>
        /// <returns> true if the signature is generated from signing the data with the private key, which corresponds
        ///         to the given public key, using the configured algorithm. false otherwise.
        /// </returns>
        public bool Verify(string data, string expectedSignature,
                string publicModulusHexString, string publicExponentHexString)
        {
            // The key is marked public (isPrivate false), as the signer needs for verification.
            RsaKeyParameters key = MakeKey(publicModulusHexString, publicExponentHexString, false);
            return Verify(data, expectedSignature, key);
        }

        /// <summary> Check to verify that the given base64url encoded signature is correct when signing the
        /// data, using the configured algorithm, with the public key of the given certificate.
        /// </summary>
        /// <param name="data">
        ///        a string that is presumed to match the signature with the private
        ///        key.
        /// </param>
        /// <param name="expectedSignature">
        ///        a string that is the base64url encoded signature of the string
        ///        data
        /// </param>
        /// <param name="base64EncodedCert"> a base64 encoded certificate holding the public key </param>
        /// <returns> true if the signature is generated from signing the data with the private key, which corresponds
        ///         to the certificate's public key, using the configured algorithm. false otherwise.
        /// </returns>
        public bool VerifyWithCert(string data, string expectedSignature, string base64EncodedCert) {
            // The string must be plain base64 of the DER certificate, not PEM text with header
            // lines.
            X509Certificate cert = new X509CertificateParser().ReadCertificate(
                Convert.FromBase64String(base64EncodedCert));
            // Only the certificate's public key is used; its validity dates and issuer are not
            // checked here.
            return Verify(data, expectedSignature, cert.GetPublicKey());
        }
        /// <summary> Check to verify that the given base64url encoded signature is correct when signing the
        /// data, using the configured algorithm, with the given key.
        /// </summary>
        /// <param name="data">
        ///        a string that is presumed to match the signature with the private
        ///        key.
        /// </param>
        /// <param name="expectedSignature">
        ///        a string that is the base64url encoded signature of the string
        ///        data
        /// </param>
        /// <param name="key"> the key that should correspond the the private key used with the signature. </param>
        /// <returns> true if the signature is generated from signing the data with the private key, which corresponds
        ///         to the given public key, using the configured algorithm. false otherwise.
        /// </returns>
        private bool Verify(string data, string expectedSignature, ICipherParameters key) {
            ISigner sign = SignerUtilities.GetSigner(AlgorithmStrings[algorithm]);
            sign.Init(false, key);
            // The signature is decoded as base64url, the form used in web tokens, unlike the
            // standard base64 that Sign produces.
            byte[] signatureBytes = HttpUtilities.Base64UrlDecodeToBytes(expectedSignature);
            byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(data);
            sign.BlockUpdate(dataBytes, 0, dataBytes.Length);
            // A wrong key or altered data returns false rather than throwing.
            return sign.VerifySignature(signatureBytes);
        }

	    /// <summary> Take in a PEM encoded public key string and translate it to RSA key parameters.
        /// </summary>
        /// <param name="publicKeyPem">
        ///        a PEM encoded public key
        /// </param>
        /// <returns> an RsaKeyParameters object representing the given PEM
        ///         encoded public key string
        /// </returns>
        public static RsaKeyParameters readPublicKey(string publicKeyPem)
        {
            PemReader pemReader = new PemReader(new StringReader(publicKeyPem));
            // The cast requires the PEM to decode to a bare RSA public key; a certificate or
            // key-pair PEM throws InvalidCastException.
            return (RsaKeyParameters)(pemReader.ReadObject());
        }

        /// <summary> Take in an AsymmetricKeyParameter object and turn it into a PEM encoded
        /// string.
        /// </summary>
        /// <param name="key">
        ///        the AsymmetricKeyParameter to turn into a encoded string
        /// </param>
        /// <returns> the PEM encoded string based on the given key. </returns>
        public static string WriteKeyToString(AsymmetricKeyParameter key)
        {
            TextWriter textWriter = new StringWriter();
            PemWriter pemWriter = new PemWriter(textWriter);
            pemWriter.WriteObject(key);
            // Flushing the PEM writer pushes buffered text into the StringWriter before ToString
            // reads it.
            pemWriter.Writer.Flush();
            return textWriter.ToString();
        }

        /// <summary> A generic mechanism to generate an AsymmetricCipherKeyPair of a certain size for use with
        /// RSA algorithms.
        /// </summary>
        /// <param name="numBits">
        ///        the size of the key you want generated in bits
        /// </param>
        /// <returns> the AsymmetricCipherKeyPair generated for the given key size </returns>
        public static AsymmetricCipherKeyPair GenerateRsaKeys(int numBits)
        {
            RsaKeyPairGenerator r = new RsaKeyPairGenerator();
            // numBits sets the modulus size; a fresh SecureRandom seeds each generation.
            r.Init(new KeyGenerationParameters(new SecureRandom(), numBits));
            AsymmetricCipherKeyPair keys = r.GenerateKeyPair();
            return keys;
        }

        public static string BigIntegerToBase64UrlEncodedString(BigInteger bigInteger) {
            // Unsigned bytes drop the leading zero sign byte, as JWK "n" and "e" values require;
            // for example, 65537 becomes the bytes 01 00 01 and the string "AQAB".
            return Base64UrlEncoder.Encode(bigInteger.ToByteArrayUnsigned());
        }
    }
}
