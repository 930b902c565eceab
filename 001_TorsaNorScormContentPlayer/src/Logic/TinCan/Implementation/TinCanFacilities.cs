/*
 * Bundles the services a TinCan component works with: JSON conversion, object stores, key mapping,
 * cache, large-file stores and a data helper. The constructor builds every service from the
 * factory, passing the same version and configuration each time. All properties have public
 * setters, so any of them can be swapped after construction.
 */
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Json;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation
{
    public class TinCanFacilities
    {
        public ExternalConfiguration ExternalConfig { get; set; }

        /// <summary>
        /// This property can be used to determine which version of the Tin Can
        /// API serialization (i.e. 0.9, 0.95, etc...) is currently in use. 
        /// </summary>
        public TinCanVersion TinCanVersion { get; set; }

        public JsonConverter JsonConverter { get; set; }
        public IMultiCapableObjectStore ObjectStore { get; set; }
        public ObjectKeyMapper ObjectKeyMapper { get; set; }
        public ICache Cache { get; set; }

        public IExpirableObjectStore ExpirableObjectStore { get; set; }
        public IMultiCapableObjectStore BaseObjectStore { get; set; }

        public IStreamingFileStore LargeDocumentStore { get; set; }
        public IStreamingFileStore LargeAttachmentStore { get; set; }

        public ISimpleDataHelper SimpleDataHelper { get; set; }

        /// <summary>
        /// Version and config are assigned before the factory calls; a null factory throws
        /// NullReferenceException at the first call.
        /// </summary>
        public TinCanFacilities(TinCanVersion version, ExternalConfiguration config, ITinCanFacilitiesFactory factory)
        {
            TinCanVersion = version;
            ExternalConfig = config;
            JsonConverter = factory.CreateJsonConverter(TinCanVersion, config);
            ObjectStore = factory.CreateObjectStore(version, config);
            ObjectKeyMapper = factory.CreateObjectKeyMapper(version, config);
            Cache = factory.CreateCache(version, config);

            ExpirableObjectStore = factory.CreateExpirableObjectStore(version, config);
            // Made by a second CreateObjectStore call with the same arguments as ObjectStore;
            // whether both properties hold one instance depends on the factory.
            BaseObjectStore = factory.CreateObjectStore(version, config);

            LargeDocumentStore = factory.CreateLargeDocumentStore(version, config);
            LargeAttachmentStore = factory.CreateLargeAttachmentStore(version, config);
            SimpleDataHelper = factory.CreateSimpleDataHelper(version, config);
        }
    }
}
