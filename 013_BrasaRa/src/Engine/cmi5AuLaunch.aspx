<%@ Page Language="C#" AutoEventWireup="true" %>
<%-- Where the player sends the learner to start a cmi5 AU: the engine's AU launch request opens a session and redirects to the AU with the cmi5 launch parameters. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        new TorsaNor.ScormContentPlayer.Logic.Cmi5.AuLaunchRequest(Request, Response).Process();
        Context.ApplicationInstance.CompleteRequest();
    }
    protected override void Render(HtmlTextWriter writer) { }
</script>
