<%@ Page Language="C#" AutoEventWireup="true" %>
<%-- The engine utilities' JSON endpoint. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        new TorsaNor.ScormContentPlayer.Logic.EngineUtilitiesHelper().Process(Request, Response);
        Context.ApplicationInstance.CompleteRequest();
    }
    protected override void Render(HtmlTextWriter writer) { }
</script>
