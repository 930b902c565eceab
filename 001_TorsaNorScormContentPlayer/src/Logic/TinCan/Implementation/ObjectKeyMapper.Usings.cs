using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Util.Encryption;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V09;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation
{
}
