/*
 * Lists the modes for handling duplicate external keys. UNDEFINED is first, so it is the default
 * value 0.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Upgrade
{
    public enum DeduplicateExternalKeyMode
    {
        UNDEFINED,
        ERROR,
        DELETE,
        REASSIGN,
        SQL
    }
}
