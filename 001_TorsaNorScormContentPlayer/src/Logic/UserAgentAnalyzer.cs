/*
 * Decides from a User-Agent string whether cookies marked SameSite=None can be sent to the client.
 * A client is excluded when it matches the WebKit cases (iOS 12, or macOS 10.14 with a Safari or
 * embedded-browser signature). It is also excluded when it is a version that drops cookies with an
 * unrecognized SameSite value: UCBrowser before 12.13.2, or a Chromium-based client from major 51
 * through 66. Each check runs a static regex against the stored string, and the static
 * SupportsSameSiteNone wraps a single instance.
 */
namespace TorsaNor.ScormContentPlayer.Logic
{
    using System;
    using System.Text.RegularExpressions;

    public class UserAgentAnalyzer
    {
        // iOS 12 or macOS 10.14 with either Safari or embedded browser (https://www.chromium.org/updates/same-site/incompatible-clients).
        private static readonly Regex IosVersionRegex = new Regex(@"\(iP.+; CPU .*OS (\d+)[_\d]*.*\) AppleWebKit\/");
        private static readonly Regex MacOsxVersionRegex = new Regex(@"\(Macintosh;.*Mac OS X (\d+)_(\d+)[_\d]*.*\) AppleWebKit\/");
        private static readonly Regex ChromiumVersionRegex = new Regex(@"Chrom[^ \/]+\/(\d+)[\.\d]* ");
        private static readonly Regex UcBrowserVersionRegex = new Regex(@"UCBrowser\/(\d+)\.(\d+)\.(\d+)[\.\d]* ");
        private static readonly Regex IsSafariRegex = new Regex(@"Version\/.* Safari\/");
        private static readonly Regex IsMacEmbeddedBrowserRegex = new Regex(@"^Mozilla\/[\.\d]+ \(Macintosh;.*Mac OS X [_\d]+\) AppleWebKit\/[\.\d]+ \(KHTML, like Gecko\)$");
        private static readonly Regex IsChromiumRegex = new Regex(@"Chrom(e|ium)");

        private string _userAgent;
        
        public static bool SupportsSameSiteNone(string userAgent)
        {
            return new UserAgentAnalyzer(userAgent).SupportsSameSiteNone();
        }

        public UserAgentAnalyzer(string userAgentString)
        {
            _userAgent = userAgentString;
        }
        
        public bool SupportsSameSiteNone()
        {
            // A null or empty string means nothing is known, so the answer defaults to true; this
            // guard also keeps the regex and Contains calls below from receiving null.
            if (string.IsNullOrEmpty(_userAgent))
            {
                return true;
            }
            return !HasWebKitSameSitebug() && !DropsUnrecognizedSameSiteCookies();
        }

        private bool HasWebKitSameSitebug()
        {
            // macOS 10.14 alone is not enough; it is excluded only together with a Safari
            // signature or the exact embedded-browser pattern.
            return IsIOSVersion(12) || (IsMacOSXVersion(10, 14) && (IsSafari() || IsMacEmbeddedBrowser()));
        }

        private bool DropsUnrecognizedSameSiteCookies()
        {
            if (IsUcBrowser())
            {
                // UC Browser still sends cookies with SameSite=None in 12.13.2 and later versions
                return !IsUcBrowserVersionAtLeast(12, 13, 2);
            }
            // For example, major 66 is at least 51 and not at least 67, so it is excluded, while
            // 67 passes the second test and is allowed.
            return IsChromiumBased() && IsChromiumVersionAtLeast(51) && !IsChromiumVersionAtLeast(67);
        }

        private bool IsIOSVersion(int major)
        {
            Match match = IosVersionRegex.Match(_userAgent);
            // Compares the captured text with the number's string form, so only the digits before
            // the first underscore count; for example, "OS 12_4" matches 12.
            return match.Success && match.Groups[1].Value == major.ToString();
        }

        private bool IsMacOSXVersion(int major, int minor)
        {
            Match match = MacOsxVersionRegex.Match(_userAgent);
            return match.Success && match.Groups[1].Value == major.ToString() && match.Groups[2].Value == minor.ToString();
        }

        private bool IsSafari()
        {
            // A string that matches the Safari pattern but also contains Chrome or Chromium is not
            // counted as Safari.
            return IsSafariRegex.IsMatch(_userAgent) && !IsChromiumBased();
        }

        private bool IsMacEmbeddedBrowser()
        {
            return IsMacEmbeddedBrowserRegex.IsMatch(_userAgent);
        }

        private bool IsChromiumBased()
        {
            return IsChromiumRegex.IsMatch(_userAgent);
        }

        private bool IsChromiumVersionAtLeast(int major)
        {
            Match match = ChromiumVersionRegex.Match(_userAgent);
            if (match.Success)
            {
                // A digit run too long for int makes Convert.ToInt32 throw OverflowException.
                int version = System.Convert.ToInt32(match.Groups[1].Value);
                return version >= major;
            }
            return false;
        }

        private bool IsUcBrowser()
        {
            return _userAgent.Contains("UCBrowser/");
        }

        private bool IsUcBrowserVersionAtLeast(int major, int minor, int build)
        {
            Match match = UcBrowserVersionRegex.Match(_userAgent);
            if (match.Success)
            {
                int versionMajor = System.Convert.ToInt32(match.Groups[1].Value);
                int versionMinor = System.Convert.ToInt32(match.Groups[2].Value);
                int versionBuild = System.Convert.ToInt32(match.Groups[3].Value);
                // Compares major, then minor, then build: 12.14.0 against 12.13.2 returns true at
                // the minor step, and 12.13.1 returns false at the build step.
                if (versionMajor != major)
                {
                    return versionMajor > major;
                }
                if (versionMinor != minor)
                {
                    return versionMinor > minor;
                }
                return versionBuild >= build;
            }
            return false;
        }
    }
}
