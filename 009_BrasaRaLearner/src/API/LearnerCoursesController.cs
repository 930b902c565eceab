/*
 * Builds the course catalog model from optional multi-value filters read from the query string
 * (course types, sponsors, tags, audiences, credits), plus search, sort, order and paging, with 40
 * items per page by default.
 */
using System.Collections.Generic;
using System.Web.Http;

using BrasaRa.Learner.Models;

namespace BrasaRa.Learner.API
	{
	public class LearnerCoursesController : _ApiControllerBase
		{
		[HttpGet]
		public LearnerCoursesModel Get(
			[FromUri]List<int> courseTypes = null,
			[FromUri]List<int> sponsors = null,
			[FromUri]List<int> tags = null,
			[FromUri]List<int> audiences = null,
			[FromUri]List<int> credits = null,
				string searchText = "",
				string sort = "",
				string order = "",
				int pageSize = 40,
				int page = 1)
			{
			return new LearnerCoursesModel(courseTypes, sponsors, tags, audiences, credits, searchText, sort, order, pageSize, page);
			}
		}
	}
