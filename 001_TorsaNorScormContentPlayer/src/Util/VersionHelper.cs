using System.Reflection;

namespace TorsaNor.ScormContentPlayer.Util
{
    /// <summary>
    /// The engine's version, as written into logs, reports and script cache keys.
    /// </summary>
    public static class VersionHelper
    {
        public static string GetScormContentPlayerVersion()
        {
            Assembly engine = typeof(VersionHelper).Assembly;
            var info = (AssemblyInformationalVersionAttribute)System.Attribute.GetCustomAttribute(
                engine, typeof(AssemblyInformationalVersionAttribute));
            if (info != null && !string.IsNullOrEmpty(info.InformationalVersion))
            {
                return info.InformationalVersion;
            }
            return engine.GetName().Version.ToString();
        }

        /// <summary>
        /// The version of the assembly that holds the given type, e.g. a plugin's.
        /// </summary>
        public static string GetAssemblyVersion(System.Type type)
        {
            return type.Assembly.GetName().Version.ToString();
        }
    }
}
