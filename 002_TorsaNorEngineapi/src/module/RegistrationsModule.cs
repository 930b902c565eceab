using Nancy;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.apiModel.models;
using TorsaNor.Engine.apiModel.serialization;
namespace TorsaNor.Engine.api.module
{
    public partial class RegistrationsModule : NancyModule
    {
        /// <summary>
        /// Requests handled by this module are delegated to this registrations service.
        /// </summary>
        private IRegistrations _implementation;
    }
}
