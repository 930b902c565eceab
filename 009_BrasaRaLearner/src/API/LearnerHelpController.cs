/*
 * Help-page lookups: three GETs search learning plans, calendar events or training courses, capped
 * by recordLimit (default 10). A POST passes a LearnerHelpModel to its static Save.
 */
using System;
using System.Collections;
using System.Web.Http;
using BrasaRa.Learner.Models;

namespace BrasaRa.Learner.API
	{
	public class LearnerHelpController : _ApiControllerBase
		{
		[HttpGet]
		public IEnumerable GetLearningPlans(String search = "", int recordLimit = 10)
			{
			// A query can still bind null for search, so ?? turns it into an empty search.
			return LearnerHelpModel.GetLearningPlans(search ?? "", recordLimit);
			}

		[HttpGet]
		public IEnumerable GetCalendarEvents(String search = "", int recordLimit = 10)
			{
			return LearnerHelpModel.GetCalendarEvents(search ?? "", recordLimit);
			}

		[HttpGet]
		public IEnumerable GetTrainingCourses(String search = "", int recordLimit = 10)
			{
			return LearnerHelpModel.GetTrainingCourses(search ?? "", recordLimit);
			}

		[HttpPost]
		public void Save(LearnerHelpModel m)
			{
			LearnerHelpModel.Save(m);
			}
		}
	}
