using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Base.Documents;
using TorsaNor.ScormContentPlayer.Util.Encryption;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Documents;
using TorsaNor.ScormContentPlayer.Logic.Json;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Documents
{
}
