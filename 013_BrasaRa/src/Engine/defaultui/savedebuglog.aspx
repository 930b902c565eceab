<%@ Page Language="C#" AutoEventWireup="true" %>
<%-- Saves a player debug log that is too long for the runtime post. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.ContentType = "text/plain";
        Response.Write(new TorsaNor.ScormContentPlayer.Logic.Web.DataExchange.SaveDebugLogRequestProcessor().Process(Request));
        Context.ApplicationInstance.CompleteRequest();
    }
    protected override void Render(HtmlTextWriter writer) { }
</script>
