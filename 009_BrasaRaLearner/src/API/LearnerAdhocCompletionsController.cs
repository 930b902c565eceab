/*
 * Returns one page of ad hoc completion records for the signed-in user, filtered by search text
 * and sorted. The user ID always comes from the session, never from the request.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

using BrasaRa.DataObjects;

namespace BrasaRa.Learner.API
	{
	public class LearnerAdhocCompletionsController : _ApiControllerBase
		{
		public class LearnerCompletionsModel
			{
			public List<DataObjects.SharedModels.AdhocCompletion.Model> Completions;
			public bool MoreAvailable;
			public bool Working;
			}

		[HttpGet]
		public LearnerCompletionsModel Get(
			string searchText = "",
			string sort = "d",
			string order = "desc",
			bool approvals = true,
			int page = 1
			)
			{
			int userId = User.CurrentUserID;
			// Only Completions is filled; MoreAvailable and Working keep their default of false.
			return new LearnerCompletionsModel()
				{
				Completions = DataObjects.Completions.RetrieveAll("", searchText, sort, order, page, false, false, userId, approvals).ToList()
				};
			}
		}
	}
