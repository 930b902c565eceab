using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V09;
using TorsaNor.ScormContentPlayer.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorsaNor.ScormContentPlayer.Logic.Json;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Documents
{
}
