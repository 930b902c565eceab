using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Http;

using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Json;


namespace BrasaRa.Learner.API
	{
	/// <summary>
	/// Learner-side endpoints for a single ad hoc completion; every save stamps the record with the
	/// signed-in user.
	/// </summary>
	public class LearnerAdhocCompletionController : _ApiControllerBase
		{                     
		[HttpGet]
		public DataObjects.SharedModels.AdhocCompletion.Model Get(int id = 0, [FromUri] List<int> agencyIds = null, int planId = 0, bool approvalRequest = false)
			{
			// An id of 0 builds a new, unsaved record for the current user from the given agencies
			// and plan; any other id loads the stored record.
			DataObjects.SharedModels.AdhocCompletion.Model m = (id == 0)
				? DataObjects.SharedModels.AdhocCompletion.Create(User.CurrentUserID, agencyIds, planId, 0, approvalRequest)
				: DataObjects.SharedModels.AdhocCompletion.Get(id);

			foreach (var agency in m.RegulatoryAgenciesForEditing)
				{
				// An existing record's agencies are editable only when it has a learner and the
				// current user created it; a new record's agencies only while it has no creator.
				agency.EditPermission = ((m.UserId != null && id > 0 && m.UserIdCreatedBy == DataObjects.User.CurrentUserID) || (id == 0 && m.UserIdCreatedBy == null));
				}

			// Unlike the agency flag, this depends only on a learner being set.
			m.EditPermission = (m.UserId != null);
			return m;
			}

		[HttpPost]
		public void Save(DataObjects.SharedModels.AdhocCompletion.Model m)
			{
			// Make sure we stamp this with the current user
			AdhocCompletion a = new AdhocCompletion();
			User u = User.GetCurrentUser(true);
			// Learner identity always comes from the session, so any values the client sent for
			// these fields are overwritten.
			m.UserId = u.ID;
			m.LearnerFirstName = u.FirstName;
			m.LearnerLastName = u.LastName;

			if (m.Id > 0)
				{
				a.Retrieve(m.Id);
				// Saving is allowed when the current user created the record, or when it is
				// approved and belongs to them; anything else throws before Save.
				if (!(a.Approved && a.UserID == User.CurrentUserID) && a.UserIDCreatedBy != User.CurrentUserID)
					throw new Exception("You cannot save changes to this record because you did not create it.");
				}

			DataObjects.SharedModels.AdhocCompletion.Save(m);
			}

		// We break out saving with file upload as a separate API call because we need to parse the massive
		// form values IN THE CODE EXACTLY as it comes in.  Web API will do it's dumb best to try to parse
		// this, and there is no direct way to take the save comments and force it to an exact C# string or
		// binary // data and then deserialize / parse it with the JavascriptSerializer.  Said another way, you don't { save: Comments = m,  file: binary } tricks work with multipart form uploads.
		[HttpPost]
		public void SaveWithFileUpload()
			{
			DataObjects.Json.ApiUploadHelpers.UploadResponseMessage<int>(() =>
				{
				System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();
				// Parsed here with JavaScriptSerializer from the raw saveParams form field, read
				// through Unvalidated so ASP.NET request validation does not reject its content.
				DataObjects.SharedModels.AdhocCompletion.Model m = js.Deserialize<DataObjects.SharedModels.AdhocCompletion.Model>(HttpContext.Current.Request.Unvalidated["saveParams"]);
				User u = User.GetCurrentUser(true);
				m.UserId = u.ID;
				m.LearnerFirstName = u.FirstName;
				m.LearnerLastName = u.LastName;
				DataObjects.SharedModels.AdhocCompletion.Save(m);

				return 1;
				},
				true);
			}


		[HttpDelete]
		public void Delete(int id)
			{
			AdhocCompletion a = new AdhocCompletion();
			a.Retrieve(id);
			// Deletion is limited to the creator; approval does not widen it as it does in Save.
			if (a.UserIDCreatedBy != User.CurrentUserID)
				throw new Exception("You cannot save delete this record because you did not create it.");
			DataObjects.SharedModels.AdhocCompletion.Delete(id);
			}
		}
	}
