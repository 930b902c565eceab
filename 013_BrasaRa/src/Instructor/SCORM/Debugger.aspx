<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.Instructor.SCORM.Debugger" %>
<%@ Register TagPrefix="tn" Namespace="TorsaNor.ScormContentPlayer.WebControls" Assembly="TorsaNor.Engine" %>
<%@ Register TagPrefix="uc" Namespace="BrasaRa.UserControls" Assembly="BrasaRa" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>SCORM Debugger</title>
</head>
<body>
    <form id="form1" runat="server">
        <div id="errorAlert" runat="server" visible="false" class="alert alert-danger"></div>
        <div id="errorFreeContent" runat="server">
            <h1>SCORM Debugger</h1>
            <table>
                <tr><th>Course</th><td><%: CourseName %></td></tr>
                <tr><th>Learner</th><td><%: LearnerName %></td></tr>
                <tr><th>Package</th><td><%: PackageName %></td></tr>
                <tr><th>Completion</th><td><%: RegistrationSummary == null ? "" : RegistrationSummary.CompletionStatus.ToString() %></td></tr>
                <tr><th>Success</th><td><%: RegistrationSummary == null ? "" : RegistrationSummary.SuccessStatus.ToString() %></td></tr>
                <tr><th>Score</th><td><%: RegistrationSummary == null || !RegistrationSummary.ScoreIsKnown ? "" : RegistrationSummary.Score.ToString() %></td></tr>
                <tr><th>Time tracked by the engine (s)</th><td><%: RegistrationSummary == null ? "" : RegistrationSummary.TotalSecondsTracked.ToString() %></td></tr>
                <tr><th>Time rolled up to the LMS (s)</th><td><%: TotalSecondsTracked %></td></tr>
                <tr><th>Suspend data</th><td><%: SuspendData %></td></tr>
            </table>
            <p id="deletedRecordsWarning" runat="server" visible="false">Note: no launch of this registration is recorded around its first access; its course or launch records may have been deleted.</p>
            <h2>Launch History</h2>
            <uc:LaunchHistoryControl ID="LaunchHistoryControl1" runat="server" />
            <h2>Current State</h2>
            <tn:ActivityTreeControl ID="ActivityTree1" runat="server" />
        </div>
    </form>
</body>
</html>
