/*
 * Supplies the disabled form of dispatch handling. It reports dispatch as off, treats no
 * registration as a dispatch registration, adds no header text, and makes the package, delete and
 * schema hooks do nothing. Upgrade steps and singletons come back as new empty lists.
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.Upgrade;

namespace TorsaNor.ScormContentPlayer.Logic.Dispatch
{
    /// <summary>
    /// This default implementation does nothing and instantiates no singletons.
    /// </summary>
    public class DefaultDispatchManagerImplementation : IDispatchManagerImplementation
    {
        public bool IsDispatchEnabled 
        {
            get { return false; }
        }

        public bool IsDispatchRegistration(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig)
        {
            // The result is false whatever the arguments, including nulls.
            return false;
        }

        public string GetDispatchHeaderAdditions(Registration registration, ExternalConfiguration externalConfig)
        {
            // Returns an empty string, not null, so the result can be concatenated directly.
            return "";
        }

        public void AdjustDispatchPackageProperties(PackageProperties properties)
        {
        }

        /// <summary>
        /// Each delete hook ignores its data helper and tenant and touches no data.
        /// </summary>
        public void DeleteDispatchRegistration(IDataHelper dataHelper, int tenantId, string scormRegistrationId)
        {
        }

        public void DeleteDispatchesForPackage(IDataHelper dataHelper, int tenantId, string scormPackageId)
        {
        }

        public void DeleteAllDispatchRegistrations(IDataHelper dataHelper, int tenantId)
        {
        }

        public void DeleteAllDispatchData(IDataHelper dataHelper, int tenantId)
        {
        }

        public void AddDispatchTablesToSchema(SchemaInfoReader reader, SchemaInfo schema)
        {
        }

        public IList<IUpgradePhase> DispatchOnlineUpgradeSteps
        {
            // A new list on every read, so anything added to it is not seen by later reads.
            get { return new List<IUpgradePhase>(); }
        }

        public ICollection<object> Singletons
        {
            // Likewise a fresh empty list each time, so no singletons are ever created or shared.
            get { return new List<object>(); }
        }
    }
}
