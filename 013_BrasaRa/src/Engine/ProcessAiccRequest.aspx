<%@ Page Language="C#" AutoEventWireup="true" %>
<%-- The engine's AICC HACP endpoint (GetParam, PutParam, ExitAU, ...): the engine's processor answers. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        TorsaNor.ScormContentPlayer.Logic.AiccWebRequest.Process(Request, Response);
        Context.ApplicationInstance.CompleteRequest();
    }
    protected override void Render(HtmlTextWriter writer) { }
</script>
