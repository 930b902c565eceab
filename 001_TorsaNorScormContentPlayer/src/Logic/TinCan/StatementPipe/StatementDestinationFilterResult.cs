using TorsaNor.ScormContentPlayer.Logic.Plugins;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.StatementPipe
{
}
