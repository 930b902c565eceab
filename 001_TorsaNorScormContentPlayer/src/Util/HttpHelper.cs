using System.Web;

namespace TorsaNor.ScormContentPlayer.Util
{
    /// <summary>
    /// Server utilities of the current request (DefaultIntegration.Server).
    /// </summary>
    public class HttpHelper
    {
        public string MapPath(string path)
        {
            return HttpContext.Current.Server.MapPath(path);
        }
    }
}
