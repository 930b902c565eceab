<%@ Page Language="C#" AutoEventWireup="true" %>
<%-- The cmi5 fetch URL an AU POSTs to for its single-use auth token: the engine's fetch request answers in JSON. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        TorsaNor.ScormContentPlayer.Logic.Cmi5.FetchRequest.Process(Request, Response);
        Context.ApplicationInstance.CompleteRequest();
    }
    protected override void Render(HtmlTextWriter writer) { }
</script>
