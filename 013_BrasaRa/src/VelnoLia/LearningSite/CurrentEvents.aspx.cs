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

    public partial class CurrentEvents : custom.CustomBasePage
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
            // "NumEvents" is passed with retVal to UpdateLnkMoreState. It has to match the count
            // name that GetCurrentEvents writes into its XML.
            var retVal = velreVioWs.GetCurrentEvents(NumItemsDesired, CurrentUserEncryptedNetworkAlias());
            UpdateLnkMoreState(retVal, "NumEvents");
            return retVal;
        }

        protected override string GetXsltUrl()
        {
            // The file name must match an XSLT published under the velrevio's Anonymous
            // folder.
            return Paths.VelreVioUrl() + "/Anonymous/CurrentEvents.xslt";
        }
    }
}
