using System;
using System.Web.UI;

namespace BrasaRa.SAML
{
    /// <summary>
    /// The SAML 2 Single Logout service.
    /// </summary>
    public partial class SLOService : Page
    {
    }
}
