<%@ Page Language="C#" AutoEventWireup="true" %>
<%-- Where the launch page sends a learner whose registration is already open elsewhere: the engine's warning page, with a link to go on. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Write(TorsaNor.ScormContentPlayer.Logic.LaunchRequest.ProcessConcurrentLaunch(Request, Response));
        Context.ApplicationInstance.CompleteRequest();
    }
    protected override void Render(HtmlTextWriter writer) { }
</script>
