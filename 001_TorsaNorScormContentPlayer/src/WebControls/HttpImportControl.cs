/*
 * Lets a user import a course by typing the web address of its imsmanifest.xml or tincan.xml file.
 * The layOutPnl overrides build the input, help and id panels. InitializeComponent wires the
 * button so that btnImport_Click checks the address, derives the course root from it and passes
 * both to ImportUtils.ImportCourse, collecting results or error texts that showPnlMessages then
 * displays. A second path walks remote directory listings: GetAllManifestUrls recurses through
 * AddManifestsInAndBelowUrl, which calls ListHttpDir to refill the shared dirs and files fields
 * from the links on each listing page. The designer class renders a fixed-text imitation of the
 * input panel for design view.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Net;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;

using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.WebControls {
	
	[ToolboxData("<{0}:HttpImportControl runat=server></{0}:HttpImportControl>")]
	[System.ComponentModel.Designer("TorsaNor.ScormContentPlayer.WebControls.HttpImportControlDesigner")]
	public class HttpImportControl : ImportControl
	{
		/// <summary>
		/// Used both as the text box's starting value and by ExtractUrifromUrl, whose host/path
		/// split starts searching at this string's length, which is 7.
		/// </summary>
		protected internal const string HTTP_TAG = "http://";
		
		//Controls
		protected System.Web.UI.WebControls.TextBox txtUrlToManifest = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.Button btnImport = new System.Web.UI.WebControls.Button();
		
		/// <summary>
		/// Directory names found by the latest ListHttpDir call, relative to the listed folder and
		/// without slashes; each call assigns a new list here rather than clearing the old one.
		/// </summary>
		private ArrayList dirs = new ArrayList();
		/// <summary>
		/// File names, taken as the last path segment of each link not ending in '/', found by the
		/// latest ListHttpDir call.
		/// </summary>
		private ArrayList files = new ArrayList();

		private string urlDescription = "";

		/// <summary>
		/// Builds the input panel top to bottom: description label, address box, localized example
		/// line, then a one-row table with the import button on the left and the help toggle link
		/// on the right.
		/// </summary>
		protected override void layOutPnlInput() {
			//----------------------------
			//input panel
			//----------------------------
			Label lblInstructions1 = new Label();
			lblInstructions1.Text = this.UrlDescription;
			pnlInput.Controls.Add(lblInstructions1);
			pnlInput.Controls.Add(new LiteralControl("<br>"));
			
			txtUrlToManifest.Width = new Unit("96%");
			txtUrlToManifest.Columns = 70;
			// Prefilling with the scheme means an untouched box is not empty, so btnImport_Click
			// rejects it with the not-a-manifest error rather than the not-specified one.
			txtUrlToManifest.Text = HttpImportControl.HTTP_TAG;
			pnlInput.Controls.Add(txtUrlToManifest);
			pnlInput.Controls.Add(new LiteralControl("<br>"));
			
			pnlInput.Controls.Add(new LiteralControl("<div style='font-weight: normal; text-align: right; width: 100%; font-size: 8pt'>"
					+ displayText.GetString("HttpImportControl.Example")
					+ "</div>"));
			
			Table tbl = new Table();
			tbl.Width = new Unit("100%");
			TableRow tr = new TableRow();
			TableCell tc = new TableCell();
			// Gives client-side feedback only while the postback runs: the cursor changes and the
			// status bar shows localized text.
			btnImport.Attributes.Add("onclick", "this.style.cursor = 'progress'; window.status='" 
											+ displayText.GetString("HttpImportControl.StatusBarText") + "';");
			btnImport.Text = displayText.GetString("Import");
			btnImport.Attributes.Add("style", "margin-top: 4px");  //leave a little room for the textbox border
			tc.Controls.Add(btnImport);
			
			//Help link
			TableCell helpCell = new TableCell();
			helpCell.Attributes.Add("align", "right");
			HyperLink helpLink  = new HyperLink();
			helpLink.Text = "[" + displayText.GetString("ShowHelp") + "]";
			// This id and the function name in NavigateUrl must match the script emitted by
			// layOutPnlHelp, which looks the link up by id to swap its text.
			helpLink.Attributes.Add("id", "httpImportControlHelpLink");
			helpLink.NavigateUrl = "javascript: void toggleHttpImportControlHelp()";
			helpCell.Controls.Add(helpLink);
			
			tr.Cells.Add(tc);
			tr.Cells.Add(helpCell);
			tbl.Rows.Add(tr);
			pnlInput.Controls.Add(tbl);
		}
		
		protected override void layOutPnlHelp() {
			
			Label lblHelp = new Label();
			lblHelp.Text = displayText.GetString("HttpImportControl.HelpText");
			
			//-----------------------------
			//Help panel
			//-----------------------------
			pnlHelp.Controls.Add(lblHelp);
			// The panel starts hidden; toggleHttpImportControlHelp finds it by this id and flips
			// display between none and block.
			pnlHelp.Attributes.Add("id", "httpImportControlHelp");
			pnlHelp.Attributes.Add("style", "DISPLAY: none");
			
			String js = "<script language='JavaScript'>"
					  + "function toggleHttpImportControlHelp() {"
					  + "var help = document.getElementById('httpImportControlHelp'); "
	                  + "var helpLink = document.getElementById('httpImportControlHelpLink'); "
	                  + "if (help.style.display == 'none') {" 
	                  + "    help.style.display = 'block';"
	                  + "    helpLink.innerHTML = '[" + displayText.GetString("HideHelp") + "]';"
	                  + " } else {"
	                  + "    help.style.display = 'none';"
	                  + "    helpLink.innerHTML = '[" + displayText.GetString("ShowHelp") + "]';"
	                  + " }"
	                  + "}</script>";
	        pnlHelp.Controls.Add(new LiteralControl(js));
	    }
		

		/// <summary>
		/// Renders the control's ClientID inside a hidden panel under a fixed element id, so client
		/// script can read which server instance produced the page.
		/// </summary>
		protected override void layOutPnlIds() {
			//insert our javascript that can be used to determine which instance
			//this control is.
			pnlIds.Attributes.Add("style", "DISPLAY: none");
			Label lblIds = new Label();
			lblIds.Text = this.ClientID;
			lblIds.Attributes.Add("id", "lblHttpImportControlInstanceName");
			pnlIds.Controls.Add(lblIds);
		}
		
		
		
		
		[Bindable(true), Category("Appearance"), DefaultValue("")]
		public string UrlDescription
		{
			get
			{
				// An empty value, which is the default, falls back to the localized
				// manifest-address label.
				if (urlDescription.Length > 0) {
					return urlDescription;
				}
				return displayText.GetString("HttpImportControl.ManifestURL");
			}
			set { urlDescription = value; }
		}
		
		
		
		
		
		
		/// <summary>
		/// Every outcome, including the early validation returns and any caught exception, ends in
		/// showPnlMessages through the finally block.
		/// </summary>
		public void btnImport_Click(Object sender, EventArgs e)
		{
			try {
				if(txtUrlToManifest.Text.Length == 0) {
					errors.Add(displayText.GetString("HttpImportControl.ErrorURLNotSpecified"));
					return;
				}
				if (!txtUrlToManifest.Text.ToLowerInvariant().EndsWith("imsmanifest.xml") && !txtUrlToManifest.Text.ToLowerInvariant().EndsWith("tincan.xml")) {
					errors.Add(displayText.GetString("HttpImportControl.ErrorUrlNotManifest"));
					return;
				}
				
				string pathToCourseRoot = txtUrlToManifest.Text.Substring(0, txtUrlToManifest.Text.LastIndexOf("/"));
				pathToCourseRoot = pathToCourseRoot.TrimEnd(new char[] { '/' });
				// With no ExternalPackage set, the five-argument overload registers a new external
				// package from the manifest; otherwise the given package id is reused.
				if (ExternalPackage == null) {
					importResults.Add(ImportUtils.ImportCourse(
						txtUrlToManifest.Text,
						false, //unused
						pathToCourseRoot,
						this.UpdateBy,
						this.ExternalConfig
					));
				} else {
					importResults.Add(ImportUtils.ImportCourse(
						this.ExternalPackage,
						txtUrlToManifest.Text,
						false, //unused
						pathToCourseRoot,
						this.UpdateBy,
						this.ExternalConfig
					));
				}
			}
			catch(Exception ex) {
				// The exception message and stack trace are appended straight after the localized
				// prefix, with no separator.
				errors.Add(displayText.GetString("ImportFailed") + ex.Message + ex.StackTrace); 
			}
			finally {
				showPnlMessages();
			}
		}
		
		//get all manifests at or below certain httpDir
		private ArrayList GetAllManifestUrls(string startingUrl)
		{
			// A trailing slash is needed because AddManifestsInAndBelowUrl builds child addresses
			// by plain concatenation of url and name.
			if (!startingUrl.EndsWith("/")) {
				startingUrl = startingUrl + "/";
			}
			ArrayList retVal = new ArrayList();
			AddManifestsInAndBelowUrl(startingUrl, retVal);
			return retVal;
		}
		
		/// <summary>
		/// Depth-first walk: lists the folder, records manifest candidates, and descends into
		/// subfolders only when none was found here, so a course folder's own subfolders are not
		/// searched.
		/// </summary>
		private void AddManifestsInAndBelowUrl(string url, ArrayList manifests)
		{
			string foundManifest;
			ListHttpDir(url);
			bool manifestFound = false;
			// Only an exact case-insensitive file name match counts, and at most one
			// imsmanifest.xml is added per folder.
			foreach (string file in files) {
				if (file.ToLowerInvariant() == "imsmanifest.xml") {
				    manifestFound = true;
					foundManifest = url + file;
					manifests.Add(foundManifest);
					break;
				}
			}
			// if an imsmanifest is not found in the folder, check for a crs file.
			// the crs file will become the manifest
			foreach (string file in files)
			{
				// Runs whether or not the first loop matched, so a folder holding both an
				// imsmanifest.xml and a .crs file adds both entries; only the first .crs found is
				// taken.
				if (file.ToLowerInvariant().EndsWith(".crs"))
				{
					manifestFound = true;
					foundManifest = url + file;
					manifests.Add(foundManifest);
					break;
				}
			}
			if (! manifestFound) {
				// Iterating dirs survives the recursion: each nested ListHttpDir assigns a new
				// list to the field instead of clearing it, so this loop keeps walking the list it
				// started with.
				foreach (string directory in dirs) {
					AddManifestsInAndBelowUrl(url + directory + "/", manifests);
				}
			}
		}
		
		/// <summary>
		/// Reads a server-generated directory listing page and sorts every href on it by whether it
		/// ends in '/'. Errors are added to the error list rather than thrown, so the walk
		/// continues past a folder that cannot be read.
		/// </summary>
		protected void ListHttpDir(string directory)
		{
			try {
				WebClient webclient = new WebClient();
				byte[] pagedata = webclient.DownloadData(directory);
				
				string[] links = ExtractHrefsFromPage(pagedata);
				string uri = ExtractUrifromUrl(directory);
				
				dirs = new ArrayList();
				files = new ArrayList();
				foreach(string curLink in links)
				{
					if (curLink.EndsWith("/"))
					{
						if (curLink.StartsWith(uri))
						{
							dirs.Add(curLink.Substring(uri.Length).Trim(new char[] { '/' }));
						}
					}
					else
					{
						// File links are not filtered by location; only their last segment is
						// kept, so 'imsmanifest.xml' and '/courses/imsmanifest.xml' both record
						// 'imsmanifest.xml'.
						string file = Path.GetFileName(curLink);

						files.Add(file);
					}
				}
				
			} catch(Exception ex) {
				errors.Add(
					string.Format(
						displayText.GetString("HttpImportControl.ErrorUnableToSearchUrl"),
						directory,
						ex.Message
					)
				);
			}
		}
		
		
		/// <summary>
		/// Returns every href value on the page in document order, URL-decoded, without checking
		/// which tag it belongs to and without removing duplicates.
		/// </summary>
		public static string[] ExtractHrefsFromPage(byte[] pagedata)
		{
			string page =  System.Text.Encoding.ASCII.GetString(pagedata);
			
			// Regular expression
			const string luceneSucks = @"href\s*=\s*(?:""(?<1>[^""]*)""|(?<1>\S+))";
			// Group 1 captures either the text inside double quotes or, for an unquoted attribute,
			// the run of non-whitespace characters after '='; case is ignored, so HREF also
			// matches.
			Regex regex = new Regex(luceneSucks, RegexOptions.Compiled | RegexOptions.IgnoreCase);
        	
			ArrayList list = new ArrayList();
			Match match;
			for (match = regex.Match(page); match.Success; match = match.NextMatch())
			{
				list.Add(HttpUtility.UrlDecode(match.Groups[1].Value));
			}
			string[] retArr = new string[list.Count];
			list.CopyTo(retArr);
			return retArr;
		}
		
		protected string ExtractUrifromUrl(string urlstring)
		{
			int tmppos = urlstring.IndexOf("/", HttpImportControl.HTTP_TAG.Length);
			if(-1 == tmppos) {
				return "/";
			} else {
				return urlstring.Substring(tmppos);
			}
		}

		
		/// <summary>
		/// Attaches the click handler; without this call btnImport_Click never runs on postback.
		/// </summary>
		protected override void InitializeComponent() 
		{
			this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
		}

	}
	
	//when you drop the HttpImportControl on a .aspx form in VS.NET, the design-time
	//html displays.  This class controls the output of that html.
	internal class HttpImportControlDesigner : System.Web.UI.Design.ControlDesigner
	{
		/// <summary>
		/// Set only when Initialize receives an HttpImportControl; otherwise it stays null and
		/// base.Initialize is skipped, so GetDesignTimeHtml ends in its catch branch.
		/// </summary>
		protected HttpImportControl hic;
		public override void Initialize(System.ComponentModel.IComponent component) 
		{ 
			if (component is HttpImportControl) {
				base.Initialize(component);
				hic = (HttpImportControl)component;
			}
		} 
		
		/// <summary>
		/// Builds a mock of layOutPnlInput's layout with fixed English text instead of displayText,
		/// takes colors and border width from the control, and renders the result to a string.
		/// </summary>
		public override string GetDesignTimeHtml() 
		{
			//we want to generate some html that looks like the
			//output of our control, without actually running
			//our control....
			try {
				TextBox txt = new TextBox();
				Panel pnlDesigner = new Panel();
				Button btn = new Button();
				
				pnlDesigner.Style.Add("padding", "4px");
				pnlDesigner.Width = new Unit("100%");
				pnlDesigner.BackColor = System.Drawing.ColorTranslator.FromHtml(hic.BackColor);
				pnlDesigner.ForeColor = System.Drawing.ColorTranslator.FromHtml(hic.ForeColor);
				pnlDesigner.BorderWidth = new Unit(hic.BorderWidth);
				
				//panel for first row
				Label lblInstructions1 = new Label();
				lblInstructions1.Text = hic.UrlDescription;
				pnlDesigner.Controls.Add(lblInstructions1);
				pnlDesigner.Controls.Add(new LiteralControl("<br>"));
				
				txt.Width = new Unit("100%");
				txt.Text = HttpImportControl.HTTP_TAG;
				pnlDesigner.Controls.Add(txt);
				
				pnlDesigner.Controls.Add(new LiteralControl("<br>"));
				pnlDesigner.Controls.Add(new LiteralControl("<div style='font-weight: normal; text-align: right; width: 100%; font-size: 8pt'>"
						+ "ex: http://www.mycompany.com/content/courses/course1/imsmanifest.xml"
						+ "</div>"));
				
				Table tbl = new Table();
				tbl.Width = new Unit("100%");
				TableRow tr = new TableRow();
				TableCell tc = new TableCell();
				btn.Attributes.Add("onclick", "this.style.cursor = 'progress'; window.status='Retrieving manifest from specified url...';");
				btn.Text = "Import";
				btn.Attributes.Add("style", "margin-top: 4px"); //leave a little room for the textbox border
				tc.Controls.Add(btn);
				
				//Help link
				TableCell helpCell = new TableCell();
				helpCell.Attributes.Add("align", "right");
				HyperLink helpLink  = new HyperLink();
				helpLink.Text = "[Show Help]";
				helpLink.Attributes.Add("id", "httpImportControlHelpLink");
				helpLink.NavigateUrl = "javascript: void toggleHttpImportControlHelp()";
				helpCell.Controls.Add(helpLink);
				
				tr.Cells.Add(tc);
				tr.Cells.Add(helpCell);
				tbl.Rows.Add(tr);
				pnlDesigner.Controls.Add(tbl);
				
				//write out our html
				StringBuilder html = new StringBuilder();
				StringWriter tw = new StringWriter(html);
				HtmlTextWriter hw = new HtmlTextWriter(tw);
				pnlDesigner.RenderControl(hw);
				
				return html.ToString();
			}
			//what if our control cannot render itself (e.g., something was misconfigured)
			//then show an error message
			catch(Exception ex) {
				// Any failure, including a null hic, produces an error block with the stack trace
				// instead of throwing into the designer.
				return "<h3>Error</h3>Stack Trace:<br>" + ex.StackTrace;
			}
		}
	}
}
