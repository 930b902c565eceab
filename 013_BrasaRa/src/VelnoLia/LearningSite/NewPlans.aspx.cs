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

    public partial class NewPlans : custom.CustomBasePage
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
            // Plan pages use "NumPlans" as the key. It must match the count name in the XML from
            // GetNewPlans for the More button state to follow it.
            string retVal = velreVioWs.GetNewPlans(NumItemsDesired, CurrentUserEncryptedNetworkAlias());
            UpdateLnkMoreState(retVal, "NumPlans");
            return retVal;
        }

        protected override string GetXsltUrl()
        {
            // The file name must match an XSLT published under the velrevio's Anonymous
            // folder.
            return Paths.VelreVioUrl() + "/Anonymous/NewPlans.xslt";
        }
    }
}
