/*
 * Serves a JSON endpoint for managing activity providers, their permissions and their linked
 * activities. Once access is allowed, Process disables client caching and answers with status 200,
 * with the body that ProcessJsonRequest builds. ProcessJsonRequest builds an external
 * configuration and a Tin Can context from request parameters, then dispatches on the "action"
 * parameter to a handler. Each handler validates its inputs, calls the storage facilities taken
 * from the context and returns a JSON string. Any exception on that path is logged and returned as
 * an object with an error field.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using System.Collections.Generic;
using System.Net;
using System.Web;

namespace TorsaNor.ScormContentPlayer.Logic.Web.OAuth
{
    public class OAuthManagementApi
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(OAuthManagementApi));

        public void Process(HttpRequest request, HttpResponse response)
        {
            // The check runs before anything else, so a denied caller gets 403 with a plain
            // message and no action is parsed or run.
            if (!Integration.Implementation.IsAllowed(request, SecureMethod.OAUTH_MANAGEMENT_API))
            {
                HttpUtilities.RespondWithStatus(response, (int)HttpStatusCode.Forbidden, "Access denied to OAuth Management API");
                return;
            }

            HttpUtil.DisableClientsideCacheability(response);

            // Status is 200 even when the body is an error object, because ProcessJsonRequest
            // catches every exception and returns error JSON instead.
            HttpUtilities.RespondWithStatus(response, (int)HttpStatusCode.OK, ProcessJsonRequest(request), "application/json; charset=UTF-8");
        }

    private ITCAPIStorage GetTCAPIStorage(TCAPIContext ctx) {
      return ctx.TinCanImplementation.GetStorageFacilities();
    }

    private string ProcessJsonRequest(HttpRequest request)
    {
      try
      {
        ExternalConfiguration externalConfig = Integration.Implementation.GetExternalConfigurationObject();
        string externalConfigurationJson = HttpUtil.GetParamValue(request, "externalConfiguration");
        // ParseFromString runs unconditionally here, even when the parameter is missing; the
        // resulting configuration feeds TinCanBuildContext below.
        externalConfig.ParseFromString(externalConfigurationJson);

        string tinCanVersionStr = HttpUtil.GetParamValue(request, "tcVersion");
        if (string.IsNullOrEmpty(tinCanVersionStr))
        {
          tinCanVersionStr = TinCanVersionHelper.StringValue(TinCanVersionHelper.GetLatestVersion());
        }

        TCAPIContext ctx = Integration.Implementation.TinCanBuildContext(externalConfig, true);

        string action = HttpUtil.GetParamValue(request, "action");
        // A missing action throws, and the catch below turns it into error JSON rather than
        // letting it escape.
        if (string.IsNullOrEmpty(action))
        {
          throw new InvalidArgumentException("No action was specified");
        }

        // Action names are compared with ordinal, case-sensitive Equals, so "GetProviderList"
        // falls through to the unrecognized branch.
        if ("getProviderList".Equals(action))
        {
          return getProviderList(ctx);
        }
        else if ("addProvider".Equals(action))
        {
          return addProvider(ctx, HttpUtil.GetParamValue(request, "providerId"));
        }
        else if ("removeProvider".Equals(action))
        {
          return removeProvider(ctx, HttpUtil.GetParamValue(request, "providerId"));
        }
        else if ("getProviderData".Equals(action))
        {
          return getProviderData(ctx, HttpUtil.GetParamValue(request, "providerId"));
        }
        else if ("saveProviderData".Equals(action))
        {
          return saveProviderData(ctx, HttpUtil.GetParamValue(request, "data"));
        }
        else if ("associateActivity".Equals(action))
        {
          string providerId = HttpUtil.GetParamValue(request, "providerId");
          string activityId = HttpUtil.GetParamValue(request, "activityId");
          return associateActivity(ctx, providerId, activityId);
        }
        else if ("disassociateActivity".Equals(action))
        {
          string providerId = HttpUtil.GetParamValue(request, "providerId");
          string activityId = HttpUtil.GetParamValue(request, "activityId");
          return disassociateActivity(ctx, providerId, activityId);
        }
        else
        {
          return getErrorJson("Action " + action + " not recognized");
        }
      }
      catch (Exception e)
      {
        // Catching the base Exception covers storage failures and invalid input alike; the
        // exception message goes back to the caller verbatim.
        Logger.Error("Exception processing OAuth management API request", e);
        return getErrorJson(e.Message);
      }
    }

    /// <summary>
    /// Wraps the message in JsonErrorObject so the serializer emits an object with a single error
    /// field.
    /// </summary>
    public string getErrorJson(string message) {
      return TinCanJsonConverter.Instance.SerializeToJSON(new JsonErrorObject(message));
    }

    public string getProviderList(TCAPIContext ctx) {
      ActivityProvider[] providers = GetTCAPIStorage(ctx).GetAllActivityProviders();
      return TinCanJsonConverter.Instance.SerializeToJSON(providers);
    }

    public string addProvider(TCAPIContext ctx, string providerId) {
      if (string.IsNullOrEmpty(providerId)) {
        throw new InvalidArgumentException("Provider ID is required when adding a provider");
      }

      ActivityProvider provider = new ActivityProvider();
      provider.Id = providerId;

      // Reuses the bulk save with a one-element array; only Id is set, so the saved provider
      // carries no other values.
      GetTCAPIStorage(ctx).SaveActivityProviders(new ActivityProvider[] { provider });

      return "{}";
    }

    public string removeProvider(TCAPIContext ctx, string providerId) {
      if (string.IsNullOrEmpty(providerId)) {
        throw new InvalidArgumentException("Provider ID is required when removing a provider");
      }

      GetTCAPIStorage(ctx).DeleteActivityProviders(new string[] { providerId });
      return "{}";
    }

    public string getProviderData(TCAPIContext ctx, string providerId) {
      if (string.IsNullOrEmpty(providerId)) {
        throw new InvalidArgumentException("Provider ID is required when removing a provider");
      }

      string[] providerIds = new string[] { providerId };
      IDictionary<string, IList<string>> providerActivityIds = GetTCAPIStorage(ctx).GetProvidedActivityIds(providerIds);
      IDictionary<string, TinCan.Permissions.TinCanPermissions> providerPermissions = GetTCAPIStorage(ctx).GetActivityProviderPermissions(providerIds);

      ProviderData providerData = new ProviderData();
      providerData.provider = GetTCAPIStorage(ctx).GetActivityProvider(providerId);

      // This indexer has no ContainsKey guard, unlike the permissions lookup below; if storage
      // returns no entry for the id, IDictionary throws KeyNotFoundException and the caller
      // receives error JSON.
      providerData.activities = providerActivityIds[providerId];
      // A provider with no stored permissions is reported with the default set instead of a
      // missing value.
      providerData.permissions = providerPermissions.ContainsKey(providerId) ? providerPermissions[providerId] : TinCan.Permissions.TinCanPermissions.GetDefaultPermissions();

      return TinCanJsonConverter.Instance.SerializeToJSON(providerData);
    }

    public string saveProviderData(TCAPIContext ctx, string providerDataJson) {
      if (string.IsNullOrEmpty(providerDataJson)) {
        throw new InvalidArgumentException("No provider data given");
      }

      // The JSON is matched against ProviderData's public fields; its activities list is read but
      // not saved by this method.
      ProviderData providerData = (ProviderData)TinCanJsonConverter.Instance.DeserializeJSON(providerDataJson, typeof(ProviderData));

      IDictionary<string, TinCan.Permissions.TinCanPermissions> perms = new Dictionary<string, TinCan.Permissions.TinCanPermissions>();
      // The permissions map is keyed by the provider's own Id, so a JSON body without a provider
      // throws here before anything is saved.
      perms[providerData.provider.Id] = providerData.permissions;

      // The provider is saved before its permissions; if the permissions save fails, the provider
      // record stays updated while the caller gets error JSON.
      GetTCAPIStorage(ctx).SaveActivityProviders(new ActivityProvider[] { providerData.provider });
      GetTCAPIStorage(ctx).SaveActivityProviderPermissions(perms);

      return "{}";
    }

    public string associateActivity(TCAPIContext ctx, string providerId, string activityId) {
      if (string.IsNullOrEmpty(providerId)) {
        throw new InvalidArgumentException("No provider ID given");
      }
      if (string.IsNullOrEmpty(activityId)) {
        throw new InvalidArgumentException("No activity ID given");
      }

      // Builds a one-entry map, e.g. providerId "p1" and activityId "a1" give {"p1": ["a1"]},
      // which is passed to storage and echoed back as the response.
      IDictionary<string, IList<string>> providerIdsToActivityIdsMap = new Dictionary<string, IList<string>>();
      providerIdsToActivityIdsMap[providerId] = new List<string>();
      providerIdsToActivityIdsMap[providerId].Add(activityId);

      GetTCAPIStorage(ctx).AssociateActivities(providerIdsToActivityIdsMap);

      return TinCanJsonConverter.Instance.SerializeToJSON(providerIdsToActivityIdsMap);
    }

    public string disassociateActivity(TCAPIContext ctx, string providerId, string activityId) {
      if (string.IsNullOrEmpty(providerId)) {
        throw new InvalidArgumentException("No provider ID given");
      }
      if (string.IsNullOrEmpty(activityId)) {
        throw new InvalidArgumentException("No activity ID given");
      }
      IDictionary<string, IList<string>> providerIdsToActivityIdsMap = new Dictionary<string, IList<string>>();
      providerIdsToActivityIdsMap[providerId] = new List<string>();
      providerIdsToActivityIdsMap[providerId].Add(activityId);

      // Same one-entry map shape as associateActivity, echoed back after storage removes the link.
      GetTCAPIStorage(ctx).DisassociateActivities(providerIdsToActivityIdsMap);

      return TinCanJsonConverter.Instance.SerializeToJSON(providerIdsToActivityIdsMap);
    }
    }

    /// <summary>
    /// Shape shared by getProviderData's output and saveProviderData's input, so a client can send
    /// back what it read.
    /// </summary>
    public class ProviderData
    {
      public ActivityProvider provider;
      public TinCan.Permissions.TinCanPermissions permissions;
      public IList<string> activities;
    }

    public class JsonErrorObject {
      public string error;

      public JsonErrorObject(string error) {
        this.error = error;
      }
    }
}
