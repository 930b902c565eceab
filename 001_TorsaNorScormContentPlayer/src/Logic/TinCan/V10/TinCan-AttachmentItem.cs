using TorsaNor.ScormContentPlayer.Util.Encryption;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V10
{
}
