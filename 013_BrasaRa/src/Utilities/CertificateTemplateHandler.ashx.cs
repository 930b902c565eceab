/*
 * Saves an uploaded file into the configured target folder and reports whether a certificate
 * template folder with the file's base name already exists. Process creates the folder, builds the
 * save path through GetTargetPath and overwrites any earlier copy. It then returns a
 * TemplateDirectoryExists result.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Web;
using Telerik.Web.UI;


namespace BrasaRa.Utilities
{
    public class CertificateTemplateHandler : AsyncUploadHandler
    {
        protected override IAsyncUploadResult Process(UploadedFile file, HttpContext context, IAsyncUploadConfiguration configuration, string tempFileName)
        {
            //Make sure the target folder exists before saving.
            System.IO.Directory.CreateDirectory(configuration.TargetFolder);
            string targetFolder = configuration.TargetFolder;
            file.SaveAs(GetTargetPath(targetFolder, file.GetName()), true);

            // Exists starts as "true" and changes only when no folder named after the file
            // (without extension) exists under the custom template folder.
            TemplateDirectoryExists result = (TemplateDirectoryExists)CreateDefaultUploadResult<TemplateDirectoryExists>(file);

            //Check to see if template already exists
            if (System.IO.Directory.Exists(BrasaRa.DataObjects.Paths.GetCertificatesCustomTemplateFolder() + "\\" + file.GetNameWithoutExtension()))
            {
                return result;
            }
            else
            {
                result.Exists = "false";
            }
            return result;
        }      

        private static string GetTargetPath(string folder, string fileName)
        {
            // The trailing separator keeps a sibling such as "uploads2" from passing the prefix
            // test for "uploads".
            string baseFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFileName drops any directory part, so "..\\x.zip" becomes "x.zip". A name that
            // resolves to the folder itself, such as an empty name, is rejected with a 400.
            string fullPath = Path.GetFullPath(Path.Combine(baseFolder, Path.GetFileName(fileName)));
            if (!fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase) || fullPath.Length == baseFolder.Length)
            {
                throw new HttpException(400, "Invalid file name.");
            }
            return fullPath;
        }
        
    }
    public class TemplateDirectoryExists : AsyncUploadResult
    {
        public string Exists = "true";
    }
}
