using System;
using System.Globalization;
using System.Web;
using System.Threading;

using BrasaRa.DataObjects;

namespace BrasaRa.WebComponents
{
	public class SS_Culture
	{
		public const string LanguageCookieName = "UserSession.PreferredLanguage";

		/// <summary>
		/// Must run before page resources are read (see SS_KoBasePage.InitializeCulture). The
		/// cookie value is used as given, and a name that is not a valid culture makes the
		/// CultureInfo constructors throw.
		/// </summary>
		public static void Initialize()
		{
			// grab the language from the cookie
			string language = Utils.GetValueFromCookie(HttpContext.Current.Request, LanguageCookieName, "");

			// language
			// priority 1: cookie
			// priority 2: user preferred
			// priority 3: system default
			// priority 4: hard coded default
			if (language.Length == 0)
			{
				// some authenication methods limit the authenticated user to admin rights only
				if (HttpContext.Current.Request.IsAuthenticated && HttpContext.Current.User.Identity.GetType().Name != "WindowsIdentity")
				{
					// pull from the preferred language
					User user = User.Get(Convert.ToInt32(HttpContext.Current.User.Identity.Name), true);
					// The identity name is parsed as a numeric user id, so a non-numeric name
					// throws here.
					language = user.PreferredLanguage;

					// put the preferred in the cookie
					Utils.SetCookieValue(HttpContext.Current.Response, LanguageCookieName, language);
				}
				else
				{
					try {
						// get from system
						SystemConfiguration sc = new SystemConfiguration();
						language = sc.DefaultLanguage;
					} catch {
						// well finally - just default to english US
						language = "en-US";
					}
				}
			}

			Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
			// UI culture may be neutral, but CurrentCulture must be specific for number and date
			// formatting, so "en" becomes "en-US" here.
			Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(language);
		}
	}
}
