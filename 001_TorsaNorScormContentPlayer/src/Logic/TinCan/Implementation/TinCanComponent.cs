using System;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation {

    ///<summary>A component of a TinCan service implementation.
    ///Components implement basic pieces of functionality for a TinCan Engine</summary>
    public class TinCanComponent {
       #region Constructors

        ///<summary>Constructor for TinCanComponent</summary>
        ///<param name="tcAws">TinCanFacilities instance for this TinCanComponent</param>
        public TinCanComponent(TinCanFacilities tcAws) {
            // Every accessor below reads through this facilities instance on each call, so
            // components built on the same facilities share one set of stores, converters and
            // helpers.
            _tcFacilities = tcAws;
        }

        #endregion Constructors

       #region Utility
        /**
     * Validate that the passed TCAPIContext is associated with the same
     * engine tenant as this creator it is being passed to.  If not, we
     * have an invalid call (probably a code bug), so we throw to disallow
     * this situation
     */
        protected void ValidateTCAPIContextArgument(TCAPIContext context) {
            // Tenant names are compared with ordinal, case-sensitive Equals, so the invariant
            // forms on both sides must already be normalized the same way.
            if (!context.ExternalConfiguration.InvariantEngineTenantName
                .Equals(ExternalConfig.InvariantEngineTenantName))
            {
                // Throwing here stops one tenant's context from being handled by a component wired
                // to another tenant's stores.
                throw new ArgumentException("Invalid TCAPI Context for component: " +
                    "tenant names do not match");
            }
        }
       #endregion Utility

       #region Attributes
        private readonly TinCanFacilities _tcFacilities;
        public ExternalConfiguration ExternalConfig {
            get { return _tcFacilities.ExternalConfig; }
        }

        public TinCanVersion TCAPIVersion {
            get { return _tcFacilities.TinCanVersion; }
        }

        public JsonConverter JsonConverter {
            get { return _tcFacilities.JsonConverter; }
        }

        public IMultiCapableObjectStore ObjectStore {
            get { return _tcFacilities.ObjectStore; }
        }

        public ObjectKeyMapper ObjectKeyMapper {
            get { return _tcFacilities.ObjectKeyMapper; }
        }

        public IExpirableObjectStore Cache {
            get { return _tcFacilities.Cache; }
        }

        public bool CacheAvailable {
            // A NullCache counts as no cache, so callers can test this rather than checking for
            // null and for the placeholder type separately.
            get { return Cache != null && !(Cache is NullCache); }
        }

        public IExpirableObjectStore ExpirableObjectStore {
            get { return _tcFacilities.ExpirableObjectStore; }
        }

        public IMultiCapableObjectStore BaseObjectStore {
            get { return _tcFacilities.BaseObjectStore; }
        }
        
        public IStreamingFileStore LargeDocumentStore {
            get {
                return _tcFacilities.LargeDocumentStore;
            }
        }
        
        public IStreamingFileStore LargeAttachmentStore {
            get {
                return _tcFacilities.LargeAttachmentStore;
            }
        }
        
        public DataHelp.ISimpleDataHelper SimpleDataHelper {
            get {
                return _tcFacilities.SimpleDataHelper;
            }
        }
       #endregion Attributes
    }
}
