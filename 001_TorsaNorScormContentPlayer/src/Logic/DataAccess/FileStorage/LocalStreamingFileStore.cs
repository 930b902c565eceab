/*
 * Maps store keys onto paths under one absolute root folder and carries out each store operation
 * with System.IO file and directory calls. Every key, whether it uses '/' or '\' and whether or
 * not it has a leading separator, passes through FullPath before use. Writes, copies and moves
 * create missing parent folders first, so callers need not create folders. Listing turns paths
 * back into '/'-separated keys relative to the root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage
{
    /// <summary>
    /// A file store over a folder of the local file system: keys are paths relative to the root
    /// (either separator is accepted).
    /// </summary>
    public class LocalStreamingFileStore : IStreamingFileStore
    {
        /// <summary>
        /// Absolute path from Path.GetFullPath, so full paths under it start with exactly this
        /// text; AsEnumerable relies on that when it cuts the root off.
        /// </summary>
        private readonly string rootPath;

        public LocalStreamingFileStore(string rootPath)
        {
            this.rootPath = Path.GetFullPath(rootPath);
        }

        public string RootPath
        {
            get { return rootPath; }
        }

        /// <summary>
        /// Both separators become the platform separator and a leading one is trimmed, because
        /// Path.Combine would return a rooted second part on its own; on Windows "/docs\a.txt"
        /// becomes root\docs\a.txt, and a null or empty key means the root itself.
        /// </summary>
        private string FullPath(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return rootPath;
            }
            string relative = key.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar)
                                 .TrimStart(Path.DirectorySeparatorChar);
            return Path.Combine(rootPath, relative);
        }

        /// <summary>
        /// The file system path of a key.
        /// </summary>
        public string GetUnderlyingFilePath(string key)
        {
            return FullPath(key);
        }

        public long GetContentLength(string key)
        {
            return new FileInfo(FullPath(key)).Length;
        }

        public InputStream GetInputStream(string key)
        {
            return new FileInputStream(FullPath(key));
        }

        /// <summary>
        /// FileMode.Create overwrites an existing file; the stream is copied to the end and the
        /// output file closed, while inStream is left to the caller.
        /// </summary>
        public void CopyStream(string key, InputStream inStream)
        {
            string path = FullPath(key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var output = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                Copier.Copy(inStream, output);
            }
        }

        public void CopyFile(string key, string filePath)
        {
            string path = FullPath(key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Copy(filePath, path, true);
        }

        /// <summary>
        /// A key names either a file or a folder, so both are checked.
        /// </summary>
        public bool Exists(string key)
        {
            string path = FullPath(key);
            return File.Exists(path) || Directory.Exists(path);
        }

        /// <summary>
        /// A file is deleted outright; a folder is deleted recursively only when subkeys is true,
        /// and Directory.Delete throws on a non-empty folder otherwise; a missing key does nothing.
        /// </summary>
        public void Delete(string key, bool subkeys)
        {
            string path = FullPath(key);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            else if (Directory.Exists(path))
            {
                Directory.Delete(path, subkeys);
            }
        }

        /// <summary>
        /// File.Move here does not overwrite, so an existing target file is deleted first; folders
        /// are moved whole with Directory.Move.
        /// </summary>
        public void Move(string key1, string key2)
        {
            string source = FullPath(key1);
            string target = FullPath(key2);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            if (Directory.Exists(source))
            {
                Directory.Move(source, target);
            }
            else
            {
                if (File.Exists(target))
                {
                    File.Delete(target);
                }
                File.Move(source, target);
            }
        }

        /// <summary>
        /// A folder is copied file by file, keeping paths relative to the source: root\a\b\c.txt
        /// copied from key "a" to key "z" lands at root\z\b\c.txt, overwriting existing files.
        /// </summary>
        public void Copy(string key1, string key2)
        {
            string source = FullPath(key1);
            string target = FullPath(key2);
            if (Directory.Exists(source))
            {
                foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                {
                    string destination = Path.Combine(target, file.Substring(source.Length).TrimStart(Path.DirectorySeparatorChar));
                    Directory.CreateDirectory(Path.GetDirectoryName(destination));
                    File.Copy(file, destination, true);
                }
            }
            else
            {
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(source, target, true);
            }
        }

        /// <summary>
        /// Empties the root but keeps the root folder itself: loose files first, then each
        /// subfolder recursively.
        /// </summary>
        public void Clear()
        {
            if (!Directory.Exists(rootPath))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(rootPath))
            {
                File.Delete(file);
            }
            foreach (string dir in Directory.GetDirectories(rootPath))
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Treats the file system as case-sensitive exactly when the platform separator is '/',
        /// which makes Windows count as case-insensitive.
        /// </summary>
        public bool IsCaseSensitiveFileSystem()
        {
            return Path.DirectorySeparatorChar == '/';
        }

        /// <summary>
        /// The keys of all files under the root, with '/' between folders.
        /// </summary>
        public IEnumerable<string> AsEnumerable()
        {
            if (!Directory.Exists(rootPath))
            {
                yield break;
            }
            foreach (string file in Directory.GetFiles(rootPath, "*", SearchOption.AllDirectories))
            {
                // Cuts off the root and the following separator, then uses '/': root\a\b.txt
                // becomes "a/b.txt" on any platform.
                yield return file.Substring(rootPath.Length).TrimStart(Path.DirectorySeparatorChar)
                                 .Replace(Path.DirectorySeparatorChar, '/');
            }
        }

        public bool IsEmpty
        {
            get
            {
                // A missing root counts as empty, as does a root with no files or folders.
                return !Directory.Exists(rootPath) || Directory.GetFileSystemEntries(rootPath).Length == 0;
            }
        }

        public string DirectorySeparator
        {
            get { return Path.DirectorySeparatorChar.ToString(); }
        }

        [Obsolete]
        public IStreamingFileStore CreateAlternateFileStore(string rootPath)
        {
            return new LocalStreamingFileStore(rootPath);
        }

        public IStreamingFileStore CreateSubPathFileStore(string subPath)
        {
            // The sub-store's root is this store's path for subPath, so its keys resolve under
            // that folder.
            return new LocalStreamingFileStore(FullPath(subPath));
        }

        public string GetDisplayPath(string path)
        {
            return FullPath(path);
        }

        public override string ToString()
        {
            return rootPath;
        }
    }
}
