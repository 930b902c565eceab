/*
 * Passes every call through to another streaming file store, lower-casing each key, key pair,
 * sub-path and display path with the invariant culture on the way in. Results come back unchanged,
 * so AsEnumerable lists keys exactly as the wrapped store holds them. RepairCase walks that
 * listing and moves mixed-case entries to their folded keys. Sub-stores are wrapped again so the
 * rule carries down.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage
{
    /// <summary>
    /// Makes keys case-insensitive over any file store by lower-casing every key before it reaches the wrapped
    /// store. RepairCase brings files written under mixed-case keys into line.
    /// </summary>
    public class ToLowerFileStoreWrapper : IStreamingFileStore
    {
        private readonly IStreamingFileStore wrapped;

        /// <summary>
        /// A null store is refused here, so every method below can use wrapped without checking it.
        /// </summary>
        public ToLowerFileStoreWrapper(IStreamingFileStore wrapped)
        {
            if (wrapped == null)
            {
                throw new ArgumentNullException("wrapped");
            }
            this.wrapped = wrapped;
        }

        public IStreamingFileStore Wrapped
        {
            get { return wrapped; }
        }

        /// <summary>
        /// Null passes through as null; any other key is folded culture-independently, so
        /// "Course/Index.HTML" becomes "course/index.html" on every machine.
        /// </summary>
        private static string Lower(string key)
        {
            return key == null ? null : key.ToLowerInvariant();
        }

        /// <summary>
        /// Moves every file whose key has upper-case letters to the lower-cased key.
        /// </summary>
        public void RepairCase()
        {
            // The listing is copied into a list first so the loop walks a fixed snapshot while
            // Move changes the store.
            foreach (string key in new List<string>(wrapped.AsEnumerable()))
            {
                string lower = Lower(key);
                if (lower != key)
                {
                    // The raw key goes straight to the wrapped store; this wrapper's own Move
                    // would lower the source key as well and name the target instead of the file.
                    wrapped.Move(key, lower);
                }
            }
        }

        public long GetContentLength(string key)
        {
            return wrapped.GetContentLength(Lower(key));
        }

        public InputStream GetInputStream(string key)
        {
            return wrapped.GetInputStream(Lower(key));
        }

        public void CopyStream(string key, InputStream inStream)
        {
            wrapped.CopyStream(Lower(key), inStream);
        }

        public void CopyFile(string key, string filePath)
        {
            wrapped.CopyFile(Lower(key), filePath);
        }

        public bool Exists(string key)
        {
            return wrapped.Exists(Lower(key));
        }

        public void Delete(string key, bool subkeys)
        {
            wrapped.Delete(Lower(key), subkeys);
        }

        public void Move(string key1, string key2)
        {
            wrapped.Move(Lower(key1), Lower(key2));
        }

        public void Copy(string key1, string key2)
        {
            wrapped.Copy(Lower(key1), Lower(key2));
        }

        public void Clear()
        {
            wrapped.Clear();
        }

        public bool IsCaseSensitiveFileSystem()
        {
            return false;
        }

        public IEnumerable<string> AsEnumerable()
        {
            // Keys are not lowered here, so mixed-case entries keep showing until RepairCase has
            // run.
            return wrapped.AsEnumerable();
        }

        public bool IsEmpty
        {
            get { return wrapped.IsEmpty; }
        }

        public string DirectorySeparator
        {
            get { return wrapped.DirectorySeparator; }
        }

        [Obsolete]
        public IStreamingFileStore CreateAlternateFileStore(string rootPath)
        {
            return new ToLowerFileStoreWrapper(wrapped.CreateAlternateFileStore(rootPath));
        }

        public IStreamingFileStore CreateSubPathFileStore(string subPath)
        {
            // The sub-path is lowered to match keys written through this wrapper, and the new
            // store is wrapped again so its keys fold too.
            return new ToLowerFileStoreWrapper(wrapped.CreateSubPathFileStore(Lower(subPath)));
        }

        public string GetDisplayPath(string path)
        {
            return wrapped.GetDisplayPath(Lower(path));
        }
    }
}
