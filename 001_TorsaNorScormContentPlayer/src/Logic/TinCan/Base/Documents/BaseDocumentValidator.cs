using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Documents;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Documents;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10.Documents;
using TorsaNor.ScormContentPlayer.Logic.Json;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Base.Documents
{
}
