/*
 * Web control that creates a course from scratch. The user enters a title, a launch URL and a
 * learning standard, and Import builds an in-memory manifest whose root aggregation holds one SCO
 * pointing at that URL. The manifest is registered as an external package and handed to the engine
 * to create the package. The layout overrides fill the inherited input and id panels and leave the
 * help panel empty. btnImport_Click validates the fields and calls CreateNewPackage, which adds
 * one ImportResult to importResults before showPnlMessages displays it. A designer class draws a
 * static preview.
 */
using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Drawing;
using TorsaNor.ScormContentPlayer.Logic;
using static TorsaNor.ScormContentPlayer.Logic.Import;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.WebControls
{
    [ToolboxData("<{0}:FromScratchImportControl runat=server></{0}:FromScratchImportControl>")]
    [Designer(typeof(FromScratchImportControlDesigner))]
    public class FromScratchImportControl : global::TorsaNor.ScormContentPlayer.WebControls.ImportControl, INamingContainer
	{
        /// <summary>
        /// Width of the title box as a CSS unit string; empty falls back to 400px. layOutPnlInput
        /// parses it with new Unit, so it must be a unit such as "300px" or "80%".
        /// </summary>
        [Bindable(true), Category("Appearance"), DefaultValue("400px")]
        public String TitleTextBoxWidth
        {
            get
            {
                if (titleTextBoxSize.Length > 0)
                {
                    return titleTextBoxSize;
                }
                return "400px";
            }
            set { this.titleTextBoxSize = value; }
        }

        /// <summary>
        /// Same rule as TitleTextBoxWidth, applied to the URL box.
        /// </summary>
        [Bindable(true), Category("Appearance"), DefaultValue("400px")]
        public String UrlTextBoxWidth
        {
            get
            {
                if (urlTextBoxSize.Length > 0)
                {
                    return urlTextBoxSize;        
                }
                return "400px";
            }
            set { this.urlTextBoxSize = value; }
        }

        protected override void layOutPnlInput()
        {
            // Bound from learningStandardOptions, so the item positions are the SelectedIndex
            // values that CreateNewPackage's switch expects, from 0 for SCORM 1.1 to 5 for AICC.
            ddlLearningStandard.DataSource = learningStandardOptions;
            ddlLearningStandard.DataBind();

            txtTitle.Width = new Unit(this.TitleTextBoxWidth);
            txtTitle.Columns = 70;
            txtURL.Width = new Unit(this.UrlTextBoxWidth);
            txtURL.Columns = 70;

            Table fsTable = new Table();

            TableRow titleTableRow = new TableRow();
            TableRow urlTableRow = new TableRow();
            TableRow typeTableRow = new TableRow();

            TableCell titleTableCell1 = new TableCell();
            TableCell titleTableCell2 = new TableCell();
            TableCell urlTableCell1 = new TableCell();
            TableCell urlTableCell2 = new TableCell();
            TableCell typeTableCell1 = new TableCell();
            TableCell typeTableCell2 = new TableCell();

            titleTableCell1.Controls.Add(new LiteralControl(displayText.GetString("FromScratchImportControl.Title")));
            titleTableCell2.Controls.Add(txtTitle);
            
            urlTableCell1.Controls.Add(new LiteralControl(displayText.GetString("FromScratchImportControl.URL")));
            urlTableCell2.Controls.Add(txtURL);
            
            typeTableCell1.Controls.Add(new LiteralControl(displayText.GetString("FromScratchImportControl.Type")));
            typeTableCell2.Controls.Add(ddlLearningStandard);
            
            titleTableRow.Cells.Add(titleTableCell1);
            titleTableRow.Cells.Add(titleTableCell2);
            
            urlTableRow.Cells.Add(urlTableCell1);
            urlTableRow.Cells.Add(urlTableCell2);
            
            typeTableRow.Cells.Add(typeTableCell1);
            typeTableRow.Cells.Add(typeTableCell2);

            fsTable.Rows.Add(titleTableRow);
            fsTable.Rows.Add(urlTableRow);
            fsTable.Rows.Add(typeTableRow);

            pnlInput.Controls.Add(fsTable);

            // Sets the progress cursor and status text without returning false, so the postback is
            // not cancelled.
            btnImport.Attributes.Add("onclick", "this.style.cursor = 'progress'; window.status='" + displayText.GetString("FromScratchImportControl.StatusBarText") + "';");
            btnImport.Text = displayText.GetString("Import");
            btnImport.Attributes.Add("style", "margin-top: 8px");
            pnlInput.Controls.Add(btnImport);
            pnlInput.Controls.Add(new LiteralControl("<br>"));
        }

        protected override void layOutPnlHelp()
        {
            //No help panel on this control
        }

        /// <summary>
        /// Hidden panel that exposes this instance's ClientID in an element with a fixed id, so
        /// client script can locate the control.
        /// </summary>
        protected override void layOutPnlIds()
        {
            pnlIds.Attributes.Add("style", "DISPLAY: none");
            Label label = new Label();
		    label.Text = this.ClientID;
		    label.Attributes.Add("id", "lblFromScratchImportControlInstanceName");
		    pnlIds.Controls.Add(label);
        }

        /// <summary>
        /// An empty title and an empty URL each add their own error, so both can be reported at
        /// once. A title of only spaces passes, because only Length is checked. Creation runs only
        /// when errors is empty, so any entry already in the list also blocks it. The outer finally
        /// shows the message panel even if the inner catch fails.
        /// </summary>
        public void btnImport_Click(Object sender, EventArgs e)
        {
            try
            {
                try
                {
                    //validate fields
                    if (txtTitle.Text.Length == 0)
                    {
                        errors.Add(displayText.GetString("FromScratchImportControl.ErrorMissingTitle"));
                    }

                    if (txtURL.Text.Length == 0)
                    {
                        errors.Add(displayText.GetString("FromScratchImportControl.ErrorMissingURL"));
                    }

                    if (errors.Count == 0)
                    {
                        //Create a package and import it with a single itemized sco as the only resource:
                        CreateNewPackage(txtTitle.Text, txtURL.Text);
                    }
                }
                catch (Exception ex)
                {
                    errors.Add(displayText.GetString("ImportFailed") + ex.Message + ex.StackTrace);
                }
            }
            finally
            {
                showPnlMessages();
            }
        }

        /// <summary>
        /// The selected index picks both the manifest class and the LearningStandard: 0 uses
        /// Scorm11Manifest, 1 to 4 use ScormManifest with SCORM 1.2 or a 2004 edition, and 5 uses
        /// AiccManifest. The steps then run in a fixed order. The package is registered as external
        /// to obtain an id, CreatePackage needs that id, and the post-import actions receive
        /// CreatePackage's result. Exactly one result is added to importResults whether or not
        /// these steps succeed.
        /// </summary>
        private void CreateNewPackage(string title, string url)
        {
            LearningStandard learningStandard;

            ImportResult importResult = new ImportResult();
            importResult.ManifestFilePath = displayText.GetString("FromScratchImportControl.NotApplicable");
            try
            {
                Manifest manifest = null;
                switch (this.ddlLearningStandard.SelectedIndex)
                {
                    case 0:
                        manifest = new Scorm11Manifest();
                        manifest.LearningStandard = new LearningStandard(LearningStandardValue.SCORM_11);
                        break;
                    case 1:
                        manifest = new ScormManifest();
                        manifest.LearningStandard = new LearningStandard(LearningStandardValue.SCORM_12);
                        break;
                    case 2:
                        manifest = new ScormManifest();
                        manifest.LearningStandard = new LearningStandard(LearningStandardValue.SCORM_2004_2ND_EDITION);
                        break;
                    case 3:
                        manifest = new ScormManifest();
                        manifest.LearningStandard = new LearningStandard(LearningStandardValue.SCORM_2004_3RD_EDITION);
                        break;
                    case 4:
                        manifest = new ScormManifest();
                        manifest.LearningStandard = new LearningStandard(LearningStandardValue.SCORM_2004_4TH_EDITION);
                        break;
                    case 5:
                        manifest = new AiccManifest();
                        manifest.LearningStandard = new LearningStandard(LearningStandardValue.AICC);
                        break;
                }
                learningStandard = manifest.LearningStandard;                

                LearningObject sco = new LearningObject();
                sco.Title = title;
                sco.Href = url;
                sco.Type = new ScormType(ScormTypeValue.SCO);
                // Item identifiers are fresh GUIDs. Two packages with the same title, URL and
                // standard get distinct identifiers but the same hash.
                sco.ItemIdentifier = Guid.NewGuid().ToString();
                LearningObject root = new LearningObject();
                root.Title = title;
                root.ItemIdentifier = Guid.NewGuid().ToString();
                root.Type = new ScormType(ScormTypeValue.AGGREGATION);
                root.AddChild(sco);
                manifest.DefaultOrganization = root;
                byte[] manifestSha1;
                // Hashes a string built from the three inputs. For example, title "Intro" and URL
                // "/c/i.html" hash "title-Intro-url-/c/i.html-standard-" followed by the
                // standard's code string.
                manifestSha1 = EncryptUtils.GetSha1Hash("title-" + title + "-url-" + url + "-standard-" + learningStandard.ToCodeString());
                manifest.ManifestSha1 = manifestSha1;
                manifest.PackageProperties = new PackageProperties(learningStandard, true, this.ExternalConfig);

                ExternalPackageId externalPackageId = Logic.Integration.Implementation.AddExternalPackage(manifest, url, this.ExternalConfig);
                importResult = ScormEngineManager.Implementation.CreatePackage(externalPackageId, manifest, "", this.ExternalConfig, this.UpdateBy);
                Logic.Integration.Implementation.PerformPostImportActions(importResult, this.ExternalConfig);
            }
            catch (Exception ex)
            {
                // If the failure came before CreatePackage returned, the initial object is kept,
                // with its manifest path still the NotApplicable text. Otherwise the engine's
                // returned result is kept. Either way it is marked failed with the exception
                // message and still added below.
                importResult.Title = title;
                importResult.Message = ex.Message;
                importResult.WasSuccessful = false;
            }
            importResults.Add(importResult);
        }

        #region Component Designer generated code

        protected override void InitializeComponent()
        {
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
        }
        
        #endregion

        #region protected vars

	    /// <summary>
	    /// Child controls are created once per instance and shared by layOutPnlInput and
	    /// btnImport_Click.
	    /// </summary>
	    protected TextBox txtTitle = new TextBox();
	    protected TextBox txtURL = new TextBox();
	    protected DropDownList ddlLearningStandard = new DropDownList();
	    protected Button btnImport = new Button();

        #endregion

        #region private vars

        /// <summary>
        /// This array's order is the index-to-standard mapping used by the switch in
        /// CreateNewPackage.
        /// </summary>
        private string[] learningStandardOptions = new string[] { "SCORM 1.1", "SCORM 1.2", "SCORM 2004 - 2nd Edition", "SCORM 2004 - 3rd Edition", "SCORM 2004 - 4th Edition", "AICC" };
        private String titleTextBoxSize = "";
        private String urlTextBoxSize = "";

        #endregion
    }

    #region Designer Class

    /// <summary>
    /// Design-time preview of the input panel, built with hard-coded English labels and status text
    /// instead of resource strings.
    /// </summary>
    internal class FromScratchImportControlDesigner : System.Web.UI.Design.ControlDesigner
    {
        protected FromScratchImportControl fsic;

        /// <summary>
        /// Stores the component only when it is a FromScratchImportControl. Otherwise fsic stays
        /// null and GetDesignTimeHtml returns its error markup.
        /// </summary>
        public override void Initialize(System.ComponentModel.IComponent component)
        {
            if (component is FromScratchImportControl)
            {
                base.Initialize(component);
                fsic = (FromScratchImportControl)component;
            }
        }

        public override string GetDesignTimeHtml()
        {
            try
            {
                DropDownList ddlLearningStandard = new DropDownList();
                Panel p = new Panel();
                Button submit = new Button();
                TextBox txtTitle = new TextBox();
                TextBox txtURL = new TextBox();

                // The widths come from the control's properties, so a width string that Unit
                // cannot parse throws here and is shown by the catch below.
                txtTitle.Width = new Unit(fsic.TitleTextBoxWidth);
                txtURL.Width = new Unit(fsic.UrlTextBoxWidth);

                StringBuilder sb = new StringBuilder();

                p.Style.Add("padding", "4px");
                p.Width = new Unit("100%");
                // The colors are read as HTML color strings by ColorTranslator.FromHtml; an
                // unparsable value ends in the catch.
                p.BackColor = ColorTranslator.FromHtml(fsic.BackColor);
                p.ForeColor = ColorTranslator.FromHtml(fsic.ForeColor);
                p.BorderWidth = new Unit(fsic.BorderWidth);

                string[] learningStandardTypes = new string[5];
                learningStandardTypes[0] = "SCORM 1.1";
                learningStandardTypes[1] = "SCORM 1.2";
                learningStandardTypes[2] = "SCORM 2004 - 2nd Edition";
                learningStandardTypes[3] = "SCORM 2004 - 3rd Edition";
                learningStandardTypes[4] = "AICC";
                ddlLearningStandard.DataSource = learningStandardTypes;
                ddlLearningStandard.DataBind();

                Table fsTable = new Table();

                TableRow titleTableRow = new TableRow();
                TableRow urlTableRow = new TableRow();
                TableRow typeTableRow = new TableRow();

                TableCell titleTableCell1 = new TableCell();
                TableCell titleTableCell2 = new TableCell();
                TableCell urlTableCell1 = new TableCell();
                TableCell urlTableCell2 = new TableCell();
                TableCell typeTableCell1 = new TableCell();
                TableCell typeTableCell2 = new TableCell();

                titleTableCell1.Controls.Add(new LiteralControl("<strong>Title</strong>"));
                titleTableCell2.Controls.Add(txtTitle);

                urlTableCell1.Controls.Add(new LiteralControl("<strong>URL</strong>"));
                urlTableCell2.Controls.Add(txtURL);

                typeTableCell1.Controls.Add(new LiteralControl("<strong>Type</strong>"));
                typeTableCell2.Controls.Add(ddlLearningStandard);

                titleTableRow.Cells.Add(titleTableCell1);
                titleTableRow.Cells.Add(titleTableCell2);

                urlTableRow.Cells.Add(urlTableCell1);
                urlTableRow.Cells.Add(urlTableCell2);

                typeTableRow.Cells.Add(typeTableCell1);
                typeTableRow.Cells.Add(typeTableCell2);

                fsTable.Rows.Add(titleTableRow);
                fsTable.Rows.Add(urlTableRow);
                fsTable.Rows.Add(typeTableRow);

                p.Controls.Add(fsTable);

                submit.Attributes.Add("onclick", "document.body.style.cursor = 'progress'; this.style.cursor = 'progress'; window.status='Uploading and importing your courses...';");
                submit.Text = "Import";
                submit.Attributes.Add("style", "margin-top: 8px");
                p.Controls.Add(submit);
                p.Controls.Add(new LiteralControl("<br>"));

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
