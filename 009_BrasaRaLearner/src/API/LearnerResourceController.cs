/*
 * Returns the LearnerResourceModel built from the given id, with no other input.
 */
using System.Web.Http;
using BrasaRa.Learner.Models;

namespace BrasaRa.Learner.API
	{
	public class LearnerResourceController : _ApiControllerBase
		{
		[HttpGet]
		public LearnerResourceModel Get(int id)
			{
			return new LearnerResourceModel(id);
			}
		}
	}
