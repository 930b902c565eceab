/*
 * Returns the application-state entry VersionLabel as text; a missing entry throws.
 */
using System.Web;


namespace BrasaRa.Utilities
{
    public class VersionInfo
    {
        public static string VersionLabel()
        {
            return HttpContext.Current.Application["VersionLabel"].ToString();
        }
    }
}
