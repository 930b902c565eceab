/*
 * Manages the learner's subscriptions. A GET returns the model, and three further GETs take an id
 * to unsubscribe from a course or learning plan, or to subscribe to a plan, returning nothing.
 */
using System.Web.Http;
using BrasaRa.Learner.Models;

namespace BrasaRa.Learner.API
	{
	public class LearnerSubscriptionsController : _ApiControllerBase
		{
		[HttpGet]
		public LearnerSubscriptionsModel Get()
			{
			return new LearnerSubscriptionsModel();
			}

		[HttpGet]
		public void CourseUnsubscribe(int id)
			{
			LearnerSubscriptionsModel.CourseUnsubscribe(id);
			}

		[HttpGet]
		public void LearningPlanUnsubscribe(int id)
			{
			LearnerSubscriptionsModel.LearningPlanUnsubscribe(id);
			}

		[HttpGet]
		public void LearningPlanSubscribe(int id)
			{
			LearnerSubscriptionsModel.LearningPlanSubscribe(id);
			}
		}
	}
