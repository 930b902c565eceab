/*
 * Fetches training-resource XML for the current user, with switches for each resource kind and for
 * course titles, then hands the result and NumTrainingResources to UpdateLnkMoreState.
 */
using System;
using System.Web.UI;

namespace BrasaRa.spoc
{
	public class TrainingResources : SpocPagedBase
	{
		protected System.Web.UI.HtmlControls.HtmlForm form;

		override protected string GetFileNameOfVelreVioXslt()
		{
			return "Anonymous/TrainingResources.xslt";
		}

		override protected string GetXml()
		{
			// The match on AND is case-sensitive, so and gives false.
			string rtn = SharePointV2.GetMyTrainingResourcesV2(
					NumItemsDesired,
					TagIDs, 
					"AND".Equals(TagOperator), 
					SearchText, 
					IncludeCourseTitles,
					IncludeCoursesWithoutResources,
					IncludeELearningResources, 
					IncludeFileResources, 
					IncludeLinkResources,	
					CurrentEncryptedNetworkAlias);
            UpdateLnkMoreState(rtn, "NumTrainingResources");
			return rtn;
		}
	}
}
