/*
 * Loads the named assembly and opens one of its embedded resources, wrapped as a read-only
 * InputStream. GetResourceFileText reads the whole resource as text through that stream.
 */
using System.IO;
using System.Reflection;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Util
{
    /// <summary>
    /// Reads resources embedded in an assembly named by the caller (the engine's is "TorsaNor.Engine").
    /// </summary>
    public static class ResourceUtil
    {
        public static InputStream GetResourceFileStream(string assemblyName, string resourceName)
        {
            Assembly assembly = Assembly.Load(assemblyName);
            Stream stream = assembly.GetManifestResourceStream(resourceName);
            // GetManifestResourceStream returns null when there is no resource by that name, so
            // this is reported as a FileNotFoundException.
            if (stream == null)
            {
                throw new FileNotFoundException("Resource " + resourceName + " is not embedded in " + assemblyName, resourceName);
            }
            return new InputStream(stream);
        }

        public static string GetResourceFileText(string assemblyName, string resourceName)
        {
            // Disposing the reader and the wrapper releases the resource stream.
            using (InputStream stream = GetResourceFileStream(assemblyName, resourceName))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
