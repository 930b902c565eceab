using BrasaRa.DataObjects;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using BrasaRa.WebComponents;
using BrasaRa.Manager.Models;
using Telerik.Web.UI;
using System.Web.Services;
using BrasaRa.DataObjects.SharedModels;
using BrasaRa.Learner.Models;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace BrasaRa.Login
{
    public partial class Default : SPABasePage<LoginAppGlobals>
    {
        protected string Model;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The base load runs first because it sets Version, which the pushed asset paths need.
            base.Page_Load(sender, e);

            // The login form posts back here: sign in with the posted e-mail and password and go on to the page asked for; a
            // failed sign-in shows the page again with the posted values.
            if (Request.HttpMethod == "POST" && !string.IsNullOrEmpty(Request["txtEmail"]))
            {
                try
                {
                    Authentication.SignIn(Request["txtEmail"], Request["txtPassword"], Request["chkAutomaticLogin"] == "on");
                    Response.Redirect(System.Web.Security.FormsAuthentication.GetRedirectUrl(Request["txtEmail"], false), false);
                    return;
                }
                catch (Exception)
                {
                    // SignIn has logged the refusal
                }
            }

            // Property names are camel-cased so the login script can read the model in its own
            // naming style.
            Model = JsonConvert.SerializeObject(new Login.LoginModel(Request, Response), new JsonSerializerSettings { ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver() });

            // Pushes the versioned script and stylesheet before the page markup asks for them.
            PushPromise("~/_dist/" + Version + "/entry.Login.js", "GET", null);
            PushPromise("~/_dist/" + Version + "/styles.Login.css", "GET", null);
        }
    }

}
