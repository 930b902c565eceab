using BrasaRa.DataObjects;
using BrasaRa.VelreVioWS;
using BrasaRa.WebComponents;
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace BrasaRa.VelnoLia.custom
{
    /// <summary>
    /// Base for pages that fetch XML from the VelreVio service and render it through an XSLT loaded
    /// from the same host. Subclasses supply the controls and the service call.
    /// </summary>
    public abstract class CustomBasePage : SS_BasePage
    {
        // Inherited classes will have a form and button
        // that are too specific to be declared here, so we
        // must declare them in each inherited class

        public const int DefaultWebserviceTimeoutMs = 5000;
        public const int DefaultFutureDays = 60; // future number of days to display
        public const string DefaultActivityTypeIDs = "-1";
        public const string DefaultOfficeLocationIDs = "-1";
        public const int DefaultPageSize = 10;
        public const string DefaultMoreLinkText = "More...";

        /// <summary>
        /// Starts at one page of 10 items and grows by 10 with each "More" click.
        /// </summary>
        public int NumItemsDesired = DefaultPageSize;
        public SharePointV2 VelreVioWs;

        protected abstract Literal LitTransformedXml();
        protected abstract HiddenField HiddenNumItemsDesired();
        protected abstract Button LinkButtonMore();

        protected abstract string GetXml(SharePointV2 velreVioWs);
        protected abstract string GetXsltUrl();

        /// <summary>
        /// PreRender runs after postback click events, so the fetch uses the NumItemsDesired
        /// already raised by LnkMoreClick.
        /// </summary>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            // Text is rendered out to a literal, so the text is not parsed
            LitTransformedXml().Text = RenderTransformedXml();
        }

        protected override void OnInit(EventArgs e) // make sure this is the first thing we do
        {
            // make sure we call the base class method first so we hook up the master to the page
            DoOnInitProcessing(e, true);
        }

        /// <summary>
        /// DataBind also raises the subclasses' check box list DataBinding handlers. Those fill a
        /// list only when it is empty, so on postback the items and selections restored from view
        /// state are kept.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // dynamically generated links on the master page require this to get displayed
            // even if there are no databound controls on this page
            Page.DataBind();
        }

        protected void Page_Init(object sender, EventArgs e)
        {
            // Contact the VelreVio web service
            string wsUrl = Paths.VelreVioUrl() + "/WebServices/SharePointV2.asmx";

            // The click handler is attached during Init so that it is in place before postback
            // events are raised. Pages that return null for the button get no paging.
            VelreVioWs = InitializeVelreVioWebService(wsUrl);

            // see if we can find the link button 
            if (LinkButtonMore() != null)
            {
                // make sure the click event is hooked up
                LinkButtonMore().Click += LnkMoreClick;
            }
        }

        /// <summary>
        /// Always returns markup. Both service failures and transform failures become text in the
        /// literal.
        /// </summary>
        protected string RenderTransformedXml()
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                string xmlData = GetXml(VelreVioWs);

                // A reply that begins with "1" is shown as an authentication message and is not
                // transformed.
                sb.AppendLine(xmlData.StartsWith("1")
                     ? String.Format(
                         "Error: the current user cannot be authenticated in VelreVio")
                     : RenderTransformedData(xmlData, GetXsltUrl()));
            }
            catch (Exception ex)
            {
                sb.AppendLine(
                    String.Format("<font color=\"red\">Cannot access VelreVio: {0}!</font>",
                                  ex));
            }

            return sb.ToString();
        }

        protected string RenderTransformedData(string xmlData, string xsltUrl)
        {
            var writer = new StringWriter();
            try
            {
                // this handles when the xml data contains a UTF-16 encoding but our stylesheet indicates UTF-8
                var reader = new XmlTextReader(new StringReader(xmlData));
                // With no resolver, DTDs and external entities named in the service reply are not
                // fetched.
                reader.XmlResolver = null;

                var myXPathDoc = new XPathDocument(reader);
                // If the XSLT cannot be loaded, GetXslCompiledTransform returns null. The
                // resulting exception is reported here as an XSLT read error.
                GetXslCompiledTransform(xsltUrl).Transform(myXPathDoc, null, writer);
            }
            catch (Exception ex)
            {
                // get here when something goes wrong with reading the remote XSLT file
                var sb = new StringBuilder();
                sb.AppendLine(String.Format("Error reading XSLT file: {0}", xsltUrl));
                sb.AppendLine(ex.Message);
                // Any partial transform output is discarded and replaced by the error text.
                writer = new StringWriter(sb);
            }

            return writer.ToString();
        }

        /// <summary>
        /// Returns null when no response stream is available. The reader is closed only after a
        /// successful Load.
        /// </summary>
        protected XslCompiledTransform GetXslCompiledTransform(string xsltUrl)
        {
            XslCompiledTransform retVal = null;
            XmlReader reader = GetXslt(xsltUrl);
            if (reader != null)
            {
                retVal = new XslCompiledTransform();
                retVal.Load(reader);
                reader.Close();
            }

            return retVal;
        }

        protected static XmlReader GetXslt(string xsltUrl)
        {
            // http://support.microsoft.com/kb/315577
            // http://msdn.microsoft.com/en-us/library/system.net.webresponse.getresponsestream.aspx
            // http://stackoverflow.com/questions/929758/xmlreader-create-from-file-that-is-being-written-to

            XmlReader retVal = null;

            WebRequest request = WebRequest.Create(xsltUrl);
            // The request authenticates as the identity the application runs under.
            request.Credentials = CredentialCache.DefaultCredentials;
            WebResponse response = request.GetResponse();
            Stream stream = response.GetResponseStream();
            if (stream != null)
            {
                retVal = XmlReader.Create(stream, new XmlReaderSettings { CloseInput = true }); // closing the reader closes the response, so its connection is freed
            }

            return retVal;
        }

        public SharePointV2 InitializeVelreVioWebService(string wsUrl)
        {
            // Contact the VelreVio web service
            string myWsUrl = wsUrl;
            if (!String.IsNullOrEmpty(wsUrl))
            {
                myWsUrl = wsUrl;
            }

            // Timeout is in milliseconds, so 5000 gives each service call five seconds.
            var wsClient = new SharePointV2
                               {
                                   Url = myWsUrl,
                                   Timeout = DefaultWebserviceTimeoutMs
                               };
            return wsClient;
        }

        protected string CurrentUserNetworkAlias()
        {
            return BrasaRa.DataObjects.User.GetCurrentUser(true).NetworkAlias;
        }

        protected string CurrentUserEncryptedNetworkAlias()
        {
            // This string must be encrypted and passed to the PopUp, otherwise a malicious user could just pass the NetworkAlias as part of the URL
            // in hope of escalating permissions

            var fw = new Framework();
            string authKey = fw.configuration.SharePointAccessID;

            return Encryption.Encrypt(BrasaRa.DataObjects.User.GetCurrentUser(true).NetworkAlias, authKey);
        }

        /// <summary>
        /// Shows "More" when the reply's total exceeds NumItemsDesired. For example,
        /// "&lt;numActivities&gt;25&lt;/numActivities&gt;" with 10 desired shows it, and 10 of 10
        /// hides it. Tag matching is ordinal, so the tag name is case-sensitive.
        /// </summary>
        protected void UpdateLnkMoreState(string xmlData, string numItemsTag)
        {
            // only if they have a "more" link button do we update per our XSLT tranformation
            if (LinkButtonMore() != null)
            {
                // <NumActivities>   </NumActivities>
                var startTag = String.Format("<{0}>", numItemsTag);
                var endTag = String.Format("</{0}>", numItemsTag);

                // unless we are able to determine the total count, we assume we should
                // display the "More..." button
                var numItemsTotal = int.MaxValue;

                // find NumActivities in XML
                var idxStart = xmlData.IndexOf(startTag, StringComparison.Ordinal);
                var idxStop = xmlData.IndexOf(endTag, StringComparison.Ordinal);

                // make sure we found the tags and we know the count value exists between them
                if (idxStart != -1 && idxStop != -1)
                {
                    try
                    {
                        // get the int value of the substring
                        var startHere = (idxStart + startTag.Length);
                        var lengthBetweenTags = idxStop - startHere;
                        numItemsTotal = int.Parse(xmlData.Substring(startHere, lengthBetweenTags));
                    }
                    catch (Exception)
                    {
                        // do nothing with the specific exception
                        numItemsTotal = int.MaxValue;
                    }
                }

                // re-label our "more" button
                LinkButtonMore().Text = DefaultMoreLinkText;
                // make sure our "more" button is either visible
                LinkButtonMore().Visible = numItemsTotal > NumItemsDesired;
            }
        }

        /// <summary>
        /// The count is carried in the hidden field across postbacks, so 10 becomes 20. The field
        /// must hold an integer string.
        /// </summary>
        protected void LnkMoreClick(object sender, EventArgs args)
        {
            // increment number of items desired and store this in our hidden field
            NumItemsDesired = Int32.Parse(HiddenNumItemsDesired().Value) + DefaultPageSize;
            HiddenNumItemsDesired().Value = NumItemsDesired.ToString(CultureInfo.InvariantCulture);
        }

        // ========================================
        // Custom functions dealing with the data 
        // store for certain adminstration activity
        // ========================================

        protected string GetTagsForTrainingCourses()
        {
            return VelreVioWs.GetTrainingCourseTags(CurrentUserEncryptedNetworkAlias());
        }

        protected string GetTagsForTrainingEvent()
        {
            return VelreVioWs.GetTrainingEventTags(CurrentUserEncryptedNetworkAlias());
        }

        protected string GetAllTags()
        {
            return VelreVioWs.GetAllTags(CurrentUserEncryptedNetworkAlias());
        }

        protected void DataBindTrainingCourseTagsIntoCheckBoxList(CheckBoxList cbl, bool setSelected)
        {
            DataBindTagsIntoCheckBoxList(cbl, GetTagsForTrainingCourses(), "<tag>", "</tag>", setSelected);
        }

        protected void DataBindTrainingEventTagsIntoCheckBoxList(CheckBoxList cbl, bool setSelected)
        {
            DataBindTagsIntoCheckBoxList(cbl, GetTagsForTrainingEvent(), "<tag>", "</tag>", setSelected);
        }

        protected void DataBindAllTagsIntoCheckBoxList(CheckBoxList cbl, bool setSelected)
        {
            DataBindTagsIntoCheckBoxList(cbl, GetAllTags(), "<tag>", "</tag>", setSelected);
        }

        /// <summary>
        /// Joins the selected values with commas, for example "3,7". Returns an empty string when
        /// nothing is selected.
        /// </summary>
        protected string GetSelectedIDsFromCheckBoxList(CheckBoxList cbl)
        {
            bool first = true;
            var sb = new StringBuilder();
            foreach (ListItem li in cbl.Items)
            {
                if (li.Selected)
                {
                    sb.Append(first ? li.Value : string.Format(",{0}", li.Value));
                    first = false;
                }
            }

            return sb.ToString();
        }

        protected string GetLearningActivityTypes()
        {
            return VelreVioWs.GetLearningActivityTypes(CurrentUserEncryptedNetworkAlias());
        }

        protected string GetTeachingActivityTypes()
        {
            return VelreVioWs.GetTeachingActivityTypes(CurrentUserEncryptedNetworkAlias());
        }

        protected string GetAllActivityTypes()
        {
            return VelreVioWs.GetActivityTypes(CurrentUserEncryptedNetworkAlias());
        }

        protected void DataBindLearningActivityTypesIntoCheckBoxList(CheckBoxList cbl, bool setSelected)
        {
            DataBindActivityTypesIntoCheckBoxList(cbl, GetLearningActivityTypes(), "<activityType>", "</activityType>",
                                                  setSelected);
        }

        protected void DataBindTeachingActivityTypesIntoCheckBoxList(CheckBoxList cbl, bool setSelected)
        {
            DataBindActivityTypesIntoCheckBoxList(cbl, GetTeachingActivityTypes(), "<activityType>", "</activityType>",
                                                  setSelected);
        }

        protected void DataBindActivityTypesIntoCheckBoxList(CheckBoxList cbl, bool setSelected)
        {
            DataBindActivityTypesIntoCheckBoxList(cbl, GetAllActivityTypes(), "<activityType>", "</activityType>",
                                                  setSelected);
        }

        /// <summary>
        /// Expects entries such as "&lt;tag&gt;12,Title&lt;/tag&gt;". The ID is the text before the
        /// first comma, so a title may contain commas but an ID may not. Runs only while the list
        /// is empty.
        /// </summary>
        protected void DataBindTagsIntoCheckBoxList(CheckBoxList cbl, string tags, string startTag, string endTag,
                                                    bool setSelected)
        {
            if (cbl.Items.Count == 0)
            {
                // replace the begin and end tags of the passed in XML Tags fragment with a special character
                tags = tags.Replace(startTag, string.Empty);
                tags = tags.Replace(endTag, Convert.ToChar(7).ToString(CultureInfo.InvariantCulture));

                // 7 is the escape character
                string[] taggers = tags.Split(Convert.ToChar(7));

                // for each tag id title pair
                foreach (string taggerIDTitlePair in taggers)
                {
                    // id is the tag ID and title is the tag title
                    int idxComma = taggerIDTitlePair.IndexOf(',');
                    // Pieces with no comma are skipped, including the empty piece after the last
                    // end tag.
                    if (idxComma != -1)
                    {
                        // id is the tag ID and title is the tag title
                        string id = taggerIDTitlePair.Substring(0, idxComma);

                        // strip leading and trailing blanks from the title
                        string title = HttpUtility.HtmlDecode(taggerIDTitlePair.Substring(idxComma + 1)).Trim();

                        // add the id/title pair to the list control
                        if (!String.IsNullOrEmpty(title)) // skip empty strings
                        {
                            // The title is HTML-decoded, so "&amp;" shows as "&".
                            cbl.Items.Add(new ListItem(title, id) {Selected = setSelected});
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same "ID,Title" parsing as DataBindTagsIntoCheckBoxList. Matching is
        /// case-insensitive and the first match wins. Returns "-1" when nothing matches.
        /// </summary>
        protected string FindTag(string tagNameToFind, string tags, string startTag, string endTag)
        {
            var foundID = "-1";

            // replace the begin and end tags of the passed in XML Tags fragment with a special character
            tags = tags.Replace(startTag, string.Empty);
            tags = tags.Replace(endTag, Convert.ToChar(7).ToString(CultureInfo.InvariantCulture));

            // 7 is the escape character
            string[] taggers = tags.Split(Convert.ToChar(7));

            foreach (string taggerIDTitlePair in taggers)
            {
                // id is the tag ID and title is the tag title
                int idxComma = taggerIDTitlePair.IndexOf(',');
                if (idxComma != -1)
                {
                    // id is the tag ID and title is the tag title
                    string id = taggerIDTitlePair.Substring(0, idxComma);

                    // strip leading and trailing blanks from the title
                    string title = HttpUtility.HtmlDecode(taggerIDTitlePair.Substring(idxComma + 1)).Trim();

                    //match the passed tagName
                    if (tagNameToFind.ToLower().Equals(title.ToLower()))
                    {
                        foundID = id;
                        break;
                    }
                }
            }

            return foundID;
        }

        /// <summary>
        /// Expects entries such as
        /// "&lt;activityType&gt;&lt;value&gt;5&lt;/value&gt;&lt;value&gt;Lecture&lt;/value&gt;&lt;/activityType&gt;".
        /// The pieces become ["5", "Lecture", ""], so at least three pieces mean both values were
        /// closed.
        /// </summary>
        protected void DataBindActivityTypesIntoCheckBoxList(CheckBoxList cbl, string activityTypes, string startTag,
                                                             string endTag, bool setSelected)
        {
            if (cbl.Items.Count == 0)
            {
                // replace the begin and end tags of the passed in XML Tags fragment with a special character
                activityTypes = activityTypes.Replace(startTag, string.Empty);
                activityTypes = activityTypes.Replace(endTag, Convert.ToChar(7).ToString(CultureInfo.InvariantCulture));

                // 7 is the escape character
                string[] activityTypeItems = activityTypes.Split(Convert.ToChar(7));

                // for each activity type ID
                foreach (string item in activityTypeItems)
                {
                    // strip the leading <value> and replace the trailing </value> tags
                    // with an special escape char 7
                    string[] data =
                        item.Replace("<value>", "").Replace("</value>", Convert.ToChar(7).ToString(CultureInfo.InvariantCulture)).Split(
                            Convert.ToChar(7));

                    // check for length 3 because the Title could be empty string ""
                    if (data.Length >= 3)
                    {
                        // data[0] is the ID
                        string id = data[0].Trim();

                        // data[1] is the title, also strip leading and trailing blanks from the title
                        string title = HttpUtility.HtmlDecode(data[1]).Trim();

                        // add the id/title pair to the list control
                        if (!String.IsNullOrEmpty(title)) // skip empty strings
                        {
                            cbl.Items.Add(new ListItem(title, id) {Selected = setSelected});
                        }
                    }
                }
            }
        }

        protected void DataBindOfficeLocationsIntoCheckBoxList(CheckBoxList cbl, bool setSelected)
        {
            DataBindTagsIntoCheckBoxList(cbl, GetOfficeLocations(), "<location>", "</location>", setSelected);
        }

        protected string GetOfficeLocations()
        {
            return VelreVioWs.GetOfficeLocations(CurrentUserEncryptedNetworkAlias());
        }

        /// <summary>
        /// Returns "-1" when no tag is titled "Featured" in any letter case.
        /// </summary>
        protected string GetFeaturedTagID()
        {
            return FindTag("Featured", GetAllTags(), "<tag>", "</tag>");
        }
    }
}
