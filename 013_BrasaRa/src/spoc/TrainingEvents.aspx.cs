/*
 * Fetches future training-event XML for the current user, filtered by tags, search text, day
 * range, office locations and class options, for SpocPagedBase.
 */
using System;
using System.Web.UI;

namespace BrasaRa.spoc
{
	public class TrainingEvents : SpocPagedBase
	{
		protected System.Web.UI.HtmlControls.HtmlForm form;

		override protected string GetFileNameOfVelreVioXslt()
		{
			return "Anonymous/TrainingEvents.xslt";
		}

		override protected string GetXml()
		{
			// Only the exact string AND makes the tags combine with AND; any other operator, null
			// included, passes false.
			string rtn = SharePointV2.GetMyFutureTrainingEvents(NumItemsDesired, TagIDs, "AND".Equals(TagOperator), SearchText, NumberOfDays,
                                                                IncludeEventDescriptions, IncludeOnlineClasses, OfficeLocationIDs, IncludeFullClasses,
                                                                CurrentEncryptedNetworkAlias);
            UpdateLnkMoreState(rtn, "NumTrainingEvents");

			return rtn;
		}
	}
}
