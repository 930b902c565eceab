/*
 * Returns a LearnerExplorerModel built from the search text, which defaults to empty.
 */
using System;
using System.Web.Http;
using BrasaRa.Learner.Models;

namespace BrasaRa.Learner.API
	{
	public class LearnerExplorerController : _ApiControllerBase
		{
		[HttpGet]
		public LearnerExplorerModel Get(String searchText = "")
			{
			return new LearnerExplorerModel(searchText);
			}
		}
	}
