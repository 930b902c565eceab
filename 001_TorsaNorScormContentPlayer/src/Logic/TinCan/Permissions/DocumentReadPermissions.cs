/*
 * Read scope for documents, ordered none, asserter, registration, all, with values 0 to 3.
 */
using TorsaNor.ScormContentPlayer.Logic.Json;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Permissions
{
    public enum DocumentReadPermissions
    {
        NONE,
        ASSERTER,
        REGISTRATION,
        ALL
    }



}
