/*
 * Builds the course comments the learner app shows, as one comment or as a feed. The feed
 * constructor takes a flat list that holds both top-level comments and replies. It loads the
 * course titles in one query and each author only once. It then turns each top-level comment into
 * a child CourseCommentModel, whose ReplyCount is the number of comments in the same list that
 * name it as their parent. Replies are counted but never listed themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.Learner.Models
{
    /// <summary>A reference to the comment that a reply answers.</summary>
    public class CommentModel
    {
        public int ID;
    }

    /// <summary>
    /// The course comments as the learner app shows them: either one comment, or a feed of comments (the top-level
    /// comments of a course, or of the learner feeds) each with its number of replies.
    /// </summary>
    public class CourseCommentModel
    {
        public enum ViewType
        {
            CourseComments,
            CourseCommentApprovals,
            CourseUserComments,
            CourseUserCommentApprovals,
            LearnerFeed
        }

        public enum LoadFeedType
        {
            Public,
            My
        }

        public int ID;
        public bool Hidden;
        public int ReplyCount;
        public string UserName;
        public int UserID;
        public bool IsMine;
        public bool IsPublic;
        public string CommentText;
        public string CourseTitle;
        public string TimeAgo;
        public int CommentStatus;
        public CommentModel ParentComment;
        public string PictureUrl;

        public ViewType View;
        public LoadFeedType Feed;
        public List<CourseCommentModel> Comments;

        /// <summary>
        /// Builds a single comment from values already worked out; View, Feed and Comments keep
        /// their defaults, so Comments is null here.
        /// </summary>
        public CourseCommentModel(int id, bool hidden, int replyCount, string userName, int userId, bool isMine, bool isPublic, string commentText,
            string courseTitle, string timeAgo, int commentStatus, CommentModel parentComment, string pictureUrl)
        {
            ID = id;
            Hidden = hidden;
            ReplyCount = replyCount;
            UserName = userName;
            UserID = userId;
            IsMine = isMine;
            IsPublic = isPublic;
            CommentText = commentText;
            CourseTitle = courseTitle;
            TimeAgo = timeAgo;
            CommentStatus = commentStatus;
            ParentComment = parentComment;
            PictureUrl = pictureUrl;
        }

        /// <summary>
        /// The feed: for a course view, the top-level comments on that course commentator (id); for the learner feed,
        /// all the top-level comments given. Each shows how many of the given comments reply to it.
        /// </summary>
        public CourseCommentModel(int id, List<DataImportUserCourseCommentatorComment> comments, ViewType view, LoadFeedType feed = LoadFeedType.Public)
        {
            ID = id;
            View = view;
            Feed = feed;
            // Read once so that every child's IsMine is compared against the same user.
            int currentUserId = User.CurrentUserID;

            Dictionary<int, string> courseTitles;
            using (DataContext dc = Database.DataContext())
            {
                // Each comment's TrainingCourseCommentatorCommentID is matched against the
                // courses' TrainingCourseCommentatorID. Rows are grouped after ToList, in memory,
                // and when several courses share one commentator the first loaded title is used.
                // An empty comment list yields an empty dictionary.
                List<int> commentatorIds = comments.Select(c => c.TrainingCourseCommentatorCommentID).Distinct().ToList();
                courseTitles = dc.TrainingCourses.Where(tc => tc.TrainingCourseCommentatorID != null && commentatorIds.Contains(tc.TrainingCourseCommentatorID.Value))
                    .ToList()
                    .GroupBy(tc => tc.TrainingCourseCommentatorID.Value)
                    .ToDictionary(g => g.Key, g => g.First().Title);
            }

            // Caches authors so each user is fetched once per feed: three comments by one user
            // cost one GetByUserID call.
            var users = new Dictionary<int, User>();
            Func<int, User> userOf = userId =>
            {
                User u;
                if (!users.TryGetValue(userId, out u))
                {
                    u = User.GetByUserID(userId);
                    users[userId] = u;
                }
                return u;
            };

            IEnumerable<DataImportUserCourseCommentatorComment> topLevel = comments.Where(c => c.ParentCommentID == null);
            // Only LearnerFeed keeps every top-level comment; any other view keeps those whose
            // TrainingCourseCommentatorCommentID equals id.
            if (view != ViewType.LearnerFeed)
            {
                topLevel = topLevel.Where(c => c.TrainingCourseCommentatorCommentID == id);
            }

            Comments = topLevel.Select(c =>
            {
                User author = userOf(c.UserID);
                string title;
                // TryGetValue leaves title null when no course matched, and the constructor call
                // below turns that into "".
                courseTitles.TryGetValue(c.TrainingCourseCommentatorCommentID, out title);
                // ReplyCount counts only direct replies found in the given list: a reply to a
                // reply counts under its own parent, not under the top comment. IsMine needs both
                // the current user as author and status 2; IsPublic needs only status 2. A missing
                // CreateTime gives an empty TimeAgo.
                return new CourseCommentModel(
                    c.ID,
                    c.Hidden,
                    comments.Count(r => r.ParentCommentID == c.ID),
                    author.FullName,
                    c.UserID,
                    c.UserID == currentUserId && c.CommentStatus == 2,
                    c.CommentStatus == 2,
                    c.CommentText,
                    title ?? "",
                    c.CreateTime.HasValue ? c.CreateTime.Value.ToRelativeTime() : "",
                    c.CommentStatus,
                    null,
                    author.GetCurrentPictureURL());
            }).ToList();
        }
    }
}
