namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// NormalizeWebPath in the extension form launch-link code calls it in.
    /// </summary>
    public static class WebPathExtensions
    {
        public static string NormalizeWebPath(this string url, ExternalConfiguration externalConfiguration)
        {
            return CommonFunctions.NormalizeWebPath(url, externalConfiguration);
        }
    }
}
