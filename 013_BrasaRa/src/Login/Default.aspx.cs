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

            // Property names are camel-cased so the login script can read the model in its own
            // naming style.
            Model = JsonConvert.SerializeObject(new Login.LoginModel(Request, Response), new JsonSerializerSettings { ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver() });

            // Pushes the versioned script and stylesheet before the page markup asks for them.
            PushPromise("~/_dist/" + Version + "/entry.Login.js", "GET", null);
            PushPromise("~/_dist/" + Version + "/styles.Login.css", "GET", null);
        }
    }

}
