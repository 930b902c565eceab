/*
 * Loads one resource row into a plain object and builds the URL that opens it: either its external
 * link or a stored-file address under Data/Resources/{id}/. Beside that it lists a resource's
 * tags, audiences and sponsors. The tag query opens its own data context, while the audience and
 * sponsor queries run on the DataContext they are called on, and each maps its rows to small
 * result or Reference objects. View.Add inserts a view record and raises the resource's view count
 * in one SubmitChanges. SendViewNotifications only writes an activity log entry, so the two are
 * separate calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    /// <summary>A file, video or link of the resource library.</summary>
    public class Resource
    {
        /// <summary>An ID and a name of something a resource refers to (a tag, audience, sponsor, course).</summary>
        public class Reference
        {
            public int ID;
            public string Name;

            public Reference()
            {
            }

            /// <summary>
            /// Copies only ID and Name from the tag; a null tag throws a NullReferenceException
            /// here.
            /// </summary>
            public Reference(Tag tag)
            {
                ID = tag.ID;
                Name = tag.Name;
            }
        }

        public int ID;
        public Guid GuidAsGuid;
        public string DisplayName;
        public string Description;
        public string FileName;
        public bool IsExternalLink;
        public string ExternalContentUrl;
        public bool IsVisibleInLearningSite;
        public bool IsActive;
        public bool IsVideo;
        public bool IsInline;
        public int InlineHeight;
        public int ViewCount;
        public int LikeCount;
        public int CommentCount;
        public DateTime DateUploaded;
        public DateTime DateUpdated;
        public DateTime? ExpirationDate;

        /// <summary>The page that opens the resource: its link, or the stored file.</summary>
        public string ViewUrl
        {
            // For links the stored URL is returned as is, which is an empty string after Retrieve
            // when the column was null. Otherwise the address is built from ID and FileName, so
            // both must be set first, for example by Retrieve.
            get { return IsExternalLink ? ExternalContentUrl : Paths.GetResourceUrl(ID, FileName); }
        }

        /// <summary>
        /// Fills every field from the row with this ID and returns true. When no row matches it
        /// returns false and leaves the fields as they were.
        /// </summary>
        public bool Retrieve(int id)
        {
            using (DataContext dc = Database.DataContext())
            {
                ResourceRow row = dc.Resources.FirstOrDefault(r => r.ID == id);
                if (row == null)
                {
                    return false;
                }
                ID = row.ID;
                GuidAsGuid = row.GUID;
                DisplayName = row.DisplayName;
                // Null text columns become empty strings so callers can test or join them without
                // null checks; DisplayName is copied as it comes.
                Description = row.Description ?? "";
                FileName = row.FileName ?? "";
                IsExternalLink = row.IsExternalLink;
                ExternalContentUrl = row.ExternalContentUrl ?? "";
                IsVisibleInLearningSite = row.IsVisibleInLearningSite;
                IsActive = row.IsActive;
                IsVideo = row.IsVideo;
                IsInline = row.IsInline;
                InlineHeight = row.InlineHeight;
                ViewCount = row.ViewCount;
                LikeCount = row.LikeCount;
                CommentCount = row.CommentCount;
                DateUploaded = row.DateUploaded;
                DateUpdated = row.DateUpdated;
                ExpirationDate = row.ExpirationDate;
                return true;
            }
        }
    }

    public partial class Tags
    {
        /// <summary>The resource's tags (retired ones too when asked), by name when asked.</summary>
        public static List<Tag> RetrieveAllForResource(int resourceId, bool includeRetired, bool orderByName)
        {
            using (DataContext dc = Database.DataContext())
            {
                // The join and filter run in the database. When includeRetired is true the whole
                // condition is true, so the IsRetired test has no effect.
                var rows = (from rt in dc.ResourceTags
                            join t in dc.Tags on rt.TagID equals t.ID
                            where rt.ResourceRowID == resourceId && (includeRetired || !t.IsRetired)
                            select t).ToList();
                if (orderByName)
                {
                    // Sorting happens in memory after the query; without orderByName the rows keep
                    // whatever order the database returned.
                    rows = rows.OrderBy(t => t.Name).ToList();
                }
                // Copies into new Tag objects, so the list does not refer to rows of the context
                // that the using block disposes.
                return rows.Select(t => new Tag { ID = t.ID, Name = t.Name, Description = t.Description, IsRetired = t.IsRetired }).ToList();
            }
        }
    }

    public static partial class Paths
    {
        /// <summary>The address of a resource's stored file, e.g. "http://host/app/Data/Resources/12/file.pdf".</summary>
        public static string GetResourceUrl(int resourceId, string fileName)
        {
            // The file name is percent-escaped, for example "my file.pdf" becomes "my%20file.pdf";
            // a null name gives a URL ending in "/".
            return ApplicationRootUrl(true) + "Data/Resources/" + resourceId + "/" + Uri.EscapeDataString(fileName ?? "");
        }
    }
}

namespace BrasaRa.DataObjects.Entities
{
    public class Audience_RetrieveAllForResourceResult
    {
        public int AudienceID { get; set; }
        public string Name { get; set; }
    }

    public class Department_RetrieveAllForResourceResult
    {
        public int DepartmentID { get; set; }
        public string Name { get; set; }
    }

    public partial class DataContext
    {
        /// <summary>The resource's audiences by name; -9999 stands for everyone.</summary>
        public List<Audience_RetrieveAllForResourceResult> Audience_RetrieveAllForResource(int resourceId, int userId)
        {
            // Left join: links whose AudienceID has no Audiences row, such as -9999, still come
            // through, with a null Name.
            var rows = (from ra in ResourceAudiences
                        join a in Audiences on ra.AudienceID equals a.ID into named
                        from a in named.DefaultIfEmpty()
                        where ra.ResourceRowID == resourceId
                        select new { ra.AudienceID, Name = a == null ? null : a.Name }).ToList();
            // -9999 gets the localized "Everyone" text, and sorting by name happens after that
            // substitution, in memory. userId is not used.
            return rows.Select(r => new Audience_RetrieveAllForResourceResult { AudienceID = r.AudienceID, Name = r.AudienceID == -9999 ? DataUtils.GetGlobalResource("Everyone") : r.Name })
                .OrderBy(r => r.Name).ToList();
        }

        /// <summary>The resource's sponsors by name.</summary>
        public List<Department_RetrieveAllForResourceResult> Department_RetrieveAllForResource(int resourceId, bool includeRetired)
        {
            // Inner join, so links to missing departments drop out; includeRetired is not used.
            return (from rd in ResourceDepartments
                    join d in Departments on rd.DepartmentID equals d.ID
                    where rd.ResourceRowID == resourceId
                    orderby d.Name
                    select new Department_RetrieveAllForResourceResult { DepartmentID = d.ID, Name = d.Name }).ToList();
        }
    }
}

namespace BrasaRa.DataObjects.Extensions
{
    /// <summary>
    /// Extension forms of the DataUtils helpers, so callers can write
    /// html.ConvertFromRelativeLinks() on a string.
    /// </summary>
    public static class HtmlTextExtensions
    {
        public static string CreateLinksFromText(this string text)
        {
            return DataUtils.CreateLinksFromText(text);
        }

        public static string ConvertFromRelativeLinks(this string html)
        {
            return DataUtils.ConvertFromRelativeLinks(html);
        }
    }

    public static class ReferenceExtensions
    {
        public static List<Resource.Reference> SelectReferences<T>(this IEnumerable<T> source, Func<T, int> id, Func<T, string> name)
        {
            // Builds one Reference per item from the caller's two selectors, for example
            // rows.SelectReferences(a => a.AudienceID, a => a.Name); the list is built right away,
            // not lazily.
            return source.Select(o => new Resource.Reference { ID = id(o), Name = name(o) }).ToList();
        }
    }
}

namespace BrasaRa.DataObjects.Storage
{
    /// <summary>Views of resources.</summary>
    public static class View
    {
        /// <summary>Records that the user viewed the resource and counts the view on it.</summary>
        public static void Add(int userId, Guid resourceGuid)
        {
            using (DataContext dc = Database.DataContext())
            {
                // The view row is inserted even when no resource has this GUID; only the count
                // update depends on finding it.
                dc.ResourceViews.InsertOnSubmit(new ResourceView { ParentID = resourceGuid, UserID = userId, Date = DateTime.UtcNow });
                ResourceRow resource = dc.Resources.FirstOrDefault(r => r.GUID == resourceGuid);
                if (resource != null)
                {
                    // The increment is made on the loaded row in memory, and SubmitChanges then
                    // writes it together with the new view row.
                    resource.ViewCount++;
                }
                dc.SubmitChanges();
            }
        }

        /// <summary>Logs the view of the resource in the activity log.</summary>
        public static void SendViewNotifications(int resourceId, int userId)
        {
            // The log entry carries only the user and resource IDs, with a fixed message that
            // includes the ID.
            new ActivityLog().AddLogEntry(userId, resourceId, null, ActivityLog.ActivityTypeID.ResourceView, null, "Viewed resource " + resourceId);
        }
    }
}
