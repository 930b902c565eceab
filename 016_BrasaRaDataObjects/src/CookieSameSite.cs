using System;
using System.Runtime.CompilerServices;
using System.Web;

namespace BrasaRa.DataObjects
{
    /// <summary>
    /// Marks a cookie SameSite=None. HttpCookie.SameSite is a .NET Framework 4.7.2 member that Mono's System.Web lacks:
    /// there the method that sets it cannot be compiled, so the setting is skipped (the cookie keeps the browser's default).
    /// </summary>
    public static class CookieSameSite
    {
        public static void SetNone(HttpCookie cookie)
        {
            try
            {
                SetSameSiteNone(cookie);
            }
            catch (TypeLoadException)
            {
            }
            catch (MissingMemberException)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetSameSiteNone(HttpCookie cookie)
        {
            cookie.SameSite = SameSiteMode.None;
        }
    }
}
