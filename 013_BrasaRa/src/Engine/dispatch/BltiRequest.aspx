<%@ Page Language="C#" AutoEventWireup="true" %>
<%-- Where LTI 1.1 tool consumers launch a dispatch (its /lti link: consumer key "dispatchId#tenant", the launch secret signs):
     the engine checks the OAuth signature and sends the learner on to the player. Failures answer with their HTTP status. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            new com.torsanor.scormengine.dispatch.LtiRequest(Request).Respond(Response);
        }
        catch (System.Threading.ThreadAbortException)
        {
            throw;
        }
        catch (Exception ex)
        {
            Response.SuppressFormsAuthenticationRedirect = true;
            TorsaNor.ScormContentPlayer.Logic.HttpUtilities.RespondWithStatus(Response, TorsaNor.ScormContentPlayer.Logic.HttpUtilities.GetExceptionHTTPCode(ex), ex.Message);
        }
        Context.ApplicationInstance.CompleteRequest();
    }
    protected override void Render(HtmlTextWriter writer) { }
</script>
