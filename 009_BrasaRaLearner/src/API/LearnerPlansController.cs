/*
 * Lists learning plans filtered by sponsor, tag and audience ids, search text and status. Any id
 * list missing from the query becomes an empty list before the model is built.
 */
using System.Collections.Generic;
using System.Web.Http;
using BrasaRa.Learner.Models;

namespace BrasaRa.Learner.API
	{
	public class LearnerPlansController : _ApiControllerBase
		{
		[HttpGet]
		public LearnerPlansModel Get(
			[FromUri]List<int> sponsors = null,
			[FromUri]List<int> tags = null,
			[FromUri]List<int> audiences = null,
			string searchText = "",
			int status = 0)
			{
			return new LearnerPlansModel(sponsors ?? new List<int>(), tags ?? new List<int>(), audiences ?? new List<int>(), searchText, status);
			}
		}
	}
