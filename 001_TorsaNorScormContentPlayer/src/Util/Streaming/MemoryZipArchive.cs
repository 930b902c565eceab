using System.IO;
using System.IO.Compression;

namespace TorsaNor.ScormContentPlayer.Util.Streaming {

    /// <summary>
    /// Entries can be added until Finish() or GetStream() is called, after which the archive is
    /// read-only.
    /// </summary>
    public class MemoryZipArchive : IMemoryZipArchive, System.IDisposable {

        private ZipArchive _zipFile;
        private MemoryStream _zipStream;
        private bool _finished;
        private bool _disposed;

        public MemoryZipArchive() {
            //Create the zip file, in memory
            _zipStream = new MemoryStream();
            // leaveOpen is true so that disposing the archive in Finish() writes the zip but
            // leaves _zipStream open for rewinding and reading.
            _zipFile = new ZipArchive(_zipStream, ZipArchiveMode.Update, true);
        }

        public MemoryZipArchive(InputStream baseContents, bool shouldClose) {
            try {
                //Create the zip file in memory
                _zipStream = new MemoryStream();
                _zipFile = new ZipArchive(_zipStream, ZipArchiveMode.Update, true);

                //read the base zip from the input stream, and copy those entries over to our base
                using (var zip = new ZipArchive(baseContents, ZipArchiveMode.Read)) {
                    //for each entry within the zip we're replacing
                    foreach (ZipArchiveEntry ze in zip.Entries) {
                        //copy that entry from the old file to this one
                        AddEntry(ze.FullName, new InputStream(ze.Open()), true);
                    }
                }
            }catch{
                if(_zipStream != null) { _zipStream.Dispose(); }
                throw;
            }finally{
                // The base stream is closed whether the copy succeeds or fails, but only when the
                // caller asked for it.
                if(shouldClose && baseContents != null){ baseContents.Dispose(); }
            }
        }

        /// <summary>
        /// Adds an entry where the contents are a string
        /// </summary>
        /// <param name="entryName">The name of the entry</param>
        /// <param name="entryContents">The contents of the entry</param>
        public void AddEntry(string entryName, string entryContents) {
            if(_disposed) { throw new System.ObjectDisposedException("MemoryZipArchive"); }
            if(_finished) { throw new System.InvalidOperationException("Cannot add an entry after Finish() or GetStream() has been called."); }

            //Create the zip entry
            ZipArchiveEntry zipEntry = _zipFile.CreateEntry(entryName);

            //actually write the value to the zip
            using (StreamWriter writer = new StreamWriter(zipEntry.Open())) {
                writer.Write(entryContents);
                writer.Flush(); //This line is magically required. Otherwise, the entry will not be the correct length for some reason
            }
        }

        /// <summary>
        /// Adds an entry where the contents are an input stream
        /// </summary>
        /// <param name="entryName">The name of the entry</param>
        /// <param name="entryContents">The contents of the entry to create</param>
        /// <param name="compress">A boolean indicating whether or not to compress the package. Setting this to false will improve upload performance for large objects
        /// where the contents being added are already compressed (eg: a large .zip containing a course)
        /// </param>
        public void AddEntry(string entryName, InputStream entryContents, bool compress) {
            if(_disposed) { throw new System.ObjectDisposedException("MemoryZipArchive"); }
            if(_finished) { throw new System.InvalidOperationException("Cannot add an entry after Finish() or GetStream() has been called."); }

            //Create the zip entry. CompressionLevel is Fastest if true, NoCompression if false
            ZipArchiveEntry zipEntry = _zipFile.CreateEntry(entryName, compress ? CompressionLevel.Fastest : CompressionLevel.NoCompression);

            //write to the entry stream manually, using a looping buffering-reading stream
            using (Stream entryStream = zipEntry.Open()) {
                entryContents.CopyTo(entryStream);
            }
        }

        /// <summary>
        /// Calls all the methods necessary to finish the archive. Since we're creating it in memory, no additional work is required.
        /// </summary>
        public void Finish() {
            if(_disposed) { throw new System.ObjectDisposedException("MemoryZipArchive"); }

            // Calling Finish() more than once does nothing, so GetStream() can follow an explicit
            // Finish().
            if(_finished) {return;} //Finish before, but called again, don't do anything
            // In Update mode the archive bytes, including the central directory, are only written
            // to _zipStream when the archive is disposed.
            _zipFile.Dispose(); //This has to happen to finish the zip archive
            _zipStream.Seek(0, SeekOrigin.Begin); //Seek back to the start of the stream, or else the package isn't uploaded correctly
            _finished = true;
        }

        /// <summary>
        /// Calls Finish() then returns the physical file in memory
        /// </summary>
        /// <returns>Physical file in memory that represents the zip</returns>
        public CrcMemoryInputStream GetStream() {
            if(_disposed) { throw new System.ObjectDisposedException("MemoryZipArchive"); }

            if(!_finished) {
                Finish();
            }

            //get the zip archive as a MemoryInputStream
            byte[] zipData = _zipStream.ToArray();
            // Clearing both fields before Dispose() keeps it from disposing the already finished
            // archive again. ToArray() has already copied the bytes, so the returned stream does
            // not depend on _zipStream.
            _zipStream = null;
            _zipFile = null;
            // After GetStream() the object counts as disposed, so any later call throws
            // ObjectDisposedException.
            Dispose();
            return new CrcMemoryInputStream(zipData);
        }

        public void Dispose() {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) {
            // Repeated calls to Dispose() do nothing.
            if(_disposed) { return; }
            _disposed = true;

            if(disposing) {
                if(_zipFile != null) {_zipFile.Dispose();}
                if(_zipStream != null) {_zipStream.Dispose();}
            }
        }
    }
}
