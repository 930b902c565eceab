<%@ Page Language="C#" AutoEventWireup="true" %>
<%-- The engine's launch page (its launch links point here): the engine's launch processor checks the link and builds the page the player starts from. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        TorsaNor.ScormContentPlayer.Logic.LaunchResponse launch = TorsaNor.ScormContentPlayer.Logic.LaunchRequest.Process(Request, Response);
        if (launch != null)
        {
            Response.Write(launch.RenderedLaunchResponse);
        }
        Context.ApplicationInstance.CompleteRequest();
    }
    protected override void Render(HtmlTextWriter writer) { }
</script>
