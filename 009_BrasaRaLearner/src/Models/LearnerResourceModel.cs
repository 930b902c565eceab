/*
 * Builds a learner-facing snapshot of one resource for the current user. The constructor loads the
 * resource by id and copies its data into public fields, with dates as strings. It also works out
 * the inline, attachment and like flags, and the courses this user may see. It records a view when
 * the content is shown directly. Tags, Audiences and Sponsors are not stored: each read runs a
 * fresh query keyed on ID, so they give meaningful results only after the constructor has set ID.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using Resource= BrasaRa.DataObjects.Resource;
using Reference = BrasaRa.DataObjects.Resource.Reference;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Web;
using BrasaRa.DataObjects.Extensions;
using BrasaRa.DataObjects.Storage;

namespace BrasaRa.Learner.Models
{
    public partial class LearnerResourceModel
    {
        public int ID;
        public string DisplayName;
        public string Guid;
        public string ResourceType;
        public string DateUpdated;
        public string DateUploaded;
        public string ExternalContentUrl;
        public int LikeCount;
        public int CommentCount;
        public int ViewCount;
        public string Description;
        public string DescriptionFormattedAsHtml;
        public bool IsVisibleInLearningSite;
        public bool IsActive;
        public string ExpirationDate;
        public string ViewURL;
        public bool IsLiked;
        public bool HasAttachment;
        public bool IsInline;
        public int InlineHeight;
        public List<Reference> Courses;

        public List<Reference> Tags
        {
            get
            {
                // A null result from the lookup passes through as null rather than an empty list.
                var tags = DataObjects.Tags.RetrieveAllForResource(ID, true, true);
                return tags == null
                    ? null
                    : tags.Select(t => new Reference(t)).ToList();
            }
        }

        public List<Reference> Audiences
        {
            get
            {
                // Audiences are filtered by the current user's ID, so two users can see different
                // lists for the same resource.
                return  Database.DataContext().Audience_RetrieveAllForResource(ID, User.GetCurrentUser(true).ID).SelectReferences(o => o.AudienceID, o => o.Name);
            }
        }

        public List<Reference> Sponsors
        {
            get
            {
                return  Database.DataContext().Department_RetrieveAllForResource(ID, false).SelectReferences(o => o.DepartmentID, o => o.Name);
            }
        }

        public LearnerResourceModel(int id)
        {
            var currentUser = User.GetCurrentUser(true);
            var resource = new Resource();

            if (resource.Retrieve(id))
            {
                ID = resource.ID;
                Guid = resource.GuidAsGuid.ToString();
                DisplayName = resource.DisplayName;
                // Collapses the type to a one-letter code: "v" for video, "o" for anything else.
                ResourceType = resource.IsVideo ? "v" : "o";
                DateUpdated = resource.DateUpdated.ToString("yyyy-MM-ddTHH:mm:ssZ");
                DateUploaded = resource.DateUploaded.ToString("yyyy-MM-ddTHH:mm:ssZ");
                CommentCount = resource.CommentCount;
                LikeCount = resource.LikeCount;
                ViewCount = resource.ViewCount;
                Description = resource.Description;
                DescriptionFormattedAsHtml = resource.Description.CreateLinksFromText().ConvertFromRelativeLinks();
                IsActive = resource.IsActive;
                IsVisibleInLearningSite = resource.IsVisibleInLearningSite;
                ExpirationDate = resource.ExpirationDate == null ? (string)null : resource.ExpirationDate.Value.ToString("yyyy-MM-ddTHH:mm:ssZ");
                // An inline resource with an empty external URL points at its uploaded file
                // instead; otherwise the stored URL is kept.
                ExternalContentUrl = (resource.IsInline == true && resource.ExternalContentUrl == "") ? Paths.GetResourceUrl(resource.ID, resource.FileName) : resource.ExternalContentUrl;
                ViewURL = resource.ViewUrl;
                IsLiked = IsLikedByUser(currentUser.UserID, resource.GuidAsGuid);
                // Inline display needs both the system-wide setting and the resource's own flag.
                IsInline = new SystemConfiguration().AllowInlineResources && resource.IsInline;
                InlineHeight = resource.InlineHeight;
                Courses = GetCourses(resource);
                // Checks the stored external URL, not the substituted one above.
                HasAttachment = resource.FileName != "" || resource.ExternalContentUrl != "";
            }
            else
            {
                // Callers must catch this; no partially filled model is returned.
                throw new Exception("Resource not found");
            }

            // Records a view here only when nothing else will be opened: the content is inline, an
            // external link has no URL, or a non-link resource has no file name.
            if (IsInline || ((resource.IsExternalLink && string.IsNullOrEmpty(ExternalContentUrl)) || (!resource.IsExternalLink && string.IsNullOrEmpty(resource.FileName))))
            {
                View.Add(User.CurrentUserID, resource.GuidAsGuid);
                View.SendViewNotifications(id, User.CurrentUserID);
            }

            
        }


        /// <summary>
        /// Gathers the current user's audience IDs, then returns active, enabled, undeleted courses
        /// that include this resource and target one of those audiences or audience -9999, sorted
        /// by title.
        /// </summary>
        private static List<Reference> GetCourses(Resource resource)
        {
            var dataContext = Database.DataContext();
            var currentUserId = User.CurrentUserID;

            var myAudienceIds = dataContext.UserAudiences.Where(ua => ua.UserID == currentUserId).Select(ua => ua.AudienceID).ToList();

            var query = dataContext
                .TrainingCourseResources.Where(tr => tr.ResourceID == resource.ID && tr.TrainingCourse.TrainingCourseAudiences.Any(x => myAudienceIds.Contains(x.AudienceID) || x.AudienceID == -9999) && tr.TrainingCourse.IsActive && !tr.TrainingCourse.Disabled && !tr.TrainingCourse.Deleted)
                .Select(tr => new Reference
                {
                    ID = tr.TrainingCourse.ID,
                    Name = tr.TrainingCourse.Title
                }).OrderBy(c => c.Name);

            // Building the list runs the query once, here.
            return new List<Reference>(query);
        }

        /// <summary>
        /// True when any like row matches both this user and the resource GUID as its parent.
        /// </summary>
        private static bool IsLikedByUser(int userID, Guid guid)
        {
            return Database.DataContext().Likes.Any(l => l.UserID == userID && l.ParentID == guid);
        }
    }
}
