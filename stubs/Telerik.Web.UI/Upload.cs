// Stand-in for the package Telerik.Web.UI (no registry here serves it): file uploads. RadUpload takes the files posted
// with the page; RadAsyncUpload posts each file to an AsyncUploadHandler, which saves it by a configuration kept in the
// session (the browser only carries its key), and keeps the result for the page's next post.
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    /// <summary>A file received from the browser.</summary>
    public class UploadedFile
    {
        private readonly HttpPostedFile posted;
        private readonly string savedPath;

        public UploadedFile(HttpPostedFile posted)
        {
            this.posted = posted;
            FileName = Path.GetFileName(posted.FileName);
            ContentType = posted.ContentType;
            ContentLength = posted.ContentLength;
        }

        /// <summary>A file already saved at savedPath (by an AsyncUploadHandler).</summary>
        public UploadedFile(string fileName, string contentType, long contentLength, string savedPath)
        {
            FileName = fileName;
            ContentType = contentType;
            ContentLength = contentLength;
            this.savedPath = savedPath;
        }

        public string FileName { get; private set; }
        public string ContentType { get; private set; }
        public long ContentLength { get; private set; }

        public Stream InputStream
        {
            get { return posted != null ? posted.InputStream : (Stream)File.OpenRead(savedPath); }
        }

        public string GetName()
        {
            return FileName;
        }

        public string GetNameWithoutExtension()
        {
            return Path.GetFileNameWithoutExtension(FileName);
        }

        public string GetExtension()
        {
            return Path.GetExtension(FileName);
        }

        public void SaveAs(string fileName)
        {
            SaveAs(fileName, true);
        }

        public void SaveAs(string fileName, bool overwrite)
        {
            if (!overwrite && File.Exists(fileName))
            {
                throw new IOException("The file already exists: " + fileName);
            }
            if (posted != null)
            {
                posted.SaveAs(fileName);
            }
            else if (!string.Equals(Path.GetFullPath(savedPath), Path.GetFullPath(fileName), StringComparison.Ordinal))
            {
                File.Copy(savedPath, fileName, true);
            }
        }
    }

    public class UploadedFileCollection : List<UploadedFile>
    {
    }

    /// <summary>Uploads with the page's post: one &lt;input type="file"&gt; per allowed file.</summary>
    public class RadUpload : WebControl
    {
        private UploadedFileCollection uploadedFiles;

        /// <summary>
        /// Ignored in this stub, which renders only bare file inputs, without the add, remove and
        /// clear buttons this setting controls in the library.
        /// </summary>
        public int ControlObjectsVisibility { get; set; }
        public int MaxFileInputsCount { get; set; } = 1;
        public string[] AllowedFileExtensions { get; set; }
        /// <summary>
        /// Never read here, so posted files are not saved to this folder automatically as the
        /// library does; callers must call SaveAs themselves.
        /// </summary>
        public string TargetFolder { get; set; }

        public UploadedFileCollection UploadedFiles
        {
            get
            {
                if (uploadedFiles == null)
                {
                    uploadedFiles = new UploadedFileCollection();
                    var files = HttpContext.Current == null ? null : HttpContext.Current.Request.Files;
                    if (files != null)
                    {
                        for (int i = 0; i < files.Count; i++)
                        {
                            if (files.AllKeys[i] == UniqueID && files[i] != null && files[i].ContentLength > 0 && Allowed(files[i].FileName))
                            {
                                uploadedFiles.Add(new UploadedFile(files[i]));
                            }
                        }
                    }
                }
                return uploadedFiles;
            }
        }

        private bool Allowed(string fileName)
        {
            if (AllowedFileExtensions == null || AllowedFileExtensions.Length == 0) return true;
            return Array.Exists(AllowedFileExtensions, x => string.Equals(x, Path.GetExtension(fileName), StringComparison.OrdinalIgnoreCase));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page.Form != null) Page.Form.Enctype = "multipart/form-data";
        }

        protected override void Render(HtmlTextWriter writer)
        {
            for (int i = 0; i < Math.Max(1, MaxFileInputsCount); i++)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "file");
                writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + (i == 0 ? "" : "_" + i));
                if (AllowedFileExtensions != null && AllowedFileExtensions.Length > 0) writer.AddAttribute("accept", string.Join(",", AllowedFileExtensions));
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
            }
        }
    }

    /// <summary>What an AsyncUploadHandler is told: where to save, how big a file may be.</summary>
    public interface IAsyncUploadConfiguration
    {
        string TargetFolder { get; set; }
        string TempTargetFolder { get; set; }
        int MaxFileSize { get; set; }
        TimeSpan TimeToLive { get; set; }
    }

    public class AsyncUploadConfiguration : IAsyncUploadConfiguration
    {
        public string TargetFolder { get; set; }
        public string TempTargetFolder { get; set; }
        public int MaxFileSize { get; set; }
        public TimeSpan TimeToLive { get; set; }
    }

    /// <summary>What an AsyncUploadHandler answers for one file (serialised to the browser as JSON).</summary>
    public interface IAsyncUploadResult
    {
        string FileName { get; set; }
        string ContentType { get; set; }
        long ContentLength { get; set; }
    }

    public class AsyncUploadResult : IAsyncUploadResult
    {
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public long ContentLength { get; set; }
    }

    /// <summary>
    /// An upload that goes ahead of the page's post, to HttpHandlerUrl (an AsyncUploadHandler); the page's
    /// UploadedFiles are then the files that handler saved under this control's configuration.
    /// </summary>
    public class RadAsyncUpload : WebControl
    {
        internal const string SessionPrefix = "Telerik.AsyncUpload.";

        private IAsyncUploadConfiguration configuration;

        /// <summary>
        /// Only copied into the upload configuration; neither this control nor the default handler
        /// moves files there, whereas the library saves valid uploads to TargetFolder on postback.
        /// </summary>
        public string TargetFolder { get; set; }
        public string TemporaryFolder { get; set; }
        public int MaxFileSize { get; set; }
        public string HttpHandlerUrl { get; set; }
        public string[] AllowedFileExtensions { get; set; }
        /// <summary>
        /// Not used by Render, which always writes a single file input; in the library it limits
        /// how many files can be chosen.
        /// </summary>
        public int MaxFileInputsCount { get; set; } = 1;
        public string OnClientFileUploaded { get; set; }

        public IAsyncUploadConfiguration UploadConfiguration
        {
            get { return configuration; }
            set { configuration = value; }
        }

        public T CreateDefaultUploadConfiguration<T>() where T : IAsyncUploadConfiguration, new()
        {
            var created = new T
            {
                TargetFolder = TargetFolder,
                TempTargetFolder = TemporaryFolder,
                MaxFileSize = MaxFileSize,
                TimeToLive = TimeSpan.FromHours(4)
            };
            configuration = created;
            return created;
        }

        private string Key
        {
            get
            {
                string key = (string)ViewState["Key"];
                if (key == null)
                {
                    key = Guid.NewGuid().ToString("N");
                    ViewState["Key"] = key;
                }
                return key;
            }
        }

        /// <summary>The files saved for this control since the page was shown.</summary>
        public UploadedFileCollection UploadedFiles
        {
            get
            {
                var session = HttpContext.Current == null ? null : HttpContext.Current.Session;
                var files = session == null ? null : session[SessionPrefix + Key + ".Files"] as UploadedFileCollection;
                return files ?? new UploadedFileCollection();
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            var session = HttpContext.Current == null ? null : HttpContext.Current.Session;
            if (session != null)
            {
                IAsyncUploadConfiguration config = configuration ?? new AsyncUploadConfiguration { TargetFolder = TargetFolder, TempTargetFolder = TemporaryFolder, MaxFileSize = MaxFileSize };
                if (string.IsNullOrEmpty(config.TargetFolder)) config.TargetFolder = TargetFolder;
                session[SessionPrefix + Key] = config;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute("data-handler", ResolveUrl(string.IsNullOrEmpty(HttpHandlerUrl) ? "~/Telerik.Web.UI.WebResource.axd?type=rau" : HttpHandlerUrl));
            writer.AddAttribute("data-key", Key);
            if (!string.IsNullOrEmpty(OnClientFileUploaded)) writer.AddAttribute("data-onuploaded", OnClientFileUploaded);
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "file");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "_file");
            if (AllowedFileExtensions != null && AllowedFileExtensions.Length > 0) writer.AddAttribute("accept", string.Join(",", AllowedFileExtensions));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            writer.RenderEndTag();
        }
    }

    /// <summary>
    /// Receives one file posted by a RadAsyncUpload (form fields "key" and the file), looks up that control's
    /// configuration in the session, calls Process and answers its result as JSON.
    /// </summary>
    public class AsyncUploadHandler : IHttpHandler, IRequiresSessionState
    {
        public virtual bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            string key = context.Request.Form["key"];
            var configuration = key == null || context.Session == null ? null : context.Session[RadAsyncUpload.SessionPrefix + key] as IAsyncUploadConfiguration;
            if (configuration == null || context.Request.Files.Count == 0)
            {
                throw new HttpException(400, "No upload configuration or no file.");
            }

            var posted = context.Request.Files[0];
            // The handler checks only the size. The extension is never compared with
            // AllowedFileExtensions, which here only fills the input's accept attribute, while the
            // library rejects files with other extensions.
            if (configuration.MaxFileSize > 0 && posted.ContentLength > configuration.MaxFileSize)
            {
                throw new HttpException(413, "The file is larger than allowed.");
            }

            string tempFolder = string.IsNullOrEmpty(configuration.TempTargetFolder) ? Path.GetTempPath() : configuration.TempTargetFolder;
            Directory.CreateDirectory(tempFolder);
            string tempFileName = Path.Combine(tempFolder, Guid.NewGuid().ToString("N") + ".tmp");
            posted.SaveAs(tempFileName);

            var file = new UploadedFile(Path.GetFileName(posted.FileName), posted.ContentType, posted.ContentLength, tempFileName);
            IAsyncUploadResult result = Process(file, context, configuration, tempFileName);

            var files = context.Session[RadAsyncUpload.SessionPrefix + key + ".Files"] as UploadedFileCollection ?? new UploadedFileCollection();
            files.Add(file);
            context.Session[RadAsyncUpload.SessionPrefix + key + ".Files"] = files;

            context.Response.ContentType = "application/json";
            context.Response.Write(new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(result));
        }

        /// <summary>Saves the file; the default keeps it in the temporary folder.</summary>
        protected virtual IAsyncUploadResult Process(UploadedFile file, HttpContext context, IAsyncUploadConfiguration configuration, string tempFileName)
        {
            return CreateDefaultUploadResult<AsyncUploadResult>(file);
        }

        protected T CreateDefaultUploadResult<T>(UploadedFile file) where T : IAsyncUploadResult, new()
        {
            return new T { FileName = file.FileName, ContentType = file.ContentType, ContentLength = file.ContentLength };
        }
    }
}
