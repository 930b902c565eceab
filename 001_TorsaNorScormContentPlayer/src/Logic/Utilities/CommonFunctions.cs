/*
 * Holds two unrelated helpers. EnumUtilities turns a string, or any object through its ToString
 * text, into an enum value, which it either returns or assigns to a named property through
 * ReflectionUtils. Null input always throws, and the caller chooses which exception.
 * SetCookieAndRedirectHelper writes a placeholder cookie and then redirects to the redirectUrl
 * query parameter, but only when that target stays on the current site; otherwise it answers with
 * 400 Bad Request.
 */
using System;
using System.Net;
using System.Web;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Web;
using TorsaNor.ScormContentPlayer.Util;
using Exceptions = TorsaNor.ScormContentPlayer.Util.Exceptions;
using NodaTime;

namespace TorsaNor.ScormContentPlayer.Logic.Utilities
{
    public static class EnumUtilities
    {
        /// <summary>
        /// Returns the text to parse; enumName appears only in the error message. Null throws
        /// ArgumentNullException when throwRuntimeException is true, otherwise
        /// InvalidArgumentException.
        /// </summary>
        private static string GetEnumStringValue(object enumValue, string enumName, bool throwRuntimeException)
        {
            if (enumValue == null)
            {
                if (throwRuntimeException)
                {
                    throw new ArgumentNullException("enumValue");
                }

                throw new Util.Exceptions.InvalidArgumentException("null is not a valid " + enumName);
            }

            // strings are allowed, other values themselves must be of the correct type
            var enumAsString = enumValue as string;
            if (enumAsString == null)
            {
                // Values that are not strings are parsed through their ToString text, so another
                // enum resolves by its member name and a number resolves by its digits.
                enumAsString = enumValue.ToString();
            }

            return enumAsString;
        }

        public static void SetEnum(this object targetObject, string propertyName, object enumValue)
        {
            // Defaults to throwing ArgumentNullException for null input.
            SetEnum(targetObject, propertyName, enumValue, true);
        }

        public static void SetEnum(this object targetObject, string propertyName, object enumValue, bool throwRuntimeExceptionForNull)
        {
            string enumAsString = GetEnumStringValue(enumValue, propertyName, throwRuntimeExceptionForNull);

            // first, parse the value into an instance of the proper enum
            Type propType = ReflectionUtils.GetPropertyType(targetObject, propertyName);
            // Matching ignores case here, so "active" resolves a member named Active; an unknown
            // name makes Enum.Parse throw ArgumentException.
            var setValue = Enum.Parse(propType, enumAsString, true);

            // then set it
            ReflectionUtils.SetProperty(targetObject, propertyName, setValue);
        }

        public static object Parse(Type enumType, object enumValue, bool throwRuntimeExceptionForNull)
        {
            string enumAsString = GetEnumStringValue(enumValue, enumType.ToString(), throwRuntimeExceptionForNull);

            // Unlike SetEnum, this parse is case-sensitive.
            return Enum.Parse(enumType, enumAsString);
        }
    }

}

namespace TorsaNor.ScormContentPlayer.Logic
{
    public class SetCookieAndRedirectHelper
    {
        private const string redirectParamName = "redirectUrl";

        /// <summary>
        /// Sets a cookie and redirects the user to the path specified by the "redirectUrl" query string parameter
        /// 
        /// This method can be used to set a placeholder cookie prior to setting the actual content-auth cookies,
        /// which is required for some browsers to work when they are configured to block third-party cookies
        /// </summary> 
        public static void SetPlaceholderCookieAndRedirect(HttpRequest request, HttpResponse response)
        {
            // The cookie is added before the redirect decision, so the 400 response carries it as
            // well.
            HttpUtilities.AddCookie(response, "webkit_workaround", "placeholder_cookie", "/");

            var redirectUrl = HttpUtil.GetParamValue(request, redirectParamName);
            if (!string.IsNullOrEmpty(redirectUrl) && IsLocalRedirect(request, redirectUrl))
            {
                HttpUtil.ResponseRedirect(response, redirectUrl, /* endResponse */ true);
            }
            else
            {
                var missingParamMessage = string.Format(
                    "Redirect URL was not specified. Provide a value for the \"{0}\" query parameter to ensure that this page redirects to the intended destination.",
                    redirectParamName);
                // A target rejected by IsLocalRedirect also ends up here and gets the same
                // message.
                HttpUtilities.RespondWithStatus(response, (int)HttpStatusCode.BadRequest, missingParamMessage);
            }
        }

        private static bool IsLocalRedirect(HttpRequest request, string url)
        {
            // A path that starts with a single slash counts as local: "/course/1" passes, while
            // "//host/x" and "/\host" are rejected because browsers can read them as a different
            // host.
            if (url.Length > 1 && url[0] == '/' && url[1] != '/' && url[1] != '\\')
            {
                return true;
            }
            // A bare "/" fails the length test above and is accepted here.
            if (url == "/")
            {
                return true;
            }
            Uri target;
            // Otherwise only absolute http or https URLs are accepted, and only when their host
            // and port (Authority) match the original request URL, ignoring case. Relative paths
            // such as "course/1" are rejected.
            return Uri.TryCreate(url, UriKind.Absolute, out target)
                && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps)
                && string.Equals(target.Authority, HttpUtil.GetOriginalUrl(request).Authority, StringComparison.OrdinalIgnoreCase);
        }
    }
}
