/*
 * Renders a control that takes a course package from the browser, unpacks it and imports each
 * course found in it. layOutPnlInput registers the client scripts and builds five panels: a
 * version-check notice, the pnlSwfUpload area, a hidden plain file-input fallback, and hidden
 * upload and import progress areas. A postback goes to btnImport_Click, which saves a posted zip
 * or wraps a video file. A script-driven upload instead calls the AjaxPro method processFile with
 * a file name under the upload folder, and gets back the rendered message panel. Both routes add
 * to the shared importResults and errors lists before showPnlMessages displays them, and
 * InitializeComponent must run for the click handler and AjaxPro registration to be wired.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using AjaxPro;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using TorsaNor.ScormContentPlayer.Logic;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.FlowVideo;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using Import = TorsaNor.ScormContentPlayer.Logic.Import;

namespace TorsaNor.ScormContentPlayer.WebControls
{
    /// <summary>
    /// INamingContainer prefixes the ClientID of every child that has an ID with this control's ID,
    /// which is why several elements below set a raw id attribute where inline script needs a fixed
    /// name.
    /// </summary>
    [ToolboxData("<{0}:UploadImportControl2 runat=server></{0}:UploadImportControl2>"), Designer("TorsaNor.ScormContentPlayer.WebControls.UploadImportControl2Designer")]
    public class UploadImportControl2 : ImportControl, INamingContainer
    {
        /// <summary>
        /// One logger shared by all instances; it records failures only in the two import catch
        /// blocks.
        /// </summary>
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(UploadImportControl2));

        /// <summary>
        /// File input for the postback fallback; btnImport_Click reads its PostedFile, and its Size
        /// comes from FileInputWidth.
        /// </summary>
        protected HtmlInputFile inpFileToUpload = new HtmlInputFile();

        // Input fields for uploading videos
        protected HtmlInputText inpVideoActivityId = new HtmlInputText();
        /// <summary>
        /// These fields and the activity id field are placed on the page only when flow video is
        /// enabled; their Value strings go straight into the FlowVideo constructor in
        /// btnImport_Click.
        /// </summary>
        protected HtmlInputText inpVideoName = new HtmlInputText();
        protected HtmlInputText inpVideoDesc = new HtmlInputText();
        protected HtmlInputText inpVideoAuthor = new HtmlInputText();

        /// <summary>
        /// The panels are fields because each one is filled by its own LayOut method and then added
        /// to pnlInput in one place; pnlInit and pnlSwfUpload render visible, and the other three
        /// start with DISPLAY: none.
        /// </summary>
        protected Panel pnlInit = new Panel();
        protected Panel pnlSwfUpload = new Panel();
        protected Panel pnlHtmlUpload = new Panel();
        protected Panel pnlUploadStatus = new Panel();
        protected Panel pnlImportStatus = new Panel();

        /// <summary>
        /// Kept as a field so InitializeComponent can attach btnImport_Click to it.
        /// </summary>
        protected Button btnImport = new Button();

        /// <summary>
        /// Registers a resourceUrl variable and five script includes, then builds the five panels
        /// and adds them in a fixed order. Client script registration is keyed by this type plus a
        /// name, so on a page with several instances each script is emitted once.
        /// </summary>
        protected override void layOutPnlInput()
        {
            //determine path for included script files
            String scriptBase = Implementation.GetConfigurationSetting("UrlToUploadResources");
            // Guarantees a trailing slash so the relative paths appended below form valid URLs; a
            // setting of res becomes res/, giving res/scripts/prototype.js. A null setting throws
            // NullReferenceException here.
            if (!scriptBase.EndsWith("/")) scriptBase = scriptBase + "/";

            //set up the client-side reference to this uploadResource
            String uploadResourceUrlScript = "<script type=\"text/javascript\">" +
                                             "var resourceUrl = \"" + scriptBase + "\"" +
                                             "</script>";
            // Exposes the normalized base as a global resourceUrl variable for the client scripts.
            // It is registered ahead of the includes, each of which is scriptBase plus a fixed
            // path under scripts/.
            Page.ClientScript.RegisterClientScriptBlock(GetType(),
                                                        "uploadResourceUrl", uploadResourceUrlScript);

            Page.ClientScript.RegisterClientScriptInclude(GetType(), "prototype",
                                                           scriptBase + "scripts/prototype.js");
            Page.ClientScript.RegisterClientScriptInclude(GetType(), "swfupload",
                                                           scriptBase + "scripts/swfupload.js");
            Page.ClientScript.RegisterClientScriptInclude(GetType(), "swfobject",
                                                           scriptBase + "scripts/swfupload.swfobject.js");
            Page.ClientScript.RegisterClientScriptInclude(GetType(), "UploadImportControl",
                                                           scriptBase + "scripts/UploadImportControl.js");
            Page.ClientScript.RegisterClientScriptInclude(GetType(), "jsProgressBarHandler",
                                                           scriptBase + "scripts/jsProgressBarHandler.js");


            // Each LayOut method fills only its own panel; the Add calls below fix the render
            // order, so the pnlSwfUpload area comes before the hidden HTML fallback.
            LayOutPnlInit();
            LayOutPnlHtmlUpload();
            LayOutPnlSwfUpload();
            LayOutPnlUploadStatus();
            LayOutPnlImportStatus();

            pnlInput.Controls.Add(pnlInit);
            pnlInput.Controls.Add(pnlSwfUpload);
            pnlInput.Controls.Add(pnlHtmlUpload);
            pnlInput.Controls.Add(pnlUploadStatus);
            pnlInput.Controls.Add(pnlImportStatus);

        }

        /// <summary>
        /// Builds the notice panel; it gets no hidden style, so it shows on first render.
        /// </summary>
        private void LayOutPnlInit()
        {
            pnlInit.ID = "pnlInit";

            Label lblInitText1 = new Label();
            lblInitText1.Text = "Checking for a compatible version of Flash...";
            lblInitText1.ID = "lblNotLoaded";

            pnlInit.Controls.Add(lblInitText1);
        }

        /// <summary>
        /// Builds the visible upload area. It has a row with a file name box and a placeholder div,
        /// then a row with a disabled Import button and an optional help link. Four hidden divs
        /// follow, each holding a column flag as the text True or False.
        /// </summary>
        private void LayOutPnlSwfUpload()
        {
            pnlSwfUpload.ID = "swfu_container";
            pnlSwfUpload.Attributes.Add("style", "DISPLAY: block");

            //we will be doing lots of adding of controls to other controls, but no adding
            //of controls to this control, no sense carrying it around
            Table tblSwfUploadPanelTable = new Table
                                               {
                                                   Width = new Unit("100%")
                                               };

            //first row holds the file input text box and the placeholder div
            TableRow row1 = new TableRow();

            //in first cell goes the file name textbox
            TableCell cell = new TableCell();
            // txtFileName and divButtonPlaceholder get ID values, so their rendered ids carry this
            // control's naming-container prefix.
            TextBox txtFileName = new TextBox
                                      {
                                          ID = "txtFileName",
                                          Width = new Unit("100%")
                                      };

            pnlSwfUpload.Controls.Add(txtFileName);
            cell.Controls.Add(txtFileName);
            row1.Cells.Add(cell);

            //in second cell goes the button placeholder div
            cell = new TableCell();
            HtmlGenericControl divButtonPlaceholder = new HtmlGenericControl("div")
                                                          {
                                                              ID = "divButtonPlaceholder"
                                                          };

            cell.Controls.Add(divButtonPlaceholder);
            row1.Cells.Add(cell);

            tblSwfUploadPanelTable.Rows.Add(row1);

            //second row holds the button, which lets this process know when to get the
            // file, and the help link if we are showing it
            row1 = new TableRow();

            //first cell holds just our import button
            cell = new TableCell();
            // Renders as an input of type button, so a click never submits the form; it only runs
            // startUpload(), and the button starts disabled.
            HtmlInputButton btnUpload = new HtmlInputButton("button");
            btnUpload.Attributes.Add("onclick", "startUpload();");
            btnUpload.Value = displayText.GetString("Import");
            btnUpload.Attributes.Add("style", "margin-top: 4px");
            btnUpload.ID = "btnUpload";
            btnUpload.Disabled = true;
            cell.Controls.Add(btnUpload);
            row1.Cells.Add(cell);

            // The help cell is added only when ShowHelpLink is set; the link and its hidden
            // alternate label share that one cell.
            if (ShowHelpLink)
            {
                //second cell holds the hiddable help link
                cell = new TableCell();
                cell.Attributes.Add("align", "right");
                HyperLink lnkHelp = new HyperLink
                                        {
                                            ID = "lnkHelp",
                                            Text = "[" + displayText.GetString("ShowHelp") + "]",
                                            NavigateUrl = "javascript: void toggleUploadImportControlHelp()"
                                        };

                cell.Controls.Add(lnkHelp);

                // Alternate help text, kept in the markup but hidden with DISPLAY: none beside the
                // link.
                Label lblAltHelp = new Label
                                       {
                                           ID = "lblAltHelp",
                                           Text = "[" + displayText.GetString("HideHelp") + "]"
                                       };
                lblAltHelp.Attributes.Add("style", "DISPLAY: none");
                cell.Controls.Add(lblAltHelp);

                row1.Cells.Add(cell);
            }

            tblSwfUploadPanelTable.Rows.Add(row1);

            pnlSwfUpload.Controls.Add(tblSwfUploadPanelTable);

            //after the table comes our hidden state model. We use this here in the client instead
            //of passing it around with each JsAjax call

            //first entry in hidden state model: ShowManifestPathColumn
            HtmlGenericControl divHdnManifestPath = new HtmlGenericControl("div")
                                                        {
                                                            ID = "hdnShowManifestPathColumn",
                                                            InnerText = ShowManifestPathColumn.ToString()
                                                        };

            // The four flag divs are listed in the same order as processFile's bool parameters:
            // manifest path, title, message, then parser warnings.
            divHdnManifestPath.Attributes.Add("style", "DISPLAY: none");
            pnlSwfUpload.Controls.Add(divHdnManifestPath);
            //second entry in hidden stage model:
            HtmlGenericControl divHdnTitleColumn = new HtmlGenericControl("div")
                                                       {
                                                           ID = "hdnShowTitleColumn",
                                                           InnerText = ShowTitleColumn.ToString()
                                                       };

            divHdnTitleColumn.Attributes.Add("style", "DISPLAY: none");
            pnlSwfUpload.Controls.Add(divHdnTitleColumn);
            //third entry in hidden state model:
            HtmlGenericControl divHdnMessageColumn = new HtmlGenericControl("div")
                                                         {
                                                             ID = "hdnShowMessageColumn",
                                                             InnerText = ShowMessageColumn.ToString()
                                                         };

            divHdnMessageColumn.Attributes.Add("style", "DISPLAY: none");
            pnlSwfUpload.Controls.Add(divHdnMessageColumn);
            //fourth entry in hidden state model:
            HtmlGenericControl divHdnParserWarningsColumn = new HtmlGenericControl("div")
                                                                {
                                                                    ID = "hdnShowParserWarningsColumn",
                                                                    InnerText = ShowParserWarningsColumn.ToString()
                                                                };

            divHdnParserWarningsColumn.Attributes.Add("style", "DISPLAY: none");
            pnlSwfUpload.Controls.Add(divHdnParserWarningsColumn);
        }

        /// <summary>
        /// Builds the postback fallback: a file input, optional video metadata fields, then a row
        /// with the server Import button and an optional help link.
        /// </summary>
        private void LayOutPnlHtmlUpload()
        {
            pnlHtmlUpload.ID = "pnlHtmlUpload";
            // The panel starts hidden. The int.Parse of FileInputWidth below throws
            // FormatException when the setting is not a whole number.
            pnlHtmlUpload.Attributes.Add("style", "DISPLAY: none");

            // File input control
            inpFileToUpload.Size = int.Parse(FileInputWidth);
            pnlHtmlUpload.Controls.Add(inpFileToUpload);
            pnlHtmlUpload.Controls.Add(new LiteralControl("<br>"));

            Table tblButtonAndHelp = new Table
                                         {
                                             Width = new Unit("100%")
                                         };

            TableRow tr = new TableRow();
            TableCell tc = new TableCell();

            // The click script disables the button, shows a progress cursor and sets a status
            // message. Because UseSubmitBehavior is false, ASP.NET renders a plain button and
            // appends its own postback call after this script, so the postback still reaches
            // btnImport_Click once the button is disabled.
            btnImport.Attributes.Add("onclick",
                                     string.Format("this.disabled = 'disabled'; this.style.cursor = 'progress'; window.status='{0}';", displayText.GetString("UploadImportControl.StatusBarText")));
            btnImport.UseSubmitBehavior = false;
            btnImport.Text = displayText.GetString("Import");
            btnImport.Attributes.Add("style", "margin-top: 4px");
            tc.Controls.Add(btnImport);

            tr.Cells.Add(tc);

            if (ShowHelpLink)
            {
                // Help link
                tc = new TableCell();
                tc.Attributes.Add("align", "right");

                HyperLink lnkHelp = new HyperLink();
                lnkHelp.Text = "[" + displayText.GetString("ShowHelp") + "]";
                lnkHelp.NavigateUrl = "javascript: void toggleUploadImportControlHelp()";
                // Set as a raw id attribute rather than ID, so the rendered id is exactly
                // uploadImportControlHelpLink with no naming-container prefix.
                lnkHelp.Attributes.Add("id", "uploadImportControlHelpLink");
                tc.Controls.Add(lnkHelp);

                tr.Cells.Add(tc);
            }

            // The video fields and their toggle exist only when flow video is enabled;
            // btnImport_Click checks the same switch before it reads them.
            if (FlowVideo.isFlowVideoEnabled())
            {
                // Add helpful link box to display the video inputs
                HyperLink lnkVideoInputToggle = new HyperLink();
                lnkVideoInputToggle.Text = "[Show Video Inputs]";
                lnkVideoInputToggle.NavigateUrl = "javascript: void toggleVideoInputControls()";
                lnkVideoInputToggle.Attributes.Add("id", "videoInputToggleLink");
                pnlHtmlUpload.Controls.Add(lnkVideoInputToggle);

                // Create table to hold the videoInput fields
                Table tblVideoInput = new Table();
                // The raw ids inputVideoTable and videoInputToggleLink are the ones the inline
                // toggle script below looks up with getElementById.
                tblVideoInput.Attributes.Add("id", "inputVideoTable");
                tblVideoInput.Attributes.Add("style", "display: none");
                tblVideoInput.Width = new Unit("100%");
                // Four rows of two cells each: cell 2k holds the label and cell 2k+1 the input for
                // row k, so row 2 pairs cells 4 and 5 for the description.
                TableRow[] inputTableRows = new TableRow[4];
                for (int j = 0; j < inputTableRows.Length; ++j)
                {
                    inputTableRows[j] = new TableRow { CssClass = "videoInputRow" };
                    tblVideoInput.Rows.Add(inputTableRows[j]);
                }

                TableCell[] inputTableCells = new TableCell[8];
                for (int j = 0; j < inputTableCells.Length; ++j)
                {
                    inputTableCells[j] = new TableCell();

                }
                inputTableCells[0].Controls.Add(new LiteralControl("<span class='inputLabel'>Activity Id</span>"));
                inputTableRows[0].Cells.Add(inputTableCells[0]);
                inputTableCells[1].Controls.Add(inpVideoActivityId);
                inputTableRows[0].Cells.Add(inputTableCells[1]);

                inputTableCells[2].Controls.Add(new LiteralControl("<span class='inputLabel'>Video Name</span>"));
                inputTableRows[1].Cells.Add(inputTableCells[2]);
                inputTableCells[3].Controls.Add(inpVideoName);
                inputTableRows[1].Cells.Add(inputTableCells[3]);

                inputTableCells[4].Controls.Add(new LiteralControl("<span class='inputLabel'>Video Description</span>"));
                inputTableRows[2].Cells.Add(inputTableCells[4]);
                inputTableCells[5].Controls.Add(inpVideoDesc);
                inputTableRows[2].Cells.Add(inputTableCells[5]);

                inputTableCells[6].Controls.Add(new LiteralControl("<span class='inputLabel'>Video Author</span>"));
                inputTableRows[3].Cells.Add(inputTableCells[6]);
                inputTableCells[7].Controls.Add(inpVideoAuthor);
                inputTableRows[3].Cells.Add(inputTableCells[7]);


                // Add a literal control with a script element to show and hide the video inputs
                string script = "<script language='JavaScript'>" +
                                    "function toggleVideoInputControls() {" +
                                        "var vidInputs = document.getElementById('inputVideoTable'); " +
                                        "var vidInputLinks = document.getElementById('videoInputToggleLink'); " +
                                        "if (vidInputs.style.display == 'none') {" +
                                        "    vidInputs.style.display = 'block';" +
                                        "    vidInputLinks.innerHTML = '[Hide Video Inputs]';" +
                                        "} else {" +
                                        "    vidInputs.style.display = 'none';" +
                                        "    vidInputLinks.innerHTML = '[Show Video Inputs]';" +
                                        "}" +
                                    "}" +

                                "</script>";
                

                // The table goes after the toggle link, and the script after the table. The script
                // flips the table between none and block and swaps the link text between show and
                // hide.
                pnlHtmlUpload.Controls.Add(tblVideoInput);
                pnlHtmlUpload.Controls.Add(new LiteralControl(script));
            }

            // Add table containing button and help link
            tblButtonAndHelp.Rows.Add(tr);
            // The button row is added last, so it sits below any video fields.
            pnlHtmlUpload.Controls.Add(tblButtonAndHelp);
        }

        /// <summary>
        /// Builds the hidden upload progress area; uploadProgress is a fixed id inside literal
        /// markup, so the naming container does not change it.
        /// </summary>
        private void LayOutPnlUploadStatus()
        {
            pnlUploadStatus.ID = "pnlUploadStatus";
            pnlUploadStatus.Attributes.Add("style", "DISPLAY: none");

            Label lblUploadProgress = new Label();
            lblUploadProgress.Text = "Upload Progress: ";
            pnlUploadStatus.Controls.Add(lblUploadProgress);

            string txtUploadProgress = "<span class=\"progressBar\" id=\"uploadProgress\">0%</span>";
            pnlUploadStatus.Controls.Add(new LiteralControl(txtUploadProgress));
        }

        /// <summary>
        /// Builds the hidden importing notice: a loader image under the resource base and a label.
        /// The base is derived exactly as in layOutPnlInput, trailing slash included, so the two
        /// must change together.
        /// </summary>
        private void LayOutPnlImportStatus()
        {
            pnlImportStatus.ID = "pnlImportStatus";
            pnlImportStatus.Attributes.Add("style", "DISPLAY: none");

            //determine path for included script files
            String scriptBase = Implementation.GetConfigurationSetting("UrlToUploadResources");
            if (!scriptBase.EndsWith("/")) scriptBase = scriptBase + "/";

            pnlImportStatus.Controls.Add(new LiteralControl("<img src=\"" + scriptBase +
                                                      "images/ajax-loader.gif\">&nbsp&nbsp"));
            Label lblImporting = new Label
                                     {
                                         ID = "lblImporting",
                                         Text = "Importing Course... "
                                     };

            pnlImportStatus.Controls.Add(lblImporting);
        }

        /// <summary>
        /// The help panel starts hidden, and its whole text is one display-text resource.
        /// </summary>
        protected override void layOutPnlHelp()
        {
            pnlHelp.ID = "pnlHelp";
            pnlHelp.Attributes.Add("style", "DISPLAY: none");

            Label lblHelpText = new Label
                                    {
                                        Text = displayText.GetString("UploadImportControl.HelpText")
                                    };

            pnlHelp.Controls.Add(lblHelpText);
        }

        /// <summary>
        /// Writes this control's ClientID into a hidden label with the fixed id
        /// lblUploadImportControlInstanceName, so client script can read this instance's generated
        /// id prefix from a known element.
        /// </summary>
        protected override void layOutPnlIds()
        {
            pnlIds.Attributes.Add("style", "DISPLAY: none");

            Label lblUicInstanceName = new Label
                                           {
                                               Text = ClientID
                                           };

            lblUicInstanceName.Attributes.Add("id", "lblUploadImportControlInstanceName");

            pnlIds.Controls.Add(lblUicInstanceName);
        }

        /// <summary>
        /// Handles the postback upload, testing branches in order. A missing or empty file adds an
        /// error. An accepted video file is wrapped by FlowVideo and imported directly, but only
        /// when flow video is enabled. Any other non-zip name adds an error, and a zip is saved
        /// under a unique name, then extracted and imported. The finally block calls
        /// showPnlMessages on every path, so errors and results reach the page.
        /// </summary>
        public void btnImport_Click(object sender, EventArgs e)
        {
            try
            {
                // PostedFile is null when no file field was posted, and a ContentLength of 0
                // covers an empty file; both stop before any disk work.
                if (inpFileToUpload.PostedFile == null || inpFileToUpload.PostedFile.ContentLength == 0)
                {
                    errors.Add(displayText.GetString("UploadImportControl.ErrorFileNullOrEmpty"));
                } else if (FlowVideo.isFlowVideoEnabled() && FlowVideo.FileIsAcceptedFormat(inpFileToUpload.PostedFile.FileName))
                {
                    // Handle flash video upload
                    string treatmentFileFilename = Path.GetFileName(inpFileToUpload.PostedFile.FileName);
                    // The video test runs before the zip test, so an accepted video extension is
                    // imported even though it is not a zip. FlowVideo gets the bare file name, the
                    // upload stream and the four metadata values.
                    FlowVideo flvTreatmentFile = new FlowVideo(treatmentFileFilename, inpFileToUpload.PostedFile.InputStream, 
                        inpVideoActivityId.Value, inpVideoName.Value, inpVideoDesc.Value, inpVideoAuthor.Value,
                        ExternalConfig);

                    // A WebPath of v/clip gives v/clip/ plus SCORM_XML. This manifest is imported
                    // without extraction, and PerformPostUploadActions is not called for it.
                    String manifestPath = flvTreatmentFile.WebPath + "/" + FlowVideo.SCORM_XML;

                    ImportUnpackedCourse(manifestPath, flvTreatmentFile.WebPath);
                } else if (!inpFileToUpload.PostedFile.FileName.ToLowerInvariant().EndsWith(".zip"))
                {
                    //if the file passed is not a zip file, then let them know
                    errors.Add(displayText.GetString("UploadImportControl.ErrorNotZipFile"));
                }
                else
                {
                    // Only names ending in .zip reach here, compared after ToLowerInvariant, so
                    // COURSE.ZIP also passes. The saved name is the base name plus a dash and 18
                    // timestamp digits from year down to ten-thousandths of a second. For example,
                    // course.zip becomes course-NNNNNNNNNNNNNNNNNN.zip, so repeat uploads of one
                    // file land in separate files and, after RemoveExtension, in separate content
                    // folders.
                    string savePath = Implementation.GetFilePathToUploadedZippedPackage(ExternalConfig);
                    string fileName = Path.GetFileNameWithoutExtension(inpFileToUpload.PostedFile.FileName);
                                       
                    string now = DateTime.Now.ToString("-yyyyMMddHHmmssffff") + ".zip";
                    string fullPath = Path.Combine(savePath, fileName + now);

                    // The zip is written to disk first because extraction works from a file path,
                    // and that same path later goes to PerformPostUploadActions.
                    inpFileToUpload.PostedFile.SaveAs(fullPath);

                    ExtractAndImportZip(fullPath);
                }
            }
            catch (Exception ex)
            {
                // The error text joins the display message with the exception message and stack
                // trace, so a failure shows in the message panel as well as in the log.
                errors.Add(displayText.GetString("ImportFailed") + ex.Message + ex.StackTrace + ", " + ex.StackTrace);
                Logger.Error("Import Failed", ex);
            }
            finally
            {
                //for logging purposes, show whatever happened
                showPnlMessages();
            }
        }

        /// <summary>
        /// AjaxPro exposes this method to client script once Page_Load has registered the type.
        /// fileName is appended to the upload folder path, checked to stay inside that folder, then
        /// extracted and imported, and the four flags choose which message columns render. Failures
        /// are caught and recorded, so the call still returns the rendered pnlMessages HTML.
        /// </summary>
        [AjaxMethod]
        public string processFile(string fileName,
                                   bool bShowManifestPathColumn,
                                   bool bShowTitleColumn,
                                   bool bShowMessageColumn,
                                   bool bShowParserWarningsColumn)
        {
            try
            {
                //we have the path, now let"s try the import
                string savePath = Implementation.GetFilePathToUploadedZippedPackage(ExternalConfig);
                // Plain concatenation with no separator added: an upload folder of up\ and a
                // fileName of a.zip give up\a.zip. The check below rejects names such as ..\x.zip
                // that resolve outside the folder.
                string fullPath = savePath + fileName;

                if (!IsWithinFolder(savePath, fullPath))
                {
                    // Thrown inside the try, so it becomes an ImportFailed entry in errors, and
                    // the caller still receives rendered HTML.
                    throw new ArgumentException("The file name does not refer to a file in the upload folder.", "fileName");
                }

                ExtractAndImportZip(fullPath);
            }
            catch (Exception ex)
            {
                errors.Add(displayText.GetString("ImportFailed") + ex.Message + ex.StackTrace + ", " + ex.StackTrace);
                Logger.Error("Import Failed", ex);
            }

            //for logging purposes, show whatever happened
            showPnlMessages(bShowManifestPathColumn,
                            bShowTitleColumn,
                            bShowMessageColumn,
                            bShowParserWarningsColumn);

            // Renders pnlMessages into a string, since an Ajax call has no page render to carry
            // the panel.
            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriter(sb);
            HtmlTextWriter tw = new HtmlTextWriter(sw);
            pnlMessages.RenderControl(tw);

            return sb.ToString();
        }

        /// <summary>
        /// Unpacks the saved zip into one or more content folders, then imports the course in each
        /// one and runs the post-upload actions with the original zip path.
        /// </summary>
        private void ExtractAndImportZip(string filePath)
        {
            //extract the initial zip file. This will also extract any child zip files in the
            //event that we are extracting a zip of zips
            ArrayList extractedFileDirs = ExtractZipFileAndChildZipFiles(filePath, ExternalConfig);

            ImportUnpackedCourses(filePath, extractedFileDirs);
        }

        /// <summary>
        /// For each extracted folder, imports one course: the first manifest in the folder itself,
        /// or else the first one found by a depth-first search of its subfolders. Any later
        /// manifests in that folder are not imported. A folder with no manifest gets a failed
        /// ImportResult instead, and the loop moves on.
        /// </summary>
        private void ImportUnpackedCourses(String uploadedFilePath, ArrayList extractedCourseDirs)
        {
            //our zip was successfully unpacked, import each chid zip file
            foreach (String extractedCourseDir in extractedCourseDirs)
            {
                //the web path is the path to the directory the manifest is in, as opposed
                // to the path on disk
                string webPathToContent = null;

                //look for a manifest in the folder; if there is none here, search nested folders
                List<ManifestPath> manifestPaths = Import.Implementation.GetAllManifestFilePaths(extractedCourseDir);

                // If extractedCourseDir has no manifest of its own but its subfolder pkg has one,
                // SearchNestedFolders returns the first manifest path found in pkg.
                string manifestPath = manifestPaths.Count > 0 ? manifestPaths[0].Path : SearchNestedFolders(Directory.GetDirectories(extractedCourseDir));
                
                if (manifestPath == null)
                {
                    //this zip did not have any manifest files in it. Store the import result
                    ImportResult result = new ImportResult
                                              {
                                                  WasSuccessful = false,
                                                  Message = displayText.GetString("UploadImportControl.ErrorNoManifestFound"),
                                                  ManifestFilePath = extractedCourseDir
                                              };

                    importResults.Add(result);

                    continue;
                }

                // The web path comes from the manifest's own directory, not the extraction folder,
                // so a manifest found in a nested folder gets that nested folder's web path.
                webPathToContent = Implementation.GetWebPathToContent(Path.GetDirectoryName(manifestPath), ExternalConfig);

                ImportUnpackedCourse(manifestPath, webPathToContent);

            }

            //after all zips are extracted and imported, do any post-processing
            List<ImportResult> results = new List<ImportResult>((ImportResult[])importResults.ToArray(typeof(ImportResult)));
            // Copies the whole importResults list, not only this loop's additions;
            // ToArray(typeof(ImportResult)) throws InvalidCastException if any element is not an
            // ImportResult. This runs once after the loop, and an exception from any import skips
            // it.
            Implementation.PerformPostUploadActions(uploadedFilePath, results, ExternalConfig);
        }
        
        /// <summary>
        /// Imports one unpacked course and appends its result to importResults.
        /// </summary>
        private void ImportUnpackedCourse(string manifestPath, string webPathToContent)
        {
            //imports an uncompressed course. Makes no checks against the file paths, assumes
            //they are valid

            //without this, Content root returns a double slash for the itemBase path when importing
            webPathToContent = webPathToContent.TrimEnd(new[] { '/' });

            // The TrimEnd above strips every trailing slash, so c/course// becomes c/course, and a
            // null web path would throw there. ExternalPackage picks the ImportCourse overload:
            // the package is passed along only when one is set.
            if (ExternalPackage == null)
            {
                importResults.Add(ImportUtils.ImportCourse(manifestPath, false, webPathToContent,
                                                            UpdateBy, ExternalConfig));

            }
            else
            {
                importResults.Add(ImportUtils.ImportCourse(ExternalPackage, manifestPath, false, webPathToContent,
                                                            UpdateBy, ExternalConfig));

            }
        }

        /// <summary>
        /// Depth-first search in which each folder is checked before its subfolders, and a folder's
        /// whole subtree is searched before its next sibling. Returns the first hit, or null when
        /// none is found; sibling order is whatever Directory.GetDirectories returns.
        /// </summary>
        private string SearchNestedFolders(string[] folders)
        {
            foreach (var folder in folders)
            {
                List<ManifestPath> manifestPaths = Import.Implementation.GetAllManifestFilePaths(folder);
                string manifestPath = null;
                if (manifestPaths.Count > 0) manifestPath = manifestPaths[0].Path;
                // As in ImportUnpackedCourses, the first manifest in a folder's list wins.
                if (manifestPath != null) return manifestPath;

                var childFolders = Directory.GetDirectories(folder);

                if (childFolders != null && childFolders.Length > 0)
                {
                    manifestPath = SearchNestedFolders(childFolders);
                    if (manifestPath != null) return manifestPath;
                }
            }
            return null;
        }

        /// <summary>
        /// Wires the server button and Page.Load. Page must already be set when this runs, since
        /// Page.Load is subscribed on it directly.
        /// </summary>
        override protected void InitializeComponent()
        {
            btnImport.Click += btnImport_Click;

            //Make sure that this page is during pageload life-cycle
            Page.Load += Page_Load;
        }

        /// <summary>
        /// Registering the type on load lets AjaxPro emit the client proxy through which
        /// processFile is called from the page.
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            //this is the key method call to allow AjaxPro to register callbacks properly
            Utility.RegisterTypeForAjax(typeof(UploadImportControl2));
        }

        public UploadImportControl2()
        {
        }

        /// <summary>
        /// Returns the content folders filled by extraction. A zip of zips is unpacked into a fresh
        /// temp folder, and each top-level child .zip there is extracted into its own content
        /// folder named after it. Any other zip goes into a single content folder named after the
        /// zip itself.
        /// </summary>
        public static ArrayList ExtractZipFileAndChildZipFiles(String zipFilePath, ExternalConfiguration externalConfig)
        {
            ArrayList extractedFileDirs = new ArrayList();

            if (Import.Implementation.IsZipofZips(zipFilePath))
            {
                //ok, then we have a zip of zips. We need to extract to a temporary location, then extract all of 
                //the children to their individual folders

                //set up our temporary directory we "ll be extracting to
                string tempDir = null;
                
                //also maintain a list of directories that we"ve created. If we hit an exception, we"ll just
                //delete all directories in this list. Not very sexy, but effective
                ArrayList createdDirs = new ArrayList();

                try
                {
                    // The temp folder is the upload folder, then temp, then a new GUID, so
                    // separate uploads get separate temp folders; the delete below matters only if
                    // that folder already exists.
                    tempDir = Path.Combine(
                        Implementation.GetFilePathToUploadedZippedPackage(externalConfig), "temp");
                    tempDir = Path.Combine(tempDir, Guid.NewGuid().ToString());

                    //wipe what"s already there, and create it fresh
                    if (Directory.Exists(tempDir))
                        Directory.Delete(tempDir, true);

                    Directory.CreateDirectory(tempDir);

                    //extract the zip provided to the temporary directory
                    ExtractZipFile(zipFilePath, tempDir);

                    //find all zips in the temp dir, and extract them into their own folders
                    foreach (string childZip in Directory.GetFiles(tempDir, "*.zip"))
                    {
                        //the extracted directory should match the name of the zip file, but
                        //without the extension
                        string childZipName = RemoveExtension(Path.GetFileName(childZip));

                        // GetFiles searches only the top level of the temp folder, so zips nested
                        // in subfolders are not extracted; a child a.zip goes to the content
                        // folder for a.
                        string extractDir =
                            Implementation.GetFilePathToContent(childZipName, externalConfig);

                        // Folders that already existed are extracted into but not recorded in
                        // createdDirs, so cleanup after a failure never deletes them.
                        bool extractDirExisted = Directory.Exists(extractDir);

                        ExtractZipFile(childZip, extractDir);

                        extractedFileDirs.Add(extractDir);

                        if (!extractDirExisted)
                            createdDirs.Add(extractDir);
                    }

                    //done! Clear out the temp directory one last time
                    if (tempDir != null && Directory.Exists(tempDir))
                        Directory.Delete(tempDir, true);
                }
                catch
                {
                    //clean up created dirs, and the temp directory and rethrow
                    if (tempDir != null && Directory.Exists(tempDir))
                        Directory.Delete(tempDir, true);

                    // On any failure, removes the temp folder and only the content folders this
                    // call created, then rethrows the original exception to the caller.
                    foreach (string dir in createdDirs)
                    {
                        if (Directory.Exists(dir))
                            Directory.Delete(dir, true);
                    }

                    throw;
                }

            }
            else
            {
                //straightforward zip of content. Every file in the zip should be relevant to one another

                //create the path to extract the contents of this zipped package to. It should be a
                // sub-directory under the content root with the same name as the zip file
                string newDirName = RemoveExtension(Path.GetFileName(zipFilePath));

                // course-123.zip goes to the content folder for course-123. Unlike the zip-of-zips
                // branch, nothing is removed here if extraction fails.
                string extractPath = Implementation.GetFilePathToContent(newDirName, externalConfig);
                ExtractZipFile(zipFilePath, extractPath);

                extractedFileDirs.Add(extractPath);
            }

            return extractedFileDirs;
        }

        /// <summary>
        /// True only when path resolves strictly inside baseDir, so the folder itself is rejected.
        /// Both paths go through GetFullPath, which resolves .. segments before the prefix test,
        /// and the comparison ignores case. A null or empty argument stands for the current
        /// directory.
        /// </summary>
        private static bool IsWithinFolder(string baseDir, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            string full = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase)) return false;
            if (full.Length == root.Length) return false;
            // When root ends in a separator, the prefix match already proves containment: root up\
            // and full up\a.zip pass.
            char last = root[root.Length - 1];
            if (last == Path.DirectorySeparatorChar || last == Path.AltDirectorySeparatorChar) return true;
            // Otherwise the next character must be a separator, so up2\x.zip does not count as
            // inside up. The last clause also accepts a bare name appended to a base without a
            // trailing separator: base up and name a.zip give upa.zip, which passes because no
            // separator follows the root.
            char next = full[root.Length];
            return next == Path.DirectorySeparatorChar || next == Path.AltDirectorySeparatorChar
                   || !string.IsNullOrEmpty(baseDir) && !baseDir.EndsWith(Path.DirectorySeparatorChar.ToString())
                      && !baseDir.EndsWith(Path.AltDirectorySeparatorChar.ToString())
                      && full.IndexOf(Path.DirectorySeparatorChar, root.Length) < 0;
        }

        /// <summary>
        /// Keeps everything before the last dot, so a.b.zip gives a.b. A name with no dot makes
        /// LastIndexOf return -1, and Substring then throws ArgumentOutOfRangeException.
        /// </summary>
        private static string RemoveExtension(string name)
        {
            return name.Substring(0, name.LastIndexOf('.'));
        }

        /// <summary>
        /// Both extraction branches above go through this single call into ZipFunctions.
        /// </summary>
        private static void ExtractZipFile(string filePath, string extractedFilesBaseDir)
        {
            ZipFunctions.ExtractZipFile(filePath, extractedFilesBaseDir);
        }
    }

    /// <summary>
    /// Design-time renderer for UploadImportControl. Initialize stores the component only when it
    /// is an UploadImportControl; for any other component uic stays null, and GetDesignTimeHtml
    /// lands in its catch.
    /// </summary>
    internal class UploadImportControlDesigner : ControlDesigner
    {
        protected UploadImportControl uic;

        public override void Initialize(IComponent component)
        {
            if (component is UploadImportControl)
            {
                base.Initialize(component);
                uic = (UploadImportControl)component;
            }
        }

        /// <summary>
        /// Builds a static look-alike of the control in memory: a padded, full-width panel with the
        /// control's colors and border, a file input, an Import button and a help link. An
        /// exception, such as a color FromHtml cannot read or a non-numeric FileInputWidth, returns
        /// an error block with the stack trace instead.
        /// </summary>
        public override string GetDesignTimeHtml()
        {
            //reproduce UploadImportControl's layout
            try
            {
                HtmlInputFile inpFileToUpload = new HtmlInputFile();
                Panel pnlInput = new Panel();
                Button btnImport = new Button();

                pnlInput.Style.Add(HtmlTextWriterStyle.Padding, "4px");
                pnlInput.Width = new Unit("100%");
                pnlInput.BackColor = System.Drawing.ColorTranslator.FromHtml(uic.BackColor);
                pnlInput.ForeColor = System.Drawing.ColorTranslator.FromHtml(uic.ForeColor);
                pnlInput.BorderWidth = new Unit(uic.BorderWidth);

                inpFileToUpload.Size = int.Parse(uic.FileInputWidth);
                pnlInput.Controls.Add(inpFileToUpload);
                pnlInput.Controls.Add(new LiteralControl("<br>"));

                Table tblButtonAndHelp = new Table();
                tblButtonAndHelp.Width = new Unit("100%");

                TableRow tr = new TableRow();
                TableCell tc = new TableCell();

                btnImport.Attributes.Add("onclick",
                                         "document.body.style.cursor = 'progress'; this.style.cursor = 'progress'; window.status='Searching the filesystem for courses to import...';");
                btnImport.Text = "Import";
                btnImport.Attributes.Add("style", "margin-top: 4px");
                tc.Controls.Add(btnImport);

                tr.Cells.Add(tc);

                // Help link
                tc = new TableCell();
                tc.Attributes.Add("align", "right");

                HyperLink lnkHelp = new HyperLink();
                lnkHelp.Text = "[Show Help]";
                lnkHelp.Attributes.Add("id", "helpLink");
                lnkHelp.NavigateUrl = "javascript: void toggleHelp()";
                tc.Controls.Add(lnkHelp);

                tr.Cells.Add(tc);

                // Add table containing button and help link
                tblButtonAndHelp.Rows.Add(tr);
                pnlInput.Controls.Add(tblButtonAndHelp);

                StringBuilder sb = new StringBuilder();
                StringWriter sw = new StringWriter(sb);
                HtmlTextWriter tw = new HtmlTextWriter(sw);
                pnlInput.RenderControl(tw);

                return sb.ToString();
            }
            catch (Exception e)
            {
                return "<h3>Error</h3>Stack Trace:<br>" + e.StackTrace;
            }
        }
    }

    /// <summary>
    /// Same design-time rendering as the class above, bound to UploadImportControl2. Its markup is
    /// identical and does not include the pnlSwfUpload area.
    /// </summary>
    internal class UploadImportControlDesigner2 : ControlDesigner
    {
        protected UploadImportControl2 uic;

        public override void Initialize(IComponent component)
        {
            if (component is UploadImportControl2)
            {
                base.Initialize(component);
                uic = (UploadImportControl2)component;
            }
        }

        /// <summary>
        /// Produces the same static preview, with colors, border and file input width read from the
        /// UploadImportControl2 instance.
        /// </summary>
        public override string GetDesignTimeHtml()
        {
            //reproduce UploadImportControl2's layout
            try
            {
                HtmlInputFile inpFileToUpload = new HtmlInputFile();
                Panel pnlInput = new Panel();
                Button btnImport = new Button();

                pnlInput.Style.Add(HtmlTextWriterStyle.Padding, "4px");
                pnlInput.Width = new Unit("100%");
                pnlInput.BackColor = System.Drawing.ColorTranslator.FromHtml(uic.BackColor);
                pnlInput.ForeColor = System.Drawing.ColorTranslator.FromHtml(uic.ForeColor);
                pnlInput.BorderWidth = new Unit(uic.BorderWidth);

                inpFileToUpload.Size = int.Parse(uic.FileInputWidth);
                pnlInput.Controls.Add(inpFileToUpload);
                pnlInput.Controls.Add(new LiteralControl("<br>"));

                Table tblButtonAndHelp = new Table();
                tblButtonAndHelp.Width = new Unit("100%");

                TableRow tr = new TableRow();
                TableCell tc = new TableCell();

                btnImport.Attributes.Add("onclick",
                                         "document.body.style.cursor = 'progress'; this.style.cursor = 'progress'; window.status='Searching the filesystem for courses to import...';");
                btnImport.Text = "Import";
                btnImport.Attributes.Add("style", "margin-top: 4px");
                tc.Controls.Add(btnImport);

                tr.Cells.Add(tc);

                // Help link
                tc = new TableCell();
                tc.Attributes.Add("align", "right");

                HyperLink lnkHelp = new HyperLink();
                lnkHelp.Text = "[Show Help]";
                lnkHelp.Attributes.Add("id", "helpLink");
                lnkHelp.NavigateUrl = "javascript: void toggleHelp()";
                tc.Controls.Add(lnkHelp);

                tr.Cells.Add(tc);

                // Add table containing button and help link
                tblButtonAndHelp.Rows.Add(tr);
                pnlInput.Controls.Add(tblButtonAndHelp);

                StringBuilder sb = new StringBuilder();
                StringWriter sw = new StringWriter(sb);
                HtmlTextWriter tw = new HtmlTextWriter(sw);
                pnlInput.RenderControl(tw);

                return sb.ToString();
            }
            catch (Exception e)
            {
                return "<h3>Error</h3>Stack Trace:<br>" + e.StackTrace;
            }
        }
    }
}
