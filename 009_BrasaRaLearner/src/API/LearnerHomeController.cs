/*
 * Web API actions for the learner home page, each passing straight to a static member or
 * constructor of LearnerHomeModel. Get builds a page by id, using -1 when none is given, and Save
 * stores an edited model. The three Restore actions return a page's default hero, settings or
 * widgets. The other GETs each feed one widget and take a page number that defaults to 1.
 */
using System;
using System.Collections.Generic;
using System.Web.Http;
using BrasaRa.DataObjects;
using BrasaRa.Learner.Models;

namespace BrasaRa.Learner.API
	{
	/// <summary>
	/// The learner home page (LearnerHomeModel): the page with its hero, widgets and styles, each widget's rows, and the
	/// edits of a page.
	/// </summary>
	public class LearnerHomeController : _ApiControllerBase
		{
		[HttpGet]
		public LearnerHomeModel Get(int id = -1)
			{
			return new LearnerHomeModel(id);
			}

		[HttpPost]
		public void Save(LearnerHomeModel m)
			{
			LearnerHomeModel.Save(m);
			}

		[HttpGet]
		public LearnerHomeModel DefaultPageLayout()
			{
			return LearnerHomeModel.GetDefaultPageLayout();
			}

		[HttpGet]
		public string RestoreHero(int pageId)
			{
			// The restored hero comes back as a bare string, not as part of a model.
			return LearnerHomeModel.RestoreHero(pageId);
			}

		[HttpGet]
		public LearnerHomeModel.LearnerHomePageSettings RestoreDefaultPageSettings(int pageId)
			{
			return LearnerHomeModel.RestoreDefaultPageSettings(pageId);
			}

		[HttpGet]
		public List<LearnerHomeModel.Widget> RestoreDefaultWidgets(int pageId)
			{
			return LearnerHomeModel.RestoreDefaultWidgets(pageId);
			}

		/// <summary>
		/// Widget actions return object, so each response shape is whatever its LearnerHomeModel
		/// method builds.
		/// </summary>
		[HttpGet]
		public object BestOnDemand(int page = 1) { return LearnerHomeModel.GetBestOnDemand(page); }

		[HttpGet]
		public object FeaturedPlans(int page = 1) { return LearnerHomeModel.GetFeaturedPlans(page); }

		/// <summary>
		/// The only widget action without a page number.
		/// </summary>
		[HttpGet]
		public object PlanProgress() { return LearnerHomeModel.GetPlanProgress(); }

		[HttpGet]
		public object CompletedPlanProgress(int page = 1) { return LearnerHomeModel.GetCompletedPlanProgress(page); }

		[HttpGet]
		public object DeadlinePlanProgress(int page = 1) { return LearnerHomeModel.GetDeadlinePlanProgress(page); }

		[HttpGet]
		public object FeaturedOnDemand(int page = 1) { return LearnerHomeModel.GetFeaturedOnDemand(page); }

		[HttpGet]
		public object CurrentEvents(int page = 1) { return LearnerHomeModel.GetCurrentEvents(page); }

		[HttpGet]
		public object FeaturedEvents(int page = 1) { return LearnerHomeModel.GetFeaturedEvents(page); }

		[HttpGet]
		public object LearningActivity(int page = 1) { return LearnerHomeModel.GetLearningActivity(page); }

		[HttpGet]
		public object TeachingActivity(int page = 1) { return LearnerHomeModel.GetTeachingActivity(page); }

		[HttpGet]
		public object NewCourses(int page = 1) { return LearnerHomeModel.GetNewCourses(page); }

		[HttpGet]
		public object NewOnDemand(int page = 1) { return LearnerHomeModel.GetNewOnDemand(page); }

		[HttpGet]
		public object TrendingOnDemand(int page = 1) { return LearnerHomeModel.GetTrendingOnDemand(page); }

		}
	}
