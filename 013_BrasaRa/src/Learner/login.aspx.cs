/*
 * Sends every request to the anonymous login redirect page by clearing the response and
 * transferring on the server, so the browser's URL stays unchanged.
 */
using Hangfire;
using Newtonsoft.Json;
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using BrasaRa.DataObjects;

namespace BrasaRa.Learner
{
    public partial class Login : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Clear();
            Response.ClearContent();
            Response.ClearHeaders();
            HttpContext.Current.Server.Transfer("~/anonymous/RedirectToLoginPage.aspx");
            Response.End();
        }
    }
}
