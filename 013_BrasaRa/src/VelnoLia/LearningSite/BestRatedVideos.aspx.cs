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

    public partial class BestRatedVideos : custom.CustomBasePage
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
            // The count key is "NumCourses" even on this video page. It must match the name used
            // in the XML from GetBestRatedVideos for the More button state to follow it.
            var retVal = velreVioWs.GetBestRatedVideos(NumItemsDesired, CurrentUserEncryptedNetworkAlias());
            UpdateLnkMoreState(retVal, "NumCourses");
            return retVal;
        }

        protected override string GetXsltUrl()
        {
            // The stylesheet is loaded from the velrevio's Anonymous folder, so it must be
            // reachable at this path.
            return Paths.VelreVioUrl() + "/Anonymous/BestRatedVideos.xslt";
        }
    }
}
