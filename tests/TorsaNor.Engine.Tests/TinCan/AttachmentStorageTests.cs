/*
 * Drives the xAPI statement storage's attachment step directly, with no database or HTTP. A
 * facilities factory built on one in-memory object store and a fresh temporary file store feeds
 * TinCanFacilities, an AttachmentStorage over them, and a Storage subclass that exposes
 * StoreAttachments through Store. Each call passes statements that declare one attachment by its
 * SHA-256 and a multipart stream already moved past the statements part. The test reads the stored
 * bytes back under the object key mapper's attachment key and checks the refused cases. All calls
 * share one store, so later cases depend on what earlier ones stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Base.Implementation;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10.Implementation;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Streaming;
using Xunit;

namespace TorsaNor.Engine.Tests.TinCan
{
    /// <summary>
    /// Statements stored with attachments (multipart/mixed): each part is kept under its sha2 when a
    /// statement declares it and its content matches; a missing, undeclared or altered part refuses
    /// the request.
    /// </summary>
    public class AttachmentStorageTests
    {
        /// <summary>Stores in memory, as a facilities factory for one tenant gives them.</summary>
        private class MemoryFacilitiesFactory : ITinCanFacilitiesFactory
        {
            /// <summary>
            /// One instance serves as object store, expirable store and base store, so whatever is
            /// written through one is visible through the others for the whole test.
            /// </summary>
            private readonly MemoryObjectStore store = new MemoryObjectStore();
            public JsonConverter CreateJsonConverter(TinCanVersion version, ExternalConfiguration config) { return TinCanJsonConverter.GetInstanceForVersion(version); }
            public IMultiCapableObjectStore CreateObjectStore(TinCanVersion version, ExternalConfiguration config) { return store; }
            public ObjectKeyMapper CreateObjectKeyMapper(TinCanVersion version, ExternalConfiguration config) { return new ObjectKeyMapper(TinCanVersionHelper.GetVersionFamily(version)); }
            public ICache CreateCache(TinCanVersion version, ExternalConfiguration config) { return new NullCache(); }
            public IExpirableObjectStore CreateExpirableObjectStore(TinCanVersion version, ExternalConfiguration config) { return store; }
            public IMultiCapableObjectStore CreateBaseObjectStore(TinCanVersion version, ExternalConfiguration config) { return store; }
            public IStreamingFileStore CreateLargeDocumentStore(TinCanVersion version, ExternalConfiguration config) { return null; }
            /// <summary>
            /// Each call makes a new uniquely named folder under the temp path, so parallel runs
            /// never share attachment files.
            /// </summary>
            public IStreamingFileStore CreateLargeAttachmentStore(TinCanVersion version, ExternalConfiguration config)
            {
                string root = Path.Combine(Path.GetTempPath(), "h6-attachments-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(root);
                return new LocalStreamingFileStore(root);
            }
            public ISimpleDataHelper CreateSimpleDataHelper(TinCanVersion version, ExternalConfiguration config) { return null; }
        }

        private class Storage : V10_StatementStorage
        {
            /// <summary>
            /// Passes null for the base constructor's second argument.
            /// </summary>
            public Storage(TinCanFacilities facilities, AttachmentStorage attachments) : base(facilities, null, attachments) { }

            public void Store(Statement[] statements, MultipartInputStream parts)
            {
                StoreAttachments(statements, parts, new HashSet<string>());
            }
        }

        /// <summary>
        /// Lowercase hex of SHA-256, 64 characters; it is used both as the statement's sha2 and as
        /// the part's X-Experience-API-Hash, so the two compare equal.
        /// </summary>
        private static string Sha256(byte[] data)
        {
            using (var sha = SHA256.Create())
            {
                return EncryptUtils.ConvertDataToHexString(sha.ComputeHash(data)).ToLowerInvariant();
            }
        }

        private static V10_Statement StatementWith(string sha2)
        {
            var statement = new V10_Statement();
            // Length 5 matches "hello"; the declaration's sha2 is what ties the statement to a
            // part.
            statement.Attachments = new List<Attachment> { new Attachment { UsageType = "http://example.com/usage", ContentType = "text/plain", Length = 5, Sha2 = sha2, Display = new LangDictionary("en", "file") } };
            return statement;
        }

        /// <summary>
        /// The multipart body after the statements part (which the processor has read), positioned
        /// as StoreAttachments receives it.
        /// </summary>
        private static MultipartInputStream Parts(string sha2, string content)
        {
            // Boundary "b" with CRLF line endings; the first part is an empty statements array,
            // and the second carries the attachment with its hash header and binary content.
            string body = "--b\r\nContent-Type: application/json\r\n\r\n[]\r\n" +
                          "--b\r\nContent-Type: text/plain\r\nContent-Transfer-Encoding: binary\r\nX-Experience-API-Hash: " + sha2 + "\r\n\r\n" + content + "\r\n--b--\r\n";
            var stream = new MultipartInputStream(new InputStream(new MemoryStream(Encoding.ASCII.GetBytes(body))), "b");
            // Skips the preamble, reads the first part's headers and drains its body into a
            // discarded stream, leaving the stream at the attachment part's boundary as the
            // statement processor would.
            stream.SkipPreamble();
            stream.ReadHeaders();
            stream.ReadBodyData(new MemoryStream());
            return stream;
        }

        [Fact]
        public void DeclaredMatchingPartsAreStoredAndOthersRefused()
        {
            // Storing attachments reads no tenant setting, so no configuration is given.
            var facilities = new TinCanFacilities(TinCanVersion.V1_0_3, null, new MemoryFacilitiesFactory());
            var attachments = new AttachmentStorage(facilities, 1000000);
            var storage = new Storage(facilities, attachments);

            byte[] data = Encoding.ASCII.GetBytes("hello");
            string sha2 = Sha256(data);
            // The declared hash, the part's header hash and the content all agree, so this call
            // must succeed.
            storage.Store(new Statement[] { StatementWith(sha2) }, Parts(sha2, "hello"));
            var stored = new MemoryStream();
            // The stored bytes are read back under the key the mapper derives from the hash, which
            // shows the part is kept under its sha2.
            Copier.Copy(attachments.GetInputStream(facilities.ObjectKeyMapper.AttachmentKey(sha2)), new OutputStream(stored));
            Assert.Equal("hello", Encoding.ASCII.GetString(stored.ToArray()));

            // The hash of "other" is never stored, because each case that uses it is refused. So
            // the data-less case that declares it has nothing earlier to fall back on, while sha2,
            // stored by the first call, may be declared again with no parts at all.
            string other = Sha256(Encoding.ASCII.GetBytes("other"));
            // Content that does not match its hash.
            Assert.Throws<InvalidArgumentException>(() => storage.Store(new Statement[] { StatementWith(other) }, Parts(other, "hellx")));
            // A part no statement declares.
            Assert.Throws<InvalidArgumentException>(() => storage.Store(new Statement[] { StatementWith(sha2) }, Parts(other, "other")));
            // A declared attachment without data (and none stored before).
            Assert.Throws<InvalidArgumentException>(() => storage.Store(new Statement[] { StatementWith(other) }, null));
            // One stored earlier need not be sent again.
            storage.Store(new Statement[] { StatementWith(sha2) }, null);
        }
    }
}
