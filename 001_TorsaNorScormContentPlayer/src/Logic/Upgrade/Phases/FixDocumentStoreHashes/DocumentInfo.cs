/*
 * Holds one document's id hash, context hash and object store key with private setters. The
 * constructor rejects a null or empty hash or key with ArgumentNullException, so every instance
 * carries all three values.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.FixDocumentStoreHashes
{
    public class DocumentInfo
    {
        public DocumentInfo(byte[] idHash, byte[] contextHash, string objectStoreKey)
        {
            if (idHash == null || idHash.Length == 0) { throw new ArgumentNullException("idHash"); }
            if (contextHash == null || contextHash.Length == 0) { throw new ArgumentNullException("contextHash"); }
            if (String.IsNullOrEmpty(objectStoreKey)) { throw new ArgumentNullException("objectStoreKey"); }

            IdHash = idHash;
            ContextHash = contextHash;
            ObjectStoreKey = objectStoreKey;
        }

        public byte[] IdHash { get; private set; }
        public byte[] ContextHash { get; private set; }
        public string ObjectStoreKey { get; private set; }
    }
}
