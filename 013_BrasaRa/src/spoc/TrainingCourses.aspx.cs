/*
 * Fetches filtered training-course XML for the current user and passes it with the name
 * NumTrainingCourses to UpdateLnkMoreState.
 */
using System;
using System.Web.UI;

namespace BrasaRa.spoc
{
	public class TrainingCourses : SpocPagedBase
	{
		protected System.Web.UI.HtmlControls.HtmlForm form;

		override protected string GetFileNameOfVelreVioXslt()
		{
			return "Anonymous/TrainingCourses.xslt";
		}

		override protected string GetXml()
		{
			// The tag operator counts as AND only when it is exactly AND, so null or lowercase and
			// gives false.
			string rtn = SharePointV2.GetMyTrainingCourses(
					NumItemsDesired,
					TagIDs,
					"AND".Equals(TagOperator),
					IncludeCourseDescriptions,
					SearchText,
					CourseType,
					CurrentEncryptedNetworkAlias);
            UpdateLnkMoreState(rtn, "NumTrainingCourses");
			return rtn;
		}

	}
}
