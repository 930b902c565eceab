/*
 * Builds the learner tag model for a tag id and optional search text.
 */
using System;
using System.Web.Http;
using BrasaRa.Learner.Models;

namespace BrasaRa.Learner.API
	{
	public class LearnerTagController : _ApiControllerBase
		{
		[HttpGet]
		public LearnerTagModel Get(int id, String searchText = "")
			{
			return new LearnerTagModel(id, searchText);
			}
		}
	}
