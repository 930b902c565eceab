/*
 * Write permission for activities, with only two levels: none or all.
 */
using TorsaNor.ScormContentPlayer.Logic.Json;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Permissions
{
    public enum ActivityWritePermissions
    {
        NONE,
        ALL
    }
}
