/*
 * Gathers request-level helpers for the web layer: user-agent checks, string and query-string
 * conversions, server-side rendering of controls to strings, and cookie access.
 * InstallationHistory keeps a JSON log of distinct build labels. It compares the label read from
 * _dist/version.json with the entries already in data/InstallationHistory.js and appends a new
 * entry when the label differs. AuthenticationViaProxy handles sign-in through an external proxy:
 * it builds the redirect URL, and on the return post it decrypts the TOKEN form field with the
 * configured key, checks its timestamp and user, then signs in by network alias. Members that use
 * HttpContext.Current need an active request.
 */
using System;
using System.Data;
using System.Text;
using System.IO;
using System.Web;
using System.Web.UI;
using BrasaRa.DataObjects;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace BrasaRa.WebComponents
{
    public class Utils : DataUtils
    {
        #region Method: is_iPad
        public static bool is_iPad()
        {
            // Tests the User-Agent header for a case-insensitive substring; a missing header
            // yields false rather than an exception. is_iPod and is_iPhone work the same way.
            return ((HttpContext.Current.Request.UserAgent != null) && HttpContext.Current.Request.UserAgent.ToLower().Contains("ipad"));
        }
        #endregion
        #region Method: is_iPod
        public static bool is_iPod()
        {
            return ((HttpContext.Current.Request.UserAgent != null) && HttpContext.Current.Request.UserAgent.ToLower().Contains("ipod"));
        }
        #endregion
        #region Method: is_iPhone
        public static bool is_iPhone()
        {
            return ((HttpContext.Current.Request.UserAgent != null) && HttpContext.Current.Request.UserAgent.ToLower().Contains("iphone"));
        }
        #endregion
        #region Method: is_iOS
        public static bool is_iOS()
        {
            // True when any of the three device checks matches.
            return (is_iPad() || is_iPod() || is_iPhone());
        }
        #endregion

        #region Method: CreateLink
        public static string CreateLink(string title, string url)
        {
            // A null or empty url returns "" whatever the title. Otherwise ("Help", "/help") gives
            // "Help:url=/help", and a null title concatenates as empty.
            if (url == null || url.IsNullOrEmpty())
            {
                return String.Empty;
            }
            return title + ":url=" + url;
        }
        #endregion
        #region Method: StringToByteArray
        public static byte[] StringToByteArray(string str)
        {
            char[] chars = str.ToCharArray();
            byte[] bytes = new byte[chars.Length];

            for (int i = 0; i < chars.Length; i++)
            {
                // Each char is cast to a byte, keeping only its low 8 bits: 'A' (65) becomes 65,
                // while 'Ā' (256) becomes 0. A null str throws at ToCharArray.
                bytes[i] = (byte)chars[i];
            }

            return bytes;
        }
        #endregion

        #region Method: GenerateCommaSeparatedString
        public static string GenerateCommaSeparatedString(DataTable dt, string columnName)
        {
            // firstRun keeps a comma from preceding the first value, so rows 1, 2, 3 give "1,2,3"
            // and an empty table gives "". A DBNull cell adds an empty item between commas.
            bool firstRun = true;
            string output = "";
            foreach (DataRow row in dt.Rows)
            {
                if (firstRun)
                {
                    firstRun = false;
                }
                else
                {
                    output += ",";
                }
                output += row[columnName];
            }
            return output;
        }
        #endregion

        #region Method: GetIntFromQueryStringVar
        public static int GetIntFromQueryStringVar(string queryStringVar, int defaultValue)
        {
            int queryStringValue = defaultValue;

            // Null or empty input returns defaultValue without calling ToInt; any other input goes
            // to ToInt with the same default. The float and bool variants below follow this
            // pattern.
            if (!string.IsNullOrEmpty(queryStringVar))
            {
                queryStringValue = queryStringVar.ToInt(defaultValue);
            }

            return queryStringValue;
        }
        #endregion

        #region Method: GetFloatFromQueryStringVar
        public static float GetFloatFromQueryStringVar(string queryStringVar, float defaultValue)
        {
            float queryStringValue = defaultValue;

            if (!string.IsNullOrEmpty(queryStringVar))
            {
                queryStringValue = queryStringVar.ToFloat(defaultValue);
            }

            return queryStringValue;
        }
        #endregion

        #region Method: GetBoolFromQueryStringVar
        public static bool GetBoolFromQueryStringVar(string queryStringVar, bool defaultValue)
        {
            bool queryStringValue = defaultValue;

            if (!string.IsNullOrEmpty(queryStringVar))
            {
                queryStringValue = queryStringVar.ToBool(defaultValue, true);
            }

            return queryStringValue;
        }
        #endregion

        #region Method: RenderControlOutput
        public string RenderControlOutput(Control control)
        {
            // Renders the control into an in-memory StringBuilder through an HtmlTextWriter, so
            // the markup is returned as a string instead of being written to the response.
            StringBuilder sb = new StringBuilder();
            StringWriter tempStringWriter = new StringWriter(sb);
            HtmlTextWriter output = new HtmlTextWriter(tempStringWriter);

            control.RenderControl(output);

            return sb.ToString();
        }
        #endregion
        #region Method: RenderImageOutputAndSetVisible
        public string RenderImageOutputAndSetVisible(System.Web.UI.WebControls.Image aspImage, string alternateText, bool visible)
        {
            // A control whose Visible is false renders no markup, so the image is forced visible
            // while it renders and only then set to the caller's visible value. The returned HTML
            // therefore contains the image, while later page rendering follows visible.
            aspImage.Visible = true;

            if (!string.IsNullOrEmpty(alternateText))
            {
                // The alt text doubles as the tooltip; an empty alternateText leaves both
                // properties as they were.
                aspImage.AlternateText = alternateText;
                aspImage.ToolTip = alternateText;
            }

            string output = RenderControlOutput(aspImage);

            aspImage.Visible = visible;

            return output;
        }
        #endregion

        #region Method: GetValueFromCookie
        public static string GetValueFromCookie(HttpRequest httpRequest, string cookieName, string defaultValue)
        {
            string currentValue = defaultValue;

            // defaultValue is returned only when the request has no cookie with this name; an
            // existing cookie with an empty value yields that empty value.
            HttpCookie UserCookie = httpRequest.Cookies[cookieName];

            if (UserCookie != null)
            {
                currentValue = UserCookie.Value;
            }

            return currentValue;
        }
        #endregion
        #region Method: SetCookieValue
        public static void SetCookieValue(HttpResponse httpResponse, string cookieName, string newValue)
        {
            // Expires ten years after midnight of the current UTC date, and HttpOnly keeps client
            // script from reading it.
            HttpCookie UserCookie = new HttpCookie(cookieName, newValue) { Expires = DateTime.UtcNow.Date.AddYears(10), HttpOnly = true };
            var sscfg = new SystemConfiguration();
            // When SameSite support is enabled in configuration, the cookie is marked
            // SameSite=None and Secure together, because browsers reject SameSite=None cookies
            // that are not Secure.
            if (sscfg.IsSameSiteCookieEnabled)
            {
                CookieSameSite.SetNone(UserCookie);
                UserCookie.Secure = true;
            }
            httpResponse.Cookies.Add(UserCookie);
        }
        #endregion
    }

    public class InstallationHistory
    {
        public class Installation
        {
            public DateTime installationDate;
            public DateTime buildDate;
            public string version;
        }

        /// <summary>
        /// Resolved once, when the type is first used, through HttpContext.Current, so that first
        /// use must happen during a request or type initialization fails.
        /// </summary>
        public static string file = HttpContext.Current.Server.MapPath("~/data/InstallationHistory.js");

        private static void LoadVersionInfo()
        {
            string version = "unknown";
            string rev = "";

            try
            {
                // Any failure reading or parsing version.json leaves version as "unknown" and rev
                // as "", which gives the label "Build unknown ".
                dynamic packageJsonObj = JsonConvert.DeserializeObject(System.IO.File.ReadAllText(HttpContext.Current.Server.MapPath("~/_dist/version.json")));
                version = packageJsonObj.version;
                rev = packageJsonObj.rev;
            }
            catch
            {
            }

            HttpContext.Current.Application["VersionLabel"] = "Build " + version + " " + rev;
            // VersionBuildDate receives the version string itself, and Refresh later parses it as
            // a date.
            HttpContext.Current.Application["VersionBuildDate"] = version;
        }

        /// <summary>
        /// Records the current build at most once. It reloads version info, returns early if the
        /// label is already listed or the date fails to parse, and otherwise appends an entry and
        /// rewrites the whole file.
        /// </summary>
        public static void Refresh()
        {
            LoadVersionInfo();
            string currentVersion = HttpContext.Current.Application["VersionLabel"].ToStringOrDefault(null);
            string buildDateStr = HttpContext.Current.Application["VersionBuildDate"].ToStringOrDefault(null);

            if (currentVersion == null || buildDateStr == null)
            {
                return;
            }

            List<Installation> list = Get();

            // Entries are matched on the full label, such as "Build 2.3 abc", so the same version
            // with a different rev counts as a new installation.
            if (list.Where(i => i.version == currentVersion).Any())
            {
                return;
            }

            DateTime buildDate;

            // When version is "unknown" or other non-date text, TryParse fails and nothing is
            // recorded.
            if (!DateTime.TryParse(buildDateStr, out buildDate))
            {
                return;
            }

            list.Add(
                new Installation()
                {
                    installationDate = DateTime.UtcNow,
                    buildDate = buildDate,
                    version = currentVersion
                });

            // The list from Get is newest first, with the new entry appended last. File order does
            // not matter because Get sorts again on every read.
            string data = JsonConvert.SerializeObject(list, Formatting.Indented);

            try
            {
                // Write failures are swallowed, so the entry stays unrecorded and the next Refresh
                // tries again.
                System.IO.File.WriteAllText(@file, data);
            }
            catch
            {
            }
        }

        public static List<Installation> Get()
        {
            string data = "[]";

            // A missing or unreadable file is treated as the JSON text "[]", which gives an empty
            // list.
            if (System.IO.File.Exists(@file))
            {
                try
                {
                    data = System.IO.File.ReadAllText(@file);
                }
                catch
                {
                    data = "[]";
                }
            }

            // Sorted by installationDate in descending order, so the first item is the most recent
            // installation.
            return JsonConvert.DeserializeObject<List<Installation>>(data).OrderByDescending(i => i.installationDate).ToList();
        }
    }

    public static class AuthenticationViaProxy
    {
        public static bool Enabled
        {
            get
            {
                // A new SystemConfiguration is created on each read, so these settings are not
                // cached in this class.
                var sscfg = new SystemConfiguration();
                return sscfg.IsProxyAuthenticationEnabled;
            }
        }

        public static string PapUrl
        {
            get
            {
                var sscfg = new SystemConfiguration();
                return sscfg.ProxyAuthenticationUrl;
            }
        }

        public static string PapUrlWithQueryString
        {
            get
            {
                // The whole URL, query string included, is lowercased before the replace, which
                // makes the match case-insensitive: /App/Login/Default.aspx?X=1 becomes
                // /app/Login/Proxy.aspx?x=1.
                var returnUrl = HttpContext.Current.Request.Url.AbsoluteUri.ToLower().Replace(@"/login/default.aspx", @"/Login/Proxy.aspx");

                // The rewritten URL is URL-encoded and passed as ReturnUrl.
                return PapUrl + "?ReturnUrl=" + HttpContext.Current.Server.UrlEncode(returnUrl);
            }
        }

        /// <summary>
        /// Get the token from the posted form field TOKEN.
        /// Expected value: encrypt(timestamp:networkalias)
        /// </summary>
        public static string Token
        {
            get { return HttpContext.Current.Request.Form["TOKEN"] ?? ""; }
        }

        /// <summary>
        /// This function uses the TOKEN to validate that the SSO is valid.
        /// </summary>
        public static void SignIn()
        {
            // Checks run in a fixed order: an ERROR field from the proxy is thrown first with its
            // own text, then a missing token, then decryption and timestamp errors, then an
            // unknown user. Only after all of these is sign-in attempted.
            var errorMessage = HttpContext.Current.Request.Form["ERROR"];
            if (!string.IsNullOrEmpty(errorMessage))
            {
                throw new System.Exception(errorMessage);
            }

            // Ensure TOKEN was received
            if (Token == "")
            {
                throw new System.Exception("A SSO token was not sent by the remote SSO server.");
            }

            // Extract NetworkAlias from the token
            var networkAlias = ExtractNetworkAliasFromToken(Token);

            // Verify user can access this site
            User user = new User(new User.UserArguments() { NetworkAlias = networkAlias });
            // Users that the NetworkAlias lookup does not retrieve are rejected here, before
            // Authentication is called.
            if (user.Retrieved == false)
            {
                throw new System.Exception(networkAlias + " is not a valid user");
            }

            // Login User
            try
            {
                Authentication.SignInWithNetworkAlias(networkAlias, false);
            }
            catch (System.Exception ex)
            {
                // An exception of "Login Failed" may mean the user could not be found or they are inactive.  Ignore it.
                if (ex.Message != DataUtils.GetGlobalResource("LoginFailed"))
                {
                    // A bare throw rethrows any other failure with its original stack. Only an
                    // exception whose message equals the LoginFailed resource text is swallowed,
                    // and SignIn then returns normally.
                    throw;
                }
            }

        }


        /// <summary>
        /// This function verifies the timestamp is still valid.
        /// We give it a day to account for slight differences between the servers
        /// </summary>
        /// <param name="timestamp"></param>
        /// <returns></returns>
        private static bool isValidTimeStamp(Int64 timestamp)
        {
            // FromBinary reads the 64-bit value as a DateTime.ToBinary encoding, which holds the
            // Kind plus the ticks. The comparison with UtcNow uses ticks only, so a token is
            // accepted from any time up to one day after its timestamp, including times ahead of
            // this server's clock.
            var timestampDate = DateTime.FromBinary(timestamp);
            var expirationDate = timestampDate.AddDays(1);

            bool isValid = (expirationDate > DateTime.UtcNow);

            return isValid;
        }

        /// <summary>
        /// This function decrypts the Token and 
        /// Expected Token: encrypt(timestamp:networkalias)
        /// Returns: networkalias
        /// </summary>
        /// <param name="encryptedSSOToken"></param>
        /// <returns></returns>
        private static string ExtractNetworkAliasFromToken(string encryptedSSOToken)
        {
            try
            {
                // Declare objects and variables
                var cryptoProvider = new System.Security.Cryptography.RijndaelManaged();
                var enc = new System.Text.ASCIIEncoding();

                // The IV must be 16 bytes, so we simply zero the array.
                var iv = new byte[cryptoProvider.BlockSize / 8];
                // The token is Base64-decoded before the key is checked, so a malformed token
                // reports its FormatException message even when no key is configured.
                var cypherTextBytes = Convert.FromBase64String(encryptedSSOToken);

                // Get Decryption Key
                SystemConfiguration sscfg = new SystemConfiguration();
                var decryptionKey = sscfg.ProxyAuthenticationKey;

                // The KEY must already exist
                if (string.IsNullOrEmpty(decryptionKey))
                {
                    throw new System.Exception("KEY is not set on this web server");
                }

                // Create the Crypto Stream
                System.Security.Cryptography.ICryptoTransform cryptoTransform;
                try
                {
                    // The key is Base64 text, trimmed first. RijndaelManaged accepts 16, 24 or 32
                    // key bytes, and any decoding or size error is rethrown with the KEY message.
                    var keyBytes = Convert.FromBase64String(decryptionKey.Trim());
                    cryptoTransform = cryptoProvider.CreateDecryptor(keyBytes, iv);
                }
                catch (Exception ex)
                {
                    throw new System.Exception("KEY specified on this web server is invalid. Error: " + ex.Message);
                }
                
                // Create the output stream & write the data to the crypto stream           
                var outputStream = new System.IO.MemoryStream();
                var cryptoStream = new System.Security.Cryptography.CryptoStream(outputStream, cryptoTransform, System.Security.Cryptography.CryptoStreamMode.Write);

                // Call CryptoStream.Write.
                cryptoStream.Write(cypherTextBytes, 0, cypherTextBytes.Length);

                // Call CryptoStream.Close to force a call to FlushFinalBlock.
                try
                {
                    // Under RijndaelManaged's default CBC mode and PKCS7 padding, a wrong key or
                    // an altered token usually fails the padding check here, which is reported as
                    // a key mismatch.
                    cryptoStream.Close();
                }
                catch (Exception)
                {
                    throw new System.Exception("The SSO token is invalid. Check for KEY mismatch.");
                }

                // Get the plain text from the memory stream
                var plainTextBytes = outputStream.ToArray();

                var decrypted = enc.GetString(plainTextBytes);

                // Get Timestamp, NetworkAlias
                var tmp = decrypted.Split(':');
                Int64 timestampValue;
                // The plaintext must be "<timestamp>:<alias>" with an Int64 before the first
                // colon. Only the text between the first and second colons is used as the alias,
                // so "t:name:x" yields "name".
                if (tmp.Length < 2 || !Int64.TryParse(tmp[0], out timestampValue))
                {
                    throw new System.Exception("The SSO token is invalid. Check for KEY mismatch.");
                }
                var networkalias = tmp[1];

                // Verify that the token is still valid
                if (!isValidTimeStamp(timestampValue))
                {
                    throw new System.Exception("Credentials have expired.  Correct the time on your SSO server.");
                }

                return networkalias;
            }
            catch (System.Exception ex)
            {
                // Every failure above resurfaces as a plain Exception that carries only the
                // original message.
                throw new System.Exception(ex.Message);
            }
        }

        /// <summary>
        /// Creates a random key.  Encoded in Base64
        /// </summary>
        /// <returns></returns>
        public static string GenerateRandomKey()
        {
            var provider = new System.Security.Cryptography.RNGCryptoServiceProvider();
            // RijndaelManaged's default KeySize is 256 bits, so 32 random bytes are drawn and
            // returned as a 44-character Base64 string. That is the form
            // ExtractNetworkAliasFromToken decodes from ProxyAuthenticationKey.
            var keyBytes = new byte[new System.Security.Cryptography.RijndaelManaged().KeySize / 8];
            provider.GetBytes(keyBytes);

            return Convert.ToBase64String(keyBytes);
        }
    }
}
