/*
 * Keeps xAPI attachments in one of two places chosen by size. Content shorter than maxSizeForDb
 * bytes goes into BaseObjectStore as a byte array, while larger content is spooled to a temp file
 * and handed to LargeAttachmentStore. Reads, moves, deletes and existence checks look in
 * BaseObjectStore first and fall back to LargeAttachmentStore only when that store returns null
 * for the key.
 */
using TorsaNor.ScormContentPlayer.Util.Streaming;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using System.Text;
using System.IO;
using TorsaNor.ScormContentPlayer.Logic.Streaming;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Base.Implementation {
    public class AttachmentStorage : TinCanComponent {
        /// <summary>
        /// Byte threshold for the object store; a stream that reaches exactly this many bytes is
        /// treated as large.
        /// </summary>
        private int maxSizeForDb;

        public AttachmentStorage(TinCanFacilities tcFacilities, int maxSizeForDb) : base(tcFacilities)
        {
            this.maxSizeForDb = maxSizeForDb;
        }

        public InputStream GetInputStream(string attachmentKey) {
            var attachment = BaseObjectStore.get(attachmentKey);

            if (attachment != null)
            {
                byte[] bytes;

                // Object store values may come back as strings; they are turned into UTF-8 bytes
                // so callers always get a byte stream.
                if (attachment is string)
                {
                    bytes = Encoding.UTF8.GetBytes((string)attachment);
                }
                else
                {
                    bytes = (byte[])attachment;
                }

                return new MemoryInputStream(bytes);
            }

            return LargeAttachmentStore.GetInputStream(attachmentKey);
        }

        public void CopyStream(string attachmentKey, InputStream inStream)
        {
            MemoryOutputStream memoryStream = new MemoryOutputStream();
            // Buffers at most maxSizeForDb bytes in memory; the rest of inStream stays unread for
            // the large-file path below.
            long bytesWritten = Copier.Copy(inStream, memoryStream, maxSizeForDb, false);

            // Example with maxSizeForDb 1000: a 999-byte stream is stored in the object store,
            // while a 1000-byte stream goes to the file store even if it has already ended.
            if (bytesWritten < maxSizeForDb)
            {
                ((IObjectStore)BaseObjectStore).set(attachmentKey, memoryStream.GetAsArray());
            }
            else
            {
                string tempPath = Path.GetTempFileName();

                try
                {
                    using (OutputStream tempStream = new OutputStream(new FileStream(tempPath, FileMode.Create, FileAccess.Write)))
                    {
                        // The buffered prefix is written first so that the later copy of the
                        // unread remainder appends after it in the right order.
                        using (InputStream memoryInputStream = memoryStream.GetInputStream())
                        {
                            Copier.Copy(memoryInputStream, tempStream);
                        }
                        memoryStream.Close();

                        Copier.Copy(inStream, tempStream);
                    }

                    // Runs after the using block has closed the temp file stream, so the whole
                    // file is written before it is copied.
                    LargeAttachmentStore.CopyFile(attachmentKey, tempPath);
                }
                finally
                {
                    //Make sure to clean up the temp file
                    File.Delete(tempPath);
                }
            }
        }

        public void Move(string key1, string key2)
        {
            if (BaseObjectStore.get(key1) != null)
            {
                BaseObjectStore.move(key1, key2);
            }
            else
            {
                LargeAttachmentStore.Move(key1, key2);
            }
        }

        public void Delete(string attachmentKey)
        {
            if (BaseObjectStore.get(attachmentKey) != null)
            {
                BaseObjectStore.delete(attachmentKey);
            }
            else
            {
                LargeAttachmentStore.Delete(attachmentKey, false);
            }
        }

        public bool Exists(string attachmentKey)
        {
            object objItem = BaseObjectStore.get(attachmentKey);

            return objItem != null || LargeAttachmentStore.Exists(attachmentKey);
        }
    }
}
