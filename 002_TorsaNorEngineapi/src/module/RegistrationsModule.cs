/*
 * Part of a Nancy module that holds a registrations implementation.
 */
using Nancy;
using TorsaNor.Engine.api.definition;
namespace TorsaNor.Engine.api.module
{
    public partial class RegistrationsModule : NancyModule
    {
        /// <summary>
        /// Typed as the interface, so any IRegistrations implementation fits.
        /// </summary>
        private IRegistrations _implementation;
    }
}
