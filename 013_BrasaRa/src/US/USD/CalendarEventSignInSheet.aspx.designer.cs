namespace BrasaRa.US.USD {

  public partial class CalendarEventSignInSheet {

    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

    protected global::System.Web.UI.HtmlControls.HtmlForm form1;

    protected global::Telerik.Web.UI.RadScriptManager RadScriptManager1;

    protected global::System.Web.UI.UpdatePanel panelUpdatePrint;

    protected global::System.Web.UI.WebControls.RadioButtonList rblTemplateType;

    protected global::System.Web.UI.WebControls.DropDownList ddlSignInSheetTemplates;

    protected global::System.Web.UI.WebControls.TextBox txtNumAdditionalSpeakers;

    protected global::System.Web.UI.WebControls.TextBox txtNumAdditionalAttendees;

    protected global::System.Web.UI.WebControls.RadioButtonList rblAttendeeFilter;

    protected global::System.Web.UI.WebControls.DropDownList ddlAudienceSelector;

    protected global::System.Web.UI.WebControls.Button btnDownloadSignInSheet;

    protected global::System.Web.UI.WebControls.Panel pnlCustom;

    protected global::System.Web.UI.UpdatePanel panelUpdateCustom;

    protected global::System.Web.UI.WebControls.RadioButtonList rblCustomTemplate;

    protected global::System.Web.UI.WebControls.DropDownList ddlTemplate;

    protected global::System.Web.UI.WebControls.Button btnCustomDownloadTemplate;

    protected global::System.Web.UI.WebControls.Button btnCustomDeleteTemplate;

    protected global::System.Web.UI.WebControls.LinkButton btnConfirmDelete;

    protected global::System.Web.UI.WebControls.LinkButton btnDeleteCancel;

    protected global::Telerik.Web.UI.RadAsyncUpload radUploadTemplate;

    protected global::System.Web.UI.WebControls.LinkButton btnCancel;

    protected global::System.Web.UI.WebControls.Button btnCreateTemplate;
  }
}
