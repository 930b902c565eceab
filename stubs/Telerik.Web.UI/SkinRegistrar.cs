// Stand-in for the package Telerik.Web.UI (no registry here serves it): URLs of the controls' embedded skin images.
using System;
using System.Web.UI;

namespace Telerik.Web
{
    public static class SkinRegistrar
    {
        /// <summary>The WebResource.axd URL of a resource embedded in the assembly of the given type.</summary>
        public static string GetWebResourceUrl(Page page, Type type, string resourceName)
        {
            return page.ClientScript.GetWebResourceUrl(type, resourceName);
        }
    }
}
