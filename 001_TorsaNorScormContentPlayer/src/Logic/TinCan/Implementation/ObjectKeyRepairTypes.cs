/*
 * Lists the two object key repair kinds, UriHashCase and DocumentHashCase.
 */
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Json;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation
{
    public enum ObjectKeyRepairTypes
    {
        UriHashCase,
        DocumentHashCase
    }
}
