/*
 * Concrete ExternalConfiguration subtype for the API layer; it adds no fields or behavior.
 */
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.Api
{
    public class ApiExternalConfiguration : ExternalConfiguration
    {
       
        public ApiExternalConfiguration()
        {
        }
    }

}
