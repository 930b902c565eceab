/*
 * Saves an uploaded zip and checks it as a sign-in sheet template. If a template folder with the
 * same base name exists, it returns a DirectoryExists result without reading the archive.
 * Otherwise it opens the saved zip and looks for an entry named classroom.docx. When that entry is
 * missing, it deletes the same-named file in the temporary folder and returns a ZipFileResult with
 * Error true. When the entry is present, it returns Error false.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Web;
using Telerik.Web.UI;
using BrasaRa.DataObjects;

namespace BrasaRa.Utilities
{
    public class PLITemplateHandler : AsyncUploadHandler
    {
        protected override IAsyncUploadResult Process(UploadedFile file, HttpContext context, IAsyncUploadConfiguration configuration, string tempFileName)
        {
            //Make sure the target folder exists before saving.
            System.IO.Directory.CreateDirectory(configuration.TargetFolder);
            string targetFolder = configuration.TargetFolder;
            string targetPath = GetTargetPath(targetFolder, file.GetName());
            file.SaveAs(targetPath, true);

            ZipFileResult result = (ZipFileResult)CreateDefaultUploadResult<ZipFileResult>(file);
            // Both results are built up front. result2 keeps Exists "true" and is used only on the
            // early return.
            DirectoryExists result2 = (DirectoryExists)CreateDefaultUploadResult<DirectoryExists>(file);

            //Check to see if template already exists
            if (System.IO.Directory.Exists(BrasaRa.DataObjects.Paths.GetSignInSheetsCustomTemplateFolder() + file.GetNameWithoutExtension()))
            {
                return result2;
            }

            // The save must come first, because the archive is read from that saved copy at
            // targetPath.
            using (ZipArchive archive = System.IO.Compression.ZipFile.OpenRead(targetPath))
            {
                // Entry.Name is only the last path segment, matched without regard to case, so
                // "docs/Classroom.DOCX" also counts.
                var checkDocxFile = archive.Entries.Any(entry =>
                    entry.Name.Equals("classroom.docx", StringComparison.OrdinalIgnoreCase));

                if (!checkDocxFile) 
                { 
                    File.Delete(configuration.TempTargetFolder + "\\" + Path.GetFileName(file.GetName()));
                    return result; 
                }               

            };            

            // Error defaults to true, so only archives holding the entry report false.
            result.Error = false;
            return result;
            
        }

        private static string GetTargetPath(string folder, string fileName)
        {
            // The path holds only the file-name part inside the target folder, and anything that
            // resolves to the folder itself is rejected with a 400.
            string baseFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(baseFolder, Path.GetFileName(fileName)));
            if (!fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase) || fullPath.Length == baseFolder.Length)
            {
                throw new HttpException(400, "Invalid file name.");
            }
            return fullPath;
        }
        
    }
    public class ZipFileResult : AsyncUploadResult
    {
        public bool Error = true;        
    }
    public class DirectoryExists : AsyncUploadResult
    {
        public string Exists = "true";
    }
}
