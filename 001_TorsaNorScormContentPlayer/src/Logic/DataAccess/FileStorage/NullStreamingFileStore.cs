/*
 * Implements every store operation as a no-op, so code that needs a store can run without touching
 * any storage. Writes, copies, moves, deletes and clears return without doing anything, and
 * lookups answer as an empty store would. Only the two reads that need a file's content throw,
 * using FileNotFoundException as a missing local file would. Derived stores are this same
 * instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage
{
    /// <summary>
    /// A store that holds nothing: writes are dropped, it is always empty, and reading a key fails as a missing
    /// file does. Used where file migrations are switched off.
    /// </summary>
    public class NullStreamingFileStore : IStreamingFileStore
    {
        public long GetContentLength(string key)
        {
            // The key is passed as the exception's file name, so handlers that report the missing
            // file still see which key was asked for.
            throw new FileNotFoundException("The null file store holds no files.", key);
        }

        public InputStream GetInputStream(string key)
        {
            throw new FileNotFoundException("The null file store holds no files.", key);
        }

        public void CopyStream(string key, InputStream inStream)
        {
        }

        public void CopyFile(string key, string filePath)
        {
        }

        public bool Exists(string key)
        {
            return false;
        }

        public void Delete(string key, bool subkeys)
        {
        }

        public void Move(string key1, string key2)
        {
        }

        public void Copy(string key1, string key2)
        {
        }

        public void Clear()
        {
        }

        public bool IsCaseSensitiveFileSystem()
        {
            return false;
        }

        public IEnumerable<string> AsEnumerable()
        {
            // A fresh empty array, so enumerating the store yields no keys.
            return new string[0];
        }

        public bool IsEmpty
        {
            get { return true; }
        }

        public string DirectorySeparator
        {
            get { return "/"; }
        }

        [Obsolete]
        public IStreamingFileStore CreateAlternateFileStore(string rootPath)
        {
            return this;
        }

        /// <summary>
        /// Every sub-path store is this same empty instance; nothing can be written under it
        /// either.
        /// </summary>
        public IStreamingFileStore CreateSubPathFileStore(string subPath)
        {
            return this;
        }

        public string GetDisplayPath(string path)
        {
            // No storage location exists, so the path is shown unchanged.
            return path;
        }
    }
}
