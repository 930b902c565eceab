/*
 * Lists the resources attached to a course as ResourceListItem objects, with a viewer link for
 * each. It joins the course-resource links to their resources in one query, loads the pairs, then
 * maps each pair in memory.
 */
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    /// <summary>Queries over the resource library (files, videos and links).</summary>
    public partial class Resources
    {
    /// <summary>A resource (file, video or link) as listed with a course.</summary>
        public class ResourceListItem
        {
            public int TrainingCourseID;
            public int TrainingCourseResourceID;
            public int ResourceID;
            /// <summary>
            /// GetCourseResourcesList never sets the two content IDs, so they stay null in its
            /// results.
            /// </summary>
            public int? TrainingCourseContentID;
            public int? TrainingCourseContentVersionID;
            public string DisplayName;
            public bool IsExternalLink;
            public string ExternalContentUrl;
            public bool IsVisibleInLearningSite;
            public bool IsRetired;
            public string FileName;
            public string Url;
        }

        /// <summary>The resources of the course, in the order they were added (active ones only, unless asked).</summary>
        public List<ResourceListItem> GetCourseResourcesList(int trainingCourseId, bool activeOnly)
        {
            // Read once before the query and reused for every item's viewer link.
            string rootUrl = Paths.ApplicationRootUrl(true);
            using (DataContext dc = Database.DataContext())
            {
                // An inner join, so links to missing resources drop out; the list follows link ID
                // order. ToList runs before the mapping, so the URLs are built in memory. For rid
                // 12 in course 4 the Url is root + "Learner/ResourceViewer.aspx?rid=12&cid=4".
                // IsRetired is the inverse of IsActive, so with activeOnly every item has
                // IsRetired false.
                return (from tcr in dc.TrainingCourseResources
                        join r in dc.Resources on tcr.ResourceID equals r.ID
                        where tcr.TrainingCourseID == trainingCourseId && (!activeOnly || r.IsActive)
                        orderby tcr.ID
                        select new { tcr, r }).ToList()
                    .Select(x => new ResourceListItem
                    {
                        TrainingCourseID = trainingCourseId,
                        TrainingCourseResourceID = x.tcr.ID,
                        ResourceID = x.r.ID,
                        DisplayName = x.r.DisplayName,
                        IsExternalLink = x.r.IsExternalLink,
                        ExternalContentUrl = x.r.ExternalContentUrl,
                        IsVisibleInLearningSite = x.r.IsVisibleInLearningSite,
                        IsRetired = !x.r.IsActive,
                        FileName = x.r.FileName,
                        Url = rootUrl + "Learner/ResourceViewer.aspx?rid=" + x.r.ID + "&cid=" + trainingCourseId
                    }).ToList();
            }
        }
    }
}
