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

    public partial class FeaturedCourses : custom.CustomBasePage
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
            // "NumCourses" is passed with retVal to UpdateLnkMoreState. It must match the count
            // name in the XML from GetFeaturedCourses for the More button to update.
            string retVal = velreVioWs.GetFeaturedCourses(NumItemsDesired, CurrentUserEncryptedNetworkAlias());
            UpdateLnkMoreState(retVal, "NumCourses");
            return retVal;
        }

        protected override string GetXsltUrl()
        {
            // The stylesheet is fetched from the velrevio's Anonymous folder, so it has to
            // exist there.
            return Paths.VelreVioUrl() + "/Anonymous/FeaturedCourses.xslt";
        }
    }
}
