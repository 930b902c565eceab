/*
 * Provides the shared base for ASP.NET import controls: it holds the appearance settings, the
 * error, message and result lists, and the import pipeline, while a subclass builds the child
 * controls and supplies the click handler. OnInit wires the import button's Click to that handler
 * and the page's PreRender to ShowMessages, so the lists a postback click fills are rendered into
 * the panel afterwards. ImportCourse parses a manifest, turns relative AICC SCO addresses into web
 * paths, then registers the package through the integration and engine layers.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.ScormContentPlayer.WebControls
{
	/// <summary>
	/// The base class never adds importControlPanel to its own Controls, so nothing shows unless a
	/// subclass does that.
	/// </summary>
	public abstract class LegacyImportControl : Control, INamingContainer
	{
		private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(LegacyImportControl));

		protected Panel importControlPanel = new Panel();
		public Button btnImport = new Button();
		protected DataGrid dgImportResults = new DataGrid();
		/// <summary>
		/// These lists are plain fields, not view state, so they start empty on each request and
		/// hold only what the current click handler adds.
		/// </summary>
		protected ArrayList errors = new ArrayList();
		protected ArrayList messages = new ArrayList();
		protected ArrayList importResults = new ArrayList();

		public abstract void btnImport_Click(object sender, EventArgs e);

		public ArrayList ImportResultsCollection
		{
			get
			{
				return this.importResults;
			}
		}

		public ArrayList ErrorsCollection
		{
			get
			{
				return this.errors;
			}
		}

		public ArrayList MessagesCollection
		{
			get
			{
				return this.messages;
			}
		}

		/// <summary>
		/// Filled when the control is constructed; SetExternalConfig or the setter replaces it
		/// before the click handler reads it.
		/// </summary>
		private ExternalConfiguration externalConfig = Integration.Implementation.GetExternalConfigurationObject();
		public ExternalConfiguration ExternalConfig
		{
			get
			{
				return this.externalConfig;
			}
			set
			{
				this.externalConfig = value;
			}
		}

		/// <summary>
		/// Fetches a configuration object from the integration layer and parses the serialized
		/// string into it, replacing the one in use.
		/// </summary>
		public void SetExternalConfig(string serializedExternalConfiguration)
		{
			this.externalConfig = Integration.Implementation.GetExternalConfigurationObject();
			this.externalConfig.ParseFromString(serializedExternalConfiguration);
		}

		public string UpdateBy
		{
			get
			{
				// Kept in ViewState so a value set on first load survives postbacks; the fallback
				// applies only while nothing is stored.
				string returnValue = (string) ViewState["UpdateBy"];

				if( returnValue != null )
				{
					return returnValue;
				}

				return "Cyririo Engine Import Control";
			}
			set { ViewState["UpdateBy"] = value; }
		}

		private string fileInputWidth = "";
		[Bindable(true), Category("Appearance"), DefaultValue("70")]
		public string FileInputWidth
		{
			get
			{
				if( this.fileInputWidth.Length > 0 )
				{
					return this.fileInputWidth;
				}

				return "70";           
			}
			set
			{
				// int.Parse only validates and the original string is kept: "45" is stored as
				// "45", while "abc", "4.5", "" or null throw and leave "70", so the subclass can
				// int.Parse the getter's result.
				try
				{
					int.Parse(value);
					fileInputWidth = value;
				}
				catch
				{
					fileInputWidth = "70";
				}
			}
		}

		private string borderSize = "";
		[Bindable(true), Category("Appearance")]
		public string BorderWidth
		{
			get
			{
				return borderSize;
			}
			set
			{
				borderSize  = value;
			}
		}

		private string foreColor = "";
		[Bindable(true), Category("Appearance")]
		public string ForeColor
		{
			get
			{
				return foreColor;
			}
			set
			{
				foreColor = value;
			}
		}

		private string backColor = "";
		[Bindable(true), Category("Appearance")]
		public string BackColor
		{
			get
			{
				return backColor;
			}
			set
			{
				backColor = value;
			}
		}

		private string errorMessageForeColor = "";
		[Bindable(true), Category("Appearance"), DefaultValue("red")]
		public string ErrorMessageForeColor
		{
			get
			{
				if( this.errorMessageForeColor.Length > 0 )
				{
					return this.errorMessageForeColor;
				}

				return "red";           
			}
			set
			{
				errorMessageForeColor = value;
			}
		}

		private string infoMessageForeColor = "";
		[Bindable(true), Category("Appearance"), DefaultValue("green")]
		public string InfoMessageForeColor
		{
			get
			{
				if( this.infoMessageForeColor.Length > 0 )
				{
					return this.infoMessageForeColor;
				}

				return "green";           
			}
			set
			{
				infoMessageForeColor = value;
			}
		}

		private string resultsBorderColor = "";
		[Bindable(true), Category("Result Appearance")]
		public string ResultsBorderColor
		{
			get
			{
				return resultsBorderColor;
			}
			set
			{
				resultsBorderColor = value;
			}
		}

		private string resultsBorderWidth = "";
		[Bindable(true), Category("Result Appearance"), DefaultValue("1px")]
		public string ResultsBorderWidth
		{
			get
			{
				if( this.resultsBorderWidth.Length > 0 )
				{
					return this.resultsBorderWidth;
				}

				return "1px";           
			}
			set
			{
				resultsBorderWidth = value;
			}
		}

		private string resultsBackColor = "";
		[Bindable(true), Category("Result Appearance")]
		public string ResultsBackColor
		{
			get
			{
				return resultsBackColor;
			}
			set
			{
				resultsBackColor = value;
			}
		}

		private string resultsForeColor = "";
		[Bindable(true), Category("Result Appearance")]
		public string ResultsForeColor
		{
			get
			{
				return resultsForeColor;
			}
			set
			{
				resultsForeColor = value;
			}
		}

		private string resultsAlternatingItemBackColor = "";
		[Bindable(true), Category("Result Appearance"), DefaultValue("lightgray")]
		public string ResultsAlternatingItemBackColor
		{
			get
			{
				if( this.resultsAlternatingItemBackColor.Length > 0 )
				{
					return this.resultsAlternatingItemBackColor;
				}

				return "lightgray";           
			}
			set
			{
				resultsAlternatingItemBackColor = value;
			}
		}

		private string resultsHeaderForeColor = "";
		[Bindable(true), Category("Result Appearance"), DefaultValue("white")]
		public string ResultsHeaderForeColor
		{
			get
			{
				if( this.resultsHeaderForeColor.Length > 0 )
				{
					return this.resultsHeaderForeColor;
				}

				return "white";           
			}
			set
			{
				resultsHeaderForeColor = value;
			}
		}

		private string resultsHeaderBackColor = "";
		[Bindable(true), Category("Result Appearance"), DefaultValue("gray")]
		public string ResultsHeaderBackColor
		{
			get
			{
				if( this.resultsHeaderBackColor.Length > 0 )
				{
					return this.resultsHeaderBackColor;
				}

				return "gray";           
			}
			set
			{
				resultsHeaderBackColor = value;
			}
		}

		/// <summary>
		/// Errors come first, then info messages, each HTML-encoded in its own list and appended
		/// after what the panel already holds; empty lists add no markup.
		/// </summary>
		public void ShowMessages()
		{
			if( this.errors.Count > 0 )
			{
				this.importControlPanel.Controls.Add(new LiteralControl("<ul>"));
				foreach( String error in this.errors )
				{
					this.importControlPanel.Controls.Add(new LiteralControl("<li style='color: " + this.ErrorMessageForeColor + "'>" + HttpUtility.HtmlEncode(error) + "</li>"));
				}
				this.importControlPanel.Controls.Add(new LiteralControl("</ul>"));
			}

			if( this.messages.Count > 0 )
			{
				this.importControlPanel.Controls.Add(new LiteralControl("<ul>"));
				foreach( String message in this.messages )
				{
					this.importControlPanel.Controls.Add(new LiteralControl("<li style='color: " + this.InfoMessageForeColor + "'>" + HttpUtility.HtmlEncode(message) + "</li>"));
				}
				this.importControlPanel.Controls.Add(new LiteralControl("</ul>"));
			}

			// The grid's view state is off, so results appear only on the request that binds them.
			if( this.importResults.Count > 0 )
			{
				this.dgImportResults.DataSource = this.importResults;
				dgImportResults.DataBind();
			}	

			// Clears the browser status text that the subclass's import button sets in its onclick
			// script.
			this.importControlPanel.Controls.Add(new LiteralControl("<script>window.status = '';</script>"));
		}

		/// <summary>
		/// Each call adds the four columns again, so it is called once while the subclass builds
		/// its controls.
		/// </summary>
		protected void AppendResultGrid()
		{
			this.dgImportResults.Style.Add("margin-top", "6px");
			dgImportResults.CellPadding = 4;
			dgImportResults.ItemStyle.VerticalAlign = VerticalAlign.Top;
			dgImportResults.Width = new Unit("100%");
			dgImportResults.AutoGenerateColumns = false;
			dgImportResults.EnableViewState = false;
			dgImportResults.HeaderStyle.Font.Bold = true;

			// Colour strings go through HTML colour parsing, so names like "gray" and hex values
			// like "#c0c0c0" both work.
			dgImportResults.BorderColor = System.Drawing.ColorTranslator.FromHtml(this.ResultsBorderColor);
			dgImportResults.BorderWidth = new Unit(this.ResultsBorderWidth);
			dgImportResults.BackColor = System.Drawing.ColorTranslator.FromHtml(this.ResultsBackColor);
			dgImportResults.ForeColor = System.Drawing.ColorTranslator.FromHtml(this.ResultsForeColor);
			dgImportResults.AlternatingItemStyle.BackColor = System.Drawing.ColorTranslator.FromHtml(this.ResultsAlternatingItemBackColor);
			dgImportResults.HeaderStyle.ForeColor = System.Drawing.ColorTranslator.FromHtml(this.ResultsHeaderForeColor);
			dgImportResults.HeaderStyle.BackColor = System.Drawing.ColorTranslator.FromHtml(this.ResultsHeaderBackColor);

			// AutoGenerateColumns is off, so only these four columns appear; each DataField names
			// a property read from every ImportResult in importResults.
			BoundColumn colManifestFilePath = new BoundColumn();
			colManifestFilePath.DataField = "ManifestFilePath";
			colManifestFilePath.HeaderText = "Manifest File";
			BoundColumn colTitle = new BoundColumn();
			colTitle.DataField = "Title";
			colTitle.HeaderText = "Title";
			BoundColumn colMessage = new BoundColumn();
			colMessage.DataField = "Message";
			colMessage.HeaderText = "Message";
			BoundColumn colParserWarnings = new BoundColumn();
			colParserWarnings.DataField = "FormattedParserWarnings";
			colParserWarnings.HeaderText = "Parser Warnings";

			dgImportResults.Columns.Add(colManifestFilePath);
			dgImportResults.Columns.Add(colTitle);
			dgImportResults.Columns.Add(colMessage);
			dgImportResults.Columns.Add(colParserWarnings);

			this.importControlPanel.Controls.Add(dgImportResults);
		}

		/// <summary>
		/// The page's PreRender follows postback click events, so whatever btnImport_Click added is
		/// shown.
		/// </summary>
		private void Page_PreRender(object sender, EventArgs e)
		{
			ShowMessages();
		}

		/// <summary>
		/// Parses the manifest with the given configuration, gets an external package id from the
		/// integration layer, then has the engine manager create the package. For AICC content the
		/// SCO addresses are made absolute first and an empty webPathToCourse is passed on.
		/// </summary>
		protected virtual ImportResult ImportCourse(string manifestFilePath, bool manifestFilePathIsRemote, string webPathToCourse, string updateBy, ExternalConfiguration externalConfig)
		{
			Logger.Debug("Importing package via direct call");
			Manifest manifest = Import.Implementation.ParseManifest(manifestFilePath, externalConfig);

			if( manifest.LearningStandard.IsAICC() )
			{
				handleAICCURLPath(manifestFilePath, manifest);
				webPathToCourse = "";
			}

			ExternalPackageId externalPackageId = Integration.Implementation.AddExternalPackage(manifest, webPathToCourse, externalConfig);
			ImportResult importResult = ScormEngineManager.Implementation.CreatePackage(externalPackageId, manifest, webPathToCourse, externalConfig, updateBy);
			return importResult;
		}

		/// <summary>
		/// The manifest directory's web path loses a trailing slash and, if it ends with the Href's
		/// own directory, that part is cut so it is not repeated. Example: C:\content\c1\course.crs
		/// becomes C:\content\c1; if its web path is /courses/c1/, it becomes /courses/c1, and Href
		/// start.htm (empty directory, nothing cut) becomes /courses/c1/start.htm.
		/// </summary>
		private void handleAICCURLPath(string manifestFilePath, Manifest manifest)
		{
			if( IsAICC( manifestFilePath ) )
			{
				bool manifestPathIsFile = true;
				foreach( LearningObject sco in manifest.Scos )
				{
					AiccLearningObject aiccSco = (AiccLearningObject)sco;
					// Hrefs starting with http in any case, which includes https, are left
					// unchanged.
					if( aiccSco.Href != null && ! aiccSco.Href.ToLowerInvariant().StartsWith("http") )
					{
						// When the path looks like a file (it has a dot after the first
						// character), reduce it to its directory. This is done only once, so a
						// dotted folder name is not cut again for later SCOs.
						if( manifestPathIsFile && manifestFilePath.IndexOf(".") > 0 )
						{
							manifestFilePath = System.IO.Path.GetDirectoryName(manifestFilePath);
						}
						manifestPathIsFile = false;

						string webpath = Integration.Implementation.GetWebPathToContent(manifestFilePath, externalConfig);
						if( webpath.EndsWith( "/" ) )
						{
							webpath = webpath.TrimEnd('/');
						}

						string aiccScoDir = System.IO.Path.GetDirectoryName(aiccSco.Href);
						if( aiccScoDir.EndsWith("/") )
						{
							aiccScoDir = aiccScoDir.TrimEnd('/');
						}
						if( webpath.ToLowerInvariant().EndsWith( aiccScoDir.ToLowerInvariant() ) )
						{
							webpath = webpath.Substring(0, (webpath.Length - aiccScoDir.Length));
						}
	
						// A rooted Href is joined without an extra slash.
						if( aiccSco.Href.StartsWith("/") )
						{
							aiccSco.Href = webpath + aiccSco.Href;
						}
						else
						{
							aiccSco.Href = webpath + "/" + aiccSco.Href;
						}
					}
				}
			}	
		}

		/// <summary>
		/// Case-insensitive suffix test; a folder or an imsmanifest.xml path returns false, so
		/// handleAICCURLPath then changes nothing.
		/// </summary>
		private bool IsAICC(string path)
		{
			bool returnValue = path.ToLowerInvariant().EndsWith(".crs") ||
											path.ToLowerInvariant().EndsWith(".au") ||
											path.ToLowerInvariant().EndsWith(".cst") ||
											path.ToLowerInvariant().EndsWith(".des");
			return returnValue;
		}

		/// <summary>
		/// Handlers are wired before base.OnInit, and this.Page is read there, so the control must
		/// already be on a page at Init.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			InitializeComponent(); 
		
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
			this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
			this.Page.PreRender += new System.EventHandler(this.Page_PreRender);
		}
	}
}
