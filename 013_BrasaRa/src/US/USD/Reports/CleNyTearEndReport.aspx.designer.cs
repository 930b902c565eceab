namespace BrasaRa.US.USD.Reports
{
  public partial class CleNyTearEndReport
  {
    /// <summary>
    ///     form1 control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;

    /// <summary>
    ///     btnSave control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Button btnSave;

    /// <summary>
    ///     ddlYear control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.DropDownList ddlYear;

    /// <summary>
    ///     txtName control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox txtName;

    /// <summary>
    ///     txtAddress control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox txtAddress;

    /// <summary>
    ///     txtContact control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox txtContact;

    /// <summary>
    ///     txtPhone control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox txtPhone;

    /// <summary>
    ///     txtEmail control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox txtEmail;

    /// <summary>
    ///     Label1 control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label Label1;

    /// <summary>
    ///     Label2 control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label Label2;

    /// <summary>
    ///     Label3 control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label Label3;

    /// <summary>
    ///     Label4 control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label Label4;

    /// <summary>
    ///     Label5 control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label Label5;

    /// <summary>
    ///     Label6 control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label Label6;

    /// <summary>
    ///     Label7 control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label Label7;

    /// <summary>
    ///     txtOtherFormat control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox txtOtherFormat;

    /// <summary>
    ///     Label8a2023 control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label Label8a2023;

    /// <summary>
    ///     Label8b2023 control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label Label8b2023;

    /// <summary>
    ///     Label8c2023 control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label Label8c2023;

    /// <summary>
    ///     Label8d2023 control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label Label8d2023;

    /// <summary>
    ///     Label9a2023 control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label Label9a2023;

    /// <summary>
    ///     Label9b2023 control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label Label9b2023;

    /// <summary>
    ///     Label8a control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label Label8a;

    /// <summary>
    ///     Label8b control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label Label8b;

    /// <summary>
    ///     Label9a control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label Label9a;

    /// <summary>
    ///     Label9b control.
    /// </summary>
    /// <remarks>
    ///     Auto-generated field.
    ///     To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label Label9b;
  }
}
