/*
 * Path helpers for an IStreamingFileStore: one picks a directory name that is not yet in use, the
 * other joins two path parts with the store's separator.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage
{
    public class StreamingFileStoreHelper
    {
        public static string GetDirectoryUseDateToAvoidConflict(IStreamingFileStore fileStore, string directory)
        {
            if (!fileStore.Exists(directory))
            {
                return directory;
            }

            // If "out" exists, the next candidate is "out-" plus the current time as
            // yyyyMMddHHmmss. If that also exists, "_0", "_1" and so on are tried.
            var origDirectory = directory + DateTime.Now.ToString("-yyyyMMddHHmmss");
            var newDirectory = origDirectory;
            var index = 0;
            while (fileStore.Exists(newDirectory))
            {
                newDirectory = origDirectory + "_" + index++;
            }

            return newDirectory;
        }

        public static string CombinePath(IStreamingFileStore fileStore, string part1, string part2)
        {
            // Only one separator is trimmed on each side: with "/", "a/" and "/b" give "a/b",
            // while "a//" and "b" give "a//b".
            if (part1.EndsWith(fileStore.DirectorySeparator))
            {
                part1 = part1.Substring(0, part1.Length - 1);
            }

            if (part2.StartsWith(fileStore.DirectorySeparator))
            {
                part2 = part2.Substring(1);
            }

            return part1 + fileStore.DirectorySeparator + part2;
        }
    }
}
