/*
 * Write permission for actors, with only two levels: none or all.
 */
using TorsaNor.ScormContentPlayer.Logic.Json;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Permissions
{
    public enum ActorWritePermissions
    {
        NONE,
        ALL
    }
}
