using Newtonsoft.Json;
using TorsaNor.ScormContentPlayer.Logic.Json;
using JsonIgnoreAttribute = Newtonsoft.Json.JsonIgnoreAttribute;
using PropertyAttribute = TorsaNor.ScormContentPlayer.Logic.Json.PropertyAttribute;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V10
{
}
