/*
 * Serves a fresh onboarding game model, saves posted settings through the model, and resets the
 * caller's own game, clearing the learner onboarding alert right after the reset.
 */
using System.Web.Http;
using BrasaRa.Learner.Models;

namespace BrasaRa.Learner.API
	{
	public class LearnerAdminOnboardingGameController : _ApiControllerBase
		{
		public LearnerAdminOnboardingGameModel Get()
			{
			return new LearnerAdminOnboardingGameModel();
			}

		[HttpPost]
		public void Save(LearnerAdminOnboardingGameModel model)
			{
			model.Save();
			}

        [HttpGet]
        public void ResetMyGame()
            {
            LearnerAdminOnboardingGameModel.ResetMyGame();
            LearnerOnboardingGameModel.ClearAlert();
            }
		}
	}
