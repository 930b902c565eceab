/*
 * Receives a posted course file under the form field "Filedata" and saves it into the upload
 * folder for packages. Only a non-empty file whose name ends in ".zip" (in any letter case) is
 * saved; any other request writes nothing. Saving runs on a separate thread while the request
 * thread writes a dot to the response each second until that thread ends.
 */
using System;
using System.Threading;
using Path=System.IO.Path;
using static TorsaNor.ScormContentPlayer.Logic.Integration;

namespace TorsaNor.ScormContentPlayer.WebControls
{
    public class UploadPage : System.Web.UI.Page
    {
        private System.Web.HttpPostedFile courseFile;
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            courseFile = Request.Files["Filedata"];
            if (courseFile != null)
            {
                if (courseFile.ContentLength > 0)
                {
                    if (courseFile.FileName.ToLowerInvariant().EndsWith(".zip"))
                    {
                        ThreadStart entryPoint = new ThreadStart(saveCourseFile);
                        Thread uploadFileThread = new Thread(entryPoint);
                        uploadFileThread.Start();
                        // The request thread blocks here until the save finishes. For example, a
                        // save that takes three seconds writes about three dots.
                        while (uploadFileThread.IsAlive)
                        {
                            Response.Write(".");
                            Thread.Sleep(1000);
                        }
                    }
                }
            }
        }
        public void saveCourseFile()
        {
            Logic.ExternalConfiguration config = Implementation.GetExternalConfigurationObject();
            string uploadFolder = Implementation.GetFilePathToUploadedZippedPackage(config);
            // Path.GetFileName keeps only the final name from the name the client sent. The
            // concatenation below assumes that uploadFolder already ends with a directory
            // separator.
            string fileName = Path.GetFileName(courseFile.FileName);
            string fullPath = uploadFolder + fileName;
            courseFile.SaveAs(fullPath);
        }
    }
}
