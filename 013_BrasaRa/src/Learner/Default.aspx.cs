/*
 * Loads the Learner single-page app shell: it runs the shared base page setup, then calls
 * PushPromise for the versioned Learner entry script.
 */
using System;
using BrasaRa.DataObjects;
using BrasaRa.Learner.Models;
using BrasaRa.WebComponents;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.SharedModels;

namespace BrasaRa.Learner
{
    public partial class Default : SPABasePage<BrasaRa.Learner.Models.LearnerAppGlobals>
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            PushPromise("~/_dist/" + Version + "/entry.Learner.js", "GET", null);
        }
    }
}
