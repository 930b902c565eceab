/*
 * Hands each request on to the Learner ComponentShim page, so this Manager path serves that same
 * page.
 */
using System;
using System.Data.SqlClient;
using Profiscience.DataAccess;
using BrasaRa.DataObjects;

namespace BrasaRa.Manager
{
    public partial class ComponentShim : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Server.TransferRequest("~/Learner/ComponentShim.aspx");
        }
    }
}
