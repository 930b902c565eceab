/*
 * Returns the LearnerRegulatorModel that the constructor builds for the given id.
 */
using System.Web.Http;
using BrasaRa.Learner.Models;

namespace BrasaRa.Learner.API
	{
	public class LearnerRegulatorController : _ApiControllerBase
		{
		[HttpGet]
		public LearnerRegulatorModel Get(int id)
			{
			return new LearnerRegulatorModel(id);
			}
		}
	}
