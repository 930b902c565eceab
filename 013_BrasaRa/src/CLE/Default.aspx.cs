/*
 * Gates an admin page by URL: requests whose lower-cased path contains "/cle/" or ends in "/cle"
 * need the CLE site license and an administrator or CLE site admin role. All other paths need the
 * CPD site license and an administrator or CPD site admin role. A failed check transfers the
 * request to the access-denied page with a reason. Only after all checks pass does it run the base
 * page load and push the versioned CLE script bundle.
 */
using System;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Apps;

namespace BrasaRa.CLE
{
    public partial class Default : SPABasePage<Models.CLEAppGlobals>
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            var path = Request.Path.ToLower();
            // Lower-casing first lets a path like "/CLE/Default.aspx" match "/cle/".
            if (path.Contains("/cle/") || path.EndsWith("/cle"))
            {
                if (!Licenses.CleSite)
                {
                    Server.Transfer("~/AccessDenied.aspx?Reason=" +
                                    Server.UrlEncode("CLESite is not available.  A license is required."));
                }
                if (!UserRole.userIsAdministrator() && !UserRole.userIsCleSiteAdmin())
                {
                    Server.Transfer(Request.ApplicationPath + "/AccessDenied.aspx?Reason=" + Server.UrlEncode("You must be a CLESite Admin."));    
                }
            }
            else
            {
                if (!Licenses.CpdSite)
                {
                    Server.Transfer("~/AccessDenied.aspx?Reason=" + 
                        Server.UrlEncode("CPDSite is not available.  A license is required."));
                }
                if (!UserRole.userIsAdministrator() && !UserRole.userIsCpdSiteAdmin())
                {
                    Server.Transfer(Request.ApplicationPath +
                                    "/AccessDenied.aspx?Reason=" + Server.UrlEncode("You must be a CPDSite Admin."));
                }
            }
            
            base.Page_Load(sender, e);
            
            PushPromise($"~/_dist/{Version}/entry.CLE.js", "GET", null);
        }
    }
}
