/*
 * Nancy module that holds an IConfiguration backed by ConfigurationImplementation.
 */
using Nancy;
using TorsaNor.Engine.api.definition;
using System.Web;

namespace TorsaNor.Engine.api.module
{
    public partial class ConfigurationModule : NancyModule
    {
        /// <summary>
        /// Created anew with each module instance, so instances never share it.
        /// </summary>
        private IConfiguration _implementation = new implementation.ConfigurationImplementation();
    }
}
