/*
 * Thin GET endpoints for learner pages: list them, create one from a base page and return its ID,
 * set the active page, fetch a page's references before a delete, and delete it. Each passes
 * straight through to a static LearnerAdminPagesModel method.
 */
using System.Web.Http;
using BrasaRa.Learner.Models;

namespace BrasaRa.Learner.API
	{
	public class LearnerAdminPagesController : _ApiControllerBase
		{
		[HttpGet]
		public LearnerAdminPagesModel Get()
			{
			return new LearnerAdminPagesModel();
			}

		[HttpGet]
		public int CreatePage(int basePageId, string title, string description = "")
			{
			return LearnerAdminPagesModel.CreatePage(basePageId, title, description);
			}

		[HttpGet]
		public void SetActivePage(int pageId)
			{
			LearnerAdminPagesModel.SetActivePage(pageId);
			}

		[HttpGet]
		public object GetPageReferencesForDelete(int pageId)
			{
			return LearnerAdminPagesModel.GetPageReferencesForDelete(pageId);
			}

		[HttpGet]
		public void DeletePage(int pageId)
			{
			LearnerAdminPagesModel.DeletePage(pageId);
			}
		}
	}
