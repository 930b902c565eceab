<%@ Page Language="C#" AutoEventWireup="true" %>
<%-- The signed-in learner's view of a library resource (rid, listed with the course cid), linked from the learner's courses
     (LearnerCoursesModel, Resources.GetCourseResourcesList) and from TrainingCourseAttachmentRouter.aspx for a migrated attachment:
     the view is counted and the browser goes on to the resource's link or stored file, as the router does for an attachment. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        var resource = new BrasaRa.DataObjects.Resource();
        if (!resource.Retrieve(BrasaRa.DataObjects.ExtensionMethods.ToInt(Request.QueryString["rid"], 0)))
        {
            Response.StatusCode = 404;
            return;
        }
        // nothing to open (a link without its address, or no stored file): no view is counted and no redirect
        if (string.IsNullOrEmpty(resource.IsExternalLink ? resource.ExternalContentUrl : resource.FileName)) return;

        int userId = BrasaRa.DataObjects.User.CurrentUserID;
        BrasaRa.DataObjects.Storage.View.Add(userId, resource.GuidAsGuid);
        BrasaRa.DataObjects.Storage.View.SendViewNotifications(resource.ID, userId);
        Response.Redirect(resource.ViewUrl, false);
        Context.ApplicationInstance.CompleteRequest();
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Resource</title>
</head>
<body>
</body>
</html>
