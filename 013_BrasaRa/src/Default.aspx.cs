/*
 * Redirects each visitor to a start site. Users for whom UserRole.userIsTraining is false go to
 * learner/home. The rest go there only when their StartInLearningSite is set, and otherwise go to
 * the instructor site.
 */
using BrasaRa.DataObjects;
using BrasaRa.WebComponents;
using System;

namespace BrasaRa
{
    public partial class Default : SS_BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            var isInstructor = UserRole.userIsTraining();
            // With the request header x-dev-server equal to "yes" the targets are absolute from
            // the host root; otherwise they are relative to this page.
            var instructorPath = IsDevServer() ? "/instructor/" : "instructor/";
            var learnerPath = IsDevServer() ? "/learner/home" : "learner/home";
            var userCanLearn = DataObjects.User.GetCurrentUser(true).StartInLearningSite;
            if (isInstructor && userCanLearn)
            {
                Response.Redirect(learnerPath);
            }
            else
            {
                Response.Redirect(isInstructor ? instructorPath : learnerPath);
            }
        }

        bool IsDevServer()
        {
            return Request.Headers.Get("x-dev-server") == "yes";
        }
    }
}
