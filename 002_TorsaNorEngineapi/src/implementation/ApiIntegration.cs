/*
 * Connects the content player to API-managed registrations. It looks up learners, first through a
 * per-request cache and then by registration id, and stores learner-to-registration mappings. It
 * also creates the API-specific configuration, package and registration id objects, and adds one
 * configuration per allowed tenant. GetExternalRegistrationIdForDispatch builds a fresh
 * registration id and maps the learner to it through SetLearnerInformation before returning it.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.Caching;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.Engine.api.implementation
{
    public class ApiIntegration : BaseApiIntegration
    {
        #region Data Access Helpers

        public override Learner GetLearnerInformation( ExternalRegistrationId externalReg,
            ExternalConfiguration externalConfig )
        {
            Learner learner = null;

            // A repository is created for each call, bound to the configuration passed in, so
            // lookups run against that tenant's data.
            var learnerRow = new ApiLearnerRepository( externalConfig );

            // cast to our class to avoid double-casting
            var cReg = (ApiExternalRegistrationId)externalReg;

            var cachedLearnerId = cReg.CachedLearnerId;

            if ( !string.IsNullOrEmpty( cachedLearnerId ) )
            {
                // only use a per-request cache to attempt to reduce the total number of queries per
                // request without worrying about staleness

                var cache = RequestCache.GetCache();

                const string baseKey = "apiLearnerCacheKey_";

                // For example, a cached learner id of "abc" gives the key
                // "apiLearnerCacheKey_abc", so learners with different ids never share an entry.
                var key = baseKey + cachedLearnerId;

                learner = (Learner)cache[key];

                if ( learner == null )
                {
                    // On a cache miss the repository result is stored under the key even when it
                    // is null, and the registration-based lookup below still runs.
                    learner = learnerRow.GetLearner( cachedLearnerId );
                    cache[key] = learner;
                }
            }

            // This is reached when the registration carries no cached learner id, or when the id
            // lookup returned nothing.
            if ( learner == null )
            {
                learner = learnerRow.GetLearnerForRegistration( ( externalReg as ApiExternalRegistrationId ).ApiRegistrationId );
            }

            if ( learner == null )
            {
                // Neither lookup found a learner, so callers such as TestApiIntegration can catch
                // NotFoundException to supply a substitute.
                throw new NotFoundException( "No learner row found for registration: " + externalReg );
            }

            return learner;
        }

        public override void SetLearnerInformation( Learner learner, ExternalRegistrationId externalReg, ExternalConfiguration externalConfig )
        {
            var learnerRow = new ApiLearnerRepository( externalConfig );

            // The mapping is persisted before the learner is cached on the registration id, so the
            // stored row and the in-object copy describe the same learner.
            learnerRow.MapLearnerToRegistration( (externalReg as ApiExternalRegistrationId).ApiRegistrationId, learner );

            externalReg.CacheLearnerInformation( learner );
        }

        #endregion // Data Access Helpers

        #region Data Types

        /// <summary>
        /// This method is sealed, so subclasses change the configuration type by overriding
        /// GetApiExternalConfigurationObject instead.
        /// </summary>
        public sealed override ExternalConfiguration GetExternalConfigurationObject()
        {
            return GetApiExternalConfigurationObject();
        }

        /// <returns>A new object of type <see cref="ApiExternalConfiguration"/></returns>
        protected virtual ApiExternalConfiguration GetApiExternalConfigurationObject()
        {
            return new ApiExternalConfiguration();
        }

        public sealed override ExternalPackageId GetExternalPackageIdObject()
        {
            return new ApiExternalPackageId();
        }

        public sealed override ExternalRegistrationId GetExternalRegistrationIdObject()
        {
            return new ApiExternalRegistrationId();
        }

        #endregion // Data Types

        #region Configuration Management

        /// <remarks>We parse for an exact match in the list of multi-tenant external configurations so that we don't accidentally let calls with subtle configuration variants (like different SystemApiKey or LearnerKey values) improperly succeed</remarks>
        public override bool GetCreateRegistrationIfMissing( ExternalConfiguration externalConfig, ExternalRegistrationId externalReg )
        {
            // Both checks are always evaluated, and creation is allowed only when the base rule
            // permits it and an instanceless copy of the registration already exists for this
            // configuration.
            var parentGetCreateRegistrationIfMissingResult = base.GetCreateRegistrationIfMissing( externalConfig, externalReg );

            var exactRegistrationExistsResult =
                base.DoesRegistrationExist( externalReg.CreateInstancelessCopy(), externalConfig );

            return parentGetCreateRegistrationIfMissingResult
                   && exactRegistrationExistsResult;
        }

        public override ExternalRegistrationId GetExternalRegistrationIdForDispatch(
            ExternalPackageId packageId, string dispatchId, string destinationId, Learner learner,
            ExternalConfiguration configuration )
        {
            var externalReg = (ApiExternalRegistrationId)GetExternalRegistrationIdObject();

            // A new GUID gives each dispatch call its own registration id, so repeated dispatches
            // for the same learner do not collide.
            externalReg.ApiRegistrationId = Guid.NewGuid().ToString();

            // The learner is mapped right away, so a later GetLearnerInformation call can find it
            // by this registration id.
            SetLearnerInformation( learner, externalReg, configuration );

            return externalReg;
        }

        /// <summary>Adds configurations for each expected tenant if Multi-tenant is configured</summary>
        public override void AddMultiTenantExternalConfigurations( ICollection<ExternalConfiguration> externalConfigs )
        {
            var engineConfig = ConfigurationManager.GetBaseSettings();

            // if SystemDatabaseEnabled, no need to add other configs
            if ( engineConfig.SystemDatabaseEnabled )
            {
                // With the system database enabled, the collection is left unchanged.
                return;
            }

            foreach ( var tenantName in ConfigurationManager.GetSystemSettings().AllowedTenantNames )
            {
                // Only the tenant name is set on each new configuration. Entries are appended to
                // the caller's collection without clearing it, and a repeated tenant name produces
                // a repeated entry.
                var newConfig = new ApiExternalConfiguration { EngineTenantName = tenantName };

                externalConfigs.Add( newConfig );
            }
        }

        #endregion // Configuration Management
    }
}
