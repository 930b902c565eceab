using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace BrasaRa.DataObjects
{
    /// <summary>Text and date helpers shared by the site.</summary>
    public partial class DataUtils
    {
        /// <summary>A week of the calendar (imported by name in the plan editor; no member is called).</summary>
        public class Week
        {
        }

        private static System.Resources.ResourceManager _globalResources;

        /// <summary>
        /// The site's global resources, Resources.GlobalResources in the assembly App_GlobalResources (the store the class
        /// Resources.GlobalResources reads); null when that assembly is not there.
        /// </summary>
        private static System.Resources.ResourceManager GlobalResources
        {
            get
            {
                if (_globalResources == null)
                {
                    try
                    {
                        _globalResources = new System.Resources.ResourceManager("Resources.GlobalResources", System.Reflection.Assembly.Load("App_GlobalResources"));
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
                return _globalResources;
            }
        }

        /// <summary>A localised string of the site's global resources (GlobalResources, in the current UI culture), or the key when there is none.</summary>
        public static string GetGlobalResource(string key)
        {
            return GetGlobalResource(key, CultureInfo.CurrentUICulture);
        }

        /// <summary>A global resource in the given culture (the invariant one gives the site's neutral text).</summary>
        public static string GetGlobalResource(string key, CultureInfo culture)
        {
            object value = null;
            try
            {
                value = HttpContext.Current == null ? null : HttpContext.GetGlobalResourceObject("GlobalResources", key, culture);
            }
            catch (Exception)
            {
            }
            try
            {
                if (value == null && GlobalResources != null)
                {
                    value = GlobalResources.GetString(key, culture);
                }
                if (value != null)
                {
                    return value.ToString();
                }
            }
            catch (Exception)
            {
            }
            return key;
        }

        public static string GetShortMonthDateString(DateTime? date)
        {
            return date.HasValue ? date.Value.ToString("MMM d, yyyy", CultureInfo.CurrentCulture) : null;
        }

        public static string GetShortMonthDateTimeString(DateTime? date)
        {
            return date.HasValue ? date.Value.ToString("MMM d, yyyy h:mm tt", CultureInfo.CurrentCulture) : null;
        }

        /// <summary>A local time as "Mar 2, 2026 9:00 AM EST".</summary>
        public static string GetShortMonthDateTimeString(DateTime date, SSTimeZone timeZone)
        {
            return date.ToString("MMM d, yyyy h:mm tt", CultureInfo.CurrentCulture) + " " + TimeZoneUtils.GetAbbreviation(timeZone, TimeZoneUtils.ToUniversalTime(timeZone, date));
        }

        public static string GetLongDateTimeString(DateTime date, SSTimeZone timeZone)
        {
            return date.ToString("dddd, MMMM d, yyyy h:mm tt", CultureInfo.CurrentCulture) + " " + TimeZoneUtils.GetAbbreviation(timeZone, TimeZoneUtils.ToUniversalTime(timeZone, date));
        }

        /// <summary>Reads a date written in ISO 8601 (SQL style 126: yyyy-mm-ddThh:mi:ss), or null.</summary>
        public static DateTime? ConvertSQL126StringToDateTime(string value)
        {
            DateTime result;
            if (DateTime.TryParseExact(value, new[] { "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.fff", "yyyy-MM-dd HH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                return result;
            }
            return null;
        }

        private static readonly Regex UrlPattern = new Regex(@"(?<![""'=>])\b(https?://[^\s<]+)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>Turns the bare web addresses in a text into links.</summary>
        public static string CreateLinksFromText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            return UrlPattern.Replace(text, m => "<a href=\"" + m.Value + "\" target=\"_blank\">" + m.Value + "</a>");
        }

        /// <summary>Wraps each paragraph of a plain text in &lt;p&gt;; text that already holds HTML stays as it is.</summary>
        public static string FormatParagraphsAsHtml(string text)
        {
            if (string.IsNullOrEmpty(text) || Regex.IsMatch(text, @"<\s*(p|div|br|ul|ol|table)\b", RegexOptions.IgnoreCase))
            {
                return text;
            }
            string[] paragraphs = Regex.Split(text.Replace("\r\n", "\n"), @"\n\s*\n");
            return string.Join("", paragraphs.Select(p => "<p>" + p.Trim().Replace("\n", "<br />") + "</p>"));
        }

        /// <summary>Makes site-relative links ("~/..." and "/...") absolute to the site's root.</summary>
        public static string ConvertFromRelativeLinks(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return html;
            }
            string root = Paths.ApplicationRootUrl().TrimEnd('/');
            return Regex.Replace(html, @"(href|src)=""~?/(?!/)", m => m.Groups[1].Value + "=\"" + root + "/");
        }
    }
}
