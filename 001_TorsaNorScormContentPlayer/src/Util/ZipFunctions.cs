/*
 * Archive and compression helpers: extracting a zip file to disk, reading one entry into memory,
 * listing entry names, zipping a directory, trimming a path to its parent, and raw deflate or
 * inflate between the player's stream types. The zip work uses System.IO.Compression, while
 * Deflate and Undeflate wrap SharpZipLib streams and hand the copying to Copier. Directory zipping
 * passes ZipEncoder so entry names are encoded with forward slashes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Streaming;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Util
{
    public class ZipFunctions
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (ZipFunctions));
     
		public static void ExtractZipFile(string filePath, string extractedFilesBaseDir)
        {            
			using (ZipArchive archive = ZipFile.OpenRead(filePath))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {					
                    // Entries ending in a slash are folder records; their directories are created
                    // as files inside them are extracted.
                    if (entry.FullName.EndsWith("/") || entry.FullName.EndsWith("\\"))
                    {
                        continue;
                    }

                    string extractFileFullPath = Path.Combine(extractedFilesBaseDir, entry.FullName);
                    string extractDirectory = Path.GetDirectoryName(extractFileFullPath);

                    if (!Directory.Exists(extractDirectory))
                    {
                        Directory.CreateDirectory(extractDirectory);
                    }

                    // The full target path is checked with ValidateZipEntryPath before the entry
                    // is written, with existing files overwritten.
                    CommonFunctions.ValidateZipEntryPath(extractFileFullPath);
					
					entry.ExtractToFile(extractFileFullPath, true);
                }
            }
        }
  
        public static Stream GetZipEntryStream(string zipPath, string entryPath)
        {
            using (ZipArchive archive = new ZipArchive(new FileStream(Path.GetFullPath(zipPath), FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // Only the entry name is lower-cased, so entryPath must already be lower case
                    // to match.
                    if (entry.FullName.ToLowerInvariant().Equals(entryPath))
                    {
                        using (Stream stream = entry.Open())
                        {
                            // Copy the whole entry into memory
                            MemoryStream ms = new MemoryStream();
                            stream.CopyTo(ms);
                            ms.Position = 0;
                            return ms;
                        }
                    }
                }
                throw new FileNotFoundException("Entry: '" + entryPath + "' not found in zip file: '" + zipPath + "'");
            }
        }

        public static IList<string> ListFilesInZip(string zipPath)
        {   
            using (ZipArchive archive = new ZipArchive(new FileStream(Path.GetFullPath(zipPath), FileMode.Open, FileAccess.Read, FileShare.Read)))
            {      
                return archive.Entries.Select(s => s.FullName).ToList();
            }
        }

        public static void ZipUpDir(string zipPath, string dirPath)
        {
            if (dirPath.EndsWith("\\"))
            {
                dirPath = dirPath.Substring(0, dirPath.Length - 1);
            }

            Logger.DebugFormat("zipping up directory {0} to zip file {1}", dirPath, zipPath);

            // The base directory itself is left out, so entry names are relative to dirPath.
            ZipFile.CreateFromDirectory(dirPath, zipPath, CompressionLevel.Fastest, false, new ZipEncoder());
        }

        public static string GetParentPath(string path)
        {
            if (path.EndsWith("/") || path.EndsWith("\\"))
            {
                path = path.Substring(0, path.Length - 1);
            }

            // With "a/b/c/" the trailing slash is trimmed and the last separator at index 3 gives
            // "a/b"; a path with no separator, or one only at index 0, gives "".
            int index = path.LastIndexOfAny(new char[] { '/', '\\' });

            if (index > 0)
            {
                return path.Substring(0, index);
            }
            else
            {
                return "";
            }
        }

        public static void Deflate(InputStream data, OutputStream compressedData)
        {
            // Disposing the deflater finishes the compressed output, so the copy must happen
            // inside this using block.
            using (DeflaterOutputStream deflater = new DeflaterOutputStream(compressedData))
            {
                Copier.Copy(data, new OutputStream(deflater));
            }
        }

        public static void Undeflate(InputStream data, OutputStream uncompressedData)
        {
            using (InflaterInputStream inflaterInputStream = new InflaterInputStream(data))
            {
                Copier.Copy(new InputStream(inflaterInputStream), uncompressedData);
            }
        }

        public class ZipEncoder : System.Text.UTF8Encoding
        {
            /// <summary>
            /// The argument true makes the encoding supply a UTF-8 byte order mark as its preamble.
            /// </summary>
            public ZipEncoder() : base(true)
            {
            }

            public override byte[] GetBytes(string s) 
            {
                // Backslashes become forward slashes before encoding, so "dir\file.htm" is written
                // as "dir/file.htm".
                s = s.Replace("\\", "/");
                return base.GetBytes(s);
            }
        }
    }
}
