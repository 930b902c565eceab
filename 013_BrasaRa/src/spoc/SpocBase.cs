/*
 * Base page for SPOC pages: it gets XML from a subclass, transforms it with an XSLT stylesheet and
 * writes the result into a Literal on the form. During OnPreInit, the page adds that Literal and
 * calls ProcessPageParameters, which registers client scripts and decodes the base64 "PP" request
 * value into the protected fields that subclasses read. Page_PreRender then calls
 * RenderTransformedXml, which shows an error message, shows debug output, or hands the XML to
 * RenderTransformedData. Compiled stylesheets are shared across requests through the ASP.NET
 * cache, keyed by URL. A subclass supplies the data through GetXml and the default stylesheet's
 * file name through GetFileNameOfVelreVioXslt.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Text;
using System.Net;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using BrasaRa.DataObjects;
using BrasaRa.WebComponents;
using BrasaRa.WebServices;
using Apps = BrasaRa.DataObjects.Apps;

namespace BrasaRa.spoc
{
    /// <summary>
    /// Code Behind base class for SPOC pages.
    /// </summary>
    public abstract class SpocBase : SS_BasePage
    {
        #region Control members
        /// <summary>
        /// Created in code during OnPreInit rather than declared in markup, and filled in
        /// Page_PreRender with the transformed output.
        /// </summary>
        protected Literal LiteralTransformedXml;
        protected HiddenField HdnNumItemsDesired;
        #endregion

        #region Private or Protected members
        /// <summary>
        /// A leading "1" marks any error result from GetXml; RenderTransformedXml checks for an
        /// exact match with this value to show a message naming the current user instead of the raw
        /// text.
        /// </summary>
        protected const string CannotAuthenticate      = "1ERROR: cannot authenticate";
        protected const string DefaultMoreLinkText     = "More...";
        protected const int DefaultPageSize            = 10;
        protected const int DefaultNumberOfDays        = 60;
        protected const int DefaultCachingMinutes      = 10;

        /// <summary>
        /// The filter fields below keep these initial values whenever PP is absent or does not
        /// carry the matching key.
        /// </summary>
        protected int NumberOfDays                     = DefaultNumberOfDays;
        protected string SearchText                    = string.Empty;
        /// <summary>
        /// "-1" is kept when the parameter is missing or blank. Otherwise AT and LAT wrap the list
        /// in commas, so "3,7" becomes ",3,7,", while OL keeps the list unchanged.
        /// </summary>
        protected string ActivityTypeIDs               = "-1";
        protected string LearningActivityTypeIDs       = "-1";
        protected string OfficeLocationIDs             = "-1";

        /// <summary>
        /// Stays zero unless a subclass sets it; ProcessPageParameters then copies PageSize into
        /// it.
        /// </summary>
        protected int NumItemsDesired;
        protected int PageSize                         = DefaultPageSize;
        protected string MoreLinkText                  = DefaultMoreLinkText;
        protected string XsltUrl                       = string.Empty;
        protected bool IncludePictures;
        protected bool IncludeEveryone;
        protected bool IncludeCourseDescriptions;
        protected bool IncludeEventDescriptions;
        protected bool IncludeOnlineClasses;
        protected bool IncludeFullClasses;
        protected bool IncludeELearningResources;
        protected bool IncludeFileResources;
        protected bool IncludeLinkResources;
        protected bool IncludeCourseTitles;
        protected bool IncludeCoursesWithoutResources;
        protected string TagOperator                   = string.Empty;
        protected string TagIDs                        = string.Empty;
        protected int CourseType                       = 0;
        /// <summary>
        /// Absolute lifetime, in minutes, of a compiled stylesheet in the ASP.NET cache.
        /// </summary>
        protected int CachingMinutes                   = DefaultCachingMinutes;
        protected bool DebugMode;
        protected bool DisableCaching;

        protected SharePointV2 SharePointV2;
        protected string CurrentNetworkAlias;
        protected string CurrentEncryptedNetworkAlias;
        #endregion

        #region Public members
        /// <summary>
        /// Wall-clock duration of the last RenderTransformedData call. It includes fetching and
        /// compiling the stylesheet on a cache miss, and it is also set when the transformation
        /// fails.
        /// </summary>
        public TimeSpan XmlTransformTime;
        #endregion

        #region Constructors

        /// <summary>
        /// Runs for every page instance. It resolves the current user's alias and encrypts it with
        /// the configured SharePointAccessID, so the script generators called in
        /// ProcessPageParameters receive only the encrypted form.
        /// </summary>
        protected SpocBase()
        {
            SharePointV2 = new SharePointV2();
            CurrentNetworkAlias             = DataObjects.User.GetCurrentUser(true).NetworkAlias;
            CurrentEncryptedNetworkAlias    = Encryption.Encrypt(CurrentNetworkAlias, new SystemConfiguration().SharePointAccessID);
        }   // SpocBase
        #endregion

        #region Protected Methods

        /// <summary>
        /// The cast expects a control with ID "form": if none is found, form.Controls throws a
        /// NullReferenceException, and if the control is not an HtmlForm, the cast throws an
        /// InvalidCastException.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            // NOTE: all date have to be added to the form before calling the
            // Page's OnInit because the parts of the View State, on which we
            // depend, have already been parsed and set.
            var form = (HtmlForm)FindControl("form");

            // The fixed ID gives the Literal a stable identity in the control tree across
            // postbacks.
            LiteralTransformedXml = new Literal { ID = "LiteralTransformedXml" };
            form.Controls.Add(LiteralTransformedXml);

            // parms
            ProcessPageParameters();
        }   // OnPreInit

        /// <summary>
        /// Initialisation is delegated entirely to the base page's DoOnInitProcessing.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.DoOnInitProcessing(e, true);
        }   // OnInit

        /// <summary>
        /// Renders the transformed XML into the literal.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            // PreRender runs after control events, so every field that RenderTransformedXml and
            // GetXml depend on is final at this point.
            LiteralTransformedXml.Text = RenderTransformedXml();
        }   // Page_PreRender

        /// <summary>
        /// Registers the client scripts and processes page parameters stored, base64 encoded, in the PP querystring.
        /// Parameters are separated by '&amp;'; each is a key, optionally followed by '#' and a base64 encoded value.
        /// </summary>
        protected void ProcessPageParameters()
        {
            // Each script is registered under this page type and its own key, and
            // ClientScriptManager ignores a second registration with the same type and key.
            Page.ClientScript.RegisterClientScriptInclude(GetType(), "ifr", ResolveClientUrl("~/Shared/Scripts/iFrameResizerForWebParts.js"));
            Page.ClientScript.RegisterClientScriptBlock(GetType(), "pmat", SharePointV2.GetPostMessageForMyActivityTypes(CurrentEncryptedNetworkAlias), true);
            Page.ClientScript.RegisterClientScriptBlock(GetType(), "pmlat", SharePointV2.GetPostMessageForLearningActivityTypes(CurrentEncryptedNetworkAlias), true);
            Page.ClientScript.RegisterClientScriptBlock(GetType(), "pmtt", SharePointV2.GetPostMessageForTags(CurrentEncryptedNetworkAlias), true);
            Page.ClientScript.RegisterClientScriptBlock(GetType(), "pmol", SharePointV2.GetPostMessageForOfficeLocations(CurrentEncryptedNetworkAlias), true);

            // Request.Params searches the query string, form fields, cookies and server variables.
            // A missing PP leaves every field at its initial value.
            string pp = Context.Request.Params["PP"];
            if (pp != null)
            {
                var enc = new ASCIIEncoding();
                // Invalid base64 makes FromBase64String throw a FormatException, and nothing in
                // this method catches it.
                pp = enc.GetString(Convert.FromBase64String(pp));

                // The base64 alphabet contains neither '&' nor '#', so encoded values never break
                // these splits. For example, "IP&PS#" followed by the base64 of "25" sets
                // IncludePictures and makes PageSize 25.
                string[] allParameters = pp.Split('&');
                foreach (string prm in allParameters)
                {
                    string[] keyValue = prm.Split('#');
                    // Only the part after the first '#' is decoded, and any further '#' parts are
                    // ignored. Flag keys such as IP or DM never look at the value, so their
                    // presence alone sets the flag.
                    string value = keyValue.Length > 1 ? enc.GetString(Convert.FromBase64String(keyValue[1])) : string.Empty;
                    // Unknown keys are skipped. If a key repeats, its last occurrence wins,
                    // because each case simply overwrites its field.
                    switch (keyValue[0])
                    {
                        case "IP":  IncludePictures               = true;                                     break;
                        case "IE":  IncludeEveryone               = true;                                     break;
                        case "ICD": IncludeCourseDescriptions     = true;                                     break;
                        case "IED": IncludeEventDescriptions      = true;                                     break;
                        case "IOC": IncludeOnlineClasses          = true;                                     break;
                        case "IFC": IncludeFullClasses            = true;                                     break;
                        case "IER": IncludeELearningResources     = true;                                     break;
                        case "IFR": IncludeFileResources          = true;                                     break;
                        case "ILR": IncludeLinkResources          = true;                                     break;
                        case "ICT": IncludeCourseTitles           = true;                                     break;
                        case "ICW": IncludeCoursesWithoutResources = true;                                    break;
                        case "ND": NumberOfDays                   = value.ToInt(DefaultNumberOfDays);         break;
                        case "ST": SearchText                     = value;                                    break;
                        case "AT": ActivityTypeIDs                = string.IsNullOrWhiteSpace(value) 
                                                                        ? "-1" 
                                                                        : "," + value + ",";                    break;
                        case "LAT": LearningActivityTypeIDs       = string.IsNullOrWhiteSpace(value) 
                                                                        ? "-1" 
                                                                        : "," + value + ",";                    break;
                        case "OL": OfficeLocationIDs              = string.IsNullOrWhiteSpace(value)
                                                                        ? "-1"
                                                                        : value;                                break;
                        case "TI": TagIDs                         = value;                                    break;
                        case "TO": TagOperator                    = value;                                    break;
                        case "PS": PageSize                       = value.ToInt(DefaultPageSize);             break;
                        case "ML": MoreLinkText                   = value;                                    break;
                        case "XU": XsltUrl                        = value;                                    break;
                        case "DM": DebugMode                      = true;                                     break;
                        case "DC": DisableCaching                 = true;                                     break;
                        case "CT": CourseType                     = value.ToInt(0);                           break;
                        default:
                            // skip it
                            break;
                    }   // switch
                }   // foreach
            }   // if pp

            // Runs whether or not PP was present; with PS set to 25, NumItemsDesired becomes 25.
            if (NumItemsDesired == 0)
            {
                NumItemsDesired = PageSize;
            }   // if not set
        }   // ProcessPageParameters

        /// <summary>
        /// Retrieve the XML data and transform it via the XSLT stylesheet.
        /// </summary>
        /// <returns></returns>
        protected string RenderTransformedXml()
        {
            var sb = new StringBuilder();
            // When the license is off, only the message is produced and GetXml is never called.
            if (Apps.Licenses.SharePoint)
            {
                try
                {
                    string xmlData = GetXml();
                    // Any result beginning with "1" counts as an error and is not treated as XML.
                    // Other error texts are shown with that prefix removed, so "1No data" is
                    // displayed as "No data".
                    if (xmlData.StartsWith("1"))
                    {
                        sb.AppendLine(xmlData.Equals(CannotAuthenticate)
                                    ? "Error: the current user \"" + CurrentNetworkAlias + "\" cannot be authenticated in VelreVio"
                                    : xmlData.Substring(@"1".Length));
                    }   // if error
                    else
                    {
                        // Debug output shows the HTML-encoded alias, the raw XML and the default
                        // stylesheet text, without transforming anything. A stylesheet URL
                        // supplied through XU is not used on this path.
                        if (DebugMode)
                        {
                            sb.AppendLine("current network alias = \"" + HttpUtility.HtmlEncode(CurrentNetworkAlias) + "\"");
                            sb.AppendLine("<br /><br />XML = \"" + HttpUtility.HtmlEncode(xmlData) + "\"");
                            sb.AppendLine("<br /><br />Default XSLT = \"" + HttpUtility.HtmlEncode(GetVelreVioXslt()) + "\"");
                        }   // if DebugMode
                        else
                        {
                            sb.AppendLine(RenderTransformedData(xmlData, XsltUrl));
                        }   // else regular
                    }   // else ok
                }   // try
                catch (Exception ex)
                {
                    // RenderTransformedData handles its own failures, so exceptions reaching this
                    // catch come mainly from GetXml or from fetching the default stylesheet in
                    // debug mode.
                    sb.AppendLine(string.Format(@"<font color=""red"">Cannot access VelreVio: {0}!</font>", ex));
                }   // catch
            }   // if licensed
            else
            {
                sb.AppendLine(@"<font color=""red"">VelreVio Web Parts are disabled or not configured!</font>");
            }   // else cannot
            return sb.ToString();
        }   // RenderTransformedXml

        /// <summary>
        /// Perform actual transformation.
        /// </summary>
        /// <param name="xmlData"></param>
        /// <returns></returns>
        protected string RenderTransformedData(string xmlData, string xsltUrl)
        {
            var startDateTime = DateTime.Now;

            var stringWriter = new StringWriter();
            string stylesheetUrl = string.Empty;

            try
            {
                // this is what we want to dump in all cases
                stylesheetUrl = (!string.IsNullOrEmpty(xsltUrl)) ? xsltUrl : GetVelreVioXslturl();

                // load data
                var xmlDoc = new XPathDocument(new XmlTextReader(new StringReader(xmlData)) { DtdProcessing = DtdProcessing.Prohibit });

                // create stylesheet from the specified url
                XslCompiledTransform transform = GetXslCompiledTransform(stylesheetUrl);

                // perform transformation and dump results into a stream reader
                transform.Transform(xmlDoc, null, stringWriter);
            }   // try
            catch (Exception ex)
            {
                var sb = new StringBuilder();
                sb.AppendLine("Error reading XSLT file: " + HttpUtility.HtmlEncode(stylesheetUrl));
                sb.AppendLine(HttpUtility.HtmlEncode(ex.Message));
                // A new writer replaces the old one, so any partial transformation output is
                // discarded and only the encoded error lines are returned.
                stringWriter = new StringWriter(sb);
            }   // catch
            string transformedXml = stringWriter.ToString();

            // compute time difference
            XmlTransformTime = DateTime.Now - startDateTime;
            return transformedXml;
        }   // RenderTransformedData

        /// <summary>
        /// Check if the XSLT stylesheet has already been cached.
        /// </summary>
        /// <param name="xsltToUse"></param>
        /// <returns></returns>
        protected XslCompiledTransform GetXslCompiledTransform(string xsltToUse)
        {
            XslCompiledTransform xsl = null;
            // The cache key is the stylesheet URL string itself. With DisableCaching set, the
            // stylesheet is fetched and compiled again, and the new result still replaces the
            // cached entry.
            if (DisableCaching || HttpContext.Current.Cache[xsltToUse] == null)
            {
                XmlReader stylesheet = GetXslt(xsltToUse);
                if (stylesheet != null)
                {
                    xsl = new XslCompiledTransform();
                    xsl.Load(stylesheet);

                    // close xml reader to avoid resource locking
                    stylesheet.Close();

                    // cache the xslt
                    HttpContext.Current.Cache.Insert(xsltToUse, xsl, null, DateTime.Now.AddMinutes(CachingMinutes), TimeSpan.Zero);
                }   // if stylesheet <> null
            }   // if not exist in cache
            else
            {
                // retrieve from cache
                xsl = (XslCompiledTransform)HttpContext.Current.Cache[xsltToUse];
            }   // else
            return xsl;
        }   // GetXslCompiledTransform

        /// <summary>
        /// Retrieve external xslt based on a url.
        /// </summary>
        /// <param name="xsltUrl"></param>
        /// <returns></returns>
        protected static XmlReader GetXslt(string xsltUrl)
        {
            XmlReader result = null;
            // only the site's own stylesheets, in its Anonymous folder, where the web parts keep them
            if (!new Uri(xsltUrl).AbsoluteUri.StartsWith(Paths.VelreVioUrl() + "/Anonymous/", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("The stylesheet is not one of the site's: " + xsltUrl);
            }
            var webRequest = WebRequest.Create(xsltUrl);
            // DefaultCredentials sends the identity the request is running under to the stylesheet
            // server.
            webRequest.Credentials = CredentialCache.DefaultCredentials;

            Stream responseStream = webRequest.GetResponse().GetResponseStream();
            if (responseStream != null)
            {
                result = XmlReader.Create(responseStream, new XmlReaderSettings { CloseInput = true }); // closing the reader closes the response, so its connection is freed
            }   // if responseStream <> null
            return result;
        }   // GetXslt

        /// <summary>
        /// Retrieve the default xslt.
        /// </summary>
        /// <returns></returns>
        protected string GetVelreVioXslt()
        {
            var result = string.Empty;
            // This fetch has no Anonymous-folder check because it always targets the default
            // stylesheet URL; its only caller is the debug branch of RenderTransformedXml.
            var webRequest = WebRequest.Create(GetVelreVioXslturl());
            webRequest.Credentials = CredentialCache.DefaultCredentials;

            Stream responseStream = webRequest.GetResponse().GetResponseStream();
            if (responseStream != null)
            {
                // The whole response body is read as UTF-8 text and returned unparsed.
                var streamReader = new StreamReader(responseStream, Encoding.GetEncoding("utf-8"));
                result = streamReader.ReadToEnd();
                streamReader.Close();
            }   // if responseStream <> null
            return result;
        }   // GetVelreVioXslt

        protected string GetVelreVioXslturl()
        {
            // The subclass's file name is appended after a slash, so a file name "list.xslt"
            // yields Paths.VelreVioUrl() followed by "/list.xslt".
            return Paths.VelreVioUrl() + @"/" + GetFileNameOfVelreVioXslt();
        }   // GetVelreVioXslturl

        /// <summary>
        /// Subclasses name the default stylesheet file, and that name is resolved against
        /// Paths.VelreVioUrl().
        /// </summary>
        protected abstract string GetFileNameOfVelreVioXslt();
        /// <summary>
        /// Subclasses return either XML for the transformation or error text beginning with "1",
        /// which RenderTransformedXml displays in place of transformed output.
        /// </summary>
        protected abstract string GetXml();

        #endregion
    }   // class SpocBase
}   // namespace BrasaRa.spoc
