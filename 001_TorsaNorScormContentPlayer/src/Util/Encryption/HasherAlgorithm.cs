/*
 * Lists the five hash algorithms on offer, from MD5 to SHA512.
 */
using System.Security.Cryptography;

namespace TorsaNor.ScormContentPlayer.Util.Encryption
{
    public enum HasherAlgorithm
    {
        MD5,
        SHA1,
        SHA256,
        SHA384,
        SHA512
    };

}
