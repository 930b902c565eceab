<%@ Page Language="C#" AutoEventWireup="true" %>
<%-- Where the player sends the learner to start an LTI 1.1 link: the engine's LTI launch request answers with the form, signed with the link's secret, that posts the launch to the tool. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        new TorsaNor.ScormContentPlayer.Logic.Lti.LtiLaunchRequest(Request, Response).Process();
        Context.ApplicationInstance.CompleteRequest();
    }
    protected override void Render(HtmlTextWriter writer) { }
</script>
