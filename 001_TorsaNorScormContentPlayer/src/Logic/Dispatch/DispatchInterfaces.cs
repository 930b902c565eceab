/*
 * Declares dispatch type and request enums and the contract a dispatch implementation meets. It
 * covers whether dispatch is on and whether a registration is a dispatch one, header additions,
 * package property adjustments, and tenant-scoped deletion of dispatch data. It also covers adding
 * dispatch tables to a schema, online upgrade steps and singletons.
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.Upgrade;

namespace TorsaNor.ScormContentPlayer.Logic.Dispatch
{
    public enum DispatchTypeValue
    {
        UNKNOWN = 0,
        SCORM12,
        SCORM20043RDEDITION,
        AICC,
    }
    /// <summary>
    /// Unknown is first and so the default value 0.
    /// </summary>
    public enum DispatchRequestType
    {
        Unknown,
        GetRegistration,
        Launch,
        PreLaunchConfiguration,
        LtiOutcome,
        AssignmentandGradeServices
    }

    public interface IDispatchManagerImplementation
    {
        bool IsDispatchEnabled { get; }

        bool IsDispatchRegistration(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig);

        string GetDispatchHeaderAdditions(Registration registration, ExternalConfiguration externalConfig);

        void AdjustDispatchPackageProperties(PackageProperties properties);

        void DeleteDispatchRegistration(IDataHelper dataHelper, int tenantId, string scormRegistrationId);

        void DeleteDispatchesForPackage(IDataHelper dataHelper, int tenantId, string scormPackageId);

        void DeleteAllDispatchRegistrations(IDataHelper dataHelper, int tenantId);

        void DeleteAllDispatchData(IDataHelper dataHelper, int tenantId);

        void AddDispatchTablesToSchema(SchemaInfoReader reader, SchemaInfo schema);

        IList<IUpgradePhase> DispatchOnlineUpgradeSteps { get; }

        ICollection<object> Singletons { get; }
    }
}
