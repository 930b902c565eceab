/*
 * Declares a plugin hook that takes registration settings, a content path and the HTTP request,
 * and returns a content path.
 */
using System.Web;

using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.ScormContentPlayer.Logic.Plugins
{
    public interface IContentVault : IEnginePluginImpl
    {

        string RegisterLaunchAndModifyContentPath(IRegistrationSettings settings, string contentPath, HttpRequest request);

    }
}
