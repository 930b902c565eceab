/*
 * Declares a factory that builds the storage and serialization services for xAPI. These are a JSON
 * converter, two multi-capable object stores (plain and base), an expirable object store, an
 * object key mapper, a cache, two streaming file stores (large documents and large attachments)
 * and a simple data helper. Every method takes the same TinCanVersion and ExternalConfiguration
 * pair. An implementation can therefore vary each service by xAPI version and configuration.
 */
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Json;
using Npgsql;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation
{
    public interface ITinCanFacilitiesFactory
    {

        JsonConverter CreateJsonConverter(TinCanVersion version, ExternalConfiguration config);

        IMultiCapableObjectStore CreateObjectStore(TinCanVersion version, ExternalConfiguration config);

        ObjectKeyMapper CreateObjectKeyMapper(TinCanVersion version, ExternalConfiguration config);

        ICache CreateCache(TinCanVersion version, ExternalConfiguration config);

        IExpirableObjectStore CreateExpirableObjectStore(TinCanVersion version, ExternalConfiguration config);

        IMultiCapableObjectStore CreateBaseObjectStore(TinCanVersion version, ExternalConfiguration config);

        IStreamingFileStore CreateLargeDocumentStore(TinCanVersion version, ExternalConfiguration config);

        IStreamingFileStore CreateLargeAttachmentStore(TinCanVersion version, ExternalConfiguration config);

        ISimpleDataHelper CreateSimpleDataHelper(TinCanVersion version, ExternalConfiguration config);
    }
}
