/*
 * Sealed package identifier for the API layer whose only added field is the ApiCourseId string,
 * marked AsciiKey.
 */
using TorsaNor.ScormContentPlayer.Logic.Configuration;

using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.Api
{
    public sealed class ApiExternalPackageId : ExternalPackageId
    {
        [AsciiKey]
        public string ApiCourseId;

        public ApiExternalPackageId()
        {
        }
    }
}
