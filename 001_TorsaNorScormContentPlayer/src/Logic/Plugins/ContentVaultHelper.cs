/*
 * Maps content paths onto a content vault when the registration settings enable it, and otherwise
 * returns the given path unchanged. The four-argument overload asks the configured vault plugin to
 * register the launch and return a replacement path, and it throws if no plugin is found. The
 * five-argument overload passes it the content root and then moves the rest of the full path over
 * to the returned root.
 */
using System;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.ScormContentPlayer.Logic.Plugins
{
    public class ContentVaultHelper
    {
        public static string CreateContentVaultPathIfNecessary(IRegistrationSettings regSettings, string contentRootPath, string contentFullPath, HttpRequest request, ExternalConfiguration config)
        {
            string returnValue = contentFullPath;

            if (regSettings.ContentVaultEnabled)
            {
                returnValue = CreateContentVaultPathIfNecessary(regSettings, contentRootPath, request, config);
                // An unchanged root means nothing is remapped, so the full path is kept; a new
                // root with a null or empty full path makes the new root itself the result.
                if (returnValue == contentRootPath)
                {
                    returnValue = contentFullPath;
                }
                else if (!String.IsNullOrEmpty(contentFullPath))
                {
                    // Only the leading root is swapped. For example, root "/c", full
                    // path "/c/a/index.html" and vault path "/v1" give "/v1/a/index.html".
                    returnValue = contentFullPath.StartsWith(contentRootPath, StringComparison.Ordinal)
                        ? returnValue + contentFullPath.Substring(contentRootPath.Length)
                        : contentFullPath.Replace(contentRootPath, returnValue);
                }
            }
            return returnValue;
        }

        public static string CreateContentVaultPathIfNecessary(IRegistrationSettings regSettings, string originalPath, HttpRequest request, ExternalConfiguration config)
        {
            string returnValue = originalPath;

            if (regSettings.ContentVaultEnabled)
            {
                IContentVault contentVault = EnginePluginManager.GetContentVault(config);
                if (contentVault != null)
                {
                    returnValue = contentVault.RegisterLaunchAndModifyContentPath(regSettings, originalPath, request);
                }
                else
                {
                    throw new InvalidOperationException("ContentVaultEnabled set to true but no content vault plugin could be found");
                }
            }

            return returnValue;
        }
    }
}
