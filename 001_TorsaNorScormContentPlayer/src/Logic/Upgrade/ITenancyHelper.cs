/*
 * Declares the tenancy lookups used during an upgrade. It gives the default tenant's id and name,
 * and records skipped app ids, skipped surrogate app id keys, and surrogate-key-to-app-id pairs.
 * It resolves tenant ids from a tenant name, a surrogate key, or SCORM package, registration,
 * activity, object and global objective scope ids. It also exposes the tenant repository.
 */
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Tenancy;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade
{
    public interface ITenancyHelper
    {
        int DefaultTenantId { get; }

        string DefaultTenantName { get; }

        void RegisterSkippedAppId(string tenantName);

        void RegisterSkippedAppIdSurrogateKey(string surrogateAppIdKey);

        void RegisterAppIdSurrogateKey(string surrogateAppIdKey, string appId);

        bool IsAppIdSkipped(string appId);

        bool IsSurrogateAppIdKeySkipped(string surrogateAppIdKey);

        int GetTenantIdFromTenantName(string tenantName);

        int GetTenantIdFrom2014SurrogateKey(string surrogateAppIdKey);

        int GetTenantIdFromScormPackageId(string scormPackageId);

        int GetTenantIdFromScormRegistrationId(string scormRegistrationId);

        int GetTenantIdFromScormActivityId(string scormActivityId);

        int GetTenantIdFromScormObjectId(string scormObjectId);

        int GetTenantIdFromGlobalObjectiveScope(string globalObjectiveScope);

        ITenantRepository TenantRepository { get; }
    }
}
