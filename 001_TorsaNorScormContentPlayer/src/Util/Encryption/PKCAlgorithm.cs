/*
 * Lists three RSA signature choices, each paired with a SHA-2 digest of 256, 384 or 512 bits.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.ScormContentPlayer.Util.Encryption
{
    public enum PKCAlgorithm
    {
        RSA_SHA256,
        RSA_SHA384,
        RSA_SHA512
    }
}
