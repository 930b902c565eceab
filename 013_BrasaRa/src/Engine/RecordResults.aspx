<%@ Page Language="C#" AutoEventWireup="true" %>
<%-- Where the player posts runtime data: the engine's processor saves it and answers with its XML. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        new TorsaNor.ScormContentPlayer.Logic.ScormRuntimeUpdateRequest().Process(Request, Response);
        Context.ApplicationInstance.CompleteRequest();
    }
    protected override void Render(HtmlTextWriter writer) { }
</script>
