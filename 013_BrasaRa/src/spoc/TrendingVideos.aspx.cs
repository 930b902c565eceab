/*
 * Fetches trending-video XML sized by NumItemsDesired for the current user; UpdateLnkMoreState
 * receives it with the name NumCourses.
 */
using System.Web.UI;

namespace BrasaRa.spoc
{
	public class TrendingVideos : SpocPagedBase
	{
		protected System.Web.UI.HtmlControls.HtmlForm form;

		override protected string GetFileNameOfVelreVioXslt()
		{
			return "Anonymous/TrendingVideos.xslt";
		}

		override protected string GetXml()
		{
			string rtn = SharePointV2.GetTrendingVideos(NumItemsDesired, CurrentEncryptedNetworkAlias);
            UpdateLnkMoreState(rtn, "NumCourses");
			return rtn;
		}
	}
}
