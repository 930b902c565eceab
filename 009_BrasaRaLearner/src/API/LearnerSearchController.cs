/*
 * One GET per search list, each returning that list from LearnerSearchModel. Events is handed the
 * whole User, while audiences, tags, sponsors, plans and credits get User.ID. Courses, video
 * courses, files, links, video resources and documents take no argument.
 */
using System.Collections.Generic;
using System.Web.Http;
using BrasaRa.Learner.Models;

namespace BrasaRa.Learner.API
	{
	/// <summary>
	/// The learner search's data (LearnerSearchModel): one list per kind, each item with its value and search tokens.
	/// </summary>
	public class LearnerSearchController : _ApiControllerBase
		{
		[HttpGet]
		public List<LearnerSearchModel.EventDatum> Events() { return LearnerSearchModel.Events(User); }

		[HttpGet]
		public List<LearnerSearchModel.CourseDatum> Courses() { return LearnerSearchModel.Courses(); }

		[HttpGet]
		public List<LearnerSearchModel.VideoCourseDatum> VideoCourses() { return LearnerSearchModel.VideoCourses(); }

		[HttpGet]
		public List<LearnerSearchModel.FileDatum> Files() { return LearnerSearchModel.Files(); }

		[HttpGet]
		public List<LearnerSearchModel.LinkDatum> Links() { return LearnerSearchModel.Links(); }

		/// <summary>
		/// The per-user lists from here through Credits are called with the id alone.
		/// </summary>
		[HttpGet]
		public List<LearnerSearchModel.AudienceDatum> Audiences() { return LearnerSearchModel.Audiences(User.ID); }

		[HttpGet]
		public List<LearnerSearchModel.TagDatum> Tags() { return LearnerSearchModel.Tags(User.ID); }

		[HttpGet]
		public List<LearnerSearchModel.SponsorDatum> Sponsors() { return LearnerSearchModel.Sponsors(User.ID); }

		[HttpGet]
		public List<LearnerSearchModel.PlanDatum> Plans() { return LearnerSearchModel.Plans(User.ID); }

		[HttpGet]
		public List<LearnerSearchModel.CreditDatum> Credits() { return LearnerSearchModel.Credits(User.ID); }

		[HttpGet]
		public List<LearnerSearchModel.VideoDatum> VideoResources() { return LearnerSearchModel.VideoResources(); }

		[HttpGet]
		public List<LearnerSearchModel.DocumentDatum> Documents() { return LearnerSearchModel.Documents(); }
		}
	}
