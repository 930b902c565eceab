using System.Web.UI.WebControls;
using BrasaRa.DataObjects;

namespace BrasaRa.VelnoLia.LearningSite
{
    // This is a general class in that it
    // will handle the transformation of various XML types
    // into a defined XSLT style sheet to be displayed
    // on the web page. We need to override several
    // virtual methods in order to pass in page specific
    // options.

    public partial class NewVideos : custom.CustomBasePage
    {
        // These overridden methods allow us to tell the base class
        // where each type of page gets its XML to form the HTML of
        // the page.
        protected override HiddenField HiddenNumItemsDesired()
        {
            return HdnNumItemsDesired;
        }

        protected override Literal LitTransformedXml()
        {
            return litTransformedXml;
        }

        protected override Button LinkButtonMore()
        {
            return lnkMoreButton;
        }

        protected override string GetXml(VelreVioWS.SharePointV2 velreVioWs)
        {
            // Video pages reuse the key "NumCourses". It must match the count name that
            // GetNewVideos puts into its XML for the More button to update.
            var retVal = velreVioWs.GetNewVideos(NumItemsDesired, CurrentUserEncryptedNetworkAlias());
            UpdateLnkMoreState(retVal, "NumCourses");
            return retVal;
        }

        protected override string GetXsltUrl()
        {
            // The stylesheet is fetched from the velrevio's Anonymous folder, so it has to
            // exist there.
            return Paths.VelreVioUrl() + "/Anonymous/NewVideos.xslt";
        }
    }
}
