<%@ Page Language="C#" AutoEventWireup="true" %>
<%-- Serves the launch history report that LaunchHistoryControl's script asks for. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        TorsaNor.ScormContentPlayer.Logic.LaunchHistoryReport.Process(Request, Response);
        Context.ApplicationInstance.CompleteRequest();
    }
    protected override void Render(HtmlTextWriter writer) { }
</script>
