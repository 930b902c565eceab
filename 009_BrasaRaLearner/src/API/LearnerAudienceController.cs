/*
 * Builds the audience model for one ID, with search text and separate page sizes and page numbers
 * for courses and videos (40 items, page 1 by default).
 */
using BrasaRa.Learner.Models;
using System;
using System.Web.Http;


namespace BrasaRa.Learner.API
	{
	[CamelCasingOptOut]
	public class LearnerAudienceController : _ApiControllerBase
		{
		[HttpGet]
		public LearnerAudienceModel Get(
			int ID,
			String searchText = "",
			int coursesPageSize = 40,
			int videosPageSize = 40,
			int coursesPage = 1,
			int videosPage = 1)
			{
			return new LearnerAudienceModel(ID, searchText, coursesPageSize, videosPageSize, coursesPage, videosPage);
			}
		}
	}
