using System.Security.Cryptography;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V09;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Util.Encryption;
using TorsaNor.ScormContentPlayer.Logic.Json;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Documents
{
}
