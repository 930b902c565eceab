using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

using BrasaRa.DataObjects.Json;
using BrasaRa.Learner.Models;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;


namespace BrasaRa.Learner.API
	{
	// This controller is all new with the goal of moving the follow old code to this place:
	// OnDemandCourse.ascx and OnDemandCourse.ascx.cs
	// This new API also gets feeds
	public class LearnerCourseCommentatorController : _ApiControllerBase
	{
		/// <summary>
		/// This is an API end point that gets the PUBLIC feed of course comments out of the database and packages it in a nice easy to read format for the client
		/// to use.
		/// </summary>
		/// <param name="id"></param>
		/// <returns>replies</returns>
		[HttpGet]
		public CourseCommentModel GetPublicComments(int id)
			{
			// This is where we get the public feed of comments
			var dataManager = Database.DataContext();
			// Approved comments only (status 2, the value ApproveComment writes), newest first;
			// the query does not filter on id, which is passed to CourseCommentModel with the
			// whole list.
			var qry = (from c in dataManager.DataImportUserCourseCommentatorComments
					   orderby c.CreateTime descending
					   where c.CommentStatus == 2
					   select c);
			List<DataObjects.Entities.DataImportUserCourseCommentatorComment> comments = qry.ToList();
			return new CourseCommentModel(id, comments, CourseCommentModel.ViewType.CourseComments);
			}

		[HttpGet]
		public CourseCommentModel GetFeedComments(DataObjects.SharedModels.Enums.LearnerCommentFeed id)
			{
			// This is where we get the public feed of comments
			var dataManager = Database.DataContext();
			var qry = (from c in dataManager.DataImportUserCourseCommentatorComments
					   orderby c.CreateTime descending
					   where c.CommentStatus == 2
					   select c);
			List<DataObjects.Entities.DataImportUserCourseCommentatorComment> comments = qry.ToList();
			// The feed enum is cast to int because the model constructor takes an int id.
			return new CourseCommentModel((int)id, comments, CourseCommentModel.ViewType.LearnerFeed, CourseCommentModel.LoadFeedType.Public);
			}

		[HttpGet]
		public CourseCommentModel GetFeedMyComments(DataObjects.SharedModels.Enums.LearnerCommentFeed id)
			{
			User u = User.GetCurrentUser(true);
			// This is where we get the my feed of comments
			var dataManager = Database.DataContext();
			// Same as the public feed, narrowed to the current user's own approved comments.
			var qry = (from c in dataManager.DataImportUserCourseCommentatorComments
					   orderby c.CreateTime descending
					   where c.CommentStatus == 2 && c.UserID == DataObjects.User.CurrentUserID
					   select c);
			List<DataObjects.Entities.DataImportUserCourseCommentatorComment> comments = qry.ToList();
			return new CourseCommentModel((int)id, comments, CourseCommentModel.ViewType.LearnerFeed, CourseCommentModel.LoadFeedType.My);
			}

		/// <summary>
		/// This is an API end point that gets the UNAPPROVED feed of course comments out of the database and packages it in a nice easy to read format for the client
		/// to use.
		/// </summary>
		/// <param name="id"></param>
		/// <returns>replies</returns>
		[HttpGet]
		public CourseCommentModel GetUnapprovedComments(int id)
			{
			// This is where we get the unapproved feed of comments
			var dataManager = Database.DataContext();
			// Status 1 is the pending state read by every unapproved endpoint here; newest first.
			var qry = (from c in dataManager.DataImportUserCourseCommentatorComments
					   orderby c.CreateTime descending
					   where c.CommentStatus == 1
					   select c);
			List<DataObjects.Entities.DataImportUserCourseCommentatorComment> comments = qry.ToList();
			return new CourseCommentModel(id, comments, CourseCommentModel.ViewType.CourseCommentApprovals);
			}

		/// <summary>
		/// This is an API end point that gets the My Feed of course comments out of the database and packages it in a nice easy to read format for the client
		/// to use.
		/// </summary>
		/// <param name="id"></param>
		/// <returns>replies</returns>
		[HttpGet]
		public CourseCommentModel GetMyComments(int id)
		{
			// This is where we get the comments of a user i.e. my feed of comments
			var dataManager = Database.DataContext();
			// Only the current user's approved comments.
			var qry = (from c in dataManager.DataImportUserCourseCommentatorComments
					   orderby c.CreateTime descending
					   where c.UserID == User.CurrentUserID && c.CommentStatus == 2
					   select c);
			List<DataObjects.Entities.DataImportUserCourseCommentatorComment> comments = qry.ToList();
			return new CourseCommentModel(id, comments, CourseCommentModel.ViewType.CourseUserComments);
		}

		/// <summary>
		/// This is an API end point that gets the PENDING COMMENTS feed of course comments out of the database and packages it in a nice easy to read format for the client
		/// to use.
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		[HttpGet]
		public CourseCommentModel GetUnapprovedUserComments(int id)
		{
			// This is where we get the pending comments of a user
			var dataManager = Database.DataContext();
			// Only the current user's comments that are still pending approval.
			var qry = (from c in dataManager.DataImportUserCourseCommentatorComments
					   orderby c.CreateTime descending
					   where c.UserID == User.CurrentUserID && c.CommentStatus == 1
					   select c);
			List<DataObjects.Entities.DataImportUserCourseCommentatorComment> comments = qry.ToList();
			return new CourseCommentModel(id, comments, CourseCommentModel.ViewType.CourseUserCommentApprovals);
		}

		/// <summary>
		/// This is an API end point that gets the Next Five Public Comments
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		[HttpGet]
		public CourseCommentModel GetNextFiveComments(int id)
		{
			var dataManager = Database.DataContext();

			// Here id is the commentator item (TrainingCourseCommentatorCommentID), not a comment
			// id; the newest approved comment on that item becomes the anchor.
			var qry = (from c in dataManager.DataImportUserCourseCommentatorComments
					   orderby c.CreateTime descending
					   where c.CommentStatus == 2 && c.TrainingCourseCommentatorCommentID == id
					   select c);
			DataObjects.Entities.DataImportUserCourseCommentatorComment base_comment_to_load_after = qry.FirstOrDefault();
			// When the item has no approved comment, the result is an empty list, not an error.
			if (base_comment_to_load_after == null)
				return new CourseCommentModel(id, new List<DataObjects.Entities.DataImportUserCourseCommentatorComment>(), CourseCommentModel.ViewType.CourseComments);
			// Returns up to five comments strictly older than the anchor. For example, with
			// comments at times 9, 8, 7, 6, 5, 4 and 3, the anchor is 9 and the result runs from 8
			// down to 4; a comment with exactly the anchor's CreateTime is left out.
			var qry2 = (from c in dataManager.DataImportUserCourseCommentatorComments
					   orderby c.CreateTime descending
					   where c.CommentStatus == 2 && c.TrainingCourseCommentatorCommentID == id && c.CreateTime < base_comment_to_load_after.CreateTime
					   select c).Take(5);
			List<DataObjects.Entities.DataImportUserCourseCommentatorComment> comments = qry2.ToList();
			List<CourseCommentModel> cmts = new List<CourseCommentModel>();
			foreach (var c in comments)
				{
				if (c.ParentCommentID == null) // only the parent comments
					{
					CourseCommentModel a = Convert(c);
					cmts.Add(a);
					}
				}
			return new CourseCommentModel(id, comments, CourseCommentModel.ViewType.CourseComments);
		}

		/// <summary>
		/// Next 5 pending comments
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		[HttpGet]
		public CourseCommentModel GetNextFiveUnapprovedComments(int id)
		{
			var dataManager = Database.DataContext();

			// Same cursor scheme as GetNextFiveComments, applied to pending (status 1) comments.
			var qry = (from c in dataManager.DataImportUserCourseCommentatorComments
					   orderby c.CreateTime descending
					   where c.CommentStatus == 1 && c.TrainingCourseCommentatorCommentID == id
					   select c);
			DataObjects.Entities.DataImportUserCourseCommentatorComment base_comment_to_load_after = qry.FirstOrDefault();
			if (base_comment_to_load_after == null)
				return new CourseCommentModel(id, new List<DataObjects.Entities.DataImportUserCourseCommentatorComment>(), CourseCommentModel.ViewType.CourseCommentApprovals);
			var qry2 = (from c in dataManager.DataImportUserCourseCommentatorComments
						orderby c.CreateTime descending
						where c.CommentStatus == 1 && c.TrainingCourseCommentatorCommentID == id && c.CreateTime < base_comment_to_load_after.CreateTime
						select c).Take(5);
			List<DataObjects.Entities.DataImportUserCourseCommentatorComment> comments = qry2.ToList();
			List<CourseCommentModel> cmts = new List<CourseCommentModel>();
			foreach (var c in comments)
			{
				if (c.ParentCommentID == null) // only the parent comments
				{
					CourseCommentModel a = Convert(c);
					cmts.Add(a);
				}
			}
			return new CourseCommentModel(id, comments, CourseCommentModel.ViewType.CourseCommentApprovals);
		}



		/// <summary>
		/// This is an API end point that gets the replies to a comment given the ID of the parent comment out of the database 
		/// and packages it in a nice easy to read format for the client
		/// to use.
		/// </summary>
		/// <param name="id"></param>
		/// <returns>replies</returns>
		[HttpGet]
		public List<CourseCommentModel> GetCommentReplies(int id)
			{
			var dataManager = Database.DataContext();

			//2: only select approved comments
			var qry = (from c in dataManager.DataImportUserCourseCommentatorComments
					   where c.ParentCommentID == id && c.CommentStatus == 2
					   select c).OrderBy(m => m.CreateTime);

			// Replies come oldest first, unlike the feeds, which are newest first.
			List<DataObjects.Entities.DataImportUserCourseCommentatorComment> replies = qry.ToList();
			List<CourseCommentModel> cmts = new List<CourseCommentModel>();
			// convert each comment to a CourseCommentModel
			foreach (var c in replies)
				{
				CourseCommentModel a = Convert(c);
				cmts.Add(a);
				}
			return cmts;
			}

		/// <summary>
		/// This is an API end point that posts a comment to a course given the ID of the parent COURSE EVALUATION THAT IS POSTED AGAINST
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		[HttpPost]
		public void PostComment(DataObjects.SharedModels.Model.ParamModel model)
			{
			var dataManager = Database.DataContext();
			// The course is looked up only to address the notifications; FirstOrDefault yields
			// null when no course uses this commentator id.
			var qry = (from c in dataManager.TrainingCourses
					   where c.TrainingCourseCommentatorID == model.ID
					   select c).FirstOrDefault();
			DataObjects.Entities.TrainingCourse cs = qry;
			DataObjects.Entities.DataImportUserCourseCommentatorComment cmt = new DataImportUserCourseCommentatorComment();
			// The author's full name is stored inside CommentText after a <br/>, so the saved text
			// already carries the name.
			cmt.CommentText = model.Comment + "<br/>" + User.CurrentUser.FullName;
			cmt.ParentCommentID = null; // posting a comment from here = only comments at this level
			cmt.TrainingCourseCommentatorCommentID = model.ID; // the concept here is we're posting a comment in reply to some other comment or eval here's the id of the item to grab.
			cmt.UserID = User.CurrentUserID;
			cmt.CommentStatus = (int)BrasaRa.DataObjects.SharedModels.Enums.UserCourseCommentatorCommentStatus.Pending; // pending as default... must be APPROVED into the system
			// Stored in UTC; Convert turns it into relative text for display.
			cmt.CreateTime = DateTime.UtcNow;
			dataManager.DataImportUserCourseCommentatorComments.InsertOnSubmit(cmt);
			// Notifications go out only after the insert is submitted; if SubmitChanges throws,
			// none are sent.
			dataManager.SubmitChanges();
			new DataObjects.TrainingCourses().SendUnapprovedCommentNotifications(cmt, cs, BrasaRa.DataObjects.SharedModels.Enums.CoachedNotificationType.Post);
			}

		/// <summary>
		/// This is an API end point that posts a reply to a comment to a course given the ID of the parent COURSE EVALUATION THAT IS POSTED AGAINST
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		[HttpPost]
		public void PostReply(DataObjects.SharedModels.Model.ParamModel model)
			{
			var dataManager = Database.DataContext();

			var qry = (from c in dataManager.TrainingCourses
					   where c.TrainingCourseCommentatorID == model.CourseCommentatorId
					   select c).FirstOrDefault();


			var qry2 = (from c in dataManager.DataImportUserCourseCommentatorComments
						where c.ID == model.ID
						select c).FirstOrDefault();
			DataImportUserCourseCommentatorComment cmtOriginal = qry2;

			DataObjects.Entities.TrainingCourse cs = qry;

			DataObjects.Entities.DataImportUserCourseCommentatorComment cmt = new DataImportUserCourseCommentatorComment();
			cmt.CommentText = model.Comment + "<br/>" + User.CurrentUser.FullName;
			// if it has no ID .. it's not a child comment
			cmt.ParentCommentID = model.ID;
			// The reply is attached to the commentator item taken from the request.
			cmt.TrainingCourseCommentatorCommentID = model.CourseCommentatorId;
			cmt.UserID = User.CurrentUserID;

			// A reply inherits its parent comment's Token; model.ID must name an existing comment,
			// otherwise reading Token throws.
			cmt.Token = cmtOriginal.Token;
			var retreiveUserTokenQry = (from c in dataManager.DataImportUserCourseCommentatorComments
										where c.ID == model.ID
										select c).FirstOrDefault();
			cmt.Token = retreiveUserTokenQry.Token;

			cmt.CommentStatus = (int)BrasaRa.DataObjects.SharedModels.Enums.UserCourseCommentatorCommentStatus.Pending; // pending as default... must be APPROVED into the system
			cmt.CreateTime = DateTime.UtcNow;
			dataManager.DataImportUserCourseCommentatorComments.InsertOnSubmit(cmt);
			dataManager.SubmitChanges();
			new DataObjects.TrainingCourses().SendUnapprovedCommentNotifications(cmt, cs, BrasaRa.DataObjects.SharedModels.Enums.CoachedNotificationType.Post);
			}

		/// <summary>
		/// This is an API end point that disapproves a comment object in the database so it's NO LONGER VISIBLE
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		[HttpPost]
		public void DisapproveComment(DataObjects.SharedModels.Model.ParamModel model)
			{
			var dataManager = Database.DataContext();
			var qry = (from c in dataManager.DataImportUserCourseCommentatorComments
					   where c.ID == model.ID
					   select c);
			// An unknown id leaves cmt null, so the status assignment throws and nothing is saved
			// or sent.
			DataObjects.Entities.DataImportUserCourseCommentatorComment cmt = qry.FirstOrDefault();

			// mark the status as DISAPPROVED
			cmt.CommentStatus = (int)BrasaRa.DataObjects.SharedModels.Enums.UserCourseCommentatorCommentStatus.Disapproved;

			dataManager.SubmitChanges();
			new DataObjects.TrainingCourses().SendDisapproveCommentNotifications(cmt);
			}

		/// <summary>
		/// This is an API end point that disapprove the whole user - set CommentAbility to -2
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		[HttpPost]
		public void DisapproveUserNotifications(DataObjects.SharedModels.Model.ParamModel model)
			{
			var dataManager = Database.DataContext();

			// This acts on the comment's author, not on the comment: -2 is written to the author's
			// user row, and the comment's status is left unchanged.
			var qry = (from c1 in dataManager.DataImportUserCourseCommentatorComments
					   where c1.ID == model.ID
					   select c1);
			DataObjects.Entities.DataImportUserCourseCommentatorComment c = qry.FirstOrDefault();


			var qry2 = (from c2 in dataManager.DataImportUsers
						where c2.ID == c.UserID
						select c2);
			DataObjects.Entities.DataImportUser cmt = qry2.FirstOrDefault();

			// mark the status as "-2" or DISAPPPROVED
			cmt.CommentAbility = -2;

			dataManager.SubmitChanges();
			}

		/// <summary>
		/// This is an API end point that approves a comment object in the database so it's NOW VISIBLE on their feeds
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		[HttpPost]
		public void ApproveComment(DataObjects.SharedModels.Model.ParamModel model)
			{
			var dataManager = Database.DataContext();
			var queryApprove = (from c in dataManager.DataImportUserCourseCommentatorComments
					   where c.ID == model.ID
					   select c);
			DataObjects.Entities.DataImportUserCourseCommentatorComment cmt = queryApprove.FirstOrDefault();
			// mark the status as "2" or APPROVED			
			cmt.CommentStatus = (int)BrasaRa.DataObjects.SharedModels.Enums.UserCourseCommentatorCommentStatus.Approved;
			// The approval is saved before the course lookup and notifications, so it stands even
			// if notifying fails.
			dataManager.SubmitChanges();
			// The course is found through the comment's commentator item id.
			var queryCourseCommentator = (from c in dataManager.TrainingCourses
										  where c.TrainingCourseCommentatorID == cmt.TrainingCourseCommentatorCommentID
										  select c);
			//send active coach notifications
			DataObjects.Entities.TrainingCourse dataCourse = queryCourseCommentator.FirstOrDefault();
			new DataObjects.TrainingCourses().SendApprovedCommentNotifications(cmt, dataCourse);
			}

		/// <summary>
		/// This is an API end point that approve the whole user - marks CommentAbility to 1
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		[HttpPost]
		public void ApproveUserNotifications(DataObjects.SharedModels.Model.ParamModel model)
			{
			var dataManager = Database.DataContext();

			// Mirror of DisapproveUserNotifications: it finds the author through the comment and
			// sets CommentAbility to 1, without approving the comment itself.
			var qry = (from c1 in dataManager.DataImportUserCourseCommentatorComments
					   where c1.ID == model.ID
					   select c1);
			DataObjects.Entities.DataImportUserCourseCommentatorComment c = qry.FirstOrDefault();


			var qry2 = (from c2 in dataManager.DataImportUsers
						where c2.ID == c.UserID
						select c2);
			DataObjects.Entities.DataImportUser cmt = qry2.FirstOrDefault();

			// mark the ability as "1" or APPROVED
			cmt.CommentAbility = 1;

			dataManager.SubmitChanges();
			}

		/// <summary>
		/// API Controller that deletes a comment by the idea of the comment that is passed to it
		/// </summary>
		[HttpPost]
		public void DeleteComment(DataObjects.SharedModels.Model.ParamModel model)
			{
			var dataManager = Database.DataContext();
			var qry = (from c in dataManager.DataImportUserCourseCommentatorComments
					   where c.ID == model.ID
					   select c);
			DataObjects.Entities.DataImportUserCourseCommentatorComment cmt = qry.FirstOrDefault();
			// mark the status as DELETED
			cmt.CommentStatus = (int)BrasaRa.DataObjects.SharedModels.Enums.UserCourseCommentatorCommentStatus.Deleted;
			dataManager.SubmitChanges();
			}

		/// <summary>
		/// Lets me convert from the "entity" class to a "model" class so that the client gets exactly what it needs
		/// and no embarassing or unneeded information.
		/// </summary>
		/// <param name="a"></param>
		/// <returns></returns>
		CourseCommentModel Convert(DataImportUserCourseCommentatorComment a)
			{
			// save the model in "my" feed approved
			bool a_is_mine = ((a.UserID == User.CurrentUserID) && (a.CommentStatus == 2));
			// save this in public approved
			bool a_is_public = (a.CommentStatus == 2);
			// Each call looks up the author by UserID up to three times. A valid picture maps to
			// /UserPictures/, plus Demo\ on non-production sites, then the user id, .png, and an x
			// query holding the picture's expiry time with spaces removed, so the URL changes
			// whenever the expiry does. For example, user 42 on a non-production site gets
			// /UserPictures/Demo\42.png?x=…; users without a valid picture get the default image.
			// CreateTime must not be null.
			return new CourseCommentModel(
				a.ID,
				a.Hidden,
				-1,
                DataObjects.User.GetByUserID(a.UserID).FullName,
                a.UserID,
				a_is_mine,
				a_is_public,
				a.CommentText,
				"",
				a.CreateTime.Value.ToRelativeTime(),
				a.CommentStatus,
				a.ParentCommentID == null ? null : new CommentModel() { ID = a.ParentCommentID.Value },
				((DataObjects.User.GetByUserID(a.UserID).ProfilePicValid)) ? @"/UserPictures/" + ((BrasaRa.DataObjects.Database.IsProductionSite) ? @"" : @"Demo\") + a.UserID + ".png"+"?"+"x="+User.GetByUserID(a.UserID).ProfilePicExpireDateTime.ToString().Replace(" ", "") : @"/UserpictureDefault.jpg");
			}


		}
	}
