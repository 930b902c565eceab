/*
 * Loads the Manager single-page app shell: it runs the shared base page setup, then calls
 * PushPromise for the versioned Manager entry script.
 */
using System;
using BrasaRa.DataObjects;
using BrasaRa.WebComponents;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.SharedModels;

namespace BrasaRa.Manager
{
    public partial class Default : SPABasePage<BrasaRa.Manager.Models.ManagerAppGlobals>
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            PushPromise("~/_dist/" + Version + "/entry.Manager.js", "GET", null);
        }
    }
}
