using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.ScormContentPlayer.WebControls {
	/// <summary>
	/// Base control for importing packages and showing the import results.
	/// </summary>
	public abstract class ImportControl : System.Web.UI.Control, System.Web.UI.INamingContainer {
		protected Panel pnlMain = new Panel();
		protected Panel pnlInput = new Panel();
		protected Panel pnlHelp = new Panel();
		protected Panel pnlMessages = new Panel();
		protected Panel pnlIds = new Panel();
		protected DataGrid dgImportResults = new DataGrid();

		/// <summary>
		/// These lists are filled by derived controls and rendered by showPnlMessages. They are
		/// rebuilt on each request, since they are not kept in view state.
		/// </summary>
		protected ArrayList errors = new ArrayList();
		protected ArrayList messages = new ArrayList();
		protected ArrayList importResults = new ArrayList();

		/// <summary>
		/// The base name must match the embedded resource name, or GetString throws
		/// MissingManifestResourceException.
		/// </summary>
		protected ResourceManager displayText = new ResourceManager("TorsaNor.ScormContentPlayer.WebControls.Resources.WebControlStrings", Assembly.GetExecutingAssembly());

		private string fileInputWidth = "";

		private string borderSize = "";

		private string foreColor = "";

		private string backColor = "";

		private string errorMessageForeColor = "";

		private string infoMessageForeColor = "";

		private string resultsBorderColor = "";

		private string resultsBorderWidth = "";

		private string resultsBackColor = "";

		private string resultsForeColor;

		private string resultsAlternatingItemBackColor = "";

		private string resultsHeaderForeColor = "";

		private string resultsHeaderBackColor = "";

		private bool showHelpLink = true;

		private bool showManifestPathColumn = true;

		private bool showTitleColumn = true;

		private bool showMessageColumn = true;

		private bool showParserWarningsColumn = true;


		private ExternalConfiguration _externalConfig;
		private ExternalPackageId _externalPackage;

		#region Public Properties
		/// <summary>
		/// These return the live lists, not copies. Items added before showPnlMessages are what
		/// gets rendered.
		/// </summary>
		public System.Collections.ArrayList ImportResultsCollection {
			get {
				return importResults;
			}
		}
		public System.Collections.ArrayList ErrorsCollection {
			get {
				return errors;
			}
		}
		public System.Collections.ArrayList MessagesCollection {
			get {
				return messages;
			}
		}

		/// <summary>
		/// Allows user to get configuration details
		/// </summary>
		public ExternalConfiguration ExternalConfig {
			get {
				// The lookup order is ViewState, then the "configuration" request value, then the
				// referrer's query string. If none of them supplies it, the property stays null
				// and the whole lookup runs again on the next access.
				if (_externalConfig == null) {
					// We first check out the viewstate for a serialized version of the configuration
					if (ViewState["ExternalConfig"] != null) {
						_externalConfig = Integration.Implementation.GetExternalConfigurationObject();
						_externalConfig.ParseFromString(ViewState["ExternalConfig"].ToString());
					} else if (HttpContext.Current != null) {
						// We then check for a querystring representation [ since we often submit the form
						//  with additional parameters in the querystring and the control is reloaded and
						//  the viewstate lost]
						HttpRequest req = HttpContext.Current.Request;
						// HttpRequest's indexer searches QueryString, Form, Cookies and
						// ServerVariables, so a form field of this name is also accepted.
						if (req["configuration"] != null) {
							_externalConfig = Integration.Implementation.GetExternalConfigurationObject();
							_externalConfig.ParseFromString(req["configuration"]);
						} else {
							// We now check for a querystring presence in the referrer [by the time we
							// process a submitted form, we've already overwritten the current querystring
							// with the information from the form fields]
							Uri referrer = HttpContext.Current.Request.UrlReferrer;
							if (referrer != null) {
								System.Collections.Specialized.NameValueCollection referrerQuery = HttpUtility.ParseQueryString(referrer.Query);
								if (referrerQuery["configuration"] != null) {
									_externalConfig = Integration.Implementation.GetExternalConfigurationObject();
									_externalConfig.ParseFromString(referrerQuery["configuration"]);
								}
							}
						}
					}
				}

				return _externalConfig;
			}

			set {
				// The serialized form is stored so the value survives postbacks. A null value
				// throws here.
				ViewState["ExternalConfig"] = value.PersistToString();
				_externalConfig = value;
			}
		}

		public ExternalPackageId ExternalPackage {
			get {
				// Same lookup order as ExternalConfig, using the "package" key.
				if (_externalPackage == null) {
					// We first check out the viewstate for a serialized version of the package
					if (ViewState["ExternalPackage"] != null) {
						_externalPackage = Integration.Implementation.GetExternalPackageIdObject();
						_externalPackage.ParseFromString(ViewState["ExternalPackage"].ToString());
					} else if (HttpContext.Current != null) {
						// We then check for a querystring representation [ since we often submit the form
						//  with additional parameters in the querystring and the control is reloaded and
						//  the viewstate lost]
						HttpRequest req = HttpContext.Current.Request;
						if (req["package"] != null) {
							_externalPackage = Integration.Implementation.GetExternalPackageIdObject();
							_externalPackage.ParseFromString(req["package"]);
						} else {
							// We now check for a querystring presence in the referrer [by the time we
							// process a submitted form, we've already overwritten the current querystring
							// with the information from the form fields]
							Uri referrer = HttpContext.Current.Request.UrlReferrer;
							if (referrer != null) {
								System.Collections.Specialized.NameValueCollection referrerQuery = HttpUtility.ParseQueryString(referrer.Query);
								if (referrerQuery["package"] != null) {
									_externalPackage = Integration.Implementation.GetExternalPackageIdObject();
									_externalPackage.ParseFromString(referrerQuery["package"]);
								}
							}
						}
					}
				}

				return _externalPackage;
			}

			set {
				// A null value throws here, as in ExternalConfig.
				ViewState["ExternalPackage"] = value.PersistToString();
				_externalPackage = value;
			}
		}

		/// <summary>
		/// Set the updated by value for future import operations
		/// </summary>
		public String UpdateBy {
			get {
				String updateBy = (String)ViewState["UpdateBy"];
				if (updateBy != null) {
					return updateBy;
				}
				// This fallback is used until UpdateBy is set. After that the stored value is kept
				// in ViewState across postbacks.
				return "Cyririo Engine Import Control";
			}
			set {
				ViewState["UpdateBy"] = value;
			}
		}
		#endregion

		/// <summary>
		/// Assigning through the property, and not to the field, also writes the serialized form to
		/// ViewState.
		/// </summary>
		public void SetExternalConfig(string serializedExternalConfiguration) {
			ExternalConfiguration config = Integration.Implementation.GetExternalConfigurationObject();
			config.ParseFromString(serializedExternalConfiguration);
			ExternalConfig = config;
		}

		#region Appearance Properties

		/// <summary>
		/// Width of the file input in characters
		/// </summary>
		[
		Category("Appearance"),
		Bindable(true),
		DefaultValue("70")
		]
		public string FileInputWidth {

			set {
				try {
					// Any value that int.Parse rejects falls back to "70", including null, since
					// the catch takes every exception.
					int.Parse(value); //just to be sure this is valid
					fileInputWidth = value;
				} catch {
					fileInputWidth = "70";
				}
			}
			get {
				// An unset width also reads as "70".
				if (fileInputWidth.Length > 0) {
					return fileInputWidth;
				} else {
					return "70";
				}
			}
		}

		/// <summary>
		/// Border width of the panel which encases the control in characters
		/// </summary>
		[
		Category("Appearance"),
		Bindable(true)
		]
		public string BorderWidth {

			set {
				borderSize = value;
			}
			get {
				return borderSize;
			}
		}

		/// <summary>
		/// Foreground color of the non-message sections of the control
		/// </summary>
		[
		Category("Appearance"),
		Bindable(true)
		]
		public string ForeColor {

			set {
				foreColor = value;
			}
			get {
				return foreColor;
			}
		}

		/// <summary>
		/// Background color of the encasing panel
		/// </summary>
		[
		Category("Appearance"),
		Bindable(true)
		]
		public String BackColor {

			set {
				backColor = value;
			}
			get {
				return backColor;
			}
		}

		/// <summary>
		/// Foreground color of error messages
		/// </summary>
		[
		Category("Appearance"),
		Bindable(true),
		DefaultValue("red")
		]
		public String ErrorMessageForeColor {

			set {
				errorMessageForeColor = value;
			}

			get {
				if (errorMessageForeColor.Length > 0) {
					return errorMessageForeColor;
				} else {
					return "red";
				}
			}
		}

		/// <summary>
		/// Foreground color for informational messages
		/// </summary>
		[
		Category("Appearance"),
		Bindable(true),
		DefaultValue("green")
		]
		public String InfoMessageForeColor {

			set {
				infoMessageForeColor = value;
			}

			get {
				if (infoMessageForeColor.Length > 0) {
					return infoMessageForeColor;
				} else {
					return "green";
				}
			}
		}

		/// <summary>
		/// Border color for the results grid
		/// </summary>
		[
		Category("Result Appearance"),
		Bindable(true)
		]
		public String ResultsBorderColor {

			set {
				resultsBorderColor = value;
			}

			get {
				return resultsBorderColor;
			}
		}

		/// <summary>
		/// Border width for the results grid
		/// </summary>
		[
		Category("Result Appearance"),
		Bindable(true),
		DefaultValue("1px")
		]
		public String ResultsBorderWidth {

			set {
				resultsBorderWidth = value;
			}

			get {
				if (resultsBorderWidth.Length > 0) {
					return resultsBorderWidth;
				} else {
					return "1px";
				}
			}
		}

		/// <summary>
		/// Background color for the results grid
		/// </summary>
		[
		Category("Result Appearance"),
		Bindable(true)
		]
		public String ResultsBackColor {

			set {
				resultsBackColor = value;
			}

			get {
				return resultsBackColor;
			}
		}

		/// <summary>
		/// Foreground color for the results grid
		/// </summary>
		[
		Category("Result Appearance"),
		Bindable(true)
		]
		public String ResultsForeColor {

			set {
				resultsForeColor = value;
			}

			get {
				return resultsForeColor;
			}
		}

		/// <summary>
		/// Background color of every other line in results grid
		/// </summary>
		[
		Category("Result Appearance"),
		Bindable(true),
		DefaultValue("lightgray")
		]
		public String ResultsAlternatingItemBackColor {

			set {
				resultsAlternatingItemBackColor = value;
			}

			get {
				if (resultsAlternatingItemBackColor.Length > 0) {
					return resultsAlternatingItemBackColor;
				} else {
					return "lightgray";
				}
			}
		}

		/// <summary>
		/// Foreground color of the header of the results grid
		/// </summary>
		[
		Category("Result Appearance"),
		Bindable(true),
		DefaultValue("white")
		]
		public String ResultsHeaderForeColor {

			set {
				resultsHeaderForeColor = value;
			}

			get {
				if (resultsHeaderForeColor.Length > 0) {
					return resultsHeaderForeColor;
				} else {
					return "white";
				}
			}
		}

		/// <summary>
		/// Background color of the header of the results grid
		/// </summary>
		[
		Category("Result Appearance"),
		Bindable(true),
		DefaultValue("gray")
		]
		public String ResultsHeaderBackColor {

			set {
				resultsHeaderBackColor = value;
			}

			get {
				if (resultsHeaderBackColor.Length > 0) {
					return resultsHeaderBackColor;
				} else {
					return "gray";
				}
			}
		}

		/// <summary>
		/// True to display the link to the help, false to not display this link
		/// </summary>
		[
		Category("Result Appearance"),
		Bindable(true),
		DefaultValue("true")
		]
		public bool ShowHelpLink {

			set {
				// The ViewState copy takes precedence in the getter. It keeps the value across
				// postbacks, while the field supplies the default before anything has been set.
				ViewState.Add("showHelpLink", value);
				showHelpLink = value;
			}

			get {
				if (ViewState["showHelpLink"] != null) {
					return Convert.ToBoolean(ViewState["showHelpLink"]);
				} else {
					return showHelpLink;
				}
			}
		}

		/// <summary>
		/// True to show the manifest path column, false to not show this column
		/// </summary>
		[
		Category("Result Appearance"),
		Bindable(true),
		PersistenceMode(PersistenceMode.Attribute),
		DefaultValue("true")
		]
		public bool ShowManifestPathColumn {

			set {
				ViewState.Add("showManifestPathColumn", value);
				showManifestPathColumn = value;
			}

			get {
				if (ViewState["showManifestPathColumn"] != null) {
					return Convert.ToBoolean(ViewState["showManifestPathColumn"]);
				} else {
					return showManifestPathColumn;
				}
			}
		}

		/// <summary>
		/// True to show the Title column, false to not show this column
		/// </summary>
		[
		Category("Result Appearance"),
		Bindable(true),
		DefaultValue("true")
		]
		public bool ShowTitleColumn {

			set {
				ViewState.Add("showTitleColumn", value);
				showTitleColumn = value;
			}

			get {
				if (ViewState["showTitleColumn"] != null) {
					return Convert.ToBoolean(ViewState["showTitleColumn"]);
				} else {
					return showTitleColumn;
				}
			}
		}

		/// <summary>
		/// True to show the Message column, false to not show this column
		/// </summary>
		[
		Category("Result Appearance"),
		Bindable(true),
		DefaultValue("true")
		]
		public bool ShowMessageColumn {

			set {
				ViewState.Add("showMessageColumn", value);
				showMessageColumn = value;
			}

			get {
				if (ViewState["showMessageColumn"] != null) {
					return Convert.ToBoolean(ViewState["showMessageColumn"]);
				} else {
					return showMessageColumn;
				}
			}
		}

		/// <summary>
		/// True to show the Parser Warning column, false to not show this column
		/// </summary>
		[
		Category("Result Appearance"),
		Bindable(true),
		DefaultValue("true")
		]
		public bool ShowParserWarningsColumn {

			set {
				ViewState.Add("showParserWarningsColumn", value);
				showParserWarningsColumn = value;
			}

			get {
				if (ViewState["showParserWarningsColumn"] != null) {
					return Convert.ToBoolean(ViewState["showParserWarningsColumn"]);
				} else {
					return showParserWarningsColumn;
				}
			}
		}
		#endregion

		#region Event Handlers

		protected override void OnPreRender(EventArgs e) {
			base.OnPreRender(e); // Raise PreRender event.
		}

		/// <summary>
		/// Create all of the child controls, as called by ASP.NET framework
		/// </summary>
		protected override void CreateChildControls() {

			//add pnlMain highest panel; don't add to Controls
			stylizePanel(pnlMain);

			layOutPnlInput();
			layOutPnlHelp();
			layOutPnlIds();

			// Fixed IDs give these panels predictable client IDs under this naming container's
			// prefix.
			pnlInput.ID = "pnlInput";
			pnlMessages.ID = "pnlMessages";

			//add children: pnlInput, pnlHelp, pnlMessages
			pnlMain.Controls.Add(pnlInput);
			pnlMain.Controls.Add(pnlHelp);
			pnlMain.Controls.Add(pnlMessages);
			pnlMain.Controls.Add(pnlIds); //Box for id parsing errors
			Controls.Add(pnlMain);

		}

		/// <summary>
		/// Shows the pnlMessages and underlying groups based on the input parameters
		/// </summary>
		protected void showPnlMessages(
			bool bShowManifestPathColumn,
			bool bShowTitleColumn,
			bool bShowMessageColumn,
			bool bShowParserWarningsColumn) {
			// These go through the property setters so the chosen columns are kept in ViewState
			// for later requests.
			ShowManifestPathColumn = bShowManifestPathColumn;
			ShowTitleColumn = bShowTitleColumn;
			ShowMessageColumn = bShowMessageColumn;
			ShowParserWarningsColumn = bShowParserWarningsColumn;

			showPnlMessages();
		}

		/// <summary>
		/// Shows the pnlMessages and all non-empty groups
		/// </summary>
		protected void showPnlMessages() {
			// We are only go to show this cell if there are messages or errors

			String display = "none";


			// Each entry is cast to String, so a non-string item in the list throws
			// InvalidCastException. Entries are written into the markup unchanged.
			if (errors.Count > 0) {
				// Controls are appended, so each call adds another copy of these lists to the
				// panel.
				pnlMessages.Controls.Add(new LiteralControl("<ul>"));
				foreach (String error in errors) {
					pnlMessages.Controls.Add(new LiteralControl("<li style='color: " + ErrorMessageForeColor + "'>" + error + "</li>"));
				}
				pnlMessages.Controls.Add(new LiteralControl("</ul>"));
				display = "block";
			}

			if (messages.Count > 0) {
				pnlMessages.Controls.Add(new LiteralControl("<ul>"));
				foreach (String message in messages) {
					pnlMessages.Controls.Add(new LiteralControl("<li style='color: " + InfoMessageForeColor + "'>" + message + "</li>"));
				}
				pnlMessages.Controls.Add(new LiteralControl("</ul>"));
				display = "block";
			}

			if (importResults.Count > 0) {
				// To be disambiguate the full path when showing results to the convenience the display
				// of the column. Solution set the full path to the fileSystem path base on the configuration path
				// set by the user
				ITenantSettings ctsettings = ExternalConfig.Settings;
				String contentRoot = ctsettings.FilePathToContentRoot;
				ImportResult importresult = null;
				int breakat = 50;
				for (int i = 0; importResults.Count > i; i++) {
					importresult = (ImportResult)importResults[i];
					// This rewrites the ImportResult objects in the shared list in place. Calling
					// this method twice on the same results strips the root again and inserts a
					// second round of spaces. string.Replace throws if contentRoot is null or
					// empty.
					importresult.ManifestFilePath = importresult.ManifestFilePath.Replace(contentRoot, "");
					breakat = 50;
					// Every 50 characters a space is added so the fixed-layout grid can wrap long
					// paths. The step is 51 because each inserted space moves the text along by
					// one. For a 120-character path, a space goes in at 50 (length becomes 121),
					// then at 101 (length becomes 122), and the loop stops at 152.
					for (; breakat < importresult.ManifestFilePath.Length; breakat += 51) {
						importresult.ManifestFilePath = importresult.ManifestFilePath.Insert(breakat, " ");
					}
				}

				FormatResultGrid();
				dgImportResults.DataSource = importResults;
				dgImportResults.DataBind();
				pnlMessages.Controls.Add(dgImportResults);
				display = "block";
			}

			// This script is added even when the panel stays hidden.
			pnlMessages.Controls.Add(new LiteralControl("<script>window.status = '';</script>"));

			// The panel is always rendered. It is hidden unless there were errors, messages or
			// results.
			pnlMessages.Attributes.Add("style", "DISPLAY: " + display);
		}

		protected void FormatResultGrid() {
			dgImportResults.Style.Add("margin-top", "6px");
			dgImportResults.Style.Add("table-layout", "fixed");
			dgImportResults.CellPadding = 4;
			dgImportResults.ItemStyle.VerticalAlign = VerticalAlign.Top;

			// This copies pnlMain's width, which stylizePanel sets to 100%, so CreateChildControls
			// must run before this method.
			dgImportResults.Width = pnlMain.Width;
			dgImportResults.AutoGenerateColumns = false;
			// With view state off, the grid is not restored on postback and has to be bound again
			// on each request that shows it.
			dgImportResults.EnableViewState = false;
			dgImportResults.HeaderStyle.Font.Bold = true;

			dgImportResults.BorderColor = ColorTranslator.FromHtml(ResultsBorderColor);
			// Unit throws FormatException when ResultsBorderWidth cannot be parsed.
			dgImportResults.BorderWidth = new Unit(ResultsBorderWidth);
			dgImportResults.BackColor = ColorTranslator.FromHtml(ResultsBackColor);
			dgImportResults.ForeColor = ColorTranslator.FromHtml(ResultsForeColor);
			dgImportResults.AlternatingItemStyle.BackColor = ColorTranslator.FromHtml(ResultsAlternatingItemBackColor);
			dgImportResults.HeaderStyle.ForeColor = ColorTranslator.FromHtml(ResultsHeaderForeColor);
			dgImportResults.HeaderStyle.BackColor = ColorTranslator.FromHtml(ResultsHeaderBackColor);


			// Clearing first keeps repeated calls from stacking duplicate columns.
			dgImportResults.Columns.Clear();
			if (ShowManifestPathColumn) {
				BoundColumn manifestColumn = new BoundColumn();
				manifestColumn.DataField = "ManifestFilePath";
				// GetString returns null for a key that is not in the resource set, which leaves
				// the header text blank.
				manifestColumn.HeaderText = displayText.GetString("HeaderText.ManifestFilePath");
				manifestColumn.HeaderStyle.CssClass = "resultsgrid-manifest-header";
				manifestColumn.ItemStyle.CssClass = "resultsgrid-manifest-item";
				dgImportResults.Columns.Add(manifestColumn);
			}
			if (ShowTitleColumn) {
				BoundColumn titleColumn = new BoundColumn();
				titleColumn.DataField = "Title";
				titleColumn.HeaderText = displayText.GetString("HeaderText.Title");
				titleColumn.HeaderStyle.CssClass = "resultsgrid-title-header";
				titleColumn.ItemStyle.CssClass = "resultsgrid-title-item";
				dgImportResults.Columns.Add(titleColumn);
			}
			if (ShowMessageColumn) {
				BoundColumn messageColumn = new BoundColumn();
				messageColumn.DataField = "Message";
				messageColumn.HeaderText = displayText.GetString("HeaderText.Message");
				messageColumn.HeaderStyle.CssClass = "resultsgrid-message-header";
				messageColumn.ItemStyle.CssClass = "resultsgrid-message-item";
				dgImportResults.Columns.Add(messageColumn);
			}
			if (ShowParserWarningsColumn) {
				BoundColumn warningsColumn = new BoundColumn();
				warningsColumn.DataField = "FormattedParserWarnings";
				warningsColumn.HeaderText = displayText.GetString("HeaderText.ParserWarnings");
				warningsColumn.HeaderStyle.CssClass = "resultsgrid-warnings-header";
				warningsColumn.ItemStyle.CssClass = "resultsgrid-warnings-item";
				dgImportResults.Columns.Add(warningsColumn);
			}
		}

		private void stylizePanel(Panel pnl) {
			pnl.Style.Add("padding", "4px");
			pnl.Width = new Unit("100%");
			pnl.BackColor = ColorTranslator.FromHtml(BackColor);
			pnl.ForeColor = ColorTranslator.FromHtml(ForeColor);
			pnl.BorderWidth = new Unit(BorderWidth);
		}

		/// <summary>
		/// OnInit
		/// </summary>
		override protected void OnInit(EventArgs e) {
			// Derived setup runs before base.OnInit raises the Init event, so handlers of that
			// event see the initialized control.
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		/// Provides the functionality for the Initial Layout of the Input portion of the Control
		/// </summary>
		abstract protected void layOutPnlInput();

		/// <summary>
		/// Provides the functionality for the Initial Layout of the Help portion of the Control
		/// </summary>
		abstract protected void layOutPnlHelp();

		/// <summary>
		/// Provides the Layout of the errors regarding Tags that could not be converted to a specific format
		/// </summary>
		abstract protected void layOutPnlIds();

		/// <summary>
		/// Initializes the components of the derived control.
		/// </summary>
		abstract protected void InitializeComponent();
		#endregion
	}
}
