<%@ Page Language="C#" AutoEventWireup="true" %>
<%-- What dispatch packages call (DispatchBaseUrl + "/DispatchRequest.aspx"): the launch, its pre-launch token, registration polling and LTI outcomes. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        com.torsanor.scormengine.dispatch.DispatchRequestProcessor.Process(Request, Response);
        Context.ApplicationInstance.CompleteRequest();
    }
    protected override void Render(HtmlTextWriter writer) { }
</script>
