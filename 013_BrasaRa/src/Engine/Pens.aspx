<%@ Page Language="C#" AutoEventWireup="true" %>
<%-- The engine's PENS target: a collect command (query string or form) is handed to the engine, which answers in PENS text. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        System.Collections.Hashtable vars = new System.Collections.Hashtable();
        foreach (string key in Request.QueryString.AllKeys) { if (key != null) vars[key] = Request.QueryString[key]; }
        foreach (string key in Request.Form.AllKeys) { if (key != null) vars[key] = Request.Form[key]; }
        TorsaNor.ScormContentPlayer.Logic.PensResponse pens = TorsaNor.ScormContentPlayer.Logic.ScormEngineManager.Implementation.PensCollect(Request, vars);
        Response.ContentType = "text/plain";
        Response.Write(pens.Body);
        Context.ApplicationInstance.CompleteRequest();
    }
    protected override void Render(HtmlTextWriter writer) { }
</script>
