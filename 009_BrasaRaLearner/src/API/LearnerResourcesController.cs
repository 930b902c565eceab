/*
 * Pages the learner's resources, with page defaulting to 1 and pageSize to 40. The filter id
 * lists, search text, sort, order and resource type go to LearnerResourcesModel as bound, so an
 * absent list arrives null.
 */
using System.Collections.Generic;
using System.Web.Http;
using BrasaRa.Learner.Models;

namespace BrasaRa.Learner.API
	{
	public class LearnerResourcesController : _ApiControllerBase
		{
		[HttpGet]
		public LearnerResourcesModel Get(
			[FromUri]List<int> sponsors = null,
			[FromUri]List<int> tags = null,
			[FromUri]List<int> audiences = null,
				string searchText = "",
				string sort = "",
				string order = "",
				string rType = "",
				int page = 1,
				int pageSize = 40)
			{
			return new LearnerResourcesModel(sponsors, tags, audiences, searchText, sort, order, rType, page, pageSize);
			}
		}
	}
