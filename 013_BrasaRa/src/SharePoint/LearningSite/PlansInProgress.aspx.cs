/*
 * Learning-site page that plugs into CustomBasePage by returning its hidden field, literal and
 * button controls, fetching plans-in-progress XML from the VelreVio web service and giving the
 * stylesheet URL.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Xsl;

using BrasaRa.VelnoLia.custom;
using BrasaRa.VelreVioWS;

namespace BrasaRa.SharePoint.LearningSite
{
    public class PlansInProgress : CustomBasePage
    {
	protected System.Web.UI.HtmlControls.HtmlForm form1;
	protected System.Web.UI.WebControls.Literal litTransformedXml;
	protected System.Web.UI.WebControls.Button lnkMoreButton;
	protected System.Web.UI.WebControls.HiddenField HdnNumItemsDesired;

	override protected HiddenField HiddenNumItemsDesired()
	{
	    return HdnNumItemsDesired;
	}

	override protected Literal LitTransformedXml()
	{
	    return litTransformedXml;
	}

        override protected Button LinkButtonMore()
	{
	    return lnkMoreButton;
	}

	override protected string GetXml(SharePointV2 velreVioWs)
	{
		// The request is sized by NumItemsDesired and keyed to the current user's encrypted
		// network alias.
		string rtn = velreVioWs.GetPlansInProgress(NumItemsDesired, CurrentUserEncryptedNetworkAlias());
            // The same XML, with the name NumPlans, goes to UpdateLnkMoreState before it is
            // returned.
            UpdateLnkMoreState(rtn, "NumPlans");
            return rtn;
	}

	/// <summary>
	/// The stylesheet is fetched by URL from the VelreVio root, so the site must expose it
	/// under Anonymous.
	/// </summary>
	override protected string GetXsltUrl()
	{
	    return BrasaRa.DataObjects.Paths.VelreVioUrl() +
		    "/Anonymous/PlansInProgress.xslt";
	}

   }
}
