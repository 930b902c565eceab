/*
 * Web control that imports courses already stored on the server. The user types a virtual web
 * path, which is mapped to a physical path and shown in lblStartingFilePath. The Import button
 * then scans that directory for manifests, or imports the file itself. The three layout overrides
 * fill the inherited input, help and id panels. On a postback where the text changed, ASP.NET
 * raises txtStartingWebPath_TextChanged before the button's Click, so the label holds the freshly
 * mapped path when btnImport_Click reads it. Results and errors go into the inherited
 * importResults and errors lists, which showPnlMessages displays. A designer class renders a
 * static HTML preview at design time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Drawing;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.WebControls
{
    [ToolboxData("<{0}:FilesystemImportControl runat=server></{0}:FilesystemImportControl>")]
    [Designer(typeof(FilesystemImportControlDesigner))]
	public class FilesystemImportControl : global::TorsaNor.ScormContentPlayer.WebControls.ImportControl
	{
        /// <summary>
        /// Caption above the path box. An empty stored value falls back to the localized
        /// VirtualWebPath text, so only a non-empty string overrides the default.
        /// </summary>
        [Bindable(true), DefaultValue(""), Category("Appearance")]
        public String WebPathDescription
        {
            get 
            {
                if (webPathDescription.Length > 0)
                {
                    return webPathDescription;
                }
                else
                {
                    return displayText.GetString("FileSystemImportControl.VirtualWebPath");
                }
            }
            set { webPathDescription = value; }
        }

        /// <summary>
        /// Same fallback rule as WebPathDescription, using the FileSystemPath resource text when
        /// nothing was assigned.
        /// </summary>
        [Bindable(true), DefaultValue(""), Category("Appearance")]
        public String FilePathDescription
        {
            get
            {
                if(filePathDescription.Length > 0)
                {
                    return filePathDescription;
                }
                else
                {
                    return displayText.GetString("FileSystemImportControl.FileSystemPath");
                }
            }
            set { filePathDescription = value; }
        }

        /// <summary>
        /// Starting virtual path. An empty value means the site root "/", which matches
        /// DefaultValue and is the value checkPathValue treats as "no path entered".
        /// </summary>
        [Bindable(true), DefaultValue("/"), Category("Behavior")]
        public String DefaultWebPath
        {
            get
            {
                if(initialWebPath.Length > 0)
                {
                    return initialWebPath;
                }
                
                return "/";
            }
            set { initialWebPath = value; }
        }

        protected override void layOutPnlInput()
        {
            Label webPathDesc = new Label();
            webPathDesc.Text = this.WebPathDescription;
            pnlInput.Controls.Add(webPathDesc);
            pnlInput.Controls.Add(new LiteralControl("<br>"));
		
            lblStartingFilePathDesc.Style.Add("font-size", "8pt");
            lblStartingFilePath.Style.Add("font-size", "8pt");
            // Maps the default path now, so the label is filled before any TextChanged postback.
            // An import done without editing the box therefore uses the default path's mapping.
            lblStartingFilePath.Text = DoMapPath(DefaultWebPath);
            pnlInput.Controls.Add(lblStartingFilePath);

            txtStartingWebPath.Width = new Unit("96%");
            txtStartingWebPath.Columns = 70;
            // Gives the box the id that the checkPathValue script looks up with getElementById.
            txtStartingWebPath.Attributes.Add("id", "pathInput");
            txtStartingWebPath.Text = this.DefaultWebPath;
            // Fires on postback only when the text differs from its previous value; the handler
            // normalizes the text and remaps it into lblStartingFilePath.
            txtStartingWebPath.TextChanged += new System.EventHandler(this.txtStartingWebPath_TextChanged);
            pnlInput.Controls.Add(txtStartingWebPath);

            pnlInput.Controls.Add(new LiteralControl("<br>"));

            //Form the example div text:
            Label lblExample = new Label();
            lblExample.Text = displayText.GetString("FileSystemImportControl.Example");
            lblExample.Style.Add("font-size", "8pt");
            pnlInput.Controls.Add(lblExample);

            Table buttonTable = new Table();
            buttonTable.Width = new Unit("100%");
            TableRow buttonTableRow = new TableRow();
            TableCell leftCell = new TableCell();
            btnImport.Text = displayText.GetString("Import");
            // Returning false from the client handler cancels the submit, so a declined confirm
            // never reaches btnImport_Click on the server.
            btnImport.OnClientClick = "return checkPathValue(this);";
            btnImport.Attributes.Add("style", "margin-top: 4px");
            leftCell.Controls.Add(btnImport);
            TableCell rightCell = new TableCell();
            rightCell.Attributes.Add("align", "right");
            HyperLink helpLink = new HyperLink();
            helpLink.Text = "[" + displayText.GetString("ShowHelp") + "]";
            helpLink.Attributes.Add("id", "filesystemImportControlHelpLink");
            // Calls the toggle function that layOutPnlHelp emits into the help panel.
            helpLink.NavigateUrl = "javascript: void toggleFilesystemImportControlHelp()";
            rightCell.Controls.Add(helpLink);
            buttonTableRow.Cells.Add(leftCell);
            buttonTableRow.Cells.Add(rightCell);
            buttonTable.Rows.Add(buttonTableRow);
            pnlInput.Controls.Add(buttonTable);

            // Sets the progress cursor and status bar text, then returns true so the submit goes
            // ahead. checkPathValue hands this return value back to the button's click handler.
            string progressJs = "<script language='JavaScript'>" +
                              "function showProgressFeedback(button) {" +
                              "  button.style.cursor = 'progress';" +
                              "  window.status='" + displayText.GetString("FileSystemImportControl.StatusBarText") + "';" +
                              "  return true;" +
                              "}" +
                              "</script>";
            pnlInput.Controls.Add(new LiteralControl(progressJs));

            // A value of exactly "/" (the DefaultWebPath fallback) asks for confirmation, because
            // the mapped root directory would be handed to the directory import. Any other value,
            // including "/content", goes straight to showProgressFeedback.
            string pathValueJs = "<script language='JavaScript'>" +
                                 "function checkPathValue(button) {" +
                                 "  var inp = document.getElementById('pathInput');" +
                                 "  if (inp.value == '/'){ " +
                                 "    return confirm('No path was entered.  Are you sure you want to import all courses from the root location?'); " +
                                 "  } else {" +
                                 "   return showProgressFeedback(button);" +
                                 "  }" +
                                 "}" +
                                 "</script>";
            pnlInput.Controls.Add(new LiteralControl(pathValueJs));
        }

        /// <summary>
        /// The help panel starts hidden. Its id is what toggleFilesystemImportControlHelp looks up,
        /// and the script swaps the link text between the ShowHelp and HideHelp resources, matching
        /// the initial text set in layOutPnlInput.
        /// </summary>
        protected override void layOutPnlHelp()
        {
            pnlHelp.Attributes.Add("id", "filesystemImportControlHelp");
            pnlHelp.Attributes.Add("style", "DISPLAY: none");

            Label helpText = new Label();
            helpText.Text = displayText.GetString("FileSystemImportControl.HelpText");
            pnlHelp.Controls.Add(helpText);
		
            string js = "<script language='JavaScript'>" +
                        "function toggleFilesystemImportControlHelp() {" +
                        "var help = document.getElementById('filesystemImportControlHelp'); " +
                        "var helpLink = document.getElementById('filesystemImportControlHelpLink'); " +
                        "if (help.style.display == 'none') {" + 
                        "    help.style.display = 'block';" +
                        "    helpLink.innerHTML = '[" + displayText.GetString("HideHelp") + "]';" + 
                        "} else {" + 
                        "    help.style.display = 'none';" + 
                        "    helpLink.innerHTML = '[" + displayText.GetString("ShowHelp") + "]';" + 
                        "}" +
                        "}" + 
                        "</script>";

            pnlHelp.Controls.Add(new LiteralControl(js));
        }

        /// <summary>
        /// Hidden panel that exposes this instance's ClientID in an element with a fixed id, so
        /// client script can find the control's rendered name.
        /// </summary>
        protected override void layOutPnlIds()
        {
            pnlIds.Attributes.Add("style", "DISPLAY: none");
            Label label = new Label();
            label.Text = this.ClientID;
            label.Attributes.Add("id", "lblFilesystemImportControlInstanceName");
            pnlIds.Controls.Add(label);
        }

        /// <summary>
        /// Decides what to import from the mapped path currently in lblStartingFilePath: a
        /// directory imports every course found in it, a file imports that one course, and anything
        /// else is reported. Exceptions become a user message and a log entry, and the message
        /// panel is shown after either outcome.
        /// </summary>
        public void btnImport_Click(Object sender, EventArgs e)
        {
            //validate
            if (txtStartingWebPath.Text.ToLowerInvariant().StartsWith("http"))
            {
                this.errors.Add(displayText.GetString("FileSystemImportControl.ErrorNoStartSlash"));
            }
            else
            {
                try
                {
                    // The existence checks use the label, not the text box, so they reflect the
                    // last mapping done in layOutPnlInput or txtStartingWebPath_TextChanged.
                    if (Directory.Exists(lblStartingFilePath.Text))
                    {
                        ImportCoursesInDirectory();
                    }
                    else if(File.Exists(lblStartingFilePath.Text))
                    {
                        ImportSingleCourse();
                    }
                    else
                    {
                        errors.Add(String.Format(displayText.GetString("FileSystemImportControl.ErrorInvalidFileOrDirectory"), lblStartingFilePath.Text));
                    }
                }
                catch (Exception ex)
                {
                    // The user sees the message and stack trace; the logger receives the whole
                    // exception along with the physical path.
                    errors.Add(displayText.GetString("ImportFailed") + ex.Message + ex.StackTrace);
                    Logger.Error("Import of " + lblStartingFilePath.Text + " failed", ex);
                }
            }
            
            showPnlMessages();
        }

        /// <summary>
        /// Gets every manifest path for the mapped directory and imports each one. A course's web
        /// path is derived from where its folder sits relative to the starting directory. Both
        /// directories are lower-cased and given a trailing backslash so the prefixes line up.
        /// Example: start C:\site\content, web path /content, manifest
        /// C:\site\Content\A\B\imsmanifest.xml gives manDir c:\site\content\a\b\, relative a\b\,
        /// and course web path /content/a/b. The relative part comes from the lower-cased string,
        /// so subfolder names reach the web path in lower case.
        /// </summary>
        private void ImportCoursesInDirectory()
        {
            List<ManifestPath> manifestPaths = Logic.Import.Implementation.GetAllManifestFilePaths(lblStartingFilePath.Text);
            foreach (ManifestPath manPath in manifestPaths)
            {
                string manifestFilepath = manPath.Path;
                string manDir = Path.GetDirectoryName(manifestFilepath).ToLowerInvariant();
                if (!manDir.EndsWith("\\"))
                {
                    manDir = manDir + "\\";
                }

                string filesystemPath = lblStartingFilePath.Text.ToLowerInvariant();
                if (!filesystemPath.EndsWith("\\"))
                {
                    filesystemPath = filesystemPath + "\\";
                }

                string webPath = txtStartingWebPath.Text;
                if (!webPath.EndsWith("/"))
                {
                    webPath = webPath + "/";
                }

                //figure out corresponding web path
                string courseWebPath = null;
                if (manDir == filesystemPath)
                {
                    courseWebPath = webPath;
                }
                else
                {
                    // A manifest directory shorter than the start directory cannot lie below it.
                    // Throwing here ends the loop, and btnImport_Click reports it as ImportFailed.
                    // Results added for earlier manifests stay in importResults.
                    if (manDir.Length < filesystemPath.Length)
                    {
                        throw new System.ApplicationException("Course Directory '" + manDir + "' is not a subdir of '" + filesystemPath + "'");
                    }

                    string relativeCourseFilesystemPath = manDir.Substring(filesystemPath.Length);
                    courseWebPath = webPath + relativeCourseFilesystemPath.Replace("\\", "/");
                }
                // Drops the trailing slash. With web path "/" and a manifest directly in the
                // mapped root, the course web path becomes the empty string.
                courseWebPath = courseWebPath.TrimEnd(new char[] { '/' });

                // When ExternalPackage is set, it is passed as the first argument; otherwise the
                // overload without it is used. Both branches add the returned result to
                // importResults for display.
                if (ExternalPackage == null)
                {
                    importResults.Add(ImportUtils.ImportCourse(manifestFilepath, false, courseWebPath, this.UpdateBy, this.ExternalConfig));
                }
                else
                {
                    importResults.Add(ImportUtils.ImportCourse(this.ExternalPackage, manifestFilepath, false, courseWebPath, this.UpdateBy, this.ExternalConfig));    
                }
            }
        }

        /// <summary>
        /// For a single manifest file, the course web path is the folder part of the typed path:
        /// "/content/a/imsmanifest.xml" becomes "/content/a", and "/imsmanifest.xml" becomes "".
        /// Text without any "/" gives LastIndexOf -1, so Substring throws, and btnImport_Click
        /// reports that as an import failure.
        /// </summary>
        private void ImportSingleCourse()
        {
            //Form the effective virtual web path
            string virtualWebPath = txtStartingWebPath.Text.Substring(0, txtStartingWebPath.Text.LastIndexOf('/'));
            // Removes doubled trailing slashes left by the cut, e.g. "/a//x.xml" becomes "/a/" and
            // then "/a".
            virtualWebPath = virtualWebPath.TrimEnd(new char[] { '/' });

            //Do the import, and add the results to the display collection
            if (ExternalPackage == null)
            {
                importResults.Add(ImportUtils.ImportCourse(lblStartingFilePath.Text, false, virtualWebPath, this.UpdateBy, this.ExternalConfig));
            }
            else
            {
                importResults.Add(ImportUtils.ImportCourse(this.ExternalPackage, lblStartingFilePath.Text, false, virtualWebPath, this.UpdateBy, this.ExternalConfig));
            }
        }

        protected void txtStartingWebPath_TextChanged(Object sender, EventArgs e)
        {
            if (txtStartingWebPath.Text.Length > 0)
            {
                if (txtStartingWebPath.Text.Length > 1)
                {
                    txtStartingWebPath.Text = txtStartingWebPath.Text.TrimEnd(new char[] { '/' });
                }

                //Scrub it of 'http://localhost' just in case
                txtStartingWebPath.Text = txtStartingWebPath.Text.Replace("http://localhost", "");
                try
                {
                    // lblStartingFilePath receives the HTML-encoded mapped path, and that same
                    // text is what the existence check below and btnImport_Click test.
                    lblStartingFilePathDesc.Text = System.Web.HttpUtility.HtmlEncode(String.Format(displayText.GetString("FileSystemImportControl.StartingFilePathDesc"), txtStartingWebPath.Text));
                    lblStartingFilePath.Text = System.Web.HttpUtility.HtmlEncode(DoMapPath(txtStartingWebPath.Text));
                }
                catch
                {
                    // A failed mapping empties the label. The existence check below then fails as
                    // well, so a second error for the empty path is also added.
                    lblStartingFilePath.Text = String.Empty;
                    errors.Add(String.Format(displayText.GetString("FileSystemImportControl.ErrorInvalidVirtualWebPath"), txtStartingWebPath.Text));
                }
				
                lblFilePath.Enabled = true;

                //Check to see if the given webpath maps to a valid file/directory:
                if(!File.Exists(lblStartingFilePath.Text) && !Directory.Exists(lblStartingFilePath.Text))
                {
                    errors.Add(String.Format(displayText.GetString("FileSystemImportControl.ErrorInvalidFileOrDirectory"), lblStartingFilePath.Text));
                }
            }		
        }

        /// <summary>
        /// Tries MapPath on the path as given. On InvalidOperationException it retries with "~"
        /// prepended, so "/content" becomes "~/content", resolved against the application root.
        /// Other exception types, or a failing retry, propagate to the caller;
        /// txtStartingWebPath_TextChanged catches them, but the call in layOutPnlInput does not.
        /// </summary>
        private String DoMapPath(String path)
        {
            try
            {
                return HttpContext.Current.Server.MapPath(path);
            }
            catch (InvalidOperationException)
            {
                return HttpContext.Current.Server.MapPath("~" + path);
            }
        }
        
        #region Component Designer generated code

        /// <summary>
        /// Wires the Import button's Click to btnImport_Click. Without this the button would post
        /// back but no import would run.
        /// </summary>
        protected override void InitializeComponent()
        {
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
        }

        #endregion
    
        #region private/protected vars

	    /// <summary>
	    /// Child controls are created once per instance and shared by the layout methods and both
	    /// handlers. lblStartingFilePath carries the mapped physical path from TextChanged to the
	    /// import.
	    /// </summary>
	    protected TextBox txtStartingWebPath = new TextBox();
	    protected Label lblStartingFilePathDesc = new Label();
	    protected Label lblStartingFilePath = new Label();
	    protected Label lblFilePath = new Label();
	    protected Button btnImport = new Button();

        /// <summary>
        /// An empty string here means "use the default" in the matching property getter.
        /// </summary>
        private String webPathDescription = "";
        private String filePathDescription = "";
        private String initialWebPath = "";
        
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(FilesystemImportControl));
 
        #endregion
    }

    #region Designer Class

    /// <summary>
    /// Design-time renderer. It builds a throwaway panel that resembles the runtime input panel and
    /// returns its HTML, using hard-coded English text instead of resource strings and emitting no
    /// script blocks.
    /// </summary>
    internal class FilesystemImportControlDesigner : System.Web.UI.Design.ControlDesigner
    {
        protected FilesystemImportControl fic;

        /// <summary>
        /// Stores the component only when it is a FilesystemImportControl. Otherwise
        /// base.Initialize is skipped and fic stays null, so GetDesignTimeHtml fails and returns
        /// its error markup.
        /// </summary>
        public override void Initialize(System.ComponentModel.IComponent component)
        {
            if (component is FilesystemImportControl)
            {
                base.Initialize(component);
                fic = (FilesystemImportControl)component;
            }
        }

        public override String GetDesignTimeHtml()
        {
            try
            {
                Panel p = new Panel();
                Button submit = new Button();
                TextBox txtFilePath = new TextBox();
                TextBox txtStartingWebPath = new TextBox();
                
                StringBuilder sb = new StringBuilder();

                p.Style.Add("padding", "4px");
                p.Width = new Unit("100%");
                // The colors are parsed as HTML color strings by ColorTranslator.FromHtml; a value
                // it cannot parse throws and is handled by the catch below.
                p.BackColor = ColorTranslator.FromHtml(fic.BackColor);
                p.ForeColor = ColorTranslator.FromHtml(fic.ForeColor);
                p.BorderWidth = new Unit(fic.BorderWidth);

                Label webPathDescLabel = new Label();
                webPathDescLabel.Text = fic.WebPathDescription;
                p.Controls.Add(webPathDescLabel);
                p.Controls.Add(new LiteralControl("<br>"));

                txtStartingWebPath.Width = new Unit("100%");
                txtStartingWebPath.AutoPostBack = true;
                txtStartingWebPath.Text = fic.DefaultWebPath;
                p.Controls.Add(txtStartingWebPath);
                p.Controls.Add(new LiteralControl("<br>"));

                p.Controls.Add(new LiteralControl("<div style='font-weight: normal; text-align: right; width: 100%; font-size: 8pt'>ex: /content/courses</div>"));

                Table buttonTable = new Table();
                buttonTable.Width = new Unit("100%");
                TableRow buttonTableRow = new TableRow();
                TableCell leftCell = new TableCell();
                submit.Attributes.Add("onclick", "document.body.style.cursor = 'progress'; this.style.cursor = 'progress'; window.status='Searching the filesystem for courses to import...';");
                submit.Text = "Import";
                submit.Attributes.Add("style", "margin-top: 4px");
                leftCell.Controls.Add(submit);
                TableCell rightCell = new TableCell();
                rightCell.Attributes.Add("align", "right");
                HyperLink helpLink = new HyperLink();
                helpLink.Text = "[Show Help]";
                helpLink.Attributes.Add("id", "helpLink");
                helpLink.NavigateUrl = "javascript: void toggleHelp()";
                rightCell.Controls.Add(helpLink);
                buttonTableRow.Cells.Add(leftCell);
                buttonTableRow.Cells.Add(rightCell);
                buttonTable.Rows.Add(buttonTableRow);
                p.Controls.Add(buttonTable);
                
                StringWriter sw = new StringWriter(sb);
                HtmlTextWriter ht = new HtmlTextWriter(sw);
                p.RenderControl(ht);
                return sb.ToString();
            }
            catch (Exception ex)
            {
                // Any failure while building the preview is shown as markup in the designer
                // instead of escaping as an exception.
                return "<h3>Error</h3>Stack Trace:<br>" + ex.StackTrace;
            }
        }
    }

    #endregion
}
