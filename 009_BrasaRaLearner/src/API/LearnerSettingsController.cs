/*
 * A GET returns LearnerSettingsModel.Get(), and a POST has the posted model save itself.
 */
using System.Web.Http;
using BrasaRa.Learner.Models;

namespace BrasaRa.Learner.API
	{
	public class LearnerSettingsController : _ApiControllerBase
		{
		[HttpGet]
		public LearnerSettingsModel Get()
			{
			return LearnerSettingsModel.Get();
			}

		[HttpPost]
		public void Save(LearnerSettingsModel model)
			{
			model.Save();
			}
		}
	}
