/*
 * Code-behind for a page whose load handler does no work, so the page shows its markup unchanged;
 * h1 exposes a heading control.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using BrasaRa.DataObjects;
using System.Web.Http;

namespace BrasaRa.SDK
{
    public class Default : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl h1;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
