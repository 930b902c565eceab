using Nancy;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.apiModel.definition;
using TorsaNor.Engine.apiModel.generated;

namespace TorsaNor.Engine.api.module
{
    public partial class CoursesModule : NancyModule
    {
        /// <summary>
        /// Course service that each course request in this module is forwarded to.
        /// </summary>
        private ICourses _implementation;
    }
}
