/*
 * Returns one sponsor's page with courses and videos paged separately, 40 per page and page 1 by
 * default. CamelCasingOptOut is applied to this controller.
 */
using System;
using System.Web.Http;
using BrasaRa.Learner.Models;

namespace BrasaRa.Learner.API
	{
	[CamelCasingOptOut]
	public class LearnerSponsorController : _ApiControllerBase
		{
		[HttpGet]
		public LearnerSponsorModel Get(
			int ID,
			String searchText = "",
			int coursesPageSize = 40,
			int videosPageSize = 40,
			int coursesPage = 1,
			int videosPage = 1)
			{
			return new LearnerSponsorModel(ID, searchText, coursesPageSize, videosPageSize, coursesPage, videosPage);
			}
		}
	}
