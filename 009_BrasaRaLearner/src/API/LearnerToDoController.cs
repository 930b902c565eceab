/*
 * Serves the learner's to-do list over GET: the full model, dropping an e-learning or learning
 * plan to-do, and pages of feedback to-dos for the signed-in user.
 */
using System.Web.Http;
using BrasaRa.Learner.Models;

namespace BrasaRa.Learner.API
	{
	public class LearnerToDoController : _ApiControllerBase
		{
		[HttpGet]
		public LearnerToDoModel Get()
			{
			return new LearnerToDoModel();
			}

		[HttpGet]
		public void DropELearning(int ssId = -1, int tccoId = -1)
			{
			LearnerToDoModel.DropELearning(ssId, tccoId);
			}

		[HttpGet]
		public void DeleteLearningPlanToDo(int id)
			{
			LearnerToDoModel.DeleteLearningPlanToDo(id);
			}

		[HttpGet]
		public LearnerToDoModel.FeedbackToDoCollection FeedbackToDos(int page = 1)
			{
			return LearnerToDoModel.GetFeedbackToDosCollection(User, page);
			}
		}
	}
