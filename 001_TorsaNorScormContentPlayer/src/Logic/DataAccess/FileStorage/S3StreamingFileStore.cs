/*
 * Maps store keys onto object names in one S3 bucket under a fixed prefix, and works each
 * operation through a new AmazonS3Client made from the stored credentials and region and disposed
 * afterwards. Keys and the root are normalized to '/' with no leading or trailing slash, so
 * "\a\b/" and "a/b" name the same object. Folder operations list every object under "name/" page
 * by page with ListObjectsV2, read the whole list, then copy or delete each object one request at
 * a time. Move is a Copy followed by a recursive Delete, so the copy is finished before any source
 * object is removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage
{
    /// <summary>
    /// A file store in an S3 bucket: a key is an object name under the store's root prefix, with '/' between
    /// folders. Folders exist only as prefixes of object names.
    /// </summary>
    public class S3StreamingFileStore : IStreamingFileStore
    {
        private readonly string secretId;
        private readonly string secretKey;
        private readonly string regionName;
        private readonly string bucketName;
        private readonly string rootPrefix;

        public S3StreamingFileStore(string secretId, string secretKey, string regionName, string bucketName, string rootPath)
        {
            if (string.IsNullOrEmpty(bucketName))
            {
                throw new ArgumentException("An S3 bucket name is required", "bucketName");
            }
            this.secretId = secretId;
            this.secretKey = secretKey;
            this.regionName = regionName;
            this.bucketName = bucketName;
            rootPrefix = Normalize(rootPath);
        }

        private static string Normalize(string path)
        {
            // Null becomes empty, backslashes become '/', and slashes at either end are trimmed:
            // "\docs\x/" becomes "docs/x".
            return (path ?? "").Replace('\\', '/').Trim('/');
        }

        /// <summary>
        /// With root prefix "content", key "a/b" maps to "content/a/b" and the empty key to
        /// "content"; with no prefix the key is used as it is.
        /// </summary>
        private string ObjectName(string key)
        {
            string k = Normalize(key);
            if (rootPrefix.Length == 0)
            {
                return k;
            }
            return k.Length == 0 ? rootPrefix : rootPrefix + "/" + k;
        }

        /// <summary>
        /// A new client for each operation, disposed by the caller's using block.
        /// </summary>
        private IAmazonS3 CreateClient()
        {
            return new AmazonS3Client(new BasicAWSCredentials(secretId, secretKey), RegionEndpoint.GetBySystemName(regionName));
        }

        /// <summary>
        /// Follows NextContinuationToken until a response is not truncated, so names on every page
        /// are returned; the iterator is lazy and lists nothing until enumerated.
        /// </summary>
        private IEnumerable<string> ObjectNamesUnder(IAmazonS3 client, string prefix)
        {
            var request = new ListObjectsV2Request { BucketName = bucketName, Prefix = prefix };
            ListObjectsV2Response response;
            do
            {
                response = client.ListObjectsV2(request);
                foreach (S3Object obj in response.S3Objects)
                {
                    yield return obj.Key;
                }
                request.ContinuationToken = response.NextContinuationToken;
            } while (response.IsTruncated);
        }

        /// <summary>
        /// Adds "/" so "content/a" matches "content/a/x" but not "content/ab"; an empty name gives
        /// "", which matches every object in the bucket.
        /// </summary>
        private string FolderPrefix(string key)
        {
            string name = ObjectName(key);
            return name.Length == 0 ? "" : name + "/";
        }

        public long GetContentLength(string key)
        {
            using (IAmazonS3 client = CreateClient())
            {
                return client.GetObjectMetadata(bucketName, ObjectName(key)).ContentLength;
            }
        }

        /// <summary>
        /// The whole object is read into memory before the client and response are disposed, so the
        /// returned stream stays readable after they close.
        /// </summary>
        public InputStream GetInputStream(string key)
        {
            using (IAmazonS3 client = CreateClient())
            using (GetObjectResponse response = client.GetObject(bucketName, ObjectName(key)))
            {
                var buffer = new MemoryStream();
                Copier.Copy(response.ResponseStream, buffer);
                buffer.Position = 0;
                return new InputStream(buffer);
            }
        }

        /// <summary>
        /// The input is buffered in memory first and uploaded with one PutObject of that buffer.
        /// </summary>
        public void CopyStream(string key, InputStream inStream)
        {
            using (IAmazonS3 client = CreateClient())
            {
                var buffer = new MemoryStream();
                Copier.Copy(inStream, buffer);
                buffer.Position = 0;
                client.PutObject(new PutObjectRequest { BucketName = bucketName, Key = ObjectName(key), InputStream = buffer });
            }
        }

        public void CopyFile(string key, string filePath)
        {
            using (IAmazonS3 client = CreateClient())
            {
                client.PutObject(new PutObjectRequest { BucketName = bucketName, Key = ObjectName(key), FilePath = filePath });
            }
        }

        /// <summary>
        /// Lists at most one object starting with the object name and answers from that first key
        /// alone: true when it is the exact name or lies under the folder prefix.
        /// </summary>
        public bool Exists(string key)
        {
            using (IAmazonS3 client = CreateClient())
            {
                var response = client.ListObjectsV2(new ListObjectsV2Request
                    { BucketName = bucketName, Prefix = ObjectName(key), MaxKeys = 1 });
                foreach (S3Object obj in response.S3Objects)
                {
                    return obj.Key == ObjectName(key) || obj.Key.StartsWith(FolderPrefix(key), StringComparison.Ordinal);
                }
                return false;
            }
        }

        /// <summary>
        /// Deletes the exact object, then with subkeys every object under "name/"; the list is read
        /// completely before the first delete.
        /// </summary>
        public void Delete(string key, bool subkeys)
        {
            using (IAmazonS3 client = CreateClient())
            {
                client.DeleteObject(bucketName, ObjectName(key));
                if (subkeys)
                {
                    foreach (string name in new List<string>(ObjectNamesUnder(client, FolderPrefix(key))))
                    {
                        client.DeleteObject(bucketName, name);
                    }
                }
            }
        }

        public void Move(string key1, string key2)
        {
            Copy(key1, key2);
            Delete(key1, true);
        }

        /// <summary>
        /// Copies the exact object and everything under "source/": with source "r/x" and target
        /// "r/y", "r/x/1.txt" becomes "r/y/1.txt", while "r/xy" is skipped by the "/" check.
        /// </summary>
        public void Copy(string key1, string key2)
        {
            using (IAmazonS3 client = CreateClient())
            {
                string source = ObjectName(key1);
                string target = ObjectName(key2);
                var names = new List<string>(ObjectNamesUnder(client, source));
                foreach (string name in names)
                {
                    if (name == source)
                    {
                        client.CopyObject(bucketName, name, bucketName, target);
                    }
                    else if (name.StartsWith(source + "/", StringComparison.Ordinal))
                    {
                        client.CopyObject(bucketName, name, bucketName, target + name.Substring(source.Length));
                    }
                }
            }
        }

        /// <summary>
        /// Deletes every object under the root prefix; with no root prefix the folder prefix is
        /// empty and every object in the bucket is deleted.
        /// </summary>
        public void Clear()
        {
            using (IAmazonS3 client = CreateClient())
            {
                foreach (string name in new List<string>(ObjectNamesUnder(client, FolderPrefix(""))))
                {
                    client.DeleteObject(bucketName, name);
                }
            }
        }

        public bool IsCaseSensitiveFileSystem()
        {
            return true;
        }

        /// <summary>The keys of all objects under the root.</summary>
        public IEnumerable<string> AsEnumerable()
        {
            // The client is created when enumeration starts and disposed when it ends; each name
            // loses the root prefix and its slash, so "content/a/b.txt" yields "a/b.txt".
            string prefix = FolderPrefix("");
            using (IAmazonS3 client = CreateClient())
            {
                foreach (string name in new List<string>(ObjectNamesUnder(client, prefix)))
                {
                    yield return name.Substring(prefix.Length);
                }
            }
        }

        public bool IsEmpty
        {
            get
            {
                // Empty when AsEnumerable yields no first key; disposing the enumerator also
                // disposes the client the iterator created.
                using (IEnumerator<string> e = AsEnumerable().GetEnumerator())
                {
                    return !e.MoveNext();
                }
            }
        }

        public string DirectorySeparator
        {
            get { return "/"; }
        }

        [Obsolete]
        public IStreamingFileStore CreateAlternateFileStore(string rootPath)
        {
            return new S3StreamingFileStore(secretId, secretKey, regionName, bucketName, rootPath);
        }

        public IStreamingFileStore CreateSubPathFileStore(string subPath)
        {
            // The sub-store's root is this store's full object name for subPath, so a key under it
            // resolves inside this store's prefix.
            return new S3StreamingFileStore(secretId, secretKey, regionName, bucketName, ObjectName(subPath));
        }

        public string GetDisplayPath(string path)
        {
            return "s3://" + bucketName + "/" + ObjectName(path);
        }
    }
}
