/*
 * Deletes a registration's global data. It reads the registrationId and tenant route values and an
 * optional configuration query value, resolves them into a configuration and a registration id,
 * passes both to the implementation, and answers 204 No Content.
 */
using Nancy;
using Nancy.ModelBinding;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.implementation;

namespace TorsaNor.Engine.api.module {
  public partial class RegistrationsModule : NancyModule {
    // (declared once, in RegistrationsModule.cs) private definition.IRegistrations _implementation;

    private dynamic DeleteRegistrationGlobalData (dynamic parameters) {
      string registrationId = NancyHelper.GetStringValueOrFirstValue (parameters.registrationId, "registrationId");
      string tenant = NancyHelper.GetStringValueOrFirstValue (parameters.tenant, "tenant");
      // Stays empty when the query has no configuration value.
      string configuration = "";
      if (Request.Query.configuration.HasValue)
        configuration = NancyHelper.GetStringValueOrFirstValue (Request.Query.configuration, "configuration");
      // The configuration is resolved first because the registration id parsing below needs it.
      var config = ExternalIdHelper.ParseExternalConfiguration (configuration, tenant);
      var rid = ExternalIdHelper.ParseExternalRegistrationId (registrationId, config, ExternalIdHelper.Mode.Resource);
      _implementation.deleteRegistrationGlobalData (config, rid);
      // The response has no body.
      return HttpStatusCode.NoContent;
    }
  }
}
