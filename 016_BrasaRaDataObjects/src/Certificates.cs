/*
 * Builds the HTTP download of issued certificates from the Certificates folder under the data
 * directory, returning one PDF as it stands or several as a zip, and 404 when none of the files
 * are found. All work is done synchronously and the result is wrapped in a completed task.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    public static class Certificates
    {
        public static string CertificatesFolder()
        {
            return Path.Combine(Database.DataDirectory, "Certificates");
        }

        /// <summary>The certificates' PDF files: one certificate as its PDF, several as a zip of them.</summary>
        public static Task<HttpResponseMessage> DownloadCertificates(List<CertificatesIssued> certificates)
        {
            var response = new HttpResponseMessage(HttpStatusCode.OK);
            var files = new List<string>();
            foreach (CertificatesIssued certificate in certificates)
            {
                // Path.GetFileName keeps only the name, so files are read only from the
                // certificates folder itself.
                string file = string.IsNullOrEmpty(certificate.FileName) ? null : Path.Combine(CertificatesFolder(), Path.GetFileName(certificate.FileName));
                // Certificates with no file name or a missing file are skipped without error.
                if (file != null && File.Exists(file))
                {
                    files.Add(file);
                }
            }
            if (files.Count == 0)
            {
                // Returns a new 404 response with no content.
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.NotFound));
            }
            if (files.Count == 1)
            {
                response.Content = new ByteArrayContent(File.ReadAllBytes(files[0]));
                response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/pdf");
                response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = Path.GetFileName(files[0]) };
                return Task.FromResult(response);
            }
            using (var buffer = new MemoryStream())
            {
                // leaveOpen is true so the buffer survives disposing the archive, which has to
                // finish writing before the buffer is read.
                using (var zip = new ZipArchive(buffer, ZipArchiveMode.Create, true))
                {
                    foreach (string file in files)
                    {
                        ZipArchiveEntry entry = zip.CreateEntry(Path.GetFileName(file));
                        using (Stream output = entry.Open())
                        using (Stream input = File.OpenRead(file))
                        {
                            input.CopyTo(output);
                        }
                    }
                }
                // The whole zip is held in memory as one byte array.
                response.Content = new ByteArrayContent(buffer.ToArray());
            }
            response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/zip");
            response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = "Certificates.zip" };
            return Task.FromResult(response);
        }
    }
}
