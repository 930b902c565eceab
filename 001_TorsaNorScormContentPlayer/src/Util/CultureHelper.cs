using System;
using System.Threading;
using System.Web;
using System.Globalization;

namespace TorsaNor.ScormContentPlayer.Util
{
    public class CultureHelper
    {
        /// <summary>
        /// Only the UI culture changes; CurrentCulture, which drives number and date formatting, is
        /// left as is.
        /// </summary>
        public static void SetCurrentThreadToNeutralCuture()
        {
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
        }

        public static void SetCurrentThreadToCultureCode(string code)
        {
            // we're passing underscores through requests for cultures in Lang.js
            // because the url/proxy MOG code we're using breaks if we pass hyphens
            // in paths (bug 30177)
            if (code != null)
            {
                // For example "fr_CA" becomes "fr-CA".
                code = code.Replace('_', '-');
            }

            // The generic 'En' culture shows up as US but with valid error messages
            // while the Great Britain (en-GB) and United States (en-US) cultures
            // have error message issues. See bug 30265 for details
            if (code.StartsWith("en", StringComparison.InvariantCultureIgnoreCase)
                && !code.Equals("en-gb", StringComparison.InvariantCultureIgnoreCase))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            }
            else
            {
                // An unknown code throws CultureNotFoundException and leaves the thread's UI
                // culture unchanged.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(code);
            }
        }

        public static string GetCurrentThreadCultureCode()
        {
            // Returns the culture name, such as "en-US".
            return Thread.CurrentThread.CurrentUICulture.ToString();
        }
    }

    
}
